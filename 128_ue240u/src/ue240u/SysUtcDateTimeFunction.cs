/*
 * Returns FH.a().xE() after running n(b); no argument is read.
 */
using ue240u;

namespace ue240u
{
    internal class SysUtcDateTimeFunction : Clr
    {
        // SYSUTCDATETIME()
        public SysUtcDateTimeFunction() : base("SYSUTCDATETIME", 6, 0, 0)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value = FH.a().xE();
            return value;
        }
    }
}
