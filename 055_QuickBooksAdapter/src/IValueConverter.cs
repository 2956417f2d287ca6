/*
 * Converts untyped values to string, integer, floating-point, decimal, boolean and DateParser
 * results. Every typed getter takes a default of its own type, and a general Convert works between
 * integer type codes with an object default.
 */
using System;

namespace QuickBooksAdapter {
    interface IValueConverter {
        string GetString(object value, string defaultValue);
        long GetLong(object value, long defaultValue);
        int GetInt(object value, int defaultValue);
        short GetShort(object value, short defaultValue);
        byte GetByte(object value, byte defaultValue);
        bool GetBool(object value, bool defaultValue);
        double GetDouble(object value, double defaultValue);
        float GetFloat(object value, float defaultValue);
        decimal GetDecimal(object value, decimal defaultValue);
        DateParser GetDate(object value, DateParser defaultValue);
        /// <summary>
        /// Convert takes a source and a target type code rather than a .NET Type, and returns the
        /// object default in place of a typed one.
        /// </summary>
        object Convert(object value, int sourceType, int targetType, object defaultValue);
    }
}
