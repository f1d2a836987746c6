/*
 * Collects each message raised by the static Logger.NewLog event into one bindable LogText string,
 * moving updates from other threads onto this object's dispatcher thread.
 */
using FreeBuild.Log;
using System;
using System.Windows;

namespace FreeBuildViewer.Dockable.Log
{
    public class LogViewModel : DependencyObject
    {
        private static readonly DependencyProperty m_LogText = DependencyProperty.Register("LogText", typeof(string), typeof(LogViewModel));
        public string LogText
        {
            get { return (string)GetValue(m_LogText); }
            set { SetValue(m_LogText, value); }
        }

        public LogViewModel()
        {
            Logger.NewLog += AddLog;
        }

        private void AddLog(object _sender, Logger.LogEvent _event)
        {
            if (Dispatcher.CheckAccess())
            {
                // Each message is prefixed with a newline, so the text begins with a line break.
                LogText += "\n" + _event.Message;
            }
            else
            {
                // Invoke blocks the logging thread until the dispatcher thread reruns this method,
                // where CheckAccess then succeeds.
                Dispatcher.Invoke(new Action<object, Logger.LogEvent>(AddLog), _sender, _event);
            }
            
        }
    }
}
