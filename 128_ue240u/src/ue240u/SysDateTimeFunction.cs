/*
 * Creates a new NkD, passes it the same context and arguments through Sh, and returns its result
 * unchanged.
 */
using ue240u;

namespace ue240u
{
    internal class SysDateTimeFunction : Clr
    {
        // SYSDATETIME()
        public SysDateTimeFunction() : base("SYSDATETIME", 6, 0, 0)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            NkD nkD = new NkD();
            object value = nkD.Sh(a, b);
            return value;
        }
    }
}
