/*
 * A sealed SignatureSubpacket subtype whose constructor calls U(28, 1, false), then sets j to 3,
 * with no other members.
 */
namespace ConnectionProperties
{
    internal sealed class SignerUserId : SignatureSubpacket
    {
        #region Constructors
        #region New
        public SignerUserId()
        {
            U(28, 1, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
