/*
 * Holds one shared table that maps each driver message, keyed by its exact English text, to the
 * text shown for one localized language. The constructor fills the table once. Lt looks a message
 * up only when the requested language equals Xos.X; otherwise it returns the input unchanged. The
 * static helpers s and O pass the singleton q, cast to its base Wk, to Xos.d and Xos.y along with
 * the message id and its values. Callers such as Xpa therefore supply only the English text and
 * the arguments.
 */
using System;
using System.Resources;

namespace rjo150g
{
	/// <summary>
	/// These are error messages internal to the driver.
	/// </summary>
	internal sealed class XpH : Wk
	{
		/// <summary>
		/// Message table keyed by the English text that callers pass as msgid. The value is what Lt
		/// returns for the localized language. Only the constructor writes to it, and the methods
		/// here only read it, so every instance, q included, holds the same entries.
		/// </summary>
		private XmQ<string, string> _translatedText = null;

		/// <summary>
		/// Private instance constructor for singleton use.
		/// </summary>
		protected internal XpH() 
		{
			// Each key added below must match the caller's string character for character,
			// including punctuation and placeholders, or the lookup misses and the untranslated
			// text is used.
			_translatedText = new XmQ<string, string>();

			// These are all of the values for driver internal error messages.
			_translatedText.d( "The remoting daemon can not be started.", "The remoting daemon can not be started." );
			_translatedText.d( "The MySQL Remoting feature is only available with the Professional or Enterprise server license of the {0}.", "The MySQL Remoting feature is only available with the Professional, Enterprise and Server license of the {0}." );
			_translatedText.d( "The TDS Remoting feature is only available with an Enterprise server license of the {0}.", "The TDS Remoting feature is only available with the Enterprise license of the {0}." );
			_translatedText.d( "The variable name cannot be empty.", "The variable name cannot be empty." );
			_translatedText.d( "Unknown command.", "Unknown command." );
			_translatedText.d( "The connection is not open.", "The connection is not open." );
			_translatedText.d( "The database name cannot be empty.", "The database name cannot be empty." );
			_translatedText.d( "The connection string cannot be empty.", "The connection string cannot be empty." );
			_translatedText.d( "The provider prefix cannot be empty.", "The provider prefix cannot be empty." );
			_translatedText.d( "The connection cannot be null.", "The connection cannot be null." );
			_translatedText.d( "The property bag cannot be null.", "The property bag cannot be null." );
			_translatedText.d( "The SQL text cannot be null.", "The SQL text cannot be null." );
			_translatedText.d( "The procedure name cannot be null.", "The procedure name cannot be null." );
			_translatedText.d( "The function name cannot be null.", "The function name cannot be null." );
			_translatedText.d( "The parameters cannot be null.", "The parameters cannot be null." );
			_translatedText.d( "The schema database cannot be null.", "The schema database cannot be null." );
			_translatedText.d( "No database selected.", "No database selected." );
			_translatedText.d( "Database Changed.", "Database Changed." );
			_translatedText.d( "No prepared SQL statement.", "No prepared SQL statement." );
			_translatedText.d( "Parameters to a stored procedure must be explicitly named. Pass the variable name and value as a parameter to the stored procedure. \r\nFor example, \r\nset @param1=123 \r\ncall myproc(@param1)", "Parameters to a stored procedure must be explicitly named. Pass the variable name and value as a parameter to the stored procedure. \r\nFor example, \r\nset @param1,123 \r\ncall myproc(@param1)" );
			_translatedText.d( "The type of the parameters specified is not valid.", "The type of the parameters specified is not valid." );
			_translatedText.d( "The number of parameters specified is not valid.", "The number of parameters specified is not valid." );
			// This group covers the wire protocol: handshakes, packet headers and sizes, expected
			// EOF and response packets, and building handshake, EOF, field, data and result set
			// header packets.
			_translatedText.d( "Handshake is necessary for communication.", "Handshake is necessary for communication." );
			_translatedText.d( "The column index is not supported from nonquery result.", "The column index is not supported from nonquery result." );
			_translatedText.d( "The statement is not prepared.", "The statement is not prepared." );
			_translatedText.d( "No current row.", "No current row." );
			_translatedText.d( "Invalid row packet.", "Invalid row packet." );
			_translatedText.d( "Invalid column count.", "Invalid column count." );
			_translatedText.d( "Invalid packet header.", "Invalid packet header." );
			_translatedText.d( "Invalid packet size.", "Invalid packet size." );
			_translatedText.d( "Invalid handshake authentication packet.", "Invalid handshake authentication packet." );
			_translatedText.d( "The protocol version must greater than 4.1.", "The protocol version must greater than 4.1." );
			_translatedText.d( "The driver supports only version 10 of the protocol.", "The driver supports only version 10 of the protocol." );
			_translatedText.d( "Invalid authentication switch request packet", "Invalid authentication switch request packet" );
			_translatedText.d( "Expect an EOF packet.", "Expect an EOF packet." );
			_translatedText.d( "Invalid response packet from server.", "Invalid response packet from server." );
			_translatedText.d( "No expected response packet from server.", "No expected response packet from server." );
			_translatedText.d( "Error creating handshake initialization packet.", "Error creating handshake initialization packet." );
			_translatedText.d( "Error creating EOF packet.", "Error creating EOF packet." );
			_translatedText.d( "Error creating field packet.", "Error creating field packet." );
			_translatedText.d( "Error creating data packet.", "Error creating data packet." );
			_translatedText.d( "Error creating result set header packet.", "Error creating result set header packet." );
			_translatedText.d( "Cannot list fields for table", "Cannot list fields for table" );
			_translatedText.d( "The operation is timeout.", "The operation is timeout.");
			_translatedText.d( "Empty statement.", "Empty statement." );
			_translatedText.d( "Syntax error.", "Syntax error." );
			_translatedText.d( "The primary key must be the only criteria of SQL statement.", "The primary key must be the only criteria of SQL statement." );
			_translatedText.d( "LIKE or WHERE clause is missing.", "LIKE or WHERE clause is missing." );
			_translatedText.d( "FROM clause is missing.", "FROM clause is missing." );
			_translatedText.d( "The input parameters count are not matched.", "The input parameters count are not matched." );
			_translatedText.d( "No 'PROCEDURE' or 'FUNCTION' defines.", "No 'PROCEDURE' or 'FUNCTION' defines." );
			_translatedText.d( "The data packet cannot be null.", "The data packet cannot be null." );
			_translatedText.d( "Cannot read bytes from the stream.", "Cannot read bytes from the stream." );
			_translatedText.d( "Cannot write bytes to the stream.", "Cannot write bytes to the stream." );
			_translatedText.d( "No parser or statement.", "No parser or statement." );
			_translatedText.d( "The stream mode is expected.", "The stream mode is expected." );
			// From here on, the entries are the daemon's command-line help texts and its startup
			// and logging messages. They share the table and the lookup used for driver errors.
			_translatedText.d( "Display this help and exit.", "Display this help and exit.");
			_translatedText.d( "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.");
			_translatedText.d( "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.");
			_translatedText.d( "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.", "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.");
			_translatedText.d( "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.");
			// The defaults named in these help texts, such as port 3306, 25 connections and 20
			// seconds, are only text here. Nothing in this class applies them.
			_translatedText.d( "The port number to use to listen for TCP/IP connections. The default is 3306.", "The port number to use to listen for TCP/IP connections. The default is 3306.");
			_translatedText.d( "The maximum number of allowed TCP/IP connections. The default value is 25 connections.", "The maximum number of allowed TCP/IP connections. The default value is 25 connections.");
			_translatedText.d( "The session timeout time in seconds. The default is 20.", "The session timeout time in seconds. The default is 20.");
			_translatedText.d( "The path of configuration file for the daemon.", "The path of configuration file for the daemon.");
			_translatedText.d( "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.", "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.");
			_translatedText.d( "The path of the logfile.", "The path of the logfile.");
            _translatedText.d("The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.", "The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.");
			_translatedText.d( "The database to test the connection with. If this property is not specified, the default database is used.", "The database to test the connection with. If this property is not specified, the default database is used.");
			_translatedText.d( "Displays the NodeId of this machine.", "Displays the NodeId of this machine.");
			_translatedText.d( "Displays the version of the driver.", "Displays the version of the driver.");
			_translatedText.d( "Installs the license on this machine. This option will prompt you for the type of license and other details.", "Installs the license on this machine. This option will prompt you for the type of license and other details.");
			_translatedText.d( "Install remoting service.", "Install remoting service.");
			_translatedText.d( "Uninstall remoting service.", "Uninstall remoting service.");
			_translatedText.d( "Whether the log is recorded daily (0), weekly (1), or monthly (2). The default is daily", "Whether the log is recorded daily (0), weekly (1), or monthly (2). The default is daily");
			_translatedText.d( "{0} remoting server starts.", "remoting server starts.");
			// These status messages keep their {0} and {1} markers in the key so it matches the
			// caller's format string. The values themselves are passed separately through s.
			_translatedText.d( "Local port: {0}.", "Local port: {0}.");
			_translatedText.d( "Test connection successful.", "Test connection successful.");
			_translatedText.d( "The connection string must be specified.", "The connection string must be specified.");
			_translatedText.d( "The connection string is {0}.", "The connection string is {0}.");
			_translatedText.d( "Incoming connection request from: {0}:{1}.", "Incoming connection request from: {0}:{1}.");
			_translatedText.d( "The DSN '{0}' does not exist.", "The DSN '{0}' does not exist.");	
			_translatedText.d( "{0} remoting server is starting.", "{0} remoting server is starting.");
			_translatedText.d( "The remoting server can't write to the log file at '{0}'. Error: {1}.", "The remoting server can't write to the log file at '{0}'. Error: {1}.");											
													
			// Entries from here on map to Japanese text, so for the localized language these
			// database, parser, SQL and access errors come back translated while the earlier
			// groups stay English.
			_translatedText.d( "The database '{0}' already exists.", "データベース'{0}'は既に存在しています。" );
			_translatedText.d( "A privilege for the database '{0}' already exists.", "データベース'{0}'用の特権が既に存在しています。" );
			_translatedText.d( "Unknown database '{0}'.", "不明なデータベース'{0}'。" );
			_translatedText.d( "Unknown store procedure '{0}'.", "不明なストアドプロシージャ '{0}'。" );
			_translatedText.d( "The packet '{0}' is not supported.", "パケット'{0}'はサポートされていません。" );
			_translatedText.d( "The command '{0}' is not supported.", "コマンド'{0}'はサポートされていません。" );
			// Xpa passes this exact key when it is given a function name it does not handle, with
			// the upper-cased name as the value.
			_translatedText.d( "The function '{0}' is not supported.", "関数'{0}'はサポートされていません。" );
			_translatedText.d( "The SQL statement '{0}' is not supported.", "SQLステートメント'{0}'はサポートされていません。" );
			_translatedText.d( "Unrecognized keyword: '{0}'.", "未知のキーワード：'{0}'");
			_translatedText.d( "The variable '{0}' cannot be found.", "変数'{0}'が見つかりませんでした。" );
			_translatedText.d( "The table '{0}' cannot be found.", "テーブル'{0}'が見つかりませんでした。" );
			// The translation puts {1} before {0}. A numbered placeholder takes the argument at
			// that position wherever it appears, so callers still pass the column first and the
			// table second.
			_translatedText.d( "The column '{0}' cannot be found in table '{1}'.", "テーブル'{1}'に列'{0}'が見つかりませんでした。" );
			_translatedText.d( "The column '{0}' cannot be found in result.", "結果に列'{0}'が見つかりませんでした。" );
            // This entry also reorders its placeholders, placing the SQL text {1} ahead of the
            // product name {0}.
            _translatedText.d("There is an error in the SQL syntax; check the manual that corresponds to your '{0}' for the right syntax for SQL '{1}'", "SQL構文のエラーです。SQL '{1}'の正しい構文について、'{0}'の製品マニュアルをご参照ください。");
			_translatedText.d( "The index '{0}' is out of range.", "インデックス'{0}'は範囲外です。" );
			_translatedText.d( "The operation '{0}' is denied by server.", "操作'{0}'はサーバーから却下されました。" );
            _translatedText.d("Access denied for user '{0}'@'{1}'.{2}", "ユーザー'{0}'@'{1}'.{2}に対して、アクセスが却下されました。");
			// Last entry. A new message needs its own d call in this constructor, keyed by the
			// English text exactly as callers will pass it.
			_translatedText.d( "Failure executing the SQL statement '{0}'.", "SQLステートメント'{0}'の実行に失敗しました。" );
		}

