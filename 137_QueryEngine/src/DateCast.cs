/*
 * Formats a date value with TimeValueBox.Q, using options.O as the format when
 * StringUtil.wF(options.O) is false and "yyyy-MM-dd" otherwise, and passing options.evm as well. A
 * DateTime is first wrapped in a TimeValueBox built from its Ticks, and a TimeValueBox is
 * formatted directly; null becomes DBNull.Value and any other type throws CdcException.
 */
using System;
namespace QueryEngine
{

    internal sealed class DateCast : IValueConverter
    {
        public object ConvertValue(object value, SyncOptions options)
        {
            if (value == null)
            {

                return DBNull.Value;
            }
            string format = "yyyy-MM-dd";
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
            throw new CdcException("DateValueCast", string.Concat("The column type() is not the same as the object type(", value.GetType().Name, ")"));
        }
    }
}
