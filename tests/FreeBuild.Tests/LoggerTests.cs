using System;
using System.Collections.Generic;
using System.IO;
using FreeBuild.Log;
using Xunit;

namespace FreeBuild.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void EachWriterGetsEachLineInOrderAndNewLogIsRaised()
        {
            // Writers stay registered for the rest of the run, so the file lives beside the tests.
            string logFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logger-test.log");
            // The earlier line must survive as the first line, so the file writer appends to an
            // existing file instead of overwriting it.
            File.WriteAllText(logFile, "earlier line" + Environment.NewLine);
            var console = new StringWriter();
            TextWriter previousConsole = Console.Out;
            var events = new List<Logger.LogEvent>();
            EventHandler<Logger.LogEvent> onNewLog = (sender, e) => events.Add(e);
            // Redirected before the console writer is added and before any log call, so every
            // console line lands in the StringWriter.
            Console.SetOut(console);
            try
            {
                Logger.AddWriter(new FileLogWriter(logFile));
                Logger.AddWriter(new ConsoleLogWriter());
                Logger.NewLog += onNewLog;
                Logger.Info("one");
                Logger.Warn("two");
                Logger.Error("three");
            }
            finally
            {
                // Logger is static, so the handler is removed even on failure; otherwise later
                // logging would keep adding to this list.
                Logger.NewLog -= onNewLog;
                Console.SetOut(previousConsole);
            }

            string[] fileLines = File.ReadAllLines(logFile);
            Assert.Equal("earlier line", fileLines[0]);
            // TrimEnd drops the final newline so the split yields exactly three lines, not a
            // trailing empty one.
            string[] consoleLines = console.ToString().TrimEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            string[] prefixes = { "[INFO] ", "[WARN] ", "[ERROR] " };
            string[] messages = { " : one", " : two", " : three" };
            Logger.LogType[] types = { Logger.LogType.Info, Logger.LogType.Warn, Logger.LogType.Error };
            Assert.Equal(3, consoleLines.Length);
            Assert.Equal(3, events.Count);
            for (int i = 0; i < 3; i++)
            {
                Assert.StartsWith(prefixes[i], consoleLines[i]);
                Assert.EndsWith(messages[i], consoleLines[i]);
                // The file index is offset by one for the earlier line; console, file and event
                // carry the same text.
                Assert.Equal(consoleLines[i], fileLines[i + 1]);
                Assert.Equal(consoleLines[i], events[i].Message);
                Assert.Equal(types[i], events[i].TypeOfLog);
            }
        }
    }
}
