/*
 * Holds nine text fields of a document, each in its own TextBuffer, plus one integer count. Reset
 * calls D on every buffer and sets count back to zero. Each string getter returns its buffer's e
 * result. Clone produces a member-wise copy of the whole record.
 */
using System;

namespace Compression {
    internal sealed class DocumentInfo: ICloneable {
        public void Reset() {
            title.D();
            author.D();
            summary.D();
            notes.D();
            // count is the only field not held in a TextBuffer, so it is reset by assignment
            // instead of a D call.
            count = 0;
            source.D();
            detail.D();
            footer.D();
            status.D();
            remarks.D();
        }

        public string GetTitle() {
            string t = title.e();
            return t;
        }

        public string GetAuthor() {
            string t = author.e();
            return t;
        }

        public string GetSummary() {
            string t = summary.e();
            return t;
        }

        public string GetNotes() {
            string t = notes.e();
            return t;
        }

        public int GetCount() {
            int t = count;
            return t;
        }

        public string GetSource() {
            string t = source.e();
            return t;
        }

        public string GetDetail() {
            string t = detail.e();
            return t;
        }

        public string GetFooter() {
            string t = footer.e();
            return t;
        }

        public string GetStatus() {
            string t = status.e();
            return t;
        }

        public string GetRemarks() {
            string t = remarks.e();
            return t;
        }

        public object Clone() {
            // MemberwiseClone copies every field value at once without running any TextBuffer
            // code; callers must cast the returned object back to DocumentInfo.
            object t = MemberwiseClone();
            return t;
        }

        private TextBuffer title = new TextBuffer();
        private TextBuffer author = new TextBuffer();
        private TextBuffer summary = new TextBuffer();
        private TextBuffer notes = new TextBuffer();
        private int count = 0;
        private TextBuffer source = new TextBuffer();
        private TextBuffer detail = new TextBuffer();
        private TextBuffer footer = new TextBuffer();
        private TextBuffer status = new TextBuffer();
        private TextBuffer remarks = new TextBuffer();
    }
}
