/*
 * Stores connection settings, most of them as Segment fields read with R and written with J, plus
 * a few plain SNC, code page and timeout fields. BuildConnectionString turns the settings into a
 * space-separated NAME=value sequence that starts with "TYPE=3". It chooses between certificate
 * and user/password login, and between a message-server and a system-number target, and it adds
 * SNC options only when SNC is enabled. Setters for Segment fields return whatever J returns; the
 * plain-field setters return 0.
 */
namespace QueryRewriting
{
    internal class RfcConnectionParameters
    {
        internal int TraceLevel;
        internal int ConnectionType;
        private bool sncEnabled;
        /// <summary>
        /// The value -1 means no QOP is set; the constructor starts sncQop at -1, and
        /// BuildConnectionString leaves out SNC_QOP while it stays -1.
        /// </summary>
        private int sncQop;
        private int sncSso;
        private string codepage;
        private int timeout;

        /// <summary>
        /// Every "is this empty" test in this class goes through this method; a null string throws
        /// NullReferenceException here.
        /// </summary>
        public int GetTextLength(string text)
        {
            return text.Length;
        }

        internal Segment Client = new Segment();
        internal Segment Destination = new Segment();
        internal Segment GwHost = new Segment();
        internal Segment GwService = new Segment();
        internal Segment AsHost = new Segment();
        internal Segment Password = new Segment();
        internal Segment User = new Segment();
        internal Segment Language = new Segment();
        internal Segment Extra = new Segment();
        internal Segment MsHost = new Segment();
        internal Segment MsServ = new Segment();
        internal Segment Group = new Segment();
        internal Segment SystemName = new Segment();
        internal Segment SncMyName = new Segment();
        internal Segment SncPartnerName = new Segment();
        internal Segment SncLib = new Segment();
        internal Segment MySapSso2Ticket = new Segment();
        internal Segment SysNr = new Segment();
        internal Segment Certificate = new Segment();
        internal Segment Scratch = new Segment();
        internal Segment Options = new Segment();
        internal string Alias = "";

        public RfcConnectionParameters()
        {
            // SetTraceLevel also writes SysNr, so a new instance already has a SysNr value before
            // any setter is called.
            SetTraceLevel(0);
            Language.J("EN");
            ConnectionType = 0;
            sncEnabled = false;
            sncQop = -1;
        }

        public string GetClient()
        {
            return Client.R();
        }

        public string GetDestination()
        {
            return Destination.R();
        }

        public string GetGwHost()
        {
            return GwHost.R();
        }

        public string GetGwService()
        {
            return GwService.R();
        }

        public string GetAsHost()
        {
            return AsHost.R();
        }

        public string GetPassword()
        {
            return Password.R();
        }

        public string GetSysNr()
        {
            return SysNr.R();
        }

        public string GetUser()
        {
            return User.R();
        }

        public string GetLanguage()
        {
            return Language.R();
        }

        public string GetExtra()
        {
            return Extra.R();
        }

        public int GetConnectionType()
        {
            return ConnectionType;
        }

        public string GetMsHost()
        {
            return MsHost.R();
        }

        public string GetGroup()
        {
            return Group.R();
        }

        public string GetSystemName()
        {
            return SystemName.R();
        }

        public string GetSncMyName()
        {
            return SncMyName.R();
        }

        public string GetSncPartnerName()
        {
            return SncPartnerName.R();
        }

        public string GetSncLib()
        {
            return SncLib.R();
        }

        public string GetCertificate()
        {
            return Certificate.R();
        }

        public string GetOptions()
        {
            return Options.R();
        }

        public bool IsSncEnabled()
        {
            return sncEnabled;
        }

        public int GetSncQop()
        {
            return sncQop;
        }

        public string GetMsServ()
        {
            return MsServ.R();
        }

        public string GetMySapSso2Ticket()
        {
            return MySapSso2Ticket.R();
        }

        public int GetSncSso()
        {
            return sncSso;
        }

