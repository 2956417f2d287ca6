/*
 * Lists tables and views after IHA.q and a De.hf check. For BaqSvc it sets ListBAQSVCViews and
 * TableType, then runs IZN with itself as the row receiver. That lets IZN pass its own BaqSvc
 * gate, and hx marks each row as a VIEW. Other services go to MM.
 */
namespace ue240u {
using EvdeFen.Core;
using EvdeFen.Core.Exceptions;
using EvdeFen.Data;

    internal class IZI : IuA, Ht, CCr {
        public void bx(Iol context) {
            K(context);
            IHA.q(dmi, dmd);
            if (!(De.hf(context)))
            {
                return;
            }
            if (jj.lE(dmd.Gd("service"), "BaqSvc"))
            {
                dmd.oc("ListBAQSVCViews", "true");
                dmd.oc("TableType", "TABLE");
                context.di(new IZN(), dmd, this);
            }
            else
            {
                MM(context);
            }
        }

        /// <summary>
        /// Called for rows produced by the IZN run; it overwrites the TableType set before that
        /// run.
        /// </summary>
        public void hx(IMg row) {
            row.oc("TableType", "VIEW");
            dmc.Mb();
        }
    }
}
