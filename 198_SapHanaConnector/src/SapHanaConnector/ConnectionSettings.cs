using System;
namespace SapHanaConnector {
   ///  <summary>
   /// This class contains all the configuration properties of the driver and methods to
   /// parse the properties from the connection properties.
   ///  </summary>
internal class ConnectionSettings {
   ///  <summary>
   /// The authentication scheme.
   ///  </summary>
public string Dsn;
   ///  <summary>
   /// The server to connect to.
   ///  </summary>
public string Server;
   ///  <summary>
   /// SQL port of the instance.
   ///          Default value: 39013.
   ///  </summary>
public int Port;
   ///  <summary>
   /// The database, e.g. SystemDB in case of MultiContainer environments.
   ///  </summary>
public string Database;
   ///  <summary>
   /// The schema.
   ///  </summary>
public string Schema;
   ///  <summary>
   /// User Name.
   ///          Default value: "".
   ///  </summary>
public string User;
   ///  <summary>
   /// Password.
   ///          Default value: "".
   ///  </summary>
public string Password;
   ///  <summary>
   /// the path of logfile.
   ///  </summary>
public string LogFile;
   ///  <summary>
   /// The level of the log.
   ///          Default value: 0.
   ///  </summary>
public int Verbosity;
   ///  <summary>
   /// The maximum size of the log file.
   ///  </summary>
public string MaxLogFileSize;
   ///  <summary>
   /// the server of the proxy.
   ///  </summary>
public string FirewallServer;
   ///  <summary>
   /// the port of the proxy.
   ///          Default value: -1.
   ///  </summary>
public int FirewallPort;
   ///  <summary>
   /// the user name of the proxy.
   ///  </summary>
public string FirewallUser;
   ///  <summary>
   /// the password of the proxy.
   ///  </summary>
public string FirewallPassword;
   ///  <summary>
   /// the type of the proxy.
   ///          Default value: "".
   ///  </summary>
public string FirewallType;
   ///  <summary>
   /// time to wait before timeout in milliseconds.
   ///          Default value: 10 seconds.
   ///  </summary>
public int Timeout;
   ///  <summary>
   /// Maximum size of each packet.
   ///          Default value: 130000.
   ///  </summary>
public int MaxPacketSize;
   ///  <summary>
   /// When an empty Timestamp is returned from the database, return null.
   ///          Default value: True.
   ///  </summary>
public bool EmptyTimestampIsNull;
   ///  <summary>
   /// This property indicates whether to use SSL.
   ///  </summary>
public bool UseSsl;
   ///  <summary>
   /// SSL\TLS client certificate type.
   ///  </summary>
public int SslClientCertType;
   ///  <summary>
   /// Path of SSL client certificate.
   ///  </summary>
public string SslClientCert;
   ///  <summary>
   /// SSL client certificate password.
   ///  </summary>
public string SslClientCertPassword;
   ///  <summary>
   /// SSL client certificate subject.
   ///  </summary>
public string SslClientCertSubject;
   ///  <summary>
   /// SSL server certificate.
   ///  </summary>
public string SslServerCert;
   ///  <summary>
   /// Session variables as pairs of name and value.
   ///  </summary>
public ResultList<string> SessionVariables;
   ///  <summary>
   /// This property indicates whether to return system objects.
   ///          Default value: False.
   ///  </summary>
public bool IncludeSystemObjects;
   ///  <summary>
   /// This property indicates whether table types are included.
   ///          Default value: False.
   ///  </summary>
public bool IncludeTableTypes;
   ///  <summary>
   /// This property indicates whether to use SSH.
   ///          Default value: False.
   ///  </summary>
public bool UseSsh;
   ///  <summary>
   /// The access method for SSH.
   ///  </summary>
public string SshAuthMode;
   ///  <summary>
   /// The host name of the SSH server.
   ///  </summary>
public string SshServer;
   ///  <summary>
   /// The port where the SSH server is running.
   ///          Default value: 22.
   ///  </summary>
public int SshPort;
   ///  <summary>
   /// The user of the SSH.
   ///  </summary>
public string SshUser;
   ///  <summary>
   /// The password of the SSH.
   ///  </summary>
public string SshPassword;
   ///  <summary>
   /// The fingerprint of the SSH server.
   ///  </summary>
public string SshServerFingerPrint;
   ///  <summary>
   /// The SSH client certificate.
   ///  </summary>
public string SshClientCert;
   ///  <summary>
   /// The SSH client certificate type.
   ///  </summary>
public int SshClientCertType;
   ///  <summary>
   /// The SSH client certificate subject.
   ///  </summary>
public string SshClientCertSubject;
   ///  <summary>
   /// The SSH client certificate password.
   ///  </summary>
public string SshClientCertPassword;
   ///  <summary>
   /// How many rows are sent from HANA at a time.
   ///          Default value: 32766.
   ///  </summary>
public int FetchSize = 32766;
   ///  <summary>
   /// Flag to indicate whether to ignore 'alias' in merge.
   ///          Default value: False.
   ///  </summary>
public bool IgnoreAliasInMerge;
   ///  <summary>
   /// Flag to indicate whether to ignore the database.
   ///          Default value: False.
   ///  </summary>
public bool IgnoreDatabase;
   ///  <summary>
   /// Flag to indicate whether native data types are supported.
   ///          Default value: False.
   ///  </summary>
public bool SupportNativeDataType;
   ///  <param name="properties">
   /// The connection properties.
   ///  </param>
   ///  <returns>
   /// The configuration.
   ///  </returns>
   ///  <summary>
   /// Initial the config from the connection properties; this method will set all the config properties.
   ///  </summary>
internal static ConnectionSettings FromProperties(ConnectionInfo properties) {
      string flag;
      ConnectionSettings settings = new ConnectionSettings();
      string value;
      int number, level;
      string sessionVariables;
      settings.Dsn = properties.DO("");
      settings.Server = properties.DO("server");
      value = properties.DO("port");
      number = SettingMatcher.Aq(value, 39013);
      settings.Port = number;
      settings.Database = properties.DO("database");
      settings.Database = settings.Database == null ? null : settings.Database.ToUpper();
      settings.Schema = properties.DO("schema");
      settings.User = SettingMatcher.AX(properties.DO("user"), "");
      settings.Password = SettingMatcher.AX(properties.DO("password"), "");
      settings.LogFile = properties.DO("Logfile");
      value = properties.DO("Verbosity");
      level = SettingMatcher.Aq(value, 0);
      settings.Verbosity = level;
      settings.MaxLogFileSize = properties.DO("maxlogfilesize");
      settings.FirewallServer = properties.DO("FirewallServer");
      value = properties.DO("FirewallPort");
      number = SettingMatcher.Aq(value, -1);
      settings.FirewallPort = number;
      settings.FirewallUser = properties.DO("FirewallUser");
      settings.FirewallPassword = properties.DO("FirewallPassword");
      settings.FirewallType = SettingMatcher.AX(properties.DO("FirewallType"), "");
      value = properties.DO("Timeout");
      number = SettingMatcher.Aq(value, 10) * 1000;
      settings.Timeout = number;
      value = properties.DO("MaxPacketSize");
      number = SettingMatcher.Aq(value, 130000);
      settings.MaxPacketSize = number;
      ResponseStream.Timeout = settings.Timeout;
      flag = properties.DO("UseSSL");
      settings.UseSsl = SettingMatcher.AJ(flag, ConnectorSetup.ConnectionOptions.p(SettingId.UseSsl));
      value = properties.DO("SSLClientCertType");
      level = SettingMatcher.tL(value);
      settings.SslClientCertType = level;
      settings.SslClientCert = properties.DO("SSLClientCert");
      settings.SslClientCertPassword = properties.DO("SSLClientCertPassword");
      settings.SslClientCertSubject = properties.DO("SSLClientCertSubject");
      settings.SslServerCert = properties.DO("SSLServerCert");
      sessionVariables = SettingMatcher.AX(properties.DO("SessionVariables"), "");
      settings.SessionVariables = ParseSessionVariables(sessionVariables);
      flag = properties.DO("IncludeSystemObjects");
      settings.IncludeSystemObjects = SettingMatcher.AJ(flag, false);
      flag = properties.DO("IncludeTableTypes");
      settings.IncludeTableTypes = SettingMatcher.AJ(flag, false);
      value = properties.DO("FetchSize");
      number = SettingMatcher.Aq(value, 32766);
      settings.FetchSize = number;
      flag = properties.DO("EmptyTimestampIsNull");
      settings.EmptyTimestampIsNull = SettingMatcher.AJ(flag, true);
      flag = properties.DO("UseSSH");
      settings.UseSsh = SettingMatcher.AJ(flag, false);
      settings.SshAuthMode = properties.DO("SSHAuthMode");
      settings.SshUser = properties.DO("SSHUser");
      settings.SshPassword = properties.DO("SSHPassword");
      settings.SshServer = properties.DO("SSHServer");
      value = properties.DO("SSHPort");
      number = SettingMatcher.Aq(value, 22);
      settings.SshPort = number;
      settings.SshServerFingerPrint = properties.DO("SSHServerFingerPrint");
      settings.SshClientCert = properties.DO("SSHClientCert");
      value = properties.DO("SSHClientCertType");
      level = SettingMatcher.tL(value);
      settings.SshClientCertType = level;
      settings.SshClientCertSubject = properties.DO("SSHClientCertSubject");
      settings.SshClientCertPassword = properties.DO("SSHClientCertPassword");
      flag = properties.DO("IgnoreAliasInMerge");
      settings.IgnoreAliasInMerge = SettingMatcher.AJ(flag, false);
      flag = properties.DO("IgnoreDatabase");
      settings.IgnoreDatabase = SettingMatcher.AJ(flag, false);
      flag = properties.DO("SupportNativeDataType");
      settings.SupportNativeDataType = SettingMatcher.AJ(flag, false);
      return settings;
   }
   ///  <param name="value">
   /// sessionVariables configuration property.
   ///  </param>
   ///  <returns>
   /// return session variables as a list.
   ///  </returns>
   ///  <exception cref="LocalizedException">
   /// when parsing the variable names fails.
   ///  </exception>
   ///  <summary>
   /// convert comma-separated string to a list.
   ///  </summary>
internal static ResultList<string> ParseSessionVariables(string value) {
      ResultList<string> variables;
      Lz parser;
      LB pair;
      bool check = SettingMatcher.yr(value);
      if (check) {
         return null;
      }

      variables = new ResultList<string>();
      parser = new Lz(value);
      parser.e(',');
      parser.K(false);
      while ((pair = parser.W()) != null) {
         check = pair.o == null;
         if (check) {
            continue;
         }

         check = pair.r == null;
         if (check) {
            throw ResourceLocalizer.CreateException("HanaSession", "Invalid sessionVariables {0}.", value);
         }

         variables.Add(pair.o);
         variables.Add(pair.r);
      }

      return variables;
   }
public ConnectionSettings() {
   }
}
}
