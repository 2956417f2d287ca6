using System;
using System.Globalization;

namespace DataProvider
{
   /// <summary>
   /// Holds one literal as a kind, a SQL type code and a raw value, and formats it in the culture
   /// it was built with.
   /// </summary>
   public sealed class SqlValue : IProvider
   {
      #region Static Fields

      /// <summary>
      /// Null representation of SqlValue.
      /// </summary>
      private static SqlValue nullValue = new SqlValue(LiteralKind.NULL, "NULL");

      /// <summary>
      /// STRING with "" as a value.
      /// </summary>
      private static SqlValue emptyValue = new SqlValue(LiteralKind.STRING, "");

      /// <summary>
      /// SqlValue of True.
      /// </summary>
      private static SqlValue trueValue = new SqlValue(LiteralKind.BOOL, "TRUE");

      /// <summary>
      /// SqlValue of False.
      /// </summary>
      private static SqlValue falseValue = new SqlValue(LiteralKind.BOOL, "FALSE");

      /// <summary>
      /// Formats used when no other formats are given.
      /// </summary>
      public static readonly DateFormats DefaultFormat = new DateFormats("yyyy-MM-dd'T'HH:mm:ss.fffzzz", null, null, null);

      #endregion

      #region Instance Fields

      /// <summary>
      /// SQL type of this instance.
      /// </summary>
      private int typeCode;

      /// <summary>
      /// Kind of this instance.
      /// </summary>
      private LiteralKind kind;

      /// <summary>
      /// Descriptor where this instance was built.
      /// </summary>
      private ColumnDescriptor2 descriptor;

      /// <summary>
      /// Native representation of this instance.
      /// </summary>
      private object rawValue;

      /// <summary>
      /// The locale this instance should be in.
      /// </summary>
      private System.Globalization.CultureInfo culture;

      /// <summary>
      /// Date parsed from this value.
      /// </summary>
      private DateTimeParser dateValue;
      #endregion

      #region Instance Methods
      /// <summary>
      /// With no culture given, numbers are parsed and formatted in the invariant culture.
      /// </summary>
      public SqlValue(LiteralKind kind, string value) : this(kind, value, System.Globalization.CultureInfo.InvariantCulture) { }

      /// <summary>
      /// Only the typed constructors set formats. Values built from a kind and text keep null, so
      /// FormatObject skips date formatting for them.
      /// </summary>
      private DateFormats formats = null;

      /// <summary>
      /// Create a new SqlValue with the given values.
      /// </summary>
      /// <param name="kind">The kind of this value.</param>
      /// <param name="value">The value stored in this SqlValue.</param>
      /// <param name="culture">The culture used to parse and format the value.</param>
      public SqlValue(LiteralKind kind, string value, System.Globalization.CultureInfo culture) {
         // The type code comes from the kind. INTEGER text that fits an int gets 11 ("42"), text
         // that needs a long gets 12 ("3000000000"), and text that fails to parse gets 7 ("1.5").
         // BOOL gets 3, and every other kind, DATE and NULL included, gets 16.
         this.kind = kind;

         object number;
         bool notNumber = !(kind == LiteralKind.INTEGER);

         if (!notNumber) {
            try {
               number = ParseInteger(value, culture);
               notNumber = !(number is int);

               if (!notNumber) {
                  typeCode = 11;
               } else {
                  notNumber = !(number is long);

                  if (!notNumber) {
                     typeCode = 12;
                  } else {
                     typeCode = 7;
                  }
               }
            } catch (System.Exception) {
               typeCode = 7;
            }
         } else {
            notNumber = !(kind == LiteralKind.BOOL);

            if (!notNumber) {
               typeCode = 3;
            } else {
               typeCode = 16;
            }
         }

         // The raw value stays the original string even when it was parsed as a number.
         this.rawValue = value;
         this.culture = culture;
      }

