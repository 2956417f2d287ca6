/*
 * Provides shared machinery for header writers: subclasses supply BuildDocument to serialize their
 * fields and ValidateDocument to read them back. StartDocument drives reading under syncRoot,
 * while RequireField and the field helpers move a current selection through the parsed tree and
 * copy text into Slots. The tag helpers append indented XML with CRLF line ends into a caller's
 * Slot buffer.
 */
namespace NetSuiteConnector {
    using System;

    internal abstract class RnifWriterBase : XmlDocumentReader {

      protected internal String CurrentKey = "";

      /// <summary>
      /// Set by every WriteText call and cleared at the end of StartDocument, so true means a value
      /// was written since the last load.
      /// </summary>
      protected internal Boolean HasContent = false;
      private String headerName = "";
      private int rnifVersion = 1;

      protected internal abstract String BuildDocument();
      protected internal abstract void ValidateDocument();

      public RnifWriterBase(Object owner, String name) : base(null, owner) {
        this.headerName = name;
      }

      protected internal virtual void OnBeforeWrite() {
      }

      /// <summary>
      /// Returns the version only while it is 0 or 1; any other value throws EdiException 3004.
      /// </summary>
      protected internal int GetRnifVersion() {
        this.ValidateRnifVersion();
        int result = this.rnifVersion;
        return result;
      }

      private void ValidateRnifVersion() {
        if (this.rnifVersion < 0 || this.rnifVersion >= 2) {
          throw new EdiException(3004, "Invalid RNIF version value.");
        }
      }

      /// <summary>
      /// The tree is reset and parsed before ValidateDocument navigates it. AcceptChanges runs only
      /// after validation succeeds, so a parse or validation exception leaves the changes
      /// unaccepted. HasContent is cleared last, so the loaded values do not count as edits.
      /// </summary>
      public void StartDocument(String text, Boolean acceptChanges) {
        lock (this.syncRoot) {
          this.ResetDocument();
          this.SetModified(true);
          this.CurrentKey = text;
          this.ParseDocument(text);
          this.ValidateDocument();
          if (acceptChanges) {
            base.AcceptChanges();
          }

          this.HasContent = false;
        }
      }

      /// <summary>
      /// A present path becomes the current selection and returns true. An absent optional path
      /// returns false and leaves the selection unchanged. An absent required path throws 3007, for
      /// example "Delivery header is missing the required field \"locationID\".".
      /// </summary>
      protected internal Boolean RequireField(String path, Boolean required) {
        lock (this.syncRoot) {
          if (this.HasPath(path)) {
            this.SelectPath(path);
            return true;
          }

          if (!required) {
            return false;
          }

          String message = this.headerName + " header is missing the required field " + '\"' + path + "\"" + '.';
          throw new EdiException(3007, message);
        }
      }

      /// <summary>
      /// When the field is found, the selection stays on it, so the next lookup must be absolute or
      /// relative to that field. An absent optional field stores "".
      /// </summary>
      protected internal void WriteField(Slot slot, String path, Boolean required) {
        slot.Set(this.RequireField(path, required) ? this.GetCurrentValue() : "");
      }

      /// <summary>
      /// Reads the field, then, if it was found, moves back up by returnPath so the next sibling
      /// lookup starts from the parent.
      /// </summary>
      protected internal void WriteFieldWithPath(Slot slot, String path, String returnPath, Boolean required) {
        Boolean found = this.RequireField(path, required);
        slot.Set(found ? this.GetCurrentValue() : "");
        if (found) {
          this.RequireField(returnPath, true);
        }
      }

      protected internal void WriteText(Slot slot, String text) {
        slot.Set(text);
        this.HasContent = true;
      }

      protected internal void WriteBoolean(Slot slot, Boolean flag) {
        this.WriteText(slot, flag ? "Yes" : "No");
      }

      protected internal void WriteStartElement(Slot buffer, String tagName, int indent, Boolean newLine) {
        this.WriteStartTag(buffer, tagName, "", indent, newLine);
      }

      /// <summary>
      /// Indents two spaces per level, and adds the attribute string after a space only when it is
      /// non-empty.
      /// </summary>
      protected internal void WriteStartTag(Slot buffer, String tagName, String attributes, int indent, Boolean newLine) {
        int index = 0;
        while (index < indent) {
          buffer.Append("  ");
          index++;
        }

        buffer.Append("<" + tagName);
        if (this.GetLength(attributes) > 0) {
          buffer.Append(" " + attributes);
        }

        buffer.Append(">" + (newLine ? "\r\n" : ""));
      }

      protected internal void WriteEndElement(Slot buffer, String tagName, int indent) {
        // A CRLF follows the closing tag only when indent is above 0, so the outermost closing tag
        // ends the text without a line break.
        this.WriteEndTag(buffer, tagName, indent, (indent > 0));
      }

      protected internal void WriteEndTag(Slot buffer, String tagName, int indent, Boolean newLine) {
        int index = 0;
        while (index < indent) {
          buffer.Append("  ");
          index++;
        }

        buffer.Append("</" + tagName + ">");
        if (newLine) {
          buffer.Append("\r\n");
        }
      }

      protected internal void WriteBufferedElement(Slot buffer, String tagName, Slot content, int indent) {
        this.WriteSimpleElement(buffer, tagName, content.GetText(), indent);
      }

      protected internal void WriteSimpleElement(Slot buffer, String tagName, String text, int indent) {
        this.WriteElementContent(buffer, tagName, "", text, indent);
      }

      /// <summary>
      /// Produces a single line: the indented start tag, the text appended as given, and an
      /// unindented closing tag followed by CRLF.
      /// </summary>
      protected internal void WriteElementContent(Slot buffer, String tagName, String attributes, String text, int indent) {
        this.WriteStartTag(buffer, tagName, attributes, indent, false);
        buffer.Append(text);
        this.WriteEndTag(buffer, tagName, 0, true);
      }

      protected internal void WriteWrappedBuffer(Slot buffer, String outerTag, String innerTag, Slot content, int indent) {
        this.WriteWrappedElement(buffer, outerTag, innerTag, "", content, indent);
      }

      /// <summary>
      /// For indent n this writes the outer start tag at n, the inner element on one line at n+1,
      /// and the outer end tag at n. Attributes go on the inner tag.
      /// </summary>
      protected internal void WriteWrappedElement(Slot buffer, String outerTag, String innerTag, String attributes, Slot content, int indent) {
        this.WriteStartElement(buffer, outerTag, indent, true);
        this.WriteElementContent(buffer, innerTag, attributes, content.GetText(), indent + 1);
        this.WriteEndElement(buffer, outerTag, indent);
      }
    }
}
