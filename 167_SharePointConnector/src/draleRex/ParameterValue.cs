/*
 * Holds a named value with a data type code, a mode and optional format strings, and renders the
 * value as text. ToText gives null for null and returns strings as they are. Any other value is
 * formatted by its runtime type, using the first format string or "yyyy-MM-dd HH:mm:ss", in the
 * invariant culture unless a culture is passed.
 */
namespace draleRex {

    internal class ParameterValue
    {
        private static char[] HexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };

        private string name;
        private int dataType;
        private int mode;
        private object value;
        private string[] formats = null;

        /// <summary>
        /// Defaults to data type 16 and mode 0; the three-argument form also keeps mode 0.
        /// </summary>
        public ParameterValue(string name, object value)
            : 
            this(name, 16, 0, value)
        {
        }

        public ParameterValue(string name, int dataType, object value)
            : 
            this(name, dataType, 0, value)
        {
        }

        public ParameterValue(string name, int dataType, int mode, object value)
        {
            this.name = name;
            this.dataType = dataType;
            this.mode = mode;
            this.value = value;
        }

        public string GetName()
        {
            return this.name;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        public int GetDataType()
        {
            return this.dataType;
        }

        public void SetDataType(int dataType)
        {
            this.dataType = dataType;
        }

        public int GetMode()
        {
            return this.mode;
        }

        public object GetValue()
        {
            return this.value;
        }

        public void SetValue(object value)
        {
            this.value = value;
        }

        public void SetMode(int mode)
        {
            this.mode = mode;
        }

        public void SetFormats(string[] formats)
        {
            this.formats = formats;
        }

        public string ToText()
        {
            return this.ToText(System.Globalization.CultureInfo.InvariantCulture);
        }

        public string ToText(System.Globalization.CultureInfo culture)
        {
            if (this.value == null) {
                return null;
            }

            if (this.value is string) {
                return (string)this.value;
            }

            // Only the first entry of formats is used; a null or empty array falls back to the
            // fixed pattern.
            return ParameterValue.Format(this.value, culture, this.formats != null && this.formats.Length > 0 ? this.formats[0] : "yyyy-MM-dd HH:mm:ss");
        }

        private static string Format(object value, System.Globalization.CultureInfo culture, string format)
        {
            if (value == null) {
                return "";
            }

            // Only LC and DateTime values use the format string; for an LC it goes to Ht.
            if (value is LC) {
                return ((LC)value).Ht(format);
            }

            if (value is System.DateTime) {
                return ((System.DateTime)value).ToString(format, culture);
            }

            // This check comes after DateTime because DateTime is also IFormattable; no format
            // string is used here, so the culture alone decides, for example 1.5 gives "1.5" in
            // the invariant culture but "1,5" under de-DE.
            if (value is System.IFormattable) {
                return ((System.IFormattable)value).ToString(null, culture);
            }

            if (value is byte[]) {
                return ParameterValue.ToHex((byte[])value);
            }

            return value.ToString();
        }

        private static string ToHex(byte[] bytes)
        {
            if (bytes == null) {
                return "";
            }

            RxP builder = new RxP();

            for (int i = 0; i < bytes.Length; i++) {
                // The high four bits pick the first digit and the low four the second, so the
                // bytes 0x0F, 0xA0 become "0fa0".
                builder.MO(ParameterValue.HexDigits[(bytes[i] & 240) >> 4]);
                builder.MO(ParameterValue.HexDigits[bytes[i] & 15]);
            }

            return builder.ToString();
        }
    }

}
