/*
 * Holds CacheKey table descriptors and serves lookups by position or by name, turning bad indexes
 * and unknown names into SinkException errors. Names, ordering and restrictions are all read from
 * the descriptors' parts: by-name lookups use GetColumn, comparisons run schema, table, then
 * column, and restriction columns are mapped onto these parts in GetNameFor.
 */
using System;

namespace QueryEngine {
    internal class TableInfoCollection : ColumnCollection<CacheKey> {
        public TableInfoCollection(CacheKey[] lstTables) : base(lstTables)
        {
        }

        public TableInfoCollection() : base(new CacheKey[0])
        {
        }

        public CacheKey GetByIndex(Int32 index) {
            return this.GetItem(index);
        }

        public CacheKey GetByName2(String name) {
            return this.GetByName(name);
        }

        public CacheKey[] GetAllTables() {
            return this.Items.ToArray();
        }

        /// <summary>
        /// Gets the position of the table with the specified name.
        /// </summary>
        /// <param name="catalogName">Catalog qualifier of the table.</param>
        /// <param name="schemaName">Schema name of the table.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>The index of the table if it is found; otherwise, -1.</returns>
        public Int32 IndexOfTable(String catalogName, String schemaName, String tableName) {
            // Linear scan that returns the first index whose descriptor compares equal to a probe
            // built from the three names; an exception while reading or comparing one entry skips
            // it, and -1 results when nothing matches or the collection is empty.
            Int32 count = this.Count();
            CacheKey sValue = new CacheKey(catalogName, schemaName, tableName, null, null, null, false, null);
            for(Int32 i = 0; i < count; i++) {
                try {
                    CacheKey value = this.GetByIndex(i);
                    if(CompareItems(sValue, value) == 0) {
                        return i;
                    }
                }
                catch(Exception) {

                }
            }
            return -1;
        }

        public override String GetExtraInfo(Int32 index, String key) {
            return this.GetItem(index).LookupValue(key);
        }

        public override String GetExtraInfo(String name, String key) {
            return this.GetByName(name).LookupValue(key);
        }

        /// <summary>
        /// The key argument is not used; the item's whole key array is returned.
        /// </summary>
        public override String[] GetExtraInfoArray(Int32 index, String key) {
            return this.GetItem(index).GetKeyArray();
        }

        public override String[] GetExtraInfoArrayByName(String name) {
            return this.GetByName(name).GetKeyArray();
        }

        /// <summary>
        /// Compares two table descriptors.
        /// </summary>
        public override Int32 CompareItems(CacheKey lhsDescriptor, CacheKey rhsDescriptor) {
            // The first non-zero name comparison decides, in schema, table, column order; if
            // either descriptor is null the two count as equal.
            if(lhsDescriptor != null && rhsDescriptor != null) {
                Int32 result = this.CompareNames(lhsDescriptor.GetSchema(), rhsDescriptor.GetSchema());
                if(result != 0) return result;
                result = this.CompareNames(lhsDescriptor.GetTable(), rhsDescriptor.GetTable());
                if(result != 0) return result;
                return this.CompareNames(lhsDescriptor.GetColumn(), rhsDescriptor.GetColumn());
            }
            return 0;
        }
        
        /// <summary>
        /// By-name lookups such as GetByName use the descriptor's GetColumn part as its name.
        /// </summary>
        protected internal override String GetName(CacheKey table) {
            return table.GetColumn();
        }
        
        protected internal override String GetNameFor(CacheKey table, String columnName) {
            String result;
            // Each restriction column maps to one descriptor part; any other column name falls
            // back to GetColumn, the same part TableName uses.
            if(StringUtil.Qn("CatalogName", columnName)) {
                result = table.GetSchema();
            }
            else if(StringUtil.Qn("SchemaName", columnName)) {
                result = table.GetTable();
            }
            else if(StringUtil.Qn("TableName", columnName)) {
                result = table.GetColumn();
            }
            else if(StringUtil.Qn("InternalTableName", columnName)) {
                result = table.LookupValue("InternalTableName");
            }
            else if(StringUtil.Qn("TableType", columnName)) {
                result = table.GetAlias();
            }
            else {
                result = table.GetColumn();
            }
            return result;
        }

        protected internal override Boolean MatchesRestriction(CacheKey table, Int32 restriction, String value, String columnName) {
            // Restriction code 1001 ignores the value and keeps only descriptors whose IsDistinct
            // is false.
            if(restriction == 1001) {
                return !table.IsDistinct();
            }
            else if(columnName != null && columnName.Equals("TableName")) {
                String internalName = table.LookupValue("InternalTableName");
                if(internalName != null && (internalName.Length > 0) && base.MatchesRestriction(table, restriction, value, "InternalTableName")) {
                    return true;
                }
            }
            return base.MatchesRestriction(table, restriction, value, columnName);
        }

        /// <summary>
        /// Index and name failures surface as SqlException-tagged SinkException errors that include
        /// the bad index or name.
        /// </summary>
        protected internal override void ThrowIndexOutOfRange(Int32 index) {
            throw new SinkException("SqlException", ErrorFactory.R("Invalid table index [{0}].", index));
        }

        protected internal override void ThrowKeyNotFound(String name) {
            throw new SinkException("SqlException", ErrorFactory.R("Invalid table name '{0}'", name));
        }

    }
}
