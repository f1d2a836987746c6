using System;
using System.IO;
using FreeBuild.Context;
using FreeBuild.Worker;
using Xunit;

namespace FreeBuild.Tests
{
    public class BuildTests
    {
        [Fact]
        public void UnityBuildLandsInOutputAndIsHandedOn()
        {
            using (var temp = new TempFolder())
            {
                // src/Game stands for the project named in Init; the test below names a missing
                // one and expects failure.
                Directory.CreateDirectory(Path.Combine(temp.Path, "src", "Game"));
                // A leftover file in output; the assertion on the output folder below expects the
                // build to remove it.
                temp.Write("work/output/stale.txt", "from an earlier build");
                var global = new GlobalContext { WorkingDir = Path.Combine(temp.Path, "work"), CleanProjectName = "Game" };
                var worker = new BuildWorker();
                worker.Init("unity", "Game", Platform.Win64);

                Assert.True(worker.Run(global, new BuildContext { m_SourcePath = Path.Combine(temp.Path, "src"), m_ChangelistId = 42 }));

                string output = Path.Combine(global.WorkingDir, "output");
                Assert.Equal(new[] { Path.Combine(output, "Game.exe") }, Directory.GetFiles(output));
                Assert.Equal(output, worker.Output.m_LocalVersionPath);
                Assert.Equal(42, worker.Output.m_ChangelistId);
                Assert.Equal(Platform.Win64, worker.Output.m_Platform);
            }
        }

        [Fact]
        public void UnityBuildWithMissingProjectFails()
        {
            using (var temp = new TempFolder())
            {
                var global = new GlobalContext { WorkingDir = temp.Path, CleanProjectName = "Game" };
                var worker = new BuildWorker();
                worker.Init("unity", "Missing", Platform.WebPlayer);

                Assert.False(worker.Run(global, new BuildContext { m_SourcePath = temp.Path, m_ChangelistId = 42 }));
                // GetFileSystemEntries throws if output does not exist, so a failed build must
                // still leave an empty output folder.
                Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(temp.Path, "output")));
            }
        }

        [Fact]
        public void VisualStudioBuildFailsWithoutToolsVariableOrDevenv()
        {
            using (var temp = new TempFolder())
            {
                var worker = new VSCompilerWorker {
                    VSVersion = VSCompilerWorker.VisualStudioVersion.VS2013,
                    SlnRelPath = "Game.sln", ProjectPath = "Game", OutputRelPath = "bin",
                    ConfigToBuild = VSCompilerWorker.Configuration.Release, PlatformToBuild = Platform.x64,
                };
                var global = new GlobalContext { WorkingDir = temp.Path };
                var input = new BuildContext { m_SourcePath = temp.Path, m_ChangelistId = 42 };
                try
                {
                    // The variable is process-wide. Clearing it makes the first run fail for lack
                    // of it, whatever the machine has set.
                    Environment.SetEnvironmentVariable("VS120COMNTOOLS", null);
                    Assert.False(worker.Run(global, input));

                    Directory.CreateDirectory(Path.Combine(temp.Path, "Tools"));
                    // Now the variable points at an existing folder with no devenv in it, so this
                    // run fails on the missing devenv.
                    Environment.SetEnvironmentVariable("VS120COMNTOOLS", Path.Combine(temp.Path, "Tools"));
                    Assert.False(worker.Run(global, input));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("VS120COMNTOOLS", null);
                }
            }
        }
    }
}
