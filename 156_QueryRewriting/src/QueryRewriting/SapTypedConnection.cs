/*
 * Builds and configures a new RemoteQueryTable client from a RequestContext in a single Initialize
 * call, applying much the same settings as SapConnectionBase.OpenClient. It never looks up an
 * existing client in a registry. Initialize stores the context, creates the client with this
 * instance as its data sink, and pushes logging, charset, encoding, connection type, firewall,
 * proxy, credential and SNC options. It then connects through a host, a message server or a
 * destination, returning as soon as one branch has run. The proxy and firewall helpers write to
 * the client field, so they need Initialize to have created it. The callbacks record errors and
 * send log text to the tracer, tagged with connectionId.
 */
using System;

namespace QueryRewriting
{
    internal class SapTypedConnection : ParameterUtils, IRfcDataSink, IRfcSession
    {

        protected internal IOutputSink tracer; // logger

        /// <summary>
        /// Needs a context whose "connection" entry is a Connection; another type makes the cast
        /// throw. Returns nothing and leaves its result in the client, config, connectionId,
        /// tracer, traceLevel and charset fields. It ends by throwing when no connection route is
        /// set.
        /// </summary>
        protected internal void Initialize(RequestContext context)
        {
            
            this.config = context;
            this.hasError = false;
            // A fresh client is made on every call and reset and disconnected straight away, so no
            // earlier state carries over.
            this.client = new RemoteQueryTable(this, new object());
            this.client.ResetAndDisconnect();

            this.connectionId = context.aa("connectionId");
            // Performance and level logging require both LogSapData and a non-null tracer, while
            // LogStructureParse further down requires only LogSapData. Above trace level 2, raw
            // data and process logging are added as well; for example, level 3 sends all five
            // logging options.
            bool flag = StringUtil2.uD(context.aa("LogSapData"), true);
            var conn = (Connection)context.Bn("connection");
            this.tracer = conn.GetClientIdentity();
            this.traceLevel = conn.GetVerbosity();

            if (this.tracer != null && flag)
            {
                this.client.E("LogPerformanceData=true");
                if (this.traceLevel > 2)
                {
                    this.client.E("LogRawData=True");
                    this.client.E("LogProcess=True");
                }
                this.client.E("LogLevel=" + this.traceLevel);
            }

            // The charset comes from the connection's "Charset" setting rather than from the
            // context, and it is applied right away.
            this.charset = conn.GetSettingString("Charset");
            this.client.SetCharset(this.charset);

            if (flag)
            {
                this.client.E("LogStructureParse=True");
            }

            if (!StringUtil2.CZ(context.aa("timeout")))
            {
                this.client.ExecuteAtIndex(StringUtil2.A(context, "timeout", "sapops"));
            }
            // Case-insensitive: "little" sends IntType=0, "big" sends IntType=1, and other values
            // send nothing.
            if (!StringUtil2.CZ(context.aa("EndianType")))
            {
                if (context.aa("EndianType").ToLower().Equals("little"))
                    this.client.E("IntType=" + 0);
                else
                    if (context.aa("EndianType").ToLower().Equals("big"))
                        this.client.E("IntType=" + 1);
            }

            // Every parameters.Set call below is made after this object is handed to the client.
            var parameters = new RfcConnectionParameters();
            this.client.SetConnectionSettings(parameters);

            if (!StringUtil2.CZ(context.aa("Language")))
            {
                parameters.SetLanguage(context.aa("Language"));
            }

            // Only CLASSIC turns Unicode off, and UseUnicodeRFC, when set, replaces that result.
            // For example, Classic plus UseUnicodeRFC=true sends no NonUnicodeMode.
            bool useUnicode = true;
            
            if (!StringUtil2.CZ(context.aa("ConnectionType")))
            {
                // Uppercased before matching, so case does not matter. An unknown type throws, and
                // the message quotes the original text.
                var connectionType = context.aa("ConnectionType").ToUpper();

                if (connectionType.Equals("NETWEAVER"))
                    parameters.SetConnectionType(0);
                else
                    if (connectionType.Equals("CLASSIC"))
                    {
                        parameters.SetConnectionType(1);
                        useUnicode = false;
                    }
                    else
                        if (connectionType.Equals("CLASSIC_UNICODE"))
                            parameters.SetConnectionType(2);
                        else
                            if (connectionType.Equals("SOAP"))
                                parameters.SetConnectionType(3);
                            else
                                if (connectionType.Equals("JCO"))
                                    parameters.SetConnectionType(4);
                                else
                                    throw SapMessages.CreateError("The connection type {0} is invalid. Valid values are Netweaver, Classic, Classic_Unicode, Soap, or Jco", new object[]
                            {
                                context.aa("ConnectionType")
                            });
            }

            //Overrides the current value for useUnicode if the option is set
            if (!StringUtil2.CZ(context.aa("UseUnicodeRFC")))
            {
                useUnicode = StringUtil2.uD(context.aa("UseUnicodeRFC"), useUnicode);
            }

            if (!useUnicode)
            {
                this.client.E("NonUnicodeMode=True");
            }

            // Firewall and proxy options are applied here, before RecordToFile and the
            // internalconfig entries. This order differs from SapConnectionBase.
            this.ApplyFirewallConfig(context);
            this.ApplyProxyConfig(context);

            var recordFile = context.aa("RecordToFile");
            if (!StringUtil2.CZ(recordFile))
            {
                this.client.E("RecordToFile=\"" + recordFile + "\"");
            }
            // Entries 0 to count-1 go to the client's E method unchanged and in index order.
            if (context.aw("internalconfig") > 0)
            {
                int count = context.eh().Bs("internalconfig");
                for (int num = 0; num < count; num++)
                {
                    this.client.E(context.rx("internalconfig", num));
                }
            }
            parameters.SetClient(context.aa("Client"));
            // A certificate, when given, replaces user and password, which are then never set.
            if (!StringUtil2.CZ(context.aa("X509Certificate")))
            {
                this.client.E("X509Cert=" + context.aa("X509Certificate"));
            }
            else
            {
                parameters.SetUser(context.aa("User"));
                parameters.SetPassword(context.aa("Password"));
            }
            parameters.SetTraceLevel(StringUtil2.uB(context.aa("SystemNumber"), 0));
            if (!StringUtil2.CZ(context.aa("GatewayHost")))
            {
                parameters.SetGwHost(context.aa("GatewayHost"));
            }
            if (!StringUtil2.CZ(context.aa("GatewayService")))
            {
                parameters.SetGwService(context.aa("GatewayService"));
            }
            var serializationFormat = context.aa("JCOSerializationFormat");
            if (!StringUtil2.CZ(serializationFormat))
            {       
                parameters.SetAlias(serializationFormat);
            }
            bool flag2 = false;
            if (!StringUtil2.CZ(context.aa("SNCMode")))
            {
                flag2 = StringUtil2.uD(context.aa("SNCMode"), false);
            }
            // SNC options are sent only when SNCMode parses as true, so the value written is
            // always SncMode="True".
            if (flag2)
            {
                this.client.E("SncMode=\"" + flag2 + "\"");
                if (!StringUtil2.CZ(context.aa("SNCName")))
                {
                    this.client.E("SncName=\"" + context.aa("SNCName") + "\"");
                }
                if (!StringUtil2.CZ(context.aa("SNCQOP")))
                {
                    this.client.E("SncQop=\"" + context.aa("SNCQOP") + "\"");
                }
                if (!StringUtil2.CZ(context.aa("SNCPartnerName")))
                {
                    this.client.E("SncPartnerName=\"" + context.aa("SNCPartnerName") + "\"");
                }
                if (!StringUtil2.CZ(context.aa("SNCLibPath")))
                {
                    this.client.E("SncLibPath=\"" + context.aa("SNCLibPath") + "\"");
                }
                var sncSso = context.aa("");
                if (!StringUtil2.CZ(sncSso))
                {
                    this.client.E("SncSSO=\"" + sncSso + "\"");
                }
            }
            // RFCUrl has the highest priority and forces connection type 3. Initialize returns
            // here without calling Connect.
            if (!StringUtil2.CZ(context.aa("RFCUrl")))
            {
                parameters.SetExtra(context.aa("RFCUrl"));
                parameters.SetConnectionType(3);
                return;
            }
            // Host comes second. Edition and cloud port are passed with "onPremise" and "443" as
            // the fallback arguments to uX before connecting.
            if (!StringUtil2.CZ(context.aa("Host")))
            {
                parameters.SetAsHost(context.aa("Host"));

                this.client.E("SAPEdition=\"" + StringUtil2.uX(context.aa("SAPEdition"), "onPremise") + "\"");
                this.client.E("CloudServerPort=\"" + StringUtil2.uX(context.aa("CloudServerPort"), "443") + "\"");

                try
                {
                    client.Connect();
                }
                catch (Exception ex)
                {
                    // Text from xq that contains the IntType phrase is replaced with an EndianType
                    // hint. Every failure is rethrown as an EncodingException with only that text.
                    var message = StringUtil2.xq(ex);
                    if (message.Contains("please set the IntType config manually"))
                        message = "Unable to determine the EndianType for the server. Please set the EndianType connection property manaully.";

                    throw new EncodingException(message);
                }

                return;
            }
            // The message server is tried only when Host is not set. Its service, system id and
            // group are each sent only when their own CZ test fails.
            if (!StringUtil2.CZ(context.aa("MessageServer")))
            {
                this.client.E("MessageServer=\"" + context.aa("MessageServer") + "\"");

                if (!StringUtil2.CZ(context.aa("MessageServerService")))
                {
                    this.client.E("MessageServerService=\"" + context.aa("MessageServerService") + "\"");
                }

                var systemId = context.aa("SystemId");
                if (!StringUtil2.CZ(systemId))
                {
                    this.client.E("SystemID=\"" + systemId + "\"");
                }

                var group = context.aa("Group");
                if (!StringUtil2.CZ(group))
                {
                    this.client.E("Group=\"" + group + "\"");
                }

                try
                {
                    client.Connect();
                }
                catch (Exception ex)
                {
                    var message = StringUtil2.xq(ex);
                    if (message.Contains("please set the IntType config manually"))
                        message = "Unable to determine the EndianType for the server. Please set the EndianType connection property manaully.";

                    throw new EncodingException(message);
                }

                return;
            }
            if (!StringUtil2.CZ(context.aa("Destination")))
            {
                parameters.SetDestination(context.aa("Destination"));

                try
                {
                    client.Connect();
                }
                catch (Exception ex)
                {
                    var message = StringUtil2.xq(ex);
                    if (message.Contains("please set the IntType config manually"))
                        message = "Unable to determine the EndianType for the server. Please set the EndianType connection property manaully.";

                    throw new EncodingException(message);
                }

                return;
            }
            // Reached only when RFCUrl, Host, MessageServer and Destination all fail their CZ
            // test. By then every other option has already been sent to the client.
            throw SapMessages.CreateError("The Host, MessageServer, or RFCURL must be specified.", new object[0]);
        }

