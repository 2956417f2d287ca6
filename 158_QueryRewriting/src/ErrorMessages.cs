/*
 * Holds the error message texts for the HTTP client code and turns them into coded exceptions.
 * BuildError starts an error record whose message category comes from the shared singleton, a
 * format string and its arguments, and the two Create methods build and wrap that record. The
 * singleton also acts as the IStringTransform: Localize swaps a message for a table entry, but
 * only for the language equal to CoreInitializer.O.
 */
using System;

namespace QueryRewriting {

  /** <summary>
   * Class for defining constants and error messages/helper methods related to HttpClient.
   * </summary>
   */
  internal class ErrorMessages : IStringTransform
 {
    /** <summary>Error message constants</summary>*/
    public static readonly string InvalidUrlMessage = "The url must begin with http:// or https://";
    public static readonly string IdleConnectionMessage = "Unable to get an idle HTTPS connection from the pool.";
    public static readonly string TrustStoreErrorMessage = "Could not initialize platform trust store. Error: {0}";
    public static readonly string PoolKeyMissingMessage = "Unable to retrieve a connection from the pool. The connection pool key is not set.";
    public static readonly string ProxyServerHostMessage = "The ProxyServer property is invalid. Please remove {0} from the value.";
    public static readonly string ProxyServerPortMessage = "The ProxyServer property is invalid. Please remove the port from the value.";
    public static readonly string InvalidCertTypeMessage = "The SSLClientCertType value '{0}' is invalid.";
    public static readonly string UnknownProtocolMessage = "Unknown HTTP Protocol version: {0}";
    public static readonly string FileOpenErrorMessage = "Unable to open the file.";
    /// <summary>
    /// Created when the type is initialized. BuildError passes this same object to
    /// SetMessageCategory, so every record built here shares one translation table.
    /// </summary>
    private static ErrorMessages instance = new ErrorMessages();
    private LookupTable<string, string> translations = null;
    private ErrorMessages()
    {
      translations = new LookupTable<string, string>();
      translations.j(InvalidUrlMessage, "");
    }

    public string Localize(string language, string message)
    {
      // The input stays the result when the language differs, or when the table lookup fails the
      // StringUtil.uu test.
      string result = message;

      if (language.Equals(CoreInitializer.O)) {
        string translated = translations.t(message);

        if (!StringUtil.uu(translated)) {
          result = translated;
        }
      }

      string localized = result;
      return localized;
    }

    public static EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder BuildError(string format, params object[] args)
    {
      EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder builder = new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetSource(ErrorCode.None).SetMessageCategory(instance, format, args);
      return builder;
    }

    public static CodedException CreateCodedException(string format, params object[] args)
    {
      // Builds the same record as CreateException but sets code 327683 before Build;
      // CreateException leaves the code unset.
      CodedException error = ExceptionFactory.r(BuildError(format, args).SetCode(327683).Build());
      return error;
    }

    public static CodedException CreateException(string format, params object[] args)
    {
      CodedException error = ExceptionFactory.r(BuildError(format, args).Build());
      return error;
    }
  }
}
