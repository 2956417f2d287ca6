/*
 * Declares a sealed subtype of JS that adds no members of its own.
 */
namespace ralriRen
{
    internal sealed class JSVariant : JS
    {
        /// <summary>
        /// Passes both arguments unchanged to the JS constructor.
        /// </summary>
        public JSVariant(int code, string text) : base(code, text)
        {

        }
    }
}
