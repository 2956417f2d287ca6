/*
 * Forwards the HNO members to the object held in dpd, inherited from SfY, when that object
 * implements HNO. When it does not, the members fall back to an empty array or null. Ft and @do
 * first call e.g, unless e is null.
 */
namespace rfo220k
{
    internal sealed class Sff : SfY, HNO
    {
        protected internal Sff(HBB connection, Hfi data, SLS table) : base(connection, data, table)
        {
        }

        public SDK[] LF()
        {
            if (this.dpd is HNO set)
            {
                return set.LF();
            }
            // A new empty array instead of null lets callers loop over the result without a null
            // check.
            return new SDK[0];
        }

        public object Ft(string property, int sourceIndex)
        {
            if (this.dpd is HNO set)
            {
                if (!(this.e == null))
                {
                    this.e.g((HBg)this.J, 3, 1);
                }
                return set.Ft(property, sourceIndex);
            }
            return null;
        }

        public object @do(int sourceIndex)
        {
            if (this.dpd is HNO set)
            {
                if (!(this.e == null))
                {
                    this.e.g((HBg)this.J, 3, 1);
                }
                return set.@do(sourceIndex);
            }
            return null;
        }
    }
}
