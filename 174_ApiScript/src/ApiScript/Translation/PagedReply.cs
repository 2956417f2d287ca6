namespace ApiScript.Translation {

    /**
     * Command reply message.
     */
    internal sealed class PagedReply : ReplyHeader {
        /// <summary>
        /// First 4-byte value read after the header.
        /// </summary>
        private int metadataValue;

        /// <summary>
        /// Second 4-byte value read after the header.
        /// </summary>
        private int replyValue;

        /**
         * The length of the command data.
         */
        private int commandDataLength;

        /**
         * Flags read from the reply.
         */
        private int flags;

        /**
         * Constructor.
         */
        public PagedReply(TimeoutSettings header, int metadataValue, int replyValue, int commandDataLength, int flags) : base(header) {
            this.metadataValue = metadataValue;
            this.replyValue = replyValue;
            this.commandDataLength = commandDataLength;
            this.flags = flags;
        }

        /**
         * Gets the flags read from the reply.
         */
        public int GetTotalCount() {
            int num = flags;
            return num;
        }
    }
}
