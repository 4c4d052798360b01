function get_Inports(model)
% Writes INPORTS.xml: the model's root Inport blocks (Name, FullBlockPath). Form:
% src/Components/Inport.cs.
blocks = find_system(model, 'SearchDepth', 1, 'BlockType', 'Inport');
fid = fopen('INPORTS.xml', 'w', 'n', 'UTF-8');
fprintf(fid, '<?xml version="1.0" encoding="utf-8"?>\n<ArrayOfInport>\n');
for i = 1:numel(blocks)
    fprintf(fid, '<Inport>\n<Name>%s</Name>\n<FullBlockPath>%s</FullBlockPath>\n</Inport>\n', ...
        xml_text(get_param(blocks{i}, 'Name')), xml_text(blocks{i}));
end
fprintf(fid, '</ArrayOfInport>\n');
fclose(fid);
end

function s = xml_text(s)
s = strrep(strrep(strrep(s, '&', '&amp;'), '<', '&lt;'), '>', '&gt;');
end
