/*
 * Deletes rows of the queried table. Depending on the connection's usebulkapi value, it first
 * offers the work to h or to A under the name salesforceDeleteRow. If neither reports that it took
 * the work, the comma-separated id input is sent as repeated id# parameters in a single FqE call.
 * Result rows collected by Ie go to Q when A handled the work, and to V otherwise.
 */
using System;
using SelneVio.cd;
using SelneVio.co;

namespace rfo150q
{
    class FoB : FoT, Hs, oC
    {

        public void Gm(FDX input)
        {
            Y(input);

            bool bulkHandled = false;
            bool batchHandled = false;

            FAo languageService = (FAo)this.l.Wj("language.service");
            FKE connection = languageService.WX("_connection");
            FKE query = languageService.WX("_query");

            this.P.PS("objectname", query.ve("table"));

            // The value is inverted here, so useBulk is false exactly when usebulkapi reads as
            // true. A missing value counts as false and therefore routes to A.
            bool useBulk = !FvE.Ry(connection.ve("usebulkapi"), false);
            if (useBulk == false)
            {
                bulkHandled = h("salesforceDeleteRow", this);
            }
            else
            {
                batchHandled = A("salesforceDeleteRow", this);
            }

            // Reused to mean that either path handled the delete; the direct call is made only
            // when both returned false.
            useBulk = bulkHandled || batchHandled;
            if (useBulk == false)
            {
                // For example, the id input a,b adds id# twice, once for a and once for b.
                String[] ids = FvE.Rj(l.WO("id"), ",");
                for (int index = 0; index < ids.Length; index++)
                {
                    this.P.PS("id#", ids[index]);
                }

                this.P.PS("connectionobject", For.E(input));

                this.O.Clear();

                ((FDU)(input)).tu(new FqE(), this.P, this);
            }

            if (batchHandled == true)
            {
                Q(this.O);
            }
            else
            {
                V(this.O);
            }
        }

        public String Pm()
        {
            FwY info = new FwY();
            info.vf("<rsb:info                     desc='Executes a delete.'>");
            info.vf("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.vf("<output name='id'             desc='Id of the deleted entity.' />");
            info.vf("<output name='*'              desc='Entities may be returned with additional values.' />");
            info.vf("</rsb:info>");

            String result = info.ToString();
            return result;
        }

        public void Ie(FKE row)
        {
            FDn record = ((FKD)(row)).N();
            O.Add(record);
        }

        /// <summary>
        /// Pushes only the first result row's id and success values; an empty result pushes
        /// nothing.
        /// </summary>
        private void V(FJA data)
        {
            if (data.J() > 0)
            {
                var dataRow = (FDn)data.k(0);

                l.dO("id", dataRow.R("id"));
                l.dO("successs", dataRow.R("sf:success"));
                l.WP();
            }
        }
    }
}
