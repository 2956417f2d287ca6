namespace ApiScript.Translation {

    /**
     * Reply message without a cursor.
     */
    internal sealed class SimpleReply : ReplyHeader {
        /// <summary>
        /// The payload type is accepted but not stored.
        /// </summary>
        public SimpleReply(TimeoutSettings header, int payloadType) : base(header) {
        }
    }
}
