/*
 * Typed table list over ComparerBase<ITableEntry> that adds index and name lookups, ordering by
 * the M(), V() and W() values, property access by name and visibility rules. Lookups delegate to
 * the inherited S, n and g members. The throw overrides raise CdcException with the SqlException
 * code.
 */
using System;

namespace QueryEngine
{
    internal class TableList : ComparerBase<ITableEntry>
    {
        public TableList(ITableEntry[] tables) : base(tables)
        {
        }
        public TableList() : base(new ITableEntry[0])
        {
        }
        public ITableEntry GetTable(int index)
        {
            return S(index);
        }
        public ITableEntry GetTableByName(string name)
        {
            return n(name);
        }
        public string GetTableName(int index)
        {
            return S(index).W();
        }
        public ITableEntry[] ToTableArray()
        {
            return this.u.V();
        }
        /// <summary>
        /// Linear search that returns the first index whose entry compares equal to a probe built
        /// from the three names, or -1. Entries that throw while being fetched or compared are
        /// skipped rather than ending the search.
        /// </summary>
        public int IndexOfTable(string catalog, string schema, string table)
        {
            int count = g();
            ITableEntry target = new ITableEntry(catalog, schema, table, null, null, null, false, null);
            
            for (int index = 0; index < count; index++)
            {
                ITableEntry entry = null;
                try
                {
                    entry = GetTable(index);
                    if (CompareTables(target, entry)==0)
                    {
                        return index;
                    }
                }
                catch (System.Exception)
                {
                }
            }

            return -1;
        }

        public override string GetColumnValue(int index, string name)
        {
            return S(index).cD(name);
        }

        public override string GetColumnValueByName(string tableName, string name)
        {
            return n(tableName).cD(name);
        }

        /// <summary>
        /// name is ignored; the entry's whole mD() array is returned.
        /// </summary>
        public override string[] GetValues(int index, string name)
        {
            return S(index).mD();
        }

        public override string[] GetValuesByName(string tableName)
        {
            return n(tableName).mD();
        }

        
        /// <summary>
        /// Orders null before non-null and treats two nulls as equal. Otherwise it compares M(),
        /// then V(), then W() with d, and the first nonzero result decides. Example: entries that
        /// differ only in W() are ordered by W().
        /// </summary>
        public override int CompareTables(ITableEntry first, ITableEntry second)
        {
            if (first != null)
            {
                if (second != null)
                {
                    int result = d(first.M(), second.M());
                    if (result != 0)
                    {
                        return result;
                    }
                    else
                    {
                        result = d(first.V(), second.V());
                        if (result != 0)
                        {
                            return result;
                        }
                        else
                        {
                            return d(first.W(), second.W());
                        }
                    }
                } else
                {
                    return 1;
                }
            }
            else if (second != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        protected internal override string GetTableNameOf(ITableEntry table)
        {
            return table.W();
        }

        /// <summary>
        /// Property names are compared through StringUtil.Ay. InternalTableName is read with cD,
        /// and any unknown name falls back to W().
        /// </summary>
        protected internal override string GetPropertyValue(ITableEntry table, string propertyName)
        {
            if (StringUtil.Ay("CatalogName", propertyName))
            {
                return table.M();
            }
            
            if (StringUtil.Ay("SchemaName", propertyName))
            {
                return table.V();
            }
            
            if (StringUtil.Ay("TableName", propertyName))
            {
                return table.W();
            }

            if (StringUtil.Ay("InternalTableName", propertyName))
            {
                return table.cD("InternalTableName");
            }

            if (StringUtil.Ay("TableType", propertyName))
            {
                return table.B();
            }

            return table.W();
        }

        protected internal override bool IsVisibleTable(ITableEntry table, int mode, string value, string fieldName)
        {
            // Mode 1001 ignores value and fieldName and shows only entries where U() is false.
            if (mode == 1001)
            {
                return !table.U();                    
            }
            else
            {
                // For TableName filters, a non-empty InternalTableName is checked first, so an
                // entry is visible if either its internal name or the requested field passes the
                // base check. fieldName is compared with exact string Equals here, not through
                // StringUtil.
                if (fieldName != null && fieldName.Equals("TableName")) {
                    var internalTableName = table.cD("InternalTableName");
                    if (internalTableName != null && internalTableName.Length > 0) {
                        if (base.IsVisibleTable(table, mode, value, "InternalTableName")) {
                            return true;
                        }
                    }
                }
                return base.IsVisibleTable(table, mode, value, fieldName);
            }
        }

        protected internal override void ThrowInvalidIndex(int index)
        {
            throw new CdcException("SqlException", ErrorFactory2.x("Invalid table index [{0}].", new object[] { index }));
        }

        protected internal override void ThrowInvalidName(string name)
        {
            throw new CdcException("SqlException", ErrorFactory2.x("Invalid table name '{0}'", new object[] { name }));
        }
    }
}
