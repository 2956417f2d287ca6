/*
 * Reads and writes a sheet's comments part and builds a package content-types list. CommentsPart
 * gets start and end element callbacks and uses a small state number to turn them into Comment
 * objects with CommentRun text. It keeps each comment under the key CellUtil.O gives for its row
 * and column, rebuilds that map when rows or columns are inserted or deleted, and writes the
 * comments back as comments XML and as VML notes. CellFont is a formatting record that marks each
 * changed property with a bit. ContentTypesPart records the Default extension and content-type
 * pairs it reads, then writes a new Types document for the workbook's sheets, drawings, charts,
 * tables and pivot parts.
 */
using System;

namespace App.Failures {
    /// <summary>
    /// Authors must be read before the comment list, because each comment looks up its author while
    /// its start tag is handled.
    /// </summary>
    internal class CommentsPart : XmlElementHandler
    {
        /// <summary>
        /// authorId values index into authors, in document order. currentComment and currentRun are
        /// filled while their elements are open. extensionXml holds what g returns when an extLst
        /// closes and is written back unchanged by ToXml.
        /// </summary>
        private ObjectList authors; private Comment currentComment; private CommentRun currentRun; private string extensionXml; private CommentMap<long, Comment> comments; private Worksheet worksheet;
        /// <summary>
        /// Parser state: 0 outside any tracked section, 1 inside authors, 2 inside commentList, 3
        /// inside extLst, 4 inside a run of the current comment. Each element name is acted on only
        /// in the state named in its check.
        /// </summary>
        private int state = 0;

        public CommentsPart(Worksheet sheet) {
            worksheet = sheet; this.state = 0; authors = new ObjectList(); comments = new CommentMap<long, Comment>();
        }
        /// <summary>
        /// Returns the parser to its starting state so the same instance can read another part,
        /// while keeping the worksheet link.
        /// </summary>
        public void Reset() {
            this.state = 0; authors.Clear(); comments.V(); currentComment = null; extensionXml = null;
        }
        public int CountComments() {
            // The count is whatever M reports for the comment map.
            int count = comments.M();
            return count;
        }
        public bool HasComment(long key) {
            bool found = comments.q(key);
            return found;
        }
        public void RemoveComment(long key) {
            // A key with no comment is ignored rather than raising an error.
            bool missing = !comments.q(key);
            if (!missing) { comments.g(key); }
        }
        /// <summary>
        /// The text comes from the comment's run list only, so a leading author run set aside
        /// during parsing is left out. A key with no comment gives an empty string, not null.
        /// </summary>
        public string GetCommentText(long key) {
            Comment comment; string text; bool missing = !comments.q(key);
            if (!missing) { comment = comments.b(key); text = comment.GetRunText(); } else { text = "";}
            return text;
        }
        /// <summary>
        /// The shape is handed to the comment so that later row and column shifts also reach its
        /// VML note. Keys with no comment are ignored.
        /// </summary>
        public void SetShiftListener(long key, VmlNoteWriter.NoteShape shape) {
            bool missing = !comments.q(key);
            if (!missing) { comments.b(key).SetShiftListener(shape); }
        }
        public string ToXml() {
            // With no comments the builder is never written to, so the result is an empty
            // builder's text. Otherwise authors come first, then each comment in the order q
            // yields them, then any stored extension block.
            XmlBuilder builder = new XmlBuilder(); int index; string result; bool empty = comments.M() <= 0;
            if (!empty) {
                builder.Bn("<comments xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\">");
                builder.Bn("<authors>");
                // Authors are written in list order, so the position of each one still matches the
                // authorId values the comments carry.
                for (index = 0; index < authors.O(); index++) { builder.Bn(CellUtil.x("<author>{0}</author>", new string[] { authors.a(index).ToString() })); }
                builder.Bn("</authors>"); builder.Bn("<commentList>");
                foreach (Comment comment in comments.q()) { builder.Bn(comment.ToXml()); }
                builder.Bn("</commentList>");
                bool noExtension = StringUtil2.TU(extensionXml); if (!noExtension) { builder.Bn(extensionXml); }
                builder.Bn("</comments>");
            }
            result = builder.ToString(); return result;
        }
        /// <summary>
        /// Joins each comment's VML with nothing around it; the caller supplies the enclosing
        /// drawing markup.
        /// </summary>
        public string ToVml() {
            XmlBuilder builder = new XmlBuilder(); string result;
            foreach (Comment comment in comments.q()) { builder.Bn(comment.ToVml()); }
            result = builder.ToString(); return result;
        }
        /// <summary>
        /// Moves the column index of each comment at or past start by count, then rebuilds the map,
        /// because keys depend on position. Example: start 2, count 3 moves column 5 to 8 and
        /// leaves column 1 alone. A count of zero or less, or an empty map, changes nothing.
        /// </summary>
        public void InsertRows(int start, int count) {
            CommentMap<long, Comment> shifted; bool apply = (count > 0) && (comments.M() > 0); if (!apply) { return; }
            shifted = new CommentMap<long, Comment>();
            // The key is recomputed after the shift, so each comment lands in the new map under
            // its moved position.
            foreach (Comment comment in comments.q()) { comment.ShiftColumns(start, count); shifted.w(CellUtil.O(comment.GetRow(), comment.GetColumn()), comment); }
            comments = shifted;
        }