        public string GetCodepage()
        {
            return codepage;
        }

        public int GetTimeout()
        {
            return timeout;
        }

        public int SetClient(string value)
        {
            return Client.J(value);
        }

        public int SetDestination(string value)
        {
            return Destination.J(value);
        }

        public int SetGwHost(string value)
        {
            return GwHost.J(value);
        }

        public int SetGwService(string value)
        {
            return GwService.J(value);
        }

        public int SetAsHost(string value)
        {
            return AsHost.J(value);
        }

        public int SetPassword(string value)
        {
            return Password.J(value);
        }

        public int SetUser(string value)
        {
            return User.J(value);
        }

        public int SetLanguage(string value)
        {
            return Language.J(value);
        }

        public int SetExtra(string value)
        {
            return Extra.J(value);
        }

        public int SetMsHost(string value)
        {
            return MsHost.J(value);
        }

        public int SetGroup(string value)
        {
            return Group.J(value);
        }

        public int SetSystemName(string value)
        {
            return SystemName.J(value);
        }

        public int SetSncEnabled(bool value)
        {
            sncEnabled = value;
            return 0;
        }

        public int SetSncQop(int value)
        {
            sncQop = value;
            return 0;
        }

        public int SetSncMyName(string value)
        {
            return SncMyName.J(value);
        }

        public int SetSncPartnerName(string value)
        {
            return SncPartnerName.J(value);
        }

        public int SetSncLib(string value)
        {
            return SncLib.J(value);
        }

        public int SetMsServ(string value)
        {
            return MsServ.J(value);
        }

        public int SetMySapSso2Ticket(string value)
        {
            return MySapSso2Ticket.J(value);
        }

        public int SetCertificate(string value)
        {
            return Certificate.J(value);
        }

        public int SetOptions(string value)
        {
            return Options.J(value);
        }

        public void SetAlias(string value)
        {
            Alias = value;
        }

        public int SetSncSso(int value)
        {
            sncSso = value;
            return 0;
        }

        public void SetCodepage(string value)
        {
            codepage = value;
        }

        public void SetTimeout(int value)
        {
            timeout = value;
        }

        public string GetCertificateBody()
        {
            string text = "";
            // If EncodingHelper.S gives a non-empty array from the stored text, EncodingHelper.b
            // of that array is used; otherwise the stored certificate text is used as is.
            byte[] decoded = EncodingHelper.S(Certificate.R());
            if (decoded.Length > 0)
            {
                text = EncodingHelper.b(decoded);
            }
            else
            {
                text = Certificate.R();
            }
            string beginMarker = "-----BEGIN CERTIFICATE-----";
            string endMarker = "-----END CERTIFICATE-----";
            int start = text.IndexOf(beginMarker);
            int end = text.IndexOf(endMarker) - 1;
            // The cut happens only when both markers are found; end is the end marker's index
            // minus one, so an end marker at position 0 also skips the cut.
            if (start >= 0 && end >= 0)
            {
                text = StringHelper.Y(text, start + beginMarker.Length, end);
            }
            // "\r\n" is replaced before lone "\r", so "a\r\nb\rc" becomes "a\nb\nc"; the other
            // order would turn each CRLF into two line breaks.
            return text.Replace("\r\n", "\n").Replace("\r", "\n");
        }

        public int SetTraceLevel(int value)
        {
            // SysNr follows the trace level, so the SYSNR option built later comes from this
            // value. The string passed to J depends on whether the level is above 9, and the level
            // itself then goes to O.
            TraceLevel = value;
            SysNr.J(TraceLevel > 9 ? "" : "0");
            SysNr.O(TraceLevel);
            return 0;
        }

        public int SetConnectionType(int value)
        {
            if (!(value >= 0 || value <= 4))
            {
                throw new DataException(817, "Invalid connection type value.");
            }
            ConnectionType = value;
            return 0;
        }

