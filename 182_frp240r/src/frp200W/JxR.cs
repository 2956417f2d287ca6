using System;
using System.Globalization;
using System.Text;
using System.Threading;

namespace frp200W
{
    /// <summary>
    /// Each instance owns one proxy channel and one message handler. Helper instances built with a
    /// nonzero connection_id, for cancelling and for catalog lookups, read the same owner settings
    /// but open their own channels.
    /// </summary>
    internal class JxR : PJ, JxV
    {
        /// <summary>
        /// Created once by open_channel and reused afterwards; be() hands it to callers and to
        /// release_communication_channel.
        /// </summary>
        private JTc provider_proxy;
        /// <summary>
        /// Built by ensure_message_handler once a query has waited for the channel, and cleared by
        /// drop_message_handler when the channel closes.
        /// </summary>
        private Jbk provider_message_handler;
        private string connection_name;
        /// <summary>
        /// Zero for the main connection. Helper instances receive one of the clb..clh values. Any
        /// value above zero gives the name a ".id" suffix, skips session customization and skips
        /// the Dy registration in open_channel.
        /// </summary>
        private int connection_id;
        private string userName;
        private string database;
        private string server_version_INFO;
        private string server_time_zone_INFO;
        private bool convertDateTimetoGMT;
        /// <summary>
        /// Filled from the server_version parameter during the startup exchange; br returns it.
        /// </summary>
        private int server_major;
        /// <summary>
        /// Both cancel keys come from the startup reply and are the values c passes to the helper
        /// that sends the cancel request.
        /// </summary>
        private int cancelKeyPid;
        private int cancelKeyKey;
        private string firewallType;
        private string firewallAddress;
        private int firewallPort;
        private string firewallUser;
        private string firewallPassword;
        private int sslClientCertType;
        private string sslClientCert;
        private string sslClientCertPassword;
        private string sslClientCertSubject;
        private string sslServerCert;
        private bool useSsh;
        private int sshClientCertType;
        private string sshClientCert;
        private string sshClientCertPassword;
        private string sshClientCertSubject;
        private string sshServer;
        private int sshPort;
        private string sshUser;
        private string sshPassword;
        private string sshServerFingerPrint;
        /// <summary>
        /// Both formatters are built in create_formatters. r returns ic_identifier and D returns
        /// ic_value.
        /// </summary>
        private EI ic_identifier;
        private EI ic_value;
        private bool opt_in_the_job;

        /// <summary>
        /// Static, so every instance reads and fills the same map. It stays null until g(true)
        /// loads it under data_cache_lock.
        /// </summary>
        private static PUT<string, string> object_name_cache = null;
        /// <summary>
        /// Serializes both the one-time cache load in g and the base-type queries in
        /// fetch_base_type_name.
        /// </summary>
        private static object data_cache_lock = new object();

        public static Uba X = new Uba("\"{0}\"", "@{0}", true, false, true, false, false);
        public static Uba ckc = new Uba("\"{0}\"", "${0}", true, false, true, false, false);
        public static Uba ckd = new Uba("{0}", "${0}", true, false, true, false, true);

        private Ef odbcConnection;
        private Tc connection_owner;
        /// <summary>
        /// At most one helper per instance, created on first use by get_finder and closed and
        /// cleared by bP.
        /// </summary>
        private JxR finder_connection;
        /// <summary>
        /// Null while the session is healthy, "OK" after a normal close, and otherwise a disconnect
        /// message that Ib raises as an exception.
        /// </summary>
        private string Protocol_error_Information;
        private JlW field_formatter;
        private bool pipeline_mode_on;
        private bool prepared_statement_cache_feature;
        private bool nested_schema_feature;

        /// <summary>
        /// The allowed keys for the Visibility setting. set_privileges throws on any upper-cased
        /// entry that is not among the five keys added by the static constructor.
        /// </summary>
        private static PUT<string, string> supported_privileges = new PUT<string, string>();

        private WZ connection_settings;
        private Tc jdbcConnection;

        /// <summary>
        /// The clb..clh values are passed as connection_id for helper instances: cld for the cancel
        /// helper, and clc, clf or clg for the finder helper.
        /// </summary>
        public static int clb = 0;
        public static int clc = 1;
        public static int cld = 2;
        public static int cle = 3;
        public static int clf = 4;
        public static int clg = 5;
        public static int clh = 6;

        static JxR()
        {
            supported_privileges.Y("SELECT", "SELECT");
            supported_privileges.Y("INSERT", "INSERT");
            supported_privileges.Y("UPDATE", "UPDATE");
            supported_privileges.Y("DELETE", "DELETE");
            supported_privileges.Y("REFERENCES", "REFERENCES");
        }

        private string client_encoding = "UTF-8";

        private string passWord = "";

        private string timezone = null;

        /// <summary>
        /// A Timeout of zero becomes int.MaxValue in read_configuration, and a negative value there
        /// throws.
        /// </summary>
        private int loginTimeOut = 10;

        private string host = "localhost";

        /// <summary>
        /// Also the fallback when the port setting cannot be parsed.
        /// </summary>
        private int port = 5439;

        /// <summary>
        /// Stays 0 until a server_version parameter arrives. That handler then sets it to 1, or
        /// back to 0 for an 8.0-style version.
        /// </summary>
        private int server_minor = 0;

        private JxM auto_commit_mode = JxM.Auto;

        /// <summary>
        /// The UseSSL setting overrides this default. The same flag decides the SSL mode in
        /// open_channel and is passed to both the startup and cancel exchanges.
        /// </summary>
        private bool firstUseSsl = JPV.i;

        private Semaphore channel_semaphore = new Semaphore(1, 1);

        /// <summary>
        /// Maps a running query's name to a flag. r adds names with false while it waits,
        /// release_communication_channel sets flags to true, and r removes a true entry and throws
        /// JxZ.
        /// </summary>
        private PUT<string, bool> opt_query_data = new PUT<string, bool>();

        /// <summary>
        /// Set at the end of r. c compares against it to decide whether a cancel is sent, and
        /// release_communication_channel calls Rh on it.
        /// </summary>
        private Jlc executing_query = null;

        private int _logging_level = 0;

        private string logging_file_path = null;

        /// <summary>
        /// True only while the shared type cache or a base type name is being queried. During that
        /// time Io returns "" and Ub returns true.
        /// </summary>
        private bool caching_object_name = false;

        /// <summary>
        /// Filled on the first bO call; later calls build their result from this array without
        /// querying again.
        /// </summary>
        private string[] server_parameters_info_array = null;

        private JPf credential_provider = null;

        private string[] _privileges = null;

        private string[] _ignored_schema = null;

        /// <summary>
        /// The default is the negation of JPV.i. FetchResultSetMetadata can override it unless
        /// IgnoreResultSetTableNameReference has forced it off.
        /// </summary>
        private bool _fetch_result_set_metadata = !JPV.i;

        private bool ignore_result_set_table_name_reference_forced = false;

        private bool _bypass_session_customization = false;

        private bool read_only = false;

        private bool _strip_out_nulls = false;

        private bool _cancel_pending_statement = false;