        /// <summary>
        /// Drops comments whose column lies in the deleted span and pulls later ones back by count.
        /// Example: start 3, count 2 drops columns 3 and 4, moves column 7 to 5 and leaves column 1
        /// in place.
        /// </summary>
        public void DeleteRows(int start, int count) {
            CommentMap<long, Comment> shifted; int position; bool apply = (count > 0) && (comments.M() > 0); if (!apply) { return; }
            shifted = new CommentMap<long, Comment>();
            foreach (Comment comment in comments.q()) {
                position = comment.GetColumn();
                // The span is half open: start is removed, and start + count is kept and shifted
                // onto start.
                bool removed = (position >= start) && (position < start + count);
                if (!removed) { comment.ShiftColumns(start, -count); shifted.w(CellUtil.O(comment.GetRow(), comment.GetColumn()), comment); }
            }
            comments = shifted;
        }

        /// <summary>
        /// Mirrors InsertRows on the row index: rows at or past start move by count, and the map is
        /// rebuilt under the new keys.
        /// </summary>
        public void InsertColumns(int start, int count) {
            CommentMap<long, Comment> shifted; bool apply = (count > 0) && (comments.M() > 0); if (!apply) { return; }
            shifted = new CommentMap<long, Comment>();
            foreach (Comment comment in comments.q()) { comment.ShiftRows(start, count); shifted.w(CellUtil.O(comment.GetRow(), comment.GetColumn()), comment); }
            comments = shifted;
        }

        /// <summary>
        /// Drops comments whose row lies in [start, start + count) and moves later rows back by
        /// count. Example: start 0, count 1 drops row 0 and moves row 4 to 3.
        /// </summary>
        public void DeleteColumns(int start, int count) {
            CommentMap<long, Comment> shifted; int position; bool apply = (count > 0) && (comments.M() > 0); if (!apply) { return; }
            shifted = new CommentMap<long, Comment>();
            foreach (Comment comment in comments.q()) {
                position = comment.GetRow();
                bool removed = (position >= start) && (position < start + count);
                if (!removed) { comment.ShiftRows(start, -count); shifted.w(CellUtil.O(comment.GetRow(), comment.GetColumn()), comment); }
            }
            comments = shifted;
        }
        /// <summary>
        /// Names are matched in order and most branches return once matched. The r branch falls
        /// through, but its name cannot match the checks after it.
        /// </summary>
        protected internal override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
            bool match = localName.Equals("authors"); if (match) { this.state = 1; return; }
            match = localName.Equals("commentList"); if (match) { this.state = 2; return; }
            // Entering extLst calls base.b before its content is read. The end handler then stores
            // what g returns as extensionXml.
            match = localName.Equals("extLst"); if (match) { this.state = 3; base.b(); return; }
            match = localName.Equals("comment") && (this.state == 2);
            if (match) {
                currentComment = new Comment();
                // Any failure converting the authorId attribute is rethrown wrapped in
                // ProcessingException.
                try { currentComment.SetAuthorId(StringUtil2.pu(x("authorId"), 0)); }
                catch (Exception ex) { throw new ProcessingException(ex); }
                // SetReference also sets the row and column, which the end handler needs to build
                // the comment's key.
                currentComment.SetReference(x("ref")); currentComment.SetShapeId(x("shapeId"));
                // The plain text is the value authors.a gives for the authorId, followed by a
                // colon, for example Ann: for Ann. The end of the first run compares its text with
                // this to spot an author prefix.
                currentComment.SetPlainText(authors.a(currentComment.GetAuthorId()) + ":"); return;
            }
            match = localName.Equals("r") && (this.state == 2);
            // State 4 routes the run's t and rPr children to currentRun until the run closes.
            if (match) { this.state = 4; currentRun = new CommentRun(); }
            // The rPr and commentPr starts call base.b. The end handler pairs each with a g call
            // and stores the result as raw XML.
            match = localName.Equals("rPr") && (this.state == 4); if (match) { base.b(); }
            match = localName.Equals("commentPr") && (this.state == 2); if (match) { base.b(); }
        }

