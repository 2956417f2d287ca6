using System;
namespace DataProvider {
/**
* Class that represents the "response" node in the driver-definition
* file.  Captures things about server-level error handling.
*/
internal class ErrorResponseRules : IEnvelopeWriter {
  /// <summary>
  /// Longest shared start of error paths; only elements under it are checked. Null means every
  /// element is checked.
  /// </summary>
  private string pathPrefix;
  private string currentElement;
  // Represents "overwriting" return status, shouldn't happen that often but may
  // happen that a status specified in an HTTP header yields , e.g., An OData error that
  // has to be treated as success.
  private ParseErrorDetails overrideStatus = null;
  // Error codes found in the response
  private readonly ResultList<string> errorCodes = new ResultList<string>();
  // Same thing, but for SUCCESS
  private readonly ResultList<string> successCodes = new ResultList<string>();
  // and message:
  private readonly ResultList<string> errorMessages = new ResultList<string>();
  // paths to conditions that result in an error
  protected internal ResultList<string> SuccessCodePaths = new ResultList<string>();
  protected internal ResultList<string> ErrorCodePaths = new ResultList<string>();
  protected internal ResultList<string> ErrorMessagePaths = new ResultList<string>();
  protected internal ResultList<string> SuccessCodeLiterals = new ResultList<string>();
  protected internal ResultList<string> ErrorCodeLiterals = new ResultList<string>();
  protected internal ResultList<string> ErrorMessageLiterals = new ResultList<string>();
  // Temporary error conditions
  protected internal ResultList<string> RetryPaths = new ResultList<string>();
  protected internal ResultList<ParseErrorDetails> RetryRules = new ResultList<ParseErrorDetails>();
  protected internal static readonly string DefaultErrorStatus = "500";
  private static readonly string JsonEncoding = "json";
  private bool inErrorElement = false; // Are we inside the element that holds the error?
  private bool jsonEncoded = true; // Are error messages JSON encoded?  By default, they are
  public ErrorResponseRules(RequestContext responseNode) {
    LoadRules(responseNode.OR());
  }
  /**
  * If some condition specified in the driver definition file is triggered
  * return an exception including the error message specified in the DDF.
  *
  * @return
  */
  public virtual DetailedException BuildError() {
    // A matched retry rule takes priority over any collected error.
    if (overrideStatus != null) {
      return overrideStatus;
    }
    DetailedException error = null;
    if (errorMessages.d() > 0) {
      string code = DefaultErrorStatus;
      SqlBuilder text = new SqlBuilder();
      if (errorCodes.d() > 0) {
        // use status code if it's non-empty
        code = errorCodes.K(0);
        // Codes and messages are paired by index; extra entries on either side are left out.
        int count = Math.Min(errorMessages.d(), errorCodes.d());
        for (int i = 0; i < count; i++) {
          string errorCode = errorCodes.K(i);
          string message = errorMessages.K(i);
          // Appends ". " unless the message already ends in '.', e.g. "[42] Bad id. ".
          text.NM("[").NM(errorCode).NM("] ").NM(message).NM(message.EndsWith(".") ? " " : ". ");
        }
      } else {
        foreach (string message in errorMessages) {
          text.NM(message).NM(message.EndsWith(".") ? " " : ". ");
        }
      }
      // Server may return a success code although the response contains an error
      foreach (string successCode in this.successCodes) {
        if (StringUtil.tA(code, successCode)) {
          return null;
        }
      }
      error = new DetailedException(code, text.ToString());
    }
    return error;
  }
  public void BeginMessage(SqlBuilder element) {
    string path = element.ToString();
    // Only the first element entered under the prefix opens the error scope; inner elements do not
    // reset it.
    if (!inErrorElement && (pathPrefix == null || path.StartsWith(pathPrefix))) {
      inErrorElement = true;
      this.currentElement = path;
    }
  }
  public void EndMessage(SqlBuilder element, string value) {
    if (inErrorElement) {
      string path = element.ToString();
      if (value != null) {
        this.CheckValue(path, value);
      }
      // Is this the closing tag?
      if (path.Equals(this.currentElement)) {
        inErrorElement = false;
      }
    }
  }
  private void CheckValue(string path, string value) {
    if (this.RetryPaths != null && this.RetryPaths.Contains(path)) {
      int index = this.RetryPaths.IndexOf(path);
      // The same path may hold several retry rules; each is tried in turn until one matches.
      while (index < this.RetryPaths.d() && index != -1) {
        ParseErrorDetails rule = this.RetryRules.K(index);
        // PBI #14013
        if (StringUtil.tA(rule.GetOperation(), "CONTAINS")) {
          if (value.Contains(rule.GetSource())) {
            // The last matching value across the response sets the override; later matches replace
            // earlier ones.
            this.overrideStatus = new ParseErrorDetails("", value);
            this.overrideStatus.CopyFrom(rule);
            break;
          }
        } else {
          if (value.Equals(rule.GetSource())) {
            this.overrideStatus = new ParseErrorDetails("", value);
            this.overrideStatus.CopyFrom(rule);
            break;
          }
        }
        index = this.RetryPaths.IndexOf(path, index + 1);
      }
    }
    // Empty values are never recorded as codes or messages.
    if (value.Length > 0) {
      string errorCodeMatch = FindMatch(path, this.ErrorCodePaths, this.ErrorCodeLiterals);
      if (!StringUtil.vO(errorCodeMatch)) {
        if (jsonEncoded) {
          // PBI #7013
          this.errorCodes.Add((object)StringUtil.vw(value));
        } else {
          this.errorCodes.Add((object)StringUtil.vc(value));
        }
      }
      string successCodeMatch = FindMatch(path, this.SuccessCodePaths, this.SuccessCodeLiterals);
      if (!StringUtil.vO(successCodeMatch)) {
        if (jsonEncoded) {
          this.successCodes.Add((object)StringUtil.vw(value));
        } else {
          this.successCodes.Add((object)StringUtil.vc(value));
        }
      }
      string messageMatch = FindMatch(path, this.ErrorMessagePaths, this.ErrorMessageLiterals);
      if (!StringUtil.vO(messageMatch)) {
        if (jsonEncoded) {
          this.errorMessages.Add((object)StringUtil.vw(value));
        } else {
          this.errorMessages.Add((object)StringUtil.vc(value));
        }
      }
    }
  }
  private void LoadRules(AttributeCollection2 node) {
    // Certain nodes can appear multiple times
    if (node.LS("errormessagepath") > 0) {
      for (int i = 0; i < node.LS("errormessagepath"); i++) {
        this.AddPath(node.Xi("errormessagepath", i), this.ErrorMessagePaths, this.ErrorMessageLiterals);
      }
    }
    if (node.LS("errorcodepath") > 0) {
      for (int i = 0; i < node.LS("errorcodepath"); i++) {
        this.AddPath(node.Xi("errorcodepath", i), this.ErrorCodePaths, this.ErrorCodeLiterals);
      }
    }
    if (node.LS("successcodepath") > 0) {
      for (int i = 0; i < node.LS("successcodepath"); i++) {
        this.AddPath(node.Xi("successcodepath", i), this.SuccessCodePaths, this.SuccessCodeLiterals);
      }
    }
    // Find the longest common prefix of all json paths that point to error conditions
    // so that we can create a path specification.
    if (ErrorMessagePaths.d() > 0 || this.ErrorMessageLiterals.d() > 0 || this.ErrorCodePaths.d() > 0 || this.ErrorCodeLiterals.d() > 0) {
      this.pathPrefix = CommonPrefix((string)null, this.ErrorMessagePaths, false);
      this.pathPrefix = CommonPrefix(this.pathPrefix, this.ErrorMessageLiterals, true);
      this.pathPrefix = CommonPrefix(this.pathPrefix, this.ErrorCodePaths, false);
      this.pathPrefix = CommonPrefix(this.pathPrefix, this.ErrorCodeLiterals, true);
    }
    // Retry rules load only when paths and values come in equal numbers.
    if (node.LS("errorretrypath") > 0 && node.LS("errorretryvalue") > 0 && node.LS("errorretrypath") == node.LS("errorretryvalue")) {
      string match = "EQUALS";
      if (!StringUtil.vO(node.Lf("retrymatch")) && StringUtil.tA(node.Lf("retrymatch"), "CONTAINS")) {
        match = "CONTAINS";
      }
      for (int i = 0; i < node.LS("errorretrypath"); i++) {
        ParseErrorDetails returnCode = new ParseErrorDetails("");
        returnCode.SetDetail(node.Xi("errorretrypath", i));
        returnCode.SetSource(node.Xi("errorretryvalue", i));
        // The retry count and wait time come from the first setting only, applied to every rule
        // whose index has a matching entry; unparsable text gives -1.
        if (node.LS("errormaxreqretries") > i) {
          returnCode.SetPosition(StringUtil.tk(node.Lf("errormaxreqretries"), -1));
        }
        if (node.LS("errorretrywaittime") > i) {
          returnCode.SetLength(StringUtil.tk(node.Lf("errorretrywaittime"), -1));
        }
        returnCode.SetDetails(match);
        this.RetryPaths.Add((object)returnCode.GetCode());
        this.RetryRules.Add((object)returnCode);
      }
    }
    if (!StringUtil.vO(node.Lf("errormessageencoding"))) {
      jsonEncoded = StringUtil.tA(node.Lf("errormessageencoding"), JsonEncoding);
    }
  }
  private void AddPath(string path, ResultList<string> paths, ResultList<string> patterns) {
    string pattern = ToPattern(path);
    // Paths holding wildcards are matched as patterns; others by direct comparison.
    if (StringUtil.xp(pattern)) {
      patterns.Add((object)pattern);
    } else {
      paths.Add((object)pattern);
    }
  }
  /**
  * Locate the first part of a JSONPath expression that contains a filter
  * expression, substitution character or a regex.
  *
  * @param path
  * @return
  */
  private static int FindPatternStart(string path) {
    for (int i = 0; i < path.Length; i++) {
      char c = path[i];
      // '_', '%' and '\\' are treated as pattern characters; the prefix stops before them.
      if (c == '_' || c == '%' || c == '\\') {
        return i;
      }
    }
    return path.Length;
  }
  /**
  * Figure out the longest common prefix between paths in a.
  *
  * @param prefix
  * @param paths
  * @return
  */
  private static string CommonPrefix(string prefix, ResultList<string> paths, bool stopAtPattern) {
    foreach (string path in paths) {
      int length = stopAtPattern ? FindPatternStart(path) : path.Length;
      if (prefix == null) {
        // init
        if (length == path.Length) {
          prefix = path;
        } else {
          prefix = StringSlicer.g(path, 0, length);
        }
      } else {
        // figure out common prefix
        int n = Math.Min(prefix.Length, length);
        for (int j = 0; j < n; j++) {
          if (prefix[j] != path[j]) {
            prefix = StringSlicer.g(prefix, 0, j);
            break;
          }
        }
        if (prefix.Length > n) {
          prefix = StringSlicer.g(prefix, 0, n);
        }
      }
    }
    // remove trailing "/" if any
    if (StringUtil.tr(prefix, "/", true)) {
      prefix = StringSlicer.g(prefix, 0, prefix.Length - 1);
    }
    return prefix;
  }
  private static string ToPattern(string path) {
    // '*' in configured paths becomes '%' for the pattern matcher.
    string pattern = path.Replace("*", "%");
    return pattern;
  }
  /**
  * Helper method that determines whether the specified error message matches
  * one of this classes sub conditions.
  *
  * @return An error message.
  */
  private static string FindMatch(string path, ResultList<string> paths, ResultList<string> patterns) {
    foreach (string candidate in paths) {
      if (StringUtil.tA(candidate, path)) {
        return candidate;
      }
    }
    foreach (string pattern in patterns) {
      if (StringUtil.rw(pattern, path)) {
        return pattern;
      }
    }
    return null;
  }
}
}
