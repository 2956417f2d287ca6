/*
 * Copies connection properties from the qB stored under "connection" in the context into the RGt
 * settings, key by key, skipping any value for which vE.DZ holds. Server and Port are handled
 * first, with Port dropped when it matches the scheme's default, and BASIC authentication is
 * refused unless both user and password are given. DY.U runs after the per-key copies, and only
 * then is the kerberosspn value read back and checked for a _HOST placeholder.
 * PostDataAfterNegotiate is set to false at the end.
 */
using System;
using fendavel;
namespace fendavel
{
	internal class RoD
	{
		public static void B(RRY context, RGt settings)
		{
			// The cast requires the context entry named connection to be a qB; any other type
			// throws InvalidCastException.
			qB connection = (qB)context.IA("connection");
			string server = connection.XM("Server");
			string port = vE.IM(connection.XM("Port"), "");
			bool hasServer = !vE.DZ(server);
			if (hasServer)
			{
				bool defaultPort = (server.StartsWith("http://") && port.Equals("80")) || (server.StartsWith("https://") && port.Equals("443"));
				if (defaultPort)
				{
					port = "";
				}
				settings.cr("Server", server);
			}
			bool hasPort = !vE.DZ(port);
			if (hasPort)
			{
				settings.cr("Port", port);
			}
			// ToUpper needs XM to return a non-null AuthScheme here; the uppercased text is what
			// both the stored setting and the BASIC test see.
			string authScheme = connection.XM("AuthScheme").ToUpper();
			settings.cr("authscheme", authScheme);
			string user = connection.XM("user");
			string password = connection.XM("password");
			// This check runs before user or password are written, so a rejected BASIC setup never
			// stores either credential.
			bool isBasic = vE.IV(authScheme, "BASIC");
			if (isBasic)
			{
				bool missingCredentials = vE.DZ(user) || vE.DZ(password);
				if (missingCredentials)
				{
					throw new WY("ApacheHBaseConnection", "User and Password are required when AuthScheme is set to BASIC");
				}
			}
			bool hasUser = !vE.DZ(user);
			if (hasUser)
			{
				settings.cr("user", user);
			}
			bool hasPassword = !vE.DZ(password);
			if (hasPassword)
			{
				settings.cr("password", password);
			}
			// A kerberostoken already in settings wins; the connection's token is copied only when
			// settings has none.
			bool copyToken = vE.DZ(settings.IK("kerberostoken")) && !vE.DZ(connection.XM("KerberosToken"));
			if (copyToken)
			{
				settings.cr("kerberostoken", connection.XM("KerberosToken"));
			}
			bool hasPageSize = !vE.DZ(connection.XM("PageSize"));
			if (hasPageSize)
			{
				settings.cr("PageSize", connection.XM("PageSize"));
			}
			bool hasTypeDetectionScheme = !vE.DZ(connection.XM("TypeDetectionScheme"));
			if (hasTypeDetectionScheme)
			{
				settings.cr("TypeDetectionScheme", connection.XM("TypeDetectionScheme"));
			}
			bool hasRowScanDepth = !vE.DZ(connection.XM("RowScanDepth"));
			if (hasRowScanDepth)
			{
				settings.cr("RowScanDepth", connection.XM("RowScanDepth"));
			}
			bool hasRetrieveSelectedColumnsOnly = !vE.DZ(connection.XM("RetrieveSelectedColumnsOnly"));
			if (hasRetrieveSelectedColumnsOnly)
			{
				settings.cr("RetrieveSelectedColumnsOnly", connection.XM("RetrieveSelectedColumnsOnly"));
			}
			bool hasResetTableMetadataOnDelete = !vE.DZ(connection.XM("ResetTableMetadataOnDelete"));
			if (hasResetTableMetadataOnDelete)
			{
				settings.cr("ResetTableMetadataOnDelete", connection.XM("ResetTableMetadataOnDelete"));
			}
			bool hasIncludeDisabledTables = !vE.DZ(connection.XM("IncludeDisabledTables"));
			if (hasIncludeDisabledTables)
			{
				settings.cr("IncludeDisabledTables", connection.XM("IncludeDisabledTables"));
			}
			bool hasUseSqlFiltering = !vE.DZ(connection.XM("UseSQLFiltering"));
			if (hasUseSqlFiltering)
			{
				settings.cr("UseSQLFiltering", connection.XM("UseSQLFiltering"));
			}
			bool hasConnectionObject = !vE.DZ(connection.XM("connectionobject"));
			if (hasConnectionObject)
			{
				settings.cr("connectionobject", connection.XM("connectionobject"));
			}
			bool hasExposeColumnTimestamp = !vE.DZ(connection.XM("ExposeColumnTimestamp"));
			if (hasExposeColumnTimestamp)
			{
				settings.cr("ExposeColumnTimestamp", connection.XM("ExposeColumnTimestamp"));
			}
			bool hasColumnEncoding = !vE.DZ(connection.XM("ColumnEncoding"));
			if (hasColumnEncoding)
			{
				settings.cr("ColumnEncoding", connection.XM("ColumnEncoding"));
			}
			bool hasScannerCaching = !vE.DZ(connection.XM("ScannerCaching"));
			if (hasScannerCaching)
			{
				settings.cr("ScannerCaching", connection.XM("ScannerCaching"));
			}
			// The SPN is read from settings only after this call, so the value tested below is
			// whatever settings hold at that point.
			DY.U(settings, connection);
			string spn = vE.IM(settings.IK("kerberosspn"), "");
			int hostIndex = spn.IndexOf("/_HOST");
			// The test is hostIndex > 0, so a value that begins with "/_HOST" is left as it is;
			// the replacement text is "/" plus the server value exactly as read from the
			// connection, scheme prefix included.
			bool hasHostPlaceholder = hostIndex > 0;
			if (hasHostPlaceholder)
			{
				settings.cr("kerberosspn", vE.Mh(spn, "/_HOST", "/" + server));
			}
			// Written after every other step, whatever the connection holds.
			settings.cr("PostDataAfterNegotiate", "false");
		}
	}
}
