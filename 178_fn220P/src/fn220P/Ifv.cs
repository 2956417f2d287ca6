/*
 * Looks up replacement text for English message strings: X returns the mapped text when the
 * language matches fk.X and falls back to the original message otherwise. The table is filled once
 * in the constructor, and the shared instance g is created by the static constructor on first use
 * of the class. Keys are the messages passed in by callers and values are the text returned, so a
 * caller's string must match a key character for character to be replaced. Most values equal their
 * keys, and a few change the wording.
 */
using System;
namespace fn220P {
    internal class Ifv : N {
        /// <summary>
        /// The language is checked first, so a message is returned unchanged for any other
        /// language; the value from messages.t is used only when fc.UY rejects it, otherwise the
        /// original message is kept. A null language throws, since Equals is called on it.
        /// </summary>
        public string X(string language, string message) {
            string result = message;
            if (language.Equals(fk.X)) {
                string translated = messages.t(message);
                if (!fc.UY(translated)) {
                    result = translated;
                }
            }
            return result;
        }
        /// <summary>
        /// Maps each key message to the text X returns for it; the keys include {0}-style
        /// placeholders, and the values repeat them so the same arguments still fit.
        /// </summary>
        private kuf<string, string> messages = null;
        public static Ifv g;
        /// <summary>
        /// Builds the single shared instance once, before g is first read.
        /// </summary>
        static Ifv() {
            g = new Ifv();
        }
        /// <summary>
        /// Protected, so only this class and its subclasses can build a table; the entries below
        /// are the complete set this class knows.
        /// </summary>
        protected Ifv() {
            messages = new kuf<string, string>();
            messages.a("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
            messages.a("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
            // This value rewords the key, so X changes the text even though the meaning stays the
            // same.
            messages.a("The request operation timed out.", "The request operation is timeout.");
            messages.a("This operation is not supported.", "The operation is not supported.");
            messages.a("The {0} protocol is not supported in this version of {1}.", "The {0} protocol is not supported in this version of {1}.");
            messages.a("The remoting server can't write to the log file at '{0}'. Error: {1}.", "The remoting server can't write to the log file at '{0}'. Error: {1}.");
            messages.a("The connection string cannot be empty.", "The connection string cannot be empty.");
            messages.a("The database [{0}] connection string is {1}.", "The database [{0}] connection string is {1}.");
            messages.a("Connection test successful.", "Test connection successful.");
            // This value keeps {0} but has no {1}, so any second argument supplied for it does not
            // appear in the returned text.
            messages.a("{0} running on port {1}.", "{0} remoting server starts.");
            messages.a("{0} remoting server is starting.", "{0} remoting server is starting.");
            messages.a("Local port: {0}.", "Local port: {0}.");
            messages.a("Error: {0}", "Error: {0}");
            messages.a("The remoting daemon cannot be started.", "The remoting daemon could not be started.");
            messages.a("Display this help and exit.", "Display this help and exit.");
            messages.a("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.");
            messages.a("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.");
            messages.a("The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.", "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.");
            messages.a("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.");
            messages.a("The port number to use to listen for TCP/IP connections. The default is 3306.", "The port number to use to listen for TCP/IP connections. The default is 3306.");
            messages.a("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", "The maximum number of allowed TCP/IP connections. The default value is 25 connections.");
            messages.a("The session timeout time in seconds. The default is 20.", "The session timeout time in seconds. The default is 20.");
            messages.a("The path of the configuration file for the daemon.", "The path of configuration file for the daemon.");
            messages.a("The protocol used for remoting. The options are MYSQL or TDS. The default value is MYSQL.", "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.");
            messages.a("The path of the logfile.", "The path of the logfile.");
            messages.a("The verbosity of the log. The options are 1 (errors only) or 2 (informational). The default is 1.", "The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.");
            messages.a("The database to test the connection with. If this property is not specified, the default database is used.", "The database to test the connection with. If this property is not specified, the default database is used.");
            messages.a("Displays the NodeId of this machine.", "Displays the NodeId of this machine.");
            messages.a("Displays the version of the driver.", "Displays the version of the driver.");
            messages.a("Installs the license on this machine. This option will prompt you for the type of license and other details.", "Installs the license on this machine. This option will prompt you for the type of license and other details.");
            messages.a("Install remoting service.", "Install remoting service.");
            messages.a("Uninstall remoting service.", "Uninstall remoting service.");
            messages.a("Incoming connection request from {0}:{1}.", "Incoming connection request from: {0}:{1}.");
            messages.a("User {0} connected from {1}:{2}.", "User {0} connected from {1}:{2}.");
            messages.a("The query failed: '{0}'.", "The query fails, the reason is '{0}'.");
            messages.a("The {0} was successful: {1} affected results ({2} ms).", "The {0} was successful: {1} affected results ({2} ms).");
            messages.a("The {0} failed: {1}. Error: {2}.", "The {0} failed: {1}. Error: {2}.");
            messages.a("The DSN '{0}' does not exist.", "The DSN '{0}' does not exist.");
            messages.a("The database '{0}' doesn't exist.", "The database '{0}' doesn't exist.");
            messages.a("Invalid operation.", "Invalid operation.");
            messages.a("Selected database '{0}'.", "Selected database '{0}'.");
            // This value is in Japanese while the key is English; its placeholders are the same
            // three, though the punctuation around them differs.
            messages.a("Access denied for user '{0}'@'{1}'. {2}", "ユーザー'{0}'@'{1}'.{2}に対して、アクセスが却下されました。");
            messages.a("The user {0} does not have the permission for {1}", "The user {0} does not have the permission for {1}");
            messages.a("The '{0}' value for parameter {1} in function '{2}' is invalid.", "The '{0}' value for parameter {1} in function '{2}' is invalid.");
            messages.a("The Query on multiple databases is not supported.", "The Query on multiple databases is not supported.");
            messages.a("Enqueue incoming packet,ts={0}(ms),total={1},used={2},len={3}.", "Enqueue incoming packet,ts={0}(ms),total={1},used={2},len={3}.");
            messages.a("Scheduling incoming packet,ts={0}(ms),wait={1}(ms),cost={2}(ms),n={3}.", "Scheduling incoming packet,ts={0}(ms),wait={1}(ms),cost={2}(ms),n={3}.");
            messages.a("Failed attempt to schedule incoming packet,ts={0}(ms),wait={1}(ms),n={2}.", "Failed attempt to schedule incoming packet,ts={0}(ms),wait={1}(ms),n={2}.");
            messages.a("Creating thread to schedule incoming packet,ts={0}(ms),total={1},used={2},n={3}", "Creating thread to schedule incoming packet,ts={0}(ms),total={1},used={2},n={3}");
            messages.a("Thread to schedule incoming packet exited,ts={0}(ms),lifecycle={1}(ms),total={2},used={3},n={4}", "Thread to schedule incoming packet exited,ts={0}(ms),lifecycle={1}(ms),total={2},used={3},n={4}");
            messages.a("Fatal exception to schedule incoming packet,ts={0}(ms),n={1},{2}", "Fatal exception to schedule incoming packet,ts={0}(ms),n={1},{2}");
            messages.a("Invalid connection. The current connection could be disconnected or not be available.{0},{1}", "Invalid connection. The current connection could be disconnected or not be available.{0},{1}");
            messages.a("No selected database.", "No selected database.");
            messages.a("This application is unable to connect to EvdeFen Connect Cloud due to a large number of metadata requests. Please reach out to support@evdefen.com for help resolving this issue.", "This application is unable to connect to EvdeFen Connect Cloud due to a large number of metadata requests. Please reach out to support@evdefen.com for help resolving this issue.");
            // The key is given with the placeholder intact, so a caller must pass the unformatted
            // template, not text with the table name already filled in.
            messages.a("Insufficient filtering condition in WHERE clause for system table '{0}'", "Insufficient filtering condition in WHERE clause for system table '{0}'");
        }
    }
}
