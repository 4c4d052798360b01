/*
 * Plain data holder for a scope block with its name, path, InMux count and list of input strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SWV_Converter.Components
{
    public class Scope
    {
        public string Name;
        public string FullBlockPath;
        public int InMux;
        /// <summary>
        /// XML serialization writes the list as an Inputs element with one Input child per string.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(ElementName = "Input")]
        public List<string> Inputs { get; set; }
    }
}
