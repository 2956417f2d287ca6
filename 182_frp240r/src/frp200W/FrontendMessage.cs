/*
 * Declares the frontend message kinds as shared static instances keyed by a one byte code, and
 * ToString reads their labels from the frontend row of the shared name table. StartUp,
 * CancelRequest and SslHandshake all carry code 0, so comparison by code treats them as equal. The
 * two nested subclasses override ToString to give their own labels instead of the StartUp label
 * stored at code 0.
 */
namespace frp200W
{
    internal class FrontendMessage : ProtocolMessageType
    {
        private FrontendMessage(string e) : base(e)
        {
        }

        /// <summary>
        /// Declared protected internal so that the nested subclasses can pass code 0 directly.
        /// </summary>
        protected internal FrontendMessage(byte e) : base(e)
        {
        }

        public override string ToString()
        {
            return ProtocolMessageType.Names[0][GetCode()];
        }

        /// <summary>
        /// Nop uses the character "0", whose code is the byte of that digit and not zero, so it
        /// does not share StartUp's code.
        /// </summary>
        public static FrontendMessage Nop = new FrontendMessage("0");

        public static FrontendMessage StartUp = new FrontendMessage(0);

        public static FrontendMessage Query = new FrontendMessage("Q");

        public static FrontendMessage Parse = new FrontendMessage("P");

        public static FrontendMessage Password = new FrontendMessage("p");

        public static FrontendMessage SslHandshake = new FrontendMessage.SslHandshakeMessage();

        public static FrontendMessage Sync = new FrontendMessage("S");

        public static FrontendMessage Flush = new FrontendMessage("H");

        public static FrontendMessage Bind = new FrontendMessage("B");

        public static FrontendMessage Describe = new FrontendMessage("D");

        public static FrontendMessage Execute = new FrontendMessage("E");

        public static FrontendMessage Close = new FrontendMessage("C");

        public static FrontendMessage CopyData = new FrontendMessage("d");

        public static FrontendMessage CopyDone = new FrontendMessage("c");

        public static FrontendMessage CopyFail = new FrontendMessage("f");

        public static FrontendMessage Terminate = new FrontendMessage("X");

        public static FrontendMessage CancelRequest = new FrontendMessage.CancelRequestMessage();
        /// <summary>
        /// This override is needed because Names[0][0] holds the StartUp label. Telling this
        /// instance apart from StartUp takes a reference check, since IsSameAs compares codes only.
        /// </summary>
        private sealed class CancelRequestMessage : FrontendMessage
        {
            public CancelRequestMessage() : base(0)
            {
            }

            public override string ToString()
            {
                return "(->) CancelRequest";
            }
        }

        private sealed class SslHandshakeMessage : FrontendMessage
        {
            public SslHandshakeMessage() : base(0)
            {
            }

            public override string ToString()
            {
                return "(->) SSLHandshake";
            }
        }
    }
}
