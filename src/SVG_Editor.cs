/*
 * Static helpers that take SVG markup as a string, parse it into a fresh XmlDocument and return
 * the edited markup as a string, so calls share no state beyond the fixed script templates. Three
 * of them work the same way. They find the first element whose text equals a given name, and
 * locate that element's parent among the children of the root's first child. From there they step
 * back to the nearest group with a visible fill and attach a pointer cursor plus an onmousedown
 * handler built from a template. The other helpers strip a defs block or give a label an id.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace SWV_Converter
{
    public static class SVG_Editor
    {
        /// <summary>
        /// Each template's ### placeholder is replaced with the call's argument to form the
        /// onmousedown script. Only this template supplies its own quotes around the value.
        /// </summary>
        private static string codeJavaScript_ParamSetting = "parent.WrapperSvgAngular('###');";

        private static string codeJavaScript_ScopeSetting = "parent.WrapperOpenTrace(###);";
        private static string codeJavaScript_Navigation = "parent.WrapperOpenSvg(###);";

        public static string remove_all(string SVG, string TAG)
        {
            //remove defs to reduce size
            if (TAG.Contains("<defs>"))
            {
                // The dot does not match newlines, so only a defs block written across exactly
                // five lines is removed. For example, "<defs>", then three lines, then a fourth
                // line ending in "</defs>". Blocks with other line counts remain.
                return Regex.Replace(SVG, @"<defs>[\n].*[\n].*[\n].*[\n].*</defs>", "");
            }

            // A TAG without "<defs>" leaves the SVG unchanged.
            return SVG;
        }

        public static string add_param_setting(string SVG, string BlockName, string BlockID)
        {
            //SVG Manipulation
            XmlDocument svgDocument;
            XmlNode svgRoot;
            XmlNode labelNode;
            Exception eBlock;

            svgDocument = new XmlDocument();
            eBlock = new Exception("Error while search SVG Node for ParameterSetting: " + BlockName);

            svgDocument.LoadXml(SVG);
            svgRoot = svgDocument.DocumentElement;

            // The match is on the exact full text of the node, and the first match in document
            // order wins.
            labelNode = svgRoot.SelectSingleNode($@"//*[text()='{BlockName}']");

            if (labelNode == null)
            {
                throw eBlock;
            }

            int groupIndex = -1;

            // Groups are matched by identical InnerXml, so the first sibling whose content equals
            // the label's parent is taken.
            for (int i = 0; i < svgRoot.FirstChild.ChildNodes.Count; i++)
            {
                if (svgRoot.FirstChild.ChildNodes[i].InnerXml.Equals(labelNode.ParentNode.InnerXml))
                {
                    groupIndex = i;
                    break;
                }
            }

            if (groupIndex != -1)
            {
                // The loop starts at the label's own group and walks backwards until it finds a
                // node whose fill exists and is not "none". For example, if index 5 has no fill,
                // index 4 has fill="none" and index 3 has a colour, the handler goes on index 3.
                // Stepping past index 0 throws.
                bool filled = false;
                do
                {
                    XmlAttribute fill = (XmlAttribute)svgRoot.FirstChild.ChildNodes[groupIndex].Attributes.GetNamedItem("fill");
                    filled = fill != null && !fill.Value.Equals("none");
                    if (filled)
                    {
                        XmlNode SVGNode = svgRoot.FirstChild.ChildNodes[groupIndex];
                        XmlAttribute styleAtt = svgDocument.CreateAttribute("style");
                        XmlAttribute scriptAtt = svgDocument.CreateAttribute("onmousedown");

                        styleAtt.Value = "cursor: pointer;";
                        scriptAtt.Value = codeJavaScript_ParamSetting.Replace("###", BlockID);
                        // Appending an attribute whose name already exists replaces it. Any
                        // earlier style or onmousedown on that node is therefore overwritten, not
                        // merged.
                        SVGNode.Attributes.Append(scriptAtt);
                        SVGNode.Attributes.Append(styleAtt);
                    }
                    else
                    {
                        groupIndex--;
                        if (groupIndex == -1)
                        {
                            throw eBlock;
                        }
                    }

                } while (!filled);
            }
            else
            {
                throw eBlock;
            }

            // The whole document is serialized back, including the unchanged parts.
            return svgDocument.InnerXml;
        }

        /// <summary>
        /// Works the same way as add_param_setting. The difference is that ModelObject goes into
        /// the navigation template without added quotes, so the caller must supply it as a complete
        /// script argument.
        /// </summary>
        public static string add_subsystem_navigation(string SVG, string BlockName, string ModelObject)
        {
            //SVG Manipulation
            XmlDocument svgDocument;
            XmlNode svgRoot;
            XmlNode labelNode;
            Exception eBlock;

            svgDocument = new XmlDocument();
            eBlock = new Exception("Error while search SVG Node for ParameterSetting: " + BlockName);

            svgDocument.LoadXml(SVG);
            svgRoot = svgDocument.DocumentElement;

            labelNode = svgRoot.SelectSingleNode($@"//*[text()='{BlockName}']");

            if (labelNode == null)
            {
                throw eBlock;
            }

            int groupIndex = -1;

            for (int i = 0; i < svgRoot.FirstChild.ChildNodes.Count; i++)
            {
                if (svgRoot.FirstChild.ChildNodes[i].InnerXml.Equals(labelNode.ParentNode.InnerXml))
                {
                    groupIndex = i;
                    break;
                }
            }

            if (groupIndex != -1)
            {
                bool filled = false;
                do
                {
                    XmlAttribute fill = (XmlAttribute)svgRoot.FirstChild.ChildNodes[groupIndex].Attributes.GetNamedItem("fill");
                    filled = fill != null && !fill.Value.Equals("none");
                    if (filled)
                    {
                        XmlNode SVGNode = svgRoot.FirstChild.ChildNodes[groupIndex];
                        XmlAttribute styleAtt = svgDocument.CreateAttribute("style");
                        XmlAttribute scriptAtt = svgDocument.CreateAttribute("onmousedown");

                        styleAtt.Value = "cursor: pointer;";
                        scriptAtt.Value = codeJavaScript_Navigation.Replace("###", ModelObject);
                        SVGNode.Attributes.Append(scriptAtt);
                        SVGNode.Attributes.Append(styleAtt);
                    }
                    else
                    {
                        groupIndex--;
                        if (groupIndex == -1)
                        {
                            throw eBlock;
                        }
                    }

                } while (!filled);
            }
            else
            {
                throw eBlock;
            }

            // Serialization writes double quotes inside attribute values as &quot;. Turning every
            // occurrence into an apostrophe lets a double-quoted ModelObject end up as a
            // single-quoted script string. This applies to the whole document, not just the new
            // handler.
            return svgDocument.InnerXml.Replace("&quot;", "'");
        }

        /// <summary>
        /// Works the same way as add_param_setting, except that ScopeRef is wrapped in single
        /// quotes before it goes into the trace template.
        /// </summary>
        public static string add_scope_setting(string SVG, string ScopeName, string ScopeRef)
        {
            //SVG Manipulation
            XmlDocument svgDocument;
            XmlNode svgRoot;
            XmlNode labelNode;
            Exception eBlock;

            svgDocument = new XmlDocument();
            eBlock = new Exception("Error while search SVG Node for ScopeSetting: " + ScopeName);

            svgDocument.LoadXml(SVG);
            svgRoot = svgDocument.DocumentElement;

            labelNode = svgRoot.SelectSingleNode($@"//*[text()='{ScopeName}']");

            if (labelNode == null)
            {
                throw eBlock;
            }

            int groupIndex = -1;

            for (int i = 0; i < svgRoot.FirstChild.ChildNodes.Count; i++)
            {
                if (svgRoot.FirstChild.ChildNodes[i].InnerXml.Equals(labelNode.ParentNode.InnerXml))
                {
                    groupIndex = i;
                    break;
                }
            }

            if (groupIndex != -1)
            {
                bool filled = false;
                do
                {
                    XmlAttribute fill = (XmlAttribute)svgRoot.FirstChild.ChildNodes[groupIndex].Attributes.GetNamedItem("fill");
                    filled = fill != null && !fill.Value.Equals("none");
                    if (filled)
                    {
                        XmlNode SVGNode = svgRoot.FirstChild.ChildNodes[groupIndex];
                        XmlAttribute styleAtt = svgDocument.CreateAttribute("style");
                        XmlAttribute scriptAtt = svgDocument.CreateAttribute("onmousedown");

                        styleAtt.Value = "cursor: pointer;";
                        // A ScopeRef of abc gives the handler parent.WrapperOpenTrace('abc');.
                        scriptAtt.Value = codeJavaScript_ScopeSetting.Replace("###", "'" + ScopeRef + "'");
                        SVGNode.Attributes.Append(scriptAtt);
                        SVGNode.Attributes.Append(styleAtt);
                    }
                    else
                    {
                        groupIndex--;
                        if (groupIndex == -1)
                        {
                            throw eBlock;
                        }
                    }

                } while (!filled);
            }
            else
            {
                throw eBlock;
            }
            return svgDocument.InnerXml;
        }

        /// <summary>
        /// Gives the first element whose text equals internalSignal the id "tps_" followed by the
        /// signal name, and throws if no element matches.
        /// </summary>
        public static string set_internalSignal_ID(string SVG, string internalSignal)
        {
            //SVG Manipulation
            XmlDocument svgDocument;
            Exception eBlock;

            svgDocument = new XmlDocument();
            eBlock = new Exception("Error while search SVG Node for internalSignal: " + internalSignal);

            svgDocument.LoadXml(SVG);
            // The XmlNodeList indexer returns null when the list is empty, which is what the null
            // check below relies on.
            XmlNode labelNode = svgDocument.DocumentElement.SelectNodes($@"//*[text()='{internalSignal}']")[0];

            if (labelNode == null)
            {
                throw eBlock;
            }

            XmlAttribute idAtt = svgDocument.CreateAttribute("id");

            idAtt.Value = "tps_" + internalSignal;
            // SetNamedItem replaces an existing id on the label rather than adding a second one.
            labelNode.Attributes.SetNamedItem(idAtt);
            // Clearing the fixed text length lets the viewer lay out the label at its natural
            // width; a label without one is left as it is.
            if (labelNode.Attributes["textLength"] != null)
                labelNode.Attributes["textLength"].Value = "";

            // Only the first match is tagged; any later elements with the same text keep their
            // attributes.
            return svgDocument.InnerXml;
        }
    }
}
