/*
 * Builds request packets, sends them over a connection and reads the replies. WWO supplies the
 * shared header block: every request starts with one Wbg header, N writes the header list into a
 * packet, and K patches a long into each type-2 header of an already built buffer. WYW sends a
 * text batch, while WWa prepares a statement once, with WWz supplying the prepare arguments, and
 * then batches executions built by WYK. WYF walks reply tokens to track row sets and done markers.
 * WYY turns a property set into connection settings, and WYu maps integer type codes to
 * declaration text and Wib descriptors.
 */
using System;
using System.Data.Common;
using System.Threading;
using System.Transactions;
using System.Security.Cryptography.X509Certificates;
namespace ruo200u
{
    // WWO.cs
    using System;

    abstract class WWO
    {

        protected internal WWO(WEl connection, WWR state)
        {
            this.H = connection;
            // Each request gets exactly this one header, built from state.oV() and 1, before any
            // subclass adds to G; M takes its settings from state.oh().
            this.G.Add(new Wbg(state.oV(), 1));
            this.u = state;
            this.M = state.oh();
        }
        public abstract WFO oJ();
        /// <summary>
        /// First writes a total that starts at 4 and adds each header's M, then writes each header
        /// in list order. Example: a single header whose M is 18 gives a total of 22, followed by
        /// that header.
        /// </summary>
        protected internal static void N(uYH<Wbd> headers, WWK packet)
        {
            long total = 4;
            foreach (Wbd header in headers)
            {
                total += header.M;
            }
            WRa.F(packet, total);
            foreach (Wbd header in headers)
            {
                WRl.S(packet, header.M, header.F, header.g);
            }
        }
        /// <summary>
        /// Reads the block length from the first four bytes, then walks the headers using their own
        /// length fields and returns the same array it was given. For each type-2 header the
        /// descriptor is written at offset 6 of that header, and the walk advances a fixed 18 bytes
        /// instead of using the stored length.
        /// </summary>
        public static byte[] K(byte[] buffer, long descriptor)
        {
            int totalLength = WXY.K(buffer, 0);
            int offset = 4;
            while (offset < totalLength)
            {
                int length = WXY.K(buffer, offset);
                int headerType = WXY.M(buffer, offset + 4);
                if (headerType == 2)
                {
                    WXX.p(buffer, offset + 6, descriptor);
                    offset += 18;
                }
                else
                {
                    offset += length;
                }
            }
            return buffer;
        }
        protected internal readonly uYH<Wbd> G = new uYH<Wbd>();
        protected internal readonly WEl H;
        protected internal readonly WWR u;
        protected internal readonly WYY M;
    }
}
namespace ruo200u
{
    // WWa.cs
    using System;
    sealed class WWa : WWO
    {