        protected internal override void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
            long key; bool match = localName.Equals("authors"); if (match) { this.state = 0; return; }
            match = localName.Equals("commentList"); if (match) { this.state = 0; return; }
            // The extension block is kept as the text g returns and is written back as is by
            // ToXml.
            match = localName.Equals("extLst"); if (match) { extensionXml = this.g(); this.state = 0; return; }
            // Authors are appended in document order, so a name's position is the authorId that
            // comments use to refer to it.
            match = localName.Equals("author") && (this.state == 1); if (match) { authors.Add(h()); return; }
            match = localName.Equals("comment") && (this.state == 2);
            // The finished comment is stored under the key for its row and column. The worksheet
            // is then asked to apply its default style to that cell.
            if (match) { key = CellUtil.O(currentComment.GetRow(), currentComment.GetColumn()); comments.w(key, currentComment); worksheet.ApplyDefaultStyle(currentComment.GetRow(), currentComment.GetColumn()); return; }
            match = localName.Equals("commentPr") && (this.state == 2); if (match) { currentComment.SetPropertiesXml(this.g()); return; }
            match = localName.Equals("r") && (this.state == 4);
            if (match) {
                // A first run whose text equals the author prefix, such as Ann: for author Ann, is
                // kept aside as the leading run. Any other run, or any run after one is already
                // stored, joins the run list. So GetRunText leaves the prefix out, while ToXml
                // still writes it first.
                match = (currentComment.GetRunCount() > 0) || !(currentComment.GetPlainText().Equals(currentRun.Text));
                if (!match) { currentComment.SetLeadingRun(currentRun); } else { currentComment.AddRun(currentRun); }
                // Returning to state 2 lets the next r, or the comment's end, be recognized.
                this.state = 2; return;
            }
            match = localName.Equals("t") && (this.state == 4);
            if (match) { currentRun.Text = h(); return; }
            match = localName.Equals("rPr") && (this.state == 4); if (match) { currentRun.RunProperties = this.g(); }
        }

    }
}

namespace App.Failures {
    /// <summary>
    /// Holds one cell comment: author index, shape id, cell position, raw properties XML, an
    /// optional leading author run, its text runs, and an optional note shape that follows shifts.
    /// </summary>
    internal sealed class Comment
    {
        private string reference; private int authorId; private string shapeId; private string propertiesXml; private int row; private int column;
        private ObjectList runs; private string plainText; private CommentRun leadingRun; private VmlNoteWriter.NoteShape shape;
        public Comment() { runs = new ObjectList(); }

        /// <summary>
        /// Joins the Text of each run in order, without separators and without the leading run.
        /// </summary>
        public string GetRunText() {
            XmlBuilder builder = new XmlBuilder();
            for (int index = 0; index < runs.O(); index++) { CommentRun run = (CommentRun)runs.a(index); builder.Bn(run.Text); }
            string result = builder.ToString(); return result;
        }

