/*
 * Builds one urI per column of the list, storing each column's position in dar. An lru column
 * whose s() passes NJ.wP against "DOCUMENT" gets a urI with U "$ROOT", das set and the column's
 * a(). Every other column goes through urI.s with a comma separator and e.D[0].
 */
using dgp200P;

namespace dgp200P
{
    internal sealed class uIr
    {
        public readonly urI[] W;

        private uIr(urI[] s)
        {
            this.W = s;
        }

        public static uIr u(lNM to, uNQ e)
        {
            urI[] array = new urI[to.UK().G()];
            for (int i = 0; i < array.Length; i++)
            {
                lTE cr = to.UK().u(i);
                urI url = null;
                bool isDocument = cr is lru && NJ.wP("DOCUMENT", cr.s());
                if (isDocument)
                {
                    url = new urI();
                    url.U = "$ROOT";
                    url.dar = i;
                    url.das = true;
                    url.V = cr.a();
                }
                else
                {
                    url = urI.s(cr.s(), cr.a(), ",", e.D[0]);
                    url.dar = i;
                }
                array[i] = url;
            }
            uIr result = new uIr(array);
            return result;
        }
    }
}
