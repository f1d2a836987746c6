/*
 * Log writer that appends each line to a file, opening and closing it on every write.
 * File.AppendText creates the file when it is absent.
 */
using System.IO;

namespace FreeBuild.Log
{
    public class FileLogWriter : ILogWriter
    {
        private string  m_LogFilename;

        public FileLogWriter(string _logFilename)
        {
            m_LogFilename           = _logFilename;
        }

        #region ILogWriter Members

        public void Write(string _message)
        {
            using ( StreamWriter w = File.AppendText(m_LogFilename) ) {
                w.WriteLine(_message);
            }
        }

        #endregion ILogWriter Members
    }
}
