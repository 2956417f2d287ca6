/*
 * An Nz policy that adds only usage (ApC)2 tables for which AeM.O(m()) holds, and descends only
 * for usages 1 and 0. Under ApF, p() and J() tables are never added themselves, only qualifying
 * tables found inside them. bl drops B() by using the three-argument Apq constructor.
 */
namespace rso200w
{
    internal sealed class ApN : Nz
    {
        public Apq bl(Apq table, ApC usage)
        {
            Apq result = new Apq(table.H(), table.X(), table.m());
            return result;
        }

        public bool bo(Apq table, ApC usage)
        {
            bool result = (ApC)2 == usage && AeM.O(table.m());
            return result;
        }

        public bool bu(Apq table, ApC usage)
        {
            bool result = (ApC)1 == usage || (ApC)0 == usage;
            return result;
        }

        public ApN()
        {
        }
    }
}
