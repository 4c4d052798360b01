using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using SWV_Converter.Components;
using Xunit;

namespace SWV_Converter.Tests
{
    /// <summary>
    /// Each test starts SWV_Converter.exe as MATLAB does, in a fresh copy of the stubs/ example, and
    /// reads what it wrote.
    /// </summary>
    public class ConverterTests
    {
        /// <summary>
        /// The test output directory, which holds the converter executable, the example folder, the
        /// reference CreateWebVisu.m and plc_webserver.py.
        /// </summary>
        static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Copies every file under Here/example into a new uniquely named temp directory, keeping
        /// relative paths, so no test sees another test's output; empty folders are not copied, and
        /// the target directory only comes into being as the first file is copied.
        /// </summary>
        static string CopyExample()
        {
            string dir = Path.Combine(Path.GetTempPath(), "swv-" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(Here, "example");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Strips the source prefix and its separator, e.g. Here/example/svg/Plant.svg
                // becomes dir/svg/Plant.svg.
                string target = Path.Combine(dir, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return dir;
        }

        /// <summary>
        /// An empty mode starts the converter with no argument, which the first test uses to reach
        /// its default path.
        /// </summary>
        static int Run(string dir, string mode = "")
        {
            string exe = Path.Combine(Here, "SWV_Converter.exe");
            // Under the Mono runtime an .exe cannot be started directly, so mono is launched with
            // the quoted executable path as its first argument.
            bool mono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + mode)
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // MONO_IOMAP=all lets Mono resolve paths case-insensitively and with backslashes.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                // Standard output is drained asynchronously and discarded, so a chatty converter
                // cannot block on a full pipe.
                process.BeginOutputReadLine();
                // After 60 seconds the process is killed; the untimed WaitForExit that follows
                // makes sure it has really ended before ExitCode is read.
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                }
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Reads a file relative to the test directory; a missing file throws and so fails the
        /// test.
        /// </summary>
        static string Read(string dir, string path) => File.ReadAllText(Path.Combine(dir, path));

        /// <summary>
        /// The eight scripts written by -createScripts; parseXML is the only one whose function
        /// header returns a value.
        /// </summary>
        static readonly string[] Scripts = { "get_internalSignals", "get_Inports", "get_ModelReflection", "get_Outports",
                                             "get_Scopes", "SvgCreator", "get_SpaceParameters", "parseXML" };

        [Fact]
        public void NoArgument_WritesTheEntryScript()
        {
            string dir = CopyExample();
            Assert.Equal(ErrorCode.NoError, Run(dir));

            Assert.Equal(File.ReadAllText(Path.Combine(Here, "CreateWebVisu.m")), Read(dir, "CreateWebVisu.m"));
        }

        [Fact]
        public void CreateScripts_WritesTheEightScripts_AndDeleteScriptsRemovesThem()
        {
            string dir = CopyExample();
            Assert.Equal(ErrorCode.NoError, Run(dir, "-createScripts"));
            foreach (string script in Scripts)
            {
                // E.g. parseXML.m must start with "function tree = parseXML(" and get_Inports.m
                // with "function get_Inports(".
                Assert.StartsWith("function " + (script == "parseXML" ? "tree = " : "") + script + "(", Read(dir, script + ".m"));
            }

            Assert.Equal(ErrorCode.NoError, Run(dir, "-deleteScripts"));
            foreach (string script in Scripts)
            {
                Assert.False(File.Exists(Path.Combine(dir, script + ".m")), script);
            }
            // Deleting the scripts must leave the model export in place.
            Assert.True(File.Exists(Path.Combine(dir, "MODEL.xml")));
        }

        [Fact]
        public void CreateJsonFiles_WritesTheParameterSignalModelAndScopeFiles()
        {
            string dir = CopyExample();
            Assert.Equal(ErrorCode.NoError, Run(dir, "-createJsonFiles"));

            // The parameter file opens with one AWP_In_Variable comment per parameter, in model
            // order (Inner_Gain_Gain before Gain_Gain), then a JSON list whose values are ":=...:"
            // tokens for the web server to fill in.
            string parameters = Read(dir, "website/param/Plant_Parameter.json");
            Assert.StartsWith("<!-- AWP_In_Variable Name='\"PlantWebVisuInterface\".Params.Inner_Gain_Gain' -->\n" +
                              "<!-- AWP_In_Variable Name='\"PlantWebVisuInterface\".Params.Gain_Gain' -->\n", parameters);
            Assert.Contains("{\"name\":\"Gain_Gain\",\"value\":\":=\"PlantWebVisuInterface\".Params.Gain_Gain:\"," +
                            "\"plcPath\":\"\\\"PlantWebVisuInterface\\\".Params.Gain_Gain\",\"BlockID\":\"Plant/Gain\"}", parameters);
            // Gain_Mode exists in the example model but must not be listed.
            Assert.DoesNotContain("Gain_Mode", parameters);
            // The file ends with the closing "]}" and no trailing newline.
            Assert.EndsWith("]}", parameters);

            Assert.Contains("\"value\":\":=\"PlantWebVisuInterface\".Params.Kp:\"", Read(dir, "website/param/Plant_WorkspaceParameter.json"));
            // A workspace parameter lists the block paths that use it, here only the P Gain block.
            Assert.Contains("\"References\":[\"Plant/Loop Ctrl/P Gain\"]", Read(dir, "website/param/Plant_WorkspaceParameter.json"));
            Assert.StartsWith("<!-- AWP_In_Variable Name='\"PlantWebVisuInterface\".Params.Ti' -->", Read(dir, "website/param/Plant_ModelWorkspaceParameter.json"));

            string signals = Read(dir, "website/param/TestPointedSignals.json");
            // Time is bound to the data block's RunTime, and the signals follow in order,
            // separated by ",\n", with no comma after the last.
            Assert.Contains("\"Time\":\":=\"PlantWebVisuInterface\".RunTime:\"", signals);
            Assert.Contains("\":=\"PlantWebVisuInterface\".InternalModelSignals.setpoint:\",\n" +
                            "\":=\"PlantWebVisuInterface\".InternalModelSignals.output:\"\n", signals);
            Assert.Contains("\"Name\":\"output\",\"id\":\"tps_output\"}\n]", Read(dir, "website/param/Model_TestPointedSignals.json"));

            // SVG paths come from the block path with spaces removed and "/" turned into "_", e.g.
            // Plant/Loop Ctrl gives ./svg/Plant_LoopCtrl.svg; the root carries no BlockType.
            Assert.Equal("{\"Name\":\"Plant\",\"FullBlockPath\":\"./svg/Plant.svg\",\"Blocks\":[{\"Name\":\"Loop Ctrl\"," +
                         "\"FullBlockPath\":\"./svg/Plant_LoopCtrl.svg\",\"BlockType\":\"SubSystem\",\"Blocks\":[{\"Name\":\"Inner\"," +
                         "\"FullBlockPath\":\"./svg/Plant_LoopCtrl_Inner.svg\",\"BlockType\":\"SubSystem\",\"Blocks\":[]}]}]}",
                         Read(dir, "website/param/Model.json"));
            // All three flags are true because WSP.xml, MWSP.xml and a Params type are all present
            // in the example.
            Assert.Equal("{\"ModelName\":\"Plant\",\"Title\":\"\",\"MainModelSvg\":\"./svg/Plant.svg\",\"version\":\"1.0\"," +
                         "\"Parameter\":true,\"WorkspaceParameter\":true,\"ModelWorkspaceParameter\":true}",
                         Read(dir, "website/param/config.json"));
            // The match is exact, so the space after "TraceConfig": and the key spelling
            // FullBlockpath both matter; Inputs follow the scope's port order.
            Assert.Equal("{\"TraceConfig\": {\"Name\":\"Scope\",\"FullBlockpath\":\"Plant/Scope\",\"Inputs\":[\"setpoint\",\"output\"]}}",
                         Read(dir, "website/param/Plant_Scope.json"));
        }

        [Fact]
        public void CreateJsonFiles_WithoutTheWorkspaceFilesOrTheParamsType_WritesDummiesAndAnEmptyList()
        {
            string dir = CopyExample();
            // Removing both workspace exports and replacing the SCL source with a function block
            // that declares no Params type reaches the fallback branches.
            File.Delete(Path.Combine(dir, "WSP.xml"));
            File.Delete(Path.Combine(dir, "MWSP.xml"));
            File.WriteAllText(Path.Combine(dir, "Plant_Target_1500S_V2_0_grt_Output/Plant_ODK/STEP7/Plant_ODK.scl"), "FUNCTION_BLOCK \"Plant\"\nEND_FUNCTION_BLOCK\n");
            Assert.Equal(ErrorCode.NoError, Run(dir, "-createJsonFiles"));

            // With no Params type the file still holds a valid empty list, with no AWP lines
            // before it.
            Assert.Equal("\n{\n\"Parameters\":[]}", Read(dir, "website/param/Plant_Parameter.json"));
            Assert.Equal("dummy", Read(dir, "website/param/Plant_WorkspaceParameter.json"));
            Assert.Equal("dummy", Read(dir, "website/param/Plant_ModelWorkspaceParameter.json"));
            // The config flags follow which files were written: workspace files written as "dummy"
            // are flagged false.
            Assert.Contains("\"Parameter\":true,\"WorkspaceParameter\":false,\"ModelWorkspaceParameter\":false", Read(dir, "website/param/config.json"));
        }

        [Fact]
        public void CreateJsonFiles_WithoutModelXml_ReturnsTheMissingFilesCode()
        {
            string dir = CopyExample();
            File.Delete(Path.Combine(dir, "MODEL.xml"));

            // Unix keeps only the low byte of an exit code, so only that byte is compared.
            Assert.Equal(ErrorCode.canNotFindAllFiles & 0xFF, Run(dir, "-createJsonFiles") & 0xFF);
            // The missing input is detected before any output, so no website folder exists.
            Assert.False(Directory.Exists(Path.Combine(dir, "website")));
        }

        [Fact]
        public void ModifiedSvgGraphics_AddsClickHandlersAndSignalIds()
        {
            string dir = CopyExample();
            Assert.Equal(ErrorCode.NoError, Run(dir, "-modifiedSvgGraphics"));

            string model = Read(dir, "website/svg/Plant.svg");
            // Definitions are removed from the copied diagram.
            Assert.DoesNotContain("<defs>", model);
            Assert.Contains("<g fill=\"#ffffff\" stroke=\"#000000\" onmousedown=\"parent.WrapperSvgAngular('Plant/Gain');\" style=\"cursor: pointer;\"><path d=\"M90 75", model);
            // Searching only after the Loop Ctrl handler checks that its rectangle follows the
            // handler; if the handler is absent, IndexOf gives -1 and Substring throws.
            Assert.Contains("<rect x=\"180\" y=\"70\"", model.Substring(model.IndexOf("parent.WrapperOpenSvg({'Name':'Loop Ctrl','FullBlockPath':'./svg/Plant_LoopCtrl.svg'")));
            // A scope opens its trace by model name plus scope name, here Plant_Scope.
            Assert.Contains("onmousedown=\"parent.WrapperOpenTrace('Plant_Scope');\"", model);
            // Signal labels get id tps_<signal name>, and the setpoint label keeps an empty
            // textLength attribute.
            Assert.Contains("<text x=\"52\" y=\"84\" textLength=\"\" id=\"tps_setpoint\">setpoint</text>", model);
            // The output label has no textLength.
            Assert.Contains("<text x=\"264\" y=\"84\" id=\"tps_output\">output</text>", model);

            // Inner's label is the last group of its parent's diagram.
            Assert.Contains("onmousedown=\"parent.WrapperOpenSvg({'Name':'Inner','FullBlockPath':'./svg/Plant_LoopCtrl_Inner.svg'",
                            Read(dir, "website/svg/Plant_LoopCtrl.svg"));
            // Handlers inside nested diagrams carry the full block path from the model root.
            Assert.Contains("parent.WrapperSvgAngular('Plant/Loop Ctrl/Inner/Inner Gain');", Read(dir, "website/svg/Plant_LoopCtrl_Inner.svg"));
            // Filter, an empty subsystem inside Inner, must stay in the model while the navigation of
            // the model's diagram is built, or its own diagram is not found when it is read later.
            Assert.True(File.Exists(Path.Combine(dir, "website/svg/Plant_LoopCtrl_Inner_Filter.svg")));
        }

        [Fact]
        public void ModifiedSvgGraphics_WithoutTpsWithAStrayDiagramAndAHiddenSubsystemName_LinksTheRest()
        {
            string dir = CopyExample();
            // Without TPS.xml, with a stray diagram whose name keeps the space, and with the Empty
            // label blanked, the conversion must still succeed.
            File.Delete(Path.Combine(dir, "TPS.xml"));
            File.Copy(Path.Combine(dir, "svg/Plant_LoopCtrl.svg"), Path.Combine(dir, "svg/Plant_Loop Ctrl.svg"));
            File.WriteAllText(Path.Combine(dir, "svg/Plant.svg"), Read(dir, "svg/Plant.svg").Replace(">Empty</text>", "></text>"));
            Assert.Equal(ErrorCode.NoError, Run(dir, "-modifiedSvgGraphics"));

            Assert.Contains("onmousedown=\"parent.WrapperOpenTrace('Plant_Scope');\"", Read(dir, "website/svg/Plant.svg"));
            Assert.True(File.Exists(Path.Combine(dir, "website/svg/Plant_LoopCtrl.svg")));
            // Only diagrams matching a model subsystem are written; the stray copy is not.
            Assert.False(File.Exists(Path.Combine(dir, "website/svg/Plant_Loop Ctrl.svg")));
        }

        /// <summary>
        /// Every stylesheet and script that home.html must load, as paths relative to the website
        /// folder.
        /// </summary>
        static readonly string[] WebFiles =
        {
            "css/SWV_ParameterSetting.css", "css/S7_DiagAlarm.css", "css/S7_framework.css", "css/SWV_SimulinkScope.css",
            "js/angular-sanitize.min.js", "js/angular.min.js", "js/ctrl-basic-operations.js", "js/ctrl-model-svg.js",
            "js/ctrl-parameter-setting.js", "js/jquery-3.2.1.min.js", "js/jquery.flot.min.js", "js/jquery.svg.min.js",
            "js/module-SWV.js", "js/Wrapper_SVG_Angular.js", "js/ctrl-trace-handler.js", "js/jquery.flot.time.js",
            "js/jquery.flot.navigate.min.js", "js/jquery.flot.canvas.min.js"
        };

        [Fact]
        public void CreateWebsite_WritesThePageAndEveryFileItLoads()
        {
            string dir = CopyExample();
            Assert.Equal(ErrorCode.NoError, Run(dir, "-createWebsite"));

            string home = Read(dir, "website/home.html");
            foreach (string file in WebFiles)
            {
                // FileInfo.Length throws for a missing file, so this also proves each file exists,
                // and non-empty.
                Assert.NotEqual(0, new FileInfo(Path.Combine(dir, "website", file)).Length);
                // Each asset must appear in the page as an attribute value, e.g.
                // ="js/angular.min.js".
                Assert.Contains("=\"" + file + "\"", home);
            }
        }

        [Fact]
        public void WebPage_ServedByThePlc_ShowsTheModelWithLiveValuesAndParameters()
        {
            string dir = CopyExample();
            foreach (string mode in new[] { "-createJsonFiles", "-modifiedSvgGraphics", "-createWebsite" })
            {
                Assert.Equal(ErrorCode.NoError, Run(dir, mode));
            }
            // Binding to port 0 lets the system pick a free port, which is read and released for
            // the Python server to take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string setpoint = "\"\\\"PlantWebVisuInterface\\\".InternalModelSignals.setpoint=1.5\"";
            using (Process server = Process.Start(new ProcessStartInfo("python3",
                "\"" + Path.Combine(Here, "plc_webserver.py") + "\" \"" + Path.Combine(dir, "website") + "\" " + port + " " + setpoint)
                { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    // Blocks until the server writes its first line, which the test takes as the
                    // sign it is listening, before the browser is started.
                    server.StandardOutput.ReadLine();
                    // The virtual time budget gives the page's scripts 3 seconds of simulated time
                    // before the DOM is dumped; a private profile folder inside the test directory
                    // keeps runs apart.
                    var browser = new ProcessStartInfo("chromium", "--headless --no-sandbox --disable-gpu --no-first-run " +
                        "--disable-background-networking --user-data-dir=\"" + Path.Combine(dir, "browser") + "\" " +
                        "--virtual-time-budget=3000 --dump-dom http://127.0.0.1:" + port + "/home.html")
                    { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                    string page;
                    using (Process chromium = Process.Start(browser))
                    {
                        // Standard error is drained in the background so the browser cannot stall
                        // on it while standard output is read to the end.
                        chromium.BeginErrorReadLine();
                        page = chromium.StandardOutput.ReadToEnd();
                        chromium.WaitForExit();
                    }

                    Assert.Matches("<h1[^>]*>Plant</h1>", page);
                    // The live value from the server replaces the setpoint label text, proving the
                    // tps_ ids and ":=...:" tokens connect end to end.
                    Assert.Matches("<text [^>]*id=\"tps_setpoint\"[^>]*>1.5</text>", page);
                    Assert.Matches("<a [^>]*>Loop Ctrl</a>", page);
                    Assert.Matches("<th[^>]*>Kp</th>\\s*<td class=\"swv-value[^>]*>0</td>", page);
                    // The trailing space in "s7-alarm " means no element may carry that class
                    // followed by another.
                    Assert.DoesNotContain("s7-alarm ", page);
                }
                finally
                {
                    // Killing in finally stops the server even when an assertion above fails.
                    server.Kill();
                }
            }
        }

        [Fact]
        public void CreateInterfaceDB_WritesTheDataBlockSource()
        {
            string dir = CopyExample();
            Assert.Equal(ErrorCode.NoError, Run(dir, "-createInterfaceDB"));

            // The data block source uses the platform newline, unlike the JSON files, which use
            // "\n".
            string nl = Environment.NewLine;
            // The block is named after the model plus WebVisuInterface and groups the Params and
            // InternalModelSignals types with RunTime and the WriteParameters flag.
            Assert.Equal("DATA_BLOCK \"PlantWebVisuInterface\"" + nl + "{ S7_Optimized_Access := 'TRUE' }" + nl + "VERSION : 2.0" + nl +
                         "NON_RETAIN" + nl + "   VAR" + nl + "      Params : \"PlantParams\";" + nl +
                         "      InternalModelSignals : \"PlantInternalModelSignals\";" + nl + "      RunTime : LReal;" + nl +
                         "      WriteParameters : Bool;" + nl + "   END_VAR" + nl + "BEGIN" + nl + "END_DATA_BLOCK" + nl,
                         Read(dir, "PlantWebVisuInterface.db"));
        }
    }
}
