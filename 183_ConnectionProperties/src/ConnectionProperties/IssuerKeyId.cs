/*
 * A sealed SignatureSubpacket subtype whose only constructor calls the inherited U(16, 3, false),
 * then sets j to 3.
 */
namespace ConnectionProperties
{
    internal sealed class IssuerKeyId : SignatureSubpacket
    {

        #region Constructors
        #region New
        public IssuerKeyId()
        {
            U(16, 3, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