      /// <summary>
      /// Create a new SqlValue with the given values.
      /// </summary>
      /// <param name="typeCode">SQL type code of this value.</param>
      /// <param name="value">The value stored in this SqlValue.</param>
      /// <param name="formats">The formats used to write dates.</param>
      public SqlValue(int typeCode, object value, DateFormats formats) : this(typeCode, value, formats, System.Globalization.CultureInfo.InvariantCulture, null) { }

      /// <summary>
      /// Create a new SqlValue with the given values.
      /// </summary>
      /// <param name="typeCode">SQL type code of this value.</param>
      /// <param name="value">The value stored in this SqlValue.</param>
      /// <param name="formats">The formats used to write dates.</param>
      /// <param name="descriptor">The descriptor where this object was built.</param>
      public SqlValue(int typeCode, object value, DateFormats formats, ColumnDescriptor2 descriptor) : this(typeCode, value, formats, System.Globalization.CultureInfo.InvariantCulture, descriptor) { }

      /// <summary>
      /// Create a new SqlValue with the given values.
      /// </summary>
      /// <param name="typeCode">SQL type code of this value.</param>
      /// <param name="value">The value stored in this SqlValue.</param>
      /// <param name="formats">The formats used to write dates.</param>
      /// <param name="culture">The culture used to format the value.</param>
      /// <param name="descriptor">The descriptor where this object was built.</param>
      public SqlValue(int typeCode, object value, DateFormats formats, System.Globalization.CultureInfo culture, ColumnDescriptor2 descriptor) {
         this.typeCode = typeCode;
         // The kind follows the type code, but a null or DBNull value is always NULL.
         this.kind = InferKind(typeCode, value);
         this.rawValue = value;
         this.culture = culture;

         bool noFormats = formats == null;

         if (!noFormats) {
            this.formats = formats;
         } else {
            // Null formats fall back to DefaultFormat, so dates always have a format on this path.
            this.formats = DefaultFormat;
         }

         this.descriptor = descriptor;
      }

      private SqlValue() { }

      /// <summary>
      /// Returns the SQL type code of this value.
      /// </summary>
      /// <returns>the SQL type code.</returns>
      public int GetTypeCode() {
         int result = typeCode;
         return result;
      }

      /// <summary>
      /// Returns true if the value of this object is NULL (not just the NULL kind, but also a null String, etc.)
      /// </summary>
      /// <returns>True if this value is NULL and false otherwise.</returns>
      public bool IsNullValue() {
         // A null raw value counts as NULL even when the kind is not NULL.
         bool isNull = this.rawValue == null || this.kind == LiteralKind.NULL;
         return isNull;
      }

      /// <summary>
      /// Returns the kind of this SqlValue.
      /// </summary>
      /// <returns>The kind of this value.</returns>
      public LiteralKind GetKind() {
         LiteralKind result = this.kind;
         return result;
      }

      /// <summary>
      /// Returns the descriptor where this value was defined.
      /// </summary>
      /// <returns>the descriptor where this value was defined.</returns>
      public ColumnDescriptor2 GetConverter() {
         ColumnDescriptor2 result = descriptor;
         return result;
      }

      /// <summary>
      /// Returns the native representation of this SqlValue.
      /// </summary>
      /// <returns>The native value of this SqlValue.</returns>
      public object GetRawValue() {
         object result = this.rawValue;
         return result;
      }

      /// <summary>
      /// Returns the string representation of this SqlValue, or nullText if the value is null.
      /// </summary>
      /// <returns>string representation of the native value or nullText if the value is null.</returns>
      public string FormatOrDefault(string nullText) {
         // The value is formatted with the culture stored in this instance.
         string text = FormatWithCulture(nullText, culture);
         return text;
      }

