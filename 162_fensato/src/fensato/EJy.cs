/*
 * Keeps one shared instance, created by the static constructor and stored in M, that maps message
 * text to replacement text, plus static helpers that turn an exception chain into a single string.
 * The protected constructor fills D with pairs whose key is the message as callers pass it and
 * whose value is the text to return. Most pairs are identical, and some differ in wording. u looks
 * in D only when its first argument equals LI.S and otherwise returns the message unchanged. V
 * walks an exception and its inner exceptions recursively, appending each message and stack trace
 * to an EEU builder.
 */
using System;
using System.Data.Common;

namespace fensato
{
    internal class EJy : W
    {
        /// <summary>
        /// Runs once before the type is first used, so M is set before any caller reads it.
        /// </summary>
        static EJy()
        {
            EJy.M = new EJy();
        }

        /// <summary>
        /// Pairs of message key and replacement text; the initializer sets it to null and the
        /// constructor replaces it, so every instance built through the constructor has it filled.
        /// </summary>
        private OJM<string, string> D = null;

        protected EJy()
        {
            // Each n call registers one pair, key first. A lookup in u finds a pair only when the
            // caller passes the key text as d. Where key and value are equal the lookup returns
            // the same text; "Local port: {0}." comes back unchanged, with its placeholder kept
            // for later formatting.
            D = new OJM<string, string>();
            D.n("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
            D.n("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
            // Here the value differs from the key: a caller passing "The request operation timed
            // out." with LI.S gets back "The request operation is timeout.".
            D.n("The request operation timed out.", "The request operation is timeout.");
            D.n("This operation is not supported.", "The operation is not supported.");
            D.n("The {0} protocol is not supported in this version of {1}.", "The {0} protocol is not supported in this version of {1}.");
            D.n("The remoting server can't write to the log file at '{0}'. Error: {1}.", "The remoting server can't write to the log file at '{0}'. Error: {1}.");
            D.n("The connection string cannot be empty.", "The connection string cannot be empty.");
            D.n("The database [{0}] connection string is {1}.", "The database [{0}] connection string is {1}.");
            D.n("Connection test successful.", "Test connection successful.");
            // Key and value have different placeholders: the value keeps only {0}, so an argument
            // meant for {1} is not shown after the lookup.
            D.n("{0} running on port {1}.", "{0} remoting server starts.");
            D.n("{0} remoting server is starting.", "{0} remoting server is starting.");
            D.n("Local port: {0}.", "Local port: {0}.");
            D.n("Error: {0}", "Error: {0}");
            D.n("The remoting daemon cannot be started.", "The remoting daemon could not be started.");
            D.n("Display this help and exit.", "Display this help and exit.");
            D.n("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.");
            D.n("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.");
            D.n("The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.", "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.");
            D.n("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.");
            D.n("The port number to use to listen for TCP/IP connections. The default is 3306.", "The port number to use to listen for TCP/IP connections. The default is 3306.");
            D.n("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", "The maximum number of allowed TCP/IP connections. The default value is 25 connections.");
            D.n("The session timeout time in seconds. The default is 20.", "The session timeout time in seconds. The default is 20.");
            D.n("The path of the configuration file for the daemon.", "The path of configuration file for the daemon.");
            D.n("The protocol used for remoting. The options are MYSQL or TDS. The default value is MYSQL.", "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.");
            D.n("The path of the logfile.", "The path of the logfile.");
            D.n("The verbosity of the log. The options are 1 (errors only) or 2 (informational). The default is 1.", "The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.");
            D.n("The database to test the connection with. If this property is not specified, the default database is used.", "The database to test the connection with. If this property is not specified, the default database is used.");
            D.n("Displays the NodeId of this machine.", "Displays the NodeId of this machine.");
            D.n("Displays the version of the driver.", "Displays the version of the driver.");
            D.n("Installs the license on this machine. This option will prompt you for the type of license and other details.", "Installs the license on this machine. This option will prompt you for the type of license and other details.");
            D.n("Install remoting service.", "Install remoting service.");
            D.n("Uninstall remoting service.", "Uninstall remoting service.");
            D.n("Incoming connection request from {0}:{1}.", "Incoming connection request from: {0}:{1}.");
            D.n("User {0} connected from {1}:{2}.", "User {0} connected from {1}:{2}.");
            D.n("The query failed: '{0}'.", "The query fails, the reason is '{0}'.");
            D.n("The {0} was successful: {1} affected results ({2} ms).", "The {0} was successful: {1} affected results ({2} ms).");
            D.n("The {0} failed: {1}. Error: {2}.", "The {0} failed: {1}. Error: {2}.");
            D.n("The DSN '{0}' does not exist.", "The DSN '{0}' does not exist.");
            D.n("The database '{0}' doesn't exist.", "The database '{0}' doesn't exist.");
            D.n("Invalid operation.", "Invalid operation.");
            D.n("Selected database '{0}'.", "Selected database '{0}'.");
            // The value here is in another language and keeps all three placeholders of the key.
            D.n("Access denied for user '{0}'@'{1}'. {2}", "ユーザー'{0}'@'{1}'.{2}に対して、アクセスが却下されました。");
            D.n("The user {0} does not have the permission for {1}", "The user {0} does not have the permission for {1}");
            D.n("The '{0}' value for parameter {1} in function '{2}' is invalid.", "The '{0}' value for parameter {1} in function '{2}' is invalid.");
            D.n("The Query on multiple databases is not supported.", "The Query on multiple databases is not supported.");
            D.n("Enqueue {0},ts={1}(ms),total={2},used={3},len={4}.", "Enqueue {0},ts={1}(ms),total={2},used={3},len={4}.");
            D.n("Schedule incoming packet,ts={0}(ms),wait={1}(ms),cost={2}(ms),n={3}.", "Schedule incoming packet,ts={0}(ms),wait={1}(ms),cost={2}(ms),n={3}.");
            D.n("Failed attempt to schedule incoming packet,ts={0}(ms),wait={1}(ms),n={2}.", "Failed attempt to schedule incoming packet,ts={0}(ms),wait={1}(ms),n={2}.");
            D.n("Create thread to schedule incoming packet,ts={0}(ms),total={1},used={2},n={3}", "Create thread to schedule incoming packet,ts={0}(ms),total={1},used={2},n={3}");
            D.n("Thread to schedule {0} exited,ts={1}(ms),lifecycle={2}(ms),total={3},used={4},n={5}", "Thread to schedule {0} exited,ts={1}(ms),lifecycle={2}(ms),total={3},used={4},n={5}");
            D.n("Fatal exception to schedule incoming packet,ts={0}(ms),n={1},{2}", "Fatal exception to schedule incoming packet,ts={0}(ms),n={1},{2}");
            D.n("Invalid connection. The current connection could be disconnected or not be available.{0},{1}", "Invalid connection. The current connection could be disconnected or not be available.{0},{1}");
            D.n("No selected database.", "No selected database.");
            D.n("This application is unable to connect to EvdeFen Connect Cloud due to a large number of metadata requests. Please reach out to support@evdefen.com for help resolving this issue.", "This application is unable to connect to EvdeFen Connect Cloud due to a large number of metadata requests. Please reach out to support@evdefen.com for help resolving this issue.");
            D.n("Insufficient filtering condition in WHERE clause for system table '{0}'", "Insufficient filtering condition in WHERE clause for system table '{0}'");
            D.n("Require more threads to schedule SMP packet,max={0},used={1},n={2}. Please set an appropriate value for \"MaxSmpThreadNum\".", "Require more threads to schedule SMP packet,max={0},used={1},n={2}. Please set an appropriate value for \"MaxSmpThreadNum\".");
        }

        /// <summary>
        /// Returns d translated through D when c equals LI.S, and d unchanged otherwise. With c
        /// equal to LI.S and d = "Connection test successful.", D.m gives "Test connection
        /// successful." and that is returned; if PP.sz flags the lookup result, d is returned
        /// instead. c must not be null, because Equals is called on it.
        /// </summary>
        public string u(string c, string d)
        {
            string e = d;
            // flag is true when c differs from LI.S; the branch below handles the matching case.
            bool flag = !c.Equals(LI.S);
            string result;
            if (!flag)
            {
                // Only a lookup result that PP.sz does not flag replaces e, which starts as d.
                string text = D.m(d);
                flag = PP.sz(text);
                if (!flag)
                {
                    e = text;
                }
                result = e;
            }
            else
            {
                result = e;
            }
            return result;
        }

        /// <summary>
        /// Builds a text dump of c and all its inner exceptions, outermost first, and returns it.
        /// For an exception A wrapping B, the result is A's message, separator, A's stack trace and
        /// separator, then "Caused by: " with B's message, separator, B's stack trace and
        /// separator. The separator is PP.atq. c must not be null, since a dereferences it.
        /// </summary>
        public static string V(Exception c)
        {
            EEU eeu = new EEU();
            EJy.a(eeu, c);
            string result = eeu.ToString();
            return result;
        }

        /// <summary>
        /// Writes the top-level exception with no prefix, then hands the inner exception to the
        /// three-argument overload, so every deeper level gets the "Caused by: " prefix.
        /// </summary>
        private static void a(EEU c, Exception d)
        {
            c.GC(d.Message).GC(PP.atq);
            // StackTrace is null for an exception that was never thrown; GC receives whatever
            // value it holds.
            c.GC(d.StackTrace).GC(PP.atq);
            Exception innerException = d.InnerException;
            bool flag = innerException != null;
            if (flag)
            {
                EJy.a(c, innerException, "Caused by: ");
            }
        }

        /// <summary>
        /// Recursive step: each call appends one exception level and recurses while InnerException
        /// is non-null, so the recursion is as deep as the inner-exception chain is long.
        /// </summary>
        private static void a(EEU c, Exception d, string e)
        {
            c.GC(e).GC(d.Message).GC(PP.atq);
            c.GC(d.StackTrace).GC(PP.atq);
            Exception innerException = d.InnerException;
            bool flag = innerException != null;
            if (flag)
            {
                EJy.a(c, innerException, "Caused by: ");
            }
        }

        /// <summary>
        /// Shared instance set by the static constructor; it is a public, writable field, so
        /// assigning it elsewhere replaces it for every reader.
        /// </summary>
        public static EJy M;
    }
}
