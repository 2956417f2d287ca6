namespace dgp220H {
    /// <summary>
    /// Makes localized messages and exceptions.
    /// </summary>
    internal class lNg : e {
        /// <summary>
        /// Filled once by the constructor and only read afterwards, by F.
        /// </summary>
        private avv<string, string> defaultMessages = null;

        /// <summary>
        /// Constructor of MongoDBMessages
        /// </summary>
        protected internal lNg() {
            //在构造器里面给defaultMessage里面添加东西
            defaultMessages = new avv<string, string>();
            // Each key is the exact string a caller passes, so a key only matches if the caller's
            // text is character for character the same.
            defaultMessages.Y("This feature has not yet been implemented.", "This feature has not yet been implemented.");
            defaultMessages.Y("The message header is invalid.", "The message header is invalid.");
            defaultMessages.Y("The reply message is invalid.", "The reply message is invalid.");
            defaultMessages.Y("The reply message can't be null.", "The reply message can't be null.");
            // The authentication entries: keys for missing or bad reply fields, and the general
            // failure text with two placeholders.
            defaultMessages.Y("The nonce is invalid key for user authentication, {0}, {1}.", "The nonce is invalid key for user authentication, {0}, {1}.");
            defaultMessages.Y("The 'payload' is invalid key for user authentication, {0}, {1}.", "The 'payload' is invalid key for user authentication.");
            defaultMessages.Y("The 'done' is invalid key for user authentication.", "The 'done' is invalid key for user authentication.");
            defaultMessages.Y("The 'maxWireVersion' is invalid key for user authentication.", "The 'maxWireVersion' is invalid key for user authentication.");
            defaultMessages.Y("The 'conversation' is invalid key for user authentication.", "The 'conversation' is invalid key for user authentication.");
            defaultMessages.Y("The 's'(salt) is invalid key for user authentication.", "The 's'(salt) is invalid key for user authentication.");
            defaultMessages.Y("The 'v'(verifier) is invalid key for user authentication.", "The 'v'(verifier) is invalid key for user authentication.");
            defaultMessages.Y("The 'i'(iteration count) is invalid key for user authentication.", "The 'i'(iteration count) is invalid key for user authentication.");
            defaultMessages.Y("The 'e'(server error) is invalid key for user authentication.", "The 'e'(server error) is invalid key for user authentication.");
            defaultMessages.Y("Authentication failed, {0}, {1}.", "Authentication failed, {0}, {1}.");
            defaultMessages.Y("The reply message contains no records.", "The reply message contains no records.");
            // This key is the format lNh uses for server error codes, both when a reply carries
            // code or $err and when a count fails.
            defaultMessages.Y("Error code: [{0}] - \"{1}\".", "Error code: [{0}] - \"{1}\".");
            defaultMessages.Y("Two different length byte[] occur in XOR computing.", "Two different length byte[] occur in XOR computing.");
            defaultMessages.Y("Fast Response Handler Err: {0}.", "Fast Response Handler Err: {0}.");
            defaultMessages.Y("The query '{0}' is not supported.", "The query '{0}' is not supported.");
            defaultMessages.Y("The document is invalid format.", "The document is invalid format.");
            defaultMessages.Y("The selector document is invalid format.", "The selector document is invalid format.");
            defaultMessages.Y("The pipeline document is invalid format.", "The pipeline document is invalid format.");
            defaultMessages.Y("The fields document is invalid format.", "The fields document is invalid format.");
            defaultMessages.Y("The connection fails.", "The connection fails.");
            defaultMessages.Y("The connection is opened.", "The connection is opened.");
            defaultMessages.Y("The connection is not opened.", "The connection is not opened.");
            defaultMessages.Y("The command is timeout.", "The command is timeout.");
            defaultMessages.Y("The Database can't be empty.", "The Database can't be empty.");
            defaultMessages.Y("Sending message fails.", "Sending message fails.");
            defaultMessages.Y("Invalid read preference, acceptable values are: primary, primaryPreferred, secondary, secondaryPreferred and nearest.", "Invalid read preference, acceptable values are: primary, primaryPreferred, secondary, secondaryPreferred and nearest.");
            defaultMessages.Y("Error code: [{0}] - \"{1}\".", "Error code: [{0}] - \"{1}\".");
            defaultMessages.Y("Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", "Error Message: index:{0}, code:{1}, errmsg: \"{2}\".");
            defaultMessages.Y("The collection or view '{0}' doesn't exist.", "The collection or view '{0}' doesn't exist.");
            // Matches lND's SE_CREATE_CLIENT_REQUEST_MESSAGE_FAILURE, the format for every builder
            // failure there.
            defaultMessages.Y("Create Client Request Message Failure: {0}.", "Create Client Request Message Failure: {0}.");
            defaultMessages.Y("Unable to find the requestID {0}.", "Unable to find the requestID {0}.");
            defaultMessages.Y("Unable to read the header of reply message response to {0}.", "Unable to read the header of reply message response to {0}.");
            defaultMessages.Y("Unable to read the documents of reply message response to {0}.", "Unable to read the documents of reply message response to {0}.");
            // The SASL start, continue and signature steps each take two format arguments.
            defaultMessages.Y("The sasl start is invalid for user authentication, {0}, {1}.", "The sasl start is invalid for user authentication, {0}, {1}.");
            defaultMessages.Y("The sasl continue is invalid for user authentication, {0}, {1}.", "The sasl continue is invalid for user authentication, {0}, {1}.");
            defaultMessages.Y("The sasl server signature verification is failure, {0}, {1}.", "The sasl server signature verification is failure, {0}, {1}.");
            defaultMessages.Y("Unable to parse the shell command, {0}, {1}.", "Unable to parse the shell command, {0}, {1}.");
            defaultMessages.Y("Unable to parse the json input, {0}, {1}.", "Unable to parse the json input, {0}, {1}.");
            defaultMessages.Y("The database '{0}' doesn't exist.", "The database '{0}' doesn't exist.");
            defaultMessages.Y("Failed to authenticate database '{0}', {1}.", "Failed to authenticate database '{0}', {1}.");
            defaultMessages.Y("Failed to write bson, {0}", "Failed to write bson, {0}");
            // The replica status entries: a failure with three placeholders, a progress line with
            // two, and a per-member line with three.
            defaultMessages.Y("Failed to get replica status from {0}:{1}, {2}.", "Failed to get replica status from {0}:{1}, {2}.");
            defaultMessages.Y("Get replica status from {0}:{1}.", "Get replica status from {0}:{1}.");
            defaultMessages.Y("Replica member status, _id '{0}', name '{1}', stateStr '{2}'.", "Replica member status, _id '{0}', name '{1}', stateStr '{2}'.");
            defaultMessages.Y("Invalid Property Setting for {0}, {1}", "Invalid Property Setting for {0}, {1}");
            defaultMessages.Y("The MongoDB server version is {0}.", "The MongoDB server version is {0}.");
            defaultMessages.Y("Invalid batch operation.", "Invalid batch operation.");
            defaultMessages.Y("Test connection failed with error: {0}. This could be caused by incorrect credentials or an invalid Database in the connection settings.", "Test connection failed with error: {0}. This could be caused by incorrect credentials or an invalid Database in the connection settings.");
            defaultMessages.Y("Receiving response packet has timed out.", "Receiving response packet has timed out.");
            defaultMessages.Y("Failed to parse BSON content '{0}'.", "Failed to parse BSON content '{0}'.");
            // The DNS seed list entries: start, count, each seed, failure, and a missing DNSServer
            // property.
            defaultMessages.Y("Starting to get DNS seeds from {0}.", "Starting to get DNS seeds from {0}.");
            defaultMessages.Y("Getting {0} DNS seeds.", "Getting {0} DNS seeds.");
            defaultMessages.Y("DNS Seed: host={0}, port={1}.", "DNS Seed: host={0}, port={1}.");
            defaultMessages.Y("It fails to get DNS seed list, please check the address '{0}'.", "It fails to get DNS seed list, please check the address '{0}'.");
            defaultMessages.Y("The DNSServer connection property must be specified when connecting to a MongoDB DNS Seed List.", "The DNSServer connection property must be specified when connecting to a MongoDB DNS Seed List.");
            defaultMessages.Y("{0} Please try enabling SSL by setting UseSSL=True.", "{0} Please try enabling SSL by setting UseSSL=True.");
            defaultMessages.Y("No available connection.", "No available connection.");
        }

        /// <summary>
        /// Looks up the localized text of a message.
        /// </summary>
        /// <param name="code">Compared with the default code before the lookup.</param>
        /// <param name="message">The message returned when no text is found.</param>
        /// <returns></returns>
        public string F(string code, string message) {
            // Starts from the caller's text so that an unknown code, or a lookup that gives
            // nothing, still returns something readable.
            string result = message;
            // code must not be null, since Equals is called on it. Only code equal to wO.b reaches
            // the table; e.g. F(wO.b, "The connection fails.") returns the table text, while any
            // other code returns the message as given.
            if (code.Equals(wO.b)) {
                string localized = defaultMessages.v(message);
                // The table text replaces the message only when yh.bD is false for it, so a key
                // with no usable entry leaves the caller's text.
                if (!yh.bD(localized)) {
                    result = localized;
                }
            }

            return result;
        }

        /// <summary>
        /// return the localized messages.
        /// </summary>
        /// <param name="cseDefinedMessage">the format message </param>
        /// <param name="args">the cseDefined parameters</param>
        /// <returns></returns>
        public static string I(string cseDefinedMessage, params object[] args) {
            // Used where only text is needed, e.g. lNh.a builds the count error it passes to
            // proto.Al this way.
            return wO.V(V, cseDefinedMessage, args);
        }

        /// <summary>
        /// return an exception according to a localized message.
        /// </summary>
        /// <param name="source">the origin of the error.</param>
        /// <param name="cseDefinedMessage">the format message </param>
        /// <param name="args">the cseDefined parameters</param>
        /// <returns></returns>
        public static jq X(string source, string cseDefinedMessage, params object[] args) {
            // Returns the exception rather than throwing it, so callers write "throw lNg.X(...)".
            // source names the failing step, e.g. "writeHeader".
            return wO.Y(V, source, cseDefinedMessage, args);
        }

        public static lNg V = new lNg();
    }
}
