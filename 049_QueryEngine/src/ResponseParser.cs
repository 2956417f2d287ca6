/*
 * Reads an HTTP response body as JSON or XML, chosen from the content type, and builds an error
 * description from paths the HttpRequest supplies. ErrorEntries decide whether the body counts as
 * an error at all. PrimaryKeys supply a bracketed code and SecondaryKeys supply sentences; both go
 * into message, and Seen keeps sentences from repeating. message, Seen and errorCode persist
 * across ParseBytes calls on one instance, so several chunks add to one description.
 * GetStatusError maps a few HTTP statuses without reading the body.
 */
using System;
using System.Security;

namespace QueryEngine {
  internal class ResponseParser {
    protected internal ValueList<string> PrimaryKeys;
    protected internal ValueList<string> SecondaryKeys;
    protected internal ValueList<ParseErrorInfo> ErrorEntries;
    string charset = "utf-8";
    XmlFlattener xmlParser = null;
    TextRequestChannel jsonParser = null;
    string errorCode = null;
    TextBuilder message = new TextBuilder();


    internal ValueList<string> Seen = new ValueList<string>();
    bool joinAll = false;
    protected internal static readonly string ServerErrorCode = "500";
    /// <summary>
    /// charset defaults to utf-8. Each part from StringUtil.FV that starts with charset is passed
    /// to FV again with '=', and only a two-piece result replaces the default. A content type
    /// containing json picks the JSON reader even if it also contains xml. One containing neither
    /// leaves both readers null.
    /// </summary>
    public ResponseParser(string contentType, HttpRequest request) {
      if (!StringUtil.yv(contentType)) {
        string[] parts = StringUtil.FV(contentType, true, ";");
        string found = null;
        for (int index = 0; index < parts.Length; ++index) {
          if (parts[index].StartsWith("charset")) {
            string[] pair = StringUtil.FV(parts[index], true, "=");
            if (pair.Length == 2) {
              found = pair[1];
            }
          }
        }

        if (!StringUtil.yv(found)) {
          charset=found;
        }

        if (contentType.IndexOf("json") > -1) {
          jsonParser = new TextRequestChannel();
          jsonParser.i(true);
          jsonParser.h("CacheContent=False");
          jsonParser.h("Charset=" + charset);
        }
        else if (contentType.IndexOf("xml") > -1) {
          xmlParser = new XmlFlattener();
          xmlParser.u(true);
          xmlParser.GE("CacheContent=False");
          xmlParser.GE("Charset=" + charset);
        }
      }

      // The key lists are loaded even when the content type picks no reader.
      LoadKeys(request);
    }


    public string GetMessage() {
      string result = message.ToString();
      return result;
    }


    /// <summary>
    /// Returns null when no reader was chosen, when no error entry matches, or when decoding or
    /// parsing throws, because exceptions are swallowed here.
    /// </summary>
    public ParseErrorInfo ParseBytes(byte[] data, int offset, int length) {
      try {
        string text = StringUtil.Dm(data, offset, length, charset);
        if (jsonParser != null) {
          jsonParser.C(text);
        }
        else if (xmlParser != null) {
          xmlParser.GR(text);
        }
        else {
          return null;
        }

        return ParseError();
      }
      catch (System.Exception) {
      }

      return null;
    }


    /// <summary>
    /// Only 429, 502, 503, 504 and 524 map to an entry; any other status gives null.
    /// </summary>
    public ParseErrorInfo GetStatusError(int status) {
      ParseErrorInfo result = null;
      if (status == 429) {
        result = new ParseErrorInfo("429", "Too many requests");
      }
      else if (status == 502) {
        result = new ParseErrorInfo("502", "Bad Gateway");
      }
      else if (status == 503) {
        result = new ParseErrorInfo("503", "Service Unavailable");
      }
      else if (status == 504) {
        result = new ParseErrorInfo("504", "Gateway Timeout");
      }
      else if (status == 524) {
        result = new ParseErrorInfo("524", "A Timeout Occurred");
      }
      return result;
    }


