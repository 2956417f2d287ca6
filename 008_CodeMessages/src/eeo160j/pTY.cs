/*
 * Lists schemas as the index names the server reports. WW sends a request to
 * _cat/indices?format=json on the base URL from pTF.l. It reads the JSON response through an XV
 * iterator that splits rows on /json/index. It writes one output row for each index whose name
 * does not start with a dot.
 */
using System;
using System.Web;
using System.IO.Compression;

namespace eeo160j {
    internal class pTY : pTQ, XG {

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
            infoDoc.qG("<output name='tablename'      desc='The name of the returned table.' />");
            infoDoc.qG("<output name='*'              desc='Entities may be returned with many values.' />");
            infoDoc.qG("</rsb:info>");
            string result = infoDoc.ToString();
            return result;
        }

        /// <summary>
        /// Get schemas list.
        /// </summary>
        /// <param name="runner"></param>
        public void WW(Sea runner) {
            i(runner);

            if (!aT.A(this.n.LI(""), false)) {
                return;
            }

            // The connection id comes from pTF.i, which yields null unless aT.A of the empty-name
            // value of this.n is true.
            Xm request = new Xm(this.n, pTF.i(this.n));
            request.F(pTF.l(this.n) + "_cat/indices?format=json");

            try {
                // Request failures are rethrown as FF with the text from aT.iz. The finally block
                // calls request.P() whenever request.o() is false, on success and on failure
                // alike.
                request.V();
            }
            catch (Exception ex) {
                throw new FF("ElasticSearchTablesList", aT.iz(ex));
            }
            finally {
                if (!request.o()) {
                    request.P();
                }
            }
            
            pSQ selector = new pSQ();
            selector.s("/json/index", "index");    //row separator

            XV iter = new XV(runner);
            iter.A(selector, "/json", false);
            iter.A(request.H());
            pSc<SuZ> foreachIterator = iter.b().V();
            try {
                while (foreachIterator.MoveNext()) {
                    SuZ foreachItem = foreachIterator.Current;
                    // A missing index name becomes '.', so that row is treated as hidden and
                    // skipped.
                    string curProp = aT.jj(foreachItem.LI("index"), ".");

                    // Skip hidden indices.
                    if (!curProp.StartsWith(".")) {
                        // Create a new output row.
                        SuZ row = this.cwb.qD();
                        // Each row gets a fixed catalog name, and the index name becomes the
                        // schema name.
                        row.Wf("BaseCatalogName", "EvdeFen");
                        row.Wf("BaseSchemaName", curProp);
                        
                        this.cwb.qG();
                    }
                }
            }
            finally {
                // The iterator is disposed even when writing a row throws.
                if (foreachIterator != null) ((System.IDisposable)foreachIterator).Dispose();
            }
        }
    }
}
