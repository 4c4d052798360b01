function SvgCreator(model)
% Prints the model's diagram from Simulink to svg/<M>.svg and each subsystem's to
% svg/<M>_<Sub>[_<Sub>...].svg, the block names without their spaces, as -modifiedSvgGraphics and
% Model.json expect them. The subsystems are read from MODEL.xml with parseXML.
if ~exist('svg', 'dir')
    mkdir('svg');
end
print_diagram(model, model);
tree = parseXML('MODEL.xml');
print_subsystems(child(tree, 'Blocks'), model);
end

function print_subsystems(blocks, prefix)
for block = blocks.Children
    type = child(block, 'BlockType');
    if strcmp(type.Text, 'SubSystem')
        name = child(block, 'Name');
        path = child(block, 'FullBlockPath');
        file = [prefix '_' strrep(name.Text, ' ', '')];
        print_diagram(path.Text, file);
        print_subsystems(child(block, 'Blocks'), file);
    end
end
end

function print_diagram(system, file)
print(['-s' system], '-dsvg', fullfile('svg', [file '.svg']));
end

function node = child(node, name)
% The first child element of node named name.
node = node.Children(strcmp({node.Children.Name}, name));
node = node(1);
end
