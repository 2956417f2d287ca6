/*
 * Holds one value with a numeric type code, a ValueKind, the raw object, an optional culture and
 * optional format strings, and converts it on demand. The text constructor picks the code from the
 * kind, while the code constructor picks the kind from the code and the value. Every typed getter
 * starts from GetString, so the int, double, bool, object and table conversions all work on the
 * string form. GetTable caches its result in a field that Clone rebuilds instead of sharing.
 */
using CacheProvider;

namespace CacheProvider
{

    internal class TypedValue : ValueSource
    {
        protected int TypeCode;

        protected ValueKind Kind;

        protected object Raw;

        protected System.Globalization.CultureInfo Culture;

        /// <summary>
        /// Filled lazily by GetTable and reused on later calls.
        /// </summary>
        private CacheKeyFactory table;

        public TypedValue(ValueKind kind, string value) : this(kind, value, ((System.Globalization.CultureInfo)(null))) {
        }

        /// <summary>
        /// Only the first entry is ever read; a null or empty array means the raw value is used as
        /// it is.
        /// </summary>
        private string[] formats = null;

        /// <summary>
        /// Only Number and Boolean get their own codes, 8 and 3; every other kind, including Null
        /// and DateTime, gets 16. For example, (Number, "42") stores code 8 with Raw kept as the
        /// string "42".
        /// </summary>
        public TypedValue(ValueKind kind, string value, System.Globalization.CultureInfo culture) { 
            Kind = kind;
            bool notNumber = !(kind == ValueKind.Number);
            if (!notNumber) {
                TypeCode = 8;
            }
            else {
                bool notBoolean = !(kind == ValueKind.Boolean);
                if (!notBoolean) {
                    TypeCode = 3;
                }
                else {
                    TypeCode = 16;
                }
            }
            Raw = value;
            Culture = culture;
        }

        /// <summary>
        /// The kind follows from the code, but a null or DBNull value gives Null whatever the code
        /// is. Culture stays null on this path.
        /// </summary>
        public TypedValue(int typeCode, object value, string[] valueFormats) { 
            TypeCode = typeCode;
            Kind = KindFromTypeCode(typeCode, value);
            Raw = value;
            formats = valueFormats;
        }

        private TypedValue() {
        }

        public int GetTypeCode() {
            int result = TypeCode;
            return result;
        }

        public ValueKind GetKind() {
            ValueKind result = Kind;
            return result;
        }

        public System.Globalization.CultureInfo GetCulture() {
            System.Globalization.CultureInfo result = Culture;
            return result;
        }

        public object GetRaw() {
            object result = Raw;
            return result;
        }

        /// <summary>
        /// Formats apply only when Raw is a CacheKeyFactory and the array has an entry; a string
        /// Raw is returned through ToString even when formats are set.
        /// </summary>
        public virtual string GetString(string defaultValue) {
            string result;
            bool isNull = Raw == null;
            if (!isNull) {
                bool plain = ((formats == null 
                            || (formats.Length <= 0))
                            || !(Raw is CacheKeyFactory));
                if (!plain) {
                    result = ((CacheKeyFactory)(Raw)).pn(formats[0]);
                }
                else {
                    result = Raw.ToString();
                }
            }
            else {
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Unlike GetString, a string Raw with formats is first turned into a CacheKeyFactory
        /// through CacheKeyFactory.n before Q is applied. Any other Raw, such as a boxed number or
        /// a CacheKeyFactory without formats, returns defaultValue instead of its text.
        /// </summary>
        public virtual string GetStringFormatted(string defaultValue, bool flag) {
            string result = defaultValue;
            bool isNull = Raw == null;
            if (!isNull) {
                bool plain = ((formats == null 
                            || (formats.Length <= 0))
                            || !(Raw is CacheKeyFactory));
                if (!plain) {
                    result = ((CacheKeyFactory)(Raw)).Q(formats[0], flag);
                }
                else if (Raw is string) {
                    bool noFormat = (formats == null 
                                || !(formats.Length > 0));
                    if (!noFormat) {
                        result = CacheKeyFactory.n(((string)(Raw))).Q(formats[0], flag);
                    }
                    else {
                        result = ((string)(Raw));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// When StringUtil.pb is true for the text, defaultValue is returned and nothing is cached,
        /// so the next call tries again.
        /// </summary>
        public CacheKeyFactory GetTable(CacheKeyFactory defaultValue) {
            bool cached = !(table == null);
            if (!cached) {
                string text = GetString(null);
                bool notEmpty = !StringUtil.pb(text);
                if (!notEmpty) {
                    return defaultValue;
                }
                table = CacheKeyFactory.n(text);
            }
            return table;
        }

        public int GetInt(int defaultValue) {
            int result = StringUtil.e(GetString(null), defaultValue, Culture);
            return result;
        }

        public double GetDouble(double defaultValue) {
            double result = StringUtil.Y(GetString(null), defaultValue, Culture);
            return result;
        }

        public object GetObject(object defaultValue) {
            string text = GetString(null);
            object result;
            bool hasText = !(text == null);
            if (!hasText) {
                result = defaultValue;
            }
            else {
                // Any exception from StringUtil.pF falls back to StringUtil.Y with 0 as its
                // default and the stored culture.
                try {
                    result = StringUtil.pF(text);
                }
                catch (System.Exception ) {
                    result = StringUtil.Y(text, 0d, Culture);
                }
            }
            return result;
        }

        public bool GetBool(bool defaultValue) {
            bool result = StringUtil.a(GetString(null), defaultValue);
            return result;
        }

        public static TypedValue GetNullValue() {
            TypedValue result = NullValue;
            return result;
        }

        /// <summary>
        /// Codes map to kinds in groups: 16 gives String, 3 Boolean, 8 Number and 17 DateTime. A
        /// code outside the listed cases, such as 1, gives Unknown.
        /// </summary>
        private static ValueKind KindFromTypeCode(int typeCode, object value) {
            ValueKind result;
            bool hasValue = !(value == null);
            if (!hasValue) {
                result = ValueKind.Null;
            }
            else {
                bool notDbNull = !System.DBNull.Value.Equals(value);
                if (!notDbNull) {
                    result = ValueKind.Null;
                }
                else {
                    switch (typeCode){
                    case 16:
                        result = ValueKind.String;
                        break;
                    case 3:
                        result = ValueKind.Boolean;
                        break;
                    case 2:
                    case 7:
                    case 8:
                    case 10:
                    case 11:
                    case 12:
                    case 15:
                        result = ValueKind.Number;
                        break;
                    case 5:
                    case 6:
                    case 17:
                        result = ValueKind.DateTime;
                        break;
                    default:
                        result = ValueKind.Unknown;
                        break;
                    }
                }
            }
            return result;
        }

        public object Clone() {
            TypedValue copy = new TypedValue();
            copy.CopyFrom(this);
            object result = copy;
            return result;
        }

        protected void CopyFrom(TypedValue other) {
            TypeCode = other.TypeCode;
            Kind = other.Kind;
            Raw = other.Raw;
            // The table is rebuilt from other.table.j(), so the copy gets its own CacheKeyFactory,
            // while Raw, formats and Culture are shared by reference.
            table = ((other.table == null) ? null : new CacheKeyFactory(other.table.j()));
            formats = other.formats;
            Culture = other.Culture;
        }

        /// <summary>
        /// One shared instance backs GetNullValue; because its kind is Null, the constructor gives
        /// it code 16.
        /// </summary>
        private static TypedValue NullValue = new TypedValue(ValueKind.Null, "NULL");
    }

}
