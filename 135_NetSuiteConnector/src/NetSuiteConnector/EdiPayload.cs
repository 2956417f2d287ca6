/*
 * Carries one EDI body as bytes, together with its MIME metadata and a list of ScopedProperty
 * entries. Every setter except SetComment and SetDirty, and also AddProperty, raises the dirty
 * flag. That flag starts true and is cleared only through SetDirty, so a caller can tell whether
 * anything changed since it last reset the flag.
 */
namespace NetSuiteConnector {
    using System;

    internal sealed class EdiPayload : SchemaReaderBase {

      private byte[] content = ChannelDefaults.EmptyBytes;
      private String contentType = "application/edi-x12";
      private String contentId = "";
      private String fileName = "rfc1767.edi";
      private String contentLocation = "";
      /// <summary>
      /// Stays null until a content type carrying a charset parameter is set.
      /// </summary>
      private String charset = null;
      private String encoding = null;
      private String boundary = "";
      private bool dirty = true;
      private String comment = "";
      private ByteSink dataSink = null;
      private ByteSink dataSource = null;
      private bool locked = false;

      protected internal ObjectList Parts = new ObjectList();

      public EdiPayload() {
      }

      public void SetContent(byte[] data) {
        SetDirty(true);
        content = data;
      }

      /// <summary>
      /// Stores the full header text and then scans its parsed parts for charset. If several
      /// appear, the last one wins; if none appears, the earlier charset is kept.
      /// </summary>
      public void SetContentType(String text) {
        SetDirty(true);
        contentType = text;
        ObjectList headers = MimeHeaderList.Parse(text);
        int index = 0;
        while (index < headers.Count) {
          MimeHeaderList header = (MimeHeaderList) headers[index];
          bool isCharset = header.IsNamed("charset");
          if (isCharset) {
            charset = header.GetValue();
          }

          index++;
        }
      }

      public String GetComment() {
        String result = this.comment;
        return result;
      }

      public void SetComment(String text) {
        this.comment = text;
      }

      public String GetBoundary() {
        String result = boundary;
        return result;
      }

      public void SetBoundary(String text) {
        SetDirty(true);
        boundary = text;
      }

      /// <summary>
      /// The same text serves as the content id and, through FileLocation.GetName, as the file
      /// name, which then goes through SetFileName's quote stripping.
      /// </summary>
      public void SetContentIdAndFileName(String text) {
        SetDirty(true);
        contentId = text;
        SetFileName(new FileLocation(text).GetName());
      }

      public void SetContentId(String text) {
        SetDirty(true);
        contentId = text;
      }

      public void SetContentLocation(String text) {
        SetDirty(true);
        contentLocation = text;
      }

      public ByteSink GetDataSource() {
        ByteSink result = dataSource;
        return result;
      }

      public String GetFileName() {
        String result = fileName;
        return result;
      }

      /// <summary>
      /// Null or empty input leaves the current name in place. Otherwise leading and trailing
      /// double quotes are trimmed, so "\"order.edi\"" becomes order.edi. For input made only of
      /// quotes, start reaches the length and end stops at start, giving an empty range.
      /// </summary>
      public void SetFileName(String text) {
        SetDirty(true);
        if (text != null && !text.Equals("")) {
          int start = 0;
          int end = text.Length;
          while (start < text.Length && text[start] == ('\"')) {
            start++;
          }

          while (end > start && text[end - 1] == ('\"')) {
            end--;
          }

          fileName = EdiText.Substring(text, start, end);
        }
      }

      public override String GetCharset() {
        String result = charset;
        return result;
      }

      public String GetEncoding() {
        String result = this.encoding;
        return result;
      }

      public void SetEncoding(String text) {
        SetDirty(true);
        this.encoding = text;
      }

      public void AddProperty(ScopedProperty property) {
        SetDirty(true);
        Parts.Add(property);
      }

      public void SetDirty(bool flag) {
        dirty = flag;
      }

      public bool IsDirty() {
        bool result = dirty;
        return result;
      }
    }
}
