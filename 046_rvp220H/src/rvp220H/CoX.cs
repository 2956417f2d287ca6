/*
 * JSON form of the CoP service document. It keeps the lazy header and the per-entry kN flow. The
 * header, the entries and the closing braces follow the fng layout, and the content type is always
 * JSON.
 */
namespace rvp220H {
    using System;

    internal sealed class CoX : CoP {
        public override void kN(IlQ f, CZM g) {
            if (!this.fnj) {
                this.A(f);
            }

            // Entries without a name, and entries whose kind Ctt.m matches to 'FunctionImport',
            // are left out.
            if (g != null && (!ShP.wL(g.I("odata:name"))) && !Ctt.m(g.I("odata:kind"), "FunctionImport")) {
                // j counts written entries, so every entry after the first is preceded by a comma.
                if (this.j > 0) {
                    this.fni.sw(",");
                }

                // Above Col.j an entry has name, kind and url. Above Col.fmy it has name and url.
                // Otherwise it is only the URL-form name string inside 'EntitySets'.
                if (this.fng > Col.j) {
                    this.fni.sw("{\"name\":\"" + Cob.J(g.I("odata:name")) + "\",\"kind\":\"" + 
                        Cob.J(g.I("odata:kind")) + "\",\"url\":\"" + Cob.J(ShP.wf(g.I(
                            "odata:name"))) + "\"}");
                } else if (this.fng > Col.fmy) {
                    this.fni.sw("{\"name\":\"" + Cob.J(g.I("odata:name")) + "\",\"url\":\"" + Cob.J(
                        ShP.wf(g.I("odata:name"))) + "\"}");
                } else {
                    this.fni.sw("\"").sw(Cob.J(ShP.wf(g.I("odata:name")))).sw("\"");
                }

                this.j++;
            }

            this.RE(f);
        }

        protected internal override bool jj() {
            bool f = true;

            return f;
        }

        protected internal override string Rd(IlQ f) {
            String g = "application/json;charset=utf-8";

            return g;
        }

        protected internal override void RR(String f) {
            if (this.fng >= Col.fmz) {
                this.fni.sw("{\"@odata.context\":\"" + this.w + "$metadata\",\"value\":[");
            } else if (this.fng > Col.fmy) {
                this.fni.sw("{\"odata.metadata\":\"" + this.w + "$metadata\",\"value\":[");
            } else {
                this.fni.sw("{\r\n");
                this.fni.sw("");
                this.fni.sw("\"EntitySets\" : [\r\n");
            }
        }

        protected internal override void js() {
            // The closing must mirror RR: above Col.fmy it closes the 'value' array. Otherwise it
            // closes the 'EntitySets' form.
            if (this.fng > Col.fmy) {
                this.fni.sw("]}");
            } else {
                this.fni.sw("\r\n]");
                this.fni.sw("\r\n}");
                this.fni.sw("\r\n}");
            }
        }

        private int j = 0;
    }
}
