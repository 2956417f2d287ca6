/*
 * Adds nothing to Buffer except a static constructor that registers the resource resolver and a
 * LabelEntry struct that pairs an index with a label.
 */
namespace Ciphers
{
    using System.Runtime.InteropServices;
    using System.Security;

    internal sealed class NamedValue : Buffer
    {
        public NamedValue()
        {
        }
    
        [SecuritySafeCritical]
        static NamedValue()
        {
            ResourceProvider.RegisterResourceResolver();
        }
    
        [StructLayout(LayoutKind.Auto)]
        internal struct LabelEntry
        {
            internal int Index;
            internal string Label;
        }
    }
}