    private ParseErrorInfo ParseError() {
      if (jsonParser != null) {
        return ParseJsonError();
      }
      else {
        if (xmlParser != null) {
          return ParseXmlError();
        }
      }
      return null;
    }


    /// <summary>
    /// Error entries are tried in list order, and the first one whose source path exists and whose
    /// value matches wins. An operator that Qn matches with CONTAINS means a substring test; any
    /// other operator means exact equality.
    /// </summary>
    private ParseErrorInfo ParseJsonError() {
      ParseErrorInfo match = null;
      for (int index = 0; index < ErrorEntries.k(); ++index) {
        ParseErrorInfo entry = ErrorEntries.h(index);
        if (jsonParser.M(entry.GetSource())) {
          jsonParser.f(entry.GetSource());
          string value = StringUtil.AR(jsonParser.J(), true);
          if (StringUtil.Qn(entry.GetOperator(), "CONTAINS")) {
            if (value.Contains(entry.GetText())) {
              match = entry;
              break;
            }
          }
          else {
            if (value.Equals(entry.GetText())) {
              match = entry;
              break;
            }
          }
        }
      }

      for (int index = 0; index < PrimaryKeys.k(); ++index) {
        string key = PrimaryKeys.h(index);
        if (jsonParser.M(key)) {
          jsonParser.f(key);
          // When S() returns 5, the value is treated as absent and nothing is added.
          string value = jsonParser.S() == 5 ? null : StringUtil.AR(jsonParser.J(), true);
          if (!StringUtil.yv(value)) {
            // The first primary value goes through NV and later ones through KV at 0. errorCode
            // keeps the last value that yv does not flag.
            if (message.k() > 0) {
              message.KV(0, "[" + value + "] ");
            }
            else {
              message.NV("[" + value + "] ");
            }
            errorCode = value;
          }
        }
      }

      for (int index = 0; index < SecondaryKeys.k(); ++index) {
        string key = SecondaryKeys.h(index);
        if (jsonParser.M(key)) {
          jsonParser.f(key);
          string value = StringUtil.AR(jsonParser.J(), true);
          // When yv flags the key's own value, its children are searched instead. joinAll starts
          // false and nothing in this class sets it, so FindFirstValue is the path taken.
          if (StringUtil.yv(value)) {
            value = joinAll ? JoinValues(jsonParser) : FindFirstValue(jsonParser);
          }

          if (!StringUtil.yv(value) && !Seen.Contains(value)) {
            // A value already ending in '.' gets only a space, and any other value gets ". ". So
            // "Bad key" gives "Bad key. " and "Done." gives "Done. ".
            message.NV(value + (value.EndsWith(".") ? " " : ". "));
            Seen.Add(value);
          }
        }
      }

      // Without a matched entry, the collected text is not returned here but stays in message for
      // GetMessage. The code is the primary value when one was found, and match.a() otherwise.
      if (match != null) {
        string code = errorCode;
        if (StringUtil.yv(code)) {
          code = match.a();
        }

        ParseErrorInfo result = new ParseErrorInfo(code, message.ToString());
        result.CopyFrom(match);

        return result;
      }
      return null;
    }


    /// <summary>
    /// Searches depth-first. Children are addressed as path/[1], path/[2] and so on. A child whose
    /// J() value yv flags is searched recursively, and the first value found stops the search. The
    /// channel is handed path again before returning, so the caller's loop resumes where it was.
    /// The result is null if no descendant has a value.
    /// </summary>
    private static string FindFirstValue(TextRequestChannel channel) {
      string found = null;
      string path = channel.t();
      for (int index = 0; index < channel.R(); ++index) {
        string child = path + "/[" + (1 + index) + "]";

        channel.f(child);
        if (!StringUtil.yv(channel.J())) {
          found = channel.J();
        }
        else {
          found = FindFirstValue(channel);
        }

        if (!StringUtil.yv(found)) {
          break;
        }
      }

      channel.f(path);
      string result = found;
      return result;
    }


