using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace frp200W
{
    internal sealed class JTQ : PJ, JTT
    {
        private string serverCertificate;
        private string certificateOption;

        private int bufferSize;
        private int state;

        private JTH dataHandler;
        private Jbf streamHandler;
        private string logPrefix;
        private PJ listener;
        private readonly UG client;
        private ll lastError;

        private Ef logger = null;
		
        public JTQ(string str, int n)
        {
            this.client = new UG(this);
            this.client.o("MaxLineLength=" + 4096);
            if (str != null && str.IndexOf(":") > -1)
            {
                this.client.o("UseIPv6=true");
            }
            else
            {
                this.client.o("UseIPv6=false");
            }
            this.client.n(false);
            this.client.u(str);
            this.client.Y(n);
            this.client.L("NONE");
            this.bufferSize = 40960;
            this.state = 0;
            this.logPrefix = "ClientPort";
        }

        public void x(PJ u)
        {
            this.listener = u;
        }

        public string Ry(string n)
        {
            string result = this.client.o(n);
            return result;
        }

        public void RJ(bool n)
        {
            this.client.n(n);
        }

        public void RP(int n)
        {
            this.client.r(n);
        }

        public void iW(int n, string str, string str2, string str3)
        {
            this.client.c(n, str, str2, str3);
        }

        public void Rh(string certificate)
        {
            this.serverCertificate = certificate;
            bool loaded = false;
            string encoded = null;
            bool isCertificate = false;
            if(bV.x(certificate))
            {
                try
                {
                    this.client.E(certificate);
                    loaded = true;
                }
                catch(System.Exception ex)
                {
                    if(this.logger != null)
                    {
                        this.logger.iA(4, "SSLServerCert File", bV.JD(ex));
                    }
                }
            }

            if(!loaded)
            {
                try
                {
                    encoded = bV.t(certificate, false);
                    if(encoded != null && encoded.Length > 0 && encoded.IndexOf("CERTIFICATE") > -1)
                    {
                        isCertificate = true;
                    }

                    this.client.J(9, encoded, "", "*");
                }
                catch(System.Exception ex2)
                {
                    if(isCertificate)
                    {
                        throw;
                    }

                    if(this.logger != null)
                    {
                        this.logger.iA(4, "SSLServerCert Encoded", bV.JD(ex2));
                    }
                }
            }

            try
            {
                encoded = bV.t(certificate, false);
                if(encoded != null && encoded.Length > 0 && encoded.IndexOf("CERTIFICATE") > -1)
                {
                    isCertificate = true;
                }
                else
                {
                    isCertificate = false;
                }

                this.client.o("SSLServerCACerts=" + encoded);
            }
            catch(System.Exception ex3)
            {
                if(isCertificate)
                {
                    throw;
                }

                if(this.logger != null)
                {
                    this.logger.iA(4, "SSLServerCACert", bV.JD(ex3));
                }
            }
        }

        public void Rl(Ef v)
        {
            this.logger = v;
        }

        public void RO(string v)
        {
            this.certificateOption = v;
        }

        public void Rd(string n)
        {
            if(n != null)
            {
                this.logPrefix = "[Connection: " + n + "]";
            }
        }

        public void Rk(JTH v)
        {
            this.dataHandler = v;
        }

        public void Rk(Jbf u)
        {
            this.streamHandler = u;
        }

        public void RE(byte[] data)
        {
            this.yW(data, 0, data.Length);
        }

        public void RC(string s)
        {
            this.client.L(s);
        }

        public void RM(string v)
        {
            this.client.D(v);
        }

        public void Rv(int n)
        {
            this.client.H(n);
        }

        public void RB(string s)
        {
            this.client.v(s);
        }

        public void RU(string s)
        {
            this.client.F(s);
        }

        public void RR(int n)
        {
            this.client.b(n);
        }

        public bool NU()
        {
            bool result = this.client.E();
            return result;
        }

        public void RN(bool n)
        {
            this.client.X(n);
        }

        public void NR()
        {
            this.client.B();
        }

        public int NN()
        {
            int result = this.client.v();
            return result;
        }

        public void NA()
        {
            this.client.U();
        }

        public void NW()
        {
            lock (this.client)
            {
                Monitor.PulseAll(this.client);
            }
        }

        public void RA(string s)
        {
            this.client.u(s);
        }

        public void RW(int n)
        {
            this.client.Y(n);
        }

        public void NS()
        {
            this.client.R();
        }

        public void NG()
        {
        }

        public int NX()
        {
            int result = this.client.k();
            return result;
        }

        public void Nf()
        {
            this.client.Dispose();
        }

        public string NZ()
        {
            string result = this.client.M();
            return result;
        }

        public ll Aq()
        {
            ll result = this.lastError;
            return result;
        }

        public void yW(byte[] v, int n0, int n1)
        {
            if (v == null || n1 == 0)
            {
                return;
            }

            if (this.logger != null)
            {
                this.logger.iA(3, this.logPrefix, "Send Begin - Length: " + n1);
                this.logger.d (3, this.logPrefix, v, n0, n1);
            }

            this.client.G(v, n0, n1);

            if (this.logger != null)
            {
                this.logger.iA(3, this.logPrefix, "Send End.");
            }
        }
		
        public void R(int n, string s)
        {
            if (this.logger != null)
            {
                this.logger.iA(2, this.logPrefix, "Connected (" + n + " - " + s + ")");
            }
        }

        public void y(byte[] data, string subject, string issuer, string s, bool[] accept)
        {
            if (!accept[0])
            {
                try
                {
                    accept[0] = Py.A(bV.yO(this.serverCertificate), this.certificateOption, data, accept[0]);
                }
                catch(System.Exception ex)
                {
                    if(this.logger != null)
                    {
                        this.logger.iA(0, this.logPrefix, PVI.b(ex));
                    }
                }
            }

            if(this.logger != null)
            {
                this.logger.iA(2, this.logPrefix, "SSLServerAuthentication");
                this.logger.iA(3, this.logPrefix, "CertEncoded: ");
                this.logger.iA(3, this.logPrefix, data);
                this.logger.iA(3, this.logPrefix, "Subject: " + subject);
                this.logger.iA(3, this.logPrefix, "Issuer: " + issuer);
                this.logger.iA(3, this.logPrefix, "Status: " + s);
                this.logger.iA(3, this.logPrefix, "Accept: " + (accept[0] ? "true" : "false"));
            }
        }
		
		public void N (byte [] data, bool f)
        {
            if (data == null)
            {
                return;
            }

            int n = data.Length;
            if (this.streamHandler != null)
            {
                n = this.client.C();
            }

            if (this.logger != null)
            {
                this.logger.iA(3, this.logPrefix, "DataIn, Length: " + n);
                this.logger.d (3, this.logPrefix, data, 0, n);
            }

            if (this.dataHandler != null)
            {
                try
                {
                    this.dataHandler.h(data);
                }
                catch (Exception ex)
                {
                    if (this.logger != null)
                    {
                        this.logger.iA(0, this.logPrefix, JTo.j(ex));
                    }
                    if (ex is ll)
                    {
                        this.lastError = (ll)ex;
                    }
                    else
                    {
                        this.lastError = new ll(null, bV.JD(ex), ex);
                    }
                }
            }
            else if (this.streamHandler != null)
            {
                try
                {
                    this.streamHandler.yR (data, 0, this.client.C ());
                }
                catch (Exception ex)
                {
                    if (this.logger != null)
                    {
                        this.logger.iA(0, this.logPrefix, JTo.j(ex));
                    }
                    if (ex is ll)
                    {
                        this.lastError = (ll)ex;
                    }
                    else
                    {
                        this.lastError = new ll(null, bV.JD(ex), ex);
                    }
                }
            }
        }

        public void O(string s, int n, string s2)
        {
            if (this.logger != null)
            {
                this.logger.iA(2, this.logPrefix, "ConnectionStatus: " + s + " (" + n + " - " + s2 + ")");
            }
        }

        public void A(int n, string s)
        {
            try
            {
                if(this.listener != null)
                {
                    this.listener.A(n, s);
                }
            }
            catch(System.Exception ex)
            {
                if(this.logger != null)
                {
                    this.logger.iA(0, this.logPrefix, JTo.j(ex));
                }
            }

            if(this.logger != null)
            {
                this.logger.iA(2, this.logPrefix, "Disconnected (" + n + " - " + s + ")");
            }
        }

        public void W(int n, string s)
        {
            if (this.logger != null)
            {
                this.logger.iA(0, this.logPrefix, "Socket Error (" + n + " - " + s + ")");
            }
        }

        public void C()
        {
        }

        public void U(string s)
        {
            if (this.logger != null)
            {
                this.logger.iA(3, this.logPrefix, "SSLStatus: " + s);
            }
        }
    }
    internal sealed class JTS : JTa, JTT
    {
        private readonly xQW sshClient;
        private JTH dataHandler;
        private Jbf streamHandler;
        private Ef logger;

        private string channelId;
        private string logPrefix;
        private string remoteHost;
        private int remotePort;
        private string fingerprint;
        private ll lastError;

        public JTS()
        {
            this.sshClient = new xQW(this);
        }

        public void F(string s)
        {
            this.sshClient.Q(s);
        }

        public void Q(int n)
        {
            this.sshClient.D(n);
        }

        public void e(string s)
        {
            this.sshClient.r(s);
        }

        public void g(string s)
        {
            this.sshClient.L(s);
        }

        public void j(string s)
        {
            this.fingerprint = s;
        }

        public void RE(byte[] data)
        {
            if (this.logger != null)
            {
                this.logger.iA(3, this.logPrefix, "Send Begin.");
                this.logger.iA(3, this.logPrefix, "Send Data Length: " + data.Length);
                this.logger.iA(3, this.logPrefix, data);
            }

            this.sshClient.Q (this.channelId, data);
        }

        public void RC(string s)
        {
        }

        public void RM(string v)
        {
            this.sshClient.x(v);
        }

        public void Rv(int n)
        {
            this.sshClient.m(n);
        }

        public void RB(string s)
        {
            this.sshClient.o(s);
        }

        public void RU(string s)
        {
            this.sshClient.F(s);
        }

        public void RR(int n)
        {
            this.sshClient.a(n);
        }

        public bool NU()
        {
            bool result = this.sshClient.b();
            return result;
        }

        public void RN(bool n)
        {
            this.sshClient.H(n);
        }

        public void Rk(JTH v)
        {
            this.dataHandler = v;
        }

        public void Rk(Jbf u)
        {
            this.streamHandler = u;
        }

        public void NR()
        {
            if(this.channelId != null)
            {
                this.sshClient.e(this.channelId);
            }

            this.sshClient.t();
        }

        public int NN()
        {
            int result = this.sshClient.H();
            return result;
        }

        public void NA()
        {
            this.sshClient.Y();
        }

        public void NW()
        {
            lock (this.sshClient)
            {
                Monitor.PulseAll(this.sshClient);
            }
        }

        public void RA(string s)
        {
            this.remoteHost = s;
        }

        public void RW(int n)
        {
            this.remotePort = n;
        }

        public void NS()
        {
        }

        public void NG()
        {
            if(null == this.channelId)
            {
                this.channelId = this.sshClient.w(this.remoteHost, this.remotePort, "127.0.0.1", 0);
            }
        }

        public int NX()
        {
            int result = 0;
            return result;
        }

        public void Nf()
        {
            this.sshClient.Dispose();
        }

        public string NZ()
        {
            string result = null;
            return result;
        }

        public ll Aq()
        {
            ll result = this.lastError;
            return result;
        }

        public void yW(byte[] v, int n0, int n1)
        {
            this.sshClient.D(this.channelId, v, n0, n1);
        }

        public string Ry(string n)
        {
            string result = this.sshClient.JH(n);
            return result;
        }

        public void RJ(bool n)
        {
        }

        public void RP(int n)
        {
            this.sshClient.s(n);
        }

        public void iW(int n, string str, string str2, string str3)
        {
        }

        public void V(int n, string str, string str2, string str3)
        {
            this.sshClient.o(n, str, str2, str3);
        }

        public void Rh(string s)
        {
        }

        public void Rl(Ef v)
        {
            this.logger = v;
        }

        public void RO(string v)
        {
        }

        public void Rd(string n)
        { 
            if (n != null)
            {
                this.logPrefix = "[Connection: " + n + "]";
            }
        }

        public void Od(int n, string s)
        {
            if (this.logger != null)
            {
                this.logger.iA(2, this.logPrefix, "Connected (" + n + " - " + s + ")");
            }
        }

        public void yS(string s, int n, string s2)
        {
            if (this.logger != null)
            {
                this.logger.iA(2, this.logPrefix, "ConnectionStatus: " + s + " (" + n + " - " + s2 + ")");
            }
        }

        public void Ok(int n, string s)
        {
            if (this.logger != null)
            {
                this.logger.iA(2, this.logPrefix, "Disconnected (" + n + " - " + s + ")");
            }
        }

        public void OE(int n, string s)
        {
            if (this.logger != null)
            {
                this.logger.iA(0, this.logPrefix, "Socket Error (" + n + " - " + s + ")");
            }
        }

        public void yG(int n, string s, string s2)
        {
        }

        public void RS(string s)
        {
            if (this.logger != null)
            {
                this.logger.iA(3, this.logPrefix, "SSHChannelClosed: " + s);
            }
        }

        public void OC(string s, byte[] value)
        {
            if (this.logger != null)
            {
                this.logger.iA(4, this.logPrefix, "SSHChannelData:" + s);
                this.logger.iA(4, this.logPrefix, "Length: " + ((value != null) ? value.Length : 0));
                this.logger.iA(4, this.logPrefix, value);
            }
            if (this.dataHandler != null)
            {
                try
                {
                    this.dataHandler.h(value);
                }
                catch (Exception ex)
                {
                    if (this.logger != null)
                    {
                        this.logger.iA(4, this.logPrefix, "SSHChannelData," + bV.JD(ex));
                    }
                }
            }
            else if (this.streamHandler != null)
            {
                try
                {
                    this.streamHandler.yR(value, 0, value.Length);
                }
                catch (Exception ex)
                {
                    if (this.logger != null)
                    {
                        this.logger.iA(4, this.logPrefix, "SSHChannelData," + bV.JD(ex));
                    }
                }
            }
        }

        public void RG(string s)
        {
            if (this.logger != null)
            {
                this.logger.iA(3, this.logPrefix, "SSHChannelEOF:" + s);
            }
        }

        public void RX(string s)
        {
            if (this.logger != null)
            {
                this.logger.iA(3, this.logPrefix, "SSHChannelOpened:" + s);
            }
        }

        public void iS(string s, string s2, byte[] value, bool[] accept)
        {
        }

        public void Rf(string s)
        {
        }

        public void iG(string s, string s2, byte[] value, bool[] accept)
        {
        }

        public void yX(string s, string s2, byte[] value)
        {
        }

        public void RZ(string[] strList)
        {
        }

        public void iq(string s, string text, string s2, string[] strList, bool b)
        {
        }

        public void T(byte[] data, string subject, string issuer, string s, string n0, string n1, bool[] accept)
        {
            if (this.fingerprint != null && this.fingerprint.Length > 0)
            {
                if (bV.KL("*", this.fingerprint))
                {
                    accept[0] = true;
                    return;
                }
                if (!bV.KL(this.fingerprint, subject))
                {
                    this.lastError = new UZy("SSHFingerprintCert", bV.vy("The sever’s host key does not match the RSA2 key fingerprint configured in the connection. The fingerprint of the key from the server is: <{0}>. Please set the fingerprint connection property appropriately to connect.", subject));
                    accept[0] = false;
                    return;
                }
            }
            accept[0] = true;
        }

        public void Nq(string s)
        {
            if (this.logger != null)
            {
                this.logger.iA(3, this.logPrefix, "SSHStatus: " + s);
            }
        }
    }
internal sealed class JTk : lV
{
    private int state;
    private JTV handler;
    private bd reader;

    private PHR buffer;
    private int sectionIndex;
    private Uxx<string> includeDirectories;

    public JTk(JTV configHandler)
    {
        this.handler = configHandler;
        this.reader = new bd(1024, this);
        this.state = 0;
        this.sectionIndex = -1;
        this.buffer = new PHR(100);
    }

    public void Q(string directory)
    {
        if (this.includeDirectories == null)
        {
            this.includeDirectories = new Uxx<string>();
        }
        this.includeDirectories.Add(directory);
    }

    public void m(string path)
    {
        PSG file = new PSG(path);
        if (!file.c() || !file.TI())
        {
            JTk.Fail("Unable to open the file '" + path + "'");
        }
        file = new PSG(path).o();
        string directory = file.x();
        if (directory != null && directory.Length > 0)
        {
            this.Q(directory);
        }
        this.I(path);
    }

    public void D(PTb stream)
    {
        byte[] data = new byte[1024];
        int count;
        while ((count = stream.Mh(data)) > -1)
        {
            this.reader.U(data, 0, count);
        }
        if (this.buffer.F() > 0)
        {
            int currentState = this.state;
            if (currentState == 5)
            {
                this.OnValue(this.buffer.ToString());
                this.buffer.t(0);
                this.state = 2;
            }
        }
        if (this.sectionIndex > -1)
        {
            this.OnSectionEnd();
        }
    }

    public void I(string path)
    {
        PHG fileStream = new PHG(path);
        try
        {
            this.D(fileStream);
        }
        finally
        {
            fileStream.BT();
        }
    }

    public void H(char ch)
    {
        switch (this.state)
        {
            case 0:
                {
                    if (JTk.IsWhitespace(ch))
                    {
                        break;
                    }
                    if ('[' == ch)
                    {
                        this.state = 1;
                        break;
                    }
                    this.buffer.vR(ch);
                    this.state = 7;
                    break;
                }
            case 1:
                {
                    if (']' == ch)
                    {
                        if (this.sectionIndex > -1)
                        {
                            this.OnSectionEnd();
                        }
                        this.sectionIndex++;
                        this.OnSectionStart(this.buffer.ToString());
                        this.buffer.t(0);
                        this.state = 2;
                        break;
                    }
                    this.buffer.vR(ch);
                    break;
                }
            case 2:
                {
                    if (JTk.IsWhitespace(ch))
                    {
                        break;
                    }
                    if ('#' == ch && this.buffer.F() == 0)
                    {
                        this.state = 6;
                        break;
                    }
                    if ('[' == ch)
                    {
                        this.state = 1;
                        break;
                    }
                    if ('}' == ch)
                    {
                        this.OnSectionEnd();
                        this.state = 2;
                        break;
                    }
                    this.buffer.vR(ch);
                    this.state = 3;
                    break;
                }
            case 3:
                {
                    if (JTk.IsLineBreak(ch))
                    {
                        JTk.Fail("Invalid format. It expects no EOL in tag name.");
                    }
                    if ('=' == ch)
                    {
                        this.OnKey(this.buffer.ToString());
                        this.buffer.t(0);
                        this.state = 5;
                        break;
                    }
                    if (JTk.IsBlank(ch))
                    {
                        this.OnKey(this.buffer.ToString());
                        this.buffer.t(0);
                        this.state = 4;
                        break;
                    }
                    this.buffer.vR(ch);
                    break;
                }
            case 4:
                {
                    if (JTk.IsBlank(ch))
                    {
                        break;
                    }
                    if ('=' == ch)
                    {
                        this.state = 5;
                        break;
                    }
                    JTk.Fail("Invalid format. It expects a '='.");
                    break;
                }
            case 5:
                {
                    if (JTk.IsBlank(ch) && this.buffer.F() == 0)
                    {
                        break;
                    }
                    if ('{' == ch)
                    {
                        this.OnSectionStart(null);
                        this.state = 2;
                        break;
                    }
                    if ('}' == ch)
                    {
                        this.buffer.t(0);
                        this.OnSectionEnd();
                        this.state = 2;
                        break;
                    }
                    if (JTk.IsLineBreak(ch))
                    {
                        this.OnValue(this.buffer.ToString());
                        this.buffer.t(0);
                        this.state = 2;
                        break;
                    }
                    this.buffer.vR(ch);
                    break;
                }
            case 6:
                {
                    if (JTk.IsLineBreak(ch))
                    {
                        this.state = 2;
                    }
                    break;
                }
            case 7:
                {
                    if (!JTk.IsBlank(ch))
                    {
                        if (JTk.IsLineBreak(ch))
                        {
                            JTk.Fail("Invalid 'include' command. It expects a filename.");
                        }
                        this.buffer.vR(ch);
                        break;
                    }
                    string command = this.buffer.ToString();
                    this.buffer.t(0);
                    if (PHE.c(command, "includedir"))
                    {
                        this.state = 9;
                        break;
                    }
                    if (PHE.c(command, "include"))
                    {
                        this.state = 8;
                        break;
                    }
                    this.state = 10;
                    break;
                }
            case 8:
                {
                    if (JTk.IsLineBreak(ch))
                    {
                        string fileName = this.buffer.ToString();
                        this.buffer.t(0);
                        this.Include(fileName);
                        break;
                    }
                    this.buffer.vR(ch);
                    break;
                }
            case 9:
                {
                    if (JTk.IsLineBreak(ch))
                    {
                        string directoryName = this.buffer.ToString();
                        this.buffer.t(0);
                        this.IncludeDirectory(directoryName);
                        break;
                    }
                    this.buffer.vR(ch);
                    break;
                }
            case 10:
                {
                    if (JTk.IsLineBreak(ch))
                    {
                        this.state = 2;
                    }
                    break;
                }
        }
    }

    public void M(char[] chars, int start, int end)
    {
        if (chars != null)
        {
            for (int index = start; index < end; index++)
            {
                this.H(chars[index]);
            }
        }
    }

    private void OnSectionStart(string name)
    {
        if (this.handler != null)
        {
            this.handler.Ni(name);
        }
    }

    private void OnSectionEnd()
    {
        if (this.handler != null)
        {
            this.handler.Ai();
        }
    }

    private void OnKey(string name)
    {
        if (this.handler != null)
        {
            this.handler.NT(name);
        }
    }

    private void OnValue(string value)
    {
        if (this.handler != null)
        {
            this.handler.Ny(value);
        }
    }

    private void Include(string fileName)
    {
        PSG file = new PSG(fileName);
        string name = file.V();
        string directory = file.x();
        if (bV.yb(directory) && this.includeDirectories != null)
        {
            for (int index = 0; index < this.includeDirectories.dv(); index++)
            {
                PSG candidate = new PSG(bV.e(this.includeDirectories.lW(index), name));
                if (candidate.c())
                {
                    file = candidate;
                    break;
                }
            }
        }
        if (file.c())
        {
            try
            {
                this.CreateChildParser().I(file.I());
            }
            finally
            {
                this.state = 0;
            }
        }
    }

    private void IncludeDirectory(string directoryName)
    {
        PSG directory = new PSG(directoryName);
        if (directory.c() && directory.TV())
        {
            string[] files = directory.TK();
            if (files != null)
            {
                for (int index = 0; index < files.Length; index++)
                {
                    this.Include(files[index]);
                }
            }
        }
    }

    private JTk CreateChildParser()
    {
        return new JTk(this.handler)
        {
            includeDirectories = this.includeDirectories
        };
    }

    private static void Fail(string message)
    {
        throw new System.Exception(message);
    }

    private static bool IsWhitespace(char ch)
    {
        return JTk.IsBlank(ch) || JTk.IsLineBreak(ch);
    }

    private static bool IsBlank(char ch)
    {
        return ' ' == ch || '\t' == ch;
    }

    private static bool IsLineBreak(char ch)
    {
        return '\r' == ch || '\n' == ch;
    }
}
}