      /// <summary>
      /// Returns the string representation of this SqlValue, or nullText if the value is null.
      /// </summary>
      /// <param name="nullText">what to return if the value of this SqlValue is null.</param>
      /// <param name="culture">the locale this SqlValue should be represented in</param>
      /// <returns>string representation of the native value or nullText if the value is null.</returns>
      public string FormatWithCulture(string nullText, System.Globalization.CultureInfo culture) {
         string text;
         bool notNull = !IsNullValue();

         if (!notNull) {
            text = nullText;
         } else {
            // The culture passed in affects only float, double and decimal values.
            text = FormatObject(this.rawValue, nullText, formats, culture);
         }

         return text;
      }

      /// <summary>
      /// Returns the string representation of value using formats to format dates and times,
      /// or nullText if value is null.
      /// </summary>
      /// <param name="value">Object to convert to string.</param>
      /// <param name="nullText">what to return if value is null.</param>
      /// <param name="formats">formats used for dates and times.</param>
      /// <param name="culture">the locale numbers should be represented in</param>
      /// <returns>string representation of value or nullText.</returns>
      public static string FormatObject(object value, string nullText, DateFormats formats, System.Globalization.CultureInfo culture) {
         DateTimeParser date;
         int dateKind;
         TimeOfDay.FormatOptions options;
         System.IFormatProvider provider;
         string text = null;
         bool formatted = false;
         bool notMatched = value == null;

         if (!notMatched) {
            // Without formats, dates and times skip the format branch and use ToString.
            notMatched = formats == null;

            if (!notMatched) {
               notMatched = !(value is DateTimeParser);

               if (!notMatched) {
                  date = (DateTimeParser)value;
                  dateKind = date.Eb();

                  // Eb() selects the pattern. Kind 0 uses the timestamp format, kind 1 the
                  // time-only format and kind 2 the date-time format, with kinds 1 and 2 falling
                  // back to the timestamp format when theirs is null. Any other kind is formatted
                  // with ToString.
                  if (dateKind == 0) {
                     text = date.eJ(formats.timestampFormat);
                     formatted = true;
                  } else if (dateKind == 1) {
                     text = date.eJ(formats.timeOnlyFormat != null ? formats.timeOnlyFormat : formats.timestampFormat);
                     formatted = true;
                  } else if (dateKind == 2) {
                     text = date.eJ(formats.dateTimeFormat != null ? formats.dateTimeFormat : formats.timestampFormat);
                     formatted = true;
                  }
               } else {
                  // A TimeOfDay uses dateTimeFormat only when StringUtil.vO does not report it;
                  // otherwise it is formatted with ToString.
                  notMatched = !(value is TimeOfDay) || StringUtil.vO(formats.dateTimeFormat);

                  if (!notMatched) {
                     options = new TimeOfDay.FormatOptions();
                     options.Pattern = formats.dateTimeFormat;
                     text = ((TimeOfDay)value).FormatWith(options);
                     formatted = true;
                  }
               }
            }

            if (!formatted) {
               // Only float, double and decimal values take the culture's number format, so a
               // decimal separator follows the culture. Other values use ToString.
               notMatched = culture == null || !(value is float) && !(value is double) && !(value is decimal);

               if (!notMatched) {
                  provider = culture.NumberFormat;
                  text = ((System.IFormattable)value).ToString(null, provider);
               } else {
                  text = value.ToString();
               }
            }
         } else {
            text = nullText;
         }

         return text;
      }

      /// <summary>
      /// Returns the native representation of this value as a date.
      /// If the native value is not a date, the string representation is parsed.
      /// </summary>
      /// <param name="defaultDate">date returned if the native value is an empty string.</param>
      /// <returns>the native value as a date or defaultDate if the native value is empty.</returns>
      public DateTimeParser GetDateValue(DateTimeParser defaultDate) {
         string text;
         DateTimeParser result;
         // The parsed date is cached, so later calls return it without parsing again.
         bool parsed = !(dateValue == null);

         if (!parsed) {
            parsed = !(this.rawValue is DateTimeParser);

            if (!parsed) {
               result = (DateTimeParser)this.rawValue;
            } else {
               // An empty string returns defaultDate and leaves nothing cached. Any other value is
               // formatted and then parsed.
               parsed = !(this.rawValue is string) || !StringUtil.vO((string)this.rawValue);

               if (!parsed) {
                  result = defaultDate;
               } else {
                  text = FormatOrDefault(null);
                  dateValue = DateTimeParser.q(text);
                  result = dateValue;
               }
            }
         } else {
            result = dateValue;
         }

         return result;
      }