        public int Reset()
        {
            // Reset leaves Extra, Certificate, Options, all SNC settings, codepage, timeout, Alias
            // and ConnectionType unchanged; the trace level goes back to 0 and the language to
            // "EN".
            Client.W();
            Destination.W();
            GwHost.W();
            GwService.W();
            AsHost.W();
            Password.W();
            SetTraceLevel(0);
            User.W();
            MsHost.W();
            MsServ.W();
            Group.W();
            SystemName.W();
            Language.J("EN");
            MySapSso2Ticket.W();
            return 0;
        }

        /// <summary>
        /// Integer options have no emptiness check, so a zero is still written; SNC_SSO is
        /// therefore always present when SNC is on.
        /// </summary>
        private int AppendOption(Segment builder, string name, int value)
        {
            builder.c(' ');
            builder.I(name);
            builder.c('=');
            builder.O(value);
            return 0;
        }

        private int AppendOption(Segment builder, string name, string value)
        {
            return AppendOption(builder, name, value, false);
        }

        private int AppendOption(Segment builder, string name, string value, bool quote)
        {
            // Empty string values add nothing. When quote is set, the value is wrapped in '"', as
            // for GROUP and the SNC names.
            if (GetTextLength(value) == 0)
            {
                return 0;
            }
            builder.c(' ');
            builder.I(name);
            builder.c('=');
            if (quote)
            {
                builder.c('"');
            }
            builder.I(value);
            if (quote)
            {
                builder.c('"');
            }
            return 0;
        }

        public int BuildDefaultConnectionString(Segment builder)
        {
            return BuildConnectionString(builder, false);
        }

        public int BuildConnectionString(Segment builder, bool requestTicket)
        {
            builder.W();
            builder.J("TYPE=3 ");
            AppendOption(builder, "CLIENT", GetClient());
            AppendOption(builder, "LANG", GetLanguage());
            AppendOption(builder, "DEST", GetDestination());
            AppendOption(builder, "GWHOST", GetGwHost());
            AppendOption(builder, "GWSERV", GetGwService());
            AppendOption(builder, "ASHOST", GetAsHost());
            // A non-empty certificate sends only X509CERT and drops USER, PASSWD and the ticket
            // options. Without one, requestTicket chooses GETSSO2=1 over the stored MYSAPSSO2
            // ticket.
            if (GetTextLength(GetCertificate()) == 0)
            {
                AppendOption(builder, "USER", GetUser());
                AppendOption(builder, "PASSWD", GetPassword());
                if (requestTicket)
                {
                    AppendOption(builder, "GETSSO2", "1");
                }
                else
                {
                    AppendOption(builder, "MYSAPSSO2", GetMySapSso2Ticket());
                }
            }
            else
            {
                AppendOption(builder, "X509CERT", GetCertificateBody());
            }
            // An empty MsHost selects the SYSNR option. Otherwise MSHOST, R3NAME, GROUP and MSSERV
            // are sent, and SYSNR is left out.
            if (GetTextLength(GetMsHost()) == 0)
            {
                AppendOption(builder, "SYSNR", GetSysNr());
            }
            else
            {
                AppendOption(builder, "MSHOST", GetMsHost());
                AppendOption(builder, "R3NAME", GetSystemName());
                AppendOption(builder, "GROUP", GetGroup(), true);
                AppendOption(builder, "MSSERV", GetMsServ());
            }
            if (IsSncEnabled())
            {
                // SNC_MODE is always 1 here. SNC_QOP is added only when it differs from -1, and
                // the three name options drop out when they are empty.
                AppendOption(builder, "SNC_MODE", 1);
                if (GetSncQop() != -1)
                {
                    AppendOption(builder, "SNC_QOP", GetSncQop());
                }
                AppendOption(builder, "SNC_SSO", GetSncSso());
                AppendOption(builder, "SNC_MYNAME", GetSncMyName(), true);
                AppendOption(builder, "SNC_PARTNERNAME", GetSncPartnerName(), true);
                AppendOption(builder, "SNC_LIB", GetSncLib(), true);
            }
            return 0;
        }
    }
}