		/// <summary>
		/// 根据本地化情况，决定是否返回翻译词句
		/// </summary>
		/// <param name="language">语言代码</param>
		/// <param name="message">可选英文词句</param>
		/// <returns>词句串</returns>
		public string Lt(string language, string message)
		{
			// The message itself is the default result. It is returned when the language is not
			// Xos.X or when no entry is found.
			string result = message;
			// Equals is called on language, so a null language throws NullReferenceException
			// rather than falling back to the English text.
			if (language.Equals(Xos.X))
                {
                    // The message is the key. For example, Lt(Xos.X, "Unknown database '{0}'.")
                    // yields the Japanese pattern with {0} still in it, because Lt fills no
                    // placeholders.
                    string str = _translatedText.I(message);
                    // A null lookup result leaves the English message in place.
                    if (str != null) 
                        result = str; 
                }
			return result;
		}


		/// <summary>
		/// Callers such as Xpa use this entry point. It hands the shared instance q to Xos.d as its
		/// Wk, together with the English msgid and the format values, and returns the string Xos.d
		/// produces.
		/// </summary>
		public static string s( string msgid, params object[] values )
		{
			string str = Xos.d((Wk)q, msgid, values);
			return str;
		}

		/// <summary>
		/// Works like s but builds an error. The source, msgid and values go with q to Xos.y, and
		/// the resulting XHa is returned; the caller decides whether to throw it.
		/// </summary>
		public static XHa O( string source, string msgid, params object[] values )
		{
			XHa exception = Xos.y((Wk)q, source, msgid, values);
			return exception;
		}

		// Singleton instace of this class
		public static XpH q = new XpH();
	}
}
