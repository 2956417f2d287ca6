using System;
using System.Linq;

namespace QuickBooksAdapter
{
  /// <summary>
  /// The base class for all QBFC Exceptions.
  /// </summary>
  internal class AccountingException: Exception {
    #region Class Methods (5)

    /// <summary>Find out what this exception is all about.</summary>
    public static String GetExceptionMessage(Exception e) {
      // Builds a message for any exception and adds the inner message when the exception is a
      // type-initializer failure.
      String msg;

      if (e is TypeInitializationException) {
        // A TypeInitializationException's own message only names the type, so the inner message
        // carries the actual cause.
        msg = e.Message + "\r\n" + e.InnerException.Message;
      } else {
        msg = e.Message;
      }
      return msg;
    }

    /// <summary>Find out what this exception is all about.</summary>
    /// <param name="nice">True if you want nicely formatted messages.</param>
    public static String TrimMessage(Exception e, bool nice) {
      // Strips leading and trailing spaces, tabs, CR and LF, but only when nice is true; otherwise
      // the message comes back unchanged.
      String msg = GetExceptionMessage(e);
      if (msg != null && nice) {
        int start = 0;
        int end = msg.Length - 1;
        // Each scan checks start <= end, so an empty message or one made only of whitespace never
        // indexes past either end.
        while (start <= end) {
          if (msg[start] == ' ' || msg[start] == '\t' || msg[start] == '\r' || msg[start] == '\n') {
            start++;
          } else {
            break;
          }
        }

        while (start <= end) {
          if (msg[end] == ' ' || msg[end] == '\t' || msg[end] == '\r' || msg[end] == '\n') {
            end--;
          } else {
            break;
          }
        }

        // An all-whitespace message leaves start past end; for example "  \r\n" gives start 4 and
        // end 3, and the result is an empty string.
        if (start > end) {
          msg = "";
        } else {
          // Keeps the inclusive range start..end; for " ab " start is 1 and end is 2, so the
          // length is (2 + 1) - 1 = 2 and the result is "ab".
          msg = msg.Substring(start, (end + 1) - start);
        }
      }
      return msg;
    }

    /// <summary>Returns the QBFC error code associated with the given Exception.</summary>
    public static int ExtractErrorCode(Exception e) {
      return DetermineErrorCode(e);
    }

    /// <summary>
    /// Any exception that is neither an AccountingException nor a SocketException gets the fallback
    /// code 700.
    /// </summary>
    private static int DetermineErrorCode(Exception e) {
      int num = 700;

      if (e is AccountingException) {
        num = ((AccountingException) e).GetErrorCode();
      } else if (e is  System.Net.Sockets.SocketException) {
        // A socket failure reports its native socket error code, not a value from the
        // RequestException tables.
        num = ((System.Net.Sockets.SocketException) e).ErrorCode;
      }
      return num;
    }

    /// <summary>
    /// Messages from non-accounting exceptions get a "System error: " prefix so they stand apart
    /// from QuickBooks errors.
    /// </summary>
    private static String DescribeException(Exception e) {
      String msg;

      if (e is AccountingException) {
        msg = ((AccountingException) e).GetErrorMessage();
      } else {
        msg = "System error: " + GetExceptionMessage(e);
      }
      return msg;
    }

    #endregion Class Methods

    #region Fields (1)

    /// <summary>
    /// Stays 0 unless a constructor passes a number; the message-only constructor relies on this
    /// default.
    /// </summary>
    private int errorCode = 0;

    #endregion Fields

    #region Constructors (5)

    /// <summary>Basic Constructor</summary>
    public AccountingException(Exception e, int number, String message): base(message, e) {
      this.errorCode = number;
    }

    /// <summary>Use this if the error is system related rather than QBFC or
    /// QuickBooks related.</summary>
    /// <param name="number">The negative error number associated with the error.</param>
    /// <param name="message">A human readable error message.</param>
    public  AccountingException(int number, String message): this(null, number, message) {}

    /// <summary>Use this only if the exception was specifically thrown by
    /// QuickBooks.</summary>
    /// <param name="message">A human readable error message.</param>
    public  AccountingException(String message): this(0, message) {}

    /// <summary>Use this only if the exception was specifically thrown by QuickBooks. The error number will
    /// then be the number from the exception.</summary>
    /// <param name="e">The exception to be associated with this QBFCException.</param>
    /// <param name="message">A human readable error message.</param>
    public AccountingException(Exception e, String message): this(e, DetermineErrorCode(e), message) {}

    /// <summary>Use this only if the exception was specifically thrown by QuickBooks. The error number will
    /// then be the number from the exception.</summary>
    /// <param name="e">The exception to be associated with this QBFCException.</param>
    public  AccountingException(Exception e): this(e, DescribeException(e)) {}

    #endregion Constructors

    #region Methods (2)

    // Public Methods (2) 

    /// <summary>Always returns the QBFC error code associated with this Exception.</summary>
    public virtual int GetErrorCode() {
      return errorCode;
    }

    public virtual String GetErrorMessage() {
      return Message;
    }

    #endregion Methods
  }
}
