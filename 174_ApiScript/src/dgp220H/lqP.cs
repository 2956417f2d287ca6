namespace dgp220H
{
    /// <summary>
    /// Defines the header information in the reply message for queries not using the $cmd namespace.
    /// </summary>
    internal sealed class lqP : lqF
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="lqP"/> class.
        /// </summary>
        /// <param name="replyHead">the <see cref="MessageHeader"/> instance with the header information received as the response.</param>
        /// <param name="cursorID">the cursor ID received as the reply message.</param>
        public lqP(MessageHeader replyHead, int cursorID)
            : base(replyHead)
        {
        }
    }
}
