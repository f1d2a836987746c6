using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using FreeBuild.Context;
using FreeBuild.Worker;
using Xunit;

namespace FreeBuild.Tests
{
    public class FileWorkersTests
    {
        /// <summary>
        /// Every version is change 42 on Win64, so the tests can check both are handed on to
        /// Output.
        /// </summary>
        private static PublishContext Version(string _path)
        {
            return new PublishContext { m_LocalVersionPath = _path, m_ChangelistId = 42, m_Platform = Platform.Win64 };
        }

        [Fact]
        public void CopyOfAFolderKeepsSubfoldersAndLeavesCopiesWritable()
        {
            using (var temp = new TempFolder())
            {
                temp.Write("build/sub/deep/a.txt", "a");
                string readOnly = temp.Write("build/ro.txt", "read only");
                // A read-only source, so the test can check that the copy does not keep the flag.
                new FileInfo(readOnly).IsReadOnly = true;
                var global = new GlobalContext { WorkingDir = temp.Path };
                var worker = new CopyWorker { Src = "build", Dst = "copy", OutPath = "copy" };

                // The version path already ends in build, so this passes only if Src is resolved
                // under WorkingDir rather than under the version path.
                Assert.True(worker.Run(global, Version(Path.Combine(temp.Path, "build"))));

                Assert.Equal("a", File.ReadAllText(Path.Combine(temp.Path, "copy/sub/deep/a.txt")));
                Assert.False(new FileInfo(Path.Combine(temp.Path, "copy/ro.txt")).IsReadOnly);
                Assert.Equal(Path.Combine(temp.Path, "copy"), worker.Output.m_LocalVersionPath);
                Assert.Equal(42, worker.Output.m_ChangelistId);
                Assert.Equal(Platform.Win64, worker.Output.m_Platform);
            }
        }

        [Fact]
        public void CopyOfASingleFileAndOfAMissingSource()
        {
            using (var temp = new TempFolder())
            {
                temp.Write("build/game.exe", "exe");
                var global = new GlobalContext { WorkingDir = temp.Path };

                Assert.True(new CopyWorker { Src = "build/game.exe", Dst = "game.exe", OutPath = "." }.Run(global, Version(temp.Path)));
                Assert.Equal("exe", File.ReadAllText(Path.Combine(temp.Path, "game.exe")));

                Assert.False(new CopyWorker { Src = "missing", Dst = "copy", OutPath = "copy" }.Run(global, Version(temp.Path)));
                // A failed copy must not create the destination folder.
                Assert.False(Directory.Exists(Path.Combine(temp.Path, "copy")));
            }
        }

        [Fact]
        public void ZipHoldsTheVersionFolderInAFreshZipFolder()
        {
            using (var temp = new TempFolder())
            {
                temp.Write("output/Game.exe", "exe");
                temp.Write("output/Data/level.dat", "level");
                // A zip of change 41 left from before; afterwards the folder must hold only the
                // new zip.
                temp.Write("work/zip/Game_Win64_00041.zip", "left from before");
                var global = new GlobalContext { WorkingDir = Path.Combine(temp.Path, "work"), CleanProjectName = "Game" };
                var worker = new ZipWorker();

                Assert.True(worker.Run(global, Version(Path.Combine(temp.Path, "output"))));

                string zipDir = Path.Combine(global.WorkingDir, "zip");
                // The name is project, platform and change padded to five digits: 42 gives 00042.
                string archive = Path.Combine(zipDir, "Game_Win64_00042.zip");
                Assert.Equal(new[] { archive }, Directory.GetFiles(zipDir));
                using (ZipArchive zip = ZipFile.OpenRead(archive))
                {
                    // Separators are normalised and names sorted, so neither the separator written
                    // nor the entry order matters.
                    Assert.Equal(new[] { "Data/level.dat", "Game.exe" }, zip.Entries.Select(entry => entry.FullName.Replace('\\', '/')).OrderBy(name => name));
                }
                Assert.Equal(zipDir, worker.Output.m_LocalVersionPath);
                Assert.Equal(42, worker.Output.m_ChangelistId);
            }
        }

        [Fact]
        public void ZipFailsWhenTheVersionFolderIsMissingOrTheOldZipCannotBeDeleted()
        {
            using (var temp = new TempFolder())
            {
                temp.Write("output/Game.exe", "exe");
                var global = new GlobalContext { WorkingDir = Path.Combine(temp.Path, "work"), CleanProjectName = "Game" };
                // A missing version folder throws rather than returning false, unlike a missing
                // CopyWorker source.
                Assert.Throws<DirectoryNotFoundException>(() => new ZipWorker().Run(global, Version(Path.Combine(temp.Path, "missing"))));

                // An immutable file stands for one locked by another process.
                string locked = temp.Write("work/zip/Game_Win64_00041.zip", "locked");
                // chattr +i needs Linux, a filesystem with file attributes and the right to set
                // the flag, usually root.
                Process.Start("chattr", "+i \"" + locked + "\"").WaitForExit();
                try
                {
                    // Runs on a task with a 30 second limit, so a worker that keeps retrying fails
                    // the test instead of hanging it.
                    Task<bool> zip = Task.Run(() => new ZipWorker().Run(global, Version(Path.Combine(temp.Path, "output"))));
                    Assert.True(Task.WhenAny(zip, Task.Delay(30000)).Result == zip, "zip hangs on a locked file");
                    // GetResult rethrows the task's own exception rather than an
                    // AggregateException, so ThrowsAny sees the IOException.
                    Assert.ThrowsAny<IOException>(() => zip.GetAwaiter().GetResult());
                }
                finally
                {
                    // Cleared so the temporary folder can be deleted afterwards.
                    Process.Start("chattr", "-i \"" + locked + "\"").WaitForExit();
                }
            }
        }
    }
}
