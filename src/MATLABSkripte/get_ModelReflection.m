function get_ModelReflection(model)
% Writes MODEL.xml: the model (Name, FullBlockPath) and every block at each level (Name,
% FullBlockPath, BlockType), a SubSystem's blocks nested in its Blocks. Form:
% src/Components/Model.cs and Block.cs.
fid = fopen('MODEL.xml', 'w', 'n', 'UTF-8');
fprintf(fid, '<?xml version="1.0" encoding="utf-8"?>\n<Model>\n');
fprintf(fid, '<Name>%s</Name>\n<FullBlockPath>%s</FullBlockPath>\n', xml_text(model), xml_text(model));
write_blocks(fid, model);
fprintf(fid, '</Model>\n');
fclose(fid);
end

function write_blocks(fid, parent)
fprintf(fid, '<Blocks>\n');
blocks = find_system(parent, 'SearchDepth', 1, 'Type', 'Block');
for i = 1:numel(blocks)
    path = blocks{i};
    if strcmp(path, parent)
        continue;   % a subsystem lists itself first
    end
    type = get_param(path, 'BlockType');
    fprintf(fid, '<Block>\n<Name>%s</Name>\n<FullBlockPath>%s</FullBlockPath>\n<BlockType>%s</BlockType>\n', ...
        xml_text(get_param(path, 'Name')), xml_text(path), type);
    if strcmp(type, 'SubSystem')
        write_blocks(fid, path);
    else
        fprintf(fid, '<Blocks />\n');
    end
    fprintf(fid, '</Block>\n');
end
fprintf(fid, '</Blocks>\n');
end

function s = xml_text(s)
s = strrep(strrep(strrep(s, '&', '&amp;'), '<', '&lt;'), '>', '&gt;');
end
