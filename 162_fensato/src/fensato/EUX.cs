/*
 * Reads keyspace metadata through CQL from the system.schema_columnfamilies and
 * system.schema_columns tables. xt lists table names, and yv builds the column list for one table
 * in two stages. First, ReadKeyColumns turns the key alias, key validator, column alias and
 * comparator fields into key columns; then the columns query adds the remaining rows, with
 * ordinals continuing after the keys. Each type name passes through EUN.V and EIJ to get a data
 * type, and the type mapper fills in size, precision and scale. The other listings return empty
 * arrays.
 */
using evdefen.tds;
using System;

namespace fensato
{
    internal sealed class EUX : EUN
    {
        public EUX(EUW connection, string catalog, string keyspace) : base(connection, catalog, keyspace)
        {
        }
        public override OWC[] xt()
        {
            VJf tables = new VJf();
            // Quote doubles single quotes so the keyspace can sit inside the quoted CQL literal.
            string query = PP.MP(EUX.TablesQuery, new string[]
            {
                EUX.Quote(this.h)
            });
            ETK reader = new ETK(this.dgr, query, false);
            while (reader.JA())
            {
                string name = reader.yx(0).ToString();
                // Each row becomes a TABLE entry in catalog Y and keyspace h; the other OWC fields
                // are left null or false.
                OWC table = new OWC(this.Y, this.h, name, "TABLE", null, null, false, null);
                tables.c(table);
            }
            OWC[] result = tables.D();
            return result;
        }

        public override OWC[] xW()
        {
            OWC[] result = new OWC[0];
            return result;
        }

        /// <summary>
        /// 通过CQL读取某个列簇的详细信息
        /// </summary>
        public override Vzb[] yv(string table)
        {
            AV columns = new AV();
            // Key columns are read first, starting at ordinal 0, so they lead the result and set
            // where the other ordinals begin.
            Vzb[] keyColumns = this.ReadKeyColumns(table, 0);
            // Unless the connection's x setting is on, the table name passes through PP.sh before
            // the query and before the family comparison below; ReadKeyColumns does the same on
            // its own copy.
            if (!dgr.c().x)
            {
                table = PP.sh(table);
            }
            for (int index = 0; index < keyColumns.Length; index++)
            {
                columns.c(keyColumns[index]);
            }
            string keyspace = this.h;
            string query = PP.MP(EUX.ColumnsQuery, new string[]
            {
                EUX.Quote(keyspace),
                EUX.Quote(table)
            });
            EUS reader;
            // A preset reader in dgs replaces the query, and ReadKeyColumns reads from the same
            // dgs.
            if (this.dgs != null)
            {
                reader = this.dgs;
            }
            else
            {
                reader = new ETK(this.dgr, query, false);
            }
            // Ordinals for the remaining columns start at columns.K() and go up by one for each
            // added column.
            int ordinal = columns.K();
            while (reader.xu())
            {
                string family = reader.yx(3).ToString();
                // Rows for another column family are skipped, as are rows with an empty name and
                // rows whose validator is 'empty'; skipped rows use no ordinal.
                if (!PP.xc(table, family))
                {
                    continue;
                }
                string name = PP.xV((string)reader.yx(0), "");
                if (PP.sz(name))
                {
                    continue;
                }
                string kind = reader.yx(1)?.ToString();
                bool isKey = false;
                bool isClustering = false;
                // Column 1 of the row holds the kind. partition_key marks a key column and
                // clustering marks a column that is both key and clustering; anything else,
                // including null, is a regular column.
                if (EUN.U.Equals(kind))
                {
                    isKey = true;
                }
                else
                {
                    if (EUN.B.Equals(kind))
                    {
                        isClustering = true;
                        isKey = true;
                    }
                }
                string validator = reader.yx(2).ToString();
                if (PP.xc("empty", validator))
                {
                    continue;
                }
                int cqlType = EUN.V(validator);
                string systemType = EIJ.w(cqlType);
                int dataType = EIJ.P(cqlType);
                // With the connection's dge setting on, varint (code 14) is exposed as data type
                // 16 instead of what EIJ.P gives.
                if (cqlType == 14 && dgr.c().dge)
                {
                    dataType = 16;
                }
                // Key columns are reported as not nullable and all others as nullable.
                bool nullable = !isKey;
                bool readOnly = false;
                VTE typeInfo;
                int precision, scale;
                // Data type 16 passes the connection's dfz as the mapper's second argument; every
                // other type passes -1 for all three.
                if (dataType == 16)
                {
                    typeInfo = this.dgt.Q(dataType, dgr.c().dfz, -1, -1);
                    precision = typeInfo.J;
                    scale = typeInfo.B;
                }
                else
                {
                    typeInfo = this.dgt.Q(dataType, -1, -1, -1);
                    precision = typeInfo.J;
                    scale = typeInfo.B;
                }
                int columnSize = typeInfo.x;
                // For data type 7 the mapper's values are replaced by connection settings: dga for
                // both precision and size, and L for scale.
                if (dataType == 7)
                {
                    precision = dgr.c().dga;
                    columnSize = dgr.c().dga;
                    scale = dgr.c().L;
                }

                EEV properties = new EEV();
                if (isClustering)
                {
                    properties.f(EUN.i, EUN.i);
                }

                // The derived system type name and the raw validator text are both kept as column
                // properties.
                properties.f("SystemDataType", systemType);
                properties.f(EUN.e, validator);
                Vzb column = new Vzb(ordinal++, Y, this.h, table, table, name, name, dataType, columnSize, precision, scale, false, false, false, nullable, readOnly, isKey, false, null, null, properties);
                columns.c(column);
            }

            // The reader is closed with JB once its rows are read, whether it came from dgs or
            // from the query.
            reader.JB();
            Vzb[] result = columns.L();
            return result;
        }

