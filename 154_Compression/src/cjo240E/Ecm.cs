/*
 * Subclasses tZA so that mmb yields an EGc bound to this instance.
 */
namespace cjo240E
{
    internal sealed class Ecm : tZA
    {
        public Ecm(object owner)
            : base(null, owner)
        {
        }

        protected internal override tAY mmb()
        {
            // Each call builds a fresh EGc, passing false and this.
            tAY result = new EGc(false, this);
            return result;
        }
    }
}
