/*
 * Holds nine TextBuffer fields and an integer count as one unit. Each Read method returns what i()
 * gives for its buffer. ClearAll calls j() on all nine buffers and sets count back to zero. Clone
 * makes a shallow copy of the whole set.
 */
namespace DataProviders
{
    internal sealed class BufferSet : System.ICloneable
    {
        /// <summary>
        /// Resets the whole set in one call, so callers need not clear the buffers one by one.
        /// </summary>
        public void ClearAll()
        {
            header.j();
            body.j();
            footer.j();
            trailer.j();
            count = 0;
            prefix.j();
            suffix.j();
            this.label.j();
            title.j();
            note.j();
            return;
        }
        /// <summary>
        /// Returns i() from this buffer directly, with no check or caching here, as the other Read
        /// methods do for theirs.
        /// </summary>
        public string ReadHeader()
        {
            string a;

            a = header.i();

            return a;
        }

        public string ReadBody()
        {
            string a;

            a = body.i();

            return a;
        }

        public string ReadFooter()
        {
            string a;

            a = footer.i();

            return a;
        }

        public string ReadTrailer()
        {
            string a;

            a = trailer.i();

            return a;
        }

        /// <summary>
        /// Returns count as stored; starting from 0, it is only written by ClearAll, which sets it
        /// to 0.
        /// </summary>
        public int CurrentCount()
        {
            int a;

            a = count;

            return a;
        }

        public string ReadPrefix()
        {
            string a;

            a = prefix.i();

            return a;
        }

        public string ReadSuffix()
        {
            string a;

            a = suffix.i();

            return a;
        }

        public string ReadLabel()
        {
            string a;

            a = this.label.i();

            return a;
        }

        public string ReadTitle()
        {
            string a;

            a = title.i();

            return a;
        }

        public string ReadNote()
        {
            string a;

            a = note.i();

            return a;
        }

        public object Clone()
        {
            object a;

            // The copy gets its own count but shares all nine TextBuffer objects, so ClearAll on
            // either object calls j() on buffers both use, while count resets only on the one
            // called.
            a = MemberwiseClone();

            return a;
        }

        /// <summary>
        /// Each buffer is created with its set and never reassigned, so no method here meets a null
        /// buffer.
        /// </summary>
        private TextBuffer header = new TextBuffer();

        private TextBuffer body = new TextBuffer();

        private TextBuffer footer = new TextBuffer();

        private TextBuffer trailer = new TextBuffer();

        private int count;

        private TextBuffer prefix = new TextBuffer();

        private TextBuffer suffix = new TextBuffer();

        private TextBuffer label = new TextBuffer();

        private TextBuffer title = new TextBuffer();

        private TextBuffer note = new TextBuffer();

    } // class BufferSet
} // namespace DataProviders
