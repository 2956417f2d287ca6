/*
 * Wraps one vendor-extension map, created empty with the instance.
 */
namespace fn220P
{
    internal class ExtensionContainer
    {
        private kuf<string, object> vendorExtensions = new kuf<string, object>();

        public ExtensionContainer()
        {
        }
    }
}
