/*
 * Opens and configures an RFC client connection to an SAP system from the settings in a
 * RequestContext, and receives that client's callbacks. OpenClient takes the Connection from the
 * context. It reuses the client registered under a per-profile id in the connection's notifier
 * when that client is of the requested kind and connected; otherwise it builds one through
 * SapClientFactory. It then reads the base settings and pushes logging, encoding, connection type,
 * firewall, proxy, credential and SNC options to the client. Finally it connects through a host, a
 * message server or a destination, or only records an RFC URL. The callback methods record errors
 * in shared fields, send trace text to the tracer, and pass received data to virtual hooks that
 * subclasses can override.
 */
using System;

namespace QueryRewriting
{
    internal class SapConnectionBase : ParameterUtils, IRfcCallbacks, IRfcSession
    {
        /// <summary>
        /// Set by OpenClient from the context's "connection" entry. ReadBaseSettings and LogMessage
        /// both dereference it, so they can only run after OpenClient has stored it.
        /// </summary>
        protected internal Connection connection;

        /// <summary>
        /// Comes from the connection's GetClientIdentity in ReadBaseSettings and may be null, which
        /// LogInfo checks before writing.
        /// </summary>
        protected internal IOutputSink tracer; // logger

        /// <summary>
        /// Copies the tracer and trace level from the stored connection. For charset, whitespace
        /// handling and the BAPI name separator, it overwrites a field only when the StringUtil2.CZ
        /// test on that setting fails. In every other case the field keeps its initializer value:
        /// "UTF-8", false or "_".
        /// </summary>
        protected internal void ReadBaseSettings(RequestContext context)
        {
            this.tracer = this.connection.GetClientIdentity();
            this.traceLevel = this.connection.GetVerbosity();

            if (!StringUtil2.CZ(context.aa("charset")))
                this.charset = context.aa("charset");

            if (!StringUtil2.CZ(context.aa("WhitespaceToNull")))
                this.whitespaceToNull = StringUtil2.uD(context.aa("WhitespaceToNull"), false);

            string separator;
            if (!StringUtil2.CZ(separator = context.aa("BAPINameSeparator")))
                this.bapiNameSeparator = separator;
        }