        /// <summary>
        ///  Constructor for the {@link JxR} class.
        /// </summary>
        public JxR(Ef owner, Tc jdbcConnection, int connection_id)
        {
            this.jdbcConnection = jdbcConnection;
            this.connection_id = connection_id;
            // The same object serves as settings source and owner. connection_owner is what the
            // cancel and finder helpers receive, so they read the same settings.
            this.connection_owner = jdbcConnection;
            this.connection_settings = ((QZ)jdbcConnection).JN();

            // Per connection data.
            connection_name = jdbcConnection.yq("_userconnection");
            // For example, a "_userconnection" value of "app" with id 2 gives "app.2", while the
            // main connection with id 0 keeps "app".
            if (connection_id > 0)
                connection_name = string.Format("{0}.{1}", connection_name, connection_id);

            // Logging is configured first so that the t call inside check_client_encoding already
            // knows the level and file path that V checks.
            set_logging_parameters(jdbcConnection);
            read_only = t(jdbcConnection, "readonly");
            // The readonly flag is read straight from the connection rather than through
            // readConnectionParameter. Iu uses it to reject write statements.
            create_formatters(jdbcConnection);

            // Read client configuration from connection parameter into local data for future processing.
            read_configuration(jdbcConnection);

            // Runs after read_configuration, so an unknown name in client_encoding makes the
            // constructor throw before any channel exists.
            check_client_encoding();

            odbcConnection = owner;

            // Pipeline mode and nested schemas are on only when Jln.s.Uq for the flag equals
            // Jln.V. Pipeline mode gates the flush flag in r, and nested schemas gate Il.
            pipeline_mode_on = Jln.s.Uq(Jln.dr.PipelineMode) == Jln.V;
            prepared_statement_cache_feature = false;
            nested_schema_feature = Jln.s.Uq(Jln.dr.NestedSchemas) == Jln.V;
        }

        private void create_formatters(Tc jdbcConnection)
        {
            // ic_value is produced by ic_identifier.D() after the F(false) and m("") calls. Then j
            // receives the convertdatetimetogmt flag on both formatters, and F receives it on
            // ic_value only.
            ic_identifier = ((QZ)jdbcConnection).yA().D();
            ic_identifier.F(false);
            ic_identifier.m("");

            ic_value = ic_identifier.D();
            ic_value.m("");

            bool convert_datetime_to_gmt = t(jdbcConnection, "convertdatetimetogmt");
            ic_value.j(convert_datetime_to_gmt);
            ic_identifier.j(convert_datetime_to_gmt);
            ic_value.F(convert_datetime_to_gmt);
        }

        private void check_client_encoding()
        {
            try
            {
                // Encoding.GetEncoding raises ArgumentException for a name it does not know. That
                // case is turned into an Exception that names the encoding.
                Encoding.GetEncoding(client_encoding);
                t("Test client encoding ok: " + client_encoding, 4);
            }
            catch (Exception ex)
            {
                if (ex is ArgumentException)
                {
                    throw new Exception("Unsupported client encoding: " + client_encoding);
                }
            }
        }

        private void set_logging_parameters(Tc jdbcConnection)
        {
            // A verbosity that is missing or not a number gives level 0.
            _logging_level = parse_int(jdbcConnection.yq("verbosity"), 0);
            string text = jdbcConnection.yq("logfile");
            text = string.IsNullOrEmpty(text) ? null : text;
            // The file path is kept only at level 1 or above. With verbosity 0 the path is null,
            // so V returns false for every level and nothing is written.
            logging_file_path = _logging_level >= 1 ? text : null;
        }

        private void read_configuration(Tc jdbcConnection)
        {
            // The credential provider is resolved before the parameters are read. The null check
            // means it is looked up at most once per instance.
            resolve_credential_provider();

            // Every key of the connection goes through readConnectionParameter. Keys it does not
            // recognize have no effect, and a later key overwrites a field set by an earlier one.
            using (PHT<string> keys = jdbcConnection.yd().n())
            {
                while (keys.MoveNext())
                {
                    string key = keys.Current;
                    readConnectionParameter(key, jdbcConnection.yq(key));
                }
            }

            // We permit the zero value for loginTimeOut. Internally it is treated as MAX_INT.
            if (loginTimeOut < 0)
            {
                // For example, Timeout=-5 throws here, Timeout=0 becomes int.MaxValue, and
                // Timeout=30 is kept.
                throw new Exception("Timeout value should be zero or positive integer number");
            }
            if (loginTimeOut == 0)
            {
                loginTimeOut = int.MaxValue;
            }
        }

        private static int parse_int(string text, int default_value)
        {
            try
            {
                // Text flagged by bV.yb returns the default without parsing. int.Parse raises on
                // text such as "abc" or "99999999999"; the catch turns both into the default.
                return bV.yb(text) ? default_value : int.Parse(text);
            }
            catch (Exception)
            {
                return default_value;
            }
        }

        public static bool t(Tc jdbcConnection, string key)
        {
            try
            {
                // Only an ll exception is mapped to false; other exception types propagate to the
                // caller.
                return bV.KK(jdbcConnection.yq(key), false);
            }
            catch (ll)
            {
                return false;
            }
        }

        public static bool F(object value)
        {
            // For example, a string, char, Guid or byte gives true, and an int or DateTime gives
            // false.
            bool scalar = value is string || value is char || value is lo || value is Guid || value is byte;
            return scalar;
        }

        private void start_session()
        {
            // The channel must be open before the startup exchange, and the session SQL in
            // set_session_state needs both the channel and the startup results. That is why these
            // steps run in this order.
            open_channel();

            // Now get the communication channel.
            Jcl startup = new Jcl(this, firstUseSsl);
            Jcd.I(startup);

            // Each returned pair holds a key at index 0 and a value at index 1, and goes through
            // the same dispatch as the client settings. Returned keys such as server_version or
            // servertimezone therefore fill the version and zone fields.
            using (PHT<string[]> parameters = startup.o().n())
            {
                while (parameters.MoveNext())
                {
                    string[] parameter = parameters.Current;
                    readConnectionParameter(parameter[0], parameter[1]);
                }
            }

            cancelKeyPid = startup.p();
            cancelKeyKey = startup.w();

            set_session_state();

            log_connection_info();
        }

        public string I()
        {
            string name = connection_name;
            return name;
        }

        public void c(Jlc query)
        {
            // A cancel is sent only for the query recorded as executing; for any other query the
            // call does nothing.
            if (query == executing_query)
            {
                // The helper gets id cld, so its name carries the ".2" suffix and it never runs
                // start_session. cancel_query opens the helper's own channel, sends the keys and
                // closes it.
                JxR canceller = new JxR(odbcConnection, connection_owner, cld);
                canceller.cancel_query(cancelKeyPid, cancelKeyKey, firstUseSsl);
            }
        }

        public void K(string statement_name, JlU statement)
        {
            // Statement names flagged by bV.yb are skipped, and no close request is sent for them.
            if (!bV.yb(statement_name))
            {
                L(statement_name, statement);
            }
        }

        private void cancel_query(int backend_pid, int backend_key, bool use_ssl)
        {
            // The channel is closed with notify_server false, so no Jcb close message follows the
            // cancel request.
            open_channel();

            Jcd.a(2, this, "Request to cancel query.");

            Jco cancel = new Jco(this, backend_pid, backend_key, use_ssl);
            Jcd.I(cancel);

            close_channel(false);
        }

        /// <summary>
        /// Close statement handler.
        /// </summary>
        internal void L(string statement_name, JlU statement)
        {
            Jcd.a(2, this, "Request to close query statement.");
            Jca close = new Jca(statement_name, this, statement);
            Jcd.I(close);
        }