        /// <summary>
        /// proxy_auto takes precedence; otherwise nothing is sent without proxy_server. Schemes map
        /// basic to 0, digest to 1, none to 3 and ntlm to 4, and other values send no scheme.
        /// </summary>
        protected internal void ApplyProxyConfig(RequestContext context)
        {
            if (StringUtil2.uD(context.aa("proxy_auto"), false))
            {
                this.client.E("RaiseProxyReadErrors=false");
                this.client.E("ProxyAutoDetect=True");
            }
            else
            {
                if (!StringUtil2.CZ(context.aa("proxy_server")))
                {
                    var authScheme = context.aa("");
                    if (!StringUtil2.CZ(authScheme))
                    {
                        if (authScheme.ToLower().Equals("basic"))
                            this.client.E("ProxyAuthScheme=" + 0);
                        else if (authScheme.ToLower().Equals("digest"))
                            this.client.E("ProxyAuthScheme=" + 1);
                        else if (authScheme.ToLower().Equals("none"))
                            this.client.E("ProxyAuthScheme=" + 3);
                        else if (authScheme.ToLower().Equals("ntlm"))
                            this.client.E("ProxyAuthScheme=" + 4);
                    }
                    this.client.E("ProxyServer=" + context.aa("proxy_server"));
                    this.client.E("ProxyPort=" + context.aa("proxy_port"));
                    if (!StringUtil2.CZ(context.aa("proxy_user")))
                    {
                        this.client.E("ProxyUser=proxy_user");
                        this.client.E("ProxyPassword=proxy_password");
                    }
                    if (!StringUtil2.CZ(context.aa("proxy_authtoken")))
                    {
                        this.client.E("ProxyAuthorization=proxy_authtoken");
                    }
                }
            }
        }

