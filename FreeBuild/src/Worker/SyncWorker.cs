/*
 * Creates a Perforce workspace under the working directory for the input stream, then syncs the
 * configured depot path to the requested changelist. The workspace root becomes the source path of
 * the build context handed to the compiler step.
 */
using FreeBuild.Context;
using Perforce.P4;
using System;

namespace FreeBuild.Worker
{
    public class SyncWorker : BaseWorker<SyncContext, BuildContext>
    {
        public bool Init() { return true; }

        public SyncWorker()
        {
            m_WorkerName = "Perforce Sync";
        }

        public override bool Execute()
        {
            const string client_name = "freebuild_client";
            string current_directory = System.IO.Path.Combine(
                m_Global.WorkingDir,
                client_name);

            // Create client
            ClientCmdOptions client_cmd_options = new ClientCmdOptions(
                ClientCmdFlags.None, null, Input.m_P4Stream, 0);
            // The client name is fixed, so every run works with the same workspace name and root.
            Client perforce_client = Input.m_Repository.GetClient(client_name, client_cmd_options);

            // Clobber lets sync overwrite writable files already in the workspace.
            perforce_client.Options = ClientOption.Clobber;
            perforce_client.Root = current_directory;

            Input.m_Repository.CreateClient(perforce_client);
            // The client must be set on the connection before the sync command is created so the
            // sync runs in this workspace.
            Input.m_P4Connection.Client = perforce_client;

            Info("Synchronizing changelist " + Input.m_ChangelistId.ToString());

            String changelist_str = String.Format("{0}@{1}", Input.m_P4SyncPath, Input.m_ChangelistId);
            P4Command cmd_sync = Input.m_P4Connection.CreateCommand("sync", false, changelist_str);

            Info(String.Format("Execute {0} {1}", cmd_sync.Cmd, cmd_sync.Args.ToString()));
            cmd_sync.Run();

            Output.m_SourcePath = current_directory;
            Output.m_ChangelistId = Input.m_ChangelistId;

            return true;
        }
    }
}
