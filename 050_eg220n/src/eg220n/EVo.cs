/*
 * Abstract base whose four members return null or false by default. A subclass that overrides
 * nothing therefore accepts no expression in vW or H, and its vA and j produce null.
 */
namespace eg220n
{
    abstract class EVo : EmT
    {
        public virtual EID vA(EIJ expression)
        {
            EID result = null;
            return result;
        }
        public virtual bool vW(EIJ expression)
        {
            bool result = false;
            return result;
        }
        public virtual EID j(EIJ expression, EVR context)
        {
            EID result = null;
            return result;
        }
        public virtual bool H(EIJ expression, EVR context)
        {
            bool result = false;
            return result;
        }
    }
}
