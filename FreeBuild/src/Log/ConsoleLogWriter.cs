/*
 * Log writer that sends each formatted log line to standard output.
 */
using System;

namespace FreeBuild.Log
{
    public class ConsoleLogWriter : ILogWriter
    {
        #region ILogWriter Members

        public void Write(string _message)
        {
            Console.WriteLine(_message);
        }

        #endregion ILogWriter Members
    }
}
