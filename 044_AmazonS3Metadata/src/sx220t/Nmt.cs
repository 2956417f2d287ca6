/*
 * Sealed subtype with no members of its own.
 */
namespace sx220t
{
    internal sealed class Nmt : NBJ
    {
        /// <summary>
        /// Passes both arguments unchanged to the base constructor.
        /// </summary>
        public Nmt(string value, NBw context) : base(value, context) { }
    }
}
