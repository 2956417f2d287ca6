/*
 * Holds a body as bytes and a header collection. hasContent is true only when both are non-empty,
 * and both setters recompute it, so they can be called in either order. A non-null requestContext
 * makes each setter clear everything first. It also makes p() throw 4002 instead of returning
 * EUD.dyo when no body is stored.
 */
namespace fendavel {
    
    internal sealed class Mps {
        private object requestContext = null;
        private MiJ headers = new MiJ();
        private byte[] content = null;
        private string text = "";
        private bool hasContent = false;
        private bool flag = false;
        public Mps() {
            
        }
        private void Reset() {
            this.requestContext = null;
            this.content = null;
            this.headers.R();
            this.hasContent = false;
            this.text = "";
        }
        private void ThrowMissingContext() {
            throw new MhD(4002, "Cannot obtain HTTP request context");
        }
        /// <summary>
        /// With no content and no context, returns EUD.dyo. With no content but a context, it
        /// throws 4002. Otherwise it returns the stored array itself.
        /// </summary>
        public byte[] p() {
            byte[] result;
            bool missing = (this.content == null);
            if (missing) {
                missing = (this.requestContext == null);
                if (missing) {
                    result = (EUD.dyo);
                    return result;
                }
                this.ThrowMissingContext();
            }
            result = (this.content);
            return result;
        }
        public MiJ O() {
            MiJ result = (this.headers);
            return result;
        }
        /// <summary>
        /// Null or empty arrays are stored as null, so p() treats them as missing.
        /// </summary>
        public void w(byte[] value) {
            bool hasContext = (!(this.requestContext == null));
            if (hasContext) {
                this.Reset();
            }
            bool empty = (value == null || value.Length == 0);
            if (empty) {
                this.content = null;
            } else {
                this.content = value;
            }
            this.hasContent = (this.content != null && this.content.Length > 0 && (this.headers.n().Count > 0));
            return ;
        }
        /// <summary>
        /// Replaces the headers rather than merging: the collection is cleared, then each item's
        /// e() and f() are added through w. A null values argument leaves the headers empty.
        /// </summary>
        public void n(Ecf values) {
            bool hasContext = (!(this.requestContext == null));
            if (hasContext) {
                this.Reset();
            }
            this.headers.R();
            if (!(values == null)) {
                for (int index = 0; index < values.Count; index++) {
                    EDU item = (EDU) values[index];
                    this.headers.w(item.e(), item.f());
                }
            }
            this.hasContent = (this.content != null && this.content.Length > 0 && (this.headers.n().Count > 0));
            return ;
        }
    }
}
