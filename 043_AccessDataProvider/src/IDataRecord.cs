/*
 * Treats a row as a string-keyed dictionary of objects, with typed getters per column and a
 * reference back to the stored row.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AccessDataProvider {
    internal interface IDataRecord : IDictionary<string, object>, ICollection<KeyValuePair<string, object>>,
        IEnumerable<KeyValuePair<string, object>>, IEnumerable {
        IRowReference GetReference();
        string GetString(string column);
        /// <summary>
        /// The value-type getters return nullable types, so a column without a value can come back
        /// as null instead of 0 or false.
        /// </summary>
        bool? GetBoolean(string column);
        byte? GetByte(string column);
        short? GetInt16(string column);
        int? GetInt32(string column);
        CurrencyValue GetCurrency(string column);
        float? GetSingle(string column);
        double? GetDouble(string column);
        DateTime? GetDateTime(string column);
        byte[] GetBytes(string column);
        IntegerValueBase GetIntegerValue(string column);
    }
}
