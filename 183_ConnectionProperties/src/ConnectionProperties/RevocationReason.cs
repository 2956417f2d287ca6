namespace ConnectionProperties
{
    internal sealed class RevocationReason : Packet
    {
        #region Fields
        #region code
        private int code;
        #endregion code

        #region reason
        private ByteBuffer2 reason = new ByteBuffer2();
        #endregion reason
        #endregion Fields

        #region Constructors
        #region New
        public RevocationReason()
        {
            P(29, false);
            // code starts at 0, the same value SignaturePacket reports when no reason subpacket
            // exists.
            code = 0;
        }
        #endregion New
        #endregion Constructors

        #region Properties
        #region GetReasonCode
        public int GetReasonCode()
        {
            this.y();    //To verify whether this sub packet is initialized or parsed.

            int c = this.code;
            return c;
        }
        #endregion GetReasonCode

        #region GetReasonText
        public string GetReasonText()
        {
            this.y();    //To verify whether this sub packet is initialized or parsed.

            string r = reason.a();
            return r;
        }
        #endregion GetReasonText
        #endregion Properties

        #region Private methods
        #region OnFormatting
        protected internal override void EncodeBody(ByteBuffer2 outputStream)
        {
            Packet.c(outputStream, code, 1);
            // No length precedes the text, so it has to stay the last field; DecodeBody treats
            // everything after the code as text.
            Packet.w(outputStream, reason.a());
        }
        #endregion OnFormatting

        #region OnParsing
        protected internal override void DecodeBody()
        {
            code = y(1);
            reason.g();
            g(reason, -1);
        }
        #endregion OnParsing

        #region ToString
        public override string ToString()
        {
            base.ToString();

            this.l.j("\r\n\t\t\tCode: ");
            this.l.a(this.GetReasonCode());
            this.l.j("\r\n\t\t\tReason: ");
            this.l.j(this.GetReasonText());

            string result = this.l.a();
            return result;
        }
        #endregion ToString
        #endregion Private methods
    }
}
