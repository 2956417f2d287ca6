/*
 * Stores the remoting service's settings in the Windows registry and in ODBC.INI data sources:
 * users with encrypted passwords, per-DSN grant lists, MySQL protocol options and a server
 * certificate. RemotingSettings reads and writes these through RegistryHelper, which opens keys
 * under HKEY_LOCAL_MACHINE, and through OdbcRegistry for DSN entries. Each OdbcRegistry block
 * keeps the value of OdbcRegistry.Q, calls j(2) when that value differs from 2, and restores it in
 * a finally block. Users come from the subkeys of the Users key, and their DSN grants are joined
 * in from each DSN's _remoting_grants_ value. ExpandConnectionString merges a connection string
 * with its DSN's stored settings and builder defaults through the shared allSettings field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using EvdeFen.ODBC.Remoting;

namespace rno150J
{
  internal static class RemotingSettings
  {
    #region Settings Methods
    /// <summary>
    /// Name of the value written into each DSN's ODBC.INI section. It holds the granted user names,
    /// each in single quotes and separated by commas, as SetUsers writes it and ParseGrants reads
    /// it.
    /// </summary>
    private static string GrantsKey = "_remoting_grants_";   //Custom Key for the users that are to be granted access..

    #region MySQL
    /// <summary>
    /// Used by GetMySqlPort when the port value cannot be read, and also passed to XUG.p along with
    /// the stored text.
    /// </summary>
    private static int DefaultMySqlPort = 3307;
    private static string EnableMySqlName = "Enable MySQL";  //Bool
    private static int DefaultMySqlMaxConnections = 25;
    private static string MySqlPortName = "MySQL Port";     //Int
    private static string MySqlMaxConnectionsName = "MySQL Max Connections";     //Int
    private static string MySqlRequireSslName = "MySQL Require SSL";
    private static string MySqlServerCertStoreName = "MySQL Server Cert Store";
    private static string MySqlServerCertSubjectName = "MySQL Server Cert Subject";
    private static string MySqlServerCertPasswordName = "MySQL Server Cert Password";
    #endregion MySQL

    #region win registry settings
    /// <summary>
    /// All of these paths are relative to the RegistryHelper.RootKey node under HKEY_LOCAL_MACHINE.
    /// The server key's default value holds the remoting flag, its named values hold the MySQL
    /// settings, and the Users subkey has one child key per user.
    /// </summary>
    private static string RegKey = ODBCRemotingConfig.REG_KEY;
    private static string ServerSubKey = ODBCRemotingConfig.SQL_DRIVER_NAME + "\\ODBC Remoting Server";
    private static string UsersSubKey = "Users";
    private static string BaseKey = RegKey;
    private static string ServerKey = RegKey + "\\" + ServerSubKey;
    private static string UsersKey = $@"{RegKey}\{ServerSubKey}\{UsersSubKey}";
    private static string NameValue = "Name";          //String
    private static string PasswordValue = "Password";    //String
    #endregion win registry settings


    /// <summary>
    /// This method returns all the users setup for the service.
    /// </summary>
    /// <returns></returns>
    public static RemotingUser[] GetUsers()
    {
      // Builds users from the registry first and then adds DSN grants in a second pass. A user
      // whose Name value is null or empty is skipped, even though its subkey exists.
      List<RemotingUser> list = new List<RemotingUser>();

      string[] subkeys = RegistryHelper.GetSubKeys(UsersKey);
      foreach (string subkey in subkeys)
      {
        string path = $@"{UsersKey}\{subkey}";
        string userName;
        string password;
        RegistryHelper.ReadValue(path, NameValue, out userName);
        RegistryHelper.ReadValue(path, PasswordValue, out password);
        if (!string.IsNullOrEmpty(userName))
        {
          RemotingUser user = new RemotingUser();
          user.SetName(userName);
          if (password != null)
          {
            // Decrypt hands back the stored text unchanged when it cannot be decrypted, so a
            // plain-text password still loads.
            user.SetPassword(Decrypt(password));
          }
          list.Add(user);
        }
      }
      // Only DSNs that use this driver are considered, so grants stored on other data sources are
      // never read.
      string[] dsns = GetDSNs();
      var grantList = new Dictionary<string, string[]>();
      // Save the OdbcRegistry state and switch to mode 2 only if needed. The finally block restores the
      // saved state, so ODBC.INI reads happen in mode 2 and callers see no change.
      short dwBackupState = OdbcRegistry.Q();
      try
      {
        // The comparison is against the saved value. When it is already 2, neither the switch nor
        // the restore in the finally block happens.
        if (2 != dwBackupState) {
          OdbcRegistry.j(2);
        }
        foreach (string item in dsns)
        {
          OdbcRegistry.v(item, GrantsKey, "empty", out string val, "ODBC.INI");
          // The "empty" default passed to v is used as a marker here. That marker, or a blank
          // value, means the DSN has no grants.
          if (!string.IsNullOrEmpty(val) && !"empty".Equals(val))
          {
            AddGrants(grantList, item, ParseGrants(val));
          }
        }
      }
      finally {
        if (2 != dwBackupState) {
          OdbcRegistry.j(dwBackupState);
        }
      }

      foreach (RemotingUser user in list)
      {
        // Grant names were uppercased by ParseGrants, so the match against the uppercased user
        // name ignores case. The DSN lookup uses an uppercased key, but the grant is recorded
        // under the DSN's own spelling.
        string name = user.GetUpperName();
        if (!string.IsNullOrEmpty(name))
        {
          foreach (string item in dsns)
          {
            string upperItem = item.ToUpper();
            if (grantList.ContainsKey(upperItem))
            {
              string[] grants = grantList[upperItem];
              // For example, with the value 'admin','guest' stored on DSN Sales,
              // grantList["SALES"] is {"ADMIN","GUEST"}. A user named Guest then gets
              // GetGrants()["Sales"] = true.
              if (Array.IndexOf(grants, name) > -1)
              {
                user.GetGrants().Add(item, true);
              }
            }
          }
        }
      }

      return list.ToArray();
    }


    /// <summary>
    /// Returns the DSN's ODBC.INI values as key="value"; pairs, for example Server="h";Port="5";.
    /// The parsed grant list goes out through tables and is left out of the string. Throws when the
    /// DSN section yields no value names.
    /// </summary>
    public static string ReadDSNConnectionString(string key, out string[] tables)
    {
      tables = new string[0];
      var sb = new StringBuilder();
      short dwBackupState = OdbcRegistry.Q();
      try
      {
        if (2 != dwBackupState) {
          OdbcRegistry.j(2);
        }
        // Passing a null value name to v gives a list of names split by '\0', which the loop below
        // walks entry by entry.
        OdbcRegistry.v(key, null, "", out string value, "ODBC.INI");
        if (string.IsNullOrEmpty(value))
        {
          throw XSY.K("Read_DSNConnectionString", "The DSN '{0}' does not exist.", new object[] { key });
        }

        if (!string.IsNullOrEmpty(value))
        {
          string[] values = value.Split(new char[] { '\0' });
          foreach (string item in values)
          {
            OdbcRegistry.v(key, item, "", out string temp, "ODBC.INI");
            if (item.Equals(GrantsKey, StringComparison.InvariantCultureIgnoreCase))
            {
              tables = ParseGrants(temp);
              continue;
            }
            else if (item.Equals("_persist_", StringComparison.InvariantCultureIgnoreCase))
            {
              // The _persist_ value is not copied as one entry. Each DH that reader.b returns adds
              // its own U="a"; pair until b returns null.
              DD reader = new DD(temp);
              DH entry;
              while ((entry = reader.b()) != null)
              {
                sb.Append(entry.U).Append("=\"").Append(entry.a).Append("\";");
              }
              continue;
            }
            else if (IsEncryptedField(item))
            {
              // A field listed in ODBCRemotingConfig.EncryptedFields is decrypted before it goes
              // into the string. If decryption fails, the stored text is used as it is.
              temp = Decrypt(temp);
            }
            // Empty values are dropped, so a key whose value is blank does not appear in the
            // result.
            if (!string.IsNullOrEmpty(temp))
            {
              sb.Append(item).Append("=\"").Append(temp).Append("\";");
            }
          }
        }
      }
      finally {
        if (2 != dwBackupState) {
          OdbcRegistry.j(dwBackupState);
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Lists the data source names whose registered driver exactly matches
    /// ODBCRemotingConfig.SQL_DRIVER_NAME (a case-sensitive ordinal comparison). The result is
    /// sorted and is empty when the section has no entries.
    /// </summary>
    public static string[] GetDSNs()
    {
      string str = "";
      List<string> names = new List<string>();
      short dwBackupState = OdbcRegistry.Q();
      try
      {
        if (2 != dwBackupState) {
          OdbcRegistry.j(2);
        }
        OdbcRegistry.v("ODBC Data Sources", null, "", out str, "ODBC.INI");
        if (!string.IsNullOrEmpty(str))
        {
          string[] dsns = str.Split(new char[] { '\0' });
          foreach (string dsn in dsns)
          {
            OdbcRegistry.v("ODBC Data Sources", dsn, "", out string driver, "ODBC.INI");
            if (ODBCRemotingConfig.SQL_DRIVER_NAME.Equals(driver))
            {
              names.Add(dsn);
            }
          }
        }
      }
      finally {
        if (2 != dwBackupState) {
          OdbcRegistry.j(dwBackupState);
        }
      }
      names.Sort();
      return names.ToArray();
    }

    #region General Settings

    /// <summary>
    /// Get if remoting is enabled.
    /// </summary>
    /// <returns></returns>
    public static bool IsRemotingEnabled()
    {
      string s = "";
      bool flag;
      // The flag is the server key's default (unnamed) value, which SetRemotingEnabled writes as
      // "True" or "False". When the value cannot be read the result is false.
      if (RegistryHelper.ReadValue(ServerKey, "", out s))
      {
        flag = XUG.Ce(s, false);
      }
      else
      {
        flag = false;
      }
      return flag;
    }

    #region MySQL Protocol Settings

    /// <summary>
    /// Get if MySQL Protocol is enabled.
    /// </summary>
    /// <returns></returns>
    public static bool IsMySqlEnabled()
    {
      string s = "";
      bool flag;
      if (RegistryHelper.ReadValue(ServerKey, EnableMySqlName, out s))
      {
        flag = XUG.Ce(s, false);
      }
      else
      {
        flag = false;
      }
      return flag;
    }

    /// <summary>
    /// Get the MySQL Protocol Port.
    /// </summary>
    /// <returns></returns>
    public static int GetMySqlPort()
    {
      string s = "";
      int num;
      if (RegistryHelper.ReadValue(ServerKey, MySqlPortName, out s))
      {
        // A value that can be read still goes through XUG.p, with the default passed along. A
        // missing key skips that call and returns 3307 directly.
        num = XUG.p(s, DefaultMySqlPort);
      }
      else
      {
        num = DefaultMySqlPort;
      }
      return num;
    }

    /// <summary>
    /// Get the MySQL Protocol Maximum Connections.
    /// </summary>
    /// <returns></returns>
    public static int GetMySqlMaxConnections()
    {
      string s = "";
      int num;
      if (RegistryHelper.ReadValue(ServerKey, MySqlMaxConnectionsName, out s))
      {
        // Same pattern as GetMySqlPort, with a default of 25 when the value cannot be read.
        num = XUG.p(s, DefaultMySqlMaxConnections);
      }
      else
      {
        num = DefaultMySqlMaxConnections;
      }
      return num;
    }

    /// <summary>
    /// Returns a boolean to indicate if MySql server SSL is required
    /// </summary>
    /// <returns></returns>
    public static bool IsMySqlSslRequired()
    {
      string s = "";
      bool flag;
      if (RegistryHelper.ReadValue(ServerKey, MySqlRequireSslName, out s))
      {
        flag = XUG.Ce(s, false);
      }
      else
      {
        flag = false;
      }
      return flag;
    }

    /// <summary>
    /// Returns the MySQL server certificate built from the saved store, subject and password.
    /// </summary>
    /// <returns></returns>
    public static pev GetMySqlServerCert()
    {
      // All three values must be readable, or null is returned. A value that is merely absent
      // reads as an empty string, so a missing store name also returns null at the store check.
      string serverCertStore = null;
      string subject = null;
      string password = null;
      if (!RegistryHelper.ReadValue(ServerKey, MySqlServerCertStoreName, out serverCertStore))
      {
        return null;
      }
      if (!RegistryHelper.ReadValue(ServerKey, MySqlServerCertSubjectName, out subject))
      {
        return null;
      }
      if (!RegistryHelper.ReadValue(ServerKey, MySqlServerCertPasswordName, out password))
      {
        return null;
      }

      if (!string.IsNullOrEmpty(serverCertStore))
      {
        // The first constructor argument is a fixed 1. The other three are the stored store,
        // password and subject, in that order.
        return new pev(1, serverCertStore, password, subject);
      }
      else
      {
        return null;
      }
    }
    #endregion

    #endregion

    #region Class Set Methods

    /// <summary>
    /// Set the users that have been granted access to the service.
    /// </summary>
    /// <param name="userHash"></param>
    public static void SetUsers(RemotingUser[] userHash)
    {
      // Creates the server and Users keys first, so the CreateKey and WriteValue calls below have
      // a parent key to open.
      EnsureRegistryKeys();

      try
      {
        //users
        var map = new Dictionary<string, string>();
        // map holds the uppercased names of the users being kept. Every user whose name is not
        // empty gets a subkey, and the first spelling seen for a name is recorded.
        foreach (RemotingUser user in userHash)
        {
          if (!string.IsNullOrEmpty(user.GetUpperName()))
          {
            if (!map.ContainsKey(user.GetUpperName()))
            {
              map.Add(user.GetUpperName(), user.GetName());
            }
            RegistryHelper.CreateKey(UsersKey, user.GetName());
            RegistryHelper.WriteValue($@"{UsersKey}\{user.GetName()}", NameValue, user.GetName());
            // The password is stored encrypted, which GetUsers decrypts. A null password removes the value.
            string storedPassword = user.GetPassword();
            if (storedPassword != null)
            {
              if (!EncryptionHelper.Encrypt(storedPassword, out string encPassword))
              {
                // An encryption failure stops the save partway through. The catch below then
                // rethrows it with "Unable to save the users" in front of the message.
                throw new Exception("Unable to encrypt the password.");
              }
              storedPassword = encPassword;
            }
            // A null password goes to WriteValue as null, which deletes any stored Password value
            // for that user.
            RegistryHelper.WriteValue($@"{UsersKey}\{user.GetName()}", PasswordValue, storedPassword);
          }
        }

        // Removes every user subkey whose uppercased name is not in map, so after a save the
        // registry holds only the users passed in, compared case-insensitively.
        var subkeys = RegistryHelper.GetSubKeys(UsersKey);
        foreach (string subkey in subkeys)
        {
          if (!map.ContainsKey(subkey.ToUpper()))
          {
            RegistryHelper.DeleteKey(UsersKey, subkey);
          }
        }
      }
      catch (Exception ex)
      {
        throw new Exception(String.Format("Unable to save the users, {0}", ex.Message));
      }

      //reset _remoting_grants_
      string[] dsns = GetDSNs();
      short dwBackupState = OdbcRegistry.Q();
      try
      {
        if (2 != dwBackupState) {
          OdbcRegistry.j(2);
        }
        foreach (string dsn in dsns)
        {
          StringBuilder list = new StringBuilder();
          foreach (RemotingUser user in userHash)
          {
            // The grant is looked up by the DSN's exact spelling from GetDSNs, since the grants
            // dictionary uses the default case-sensitive comparer.
            if (user.GetGrants().ContainsKey(dsn) && user.GetGrants()[dsn] == true)
            {
              if (list.Length > 0)
              {
                list.Append(",");
              }
              // Builds the quoted list that ParseGrants reads back. For example, users admin and
              // guest give 'admin','guest'.
              list.Append("'").Append(user.GetName()).Append("'");
            }
          }
          OdbcRegistry.r(dsn, GrantsKey, list.ToString(), "ODBC.INI");
        }
      }
      finally {
        if (2 != dwBackupState) {
          OdbcRegistry.j(dwBackupState);
        }
      }
    }

    /// <summary>
    /// Set if service is enabled for remoting.
    /// </summary>
    /// <param name="bEnableRemoting"></param>
    public static void SetRemotingEnabled(bool bEnableRemoting)
    {
      EnsureRegistryKeys();

      // An empty value name writes the key's default value, which IsRemotingEnabled reads.
      if (!RegistryHelper.WriteValue(ServerKey, "", bEnableRemoting ? "True" : "False"))
      {
        throw new Exception("Unable to save the key value.");
      }
    }

    #region MySQL Protocol Settings

    /// <summary>
    /// Set if MySQL Protocol is Enabled or not.
    /// </summary>
    /// <param name="enable"></param>
    public static void SetMySqlEnabled(bool enable)
    {
      EnsureRegistryKeys();

      if (!RegistryHelper.WriteValue(ServerKey, EnableMySqlName, enable ? "True" : "False"))
      {
        throw new Exception(string.Format("Unable to save the '{0}'.", EnableMySqlName));
      }
    }

    /// <summary>
    /// Set the MySQL Protocol Port.
    /// </summary>
    /// <param name="port"></param>
    public static void SetMySqlPort(int port)
    {
      EnsureRegistryKeys();

      if (!RegistryHelper.WriteValue(ServerKey, MySqlPortName, port.ToString()))
      {
        throw new Exception(string.Format("Unable to save the '{0}'.", MySqlPortName));
      }
    }

    /// <summary>
    /// Set the MySQL Protocol Maximum Connections.
    /// </summary>
    /// <param name="maxCount"></param>
    public static void SetMySqlMaxConnections(int maxCount)
    {
      EnsureRegistryKeys();

      if (!RegistryHelper.WriteValue(ServerKey, MySqlMaxConnectionsName, maxCount.ToString()))
      {
        throw new Exception(string.Format("Unable to save the '{0}'.", MySqlMaxConnectionsName));
      }
    }

    /// <summary>
    /// Set the MySQL Server Required SSL.
    /// </summary>
    /// <param name="serverRequiresSSL"></param>
    public static void SetMySqlSslRequired(bool serverRequiresSSL)
    {
      EnsureRegistryKeys();

      if (!RegistryHelper.WriteValue(ServerKey, MySqlRequireSslName, serverRequiresSSL ? "True" : "False"))
      {
        throw new Exception(string.Format("Unable to save the '{0}'.", MySqlRequireSslName));
      }
    }

    /// <summary>
    /// Set the MySQL Server Cert Store, Subject and Password.
    /// </summary>
    /// <param name="serverCert"></param>
    public static void SetMySqlServerCert(pev serverCert)
    {
      EnsureRegistryKeys();

      string serverCertStore = null;
      string serverCertSubject = null;
      string serverCertPassword = null;
      // A null certificate leaves all three strings null, and WriteValue then deletes the three
      // stored values.
      if (serverCert != null)
      {
        serverCertStore = XTK.NU(serverCert.p());
        serverCertSubject = serverCert.uk();
        serverCertPassword = serverCert.i();
      }

      if (!RegistryHelper.WriteValue(ServerKey, MySqlServerCertStoreName, serverCertStore))
      {
        throw new Exception(string.Format("Unable to save the '{0}'.", MySqlServerCertStoreName));
      }
      if (!RegistryHelper.WriteValue(ServerKey, MySqlServerCertSubjectName, serverCertSubject))
      {
        throw new Exception(string.Format("Unable to save the '{0}'.", MySqlServerCertSubjectName));
      }
      if (!RegistryHelper.WriteValue(ServerKey, MySqlServerCertPasswordName, serverCertPassword))
      {
        throw new Exception(string.Format("Unable to save the '{0}'.", MySqlServerCertPasswordName));
      }
    }

    #endregion

    #endregion

    #region Methods

    #region General

    /// <summary>
    /// Checks if the given data is already encrypted. If encrypted, it will remove the encryption from the source,
    /// and return it. If not encrypted, it will return the original string.
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    private static string Decrypt(string source)
    {
      // A null source, or text that EncryptionHelper cannot decrypt, is returned unchanged.
      string ret = default(string);
      if (source != null && EncryptionHelper.Decrypt(source, out ret))
      {
        return ret;
      }
      return source;
    }

    /// <summary>
    /// This method returns true if the given field needs to be encrypted or not.
    /// </summary>
    /// <param name="field"></param>
    /// <returns></returns>
    private static bool IsEncryptedField(string field)
    {
      // Returns true as soon as XUG.CX returns true for an entry in
      // ODBCRemotingConfig.EncryptedFields. An empty list means no field is treated as encrypted.
      foreach (string encrypted in ODBCRemotingConfig.EncryptedFields)
      {
        if (XUG.CX(encrypted, field))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// This static method adds the values to the grantList object.
    /// </summary>
    /// <param name="grantList"></param>
    /// <param name="key"></param>
    /// <param name="values"></param>
    private static void AddGrants(Dictionary<string, string[]> grantList,
      string key, string[] values)
    {
      // The key is uppercased so that DSNs differing only in case share one entry. New values are
      // appended after the existing ones and repeats are kept. A null array or an empty key is
      // ignored.
      if (!string.IsNullOrEmpty(key) && values != null)
      {
        key = key.ToUpper();
        string[] removedDupList = null;
        if (grantList.ContainsKey(key))
        {
          var list = new List<string>();
          list.AddRange(grantList[key]);
          list.AddRange(values);
          removedDupList = list.ToArray();
          grantList[key] = removedDupList;
        }
        else
        {
          removedDupList = values;
          grantList.Add(key, removedDupList);
        }
      }
    }

    /// <summary>
    /// This static method parses the value string and returns the string array.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static string[] ParseGrants(string value)
    {
      // Splits only at commas outside single quotes, then trims quotes from both ends and
      // uppercases each part. For example, 'admin','a,b' gives {"ADMIN","A,B"}. Quote characters
      // are also kept in the buffer, so only the outer ones are trimmed.
      List<string> list = new List<string>();
      StringBuilder sb = new StringBuilder();
      bool sep = false;
      foreach (char c in value)
      {
        if (c == '\'')
        {
          sep = !sep;
        }
        if (c == ',' && !sep)
        {
          list.Add(sb.ToString().Trim(new char[] { '\'' }).ToUpper());
          sb = new StringBuilder();
        }
        else
        {
          sb.Append(c);
        }
      }
      // A trailing part without a closing comma is still added. An empty input gives an empty
      // array.
      if (sb.Length > 0)
      {
        list.Add(sb.ToString().Trim(new char[] { '\'' }).ToUpper());
      }
      return list.ToArray();
    }

    #endregion

    #region Win Registry

    /// <summary>
    /// This method creates the server and users registry keys if they do not exist.
    /// </summary>
    private static void EnsureRegistryKeys()
    {
      //Users
      RegistryHelper.CreateKey(BaseKey, ServerSubKey);
      // The server key must exist before its Users subkey can be created, so these two calls have
      // to stay in this order.
      RegistryHelper.CreateKey(ServerKey, UsersSubKey);
    }

    #endregion

    /// <summary>
    /// Returns key=value; pairs with lowercased keys and no quotes. Values from cs come first, then
    /// values from its DSN, then builder defaults, each step only filling keys that are still
    /// missing. allSettings is replaced at the start of every call.
    /// </summary>
    public static string ExpandConnectionString(string cs)
    {
      allSettings = new Dictionary<string, string>();
      parse(cs, false, true);
      // Defaults are added after parsing, so a value from the connection string or its DSN always
      // wins over a property default.
      populateDefaults();
      StringBuilder sb = new StringBuilder();
      foreach(string key in allSettings.Keys) {
        sb.Append(key).Append("=").Append(allSettings[key]).Append(";");
      }
      return sb.ToString();
    }

    private static void populateDefaults() {
      Type type = ODBCRemotingConfig.RSB_ODBC_CONNNECTION_BUILDER;
      PropertyInfo[] properties = type.GetProperties();
      // Only properties that have both a DisplayName and a non-empty DefaultValue produce an
      // entry. The lowercased display name becomes the key.
      foreach (PropertyInfo property in properties) {
        DisplayNameAttribute[] displayNameAttribute = (DisplayNameAttribute[])property
                              .GetCustomAttributes(typeof(DisplayNameAttribute), true);
        if (displayNameAttribute != null && displayNameAttribute.Length > 0)
        {
          string tempKey = displayNameAttribute[0].DisplayName.ToLower();
          DefaultValueAttribute[] attributes =
                                (DefaultValueAttribute[])property.GetCustomAttributes(
                                    typeof(System.ComponentModel.DefaultValueAttribute), false);
          if (attributes != null && attributes.Length > 0)
          {
            string tempValue = attributes[0].Value == null ? "" : attributes[0].Value.ToString();
            if (!allSettings.ContainsKey(tempKey) && !string.IsNullOrEmpty(tempValue))
            {
              allSettings.Add(tempKey, tempValue);
            }
          }
        }
      }
    }

    /// <summary>
    /// The first call uses overwrite true, so later duplicates in cs replace earlier ones. The
    /// nested DSN call uses false, so stored DSN values never replace keys given explicitly.
    /// </summary>
    private static void parse(string cs, bool isDSNConnStr, bool overwrite) {
      XFA dict = HN.j(cs);
      XFG keys = dict.i();

      while (keys.Ld()) {
        string key = keys.LY() as string;
        if (!string.IsNullOrEmpty(key))
        {
          string val = dict.j(key) as string;
          if (val != null) {
            val = val.Trim();
          }

          if ("dsn".Equals(key, StringComparison.InvariantCultureIgnoreCase))
          {
            key = key.ToLower();
          }

          // Keys are stored lowercased, so DSN, dsn and Dsn all land on the same entry.
          if ((!allSettings.ContainsKey(key.ToLower())))
          {
            allSettings.Add(key.ToLower(), val);
          }
          else if (overwrite)
          {
            allSettings[key.ToLower()] = val;
          }
        }
      }

      string dsn = "";
      if (allSettings.ContainsKey("dsn")) {
        dsn = allSettings["dsn"];
      }

      // Recursion goes only one level deep, because the nested call passes isDSNConnStr true. A
      // DSN that does not exist makes ReadDSNConnectionString throw out of ExpandConnectionString.
      // For example, DSN=S;Port=1 with S storing Port="2";User="u" keeps port 1 and adds user u.
      if (!isDSNConnStr && !string.IsNullOrEmpty(dsn))
      {
        string[] names = null;
        string dsnSettings = ReadDSNConnectionString(dsn, out names);
        if (!string.IsNullOrEmpty(dsn))
        {
          parse(dsnSettings, true, false);
        }
      }
    }

    /// <summary>
    /// Shared by ExpandConnectionString, parse and populateDefaults. It is valid only during one
    /// ExpandConnectionString call.
    /// </summary>
    private static Dictionary<string, string> allSettings = null;
    #endregion
    #endregion
  }

  /// <summary>
  /// Holds one user's settings as loaded by GetUsers or passed to SetUsers. GetUpperName is the
  /// case-insensitive identity used to match users and grants.
  /// </summary>
  internal sealed class RemotingUser
  {
    private string name;
    private string password;

#pragma warning disable 649
    /// <summary>
    /// Maps a DSN name, spelled as in GetDSNs, to true when the user is granted that DSN. Callers
    /// add entries directly through GetGrants.
    /// </summary>
    private IDictionary<string, bool> grants = new Dictionary<string, bool>();
#pragma warning restore 649

    public string GetName()
    {
      return name;
    }

    public void SetName(string Name)
    {
      name = Name;
    }

    public string GetPassword()
    {
      return password;
    }

    public void SetPassword(string Password)
    {
      password = Password;
    }

    public string GetUpperName()
    {
      return name == null ? null : name.ToUpper();
    }

    public IDictionary<string, bool> GetGrants()
    {
      return grants;
    }
  }

  internal static class RegistryHelper
  {
	  /// <summary>
	  /// A 4-byte IntPtr means a 32-bit process, which uses Software. A 64-bit process uses
	  /// Software\Wow6432Node, the node Windows shows to 32-bit processes, so both bitnesses read
	  /// the same keys.
	  /// </summary>
	  static RegistryHelper() {
      RegistryHelper.RootKey = null;
      if (4 == IntPtr.Size) {
        RegistryHelper.RootKey = "Software";
        return;
      }
      RegistryHelper.RootKey = "Software\\Wow6432Node";
    }

    /// <summary>
    /// Static method creates the given registry subkey.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="subkey"></param>
    /// <returns></returns>
    public static bool CreateKey(string key, string subkey)
    {
      // Returns false when the parent key cannot be opened or creation throws. An existing subkey
      // is opened and still counts as success.
      RegistryKey uo = RegistryHelper.OpenKey(key, true);
      try {
        if (uo != null) {
          RegistryKey uo2 = uo.CreateSubKey(subkey);
          if (uo2 != null) {
            uo2.Close();
            return true;
          }
        }
      }
      catch {
        return false;
      }
      finally
      {
        if (uo != null)
        {
          uo.Close();
        }
      }
      return false;
    }

    /// <summary>
    /// Static method deletes the given registry subkey.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="subkey"></param>
    /// <returns></returns>
    public static bool DeleteKey(string key, string subkey)
    {
      RegistryKey uo = RegistryHelper.OpenKey(key, true);
      try
      {
        if (uo != null) {
          // DeleteSubKey throws if the subkey has child keys, and that case returns false here.
          uo.DeleteSubKey(subkey);
          return true;
        }
      }
      catch {
        return false;
      }
      finally
      {
        if (uo != null)
        {
          uo.Close();
        }
      }
      return false;
    }

    /// <summary>
    /// Static method gets the value for the given key and name from the registry.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="name"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool ReadValue(string key, string name, out string value)
    {
      value = null;
      // A missing key leaves uo null, and the call below then throws, so the method returns false
      // with value null.
      RegistryKey uo = RegistryHelper.OpenKey(key, false);
      try {
        // A null name lists every value name with a '\0' after each one. For example, values A and
        // B give "A\0B\0".
        if (name == null) {
          var sb = new StringBuilder();
          string[] valueNames = uo.GetValueNames();
          foreach (string tempName in valueNames) {
            sb.Append(tempName).Append('\0');
          }
          value = sb.ToString();
          return true;
        }
        else {
          // An absent value converts to an empty string and still returns true. Callers therefore
          // get true with "" when only the value, not the key, is missing.
          value = Convert.ToString(uo.GetValue(name));
          return true;
        }
      }
      catch {
        return false;
      }
      finally
      {
        if (uo != null)
        {
          uo.Close();
        }
      }
    }

    /// <summary>
    /// Static method sets the value for the given key and name in the registry.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="name"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool WriteValue(string key, string name, string value)
    {
      RegistryKey uo = RegistryHelper.OpenKey(key, true);
      try {
        if (uo != null) {
          // A null value deletes the named value if it exists and returns true either way.
          // SetMySqlServerCert and SetUsers rely on this to clear settings.
          if (value == null) {
            if (uo.GetValue(name, null) != null) {
              uo.DeleteValue(name);
            }
          }
          else {
            uo.SetValue(name, value);
          }
          return true;
        }
      }
      catch {
        return false;
      }
      finally
      {
        if (uo != null)
        {
          uo.Close();
        }
      }
      return false;
    }

    /// <summary>
    /// Static method gets the subkeys for the input registry key.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string[] GetSubKeys(string key)
    {
      // A missing key or a failed read gives an empty array rather than null, so callers can loop
      // over the result directly.
      RegistryKey uo = RegistryHelper.OpenKey(key, false);
      string[] result = null;
      try {
        result = uo.GetSubKeyNames();
      }
      catch {}
      finally
      {
        if (uo != null)
        {
          uo.Close();
        }
      }

      if (result == null) {
        result = new string[0];
      }
      return result;
    }

    /// <summary>
    /// Static method to return the objeect for the reg key.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="writable"></param>
    /// <returns></returns>
    private static RegistryKey OpenKey(string key, bool writable)
    {
      string text = string.Format("{0}\\{1}", RegistryHelper.RootKey, key);
      // Every key is opened under HKEY_LOCAL_MACHINE, below RootKey.
      RegistryKey rk = Registry.LocalMachine.OpenSubKey(text, writable);
      return rk;
    }

    private static string RootKey = null;
  }

  internal static class EncryptionHelper
  {
    private static string Key = "YOUR_ENCRYPTION_KEY";

    #region Base64
    /// <summary>
    /// Encrypt the input data using the default key.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static bool Encrypt(string data, out string encRList)
    {
      // Uses the class key. Returns false with encRList empty if the ValueProtector call throws.
      bool result = Encrypt(data, Key, out encRList);
      return result;
    }

    /// <summary>
    /// Encrypt the input data using the input key.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static bool Encrypt(string data, string key, out string encData)
    {
      encData = string.Empty;

      try
      {
        // Any exception from ValueProtector.b turns into a false result, with encData left as an
        // empty string.
        encData = ValueProtector.b(data, key, true);

        return true;
      }
      catch { return false; }
    }

    /// <summary>
    /// This method decrypts the given string and returns it.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static bool Decrypt(string data, out string decData)
    {
      // Uses the class key. RemotingSettings.Decrypt reads a false result as meaning the text was
      // not encrypted.
      bool result = Decrypt(data, Key, out decData);
      return result;
    }

    /// <summary>
    /// This method decryptes the given string using the given key and returns it.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static bool Decrypt(string data, string key, out string decData)
    {
      decData = string.Empty;

      try
      {
        // Any exception from ValueProtector.H turns into a false result, with decData left as an
        // empty string.
        decData = ValueProtector.H(data, key, true);

        return true;
      }
      catch { return false; }
    }

    #endregion
  }
}
