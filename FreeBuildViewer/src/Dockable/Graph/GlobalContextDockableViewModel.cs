/*
 * View model for a dockable panel that exposes a single bindable SelectedObject. The global
 * options panel sets it to the graph's global context.
 */
using System.Windows;

namespace FreeBuildViewer.Dockable.Graph
{
    public class GlobalContextDockableViewModel : BaseDockableViewModel
    {
        #region Dependency Properties
        private static readonly DependencyProperty m_SelectedObject = DependencyProperty.Register("SelectedObject", typeof(object), typeof(GlobalContextDockableViewModel));
        #endregion

        #region Properties
        public object SelectedObject { get { return GetValue(m_SelectedObject); } set { SetValue(m_SelectedObject, value); } }
        #endregion
    }
}
