/*
 * Runs H(context) after IHA.q only when De.hU passes and either the service is not BaqSvc or
 * ListBAQSVCViews is set.
 */
namespace ue240u {
using EvdeFen.Core;
using EvdeFen.Core.Exceptions;
using EvdeFen.Data;

    internal class IZN : Iuq, Ht {

        public void bx(Iol context) {
            K(context);
            IHA.q(dmi, dmd);
            // IZI writes ListBAQSVCViews as 'true' before starting this class. jj.ls defaults to
            // false when the setting is missing.
            if (!(De.hU(context) && (!jj.lE(dmd.Gd("service"), "BaqSvc") || jj.ls(dmd.Gd("ListBAQSVCViews"), false))))
            {
                return;
            }
            H(context);
        }
        public string bd() {
            return "";
        }
    }
}
