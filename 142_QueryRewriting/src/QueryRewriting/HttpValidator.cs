/*
 * Turns captured HTTP exchanges into entries, each made of one metadata line of " | "-separated
 * settings and a block of header and body text that the metadata points into by line ranges.
 * WriteResponse feeds response bytes into the context's buffer as they arrive. CaptureExchange
 * then fills the context from the finished exchange and calls WriteEntry, whose AppendResponse
 * either inlines the body or stores it in a .txt file that is found again by SHA-1 hash. The
 * static storedFiles table is shared by every instance, so each access to it is locked.
 */
using System;
using System.IO;

#pragma warning disable 1591

namespace QueryRewriting {
  internal class HttpValidator {
    /// <summary>
    /// All settings, the captured text and the response buffer live here; the static SendVerifier
    /// fills it directly.
    /// </summary>
    private readonly ValidationContext context;

    /// <summary>
    /// Set by Interrupt and cleared after each capture, so it marks at most the next entry that
    /// CaptureExchange writes.
    /// </summary>
    private bool interrupted;

    public HttpValidator(ValidationContext context) {
      this.context = context;
    }

    /// <summary>
    /// Writes one entry without a captured exchange: it overwrites C and the response buffer with a
    /// fixed header and a JSON body, then runs WriteEntry for a POST. "Status 200" gives 200 as its
    /// second part if StatusCode is written.
    /// </summary>
    public static void SendVerifier(ValidationContext context, string url, string verifier, string localHost, int localPort) {
      context.C = "User-Agent: EvdeFen Data Provider Engine - www.provider-engine.example - Accepts: gzip";
      context.afk = new ResponseBuffer($"{{\r\n  \"verifier\": \"{verifier}\",\r\n  \"localhost\": \"{localHost}\",\r\n  \"localport\": {localPort}\r\n}}");
      new HttpValidator(context).WriteEntry(url, "POST", "Status 200", "application/json");
    }

    public void Interrupt() {
      interrupted = true;
    }

    /// <summary>
    /// Only direction 1 is kept; an ImportException from the buffer is dropped so the capture goes
    /// on.
    /// </summary>
    public void WriteResponse(int direction, byte[] buffer, int offset, int count) {
      bool flag = direction != 1;
      if (!flag) {
        try {
          context.afk.P(buffer, offset, count);
        } catch (ImportException) {
        }
      }
    }

    /// <summary>
    /// Handles a finished exchange in direction 1 only. Header text is rewritten from \r\n to the
    /// afi separator when the two differ, so the line counts in WriteEntry match the text that is
    /// stored.
    /// </summary>
    public void CaptureExchange(HttpExchange exchange, HttpRequest request, string charset, int direction, string responseType) {
      bool flag = direction != 1;
      if (!flag) {
        string sentHeaders = exchange.rO("SentHeaders");
        string receivedHeaders = exchange.x();

        flag = context.afi.Equals("\r\n");
        if (!flag) {
          sentHeaders = ImportHelpers.bi(sentHeaders, "\r\n", context.afi);
          receivedHeaders = ImportHelpers.bi(receivedHeaders, "\r\n", context.afi);
        }

        string requestType = exchange.K();

        context.C = sentHeaders.Trim();
        context.a = receivedHeaders.Trim();
        // Both flags are OR-ed, so once a type fails rm they stay set for every later exchange on
        // this context.
        context.t = (context.t || !request.rm(requestType));
        context.j = (context.j || !request.rm(responseType));
        // If the conversion throws, afj keeps the body of the previous capture.
        try {
          flag = !context.t;
          if (!flag) {
            context.afj = ImportHelpers.Ma(exchange.U());
          } else {
            context.afj = ImportHelpers.PL(exchange.U(), charset);
          }
        } catch (ImportException) {
        }
        // The interrupt mark is cleared only after the entry is written, so an Interrupt before
        // this capture shows on this entry.
        WriteEntry(request.mO(), exchange.B(), exchange.A(), requestType);
        interrupted = false;
      }
    }

