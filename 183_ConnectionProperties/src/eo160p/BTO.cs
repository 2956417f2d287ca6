/*
 * Holds one typed value together with its precision and scale. The first constructor takes these
 * directly. The second copies precision from the column's n field and scale from dft, using 0 when
 * dft is null, and keeps the column for g(). The accessors return the stored fields, and w() is
 * true after either constructor.
 */
namespace eo160p {
    internal sealed class BTO<TValue> {
        private TValue value;
        private short precision;
        private short scale;
        private bool isSet;
        private BTT column;

#region Constructors (2) 

        public BTO(TValue value, short precision, short scale) {
            this.value = value;
            this.precision = precision;
            this.scale = scale;
            isSet = true;
            column = null;
        }

        public BTO(TValue value, BTT column) {
            this.value = value;
            precision = column.n;
            scale = column.dft != null ? column.dft.Value : (short)0;
            isSet = true;
            this.column = column;
        }

#endregion Constructors 

        public TValue l() {
            TValue result = this.value;
            return result;
        }

        public short A() {
            short result = precision;
            return result;
        }

        public short F() {
            short result = scale;
            return result;
        }

        public bool w() {
            bool result = isSet;
            return result;
        }

        public BTT g() {
            BTT result = column;
            return result;
        }
    }
}
