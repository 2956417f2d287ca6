/*
 * Collects response data: status, reference, header and footer Segments, a RowValues message
 * collection, a TraceLog, a count, an error flag and flags. The constructor's Reset puts every
 * member into its start state, with the count and flags at zero and hasError false. Getters expose
 * everything except status, reference and hasError.
 */
namespace QueryRewriting
{
    internal class ResponseState
    {
        private int count;
        private bool hasError;
        private int flags;
        private Segment status = new Segment();
        private Segment reference = new Segment();
        private RowValues messages = new RowValues();
        private Segment header = new Segment();
        private Segment footer = new Segment();
        private TraceLog log = new TraceLog();

        public ResponseState()
        {
            Reset();
        }

        private void Reset()
        {
            status.W();
            reference.W();
            messages.Clear();
            header.W();
            footer.W();
            log.E();
            count = 0;
            hasError = false;
            flags = 0;
        }

        public RowValues GetMessages()
        {
            return messages;
        }

        public string GetHeader()
        {
            return header.R();
        }

        public string GetFooter()
        {
            return footer.R();
        }

        public TraceLog GetLog()
        {
            return log;
        }

        public int GetCount()
        {
            return count;
        }

        public int GetFlags()
        {
            return flags;
        }
    }
}