    /// <summary>
    /// Builds meta and data in step: each section added to data gets a line range in meta, and each
    /// range starts two lines after the previous end. Example: five header lines give
    /// RequestHeaders=2,6, a three-line body then gives RequestLines=8,10, and with nothing more
    /// NextData=13.
    /// </summary>
    private void WriteEntry(string url, string method, string status, string contentType) {
      // A true v turns off both request sections and a true P both response sections; null counts
      // as false.
      bool? skipRequest = context.v;
      bool? skipResponse = context.P;
      CharBuffer meta = new CharBuffer();
      int i = 0;
      int lastLine = i;
      CharBuffer data = new CharBuffer();
      bool flag = !context.B;

      if (!flag) {
        meta.pI("ValidateHTTPMethod=").pI(method.ToUpper());
      }

      flag = (!context.r || (skipRequest != null && skipRequest.Value));
      if (!flag) {
        i += 2;
        // lineCount is the number of parts SN returns for the text and the separator, so the range
        // has that many lines.
        int lineCount = ImportHelpers.SN(context.C, context.afi).Length;
        flag = (meta.y() > 0);
        if (flag) {
          meta.pI(" | ");
        }
        lastLine = i + lineCount - 1;
        meta.pI("RequestHeaders=").pI(i).pI(",").pI(lastLine);
        i = lastLine;
        data.pI(context.C).pI(context.afi);
        AppendNewLine(context, data);
      }

      // Request body section, skipped when p is off, when afj fails the dG test or when the
      // request is set to be skipped.
      flag = (!context.p || ImportHelpers.dG(context.afj) || (skipRequest != null && skipRequest.Value));
      if (!flag) {
        i += 2;
        int lineCount = ImportHelpers.SN(context.afj, context.afi).Length;
        flag = (meta.y() > 0);
        if (flag) {
          meta.pI(" | ");
        }
        lastLine = i + lineCount - 1;
        meta.pI("RequestLines=").pI(i).pI(",").pI(lastLine);
        i = lastLine;

        // The label is URL when the content-type test passes, otherwise XML for a body starting
        // with '<', JSON for '{' or '[', and TEXT for anything else.
        string requestFormat = "TEXT";
        string requestBody = context.afj.Trim();
        flag = ImportHelpers.Cr(contentType, "application/x-www-form-urlencoded");
        if (flag) {
          requestFormat = "URL";
        }else{
          flag = requestBody.StartsWith("<");
          if (flag) {
            requestFormat = "XML";
          }else {
            flag = (requestBody.StartsWith("{") || requestBody.StartsWith("["));
            if (flag) {
              requestFormat = "JSON";
            }
          }
        }

        meta.pI(" | ").pI("ValidateRequest=").pI(requestFormat);
        // t is set once any captured request type failed rm.
        flag = context.t;
        if (flag) {
          flag = (meta.y() > 0);
          if (flag) {
            meta.pI(" | ");
          }
          meta.pI("EncodeRequest");
        }

        data.pI(requestBody.Trim()).pI(context.afi);
        AppendNewLine(context, data);
      }else {
        // -1,-1 records that the entry carries no request body.
        flag = (meta.y() > 1);
        if (flag) {
          meta.pI(" | ");
        }
        meta.pI("RequestLines=-1,-1");
      }

      flag = context.Y;
      if (flag) {
        // StatusCode is written only when the status has at least two parts, and it takes the
        // second.
        string[] statusParts = ImportHelpers.bX(status, true, " ");
        flag = statusParts.Length >= 2;
        if (flag) {
          flag = (meta.y() > 0);
          if (flag) {
            meta.pI(" | ");
          }
          meta.pI("StatusCode=").pI(statusParts[1]);
        }
      }
      flag = (!context.L || ImportHelpers.dG(context.a) || (skipResponse != null && skipResponse.Value));
      if (!flag) {
        i += 2;
        int lineCount = ImportHelpers.SN(context.a, context.afi).Length;
        flag = (meta.y() > 0);
        if (flag) {
          meta.pI(" | ");
        }
        lastLine = i + lineCount - 1;
        meta.pI("ResponseHeaders=").pI(i).pI(",").pI(lastLine);
        i = lastLine;
        data.pI(context.a).pI(context.afi);
        AppendNewLine(context, data);
      }
      // lastLine comes back from AppendResponse, so NextData follows an inlined body or stays at
      // the previous end.
      flag = (!context.W || (skipResponse != null && skipResponse.Value));
      if (!flag) {
        lastLine = AppendResponse(meta, data, i);
      }
      flag = context.n;
      if (flag) {
        flag = (meta.y() > 0);
        if (flag) {
          meta.pI(" | ");
        }
        meta.pI("IgnoreOrder");
      }
      flag = context.H;
      if (flag) {
        flag = (meta.y() > 0);
        if (flag) {
          meta.pI(" | ");
        }
        meta.pI("ValidateRequestHeaders");
      }
      flag = context.I;
      if (flag) {
        flag = (meta.y() > 0);
        if (flag) {
          meta.pI(" | ");
        }
        meta.pI("CaseInsensitive");
      }
      flag = context.M;
      if (flag) {
        flag = (meta.y() > 0);
        if (flag) {
          meta.pI(" | ");
        }
        meta.pI("RessetConnection");
      }
      // Written only when c is on and Interrupt was called since the last capture.
      flag = (context.c && interrupted);
      if (flag) {
        flag = (meta.y() > 0);
        if (flag) {
          meta.pI(" | ");
        }
        meta.pI("Interrupted");
      }
      flag = context.x;
      if (flag) {
        flag = (meta.y() > 0);
        if (flag) {
          meta.pI(" | ");
        }
        // A literal | inside the URL would clash with the " | " field separator, hence the %7C
        // argument.
        meta.pI("ValidateURL=").pI(ImportHelpers.bi(url, "|", "%7C"));
      }
      flag = !ImportHelpers.dG(context.b);
      if (flag) {
        flag = (meta.y() > 0);
        if (flag) {
          meta.pI(" | ");
        }
        meta.pI("SkipURLParameters=").pI(context.b);
      }
      flag = !ImportHelpers.dG(context.afh);
      if (flag) {
        flag = (meta.y() > 0);
        if (flag) {
          meta.pI(" | ");
        }
        meta.pI("SkipRequestElements=").pI(context.afh);
      }
      flag = !ImportHelpers.dG(context.d);
      if (flag) {
        flag = (meta.y() > 0);
        if (flag) {
          meta.pI(" | ");
        }
        meta.pI("SkipHeaders=").pI(context.d);
      }
      flag = (meta.y() > 0);
      if (flag) {
        meta.pI(" | ");
      }
      // Three past the last range end; with no section written, lastLine is 0 and NextData is 3.
      meta.pI("NextData=").pI(lastLine + 3);
      meta.pI(context.afi);
      // The metadata goes out before the data, and an ImportException from either call is
      // swallowed, so the metadata can be written without its data.
      try {
        ImportHelpers.e(meta.ToString(), context.e, true);
        ImportHelpers.e(data.ToString(), context.e, true);
      } catch (ImportException) {
      }
    }

