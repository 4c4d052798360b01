/*
 * Plain data holder for a parameter with a numeric default value, a text value and a plcPath
 * string.
 */
namespace SWV_Converter.Components
{
    public class ModelWorkspaceParameter
    {
        public string Name;
        public string name;
        public double DefaultValue;
        public string value;
        public string plcPath;
    }
}
