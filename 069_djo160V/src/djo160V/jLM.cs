/*
 * Declares an internal class whose only member is a static, read-only reference to the ASCII
 * encoding.
 */
namespace djo160V {
    internal class jLM
    {
        private static readonly System.Text.Encoding AsciiEncoding = System.Text.Encoding.ASCII;
	}
}
