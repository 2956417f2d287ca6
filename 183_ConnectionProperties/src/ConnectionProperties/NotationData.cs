namespace ConnectionProperties
{
    internal sealed class NotationData : Packet
    {
        #region Fields
        #region Flags
        private int flags = 0;
        #endregion Flags

        #region Name
        private ByteBuffer2 name = new ByteBuffer2();
        #endregion Name

        #region Value
        private ByteBuffer2 value = new ByteBuffer2();
        #endregion Value
        #endregion Fields

        #region Constructors
        #region New
        public NotationData()
        {
            P(20, false);
        }
        #endregion New
        #endregion Constructors

        #region Properties
        #region GetFlags
        /// <summary>
        /// Gets the flags of the notation.
        /// </summary>
        /// <returns> The flags in four octets. </returns>
        public int GetFlags()
        {
            this.y();    //To verify whether this sub packet is initialized or parsed.

            int f = this.flags;
            return f;
        }
        #endregion GetFlags

        #region GetName
        /// <summary>
        /// Gets the name of the notation.
        /// </summary>
        /// <returns> The notation name. </returns>
        public string GetName()
        {
            this.y();    //To verify whether this sub packet is initialized or parsed.

            string n = name.a();
            return n;
        }
        #endregion GetName

        #region GetValue
        /// <summary>
        /// Gets the value of the notation.
        /// </summary>
        /// <returns> The notation value. </returns>
        public string GetValue()
        {
            this.y();    //To verify whether this sub packet is initialized or parsed.

            string v = this.value.a();
            return v;
        }
        #endregion GetValue
        #endregion Properties

        #region Private methods
        #region OnFormatting
        protected internal override void EncodeBody(ByteBuffer2 outputStream)
        {
            // The header lengths come from the converted buffers (nBytes.E() and vBytes.E()), so
            // both conversions must happen before any header field is written.
            ByteBuffer2 nBytes = new ByteBuffer2();
            ByteBuffer2 vBytes = new ByteBuffer2();
            Packet.w(nBytes, name.a());
            Packet.w(vBytes, value.a());

            // Example: a 5-byte name and a 3-byte value give flags, 5, 3 and then 8 payload bytes,
            // 4 + 2 + 2 + 8 = 16 bytes in all. DecodeBody depends on exactly this order.
            Packet.c(outputStream, flags, 4);
            Packet.c(outputStream, nBytes.E(), 2);
            Packet.c(outputStream, vBytes.E(), 2);
            outputStream.U(nBytes.O(), nBytes.E());
            outputStream.U(vBytes.O(), vBytes.E());
        }
        #endregion OnFormatting

        #region OnParsing
        protected internal override void DecodeBody()
        {
            flags = y(4);
            int nameSize = y(2);
            // Both sizes are read before either payload because the name and value follow the
            // header back to back, with nothing between them.
            int valueSize = y(2);
            name.g();
            g(name, nameSize);
            value.g();
            g(value, valueSize);
        }
        #endregion OnParsing

        #region ToString
        public override string ToString()
        {
            base.ToString();

            this.l.j("\r\n\t\t\tFlags: ");
            this.l.a(this.GetFlags());
            this.l.j("\r\n\t\t\tName: ");
            this.l.j(this.GetName());
            this.l.j("\r\n\t\t\tValue: ");
            this.l.j(this.GetValue());

            string t = this.l.a();
            return t;
        }
        #endregion ToString
        #endregion Private methods
    }
}
