/*
 * Holds read-only metadata for one result column: position, names, native type, size, precision,
 * scale, flags, offset, seven boolean attributes packed into one byte, and a property set. Every
 * constructor ends in the protected constructor, which stores the values and derives the stored
 * precision. The boolean overloads pack attributes with PairListHelper.PackFlags, and Hashtable or
 * list property inputs are turned into a NameValueSet first. The With and Create helpers return
 * new instances instead of changing one, and the Is getters each test a single bit of the
 * attribute byte.
 */
using System;
using System.Collections.Generic;
using QueryRewriting;

namespace QueryRewriting {
    /// <summary>
    /// An immutable description of a result column.
    /// </summary>
    public class ColumnDescriptor : INameValueSource {
        /// <summary>
        /// Position of the column in its result; the short constructors pass -1.
        /// </summary>
        protected readonly int Ordinal;
        protected readonly string ColumnName;
        protected readonly string TableName;
        protected readonly string SchemaName;
        protected readonly string NativeTypeName;
        /// <summary>
        /// Compared with 1 in the protected constructor to decide what precision is stored.
        /// </summary>
        protected readonly int ColumnSize;
        protected readonly int Scale;
        protected readonly int Flags;
        protected readonly int Offset;
        /// <summary>
        /// Held as a byte, so precision arguments are narrowed by a cast when stored.
        /// </summary>
        protected readonly byte Precision;
        /// <summary>
        /// Bit set read by the Is methods: 1 read-only, 2 hidden, 4 expression, 8 signed, 16
        /// nullable, 32 unique, 64 auto-increment; for example 24 makes IsSigned and IsNullable
        /// true and the others false.
        /// </summary>
        protected readonly byte Attributes;
        protected readonly string BaseTableName;
        protected readonly string CatalogName;
        /// <summary>
        /// Source for GetStringProperty and the name lists; when it is null, GetPropertyKeys
        /// returns null.
        /// </summary>
        protected readonly NameValueSet Properties;

