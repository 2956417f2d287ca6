/*
 * Holds the settings of one named database connection (provider, connection string,
 * insert/update/delete permission flags and a persist string) and stores each one as a ".rdc" file
 * in the ExcelAdapter.CONNECTION_PATH folder, with the file named after the connection.
 * SaveConnection turns an instance into a Hashtable of text values, encrypts the provider's listed
 * connection-string properties, and writes it with Log.SaveConfig. LoadConnection reads that
 * Hashtable back through Log.ReadConfig, decrypts the same properties and rebuilds the instance,
 * taking the name from the file name. GetConnectionConfigurationList loads every ".rdc" file in
 * the folder. ConnectionExists, MakeConnectionName and DeleteConnection also treat a ".db" file
 * with the same name as part of that connection. Both crypt directions need the adapter that
 * ADODataAdapter.GetProvider returns for the provider name; without it the connection string
 * becomes empty.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using SecureStorage;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Data.Common;

namespace SelneVio
{
    public class ConnectionConfiguration : ICloneable
    {
        #region Private Members

        /// <summary>
        /// These constants are the Hashtable keys that SaveConnection writes and LoadConnection
        /// reads, so changing any value would leave existing ".rdc" files without that setting on
        /// load, and the matching field would fall back to its default.
        /// </summary>
        private const String PROVIDER_NAME = "PROVIDER_NAME";
        private const String CONNECTION_STRING = "CONNECTIONSTRING";
        private const String ALLOW_INSERT = "ALLOW_INSERT";
        private const String ALLOW_UPDATE = "ALLOW_UPDATE";
        private const String ALLOW_DELETE = "ALLOW_DELETE";
        private const String PERSIST_HASHTABLE = "PERSIST_HASHTABLE";

        #endregion
        #region Properties

        public string ProviderName
        {
            get { return _providerName; }
            set { _providerName = value; }
        }

        public string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }

        public string ConnectionName
        {
            get { return _connectionName; }
            set { _connectionName = value; }
        }

        public bool AllowInsert
        {
            get { return _allowInsert; }
            set { _allowInsert = value; }
        }

        public bool AllowDelete
        {
            get { return _allowDelete; }
            set { _allowDelete = value; }
        }

        public bool AllowUpdate
        {
            get { return _allowUpdate; }
            set { _allowUpdate = value; }
        }
        
        public string PersistString
        {
            get { return _persistString; }
            set { _persistString = value; }
        }
        
        #endregion
        #region Data Members
        /// <summary>
        /// Field defaults apply only through property setters; the single constructor overwrites
        /// all of them, and LoadConnection passes null for the persist string when the file has no
        /// PERSIST_HASHTABLE entry.
        /// </summary>
        private String _connectionName = String.Empty;
        private String _providerName = String.Empty;
        private String _connectionString = String.Empty;
        private String _persistString = String.Empty;
        private Boolean _allowInsert = false;
        private Boolean _allowDelete = false;
        private Boolean _allowUpdate = false;
        #endregion

        #region Constructors

        /// <summary>
        /// Create a new Connection Configuration
        /// </summary>
        public ConnectionConfiguration(String connectionName, String providerName, String connectionString, Boolean allowInsert, Boolean allowDelete, Boolean allowUpdate, String persistString)
        {
            this.ProviderName = providerName;
            this.ConnectionString = connectionString;
            this.ConnectionName = connectionName;
            this.AllowDelete = allowDelete;
            this.AllowInsert = allowInsert; 
            this.AllowUpdate = allowUpdate;
            this.PersistString = persistString;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Builds a new instance from the current property values; because strings are immutable,
        /// the copy shares nothing that either object can change.
        /// </summary>
        public object Clone()
        {
            return new ConnectionConfiguration(this.ConnectionName, this.ProviderName, this.ConnectionString, this.AllowInsert, this.AllowDelete, this.AllowUpdate,this.PersistString);
        }

        /// <summary>
        /// Get a list of the saved connection configurations
        /// </summary>
        public static List<ConnectionConfiguration> GetConnectionConfigurationList()
        {
            List<ConnectionConfiguration> list = new List<ConnectionConfiguration>();
            // A missing folder is logged and yields an empty list rather than an exception, so
            // callers can always iterate the result.
            if (!Directory.Exists(ExcelAdapter.CONNECTION_PATH))
            {
                Log.Error("ConnectionConfiguration.GetConnectionConfigurationList  CONNECTION_PATH does not exist.");
                return list;
            }

            String[] files = Directory.GetFiles(ExcelAdapter.CONNECTION_PATH);

            if (files == null)
            {
                Log.Error("ConnectionConfiguration.GetConnectionConfigurationList  CONNECTION_PATH is empty.");
                return list;
            }

            foreach (String file in files)
            {
                String path = Path.Combine(ExcelAdapter.CONNECTION_PATH, file);
                // The extension test ignores case by upper-casing both sides, so "Sales.RDC" and
                // "sales.rdc" are both loaded, while any other file in the folder is passed over.
                if (File.Exists(path) 
                && ".rdc".ToUpper().Equals(Path.GetExtension(path).ToUpper()))
                {
                    // Any exception while loading one file, such as an ALLOW_ flag that
                    // Convert.ToBoolean cannot parse, is swallowed so that file is skipped and the
                    // rest are still listed; null results from a missing provider name are also
                    // left out.
                    try
                    {
                        ConnectionConfiguration ConnConfig = LoadConnection(path);              
                        if (ConnConfig != null) list.Add(ConnConfig);
                    }
                    catch { }
                }
                
            }

            return list;
        }

        
        /// <summary>
        /// Load the connection given by a path
        /// </summary>
        /// <param name="path"></param>
        public static ConnectionConfiguration LoadConnection(String path)
        {
            ConnectionConfiguration conConfig = null;
            if (String.IsNullOrEmpty(path)) return conConfig;

            // Returns the saved key/value pairs; any key that is absent keeps the default set just
            // below, so an older file without the flag entries loads with all three permissions
            // false.
            Hashtable htConnConfig = Log.ReadConfig(path);

            String prvName = String.Empty;
            String conString = String.Empty;
            Boolean allowUpdate = false;
            Boolean allowInsert = false;
            Boolean allowDelete = false;
            String persistString = null;

            if (htConnConfig.ContainsKey(PROVIDER_NAME))
            {
                prvName = htConnConfig[PROVIDER_NAME] as String;
            }
            if (htConnConfig.ContainsKey(CONNECTION_STRING))
            {
                conString = htConnConfig[CONNECTION_STRING] as String;
            }
            if(htConnConfig.ContainsKey(ALLOW_INSERT))
            {
                // SaveConnection stores the flags as bool.ToString() text ("True"/"False"), which
                // Convert.ToBoolean parses back without regard to case.
                allowInsert = Convert.ToBoolean(htConnConfig[ALLOW_INSERT]);
            }
            if (htConnConfig.ContainsKey(ALLOW_UPDATE))
            {
                allowUpdate = Convert.ToBoolean(htConnConfig[ALLOW_UPDATE]);
            }
            if (htConnConfig.ContainsKey(ALLOW_DELETE))
            {
                allowDelete = Convert.ToBoolean(htConnConfig[ALLOW_DELETE]);
            }
            if (htConnConfig.ContainsKey(PERSIST_HASHTABLE))
            {
                persistString = htConnConfig[PERSIST_HASHTABLE] as String;
            }

            // A file without a provider name yields null, because the provider is needed both to
            // decrypt and to open the connection.
            if (!String.IsNullOrEmpty(prvName))
            {
                conString = DecryptConnectionString(prvName, conString);
                // The connection name is the file name minus its last extension, so
                // ".../Sql.Connection1.rdc" becomes "Sql.Connection1", the inverse of the path
                // built in SaveConnection and GetConnection.
                conConfig = new ConnectionConfiguration(Path.GetFileNameWithoutExtension(path), prvName, conString, allowInsert, allowDelete, allowUpdate, persistString);
            }

            return conConfig;
        }

        public static ConnectionConfiguration GetConnection(String connectionName)
        {
            if (String.IsNullOrEmpty(connectionName)) return null;

            // Builds the same path SaveConnection writes to; if no such file exists, the outcome
            // depends on Log.ReadConfig.
            String path = Path.Combine(ExcelAdapter.CONNECTION_PATH, connectionName + ".rdc");
            
            return LoadConnection(path);
        }


        /// <summary>
        /// Save a connection to the connection folder
        /// </summary>
        /// <param name="connection"></param>
        public static void SaveConnection(ConnectionConfiguration connection)
        {
            // The folder is created on first save so that Log.SaveConfig has a place to write the
            // file.
            if (!Directory.Exists(ExcelAdapter.CONNECTION_PATH))
            {
                Directory.CreateDirectory(ExcelAdapter.CONNECTION_PATH);
            }


            // The file name comes straight from ConnectionName, so saving under an existing name
            // replaces that connection's settings.
            String path = Path.Combine(ExcelAdapter.CONNECTION_PATH, connection.ConnectionName + ".rdc");

            Log.Debug("ConnectionConfiguration.SaveConnection  Path: " + path);

            Log.SaveConfig(new Hashtable() 
            { 
                { PROVIDER_NAME, connection.ProviderName },
                { CONNECTION_STRING, EncryptConnectionString(connection.ProviderName, connection.ConnectionString) }, 
                { ALLOW_INSERT, connection.AllowInsert.ToString() },
                { ALLOW_UPDATE, connection.AllowUpdate.ToString() },
                { ALLOW_DELETE, connection.AllowDelete.ToString() },
                { PERSIST_HASHTABLE, connection.PersistString }
            }, path);
        }

        public static void DeleteConnection(String connectionName)
        {
            // The ".db" file is removed only when the ".rdc" file existed, and only after it was
            // deleted; any I/O failure is logged and not rethrown.
            String path = Path.Combine(ExcelAdapter.CONNECTION_PATH, connectionName + ".rdc");

            if (File.Exists(path))
            {
                try
                {
                    Log.Debug("ConnectionConfiguration.DeleteConnection  Path:" + path);

                    File.Delete(path);

                    String sessionPath = Path.Combine(ExcelAdapter.CONNECTION_PATH, connectionName + ".db");

                    if (File.Exists(sessionPath))
                    {
                        File.Delete(sessionPath);
                    }
                }
                catch (Exception e)
                {
                    Log.Error("ConnectionConfiguration.DeleteConnection  ERROR: " + e.ToString());
                }
               
            }
            else
            {
                Log.Error("ConnectionConfiguration.DeleteConnection  The path: " + path + " not exist");
            }
        }


        public static Boolean ConnectionExists(String connectionName)
        {
            // Either file is enough for the name to count as taken, so a leftover ".db" file stops
            // MakeConnectionName from reusing its name.
            if (File.Exists(Path.Combine(ExcelAdapter.CONNECTION_PATH, connectionName + ".rdc")) ||
                File.Exists(Path.Combine(ExcelAdapter.CONNECTION_PATH, connectionName + ".db"))
                ) return true;
            
            return false;
        }

        public static String MakeConnectionName(String providerShortName)
        {
            // Tries suffixes 1, 2, 3 in turn and returns the first free one; for example, with
            // "Sql.Connection1.rdc" present and no "Sql.Connection2" files, the result is
            // "Sql.Connection2".
            for (int i = 1; i < Int32.MaxValue; i++)
            {
                String connectionName = providerShortName + ".Connection" + i.ToString();

                if (!ConnectionExists(connectionName))
                {
                    return connectionName;
                }
            }

            // Reached only if every suffix up to Int32.MaxValue - 1 is taken; callers get an empty
            // name in that case.
            return String.Empty;
        }

        /// <summary>
        /// Validate a string compare to a Regex pattern
        /// </summary>
        /// <param name="connectionName"></param>
        /// <param name="pattern"></param>
        public static Boolean ValidateConnection(String connectionName, String pattern)
        {
            Log.Debug(String.Format("ConnectionConfiguration.ValidateConnection Valid String: '{0}'", connectionName));

            if (String.IsNullOrEmpty(connectionName)) return false;

            try
            {
                // Regex.Match succeeds on a match anywhere in the string unless the pattern is
                // anchored with ^ and $. An invalid or null pattern throws, which the catch turns
                // into false.
                Regex r = new Regex(pattern);
                Match m = r.Match(connectionName);

                return m.Success;
            }
            catch (Exception e)
            {
                Log.Error("ConnectionConfiguration.ValidateConnection  ERROR: " + e.ToString());
                return false;
            }
        }

        #endregion
        #region Crypt

        /// <summary>
        /// This is the key the single-key Encrypt and Decrypt overloads pass to DataProtector, so
        /// text saved with one key value can be read back only with the same value.
        /// </summary>
        private static String KeyValue = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// Encrypt a string
        /// </summary>
        /// <param name="encryptString"></param>
        /// <param name="encrypted"></param>
        private static bool Encrypt(String encryptString, out String encrypted)
        {
            return Encrypt(encryptString, ConnectionConfiguration.KeyValue, out encrypted);
        }

        /// <summary>
        /// Encrypt a string
        /// </summary>
        /// <param name="encryptString"></param>
        /// <param name="encryptKey"></param>
        /// <param name="encrypted"></param>
        private static bool Encrypt(String encryptString, String encryptKey, out String encrypted)
        {
            // The out value is set to empty before the call, so on failure the caller gets false
            // and an empty string, and EncryptConnectionString then leaves the property as it was.
            encrypted = String.Empty;

            try
            {
                encrypted = DataProtector.Protect(encryptString, encryptKey, true);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Decrypt a string
        /// </summary>
        /// <param name="decryptString"></param>
        /// <param name="decrypted"></param>
        private static bool Decrypt(String decryptString, out String decrypted)
        {
            return Decrypt(decryptString, ConnectionConfiguration.KeyValue, out decrypted);
        }

        /// <summary>
        /// Decrypt a string
        /// </summary>
        /// <param name="decryptString"></param>
        /// <param name="decryptKey"></param>
        /// <param name="decrypted"></param>
        private static bool Decrypt(String decryptString, String decryptKey, out String decrypted)
        {
            // On failure the method returns false and an empty string; DecryptConnectionString
            // then keeps the stored text for that property as it was.
            decrypted = String.Empty;

            try
            {
                decrypted = DataProtector.Unprotect(decryptString, decryptKey, true);
                return true;
            }
            catch { return false; }
        }


        /// <summary>
        /// Encrypt a connection string
        /// </summary>
        /// <param name="providerName"></param>
        /// <param name="conectionString"></param>
        private static String EncryptConnectionString(String providerName, String conectionString)
        {
            // The adapter supplies both the connection-string builder and the names of the
            // properties to protect; without all three parts the method returns an empty string.
            ADODataAdapter adapter = ADODataAdapter.GetProvider(providerName);

            if (adapter != null && adapter.EncryptProperties != null && adapter.ConnectionStringBuilder != null)
            {
                // Loading the string into the adapter's builder splits it into keyword/value
                // pairs, so each listed property can be read and replaced on its own.
                adapter.ConnectionStringBuilder.ConnectionString = conectionString;

                String clearText = String.Empty;
                String cryptPassword = String.Empty;

                foreach (String encryptProperty in adapter.EncryptProperties)
                {
                    // A listed property whose value is absent or not a string comes back null from
                    // the as-cast and is skipped, so it stays out of the encryption.
                    clearText = adapter.ConnectionStringBuilder[encryptProperty] as String;

                    if (clearText == null) continue;

                    if(Encrypt(clearText, out cryptPassword))
                    {
                        adapter.ConnectionStringBuilder[encryptProperty] = cryptPassword;
                    }
                }

                // Reassembles the whole string from the builder, with the encrypted values in
                // place of the clear ones and all other keywords kept.
                return adapter.ConnectionStringBuilder.ConnectionString;
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Reverses EncryptConnectionString with the same adapter and property list: each listed
        /// property's stored text is replaced by its decrypted value, and the rebuilt string is
        /// returned.
        /// </summary>
        private static String DecryptConnectionString(String providerName, String conectionString)
        {
            ADODataAdapter adapter = ADODataAdapter.GetProvider(providerName);

            if (adapter != null && adapter.EncryptProperties != null && adapter.ConnectionStringBuilder != null)
            {
                adapter.ConnectionStringBuilder.ConnectionString = conectionString;

                String cryptText = String.Empty;
                String clearText = String.Empty;

                foreach (String encryptProperty in adapter.EncryptProperties)
                {
                    cryptText = adapter.ConnectionStringBuilder[encryptProperty] as String;

                    if (cryptText == null) continue;

                    if (Decrypt(cryptText, out clearText))
                    {
                        adapter.ConnectionStringBuilder[encryptProperty] = clearText;
                    }
                }

                return adapter.ConnectionStringBuilder.ConnectionString;
            }
            else
            {
                return String.Empty;
            }
        }
        #endregion
    }
}