      /// <summary>
      /// Returns the value parsed as an int.
      /// </summary>
      /// <returns>the value as an int or defaultValue if it has no value.</returns>
      public int ToInt(int defaultValue) {
         // The text is parsed in this value's culture, and defaultValue is returned when there is
         // no text.
         int result = StringUtil.z(FormatOrDefault(null), defaultValue, culture);
         return result;
      }

      /// <summary>
      /// Returns the value parsed as a double.
      /// </summary>
      /// <returns>the value as a double or defaultValue if it has no value.</returns>
      public double ToDouble(double defaultValue) {
         double result = StringUtil.H(FormatOrDefault(null), defaultValue, culture);
         return result;
      }

      /// <summary>
      /// Returns the value parsed as a float.
      /// </summary>
      /// <returns>the value as a float or defaultValue if it has no value.</returns>
      public float ToFloat(float defaultValue) {
         float result = StringUtil.m(FormatOrDefault(null), defaultValue, culture);
         return result;
      }

      /// <summary>
      /// Returns the value parsed as an int, a long or a decimal, depending on the SQL type.
      /// </summary>
      /// <param name="defaultValue">default value to return if the value is null.</param>
      /// <returns>the value as a number or defaultValue if it has no value.</returns>
      public object ToNumberObject(object defaultValue) {
         string text = FormatOrDefault(null);
         object result;
         bool notNull = !(text == null);

