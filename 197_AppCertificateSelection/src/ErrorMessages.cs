/*
 * Holds the fixed message texts that the commands pass to exceptions and ThrowError when input,
 * the connection or a request fails.
 */
namespace App.CertificateSelection
{
  internal sealed class ErrorMessages
  {
    public static string DistinctNotSupported = "The distinct query is not supported.";
    public static string InvalidDocument = "The document is invalid format.";
    public static string InvalidSelector = "The selector document is invalid format.";
    public static string InvalidPipeline = "The pipeline document is invalid format.";
    public static string InvalidFields = "The fields document is invalid format.";
    public static string ConnectionFailed = "The connection fails.";
    public static string ConnectionOpened = "The connection is opened.";
    public static string ConnectionNotOpened = "The connection is not opened.";
    public static string CommandTimeout = "The command is timeout.";
    public static string DatabaseEmpty = "The Database can't be empty.";
    public static string SendingFailed = "Sending message fails.";
    public static string InvalidReadPreference = "Invalid read preference, acceptable values are: primary, primaryPreferred, secondary, secondaryPreferred and nearest.";
    /// <summary>
    /// {0} takes the code and {1} the message, so string.Format with 13 and "denied" gives: Error
    /// code: [13] - "denied".
    /// </summary>
    public static string ErrorCodeFormat = "Error code: [{0}] - \"{1}\".";
  }
}
