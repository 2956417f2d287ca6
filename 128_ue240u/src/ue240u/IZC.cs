/*
 * Works like the base handler but can pin a single table. When a 'tablename' setting is present,
 * bx appends it and '/' to the URL from IHA.q. S then uses that name in place of the one it
 * receives. bd returns an empty string.
 */
namespace ue240u {
using EvdeFen.Core;
using EvdeFen.Core.Exceptions;
using EvdeFen.Data;

    internal class IZC : Iuw, Ht {
        public void bx(Iol context) {
            K(context);
            IHA.q(dmi, dmd);
            dmg = false;

            // The url from IHA.q ends with '/', so '.../Svc/' plus Orders becomes
            // '.../Svc/Orders/'.
            if (!jj.Yd(dmd.Gd("tablename")))
            {
                string url = dmd.Gd("url");
                url = url + dmd.Gd("tablename") + "/";
                dmd.oc("url", url);
            }
            e(context);

        }

        protected internal override void S(IDx target, Iol context, string tableName, IDe definition, Ige criteria, IDv options, string extra) {
            if (jj.Yd(dmd.Gd("tablename")))
            {
                base.S(target, context, tableName, definition, criteria, options, extra);
            }
            else {
                base.S(target, context, dmd.Gd("tablename"), definition, criteria, options, extra);
            }
        }


        public string bd() {
           return "";
        }
    }
}
