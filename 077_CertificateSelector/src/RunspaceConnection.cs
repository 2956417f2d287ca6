using System;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using System.Threading;

namespace CertificateSelector
{
    internal sealed class RunspaceConnection : PowerShellConnection
    {
        public override void Open()
        {
            bool ready = !this.isOpen;
            if (!(ready != false))
            {
                return;
            }
            ready = runspace == null;
            if (!(ready != false))
            {
                throw new System.InvalidOperationException("Connection already open");
            }
            impersonator = new UserImpersonator(this.GetAccount(), this.GetPassword(), this.GetUseWindowsIdentity());
            impersonator.Impersonate();
            runspace = RunspaceFactory.CreateRunspace(new HeadlessPSHost());
            try
            {
                runspace.Open();
            }
            catch
            {
                ready = runspace == null;
                if (!(ready != false))
                {
                    runspace.Dispose();
                }
                runspace = null;
                throw;
            }
            this.isOpen = true;
        }
        public override void Close()
        {
            bool closed = runspace == null;
            if (!(closed != false))
            {
                runspace.Close();
                runspace.Dispose();
                runspace = null;
                impersonator.RevertImpersonation();
                impersonator = null;
            }
            this.isOpen = false;
        }
        public override bool IsOpen()
        {
            bool result = this.isOpen;
            return result;
        }
        public override nEB<object> Execute(string command, nkE parameters)
        {
            nEB<object> results;
            bool acquired = mutex.WaitOne(this.GetTimeout(), true);
            if (!acquired)
            {
                throw ErrorFactory.CreateErrorForCode(501);
            }
            try
            {
                results = (nEB<object>)this.ExecuteSafely(command, parameters);
            }
            finally
            {
                mutex.ReleaseMutex();
            }
            return results;
        }
        public void SetAccount(string value)
        {
            this.account = value;
        }
        public string GetAccount()
        {
            string result = this.account;
            return result;
        }

        public void SetPassword(string value)
        {
            this.password = value;
        }
        public string GetPassword()
        {
            string result = this.password;
            return result;
        }