        private string with_prefix(string prefix, string text)
        {
            string result = string.Format("{0}{1}", prefix, text);
            return result;
        }

        private void set_session_state()
        {
            // Helper instances (connection_id above zero) and connections with
            // BypassSessionInitialization set skip the SQL and only log the bypass.
            if (connection_id <= 0 && !UL())
            {
                // When JPV.W holds and no TimeZone was configured, the offset is taken from the
                // current local time, so daylight saving at connect time is included.
                if (JPV.W && bV.yb(timezone))
                {
                    TimeZone localzone = TimeZone.CurrentTimeZone;
                    TimeSpan time = localzone.GetUtcOffset(DateTime.Now);
                    string sign = "+";
                    int minutes = time.Minutes;
                    int hours = time.Hours;
                    // For example, an offset of -5:30 gives Hours -5 and Minutes -30. Both are
                    // made positive and the sign becomes "-", so the result is "-05:30". An offset
                    // of +1:00 gives "+01:00".
                    if (minutes < 0) minutes = -minutes;
                    if (hours < 0)
                    {
                        hours = -hours;
                        sign = "-";
                    }
                    string iso8601 = string.Format("{0}{1}:{2}", sign, hours.ToString("D2"), minutes.ToString("D2"));
                    timezone = iso8601;
                }

                // The zone is sent only when one exists, either configured through TimeZone or
                // computed above.
                bool send_client_timezone = !bV.yb(timezone);
                if (V(1))
                {
                    if (send_client_timezone)
                    {
                        t(with_prefix("Client time zone (including DST): ", timezone), 1);
                    }
                    else
                    {
                        t("Sending client time zone suppressed", 1);
                    }
                }

                PHR session_parameters = new PHR();
                if (send_client_timezone)
                {
                    // Each single quote is doubled so the zone stays inside the SQL string
                    // literal; for example, O'x becomes O''x.
                    session_parameters.vR("SET TIME ZONE '" + timezone.Replace("'", "''") + "';");
                }
                // Both statements are collected in one PHR and sent as a single text through IX,
                // which needs the channel opened in start_session.
                session_parameters.vR("SET extra_float_digits=2;");
                IX(session_parameters.ToString());
            }
            else
            {
                t("Session customization bypassed", 2);
            }
        }

        private void log_connection_info()
        {
            if (V(1))
            {
                // With version "8.0.2" and zone "UTC" the logged text is "Successfully connected
                // to server [server version '8.0.2'; server timezone 'UTC']".
                string connection_information = with_prefix("server version '", server_version_INFO + "'");
                string server_time_zone = with_prefix("; server timezone '", server_time_zone_INFO + "'");
                string information = with_prefix("Successfully connected to server [", connection_information + server_time_zone + "]");
                t(information, 1);
            }
        }

        private static int certificate_store_type(string v)
        {
            // Each recognized store name maps to a fixed number. A null or unrecognized name falls
            // back to 2, the same value as PFXFILE.
            if (v != null)
            {
                if (PHE.c(v, "USER")) return 0;
                if (PHE.c(v, "MACHINE")) return 1;
                if (PHE.c(v, "PFXFILE")) return 2;
                if (PHE.c(v, "PFXBLOB")) return 3;
                if (PHE.c(v, "JKSFILE")) return 4;
                if (PHE.c(v, "JKSBLOB")) return 5;
                if (PHE.c(v, "PEMKEY_FILE")) return 6;
                if (PHE.c(v, "PEMKEY_BLOB")) return 7;
                if (PHE.c(v, "PUBLIC_KEY_FILE")) return 8;
                if (PHE.c(v, "PUBLIC_KEY_BLOB")) return 9;
                if (PHE.c(v, "SSHPUBLIC_KEY_FILE")) return 13;
                if (PHE.c(v, "SSHPUBLIC_KEY_BLOB")) return 10;
                if (PHE.c(v, "P7BFILE")) return 11;
            }
            return 2; // default keystore type
        }

        private void set_privileges(string privilegesString)
        {
            // A null result from bV.Ku leaves _privileges as it was.
            string[] levels = bV.Ku(privilegesString, ",");
            if (levels == null)
            {
                return;
            }

            PUT<string, string> map = new PUT<string, string>();
            foreach (string level in levels)
            {
                // Entries flagged by bV.yb are skipped and do not cause an error.
                if (bV.yb(level))
                {
                    continue;
                }

                // Entries are matched in upper case but stored in their original spelling, and the
                // first spelling of a key wins. For example, the entries
                // {"select","Insert","SELECT"} give the keys SELECT and INSERT with the values
                // "select" and "Insert".
                string key = level.ToUpper();
                if (!supported_privileges.ContainsKey(key))
                {
                    throw new Exception("Not supported privilege restriction: " + key);
                }

                if (!map.ContainsKey(key))
                {
                    map.Y(key, level);
                }
            }

            // The array is sized from the map count and filled in the order that map.Y()
            // enumerates the values.
            _privileges = new string[map.g()];
            int i = 0;
            foreach (string value in map.Y())
            {
                _privileges[i++] = value;
            }
        }

        private void set_ignored_schemas(string schemasString)
        {
            string[] schemas = bV.Ku(schemasString, ",");
            // A null split result keeps the earlier _ignored_schema value.
            if (schemas != null)
            {
                _ignored_schema = schemas;
            }
        }

