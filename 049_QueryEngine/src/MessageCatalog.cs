/*
 * Process-wide catalog that maps English message texts to the text shown for the Japanese culture.
 * The static constructor builds the single Instance, whose constructor loads every pair into a
 * SynchronizedTable through Swap. Translate looks a text up only when the requested culture is
 * Localization.JapaneseCulture. Most stored values repeat the English key or reword it slightly,
 * and one access-denied message holds Japanese text.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// Instances are built only through the protected constructor, so the shown code creates just
    /// the one held in Instance.
    /// </summary>
    internal class MessageCatalog : ErrorCatalogBase
    {
        /// <summary>
        /// Assigned once by the static constructor; it is a public field, not readonly.
        /// </summary>
        public static MessageCatalog Instance;

        /// <summary>
        /// Runs before the first use of the type, so Instance is populated before any caller can
        /// read it.
        /// </summary>
        static MessageCatalog()
        {
            Instance = new MessageCatalog();
        }

        /// <summary>
        /// Keys are the English texts callers pass to Translate, and values are the texts returned
        /// for the Japanese culture.
        /// </summary>
        private SynchronizedTable<string, string> translations = null;

        protected MessageCatalog() : base()
        {
            // The table is created first because every Swap call below needs it.
            translations = new SynchronizedTable<string, string>();

            // Many entries map a text to itself, so Translate returns the same string for them
            // under either culture.
            translations.Swap("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
            translations.Swap("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
            // Here the value rewords the key, so the Japanese culture gets a different English
            // sentence.
            translations.Swap("The request operation timed out.", "The request operation is timeout.");
            translations.Swap("This operation is not supported.", "The operation is not supported.");
            translations.Swap("The {0} protocol is not supported in this version of {1}.", "The {0} protocol is not supported in this version of {1}.");
            translations.Swap("The remoting server can't write to the log file at '{0}'. Error: {1}.", "The remoting server can't write to the log file at '{0}'. Error: {1}.");
            translations.Swap("The connection string cannot be empty.", "The connection string cannot be empty.");
            translations.Swap("The database [{0}] connection string is {1}.", "The database [{0}] connection string is {1}.");
            translations.Swap("Connection test successful.", "Test connection successful.");
            // The value keeps {0} but not {1}, so once translated the port argument no longer
            // appears when the text is formatted.
            translations.Swap("{0} running on port {1}.", "{0} remoting server starts.");
            translations.Swap("{0} remoting server is starting.", "{0} remoting server is starting.");
            translations.Swap("Local port: {0}.", "Local port: {0}.");
            translations.Swap("Error: {0}", "Error: {0}");
            translations.Swap("The remoting daemon cannot be started.", "The remoting daemon could not be started.");
            translations.Swap("Display this help and exit.", "Display this help and exit.");
            translations.Swap("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.");
            translations.Swap("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.");
            translations.Swap("The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.", "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.");
            translations.Swap("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.");
            // Defaults named in help texts such as this are literal wording only and are not set
            // by this class.
            translations.Swap("The port number to use to listen for TCP/IP connections. The default is 3306.", "The port number to use to listen for TCP/IP connections. The default is 3306.");
            translations.Swap("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", "The maximum number of allowed TCP/IP connections. The default value is 25 connections.");
            translations.Swap("The session timeout time in seconds. The default is 20.", "The session timeout time in seconds. The default is 20.");
            translations.Swap("The path of the configuration file for the daemon.", "The path of configuration file for the daemon.");
            translations.Swap("The protocol used for remoting. The options are MYSQL or TDS. The default value is MYSQL.", "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.");
            translations.Swap("The path of the logfile.", "The path of the logfile.");
            translations.Swap("The verbosity of the log. The options are 1 (errors only) or 2 (informational). The default is 1.", "The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.");
            translations.Swap("The database to test the connection with. If this property is not specified, the default database is used.", "The database to test the connection with. If this property is not specified, the default database is used.");
            translations.Swap("Displays the NodeId of this machine.", "Displays the NodeId of this machine.");
            translations.Swap("Displays the version of the driver.", "Displays the version of the driver.");
            translations.Swap("Installs the license on this machine. This option will prompt you for the type of license and other details.", "Installs the license on this machine. This option will prompt you for the type of license and other details.");
            translations.Swap("Install remoting service.", "Install remoting service.");
            translations.Swap("Uninstall remoting service.", "Uninstall remoting service.");
            // The value adds a colon after "from" and keeps both placeholders.
            translations.Swap("Incoming connection request from {0}:{1}.", "Incoming connection request from: {0}:{1}.");
            translations.Swap("User {0} connected from {1}:{2}.", "User {0} connected from {1}:{2}.");
            // The value rephrases the sentence but keeps the single {0}.
            translations.Swap("The query failed: '{0}'.", "The query fails, the reason is '{0}'.");
            translations.Swap("The {0} was successful: {1} affected results ({2} ms).", "The {0} was successful: {1} affected results ({2} ms).");
            translations.Swap("The {0} failed: {1}. Error: {2}.", "The {0} failed: {1}. Error: {2}.");
            translations.Swap("The DSN '{0}' does not exist.", "The DSN '{0}' does not exist.");
            translations.Swap("The database '{0}' doesn't exist.", "The database '{0}' doesn't exist.");
            translations.Swap("Invalid operation.", "Invalid operation.");
            translations.Swap("Selected database '{0}'.", "Selected database '{0}'.");
            // The one value written in Japanese; it carries the same {0}, {1} and {2} placeholders
            // as its key.
            translations.Swap("Access denied for user '{0}'@'{1}'. {2}", "ユーザー'{0}'@'{1}'.{2}に対して、アクセスが却下されました。");
            translations.Swap("The user {0} does not have the permission for {1}", "The user {0} does not have the permission for {1}");
            translations.Swap("The '{0}' value for parameter {1} in function '{2}' is invalid.", "The '{0}' value for parameter {1} in function '{2}' is invalid.");
            translations.Swap("The Query on multiple databases is not supported.", "The Query on multiple databases is not supported.");
            // These packet-scheduling log texts map to themselves, and each value has the same
            // placeholders as its key.
            translations.Swap("Enqueue incoming packet,ts={0}(ms),total={1},used={2},len={3}.", "Enqueue incoming packet,ts={0}(ms),total={1},used={2},len={3}.");
            translations.Swap("Schedule incoming packet,ts={0}(ms),wait={1}(ms),cost={2}(ms),n={3}.", "Schedule incoming packet,ts={0}(ms),wait={1}(ms),cost={2}(ms),n={3}.");
            translations.Swap("Failed attempt to schedule incoming packet,ts={0}(ms),wait={1}(ms),n={2}.", "Failed attempt to schedule incoming packet,ts={0}(ms),wait={1}(ms),n={2}.");
            translations.Swap("Creating thread to schedule incoming packet,ts={0}(ms),total={1},used={2},n={3}", "Creating thread to schedule incoming packet,ts={0}(ms),total={1},used={2},n={3}");
            translations.Swap("Thread to schedule incoming packet exited,ts={0}(ms),lifecycle={1}(ms),total={2},used={3},n={4}", "Thread to schedule incoming packet exited,ts={0}(ms),lifecycle={1}(ms),total={2},used={3},n={4}");
            translations.Swap("Fatal exception to schedule incoming packet,ts={0}(ms),n={1},{2}", "Fatal exception to schedule incoming packet,ts={0}(ms),n={1},{2}");
            translations.Swap("Invalid connection. The current connection could be disconnected or not be available.{0},{1}", "Invalid connection. The current connection could be disconnected or not be available.{0},{1}");
            translations.Swap("No selected database.", "No selected database.");
            translations.Swap("This application is unable to connect to EvdeFen Connect Cloud due to a large number of metadata requests. Please reach out to support@evdefen.com for help resolving this issue.", "This application is unable to connect to EvdeFen Connect Cloud due to a large number of metadata requests. Please reach out to support@vendor.example for help resolving this issue.");
            // Last entry: any text not listed in this constructor comes back from Translate
            // unchanged.
            translations.Swap("Insufficient filtering condition in WHERE clause for system table '{0}'", "Insufficient filtering condition in WHERE clause for system table '{0}'");
        }

        /// <summary>Translate text into the given culture.
        /// If no translation is found, the original text is returned.</summary>
        /// <param name="culture">the target culture</param>
        /// <param name="text">text to be translated</param>
        /// <returns>Localized text or the original text if no translation exists</returns>
        public string Translate(string culture, string text)
        {
            // Defaults to the input text, so other cultures and texts without a usable entry
            // return it unchanged.
            string toReturn = text;
            // Equals is called on culture, so culture must be non-null. A stored value is used
            // only when it is non-empty, so an empty value also falls back to text.
            if ((culture.Equals(Localization.JapaneseCulture) && (StringUtil.IsNullOrEmpty((string) ((string) this.translations.GetItem(text))) == false)))
                toReturn = (string) ((string) this.translations.GetItem(text));
            return toReturn;
        }
    }
}
