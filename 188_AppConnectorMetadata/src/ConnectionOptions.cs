/*
 * Holds one set of connection settings as public fields: enabled and required flags, host,
 * database, user, password and a secure flag. The constructor sets all of them except Values,
 * which it leaves null.
 */
using System;
using System.Web;

namespace App.Connector.Metadata {
internal class ConnectionOptions {
        
    public ResultList<String> Values = null;

    public bool Enabled = false;

    public bool Required = false;

    public bool Secure = false;

    public string Host = "";

    public string Database = "";

    public string User = "";

    public string Password = "";

    public ConnectionOptions(bool enabled, bool required, String host, String database, String user, String password, bool secure) {
        Enabled = enabled;
        Host = host;
        Required = required;
        Database = database;

        User = user;
        Password = password;
        Secure = secure;
    }

}
}
