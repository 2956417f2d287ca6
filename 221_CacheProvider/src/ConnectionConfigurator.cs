/*
 * Copies the Username, Password and HostURL values from the connection into base_obj, after first
 * passing both to ConnectionManager.k. A missing value produces a "500" connector error that names
 * the parameter. __httptestfile is copied only when it is present.
 */
namespace CacheProvider {
	internal class ConnectionConfigurator
	{
		public static void Apply(ExecutionContext event_info, ConnectionSettings base_obj, ConnectionContext connection)
		{
			ConnectionManager.k(base_obj, (ConnectionType)connection);
			string hostUrl;

			if (!StringUtil.pb(connection.sU("Username"))) {
				base_obj.mq("Username", connection.sU("Username"));
			} else {
				// The checks run in the order Username, Password, HostURL, so only the first
				// failing parameter is reported. Values copied before the throw remain in
				// base_obj.
				string code = "500";
				string message = "Parameter {0} is required in the connection string.";
				object[] usernameArgs = new object[1];
				usernameArgs[0] = "Username";
				throw ConnectorErrors.Create(code, message, usernameArgs);
			}
			if (!StringUtil.pb(connection.sU("Password"))) {
				base_obj.mq("Password", connection.sU("Password"));
			} else {
				string code = "500";
				string message = "Parameter {0} is required in the connection string.";
				object[] passwordArgs = new object[1];
				passwordArgs[0] = "Password";
				throw ConnectorErrors.Create(code, message, passwordArgs);
			}
			hostUrl = connection.sU("HostURL");
			if (!StringUtil.pb(hostUrl)) {
				base_obj.mq("HostURL", hostUrl);
			} else {
				string code = "500";
				string message = "Parameter {0} is required in the connection string.";
				object[] hostArgs = new object[1];
				hostArgs[0] = "HostURL";
				throw ConnectorErrors.Create(code, message, hostArgs);
			}
			// __httptestfile is optional: when StringUtil.pb returns true for it, nothing is
			// copied and no error is raised.
			if (!StringUtil.pb(connection.sU("__httptestfile"))) {
				base_obj.mq("__httptestfile", connection.sU("__httptestfile"));
			}
		}
	}
}
