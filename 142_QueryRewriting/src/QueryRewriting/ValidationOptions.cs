/*
 * Holds the settings of one validation entry: flags, skip lists, name arrays and line-range
 * indexes where -1 means unset, plus predicates that test pairs of those indexes.
 */
#pragma warning disable 1591

namespace QueryRewriting {
  internal sealed class ValidationOptions {
    internal string[] Tags;
    internal string Label;

    /// <summary>
    /// Needs UseHeaderFilter on as well as the headers or lines index set; an index alone is not
    /// enough.
    /// </summary>
    internal bool HasHeaderMatch() {
      return (HeadersStartIndex > -1 || LinesStartIndex > -1) && UseHeaderFilter;
    }

    /// <summary>
    /// This and the next two predicates are true when at least one of their two indexes is 0 or
    /// more.
    /// </summary>
    internal bool HasStatusLimit() {
      return StatusStartIndex > -1 || ResponseStartIndex > -1;
    }

    internal bool HasRequestLimit() {
      return RequestStartIndex > -1 || RequestEndIndex > -1;
    }

    internal bool HasResponseLimit() {
      return ResponseEndIndex > -1 || ResponseLinesIndex > -1;
    }

    public string GetContent() {
      return content;
    }

    public void SetContent(string value) {
      content = value;
    }

    /// <summary>
    /// Defaults: content type xml, status code validation on, every other flag off, skip strings
    /// empty and the name arrays empty.
    /// </summary>
    internal string ContentType = "xml";
    internal int HeadersStartIndex = -1;
    internal int LinesStartIndex = -1;
    internal int StatusStartIndex = -1;
    internal int ResponseStartIndex = -1;
    internal int RequestStartIndex = -1;
    internal int RequestEndIndex = -1;
    internal int ResponseEndIndex = -1;
    internal int ResponseLinesIndex = -1;
    internal string SkipUrlParameters = "";
    internal string SkipRequestElements = "";
    private string content = "";
    internal bool ValidateStatusCode = true;
    internal bool ValidateRequest = false;
    internal bool ValidateResponse = false;
    internal bool IgnoreOrder = false;
    internal bool CaseInsensitive = false;
    internal bool ResetConnection = false;
    internal bool UseHeaderFilter = false;
    internal bool Interrupted = false;
    internal bool ValidateUrl = false;
    internal bool EncodeRequest = false;
    internal bool EncodeResponse = false;
    internal string[] HeaderNames = new string[0];
    internal string[] RequestNames = new string[0];
    internal string[] ResponseNames = new string[0];

    public ValidationOptions() {
    }
  }
}
