using System;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;

namespace SWV_Converter
{
    public static class SVG_Editor
    {
        private static string codeJavaScript_ParamSetting = "parent.WrapperSvgAngular('###');";

        private static string codeJavaScript_ScopeSetting = "parent.WrapperOpenTrace(###);";
        private static string codeJavaScript_Navigation = "parent.WrapperOpenSvg(###);";

        public static string remove_all(string SVG, string TAG)
        {
            //remove defs to reduce size
            if (TAG.Contains("<defs>"))
            {
                // Only removes a defs block spanning exactly four line breaks; a block of any
                // other shape stays in the output unchanged.
                return Regex.Replace(SVG, @"<defs>[\n].*[\n].*[\n].*[\n].*</defs>", "");
            }

            return SVG;
        }

        public static string add_param_setting(string SVG, string BlockName, string BlockID)
        {
            //SVG Manipulation
            XmlDocument xmlxsl;
            XmlNode xmlsvg_node;
            XmlNode xmlsvg_gnode;
            Exception eBlock;

            xmlxsl = new XmlDocument();
            // Created up front so every failure path in this method throws the same message.
            eBlock = new Exception("Error while search SVG Node for ParameterSetting: " + BlockName);

            xmlxsl.LoadXml(SVG);
            xmlsvg_node = xmlxsl.DocumentElement;

            // The name is placed inside quotes in the XPath, so a block name containing an
            // apostrophe breaks the query.
            xmlsvg_gnode = xmlsvg_node.SelectSingleNode($@"//*[text()='{BlockName}']");

            if (xmlsvg_gnode == null)
            {
                throw eBlock;
            }

            int nRef = -1;

            for (int i = 0; i < xmlsvg_node.FirstChild.ChildNodes.Count; i++)
            {
                // Locates the top-level sibling holding the label by comparing its inner markup
                // with the label's parent; two identical groups resolve to the first one.
                if (xmlsvg_node.FirstChild.ChildNodes[i].InnerXml.Equals(xmlsvg_gnode.ParentNode.InnerXml))
                {
                    nRef = i;
                    break;
                }
            }

            if (nRef != -1)
            {
                bool cond = false;
                // Walks backwards from the label group to the nearest earlier sibling with a real
                // fill, taken as the block body; reaching index zero unfilled throws.
                do
                {
                    XmlAttribute c = (XmlAttribute)xmlsvg_node.FirstChild.ChildNodes[nRef].Attributes.GetNamedItem("fill");
                    cond = c != null && !c.Value.Equals("none");
                    if (cond)
                    {
                        XmlNode SVGNode = xmlsvg_node.FirstChild.ChildNodes[nRef];
                        XmlAttribute styleAtt = xmlxsl.CreateAttribute("style");
                        XmlAttribute scriptAtt = xmlxsl.CreateAttribute("onmousedown");

                        styleAtt.Value = "cursor: pointer;";
                        // BlockID is inserted between single quotes in the script, so the script
                        // expects it as a string argument.
                        scriptAtt.Value = codeJavaScript_ParamSetting.Replace("###", BlockID);
                        SVGNode.Attributes.Append(scriptAtt);
                        SVGNode.Attributes.Append(styleAtt);
                    }
                    else
                    {
                        nRef--;
                        if (nRef == -1)
                        {
                            throw eBlock;
                        }
                    }

                } while (!cond);
            }
            else
            {
                throw eBlock;
            }

            return xmlxsl.InnerXml;
        }

        public static string add_subsystem_navigation(string SVG, string BlockName, string ModelObject)
        {
            //SVG Manipulation
            XmlDocument xmlxsl;
            XmlNode xmlsvg_node;
            XmlNode xmlsvg_gnode;
            Exception eBlock;

            xmlxsl = new XmlDocument();
            eBlock = new Exception("Error while search SVG Node for ParameterSetting: " + BlockName);

            xmlxsl.LoadXml(SVG);
            xmlsvg_node = xmlxsl.DocumentElement;

            xmlsvg_gnode = xmlsvg_node.SelectSingleNode($@"//*[text()='{BlockName}']");

            if (xmlsvg_gnode == null)
            {
                throw eBlock;
            }

            int nRef = -1;

            for (int i = 0; i < xmlsvg_node.FirstChild.ChildNodes.Count; i++)
            {
                if (xmlsvg_node.FirstChild.ChildNodes[i].InnerXml.Equals(xmlsvg_gnode.ParentNode.InnerXml))
                {
                    nRef = i;
                    break;
                }
            }

            if (nRef != -1)
            {
                bool cond = false;
                do
                {
                    XmlAttribute c = (XmlAttribute)xmlsvg_node.FirstChild.ChildNodes[nRef].Attributes.GetNamedItem("fill");
                    cond = c != null && !c.Value.Equals("none");
                    if (cond)
                    {
                        XmlNode SVGNode = xmlsvg_node.FirstChild.ChildNodes[nRef];
                        XmlAttribute styleAtt = xmlxsl.CreateAttribute("style");
                        XmlAttribute scriptAtt = xmlxsl.CreateAttribute("onmousedown");

                        styleAtt.Value = "cursor: pointer;";
                        // ModelObject is inserted without added quotes, so callers must pass it
                        // already quoted.
                        scriptAtt.Value = codeJavaScript_Navigation.Replace("###", ModelObject);
                        SVGNode.Attributes.Append(scriptAtt);
                        SVGNode.Attributes.Append(styleAtt);
                    }
                    else
                    {
                        nRef--;
                        if (nRef == -1)
                        {
                            throw eBlock;
                        }
                    }

                } while (!cond);
            }
            else
            {
                throw eBlock;
            }

            // Attribute serialisation writes the handler's double quotes as entities; turning them
            // back into apostrophes keeps the navigation script readable to the viewer.
            return xmlxsl.InnerXml.Replace("&quot;", "'");
        }

