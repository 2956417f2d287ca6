/*
 * A sealed SignatureSubpacket subtype that has no state of its own; its constructor calls U(27, 4,
 * false), then sets j to 3.
 */
namespace ConnectionProperties
{
    internal sealed class KeyFlags : SignatureSubpacket
    {
        #region Constructors
        #region New
        public KeyFlags()
        {
            U(27, 4, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
