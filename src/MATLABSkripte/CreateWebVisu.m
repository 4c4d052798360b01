% CreateWebVisu  Converts the open Simulink model into the web visualization of the S7-1500 PLC.
% Run it in the folder of SWV_Converter.exe with the model open. It writes the export scripts, runs
% them for the model, runs the converter's modes on what they exported and deletes the scripts again.
model = bdroot;
run_converter('-createScripts');
rehash;
get_ModelReflection(model);
get_SpaceParameters(model);
get_internalSignals(model);
get_Scopes(model);
get_Inports(model);
get_Outports(model);
SvgCreator(model);
run_converter('-createJsonFiles');
run_converter('-modifiedSvgGraphics');
run_converter('-createWebsite');
run_converter('-createInterfaceDB');
run_converter('-deleteScripts');
disp(['CreateWebVisu: the web visualization of ' model ' is in ' fullfile(pwd, 'website')]);

function run_converter(mode)
% Runs one mode of SWV_Converter.exe and stops with an error when it returns non-zero.
status = system(['SWV_Converter.exe ' mode]);
if status ~= 0
    error('CreateWebVisu:converter', 'SWV_Converter.exe %s returned %d', mode, status);
end
end
