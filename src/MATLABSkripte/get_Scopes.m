function get_Scopes(model)
% Writes SCOPES.xml: every Scope block (Name, FullBlockPath, InMux = its number of inputs, Inputs =
% the names of the signals that feed it). Form: src/Components/Scope.cs.
scopes = find_system(model, 'BlockType', 'Scope');
fid = fopen('SCOPES.xml', 'w', 'n', 'UTF-8');
fprintf(fid, '<?xml version="1.0" encoding="utf-8"?>\n<ArrayOfScope>\n');
for i = 1:numel(scopes)
    ports = get_param(scopes{i}, 'PortHandles');
    inports = ports.Inport;
    fprintf(fid, '<Scope>\n<Name>%s</Name>\n<FullBlockPath>%s</FullBlockPath>\n<InMux>%d</InMux>\n<Inputs>\n', ...
        xml_text(get_param(scopes{i}, 'Name')), xml_text(scopes{i}), numel(inports));
    for j = 1:numel(inports)
        line = get_param(inports(j), 'Line');
        if line ~= -1
            fprintf(fid, '<Input>%s</Input>\n', xml_text(get_param(line, 'Name')));
        end
    end
    fprintf(fid, '</Inputs>\n</Scope>\n');
end
fprintf(fid, '</ArrayOfScope>\n');
fclose(fid);
end

function s = xml_text(s)
s = strrep(strrep(strrep(s, '&', '&amp;'), '<', '&lt;'), '>', '&gt;');
end
