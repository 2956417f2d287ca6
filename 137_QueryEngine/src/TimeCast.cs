/*
 * Formats a time value with TimeValueBox.Q, using options.O as the format when
 * StringUtil.wF(options.O) is false and "HH:mm:ss.fff" otherwise, with options.evm passed along. A
 * TimeSpan is wrapped in a TimeValueBox by its Ticks and a TimeValueBox is formatted directly;
 * null becomes DBNull.Value.
 */
using System;
namespace QueryEngine
{

    internal sealed class TimeCast : IValueConverter
    {
        public object ConvertValue(object value, SyncOptions options)
        {
            if (value == null)
            {

                return DBNull.Value;
            }
            string format = "HH:mm:ss.fff";
            if (!StringUtil.wF(options.O))
            {

                format = options.O;
            }
            if (value is TimeSpan)
            {

                return (new TimeValueBox(((TimeSpan)value).Ticks)).Q(format, options.evm);
            }
            if (value is TimeValueBox)
            {

                return ((TimeValueBox)value).Q(format, options.evm);
            }
            // A TimeValue is returned through its own ToString, so neither the format nor
            // options.evm affects it; any type not handled above throws CdcException.
            if (value is TimeValue)
            {

                return value.ToString();
            }
            throw new CdcException("TimeValueCast", string.Concat("The column type() is not the same as the object type(", value.GetType().Name, ")"));
        }
    }

}
