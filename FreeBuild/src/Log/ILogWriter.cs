namespace FreeBuild.Log
{
    /// <summary>
    /// Destination for log messages.
    /// </summary>
    public interface ILogWriter
    {
        /// <summary>
        /// Write the message into the log
        /// </summary>
        /// <param name="_message">The message to log</param>
		void Write(string _message);
    }
}
