/*
 * A sealed SignatureSubpacket subtype whose constructor passes 9, 6 and false to the inherited U,
 * then sets j to 3.
 */
namespace ConnectionProperties
{
    internal sealed class KeyExpirationTime : SignatureSubpacket
    {
        #region Constructors
        #region New
        public KeyExpirationTime()
        {
            U(9, 6, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
