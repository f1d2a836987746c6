/*
 * Turns a target platform and an output folder into the Unity command-line build switch followed
 * by the quoted output path.
 */
using System.Collections.Generic;
using System.IO;
using FreeBuild.Log;

namespace FreeBuild
{
    public class PlatformHelper
    {
        private static Dictionary<Platform, string> m_PlatformToUnityArgument;

        static PlatformHelper()
        {
            m_PlatformToUnityArgument = new Dictionary<Platform, string>();
            m_PlatformToUnityArgument.Add(Platform.Win32,       "-buildWindowsPlayer");
            m_PlatformToUnityArgument.Add(Platform.Win64,       "-buildWindows64Player");
            m_PlatformToUnityArgument.Add(Platform.WebPlayer,   "-buildWebPlayer");
        }

        public static string GetUnityArgument(Platform _platform, string _outputPath, string _cleanProjectName)
        {
            string buildOutput = string.Empty;
            // Windows targets name an executable after the clean project name; the web player
            // target takes the folder itself.
            switch ( _platform ) {
                case Platform.Win64:
                case Platform.Win32: {
                        string exeName  = _cleanProjectName + ".exe";
                        buildOutput     = Path.Combine(_outputPath, exeName);
                        break;
                    }

                case Platform.WebPlayer: {
                        buildOutput     = _outputPath;
                        break;
                    }

                // A platform outside the three mapped ones is logged here, and the dictionary
                // lookup below then throws KeyNotFoundException.
                default: {
                        Logger.Error("Unknown Unity platform " + _platform.ToString());
                        break;
                    }
            }

            // Example: Win64, "C:\ci\output" and "Game" give -buildWindows64Player
            // "C:\ci\output\Game.exe".
            return string.Format("{0} \"{1}\"", m_PlatformToUnityArgument[ _platform ], buildOutput);
        }
    }
}
