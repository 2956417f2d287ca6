/*
 * Builds HttpStatusException errors through one shared ErrorFactory2 instance, which the static
 * constructor creates.
 */
using System;

namespace DataProvider.Metadata {
  class ErrorFactory2 : ErrorFormatterBase {
    public static ErrorFactory2 Instance;
    private ColumnMap<string, string> messages = null;
    static ErrorFactory2() {
      Instance = new ErrorFactory2();
    }
    /// <summary>
    /// Returns message unchanged unless key equals ErrorResources.P, the messages map is set, and
    /// the map holds a non-empty replacement for that message.
    /// </summary>
    public string FormatMessage(string key, string message) {
      string text = message;
      string found, result;
      bool flag = !key.Equals(ErrorResources.P) || this.messages == null;
      if(!flag) {
        found = this.messages.K(message);
        flag = StringUtil.Xp(found);
        if(!flag) {
          text = found;
        }
      }
      result = text;
      return result;
    }
    /// <summary>
    /// Delegates to ErrorResources.j, passing the shared Instance.
    /// </summary>
    public static HttpStatusException CreateError(string code, string message, params object[] args) {
      HttpStatusException error = ErrorResources.j(Instance, code, message, args);
      return error;
    }
  }
}
