/*
 * A sealed SignatureSubpacket subtype whose constructor calls U(7, 5, false), then sets j to 3,
 * adding no members of its own.
 */
namespace ConnectionProperties
{
    internal sealed class Revocable : SignatureSubpacket
    {
        #region Constructors
        #region New
        public Revocable()
        {
            U(7, 5, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
