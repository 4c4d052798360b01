function tree = parseXML(file)
% Reads an XML file into a struct tree. Each node has Name (the element's name), Attributes (a
% struct array of Name and Value), Children (a struct array of nodes, the child elements in order)
% and Text (the element's own text, trimmed).
document = xmlread(file);
tree = read_element(document.getDocumentElement);
end

function node = read_element(element)
node.Name = char(element.getNodeName);
node.Attributes = struct('Name', {}, 'Value', {});
node.Children = struct('Name', {}, 'Attributes', {}, 'Children', {}, 'Text', {});
node.Text = '';
attributes = element.getAttributes;
for i = 0:attributes.getLength - 1
    attribute = attributes.item(i);
    node.Attributes(end + 1) = struct('Name', char(attribute.getName), 'Value', char(attribute.getValue));
end
nodes = element.getChildNodes;
for i = 0:nodes.getLength - 1
    item = nodes.item(i);
    if item.getNodeType == item.ELEMENT_NODE
        node.Children(end + 1) = read_element(item);
    elseif item.getNodeType == item.TEXT_NODE
        node.Text = [node.Text strtrim(char(item.getData))];
    end
end
end
