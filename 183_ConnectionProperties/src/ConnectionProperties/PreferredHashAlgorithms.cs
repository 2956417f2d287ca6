namespace ConnectionProperties
{
    internal sealed class PreferredHashAlgorithms : SignatureSubpacket
    {
        #region Constructors
        #region New
        public PreferredHashAlgorithms()
        {
            U(21, 4, false);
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
            // Each of the first L() bytes of s() is appended after ", " as its CryptoHelper.Rn
            // text. When L() is 0 the loop appends nothing.
            for (int i = 0; i < L(); i++)
            {
                this.l.j(", ");
                this.l.j(CryptoHelper.Rn(v[i]));
            }

            string t = this.l.a();
            return t;
        }
        #endregion ToString
        #endregion Private Methods
    }
}
