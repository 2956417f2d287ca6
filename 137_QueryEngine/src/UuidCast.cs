/*
 * Converts a value the same way as NumberCast, through TypeMap.eee with a culture built from
 * options.s, then uppercases the resulting string; null becomes DBNull.Value and any failure is
 * rethrown as CdcException carrying only the message.
 */
using System;
using System.Globalization;

namespace QueryEngine
{

    internal sealed class UuidCast : IValueConverter
    {
        public object ConvertValue(object value, SyncOptions options)
        {
            string text;
            if (value == null)
            {

                return DBNull.Value;
            }
            try
            {

                TypeMap.eee.CD(new CultureInfo(options.s));
                text = TypeMap.eee.CG(value);
                return text.ToUpper();
            }
            catch (Exception exception)
            {

                throw new CdcException("UUID2VarcharCast", exception.Message);
            }
        }
    }

}