        private void readConnectionParameter(string key, string value)
        {
            // Keys are tested with PHE.c in this order, and only the first matching branch runs.
            // Both the client settings and the startup reply pass through here.
            if (PHE.c(key, "user"))
                userName = value;
            else if (PHE.c(key, "username"))
            {
                // "username" fills userName only while bV.yb flags it. So "user" takes precedence
                // whichever of the two keys comes first.
                if (bV.yb(userName))
                {
                    userName = value;
                }
            }
            else if (PHE.c(key, "password"))
                passWord = value;
            else if (PHE.c(key, "database"))
                database = value;
            else if (PHE.c(key, "server") || PHE.c(key, "host"))
            {
                // A null or empty server or host value resets the host to "localhost".
                host = string.IsNullOrEmpty(value) ? "localhost" : value;
            }
            else if (PHE.c(key, "port"))
            {
                port = parse_int(value, 5439);
            }
            else if (PHE.c(key, "UseSSL"))
            {
                firstUseSsl = bV.KK(value, false);
            }
            else if (PHE.c(key, "SSLClientCertType"))
            {
                // Unrecognized store names give 2; see certificate_store_type.
                sslClientCertType = certificate_store_type(value);
            }
            else if (PHE.c(key, "SSLClientCert"))
            {
                sslClientCert = value;
            }
            else if (PHE.c(key, "SSLClientCertPassword"))
            {
                sslClientCertPassword = value;
            }
            else if (PHE.c(key, "SSLClientCertSubject"))
            {
                sslClientCertSubject = value;
            }
            else if (PHE.c(key, "SSLServerCert"))
            {
                sslServerCert = value;
            }
            else if (PHE.c(key, "FirewallServer"))
            {
                firewallAddress = value;
            }
            else if (PHE.c(key, "FirewallUser"))
            {
                firewallUser = value;
            }
            else if (PHE.c(key, "FirewallPassword"))
            {
                firewallPassword = value;
            }
            else if (PHE.c(key, "FirewallPort"))
            {
                // An unparsable firewall port gives 0.
                firewallPort = parse_int(value, 0);
            }
            else if (PHE.c(key, "FirewallType"))
            {
                firewallType = value;
            }
            else if (PHE.c(key, "Timeout"))
            {
                // An unparsable value gives 10. read_configuration then rejects negative values
                // and maps 0 to int.MaxValue.
                loginTimeOut = parse_int(value, 10);
            }
            else if (PHE.c(key, "UseSSH"))
            {
                useSsh = bV.KK(value, false);
            }
            else if (PHE.c(key, "SSHClientCertType"))
            {
                sshClientCertType = certificate_store_type(value);
            }
            else if (PHE.c(key, "SSHClientCert"))
            {
                sshClientCert = value;
            }
            else if (PHE.c(key, "SSHClientCertPassword"))
            {
                sshClientCertPassword = value;
            }
            else if (PHE.c(key, "SSHClientCertSubject"))
            {
                sshClientCertSubject = value;
            }
            else if (PHE.c(key, "SSHServer"))
            {
                sshServer = value;
            }
            else if (PHE.c(key, "SSHPort"))
            {
                // An unparsable SSH port gives 0.
                sshPort = parse_int(value, 0);
            }
            else if (PHE.c(key, "SSHUser"))
            {
                sshUser = value;
            }
            else if (PHE.c(key, "SSHPassword"))
            {
                sshPassword = value;
            }
            else if (PHE.c(key, "SSHServerFingerPrint"))
            {
                sshServerFingerPrint = value;
            }
            else if (PHE.c(key, "server_version"))
            {
                server_version_INFO = value;
                string[] components = bV.Ku(value, ".");
                if (components != null)
                {
                    if (components.Length > 0)
                    {
                        // A first component that is not a number gives major 7.
                        server_major = parse_int(components[0], 7);
                    }
                    // Minor becomes 1 and drops to 0 only for major 8 with a second component
                    // starting with "0". For example, {"8","0","2"} gives 8 and 0, {"8","1"} gives
                    // 8 and 1, and {"9","0"} gives 9 and 1.
                    server_minor = 1;
                    if (server_major == 8 && components.Length > 1)
                    {
                        string minor_text = components[1];
                        if (!bV.yb(minor_text) && minor_text.StartsWith("0"))
                        {
                            server_minor = 0;
                        }
                    }
                }
            }
            else if (PHE.c(key, "TimeZone"))
            {
                timezone = value;
            }
            else if (PHE.c(key, "servertimezone"))
            {
                server_time_zone_INFO = value;
            }
            else if (PHE.c(key, "convertdatetimetogmt"))
            {
                convertDateTimetoGMT = bV.KK(value, false);
            }
            else if (PHE.c(key, "Visibility"))
            {
                set_privileges(value);
            }
            else if (PHE.c(key, "IgnoredSchemas"))
            {
                set_ignored_schemas(value);
            }
            else if (PHE.c(key, "IgnoreResultSetTableNameReference"))
            {
                // When JPV.i holds and the value is true, metadata fetching is turned off and
                // locked. A FetchResultSetMetadata key then has no effect, whether it came earlier
                // (it is overwritten here) or later (it is ignored below).
                if (JPV.i)
                {
                    bool b = bV.KK(value, false);
                    if (b)
                    {
                        _fetch_result_set_metadata = false;
                        ignore_result_set_table_name_reference_forced = true;
                    }
                }
            }
            else if (PHE.c(key, "FetchResultSetMetadata"))
            {
                if (ignore_result_set_table_name_reference_forced == false)
                {
                    // An unparsable value falls back to JPV.i.
                    _fetch_result_set_metadata = bV.KK(value, JPV.i);
                }
            }
            else if (PHE.c(key, "BypassSessionInitialization"))
            {
                _bypass_session_customization = bV.KK(value, false);
            }
            else if (PHE.c(key, "StripOutNulls"))
            {
                _strip_out_nulls = bV.KK(value, false);
            }
            else if (PHE.c(key, "CancelPendingStatement"))
            {
                _cancel_pending_statement = bV.KK(value, false);
            }
        }

        /// <summary>
        /// Formats the given value as a literal.
        /// </summary>
        public string D(object obj)
        {
            // The value is formatted with r(), the identifier formatter, and a null result becomes
            // the text "null".
            string formated_value = r().Dj(obj);
            string value = formated_value == null ? "null" : formated_value;
            return value;
        }

        public string m()
        {
            string quote = "\"";
            return quote;
        }

        public string s()
        {
            // Two quote characters, the doubled form of the quote that m returns.
            string q = "\"\"";
            return q;
        }

        public char j()
        {
            char c = ',';
            return c;
        }

        public bool V(int level)
        {
            // For example, verbosity 2 with a logfile makes V(1) and V(2) true and V(4) false.
            // Without a logfile, every level gives false.
            bool status = logging_file_path != null && level <= _logging_level;

            return status;
        }

        public void t(string format, int levelOfDebugLogging, params object[] parameters)
        {
            if (!V(levelOfDebugLogging))
            {
                return;
            }

            // The format is passed through string.Format even when no parameters are given. The
            // text is then prefixed, for example "[Connection: app] Session customization
            // bypassed".
            format = string.Format(format, parameters);
            string text = string.Format("[Connection: {0}] {1}", connection_name, format);

            ln.H(logging_file_path).j(levelOfDebugLogging, text);
        }

        public EI r()
        {
            EI formatter = ic_identifier;
            return formatter;
        }

        public EI D()
        {
            EI formatter = ic_value;
            return formatter;
        }

