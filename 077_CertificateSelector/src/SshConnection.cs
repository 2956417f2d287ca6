using System;
using System.Text;
using System.Threading;

namespace CertificateSelector
{
    internal sealed class SshConnection : PowerShellConnection, BE
    {
        private Mutex mutex = new Mutex(false);
        // connection vars
        private int timeout = 15;
        private BF ssh;
        private bool isOpen = false;

        private string host;
        public String GetHost()
        {
            string result = this.host;
            return result;
        }
        public void SetHost(string value)
        {
            this.host = value;
        }
        private int port;
        public int GetPort()
        {
            int result = this.port;
            return result;
        }
        public void SetPort(int value)
        {
            this.port = value;
        }

        private string user;
        public String GetUser()
        {
            string result = this.user;
            return result;
        }
        public void SetUser(string value)
        {
            this.user = value;
        }

        private string password;
        public String GetPassword()
        {
            string result = this.password;
            return result;
        }
        public void SetPassword(string value)
        {
            this.password = value;
        }

        private int authMode;
        public int GetAuthMode()
        {
            int result = this.authMode;
            return result;
        }
        public void SetAuthMode(int value)
        {
            this.authMode = value;
        }

        private string certificateFile;
        public String GetCertificateFile()
        {
            string result = this.certificateFile;
            return result;
        }
        public void SetCertificateFile(string value)
        {
            this.certificateFile = value;
        }

        private string certificatePassword;
        public String GetCertificatePassword()
        {
            string result = this.certificatePassword;
            return result;
        }
        public void SetCertificatePassword(string value)
        {
            this.certificatePassword = value;
        }

        private int certificateType;
        public int GetCertificateType()
        {
            int result = this.certificateType;
            return result;
        }
        public void SetCertificateType(int value)
        {
            this.certificateType = value;
        }

        private string certificateSubject;
        public String GetCertificateSubject()
        {
            string result = this.certificateSubject;
            return result;
        }
        public void SetCertificateSubject(string value)
        {
            this.certificateSubject = value;
        }

        private string compression;
        public String GetCompression()
        {
            string result = this.compression;
            return result;
        }
        public void SetCompression(string value)
        {
            this.compression = value;
        }

        private string serverHostKeyFingerprint;
        public String GetServerHostKeyFingerprint()
        {
            string result = this.serverHostKeyFingerprint;
            return result;
        }
        public void SetServerHostKeyFingerprint(string value)
        {
            this.serverHostKeyFingerprint = value;
        }

        private bool useFirewall;
        public void SetUseFirewall(bool value)
        {
            this.useFirewall = value;
        }

        private int firewallType;
        public int GetFirewallType()
        {
            int result = this.firewallType;
            return result;
        }
        public void SetFirewallType(int value)
        {
            this.firewallType = value;
        }

        private string firewallHost;
        public String GetFirewallHost()
        {
            string result = this.firewallHost;
            return result;
        }
        public void SetFirewallHost(string value)
        {
            this.firewallHost = value;
        }

        private int firewallPort;
        public int GetFirewallPort()
        {
            int result = this.firewallPort;
            return result;
        }
        public void SetFirewallPort(int value)
        {
            this.firewallPort = value;
        }

        private string firewallUser;
        public String GetFirewallUser()
        {
            string result = this.firewallUser;
            return result;
        }
        public void SetFirewallUser(string value)
        {
            this.firewallUser = value;
        }

        private string firewallPassword;
        public String GetFirewallPassword()
        {
            string result = this.firewallPassword;
            return result;
        }
        public void SetFirewallPassword(string value)
        {
            this.firewallPassword = value;
        }

