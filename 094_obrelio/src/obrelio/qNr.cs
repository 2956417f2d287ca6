/*
 * Base for operations that fetch one Graph API response and, while s is true, parse it under a
 * configurable root path. A subclass may call r for the root path and h for the client option
 * before calling p. p adds the access token, sends the request through client.L, and then parses.
 */
using System;
using rsb;

namespace obrelio {
    abstract internal class qNr : qNt {
        private string rootPath = "/json";
        private string clientOption = "";
        protected internal bool s = true;
        public abstract string RV();	
        public void r(string path) {
            this.rootPath = path;
        }	
        public void h(string option) {
            clientOption = option;
        }	
        public void p(qWW input, string url) {
            this.A = input;
            h("AccessToken", input);
            // The token is added only when "access_token=" is absent, always with "&" as the
            // separator.
            if (url.IndexOf("access_token=") < 0) {
                url = url + "&access_token=" + qrM.lw(input.jg("AccessToken"));
            }
            qdj client = new qdj(input.jH());
            string response = "";
            // clientOption is "" unless h(option) was called first.
            client.s(clientOption);
            try {
                response = client.L(url);
            } catch  (System.Exception ex) {
                if (!qrM.lx(client.p()))
                {
                    base.p(client.p(), qrM.DR(ex));
                } else {
                    throw new qrW(ex);
                }
            } finally {
                if (!client.h())
                {
                    client.r();
                }
            }
            // Only the error message is mapped, and aggregate paths are relative to rootPath,
            // which is "/json" by default.
            if (s)
            {
                qdH parser = new qdH(input);
                qMi pathMap = new qMi();
                pathMap.i("/json/error/message", "errormessage");
                parser.N(qdH.W);
                if (!qrM.lx(input.jg("AggregateFormat")))
                {
                    parser.p(input.jg("AggregateFormat"));
                }
                qMi aggregatePaths = new qMi();
                for (int index = 0; index < input.jq("RelativeAggregateXPaths"); index++)
                {
                    aggregatePaths.i(this.rootPath + "/" + input.HR("RelativeAggregateXPaths", index), input.HR("RelativeAggregateXPathName", index));
                }
                parser.L(aggregatePaths);
                parser.N(response, pathMap, this.rootPath, true);
            }
        }	
    }
}