        public Jbk r(Jlc current_query)
        {
            // Inside a job send, the handler is returned at once without waiting, and
            // executing_query is left unchanged.
            if (opt_in_the_job)
            {
                return provider_message_handler;
            }

            // Queries for which Rd holds skip the wait and the job send; they are only recorded as
            // executing.
            if (!current_query.Rd())
            {
                // The current statement is an ordinary query.
                int waiting_count = 0;
                int forcing_count = 0;
                int idle_count = 0;

                // Each pass polls Jcd.H with the semaphore. On failure it inspects the query that
                // currently runs and retries after a short sleep.
                while (!Jcd.H(channel_semaphore))
                {
                    Jlc running_query = executing_query;
                    string running_query_name = running_query == null ? null : running_query.RO().RC();
                    // The running query's name serves as a reservation key. The first time it is
                    // seen it is recorded with false; a later release request flips it to true.
                    if (!bV.yb(running_query_name))
                    {
                        lock (opt_query_data)
                        {
                            // Please check if another communication channel has the token.
                            if (opt_query_data.ContainsKey(running_query_name))
                            {
                                // The flag was set to true by release_communication_channel. The
                                // entry is removed and JxZ is thrown, so this caller stops waiting
                                // instead of retrying.
                                if (opt_query_data.p(running_query_name))
                                {
                                    opt_query_data.L(running_query_name);

                                    throw new JxZ();
                                }
                            }
                            else
                            {
                                opt_query_data.Y(running_query_name.ToLower(), false);
                            }
                        }
                    }

                    if (running_query != null)
                    {
                        idle_count = 0;
                        // When the running query satisfies Rd, Uy(true) is called on it on each
                        // pass, with a console trace when Jcd.U is set.
                        if (running_query.Rd())
                        {
                            waiting_count = 0;
                            if (++forcing_count % 1 == 0)
                            {
                                if (Jcd.U)
                                {
                                    Console.Out.WriteLine("Forced caching query data: " + ((JcT)running_query.RO()).K());
                                }
                                running_query.Uy(true);
                            }
                        }
                        else
                        {
                            forcing_count = 0;
                            // A busy query for which Rd does not hold is only traced, on every
                            // 20th pass when Jcd.U is set.
                            if (Jcd.U && ++waiting_count % 20 == 0)
                            {
                                Console.Out.WriteLine("Waiting busy query: " + ((JcT)running_query.RO()).K());
                            }
                        }
                    }
                    else
                    {
                        waiting_count = 0;
                        forcing_count = 0;
                        if (++idle_count % 20 == 20)
                        {
                            Jcd.a(6, this, "Communication channel acquired forcibly");
                            if (Jcd.U)
                            {
                                Console.Out.WriteLine("Communication channel acquired forcibly");
                            }
                            break;
                        }

                        // With nothing executing, the loop sleeps an extra 200 ms before the
                        // regular 10 ms retry.
                        Thread.Sleep(200);
                    }

                    // Try again soon.
                    Thread.Sleep(10);
                }

                // The handler is created only after the wait ends, so the first query on a fresh
                // channel builds it.
                ensure_message_handler();

                JlT job = current_query.RO().Rv();
                if (job != null)
                {
                    JlT running_job = null;
                    if (executing_query != null)
                    {
                        // The running job is the executing query's own job, or its RO() when it
                        // has none. A job equal to that one is not sent again.
                        running_job = executing_query.RO().Rv() != null ? executing_query.RO().Rv() : executing_query.RO();
                    }

                    if (running_job != job)
                    {
                        opt_in_the_job = true;
                        try
                        {
                            job.RB();
                            Jcd.I(job);
                        }
                        finally
                        {
                            opt_in_the_job = false;
                        }
                    }
                }
            }

            // The query is recorded as executing even on the Rd path that skipped the wait.
            executing_query = current_query;
            return provider_message_handler;
        }

        public void I(Jlc current_query, bool destruct)
        {
            // Releases requested while a job is being sent are ignored, which matches r returning
            // early for the same flag.
            if (opt_in_the_job)
            {
                return;
            }

            // Without destruct, queries for which Rd holds return without releasing; with destruct
            // the release happens for every query.
            if (!destruct)
            {
                if (current_query.Rd())
                    return;
            }

            // The reservation is removed by the exact name, and then the semaphore is handed to
            // Jcd.g.
            string current_query_name = current_query.RO().RC();
            if (!bV.yb(current_query_name))
            {
                lock (opt_query_data)
                {
                    opt_query_data.L(current_query_name);
                }
            }

            // Someone else might be waiting
            Jcd.g(channel_semaphore);
        }

        /// <summary>
        /// Release communication channel.
        /// </summary>
        private void release_communication_channel(string current_query_name)
        {
            // Locking the semaphore object as a monitor serializes release requests without using
            // its permit. Nothing happens when be().D() reports false.
            lock (channel_semaphore)
            {
                if (!be().D())
                {
                    return;
                }

                Jlc running_query = executing_query;
                // A null name marks every reservation true, so any waiter in r that sees its flag
                // throws JxZ, and the executing query gets Rh.
                if (current_query_name == null)
                {
                    // Remove all reservations.
                    lock (opt_query_data)
                    {
                        foreach (string key in opt_query_data.b())
                        {
                            opt_query_data.Y(key, true);
                        }
                    }

                    if (running_query != null)
                    {
                        running_query.Rh();
                    }
                }
                else
                {
                    // A named release calls Rh when the name matches the executing query under
                    // bV.KL. Otherwise it only flags that name's lower-case reservation, if one
                    // exists.
                    bool executing_own_query = false;

                    if (running_query != null)
                    {
                        string executing_query_name = running_query.RO().RC();
                        executing_own_query = bV.KL(current_query_name, executing_query_name);
                    }

                    if (executing_own_query)
                    {
                        running_query.Rh();
                    }
                    else
                    {
                        lock (opt_query_data)
                        {
                            if (opt_query_data.ContainsKey(current_query_name.ToLower()))
                            {
                                opt_query_data.Y(current_query_name.ToLower(), true);
                            }
                        }
                    }
                }
            }
        }

        public void n()
        {
            // The session starts before the three UWR registrations, and the error text is cleared
            // so Ib passes afterwards.
            start_session();

            UWR.H((UbI)new JxI());
            UWR.H((UbI)new JxG());
            UWR.H((UbI)new Jxy());
            Protocol_error_Information = null;
        }

        public void bh()
        {
            // "OK" is set only when no error was recorded, so a disconnect message stored earlier
            // by A survives the close.
            if (Protocol_error_Information == null)
            {
                Protocol_error_Information = "OK";
            }
            // Every reservation is released while the channel is still connected, because
            // release_communication_channel returns early once be().D() is false.
            Y((string)null);
            close_channel(true);
        }

        public void m(string current_query_name)
        {
            Y(current_query_name);
        }

        public void Y(string current_query_name)
        {
            release_communication_channel(current_query_name);
        }

        public PUT<string, string> g(bool load)
        {
            // A non-null JPV.A replaces the shared cache entirely, and nothing is loaded.
            if (JPV.A != null)
            {
                return JPV.A;
            }

            lock (data_cache_lock)
            {
                // With load false, the current cache is returned as it stands, which may be null,
                // and no query runs.
                if (object_name_cache != null || !load)
                {
                    return object_name_cache;
                }

                // caching_object_name stays true while the rows are read. Io therefore returns ""
                // and Ub returns true, so type lookups are not started from inside this query.
                object_name_cache = new PUT<string, string>();

                // All connections in the pool share the same cache
                caching_object_name = true;
                try
                {
                    // Reads the first 150 pg_type rows plus the 'void' row, keyed by the oid text.
                    string text = "(SELECT oid, typname from pg_type LIMIT 150) UNION (SELECT oid, typname from pg_type WHERE typname='void')";
                    TE qr = IX(text);
                    while (qr.JP())
                    {
                        object oid = ((JlU)qr).K(0);
                        object name = ((JlU)qr).K(1);
                        object_name_cache.Y(oid.ToString(), name.ToString());
                    }

                    qr.Jh();
                }
                finally
                {
                    caching_object_name = false;
                }
            }

            return object_name_cache;
        }

        private static bool is_numeric_oid(string text)
        {
            uint oid;
            // NumberStyles.None accepts digits only, up to uint.MaxValue. For example, "12"
            // passes, while " 12", "-1" and "4294967296" fail.
            return uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out oid);
        }

        private string fetch_base_type_name(string baseTypeOid)
        {
            if (JPV.A != null)
            {
                return "";
            }

            // Only text that passes the digits-only check is appended into the SQL below.
            if (!is_numeric_oid(baseTypeOid))
            {
                return "";
            }

            string text = "";
            lock (data_cache_lock)
            {
                caching_object_name = true;
                try
                {
                    // For example, oid "12345" gives "SELECT tt.typname from pg_type t join
                    // pg_type tt ON t.typbasetype = tt.oid WHERE t.oid=12345".
                    PHR bt = new PHR("SELECT tt.typname from pg_type t ");
                    bt.vR("join pg_type tt ON t.typbasetype = tt.oid WHERE t.oid=");
                    bt.vR(baseTypeOid);

                    TE bt_res = IX(bt.ToString());
                    // Only the first row is read; with no rows the result stays "".
                    if (bt_res.JP())
                    {
                        text = ((JlU)bt_res).K(0).ToString();
                    }
                    bt_res.Jh();
                }
                finally
                {
                    caching_object_name = false;
                }
            }

            return text;
        }