    /// <summary>
    /// Works like FindFirstValue but visits every child. It passes on each value followed by a
    /// space and recurses into children that have none.
    /// </summary>
    private static string JoinValues(TextRequestChannel channel) {
      TextBuilder builder = new TextBuilder();
      string path = channel.t();
      int count = channel.R();
      for (int index = 0; index < count; ++index) {
        object[] parts = new object[4];
        parts[0] = path;
        parts[1] = "/[";
        parts[2] = index + 1;
        parts[3] = "]";
        channel.f(string.Concat(parts));

        if (!StringUtil.yv(channel.J())) {
          builder.NV(channel.J()).NV(" ");
        }
        else {
          builder.NV(JoinValues(channel));
        }
      }

      channel.f(path);
      return builder.ToString();
    }


    /// <summary>
    /// Follows the same three passes as the JSON reader, except that a key with an '@' before its
    /// last character is read as element@attribute, and the attribute value comes through Gp.
    /// errorCode is set, but the matched entry itself is returned rather than a new ParseErrorInfo
    /// carrying the code and text.
    /// </summary>
    private ParseErrorInfo ParseXmlError() {
      ParseErrorInfo match = null;
      for (int index = 0; index < ErrorEntries.k(); ++index) {
        ParseErrorInfo entry = ErrorEntries.h(index);
        if (xmlParser.Gi(entry.GetSource())) {
          xmlParser.Gq(entry.GetSource());
          string value = StringUtil.AR(xmlParser.W(), true);
          if (StringUtil.Qn(entry.GetOperator(), "CONTAINS")) {
            if (value.Contains(entry.GetText())) {
              match = entry;
              break;
            }
          }
          else {
            if (value.Equals(entry.GetText())) {
              match = entry;
              break;
            }
          }
        }
      }

      for (int index = 0; index < PrimaryKeys.k(); ++index) {
        string key = PrimaryKeys.h(index);
        string name = key;
        string attribute = null;
        if (key.IndexOf('@') > -1 && key.IndexOf('@') < key.Length - 1) {
          name = StringUtil2.C(key, 0, key.IndexOf('@'));
          attribute = StringUtil2.S(key, key.IndexOf('@') + 1);
        }
        if (xmlParser.Gi(name)) {
          xmlParser.Gq(name);
          string value = "";
          if (attribute != null) {
            value = StringUtil.yd(xmlParser.Gp(attribute));
          }
          else {
            value = StringUtil.yd(xmlParser.W());
          }

          if (!StringUtil.yv(value)) {
            if (message.k() > 0) {
              message.KV(0, "[" + value + "] ");
            }
            else {
              message.NV("[" + value + "] ");
            }
            errorCode = value;
          }
        }
      }

      for (int index = 0; index < SecondaryKeys.k(); ++index) {
        string key = SecondaryKeys.h(index);
        // The key is tested whole first and then by its element part, so an attribute key is used
        // only when Gi accepts both forms.
        if (xmlParser.Gi(key)) {
          string name = key;
          string attribute = null;
          if (key.IndexOf('@') > -1 && key.IndexOf('@') < key.Length - 1) {
            name = StringUtil2.C(key, 0, key.IndexOf('@'));
            attribute = StringUtil2.S(key, key.IndexOf('@') + 1);
          }

          if (xmlParser.Gi(name)) {
            xmlParser.Gq(name);
            string value = "";
            if (attribute != null) {
              value = StringUtil.yd(xmlParser.Gp(attribute));
            }
            else {
              value = StringUtil.yd(xmlParser.W());
            }

            if (!StringUtil.yv(value) && !Seen.Contains(value)) {
              message.NV(value + (value.EndsWith(".") ? " " : ". "));
              Seen.Add(value);
            }
          }
        }
      }

      return match;
    }


    private void LoadKeys(HttpRequest request) {
      PrimaryKeys = request.ci();
      SecondaryKeys = request.ca();
      ErrorEntries = request.af();
    }
  }
}
