/*
 * Holds converter classes that turn a source value into the form written to a target column. The
 * date and time converters format DateTime, TimeSpan or DateTimeParser values as text. The number
 * and uuid converters hand off to a ValueConverter3 to produce text, and NumericValueConverter
 * reads the value as a numeric target type. Every converter returns DBNull.Value for null input
 * except NumericValueConverter, which returns null. Each one raises or wraps a DetailedException
 * for values it cannot handle.
 */
using System;

namespace DataProvider
{
    internal sealed class TimestampValueConverter : ValueConverter
    {
        public object ConvertValue(object value, QueryOptions options)
        {
            if (value == null)
            {
                return DBNull.Value;
            }

            // This default format is replaced by options.SchemaName whenever that is non-empty.
            // options.Unique is passed through to Format unchanged.
            string format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
            if (!StringUtil.IsNullOrEmpty(options.SchemaName))
            {
                format = options.SchemaName;
            }

            if (value is DateTime)
            {
                // A DateTime is turned into a DateTimeParser from its Ticks before formatting, so
                // both accepted types share one formatting path.
                DateTimeParser parsed = new DateTimeParser(((DateTime)value).Ticks);
                return parsed.Format(format, options.Unique);
            }
            if (value is DateTimeParser)
            {
                return ((DateTimeParser)value).Format(format, options.Unique);
            }
            throw new DetailedException("TimeStampValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
        }
    }

    internal sealed class TimeValueConverter : ValueConverter
    {
        public object ConvertValue(object value, QueryOptions options)
        {
            if (value == null)
            {
                return DBNull.Value;
            }

            // Uses the same format rule as the timestamp converter, with a time-only default.
            string format = "HH:mm:ss.fff";
            if (!StringUtil.IsNullOrEmpty(options.SchemaName))
            {
                format = options.SchemaName;
            }

            if (value is TimeSpan)
            {
                // A TimeSpan is likewise wrapped by its Ticks before formatting.
                DateTimeParser parsed = new DateTimeParser(((TimeSpan)value).Ticks);
                return parsed.Format(format, options.Unique);
            }
            if (value is DateTimeParser)
            {
                return ((DateTimeParser)value).Format(format, options.Unique);
            }
            // TimeOfDay values use their own ToString and ignore the format setting.
            if (value is TimeOfDay)
            {
                return value.ToString();
            }
            throw new DetailedException("TimeValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
        }
    }

    internal sealed class DateValueConverter : ValueConverter
    {
        public object ConvertValue(object value, QueryOptions options)
        {
            if (value == null)
            {
                return DBNull.Value;
            }

            string format = "yyyy-MM-dd";
            if (!StringUtil.IsNullOrEmpty(options.SchemaName))
            {
                format = options.SchemaName;
            }

            if (value is DateTime)
            {
                DateTimeParser parsed = new DateTimeParser(((DateTime)value).Ticks);
                return parsed.Format(format, options.Unique);
            }
            if (value is DateTimeParser)
            {
                return ((DateTimeParser)value).Format(format, options.Unique);
            }
            throw new DetailedException("DateValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
        }
    }

    internal sealed class NumberValueConverter : ValueConverter
    {
        private ValueConverter3 converter;

        public NumberValueConverter(ValueConverter3 converter)
        {
            this.converter = converter;
        }

        public object ConvertValue(object value, QueryOptions options)
        {
            if (value == null)
            {
                return DBNull.Value;
            }

            try
            {
                return converter.ToText(value);
            }
            catch (Exception ex)
            {
                // Only the message is kept; the original exception's type does not reach the
                // DetailedException.
                throw new DetailedException("NumberValueCast", ex.Message);
            }
        }
    }

    internal sealed class UuidValueConverter : ValueConverter
    {
        private ValueConverter3 converter;

        public UuidValueConverter(ValueConverter3 converter)
        {
            this.converter = converter;
        }

        public object ConvertValue(object value, QueryOptions options)
        {
            if (value == null)
            {
                return DBNull.Value;
            }

            try
            {
                string text = this.converter.ToText(value);
                // The converter's text is upper-cased, so lower-case hex digits are written in
                // upper case.
                return text.ToUpper();
            }
            catch (Exception ex)
            {
                throw new DetailedException("UUID2VarcharCast", ex.Message);
            }
        }
    }

    internal sealed class NumericValueConverter : ValueConverter
    {
        private ValueConverter2 converter;
        private int targetType;

        public NumericValueConverter(int targetType)
        {
            converter = new ValueConverter2();
            this.targetType = targetType;
        }

        public object ConvertValue(object value, QueryOptions options)
        {
            if (value == null)
            {
                // Returns plain null here, unlike the other converters, which return DBNull.Value.
                return null;
            }

            // Each target code reads the value with a zero default of the matching type, and codes
            // 7 and 21 both produce decimal. The factory only builds this class with codes that
            // appear in these cases.
            switch (targetType)
            {
                case 11:
                    return converter.ReadInt(value, 0);
                case 12:
                    return converter.ReadLong(value, 0L);
                case 14:
                    return converter.ReadByte(value, 0);
                case 10:
                    return converter.ToInt16(value, 0);
                case 15:
                    return converter.ToSingle(value, 0f);
                case 8:
                    return converter.ReadDouble(value, 0d);
                case 7:
                case 21:
                    return converter.ToDecimal(value, 0m);
                default:
                    throw new DetailedException("NumericValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
            }
        }
    }
}
