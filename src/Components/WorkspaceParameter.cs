/*
 * Holds the same fields as ModelWorkspaceParameter, with an added References list of strings.
 */
using System.Collections.Generic;

namespace SWV_Converter.Components
{
    public class WorkspaceParameter
    {
        public string Name;
        public string name;
        public double DefaultValue;
        public string value;
        public string plcPath;
        public List<string> References;
    }
}
