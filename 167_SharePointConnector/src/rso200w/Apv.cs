using System;
using System.Globalization;

namespace rso200w
{
    /// <summary>
    ///  Represents column values.
    ///  Used to represent INSERT, UPDATE, DELETE and UPSERT values.
    /// </summary>
    public sealed class Apv : AGy
    {
        /// <summary>
        /// Numeric type code. The string constructor sets only 3, 8, 11, 12 or 16.
        /// </summary>
        private int sqlType;
        private Aps valueType;
        private object rawValue;
        private CultureInfo locale;
        /// <summary>
        /// Cache for G(GK). It is filled on the first parse and reused after that.
        /// </summary>
        private GK dateValue;

        /// <summary>
        ///  Constructor.
        /// </summary>
        /// <param name="type">Type of the column.</param>
        /// <param name="value">Value of the column.</param>
        /// <remarks>
        ///  This class can be used for parsing of column values, including quoted strings.
        ///  For dates, it expects exact formats for value (like YYYY-MM-DD):
        ///  use the constructor that takes a CultureInfo
        ///  for more friendly results.
        /// </remarks>
        public Apv(Aps type, string value)
            : this(type, value, CultureInfo.InvariantCulture)
        {
        }

        /// <summary>
        ///  Format used for printing dates.
        /// </summary>
        private AXz dateFormat = null;

        /// <summary>
        ///  Constructor.
        /// </summary>
        /// <param name="type">Type of the column.</param>
        /// <param name="value">Value of the column. In case of dates, may be
        ///  formatted by locale.</param>
        /// <param name="locale">Specific dates format used for this value.</param>
        /// <remarks>
        ///  This class can be used for parsing of column values, including quoted strings.
        /// </remarks>
        public Apv(Aps type, string value, CultureInfo locale)
        {
            this.valueType = type;
            // Integer kind: the text is parsed to choose the narrowest code. "42" gives 11,
            // "3000000000" gives 12, and text that fails to parse, such as "1.5", gives 8.
            if (type == (Aps)4)
            {
                try
                {
                    object number = Apv.ParseInteger(value, locale);
                    if (number is int)
                    {
                        this.sqlType = 11;
                    }
                    else if (number is long)
                    {
                        this.sqlType = 12;
                    }
                    else
                    {
                        this.sqlType = 8;
                    }
                }
                catch (System.Exception)
                {
                    // Any parse failure, including a null value or one beyond the long range,
                    // falls back to 8 instead of failing the constructor.
                    this.sqlType = 8;
                }
            }
            else
            {
                // Kind 3 maps to code 3. Every other kind, including 1 and 2 used by the NULL and
                // default presets, maps to 16.
                if (type == (Aps)3)
                {
                    this.sqlType = 3;
                }
                else
                {
                    this.sqlType = 16;
                }
            }

            // The original text is kept, not the parsed number.
            this.rawValue = value;
            this.locale = locale;
        }

        /// <summary>
        ///  Constructor.
        /// </summary>
        /// <param name="type">Type of the column.</param>
        /// <param name="value">Value of the column.</param>
        /// <param name="dateFormat">The format in which dates must be printed.</param>
        public Apv(int type, object value, AXz dateFormat)
        {
            this.sqlType = type;
            // On this path the kind is derived from the code and object, the reverse of the string
            // constructor.
            this.valueType = Apv.GetValueType(type, value);
            this.rawValue = value;
            // Falls back to brz when no format is given. locale stays null here, so N prints
            // float, double and decimal values with plain ToString.
            if (dateFormat != null)
            {
                this.dateFormat = dateFormat;
            }
            else
            {
                this.dateFormat = Apv.brz;
            }
        }

        /// <summary>
        ///  Constructor for internal use only.
        /// </summary>
        private Apv()
        {
        }

        /// <summary>
        ///  Used to obtain column type.
        /// </summary>
        /// <returns>Constant enums for TYPE_INT, TYPE_INT64 and so on.</returns>
        public int w()
        {
            int result = this.sqlType;
            return result;
        }

        /// <summary>
        ///  Used by the implementation of the SQL Engine to obtain the type of the value.
        /// </summary>
        /// <returns>The type of the value: string, int and so on.</returns>
        public Aps Y()
        {
            Aps result = this.valueType;
            return result;
        }

        /// <summary>
        ///  Returns raw value.
        /// </summary>
        public object O()
        {
            object result = this.rawValue;
            return result;
        }

