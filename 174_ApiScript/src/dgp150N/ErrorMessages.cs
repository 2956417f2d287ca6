/*
 * Keeps the message texts that other code passes to exceptions such as NSF. Each text sits in a
 * one-letter public static field; NBZ, for example, throws with Y when a reply is malformed.
 */
namespace dgp150N
{
	/// <summary>
	/// Error messages.
	/// </summary>
	internal sealed class ErrorMessages
	{
		public static string L = "This feature has not yet been implemented.";
		public static string h = "The message header is invalid.";
		public static string Y = "The reply message is invalid.";
		public static string D = "The reply message can't be null.";
		public static string F = "The nonce is invalid key for user authentication.";
		public static string M = "The 'payload' is invalid key for user authentication.";
		public static string o = "The 'done' is invalid key for user authentication.";
		public static string n = "The 'maxWireVersion' is invalid key for user authentication.";
		public static string e = "The 'conversation' is invalid key for user authentication.";
		public static string X = "The 's'(salt) is invalid key for user authentication.";
		public static string A = "The 'v'(verifier) is invalid key for user authentication.";
		public static string w = "The 'i'(iteration count) is invalid key for user authentication.";
		public static string j = "The 'e'(server error) is invalid key for user authentication.";
		public static string T = "Authentication failed.";
		public static string V = "The reply message contains no records.";
		/// <summary>
		/// Format template where {0} takes an error code and {1} a message. With 13 and "x" it
		/// gives ' Error code: [13] - "x".', including the leading space.
		/// </summary>
		public static string u = " Error code: [{0}] - \"{1}\".";
		public static string R = "Two different lenght byte[] occur in XOR computing.";
	}
}
