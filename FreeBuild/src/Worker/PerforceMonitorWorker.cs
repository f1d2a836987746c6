/*
 * Worker with no input requirement that polls a Perforce depot path for submitted changelists
 * newer than the last one recorded, and hands the oldest of them to its children as a sync
 * context. It connects once per worker instance, reads the last picked id from the persistent XML
 * file and writes the new id back before returning. Returning false when nothing is new stops the
 * run before any child executes, so each run advances by at most one changelist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FreeBuild.CustomEditor;
using FreeBuild.Context;
using FreeBuild.Log;
using Perforce.P4;
using P4 = Perforce.P4;

namespace FreeBuild.Worker
{
    public class PerforceMonitorWorker : BaseWorker<IContext, SyncContext>
    {

        [Browsable(true)]
        [DisplayName("P4 Server")]
        public string P4Server
        {
            get;
            set;
        }

        [DisplayName("P4 Host")]
        [Browsable( true)]
        public string P4Host
        {
            get;
            set;
        }

        [DisplayName("P4 Username")]
        [Browsable(true)]
        public string P4Username
        {
            get;
            set;
        }

        /// <summary>
        /// PasswordEditor masks this value in the property grid.
        /// </summary>
        [Editor(typeof(PasswordEditor), typeof(PasswordEditor))]
        [Browsable(true)]
        [DisplayName("P4 Password")]
        public string P4Password
        {
            get;
            set;
        }

        [Browsable(true)]
        [DisplayName("P4 Client")]
        public string P4Client
        {
            get;
            set;
        }

        [Browsable(true)]
        [DisplayName("P4 Stream")]
        public string P4Stream
        {
            get;
            set;
        }

        [Browsable(true)]
        [DisplayName("P4 Path to monitor")]
        public string P4PathToMonitor
        {
            get;
            set;
        }

        /// <summary>
        /// Kept after the first connection, so later runs of the same worker reuse it.
        /// </summary>
        private P4.Connection               m_P4Connection;
        private P4.Repository               m_P4Repository;

        public PerforceMonitorWorker()
        {
            m_WorkerName                = "Perforce Monitor";
            m_P4Connection              = null;
            m_P4Repository              = null;
        }

        public override bool Execute()
        {
            Log.Logger.Info("Connecting to perforce...");
            CreateConnection();

            PersistentInfo info = null;
            // LoadFromFile handles a missing file too; this branch also creates the folder so that
            // SaveToFile below can write there.
            if (File.Exists(m_Global.PersistentFilePath)) {
                info = PersistentInfo.LoadFromFile(m_Global.PersistentFilePath);
            }
            else {
                info = new PersistentInfo();

                string dirPath = Path.GetDirectoryName(m_Global.PersistentFilePath);
                Directory.CreateDirectory(dirPath);
            }
            Log.Logger.Info("Start monitor...");

            // Submitted changelists under the monitored path only.
            ChangesCmdOptions options       = new ChangesCmdOptions(ChangesCmdFlags.None, null, 0, ChangeListStatus.Submitted, null);
            IList<Changelist> changeLists   = m_P4Repository.GetChangelists(options, FileSpec.DepotSpec(P4PathToMonitor));
            // Example: with 100 last built and listed ids 105, 101 and 103, the ascending sort
            // leaves 101, 103, 105. Then 101 is picked, and the next run picks 103.
            List<Changelist> filtered       = changeLists.ToList().FindAll(item => item.Id > info.m_LatestChangelistBuilt);
            filtered.Sort(( Changelist x, Changelist y ) => {
                return (x.Id < y.Id) ? -1 : (x.Id > y.Id) ? 1 : 0;
            });
            
            Logger.Info("Found " + filtered.Count + " new changelists.");
            if ( filtered.Count == 0 ) {
                Logger.Info("No changelist to build. Exit.");
                // False here is not an error, but it stops TreeRunner before any later step runs.
                return false;
            }

            Output.m_ChangelistId           = filtered[ 0 ].Id;
            // Later steps receive the live connection and repository.
            Output.m_P4Connection           = m_P4Connection;
            Output.m_P4Stream               = P4Stream;
            Output.m_P4SyncPath             = P4PathToMonitor;
            Output.m_Repository             = m_P4Repository;


            // Save changelist data
            info.m_LatestChangelistBuilt    = Output.m_ChangelistId;
            // The id is saved as soon as it is picked, before any later step runs, so a failed
            // build does not pick this changelist again.
            info.SaveToFile(m_Global.PersistentFilePath);

            Logger.Info("Monitor over.");
            return true;
        }

        private void CreateConnection()
        {
            // When both objects are present, a previous run already connected, and the p4 settings
            // are not applied again.
            if (m_P4Connection != null && m_P4Repository != null)
                return;

            // Each p4 set call waits for exit, so the settings apply in order. P4CONFIG is cleared
            // before the port, host, user and client are stored.
            using (Process p4 = Process.Start("p4.exe", "set P4CONFIG=")) p4.WaitForExit();
            using (Process p4 = Process.Start("p4.exe", "set " + QuoteSetting("P4PORT", P4Server))) p4.WaitForExit();
            using (Process p4 = Process.Start("p4.exe", "set " + QuoteSetting("P4HOST", P4Host))) p4.WaitForExit();
            using (Process p4 = Process.Start("p4.exe", "set " + QuoteSetting("P4USER", P4Username))) p4.WaitForExit();
            using (Process p4 = Process.Start("p4.exe", "set " + QuoteSetting("P4CLIENT", P4Client))) p4.WaitForExit();

            // Host and client reach only the p4 set calls above; the connection object receives
            // the server address and the user name directly.
            Server server = new Server(new ServerAddress(P4Server));
            m_P4Repository          = new P4.Repository(server);
            m_P4Connection          = m_P4Repository.Connection;

            m_P4Connection.UserName = P4Username;
            m_P4Connection.Connect(null);
            // Set after connecting; the timeout is unlimited, so long depot queries are not cut
            // off.
            m_P4Connection.CommandTimeout = TimeSpan.MaxValue;
            m_P4Connection.Login(P4Password, null, null);
        }

        private static string QuoteSetting(string _name, string _value)
        {
            // Double quotes are stripped so the value cannot end the quoted argument early. A null
            // becomes empty, giving P4USER= inside quotes for a null user.
            string value    = (_value ?? string.Empty).Replace("\"", string.Empty);
            // Trailing backslashes are doubled because Windows argument parsing treats backslashes
            // before a closing quote as escapes. For example, client ws\ gives "P4CLIENT=ws\\",
            // which parses back to P4CLIENT=ws\.
            int trailing    = value.Length - value.TrimEnd('\\').Length;
            return "\"" + _name + "=" + value + new string('\\', trailing) + "\"";
        }
    }
}