        public WWa(WEl connection, WWR state, WWH errorSink, uiv command)
            : base(connection, state)
        {
            this.errorSink = errorSink;
            this.command = command;

            packet = WWW.Y();
            // The header block is written into the fresh packet at once, so it always comes before
            // any execution that b appends.
            WWO.N(G, packet);
        }
        /// <summary>
        /// Sends the accumulated packet with type 3, then calls XQ and writes a new header block,
        /// which leaves the packet ready for the next batch. isFirstRequest goes back to true, so
        /// the next b call writes no separator byte.
        /// </summary>
        public override WFO oJ()
        {
            WEb stream = base.H.ht(packet.Xm(), 0, packet.q(), 3);
            packet.XQ();
            WWO.N(G, packet);
            isFirstRequest = true;
            return new WYF(stream, u);
        }
        /// <summary>
        /// Works like oJ, except that the header bytes are first patched through K with u.oV() and
        /// the reply is wrapped in WFa instead of WYF.
        /// </summary>
        public WFa M()
        {
            WEb stream = base.H.ht(WWO.K(packet.Xm(), u.oV()), 0, packet.q(), 3);
            packet.XQ();
            WWO.N(G, packet);
            isFirstRequest = true;
            return new WFa(stream, u);
        }
        /// <summary>
        /// Prepares the statement. WWz builds the prepare arguments, a separate WYn request of kind
        /// 11 sends them, and the reply is read to the end before WEj.O and WEj.q inspect its
        /// tokens. The first token with code 172 supplies preparedHandle, which later b calls send;
        /// until H runs, that handle stays null.
        /// </summary>
        public void H(udd parameters)
        {
            WWz prepare = new WWz(command.T(), parameters, WRR.H(base.M.u));
            WWO request = new WYn(base.H, 11, prepare.H(), u);
            WFO response = request.oJ();

            while (response.XJ()) ;
            response.p();
            WEj.O(errorSink, 170, response.F(), 3);
            WEj.q(170, response.F());
            foreach (WXp token in response.F())
            {
                if (token.I == 172)
                {
                    preparedHandle = ((WiF)token).a;
                    break;
                }
            }
            isFirstRequest = true;
        }
        /// <summary>
        /// Appends one execution of the prepared handle without sending it; oJ or M sends the whole
        /// batch. Every call after the first in a batch first writes a separator byte, 255 when M.K
        /// is at least WRl.dmi and 128 otherwise. It then writes 65535, 12 and optionFlags through
        /// WRa.L, followed by the fields of each WYK item in order.
        /// </summary>
        public void b(udd parameters)
        {
            if (!isFirstRequest)
            {
                if (base.M.K >= WRl.dmi)
                {
                    packet.dJ(255);
                }
                else
                {
                    packet.dJ(128);
                }
            }
            WRa.L(packet, 65535);
            WRa.L(packet, 12);
            WRa.L(packet, optionFlags);
            WYK execute = new WYK(preparedHandle, parameters, base.M);
            uYH<WbO> values = execute.i();
            foreach (WbO value in values)
            {
                WRa.x(packet, value.G);
                WRa.O(packet, value.M);
                WRl.p(packet, base.M.K, value.f);
                WRl.K(packet, base.M.K, value.f, value.d);
            }
            isFirstRequest = false;
        }
        private bool isFirstRequest = true;
        /// <summary>
        /// optionFlags is private and never reassigned, so every execution is written with 0.
        /// </summary>
        private int optionFlags = 0;
        private uiv command;
        private WWW packet;
        private object preparedHandle;
        private readonly WWH errorSink;
    }
}
namespace ruo200u
{
    // WWz.cs
    using System;
    sealed class WWz
    {

        public WWz(uXz statement, udd parameters, WbW collation)
        {
            this.statement = statement;
            this.parameters = parameters;
            this.collation = collation;
        }
        /// <summary>
        /// Returns four items in this order: a 4-byte item whose M is 1; the parameter declarations
        /// and the statement text, each as a 4000-length item using the given collation; and a
        /// 4-byte item holding 1.
        /// </summary>
        public uYH<WbO> H()
        {
            uYH<WbO> items = new uYH<WbO>();
            WbO item;
            item = new WbO();
            item.f = Wib.S(4);
            item.M = 1;
            items.Add(item);
            item = new WbO();
            item.f = Wib.a(4000, this.collation);
            item.d = BuildDeclarations();
            items.Add(item);
            item = new WbO();
            item.f = Wib.a(4000, this.collation);
            item.d = GetStatementText();
            items.Add(item);
            item = new WbO();
            item.f = Wib.S(4);
            item.d = (byte)1;
            items.Add(item);
            return items;
        }
        private string BuildDeclarations()
        {
            FdK builder = new FdK();
            for (int i = 0; i < parameters.F(); i++)
            {
                if (builder.M() > 0)
                {
                    builder.lg(", ");
                }
                builder.lg("@").lg(parameters.W(i).S()).lg(" ").lg(WYu.O(parameters.W(i).p()));
            }
            return builder.ToString();
        }
        private string GetStatementText()
        {
            // string.Concat with a single object gives that object's ToString text.
            return string.Concat(this.statement);
        }
        private uXz statement;
        private udd parameters;
        private WbW collation;
    }
}
namespace ruo200u
{
    // WYF.cs
    using System;

    sealed class WYF : WFO
    {

