/*
 * Forwards the HBD members LC and Ls to the object held in dpd, inherited from SfY, when it
 * implements HBD; otherwise both return false and nothing is forwarded.
 */
namespace rfo220k
{
    internal sealed class Sfg : SfY, HBD
    {
        protected internal Sfg(HBB connection, Hfi data, SLS table) : base(connection, data, table)
        {
        }

        public bool LC()
        {
            if (this.dpd is HBD reader)
            {
                return reader.LC();
            }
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
    }
}
