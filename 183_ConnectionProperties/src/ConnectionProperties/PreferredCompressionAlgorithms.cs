namespace ConnectionProperties
{
    internal sealed class PreferredCompressionAlgorithms : SignatureSubpacket
    {
        #region Constructors
        #region New
        public PreferredCompressionAlgorithms()
        {
            U(22, 4, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors

        #region Private Methods
        #region ToString
        public override string ToString()
        {
            base.ToString();

            byte[] v = s();
            // Each of the first L() bytes of s() is appended after ", " as its CryptoHelper.yU
            // text. When L() is 0 the loop adds nothing.
            for (int i = 0; i < L(); i++)
            {
                this.l.j(", ");
                this.l.j(CryptoHelper.yU(v[i]));
            }

            string t = this.l.a();
            return t;
        }
        #endregion ToString
        #endregion Private Methods
    }
}
