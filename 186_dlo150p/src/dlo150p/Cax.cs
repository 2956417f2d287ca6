/*
 * Caf's statement loop catches this silently, skipping the remaining statements.
 */
namespace dlo150p
{
    using System.Runtime.CompilerServices;
    internal sealed class Cax : Cad
    {
        public Cax(Cxe node) : base("rsb:break", "rsb:break can only be used within a loop or call.", node)
        {

        }
    }
}
