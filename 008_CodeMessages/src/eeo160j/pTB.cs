/*
 * Implements a connection test. By returns an XML description of the inputs and of a single
 * 'success' output. WW initializes from the runner, builds an Xm request whose address is the base
 * URL from pTF.l, and runs it. If the request returns without throwing, WW sets 'success' to
 * 'true' on cwb and calls cwb.qG() once.
 */
using System;
using System.Web;
using System.IO.Compression;

namespace eeo160j {
    internal class pTB : pTQ, XG {
        /// <summary>
        /// Used to get information about a class.
        /// </summary>
        /// <returns>
        /// String containing XML for info.
        /// </returns>
        public string By() {
            pSB infoDoc = new pSB();
            infoDoc.qG("<rsb:info                      desc='Test the connection to Marketo.'>");
            infoDoc.qG("<input name='Server'           desc='The server where the Elasticsearch REST service is located.' />");
            infoDoc.qG("<input name='Port'             desc='The port used to connect to the Elasticsearch REST service.'/>");
            infoDoc.qG("<input name='User'             desc='User used to authenticate to Elasticsearch REST service.'/>");
            infoDoc.qG("<input name='Password'         desc='Password used to authenticate to Elasticsearch REST service.'/>");
            infoDoc.qG("<output name='success'         desc='Whether the test was successful or not.' />");
            infoDoc.qG("</rsb:info>");
            string result = infoDoc.ToString();
            return result;
        }

        /// <summary>
        /// Attempt to connect to the server.
        /// </summary>
        /// <param name="runner"></param>
        public void WW(Sea runner) {
            // Initialization through the inherited i runs before this.n and this.cwb are read
            // below.
            this.i(runner);

            Xm pGet = new Xm(this.n, runner.Lh("connectionid"));
            pGet.F(pTF.l(this.n));
            try {
                pGet.V();
                this.cwb.Ba("success", "true");
                this.cwb.qG();
            }
            catch (Exception e) {
                // Any exception from the request is rethrown as FF carrying only the original
                // message, so no success row is written.
                throw new FF("Connection failed", e.Message);
            }
        }
    }
}
