/*
 * Static logging hub. Each call formats a message with a level tag and the current short date and
 * time, then hands the line to every registered writer in registration order. After that it raises
 * NewLog with the same line. Writers are added with AddWriter and are never removed; with none
 * registered, lines reach only NewLog subscribers.
 */
using System;
using System.Collections.Generic;

namespace FreeBuild.Log
{
    public static class Logger
    {
        public enum LogType
        {
            Info,
            Warn,
            Error
        }

        public class LogEvent
        {
            public string           Message
            {
                get;
                set;
            }

            public LogType          TypeOfLog
            {
                get;
                set;
            }

            public LogEvent(string _msg, LogType _type)
            {
                Message             = _msg;
                TypeOfLog           = _type;
            }
        }

        private static List<ILogWriter>     m_Writers;
        /// <summary>
        /// Public delegate field rather than an event, invoked with a null sender and the same
        /// formatted line the writers received.
        /// </summary>
        public static EventHandler<LogEvent>   NewLog;

        static Logger()
        {
            // Created once before first use, so AddWriter and the log methods never see a null
            // list.
            m_Writers               = new List<ILogWriter>();            
        }

        public static void AddWriter(ILogWriter _writer)
        {
            m_Writers.Add(_writer);
        }

        public static void Info(string _msg)
        {
            // Gives "[INFO] <short date> <short time> : message", with both date and time in the
            // current culture's format.
            string result = string.Format("[INFO] {0} {1} : {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), _msg);
            foreach (ILogWriter writer in m_Writers) {
                writer.Write(result);
            }

            // Checked for null because invoking a delegate with no subscribers would throw.
            if ( NewLog != null ) {
                LogEvent ev         = new LogEvent(result, LogType.Info);
                NewLog.Invoke(null, ev);
            }
        }

        public static void Warn(string _msg)
        {
            // Same flow as Info, with the [WARN] tag and LogType.Warn.
            string result = string.Format("[WARN] {0} {1} : {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), _msg);
            foreach ( ILogWriter writer in m_Writers ) {
                writer.Write(result);
            }

            if ( NewLog != null ) {
                LogEvent ev         = new LogEvent(result, LogType.Warn);
                NewLog.Invoke(null, ev);
            }
        }

        public static void Error(string _msg)
        {
            // Same flow as Info, with the [ERROR] tag and LogType.Error.
            string result = string.Format("[ERROR] {0} {1} : {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), _msg);
            foreach ( ILogWriter writer in m_Writers ) {
                writer.Write(result);
            }

            if ( NewLog != null ) {
                LogEvent ev         = new LogEvent(result, LogType.Error);
                NewLog.Invoke(null, ev);
            }
        }
    }
}
