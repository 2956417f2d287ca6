/*
 * A row list of EntityDefinition table descriptions that supplies the table-specific parts of
 * RowListBase: key extraction, field lookup by property name, ordering, matching and error
 * messages. FindIndex does a linear scan using the same ordering as CompareItems. For the
 * TableName property, matching also accepts a row's non-empty InternalTableName.
 */
using System;

namespace App.Counters
{
    internal class TableInfoList : RowListBase<EntityDefinition>
    {
        public TableInfoList(EntityDefinition[] tables)
            : base(tables)
        {

        }

        /// <summary>
        /// Starts from a zero-length array, so the list begins empty.
        /// </summary>
        public TableInfoList()
            : base(new EntityDefinition[0])
        {

        }
        public EntityDefinition GetAtIndex(int index)
        {
            EntityDefinition t = r(index);
            return t;
        }
        public EntityDefinition GetByName(string tableName)
        {
            EntityDefinition t = v(tableName);
            return t;
        }

        public EntityDefinition[] GetAll()
        {
            EntityDefinition[] tables = base.l.ToArray();
            return tables;
        }
        /// <summary>
        /// Builds a probe row from the three names and returns the first index whose row compares
        /// equal under CompareItems, or -1 when none does. Exceptions while reading or comparing a
        /// row are swallowed and the scan continues with the next index.
        /// </summary>
        public int FindIndex(string catalog, string schema, string tableName)
        {
            int num = N();
            EntityDefinition key = new EntityDefinition(catalog, schema, tableName, null, null, null, false, null);
            for (int i = 0; i < num; i++)
            {
                EntityDefinition table;
                try
                {
                    table = GetAtIndex(i);
                    if (CompareItems(key, table) == 0)
                    {
                        return i;
                    }
                }
                catch (Exception)
                {
                }
            }
            return -1;
        }

        public override string GetValue(int i, string property)
        {
            string t = r(i).Rn(property);
            return t;
        }

        public override string GetValueByName(string name, string property)
        {
            string t = v(name).Rn(property);
            return t;
        }

        public override string[] GetValues(int i, string property)
        {
            return r(i).Qc();
        }

        public override string[] GetValuesByName(string name)
        {
            return this.v(name).Qc();
        }

        /// <summary>
        /// Orders by the values GetFieldValue reports as CatalogName, then SchemaName, then
        /// TableName, each compared with u, and stops at the first difference. Null rows sort
        /// first: (null, row) gives -1, (row, null) gives 1, and two nulls give 0.
        /// </summary>
        public override int CompareItems(EntityDefinition t1, EntityDefinition t2)
        {
            if (t1 != null)
            {
                if (t2 != null)
                {
                    int k1 = u(t1.r(), t2.r());
                    if (k1 != 0)
                    {
                        return k1;
                    }
                    k1 = u(t1.y(), t2.y());
                    if (k1 != 0)
                    {
                        return k1;
                    }
                    return u(t1.F(), t2.F());

                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (t2 != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// The key is the same value GetFieldValue returns for TableName.
        /// </summary>
        protected internal override string GetKey(EntityDefinition t)
        {
            return t.F();
        }

        /// <summary>
        /// Property names are compared with tw; an unrecognised property falls back to the table
        /// name instead of failing.
        /// </summary>
        protected internal override string GetFieldValue(EntityDefinition t, string property)
        {
            if (KeywordValidator.tw("CatalogName", property))
            {
                return t.r();
            }
            else if (KeywordValidator.tw("SchemaName", property))
            {
                return t.y();
            }
            else if (KeywordValidator.tw("TableName", property))
            {
                return t.F();
            }
            else if (KeywordValidator.tw("InternalTableName", property))
            {
                return t.Rn("InternalTableName");
            }
            else if (KeywordValidator.tw("TableType", property))
            {
                return t.u();
            }
            return t.F();
        }
        /// <summary>
        /// For i == 1001 the result is just the negation of L(). For a property equal to
        /// "TableName" (an exact ordinal comparison, unlike GetFieldValue), a non-empty
        /// InternalTableName is tried first. For example, a row with table name a and internal name
        /// b matches a search for b through the internal name, and otherwise falls through to the
        /// normal test.
        /// </summary>
        protected internal override bool IsMatch(EntityDefinition t, int i, string flag, string property)
        {
            if (i == 1001)
            {
                return !t.L();
            }

            if (property != null && property.Equals("TableName"))
            {
                string internalTableName = t.Rn("InternalTableName");
                if (internalTableName != null && internalTableName.Length > 0)
                {
                    if (base.IsMatch(t, i, flag, "InternalTableName"))
                    {
                        return true;
                    }
                }
            }
            return base.IsMatch(t, i, flag, property);
        }

        /// <summary>
        /// Both error helpers throw ComparisonException with the "SqlException" code and the
        /// offending index or name in the message.
        /// </summary>
        protected internal override void ThrowInvalidIndex(int index)
        {
            throw new ComparisonException("SqlException", ErrorFactory.u("Invalid table index [{0}].", index));
        }

        protected internal override void ThrowInvalidName(string name)
        {
            throw new ComparisonException("SqlException", ErrorFactory.u("Invalid table name '{0}'", name));
        }
    }
}
