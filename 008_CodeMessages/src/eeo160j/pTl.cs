using System;
using System.Web;
using System.IO.Compression;

namespace eeo160j {
    internal class pTl : pTQ, XG, SiT {

        /// <summary>
        /// Used to get information about a class.
        /// </summary>
        /// <returns>
        /// String containing XML for info.
        /// </returns>
        public string By() {
            pSB infoDoc = new pSB();
            infoDoc.qG("<rsb:info                     desc='Lists tables available for the dataset in the specified project.'>");
            infoDoc.qG("<input name='*'               desc='Inputs may vary for various operations.' />");
            infoDoc.qG("<output name='id'             desc='Id of the returned entity.' />");
            infoDoc.qG("<output name='*'              desc='Entities may be returned with many values.' />");
            infoDoc.qG("</rsb:info>");
            string result = infoDoc.ToString();
            return result;
        }

        /// <summary>
        /// Get the columns for the specified schema(s).
        /// </summary>
        /// <param name="runner">Pass-through for the command.</param>
        public void WW(Sea runner) {
            i(runner);

            if (!aT.A(this.n.LI(""), false)) {
                return;
            }

            if (aT.qE(this.n.LI("TableName"))) {
                throw new FF("SysTableColumns", "TableName is required to retrieve columns.");
            }


            String name = this.n.LI("TableName").ToLower();
            ScV activeTable = um.w(cwb, name, false);
            if (activeTable != null) {
                // should now have a table object
                // we need to get the namespace from this
                this.n.Wf("schema", activeTable.n());
            }

            this.cwb.xa(new pHi(), this.n, this);
        }


        public void DN(SuZ cd) {
            this.cwb.qG();
        }
    }
}
