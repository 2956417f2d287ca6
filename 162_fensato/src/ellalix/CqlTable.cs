/*
 * Base type for table descriptors that keeps a table's schema, name and collection kind, plus a
 * factory that looks a table up through the data source and returns either a CollectionTable or a
 * PlainTable. Subclasses supply GetSourceName.
 */
using System;

namespace ellalix
{
    internal abstract class CqlTable
    {
        protected internal string tableName;

        protected internal string schemaName;

        public abstract string GetSourceName();

        /// <summary>
        /// Set only by CollectionTable constructors; PlainTable leaves it at the enum's default
        /// value.
        /// </summary>
        protected internal CollectionKind kind;

        protected internal CqlTable(string schema, string tableName)
        {
            schemaName = schema;
            this.tableName = tableName;
        }

        public string GetTableName()
        {
            return tableName;
        }

        public string GetSchemaName()
        {
            return schemaName;
        }

        public CollectionKind GetKind()
        {
            return kind;
        }

        /// <summary>
        /// Lists every table in the schema, takes the first whose name equals tableName ignoring
        /// case, and throws when none does. The ____INTERNAL_TYPE extended property picks the
        /// collection kind, and any other value yields a PlainTable. A collection table takes its
        /// name from the found table, a plain one from the argument: asking for "orders" when the
        /// table is named "Orders" gives a PlainTable named "orders" but a CollectionTable named
        /// "Orders".
        /// </summary>
        public static CqlTable Create(IDataSource dataSource, string schema, string tableName)
        {
            var tables = new TableInfo[0];


            {
                try
                {
                    tables = dataSource.GetTables(null, schema, null);
                } catch (Exception) {
                    throw;
                }
            }
            TableInfo found = null;
            foreach (TableInfo table in tables)
            {
                if (Utils.EqualsIgnoreCase(table.GetName(), tableName))
                {
                    found = table;
                    break;
                }
            }

            if (found == null) {
              throw new Exception(Messages.Format("The table '{0}' with schema '{1}' doesn't exist.", new object[] { tableName, schema }));
            }

            if ("____RELATIONAL_DATAMODEL_ARRAY".Equals(found.GetExtendedProperty("____INTERNAL_TYPE")))
            {
                return new CollectionTable(found);
            } else if ("____RELATIONAL_DATAMODEL_ARRAY_OF_PRIMITIVE_ARRAY".Equals(found.GetExtendedProperty("____INTERNAL_TYPE"))) {
                return new CollectionTable(found, CollectionKind.ArrayOfPrimitiveArray);
            } else if ("____RELATIONAL_DATAMODEL_MAP".Equals(found.GetExtendedProperty("____INTERNAL_TYPE"))) {
                return new CollectionTable(found, CollectionKind.Map);
            } else if ("____RELATIONAL_DATAMODEL_TUPLE".Equals(found.GetExtendedProperty("____INTERNAL_TYPE"))) {
                return new CollectionTable(found, CollectionKind.Tuple);
            } else {
                return new PlainTable(schema, tableName);
            }
        }
    }
}
