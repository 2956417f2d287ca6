/*
 * Chooses and applies per-value conversions that turn a source column's values into text for a
 * destination column. ValueCastFactory.CreateValueCast looks at the R() code of the source column
 * and returns one of five casts, but only when the destination's R() is 16. Each cast maps null to
 * DBNull.Value and reads its pattern or culture from TransferOptions. Each cast wraps or raises
 * unsupported inputs as NotImplementedFeatureException.
 */
using System;
using System.Globalization;

namespace GoogleDrive.Metadata
{
    internal sealed class ValueCastFactory
    {
        /// <summary>
        /// Returns null for every pair whose destination R() is not 16, and for source codes not
        /// listed, so callers must handle a missing cast.
        /// </summary>
        public static ValueCast CreateValueCast(ColumnInfo source, ColumnInfo newDest)
        {
            switch (source.R())
            {
                case 6:
                    if (newDest.R() == 16) return new TimestampValueCast();
                    break;
                case 17:
                    if (newDest.R() == 16) return new TimeValueCast();
                    break;
                case 5:
                    if (newDest.R() == 16) return new DateValueCast();
                    break;
                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                case 21:
                    if (newDest.R() == 16) return new NumberValueCast();
                    break;
                case 9:
                    if (newDest.R() == 16) return new UuidVarcharValueCast();
                    break;
            }
            return null;
        }
    }

    internal sealed class TimestampValueCast : ValueCast
    {
        public object ConvertValue(object value, TransferOptions options)
        {
            // A null input becomes DBNull.Value rather than an empty string.
            if (value == null)
            {
                return DBNull.Value;
            }
            String format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
            // options.elj replaces the default pattern when ConnectionStringUtil.BU returns false
            // for it. The same override applies in all three date and time casts.
            if (!ConnectionStringUtil.BU(options.elj))
            {
                format = options.elj;
            }
            if (value is DateTime)
            {
                // A DateTime is rebuilt from its Ticks as a DateTimeValue so that both accepted
                // input types are formatted by the same g call.
                DateTimeValue ts = new DateTimeValue(((DateTime)value).Ticks);
                return ts.g(format, options.r);
            }
            if (value is DateTimeValue)
            {
                return ((DateTimeValue)value).g(format, options.r);
            }
            // Any input that is neither DateTime nor DateTimeValue is rejected rather than
            // converted.
            throw new NotImplementedFeatureException("TimeStampValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
        }
    }

    internal sealed class TimeValueCast : ValueCast
    {
        public object ConvertValue(object value, TransferOptions options)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            String format = "HH:mm:ss.fff";
            if (!ConnectionStringUtil.BU(options.elj))
            {
                format = options.elj;
            }
            if (value is TimeSpan)
            {
                // The TimeSpan's Ticks are formatted as a DateTimeValue with the time pattern.
                DateTimeValue time = new DateTimeValue(((TimeSpan)value).Ticks);
                return time.g(format, options.r);
            }
            else
            if (value is DateTimeValue)
            {
                return ((DateTimeValue)value).g(format, options.r);
            }
            else
            if (value is UuidValue)
            {
                // A UuidValue is returned through ToString, and the time pattern is not applied to
                // it.
                return value.ToString();
            }
            throw new NotImplementedFeatureException("TimeValueCast", "The column type is not the same as the object type(" + value.GetType().Name + ")");
        }
    }

    internal sealed class DateValueCast : ValueCast
    {
        public object ConvertValue(object value, TransferOptions options)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            String format = "yyyy-MM-dd";
            if (!ConnectionStringUtil.BU(options.elj))
            {
                format = options.elj;
            }
            if (value is DateTime)
            {
                DateTimeValue dt = new DateTimeValue(((DateTime)value).Ticks);
                return dt.g(format, options.r);
            }
            if (value is DateTimeValue)
            {
                return ((DateTimeValue)value).g(format, options.r);
            }
            throw new NotImplementedFeatureException("DateValueCast", "The column type is not the same as the object type(" + value.GetType().Name + ")");
        }
    }

    internal sealed class NumberValueCast : ValueCast
    {
        public object ConvertValue(object value, TransferOptions options)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            try
            {
                // Sets the culture named by options.elk on the shared CultureAwareFormatter.I
                // before formatting, and that setting stays on the instance after the call. An
                // unknown or null culture name makes the CultureInfo constructor throw, which is
                // rewrapped below with its message.
                CultureAwareFormatter.I.pI(new CultureInfo(options.elk));
                return CultureAwareFormatter.I.pR(value);
            }
            catch (Exception ex)
            {
                throw new NotImplementedFeatureException("NumberValueCast", ex.Message);
            }
        }
    }

    internal sealed class UuidVarcharValueCast : ValueCast
    {
        public object ConvertValue(object value, TransferOptions options)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            try
            {
                CultureAwareFormatter.I.pI(new CultureInfo(options.elk));
                String s = CultureAwareFormatter.I.pR(value);
                // Gives the same formatted text as NumberValueCast, converted to upper case with
                // the current culture.
                return s.ToUpper();
            }
            catch (Exception ex)
            {
                throw new NotImplementedFeatureException("UUID2VarcharCast", ex.Message);
            }
        }
    }
}
