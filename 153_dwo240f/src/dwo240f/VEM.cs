/*
 * Formats a column value according to its other:format specification. The data type number picks
 * the formatter once, in the constructor: 5 and 6 use JrZ, 3 uses Jrh, and any other number
 * throws. An unsupported type therefore fails when the rule is created, not in e, which passes the
 * value with the format as the only argument.
 */
namespace dwo240f {
    internal sealed class VEM : ColumnRule {
        private string format;
        private int dataType;
        private JEP formatter;

        internal VEM(string formatValue, int typeNumber) {
            format = formatValue;
            dataType = typeNumber;
            CreateFormatter();
        }

        private void CreateFormatter() {
            switch (dataType) {
                case 5:
                case 6:
                    formatter = new JrZ();
                    break;
                case 3:
                    formatter = new Jrh();
                    break;
                default:
                    throw new MelmeTro.RSBException("HttpadoUtils", "Unsupported formatter for data type number " + LA.Gj(dataType));
            }
        }

        public string e(string value) {
            string[] args = new string[] { format };
            string result = formatter.Format(value, args);
            return result;
        }
    }
}