        public WYF(WEb stream, WWR state)
            : base(stream, state)
        {
            // The starting state depends on whether dik already has columns: Rows if it has,
            // NoResults otherwise.
            if (dik.r.Length > 0)
            {
                f = NG.Rows;
            }
            else
            {
                f = NG.NoResults;
            }
        }
        /// <summary>
        /// Reads tokens until it reaches code 210 or 209, then returns true. Code 255 stores its F
        /// in v, sets Done and stops. Code 253 stores v and keeps reading, 254 is skipped, 121 sets
        /// ReturnStatus and is kept in dim, and 172 is only kept in dim. Code 129 replaces the
        /// column set, sizes the row buffer dil, rebuilds M from each column's a to its index, then
        /// sets Rows and stops. Whenever the loop ends without a row, dij.XA(true) is called and
        /// false is returned.
        /// </summary>
        public override bool XJ()
        {
            // The cancel flag is checked before anything is read, so a canceled query throws
            // without consuming further tokens.
            if (din)
            {
                throw WRn.x(null, "The query was canceled.");
            }
            if (!dih.og())
            {
                return false;
            }
            WXp token;

            do
            {
                token = p(dih, dii.K);
                if (token.I == 210)
                {
                    return true;
                }
                else if (token.I == 209)
                {
                    return true;
                }
                else if (token.I == 255)
                {
                    Wbb done = (Wbb)token;
                    v = done.F;
                    f = NG.Done;
                    break;
                }
                else if (token.I == 254)
                {
                }
                else if (token.I == 253)
                {
                    WbR done = (WbR)token;
                    v = done.v;
                }
                else if (token.I == 121)
                {
                    f = NG.ReturnStatus;
                    dim.Add(token);
                }
                else if (token.I == 172)
                {
                    dim.Add(token);
                }
                else if (token.I == 129)
                {
                    WbE metadata = (WbE)token;
                    dik = new WbY(metadata.M);
                    dil = new object[dik.T];
                    M = new Fud<string, int>();

                    for (int i = 0; i < dik.r.Length; i++)
                    {
                        WXg column = dik.r[i];
                        M.c(column.a, i);
                    }
                    f = NG.Rows;
                    break;
                }
            } while (dih.og());
            dij.XA(true);
            return false;
        }
        /// <summary>
        /// Moves to the next result set and reports whether it has rows; if nothing is left to
        /// read, it returns false at once. From Rows it calls XJ until the state is Done or input
        /// runs out, then calls it once more. It returns true only if the state is then Rows and
        /// input remains. From Done a single XJ call decides, while ReturnStatus and NoResults
        /// always give false.
        /// </summary>
        public bool S()
        {
            if (!dih.og())
            {
                return false;
            }
            if (f == NG.ReturnStatus)
            {
                return false;
            }
            if (f == NG.Rows)
            {
                do
                {
                    XJ();
                } while (f != NG.Done && dih.og());
                XJ();
                return f == NG.Rows && dih.og();
            }
            else if (f == NG.Done)
            {
                XJ();
                return f == NG.Rows;
            }
            else if (f == NG.NoResults)
            {
                return false;
            }
            return false;
        }
        NG f;

        private enum NG
        {
            NoResults,
            Rows,
            Done,
            ReturnStatus
        }
    }
}
namespace ruo200u
{
    // WYW.cs
    using System;
    sealed class WYW : WWO
    {

        public WYW(WEl connection, WWR state, string sql)
            : base(connection, state)
        {
            packet = WWW.Y();
            WWO.N(this.G, packet);
            // The SQL is written right after the header block, so a WYW can be sent as soon as it
            // is constructed, and N can add further statements.
            N(sql, false);
        }
        public override WFO oJ()
        {
            // Sends the packet with type 1 and then calls XQ. Unlike WWa, it writes no new header
            // block afterwards.
            WEb stream = H.ht(packet.Xm(), 0, packet.q(), 1);
            packet.XQ();
            return new WFz(stream, u);
        }
        public WFa T()
        {
            WEb stream = H.ht(WWO.K(packet.Xm(), u.oV()), 0, packet.q(), 1);
            packet.XQ();
            return new WFa(stream, u);
        }
        /// <summary>
        /// With append set, the text is joined to what is already in the packet with a leading
        /// semicolon. Example: N("SELECT 2", true) after "SELECT 1" gives SELECT 1;SELECT 2.
        /// </summary>
        public void N(string sql, bool append)
        {
            if (append)
            {
                WRa.N(packet, ";" + sql);
            }
            else
            {
                WRa.N(packet, sql);
            }
        }
        private readonly WWW packet;
    }
}
namespace ruo200u
{
    // WYY.cs
    using System;

    class WYY : WWR
    {

