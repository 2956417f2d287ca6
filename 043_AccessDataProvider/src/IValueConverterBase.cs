/*
 * Converts untyped values to strings, integers, booleans, floats, decimals and nullable wrappers.
 * Each typed call takes a fallback of its result type, and a general Convert works between int
 * type codes.
 */
using System;

namespace AccessDataProvider {
    internal interface IValueConverterBase {
        string GetString(
            object value,
            string defaultValue
        );

        /// <summary>
        /// Integer getters come in long, int, short and byte widths, so the caller picks the range;
        /// for example, 300 fits a short but is above a byte's 255.
        /// </summary>
        long GetInt64(
            object value,
            long defaultValue
        );

        int GetInt32(
            object value,
            int defaultValue
        );

        short GetInt16(
            object value,
            short defaultValue
        );

        byte GetByte(
            object value,
            byte defaultValue
        );

        bool GetBoolean(
            object value,
            bool defaultValue
        );

        double GetDouble(
            object value,
            double defaultValue
        );

        float GetSingle(
            object value,
            float defaultValue
        );

        decimal GetDecimal(
            object value,
            decimal defaultValue
        );

        INullableValue GetNullable(
            object value,
            INullableValue defaultValue
        );

        /// <summary>
        /// Convert returns object and takes an object fallback, so callers must cast the result
        /// themselves.
        /// </summary>
        object Convert(
            object value,
            int sourceType,
            int targetType,
            object defaultValue
        );
    }
}