        private string lookup_type_name(string oidString, bool load)
        {
            // A cache hit returns at once. On a miss with load true, the base type name is queried
            // and stored when bV.yb does not flag it. Every other miss returns "".
            PUT<string, string> cache = g(load);
            if (cache != null && cache.ContainsKey(oidString))
            {
                return cache.p(oidString);
            }

            if (load)
            {
                string searchResult = fetch_base_type_name(oidString);
                if (!bV.yb(searchResult))
                {
                    cache.Y(oidString, searchResult);
                    return searchResult;
                }
            }
            return "";
        }

        protected internal int bb()
        {
            int length = 16000000;

            return length;
        }

        private void resolve_credential_provider()
        {
            if (credential_provider == null)
            {
                // With no provider, bL and bq fall back to the user and password settings.
                credential_provider = JPV.r(jdbcConnection);
            }
        }

        public string bL()
        {
            string account_id;
            if (credential_provider == null)
            {
                account_id = userName;
            }
            else
            {
                // The account name comes from the provider's D() when a provider exists.
                account_id = credential_provider.D();
            }
            return account_id;
        }

        public string bq()
        {
            string account_credential;
            if (credential_provider == null)
            {
                account_credential = passWord;
            }
            else
            {
                // The credential comes from the provider's u() when a provider exists.
                account_credential = credential_provider.u();
            }

            return account_credential;
        }

        public string by()
        {
            string account_namespace = database;
            return account_namespace;
        }

        public string bI()
        {
            string account_encoding = client_encoding;
            return account_encoding;
        }

        public JTc be()
        {
            JTc ds = provider_proxy;
            return ds;
        }

        public int bf()
        {
            return loginTimeOut;
        }

        private void open_channel()
        {
            // The proxy is built once per instance; later calls return without touching it.
            if (provider_proxy != null)
            {
                return;
            }

            provider_proxy = new JTc(host, port);

            provider_proxy.e("ReduceMemoryAllocation=true");

            // SSH options are set before the connection is made, and packet logging is added only
            // at verbosity 5 or above.
            if (useSsh)
            {
                provider_proxy.L(true);
                provider_proxy.D(sshServer);
                provider_proxy.t(sshPort);
                provider_proxy.F(sshUser);
                provider_proxy.j(sshPassword);
                provider_proxy.x(sshServerFingerPrint);
                if (_logging_level >= 5)
                {
                    provider_proxy.e("LogSSHPackets=true");
                }
            }

            // Only the main connection (id 0) passes itself to Dy.
            if (connection_id == 0)
            {
                provider_proxy.Dy(this);
            }

            // Firewall settings apply only when FirewallServer is set. The user and password are
            // added only when a firewall user is set.
            if (!bV.yb(firewallAddress))
            {
                provider_proxy.DD(firewallAddress);
                provider_proxy.Dk(firewallPort);
                if (!bV.yb(firewallUser))
                {
                    provider_proxy.Dt(firewallUser);
                    provider_proxy.DF(firewallPassword);
                }

                string type = firewallType;
                // none, tunnel, socks4 and socks5 map to 0 through 3. Any other type text leaves
                // Dj uncalled.
                if (PHE.c(type, "none"))
                {
                    provider_proxy.Dj(0);
                }
                else if (PHE.c(type, "tunnel"))
                {
                    provider_proxy.Dj(1);
                }
                else if (PHE.c(type, "socks4"))
                {
                    provider_proxy.Dj(2);
                }
                else if (PHE.c(type, "socks5"))
                {
                    provider_proxy.Dj(3);
                }
            }

            if (firstUseSsl)
            {
                // A client certificate is attached only when SSLClientCert is set. The server
                // certificate and the EXPLICIT mode are applied whenever SSL is on.
                if (!bV.yb(sslClientCert))
                {
                    provider_proxy.s(sslClientCertType, sslClientCert, sslClientCertPassword, sslClientCertSubject);
                }
                provider_proxy.w(sslServerCert);
                provider_proxy.DL("EXPLICIT");
            }
            else
            {
                provider_proxy.DL("NONE");
            }

            if (useSsh && !bV.yb(sshClientCert))
            {
                provider_proxy.b(sshClientCertType, sshClientCert, sshClientCertPassword, sshClientCertSubject);
            }

            provider_proxy.m(connection_name);
            provider_proxy.s(odbcConnection);

            // Setup connection timeout.
            provider_proxy.c(loginTimeOut);
            // The timeout is applied before DG(true). If D() then reports false, bl is thrown and
            // the SSH step below does not run.
            provider_proxy.DG(true);

            if (provider_proxy.D() == false)
                throw new bl("The connection fails.");

            if (useSsh)
                provider_proxy.F();
        }

        /// <summary>
        /// Close socket
        /// </summary>
        private void close_channel(bool notify_server)
        {
            // The server is told about the close only while the channel is connected, and a
            // failure to send is swallowed so the local close still runs.
            if (notify_server && provider_proxy.D())
            {
                // Notify close to server
                try
                {
                    Jcb close = new Jcb(this);
                    Jcd.I(close);
                }
                catch (Exception)
                {
                }
            }

            // Close the socket
            drop_message_handler();

            // The handler is dropped before the SSH teardown and DG(false).
            if (useSsh)
                provider_proxy.L();
            provider_proxy.DG(false);
        }

        /// <summary>
        /// SQL Execution Interface
        /// </summary>
        /// <param name="sql"> SQL Text </param>
        public TE IX(string sql)
        {
            // Runs through this instance's own f, with no callback, fetch size 0, the result-set
            // flag false and no flush request.
            TE result = Y(this, sql, null, 0, false, false);
            return result;
        }

        public TE f(JxV provider, string sql, string query_name, UdT callback_delegate, int fetch_size, bool return_result_set, bool flushReq)
        {
            // provider.f receives query_name in its text position; the sql text is then passed to
            // e, and the result-set flag to Y.
            JlJ status = provider.f(query_name, this, callback_delegate, fetch_size, flushReq);
            status.e(sql);
            status.Y(return_result_set);
            TE result = status;
            return result;
        }

        public TE Y(JxV provider, string sql, UdT callback_delegate, int fetch_size, bool return_result_set, bool flushReq)
        {
            JlJ status = provider.f(sql, this, callback_delegate, fetch_size, flushReq);
            status.Y(return_result_set);
            TE result = status;
            return result;
        }

        public void bg()
        {
            IX("BEGIN TRANSACTION");
        }

        public void bk()
        {
            IX("COMMIT TRANSACTION");
        }

        public void bW()
        {
            IX("ROLLBACK TRANSACTION");
        }

        public void II(bool autoCommit)
        {
        }

        public bool bm()
        {
            // Auto and any other mode except Manual count as auto-commit.
            bool autoCommit = auto_commit_mode != JxM.Manual;
            return autoCommit;
        }

        internal void Iw(JxM value)
        {
            auto_commit_mode = value;
        }

