/*
 * Forwards profile-parsing callbacks to the logger under the Kerberos log category, and does
 * nothing while the logger field is null.
 */
using System;
namespace DataProvider {
internal class LoggingProfileListener : IRowCounter {
  private Logger logger; // Logger
  /**
   * callback that's executed when an error is encountered.
   *  
   * @param errorCode
   * @param message
   */
  public void LogErrorCode(int errorCode, string message) {
    if (this.logger != null) {
      this.logger.a(0, LogEntry.AuthKerberosLog, "Error code: " + errorCode + "Error message: " + message);
    }
  }
  public void LogMessage(int level, string message, String detail) {
    if (this.logger != null) {
      this.logger.a(level, LogEntry.AuthKerberosLog, message);
    }
  }
  public void LogInfo(int level, string message) {
    if (this.logger != null) {
      // The entry is written at level 3 whatever level the caller passes.
      this.logger.a(3, LogEntry.AuthKerberosLog, message);
    }
  }
}
}