        public override UserType[] xN()
        {
            UserType[] result = new UserType[0];
            return result;
        }
        public override ColumnDefinition[] yC(string table)
        {
            ColumnDefinition[] result = new ColumnDefinition[0];
            return result;
        }
        public override string[] xJ()
        {
            string[] result = new string[0];
            return result;
        }

        #region 私有方法

        private static readonly string ColumnsQuery = "SELECT column_name, index_name, validator, columnfamily_name FROM system.schema_columns WHERE keyspace_name='{0}' AND columnfamily_name = '{1}'";
        private static readonly string TablesQuery = "SELECT columnfamily_name FROM system.schema_columnfamilies WHERE keyspace_name='{0}'";
        private static readonly string TableKeysQuery = "SELECT key_aliases, key_validator, column_aliases, comparator FROM system.schema_columnfamilies WHERE keyspace_name='{0}' AND columnfamily_name = '{1}'";

        /// <summary>
        /// For example O'Brien becomes O''Brien; null stays null.
        /// </summary>
        private static string Quote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private Vzb[] ReadKeyColumns(string table, int firstOrdinal)
        {
            if (!dgr.c().x)
            {
                table = PP.sh(table);
            }

            string keyspace = this.h;
            string query = PP.MP(EUX.TableKeysQuery, new string[]
            {
                EUX.Quote(keyspace),
                EUX.Quote(table)
            });
            EUS reader;
            if (this.dgs != null)
            {
                reader = this.dgs;
            }
            else
            {
                reader = new ETK(this.dgr, query, false);
            }

            AV columns = new AV();
            int ordinal = firstOrdinal;

            // Each row pairs key names with key types by position, so the i-th alias takes the
            // i-th component of key_validator.
            while (reader.xu())
            {
                bool isPartitionKey = true;
                string keyAliases = (string)reader.yx(0);
                keyAliases = TrimList(keyAliases);
                // Names are split on the quote, comma, quote separator that TrimList leaves, so
                // ["id","region"] becomes id and region.
                string[] keyNames = PP.Ms(keyAliases, "\",\"");
                string keyValidator = (string)reader.yx(1);
                string[] keyTypes = SplitComposite(keyValidator);

                for (int index = 0; index < keyNames.Length; index++)
                {
                    columns.c(CreateColumn(this.dgr, ordinal++, keyTypes[index], this.Y, this.h, table, keyNames[index], isPartitionKey, this.dgt));
                }

                // Columns taken from column_aliases are created with isKey false.
                isPartitionKey = false;
                string columnAliases = (string)reader.yx(2);
                columnAliases = TrimList(columnAliases);
                string[] clusteringNames = null;
                // An empty or [] alias list yields no clustering columns.
                if (PP.sz(columnAliases))
                {
                    clusteringNames = new string[0];
                }
                else
                {
                    clusteringNames = PP.Ms(columnAliases, "\",\"");
                }

                string comparator = (string)reader.yx(3);
                string[] comparatorTypes = SplitComposite(comparator);
                // The last component of a composite comparator is dropped, and the rest give the
                // clustering types in order. For example, CompositeType(Int32Type,UTF8Type) yields
                // one clustering type, Int32Type. A single-type comparator yields that type.
                string[] clusteringTypes = new string[PP.n(comparator, "org.apache.cassandra.db.marshal.CompositeType(", true) ? comparatorTypes.Length - 1 : comparatorTypes.Length];
                for (int index = 0; index < clusteringTypes.Length; index++)
                {
                    clusteringTypes[index] = comparatorTypes[index];
                }

                for (int index = 0; index < clusteringNames.Length; index++)
                {
                    columns.c(CreateColumn(this.dgr, ordinal++, clusteringTypes[index], this.Y, this.h, table, clusteringNames[index], isPartitionKey, this.dgt));
                }
            }

            reader.JB();
            Vzb[] result = columns.L();
            return result;
        }

