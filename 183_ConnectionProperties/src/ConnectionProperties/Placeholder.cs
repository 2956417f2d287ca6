/*
 * A sealed SignatureSubpacket subtype built by calling U(10, 4, false) and then setting j to 3,
 * with no other members.
 */
namespace ConnectionProperties
{
    internal sealed class Placeholder : SignatureSubpacket
    {
        #region Constructors
        #region New
        public Placeholder()
        {
            U(10, 4, false);
            j = 3;
        }
        #endregion New
        #endregion Constructors
    }
}
