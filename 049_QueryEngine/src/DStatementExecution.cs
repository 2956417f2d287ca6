using System;

namespace QueryEngine {
  internal class TraceLogger : ILogSink {
    private int maxLevel;
    private string logName = null;
    private string options = null;
    private int maxSize = -1;
    internal bool isShared = false;

    public TraceLogger(string logName, int maxLevel) {
      this.logName = logName;
      this.maxLevel = maxLevel;
    }

    public void LogText(int level, string prefix, string message) {
      LogList(level, prefix, message, null);
    }

    public void LogDetail(int level, string prefix, string message, string tag, string category) {
      LogListDetail(level, prefix, message, null, tag, category);
    }

    public void LogBytes(int level, string prefix, byte[] data) {
      LogBytesRange(level, prefix, data, 0, data.Length);
    }

    public void LogBytesDetail(int level, string prefix, byte[] data, string tag, string category) {
      LogFull(level, prefix, data, 0, data.Length, tag, category);
    }

    /// <summary>
    /// Writes rows of 16 hex bytes, in chunks of at most 4096 bytes per log entry; chunks after the
    /// first get " (Continued)" added to the header. For example, 5000 bytes make two entries of
    /// 4096 and 904 bytes.
    /// </summary>
    public void LogBytesRange(int level, string prefix, byte[] data, int start, int end) {
      if (level > maxLevel) {
        return;
      }
      TextBuilder text = new TextBuilder();
      text.NV("\r\n");
      bool first = true;
      string header = prefix;
      int position = start;
      while (position < end) {
        for (int count = 1; position < end && count <= 4096; position++, count++) {
          byte value = data[position];
          text.NV(HexDigits[value >> 4 & 15]);
          text.NV(HexDigits[value & 15]);
          text.NV(" ");
          if (count % 16 == 0) {
            text.NV("\r\n");
          }
        }
        LogText(level, header, text.ToString());
        text.f(0);
        text.NV("\r\n");
        if (first) {
          header = prefix + " (Continued)";
        }
        first = false;
      }
    }

    public void LogFull(int level, string prefix, byte[] data, int start, int end, string tag, string category) {
      if (level > maxLevel) {
        return;
      }
      TextBuilder text = new TextBuilder();
      text.NV("\r\n");
      bool first = true;
      string header = prefix;
      int position = start;
      while (position < end) {
        for (int count = 1; position < end && count <= 4096; position++, count++) {
          byte value = data[position];
          text.NV(HexDigits[value >> 4 & 15]);
          text.NV(HexDigits[value & 15]);
          text.NV(" ");
          if (count % 16 == 0) {
            text.NV("\r\n");
          }
        }
        LogDetail(level, header, text.ToString(), tag, category);
        text.f(0);
        text.NV("\r\n");
        if (first) {
          header = prefix + " (Continued)";
        }
        first = false;
      }
    }

    /// <summary>
    /// Logging errors are swallowed so a logging fault never breaks the caller.
    /// </summary>
    public virtual void LogListDetail(int level, string prefix, string message, string[] args, string tag, string category) {
      if (level > maxLevel) {
        return;
      }
      try {
        if (logName != null) {
          LogSink sink;
          // A shared logger acquires the sink, which can create it with these settings; otherwise
          // it only looks up an existing sink.
          if (isShared) {
            sink = LogSink.Acquire(logName, maxLevel, options, maxSize);
          } else {
            sink = LogSink.Find(logName);
          }
          string text = prefix == null ? message : prefix + message;
          sink.WriteTaggedFormatted(level, text, args, tag, category);
        }
      } catch (Exception) {
      }
    }

    public virtual void LogList(int level, string prefix, string message, string[] args) {
      if (level > maxLevel) {
        return;
      }
      try {
        if (logName != null) {
          LogSink sink;
          if (isShared) {
            sink = LogSink.Acquire(logName, maxLevel, options, maxSize);
          } else {
            sink = LogSink.Find(logName);
          }
          string text = prefix == null ? message : prefix + message;
          sink.WriteFormatted(level, text, args);
        }
      } catch (Exception) {
      }
    }

    public void LogError(int level, string prefix, Exception error) {
      // Level 0 always passes the level check, even when maxLevel is below it.
      if (level > maxLevel && level != 0) {
        return;
      }
      if (error == null) {
        return;
      }
      string typeName = error.GetType().FullName;
      LogText(level, prefix, string.Concat(new string[] { ExceptionFormatter.R(error), "\r\n", typeName, "\r\n", GetStackTraces(error) }));
    }

    public void WriteEvent(aVt listener) {
      LogSink sink = LogSink.Find(logName);
      if (sink != null) {
        sink.SetListener(listener);
      }
    }

    public void Close() {
      LogSink.Release(logName);
    }

    private string GetStackTraces(Exception error) {
      TextBuilder text = new TextBuilder();
      while (error != null) {
        // Joins the stack traces of the whole inner-exception chain.
        text.KV(0, text.k() == 0 ? error.StackTrace : error.StackTrace + "\r\n");
        error = error.InnerException;
      }
      return text.ToString();
    }

    private static char[] HexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
  }

  internal sealed class FormattedMessageLogger : TraceLogger {
    private ahn output;
    private int threshold;

    internal FormattedMessageLogger(ahn output, int threshold) : base("", threshold) {
      this.output = output;
      this.threshold = threshold;
    }

    public override void LogList(int level, string prefix, string message, string[] args) {
      // Level -1 is always written; this class sends text to output and never to a named sink.
      if (level != -1 && level > threshold) {
        return;
      }
      string text = prefix == null ? message : prefix + message;
      string formatted = text;
      if (args != null && args.Length > 0) {
        formatted = StringUtil.mw(text, args);
      }
      if (output != null) {
        output.b(formatted);
      }
    }

    public override void LogListDetail(int level, string prefix, string message, string[] args, string tag, string category) {
      LogList(level, prefix, message, args);
    }
  }
}
