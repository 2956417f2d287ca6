/*
 * Keeps a table of message texts, keyed by the English wording that callers pass, and gives back
 * the stored text for one language. The constructor fills the table once per instance. Localize
 * then reads it and falls back to the caller's own text whenever the language differs or nothing
 * is stored. The static Format and CreateError helpers hand the shared Instance, built by a static
 * field initializer, to MessageResources together with the caller's text and arguments. Callers
 * pass the key text exactly as written here; SqlFunctions, for example, passes the
 * unsupported-function text unchanged to Format.
 */
namespace App.Buffering
{
	using System;

	/// <summary>
	/// Holds the messages of the remoting service and their translations.
	/// </summary>
	internal sealed class Messages : ResourceBase
	{
		/// <summary>
		/// Starts as null and is replaced in the constructor, so every instance has a filled table
		/// before Localize can run on it.
		/// </summary>
		private MessageMap<string, string> messages = null;

		/// <summary>
		/// Constructor
		/// </summary>
		protected internal Messages()
		{
			// Each instance gets its own table; Format and CreateError only ever reach the one
			// belonging to the static Instance.
			messages = new MessageMap<string, string>();
			// In each call the first argument is the key text that callers pass, and the second is
			// the text Localize returns for that key when the language matches. For most entries
			// before the Japanese ones the two strings are identical, so the wording returned is
			// the wording passed.
			messages.C("The remoting daemon can not be started.", "The remoting daemon can not be started.");
			// Here the stored text is worded differently from its key, so under the matching
			// language callers get the second wording rather than the one they passed.
			messages.C("The MySQL Remoting feature is only available with the Professional or Enterprise server license of the {0}.", "The MySQL Remoting feature is only available with the Professional, Enterprise and Server license of the {0}.");
			// The stored text again differs in wording from the key.
			messages.C("The TDS Remoting feature is only available with an Enterprise server license of the {0}.", "The TDS Remoting feature is only available with the Enterprise license of the {0}.");
			messages.C("The variable name cannot be empty.", "The variable name cannot be empty.");
			messages.C("Unknown command.", "Unknown command.");
			messages.C("The connection is not open.", "The connection is not open.");
			messages.C("The database name cannot be empty.", "The database name cannot be empty.");
			messages.C("The connection string cannot be empty.", "The connection string cannot be empty.");
			messages.C("The provider prefix cannot be empty.", "The provider prefix cannot be empty.");
			messages.C("The connection cannot be null.", "The connection cannot be null.");
			messages.C("The property bag cannot be null.", "The property bag cannot be null.");
			messages.C("The SQL text cannot be null.", "The SQL text cannot be null.");
			messages.C("The procedure name cannot be null.", "The procedure name cannot be null.");
			messages.C("The function name cannot be null.", "The function name cannot be null.");
			messages.C("The parameters cannot be null.", "The parameters cannot be null.");
			messages.C("The schema database cannot be null.", "The schema database cannot be null.");
			messages.C("No database selected.", "No database selected.");
			messages.C("Database Changed.", "Database Changed.");
			messages.C("No prepared SQL statement.", "No prepared SQL statement.");
			// The key contains \r\n line breaks, so a caller's text must contain them too to reach
			// this entry. The stored text also differs from the key inside its example.
			messages.C("Parameters to a stored procedure must be explicitly named. Pass the variable name and value as a parameter to the stored procedure. \r\nFor example, \r\nset @param1=123 \r\ncall myproc(@param1)", "Parameters to a stored procedure must be explicitly named. Pass the variable name and value as a parameter to the stored procedure. \r\nFor example, \r\nset @param1,123 \r\ncall myproc(@param1)");
			messages.C("The type of the parameters specified is not valid.", "The type of the parameters specified is not valid.");
			messages.C("The number of parameters specified is not valid.", "The number of parameters specified is not valid.");
			messages.C("Handshake is necessary for communication.", "Handshake is necessary for communication.");
			messages.C("The column index is not supported from nonquery result.", "The column index is not supported from nonquery result.");
			messages.C("The statement is not prepared.", "The statement is not prepared.");
			messages.C("No current row.", "No current row.");
			messages.C("Invalid row packet.", "Invalid row packet.");
			messages.C("Invalid column count.", "Invalid column count.");
			messages.C("Invalid packet header.", "Invalid packet header.");
			messages.C("Invalid packet size.", "Invalid packet size.");
			messages.C("Invalid handshake authentication packet.", "Invalid handshake authentication packet.");
			messages.C("The protocol version must greater than 4.1.", "The protocol version must greater than 4.1.");
			messages.C("The driver supports only version 10 of the protocol.", "The driver supports only version 10 of the protocol.");
			messages.C("Invalid authentication switch request packet", "Invalid authentication switch request packet");
			messages.C("Expect an EOF packet.", "Expect an EOF packet.");
			messages.C("Invalid response packet from server.", "Invalid response packet from server.");
			messages.C("No expected response packet from server.", "No expected response packet from server.");
			messages.C("Error creating handshake initialization packet.", "Error creating handshake initialization packet.");
			messages.C("Error creating EOF packet.", "Error creating EOF packet.");
			messages.C("Error creating field packet.", "Error creating field packet.");
			messages.C("Error creating data packet.", "Error creating data packet.");
			messages.C("Error creating result set header packet.", "Error creating result set header packet.");
			messages.C("Cannot list fields for table", "Cannot list fields for table");
			messages.C("The operation is timeout.", "The operation is timeout.");
			messages.C("Empty statement.", "Empty statement.");
			messages.C("Syntax error.", "Syntax error.");
			messages.C("The primary key must be the only criteria of SQL statement.", "The primary key must be the only criteria of SQL statement.");
			messages.C("LIKE or WHERE clause is missing.", "LIKE or WHERE clause is missing.");
			messages.C("FROM clause is missing.", "FROM clause is missing.");
			messages.C("The input parameters count are not matched.", "The input parameters count are not matched.");
			messages.C("No 'PROCEDURE' or 'FUNCTION' defines.", "No 'PROCEDURE' or 'FUNCTION' defines.");
			messages.C("The data packet cannot be null.", "The data packet cannot be null.");
			messages.C("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
			messages.C("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
			messages.C("No parser or statement.", "No parser or statement.");
			messages.C("The stream mode is expected.", "The stream mode is expected.");
			// From here through the log-period entry the texts describe command-line options; the
			// defaults they mention are only words in the text and are not applied anywhere in
			// this class.
			messages.C("Display this help and exit.", "Display this help and exit.");
			messages.C("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.");
			messages.C("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.");
			messages.C("The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.", "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.");
			messages.C("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.");
			messages.C("The port number to use to listen for TCP/IP connections. The default is 3306.", "The port number to use to listen for TCP/IP connections. The default is 3306.");
			messages.C("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", "The maximum number of allowed TCP/IP connections. The default value is 25 connections.");
			messages.C("The session timeout time in seconds. The default is 20.", "The session timeout time in seconds. The default is 20.");
			messages.C("The path of configuration file for the daemon.", "The path of configuration file for the daemon.");			
			messages.C("The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.", "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.");
			messages.C("The path of the logfile.", "The path of the logfile.");
			messages.C("The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.", "The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.");
			messages.C("The database to test the connection with. If this property is not specified, the default database is used.", "The database to test the connection with. If this property is not specified, the default database is used.");
			messages.C("Displays the NodeId of this machine.", "Displays the NodeId of this machine.");
			messages.C("Displays the version of the driver.", "Displays the version of the driver.");
			messages.C("Installs the license on this machine. This option will prompt you for the type of license and other details.", "Installs the license on this machine. This option will prompt you for the type of license and other details.");
			messages.C("Install remoting service.", "Install remoting service.");
			messages.C("Uninstall remoting service.", "Uninstall remoting service.");
			messages.C("Whether the log is recorded daily (0), weekly (1), or monthly (2). The default is daily", "Whether the log is recorded daily (0), weekly (1), or monthly (2). The default is daily");
			// The stored text has no {0}, unlike its key.
			messages.C("{0} remoting server starts.", "remoting server starts.");
			messages.C("Local port: {0}.", "Local port: {0}.");
			messages.C("Test connection successful.", "Test connection successful.");
			messages.C("The connection string must be specified.", "The connection string must be specified.");
			messages.C("The connection string is {0}.", "The connection string is {0}.");
			messages.C("Incoming connection request from: {0}:{1}.", "Incoming connection request from: {0}:{1}.");
			messages.C("The DSN '{0}' does not exist.", "The DSN '{0}' does not exist.");
			messages.C("{0} remoting server is starting.", "{0} remoting server is starting.");
			messages.C("The remoting server can't write to the log file at '{0}'. Error: {1}.", "The remoting server can't write to the log file at '{0}'. Error: {1}.");
			// From here on the stored texts are Japanese translations, and every one of them keeps
			// the placeholders of its key.
			messages.C("The database '{0}' already exists.", "データベース'{0}'は既に存在しています。");
			messages.C("A privilege for the database '{0}' already exists.", "データベース'{0}'用の特権が既に存在しています。");
			messages.C("Unknown database '{0}'.", "不明なデータベース'{0}'。");
			messages.C("Unknown store procedure '{0}'.", "不明なストアドプロシージャ '{0}'。");
			messages.C("The packet '{0}' is not supported.", "パケット'{0}'はサポートされていません。");
			messages.C("The command '{0}' is not supported.", "コマンド'{0}'はサポートされていません。");
			// SqlFunctions.EvaluateFunction passes this exact key to Messages.Format when it meets
			// a name it does not recognise.
			messages.C("The function '{0}' is not supported.", "関数'{0}'はサポートされていません。");
			messages.C("The SQL statement '{0}' is not supported.", "SQLステートメント'{0}'はサポートされていません。");
			messages.C("Unrecognized keyword: '{0}'.", "未知のキーワード：'{0}'");
			messages.C("The variable '{0}' cannot be found.", "変数'{0}'が見つかりませんでした。");
			messages.C("The table '{0}' cannot be found.", "テーブル'{0}'が見つかりませんでした。");
			// The translation uses {1} before {0}, so its placeholders keep the key's numbers but
			// not the key's order.
			messages.C("The column '{0}' cannot be found in table '{1}'.", "テーブル'{1}'に列'{0}'が見つかりませんでした。");
			messages.C("The column '{0}' cannot be found in result.", "結果に列'{0}'が見つかりませんでした。");
			messages.C("There is an error in the SQL syntax; check the manual that corresponds to your '{0}' for the right syntax for SQL '{1}'", "SQL構文のエラーです。SQL '{1}'の正しい構文について、'{0}'の製品マニュアルをご参照ください。");
			messages.C("The index '{0}' is out of range.", "インデックス'{0}'は範囲外です。");
			messages.C("The operation '{0}' is denied by server.", "操作'{0}'はサーバーから却下されました。");
			messages.C("Access denied for user '{0}'@'{1}'.{2}", "ユーザー'{0}'@'{1}'.{2}に対して、アクセスが却下されました。");
			messages.C("Failure executing the SQL statement '{0}'.", "SQLステートメント'{0}'の実行に失敗しました。");
		}

		/// <summary>
		/// Returns the error message by the messages of the driver.
		/// </summary>
		/// <param name="lang">The language used to return the error message.</param>
		/// <param name="strMsg">The error message used to return.</param>
		/// <returns>The translated error message based on the current message settings.</returns>
		public string Localize(string lang, string strMsg)
		{
			// Defaults to the caller's text, so any other language, or a message with no stored
			// entry, comes back unchanged.
			string result = strMsg;

			// lang must not be null, because calling Equals on it throws a NullReferenceException
			// before the table is consulted. Only a language equal to MessageResources.chg reads
			// the table. For example, with that language, "Unknown database '{0}'." returns its
			// Japanese text, and {0} is still unformatted, since this method does no formatting.
			if (lang.Equals(MessageResources.chg))
			{
				string temp = messages.C(strMsg);

				// A null from the table keeps the caller's text, so this method does not turn a
				// non-null message into null.
				if (temp != null)
				{
					result = temp;
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the error message by the current messages.
		/// </summary>
		/// <param name="strMsg">The error message used to return.</param>
		/// <param name="objs">The parameters of the specified error message.</param>
		/// <returns>The error messages.</returns>
		public static string Format(string strMsg, params object[] objs)
		{
			// Uses the shared Instance, so one table serves every call. The arguments are passed
			// on as given, and a call with no arguments passes an empty array.
			string result = MessageResources.d(Instance, strMsg, objs);
			return result;
		}

		/// <summary>
		/// Creates the exception for the specified error message.
		/// </summary>
		/// <param name="source">The source of the error.</param>
		/// <param name="strMsg">The error message.</param>
		/// <param name="ps">The parameters of the error message.</param>
		/// <returns>The exception object.</returns>
		public static RemotingException CreateError(string source, string strMsg, params object[] ps)
		{
			// Builds the exception from the shared Instance and returns it without throwing it, so
			// callers must throw the result themselves.
			RemotingException result = MessageResources.T(Instance, source, strMsg, ps);
			return result;
		}

		/// <summary>
		/// The message singleton instance.
		/// </summary>
		public static Messages Instance = new Messages();
	}
}
