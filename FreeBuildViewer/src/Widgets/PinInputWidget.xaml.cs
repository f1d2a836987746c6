/*
 * Input-side pin control that hands its connector ellipse to the shared pin base after the markup
 * loads.
 */
using System.Windows;
using FreeBuildViewer.DataContext;
using FreeBuild.Log;

namespace FreeBuildViewer.Widgets
{
    public partial class PinInputWidget : PinWidget
    {
        #region public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public PinInputWidget()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates connector.
            m_ConnectorWidget    = connector;
        }

        #endregion
    }
}
