/*
 * Holds one shared resource manager, r, whose constructor fills a dictionary that maps message
 * keys to the text to show. ta looks a key up only for the language equal to XbZ.U. For any other
 * language, or for a key not in the table, ta returns the key itself. p and K give r, a key and
 * format arguments to XbZ.j and XbZ.c to get a message string or an XeW exception. Callers such as
 * XSS.w pass literal keys, so those keys must match the entries here character for character to
 * have a mapping.
 */
using System;

namespace rno150J
{
    /// <summary>The resource manager for MySqlRemoting</summary>
    internal sealed class XSY : DR
    {
        /// <summary>A dictionary of the localized resource strings</summary>
        private XFF<string, string> translations = null;

        /// <summary>Constructs a new instance of the resource manager</summary>
        protected internal XSY()
        {
            // The table is filled once per instance, and the static r is the instance that p and K
            // use, so these entries are fixed when r is created.
            translations = new XFF<string, string>();

            // In most entries the key and the value are the same text; where they differ, the
            // value is what ta returns under XbZ.U.
            translations.c("The remoting daemon can not be started.",
                "The remoting daemon can not be started.");
            // The two license entries store wording that differs from their keys, so a lookup
            // returns the value's list of license kinds, not the key's.
            translations.c("The MySQL Remoting feature is only available with the Professional or Enterprise server license of the {0}.",
                "The MySQL Remoting feature is only available with the Professional, Enterprise and Server license of the {0}.");
            translations.c("The TDS Remoting feature is only available with an Enterprise server license of the {0}.",
                "The TDS Remoting feature is only available with the Enterprise license of the {0}.");
            translations.c("The variable name cannot be empty.",
                "The variable name cannot be empty.");

            // Messages for connection, session and argument checks that the remoting code can
            // raise; each key has no placeholders, so no format arguments are needed.
            translations.c("Unknown command.",
                "Unknown command.");
            translations.c("The connection is not open.",
                "The connection is not open.");
            translations.c("The database name cannot be empty.",
                "The database name cannot be empty.");
            translations.c("The connection string cannot be empty.",
                "The connection string cannot be empty.");
            translations.c("The provider prefix cannot be empty.",
                "The provider prefix cannot be empty.");
            translations.c("The connection cannot be null.",
                "The connection cannot be null.");
            translations.c("The property bag cannot be null.",
                "The property bag cannot be null.");
            translations.c("The SQL text cannot be null.",
                "The SQL text cannot be null.");
            translations.c("The procedure name cannot be null.",
                "The procedure name cannot be null.");
            translations.c("The function name cannot be null.",
                "The function name cannot be null.");
            translations.c("The parameters cannot be null.",
                "The parameters cannot be null.");
            translations.c("The schema database cannot be null.",
                "The schema database cannot be null.");
            translations.c("No database selected.",
                "No database selected.");
            translations.c("Database Changed.",
                "Database Changed.");
            translations.c("No prepared SQL statement.",
                "No prepared SQL statement.");
            translations.c("Parameters to a stored procedure must be explicitly named. Pass the variable name and value as a parameter to the stored procedure. \r\nFor example, \r\nset @param1=123 \r\ncall myproc(@param1)",
               "Parameters to a stored procedure must be explicitly named. Pass the variable name and value as a parameter to the stored procedure. \r\nFor example, \r\nset @param1,123 \r\ncall myproc(@param1)");
            translations.c("The type of the parameters specified is not valid.",
                "The type of the parameters specified is not valid.");
            translations.c("The number of parameters specified is not valid.",
                "The number of parameters specified is not valid.");
            // Handshake and packet parsing messages, used when data read from a client socket does
            // not match the expected layout.
            translations.c("Handshake is necessary for communication.",
                "Handshake is necessary for communication.");
            translations.c("The column index is not supported from nonquery result.",
                "The column index is not supported from nonquery result.");
            translations.c("The statement is not prepared.",
                "The statement is not prepared.");
            translations.c("No current row.",
                "No current row.");
            translations.c("Invalid row packet.",
                "Invalid row packet.");
            translations.c("Invalid column count.",
                "Invalid column count.");
            translations.c("Invalid packet header.",
                "Invalid packet header.");
            translations.c("Invalid packet size.",
                "Invalid packet size.");
            translations.c("Invalid handshake authentication packet.",
                "Invalid handshake authentication packet.");
            // Protocol version limits appear only as message text here; nothing in this class
            // enforces them.
            translations.c("The protocol version must greater than 4.1.",
                "The protocol version must greater than 4.1.");
            translations.c("The driver supports only version 10 of the protocol.",
                "The driver supports only version 10 of the protocol.");
            translations.c("Invalid authentication switch request packet",
                "Invalid authentication switch request packet");
            translations.c("Expect an EOF packet.",
                "Expect an EOF packet.");
            translations.c("Invalid response packet from server.",
                "Invalid response packet from server.");
            translations.c("No expected response packet from server.",
                "No expected response packet from server.");
            translations.c("Error creating handshake initialization packet.",
                "Error creating handshake initialization packet.");
            translations.c("Error creating EOF packet.",
                "Error creating EOF packet.");
            translations.c("Error creating field packet.",
                "Error creating field packet.");
            translations.c("Error creating data packet.",
                "Error creating data packet.");
            translations.c("Error creating result set header packet.",
                "Error creating result set header packet.");
            translations.c("Cannot list fields for table",
                "Cannot list fields for table");
            translations.c("The operation is timeout.",
                "The operation is timeout.");
            // Messages about parsing SQL statements sent by clients, from an empty statement to
            // missing clauses or a wrong parameter count.
            translations.c("Empty statement.",
                "Empty statement.");
            translations.c("Syntax error.",
                "Syntax error.");
            translations.c("The primary key must be the only criteria of SQL statement.",
                "The primary key must be the only criteria of SQL statement.");
            translations.c("LIKE or WHERE clause is missing.",
                "LIKE or WHERE clause is missing.");
            translations.c("FROM clause is missing.",
                "FROM clause is missing.");
            translations.c("The input parameters count are not matched.",
                "The input parameters count are not matched.");
            translations.c("No 'PROCEDURE' or 'FUNCTION' defines.",
                "No 'PROCEDURE' or 'FUNCTION' defines.");
            // Stream I/O messages, raised when bytes cannot be read from or written to the
            // underlying stream.
            translations.c("The data packet cannot be null.",
                "The data packet cannot be null.");
            translations.c("Cannot read bytes from the stream.",
                "Cannot read bytes from the stream.");
            translations.c("Cannot write bytes to the stream.",
                "Cannot write bytes to the stream.");
            translations.c("No parser or statement.",
                "No parser or statement.");
            translations.c("The stream mode is expected.",
                "The stream mode is expected.");
            // Help texts for the daemon's command-line options; the defaults they name, such as
            // port 3306, 25 connections or a 20-second timeout, are only wording and are not
            // applied here.
            translations.c("Display this help and exit.",
                "Display this help and exit.");
            translations.c("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.",
                "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.");
            translations.c("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.",
                "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.");
            translations.c("The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.",
                "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.");
            translations.c("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.",
                "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.");
            translations.c("The port number to use to listen for TCP/IP connections. The default is 3306.",
                "The port number to use to listen for TCP/IP connections. The default is 3306.");
            translations.c("The maximum number of allowed TCP/IP connections. The default value is 25 connections.",
                "The maximum number of allowed TCP/IP connections. The default value is 25 connections.");
            translations.c("The session timeout time in seconds. The default is 20.",
                "The session timeout time in seconds. The default is 20.");
            translations.c("The path of configuration file for the daemon.",
                "The path of configuration file for the daemon.");
            translations.c("The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.",
                "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.");
            translations.c("The path of the logfile.",
                "The path of the logfile.");
            translations.c("The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.",
                "The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.");
            translations.c("The database to test the connection with. If this property is not specified, the default database is used.",
                "The database to test the connection with. If this property is not specified, the default database is used.");
            translations.c("Displays the NodeId of this machine.",
                "Displays the NodeId of this machine.");
            translations.c("Displays the version of the driver.",
                "Displays the version of the driver.");
            translations.c("Installs the license on this machine. This option will prompt you for the type of license and other details.",
                "Installs the license on this machine. This option will prompt you for the type of license and other details.");
            translations.c("Install remoting service.",
                "Install remoting service.");
            translations.c("Uninstall remoting service.",
                "Uninstall remoting service.");
            // The numbers 0, 1 and 2 in this help text are the values the option expects, as
            // stated in the text; no mapping to them exists in this class.
            translations.c("Whether the log is recorded daily (0), weekly (1), or monthly (2). The default is daily",
                "Whether the log is recorded daily (0), weekly (1), or monthly (2). The default is daily");
            // The stored text for this key has no {0}, so under XbZ.U an argument passed with it
            // does not show in the result.
            translations.c("{0} remoting server starts.",
                "remoting server starts.");
            // Log and start-up messages with placeholders; {0} and {1} are filled from the args
            // passed to p, for example a host and a port for the incoming-connection line.
            translations.c("Local port: {0}.",
                "Local port: {0}.");
            translations.c("Test connection successful.",
                "Test connection successful.");
            translations.c("The connection string must be specified.",
                "The connection string must be specified.");
            translations.c("The connection string is {0}.",
                "The connection string is {0}.");
            translations.c("Incoming connection request from: {0}:{1}.",
                "Incoming connection request from: {0}:{1}.");
            // A DSN name passed as the argument is placed between the quotes.
            translations.c("The DSN '{0}' does not exist.",
                "The DSN '{0}' does not exist.");
            translations.c("{0} remoting server is starting.",
                "{0} remoting server is starting.");
            translations.c("The remoting server can't write to the log file at '{0}'. Error: {1}.",
                "The remoting server can't write to the log file at '{0}'. Error: {1}.");

            // From here on, each value is Japanese text, so under XbZ.U these messages come back
            // in Japanese while the entries above come back in English.
            translations.c("The database '{0}' already exists.",
                "データベース'{0}'は既に存在しています。");
            translations.c("A privilege for the database '{0}' already exists.",
                "データベース'{0}'用の特権が既に存在しています。");
            translations.c("Unknown database '{0}'.",
                "不明なデータベース'{0}'。");
            translations.c("Unknown store procedure '{0}'.",
                "不明なストアドプロシージャ '{0}'。");
            translations.c("The packet '{0}' is not supported.",
                "パケット'{0}'はサポートされていません。");
            translations.c("The command '{0}' is not supported.",
                "コマンド'{0}'はサポートされていません。");
            // XSS.w passes this key with the upper-cased function name when it meets a function it
            // does not handle.
            translations.c("The function '{0}' is not supported.",
                "関数'{0}'はサポートされていません。");
            translations.c("The SQL statement '{0}' is not supported.",
                "SQLステートメント'{0}'はサポートされていません。");
            translations.c("Unrecognized keyword: '{0}'.",
                "未知のキーワード：'{0}'");
            translations.c("The variable '{0}' cannot be found.",
                "変数'{0}'が見つかりませんでした。");
            translations.c("The table '{0}' cannot be found.",
                "テーブル'{0}'が見つかりませんでした。");
            // The stored text puts {1} before {0}; because placeholders are filled by index, with
            // arguments ("ID", "Users") the table name Users still goes into {1} and ID into {0}.
            translations.c("The column '{0}' cannot be found in table '{1}'.",
                "テーブル'{1}'に列'{0}'が見つかりませんでした。");
            translations.c("The column '{0}' cannot be found in result.",
                "結果に列'{0}'が見つかりませんでした。");
            // Two placeholders: {0} names the product whose manual is meant and {1} holds the SQL
            // text; the stored text keeps both indexes.
            translations.c("There is an error in the SQL syntax; check the manual that corresponds to your '{0}' for the right syntax for SQL '{1}'",
                "SQL構文のエラーです。SQL '{1}'の正しい構文について、'{0}'の製品マニュアルをご参照ください。");
            translations.c("The index '{0}' is out of range.",
                "インデックス'{0}'は範囲外です。");
            translations.c("The operation '{0}' is denied by server.",
                "操作'{0}'はサーバーから却下されました。");
            // In the key, {2} directly follows the host with no separator, so a third argument
            // must bring its own spacing.
            translations.c("Access denied for user '{0}'@'{1}'.{2}",
                "ユーザー'{0}'@'{1}'.{2}に対して、アクセスが却下されました。");
            translations.c("Failure executing the SQL statement '{0}'.",
                "SQLステートメント'{0}'の実行に失敗しました。");
        }