        /// <summary>
        /// Reads each setting from the property set by name, applying defaults for numbers and
        /// flags through Xz helpers. A server value containing a comma is split: the first part
        /// becomes L and the second part is parsed into I, so host,1500 gives L host and I 1500.
        /// The port property is read only when the server value has no comma.
        /// </summary>
        internal static WYY F(iC properties)
        {
            WYY config = new WYY();
            config.L = properties.Cw("server");
            if ((config.L != null) && (config.L.IndexOf(",") != -1))
            {
                string[] parts = Xz.qW(config.L, ",");
                if (parts.Length > 1)
                {
                    config.L = parts[0];
                    config.I = Int32.Parse(parts[1]);
                }
            }
            else
            {
                config.I = Xz.vq(properties.Cw("port"), 1433);
            }
            config.q = Xz.vq(properties.Cw("Timeout"), 30);
            config.S = Xz.vt(properties.Cw("Encrypt"), false);
            // An exception while reading UseSSL is swallowed, and S then keeps the value it got
            // from Encrypt.
            try
            {
                config.S = Xz.vt(properties.Cw("UseSSL"), false);
            }
            catch (Exception)
            {
            }
            bool integratedSecurity = Xz.vt(properties.Cw("IntegratedSecurity"), false);
            // Integrated security fixes br to NTLM regardless of any scheme setting; otherwise a
            // scheme of AUTO becomes Password and any other scheme is kept as given.
            if (integratedSecurity)
            {
                config.br = "NTLM";
            }
            else
            {
                string authScheme = Xz.vE(properties.Cw(""), "Password");
                if (Xz.vf("AUTO", authScheme))
                {
                    config.br = "Password";
                }
                else
                {
                    config.br = authScheme;
                }
            }
            config.diy = Xz.vq(properties.Cw("NTLMVersion"), 1);
            config.t = properties.Cw("Domain");
            config.dja = Xz.ex(properties.Cw("SSLClientCertType"));
            config.d = properties.Cw("SSLClientCert");
            config.djb = properties.Cw("SSLClientCertPassword");
            config.x = properties.Cw("SSLClientCertSubject");
            config.G = properties.Cw("SSLServerCert");
            config.y = properties.Cw("FirewallServer");
            config.diz = Xz.vq(properties.Cw("FirewallPort"), -1);
            config.v = properties.Cw("FirewallUser");
            config.J = properties.Cw("FirewallPassword");
            config.H = properties.Cw("FirewallType");
            config.s = properties.Cw("user");
            config.b = properties.Cw("password");
            config.Q = properties.Cw("database");
            string appname = properties.Cw("ApplicationName");
            string cdapp = properties.Cw("EvdeFenApp");
            // cdapp is checked first, and when Xz.Ho(cdapp) is false it alone decides the name.
            // Only otherwise does ApplicationName matter: it is replaced by the name built from
            // the Edition value when Xz.Ho(appname) is false.
            if (!Xz.Ho(cdapp))
            {
                appname = "EvdeFen_" + cdapp;
            }
            else if (!Xz.Ho(appname))
            {
                String edition = ruo200u.l.kj("Edition");
                appname = "EvdeFen_" + edition;
            }
            config.m = appname;
            config.i = properties.Cw("Logfile");
            config.h = Xz.vq(properties.Cw("Verbosity"), 0);
            config.k = properties.Cw("maxlogfilesize");
            config.a = Xz.vq(properties.Cw("MaxPacketsToBuffer"), 500);
            config.dje = Xz.vq(properties.Cw("BatchSize"), 0);
            config.p = properties.Cw("KerberosKDC");
            config.W = properties.Cw("kerberosspn");
            config.r = properties.Cw("KerberosRealm");
            config.bt = properties.Cw("applicationIntent");
            config.djf = Xz.vt(properties.Cw("ignoreGroupNumber"), false);
            config.bp = properties.Cw("charset");
            config.djg = Xz.vq(properties.Cw("MaxTDSPacketSize"), 8000);
            config.djh = Xz.vt(properties.Cw("ExtendedProperties"), true);
            config.dji = Xz.vt(properties.Cw("IncludeSystemObjects"), false);
            // B is filled only when the properties are an il; for any other iC it stays null.
            if (properties is il)
            {
                config.B = SH.br((il)properties);
            }
            config.l = Xz.vt(properties.Cw("UseSSH"), false);
            config.e = properties.Cw("SSHAuthMode");
            config.A = properties.Cw("SSHUser");
            config.O = properties.Cw("SSHPassword");
            config.djc = properties.Cw("SSHServer");
            config.V = Xz.vq(properties.Cw("SSHPort"), 22);
            config.z = properties.Cw("SSHServerFingerPrint");
            config.bs = properties.Cw("SSHClientCert");
            config.djd = Xz.ex(properties.Cw("SSHClientCertType"));
            config.bL = properties.Cw("SSHClientCertSubject");
            config.bb = properties.Cw("SSHClientCertPassword");
            config.bW = properties.Cw("TableExtendedProperty");
            config.bQ = properties.Cw("ColumnExtendedProperty");
            config.djj = Xz.vt(properties.Cw("EncryptPassword"), false);
            return config;
        }
        /// <summary>
        /// WYY serves as its own settings object, so oh returns this. oV always returns 0, Xy and
        /// XA discard their arguments, and oC always returns true.
        /// </summary>
        public override WYY oh()
        {
            return this;
        }
        public override long oV()
        {
            return 0;
        }
        public override void Xy(long value)
        {
        }
        public override bool oC()
        {
            return true;
        }
        public override void XA(bool value)
        {
        }
        internal override WYt ow()
        {
            return null;
        }
        public string s;
        public string b;
        public string L;
        public string p;
        public string r;
        public string W;
        public string Q;
        public string m;
        public string i;
        public int h;
        public string k;
        public string y;
        public int diz;
        public string v;
        public string J;
        public int dja;
        public string d;
        public string djb;
        public string x;
        public string G;
        public bool l;
        public string e;
        public string djc;
        public int V;
        public string A;
        public string O;
        public string z;
        public int djd;
        public string bs;
        public string bb;
        public string bL;
        public int a;
        public int dje;
        public string bt;
        public bool djf;
        public string bp;
        public int djg;
        public string br;
        public bool dji;
        public int I = 1433;
        public bool S = false;
        public int diy = 1;
        public string t = "";
        public int q = 30;
        /// <summary>
        /// F never assigns N, C, K or u, so a WYY built through F always keeps these initial values
        /// for them.
        /// </summary>
        public string N = "us_english";
        public string C = "Application";
        public long K = WRl.A;
        public long u = 38735446068;
        public string H = "";
        public bool djh = true;
        public string bW = null;
        public string bQ = null;
        public bool djj = false;
        public uYH<string> B = null;
    }
}
namespace ruo200u
{
    // WYK.cs
    using System;
    sealed class WYK
    {

