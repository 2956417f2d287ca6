/*
 * Writes the OData service document as JSON while reusing the Nor flow. WriteServiceStart opens
 * either a context object with a value array or the EntitySets form, mV adds one entry per named
 * set, and WriteServiceEnd closes the matching brackets. entryCount controls the comma separators,
 * and FJ always reports JSON.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Design;
using System.Web;

using System.Security;
using System.Security.Cryptography;

namespace sx220t
{
    /// <summary>
    ///  Implements output schema for getting ODATA service index
    /// </summary>
    internal sealed class NoL : Nor
    {
        private int entryCount = 0;
        public override void mV(utw what, NZZ cfg)
        {
            // BeginOutput sets fxn, so the start is written only before the first entry.
            if (!fxn) BeginOutput(what);
            // Entries whose name fails the tQr.ai check, or whose kind matches FunctionImport
            // through NJI.sF, are skipped and do not count.
            if (cfg != null && !tQr.ai(cfg.Y("odata:name")) &&
    !NJI.sF(cfg.Y("odata:kind"), "FunctionImport"))
            {
                if (entryCount > 0) fxm.Jg(",");
                // Above Nom.w an entry has name, kind and url. Above Nom.U it has name and url.
                // Otherwise it is a bare quoted url. The url is the name passed through tQr.aB and
                // then Noo.v.
                if (fxl > Nom.w) {
                    fxm.Jg("{\"name\":\"" + Noo.v(cfg.Y("odata:name")) + "\",\"kind\":\"" + Noo.v(cfg.Y("odata:kind")) + "\",\"url\":\"" + Noo.v(tQr.aB(cfg.Y("odata:name"))) + "\"}");    
                } else if (fxl > Nom.U) {
                    fxm.Jg("{\"name\":\"" + Noo.v(cfg.Y("odata:name")) + "\",\"url\":\"" + Noo.v(tQr.aB(cfg.Y("odata:name"))) + "\"}");    
                } else {
                    fxm.Jg("\"" + Noo.v(tQr.aB(cfg.Y("odata:name"))) + "\"");
                }
                entryCount++;
            }
            // FZ runs on every call, including calls that add no entry.
            this.FZ(what);
        }
        protected internal override bool CC()
        {
            bool need_json_engineblock = true;
            return need_json_engineblock;
        }

        protected internal override String FJ(utw what)
        {
            return "application/json;charset=utf-8";
        }

        protected internal override void WriteServiceStart(String id)
        {
            if (fxl >= Nom.h)
            {
                fxm.Jg("{\"@odata.context\":\"" + ServiceRoot + "$metadata\",\"value\":[");
            }
            else
            {
                if (fxl > Nom.U)
                {
                    fxm.Jg("{\"odata.metadata\":\"" + ServiceRoot + "$metadata\",\"value\":[");
                }
                else
                {
                    fxm.Jg("{\r\n");
                    fxm.Jg(fxg);
                    fxm.Jg("\"EntitySets\" : [\r\n");
                }
            }
        }

        /// <summary>
        /// These closings match WriteServiceStart's two shapes: "]}" for the value array, and three
        /// lines for the EntitySets wrapper.
        /// </summary>
        protected internal override void WriteServiceEnd()
        {
            if (fxl > Nom.U)
            {
                fxm.Jg("]}");
            }
            else
            {
                fxm.Jg("\r\n]");
                fxm.Jg("\r\n}");
                fxm.Jg("\r\n}");
            }
        }
    }
}
