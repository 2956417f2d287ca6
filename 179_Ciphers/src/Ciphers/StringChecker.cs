/*
 * Extends BlockWriter with a gated blank-string test. IsBlank casts b to string and tests it for
 * null or empty only when e XOR c is 122, and for any other key it reports true.
 */
namespace Ciphers
{
    using System.Security;

    internal sealed class StringChecker : BlockWriter
    {
        public StringChecker()
        {
        }
    
        [SecuritySafeCritical]
        static StringChecker()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        [SecuritySafeCritical]
        internal static bool IsBlank<T0>(T0 b, short c, int e) where T0 : class
        {
            if (((e ^ c) - 122) != 0)
            {
                return true;
            }
            return string.IsNullOrEmpty((string)(object)b);
        }
    }
}
