/*
 * Formats a timestamp with TimeValueBox.Q, using options.O when StringUtil.wF(options.O) is false
 * and otherwise a default pattern with a literal T between date and time and a zzz offset, with
 * options.evm passed along. A DateTime is wrapped by its Ticks and a TimeValueBox is formatted
 * directly; null becomes DBNull.Value and any other type throws CdcException.
 */
using System;
namespace QueryEngine
{

    internal sealed class TimeStampCast : IValueConverter
    {
        public object ConvertValue(object value, SyncOptions options)
        {
            if (value == null)
            {

                return DBNull.Value;
            }
            string format = "yyyy-MM-dd\'T\'HH:mm:ss.fffzzz";
            if (!StringUtil.wF(options.O))
            {

                format = options.O;
            }
            if (value is DateTime)
            {

                return (new TimeValueBox(((DateTime)value).Ticks)).Q(format, options.evm);
            }
            if (value is TimeValueBox)
            {

                return ((TimeValueBox)value).Q(format, options.evm);
            }
            throw new CdcException("TimeStampValueCast", string.Concat("The column type() is not the same as the object type(", value.GetType().Name, ")"));
        }
    }
}