        /// <summary>
        ///  Used by the implementation of the SQLEngine to obtain the
        ///  string value of this object.
        /// </summary>
        /// <param name="nullText">The string to use if the stored value is null.</param>
        /// <returns>Stored value formatted as a string.</returns>
        public string N(string nullText)
        {
            string result = this.T(nullText, this.locale);
            return result;
        }

        /// <summary>
        ///  Used by the implementation of the SQLEngine to obtain the
        ///  string value of this object.
        /// </summary>
        /// <param name="nullText">The string to use if the stored value is null.</param>
        /// <param name="locale">Place where numbers are printed.</param>
        /// <returns>Stored value formatted as a string.</returns>
        public string T(string nullText, CultureInfo locale)
        {
            string result = Apv.T(this.rawValue, nullText, this.dateFormat, locale);
            return result;
        }

        /// <summary>
        ///  Used by the implementation of the SQLEngine to obtain the
        ///  string value of the specific object.
        /// </summary>
        /// <param name="value">The value to convert to a string.</param>
        /// <param name="valueAsString">The string to use if the stored value is null.</param>
        /// <param name="dateFormat">Format used for printing dates.</param>
        /// <param name="locale">Place where numbers are printed.</param>
        public static string T(object value, string valueAsString, AXz dateFormat, CultureInfo locale)
        {
            // A null value prints as the caller's placeholder, which may itself be null.
            if (value == null)
            {
                return valueAsString;
            }

            // Dates are formatted only when a format is present. Kinds 1 and 2 fall back to d when
            // their own pattern is null, and any other kind falls through to ToString.
            if (dateFormat != null && value is GK)
            {
                GK date = (GK)value;
                int kind = date.LE();
                if (kind == 0)
                {
                    return date.Pt(dateFormat.d);
                }

                if (kind == 1)
                {
                    return date.Pt(dateFormat.Q != null ? dateFormat.Q : dateFormat.d);
                }

                if (kind == 2)
                {
                    return date.Pt(dateFormat.X != null ? dateFormat.X : dateFormat.d);
                }
            }

            // Only float, double and decimal use the locale; integers and all other objects use
            // ToString.
            if (locale != null && (value is float || value is double || value is decimal))
            {
                IFormatProvider numberFormat = locale.NumberFormat;
                return ((IFormattable)value).ToString((string)null, numberFormat);
            }

            return value.ToString();
        }

        /// <summary>
        ///  Returns the value exposed as date/time.
        /// </summary>
        /// <param name="defaultValue">Value to be returned if the conversion fails.</param>
        public GK G(GK defaultValue)
        {
            // The cache is checked first. A raw GK is returned directly and is not cached.
            if (this.dateValue == null)
            {
                if (this.rawValue is GK)
                {
                    return (GK)this.rawValue;
                }

                // When BW.wy holds for the raw string, the default is returned and nothing is
                // cached.
                if (this.rawValue is string && BW.wy((string)this.rawValue))
                {
                    return defaultValue;
                }

                string text = this.N((string)null);
                // The parse result is cached, so later calls skip parsing.
                this.dateValue = GK.L(text);
            }

            return this.dateValue;
        }

        /// <summary>
        ///  Returns the integer contained in the string. If conversion fails,
        ///  returns the &lt;tt&gt;defaultValue;&lt;/tt&gt;.
        /// </summary>
        /// <param name="defaultValue">Value to be returned if the conversion fails.</param>
        public int L(int defaultValue)
        {
            int result = BW.p(this.N((string)null), defaultValue, this.locale);
            return result;
        }

        /// <summary>
        ///  Returns the double contained in the string. If conversion fails,
        ///  returns the &lt;tt&gt;defaultValue;&lt;/tt&gt;.
        /// </summary>
        /// <param name="defaultValue">Value to be returned if the conversion fails.</param>
        public double p(double defaultValue)
        {
            double result = BW.a(this.N((string)null), defaultValue, this.locale);
            return result;
        }

        /// <summary>
        ///  Returns the numeric value of the object.
        /// </summary>
        /// <param name="defaultValue">Value to be returned if the value is null.</param>
        public object v(object defaultValue)
        {
            // defaultValue applies only when the text is null. For text that does not parse, the
            // fallback passed is 0, 0L or 0d, chosen by type code.
            string text = this.N((string)null);
            object result;
            if (text == null)
            {
                result = defaultValue;
            }
            else if (this.sqlType == 11)
            {
                result = BW.p(text, 0, this.locale);
            }
            else if (this.sqlType == 12)
            {
                result = BW.Z(text, 0L, this.locale);
            }
            else
            {
                result = BW.a(text, 0d, this.locale);
            }

