/*
 * Fetches a Graph API response and parses it into rows using paths that subclasses set beforehand.
 * O, D, W, k and p set the data path, sub-path, extra repeat paths, path-to-name map and column
 * map. c then sends the request and configures the parser from those settings, so they must be in
 * place before c is called.
 */
using System;
using rsb;

namespace obrelio {
    abstract internal class qNL : qNt {
        private string dataPath = "/json/data";
        private qMH<string> repeatPaths = new qMH<string>();
        private string subPath = "";
        private qMi pathMap = new qMi();	
        private qMi columnMap = new qMi();	
        public void O(string path) {
            dataPath = path;
        }	
        public void W(string path) {
            repeatPaths.Add(path);
        }	
        public void D(string path) {
            subPath = path;
        }	
        public void k(string path, string name) {
            this.pathMap.i(path, name);
        }	
        public void p(string path, string name) {
            this.columnMap.i(path, name);
        }	
        /// <summary>
        /// The three fixed pathMap entries map the error message and both paging locations, so
        /// Nextpage is found whether paging sits under /json/data or /json. Aggregate paths are
        /// made relative to dataPath, e.g. "/json/data" and "likes" give "/json/data/likes".
        /// </summary>
        public void c(qWW input, string url) {
            base.A = input;
            qdj client = new qdj(base.A.jH());
            try {
                string response = client.X(url);
                qdH parser = new qdH(input);
                this.pathMap.i("/json/error/message", "errormessage");
                this.pathMap.i("/json/data/paging/next", "Nextpage");
                this.pathMap.i("/json/paging/next", "Nextpage");
                parser.N(qdH.W);
                if (!qrM.lx(input.jg("AggregateFormat")))
                {
                    parser.p(input.jg("AggregateFormat"));
                }
                qMi aggregatePaths = new qMi();
                for (int index = 0; index < input.jq("RelativeAggregateXPaths"); index++)
                {
                    aggregatePaths.i(dataPath + "/" + input.HR("RelativeAggregateXPaths", index), input.HR("RelativeAggregateXPathName", index));
                }
                parser.L(aggregatePaths);
                parser.B(this.columnMap);
                if (!qrM.lx(subPath))
                {
                    parser.M(dataPath + subPath);
                }
                // dataPath is put first in the repeat list, ahead of any paths added through W.
                repeatPaths.Insert(0, dataPath);
                parser.t(response, this.pathMap, repeatPaths, true);
            } catch (System.Exception ex) {
                if (!qrM.lx(client.p()))
                {
                    // The base. prefix selects qNt's p rather than this class's p(path, name),
                    // which only adds to the column map.
                    base.p(client.p(), qrM.DR(ex));
                } else {
                    throw new qrW(ex);
                }
            } finally {
                // The finally block runs after success and failure alike.
                if (!client.h())
                {
                    client.r();
                }
            }
        }	
    }
}