        /// <summary>
        /// Returns the real resource string
        /// </summary>
        /// <param name="lang">The language used</param>
        /// <param name="key">The resource string key</param>
        /// <returns>The resource string</returns>
        public string ta(string lang, string key)
        {
            // Starting from the key means the key itself is the result whenever no table entry
            // applies.
            string text = key;

            // lang must not be null, because Equals is called on it; only a language equal to
            // XbZ.U consults the table.
            bool otherLanguage = !lang.Equals(XbZ.U);
            if (!otherLanguage)
            {
                // A key that is not in the table comes back null here, which the next check treats
                // as "no entry" and keeps the key.
                string translated = translations.c(key);
                if (translated != null) text = translated;
            }

            // Example: ta(XbZ.U, "Syntax error.") returns the stored value, while ta with another
            // language, or with an unlisted key such as "Unknown table.", returns that key
            // unchanged.
            string result = text;
            return result;
        }

        /// <summary>
        /// Gets the real resource string
        /// </summary>
        /// <param name="key">The resource string key</param>
        /// <param name="args">The format arguments</param>
        /// <returns>The resource string</returns>
        public static string p(string key, params object[] args)
        {
            // Gives the shared manager r, the key and the arguments to XbZ.j and returns its text;
            // this is the entry point that XSS.w uses for its unsupported-function message.
            string text = XbZ.j(r, key, args);
            return text;
        }

        /// <summary>
        /// Gets the real resource exception
        /// </summary>
        /// <param name="source">The source of the exception</param>
        /// <param name="key">The resource string key</param>
        /// <param name="args">The format arguments</param>
        /// <returns>The resource exception</returns>
        public static XeW K(string source, string key, params object[] args)
        {
            // The exception from XbZ.c is returned, not thrown, so a caller must throw the result
            // of K itself.
            XeW exception = XbZ.c(r, source, key, args);
            return exception;
        }

        /// <summary>The resource manager</summary>
        public static XSY r = new XSY();
    }
}
