using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using FreeBuild.Context;
using FreeBuild.Log;
using FreeBuild.Worker;
using FreeBuildViewer.Dockable.Graph;
using FreeBuildViewer.Dockable.Log;
using FreeBuildViewer.Dockable.NodeBrowser;
using FreeBuildViewer.WindowManager;
using FreeBuildViewer.Widgets;
using FreeBuildViewer.WorkerManager;

namespace FreeBuildViewer
{
    /// <summary>
    /// Registers the workers, the contexts with their pin colours and the tool windows before
    /// the main window opens.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The file writer is added first so that anything logged while the workers, contexts
            // and windows are registered is captured. The log file sits next to the executable.
            Logger.AddWriter(new FileLogWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FreeBuild.log")));

            WorkerMng.Instance.RegisterWorker<PerforceMonitorWorker>();
            WorkerMng.Instance.RegisterWorker<SyncWorker>();
            WorkerMng.Instance.RegisterWorker<BuildWorker>();
            WorkerMng.Instance.RegisterWorker<VSCompilerWorker>();
            WorkerMng.Instance.RegisterWorker<CopyWorker>();
            WorkerMng.Instance.RegisterWorker<ZipWorker>();
            WorkerMng.Instance.RegisterWorker<FTPPublisherWorker>();
            WorkerMng.Instance.RegisterWorker<MailWorker>();

            // Each context type is registered with the colour its pins are drawn in. The IContext
            // interface itself gets gray.
            WorkerMng.Instance.RegisterContext<IContext>(Colors.Gray);
            WorkerMng.Instance.RegisterContext<SyncContext>(Colors.Orange);
            WorkerMng.Instance.RegisterContext<BuildContext>(Colors.DodgerBlue);
            WorkerMng.Instance.RegisterContext<PublishContext>(Colors.LimeGreen);
            WorkerMng.Instance.RegisterContext<ResultContext>(Colors.Gold);

            WindowMng.Instance.RegisterWindow<GraphCanvasWidget>("Graph");
            WindowMng.Instance.RegisterWindow<NodeBrowserDockable>("Node Browser");
            WindowMng.Instance.RegisterWindow<GlobalOptionsDockable>("Global Options");
            WindowMng.Instance.RegisterWindow<LogDockable>("Log");

            // base.OnStartup raises the Startup event, so it runs only after every registration
            // above is done.
            base.OnStartup(e);
        }
    }
}
