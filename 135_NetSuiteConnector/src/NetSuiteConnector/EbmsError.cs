/*
 * Holds the fields of one ebMS error as plain strings, plus a numeric severity and a recoverable
 * flag, each set or read through its own accessor. ToString renders a one-line summary.
 */
namespace NetSuiteConnector {
    using System;

    internal sealed class EbmsError : SchemaReaderBase {

      private String errorCode = "";
      private String description = "";
      private String shortDescription = "";
      private String origin = "";
      /// <summary>
      /// These are the defaults for a new instance: category Communication, protocol ebms, severity
      /// 0 and recoverable true. The four-argument constructor sets code, severity, origin and
      /// short text, and keeps the rest of these defaults.
      /// </summary>
      private String errorCategory = "Communication";
      private String protocol = "ebms";
      private String detail = "";
      private int severity = 0;
      private Boolean recoverable = true;

      public EbmsError() {
      }

      public EbmsError(String code, int level, String errorOrigin, String shortText) {
        errorCode = code;
        severity = level;
        origin = errorOrigin;
        shortDescription = shortText;
      }

      public void SetErrorCategory(String text) {
        errorCategory = text;
      }

      public String GetErrorCode() {
        String result = errorCode;
        return result;
      }

      public void SetErrorCode(String text) {
        errorCode = text;
      }

      public String GetDescription() {
        String result = description;
        return result;
      }

      public void SetDescription(String text) {
        description = text;
      }

      public void SetOrigin(String text) {
        origin = text;
      }

      public void SetProtocol(String text) {
        this.protocol = text;
      }

      public String GetDetail() {
        String result = detail;
        return result;
      }

      public void SetDetail(String text) {
        detail = text;
      }

      public int GetSeverity() {
        int result = severity;
        return result;
      }

      public void SetSeverity(int level) {
        severity = level;
      }

      public String GetShortDescription() {
        String result = shortDescription;
        return result;
      }

      public void SetShortDescription(String text) {
        shortDescription = text;
      }

      public void SetRecoverable(Boolean flag) {
        recoverable = flag;
      }

      /// <summary>
      /// Always starts with the code and the severity name from ErrorSeverity.GetName. Short and
      /// long descriptions are appended only when EdiText.IsEmpty reports them non-empty. For
      /// example, code "X" with only short text "Y" gives "errorCode: X, severity: &lt;name&gt;,
      /// ShortDescription: Y".
      /// </summary>
      public override String ToString() {
        String result = "errorCode: " + GetErrorCode() + ", severity: " + ErrorSeverity.GetName(GetSeverity());
        if (!EdiText.IsEmpty(this.GetShortDescription())) {
          result += ", ShortDescription: " + this.GetShortDescription();
        }

        if (!EdiText.IsEmpty(GetDescription())) {
          result += ", Description: " + GetDescription();
        }

        return result;
      }
    }
}
