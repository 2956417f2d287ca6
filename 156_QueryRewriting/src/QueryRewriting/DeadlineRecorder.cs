/*
 * Wraps a RawHttpWriter, forwards every content call to it, and checks a deadline after most of
 * them. The first check that finds ArrayCopier.E() no longer below the deadline marks the recorder
 * expired and calls the writer's S() once; later checks do nothing. The initial deadline of -1
 * turns checking off.
 */
namespace QueryRewriting
{
    internal class DeadlineRecorder : ConnectionContext, IContentWriter
    {
        private RawHttpWriter writer;
    
        private long deadline;
    
        /// <summary>
        /// Once set, it stays set; nothing in this class clears it.
        /// </summary>
        private bool expired;
    
        public DeadlineRecorder(RawHttpWriter writer)
        {
            this.writer = writer;
            this.deadline = - 1;
        }
    
        public void SetDeadline(long deadline)
        {
            this.deadline = deadline;
        }
    
        public bool IsExpired()
        {
            bool result = this.expired;
            return result;
        }
    
        /// <summary>
        /// Runs after the writer call, so the item that crosses the deadline has already been
        /// forwarded. Example: with a deadline of 5000 and ArrayCopier.E() at 5000, expired is set,
        /// because the test requires strictly less.
        /// </summary>
        private void CheckDeadline()
        {
            if (!(this.deadline != - 1))
            {
                return;
            }
    
            bool result = this.expired;
            if (result)
            {
                return;
            }
    
            result = ArrayCopier.E() < this.deadline;
            if (!result)
            {
                this.expired = true;
                this.writer.S();
            }
        }
    
        public void WriteContentCode(int code, string text)
        {
            this.writer.N(code, text);
            this.CheckDeadline();
        }
    
        public void WriteContentValue(string name, int index, string value)
        {
            this.writer.l(name, index, value);
            this.CheckDeadline();
        }
    
        /// <summary>
        /// Forwarded without a deadline check, as are WriteContentText, WriteContentBlob and
        /// WriteContentTriple.
        /// </summary>
        public void WriteContentTag(int tag, string text)
        {
            this.writer.I(tag, text);
        }
    
        public void WriteContentText(int id, string text)
        {
            this.writer.R(id, text);
        }
    
        public void WriteContentPair(string name, string value)
        {
            this.writer.G(name, value);
            this.CheckDeadline();
        }
    
        public void WriteContentFlags(string name, bool[] flags)
        {
            this.writer.m(name, flags);
            this.CheckDeadline();
        }
    
        public void WriteContentRecord(string name, string value, string type, string format, string extra, bool required)
        {
            this.writer.S(name, value, type, format, extra, required);
            this.CheckDeadline();
        }
    
        public void WriteContentIndexed(string name, int index, string value)
        {
            this.writer.N(name, index, value);
            this.CheckDeadline();
        }
    
        public void WriteContentEnd(int code)
        {
            this.writer.Ng(code);
            this.CheckDeadline();
        }
    
        /// <summary>
        /// The deadline is checked only when count is 0.
        /// </summary>
        public void WriteContentCount(int count)
        {
            this.writer.Nh(count);
            if (count == 0)
            {
                this.CheckDeadline();
            }
        }
    
        public void WriteContentChunk(int id, long offset, int length, byte[] data)
        {
            this.writer.l(id, offset, length, data);
            this.CheckDeadline();
        }
    
        public void WriteContentName(string name)
        {
            this.writer.Nw(name);
            this.CheckDeadline();
        }
    
        public void WriteContentBlob(byte[] data, string name, string type, string format, bool[] flags)
        {
            this.writer.t(data, name, type, format, flags);
        }
    
        public void WriteContentTriple(int id, string name, string value)
        {
            this.writer.D(id, name, value);
        }
    }
}
