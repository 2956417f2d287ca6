/*
 * Keeps a table of message texts, keyed by the English text itself, and uses it to localize and
 * format error messages. The constructor fills the table once, for the shared Instance. Localize
 * returns the stored text only when the requested culture equals ResourceLocalizer.n and
 * StringHelper.JJ is false for the lookup result; otherwise it returns the caller's message
 * unchanged. Format and CreateException pass the shared Instance, the message and its arguments to
 * ResourceLocalizer, which builds the final string or exception object.
 */
using System;
using System.Collections.Generic;

namespace ApiScript.Translation {
	internal class ErrorMessages : ErrorBase {
		/// <summary>
		/// Maps each message key to its stored text. Only the constructor fills it, and in most
		/// entries the value repeats the key exactly.
		/// </summary>
		private ColumnMap<string, string> messages = null;
		/// <summary>
		/// Each call to j registers one key and text pair. A key must match, character for
		/// character, the message string a caller passes, such as the Invalid Property Setting text
		/// used by ConnectionSettings.ValidateReadPreference, because Localize looks the message up
		/// by that exact string.
		/// </summary>
		protected internal ErrorMessages() {
			this.messages = new ColumnMap<string, string>();
			this.messages.j("This feature has not yet been implemented.", "This feature has not yet been implemented.");
			this.messages.j("The message header is invalid.", "The message header is invalid.");
			this.messages.j("The reply message is invalid.", "The reply message is invalid.");
			this.messages.j("The reply message can't be null.", "The reply message can't be null.");
			this.messages.j("The nonce is invalid key for user authentication, {0}, {1}.", "The nonce is invalid key for user authentication, {0}, {1}.");
			// This is the one entry whose stored text differs from its key: the key ends with the
			// {0} and {1} placeholders and the stored text has none, so the returned text has no
			// place for those arguments.
			this.messages.j("The 'payload' is invalid key for user authentication, {0}, {1}.", "The 'payload' is invalid key for user authentication.");
			this.messages.j("The 'done' is invalid key for user authentication.", "The 'done' is invalid key for user authentication.");
			this.messages.j("The 'maxWireVersion' is invalid key for user authentication.", "The 'maxWireVersion' is invalid key for user authentication.");
			this.messages.j("The 'conversation' is invalid key for user authentication.", "The 'conversation' is invalid key for user authentication.");
			this.messages.j("The 's'(salt) is invalid key for user authentication.", "The 's'(salt) is invalid key for user authentication.");
			this.messages.j("The 'v'(verifier) is invalid key for user authentication.", "The 'v'(verifier) is invalid key for user authentication.");
			this.messages.j("The 'i'(iteration count) is invalid key for user authentication.", "The 'i'(iteration count) is invalid key for user authentication.");
			this.messages.j("The 'e'(server error) is invalid key for user authentication.", "The 'e'(server error) is invalid key for user authentication.");
			this.messages.j("Authentication failed, {0}, {1}.", "Authentication failed, {0}, {1}.");
			this.messages.j("The reply message contains no records.", "The reply message contains no records.");
			this.messages.j("Error code: [{0}] - \"{1}\".", "Error code: [{0}] - \"{1}\".");
			this.messages.j("Two different length byte[] occur in XOR computing.", "Two different length byte[] occur in XOR computing.");
			this.messages.j("Fast Response Handler Err: {0}.", "Fast Response Handler Err: {0}.");
			this.messages.j("The query '{0}' is not supported.", "The query '{0}' is not supported.");
			this.messages.j("The document is invalid format.", "The document is invalid format.");
			this.messages.j("The selector document is invalid format.", "The selector document is invalid format.");
			this.messages.j("The pipeline document is invalid format.", "The pipeline document is invalid format.");
			this.messages.j("The fields document is invalid format.", "The fields document is invalid format.");
			this.messages.j("The connection fails.", "The connection fails.");
			this.messages.j("The connection is opened.", "The connection is opened.");
			this.messages.j("The connection is not opened.", "The connection is not opened.");
			this.messages.j("The command is timeout.", "The command is timeout.");
			this.messages.j("The Database can't be empty.", "The Database can't be empty.");
			this.messages.j("Sending message fails.", "Sending message fails.");
			this.messages.j("Invalid read preference, acceptable values are: primary, primaryPreferred, secondary, secondaryPreferred and nearest.", "Invalid read preference, acceptable values are: primary, primaryPreferred, secondary, secondaryPreferred and nearest.");
			// This key is also registered earlier in this constructor with the same text. Which
			// entry is kept depends on how ColumnMap.j handles a repeated key.
			this.messages.j("Error code: [{0}] - \"{1}\".", "Error code: [{0}] - \"{1}\".");
			this.messages.j("Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", "Error Message: index:{0}, code:{1}, errmsg: \"{2}\".");
			this.messages.j("The collection or view '{0}' doesn't exist.", "The collection or view '{0}' doesn't exist.");
			this.messages.j("Create Client Request Message Failure: {0}.", "Create Client Request Message Failure: {0}.");
			this.messages.j("Unable to find the requestID {0}.", "Unable to find the requestID {0}.");
			this.messages.j("Unable to read the header of reply message response to {0}.", "Unable to read the header of reply message response to {0}.");
			this.messages.j("Unable to read the documents of reply message response to {0}.", "Unable to read the documents of reply message response to {0}.");
			this.messages.j("The sasl start is invalid for user authentication, {0}, {1}.", "The sasl start is invalid for user authentication, {0}, {1}.");
			this.messages.j("The sasl continue is invalid for user authentication, {0}, {1}.", "The sasl continue is invalid for user authentication, {0}, {1}.");
			this.messages.j("The sasl server signature verification is failure, {0}, {1}.", "The sasl server signature verification is failure, {0}, {1}.");
			this.messages.j("Unable to parse the shell command, {0}, {1}.", "Unable to parse the shell command, {0}, {1}.");
			this.messages.j("Unable to parse the json input, {0}, {1}.", "Unable to parse the json input, {0}, {1}.");
			this.messages.j("The database '{0}' doesn't exist.", "The database '{0}' doesn't exist.");
			this.messages.j("Failed to authenticate database '{0}', {1}.", "Failed to authenticate database '{0}', {1}.");
			this.messages.j("Failed to write bson, {0}", "Failed to write bson, {0}");
			this.messages.j("Failed to get replica status from {0}:{1}, {2}.", "Failed to get replica status from {0}:{1}, {2}.");
			this.messages.j("Failed to get hello response from {0}:{1}, {2}.", "Failed to get hello response from {0}:{1}, {2}.");
			this.messages.j("Get replica status from {0}:{1}.", "Get replica status from {0}:{1}.");
			this.messages.j("Get hello status from {0}:{1}.", "Get hello status from {0}:{1}.");
			this.messages.j("Replica member status, _id '{0}', name '{1}', stateStr '{2}'.", "Replica member status, _id '{0}', name '{1}', stateStr '{2}'.");
			this.messages.j("Invalid Property Setting for {0}, {1}", "Invalid Property Setting for {0}, {1}");
			this.messages.j("The MongoDB server version is {0}.", "The MongoDB server version is {0}.");
			this.messages.j("Invalid batch operation.", "Invalid batch operation.");
			this.messages.j("Test connection failed with error: {0}. This could be caused by incorrect credentials or an invalid Database in the connection settings.", "Test connection failed with error: {0}. This could be caused by incorrect credentials or an invalid Database in the connection settings.");
			this.messages.j("Receiving response packet has timed out.", "Receiving response packet has timed out.");
			this.messages.j("Failed to parse BSON content '{0}'.", "Failed to parse BSON content '{0}'.");
			this.messages.j("Starting to get DNS seeds from {0}.", "Starting to get DNS seeds from {0}.");
			this.messages.j("Getting {0} DNS seeds.", "Getting {0} DNS seeds.");
			this.messages.j("DNS Seed: host={0}, port={1}.", "DNS Seed: host={0}, port={1}.");
			this.messages.j("It fails to get DNS seed list, please check the address '{0}'.", "It fails to get DNS seed list, please check the address '{0}'.");
			this.messages.j("The DNSServer connection property must be specified when connecting to a MongoDB DNS Seed List.", "The DNSServer connection property must be specified when connecting to a MongoDB DNS Seed List.");
			this.messages.j("{0} Please try enabling SSL by setting UseSSL=True.", "{0} Please try enabling SSL by setting UseSSL=True.");
			this.messages.j("No available connection.", "No available connection.");
			this.messages.j("Hello response, me={0}, isWritablePrimary={1}, secondary={2}, primary={3}, hosts={4}, tags={5}.", "Hello response, me={0}, isWritablePrimary={1}, secondary={2}, primary={3}, hosts={4}, tags={5}.");
			this.messages.j("Validation rule parsing failed on collection: {0}. The detailed JSON info: {1}.", "Validation rule parsing failed on collection: {0}. The detailed JSON info: {1}.");
			this.messages.j("It failed to get DSN seeds. ErrorCode={0}, message:{1}.", "It failed to get DSN seeds. ErrorCode={0}, message:{1}.");
			this.messages.j("DNS Response: requestId={0}, statusCode:{1}, domain:{2}, message:{3}.", "DNS Response: requestId={0}, statusCode:{1}, domain:{2}, message:{3}.");
			this.messages.j("Failed to decrypt data. Error: {0}.", "Failed to decrypt data. Error: {0}.");
			this.messages.j("Invalid compression type [{0}].", "Invalid compression type [{0}].");
			this.messages.j("Compression feature is only available for servers whose version is later than 5.1.0.", "Compression feature is only available for servers whose version is later than 5.1.0.");
			this.messages.j("Server does not support this compression type [{0}].", "Server does not support this compression type [{0}].");

		}

