/*
 * Base for dockable panel view models. Title and ToolTip are plain fields whose setters raise an
 * event carrying the new value, so that subscribers can mirror the change.
 */
using System.Windows;

namespace FreeBuildViewer.Dockable
{
    public class BaseDockableViewModel : DependencyObject
    {
        #region Event
        public delegate void OnTitleChangedDelegate(string aNewTitle);
        public event OnTitleChangedDelegate OnTitleChanged;

        public delegate void OnToolTipChangedDelegate(string aNewToolTip);
        public event OnToolTipChangedDelegate OnToolTipChanged;
        #endregion

        #region Properties

        private string m_Title;
        /// <summary>
        /// The event fires on every set, including when the value is unchanged or null.
        /// </summary>
        public string Title { get { return m_Title; } set { m_Title = value; if (OnTitleChanged != null) { OnTitleChanged(value); } } }

        private string m_ToolTip;
        public string ToolTip { get { return m_ToolTip; } set { m_ToolTip = value; if (OnToolTipChanged != null) { OnToolTipChanged(value); } } }
        #endregion
    }
}