            return result;
        }

        /// <summary>
        ///  Returns the boolean value of the object.
        /// </summary>
        /// <param name="defaultValue">Value to be returned if the conversion fails.</param>
        public bool a(bool defaultValue)
        {
            bool result = BW.FK(this.N((string)null), defaultValue);
            return result;
        }

        /// <summary>
        ///  Returns preset 'NULL' column value.
        /// </summary>
        public static Apv C()
        {
            // Shared instance: every caller gets the same object.
            Apv result = Apv.NULL_COLUMN_VALUE;
            return result;
        }

        /// <summary>
        ///  Returns preset 'default' column value.
        /// </summary>
        public static Apv S()
        {
            Apv result = Apv.DEFAULT_COLUMN_VALUE;
            return result;
        }

        /// <summary>
        ///  Returns preset 'any' column value.
        /// </summary>
        public static Apv e()
        {
            Apv result = Apv.ANY_COLUMN_VALUE;
            return result;
        }

        /// <summary>
        ///  Used to obtain the kind of this value from its column type and object.
        /// </summary>
        private static Aps GetValueType(int type, object o)
        {
            // Null and DBNull report kind 1 whatever the type code.
            if (o == null)
            {
                return (Aps)1;
            }

            if (System.DBNull.Value.Equals(o))
            {
                return (Aps)1;
            }

            // Codes 26 and 27 are checked before the switch and map to kind 5.
            if (type == 26 || type == 27)
            {
                return (Aps)5;
            }

            switch (type)
            {
                case 16:
                    return (Aps)2;

                case 3:
                    return (Aps)3;

                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                case 21:
                    return (Aps)4;

                case 5:
                case 6:
                case 17:
                    return (Aps)5;

                case 1:
                    return (Aps)6;
            }

            // Unlisted codes map to kind 0.
            return (Aps)0;
        }

        /// <summary>
        ///  Parses an integer value; a value prefixed with 0x is read as hexadecimal.
        /// </summary>
        private static object ParseInteger(string value, CultureInfo locale)
        {
            object result;
            // A "0x" prefix is read as base 16 and always yields a long. So "0x10" becomes 16L
            // with code 12, even though it fits in an int.
            if (value.StartsWith("0x"))
            {
                result = System.Convert.ToInt64(value, 16);
            }
            else
            {
                IFormatProvider numberFormat = CultureInfo.InvariantCulture.NumberFormat;
                if (locale != null)
                {
                    numberFormat = locale.NumberFormat;
                }

                // Parsed as a long first to test the range. Values in int range are parsed again
                // as int, so the boxed type tells the constructor which code to use.
                long number = System.Convert.ToInt64(value, numberFormat);
                if (number >= -2147483648L && number <= 2147483647L)
                {
                    result = System.Convert.ToInt32(value, numberFormat);
                }
                else
                {
                    result = number;
                }
            }

            return result;
        }

        /// <summary>
        ///  Makes a copy of this object.
        /// </summary>
        public object cl()
        {
            // The private constructor leaves every field unset; CopyFrom fills them all.
            Apv copy = new Apv();
            copy.CopyFrom(this);
            object result = copy;
            return result;
        }

        private void CopyFrom(Apv source)
        {
            this.sqlType = source.sqlType;
            this.valueType = source.valueType;
            // rawValue, dateFormat and locale are shared by reference, while dateValue is rebuilt
            // as a new GK.
            this.rawValue = source.rawValue;
            this.dateValue = source.dateValue == null ? null : new GK(source.dateValue.f());
            this.dateFormat = source.dateFormat;
            this.locale = source.locale;
        }

        /// <summary>
        ///  Formatter used for formatting dates inside expression chank when
        ///  no locale is specified.
        /// </summary>
        public static readonly AXz brz = new AXz("yyyy-MM-dd'T'HH:mm:ss.fffzzz", null, null);

        /// <summary>
        /// Kind 1 with text "NULL", so its code is 16.
        /// </summary>
        private static Apv NULL_COLUMN_VALUE = new Apv((Aps)1, "NULL");

        private static Apv DEFAULT_COLUMN_VALUE = new Apv((Aps)2, "");

        /// <summary>
        /// Kind 3, so its code is 3.
        /// </summary>
        private static Apv ANY_COLUMN_VALUE = new Apv((Aps)3, "TRUE");
    }
}
