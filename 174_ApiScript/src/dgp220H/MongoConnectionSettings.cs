using System;

namespace dgp220H
{
    //
    // Represents the parsed connection string settings.
    //
    internal sealed class MongoConnectionSettings
    {
        private MongoConnectionSettings() { }

        //
        // Parse valid connection string and return the connection settings.
        //
        internal static MongoConnectionSettings Parse(ba properties)
        {
            MongoConnectionSettings settings = new MongoConnectionSettings();

            
            #region Conn
            
            settings.Server = properties.si("server");
            try { settings.Port = yh.oV(properties.si("port"), 27017); } catch (Exception ex) { /* Do nothing. */ }
            
            try { settings.Timeout = yh.oV(properties.si("Timeout"), 30); } catch (Exception ex) { /* Do nothing. */ }
            
            try { settings.UseSsl = yh.or(properties.si("UseSSL"), lra.d.T(XFi.UseSSL)); } catch (Exception ex) { /* Do nothing. */ }
            try
            {
                settings.SslClientCertType = yh.Fg(properties.si("SSLClientCertType"));
                
            }
            catch (Exception ex) { /* Do nothing. */ }
            settings.SslClientCert = properties.si("SSLClientCert");
            settings.SslClientCertPassword = properties.si("SSLClientCertPassword");
            settings.SslClientCertSubject = properties.si("SSLClientCertSubject");

            settings.KerberosKdc = yh.oL(properties.si("KerberosKDC"), "");
            settings.KerberosRealm = yh.oL(properties.si("KerberosRealm"), "");
            settings.KerberosSpn = yh.oL(properties.si("kerberosspn"), "");
            settings.SslServerCert = properties.si("SSLServerCert");
            if (!yh.bD(settings.KerberosRealm) && yh.bD(settings.KerberosSpn) && !yh.o(settings.Server, lNj.E, true))
            {
                settings.KerberosSpn = yh.gm("mongodb/{0}@{1}", settings.Server, settings.KerberosRealm);
            }

            settings.FirewallServer = properties.si("FirewallServer");
            try { settings.FirewallPort = yh.oV(properties.si("FirewallPort"), -1); } catch (Exception ex) { /* Do nothing. */ }
            settings.FirewallUser = properties.si("FirewallUser");
            settings.FirewallPassword = properties.si("FirewallPassword");
            settings.FirewallType = properties.si("FirewallType");
            
            settings.User = properties.si("user");
            settings.Password = properties.si("password");

            try { settings.PageSize = yh.oV(properties.si("PageSize"), 4096); } catch (Exception ex) { /* Do nothing. */ }
            
            settings.Logfile = properties.si("Logfile");
            try { settings.Verbosity = yh.oV(properties.si("Verbosity"), 0); } catch (Exception ex) { /* Do nothing. */ }
            
            settings.MaxLogFileSize = properties.si("maxlogfilesize");

            settings.AuthDatabase = properties.si("authdatabase");

            settings.AlternateDatabase = properties.si("");
            settings.Database = properties.si("database");

            try { settings.SlaveOk = yh.or(properties.si("slaveok"), false); } catch (Exception ex) { /* Do nothing. */ }
            try { settings.NoCursorTimeout = yh.or(properties.si("NoCursorTimeout"), false); } catch (Exception ex) { /* Do nothing. */ }
            settings.ReadPreference = properties.si("readpreference");

            try { settings.StrictMode = yh.or(properties.si("strictmode"), true); } catch (Exception ex) { /* Do nothing. */ }
            try { settings.GenerateId = yh.or(properties.si("generateid"), false); } catch (Exception ex) { /* Do nothing. */ }
            try { settings.FlattenObjects = yh.or(properties.si("FlattenObjects"), false); } catch (Exception ex) { /* Do nothing. */ }
            settings.FlattenArrays = yh.oL(properties.si("FlattenArrays"), "0");
            settings.PeriodsSeparator = yh.oL(properties.si("PeriodsSeparator"), ".");
            try { settings.ContinueOnError = yh.or(properties.si("continueonerror"), true); } catch (Exception ex) { /* Do nothing. */ }
            try { settings.SingleRemove = yh.or(properties.si("singleremove"), false); } catch (Exception ex) { /* Do nothing. */ }
            try { settings.MultiUpdate = yh.or(properties.si("multiupdate"), true); } catch (Exception ex) { /* Do nothing. */ }
            try { settings.Upsert = yh.or(properties.si("upsert"), false); } catch (Exception ex) { /* Do nothing. */ }
            try { settings.RowScanDepth = yh.oV(properties.si("RowScanDepth"), 100); } catch (Exception ex) { /* Do nothing. */ }
            try { settings.ColumnSizeDetect = yh.or(properties.si("ColumnSizeDetect"), settings.RowScanDepth == -1); } catch (Exception ex) { /* Do nothing. */ }
            string typeDetectionScheme = properties.si("TypeDetectionScheme");
            settings.TypeDetection = lge.j(typeDetectionScheme, settings.RowScanDepth);
            try { settings.UseCount = yh.or(properties.si("UseCount"), true); } catch (Exception ex) { /* Do nothing. */ }

            try { settings.UseFindApi = yh.or(properties.si("UseFindAPI"), false); } catch (Exception ex) { /* Do nothing. */ }
            if (!settings.UseFindApi)
            {
                if (yh.x(settings.Server, "mongodb.net", true) || yh.x(settings.Server, "cosmosdb.azure.com", true) || yh.x(settings.Server, "amazonaws.com", true) || yh.x(settings.Server, "mongo.cosmos.azure.com", true))
                {
                    settings.UseFindApi = true;
                }
            }

            if (yh.oC("EXPLICIT", properties.si("ObjectIDFormat")))
            {
                settings.ObjectIdFormat = lNK.d;
            }

            if (yh.oC("Standard", properties.si("LegacyGuidRepresentation")))
            {
                settings.GuidRepresentation = lNZ.D;
            }
            else if (yh.oC("CSharpLegacy", properties.si("LegacyGuidRepresentation")))
            {
                settings.GuidRepresentation = lNZ.H;
            }
            else if (yh.oC("JavaLegacy", properties.si("LegacyGuidRepresentation")))
            {
                settings.GuidRepresentation = lNZ.K;
            }
            else if (yh.oC("PythonLegacy", properties.si("LegacyGuidRepresentation")))
            {
                settings.GuidRepresentation = lNZ.E;
            }

            try { settings.SerializeDateTimeAsUnixTimestamp = yh.or(properties.si("serializedatetimeasunixts"), false); } catch (Exception ex) { /* Do nothing. */ }
            lmi.diz = settings.Timeout * 1000;
			settings.AttrNameDelimiter = yh.oL(properties.si("AttrNameDelimiter"), "_");
            try { settings.AllowDiskUse = yh.or(properties.si("AllowDiskUse"), false); } catch (Exception ex) { /* Do nothing. */ }
            settings.DataModel = yh.oL(properties.si("DataModel"), "Document");
            settings.GenerateSchemaFiles = yh.oL(properties.si("GenerateSchemaFiles"), "Never");
            try { settings.ConvertDateTimeToGmt = yh.or(properties.si("convertdatetimetogmt"), false); } catch (jq ex) { /* Do nothing. */ }

            try
            {
                settings.UseSsh = yh.or(properties.si("UseSSH"), false);
                settings.SshAuthMode = properties.si("SSHAuthMode");
                settings.SshUser = properties.si("SSHUser");
                settings.SshPassword = properties.si("SSHPassword");
                settings.SshServer = properties.si("SSHServer");
                settings.SshPort = yh.oV(properties.si("SSHPort"), 22);
                settings.SshServerFingerprint = properties.si("SSHServerFingerPrint");
                settings.SshClientCert = properties.si("SSHClientCert");
                settings.SshClientCertType = yh.Fg(properties.si("SSHClientCertType"));
                settings.SshClientCertSubject = properties.si("SSHClientCertSubject");
                settings.SshClientCertPassword = properties.si("SSHClientCertPassword");
            }
            catch (jq ex) { /* Do nothing. */ }

            if (yh.oC("RawValue", properties.si("writescheme")))
            {
                settings.WriteScheme = lNF.E;
            }

            if (yh.oC("Merge", properties.si("updatescheme")))
            {
                settings.UpdateScheme = lNc.E;
            }

            if (properties.si("ReplicaSet") != null && properties.si("ReplicaSet").Length > 0)
            {
                settings.UseReplicaSet = true;
            }

            try
            {
                settings.WriteConcern = yh.oV(properties.si("WRITECONCERN"), 0);
                settings.WriteConcernJournaled = yh.or(properties.si("WriteConcernJournaled"), true);
                settings.WriteConcernTimeout = yh.oV(properties.si("WriteConcernTimeout"), 0);
            }
            catch (jq ex) { /* Do nothing. */ }

            #endregion Conn

            #region Stream

            if (properties is gZ)
            {
                settings.DateTimeFormatter = new aXs(((gZ)properties).Oi());
            }
            else
            {
                Fc format = Fc.b.v();
                if(!yh.bD(properties.si("DateTimeStringFormat")))
                {
                    format.XX(properties.si("DateTimeStringFormat"));
                }

                settings.DateTimeFormatter = new aXs(format);
            }
            
            #endregion Stream
        return settings;
        }