		/// <summary>
		/// Starts with the caller's message as the result and replaces it only when culture equals
		/// ResourceLocalizer.n and StringHelper.JJ is false for the text found by messages.U. For
		/// any other culture no lookup is made. Because Equals is called on the culture argument, a
		/// null culture throws NullReferenceException before any lookup.
		/// </summary>
		public string Localize(string culture, string message) {
			string result = message;
			string localized, output;
			bool skip = !culture.Equals(ResourceLocalizer.n);
			if (!skip) {
				localized = this.messages.U(message);
				skip = StringHelper.JJ(localized);
				if (!skip) {
					result = localized;
				}
			}

			output = result;
			return output;
		}

		/// <summary>
		/// Formatting is delegated to ResourceLocalizer.w with the shared Instance as the message
		/// source. The formatted string therefore comes from the table built by the constructor,
		/// not from a table built per call.
		/// </summary>
		public static string Format(string message, params object[] args) {
			string formatted = ResourceLocalizer.w(Instance, message, args);
			return formatted;
		}

		/// <summary>
		/// Builds the exception but does not throw it. Callers throw the returned object
		/// themselves, as ValidateReadPreference does, so the stack trace starts where the caller
		/// throws it.
		/// </summary>
		public static ServerVersionException CreateException(string code, string message, params object[] args) {
			ServerVersionException exception = ResourceLocalizer.N(Instance, code, message, args);
			return exception;
		}

		/// <summary>
		/// A static field initializer creates this instance, so the table is built once, when the
		/// class's statics are first initialized. Every call to Format and CreateException then
		/// shares it.
		/// </summary>
		public static ErrorMessages Instance = new ErrorMessages();
	}
}