    /// <summary>
    /// Returns the last line used: the input line when nothing is inlined, or otherwise the end of
    /// the ResponseLines range. An empty buffer gives ResponseLines=-1,-1.
    /// </summary>
    private int AppendResponse(CharBuffer meta, CharBuffer data, int line) {
      byte[] response = context.afk.T();
      context.afk.n();
      bool flag = response.Length == 0;
      if (flag) {
        flag = meta.y() > 0;
        if (flag) {
          meta.pI(" | ");
        }
        meta.pI("ResponseLines=-1,-1");
        return line;
      }
      flag = context.j;
      if (flag) {
        flag = meta.y() > 0;
        if (flag) {
          meta.pI(" | ");
        }
        meta.pI("EncodeResponse");
      }
      try {
        // When w passes the check, the body goes to a .txt file instead of the data block, and
        // identical bodies share one file, matched by the SHA-1 of the bytes. Any exception here
        // falls through to inlining the body.
        flag = !ImportHelpers.dG(context.w);
        if (flag) {
          flag = ImportHelpers.fB(context.w);
          if (!flag) {
            ImportHelpers.ft(context.w);
          }
          string text = FindStoredFile(response);
          flag = (text == null);
          if (flag) {
            string fileName = ImportHelpers.fa(context.e) + "-" + ImportHelpers.L() + ".txt";
            text = ImportHelpers.T(context.w, fileName);
            SaveFile(text, response);
            byte[] bytes = ImportHelpers.SV("SHA-1", response);
            // Caching the new hash lets the next identical body hit the table without a file scan.
            lock (storedFiles) {
              storedFiles.D(ImportHelpers.Ma(bytes), text);
            }
          }
          string text2 = ImportHelpers.b(text, ImportHelpers.fN(context.e));
          flag = meta.y() > 0;
          if (flag) {
            meta.pI(" | ");
          }
          meta.pI("StreamResponse=").pI(text2);
          return line;
        }
      } catch (System.Exception) {
      }
      string text3 = "";
      // A failing Ma leaves text3 empty, which is then reported as ResponseLines=-1,-1, like a
      // whitespace-only body.
      flag = context.j;
      if (flag) {
        try {
          text3 = ImportHelpers.Ma(response);
        } catch (ImportException) {
        }
      } else {
        text3 = ImportHelpers.os(response);
      }
      flag = !text3.Trim().Equals("");
      if (flag) {
        line += 2;
        text3 = ImportHelpers.bU(text3, "(?<!\\r)\\n", "\r\n");
        int lineCount = ImportHelpers.SN(text3, context.afi).Length;
        flag = (meta.y() > 0);
        if (flag) {
          meta.pI(" | ");
        }
        int lastLine = line + lineCount - 1;
        meta.pI("ResponseLines=").pI(line).pI(",").pI(lastLine);
        data.pI(text3.Trim()).pI(context.afi);
        AppendNewLine(context, data);
        return lastLine;
      }
      flag = meta.y() > 0;
      if (flag) {
        meta.pI(" | ");
      }
      meta.pI("ResponseLines=-1,-1");
      return line;
    }

