/*
 * Copies connection settings from the input's "connection" object into a property set, so it must
 * run before anything reads those properties. Server and Port are written first, with default web
 * ports dropped. Then the auth scheme and credentials are written, with BASIC requiring both user
 * and password. Optional settings are copied one by one, UB.g runs, and the Kerberos SPN has its
 * host placeholder replaced with the server. PostDataAfterNegotiate is always set to "false" as
 * the final step.
 */
using System;


namespace rho230R
{
    internal class HBaseConnectionConfigurator
    {
        public static void Configure(tEV input, WCB props)
        {
            ir connection = (ir)input.la("connection");
            string authScheme, server = connection.bb("Server");
            // The port is read through KO.RA with "" as its second argument, so later string
            // comparisons on port work on that result.
            string port = KO.RA(connection.bb("Port"), "");

            if (!KO.jj(server))
            {
                if ((server.StartsWith("http://") && port.Equals("80")) || (server.StartsWith("https://") && port.Equals("443")))
                    port = "";

                props.UO("Server", server);
            }

            if (!KO.jj(port))
                props.UO("Port", port);

            // The value read with key 1034 is uppercased and stored under "authscheme", so the
            // BASIC check below sees the uppercased form.
            authScheme = connection.bb(1034).ToUpper();
            props.UO("authscheme", authScheme);
            string user = connection.bb("user"), pass = connection.bb("password");

            // Under BASIC, the user and the password must both pass the KO.jj check, or pA is
            // thrown before either is stored.
            if (KO.RE(authScheme, "BASIC"))
            {
                if (KO.jj(user) || KO.jj(pass))
                    throw new pA("ApacheHBaseConnection", "User and Password are required when AuthScheme is set to BASIC");
            }

            if (!KO.jj(user))
                props.UO("user", user);

            if (!KO.jj(pass))
                props.UO("password", pass);

            // The token is copied only when props does not already hold a kerberostoken, so an
            // existing value wins over the connection's.
            if (KO.jj(props.lR("kerberostoken")) && !KO.jj(connection.bb("KerberosToken")))
                props.UO("kerberostoken", connection.bb("KerberosToken"));

            // Each optional setting below is copied under the same key, and only when KO.jj is
            // false for the connection's value.
            if (!KO.jj(connection.bb("PageSize")))
                props.UO("PageSize", connection.bb("PageSize"));

            if (!KO.jj(connection.bb("TypeDetectionScheme")))
                props.UO("TypeDetectionScheme", connection.bb("TypeDetectionScheme"));

            if (!KO.jj(connection.bb("RowScanDepth")))
                props.UO("RowScanDepth", connection.bb("RowScanDepth"));

            if (!KO.jj(connection.bb("RetrieveSelectedColumnsOnly")))
                props.UO("RetrieveSelectedColumnsOnly", connection.bb("RetrieveSelectedColumnsOnly"));

            if (!KO.jj(connection.bb("ResetTableMetadataOnDelete")))
                props.UO("ResetTableMetadataOnDelete", connection.bb("ResetTableMetadataOnDelete"));

            if (!KO.jj(connection.bb("IncludeDisabledTables")))
                props.UO("IncludeDisabledTables", connection.bb("IncludeDisabledTables"));

            if (!KO.jj(connection.bb("UseSQLFiltering")))
                props.UO("UseSQLFiltering", connection.bb("UseSQLFiltering"));

            if (!KO.jj(connection.bb("connectionobject")))
                props.UO("connectionobject", connection.bb("connectionobject"));

            if (!KO.jj(connection.bb("ExposeColumnTimestamp")))
                props.UO("ExposeColumnTimestamp", connection.bb("ExposeColumnTimestamp"));

            if (!KO.jj(connection.bb("ColumnEncoding")))
                props.UO("ColumnEncoding", connection.bb("ColumnEncoding"));

            if (!KO.jj(connection.bb("ScannerCaching")))
                props.UO("ScannerCaching", connection.bb("ScannerCaching"));

            // UB.g runs before kerberosspn is read, so the SPN checked below is whatever props
            // holds after that call.
            UB.g(props, connection);
            string SPN = KO.RA(props.lR("kerberosspn"), "");
            int hostIndex = SPN.IndexOf("/_HOST");

            // Only an index above 0 triggers the replacement. For "HTTP/_HOST" the index is 4, and
            // "/_HOST" becomes "/" plus the raw server string, which may include its scheme. An
            // SPN that starts with "/_HOST" is left as is.
            if (hostIndex > 0)
            {
                props.UO("kerberosspn", KO.Jt(SPN, "/_HOST", "/" + server));
            }

            // Always written last, so any earlier value for this key is replaced with "false".
            props.UO("PostDataAfterNegotiate", "false");
        }
    }
}
