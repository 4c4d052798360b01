function get_internalSignals(model)
% Writes TPS.xml: every signal whose test point is set (SignalName, FullBlockPath of the block it
% comes from). Form: src/Components/TestPointedSignal.cs.
ports = find_system(model, 'FindAll', 'on', 'Type', 'port', 'PortType', 'outport', 'TestPoint', 'on');
fid = fopen('TPS.xml', 'w', 'n', 'UTF-8');
fprintf(fid, '<?xml version="1.0" encoding="utf-8"?>\n<ArrayOfTestPointedSignal>\n');
for i = 1:numel(ports)
    fprintf(fid, '<TestPointedSignal>\n<SignalName>%s</SignalName>\n<FullBlockPath>%s</FullBlockPath>\n</TestPointedSignal>\n', ...
        xml_text(get_param(ports(i), 'Name')), xml_text(get_param(ports(i), 'Parent')));
end
fprintf(fid, '</ArrayOfTestPointedSignal>\n');
fclose(fid);
end

function s = xml_text(s)
s = strrep(strrep(strrep(s, '&', '&amp;'), '<', '&lt;'), '>', '&gt;');
end
