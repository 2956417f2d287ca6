/*
 * Defines the exception raised while building a request or handling a response, plus two static
 * tables for error codes. Every constructor ends in AccountingException's (number, message) form,
 * so the number becomes the value GetErrorCode returns and no inner exception is attached. The
 * single-number constructor looks up its message with GetErrorText, the parameterless one uses 999
 * with "Unknown.", and only the three-argument form fills Detail.
 */
using System;

namespace QuickBooksAdapter {
  /// <summary>RequestException is the subclass of Exception that denotes an error compiling a request
  /// message or processing a response.
  /// Note that more specific QBFC exception types may also be thrown. That is why
  /// it is rarely advantageous to catch RequestException exceptions specifically.</summary>
  internal sealed class RequestException: AccountingException {
    #region Class Methods (2)

    /// <summary>
    /// Translates one error number into another through a fixed table; any number not listed, zero
    /// and negatives included, becomes 899. For example 2010 maps to 652, whose text in
    /// GetErrorText is "Access not authorized."
    /// </summary>
    internal static int MapErrorCode(int number) {
      int aRef;

      switch (number) {
        case 1000: aRef = 801; break;
        case 1010: aRef = 802; break;
        case 2000: aRef = 651; break;
        case 2010: aRef = 652; break;
        case 2020: aRef = 653; break;
        case 2030: aRef = 654; break;
        case 2040: aRef = 655; break;
        case 3000: aRef = 803; break;
        case 3090: aRef = 804; break;
        case 3100: aRef = 805; break;
        // 3101 maps to 106, which GetErrorText describes as "Invalid dollar amount.", unlike its
        // neighbours in the 800 range.
        case 3101: aRef = 106; break;
        case 3120: aRef = 807; break;
        // 3130 falls through to the 3140 case, so both map to 808.
        case 3130:
        case 3140: aRef = 808; break;
        case 3170: aRef = 819; break;
        case 3175: aRef = 809; break;
        case 3180: aRef = 810; break;
        case 3200: aRef = 811; break;
        case 3205: aRef = 812; break;
        case 3220: aRef = 813; break;
        case 3231: aRef = 814; break;
        case 3240: aRef = 815; break;
        case 3250: aRef = 816; break;
        case 3260: aRef = 817; break;
        case 3280: aRef = 818; break;
        // Codes in the 800 range that this table produces, 899 included, have no case in
        // GetErrorText and come back from it as "Unknown."
        default:   aRef = 899; break;
      }
      return aRef;
    }

    /// <summary>
    /// Returns a fixed English message for a known error number and "Unknown." for any other, so a
    /// new code needs its own case here to get a readable message. Codes 651 to 655 here are the
    /// ones MapErrorCode produces from 2000 to 2040.
    /// </summary>
    internal static String GetErrorText(int number) {
      String aRef;
      switch (number) {
        case 0: aRef = "No error."; break;
        case 101: aRef = "String too long."; break;
        case 102:aRef="Tax identity must be in format ##-#######. (If working with the Canadian edition please set QBXMLVersion first.)";break;
        case 103: aRef = "Invalid date format."; break;
        case 104: aRef = "Invalid value for enumerated field."; break;
        case 105: aRef = "Invalid integer."; break;
        case 106: aRef = "Invalid dollar amount."; break;
        case 107: aRef = "Invalid boolean value (must be 'true' or 'false').";break;
        case 108: aRef = "Invalid number."; break;
        case 109:
          aRef = "Valid US address with City, State, Zip must be specified for 1099 Vendors.";
          break;
        case 110: aRef = "Bad string format."; break;
        case 201:
          aRef = "Required field unspecified.";
          break;
        case 301: aRef = "Array line count must be nonnegative."; break;
        case 302:
          aRef = "Array index out of bounds.";
          break;
        case 303: aRef = "Invalid field index."; break;
        case 304:
          aRef = "Unknown query field.";
          break;
        case 401: aRef = "Field not accessible as a special field."; break;
        case 402: aRef = "Write access attempted of readonly field."; break;
        case 403:
          aRef = "Read access attempted of writeonly field.";
          break;
        case 501: aRef = "Only one of BalanceMinimum and BalanceMaximum may be specified."; break;
        case 601: aRef = "Could not access QuickBooks."; break;
        case 602:
          aRef = "Could not open specified file.";
          break;
        case 603: aRef = "The version of QuickBooks currently being used is not supported."; break;
        case 604:
          aRef = "QuickBooks has not been installed properly.";
          break;
        case 605: aRef = "The specified file was of an incorrect version."; break;
        case 606:
          aRef = "Could not start QuickBooks. (Possible solution: If QuickBooks is not running you must specify a CompanyFile.)";
          break;
        case 607: aRef = "QuickBooks is open in a mode different than the one requested."; break;
        case 608:
          aRef = "QuickBooks cannot currently be accessed.";
          break;
        case 609: aRef = "An application name must be specified."; break;
        case 610: aRef = "A file name must be specified if one is not currently open in QuickBooks."; break;
        case 611:
          aRef = "Access denied.";
          break;
        case 612: aRef = "QuickBooks is busy and cannot open your application in the mode requested."; break;
        case 613:
          aRef = "A company file must be open for this operation."; break;
        case 699:
          aRef = "The connection to QuickBooks has failed for an unknown reason.";
          break;
        case 701: aRef = "QuickBooks does not have a record of the specified message."; break;
        case 702:
          aRef = "The object requested does not exist in QuickBooks.";
          break;
        case 651:
          aRef = "Authentication failed.";
          break;
        case 652:
          aRef = "Access not authorized.";
          break;
        case 653:
          aRef = "Session authentication is required before connecting.";
          break;
        case 654:
          aRef = "Unsupported signon version.";
          break;
        case 655:
          aRef = "An internal QuickBooks Online error has occurred.";
          break;
        default: aRef = (number == 0) ? "No error." : "Unknown."; break;
      }
      return aRef;
    }

    #endregion Class Methods

    #region Fields (1)

    /// <summary>
    /// Stays empty unless the three-argument constructor supplies extra text.
    /// </summary>
    internal String Detail = "";

    #endregion Fields

    #region Constructors (4)

    /// <summary>This constructor triggers the unknown error message.</summary>
    public RequestException(): base(999, "Unknown."){}

    /// <summary>This is a standard constructor.</summary>
    public RequestException(int number, String message):base(number, message) {}

    /// <summary>This constructor allows you to specify any extended details.
    /// They are provided by QBFC only in a few circumstances. In all others,
    /// your handler should probably ignore them.</summary>
    /// <param name="number">The negative error code.</param>
    /// <param name="message">A human readable explanation of the error.</param>
    /// <param name="extra">See the class description.</param>
    public RequestException(int number, String message, String extra)
      :base(number, message) {
      // Runs after the base constructor has stored number and message; a null extra replaces the
      // empty default with null.
      Detail = extra;
    }

    /// <summary>Use this constructor to throw a specific instance of RequestException.</summary>
    /// <param name="number">An error code.</param>
    public RequestException(int number): base(number, GetErrorText(number)) {}

    #endregion Constructors
    }
}