         // A NULL value has null text and returns defaultValue unchanged.
         if (!notNull) {
            result = defaultValue;
         } else {
            // Codes 2, 10 and 11 give an int, 12 gives a long, and every other code gives a
            // decimal. For example, code 7 with text "1.5" gives 1.5m.
            notNull = typeCode != 2 && typeCode != 10 && typeCode != 11;

            if (!notNull) {
               result = StringUtil.z(text, 0, culture);
            } else {
               notNull = typeCode != 12;

               if (!notNull) {
                  result = StringUtil.tP(text, 0L, culture);
               } else {
                  result = StringUtil.l(text, new decimal(0), culture);
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Returns the value as a boolean.
      /// </summary>
      /// <param name="defaultValue">what should be returned if the value can't be interpreted.</param>
      /// <returns>the value as a Boolean or defaultValue.</returns>
      public bool ToBool(bool defaultValue) {
         // StringUtil.tX decides which texts count as true or false. Anything else gives
         // defaultValue.
         bool result = StringUtil.tX(FormatOrDefault(null), defaultValue);
         return result;
      }

      /// <summary>
      /// A convenience method for getting SqlValues with frequently used values.
      /// </summary>
      /// <returns>a NULL SqlValue with the value "NULL".</returns>
      public static SqlValue GetNullValue() {
         SqlValue result = nullValue;
         return result;
      }

      /// <summary>
      /// A convenience method for getting SqlValues with frequently used values.
      /// </summary>
      /// <returns>a STRING SqlValue with the value "".</returns>
      public static SqlValue GetEmptyValue() {
         SqlValue result = emptyValue;
         return result;
      }

      /// <summary>
      /// A convenience method for getting boolean SqlValues with frequently used values.
      /// </summary>
      /// <returns>a BOOL SqlValue with the value "TRUE".</returns>
      public static SqlValue GetTrueValue() {
         SqlValue result = trueValue;
         return result;
      }

      /// <summary>
      /// A convenience method for getting boolean SqlValues with frequently used values.
      /// </summary>
      /// <returns>a BOOL SqlValue with the value "FALSE".</returns>
      public static SqlValue GetFalseValue() {
         SqlValue result = falseValue;
         return result;
      }

      /// <summary>
      /// Given the SQL type code and value, determines the kind of the SqlValue.
      /// A null or DBNull value is NULL; otherwise the kind follows the type code.
      /// </summary>
      /// <param name="typeCode">SQL type code for this SqlValue.</param>
      /// <param name="value">The value this SqlValue should track.</param>
      /// <returns>The determined kind of the SqlValue.</returns>
      private static LiteralKind InferKind(int typeCode, object value) {
         LiteralKind result;
         bool notNull = !(value == null);

         if (!notNull) {
            result = LiteralKind.NULL;
         } else {
            // A DBNull value from a data reader counts as NULL.
            notNull = !System.DBNull.Value.Equals(value);

            if (!notNull) {
               result = LiteralKind.NULL;
            } else {
               // Codes 26 and 27 are dates as well, alongside 5, 6 and 17.
               bool notDate = typeCode != 26 && typeCode != 27;

               if (!notDate) {
                  result = LiteralKind.DATE;
               } else {
                  switch (typeCode) {
                     case 0:
                     case 16:
                     case 22:
                     case 23:
                        result = LiteralKind.STRING;
                        break;

                     case 3:
                        result = LiteralKind.BOOL;
                        break;

                     // Every numeric code maps to the INTEGER kind, including floating-point and
                     // decimal codes.
                     case 2:
                     case 7:
                     case 8:
                     case 10:
                     case 11:
                     case 12:
                     case 15:
                     case 21:
                        result = LiteralKind.INTEGER;
                        break;

                     case 5:
                     case 6:
                     case 17:
                        result = LiteralKind.DATE;
                        break;

                     case 1:
                        result = LiteralKind.BINARY;
                        break;

                     // Codes with no case, including -99, give UNKNOWN.
                     default:
                        result = LiteralKind.UNKNOWN;
                        break;
                  }
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Given an output of type from the database, convert
      /// it to a long or an int.
      /// </summary>
      /// <param name="value">Data to convert.</param>
      /// <param name="culture">culture to use.</param>
      /// <returns>int or long.</returns>
      private static object ParseInteger(string value, System.Globalization.CultureInfo culture) {
         System.IFormatProvider provider;
         long number;
         object result;
         // Only a lower-case "0x" prefix counts as hex. Hex text always yields a long, even for
         // small values: "0x1F" gives 31L.
         bool notHex = !value.StartsWith("0x");

         if (!notHex) {
            result = System.Convert.ToInt64(value, 16);
         } else {
            provider = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;

            bool noCulture = culture == null;

            if (!noCulture) {
               provider = culture.NumberFormat;
            }

            // Parsing as a long first decides the width. For example, "2147483648" stays a long,
            // while "42" is parsed again as an int.
            number = System.Convert.ToInt64(value, provider);

            bool outOfRange = number < Int32.MinValue || number > Int32.MaxValue;

            if (!outOfRange) {
               result = System.Convert.ToInt32(value, provider);
            } else {
               result = number;
            }
         }

         return result;
      }

      /// <summary>
      /// Make a copy of this object.
      /// </summary>
      /// <returns>A copy of this object.</returns>
      public object Clone2() {
         SqlValue copy = new SqlValue();
         copy.CopyFrom(this);
         object result = copy;
         return result;
      }

      /// <summary>
      /// Make this instance look exactly like another.
      /// </summary>
      /// <param name="other">Instance to mirror.</param>
      private void CopyFrom(SqlValue other) {
         typeCode = other.typeCode;
         this.kind = other.kind;
         this.rawValue = other.rawValue;
         this.descriptor = other.descriptor;
         // The cached date is copied into a new DateTimeParser, so the clone and the original do
         // not share the parsed date.
         dateValue = other.dateValue == null ? null : new DateTimeParser(other.dateValue.s());
         formats = other.formats;
         culture = other.culture;
      }
      #endregion
   }
}