        public bool GetUseWindowsIdentity()
        {
            bool result = this.useWindowsIdentity;
            return result;
        }
        public void SetUseWindowsIdentity(bool value)
        {
            this.useWindowsIdentity = value;
        }
        private List<object> ExecuteSafely(string command, nkE parameters)
        {
            try
            {
                return this.ExecutePipeline(command, parameters);
            }
            catch (System.Data.Common.DbException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw ErrorFactory.CreateError(503, ex.Message);
            }
        }
        private List<object> ExecutePipeline(string command, nkE parameters)
        {
            Pipeline pipeline = this.CreatePipeline(command, parameters);
            try
            {
                List<object> results = ToList(pipeline.Invoke());
                PipelineReader<object> errors = pipeline.Error;
                StringWriter writer = new StringWriter();
                while (!(errors.EndOfPipeline != false))
                {
                    object error = errors.Read();
                    this.WriteError(writer, error);
                }
                string message = writer.ToString();
                bool empty = string.IsNullOrEmpty(message);
                if (!(empty != false))
                {
                    throw ErrorFactory.CreateError(503, message);
                }
                return results;
            }
            finally
            {
                bool missing = pipeline == null;
                if (!(missing != false))
                {
                    ((IDisposable)pipeline).Dispose();
                }
            }
        }
        private List<object> ToList(System.Collections.Generic.IEnumerable<PSObject> items)
        {
            List<object> results = new List<object>();
            System.Collections.Generic.IEnumerator<PSObject> enumerator = items.GetEnumerator();
            bool done;
            try
            {
                while (!(done = !(enumerator).MoveNext()))
                {
                    PSObject item = enumerator.Current;
                    results.Add(item);
                }
            }
            finally
            {
                done = enumerator == null;
                if (!(done != false))
                {
                    enumerator.Dispose();
                }
            }
            return results;
        }
        private void WriteError(TextWriter writer, object error)
        {
            Exception exception = error as Exception;
            string message = exception != null ? exception.Message : error.ToString();
            IContainsErrorRecord container = error as IContainsErrorRecord;
            ErrorRecord record = error as ErrorRecord;
            bool keep = container == null || record != null;
            if (!(keep != false))
            {
                record = container.ErrorRecord;
            }
            keep = record == null;
            if (!(keep != false))
            {
                WriteErrorRecord(writer, record);
            }
            else
            {
                writer.Write(message);
            }
        }
        private void WriteErrorRecord(TextWriter writer, ErrorRecord record)
        {
            bool missing = record == null || record.InvocationInfo == null;
            if (missing != false)
            {
                return;
            }
            bool hasCommand = ! (record.InvocationInfo.MyCommand == null);
            if (hasCommand != false)
            {
                writer.Write("{0} : ", record.InvocationInfo.MyCommand);
            }
            writer.WriteLine(string.Format("{0}{1}", record.ToString(), record.InvocationInfo.PositionMessage));
        }
        private Pipeline CreatePipeline(string command, nkE parameters)
        {
            Pipeline pipeline = null;
            Command invocation = null;
            bool isInvocation = command.StartsWith("&");
            if (isInvocation != false)
            {
                pipeline = runspace.CreatePipeline();
                command = command.Substring(3, command.Length - 4);
                invocation = new Command(command);
                pipeline.Commands.Add(invocation);
            }
            else
            {
                pipeline = runspace.CreatePipeline(command);
            }
            nEM keys = parameters.o();
            while (keys.JO())
            {
                string key = (string)keys.Jp();
                string name = key.Substring(2, key.Length - 3);
                bool hasInvocation = ! (invocation == null);
                if (!(hasInvocation != false))
                {
                    runspace.SessionStateProxy.SetVariable(name, parameters.w(key));
                }
                else
                {
                    invocation.Parameters.Add(name, parameters.w(key));
                }
            }
            return pipeline;
        }
        private Mutex mutex = new Mutex(false);
        private Runspace runspace;
        private int timeout;
        private bool isOpen;
        private string account;
        private string password;
        private bool useWindowsIdentity;
        private UserImpersonator impersonator = null;

        public override int GetTimeout()
        {
            int result = timeout;
            return result;
        }

        public override void SetTimeout(int value)
        {
            timeout = value;
        }

        public override void Dispose()
        {
            this.Close();
        }

        private sealed class HeadlessPSHost : PSHost
        {
            public override System.Globalization.CultureInfo CurrentCulture
            {
                get
                {
                    System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
                    return culture;
                }
            }
            public override System.Globalization.CultureInfo CurrentUICulture
            {
                get
                {
                    System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentUICulture;
                    return culture;
                }
            }

            public override void EnterNestedPrompt()
            {
            }

            public override void ExitNestedPrompt()
            {
            }
            private System.Guid instanceId = System.Guid.NewGuid();
            public override System.Guid InstanceId
            {
                get
                {
                    System.Guid id = this.instanceId;
                    return id;
                }
            }

            public override string Name
            {
                get
                {
                    string name = base.GetType().FullName;
                    return name;
                }
            }

            public override void NotifyBeginApplication()
            {
            }

            public override void NotifyEndApplication()
            {
            }

            public override void SetShouldExit(int exitCode)
            {
            }

            public override System.Management.Automation.Host.PSHostUserInterface UI
            {
                get
                {
                    PSHostUserInterface ui = null;
                    return ui;
                }
            }
            public override System.Version Version
            {
                get
                {
                    System.Version version = base.GetType().Assembly.GetName().Version;
                    return version;
                }
            }
        }
        private sealed class UserImpersonator
        {
            private WindowsImpersonationContext impersonationContext;

            private string account;

            private string password;

            private bool useWindowsIdentity;