        public int GetAuthorId() { int result = authorId; return result; }
        public int GetColumn() { int result = column; return result; }
        public int GetRow() { int result = row; return result; }
        public string GetPlainText() { string result = plainText; return result; }
        /// <summary>
        /// The value from CellUtil.x carries the column in its low 32 bits and the row in its high
        /// 32 bits. For example, 0x0000000200000005 gives row 2, column 5.
        /// </summary>
        public void SetReference(string value) { reference = value; long cell = CellUtil.x(value); column = (int)cell; row = (int)((cell >> 32) & 0xFFFFFFFF); }
        public void SetAuthorId(int value) { authorId = value; }
        public void SetShapeId(string value) { shapeId = value; }
        public void SetPropertiesXml(string value) { propertiesXml = value; }
        public void SetPlainText(string value) { plainText = value; }
        public void SetLeadingRun(CommentRun value) { leadingRun = value; }
        public void SetShiftListener(VmlNoteWriter.NoteShape value) { this.shape = value; }

        /// <summary>
        /// Only a column at or past start moves. A registered shape is passed the same shift
        /// whether or not this comment moved.
        /// </summary>
        public void ShiftColumns(int start, int count) {
            bool before = column < start; if (!before) { column += count; }
            bool noShape = (this.shape == null); if (!noShape) { this.shape.ShiftColumns(start, count); }
        }
        /// <summary>
        /// Same rule on the row: rows at or past start move by count, and the shape, if any, gets
        /// the same shift.
        /// </summary>
        public void ShiftRows(int start, int count) {
            bool before = row < start; if (!before) { row += count; }
            bool noShape = (this.shape == null); if (!noShape) { this.shape.ShiftRows(start, count); }
        }
        public void AddRun(CommentRun run) { runs.Add(run); }
        public int GetRunCount() { int result = runs.O(); return result; }

        /// <summary>
        /// The ref attribute is rebuilt with CellUtil.h from the current row and column, not from
        /// the stored reference, so a shifted comment is written at its new cell.
        /// </summary>
        public string ToXml() {
            XmlBuilder builder = new XmlBuilder();
            builder.Bn(CellUtil.x("<comment authorId=\"{0}\"", new string[] { CellUtil.I(authorId) }));
            bool present = !StringUtil2.TU(shapeId); if (present) { builder.Bn(CellUtil.x(" shapeId=\"{0}\"", new string[] { shapeId })); }
            builder.Bn(CellUtil.x(" ref=\"{0}\">", new string[] { CellUtil.h(row, column) }));
            builder.Bn("<text>");
            // The leading author run is written before the other runs, which restores the prefix
            // that parsing set apart.
            present = leadingRun != null; if (present) { builder.Bn(leadingRun.ToXml()); }
            for (int index = 0; index < runs.O(); index++) { CommentRun run = (CommentRun)runs.a(index); builder.Bn(run.ToXml()); }
            builder.Bn("</text>");
            // Stored comment properties are written after the text, as the raw XML kept during
            // parsing.
            present = !StringUtil2.TU(propertiesXml); if (present) { builder.Bn(propertiesXml); }
            builder.Bn("</comment>");
            string result = builder.ToString(); return result;
        }

        /// <summary>
        /// A registered shape supplies the VML. Otherwise a fixed hidden note shape is written with
        /// this comment's row and column in its ClientData.
        /// </summary>
        public string ToVml() {
            bool hasShape = (this.shape != null); if (hasShape) { return this.shape.ToXml(); }
            XmlBuilder builder = new XmlBuilder();
            builder.Bn(" </v:shape><v:shape id=\"_x0000_s1032\" type=\"#_x0000_t202\" style='position:absolute;\n  margin-left:107.25pt;margin-top:97.5pt;width:108pt;height:59.25pt;z-index:3;\n  visibility:hidden' fillcolor=\"#ffffe1\" o:insetmode=\"auto\">");
            builder.Bn("<x:ClientData ObjectType=\"Note\">");
            builder.Bn("<x:Row>").Bn(row).Bn("</x:Row>");
            builder.Bn("<x:Column>").Bn(column).Bn("</x:Column>");
            builder.Bn("</x:ClientData>");
            builder.Bn("</v:shape>");
            string result = builder.ToString(); return result;
        }
    }
}

namespace App.Failures {
    /// <summary>
    /// Text and RunProperties start as empty strings, not null. RunProperties is written as raw XML
    /// before the t element only when TU returns false for it.
    /// </summary>
    internal sealed class CommentRun
    {
        internal string Text = "";
        internal string RunProperties = "";
        public string ToXml() {
            XmlBuilder builder = new XmlBuilder(); builder.Bn("<r>");
            bool present = !StringUtil2.TU(RunProperties); if (present) { builder.Bn(RunProperties); }
            builder.Bn("<t>"); builder.Bn(Text); builder.Bn("</t>"); builder.Bn("</r>");
            string result = builder.ToString(); return result;
        }
    }
}