        public override nEB<object> Execute(string command, nkE parameters)
        {
            nEB<object> results = new nEB<object>();
            bool acquired = this.mutex.WaitOne(timeout, true);
            bool timedOut = ! (acquired != false);
            if (timedOut != false)
            {
                throw ErrorFactory.CreateErrorForCode(501);
            }
            try
            {
                nFR script = new nFR();
                nEM keys = parameters.o();
                string newLine = System.Environment.NewLine;
                bool isVariableScript = !(command.StartsWith("&"));
                if (!(isVariableScript != false))
                {
                    string name = nFo.d(command, 3, command.Length - 1); script.JI("$__command = \"&'").JI(name).JI("' ");
                    while (keys.JO())
                    {
                        string key = (string)keys.Jp();
                        object value = parameters.w(key);
                        key = nFo.d(key, 2, key.Length - 3);
                        script.JI("-").JI(key).JI(" ");
                        bool hasValue = ! (value == null);
                        if (!(hasValue != false))
                        {
                            script.JI("$null");
                        }
                        else
                        {
                            script.JI("'").JI(EscapeArgument(value.ToString())).JI("'");
                        }
                        script.JI(" ");
                    }
                    script.JI("\"").JI(newLine).JI("Invoke-Expression $__command");
                }
                else
                {
                    while (keys.JO())
                    {
                        string key = (string)keys.Jp();
                        script.JI(key).JI(" = ");
                        object value = parameters.w(key);
                        bool hasValue = ! (value == null);
                        if (!(hasValue != false))
                        {
                            script.JI("$null");
                        }
                        else
                        {
                            script.JI(nkM.n(value.ToString()));
                        }
                        script.JI("\n");
                    }
                    script.JI(newLine).JI(newLine).JI(command);
                }
                this.ssh.kC(timeout / 1000);
                results = this.ExecuteChecked(script.ToString());
            }
            finally
            {
                this.mutex.ReleaseMutex();
            }
            return results;
        }
        private static string EscapeArgument(string value)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char ch in value)
            {
                if (ch == '\'' || ch == '\u2018' || ch == '\u2019' || ch == '\u201A' || ch == '\u201B')
                {
                    builder.Append(ch);
                }
                else if (ch == '`' || ch == '$' || ch == '"' || ch == '\u201C' || ch == '\u201D' || ch == '\u201E')
                {
                    builder.Append('`');
                }
                builder.Append(ch);
            }
            return builder.ToString();
        }
        private nEB<object> ExecuteChecked(string script)
        {
            try
            {
                nEB<object> results = this.ExecuteCommand(script);
                return results;
            }
            catch (System.Exception ex)
            {
                throw ErrorFactory.CreateError(503, ("Executing the following PowerShell command failed: " + ex.Message));
            }
        }
        private nEB<object> ExecuteCommand(string script)
        {
            nEB<object> results = new nEB<object>();
            this.ssh.kI(script);
            int count = this.ssh.d();
            int index = 0;
            while (!(index >= count != false))
            {
                this.ssh.s(index);
                nkp row = new nkp();
                object[] columns = this.ssh.l();
                int column = 0;
                while (!(column >= columns.Length != false))
                {
                    object item = columns[column];
                    row.n(this.ssh.o(item), this.ssh.w(item));
                    column = column + 1;
                }
                row.n(this.ssh.m());
                results.Add(row);
                index = index + 1;
            }
            return results;
        }

        public override void Open()
        {
            bool closed = !(this.isOpen);
            if (!(closed != false))
            {
                return;
            }
            this.ssh = new BF((BE)this);
            bool skipFirewall = this.firewallType == 0 || this.useFirewall;
            if (!(skipFirewall != false))
            {
                string proxyHost = this.firewallHost;
                int proxyPort = this.firewallPort;
                bool hasHost = proxyHost != null && proxyHost.Length != 0;
                if (!(hasHost != false))
                {
                    throw ErrorFactory.CreateError(504, "You must specify a host name or IP address in the FirewallHost option.");
                }
                bool validPort = proxyPort >= 1 && !(proxyPort > 65535);
                if (!(validPort != false))
                {
                    throw ErrorFactory.CreateError(504, "You must specify a valid port (1 - 65535) in the FirewallPort option.");
                }
            }
            bool hasTarget = this.host != null && this.host.Length > 0;
            if (!(hasTarget != false))
            {
                throw ErrorFactory.CreateError(505, "Target SSH host not specified.");
            }
            bool validTargetPort = this.port >= 1 && !(this.port > 65536);
            if (!(validTargetPort != false))
            {
                throw ErrorFactory.CreateError(506, "You must specify a valid port (1 - 65535) in the Port option.");
            }
            bool hasUser = this.user != null && this.user.Length > 0;
            if (!(hasUser != false))
            {
                throw ErrorFactory.CreateError(507, "You must specify a valid username in the User option.");
            }
            switch (this.authMode)
            {
                case 2:
                    bool hasPassword = this.password != null && this.password.Length > 0;
                    if (!(hasPassword != false))
                    {
                        throw ErrorFactory.CreateError(508, "You must specify a value for the Password option for authentication.");
                    }
                    break;
                case 4:
                    throw ErrorFactory.CreateError(509, "Keyboard-interactive authentication is not supported at this time for the SSHAuthMode option.");
                case 1:
                    throw ErrorFactory.CreateError(509, "Multifactor authentication is not supported at this time for the SSHAuthMode option.");
                case 5:
                    throw ErrorFactory.CreateError(509, "GSSAPI authentication is not supported at this time for the SSHAuthMode option.");
                case 3:
                    bool certificateSet = false;
                    try
                    {
                        certificateSet = this.TrySetCertificate(this.ssh);
                    }
                    catch (System.Exception ex)
                    {
                        throw ErrorFactory.CreateError(510, "Could not open the SSHCert certificate: " + ex.Message);
                    }
                    if (!(certificateSet != false))
                    {
                        throw ErrorFactory.CreateError(510, "You must specify a certificate for public key authentication.");
                    }
                    break;
            }
            this.ssh.q(SshConnection.NormalizeCompression(this.GetCompression()));
            this.ssh.P(this.GetHost());
            this.ssh.t(this.GetPort());
            this.ssh.z(this.GetUser());
            this.ssh.f(this.GetAuthMode());
            this.ssh.j(this.GetPassword());
            bool noFirewall = this.firewallType == 0 || this.useFirewall;
            if (!(noFirewall != false))
            {
                this.ApplyFirewall(this.ssh);
            }
            bool noFingerprint = this.serverHostKeyFingerprint == null || !(this.serverHostKeyFingerprint.Length > 0);
            if (!(noFingerprint != false))
            {
                this.ssh.kk("SSHAcceptServerHostKeyFingerPrint=" + this.GetServerHostKeyFingerprint());
            }
            this.ssh.kC(this.GetTimeout());
            this.ssh.P(this.GetHost(), this.GetPort());
            this.isOpen = true;
        }
        public static String NormalizeCompression(string value)
        {
            nEU accepted = new nEU();
            string[] items = ListSplitter.C(value, true, ",");
            bool empty = items == null || !(items.Length > 0);
            if (!(empty != false))
            {
                int index = 0;
                while (!(index >= items.Length != false))
                {
                    string item = items[index];
                    bool unknown = !(nFo.y(item, "none")) && !(nFo.y(item, "zlib")) ? true : false;
                    if (!(unknown != false))
                    {
                        accepted.v(item);
                    }
                    index = index + 1;
                }
            }
            else
            {
                accepted.v("none");
            }
            string result = ListSplitter.ak(",", (string[])accepted.ToArray(typeof(string)));
            return result;
        }

        private void ApplyFirewall(BF client)
        {
            client.X();
            client.C(this.GetFirewallType());
            client.k(this.GetFirewallHost());
            client.d(this.GetFirewallPort());
            client.h(this.GetFirewallUser());
            client.y(this.GetFirewallPassword());
        }

        public override bool IsOpen()
        {
            bool result = this.isOpen;
            return result;
        }
        public override void Close()
        {
            bool missing = this.ssh == null;
            if (!(missing != false))
            {
                this.ssh.e();
            }
            this.isOpen = false;
        }
        public override void Dispose()
        {
            this.Close();
        }
        public void OnAuthenticationPrompt(string instructions, string name, string prompt, string[] response, bool echo)
        {
        }
        public void OnBanner(string banner)
        {
        }
        public void ValidateHostKey(byte[] hostKey, string fingerprint, string algorithm, bool[] accept)
        {
            string expected = this.GetServerHostKeyFingerprint();
            bool pinned = expected != null && expected.Length > 0 && !(expected.ToLower().Equals("any")) ? true : false;
            if (!(pinned != false))
            {
                accept[0] = true;
            }
        }
        public void OnVerbose(int level, string message)
        {
        }
        public void OnDebugMessage(int level, string message)
        {
        }
        public void OnProgress(string activity, int percent, string status)
        {
        }
        public void OnInformation(int level, string message)
        {
        }
        public void OnWarning(string code, string message)
        {
        }

        public override int GetTimeout()
        {
            int result = this.timeout;
            return result;
        }

        public override void SetTimeout(int value)
        {
            this.timeout = value;
        }

        private bool TrySetCertificate(BF client)
        {
            int type = this.GetCertificateType();
            string file = this.GetCertificateFile();
            string filePassword = this.GetCertificatePassword();
            string subject = this.GetCertificateSubject();
            bool result;
            bool missing = file == null || file.Length <= 0 || (subject == null || subject.Length <= 0) && type < 6;
            if (!(missing != false))
            {
                client.f(type, file, filePassword, subject);
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
