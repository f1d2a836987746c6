/*
 * Checks TreeRunner with StepWorker, a worker whose Execute calls a given delegate, so a test can
 * decide each node's result and see when it runs. The first test checks that FolderToClean folders
 * are deleted before the root executes, and that empty or missing entries are tolerated. The
 * second test checks that a node that fails or throws stops its own children and its later
 * siblings, while the nodes before it still run.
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
    public class TreeRunnerTests
    {
        private class StepWorker : BaseWorker<IContext, IContext>
        {
            private Func<bool> m_Step;

            public StepWorker(string _name, Func<bool> _step)
            {
                // The start and end events report this name.
                m_WorkerName = _name;
                m_Step = _step;
            }

            public override bool Execute()
            {
                return m_Step();
            }
        }

        [Fact]
        public void FoldersToCleanAreDeletedBeforeTheRun()
        {
            using (var temp = new TempFolder())
            {
                temp.Write("a/old.txt", "old");
                temp.Write("b/c/old.txt", "old");
                temp.Write("keep/file.txt", "kept");
                bool cleanedBeforeRoot = false;
                var root = new StepWorker("root", () => {
                    // This is evaluated when root executes, so it is true only if folder "a" was
                    // already gone by then.
                    cleanedBeforeRoot = !Directory.Exists(Path.Combine(temp.Path, "a"));
                    return true;
                });
                // The ';' list holds an empty entry and a folder that does not exist, and Run must
                // get through both. "keep" is not listed and must survive.
                var global = new GlobalContext { WorkingDir = temp.Path, FolderToClean = "a;;b;missing" };

                new TreeRunner(root, global).Run();

                Assert.True(cleanedBeforeRoot);
                Assert.False(Directory.Exists(Path.Combine(temp.Path, "b")));
                Assert.True(File.Exists(Path.Combine(temp.Path, "keep/file.txt")));
            }
        }

        /// <summary>
        /// This runs once with a false return and once with an exception, and expects the same
        /// result both times.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FailedOrThrowingNodeStopsItsBranchAndLaterSiblings(bool _throws)
        {
            var started = new List<string>();
            var ended = new List<string>();
            var root = new StepWorker("root", () => true);
            var first = new StepWorker("first", () => true);
            var failing = new StepWorker("failing", () => {
                if (_throws) throw new InvalidOperationException("broken");
                return false;
            });
            root.AddChild(first);
            root.AddChild(failing);
            // The grandchild sits under the failing node and must never start.
            failing.AddChild(new StepWorker("grandchild", () => true));
            root.AddChild(new StepWorker("later", () => true));

            var runner = new TreeRunner(root, new GlobalContext { WorkingDir = Path.GetTempPath(), FolderToClean = "" });
            runner.OnExecuteNodeStarted += worker => started.Add(worker.WorkerName);
            runner.OnExecuteNodeEnded += worker => ended.Add(worker.WorkerName);
            runner.Run();

            Assert.Equal(new[] { "root", "first", "failing" }, started);
            // The failing node appears in the end events even when it threw, so the end event
            // still fires for a node that threw.
            Assert.Equal(new[] { "root", "first", "failing" }, ended);
            // The first child gets the root's output object itself as its input, not a copy.
            Assert.Same(root.Output, first.Input);
        }
    }
}
