namespace ConnectionProperties
{
    internal sealed class TrustSignature : Packet
    {
        #region Fields
        #region level
        /// <summary>
        /// No setter exists in this class, so a new instance reports 0 for both values until
        /// DecodeBody assigns them.
        /// </summary>
        private int level = 0;
        #endregion level

        #region amount
        private int amount = 0;
        #endregion amount
        #endregion Fields

        #region Constructors
        #region New
        public TrustSignature()
        {
            P(5, false);
        }
        #endregion New
        #endregion Constructors

        #region Properties
        #region Level
        /// <summary>
        /// Gets the level of the trust signature.
        /// </summary>
        public int GetLevel()
        {
            this.y();    //To verify whether this sub packet is initialized or parsed.

            return this.level;
        }
        #endregion Level

        #region Amount
        /// <summary>
        /// Gets the amount of trust of the trust signature.
        /// </summary>
        public int GetAmount()
        {
            this.y();    //To verify whether this sub packet is initialized or parsed.

            return this.amount;
        }
        #endregion Amount
        #endregion Properties

        #region Private Methods
        #region OnFormatting
        protected internal override void EncodeBody(ByteBuffer2 outputStream)
        {
            // Level must come before amount here and in DecodeBody; changing the order on only one
            // side would swap the two values on a round trip.
            Packet.c(outputStream, level, 1);
            Packet.c(outputStream, amount, 1);
        }
        #endregion OnFormatting

        #region OnParsing
        protected internal override void DecodeBody()
        {
            level = y(1);
            amount = y(1);
        }
        #endregion OnParsing

        #region ToString
        public override string ToString()
        {
            base.ToString();

            this.l.j("\r\n\t\t\tLevel: ");
            this.l.a(this.GetLevel());
            this.l.j("\r\n\t\t\tAmount: ");
            this.l.a(this.GetAmount());

            string t = this.l.a();
            return t;
        }
        #endregion ToString
        #endregion Private Methods
    }
}
