/*
 * Holds the error texts for option parsing; the last two contain a {0} placeholder, filled with
 * the offending option through string.Format-style formatting.
 */
namespace rno150J {
  internal sealed class ErrorMessages {
    internal static string LongOptionMissing =
    "The long option is missing.";

    internal static string OptionMissing =
    "Either the long or short option is missing.";

    internal static string UnrecognizedOption =
    "Unrecognized option: {0}.";

    internal static string MissingArgument =
    "Missing argument for option: {0}.";
  }
}
