/*
 * Holds plain settings and parameter records as public fields with defaults. Neither class has any
 * behaviour of its own.
 */
namespace SWV_Converter
{
    public class Config
    {
        //Generate Settings
        public string ModelName = "";
        public string Title = "";
        /// <summary>
        /// Defaults to a relative directory path that ends in a slash.
        /// </summary>
        public string MainModelSvg = "./svg/";
        public string version = "1.0";
        public bool Parameter;
        public bool WorkspaceParameter;
        public bool ModelWorkspaceParameter;

        public Config()
        {
        }
    }

    public class Parameter
    {
        public string name;
        public string value;
        public string plcPath;
        public string BlockID;

        public Parameter()
        {
        }
    }
}
