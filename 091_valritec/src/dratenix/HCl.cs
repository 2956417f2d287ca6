/*
 * Calls A and Q, then hands the Ny request from the HCo set and r to entity.hq; bj returns empty
 * text.
 */
using rms150b;
using rms150f;
using rms150g;
using Microsoft.Win32;

namespace dratenix
{
    internal class HCl : HCD, JC
    {
        internal static int[] switchMap;
        public string bj()
        {
            string info = "";
            return info;
        }
        public void Mq(HMb entity)
        {
            A(entity);
            HCo operations = HCo.g(base.cfe);
            Q(operations);
            entity.hq(operations.Ny(), r);
        }
    }
}