namespace App.Failures {
    /// <summary>
    /// A cell formatting record that defaults to Calibri, size 11, number format 0 and pattern
    /// none. Each setter ORs its own bit into DirtyFlags, so callers can see which properties were
    /// set.
    /// </summary>
    internal class CellFont
    {
        /// <summary>
        /// Each color string holds auto, indexed, rgb, tint and theme entries separated by
        /// semicolons. All three start with every entry empty.
        /// </summary>
        private int family = 0, charset = 0; private string numberFormat = "0"; private int underline = 0; private string fontName = "Calibri"; private double fontSize = 11; private string color = "auto=;indexed=;rgb=;tint=;theme="; private int indent = 0; private string borderColor = "auto=;indexed=;rgb=;tint=;theme="; private string backgroundColor = "auto=;indexed=;rgb=;tint=;theme="; private string patternType = "none"; private int rotation = 0; private bool italic = false; private int scheme = 0; private string note = "";
        /// <summary>
        /// DirtyFlags bits: 1 family, 2 charset, 4 number format, 8 underline, 16 font name, 32
        /// font size, 64 indent, 128 border color, 256 background color, 1024 rotation, 2048
        /// italic, 4096 color, 8192 scheme, 16384 pattern type, 32768 note. Default is one shared
        /// static instance, so a change to it is seen by every holder.
        /// </summary>
        public int DirtyFlags = 0; public static CellFont Default = new CellFont();

        /// <summary>
        /// Every field is copied, DirtyFlags included, so a clone reports the same set properties
        /// as its source.
        /// </summary>
        public CellFont Clone(){
            CellFont copy = new CellFont();
            copy.family = family; copy.charset = charset; copy.numberFormat = numberFormat; copy.underline = underline; copy.fontName = fontName; copy.fontSize = fontSize; copy.color = color; copy.indent = this.indent; copy.borderColor = borderColor; copy.backgroundColor = backgroundColor; copy.patternType = patternType; copy.rotation = rotation; copy.italic = italic; copy.DirtyFlags = DirtyFlags; copy.scheme = scheme; copy.note = note;
            CellFont result = copy; return result;
        }
        /// <summary>
        /// Compares every formatting field but not DirtyFlags, so records with equal values match
        /// however they were set. other must not be null.
        /// </summary>
        public bool IsSameAs(CellFont other) {
            bool same = (family == other.family) && (charset == other.charset) && (numberFormat.Equals(other.numberFormat)) && (underline == other.underline) && (this.indent == other.indent) && (fontSize == other.fontSize) && (color.Equals(other.color)) && (fontName.Equals(other.fontName)) && (backgroundColor.Equals(other.backgroundColor)) && (note.Equals(other.note)) && (borderColor.Equals(other.borderColor)) && (italic == other.italic) && (rotation == other.rotation) && (scheme == other.scheme) && (patternType.Equals(other.patternType));
            return same;
        }

        public int GetFamily() { int result = family; return result; }
        public void SetFamily(int value) { family = value; DirtyFlags |= 1; }
        public int GetCharset() { int result = charset; return result; }
        public void SetCharset(int value) { charset = value; DirtyFlags |= 2; }
        public string GetBorderColor() { string result = borderColor; return result; }
        public void SetBorderColor(string value) { borderColor = value; DirtyFlags |= 128; }
        public int GetUnderline() { int result = underline; return result; }
        public void SetUnderline(int value) { underline = value; DirtyFlags |= 8; }
        public string GetFontName() { string result = fontName; return result; }
        public void SetFontName(string value) { fontName = value; DirtyFlags |= 16; }
        public double GetFontSize() { double result = fontSize; return result; }
        public void SetFontSize(double value) { fontSize = value; DirtyFlags |= 32; }
        public string GetColor() { string result = color; return result; }
        public void SetColor(string value) { color = value; DirtyFlags |= 4096; }
        public int GetIndent() { int result = this.indent; return result; }
        public void SetIndent(int value) { this.indent = value; DirtyFlags |= 64; }
        public bool IsItalic() { bool result = italic; return result; }
        public void SetItalic(bool value) { italic = value; DirtyFlags |= 2048; }
        public int GetScheme() { int result = scheme; return result; }
        public void SetScheme(int value) { scheme = value; DirtyFlags |= 8192; }
        public string GetBackgroundColor() { string result = backgroundColor; return result; }
        public void SetBackgroundColor(string value) { backgroundColor = value; DirtyFlags |= 256; }
        public string GetPatternType() { string result = patternType; return result; }
        public void SetPatternType(string value) { patternType = value; DirtyFlags |= 16384; }
        public string GetNumberFormat() { string result = numberFormat; return result; }
        public void SetNumberFormat(string value) { numberFormat = value; DirtyFlags |= 4; }
        public int GetRotation() { int result = rotation; return result; }
        public void SetRotation(int value) { rotation = value; DirtyFlags |= 1024; }
        public string GetNote() { string result = note; return result; }
        public void SetNote(string value) { note = value; DirtyFlags |= 32768; }
    }
}

