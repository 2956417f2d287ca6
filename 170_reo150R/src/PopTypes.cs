/*
 * Plain data holders for POP mail: header name/value pairs, a message with its address, date,
 * size, parts and body fields, single message parts, a text/HTML body pair, and the empty
 * PopResource base that the resource classes derive from. The constructors and setters store what
 * they are given as is, with no checks.
 */
namespace reo150R {
  /// <summary>
  /// A default HeaderField holds two empty strings rather than nulls, while the two-argument
  /// constructor stores whatever it receives, null included.
  /// </summary>
  internal sealed class HeaderField {
    public string Name = "";
    public string Value = "";

    internal HeaderField() {
    }

    internal HeaderField(string name, string value) {
      Name = name;
      Value = value;
    }
  }

  internal sealed class PopMessage {
    public string Id = "";
    public string Subject = "";
    public string From = "";
    public string To = "";
    public string Date = "";
    public long Size = 0L;
    public string Cc = "";
    public WcG Parts = new WcG();
    /// <summary>
    /// Body starts as an empty text/HTML pair and is the one field the long constructor does not
    /// set, so it stays empty until SetBody or a direct assignment replaces it.
    /// </summary>
    public MessageBody Body = new MessageBody("", "");
    public string Bcc = "";
    public string ReplyTo = "";
    public string MessageText = "";
    public string Headers = "";
    public string Attachments = "";
    public string AttachmentData = "";
    public string MessageId = "";
    public string ContentType = "";
    public string Priority = "";
    public string Importance = "";

    internal PopMessage() {
    }

    /// <summary>
    /// Assigns every other field in declaration order; passing null for parts replaces the default
    /// WcG with null.
    /// </summary>
    internal PopMessage(string id, string subject, string from, string to, string date, long size, string cc, WcG parts, string bcc, string replyTo, string messageText, string headers, string attachments, string attachmentData, string messageId, string contentType, string priority, string importance) {
      Id = id;
      Subject = subject;
      From = from;
      To = to;
      Date = date;
      Size = size;
      Cc = cc;
      Parts = parts;
      Bcc = bcc;
      ReplyTo = replyTo;
      MessageText = messageText;
      Headers = headers;
      Attachments = attachments;
      AttachmentData = attachmentData;
      MessageId = messageId;
      ContentType = contentType;
      Priority = priority;
      Importance = importance;
    }

    public void SetBody(MessageBody body) {
      Body = body;
    }
  }

  /// <summary>
  /// No field here has an initializer, so the strings are null and Size is 0 until set; Content is
  /// filled only by SetContent or direct assignment.
  /// </summary>
  internal sealed class MessagePart {
    public string Id;
    public long Size;
    public string ContentType;
    public string FileName;
    public string Content;

    public MessagePart() {
    }

    internal MessagePart(string id, long size, string contentType, string fileName) {
      Id = id;
      Size = size;
      ContentType = contentType;
      FileName = fileName;
    }

    internal void SetContent(string content) {
      Content = content;
    }
  }

  internal sealed class MessageBody {
    public string Text;
    public string Html;

    public MessageBody() {
    }

    public MessageBody(string text, string html) {
      Text = text;
      Html = html;
    }
  }

  internal class PopResource {
  }
}