        /// <summary>
        /// An empty value or [] becomes the empty string. Otherwise a value wrapped in [" and "]
        /// loses those two characters at each end, and anything else is returned unchanged.
        /// </summary>
        private static string TrimList(string text)
        {
            string result;
            if (PP.sz(text) || PP.xc(text, "[]"))
            {
                result = "";
            }
            else
            {
                if (text.StartsWith("[\"") && text.EndsWith("\"]"))
                {
                    text = EEK.w(text, 2, text.Length - 2);
                }

                result = text;
            }

            return result;
        }

        /// <summary>
        /// Returns the comma-separated contents between the first "(" and the last ")" of a
        /// CompositeType. Any other validator becomes a single-element array.
        /// </summary>
        private static string[] SplitComposite(string validator)
        {
            string[] result;
            if (PP.n(validator, "org.apache.cassandra.db.marshal.CompositeType(", true))
            {
                // For example org.apache.cassandra.db.marshal.CompositeType(Int32Type,UTF8Type)
                // yields Int32Type and UTF8Type.
                validator = EEK.w(validator, validator.IndexOf("(") + 1, validator.LastIndexOf(")"));
                result = PP.Ms(validator, ",");
            }
            else
            {
                result = new string[1] { validator };
            }

            return result;
        }

        /// <summary>
        /// Builds a column that is never nullable, using the same type derivation as yv. One
        /// difference: data type 16 passes dfz as both the second and the fourth mapper argument.
        /// Properties go in as a flat list of alternating names and values.
        /// </summary>
        private static Vzb CreateColumn(EUW connection, int ordinal, string validator, string catalog, string keyspace, string table, string name, bool isKey, Cy typeMapper)
        {
            int cqlType = EUN.V(validator);
            string systemType = EIJ.w(cqlType);
            int dataType = EIJ.P(cqlType);
            if (cqlType == 14 && connection.c().dge)
            {
                dataType = 16;
            }

            bool nullable = false;
            VTE typeInfo;
            int columnSize, precision, scale;
            if (dataType == 16)
            {
                typeInfo = typeMapper.Q(dataType, connection.c().dfz, -1, connection.c().dfz);
                columnSize = typeInfo.x;
                precision = typeInfo.J;
                scale = typeInfo.B;
            }
            else
            {
                typeInfo = typeMapper.Q(dataType, -1, -1, -1);
                columnSize = typeInfo.x;
                precision = typeInfo.J;
                scale = typeInfo.B;
            }

            if (dataType == 7)
            {
                precision = connection.c().dga;
                columnSize = connection.c().dga;
                scale = connection.c().L;
            }

            VJI<string> properties = new VJI<string>();
            properties.Add("SystemDataType");
            properties.Add(systemType);
            properties.Add(EUN.e);
            properties.Add(validator);
            Vzb column = new Vzb(ordinal, catalog, keyspace, table, name, dataType, 0, columnSize, precision, scale, false, false, false, nullable, true, isKey, false, null, null, properties);
            return column;
        }

        #endregion
    }
}
