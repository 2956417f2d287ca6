/*
 * Holds the leading and trailing text of an envelope; both start as empty strings and are exposed
 * only through their getters.
 */
namespace DataProvider.Metadata {
  using System.Data.SqlTypes;
  using System.Data.Common;

  internal sealed class EnvelopeLabels : EnvelopeBase {
    public string GetLeadingText() {
      string text = this.leadingText;
      return text;
    }

    public string GetTrailingText() {
      string text = this.trailingText;
      return text;
    }

    private string leadingText = "";
    private string trailingText = "";
  }
}