        public static string add_scope_setting(string SVG, string ScopeName, string ScopeRef)
        {
            //SVG Manipulation
            XmlDocument xmlxsl;
            XmlNode xmlsvg_node;
            XmlNode xmlsvg_gnode;
            Exception eBlock;

            xmlxsl = new XmlDocument();
            eBlock = new Exception("Error while search SVG Node for ScopeSetting: " + ScopeName);

            xmlxsl.LoadXml(SVG);
            xmlsvg_node = xmlxsl.DocumentElement;

            // Only the first element whose direct text equals the scope name is used; later
            // duplicates are ignored.
            xmlsvg_gnode = xmlsvg_node.SelectSingleNode($@"//*[text()='{ScopeName}']");

            if (xmlsvg_gnode == null)
            {
                throw eBlock;
            }

            int nRef = -1;

            for (int i = 0; i < xmlsvg_node.FirstChild.ChildNodes.Count; i++)
            {
                if (xmlsvg_node.FirstChild.ChildNodes[i].InnerXml.Equals(xmlsvg_gnode.ParentNode.InnerXml))
                {
                    nRef = i;
                    break;
                }
            }

            if (nRef != -1)
            {
                bool cond = false;
                do
                {
                    XmlAttribute c = (XmlAttribute)xmlsvg_node.FirstChild.ChildNodes[nRef].Attributes.GetNamedItem("fill");
                    cond = c != null && !c.Value.Equals("none");
                    if (cond)
                    {
                        XmlNode SVGNode = xmlsvg_node.FirstChild.ChildNodes[nRef];
                        XmlAttribute styleAtt = xmlxsl.CreateAttribute("style");
                        XmlAttribute scriptAtt = xmlxsl.CreateAttribute("onmousedown");

                        styleAtt.Value = "cursor: pointer;";
                        // Unlike navigation, the trace reference is wrapped in single quotes here.
                        scriptAtt.Value = codeJavaScript_ScopeSetting.Replace("###", "'" + ScopeRef + "'");
                        SVGNode.Attributes.Append(scriptAtt);
                        SVGNode.Attributes.Append(styleAtt);
                    }
                    else
                    {
                        nRef--;
                        if (nRef == -1)
                        {
                            throw eBlock;
                        }
                    }

                } while (!cond);
            }
            else
            {
                throw eBlock;
            }
            return xmlxsl.InnerXml;
        }

        public static string set_internalSignal_ID(string SVG, string internalSignal)
        {
            //SVG Manipulation
            XmlDocument xmlxsl;
            Exception eBlock;

            xmlxsl = new XmlDocument();
            eBlock = new Exception("Error while search SVG Node for internalSignal: " + internalSignal);

            xmlxsl.LoadXml(SVG);
            // Indexing an empty node list gives null rather than throwing, which the check below
            // relies on.
            XmlNode xmlsvg_gnode = xmlxsl.DocumentElement.SelectNodes($@"//*[text()='{internalSignal}']")[0];

            if (xmlsvg_gnode == null)
            {
                throw eBlock;
            }

            XmlAttribute idAtt = xmlxsl.CreateAttribute("id");

            // The prefix keeps the id from colliding with ids generated elsewhere in the graphic.
            idAtt.Value = "tps_" + internalSignal;
            xmlsvg_gnode.Attributes.SetNamedItem(idAtt);
            // Clearing the fixed text length lets the viewer lay out the label at its natural
            // width; a label without one is left as it is.
            if (xmlsvg_gnode.Attributes["textLength"] != null)
                xmlsvg_gnode.Attributes["textLength"].Value = "";

            return xmlxsl.InnerXml;
        }
    }
}
