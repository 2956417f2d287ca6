/*
 * Supplies a fixed table of SQL type descriptions and uses it to name a column's system data type.
 * GetSystemDataType first asks SupportsNativeDataType, which reads a connection property once and
 * caches it. It then prefers a type name stored on the column and only falls back to the table.
 * SetConnection and SetDriverName feed these two decisions, so both belong before the first
 * lookup.
 */
using System;
namespace QueryRewriting
{
    class OdbcTypeProvider : ProviderBase, IRecordStore
    {
        /// <summary>
        /// nativeDataTypeSupport stays null until SupportsNativeDataType first runs.
        /// </summary>
        private ConfigReader connection; private bool? nativeDataTypeSupport; private string driverName; public void SetConnection(ConfigReader connection) { this.connection = connection; }
        public ConfigReader GetConnection() { ConfigReader result = connection; return result; }
        public virtual void SetDriverName(string name) { driverName = name; }
        public virtual ColumnSpec[] GetDataTypeInfos()
        {
            ColumnSpec[] specs;
            // A driver name of 'odbc', matched through StringUtil.EqualsIgnoreCase, gets no table,
            // which leaves GetSystemDataType with null.
            if (StringUtil.EqualsIgnoreCase("odbc", driverName)) { specs = null; }
            else
            {
                // A new 16-entry array is built on every call, so a caller changing it does not
                // affect later lookups.
                specs = new ColumnSpec[]
                {
                    new ColumnSpec("tinyint",14, 3, null,null,null,1,false,2,false,false,false,"tinyint", 0, 0, null, 10),
                    new ColumnSpec("smallint",10, 5, null,null,null,1,false,2,false,false,false,"smallint", 0, 0, null, 10),
                    new ColumnSpec("int",11, 10, null,null,null,1,false,2,false,false,false,"int", 0, 0, null, 10),
                    new ColumnSpec("bigint",12, 19, null,null,null,1,false,2,false,false,false,"bigint", 0, 0, null, 10),
                    new ColumnSpec("float",15, 7, null,null,null,1,false,2,false,false,false,"float", null, null, null, 2),
                    new ColumnSpec("double",8, 15, null,null,null,1,false,2,false,false,false,"double", null, null, null, 10),
                    new ColumnSpec("numeric",21, 38, null,null,null,1,false,2,false,false,false,"numeric", 0, 38, null, 10),
                    new ColumnSpec("decimal",7, 38, null,null,null,1,false,2,false,false,false,"decimal", 0, 38, null, 10),
                    new ColumnSpec("bit",3, 1, null,null,null,1,false,2,null,false,null,"bit", 0, 0, null, null),
                    new ColumnSpec("date",5, 10, "'","'",null,1,false,3,null,false,null,"date", null, 0, 1, null),
                    new ColumnSpec("datetime",6, 27, "'","'",null,1,false,3,null,false,null,"datetime", 0, 7, 3, null),
                    new ColumnSpec("time",17, 16, "'","'",null,1,false,3,null,false,null,"time", 0, 7, 0, null),
                    new ColumnSpec("varchar",16, 2000, "'","'",null,1,false,3,null,false,null,"varchar", null, null, null, null),
                    new ColumnSpec("char",23, 2000, "'","'",null,1,false,3,null,false,null,"char", null, null, null, null),
                    new ColumnSpec("binary",1, 2000, null,null,null,1,false,2,null,false,null,"binary",
                    null, null, null, null),
                    new ColumnSpec("uuid",9, 2000, null,null,null,1,false,2,null,false,null,"binary", null, null, null, null)
                };
            }
            return specs;
        }
        public virtual string GetSystemDataType(ColumnDescriptor column)
        {
            string systemType; ColumnSpec[] specs; string result;
            // With native support off the result is null, even when the column carries its own
            // system type.
            if (!SupportsNativeDataType()) { result = null; }
            else
            {
                systemType = column.GetStringProperty("SystemDataType");
                if (systemType != null) { result = systemType; }
                else
                {
                    specs = GetDataTypeInfos();
                    result = null;
                    if (specs != null)
                    {
                        // The first spec whose Ordinal equals the column size wins; a size
                        // matching no entry leaves null.
                        for (int i = 0; i < specs.Length; i++) { if (column.GetColumnSize() == specs[i].Ordinal) { result = specs[i].ColumnName; break; } }
                    }
                }
            }
            return result;
        }
        public virtual bool IsCaseSensitive(ColumnDescriptor column, int index) { bool result = false; return result; }
        public virtual object ConvertValue(object value, ColumnDescriptor column, int index) { object result = null; return result; }
        protected internal bool SupportsNativeDataType()
        {
            // The property is parsed once and cached. Any exception, including the one from an
            // unset connection, caches false, so a connection set after the first call is never
            // consulted.
            bool result; if (!nativeDataTypeSupport.HasValue) { try { nativeDataTypeSupport = StringUtil.ToBoolean(connection.GetProperty("SupportNativeDataType"), false); } catch (Exception) { nativeDataTypeSupport = false; } } result = nativeDataTypeSupport.Value; return result;
        }
    }
}