        /// <summary>
        /// Sends nothing unless firewall_server is set. Types map none to 0, tunnel to 1, socks4 to
        /// 2 and socks5 to 3, and other values send no FirewallType.
        /// </summary>
        protected internal void ApplyFirewallConfig(RequestContext context)
        {
            if (!StringUtil2.CZ(context.aa("firewall_server")))
            {
                var firewallType = context.aa("firewall_type");
                if (!StringUtil2.CZ(firewallType))
                {
                    if (firewallType.ToLower().Equals("none"))
                        this.client.E("FirewallType=" + 0);
                    else if (firewallType.ToLower().Equals("tunnel"))
                        this.client.E("FirewallType=" + 1);
                    else if (firewallType.ToLower().Equals("socks4"))
                        this.client.E("FirewallType=" + 2);
                    else if (firewallType.ToLower().Equals("socks5"))
                        this.client.E("FirewallType=" + 3);
                }
                this.client.E("FirewallHost=" + context.aa("firewall_server"));
                this.client.E("FirewallPort=" + context.aa("firewall_port"));
                if (!StringUtil2.CZ(context.aa("firewall_user")))
                {
                    this.client.E("FirewallUser=firewall_user");
                    this.client.E("FirewallPassword=firewall_password");
                }
            }
        }

        /// <summary>
        /// Compares the code against RemoteQueryTable constants in a fixed order, and the first
        /// match wins. A code that matches none of them returns an empty string.
        /// </summary>
        protected internal string GetDataTypeName2(int type)
        {
            string typeName = "";

            if (type == RemoteQueryTable.Code4)
                typeName = "Binary";
            else if (type == RemoteQueryTable.Code0)
                typeName = "Characters";
            else if (type == RemoteQueryTable.Code1)
                typeName = "Date";
            else if (type == RemoteQueryTable.Code23)
                typeName = "DecF16";
            else if (type == RemoteQueryTable.Code24)
                typeName = "DecF34";
            else if (type == RemoteQueryTable.Code7)
                typeName = "Float";
            else if (type == RemoteQueryTable.Code10)
                typeName = "Int1";
            else if (type == RemoteQueryTable.Code9)
                typeName = "Int2";
            else if (type == RemoteQueryTable.Code8)
                typeName = "Integer";
            else if (type == RemoteQueryTable.Code14)
                typeName = "Null";
            else if (type == RemoteQueryTable.Code6)
                typeName = "Number";
            else if (type == RemoteQueryTable.Code2)
                typeName = "PackedDecimal";
            else if (type == RemoteQueryTable.Code29)
                typeName = "String";
            else if (type == RemoteQueryTable.eof)
                typeName = "Structure";
            else if (type == RemoteQueryTable.Code5)
                typeName = "Table";
            else if (type == RemoteQueryTable.Code3)
                typeName = "Time";
            else if (type == RemoteQueryTable.Code28)
                typeName = "XMLData";
            else if (type == RemoteQueryTable.Code30)
                typeName = "XString";

            return typeName;
        }

