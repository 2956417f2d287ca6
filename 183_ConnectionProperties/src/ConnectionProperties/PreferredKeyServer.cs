/*
 * A sealed SignatureSubpacket subtype whose constructor passes 24, 1 and false to U, then sets j
 * to 3.
 */
namespace ConnectionProperties
{
    internal sealed class PreferredKeyServer : SignatureSubpacket
    {
        #region Constructors
        #region New
        public PreferredKeyServer()
        {
            U(24, 1, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