namespace App.Failures {
    /// <summary>
    /// Reads Default entries from an existing content-types part, then writes a new one for the
    /// current workbook.
    /// </summary>
    internal class ContentTypesPart : XmlElementHandler
    {
        /// <summary>
        /// extensions and contentTypes are parallel lists: the entry at each index of one belongs
        /// with the same index of the other.
        /// </summary>
        private ObjectList extensions, contentTypes;
        public ContentTypesPart() {
            extensions = new ObjectList(); contentTypes = new ObjectList();
        }
        /// <summary>
        /// Writes entries in a fixed order: built-in defaults, fixed workbook overrides, per-sheet
        /// parts, pivot caches, shared strings and core properties, read-in extensions, then vml.
        /// </summary>
        public string BuildXml(ObjectList worksheets, ObjectList pivotCaches) {
            XmlBuilder builder = new XmlBuilder(2048);
            builder.Bn("<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">").Bn("\r\n");
            builder.Bn("  <Default Extension=\"bin\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings\" />").Bn("\r\n");
            builder.Bn("  <Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\" />").Bn("\r\n");
            builder.Bn("  <Default Extension=\"xml\" ContentType=\"application/xml\" />").Bn("\r\n");
            builder.Bn("  <Override PartName=\"/xl/theme/theme1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.theme+xml\" />").Bn("\r\n");
            builder.Bn("  <Override PartName=\"/xl/styles.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml\" />").Bn("\r\n");
            builder.Bn("  <Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\" />").Bn("\r\n");
            builder.Bn("  <Override PartName=\"/docProps/app.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.extended-properties+xml\" />").Bn("\r\n");
            AppendWorksheetParts(worksheets, builder);
            this.AppendPivotCacheParts(pivotCaches, builder);
            builder.Bn("  <Override PartName=\"/xl/sharedStrings.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml\" />").Bn("\r\n");
            builder.Bn("  <Override PartName=\"/docProps/core.xml\" ContentType=\"application/vnd.openxmlformats-package.core-properties+xml\" />").Bn("\r\n");
            // Extensions read from the source come after the fixed entries. bin, rels, xml and vml
            // are filtered out there because this method writes them itself.
            AppendDefaultExtensions(builder);
            builder.Bn("  <Default Extension=\"vml\" ContentType=\"application/vnd.openxmlformats-officedocument.vmlDrawing\" />").Bn("\r\n");
            builder.Bn("</Types>");
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Sheet numbers in part names start at 1, so the first sheet gives sheet1.xml and, when it
        /// has them, comments1.xml and drawing1.xml.
        /// </summary>
        private void AppendWorksheetParts(ObjectList worksheets, XmlBuilder builder) {
            int sheetIndex = 0;
            for (sheetIndex = 0; sheetIndex < worksheets.O(); sheetIndex++) {
                builder.Bn(CellUtil.x("<Override PartName=\"/xl/worksheets/sheet{0}.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>", new string[] { CellUtil.I(sheetIndex + 1) }));
                builder.Bn("\r\n");
                Worksheet sheet = (Worksheet)worksheets.a(sheetIndex);
                bool skip = sheet.GetCommentCount() <= 0; if (!skip) {
                    builder.Bn(CellUtil.x("<Override PartName=\"/xl/comments{0}.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml\"/>", new string[] { CellUtil.I(sheetIndex + 1) }));
                    builder.Bn("\r\n");
                }
                skip = !sheet.HasDrawing();
                if (!skip) {
                    builder.Bn(CellUtil.x("<Override PartName=\"/xl/drawings/drawing{0}.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.drawing+xml\"/>", new string[] { CellUtil.I(sheetIndex + 1) }));
                    builder.Bn("\r\n");
                    // Charts are listed only when the sheet has a drawing, and each chart's
                    // GetTitle value is its file name under /xl/charts/.
                    int chartCount = sheet.GetChartCount();
                    for (int chartIndex = 0; chartIndex < chartCount; chartIndex++) {
                        ChartXmlWriter chart = sheet.GetChart(chartIndex);
                        builder.Bn(CellUtil.x("<Override PartName=\"/xl/charts/{0}\" ContentType=\"application/vnd.openxmlformats-officedocument.drawingml.chart+xml\"/>", new string[] { chart.GetTitle() }));
                        builder.Bn("\r\n");
                    }
                }
                int tableCount = sheet.GetTableCount();
                skip = tableCount <= 0;
                if (!skip) {
                    for (int tableIndex = 0; tableIndex < tableCount; tableIndex++) {
                        // Tables are named by their id rather than their position, and ids of zero
                        // or below are skipped.
                        int tableId = sheet.GetTableId(tableIndex); skip = tableId <= 0; if (!skip) {
                            builder.Bn(CellUtil.x("<Override PartName=\"/xl/tables/table{0}.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.table+xml\"/>", new string[] { CellUtil.I(tableId) }));
                            builder.Bn("\r\n");
                        }
                    }
                }
                ObjectList pivotTables = sheet.GetPivotTables();
                for (int pivotIndex = 0; pivotIndex < pivotTables.O(); pivotIndex++) {
                    SessionContext pivotTable = (SessionContext)pivotTables.a(pivotIndex);
                    // Each pivot table's GetToken value is its file name under /xl/pivotTables/.
                    builder.Bn(CellUtil.x("<Override PartName=\"/xl/pivotTables/{0}\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.pivotTable+xml\"/>", new string[] { pivotTable.GetToken() }));
                    builder.Bn("\r\n");
                }
            }
        }
        private void AppendDefaultExtensions(XmlBuilder builder) {
            int index = 0;
            for (index = 0; index < extensions.O(); index++) {
                string extension = (string)extensions.a(index);
                bool builtIn = extension.Equals("bin") || extension.Equals("vml") || extension.Equals("rels") || extension.Equals("xml");
                if (!builtIn) {
                    builder.Bn("  <Default Extension=\"" + extension + "\" ContentType=\"");
                    builder.Bn((string)contentTypes.a(index)).Bn("\" />").Bn("\r\n");
                }
            }
        }
        /// <summary>
        /// Each cache adds two overrides: a definition named by GetSubject and a records part named
        /// by GetComment.
        /// </summary>
        private void AppendPivotCacheParts(ObjectList pivotCaches, XmlBuilder builder) {
            int index = 0;
            for (index = 0; index < pivotCaches.O(); index++) {
                TextState cache = (TextState)pivotCaches.a(index);
                builder.Bn(CellUtil.x("<Override PartName=\"/xl/pivotCache/{0}\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheDefinition+xml\"/>", new string[] { cache.GetSubject() }));
                builder.Bn("\r\n");
                builder.Bn(CellUtil.x("<Override PartName=\"/xl/pivotCache/{0}\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheRecords+xml\"/>", new string[] { cache.GetComment() }));
                builder.Bn("\r\n");
            }
        }
        /// <summary>
        /// Only Default elements are recorded, as the values j gives for their Extension and
        /// ContentType attributes. Override entries are ignored, and BuildXml writes overrides from
        /// the workbook objects instead.
        /// </summary>
        protected internal override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
            bool isDefault = localName.Equals("Default");
            if (isDefault) { extensions.Add(j("Extension")); contentTypes.Add(j("ContentType")); }
        }
        /// <summary>
        /// Nothing is needed at element end, because Default data comes from attributes at element
        /// start.
        /// </summary>
        protected internal override void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
        }
    }
}
