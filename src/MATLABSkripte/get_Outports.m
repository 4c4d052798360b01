function get_Outports(model)
% Writes OUTPORTS.xml: the model's root Outport blocks (Name, FullBlockPath). Form:
% src/Components/Outport.cs.
blocks = find_system(model, 'SearchDepth', 1, 'BlockType', 'Outport');
fid = fopen('OUTPORTS.xml', 'w', 'n', 'UTF-8');
fprintf(fid, '<?xml version="1.0" encoding="utf-8"?>\n<ArrayOfOutport>\n');
for i = 1:numel(blocks)
    fprintf(fid, '<Outport>\n<Name>%s</Name>\n<FullBlockPath>%s</FullBlockPath>\n</Outport>\n', ...
        xml_text(get_param(blocks{i}, 'Name')), xml_text(blocks{i}));
end
fprintf(fid, '</ArrayOfOutport>\n');
fclose(fid);
end

function s = xml_text(s)
s = strrep(strrep(strrep(s, '&', '&amp;'), '<', '&lt;'), '>', '&gt;');
end
