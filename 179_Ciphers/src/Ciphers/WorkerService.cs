/*
 * Runs as a Windows service. On start it checks the XML configuration and gives the LOCAL SERVICE
 * account rights on the root of the volume that holds the assembly, unless that account already
 * has Modify or FullControl there. It then creates a listener and connects its state and closing
 * events to log handlers. Errors and unhandled exceptions go through LogError.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using ZalroRex;

namespace Ciphers
{
    internal sealed class WorkerService : ServiceBase
    {
        private IChangeNotifier listener;

        public WorkerService()
        {
        }

        protected override void OnStart(string[] b)
        {
            base.OnStart(b);
            // Subscribed before the configuration check, so exceptions thrown in the rest of
            // startup are still logged.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
            bool c = false;
            c = new XmlConfig().RunAsService;
            // When RunAsService is false, the service logs and stops itself before it touches any
            // permissions.
            if (!c)
            {
                this.LogError("The server is not configured to run as a service.", null);
                this.Stop();
                return;
            }

            // The root of the directory that holds the assembly, for example C:\ when the assembly
            // is at C:\App\bin\x.dll.
            string e = Directory.GetParent(typeof(WorkerService).Assembly.Location).Root.FullName;
            DirectoryInfo directory = new DirectoryInfo(e);
            DirectorySecurity security = directory.GetAccessControl();
            AuthorizationRuleCollection rules = security.GetAccessRules(true, true, typeof(NTAccount));
            // Stays true unless an Allow rule for LOCAL SERVICE already grants FullControl or a
            // set of rights whose name list contains Modify.
            bool grantAccess = true;
            foreach (FileSystemAccessRule rule in rules)
            {
                if ((rule.IdentityReference.Value != "NT AUTHORITY\\LOCAL SERVICE"))
                {
                    continue;
                }

                if ((rule.AccessControlType != AccessControlType.Allow))
                {
                    continue;
                }

                // Flag values format as comma-separated names, so Modify plus Synchronize gives
                // "Modify, Synchronize", which passes the Contains test.
                string rights = rule.FileSystemRights.ToString();
                if ((rights != "FullControl") && (rights.Contains("Modify") == false))
                {
                    continue;
                }

                grantAccess = false;
                break;
            }

            if (grantAccess)
            {
                security.AddAccessRule(new FileSystemAccessRule("NT AUTHORITY\\LOCAL SERVICE", FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ExecuteFile | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.ReadPermissions, AccessControlType.Allow));
                directory.SetAccessControl(security);
            }

            // Handlers from an earlier start are removed by passing delegates for the same
            // methods, which compare equal to the ones added below.
            if (this.listener != null)
            {
                this.listener.RemoveStateChanged(new EventHandler<EventArgs>(OnPreProcessingCompleted));
                this.listener.RemoveClosing(new EventHandler<EventArgs>(OnPreProcessingAborted));
            }
            this.listener = new ListenerHost();
            this.listener.AddStateChanged(new EventHandler<EventArgs>(OnPreProcessingCompleted));
            this.listener.AddClosing(new EventHandler<EventArgs>(OnPreProcessingAborted));
            // If the listener does not report read-only, the service logs an error and stops.
            if ((this.listener.IsReadOnly() != true))
            {
                this.LogError("invalid configuration", null);
                this.Stop();
            }

            return;
        }
        private void OnPreProcessingCompleted(object b, EventArgs c)
        {
            CipherTransform.WriteLog("pre-processing has completed", 'À', 149);
            return;
        }
        private void OnPreProcessingAborted(object b, EventArgs c)
        {
            CipherTransform.WriteLog("pre-processing has aborted", 'ɝ', 520);
            return;
        }
        private void OnUnhandledException(object b, UnhandledExceptionEventArgs c)
        {
            this.LogError("Unhandled exception", (Exception)c.ExceptionObject);
            return;
        }
        protected override void OnStop()
        {
            base.OnStop();
            if ((this.listener != null))
            {
                this.listener.IsActive();
            }

            return;
        }
        /// <summary>
        /// Passes the message to ChunkEncoder.LogError with fixed extra arguments; the startup
        /// checks and OnUnhandledException both use it.
        /// </summary>
        public void LogError(string b, Exception c)
        {
            ChunkEncoder.LogError(b, c, 'Ț', 528);
            return;
        }
    }
}
