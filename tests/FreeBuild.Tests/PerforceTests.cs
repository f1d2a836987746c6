/*
 * Runs a PerforceMonitorWorker with one SyncWorker child through TreeRunner against a depot folder
 * under a temp folder. Each numbered subfolder of the depot holds the files of one changelist. The
 * test expects each run to sync only the next changelist after the one last recorded as built:
 * first 3, then 7. An empty depot, or a changelist that only touches another stream, runs the
 * monitor alone and leaves the recorded number unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FreeBuild.Context;
using FreeBuild.Tree;
using FreeBuild.Worker;
using Xunit;

namespace FreeBuild.Tests
{
    public class PerforceTests
    {
        [Fact]
        public void MonitorSyncsEachNewChangelistInTurnThenStops()
        {
            using (var temp = new TempFolder())
            {
                string depot = Path.Combine(temp.Path, "depot");
                Directory.CreateDirectory(depot);
                // The environment file is pointed into the temp folder, so the settings the
                // monitor writes land there and can be checked later without touching the user's
                // own file.
                Environment.SetEnvironmentVariable("P4ENVIRO", Path.Combine(temp.Path, "p4enviro"));

                // An empty FolderToClean keeps the runner from deleting anything in the work
                // folder between runs.
                var global = new GlobalContext {
                    WorkingDir = Path.Combine(temp.Path, "work"),
                    PersistentRelativeFilePath = "state/persistent.xml",
                    FolderToClean = "",
                };
                var monitor = new PerforceMonitorWorker {
                    P4Server = depot, P4Host = "localhost", P4Username = "builder", P4Password = "secret",
                    P4Client = "freebuild_client", P4Stream = "//Game/main", P4PathToMonitor = "//Game/main/...",
                };
                var sync = new SyncWorker();
                monitor.AddChild(sync);
                // The workspace is expected under WorkingDir, in a folder named after P4Client.
                string client = Path.Combine(global.WorkingDir, "freebuild_client");

                var started = new List<IWorker>();
                // This runner is kept and reused in the last run, because only it carries the
                // subscription that records started nodes.
                var runner = new TreeRunner(monitor, global);
                runner.OnExecuteNodeStarted += started.Add;
                runner.Run();
                // With no changelists, only the monitor starts. The sync child is skipped and no
                // workspace folder is made.
                Assert.Equal(new IWorker[] { monitor }, started);
                Assert.False(Directory.Exists(client));

                temp.Write("depot/3/Game/main/a.txt", "change 3");
                temp.Write("depot/3/Game/main/gone.txt", "deleted in 7");
                temp.Write("depot/7/Game/main/a.txt", "change 7");
                temp.Write("depot/7/Game/main/sub/b.txt", "added in 7");
                temp.Write("depot/7/Game/other/c.txt", "other stream");

                // Changes 3 and 7 both exist, but this run syncs only 3. a.txt holds "change 3",
                // gone.txt is still present and 3 is the recorded changelist.
                new TreeRunner(monitor, global).Run();
                Assert.Equal("change 3", File.ReadAllText(Path.Combine(client, "a.txt")));
                Assert.True(File.Exists(Path.Combine(client, "gone.txt")));
                Assert.Equal(3, PersistentInfo.LoadFromFile(global.PersistentFilePath).m_LatestChangelistBuilt);
                Assert.Equal(client, sync.Output.m_SourcePath);
                Assert.Contains("P4PORT=" + depot, File.ReadAllLines(Path.Combine(temp.Path, "p4enviro")));

                new TreeRunner(monitor, global).Run();
                Assert.Equal("change 7", File.ReadAllText(Path.Combine(client, "a.txt")));
                Assert.Equal("added in 7", File.ReadAllText(Path.Combine(client, "sub", "b.txt")));
                Assert.False(File.Exists(Path.Combine(client, "c.txt")));
                Assert.False(File.Exists(Path.Combine(client, "gone.txt")));
                Assert.Equal(7, sync.Output.m_ChangelistId);
                Assert.Equal(7, PersistentInfo.LoadFromFile(global.PersistentFilePath).m_LatestChangelistBuilt);

                // Change 9 touches only another stream: nothing new under the monitored path.
                temp.Write("depot/9/Game/main/a.txt", "change 7");
                temp.Write("depot/9/Game/main/sub/b.txt", "added in 7");
                temp.Write("depot/9/Game/other/c.txt", "changed in 9");
                // The list still holds the monitor from the first run, so it is cleared before the
                // last run.
                started.Clear();
                runner.Run();
                Assert.Equal(new IWorker[] { monitor }, started);
                Assert.Equal(7, PersistentInfo.LoadFromFile(global.PersistentFilePath).m_LatestChangelistBuilt);
            }
        }
    }
}
