/*
 * Holds fixed message texts for rejected replies, headers and authentication exchanges, as public
 * static strings shared across the program.
 */
namespace App.CertificateSelection
{
	internal sealed class ErrorMessages2
	{
		public static string NotImplementedMessage = "This feature has not yet been implemented.";
		public static string InvalidHeaderMessage = "The message header is invalid.";
		/// <summary>
		/// MongoReply uses this text in two cases: when a reply grows past its declared length, and
		/// when Parse runs before a header has been read.
		/// </summary>
		public static string InvalidReplyMessage = "The reply message is invalid.";
		public static string NullReplyMessage = "The reply message can't be null.";
		/// <summary>
		/// This text and the ones down to the server-error message each name one key of the
		/// authentication exchange. They differ only in the key they quote.
		/// </summary>
		public static string InvalidNonceMessage = "The nonce is invalid key for user authentication.";
		public static string InvalidPayloadMessage = "The 'payload' is invalid key for user authentication.";
		public static string InvalidDoneMessage = "The 'done' is invalid key for user authentication.";
		public static string InvalidMaxWireVersionMessage = "The 'maxWireVersion' is invalid key for user authentication.";
		public static string InvalidConversationMessage = "The 'conversation' is invalid key for user authentication.";
		public static string InvalidSaltMessage = "The 's'(salt) is invalid key for user authentication.";
		public static string InvalidVerifierMessage = "The 'v'(verifier) is invalid key for user authentication.";
		public static string InvalidIterationCountMessage = "The 'i'(iteration count) is invalid key for user authentication.";
		public static string InvalidServerErrorMessage = "The 'e'(server error) is invalid key for user authentication.";

		public static string AuthenticationFailedMessage = "Authentication failed.";
		public static string NoRecordsMessage = "The reply message contains no records.";
		/// <summary>
		/// Starts with a space so it can follow another message directly. {0} takes the code and
		/// {1} its text: code 13 with text x gives ' Error code: [13] - "x".'
		/// </summary>
		public static string ErrorCodeFormat = " Error code: [{0}] - \"{1}\".";
		public static string XorLengthMismatchMessage = "Two different lenght byte[] occur in XOR computing.";
	}
}
