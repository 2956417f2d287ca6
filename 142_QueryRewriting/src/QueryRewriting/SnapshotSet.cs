/*
 * Holds nine TextBuffer fields and an integer revision, exposing each buffer's string through its
 * own getter. Reset calls i() on every buffer and zeroes the revision, and Clone returns a shallow
 * copy.
 */
using System;
namespace QueryRewriting {
    internal sealed class SnapshotSet : ICloneable {
        /// <summary>
        /// Starts at zero by default, and Reset sets it to zero again; no method in this class
        /// changes it otherwise.
        /// </summary>
        private int revision;
        public void Reset() {
            header.i();
            body.i();
            footer.i();
            prefix.i();
            revision = 0;
            suffix.i();
            label.i();
            note.i();
            tag.i();
            extra.i();
        }
        public string GetHeader() {
            string value = header.L();
            return value;
        }
        public string GetBody() {
            string value = body.L();
            return value;
        }
        public string GetFooter() {
            string value = footer.L();
            return value;
        }
        public string GetPrefix() {
            string value = prefix.L();
            return value;
        }
        public int GetRevision() {
            int value = revision;
            return value;
        }
        public string GetSuffix() {
            string value = suffix.L();
            return value;
        }
        public string GetLabel() {
            string value = label.L();
            return value;
        }
        public string GetNote() {
            string value = note.L();
            return value;
        }
        public string GetTag() {
            string value = tag.L();
            return value;
        }
        public string GetExtra() {
            string value = extra.L();
            return value;
        }
        public object Clone() {
            // MemberwiseClone copies field references, so the clone and the original share the
            // same TextBuffer instances, and a Reset on either one reaches buffers that the other
            // one reads.
            object copy = this.MemberwiseClone();
            return copy;
        }
        /// <summary>
        /// The buffers are created with the instance and are never reassigned here, so the getters
        /// and Reset always act on these objects.
        /// </summary>
        TextBuffer header = new TextBuffer();
        TextBuffer body = new TextBuffer();
        TextBuffer footer = new TextBuffer();
        TextBuffer prefix = new TextBuffer();
        TextBuffer suffix = new TextBuffer();
        TextBuffer label = new TextBuffer();
        TextBuffer note = new TextBuffer();
        TextBuffer tag = new TextBuffer();
        TextBuffer extra = new TextBuffer();
    }
}