        /// <summary>
        /// Records the latest error. hasError is cleared again only by a new Initialize call.
        /// </summary>
        public void SetError(int code, string message)
        {
            this.hasError = true;
            this.errorCode = code;
            this.errorMessage = message;
        }

        public void LogDebug(string message)
        {
            // Logs at level 2 only when traceLevel is at least 2, under an InfoConnect category
            // chained with connectionId so each message names its connection.
            if (this.tracer != null && this.traceLevel >= 2)
                this.tracer.Log(2, LogCategory.InfoConnect.ChainText(this.connectionId), message, new object[0]);
        }

        public void OnTableData(byte[] data, string table, string field, string value, bool[] flags)
        {
        }

        /// <summary>
        /// Tags SSL status with connectionId, which is "" until Initialize has read it.
        /// </summary>
        public void LogMessage(string message)
        {

            CertificateValidation.LogSslStatus(this.tracer, LogCategory.SslCertificate, this.connectionId, message);
        }

        /// <summary>
        /// Created anew by each Initialize call; ApplyProxyConfig and ApplyFirewallConfig
        /// dereference it directly.
        /// </summary>
        protected internal RemoteQueryTable client = null;


        protected internal bool hasError = false;

        protected internal int errorCode = 0;

        protected internal string errorMessage = "";

        /// <summary>
        /// Read from the context's "connectionId" entry in Initialize and used to tag log and SSL
        /// messages.
        /// </summary>
        protected internal string connectionId = "";

        protected internal int traceLevel = 1;

        /// <summary>
        /// Filled from the connection's "Charset" setting in Initialize.
        /// </summary>
        protected internal string charset = "";


        /// <summary>
        /// Holds the context most recently passed to Initialize.
        /// </summary>
        protected internal RequestContext config = null;
    }
}