        public UHa[] bO()
        {
            // After the first call, the cached names are rebuilt into UHa values without calling
            // bs.
            if (server_parameters_info_array != null)
            {
                return UHa.p(server_parameters_info_array);
            }

            UdQ[] mappings = bs();

            // Using the name as both key and value removes duplicate parameter names.
            PUT<string, string> parameter_names_tracker = new PUT<string, string>();
            foreach (UdQ mapping in mappings)
            {
                string parameterNameString = mapping.o();
                parameter_names_tracker.Y(parameterNameString, parameterNameString);
            }

            string[] parameter_names = new string[parameter_names_tracker.g()];
            int index = 0;
            foreach (string name in parameter_names_tracker.Values)
            {
                parameter_names[index++] = name;
            }
            server_parameters_info_array = parameter_names;

            return UHa.p(parameter_names);
        }

        public UdQ[] bs()
        {
            Jly impl = new Jly(this);
            UdQ[] parameters = impl.r();
            return parameters;
        }

        public Udf[] Y(string database, string objectName, bool objectTypeAccepted, bool fetchingColumnPropertyNeeded)
        {
            JlZ proxy = new JlZ(database, objectName, this, objectTypeAccepted, fetchingColumnPropertyNeeded);

            Udf[] result = proxy.V();

            return result;
        }

        public UHS[] D(string raw_catalog, string raw_table)
        {
            // The shared type cache is loaded before the columns are fetched on this connection.
            g(true);

            JlI proxy = new JlI(raw_catalog, raw_table, null, this);

            UHS[] result = proxy.I();

            return result;
        }

        public bool Y(string database, string basicTable, PUT<string, UdJ> keys)
        {
            // Key lookups run on the finder helper.
            bool result = new JlG(database, get_finder(clf)).n(basicTable, keys);

            return result;
        }

        public string Io(string typeOid)
        {
            // An empty string is returned while a type load is running, which keeps lookups from
            // starting inside that load.
            if (caching_object_name)
            {
                return "";
            }

            if (bV.yb(typeOid))
            {
                return "";
            }

            // First the shared cache is checked without loading; on a miss, the finder helper
            // loads the cache and queries the base type.
            string name = lookup_type_name(typeOid, false);
            if (!bV.yb(name))
            {
                return name;
            }

            JxR finder = get_finder(clc);
            return finder.lookup_type_name(typeOid, true);
        }

        public UHM[] x(string database, string basicTable, bool pk)
        {
            JbU indexCollector = new JbU(database, basicTable, pk, this);

            UHM[] result = indexCollector.Q();

            return result;
        }

        public UHS[] x(string database, string tableName)
        {
            // Table lookups by name run on the finder helper.
            JlI proxy = new JlI(database, null, tableName, get_finder(clg));

            UHS[] result = proxy.I();

            return result;
        }

        public UdS[] u(string database, string basicTable, PUT<UdS, UdH[]> pks)
        {
            // Loads the type cache, then fills pks with each key's columns.
            g(true);

            Jbn fetcher = new Jbn(database, basicTable, this);

            UdS[] results = fetcher.D(pks);

            return results;
        }

        public UdH[] z(string database, string basicTable)
        {
            PUT<UdS, UdH[]> keys = new PUT<UdS, UdH[]>();
            u(database, basicTable, keys);

            Uxx<UdH> primaryKeys = new Uxx<UdH>();
            // All column groups are flattened into one array in the order keys.e() enumerates
            // them.
            foreach (UdH[] group in keys.e())
            {
                foreach (UdH pk in group)
                {
                    primaryKeys.Add(pk);
                }
            }

            UdH[] results = primaryKeys.x();
            return results;
        }

        public static bool IF(string schema)
        {
            // True for the two system schemas information_schema and pg_catalog, as matched by
            // PHE.c. Null or bV.yb-flagged names give false.
            bool result = !bV.yb(schema) && (PHE.c(schema, "information_schema") || PHE.c(schema, "pg_catalog"));
            return result;
        }

        private void ensure_message_handler()
        {
            if (provider_message_handler != null)
            {
                return;
            }

            provider_message_handler = new Jbk(this);
            // The handler is created once and handed to the proxy through b.
            provider_proxy.b(provider_message_handler);
        }

        private void drop_message_handler()
        {
            // The proxy is detached from the handler first; then F is called on the handler, and
            // the field is cleared so the next r builds a fresh one.
            provider_proxy.b((Jbf)null);
            if (provider_message_handler != null)
            {
                provider_message_handler.F();
            }

            provider_message_handler = null;
        }

        private JxR get_finder(int finder_id)
        {
            // The id matters only on the first call. Later calls return the same helper whatever
            // id they pass, until bP clears it.
            if (finder_connection == null)
            {
                // Service connection used for catalog lookups.
                JxR creator = new JxR(odbcConnection, connection_owner, finder_id);
                creator.n();
                finder_connection = creator;
            }

            return finder_connection;
        }

        public void bP()
        {
            if (finder_connection == null)
            {
                return;
            }

            // The helper's bh runs a full close; clearing the field lets the next get_finder start
            // a new helper.
            finder_connection.bh();
            finder_connection = null;
        }

        public bool Ib(bool fDesiredResult)
        {
            // The stored text is raised unless it is null or matches "OK" under bV.KL. Otherwise
            // the caller's value is passed through.
            if (Protocol_error_Information != null && !bV.KL(Protocol_error_Information, "OK"))
            {
                throw new Exception(Protocol_error_Information);
            }

            return fDesiredResult;
        }

        public void R(int msgSeverity, string msg)
        {
            // ignore notice
        }

        public void O(string text, int pid, string param)
        {
            // ignore notify
        }

        public void N(byte[] noti, bool _bin)
        {
        }

        public void A(int type, string reason)
        {
            try
            {
                // An earlier error text is kept. When the owner is an aP, JA is called on it, and
                // any failure there is logged at level 2.
                if (Protocol_error_Information == null)
                {
                    Protocol_error_Information = "Connection was forcibly closed";
                }
                if (connection_owner is aP)
                {
                    ((aP)connection_owner).JA();
                }
            }
            catch (Exception)
            {
                t("Connection Disconnected : " + Protocol_error_Information, 2);
            }
        }

        public void W(int count, string labelStr)
        {
        }

        public void C()
        {
        }

        public void y(byte[] briefData, string briefKey, string briefVal, string sqlText, bool[] enableDisable)
        {
        }

        public void U(string message)
        {
        }

        /// <summary>
        /// Returns a major version of the backend server
        /// </summary>
        public int br()
        {
            int result = server_major;
            return result;
        }

        /// <summary>
        /// Returns a minor version of the backend server
        /// </summary>
        public int bD()
        {
            int result = server_minor;
            return result;
        }

        public JlW bA()
        {
            if (field_formatter == null)
            {
                // Resolved once from Jln.s. When that gives null, a JlR is used.
                field_formatter = (JlW)Jln.s.Uq(Jln.dr.FieldFormatter);

                if (field_formatter == null)
                {
                    field_formatter = new JlR();
                }
            }

            JlW formatter = field_formatter;

            return formatter;
        }

        public string[] bX()
        {
            string[] result = _privileges;
            return result;
        }

        public string[] bn()
        {
            string[] result = _ignored_schema;
            return result;
        }

        public bool bC()
        {
            bool result = prepared_statement_cache_feature;
            return result;
        }

        public bool bZ()
        {
            bool result = true;
            return result;
        }

