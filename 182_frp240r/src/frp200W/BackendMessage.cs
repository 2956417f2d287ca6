/*
 * Declares the backend message kinds as shared static instances, each holding the one byte code of
 * its tag letter, and ToString reads their labels from the backend row of the shared name table.
 * The constructors are private, so these fields are the only instances, and any comparison through
 * the base class goes by the byte code alone.
 */
namespace frp200W
{
    internal sealed class BackendMessage : ProtocolMessageType
    {
        private BackendMessage(string e) : base(e)
        {
        }

        private BackendMessage(byte e) : base(e)
        {
        }

        /// <summary>
        /// Row 1 of Names is the backend table, and every code declared below has a label there,
        /// including the raw code 1 of SslNegotiation.
        /// </summary>
        public override string ToString()
        {
            return ProtocolMessageType.Names[1][GetCode()];
        }

        public static BackendMessage Error = new BackendMessage("E");

        public static BackendMessage Authentication = new BackendMessage("R");

        public static BackendMessage ParameterStatus = new BackendMessage("S");

        public static BackendMessage BackendKey = new BackendMessage("K");

        public static BackendMessage NoData = new BackendMessage("n");

        public static BackendMessage NoticeResponse = new BackendMessage("N");

        public static BackendMessage EmptyQuery = new BackendMessage("I");

        public static BackendMessage ParameterDescription = new BackendMessage("t");

        public static BackendMessage RowDescription = new BackendMessage("T");

        public static BackendMessage DataRow = new BackendMessage("D");

        public static BackendMessage CommandCompleted = new BackendMessage("C");

        public static BackendMessage ReadyForQuery = new BackendMessage("Z");

        public static BackendMessage ParseComplete = new BackendMessage("1");

        public static BackendMessage BindComplete = new BackendMessage("2");

        public static BackendMessage CloseComplete = new BackendMessage("3");

        public static BackendMessage PortalSuspended = new BackendMessage("s");

        public static BackendMessage CopyInResponse = new BackendMessage("G");

        /// <summary>
        /// Built from the byte 1 rather than from a letter, so its code does not pass through the
        /// text encoding; its label is the one stored at Names[1][1].
        /// </summary>
        public static BackendMessage SslNegotiation = new BackendMessage(1);
    }
}
