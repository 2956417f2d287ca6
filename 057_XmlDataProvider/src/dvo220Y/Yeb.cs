/*
 * Yeb is a JiX reader that implements YeJ and keeps the uri it was built for.
 */
using System;

namespace dvo220Y {
    internal sealed class Yeb : JiX, YeJ {
        private string source=null;
        public Yeb(string uri) {
            this.source=uri;
            U(true);
            UU("ResolveXPathOnSet=False");
        }
        public string uHD(string name) {
            if(Jve.Nj(name)) {
                return null;
            }
            int count=G();
            for(int i=0; i<count; i++) {
                // Returns c(i) for the first index whose X(i) matches the name under egR.L;
                // returns null if none match.
                if(egR.L(name,this.X(i))) {
                    return c(i);
                }
            }
            return null;
        }
        public bool uHl(string uri) {
            bool same=this.source!=null&&this.source.Equals(uri);
            return same;
        }
    }
}
