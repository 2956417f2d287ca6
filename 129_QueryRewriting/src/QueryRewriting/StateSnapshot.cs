/*
 * Keeps nine ByteBuffer fields and an int generation counter: each getter returns the string its
 * buffer's s() gives, Reset calls x() on every buffer and sets generation to 0, and Clone makes a
 * shallow copy.
 */
using System;
namespace QueryRewriting {
    internal sealed class StateSnapshot : ICloneable {
        /// <summary>
        /// Acts on the existing buffer objects instead of replacing them, so an earlier clone that
        /// shares those objects is affected by the same calls.
        /// </summary>
        public void Reset() {
            name.x();
            title.x();
            author.x();
            summary.x();
            generation = 0;
            this.tag.x();
            header.x();
            footer.x();
            body.x();
            notes.x();
        }
        public string GetName() {
            string text = this.name.s();
            return text;
        }
        public string GetTitle() {
            string text = this.title.s();
            return text;
        }
        public string GetAuthor() {
            string text = this.author.s();
            return text;
        }
        public string GetSummary() {
            string text = this.summary.s();
            return text;
        }
        public int GetGeneration() {
            int result = generation;
            return result;
        }
        public string GetTag() {
            string text = this.tag.s();
            return text;
        }
        public string GetHeader() {
            string text = this.header.s();
            return text;
        }
        public string GetFooter() {
            string text = this.footer.s();
            return text;
        }
        public string GetBody() {
            string text = this.body.s();
            return text;
        }
        public string GetNotes() {
            string text = this.notes.s();
            return text;
        }
        /// <summary>
        /// MemberwiseClone copies the generation value but only the references to the buffers, so
        /// the original and the clone share the same nine ByteBuffer objects.
        /// </summary>
        public object Clone() {
            object result = base.MemberwiseClone();
            return result;
        }
        /// <summary>
        /// Each buffer is created along with its field, so the getters do not meet a null buffer on
        /// a new instance.
        /// </summary>
        private ByteBuffer name = new ByteBuffer();
        private ByteBuffer title = new ByteBuffer();
        private ByteBuffer author = new ByteBuffer();
        private ByteBuffer summary = new ByteBuffer();
        private ByteBuffer tag = new ByteBuffer();
        private ByteBuffer header = new ByteBuffer();
        private ByteBuffer footer = new ByteBuffer();
        private ByteBuffer body = new ByteBuffer();
        private ByteBuffer notes = new ByteBuffer();
        private int generation;
    }
}
