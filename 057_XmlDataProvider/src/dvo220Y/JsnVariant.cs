/*
 * Sealed internal subclass of Jsn that adds no members of its own.
 */
namespace dvo220Y
{
    internal sealed class JsnVariant : Jsn
    {
        /// <summary>
        /// Both strings go unchanged and in order to the base constructor.
        /// </summary>
        public JsnVariant(string first, string second) : base(first, second)
        {
        }
    }
}