        public void Iu(UTl statement)
        {
            // Statements are checked only in readonly mode.
            if (!read_only)
            {
                return;
            }

            UWo kind = statement.p();
            // An Unknown kind is split with UTl.o, and each part of a known kind is checked in
            // turn. Parts that are still Unknown are skipped.
            if (kind == UWo.Unknown)
            {
                foreach (UTl part in UTl.o(statement.o()))
                {
                    if (part.p() != UWo.Unknown)
                    {
                        Iu(part);
                    }
                }
            }
            else if (kind == UWo.Insert
                || kind == UWo.Delete
                || kind == UWo.Update
                || kind == UWo.Call
                || kind == UWo.Exec)
            {
                // Any Insert, Delete, Update, Call or Exec kind is rejected, whether it is the
                // whole statement or one of its parts.
                throw new Exception("INSERT, UPDATE, DELETE, and stored procedure queries not allowed in Readonly mode.");
            }
        }

        public JlJ r(string provider_sql, string query_name, JxR executor, UdT callback_delegate, int fetch_size, bool flushRequest)
        {
            // The flush request is kept only when pipeline mode is on.
            JlJ command = new JlJ(provider_sql, query_name, this, callback_delegate, fetch_size, flushRequest && pipeline_mode_on);
            return command;
        }

        public JlJ f(string provider_sql, JxR executor, UdT callback_delegate, int fetch_size, bool flushRequest)
        {
            // Uses an empty query name.
            JlJ request = r(provider_sql, "", executor, callback_delegate, fetch_size, flushRequest);
            return request;
        }

        public bool Ub()
        {
            // True while type names are being cached or when metadata fetching is off.
            bool result = caching_object_name || !_fetch_result_set_metadata;
            return result;
        }

        public bool UL()
        {
            bool result = _bypass_session_customization;
            return result;
        }

        public string[] Il(string schemaOid)
        {
            // Returns null when nested schemas are off, when the oid is flagged by bV.yb, or when
            // it is not a plain digit string. Only digits reach the query text.
            if (!nested_schema_feature)
            {
                return null;
            }

            if (bV.yb(schemaOid))
            {
                return null;
            }

            if (!is_numeric_oid(schemaOid))
            {
                return null;
            }

            // The chain is walked from the given namespace up through nspparent, and the names are
            // returned outermost first. For example, oid 300 with parent 200, whose parent is 100,
            // gets levels 1, 2 and 3, and the result is {name of 100, name of 200, name of 300}.
            string query_text = string.Format("WITH RECURSIVE parent AS ( SELECT oid, nspparent, nspname, 1 AS level from pg_catalog.pg_namespace WHERE oid={0} UNION ALL  SELECT t.oid, t.nspparent, t.nspname, level+1 FROM parent INNER JOIN pg_catalog.pg_namespace t ON t.oid=parent.nspparent) SELECT nspname FROM parent ORDER BY level DESC", schemaOid);
            Uxx<string> names = new Uxx<string>();
            TE result = IX(query_text);
            while (result.JP())
            {
                names.Add((string)result.TT(0, 16));
            }

            // Returns null when the query yields no rows.
            if (names.dv() == 0)
            {
                return null;
            }

            return names.x();
        }

        public bool UI()
        {
            bool result = _strip_out_nulls;
            return result;
        }

        public bool Ue()
        {
            bool result = _cancel_pending_statement;
            return result;
        }

        public JWx Uf()
        {
            string kerberosKDC = jdbcConnection.yq("KerberosKDC");
            string kdchost = "";
            int kdcport = 88;
            if (!bV.yb(kerberosKDC))
            {
                string[] kdc = PHE.x(kerberosKDC, ":");
                // When PHE.x gives exactly two parts, the trimmed first part is the KDC host and
                // the second is parsed as the port; int.Parse raises on a non-numeric port.
                // Otherwise the whole text is the host, and the port comes from KerberosKDCPort
                // with 88 passed to bV.u.
                if (kdc.Length == 2)
                {
                    kdchost = kdc[0].Trim();
                    kdcport = int.Parse(kdc[1].Trim());
                }
                else
                {
                    kdchost = kerberosKDC;
                    kdcport = bV.u(jdbcConnection.yq("KerberosKDCPort"), 88);
                }
            }

            string realm = jdbcConnection.yq("KerberosRealm");
            string kerberosspn = jdbcConnection.yq("kerberosspn");
            string kerberoskeytabfile = jdbcConnection.yq("kerberoskeytabfile");
            bool kerberosUseTCP = bV.KK(jdbcConnection.yq("KerberosUseTCP"), false);
            string kerberosTicketCache = jdbcConnection.yq("KerberosTicketCache");
            string serviceKDC = jdbcConnection.yq("KerberosServiceKDC");
            string serviceKDCHost = "";
            int serviceKDCPort = 88;
            if (!bV.yb(serviceKDC))
            {
                // The service KDC value is handled the same way, with its port fallback read from
                // KerberosServiceKDCPort.
                string[] kdc = PHE.x(serviceKDC, ":");
                if (kdc.Length == 2)
                {
                    serviceKDCHost = kdc[0].Trim();
                    serviceKDCPort = int.Parse(kdc[1].Trim());
                }
                else
                {
                    serviceKDCHost = serviceKDC;
                    serviceKDCPort = bV.u(jdbcConnection.yq("KerberosServiceKDCPort"), 88);
                }
            }
            string serviceRealm = jdbcConnection.yq("KerberosServiceRealm");

            // The user name, password and host come from the settings that were read. The ticket
            // cache, service host and service realm are added only when present.
            JTG client = new JTG(kdcport, kdchost, realm, userName,
                    kerberosspn, passWord, kerberoskeytabfile, kerberosUseTCP, host);
            if (!bV.yb(kerberosTicketCache))
            {
                client.o(kerberosTicketCache);
            }

            if (!bV.yb(serviceKDCHost))
            {
                client.c(serviceKDCHost);
            }
            if (!bV.yb(serviceRealm))
            {
                client.V(serviceRealm);
            }

            string intermediateRealms = jdbcConnection.yq("IntermediateRealms");
            string intermediateKDCHosts = jdbcConnection.yq("IntermediateKDCHosts");
            string intermediateKDCPorts = jdbcConnection.yq("IntermediateKDCPorts");
            if (!bV.yb(intermediateRealms))
            {
                string[] realms = bV.Ue(intermediateRealms, true, ",");
                string[] kdcs = bV.Ue(intermediateKDCHosts, true, ",");
                string[] ports = null;
                if (!bV.yb(intermediateKDCPorts))
                {
                    ports = bV.Ue(intermediateKDCPorts, true, ",");
                }

                // Realms and KDC hosts are paired by index, and realms without a host are skipped.
                // For example, realms {A,B,C}, hosts {k1,k2} and ports {p1} give A with k1 and p1,
                // and B with k2 and port text "88"; C is skipped.
                for (int i = 0; i < realms.Length; i++)
                {
                    if (i >= kdcs.Length)
                        continue;
                    string realm_text = realms[i];
                    string kdc_text = kdcs[i];
                    string port_text = ports == null || i >= ports.Length ? "88" : ports[i];
                    client.s(realm_text, kdc_text, bV.u(port_text, 88));
                }
            }

            // The service port is applied last, and the result is given the connection's settings
            // through D.
            client.D(serviceKDCPort);
            JWx result = new JWx(client);
            result.D(jdbcConnection);
            return result;
        }
    }
}
