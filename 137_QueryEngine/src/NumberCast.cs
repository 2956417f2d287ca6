/*
 * Converts a non-null value with the shared TypeMap.eee converter after setting on it a
 * CultureInfo built from options.s, so that culture is set again on every call; null becomes
 * DBNull.Value.
 */
using System;
using System.Globalization;

namespace QueryEngine
{

    internal sealed class NumberCast : IValueConverter
    {
        public object ConvertValue(object value, SyncOptions options)
        {
            if (value == null)
            {

                return DBNull.Value;
            }
            try
            {

                TypeMap.eee.CD(new CultureInfo(options.s));
                return TypeMap.eee.CG(value);
            }
            catch (Exception exception)
            {

                // Any failure, including an unknown culture name rejected by the CultureInfo
                // constructor, is rethrown as CdcException carrying only the message.
                throw new CdcException("NumberValueCast", exception.Message);
            }
        }
    }

}
