/*
 * Holds the message table used by the connection code and turns message keys into the text that is
 * shown. Each entry maps a default message, which is also the key, to the text used for the
 * default locale. error builds an Err through BaseErrors.realerror and passes the shared static
 * instance, so the base code can call localize on it.
 */
using System;
using System.Collections.Generic;

namespace reo150R {
  /// <summary>
  /// Contains the error messages of the POP connection.
  /// </summary>
  internal class Errors : BaseErrors {
    /// <summary>
    /// Keyed by the exact default message text, so a caller must pass the same string, placeholders
    /// such as {0} included, to get a match. Dictionary.Add throws on a repeated key, so each key
    /// may appear only once.
    /// </summary>
    private Dictionary<string, string> errStrings = null;
    protected internal Errors() {
      errStrings = new Dictionary<string, string>();
      errStrings.Add("Error while connecting to the POP server {0}", "Error while connecting to the POP server {0}");
      errStrings.Add("Error while disconnecting from the POP server {0}", "Error while disconnecting from POP Server {0}");
      errStrings.Add("Could not decode MimeMessage for index id: {0} {1}", "Could not decode MimeMessage for index id: {0} {1}");
      errStrings.Add("Id must be specified.", "Id must be specified.");
      errStrings.Add("PartId or PartFileName must be specified.", "PartId or PartFileName must be specified.");
      errStrings.Add("The requested attachment part or file could not be found.", "The requested part of the attachment or attached file could not be found.");
      errStrings.Add("Error deleting POP message. {0}", "Error deleting POP message. {0}");
      errStrings.Add("POP does not support mailboxes. Only INBOX is available.", "POP does not support mailboxes, only INBOX is available.");
      errStrings.Add("Action not supported. You must execute SELECT, INSERT, or DELETE.", "Action not supported. You must execute SELECT, INSERT, or DELETE.");
      errStrings.Add("Attachments and AttachmentData must contain the same number of items when specifying attachment data.", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
      errStrings.Add("You must specify a MessageBody.", "You must specify a MessageBody.");
      errStrings.Add("You must specify the Id of the mail item to delete.", "You must specify the Id of the mail item to delete.");
      errStrings.Add("To send an email, you must specify the ToEmail and Subject.", "To send an email, you must specify the ToEmail and Subject.");
    }

    /// <summary>
    /// Only the default locale is looked up. For any other locale, or for a message with no entry,
    /// defaultMessage comes back unchanged. Example: the disconnect key returns the text ending in
    /// 'from POP Server {0}'. A null locale throws at Equals.
    /// </summary>
    public string localize(string locale, string defaultMessage) {
      var localizedMessage = defaultMessage;
      if(locale.Equals(BaseErrors.DEFAULT_LOCALE)) {
        var customMessage = errStrings.GetOrNull(defaultMessage);
        if(customMessage != null) {
          localizedMessage = customMessage;
        }
      } 

      return localizedMessage;
    }

    /// <summary>
    /// Returns the Err rather than throwing it, which is why callers write throw Errors.error(...).
    /// </summary>
    public static Err error(string source, string message, params object[] parms) {
      return BaseErrors.realerror(errors, source, message, parms);
    }
    public static Errors errors  = new Errors();
  }
} // end namespace
