/*
 * Mutable holder for a text value, a label, a gvv item and a gwk kind. Only the text and the item
 * can be read back, through V and a(). The setters are m, a(string), X and Y.
 */
using EvdeFen.Raldebex;

namespace galveRel {
    internal class MQM {
        private string text = null;
        private string label = null;
        private gvv item;
        private gwk kind = default(gwk);
        private gTR<string> values = null;

        public MQM() {
        }

        public string V() {
            string result = text;
            return result;
        }

        public void m(string value) {
            text = value;
        }

        public void X(gwk value) {
            kind = value;
        }

        public void a(string value) {
            label = value;
        }

        public gvv a() {
            gvv result = item;
            return result;
        }

        public void Y(gvv value) {
            item = value;
        }
    }
}
