/*
 * Builds one project of a Visual Studio solution by running devenv.com from the command line, then
 * reports where the build output lies. The editable properties choose tool version, configuration
 * and platform; the constructor fills lookup tables that turn those choices into an environment
 * variable name and the strings devenv expects. Execute resolves the tool path from that variable,
 * runs the build with both output streams captured, and on success fills the publish context with
 * the output folder, changelist and platform that later steps read.
 */
using FreeBuild.Context;
using FreeBuild.Log;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace FreeBuild.Worker
{
    public class VSCompilerWorker : BaseWorker<BuildContext, PublishContext>
    {
        public enum VisualStudioVersion
        {
            VS2012 = 0,
            VS2013,
        }

        public enum Configuration
        {
            Release = 0,
            Debug,
        }

        /// <summary>
        /// Maps each platform to the name used both in the build configuration and in the output
        /// folder.
        /// </summary>
        private Dictionary<Platform, string> m_PlatformString;
        /// <summary>
        /// Indexed by the Configuration enum value, so its order must match the enum: Release at 0,
        /// Debug at 1.
        /// </summary>
        private List<string> m_ConfigurationString;
        /// <summary>
        /// Indexed by VisualStudioVersion: VS2012 reads VS110COMNTOOLS, VS2013 reads
        /// VS120COMNTOOLS.
        /// </summary>
        private List<string> m_VSEnvironmentVariables;

        [Browsable(true)]
        [DisplayName("Visual Studio Version")]
        public VisualStudioVersion VSVersion { get; set; }

        [Browsable(true)]
        [DisplayName("Solution Relative Path")]
        public string SlnRelPath { get; set; }

        [DisplayName("Project Path")]
        [Browsable(true)]
        public string ProjectPath { get; set; }

        [Browsable(true)]
        [DisplayName("Configuration")]
        public Configuration ConfigToBuild { get; set; }

        [DisplayName("Platform")]
        [Browsable(true)]
        public Platform PlatformToBuild { get; set; }

        [Browsable(true)]
        [DisplayName("Output Relative Path")]
        public string OutputRelPath { get; set; }

        public VSCompilerWorker()
        {
            m_WorkerName = "Visual Studio Compiler";

            m_PlatformString = new Dictionary<Platform, string>();
            m_PlatformString.Add(Platform.x64, "x64");
            m_PlatformString.Add(Platform.x86, "x86");
            m_PlatformString.Add(Platform.Win32, "Win32");
            m_PlatformString.Add(Platform.Win64, "Win64");
            m_PlatformString.Add(Platform.AnyCPU, "AnyCPU");

            m_ConfigurationString = new List<string>();
            m_ConfigurationString.Add("Release");
            m_ConfigurationString.Add("Debug");

            m_VSEnvironmentVariables = new List<string>();
            m_VSEnvironmentVariables.Add("VS110COMNTOOLS");
            m_VSEnvironmentVariables.Add("VS120COMNTOOLS");
        }


        public override bool Execute()
        {
            string sln_path = Path.Combine(
                Input.m_SourcePath,
                SlnRelPath);

            // Release and x64 give Release|x64, the configuration|platform form devenv takes after
            // /Build.
            string full_config = string.Format("{0}|{1}",
                m_ConfigurationString[(int)ConfigToBuild],
                m_PlatformString[PlatformToBuild]);

            string solution_config = string.Format("{0}_{1}",
                m_ConfigurationString[(int)ConfigToBuild],
                m_PlatformString[PlatformToBuild]);

            // Find com tools path from vs version
            string env_variable = m_VSEnvironmentVariables[(int)VSVersion];
            string visual_studio_tool_dir = Environment.GetEnvironmentVariable(env_variable);
            // A missing or empty variable fails the step before anything is launched.
            if (String.IsNullOrEmpty(visual_studio_tool_dir))
            {
                string error_string = string.Format("Can't find the environment variable {0}", env_variable);
                Logger.Error(error_string);
                return false;
            }

            // The tools folder named by the variable sits beside the IDE folder, which holds
            // devenv.com.
            string devenv_path = Path.Combine(
                visual_studio_tool_dir,
                "..",
                "IDE",
                "devenv.com");

            if (!File.Exists(devenv_path))
            {
                string error_string = string.Format("The file {0} does not exist", devenv_path);
                Logger.Error(error_string);
                return false;
            }

            // Paths and the configuration are quoted so spaces and the | character stay inside
            // single arguments.
            string devenv_app = string.Format("\"{0}\"", devenv_path);
            string devenv_args = string.Format("\"{0}\" /Build \"{1}\" /Project \"{2}\"", sln_path, full_config, ProjectPath);

            Logger.Info(string.Format("run command line :\n{0} {1}", devenv_app, devenv_args));

            ProcessStartInfo build_processInfo = new ProcessStartInfo(devenv_app, devenv_args);
            build_processInfo.CreateNoWindow = true;
            build_processInfo.UseShellExecute = false;
            build_processInfo.RedirectStandardOutput = true;
            build_processInfo.RedirectStandardError = true;

            using (Process build_launch = new Process())
            {
                build_launch.StartInfo = build_processInfo;
                build_launch.Start();
                // Standard error is read asynchronously while standard output is read to its end,
                // so neither pipe can fill and stall the child process.
                var build_stderror_task = build_launch.StandardError.ReadToEndAsync();
                string build_stdoutput = build_launch.StandardOutput.ReadToEnd();
                build_launch.WaitForExit();

                string build_stderror = build_stderror_task.Result;
                // Any text on standard error is logged as an error, and the captured standard
                // output is then not logged.
                if (!String.IsNullOrEmpty(build_stderror))
                {
                    Logger.Error(build_stderror);
                }
                else
                {
                    Logger.Info(build_stdoutput);
                }

                // The exit code, not the presence of error text, decides success.
                if (build_launch.ExitCode != 0)
                {
                    Logger.Info(string.Format("An error occured : return code :{0}", build_launch.ExitCode));
                    return false;
                }
            }

            // For output path bin, x64 and Release this is the source path followed by
            // bin\x64\Release.
            string output_dir = Path.Combine(
                Input.m_SourcePath,
                OutputRelPath,
                m_PlatformString[PlatformToBuild],
                m_ConfigurationString[(int)ConfigToBuild]);

            Output.m_LocalVersionPath = output_dir;
            Output.m_ChangelistId = Input.m_ChangelistId;
            // The platform comes from this worker's setting, not from the input.
            Output.m_Platform = PlatformToBuild;

            return true;
        }
    }
}
