/*
 * Builds and caches database contexts for named providers, picking the concrete context type from
 * the provider name. GetOrCreateFactory derives a cache key from the provider name and options,
 * then under a lock on the cache either returns the stored context or builds one through
 * CreateFactory, calls vJ on it and stores it. CreateConnectionFactory starts from an existing
 * DbConnection instead: it reads the connection string and the connection's .NET type, maps the
 * type to a provider name, records both in the options and calls CreateFactory directly, so its
 * result is not cached. DisposeAll takes the same lock, calls vG on every cached context and
 * empties the cache.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.Common;

namespace GoogleDrive.Metadata
{
    //Factory for the dataContext class
    internal class DataContextFactory {
        // Shared configuration information is owned by the caller
        protected internal CaO context;
        // The instances of the RealDb data context
        private NameValueMap<string, DatabaseContext> contexts = new NameValueMap<string, DatabaseContext>();

        /// <summary>
        /// This settings object is handed to every ConnectionSettingsProvider this factory builds,
        /// which uses it for logging, and is read directly for the user connection id.
        /// </summary>
        public DataContextFactory(CaO settings) {
            context = settings;
        }

        /// <summary>
        /// Holding the lock across CreateFactory means two callers with the same key never both
        /// build a context, but one slow construction blocks every other caller, DisposeAll
        /// included.
        /// </summary>
        public DatabaseContext GetOrCreateFactory(string providerName, jXO options) {
            DatabaseContext result;
            lock (this.contexts) {
                // Create a new context pool entry if it was not found
                string key = GetModelKey(providerName, options);
                if (this.contexts.ContainsKey(key)) {
                    // Found a previously allocated data context for the data model
                    result = this.contexts.u(key);
                }
                else {
                    DatabaseContext created = this.CreateFactory(providerName, options);
                    // vJ runs once, only on a freshly created context and before it is published
                    // in the cache; contexts served from the cache are not passed through it
                    // again.
                    created.vJ();
                    this.contexts.D(key, created);
                    result = created;
                }
            }

            return result;
        }

        /// <summary>
        /// Provider tests run in a fixed order and the first match wins, so the broad
        /// "System.Data.CData." prefix test only sees names every earlier test rejected, e.g. a
        /// name accepted by the Snowflake check gets CwC rather than COX; a name matching nothing
        /// ends at CNj.
        /// </summary>
        public virtual DatabaseContext CreateFactory(string providerName, jXO options) {
            DatabaseContext created;
            // Specific implementation is based on a provider names. This is matching the short name added.
            // This name is known at design of driver - and hopefully matches at runtime
            CaO settings = new ConnectionSettingsProvider(options, this.context);
            DatabaseContext result;
            if (CNf.o(providerName)) {
                created = new CNf(settings);
            }
            else if (CwY.b(providerName)) {
                // For this provider the option is written into the caller's options map when
                // absent, so the map passed in is modified, and the settings provider is rebuilt
                // over the updated map.
                if (!options.ContainsKey("storesuppercaseidentifiers")) {
                    options.ne("storesuppercaseidentifiers", "true");
                    settings = new ConnectionSettingsProvider(options, this.context);
                }
                created = new CwY(settings, providerName);
            }
            else if (CNq.N(providerName)) {
                created = new CNq(settings);
            }
            else if (CwL.W(providerName)) {
                created = new CwL(settings);
            }
            else if (Cav.V(providerName)) {
                created = new Cav(settings);
            }
            else if (CNk.T(providerName)) {
                created = new CNk(settings);
            }
            else if (COR.x(providerName)) {
                created = new COR(settings);
            }
            else if (Cwb.m(providerName)) {
                created = new Cwb(settings);
            }
            else if (CwI.q(providerName)) {
                created = new CwI(settings);
            }
            else if (CNa.j(providerName)) {
                created = new CNa(settings);
            }
            else if (Cwq.q(providerName)) {
                created = new Cwq(settings);
            }
            else if (CwO.K(providerName)) {
                created = new CwO(settings);
            }
            else if (CfE.o(providerName)) {
                created = new CfE(settings);
            }
            else if (ConnectionStringUtil.Mw(providerName, "System.Data.CData.Snowflake")) {
                created = new CwC(settings);
            }
            else if (CNu.A(providerName)) {
                created = new CNu(settings);
            }
            else if (Cwd.i(providerName)) {
                created = new Cwd(settings);
            }
            else if (COz.u(providerName)) {
                created = new COz(settings);
            }
            else if (Cwk.BU(providerName)) {
                created = new Cwk(settings);
            }
            else if (CNg.x(providerName)) {
                created = new CNg(settings);
            }
            else if (CNd.q(providerName)) {
                created = new CNd(settings);
            }
            else if (providerName.StartsWith("System.Data.CData.")) {
                created = new COX(settings);
            }
            else if (CNN.K(providerName)) {
                // Unlike the other branches, this context comes from the static CNN.o rather than
                // a constructor.
                created = CNN.o(settings);
            }
            else {
                // Fallback for any provider name that no earlier test accepted.
                created = new CNj(settings);
            }

            result = created;
            return result;
        }

        // Specific implementation based on a DbConnection instance. 
        public virtual DatabaseConnection CreateConnectionFactory(DbConnection connection, jXO options) {
            string connectionString = null;
            string connectionType = null;
            // The user connection id only tags log lines here and is later stored in the options;
            // an empty setting is normalised to "", so log prefixes then read "[|Q-Id]".
            string userConnectionId = context.GetSetting("_userconnection");
            if (ConnectionStringUtil.BU(userConnectionId)) {
                userConnectionId = "";
                if (context.GetLogger() != null) {
                    context.GetLogger().ww(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] RealDbDataContextFactory", "Retrieving the userConnectionId is failed. ConnectionType:" + connectionType, "INFO", "Connec");
                }
            }

            // If reading the connection string throws, the failure is logged and any value not yet
            // read stays null, which the checks below turn into a null result.
            try {
                connectionString = connection.ConnectionString;
                connectionType = connection.GetType().FullName;
            }
            catch (Exception) {
                if (context.GetLogger() != null) {
                    context.GetLogger().ww(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] RealDbDataContextFactory", "Creating the RealDb data context is failed.", "INFO", "Connec");
                }
            }

            DatabaseConnection result;
            // Each failure checked in this method is reported by returning null rather than
            // throwing, so callers must test the result.
            if (ConnectionStringUtil.BU(connectionString)) {
                if (context.GetLogger() != null) {
                    context.GetLogger().ww(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] RealDbDataContextFactory", "The connection string is null or empty.", "INFO", "Connec");
                }
                result = null;
                return result;
            }

            if (ConnectionStringUtil.BU(connectionType)) {
                if (context.GetLogger() != null) {
                    context.GetLogger().ww(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] RealDbDataContextFactory", "The providerName is not found. Connection Type: " + connectionType, "INFO", "Connec");
                }
                result = null;
                return result;
            }

            // Map the connection type to the provider name
            options.ne("connectionstring", connectionString);
            // By this point the options already carry the connection string, even if the lookup
            // below fails and null is returned.
            string providerName = null;
            // The table is read as pairs, type name at an even index and provider name at the
            // next; the scan stops at the first matching pair, so an earlier pair shadows any
            // later pair with the same type.
            for (int index = 0; index < providerNamesByConnectionType.Length; index += 2) {
                if (ConnectionStringUtil.cz(connectionType, providerNamesByConnectionType[index])) {
                    providerName = providerNamesByConnectionType[index + 1];
                    break;
                }
            }
            // Unknown types fall back to their namespace, the text before the last dot, e.g.
            // "My.Data.FooConnection" gives "My.Data"; a type name with no dot, or with only a
            // leading one, leaves the name empty and the method returns null.
            if (ConnectionStringUtil.BU(providerName)) {
                int lastDot = connectionType.LastIndexOf(".");
                if (lastDot > 0) {
                    providerName = connectionType.Substring(0, lastDot);
                }
            }
            if (ConnectionStringUtil.BU(providerName)) {
                if (context.GetLogger() != null) {
                    context.GetLogger().ww(2, "[" + userConnectionId + "|Q-Id]\t[INFO|Connec] RealDbDataContextFactory", "Retrieving the ProviderName is failed. ConnectionType:" + connectionType, "INFO", "Connec");
                }
                result = null;
                return result;
            }

            // In this case, providerName and connectionId are constructed from .NET type of connection instance.
            options.ne("userconnectionid", userConnectionId);
            options.ne("providername", providerName);

            // The options handed to CreateFactory now also carry connectionstring,
            // userconnectionid and providername, which the new context can read through its
            // settings provider.
            result = this.CreateFactory(providerName, options);
            return result;
        }

        /// <summary>
        /// An exception from vG is swallowed per entry so one failing context does not stop the
        /// rest, and the cache is cleared afterwards in every case.
        /// </summary>
        public void DisposeAll() {
            lock (this.contexts) {
                KeyCursor cursor = this.contexts.i();
                while (cursor.Oc()) {
                    string key = (string)cursor.Oe();
                    DatabaseConnection connection = this.contexts.u(key);
                    try {
                        connection.vG();
                    }
                    catch (Exception) { }
                }

                this.contexts.Clear();
            }
        }

        // Get the unique key for a data model
        private static string GetModelKey(string providerName, jXO options) {
            // The text is the provider name, a semicolon, then name='value'; for every option in
            // the order ConnectionStringUtil.ny returns; for provider P with options a=1 then b=2
            // it is P;a='1';b='2'; before ConnectionStringUtil.ha produces the key.
            CharBuffer key = new CharBuffer();
            if (!ConnectionStringUtil.BU(providerName)) {
                key.da(providerName);
            }

            CharBuffer optionText = new CharBuffer();
            if (options != null) {
                ChangeList<string> names = new ChangeList<string>();
                KeyCursor cursor = options.E();
                while (cursor.Oc()) {
                    names.Add((string)cursor.Oe());
                }

                string[] sortedNames = ConnectionStringUtil.ny(names.fy());
                foreach (string name in sortedNames) {
                    optionText.da(name).da("='").da((string)options.da(name)).da("';");
                }
            }

            // The separator is added only when both parts exist, e.g. no provider name with option
            // a=1 gives a='1'; with no leading semicolon, and no options gives just the provider
            // name.
            if (optionText.T() > 0) {
                if (key.T() > 0) {
                    key.da(";");
                }
                key.da(optionText.ToString());
            }

            string result = ConnectionStringUtil.ha(key.ToString());
            return result;
        }

        /// <summary>
        /// Pairs of connection type full name and provider name, scanned by
        /// CreateConnectionFactory; the final pair maps its type to the full type name rather than
        /// to the namespace.
        /// </summary>
        private static readonly string[] providerNamesByConnectionType = new string[]{
            "System.Data.SqlClient.SqlConnection", "System.Data.SqlClient"
            , "Microsoft.Data.SqlClient.SqlConnection", "Microsoft.Data.SqlClient"
            , "Oracle.DataAccess.Client.OracleConnection", "Oracle.DataAccess.Client"
            , "System.Data.OracleClient.OracleConnection", "System.Data.OracleClient"
            , "Oracle.DataAccess.Client.OracleConnection", "Oracle.DataAccess.Client"
            , "Oracle.ManagedDataAccess.Client.OracleConnection", "Oracle.ManagedDataAccess.Client"
            , "System.Data.SQLite.SQLiteConnection", "System.Data.SQLite"
            , "System.Data.CData.MySQL.MySQLConnection", "System.Data.CData.MySQL"
            , "System.Data.CData.MariaDB.MariaDBConnection", "System.Data.CData.MariaDB"
            , "System.Data.CData.SingleStore.SingleStoreConnection", "System.Data.CData.SingleStore"
            , "System.Data.CData.PostgreSQL.PostgreSQLConnection", "System.Data.CData.PostgreSQL"
            , "System.Data.CData.Redshift.RedshiftConnection", "System.Data.CData.Redshift"
            , "IBM.Data.DB2.DB2Connection", "IBM.Data.DB2"
            , "System.Data.CData.DB2.DB2Connection", "System.Data.CData.DB2"
            , "Vertica.Data.VerticaClient.VerticaConnection", "Vertica.Data.VerticaClient"
            , "Sap.Data.SQLAnywhere.SAConnection", "Sap.Data.SQLAnywhere"
            , "Community.CsharpSqlite.SQLiteClient.SqliteConnection", "Community.CsharpSqlite.SQLiteClient.SqliteConnection"
        };
    }
}
