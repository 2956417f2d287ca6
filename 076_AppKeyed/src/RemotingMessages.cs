/*
 * Holds a table of message texts for a remoting server and its command-line help, keyed by the
 * English text, and exposes one shared instance. LocalizeMessage swaps a message for its table
 * value only when the first argument equals MessageFormatter.x. FormatMessage and CreateException
 * hand that shared instance, with the caller's key and arguments, to MessageFormatter, so they
 * work with the table built here. GetExceptionMessage is the helper that the binary reader and
 * writer use to carry an inner error's text into an IOException.
 */
using System;

namespace App.Keyed
{
	internal class RemotingMessages : LocalizedMessageBase
	{
		/// <summary>
		/// The instance is created when the type is first used. With the constructor protected,
		/// other code reaches the table through this field or through a subclass.
		/// </summary>
		public static RemotingMessages Instance = new RemotingMessages();
		private KeyedStore<string, string> messages = null;

		/// <summary>
		/// Most values repeat their key word for word. Where a value differs, it is what
		/// LocalizeMessage returns in place of the key.
		/// </summary>
		protected RemotingMessages()
		{
			this.messages = new KeyedStore<string, string>();
			this.messages.A("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
			this.messages.A("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
			this.messages.A("The request operation timed out.", "The request operation is timeout.");
			this.messages.A("This operation is not supported.", "The operation is not supported.");
			this.messages.A("The {0} protocol is not supported in this version of {1}.", "The {0} protocol is not supported in this version of {1}.");
			this.messages.A("The remoting server can\'t write to the log file at \'{0}\'. Error: {1}.", "The remoting server can\'t write to the log file at \'{0}\'. Error: {1}.");
			this.messages.A("The connection string cannot be empty.", "The connection string cannot be empty.");
			this.messages.A("The database [{0}] connection string is {1}.", "The database [{0}] connection string is {1}.");
			this.messages.A("Connection test successful.", "Test connection successful.");
			// Here the value drops the {1} placeholder of its key, so a port argument has no slot
			// in the returned text.
			this.messages.A("{0} running on port {1}.", "{0} remoting server starts.");
			this.messages.A("{0} remoting server is starting.", "{0} remoting server is starting.");
			this.messages.A("Local port: {0}.", "Local port: {0}.");
			this.messages.A("Error: {0}", "Error: {0}");
			this.messages.A("The remoting daemon cannot be started.", "The remoting daemon could not be started.");
			this.messages.A("Display this help and exit.", "Display this help and exit.");
			this.messages.A("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.");
			this.messages.A("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.");
			this.messages.A("The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.", "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.");
			this.messages.A("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.");
			// The defaults quoted in these help texts (port 3306, 25 connections, 20 seconds, log
			// level 1) are only words here; nothing in this table sets them.
			this.messages.A("The port number to use to listen for TCP/IP connections. The default is 3306.", "The port number to use to listen for TCP/IP connections. The default is 3306.");
			this.messages.A("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", "The maximum number of allowed TCP/IP connections. The default value is 25 connections.");
			this.messages.A("The session timeout time in seconds. The default is 20.", "The session timeout time in seconds. The default is 20.");
			this.messages.A("The path of the configuration file for the daemon.", "The path of configuration file for the daemon.");
			this.messages.A("The protocol used for remoting. The options are MYSQL or TDS. The default value is MYSQL.", "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.");
			this.messages.A("The path of the logfile.", "The path of the logfile.");
			this.messages.A("The verbosity of the log. The options are 1 (errors only) or 2 (informational). The default is 1.", "The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.");
			this.messages.A("The database to test the connection with. If this property is not specified, the default database is used.", "The database to test the connection with. If this property is not specified, the default database is used.");
			this.messages.A("Displays the NodeId of this machine.", "Displays the NodeId of this machine.");
			this.messages.A("Displays the version of the driver.", "Displays the version of the driver.");
			this.messages.A("Installs the license on this machine. This option will prompt you for the type of license and other details.", "Installs the license on this machine. This option will prompt you for the type of license and other details.");
			this.messages.A("Install remoting service.", "Install remoting service.");
			this.messages.A("Uninstall remoting service.", "Uninstall remoting service.");
			this.messages.A("Incoming connection request from {0}:{1}.", "Incoming connection request from: {0}:{1}.");
			this.messages.A("User {0} connected from {1}:{2}.", "User {0} connected from {1}:{2}.");
			this.messages.A("The query failed: \'{0}\'.", "The query fails, the reason is \'{0}\'.");
			this.messages.A("The {0} successful: {1} results ({2} ms).", "The {0} successful: {1} results ({2} ms).");
			this.messages.A("The DSN \'{0}\' does not exist.", "The DSN \'{0}\' does not exist.");
			this.messages.A("The database \'{0}\' doesn\'t exist.", "The database \'{0}\' doesn\'t exist.");
		}

		public string LocalizeMessage(string a, string b)
		{
			string c = b;
			// Any other value of a, or a key whose table value is null, leaves b as given; a null
			// a throws on the Equals call.
			bool h = !a.Equals(MessageFormatter.x);
			string d;

			if (!h)
			{
				d = this.messages.s(b);

				h = d == null;

				if (!h)
				{
					c = d;
				}
			}

			string result = c;
			return result;
		}

		/// <summary>
		/// Passes the shared Instance, together with the key a and the arguments b, to
		/// MessageFormatter.O and returns its string.
		/// </summary>
		public static string FormatMessage(string a, params object[] b)
		{
			string c = MessageFormatter.O(RemotingMessages.Instance, a, b);
			return c;
		}

		/// <summary>
		/// This follows the same pattern for exceptions: the shared instance, a, b and c go to
		/// MessageFormatter.X, and its ConnectorException is returned here, not thrown.
		/// </summary>
		public static ConnectorException CreateException(string a, string b, params object[] c)
		{
			ConnectorException d = MessageFormatter.X(RemotingMessages.Instance, a, b, c);
			return d;
		}

		/// <summary>
		/// Only the Message text is kept, and a null argument throws.
		/// </summary>
		public static string GetExceptionMessage(Exception a)
		{
			string b = a.Message;
			return b;
		}
	}
}
