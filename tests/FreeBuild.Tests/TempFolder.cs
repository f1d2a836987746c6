using System;
using System.IO;
using Xunit;

// The tests share the static Logger, environment variables and the SMTP port.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FreeBuild.Tests
{
    /// <summary>
    /// A fresh folder under the system temp folder, deleted with the test.
    /// </summary>
    public class TempFolder : IDisposable
    {
        public string Path { get; private set; }

        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "freebuild-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        /// <summary>
        /// Writes a file below the folder, making its folders.
        /// </summary>
        public string Write(string _relativePath, string _text)
        {
            string file = System.IO.Path.Combine(Path, _relativePath);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllText(file, _text);
            return file;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
