/*
 * Keeps a single registry of dockable window types, each registered with a title and numbered in
 * registration order, and builds UserControl instances of them on demand. A created control is
 * either wrapped in a LayoutAnchorable that the caller places itself, or added to the main
 * window's docking manager and floated, centered over the main window. Every creation path builds
 * the control through reflection and then links the control's view model, when it has one, to the
 * anchor's title and tooltip. Windows must be registered before any creation call can find them by
 * id or type.
 */
using FreeBuildViewer.Dockable;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Layout;

namespace FreeBuildViewer.WindowManager
{
    public class WindowMng
    {
        /// <summary>
        /// Created eagerly with the class, so every caller shares one registry.
        /// </summary>
        public static WindowMng Instance { get { return m_Instance; } }
        private static WindowMng m_Instance = new WindowMng();

        /// <summary>
        /// An entry's position in this list equals its Id, since Ids come from Count at
        /// registration and no code here removes entries.
        /// </summary>
        private List<WindowDescription> m_Windows;

        private WindowMng()
        {
            m_Windows = new List<WindowDescription>();
        }

        /// <summary>
        /// Duplicate types are not rejected; lookups by type return the first registration.
        /// </summary>
        public void RegisterWindow<T>(string _title)
        {
            WindowDescription windowDesc = new WindowDescription();
            windowDesc.Id = m_Windows.Count;
            windowDesc.Title = _title;
            windowDesc.DockableContentType = typeof(T);

            m_Windows.Add(windowDesc);
        }

        /// <summary>
        /// An out-of-range id throws from the list indexer instead of returning null. The returned
        /// anchor is not added to any layout.
        /// </summary>
        public LayoutAnchorable CreateInUnattachedAnchor(int _windowId)
        {
            WindowDescription windowDesc = m_Windows[_windowId];
            UserControl newWindow = CreateWindow(windowDesc);
            if (newWindow == null)
            {
                return null;
            }

            LayoutAnchorable anchor = new LayoutAnchorable();
            anchor.Content = newWindow;

            AttachToAnchor(anchor, newWindow.DataContext, windowDesc);

            return anchor;
        }

        public LayoutAnchorable CreateInUnattachedAnchor<T>() 
        {
            int windowDescId = GetWindowId<T>();
            if(windowDescId == -1){
                return null;
            }
                        
            return CreateInUnattachedAnchor(windowDescId);
        }

        /// <summary>
        /// Returns the created control, not the anchor. For a 1600 by 1000 main window, the 800 by
        /// 600 float gets left 400 and top 200, which centers it.
        /// </summary>
        public object CreateInFloatingAnchor(int _windowId)
        {
            WindowDescription windowDesc = m_Windows[_windowId];
            UserControl newWindow = CreateWindow(windowDesc);

            if (newWindow == null)
            {
                return null;
            }

            MainWindow mainWindow = ((MainWindow)System.Windows.Application.Current.MainWindow);
            double mainWindowWidth = mainWindow.ActualWidth;
            double mainWindowHeight = mainWindow.ActualHeight;

            double windowTop = mainWindowHeight * 0.5 - 300;
            double windowLeft = mainWindowWidth * 0.5 - 400;

            LayoutAnchorable anchor = new LayoutAnchorable();
            anchor.Content = newWindow;
            anchor.FloatingWidth = 800;
            anchor.FloatingHeight = 600;
            anchor.FloatingTop = windowTop;
            anchor.FloatingLeft = windowLeft;

            AttachToAnchor(anchor, newWindow.DataContext, windowDesc);

            // The anchor is added to the docking manager's layout before Float is called on it.
            anchor.AddToLayout(mainWindow.dockingManager, AnchorableShowStrategy.Most);

            anchor.Float();

            return newWindow;
        }

        public T CreateInFloatingAnchor<T>()
        {
            int windowDescId = GetWindowId<T>();
            if (windowDescId == -1)
            {
                return default(T);
            }

            // The id was found by typeof(T), so the created object is a T and the cast succeeds; a
            // null result stays null.
            return (T)CreateInFloatingAnchor(windowDescId);
        }

        public T CreateWindow<T>() where T : UserControl
        {
            Type windowType = typeof(T);
            WindowDescription windowDescription = m_Windows.Find(item => item.DockableContentType == windowType);
            if (windowDescription == null)
            {
                string strError = string.Format("Can't create a window of type {0}", windowType);
                FreeBuild.Log.Logger.Error(strError);
                return default(T);
            }

            return CreateWindow(windowDescription) as T;
        }

        /// <summary>
        /// Returns the live list, so changes made by the caller alter the registry and its match
        /// between position and Id.
        /// </summary>
        public List<WindowDescription> GetWindows()
        {
            return m_Windows;
        }

        public WindowDescription GetWindowDescription<T>()
        {
            Type windowType = typeof(T);
            return m_Windows.Find(item => item.DockableContentType == windowType);
        }

        private UserControl CreateWindow(WindowDescription _desc)
        {
            // Requires a public parameterless constructor; without one, Activator throws instead
            // of this method logging and returning null.
            var newWindow = Activator.CreateInstance(_desc.DockableContentType);

            var asUserControl = newWindow as UserControl;
            if (asUserControl == null)
            {
                FreeBuild.Log.Logger.Error("Error when trying to instanciate a new window.");
                return null;
            }

            return asUserControl;
        }

        private void AttachToAnchor(LayoutAnchorable _anchor, object _dataContext, WindowDescription _description)
        {
            BaseDockableViewModel dockableVM = _dataContext as BaseDockableViewModel;
            if (dockableVM != null)
            {
                // The handlers are attached before Title is assigned, so a change event raised by
                // that assignment already updates the anchor.
                dockableVM.OnTitleChanged += (string newTitle) => { _anchor.Title = newTitle; };
                dockableVM.OnToolTipChanged += (string newToolTip) => { _anchor.ToolTip = newToolTip; };

                dockableVM.Title = _description.Title;
            }
            else
            {
                // Without a dockable view model, the title stays fixed and no tooltip is set.
                _anchor.Title = _description.Title;
            }
        }

        private int GetWindowId<T>()
        {
            Type windowType = typeof(T);
            WindowDescription windowDescription = m_Windows.Find(item => item.DockableContentType == windowType);
            if (windowDescription == null)
            {
                return -1;
            }

            return windowDescription.Id;
        }
    }
}