        /// <summary>
        /// Returns the configured client that this.client now also holds. kind chooses the client
        /// type and owner is passed to the factory. Any connection failure surfaces as an
        /// EncodingException, and an invalid or missing connection mode surfaces as a SapMessages
        /// error.
        /// </summary>
        protected internal RfcSoapConnection OpenClient(RequestContext context, ClientKind kind, object owner)
        {
            this.connection = (Connection)context.Bn("connection");

            // Clears an error recorded through SetError by an earlier call, so hasError only
            // reflects what happens from here on.
            this.hasError = false;

            string transactionId = context.aa("transaction_id");

            // Get or Create Client
            this.client = this.FindExistingClient(this.connection);

            // The registered client is reused only when all three checks pass: it exists, it
            // matches kind, and it is connected. In every other case a new client replaces the
            // field. Both branches call Reset(false) and register this instance as the callback
            // handler, so callbacks reach this object even when the client came from the registry.
            if (!(this.client != null && SapClientFactory.IsOfType(kind, this.client) && this.client.IsConnected()))
            {
                try
                {
                    this.client = SapClientFactory.Create(kind, owner);

                    this.client.Reset(false);
                    this.client.SetCallbackHandler(this);

                    // The transaction id is applied only to a newly created client; a reused
                    // client is not given it again.
                    if (!StringUtil2.CZ(transactionId))
                        this.client.SetDestination(transactionId);
                }
                catch (Exception exc)
                {
                    // Creation or setup failure in the factory, Reset or SetDestination is
                    // rethrown wrapped with a fixed error record.
                    throw ExceptionConverter.WrapWithRecord(exc, new EvdeFen.Sql.ErrorRecord("Failed to create client instance"));
                }
            }
            else
            {
                this.client.Reset(false);
                this.client.SetCallbackHandler(this);
            }

            // Must run before SetCharset on the next line, because it may replace the charset and
            // it also sets traceLevel, which the logging block below reads.
            this.ReadBaseSettings(context);

            this.client.SetCharset(this.charset);

            if (StringUtil2.uD(context.aa("LogSapData"), true))
            {
                this.client.E("LogPerformanceData=true");
                // Raw data logging is added only above level 2. For example, traceLevel 3 sends
                // both LogRawData and LogLevel=3, while traceLevel 2 sends only LogLevel=2
                // alongside the other two flags.
                if (this.traceLevel > 2)
                    this.client.E("LogRawData=True");
                this.client.E("LogStructureParse=True");
                this.client.E("LogLevel=" + this.traceLevel);
            }

            if (StringUtil2.uD(context.aa(""), true))
            {
                this.client.E("KeepAlive=True");
            }

            string recordFile;
            if (!StringUtil2.CZ(recordFile = context.aa("RecordToFile")))
            {
                this.client.E("RecordToFile=\"" + recordFile + "\"");
            }

            // The comparison is case-insensitive: "Little" sends IntType=0, "BIG" sends IntType=1,
            // and any other value sends nothing.
            if (!StringUtil2.CZ(context.aa("EndianType")))
            {
                if (context.aa("EndianType").ToLower().Equals("little"))
                    this.client.E("IntType=" + 0);
                else
                    if (context.aa("EndianType").ToLower().Equals("big"))
                        this.client.E("IntType=" + 1);
            }

            // The parameters object is handed to the client here, and every parameters.Set call
            // below is made after that handover.
            var parameters = new RfcConnectionParameters();
            this.client.SetConnectionSettings(parameters);

            if (!StringUtil2.CZ(context.aa("Language")))
                parameters.SetLanguage(context.aa("Language"));

            // Starts as true and becomes false only for the CLASSIC type. UseUnicodeRFC, when set,
            // replaces the result either way. For example, ConnectionType=Classic with no
            // UseUnicodeRFC ends with NonUnicodeMode=True.
            bool useUnicode = true;

            if (!StringUtil2.CZ(context.aa("ConnectionType")))
            {
                // ToUpper makes the match case-insensitive, so "Classic_Unicode" selects type 2.
                // An unknown value throws, and the message quotes the original, unconverted text.
                string connectionType = context.aa("ConnectionType").ToUpper();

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

            if (!StringUtil2.CZ(context.aa("timeout")))
            {
                this.client.ExecuteAtIndex(StringUtil2.A(context, "timeout", "sapops"));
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

            // Firewall options go to the client before proxy options. Both go before the
            // internalconfig entries and the credentials.
            this.ApplyFirewallSettings(context);
            this.ApplyProxySettings(context);

            // Each internalconfig entry from index 0 up to count-1 is passed unchanged to the
            // client's E method. The count comes from a separate eh().Bs call; aw only decides
            // whether the loop runs.
            if (context.aw("internalconfig") > 0)
            {

                int count = context.eh().Bs("internalconfig");
                for (int num = 0; num < count; num++)
                {
                    this.client.E(context.rx("internalconfig", num));
                }
            }

            parameters.SetClient(context.aa("Client"));
            // When an X509 certificate is given, it is sent to the client and User and Password
            // are never set on the parameters.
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

            // SNC options are sent only when SNCMode parses as true. Because flag is then true,
            // the string written is SncMode="True". The name, QOP, partner name, library path and
            // SSO values follow only when their own CZ test fails.
            var flag = false;

            if (!StringUtil2.CZ(context.aa("SNCMode")))
            {
                flag = StringUtil2.uD(context.aa("SNCMode"), false);
            }

            if (flag)
            {
                this.client.E("SncMode=\"" + flag + "\"");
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

            // The connection mode is chosen in this order: RFCUrl, then Host, then MessageServer,
            // then Destination; if none applies, the method throws. The RFCUrl branch forces
            // connection type 3, overriding any ConnectionType choice, and returns without calling
            // Connect.
            if (!StringUtil2.CZ(context.aa("RFCUrl")))
            {
                parameters.SetExtra(context.aa("RFCUrl"));
                parameters.SetConnectionType(3);
            }
            else
            {
                if (!StringUtil2.CZ(context.aa("Host")))
                {
                    parameters.SetAsHost(context.aa("Host"));
                    // SAPEdition and CloudServerPort are passed with "onPremise" and "443" as the
                    // fallback arguments to uX.
                    this.client.E("SAPEdition=\"" + StringUtil2.uX(context.aa("SAPEdition"), "onPremise") + "\"");
                    this.client.E("CloudServerPort=\"" + StringUtil2.uX(context.aa("CloudServerPort"), "443") + "\"");

                    try
                    {
                        this.client.Connect();
                    }
                    catch (Exception ex)
                    {
                        // The exception text comes from StringUtil2.xq. If it contains the IntType
                        // phrase, it is replaced with a message that points the user at the
                        // EndianType property. Either way the failure is rethrown as an
                        // EncodingException carrying only that text.
                        var message = StringUtil2.xq(ex);
                        if (message.Contains("please set the IntType config manually"))
                            message = "Unable to determine the EndianType for the server. Please set the EndianType connection property manaully.";

                        throw new EncodingException(message);
                    }
                }
                else
                {
                    // Used only when Host is not set. The message server, service, system id and
                    // group are each sent only when their own CZ test fails.
                    if (!StringUtil2.CZ(context.aa("MessageServer")))
                    {
                        this.client.E("MessageServer=\"" + context.aa("MessageServer") + "\"");

                        if (!StringUtil2.CZ(context.aa("MessageServerService")))
                            this.client.E("MessageServerService=\"" + context.aa("MessageServerService") + "\"");

                        var systemId = context.aa("SystemId");
                        if (!StringUtil2.CZ(systemId))
                            this.client.E("SystemID=\"" + systemId + "\"");

                        var group = context.aa("Group");
                        if (!StringUtil2.CZ(group))
                            this.client.E("Group=\"" + group + "\"");

                        try
                        {
                            this.client.Connect();
                        }
                        catch (Exception ex)
                        {
                            var message = StringUtil2.xq(ex);
                            if (message.Contains("please set the IntType config manually"))
                                message = "Unable to determine the EndianType for the server. Please set the EndianType connection property manaully.";

                            throw new EncodingException(message);
                        }
                    }
                    else
                    {

                        // The last connection route. When neither Host, MessageServer nor
                        // Destination is set, the method throws after all earlier options have
                        // already been applied.
                        if (!StringUtil2.CZ(context.aa("Destination")))
                        {
                            parameters.SetDestination(context.aa("Destination"));

                            try
                            {
                                this.client.Connect();
                            }
                            catch (Exception ex)
                            {
                                var message = StringUtil2.xq(ex);
                                if (message.Contains("please set the IntType config manually"))
                                    message = "Unable to determine the EndianType for the server. Please set the EndianType connection property manaully.";

                                throw new EncodingException(message);
                            }
                        }
                        else
                        {
                            throw SapMessages.CreateError("The Host, MessageServer, or RFCURL must be specified.", new object[0]);
                        }
                    }
                }
            }
            return this.client;
        }

        /// <summary>
        /// Opens the client with the default ClientKind and this instance as the factory owner.
        /// </summary>
        protected internal RfcSoapConnection Connect(RequestContext context)
        {
            RfcSoapConnection result = OpenClient(context, default(ClientKind), this);
            return result;
        }

        /// <summary>
        /// Must run after this.client is set. proxy_auto takes precedence, and the other proxy
        /// settings are then ignored. Otherwise nothing is sent unless a proxy server is given.
        /// Auth schemes map basic to 0, digest to 1, none to 3 and ntlm to 4, and any other scheme
        /// sends no ProxyAuthScheme.
        /// </summary>
        protected internal void ApplyProxySettings(RequestContext context)
        {
            if (StringUtil2.uD(context.aa("proxy_auto"), false))
            {
                this.client.E("RaiseProxyReadErrors=false");
                this.client.E("ProxyAutoDetect=True");
            }
            else if (!StringUtil2.CZ(context.aa("proxy_server")))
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

        /// <summary>
        /// Sends nothing unless a firewall server is set. Types map none to 0, tunnel to 1, socks4
        /// to 2 and socks5 to 3, and other values send no FirewallType. The host and port are sent
        /// in either case.
        /// </summary>
        protected internal void ApplyFirewallSettings(RequestContext context)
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
        /// Callback that records the latest error. Only OpenClient clears hasError; this method
        /// only sets it.
        /// </summary>
        public void SetError(int code, string message)
        {
            this.hasError = true;
            this.errorCode = code;
            this.errorMessage = message;
        }

        /// <summary>
        /// Logs trace messages from the SAP class.
        /// </summary>
        /// <param name="message"></param>
        public void LogInfo(string message)
        {
            // Writes at level 2 and only when traceLevel is at least 2, so the default traceLevel
            // of 1 drops these messages.
            if (this.tracer != null && this.traceLevel >= 2)
                this.tracer.Log(2, LogCategory.SourceGeneral, message, new object[0]);
        }

        /// <summary>
        /// The base hooks have empty bodies, so received data is discarded unless a subclass
        /// overrides OnBinaryData, OnRecordData or OnStructureData.
        /// </summary>
        public void OnData(string name, byte[] data)
        {
            this.OnBinaryData(name, data);
        }

        public void OnTableData(byte[] data, string table, string field, string value, bool[] flags)
        {
        }

        public void LogMessage(string message)
        {
            // Tags the SSL status with the connection's profile name, so it needs connection to be
            // set first.
            CertificateValidation.LogSslStatus(this.tracer, LogCategory.SslCertificate, this.connection.GetProfileName(), message);
        }

        public void OnRecordReceived(string name, int index, int length, byte[] data)
        {
            this.OnRecordData(name, index, data);
        }

        public void OnStructureReceived(string name, string field, int index, int length, byte[] data)
        {
            this.OnStructureData(name, field, index, data);
        }

        protected internal virtual void OnStructureData(string name, string field, int index, byte[] data)
        {
        }

        protected internal virtual void OnRecordData(string name, int index, byte[] data)
        {
        }

        protected internal virtual void OnBinaryData(string name, byte[] data)
        {
        }

        /// <summary>
        /// Builds the registry key that HasClient and FindExistingClient share. For example,
        /// TransactionName "T" with profile "P" gives "T_P", and a null connection gives just "T".
        /// </summary>
        protected internal string GetClientId(Connection conn)
        {
            string result;
            if (conn != null)
                result = SapTransactionHandler.TransactionName + "_" + conn.GetProfileName();
            else
                result = SapTransactionHandler.TransactionName;

            return result;
        }

        /// <summary>
        /// True only when the connection, its notifier and a handler registered under the client id
        /// are all non-null.
        /// </summary>
        protected internal bool HasClient(Connection conn)
        {
            bool result;
            if (conn != null)
            {
                var registry = conn.GetNotifier();
                string clientId = this.GetClientId(conn);
                if (registry != null && registry.GetHandler(clientId) != null)
                {
                    var flag = true;
                    result = flag;
                    return result;
                }
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Unlike HasClient, this calls conn.GetNotifier without a null check, so it needs a
        /// non-null connection. A registered handler that is not a TransactionState makes the cast
        /// throw InvalidCastException.
        /// </summary>
        private RfcSoapConnection FindExistingClient(Connection conn)
        {
            var registry = conn.GetNotifier();

            TransactionState state = null;

            if (registry != null)
            {
                state = (TransactionState)registry.GetHandler(this.GetClientId(conn));
            }

            if (state != null)
            {
                return state.GetFunction();
            }

            return null;
        }

        /// <summary>
        /// The client that every configuration method writes to; ApplyProxySettings and
        /// ApplyFirewallSettings dereference it directly.
        /// </summary>
        protected internal RfcSoapConnection client = null;

        protected internal bool hasError = false;

        protected internal int errorCode = 0;

        protected internal string errorMessage = "";

        /// <summary>
        /// The default of 1 is replaced by the connection's verbosity in ReadBaseSettings.
        /// </summary>
        protected internal int traceLevel = 1;

        protected internal string charset = "UTF-8";

        protected internal bool whitespaceToNull = false;

        protected internal string bapiNameSeparator = "_";
    }
}
