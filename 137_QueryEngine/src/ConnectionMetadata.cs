/*
 * Exposes a DataConnection's options as named properties. A lookup returns the value wrapped in a
 * one-element list, and a write reaches the connection only for underscore-prefixed keys. The
 * listed names are the connection's cached names plus "connectionobject".
 */
using System;
using System.Collections;
using System.Data.SqlClient;

namespace QueryEngine {
internal class ConnectionMetadata : IMetadataProvider {
    internal DataConnection Connection;

    public ConnectionMetadata(DataConnection prop) {
        Connection = prop;
    }

    /// <summary>
    /// The special keys are checked first, and any other key falls through to the connection option
    /// of that name. A null k throws at the first Equals call.
    /// </summary>
    public System.Collections.ArrayList ResolveToList(string k) {
        string v = null;

        if (k.Equals("_hashcode")) {
            v = Connection.GetInstanceId();
        } else if (LikeMatcher.M(k, "connectionobject")) {
            v = Connection.GetConnectionStringMasked();
        } else if (k.Equals("_defaultlocation")) {
            v = Connection.GetOptionString("Location");
            // With no Location option, the value is built from the connection's directory. If that
            // throws, v stays null and the method returns null.
            if (v == null || v.Length == 0) {
                try {
                    v = new ConnectionStringBuilder(Connection.GetDirectory()).B();
                } catch (Exception) {
                    // just let it be
                }
            } else if (v.StartsWith("file://")) {
                v = StringUtil.I(v);
            }
        } else {
            v = Connection.GetOptionString(k);
        }

        if (null == v) {
            return null;
        }
        JsonArray returnValue = new JsonArray();
        returnValue.Add(v);
        return returnValue;
    }

    public string GetParameterText(string k, string t) {
        // Keys without a leading underscore, and "_hashcode", are refused. A null result means
        // nothing was stored.
        if (!k.StartsWith("_") || k.Equals("_hashcode")) {
            return null;
        }
        Connection.SetConnectionProperty(k, t);
        return t;
    }

    public string[] GetPropertyNames() {
        ItemList<string> ret = Connection.GetCachedNames();
        ret.Add("connectionobject");
        string[] output = ret.ToArrayOf(typeof(string));

        return output;
    }

    public string GetAliasPrefix() {
        string output = "_connection";
        return output;
    }
}
}
