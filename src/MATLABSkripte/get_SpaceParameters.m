function get_SpaceParameters(model)
% Writes WSP.xml, the base-workspace variables that the model uses (Name, DefaultValue, References =
% the blocks that use it), and MWSP.xml, the variables of the model workspace (Name, DefaultValue);
% each file only when it has entries. Forms: src/Components/WorkspaceParameter.cs and
% ModelWorkspaceParameter.cs.
vars = Simulink.findVars(model, 'SourceType', 'base workspace');
if ~isempty(vars)
    fid = fopen('WSP.xml', 'w', 'n', 'UTF-8');
    fprintf(fid, '<?xml version="1.0" encoding="utf-8"?>\n<ArrayOfWorkspaceParameter>\n');
    for i = 1:numel(vars)
        fprintf(fid, '<WorkspaceParameter>\n<Name>%s</Name>\n<DefaultValue>%.17g</DefaultValue>\n<References>\n', ...
            xml_text(vars(i).Name), number(evalin('base', vars(i).Name)));
        for j = 1:numel(vars(i).Users)
            fprintf(fid, '<string>%s</string>\n', xml_text(vars(i).Users{j}));
        end
        fprintf(fid, '</References>\n</WorkspaceParameter>\n');
    end
    fprintf(fid, '</ArrayOfWorkspaceParameter>\n');
    fclose(fid);
end

workspace = get_param(model, 'ModelWorkspace');
vars = workspace.whos;
if ~isempty(vars)
    fid = fopen('MWSP.xml', 'w', 'n', 'UTF-8');
    fprintf(fid, '<?xml version="1.0" encoding="utf-8"?>\n<ArrayOfModelWorkspaceParameter>\n');
    for i = 1:numel(vars)
        fprintf(fid, '<ModelWorkspaceParameter>\n<Name>%s</Name>\n<DefaultValue>%.17g</DefaultValue>\n</ModelWorkspaceParameter>\n', ...
            xml_text(vars(i).name), number(workspace.getVariable(vars(i).name)));
    end
    fprintf(fid, '</ArrayOfModelWorkspaceParameter>\n');
    fclose(fid);
end
end

function value = number(value)
% The first element of a numeric value, also of a Simulink.Parameter's.
if isa(value, 'Simulink.Parameter')
    value = value.Value;
end
value = double(value(1));
end

function s = xml_text(s)
s = strrep(strrep(strrep(s, '&', '&amp;'), '<', '&lt;'), '>', '&gt;');
end
