/*
 * A sealed SignatureSubpacket subtype whose constructor calls U(2, 2, false), then sets j to 3, as
 * all thirteen sibling types here do.
 */
namespace ConnectionProperties
{
    internal sealed class SignatureCreationTime : SignatureSubpacket
    {
        #region Constructors
        #region New
        public SignatureCreationTime()
        {
            U(2, 2, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