        public WYK(object handle, udd parameters, WYY settings)
        {
            this.handle = handle;
            this.parameters = parameters;
            this.settings = settings;
        }
        /// <summary>
        /// The first item is the prepared handle as a 4-byte value. Then comes one item per
        /// parameter in index order, typed by WYu.S from p(), with dno derived from settings.u and
        /// F() as its value.
        /// </summary>
        public uYH<WbO> i()
        {
            uYH<WbO> items = new uYH<WbO>();
            WbO item;
            item = new WbO();
            item.f = Wib.S(4);
            item.d = handle;
            items.Add(item);
            for (int i = 0; i < this.parameters.F(); i++)
            {
                item = new WbO();
                udC parameter = this.parameters.W(i);
                item.f = WYu.S(parameter.p());
                item.f.dno = WRR.H(settings.u);
                item.d = parameter.F();
                items.Add(item);
            }
            return items;
        }
        private object handle;
        private udd parameters;
        private WYY settings;
    }
}
namespace ruo200u
{
    // WYu.cs
    using System;
    sealed class WYu
    {

        /// <summary>
        /// Unknown codes fall back to NVARCHAR(4000), the same text as 16; codes 8 and 15 both give
        /// FLOAT here, while S gives them different descriptors.
        /// </summary>
        public static string O(int type)
        {
            switch (type)
            {
                case 16:
                    return "NVARCHAR(4000)";
                case 3:
                    return "BIT";
                case 11:
                    return "INT";
                case 12:
                    return "BIGINT";
                case 10:
                    return "SMALLINT";
                case 2:
                    return "TINYINT";
                case 7:
                    return "DECIMAL(38, 6)";
                case 8:
                case 15:
                    return "FLOAT";
                case 5:
                    return "DATE";
                case 17:
                    return "DATETIME";
                case 6:
                    return "DATETIME2";
                case 1:
                    return "VARBINARY(8000)";
                default:
                    return "NVARCHAR(4000)";
            }
        }
        /// <summary>
        /// Unknown codes get the same 4000-length descriptor with a null collation as code 16. Code
        /// 15 uses D(24) and code 8 uses D(53).
        /// </summary>
        public static Wib S(int type)
        {
            switch (type)
            {
                case 16:
                    return Wib.a(4000, null);
                case 3:
                    return Wib.j(false);
                case 11:
                    return Wib.S(4);
                case 2:
                    return Wib.S(1);
                case 12:
                    return Wib.S(8);
                case 10:
                    return Wib.S(2);
                case 7:
                    return Wib.L(38, 6);
                case 15:
                    return Wib.D(24);
                case 8:
                    return Wib.D(53);
                case 5:
                    return Wib.T(4);
                case 17:
                    return Wib.T(8);
                case 6:
                    return Wib.K(7);
                case 1:
                    return Wib.W(8000);
                default:
                    return Wib.a(4000, null);
            }
        }
    }
}
