/*
 * Draws a scalable, offset grid by keeping two tiled brushes, minor and major, in step with four
 * dependency properties. Changing MajorWidth, MinorWidth, Position or Scale triggers a callback
 * that calls RefreshGrid, which recomputes both brushes' viewports from the current values.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Threading;

namespace FreeBuildViewer.Widgets
{
    /// <summary>
    /// Interaction logic for GridWidget.xaml
    /// </summary>
    public partial class GridWidget : UserControl
    {
        #region Dependent Properties

        // Declaring the dependency property
        private static readonly DependencyProperty m_MajorWidth = DependencyProperty.Register("MajorWidth", typeof(int), typeof(GridWidget), new PropertyMetadata(OnMajorWidthChanged));
        public int MajorWidth
        {
            get { return (int)GetValue(m_MajorWidth); }
            set { SetValue(m_MajorWidth, value); }
        }

        // Declaring the dependency property
        private static readonly DependencyProperty m_MinorWidth = DependencyProperty.Register("MinorWidth", typeof(int), typeof(GridWidget), new PropertyMetadata(OnMinorWidthChanged));
        public int MinorWidth
        {
            get { return (int)GetValue(m_MinorWidth); }
            set { SetValue(m_MinorWidth, value); }
        }

        // Declaring the dependency property
        private static readonly DependencyProperty m_Position = DependencyProperty.Register("Position", typeof(Point), typeof(GridWidget), new PropertyMetadata(OnPositionChanged));
        public Point Position
        {
            get { return (Point)GetValue(m_Position); }
            set { SetValue(m_Position, value); }
        }

        // Declaring the dependency property
        private static readonly DependencyProperty m_Scale = DependencyProperty.Register("Scale", typeof(double), typeof(GridWidget), new PropertyMetadata(OnPositionChanged));
        public double Scale
        {
            get { return (double)GetValue(m_Scale); }
            set { SetValue(m_Scale, value); }
        }

        #endregion

        public GridWidget()
        {
            // Must run before the property assignments, because each one triggers RefreshGrid,
            // which needs the brushes built by the XAML.
            InitializeComponent();

            // Each assignment differs from the registered default (0 or the origin), so each fires
            // its callback. Scale is still 0 until the last line, so the earlier refreshes produce
            // zero-sized tiles.
            MajorWidth = 100;
            MinorWidth = 10;
            Position = new Point(-5, -5);
            Scale = 1.0;
        }

        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var l_GridWidget = (GridWidget)d;
            l_GridWidget.RefreshGrid();
        }

        private static void OnMajorWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var l_GridWidget = (GridWidget)d;
            l_GridWidget.RefreshGrid();
        }

        private static void OnMinorWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var l_GridWidget = (GridWidget)d;
            l_GridWidget.RefreshGrid();
        }

        /// <summary>
        /// Called from every property callback and open to callers. Both brushes share one origin,
        /// so minor and major lines stay aligned.
        /// </summary>
        public void RefreshGrid()
        {
            var l_StartPoint = Position;
            // With the default Position of (-5,-5), the tiles start at (-10,-10).
            l_StartPoint.X -= 5;
            l_StartPoint.Y -= 5;

            // Tile size is the width in units times Scale. For example, MinorWidth 10 at Scale 1.0
            // gives 10 by 10, and Scale 2.0 gives 20 by 20.
            minorGridBrush.Viewport = new Rect(l_StartPoint.X, l_StartPoint.Y, MinorWidth * Scale, MinorWidth * Scale);
            majorGridBrush.Viewport = new Rect(l_StartPoint.X, l_StartPoint.Y, MajorWidth * Scale, MajorWidth * Scale);
        }
    }
}