    /// <summary>
    /// Checks the static table for the content's SHA-1 key first. On a miss it hashes each .txt
    /// file listed for w, caches every hash it computes and returns the first path whose hash
    /// matches, or null when none does.
    /// </summary>
    private string FindStoredFile(byte[] content) {
      byte[] bytes = ImportHelpers.SV("SHA-1", content);
      string text = ImportHelpers.Ma(bytes);
      lock (storedFiles) {
        bool found = storedFiles.ContainsKey(text);
        if (found) {
          return storedFiles.m(text);
        }
      }
      FileStream fileStream = null;
      string[] array = ImportHelpers.y(context.w, "*.txt");
      int index = 0;
      while (index < array.Length) {
        string text2 = array[index];
        try {
          // Opened read-only with shared read; the finally block closes each file before the next
          // one, even when hashing throws into AppendResponse's catch.
          fileStream = File.Open(text2, FileMode.Open, FileAccess.Read, FileShare.Read);
          byte[] bytes2 = ImportHelpers.Sj("SHA-1", (BinaryStreamWrapper)fileStream);
          lock (storedFiles) {
            storedFiles.D(ImportHelpers.Ma(bytes2), text2);
          }
          bool matches = ImportHelpers.PH(bytes2, bytes);
          if (matches) {
            return text2;
          }
        } finally {
          bool open = fileStream != null;
          if (open) {
            fileStream.Close();
            fileStream = null;
          }
        }
        index++;
      }
      return null;
    }

    /// <summary>
    /// File.Create makes or truncates the file at path, and the stream is closed even if Write
    /// throws.
    /// </summary>
    private void SaveFile(string path, byte[] content) {
      FileStream fileStream = null;
      try {
        fileStream = File.Create(path);
        fileStream.Write(content, 0, content.Length);
      } finally {
        bool flag = fileStream != null;
        if (flag) {
          fileStream.Close();
        }
      }
    }

    /// <summary>
    /// The extra separator is the blank line between sections that the +2 step in the line ranges
    /// allows for.
    /// </summary>
    private static void AppendNewLine(ValidationContext context, CharBuffer buffer) {
      buffer.pI(context.afi);
    }

    /// <summary>
    /// Maps SHA-1 key strings to stored file paths; it is static, so it is shared by all instances
    /// and always locked.
    /// </summary>
    private static LookupTable<string, string> storedFiles = new LookupTable<string, string>();
  }
}
