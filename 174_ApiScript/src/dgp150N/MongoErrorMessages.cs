/*
 * Holds the message strings the operations pass to h and NSF, such as InvalidSelector for a badly
 * formed selector and EmptyDatabase from MessageQueue.SelectDatabase.
 */
using Ugml;

namespace dgp150N
{
	/// <summary>
	/// Encapsulating the BSON errors.
	/// </summary>
	/// <remarks>
	/// Encapsulating the BSON errors.
	/// </remarks>
	internal sealed class MongoErrorMessages
	{
		public MongoErrorMessages()
		{
		}
		
		/// <summary>
		/// The fields are static and not readonly, so an assignment anywhere changes the text for
		/// every later use.
		/// </summary>
		public static string DistinctNotSupported = "The distinct query is not supported.";
		public static string InvalidDocument = "The document is invalid format.";
		public static string InvalidSelector = "The selector document is invalid format.";
		public static string InvalidPipeline = "The pipeline document is invalid format.";
		public static string InvalidFields = "The fields document is invalid format.";
		public static string ConnectionFailed = "The connection fails.";
		public static string ConnectionOpened = "The connection is opened.";
		public static string ConnectionNotOpened = "The connection is not opened.";
		public static string CommandTimeout = "The command is timeout.";
		public static string EmptyDatabase = "The Database can't be empty.";
		public static string SendFailed = "Sending message fails.";
		public static string InvalidReadPreference = "Invalid read preference, acceptable values are: primary, primaryPreferred, secondary, secondaryPreferred and nearest.";
		
		/// <summary>
		/// A composite format string: string.Format(ErrorCodeFormat, 11000, "dup key") gives Error
		/// code: [11000] - "dup key".
		/// </summary>
		public static string ErrorCodeFormat = "Error code: [{0}] - \"{1}\".";
	}
}
