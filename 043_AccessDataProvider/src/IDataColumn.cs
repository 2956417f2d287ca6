/*
 * Describes a table column: its table, database, name, type, size, flags and ids, its item
 * collection, properties and converter, and how it reads or converts values.
 */
using System.Collections.Generic;

namespace AccessDataProvider {
    internal interface IDataColumn {
        IResultRow GetTable();
        IDataSet GetDatabase();
        string GetName();
        bool IsNullable();
        bool IsAutoIncrement();
        int GetOrdinal();
        JetDataType GetDataType();
        int GetSize();
        bool IsFixedLength();
        byte GetPrecision();
        byte GetScale();
        /// <summary>
        /// GetColumnId and GetFixedIndex return short, while GetOrdinal returns int, so those two
        /// ids reach at most 32767.
        /// </summary>
        short GetColumnId();
        short GetFixedIndex();
        bool IsCompressed();
        bool IsHyperlink();

        bool IsRequired();
        IItemCollection GetItems();
        IParameterList GetProperties();

        IDataColumn GetParentColumn();
        IValueConverter GetConverter();
        void SetConverter(IValueConverter converter);

        /// <summary>
        /// ConvertValue and GetValue each take a row as an object array or as a dictionary, so rows
        /// keyed by position or by name both work.
        /// </summary>
        object ConvertValue(object[] row, object value);

        object ConvertValue(
            IDictionary<string, object> row, object value
        );

        object GetValue(object[] row);

        object GetValue(
            IDictionary<string, object> row
        );
    }
}
