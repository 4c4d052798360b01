/*
 * Acts on the first command-line argument and works entirely in the current directory. It copies
 * embedded MATLAB scripts and website assets out of the assembly, or deletes those scripts. It can
 * turn MODEL.xml and the optional WSP.xml, MWSP.xml, TPS.xml and SCOPES.xml into JSON files under
 * website\param, rewrite the SVG diagrams from svg into website\svg, or write a data block source
 * file. Each mode reads its own XML inputs from disk and shares no state with other runs. The JSON
 * files, the edited diagrams and the data block refer to each other only through names built the
 * same way from the model name and block paths, such as "<Model>WebVisuInterface" and
 * underscore-joined block paths. FilterEmptySubSystems and FilterSubSystems prune the Block tree
 * used for subsystem navigation.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Web.Script.Serialization;
using System.Linq;
using System.Reflection;
using SWV_Converter.Components;
using System.Text.RegularExpressions;

namespace SWV_Converter
{
    class Program
    {
        /// <summary>
        /// The int result is the process exit code. Only a missing MODEL.xml in -createJsonFiles
        /// returns canNotFindAllFiles. Every other path that ends normally returns NoError,
        /// including an unknown argument, -modifiedODK1500SProject and -createInterfaceDB without
        /// MODEL.xml.
        /// </summary>
        static int Main(string[] args)
        {
            Console.WriteLine("[SWV_Converter]: start Simulink Web Visu Converter V2.0");

            // These lists stay null unless their XML file is found and read in this run. Later
            // steps test them for null to learn whether the file was present, for example when
            // setting the config flags.
            List<TestPointedSignal> TestPointedSignals=null;
            List<WorkspaceParameter> WorkspaceParameters=null;
            List<ModelWorkspaceParameter> ModelWorkspaceParameters=null;
            Model serializedModel = null;
            

            //Main
            if (args.Count() == 0)
            {
                // With no argument, only the launcher script CreateWebVisu.m is written and
                // nothing else is done.
                Console.WriteLine("[SWV_Converter]: Create matlab script for start convert the simulink model.");
                WriteScriptToFolder("CreateWebVisu");
                return ErrorCode.NoError;
            }
            else if (args[0] == "-modifiedODK1500SProject")
            {

            }
            else if (args[0] == "-createJsonFiles")
            {
                //Create Parameter.json file from XML File
                Console.WriteLine("[SWV_Converter - createJsonFiles]: start create Json Files");
                // MODEL.xml is the only required input of this mode. WSP.xml, MWSP.xml, the .scl
                // file, TPS.xml and SCOPES.xml each have a fallback when missing: a dummy file, a
                // false flag or a log line.
                Console.WriteLine("[SWV_Converter - createJsonFiles]: check if the necessary files are available");
                if (File.Exists(Directory.GetCurrentDirectory() + "\\MODEL.xml"))
                {
                    XmlSerializer serializerModel = new XmlSerializer(typeof(Model));
                    serializedModel =(Model)(serializerModel).Deserialize(new StreamReader(Directory.GetCurrentDirectory() + "\\MODEL.xml"));

                    // CreateDirectory also creates the website folder and does nothing if the
                    // folders already exist. Every file this mode writes goes into website\param.
                    Directory.CreateDirectory(Directory.GetCurrentDirectory() + "\\website\\param");
                    //Write the Workspace parameters into the Object
                    
                    //Check if parameter exist, if not -> create empty json file -> web visu must always find the file
                    if (File.Exists(Directory.GetCurrentDirectory() + "\\WSP.xml") == true)
                    {
                        Console.WriteLine("[SWV_Converter - createJsonFiles]: has found WSP.xml and create the json file");
                        //Read workspaceparameters from xml
                        XmlSerializer serializerWSP = new XmlSerializer(typeof(List<WorkspaceParameter>));
                        WorkspaceParameters=(List<WorkspaceParameter>)(serializerWSP).Deserialize(new StreamReader(Directory.GetCurrentDirectory() + "\\WSP.xml"));
                        
                        // Copies the XML-bound Name into the lowercase fields that end up in the
                        // JSON. For model Ctrl and parameter Kp, plcPath becomes
                        // "CtrlWebVisuInterface".Params.Kp and value becomes
                        // :="CtrlWebVisuInterface".Params.Kp: with the quotes included.
                        foreach (WorkspaceParameter parameter in WorkspaceParameters)
                        {
                            parameter.name = parameter.Name;
                            parameter.plcPath = "\""+ serializedModel.Name+"WebVisuInterface\".Params." + parameter.name;
                            parameter.value = ":=\"" + serializedModel.Name + "WebVisuInterface\".Params." + parameter.name + ":";
                        }
                        {
                            if (WorkspaceParameters != null)
                            {
                                JavaScriptSerializer jsonWSP = new JavaScriptSerializer();
                                // JavaScriptSerializer escapes the quotes inside value and plcPath
                                // as \". The Replace below undoes this only after the := marker,
                                // so plcPath keeps its escaped quotes.
                                string jsonparameter = jsonWSP.Serialize(WorkspaceParameters);
                                // The opening brace and the Parameters key are prepended here; the
                                // matching closing brace is appended after the Replace.
                                jsonparameter = "\n{\n\"Parameters\":" + jsonparameter;
                                foreach (WorkspaceParameter parameter in WorkspaceParameters)
                                {
                                    // Each parameter prepends its own line, so these lines come
                                    // out in reverse list order above the JSON body. For the list
                                    // Kp, Ki the file starts with Ki's line, then Kp's, then the
                                    // Parameters object.
                                    jsonparameter= "<!-- AWP_In_Variable Name='\"" + serializedModel.Name + "WebVisuInterface\".Params." + parameter.name + "' -->\n" + jsonparameter;
                                }
                                // Example: the serialized text
                                // :=\"CtrlWebVisuInterface\".Params.Kp: becomes
                                // :="CtrlWebVisuInterface".Params.Kp: inside the JSON string. The
                                // file is therefore a text template with raw quotes, not strict
                                // JSON. The pattern uses serializedModel.Name unchanged, so it
                                // must match the names built in the loop above.
                                jsonparameter = jsonparameter.Replace(":=\\\""+ serializedModel.Name + "WebVisuInterface" + "\\\"", ":=\"" + serializedModel.Name + "WebVisuInterface" + "\"");
                                jsonparameter = jsonparameter + "}";
                                File.WriteAllText(Directory.GetCurrentDirectory() + "\\website\\param\\" + serializedModel.Name + "_WorkspaceParameter.json", jsonparameter);
                            }
                        }
                    }
                    else
                    {
                        Console.WriteLine("[SWV_Converter - createJsonFiles]: has not found WSP.xml and create a dummy json file");
                        // A missing WSP.xml still leaves a file under the expected name. Its
                        // content is the plain word dummy, not JSON, and WorkspaceParameters stays
                        // null, so config.json reports false for it.
                        File.WriteAllText(Directory.GetCurrentDirectory() + "\\website\\param\\" + serializedModel.Name + "_WorkspaceParameter.json", "dummy");
                    }

                    // The same steps as for WSP.xml, applied to the model workspace list. Only the
                    // output file name differs.
                    if (File.Exists(Directory.GetCurrentDirectory() + "\\MWSP.xml") == true)
                    {
                        XmlSerializer serializerMWSP = new XmlSerializer(typeof(List<ModelWorkspaceParameter>));
                        ModelWorkspaceParameters = (List<ModelWorkspaceParameter>)(serializerMWSP).Deserialize(new StreamReader(Directory.GetCurrentDirectory() + "\\MWSP.xml"));
                        foreach (ModelWorkspaceParameter parameter in ModelWorkspaceParameters)
                        {
                            parameter.name = parameter.Name;
                            parameter.plcPath = "\"" + serializedModel.Name + "WebVisuInterface\".Params." + parameter.name;
                            parameter.value = ":=\"" + serializedModel.Name + "WebVisuInterface\".Params." + parameter.name + ":";
                        }
                        {
                            if (ModelWorkspaceParameters != null)
                            {
                                JavaScriptSerializer jsonMWSP = new JavaScriptSerializer();
                                string jsonparameter = jsonMWSP.Serialize(ModelWorkspaceParameters);
                                jsonparameter = "\n{\n\"Parameters\":" + jsonparameter;
                                foreach (ModelWorkspaceParameter parameter in ModelWorkspaceParameters)
                                {
                                    jsonparameter = "<!-- AWP_In_Variable Name='\"" + serializedModel.Name + "WebVisuInterface\".Params." + parameter.name + "' -->\n" + jsonparameter;
                                }
                                jsonparameter = jsonparameter.Replace(":=\\\"" + serializedModel.Name + "WebVisuInterface" + "\\\"", ":=\"" + serializedModel.Name + "WebVisuInterface" + "\"");
                                jsonparameter = jsonparameter + "}";
                                File.WriteAllText(Directory.GetCurrentDirectory() + "\\website\\param\\" + serializedModel.Name + "_ModelWorkspaceParameter.json", jsonparameter);
                            }
                        }
                    }else
                    {
                        // Like the WSP.xml fallback, this writes the literal text dummy, and the
                        // ModelWorkspaceParameter config flag stays false.
                        Console.WriteLine("[SWV_Converter - createJsonFiles]: has not found MWSP.xml and create a dummy json file");
                        File.WriteAllText(Directory.GetCurrentDirectory() + "\\website\\param\\" + serializedModel.Name + "_ModelWorkspaceParameter.json", "dummy");
                    }

                    {
                        //Globale Parameter
                        string fileToParse = Directory.GetCurrentDirectory() + "\\" + serializedModel.Name.Replace(' ', '_') + "_Target_1500S_V2_0_grt_Output" + "\\" + serializedModel.Name.Replace(' ', '_') + "_ODK" + "\\STEP7" + "\\" + serializedModel.Name.Replace(' ','_') + "_ODK.scl";
                        // The .scl path replaces spaces in the model name with underscores. Model
                        // "My Ctrl" gives
                        // My_Ctrl_Target_1500S_V2_0_grt_Output\My_Ctrl_ODK\STEP7\My_Ctrl_ODK.scl.
                        // If this file is missing, no _Parameter.json is written and the config
                        // flag computed from its existence is false.
                        if (System.IO.File.Exists(fileToParse))
                        {
                            // Captures, lazily, the first STRUCT ... END_STRUCT that follows TYPE
                            // "<Model>Params". This lookup uses the model name with its spaces
                            // kept. Only the first match is used below.
                            MatchCollection parameterDefinitionMatches = Regex.Matches(File.ReadAllText(fileToParse), "TYPE \"" + serializedModel.Name + "Params\"[\\S\\s]*?(STRUCT[\\S\\s]*?END_STRUCT)");
                            var export = new List<Parameter>();
                            if (parameterDefinitionMatches.Count > 0)
                            {
                                // Each entry needs a quoted name, a colon, text up to the first
                                // semicolon, and then bracketed text later on the same line,
                                // because . does not cross newlines. For "Kp" : LREAL; // [Gain1]
                                // the groups are Kp, LREAL and Gain1, so with model Ctrl the
                                // BlockID is Ctrl/Gain1.
                                MatchCollection Entries = Regex.Matches(parameterDefinitionMatches[0].Groups[1].Value, "\"(.*?)\" : (.*?);.*?\\[(.*?)\\]");
                                if (Entries.Count > 0)
                                {
                                    foreach (Match entity in Entries)
                                    {
                                        string name = entity.Groups[1].Value;
                                        string datatype = entity.Groups[2].Value;
                                        string BlockID = serializedModel.Name + "/" + entity.Groups[3].Value;
                                        // The type must equal LREAL or REAL exactly, with case
                                        // sensitivity. An entry such as "Kp" : LREAL := 2.0;
                                        // captures "LREAL := 2.0" as its type and is skipped.
                                        if (datatype == "LREAL" || datatype == "REAL")
                                        {
                                            export.Add(new Parameter());
                                            export.Last().name = name;
                                            export.Last().value = ":=\"" + serializedModel.Name+ "WebVisuInterface\".Params." + name + ":";
                                            export.Last().plcPath = "\"" + serializedModel.Name + "WebVisuInterface\".Params." + name;
                                            export.Last().BlockID = BlockID;
                                        }
                                        
                                    }
                                }
                            }
                            
                            // Serialized even when export is empty, so an .scl file with no
                            // matching entries still produces a _Parameter.json whose Parameters
                            // array is [].
                            JavaScriptSerializer jsonParameter = new JavaScriptSerializer();
                            string jsonparameter = jsonParameter.Serialize(export);
                            jsonparameter = "\n{\n\"Parameters\":" + jsonparameter;
                            foreach (Parameter parameter in export)
                            {
                                jsonparameter = "<!-- AWP_In_Variable Name='\"" + serializedModel.Name + "WebVisuInterface\".Params." + parameter.name + "' -->\n" + jsonparameter;
                            }
                            jsonparameter = jsonparameter.Replace(":=\\\"" + serializedModel.Name + "WebVisuInterface" + "\\\"", ":=\"" + serializedModel.Name + "WebVisuInterface" + "\"");
                            jsonparameter = jsonparameter + "}";
                            File.WriteAllText(Directory.GetCurrentDirectory() + "\\website\\param\\" + serializedModel.Name + "_Parameter.json", jsonparameter);
                        }

                    }
                    //Create Model.json file from XML File
                    if (serializedModel != null)
                    {
                        // json is built from serializedModel and then pruned in place. The pruning
                        // below acts on json.Blocks, the tree written to Model.json.
                        Model json = new Model(serializedModel);

                        // The order matters. Empty subsystems go first, and only then are leaf
                        // blocks removed, so a subsystem that held only leaf blocks stays in the
                        // tree with an empty list. Run the other way round, that subsystem would
                        // be emptied first and then deleted.
                        FilterEmptySubSystems(ref json.Blocks);
                        FilterSubSystems(ref json.Blocks);
                        // The root entry points at the main diagram ./svg/<Model>.svg.
                        // FilterSubSystems has already rewritten every child's FullBlockPath in
                        // the same ./svg/...svg form.
                        json.FullBlockPath = "./svg/" + json.Name + ".svg";
                       
                        //Convert xml file to json file
                        JavaScriptSerializer jsonModel = new JavaScriptSerializer();
                        string jsonparameter = jsonModel.Serialize(json);
                        File.WriteAllText(Directory.GetCurrentDirectory() + "\\website\\param\\Model.json", jsonparameter);
                    }
                    //Create config file
                    {
                        // config.json tells the website which model files exist, through the model
                        // name, one flag per parameter source and the main SVG path.
                        Config cfg = new Config();
                        cfg.ModelName =serializedModel.Name;
                        // This flag tells whether a _Parameter.json was written above.
                        cfg.Parameter = File.Exists(Directory.GetCurrentDirectory() + "\\website\\param\\" + serializedModel.Name + "_Parameter.json");
                        // These flags follow whether the XML was read in this run. The dummy files
                        // written above leave them false.
                        if (WorkspaceParameters!=null)
                        {
                            cfg.WorkspaceParameter = true;
                        }
                        if(ModelWorkspaceParameters!=null)
                        {
                            cfg.ModelWorkspaceParameter = true;
                        }
                        // Appends <Model>.svg to whatever MainModelSvg a new Config holds.
                        cfg.MainModelSvg = cfg.MainModelSvg + serializedModel.Name + ".svg";
                        if(cfg!=null)
                        {
                            JavaScriptSerializer jsonConfig = new JavaScriptSerializer();
                            string jsonparameter = jsonConfig.Serialize(cfg);
                            File.WriteAllText(Directory.GetCurrentDirectory() + "\\website\\param\\config.json", jsonparameter);
                        }
                    }
                    if (serializedModel != null)
                    {
                        Console.WriteLine("[SWV_Converter - createJsonFiles]: start to create TestPointedSignals.json");
                        if (File.Exists(Directory.GetCurrentDirectory() + "\\TPS.xml") == true)
                        {
                            XmlSerializer serializerTPS = new XmlSerializer(typeof(List<TestPointedSignal>));
                            TestPointedSignals= (List<TestPointedSignal>)(serializerTPS).Deserialize(new StreamReader(Directory.GetCurrentDirectory() + "\\TPS.xml"));
                            Console.WriteLine("[SWV_Converter - createJsonFiles]: has found and read TPS.xml");
                            // A template whose WRITE_TPS_HERE placeholder is replaced below.
                            // WriteEnabled and Time point at the WriteParameters and RunTime
                            // members that -createInterfaceDB declares in the data block.
                            string jsonstring = "{\n\t\"WriteEnabled\":\":=\"" + serializedModel.Name + "WebVisuInterface\".WriteParameters:\",\n" +
                                                "\t\"Time\":\":=\"" + serializedModel.Name+ "WebVisuInterface\".RunTime:\",\n" +
                                                "\t\"TestPointedSignals\":[\n" +
                                                "WRITE_TPS_HERE" + "\n]\n}";
                            // With an empty TPS.xml list nothing is written, so
                            // TestPointedSignals.json does not exist afterwards.
                            if (TestPointedSignals.Count > 0)
                            {
                                string jsontemp = "";
                                foreach (TestPointedSignal TPS in TestPointedSignals)
                                {
                                    Console.WriteLine("[SWV_Converter - createJsonFiles]: add TPS to web visu " + TPS.SignalName);
                                    // The comma is chosen by comparing object references with the
                                    // list's last element. For signals u1, u2 the result is
                                    // ":="CtrlWebVisuInterface".InternalModelSignals.u1:",
                                    // followed by the same for u2 with no trailing comma.
                                    if (TestPointedSignals.Last() != TPS)
                                    {
                                        jsontemp = jsontemp + "\":=\"" + serializedModel.Name + "WebVisuInterface\".InternalModelSignals." + TPS.SignalName + ":\",\n";
                                    }
                                    else
                                    {
                                        jsontemp = jsontemp + "\":=\"" + serializedModel.Name + "WebVisuInterface\".InternalModelSignals." + TPS.SignalName + ":\"\n";
                                    }
                                }
                                jsonstring = jsonstring.Replace("WRITE_TPS_HERE", jsontemp);
                                Console.WriteLine("[SWV_Converter - createJsonFiles]: Write TestPointedSignals.json");
                                File.WriteAllText(Directory.GetCurrentDirectory() + "\\website\\param\\TestPointedSignals.json", jsonstring);
                            }

                        }
                        else
                        {
                            Console.WriteLine("[SWV_Converter - createJsonFiles]: can't find TPS.xml");
                        }
                    }
                    if (serializedModel != null)
                    {
                        Console.WriteLine("[SWV_Converter - createJsonFiles]: start to create ModelName_TestPointedSignals.json");
                        if (File.Exists(Directory.GetCurrentDirectory() + "\\TPS.xml") == true)
                        {
                            XmlSerializer serializerTPS = new XmlSerializer(typeof(List<TestPointedSignal>));
                            // TPS.xml is read again for a second file. Its name is fixed as
                            // Model_TestPointedSignals.json, whatever the model is called.
                            TestPointedSignals = (List<TestPointedSignal>)(serializerTPS).Deserialize(new StreamReader(Directory.GetCurrentDirectory() + "\\TPS.xml"));
                            Console.WriteLine("[SWV_Converter - createJsonFiles]: has found and read TPS.xml");
                            if (TestPointedSignals.Count > 0)
                            {
                                string jsonstring = "{\n\t\"TestPointedSignals\":[\n\t\t";
                                foreach (TestPointedSignal TPS in TestPointedSignals)
                                {
                                    
                                    if (TestPointedSignals.Last() != TPS)
                                    {
                                        // Each signal becomes {"Name":"u1","id":"tps_u1"}; the
                                        // comma is left off only for the last element.
                                        jsonstring = jsonstring + "{\n" + "\"Name\":\"" + TPS.SignalName + "\",\"id\":\"tps_" + TPS.SignalName+ "\"},";
                                    }
                                    else
                                    {
                                        jsonstring = jsonstring + "{\n" + "\"Name\":\"" + TPS.SignalName + "\",\"id\":\"tps_" + TPS.SignalName + "\"}";
                                    }
                                }
                                jsonstring = jsonstring + "\n]\n}";
                                Console.WriteLine("[SWV_Converter - createJsonFiles]: Write ModelName_TestPointedSignals.json");
                                File.WriteAllText(Directory.GetCurrentDirectory() + "\\website\\param\\Model_TestPointedSignals.json", jsonstring);
                            }
                        }
                        else
                        {
                            Console.WriteLine("[SWV_Converter - createJsonFiles]: can't find TPS.xml");
                        }
                    }
                    if (serializedModel != null)
                    {
                        Console.WriteLine("[SWV_Converter - createJsonFiles]: start to create simulink scope configurations");
                        if (File.Exists(Directory.GetCurrentDirectory() + "\\SCOPES.xml") == true)
                        {
                            // Each scope gets its own TraceConfig file.
                            XmlSerializer serializerScopes = new XmlSerializer(typeof(List<SWV_Converter.Components.Scope>));
                            List<SWV_Converter.Components.Scope> serializedScopes = (List<SWV_Converter.Components.Scope>)(serializerScopes).Deserialize(new StreamReader(Directory.GetCurrentDirectory() + "\\SCOPES.xml"));
                            Console.WriteLine("[SWV_Converter - createJsonFiles]: has found and read SCOPES.xml");
                            {
                                foreach (SWV_Converter.Components.Scope scope in serializedScopes)
                                {
                                    Console.WriteLine("[SWV_Converter - createJsonFiles]: create TraceConfig for " + scope.Name);
                                    TraceConfig cfg = new TraceConfig();
                                    cfg.Inputs = new List<string>();
                                    cfg.Name = scope.Name;
                                    cfg.FullBlockpath = scope.FullBlockPath;
                                    foreach (string inp in scope.Inputs)
                                    {
                                        cfg.Inputs.Add(inp);   
                                    }
                                    JavaScriptSerializer jsonConfig = new JavaScriptSerializer();
                                    string jsonparameter = jsonConfig.Serialize(cfg);
                                    jsonparameter = "{\"TraceConfig\": " + jsonparameter + "}";
                                    // The file name is FullBlockPath with slashes turned into
                                    // underscores and spaces kept: Ctrl/Sub/Scope1 becomes
                                    // Ctrl_Sub_Scope1.json. add_scope_setting receives the same
                                    // transformed path, which is how a diagram links to this file.
                                    File.WriteAllText(Directory.GetCurrentDirectory() + "\\website\\param\\" + scope.FullBlockPath.Replace("/", "_") + ".json", jsonparameter);
                                }
                            }
                        }
                        else
                        {
                            Console.WriteLine("[SWV_Converter - createJsonFiles]: can't find SCOPES.xml");
                        }


                    }
                    // Returns once all steps have run, whether or not the optional inputs were
                    // found.
                    return ErrorCode.NoError;
                }
                else
                {
                    Console.WriteLine("[SWV_Converter - createJsonFiles]: ERROR: can't find all necessary files");
                    return ErrorCode.canNotFindAllFiles;
                }
            }
            else if (args[0] == "-createScripts")
            {
                //Recreate the matlab Scripts which are needed or parameter
                WriteScriptToFolder("get_internalSignals");
                // All eight helper scripts are written next to the executable's working directory,
                // each overwriting any file of the same name.
                WriteScriptToFolder("get_Inports");
                WriteScriptToFolder("get_ModelReflection");
                WriteScriptToFolder("get_Outports");
                WriteScriptToFolder("get_Scopes");
                WriteScriptToFolder("SvgCreator");
                WriteScriptToFolder("get_SpaceParameters");
                WriteScriptToFolder("parseXML");
                return ErrorCode.NoError;
            }
            else if (args[0] == "-deleteScripts")
            {
                //Remove sripts
                File.Delete(Directory.GetCurrentDirectory() + "\\get_internalSignals.m");
                // File.Delete does not throw when a file is absent, so this mode also works after
                // a partial or repeated run.
                File.Delete(Directory.GetCurrentDirectory() + "\\get_Inports.m");
                File.Delete(Directory.GetCurrentDirectory() + "\\get_ModelReflection.m");
                File.Delete(Directory.GetCurrentDirectory() + "\\get_Outports.m");
                File.Delete(Directory.GetCurrentDirectory() + "\\get_Scopes.m");
                File.Delete(Directory.GetCurrentDirectory() + "\\SvgCreator.m");
                File.Delete(Directory.GetCurrentDirectory() + "\\get_SpaceParameters.m");
                File.Delete(Directory.GetCurrentDirectory() + "\\parseXML.m");
                return ErrorCode.NoError;
            }
            else if (args[0] == "-modifiedSvgGraphics")
            {
                Model modelStruct = null;
                // Without MODEL.xml this mode only logs and then falls through to the folder
                // creation below, returning NoError.
                if (File.Exists(Directory.GetCurrentDirectory() + "\\MODEL.xml") == true)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Model));
                    modelStruct = (Model)serializer.Deserialize(new StreamReader(Directory.GetCurrentDirectory() + "\\MODEL.xml"));
                    Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: has found and read MODEL.xml");
                }
                else
                {
                    Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: can't find MODEL.xml");
                }
                if (modelStruct != null)
                {
                    Directory.CreateDirectory(Directory.GetCurrentDirectory() + "\\website\\svg");
                    // Every diagram of the model in .\svg is processed and written to website\svg
                    // under the same file name.
                    var files = Directory.GetFiles(Directory.GetCurrentDirectory() + "\\svg");
                    // The svg folder in the current directory must exist; Directory.GetFiles
                    // throws DirectoryNotFoundException otherwise. Every file in it is treated as
                    // a diagram, whatever its extension.
                    foreach (string file in files)
                    {
                        string sfile = File.ReadAllText(file);
                        FileInfo fi = new FileInfo(file);


                        // Every diagram passes through remove_all with "<defs>" before any
                        // block-specific edit is made.
                        sfile = SVG_Editor.remove_all(sfile, "<defs>");
                        string BlockFullPath = modelStruct.Name;
                        // The root diagram is recognized only when the file name equals the model
                        // name plus .svg exactly, spaces included. Every other file goes to the
                        // path search in the else branch.
                        if (BlockFullPath + ".svg" == fi.Name)
                        {
                            // Top-level blocks are handled by BlockType. SubSystem gets
                            // navigation, Inport and Outport get nothing, Scope gets a trace link,
                            // and every other type gets a parameter setting.
                            foreach (Block block in modelStruct.Blocks)
                            {
                                if (block.BlockType == "SubSystem")
                                {
                                    Block subSystem = new Block();
                                    subSystem.Name = block.Name;
                                    subSystem.BlockType = block.BlockType;
                                    // The navigation target uses the block path with slashes
                                    // turned into underscores and spaces dropped, as the diagrams
                                    // are named and as FilterSubSystems does.
                                    subSystem.FullBlockPath = "./svg/" + block.FullBlockPath.Replace("/", "_").Replace(" ", "") + ".svg";
                                    subSystem.Blocks = new List<Block>();
                                    JavaScriptSerializer jsonSubSystemList = new JavaScriptSerializer();
                                    // Only direct child subsystems go into the navigation list.
                                    // Leaf blocks inside the subsystem are not listed.
                                    foreach (Block subSystemBlock in block.Blocks)
                                    {
                                        
                                        if (subSystemBlock.BlockType == "SubSystem")
                                        {
                                            // A copy: the filter below drops empty subsystems
                                            // inside it too, and later diagrams are found in
                                            // the model's own lists.
                                            subSystem.Blocks.Add(jsonSubSystemList.Deserialize<Block>(jsonSubSystemList.Serialize(subSystemBlock)));
                                        }
                                    }
                                    // Pruning works on the copies, so the model's own tree keeps
                                    // its empty subsystems for the diagrams that are processed
                                    // later.
                                    FilterEmptySubSystems(ref subSystem.Blocks);

                                    // A failing edit only logs. sfile keeps its value from before
                                    // the call because the assignment never happens, and the
                                    // remaining blocks are still processed.
                                    try
                                    {
                                        sfile = SVG_Editor.add_subsystem_navigation(sfile, block.Name, (jsonSubSystemList.Serialize(subSystem)));
                                    }
                                    catch (Exception)
                                    {
                                        Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: Error while editing svg for Block: " + block.Name + " with FullBlockPath: " + block.FullBlockPath + " at SVG File:" + file);
                                    }
                                }
                                else if((block.BlockType == "Inport") || (block.BlockType == "Outport"))
                                {
                                    //[20180208] parameter setting for root model's inport and outport block are disabled
                                }
                                else if(block.BlockType == "Scope")
                                {
                                    try
                                    {
                                        Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: start to link Scope with trace function");
                                        if (File.Exists(Directory.GetCurrentDirectory() + "\\SCOPES.xml") == true)
                                        {
                                            XmlSerializer serializerScopes = new XmlSerializer(typeof(List<SWV_Converter.Components.Scope>));
                                            // SCOPES.xml is read again for every Scope block.
                                            // Matching is by block name only, so every entry with
                                            // the same Name is applied to this diagram, even one
                                            // whose path lies elsewhere in the model.
                                            List<SWV_Converter.Components.Scope> serializedScopes = (List<SWV_Converter.Components.Scope>)(serializerScopes).Deserialize(new StringReader(File.ReadAllText(Directory.GetCurrentDirectory() + "\\SCOPES.xml")));
                                            Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: has found and read SCOPES.xml");
                                            foreach (SWV_Converter.Components.Scope scope in serializedScopes)
                                            {
                                                if (scope.Name == block.Name)
                                                {
                                                    sfile = SVG_Editor.add_scope_setting(sfile, block.Name, scope.FullBlockPath.Replace("/", "_"));
                                                }
                                            }
                                            
                                        }
                                        else
                                        {
                                            Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: can  not find SCOPES.xml");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: Error while linking Scope: " + block.Name + " at SVG File:" + file + ": " + ex.Message);
                                    }

                                }else
                                {
                                    try
                                    {
                                        sfile = SVG_Editor.add_param_setting(sfile, block.Name, block.FullBlockPath);
                                    }
                                    catch(Exception)
                                    {
                                        Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: Error while editing svg for Block: " + block.Name + " with FullBlockPath: " + block.FullBlockPath + " at SVG File:" + file);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Resolves which subsystem this file belongs to by matching name
                            // prefixes level by level. For example, Ctrl_A_B.svg first matches the
                            // prefix Ctrl_A_, descends into A, then matches Ctrl_A_B.svg exactly.
                            // Block names lose their spaces here, but the model name does not.
                            // A pass that matches no block ends the search: the file is no
                            // diagram of the model and is left out.
                            List<Block> bks = modelStruct.Blocks;
                            Block subsys = null;
                            string searchedPath = null;
                            // The loop stops once an exact file-name match has extended
                            // BlockFullPath to the file's own name, or when a pass leaves
                            // BlockFullPath unchanged. A prefix match changes BlockFullPath, so
                            // the next pass scans the child list again from index 0.
                            while (BlockFullPath+ ".svg" != fi.Name && BlockFullPath != searchedPath)
                            {
                                searchedPath = BlockFullPath;
                                for(int i = 0; i < bks.Count; i++)
                                {
                                    Block block = bks[i];
                                    // An exact match records the subsystem whose diagram this is;
                                    // a prefix match only moves one level deeper.
                                    if (fi.Name == BlockFullPath + "_" + block.Name.Replace(" ", "")+".svg")
                                    {
                                        subsys = block;
                                        BlockFullPath = BlockFullPath + "_" + block.Name.Replace(" ", "");
                                        break;
                                    }
                                    else if(fi.Name.StartsWith( BlockFullPath +"_"+ block.Name.Replace(" ", "")+"_"))
                                    {
                                        bks = block.Blocks;
                                        BlockFullPath = BlockFullPath + "_" + block.Name.Replace(" ", "");
                                    }
                                }
                            }
                            if (subsys == null)
                            {
                                Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: no subsystem of the model fits SVG File:" + file + ", it is left out");
                                // continue also skips the TPS step and the write, so no copy of
                                // this file appears in website\svg.
                                continue;
                            }
                            // Inside a subsystem diagram, Scope blocks are handled first, then
                            // SubSystem, Inport and Outport, and then all remaining types.
                            foreach (Block block in subsys.Blocks)
                            {
                                if (block.BlockType == "Scope")
                                {
                                    try
                                    {
                                        Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: start to link Scope with trace function");
                                        if (File.Exists(Directory.GetCurrentDirectory() + "\\SCOPES.xml") == true)
                                        {
                                            XmlSerializer serializerScopes = new XmlSerializer(typeof(List<SWV_Converter.Components.Scope>));
                                            List<SWV_Converter.Components.Scope> serializedScopes = (List<SWV_Converter.Components.Scope>)(serializerScopes).Deserialize(new StringReader(File.ReadAllText(Directory.GetCurrentDirectory() + "\\SCOPES.xml")));
                                            Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: has found and read SCOPES.xml");
                                            foreach (SWV_Converter.Components.Scope scope in serializedScopes)
                                            {
                                                if (scope.Name == block.Name)
                                                {
                                                    sfile = SVG_Editor.add_scope_setting(sfile, block.Name, scope.FullBlockPath.Replace("/", "_"));
                                                }
                                            }

                                        }
                                        else
                                        {
                                            Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: can  not find SCOPES.xml");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: Error while linking Scope: " + block.Name + " at SVG File:" + file + ": " + ex.Message);
                                    }

                                }
                                else if (block.BlockType == "SubSystem")
                                {
                                    //Create subsystem object for json
                                    Block subSystem = new Block();
                                    subSystem.Name = block.Name;
                                    subSystem.BlockType = block.BlockType;
                                    // The same path form as FilterSubSystems produces. Ctrl/Sub
                                    // A/Inner becomes ./svg/Ctrl_SubA_Inner.svg.
                                    subSystem.FullBlockPath = "./svg/" + block.FullBlockPath.Replace("/", "_").Replace(" ", "") + ".svg";
                                    subSystem.Blocks = new List<Block>();
                                    foreach (Block subSystemBlock in block.Blocks)
                                    {
                                        if (subSystemBlock.BlockType == "SubSystem")
                                        {
                                            // Here the child subsystems are added by reference and
                                            // not pruned, so nested subsystems that are empty
                                            // still appear in the navigation list.
                                            subSystem.Blocks.Add(subSystemBlock);
                                        }
                                    }
                                    //Create json object
                                    JavaScriptSerializer jsonSubSystemList = new JavaScriptSerializer();
                                    
                                    // Navigation is skipped only when this subsystem itself
                                    // contains no blocks, whatever their type.
                                    if(block.Blocks.Count != 0) //no navigation for empty subsystem 
                                    {
                                        try
                                        {
                                            sfile = SVG_Editor.add_subsystem_navigation(sfile, block.Name, (jsonSubSystemList.Serialize(subSystem)));
                                        }
                                        catch (Exception)
                                        {
                                            Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: Error while editing svg for Block: " + block.Name + " with FullBlockPath: " + block.FullBlockPath + " at SVG File:" + file);
                                        }
                                    }
                                }
                                else if ((block.BlockType == "Inport") || (block.BlockType == "Outport"))
                                {
                                    //[20180208] parameter setting for inport and outport block are disabled
                                }
                                else
                                {
                                    try
                                    {
                                        sfile = SVG_Editor.add_param_setting(sfile, block.Name, block.FullBlockPath);
                                    }
                                    catch (Exception)
                                    {
                                        Console.WriteLine("[SWV_Converter - modifiedSvgGraphics]: Error while editing svg for Block: " + block.Name + " with FullBlockPath: " + block.FullBlockPath + " at SVG File:" + file);
                                    }
                                }
                            }
                        }
                        // TPS.xml is read again for every diagram, and every signal is passed to
                        // set_internalSignal_ID on every diagram.
                        if(File.Exists(Directory.GetCurrentDirectory()+"\\TPS.xml") == true)
                        {
                            XmlSerializer serializerTPS = new XmlSerializer(typeof(List<TestPointedSignal>));
                            TestPointedSignals = (List<TestPointedSignal>)(serializerTPS).Deserialize(new StringReader(File.ReadAllText(Directory.GetCurrentDirectory() + "\\TPS.xml")));
                            if (TestPointedSignals.Count > 0)
                            {
                                foreach (TestPointedSignal TPS in TestPointedSignals)
                                {
                                    // Any exception from one signal is swallowed without a log
                                    // line, and the next signal is still tried on the current
                                    // sfile.
                                    try
                                    {
                                        sfile = SVG_Editor.set_internalSignal_ID(sfile, TPS.SignalName);
                                    }catch
                                    {

                                    }
                                }
                            }
                        }

                        // The edited diagram keeps its file name, so the ./svg/<name>.svg paths in
                        // Model.json and in the navigation data resolve to these files.
                        File.WriteAllText(Directory.GetCurrentDirectory() + "\\website\\svg\\" + fi.Name, sfile);
                    }
                }
            }

            // Reached by -modifiedSvgGraphics, -modifiedODK1500SProject, -createWebsite,
            // -createInterfaceDB and any unknown argument. All of them get these folders, and the
            // website folder with them.
            Directory.CreateDirectory(Directory.GetCurrentDirectory() + "\\website\\js");
            Directory.CreateDirectory(Directory.GetCurrentDirectory() + "\\website\\css");


            // args[0] exists here because an empty argument list returns at the top.
            if (args[0] == "-createWebsite")
            {
                // The asset writers open a StreamWriter in website\css and website\js, which needs
                // the folders created just above; StreamWriter does not create folders itself.
                WriteWebsiteToFolder("css.SWV_ParameterSetting.css", "SWV_ParameterSetting.css", "css\\");
                WriteWebsiteToFolder("css.S7_DiagAlarm.css", "S7_DiagAlarm.css", "css\\");
                WriteWebsiteToFolder("css.S7_framework.css", "S7_framework.css", "css\\");
                WriteWebsiteToFolder("css.SWV_SimulinkScope.css", "SWV_SimulinkScope.css", "css\\");

                WriteWebsiteToFolder("js.angular-sanitize.min.js", "angular-sanitize.min.js", "js\\");
                WriteWebsiteToFolder("js.angular.min.js", "angular.min.js", "js\\");
                WriteWebsiteToFolder("js.ctrl-basic-operations.js", "ctrl-basic-operations.js", "js\\");
                WriteWebsiteToFolder("js.ctrl-model-svg.js", "ctrl-model-svg.js", "js\\");
                WriteWebsiteToFolder("js.ctrl-parameter-setting.js", "ctrl-parameter-setting.js", "js\\");
                WriteWebsiteToFolder("js.jquery-3.2.1.min.js", "jquery-3.2.1.min.js", "js\\");
                WriteWebsiteToFolder("js.jquery.flot.min.js", "jquery.flot.min.js", "js\\");
                WriteWebsiteToFolder("js.jquery.svg.min.js", "jquery.svg.min.js", "js\\");
                WriteWebsiteToFolder("js.module-SWV.js", "module-SWV.js", "js\\");
                WriteWebsiteToFolder("js.Wrapper_SVG_Angular.js", "Wrapper_SVG_Angular.js", "js\\");
                WriteWebsiteToFolder("js.ctrl-trace-handler.js", "ctrl-trace-handler.js", "js\\");
                WriteWebsiteToFolder("js.jquery.flot.time.js", "jquery.flot.time.js", "js\\");
                WriteWebsiteToFolder("js.jquery.flot.navigate.min.js", "jquery.flot.navigate.min.js", "js\\");
                WriteWebsiteToFolder("js.jquery.flot.canvas.min.js", "jquery.flot.canvas.min.js", "js\\");

                // The two-argument overload writes home.html at the website root rather than in a
                // subfolder.
                WriteWebsiteToFolder("home.html", "home.html");
                return ErrorCode.NoError;
            }
            else if (args[0] == "-createInterfaceDB")
            {
                // Writes the source text of the data block whose members the JSON markers refer
                // to.
                Console.WriteLine("[SWV_Converter - createInterfaceDB]: start create SwvInterface DB");
                Console.WriteLine("[SWV_Converter - createInterfaceDB]: check if the necessary files are available");
                if (File.Exists(Directory.GetCurrentDirectory() + "\\MODEL.xml"))
                {
                    XmlSerializer serializerModel = new XmlSerializer(typeof(Model));
                    serializedModel = (Model)(serializerModel).Deserialize(new StreamReader(Directory.GetCurrentDirectory() + "\\MODEL.xml"));
                    string interface_string = "";
                    //write head of db
                    interface_string = interface_string + "DATA_BLOCK \"" + serializedModel.Name + "WebVisuInterface" + "\"" + Environment.NewLine;
                    interface_string = interface_string + @"{ S7_Optimized_Access := 'TRUE' }" + Environment.NewLine;
                    interface_string = interface_string + @"VERSION : 2.0" + Environment.NewLine;
                    interface_string = interface_string + @"NON_RETAIN" + Environment.NewLine;
                    interface_string = interface_string + @"   VAR" + Environment.NewLine;
                    //write params into db
                    if (File.Exists(Directory.GetCurrentDirectory() + "\\WSP.xml") | File.Exists(Directory.GetCurrentDirectory() + "\\MWSP.xml"))
                    {
                        if (File.Exists(Directory.GetCurrentDirectory() + "\\WSP.xml"))
                        {
                            //Read workspaceparameters from xml
                            XmlSerializer serializerWSP = new XmlSerializer(typeof(List<WorkspaceParameter>));
                            WorkspaceParameters = (List<WorkspaceParameter>)(serializerWSP).Deserialize(new StreamReader(Directory.GetCurrentDirectory() + "\\WSP.xml"));
                        }
                        if (File.Exists(Directory.GetCurrentDirectory() + "\\MWSP.xml"))
                        {
                            //Read modelworkspaceparameters from xml
                            XmlSerializer serializerMWSP = new XmlSerializer(typeof(List<ModelWorkspaceParameter>));
                            ModelWorkspaceParameters = (List<ModelWorkspaceParameter>)(serializerMWSP).Deserialize(new StreamReader(Directory.GetCurrentDirectory() + "\\MWSP.xml"));
                        }
                            //write parameters into IO
                        if(WorkspaceParameters != null | ModelWorkspaceParameters != null)
                        {
                            // The member's type is "<Model>Params", the same TYPE name that
                            // -createJsonFiles looks for in the generated .scl file.
                            interface_string = interface_string + @"      Params : """ + serializedModel.Name + @"Params"";" + Environment.NewLine;
                        }else
                        {
                            Console.WriteLine("[SWV_Converter - createInterfaceDB]: error while writing params into WebVisuInterface. Please check parameters");
                        }
                            
                    }
                    //write TPS into db
                    if (File.Exists(Directory.GetCurrentDirectory() + "\\TPS.xml") == true)
                    {
                        XmlSerializer serializerTPS = new XmlSerializer(typeof(List<TestPointedSignal>));
                        TestPointedSignals = (List<TestPointedSignal>)(serializerTPS).Deserialize(new StreamReader(Directory.GetCurrentDirectory() + "\\TPS.xml"));
                        // Only the presence of TPS.xml matters here. The member is declared with
                        // type "<Model>InternalModelSignals", and the individual signals are not
                        // listed in this text.
                        interface_string = interface_string + @"      InternalModelSignals : """ + serializedModel.Name + @"InternalModelSignals"";" + Environment.NewLine;
                    }
                    else
                    {
                        Console.WriteLine("[SWV_Converter - createInterfaceDB]: error while writing internalmodelsignals into WebVisuInterface. Please check InternalModelSignals");
                    }
                    // RunTime and WriteParameters are always declared, because
                    // TestPointedSignals.json refers to them through its Time and WriteEnabled
                    // entries.
                    interface_string = interface_string + @"      RunTime : LReal;" + Environment.NewLine;
                    interface_string = interface_string + @"      WriteParameters : Bool;" + Environment.NewLine;
                    interface_string = interface_string + @"   END_VAR" + Environment.NewLine;
                    interface_string = interface_string + @"BEGIN" + Environment.NewLine;
                    interface_string = interface_string + @"END_DATA_BLOCK" + Environment.NewLine;
                    // The file goes to the current directory as <Model>WebVisuInterface.db and
                    // overwrites any earlier one. Without MODEL.xml nothing is written.
                    File.WriteAllText(Directory.GetCurrentDirectory() + "\\" + serializedModel.Name + "WebVisuInterface.db", interface_string);
                }
            }

            return ErrorCode.NoError;
        }
        /// <summary>
        /// Copies the embedded resource SWV_Converter.MATLABSkripte.&lt;ScriptName&gt;.m to
        /// &lt;ScriptName&gt;.m in the current directory, replacing an existing file. If no
        /// resource has that name, GetManifestResourceStream returns null and the StreamReader
        /// constructor throws.
        /// </summary>
        private static void WriteScriptToFolder(string ScriptName)
        {
            StreamWriter sw = new StreamWriter(Environment.CurrentDirectory + "\\" + ScriptName + ".m");
            Stream str = Assembly.GetExecutingAssembly().GetManifestResourceStream("SWV_Converter.MATLABSkripte." + ScriptName + ".m");
            StreamReader tstr = new StreamReader(str);
            sw.Write(tstr.ReadToEnd());
            sw.Close();
        }
        /// <summary>
        /// Copies SWV_Converter.WEB.&lt;Ressource&gt; to website\&lt;path&gt;&lt;FileName&gt;. path
        /// is joined without a separator, so it must end with a backslash, as in "css\\".
        /// </summary>
        private static void WriteWebsiteToFolder(string Ressource, string FileName, string path)
        {
            StreamWriter sw = new StreamWriter(Environment.CurrentDirectory + "\\website\\" + path + FileName);

            Stream str = Assembly.GetExecutingAssembly().GetManifestResourceStream("SWV_Converter.WEB." + Ressource);
            StreamReader tstr = new StreamReader(str);
            sw.Write(tstr.ReadToEnd());
            sw.Close();
        }
        /// <summary>
        /// The same copy as the three-argument overload, but the target is the website folder
        /// itself.
        /// </summary>
        private static void WriteWebsiteToFolder(string Ressource, string FileName)
        {
            StreamWriter sw = new StreamWriter(Environment.CurrentDirectory + "\\website\\" + FileName);

            Stream str = Assembly.GetExecutingAssembly().GetManifestResourceStream("SWV_Converter.WEB." + Ressource);
            StreamReader tstr = new StreamReader(str);
            sw.Write(tstr.ReadToEnd());
            sw.Close();
        }
        /// <summary>
        /// Reduces a tree to subsystems only, recursively. For each remaining subsystem it rewrites
        /// FullBlockPath into the diagram path the website loads.
        /// </summary>
        private static void FilterSubSystems(ref List<Block> Blocks)
        {
            // Walks backwards so that removing element i does not shift the indices still to be
            // visited.
            for (int i = Blocks.Count-1; i >=0; i--) //Remove non-subsystem blocks
            {
                if (Blocks[i].BlockType !="SubSystem" )
                {
                    Blocks.Remove(Blocks[i]);
                };
            }
            for (int i = 0; i < Blocks.Count; i++)
            {
                // Spaces are dropped and slashes become underscores. Ctrl/Sub A becomes
                // ./svg/Ctrl_SubA.svg. Each level is rewritten before it recurses, so the whole
                // subtree is converted.
                Blocks[i].FullBlockPath = "./svg/" + Blocks[i].FullBlockPath.Replace("/", "_").Replace(" ", "")+".svg";
                FilterSubSystems(ref Blocks[i].Blocks);

            }

        }
        /// <summary>
        /// Removes subsystems that have no child blocks at all and recurses into the others. Blocks
        /// of other types are never removed.
        /// </summary>
        private static void FilterEmptySubSystems(ref List<Block> Blocks)
        {
            // Walks backwards so that removals keep the remaining indices valid. The i <
            // Blocks.Count check keeps i inside the list.
            for (int i = Blocks.Count - 1; i < Blocks.Count &&i >= 0; i--) //Remove empty subsystems
            {
                if (Blocks[i].BlockType == "SubSystem")
                {
                    if (Blocks[i].Blocks.Count > 0)
                    {
                        // A subsystem is judged before its children are pruned. If A holds only an
                        // empty subsystem B, then B is removed and A stays, now with an empty
                        // list.
                        FilterEmptySubSystems(ref Blocks[i].Blocks);
                    }else
                    {
                        Blocks.Remove(Blocks[i]);
                    }
                    
                };
            }
        }
    }
}
