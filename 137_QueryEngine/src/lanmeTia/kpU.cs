/*
 * Answers the two JIk queries by passing each one to the inherited dsq member when that member
 * also implements JIk, and otherwise returns false.
 */
namespace lanmeTia
{
    internal sealed class kpU : kpD, JIk
    {
        protected internal kpU(JYY owner, JpZ source, kto context) : base(owner, source, context)
        {
        }

        public bool Qh()
        {
            bool result;
            // The type test runs on every call, so a null dsq, or one that does not implement JIk,
            // gives false instead of throwing.
            bool notSupported = !((object)this.dsq is JIk);
            if (!notSupported)
            {
                result = ((JIk)(object)this.dsq).Qh();
            }
            else
            {
                result = false;
            }
            return result;
        }

        public bool QX()
        {
            bool result;
            // Same rule as Qh.
            bool notSupported = !((object)this.dsq is JIk);
            if (!notSupported)
            {
                result = ((JIk)(object)this.dsq).QX();
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
