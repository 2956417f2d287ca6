/*
 * Combines the forwarding done by Sfg and Sff: HBD and HNO members go to the object in dpd when it
 * implements that interface, with false, an empty array or null as fallbacks.
 */
namespace rfo220k
{
    internal sealed class SfL : SfY, HBD, HNO
    {
        protected internal SfL(HBB connection, Hfi data, SLS table) : base(connection, data, table)
        {
        }

        public bool LC()
        {
            if (this.dpd is HBD reader)
            {
                // e.g is called only when LC returns true and a following Ls also returns true; a
                // false Ls still leaves this method returning true.
                if (reader.LC())
                {
                    if (reader.Ls())
                    {
                        if (!(this.e == null))
                        {
                            this.e.g((HBg)this.J, 3, 1);
                        }
                    }
                    return true;
                }
            }
            // False covers both cases: dpd does not implement HBD, or its LC returned false.
            return false;
        }

        public bool Ls()
        {
            if (this.dpd is HBD reader)
            {
                return reader.Ls();
            }
            return false;
        }

        public SDK[] LF()
        {
            if (this.dpd is HNO dBColumnSet)
            {
                return dBColumnSet.LF();
            }
            return new SDK[0];
        }

        public object Ft(string property, int sourceIndex)
        {
            if (this.dpd is HNO dBColumnSet)
            {
                if (!(this.e == null))
                {
                    this.e.g((HBg)this.J, 3, 1);
                }
                return dBColumnSet.Ft(property, sourceIndex);
            }
            return null;
        }

        public object @do(int sourceIndex)
        {
            if (this.dpd is HNO dBColumnSet)
            {
                // As in Ft, e.g is called with J, 3 and 1 before the read, and the call is skipped
                // when e is null.
                if (!(this.e == null))
                {
                    this.e.g((HBg)this.J, 3, 1);
                }
                return dBColumnSet.@do(sourceIndex);
            }
            return null;
        }
    }
}
