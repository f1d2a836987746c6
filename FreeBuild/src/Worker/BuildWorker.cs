/*
 * Builds a Unity project in batch mode into a fresh output folder under the working directory,
 * then passes that folder on as a publish context. The project lives under the synced source path
 * from the input, and the platform chooses the Unity build switch. Success is judged only by
 * whether files are present in the output folder afterwards.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using FreeBuild.Context;
using FreeBuild.Helper;
using FreeBuild.Log;

namespace FreeBuild.Worker
{
    public class BuildWorker : BaseWorker<BuildContext, PublishContext>
    {
        [Browsable(true)]
        [DisplayName("Unity Path")]
        public string m_UnityPath
        {
            get;
            set;
        }

        [DisplayName("Relative Project path")]
        [Browsable(true)]
        public string m_UnityRelProjectPath
        {
            get;
            set;
        }

        [DisplayName("Platform")]
        [Browsable(true)]
        public Platform m_PlatformToBuild
        {
            get;
            set;
        }

        // Construction
        #region Constructors
        public BuildWorker()
        {
            m_WorkerName        = "Unity Builder";
        }

        /// <summary>
        /// Sets the three editable settings at once and cannot fail, so it always returns true.
        /// </summary>
        public bool Init(string _unityPath, string _unityRelProjectPath, Platform _platformToBuild)
        {
            m_UnityPath         = _unityPath;
            m_UnityRelProjectPath = _unityRelProjectPath;
            m_PlatformToBuild    = _platformToBuild;

            return true;
        }
        #endregion Constructors

        // Method
        #region Methods
        public override bool Execute()
        {
            Info("Clean up previous build.");
            string outputDirAbsPath     = Path.Combine(m_Global.WorkingDir, "output");
            // IO.DeleteDirectory is used so that read-only files left by an earlier build do not
            // stop the cleanup; the folder is then recreated empty.
            if (Directory.Exists(outputDirAbsPath)) {
                IO.DeleteDirectory(outputDirAbsPath);
            }

            Directory.CreateDirectory(outputDirAbsPath);

            // build
            string buildArgument    = PlatformHelper.GetUnityArgument(m_PlatformToBuild, outputDirAbsPath, m_Global.CleanProjectName);

            // the project path to build
            string projectPath      = Path.Combine(Input.m_SourcePath, m_UnityRelProjectPath);
            // Example: -batchmode -buildWindows64Player "C:\ci\output\Game.exe" -projectPath
            // "C:\src\Game" -quit. The -quit switch makes Unity exit after the build, so
            // WaitForExit returns.
            string args             = string.Format("-batchmode {0} -projectPath \"{1}\" -quit", buildArgument, projectPath);

            ProcessStartInfo start      = new ProcessStartInfo(m_UnityPath, args);
            using (Process process = Process.Start(start))
            {
                Info("Launch : " + m_UnityPath);
                Info("Arguments : " + args);
                // The step waits for Unity to finish before it inspects the output folder.
                process.WaitForExit();
            }

            // Check that the output directory is not empty.
            string[] files = Directory.GetFiles(outputDirAbsPath);
            // GetFiles is not recursive, so only files at the top of the output folder count,
            // which is where the Windows executable path points.
            if ( files.Length == 0 ) {
                Error("The build failed. Nothing in the output directory");
                return false;
            }

            Output.m_LocalVersionPath   = outputDirAbsPath;
            // The changelist id passes through from the input unchanged.
            Output.m_ChangelistId       = Input.m_ChangelistId;
            Output.m_Platform           = m_PlatformToBuild;

            return true;
        }
        #endregion Methods
    }
}
