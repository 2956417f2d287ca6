/*
 * A sealed SignatureSubpacket subtype whose only constructor passes 3, 6 and false to the
 * inherited U, then sets j to 3.
 */
namespace ConnectionProperties
{
    internal sealed class SignatureExpirationTime : SignatureSubpacket
    {
        #region Constructors
        #region New
        public SignatureExpirationTime()
        {
            U(3, 6, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