            [DllImport("advapi32.dll", EntryPoint = "LogonUserA")]
            public static extern int LogonUserA(string user, string domain, string password, int logonType, int logonProvider, ref System.IntPtr token);
            [DllImport("advapi32.dll", EntryPoint = "DuplicateToken", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
            public static extern int DuplicateToken(System.IntPtr token, int impersonationLevel, ref System.IntPtr duplicate);
            [DllImport("advapi32.dll", EntryPoint = "RevertToSelf", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
            public static extern bool RevertToSelf();
            [DllImport("kernel32.dll", EntryPoint = "CloseHandle", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
            public static extern bool CloseHandle(System.IntPtr handle);

            public UserImpersonator(string account, string password, bool useWindowsIdentity)
            {
                this.account = account;
                this.password = password;
                this.useWindowsIdentity = useWindowsIdentity;
            }
            public void Impersonate()
            {
                bool hasAccount = !(string.IsNullOrEmpty(this.account));
                if (!(hasAccount != false))
                {
                    bool skip = ! (this.useWindowsIdentity != false);
                    if (!(skip != false))
                    {
                        WindowsIdentity identity = this.GetWebIdentity();
                        bool found = ! (identity == null);
                        if (found != false)
                        {
                            try
                            {
                                this.impersonationContext = identity.Impersonate();
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                }
                else
                {
                    string[] parts = this.SplitUser(this.account);
                    bool succeeded = false;
                    try
                    {
                        bool loggedOn = this.TryLogon(parts[0], parts[1], this.password);
                        bool failed = ! (loggedOn != false);
                        if (!(failed != false))
                        {
                            succeeded = true;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        throw new System.Exception("Impersonation failed: " + ex.Message);
                    }
                    if (!(succeeded != false))
                    {
                        throw new System.Exception("Impersonation failed: invalid user and password.");
                    }
                }
            }
            private WindowsIdentity GetWebIdentity()
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadWithPartialName("System.Web");
                bool found = ! (assembly == null);
                if (!(found != false))
                {
                    return null;
                }
                assembly.GetType("System.Web.HttpContext", false, true);
                System.Type contextType = assembly.GetType("System.Web.HttpContext", false, true);
                found = ! (contextType == null);
                if (!(found != false))
                {
                    return null;
                }
                object current = contextType.GetProperty("Current").GetValue(null, null);
                found = ! (current == null);
                if (!(found != false))
                {
                    return null;
                }
                WindowsPrincipal principal = current.GetType().GetProperty("User").GetValue(current, null) as WindowsPrincipal;
                found = ! (principal == null);
                if (!(found != false))
                {
                    return null;
                }
                return principal.Identity as WindowsIdentity;
            }
            private string[] SplitUser(string value)
            {
                string[] parts = new string[2];
                int index = -1;
                bool hasAt = (index = value.IndexOf('@')) > -1;
                if (!(hasAt != false))
                {
                    bool hasBackslash = (index = value.IndexOf('\\')) > -1;
                    if (!(hasBackslash != false))
                    {
                        parts[0] = value;
                        parts[1] = "";
                    }
                    else
                    {
                        parts[0] = value.Substring(index + 1);
                        parts[1] = value.Substring(0, index);
                    }
                }
                else
                {
                    parts[0] = value.Substring(0, index);
                    parts[1] = value.Substring(index + 1);
                }
                string[] result = parts;
                return result;
            }
            private bool TryLogon(string user, string domain, string password)
            {
                IntPtr token = IntPtr.Zero;
                IntPtr duplicate = IntPtr.Zero;
                if (RevertToSelf())
                {
                    if (LogonUserA(user, domain, password, 2, 0, ref token) != 0)
                    {
                        if (DuplicateToken(token, 2, ref duplicate) != 0)
                        {
                            WindowsIdentity identity = new WindowsIdentity(duplicate);
                            this.impersonationContext = identity.Impersonate();
                            if (this.impersonationContext != null)
                            {
                                CloseHandle(token);
                                CloseHandle(duplicate);
                                return true;
                            }
                        }
                    }
                }
                if (token != IntPtr.Zero)
                {
                    CloseHandle(token);
                }
                if (duplicate != IntPtr.Zero)
                {
                    CloseHandle(duplicate);
                }
                return false;
            }
            public void RevertImpersonation()
            {
                bool missing = this.impersonationContext == null;
                if (!(missing != false))
                {
                    this.impersonationContext.Undo();
                    this.impersonationContext = null;
                }
            }
        }
    }
}