        /// <summary>
        /// Resolves to the 21-argument constructor with empty names, ordinal -1, column size 16,
        /// scale 2000, zero flags and offset, and only the signed and nullable attributes set;
        /// since the size is not 1, the stored precision ends up 0.
        /// </summary>
        public ColumnDescriptor(string nativeTypeName, string nameLabel) : this(-1, "", "", "", "", nativeTypeName, nameLabel, 16, 2000, 0, 0, false, false, false, true, true, false, false, (string) null, (string) null, (System.Collections.Hashtable)null) {
        }
        /// <summary>
        /// Same defaults as the constructor above, except that size and scale come from the
        /// arguments and the name label is null; with columnSize 1 the stored precision becomes 1.
        /// </summary>
        public ColumnDescriptor(string nativeTypeName, int columnSize, int scale) : this(-1, "", "", "", "", nativeTypeName, (string) null, columnSize, scale, 0, 0, false, false, false, true, true, false, false, (string) null, (string) null, (System.Collections.Hashtable) null) {
        }
        /// <summary>
        /// Keeps the given ordinal and schema but leaves the column and table names empty;
        /// precision follows the same size rule.
        /// </summary>
        public ColumnDescriptor(int ordinal, string schemaName, string schemaLabel, string nativeTypeName, string nameLabel, int columnSize, int scale) : this(ordinal, "", "", schemaName, schemaLabel, nativeTypeName, nameLabel, columnSize, scale, 0, 0, false, false, false, true, true, false, false, (string) null, (string) null, (System.Collections.Hashtable) null) {
        }
        /// <summary>
        /// As the previous constructor, but with ordinal -1.
        /// </summary>
        public ColumnDescriptor(string schemaName, string schemaLabel, string nativeTypeName, string nameLabel, int columnSize, int scale) : this(-1, "", "", schemaName, schemaLabel, nativeTypeName, nameLabel, columnSize, scale, 0, 0, false, false, false, true, true, false, false, (string) null, (string) null, (System.Collections.Hashtable) null) {
        }/// <summary>
        /// Copies another column with a different ordinal.
        /// </summary>
        public ColumnDescriptor(int ordinal, ColumnDescriptor source) : this(ordinal, source.ColumnName, source.TableName, source.SchemaName, (string) null, source.NativeTypeName, (string) null, source.ColumnSize, (int) source.Precision, source.Scale, source.Flags, source.Offset, source.Attributes, source.BaseTableName, source.CatalogName, source.Properties) {
        }/// <summary>
        /// Copies another column with a different ordinal and schema.
        /// </summary>
        public ColumnDescriptor(int ordinal, string schemaName, string schemaLabel, ColumnDescriptor source) : this(ordinal, source.ColumnName, source.TableName, schemaName, schemaLabel, source.NativeTypeName, (string) null, source.ColumnSize, (int) source.Precision, source.Scale, source.Flags, source.Offset, source.Attributes, source.BaseTableName, source.CatalogName, source.Properties) {
        }public ColumnDescriptor(int ordinal, string columnName, string tableName, string schemaName, string nativeTypeName, int columnSize, int scale, int flags, int offset, bool isReadOnly, bool isHidden, bool isExpression, bool isSigned, bool isNullable, bool isUnique, bool isAutoIncrement, string baseTableName, string catalogName, System.Collections.Hashtable properties)
        :this(ordinal, columnName, tableName, schemaName, schemaName, nativeTypeName, nativeTypeName, columnSize, scale, flags, offset, isReadOnly, isHidden, isExpression, isSigned, isNullable, isUnique, isAutoIncrement, baseTableName, catalogName, properties) {}
        /// <summary>
        /// Has no precision parameter and forwards 0, so the stored precision is 1 when columnSize
        /// is 1 and 0 otherwise.
        /// </summary>
        public ColumnDescriptor(int ordinal, string columnName, string tableName, string schemaName, string schemaLabel, string nativeTypeName, string nameLabel, int columnSize, int scale, int flags, int offset, bool isReadOnly, bool isHidden, bool isExpression, bool isSigned, bool isNullable, bool isUnique, bool isAutoIncrement, string baseTableName, string catalogName, System.Collections.Hashtable properties)
        :this(ordinal, columnName, tableName, schemaName, schemaLabel, nativeTypeName, nameLabel, columnSize, 0, scale, flags, offset, isReadOnly, isHidden, isExpression, isSigned, isNullable, isUnique, isAutoIncrement, baseTableName, catalogName, properties) {}
        /// <summary>
        /// Packs the seven booleans into the attribute byte through PairListHelper.PackFlags and
        /// converts the Hashtable with NameValueSet.Except(null, properties) before reaching the
        /// protected constructor.
        /// </summary>
        public ColumnDescriptor(int ordinal, string columnName, string tableName, string schemaName, string schemaLabel, string nativeTypeName, string nameLabel, int columnSize, int precision, int scale, int flags, int offset, bool isReadOnly, bool isHidden, bool isExpression, bool isSigned, bool isNullable, bool isUnique, bool isAutoIncrement, string baseTableName, string catalogName, System.Collections.Hashtable properties)
        :this(ordinal, columnName, tableName, schemaName, schemaLabel, nativeTypeName, nameLabel, columnSize, precision, scale, flags, offset, PairListHelper.PackFlags(isReadOnly, isHidden, isExpression, isSigned, isNullable, isUnique, isAutoIncrement), baseTableName, catalogName, NameValueSet.Except(null, properties)){}public ColumnDescriptor(int ordinal, string columnName, string tableName, string schemaName, string nativeTypeName, int columnSize, int precision, int scale, int flags, int offset, bool isReadOnly, bool isHidden, bool isExpression, bool isSigned, bool isNullable, bool isUnique, bool isAutoIncrement, string baseTableName, string catalogName, System.Collections.Generic.IList<string> properties)
        :this(ordinal, columnName, tableName, schemaName, (string) null, nativeTypeName, (string) null, columnSize, precision, scale, flags, offset, PairListHelper.PackFlags(isReadOnly, isHidden, isExpression, isSigned, isNullable, isUnique, isAutoIncrement), baseTableName, catalogName, NameValueSet.FromList(properties)) {}protected ColumnDescriptor(int ordinal, string columnName, string tableName, string schemaName, string schemaLabel, string nativeTypeName, string nameLabel, int columnSize, int precision, int scale, int flags, int offset, byte attributes, string baseTableName, string catalogName, NameValueSet properties) {
            this.Ordinal = ordinal;
            this.ColumnName = columnName;
            this.TableName = tableName;
            this.SchemaName = schemaName;
            this.NativeTypeName = nativeTypeName;
            this.ColumnSize = columnSize;
            // False only when ColumnSize is 1 and precision is 0; for example size 1 with
            // precision 0 stores 1, size 10 with precision 0 stores 0, and size 1 with precision 5
            // stores 5.
            bool hasPrecision = this.ColumnSize != 1 && this.ColumnSize != 1 || precision != 0;
            if (!hasPrecision) {
                this.Precision = 1;
            } else {
                // In an unchecked context the cast keeps only the low eight bits, so 300 would be
                // stored as 44.
                this.Precision = (byte) precision;
            }
            this.Scale = scale;
            this.Flags = flags;
            this.Offset = offset;
            this.Attributes = attributes;
            this.BaseTableName = baseTableName;
            this.CatalogName = catalogName;
            this.Properties = properties;
        }public static ColumnDescriptor CreateWithFlags(ColumnDescriptor source, int ordinal, string columnName, string tableName, string schemaName, string schemaLabel, string nativeTypeName, string nameLabel, int columnSize, int precision, int scale, int flags, int offset, bool isReadOnly, bool isHidden, bool isExpression, bool isSigned, bool isNullable, bool isUnique, bool isAutoIncrement, string baseTableName, string catalogName) {
            // Takes only the property set from the source; every other value, including the
            // attributes packed from the booleans, comes from the arguments.
            ColumnDescriptor column = new ColumnDescriptor(ordinal, columnName, tableName, schemaName, schemaLabel, nativeTypeName, nameLabel, columnSize, precision, scale, flags, offset, PairListHelper.PackFlags(isReadOnly, isHidden, isExpression, isSigned, isNullable, isUnique, isAutoIncrement), baseTableName, catalogName, source.Properties);
            return column;
        }public static ColumnDescriptor CreateColumn(int ordinal, string columnName, string tableName, string schemaName, string nativeTypeName, int columnSize, int precision, int scale, int flags, int offset, bool isReadOnly, bool isHidden, bool isExpression, bool isSigned, bool isNullable, bool isUnique, bool isAutoIncrement, string baseTableName, string catalogName, NameValueSet properties) {
            // Stores the given property set as passed and uses null labels; precision still
            // follows the size-1 rule.
            ColumnDescriptor column = new ColumnDescriptor(ordinal, columnName, tableName, schemaName, (string) null, nativeTypeName, (string) null, columnSize, precision, scale, flags, offset, PairListHelper.PackFlags(isReadOnly, isHidden, isExpression, isSigned, isNullable, isUnique, isAutoIncrement), baseTableName, catalogName, properties);
            return column;
        }public static ColumnDescriptor WithProperties(ColumnDescriptor source, System.Collections.Hashtable properties) {
            // Copies every field of the source, running its stored precision through the size rule
            // again, and replaces the property set with NameValueSet.Except applied to the
            // source's set and the Hashtable.
            ColumnDescriptor column = new ColumnDescriptor(source.Ordinal, source.ColumnName, source.TableName, source.SchemaName, (string) null, source.NativeTypeName, (string) null, source.ColumnSize, (int) source.Precision, source.Scale, source.Flags, source.Offset, source.Attributes, source.BaseTableName, source.CatalogName, NameValueSet.Except(source.Properties, properties));
            return column;
        }public static ColumnDescriptor WithOrdinal(ColumnDescriptor source, int ordinal) {
            // Builds a new descriptor equal to the source except for the ordinal, leaving the
            // source unchanged.
            ColumnDescriptor column = new ColumnDescriptor(ordinal, source.ColumnName, source.TableName, source.SchemaName, (string) null, source.NativeTypeName, (string) null, source.ColumnSize, (int) source.Precision, source.Scale, source.Flags, source.Offset, source.Attributes, source.BaseTableName, source.CatalogName, source.Properties);
            return column;
        }public int GetOrdinal() {
            int value = this.Ordinal;
            return value;
        }public string GetColumnName() {
            string value = this.ColumnName;
            return value;
        }public string GetTableName() {
            string value = this.TableName;
            return value;
        }public string GetSchemaName() {
            string value = this.SchemaName;
            return value;
        }public virtual string GetBaseSchemaName() {
            // Returns null here; because it is virtual, derived classes can supply a value.
            string value = null;
            return value;
        }public string GetNativeTypeName() {
            string value = this.NativeTypeName;
            return value;
        }public virtual string GetBaseColumnName() {
            // Also null here and open to overriding.
            string value = null;
            return value;
        }public int GetColumnSize() {
            int value = this.ColumnSize;
            return value;
        }public int GetPrecision() {
            // Widens the stored byte, so the result lies between 0 and 255.
            int value = this.Precision;
            return value;
        }public int GetScale() {
            int value = this.Scale;
            return value;
        }public int GetFlags() {
            int value = this.Flags;
            return value;
        }public int GetOffset() {
            int value = this.Offset;
            return value;
        }public virtual string GetDataTypeName() {
            // Reads the SystemDataType entry of the property set instead of a field.
            string value = this.GetStringProperty("SystemDataType");
            return value;
        }public bool IsUnique() {
            // Tests bit 32 of the attribute byte; the other Is methods test 64, 1, 2, 4, 8 and 16
            // the same way.
            bool value = !((this.Attributes & 32) == 0);
            return value;
        }public bool IsAutoIncrement() {
            bool value = !((this.Attributes & 64) == 0);
            return value;
        }public bool IsReadOnly() {
            bool value = !((this.Attributes & 1) == 0);
            return value;
        }public bool IsHidden() {
            bool value = !((this.Attributes & 2) == 0);
            return value;
        }public bool IsExpression() {
            bool value = !((this.Attributes & 4) == 0);
            return value;
        }public bool IsSigned() {
            bool value = !((this.Attributes & 8) == 0);
            return value;
        }public bool IsNullable() {
            bool value = !((this.Attributes & 16) == 0);
            return value;
        }public string GetBaseTableName() {
            string value = this.BaseTableName;
            return value;
        }public string GetCatalogName() {
            string value = this.CatalogName;
            return value;
        }public string GetStringProperty(string name) {
            // Hands the possibly null property set and the name to NameValueSet.Lookup.
            string value = NameValueSet.Lookup(this.Properties, name);
            return value;
        }public string[] GetPropertyNames() {
            string[] names = NameValueSet.ToStringArray(this.Properties);
            return names;
        }internal NameValueSet GetPropertyBag() {
            NameValueSet properties = this.Properties;
            return properties;
        }internal System.Collections.Generic.IList<string> GetPropertyKeys() {
            // Gives null instead of an empty list when there is no property set, so callers must
            // check for null.
            System.Collections.Generic.IList<string> keys = this.Properties == null ? null : this.Properties.ToFlatList();
            return keys;
        }
    }
}
