/*
 * Parses a name and value pair from a parameter status payload and returns them through v and I.
 */
namespace fpp220m {
    internal sealed class BCw : BCK {
        private string name;

        private string value;

        public override BwF SZ() {
            BwF type = Bwg.b;
            return type;
        }

        protected internal override byte[] gm(byte[] data, Bum context) {
            int end = this.v(data, 0);
            name = W(data, 0, end - 1);
            // A value is read only when end lies before the last byte of data. Otherwise value is
            // set to "".
            if (end < data.Length - 1) {
                int start = end;
                end = this.v(data, start);
                value = W(data, start, end - start - 1);
            } else {
                value = "";
            }
            return data;
        }

        public string v() {
            return name;
        }

        public string I() {
            return value;
        }

        public override string ToString() {
            return "ParameterStatus{name='" + name + '\'' + ", value='" + value + '\'' + '}';
        }
    }
}
