using System;
using System.Diagnostics;

namespace DesktopWebUiV2
{
    /// <summary>
    /// Runs a Windows script through cscript and hands back its exit code and standard output.
    /// </summary>
    internal class VBScript : SVInterface
    {
        private string ScriptPath;
        private string Job;

        /// <summary>
        /// FILEPATH takes the path of a script file; RAWFILE takes script text, which is written to
        /// a temp file that is deleted on close.
        /// </summary>
        public VBScript(string script, ScriptFormat format, string job)
        {
            Job = job;
            if (format == ScriptFormat.RAWFILE)
            {
                ScriptPath = Utilities.CreateVhdlFile(Guid.NewGuid().ToString("N") + (job == null ? ".vbs" : ".wsf"), script);
            }
            else
            {
                ScriptPath = script;
            }
        }

        public VBScriptResult run(string switches, string arguments)
        {
            string job = Job == null ? "" : "//Job:" + Job + " ";
            var startInfo = new ProcessStartInfo("cscript", standardArguments + switches + job + "\"" + ScriptPath + "\" \"" + arguments + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };

            using (Process process = Process.Start(startInfo))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return new VBScriptResult { returnCode = process.ExitCode, stdOut = output };
            }
        }
    }
}
