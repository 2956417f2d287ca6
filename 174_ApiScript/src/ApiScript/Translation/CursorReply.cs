namespace ApiScript.Translation {

    /**
	 * Reply message carrying a cursor.
	 */
    internal sealed class CursorReply : ReplyHeader {
        /**
         * Holds the information of the header.
         */
        private TimeoutSettings header;

        /**
         * Flag values of the reply message.
         */
        private int responseFlags;

        /**
         * An ID of the cursor. A value of 0 indicates that there are no more documents in the cursor.
         */
        private long cursorId;

        /**
         * The position of the returned document.
         */
        private int startingFrom;

        /**
         * The number of returned documents.
         */
        private int numberReturned;

        /// <summary>
        /// Built from the same three cursor values at construction and never read in this class.
        /// </summary>
        private ServerEndpoint2 endpoint;

        /**
         * Constructor.
         */
        public CursorReply(TimeoutSettings header, int responseFlags, long cursorId, int startingFrom, int numberReturned) : base(header) {
            this.header = header;
            this.responseFlags = responseFlags;
            this.cursorId = cursorId;
            this.startingFrom = startingFrom;
            this.numberReturned = numberReturned;
            InitializeEndpoint();
        }

        private void InitializeEndpoint() {
            endpoint = new ServerEndpoint2(cursorId, startingFrom, numberReturned);
        }

        /**
         * Gets the number of returned documents.
         * 
         * @return The number of returned documents.
         */
        public override int ReturnedCount() {
            // CursorFetcher subtracts this count from its remaining limit after every batch.
            int count = numberReturned;
            return count;
        }

        /**
         * Gets the ID of the cursor. A value of 0 indicates that there are no more documents in the cursor.
         * 
         * @return The ID of the cursor.
         */
        public override long CursorId() {
            // Zero ends the fetch loop in CursorFetcher; any other value leads to a request for
            // the next batch.
            long id = cursorId;
            return id;
        }
    }
}