        #region Connection properties
        //
        // ---------------------------
        // Connection String Properties
        // ---------------------------
        //
        //
		// Server used to connect, a host name or IP address.
		//
        public String Server;
		//
		// Type of the SSL client certificate store.
		//
        internal int SslClientCertType;
		//
		// The SSL client certificate.
		//
        internal String SslClientCert;
		//
		// The password for the SSL client certificate.
		//
        internal String SslClientCertPassword;
		//
		// The subject of the SSL client certificate.
		//
        internal String SslClientCertSubject;
		//
		// The certificate to accept from the server.
		//
        internal String SslServerCert;
		//
		// Firewall server.
		//
        public String FirewallServer;
		//
		// Firewall port.
		//
        public int FirewallPort;
		//
		// Firewall user.
		//
        public String FirewallUser;
		//
		// Firewall password.
		//
        public String FirewallPassword;
		//
		// Firewall type.
		//
        public String FirewallType;
		//
		// The user to establish the connection.
		//
        public String User;
		//
		// The password of the user.
		//
        public String Password;
        public String AlternateDatabase;
		//
		// The authentication database.
		//
        public String AuthDatabase;
		//
		// The Kerberos KDC.
		//
        public String KerberosKdc;
		//
		// The Kerberos realm.
		//
        public String KerberosRealm;
		//
		// The Kerberos service principal name.
		//
        public String KerberosSpn;
		//
		// The database to connect to.
		//
        public String Database;
		//
		// The read preference.
		//
        public String ReadPreference;
		//
		// The type detection scheme.
		//
        public lge TypeDetection;
        #endregion Connection properties

