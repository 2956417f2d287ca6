/*
 * A sealed dKM subtype that passes null and the caller's state to its base constructor.
 */
namespace ixberia
{
    internal sealed class RootScope : dKM
    {
        public RootScope(
            object state) : base(null, state)
        {
        }

        protected internal override dEI RsT()
        {
            // Each call creates a new RLd from false and this instance.
            dEI result = new RLd(false, (dKM)this);
            return result;
        }
    }
}