		#region Logging
		//
		// The log file.
		//
        public String Logfile;
		//
		// The maximum log file size.
		//
        public String MaxLogFileSize;
        #endregion Logging

		#region SSH
        public bool UseSsh;
        public String SshAuthMode;
        public String SshServer;
        public int SshPort;
        public String SshUser;
        public String SshPassword;
        public String SshServerFingerprint;
        public int SshClientCertType;
        public String SshClientCert;
        public String SshClientCertPassword;
        public String SshClientCertSubject;
        #endregion SSH

		#region MongoDB Specific
		//
		// ---------------------------
		// Mongodb Specific
		// ---------------------------
		//
		
		//
		// Default port
		//
        public int Port = 27017;
		//
		// Determines if SSL is enabled
		//
        public bool UseSsl = false;
		//
		// The timeout in seconds.
		//
        public int Timeout = 30;
		//
		// Determines if queries may be sent to secondaries.
		//
        public bool SlaveOk = false;
		//
		// Determines if cursors should not time out.
		//
        public bool NoCursorTimeout = false;
        public bool StrictMode = true;
		//
		// Determines if an _id is generated on insert.
		//
        public bool GenerateId = false;
		//
		// Determines if objects are flattened into columns.
		//
        public bool FlattenObjects = false;
		//
		// The number of array elements to flatten into columns.
		//
        public String FlattenArrays = "-1";
		//
        // The separator between keys.  the default is '.'
		//
        public String PeriodsSeparator = ".";
		//
		// Determines if bulk operations continue after an error.
		//
        public bool ContinueOnError = true;
		//
		// Determines if a delete removes a single document only.
		//
        public bool SingleRemove = false;
		//
		// Determines if an update changes multiple documents.
		//
        public bool MultiUpdate = false;
		//
		// Determines if an update inserts a document when none matches.
		//
        public bool Upsert = false;
		//
		// Enables or disables column size detection.
		//
        public bool ColumnSizeDetect = false;
		//
		// The delimiter used in attribute names.
		//
        public String AttrNameDelimiter = "_";
		//
		// The number of rows scanned to detect columns.
		//
        public int RowScanDepth = 100;
        #endregion MongoDB

        #region Misc properties
		//
		// The server version.
		//
        public lbe ServerVersion = lbe.G;
		//
		// The page size.
		//
        public int PageSize = 4096;
		//
		// The logging verbosity.
		//
        public int Verbosity = 0;
		//
		// A Boolean that determines whether you use count for row count.
		//
        public bool UseCount = true;
		//
		// Determines if the find API is used.
		//
        public bool UseFindApi = false;
		//
		// Determines if the server may use disk for large operations.
		//
        public bool AllowDiskUse = false;
		//
		// The data model.
		//
        public String DataModel = "Document";
		//
		// When schema files are generated.
		//
        public String GenerateSchemaFiles = "Never";
		//
		// Determines if datetime values are serialized as Unix timestamps.
		//
        public bool SerializeDateTimeAsUnixTimestamp = false;
		//
		// Sets the format of object ids.
		//
        public lNK ObjectIdFormat;
		//
		// Used to indicate if datetime values should be converted to GMT.
		//
        public bool ConvertDateTimeToGmt = false;
		//
		// The representation of GUID values.
		//
        public lNZ GuidRepresentation = lNZ.D;
        public bool IsEnabled = true;
		//
		// The write scheme.
		//
        public lNF WriteScheme = lNF.D;
		//
		// The update scheme.
		//
        public lNc UpdateScheme;
		//
		// Determines if a replica set is used.
		//
        public bool UseReplicaSet = false;

        /// <summary>
		/// Get/set the write concern level for writes - how many nodes must acknowledge the writes.
		/// </summary>
        public int WriteConcern = 0;
		//
		// Determines if the write concern should wait for a write operation to be journaled.
		//
        public bool WriteConcernJournaled = true;
		//
		// Determines the time in milliseconds that the driver should wait on a write command before
		// returning a timeout result.
		//
        public int WriteConcernTimeout = 0;
        public lNP ExecutionMode = lNP.D;

		//
		// Formats datetime values.
		//
        public aXs DateTimeFormatter = new aXs(Fc.b);
        #endregion Misc properties
    }
}
