/*
 * Reads table and column metadata for the COF schema contract from system.schema_columnfamilies
 * and system.schema_columns. Ns returns each columnfamily_name as a TABLE. yy first takes the key
 * columns that GetKeyColumns builds: partition keys from key_aliases and key_validator, clustering
 * keys from column_aliases and comparator. It then adds the other columns listed in schema_columns
 * for that table. Both column queries read from this.G instead of a new Cqi when G is set. Views,
 * functions, parameters, user types, column definitions and the table-name list come back empty.
 */
namespace rcp240Y
{
	using System;

	internal sealed class COV : COF
	{
	    private static readonly string ColumnsQuery = "SELECT column_name, index_name, validator, columnfamily_name FROM system.schema_columns WHERE keyspace_name='{0}' AND columnfamily_name = '{1}'";
        private static readonly string TablesQuery = "SELECT columnfamily_name FROM system.schema_columnfamilies WHERE keyspace_name='{0}'";
		private static readonly string KeysQuery = "SELECT key_aliases, key_validator, column_aliases, comparator FROM system.schema_columnfamilies WHERE keyspace_name='{0}' AND columnfamily_name = '{1}'";

	    public COV(CXb connection, string catalog, string keyspace) : base(connection, catalog, keyspace)
		{
		}

	    public override GFK[] Ns()
	    {
	        KJR tables = new KJR();
	        string query = TablesQuery;
	        string sql = HG.uz(query, new string[]
			{
				COH.EscapeLiteral(dfn)
			});
	        Cqi reader = new Cqi(U, sql, false);
	        checked
	        {
	            while (reader.lN())
	            {
	                string name = reader.yi(0).ToString();
	                GFK table = new GFK(this.E, dfn, name, "TABLE", null, null, false, null);
	                tables.L(table);
	            }
	        }
	        GFK[] result = tables.E();
	        return result;
	    }

	    public override GFK[] NZ()
		{
			GFK[] views = new GFK[]{};
			return views;
		}

	    public override GGw[] yy(string table)
	    {
	        ya columns = new ya();
	        GGw[] keyColumns = GetKeyColumns(table, 0);
	        GGw[] array = keyColumns;
	        checked
	        {
	            for (int i = 0; i < array.Length; i++)
	            {
	                GGw keyColumn = array[i];
	                columns.L(keyColumn);
	            }
	            // GetKeyColumns applies the same HG.UD step, so both queries and the HG.FG row
	            // check see the table name in the same form.
	            if (!U.a().P)
	            {
	                table = HG.UD(table);
	            }
	            string keyspace = dfn;
	            string sql = HG.uz(ColumnsQuery, new string[]
                {
				    COH.EscapeLiteral(keyspace),
				    COH.EscapeLiteral(table),
				    null
                });
	            CXX reader;
	            if (this.G != null)
	            {
	                reader = this.G;
	            }
	            else
	            {
	                reader = new Cqi(U, sql, false);
	            }
	            // Numbering of the regular columns continues from columns.X(), read after the key
	            // columns were added; the key columns themselves were numbered from 0.
	            int index = columns.X();
	            while (reader.NJ())
	            {
	                string rowTable = reader.yi(3).ToString();
	                // Only rows whose columnfamily_name passes HG.FG against the requested table
	                // are used.
	                if (HG.FG(table, rowTable))
	                {
	                    string columnName = HG.Fs((string)reader.yi(0), "");
	                    if (!HG.WU(columnName))
	                    {
	                        string indexName = reader.yi(1) != null ? reader.yi(1).ToString() : null;
	                        bool isKey = false;
	                        bool isClustering = false;
	                        // index_name is compared with COF.dfl and COF.dfm. The first marks a
	                        // key column; the second marks a clustering column that is also a key.
	                        // Key columns are never nullable.
	                        if (COF.dfl.Equals(indexName))
	                        {
	                            isKey = true;
	                        }
	                        else if (COF.dfm.Equals(indexName))
	                        {
	                            isClustering = true;
	                            isKey = true;
	                        }
	                        string validator = reader.yi(2).ToString();
	                        // A row whose validator is "empty" under HG.FG produces no column and
	                        // takes no index number.
	                        if (!HG.FG("empty", validator))
	                        {
	                            int cqlType = COF.T(validator);
	                            string systemType = COq.L(cqlType);
	                            int dataType = COq.I(cqlType);
	                            // With U.a().dev set, CQL type code 14 is reported as data type
	                            // 16, whose size argument then comes from U.a().dep. Data type 7
	                            // takes precision and size from deq and scale from der instead of
	                            // the values from this.x.F.
	                            if (cqlType == 14 && U.a().dev)
	                            {
	                                dataType = 16;
	                            }
	                            bool nullable = (isKey != true);
	                            Ksi typeSize = this.x.F(dataType, (dataType != 16) ? -1 : U.a().dep, -1, -1);
	                            int size = typeSize.n;
	                            int precision = typeSize.byy;
	                            int scale = typeSize.L;
	                            if (dataType == 7)
	                            {
	                                precision = U.a().deq;
	                                size = U.a().deq;
	                                scale = U.a().der;
	                            }
	                            // The clustering flag is stored as a COF.m property with itself as
	                            // value. Every column also carries its SystemDataType name and the
	                            // raw validator under COF.v.
	                            Cba properties = new Cba();
	                            if (isClustering)
	                            {
	                                properties.d(COF.m, COF.m);
	                            }
	                            properties.d("SystemDataType", systemType);
	                            properties.d(COF.v, validator);
                                GGw column = new GGw(index++, E, dfn, table, table, columnName, columnName, dataType, size, precision, scale,
	                                false, false, false, nullable, false, isKey, false, null, null, properties);
	                            columns.L(column);
	                        }
	                    }
	                }
	            }
	            reader.lt();
	            GGw[] result = columns.S();
	            return result;
	        }
	    }

	    public override GCy[] tx()
		{
			GCy[] functions = new GCy[]{};
			return functions;
		}

	    public override GCu[] yN(string function)
	    {
	        GCu[] parameters = new GCu[]{};
	        return parameters;
	    }

	    public override UserType[] tD()
		{
			UserType[] types = new UserType[]{};
			return types;
		}

	    public override ColumnDefinition[] yt(string table)
	    {
	        ColumnDefinition[] columns = new ColumnDefinition[]{};
	        return columns;
	    }

	    public override string[] tp()
		{
			string[] tables = new string[]{};
			return tables;
		}

	    /// <summary>
	    /// Builds key columns from each schema_columnfamilies row, numbering them all in one run
	    /// from startIndex. Partition keys come from key_aliases with types from key_validator;
	    /// clustering keys then come from column_aliases with types from comparator. Names and
	    /// types are paired by position, so each type list must hold at least as many entries as
	    /// its name list. For example, two key aliases with a two-component CompositeType validator
	    /// give two partition keys, each taking the component at its own position.
	    /// </summary>
	    private GGw[] GetKeyColumns(string table, int startIndex)
        {
            if (!U.a().P)
            {
                table = HG.UD(table);
            }
            string keyspace = dfn;
            string sql = HG.uz(KeysQuery, new string[]
            {
                COH.EscapeLiteral(keyspace),
                COH.EscapeLiteral(table)
            });
            CXX reader;
            if (this.G != null)
            {
                reader = this.G;
            }
            else
            {
                reader = new Cqi(U, sql, false);
            }
            ya columns = new ya();
            checked
            {
                int index = startIndex;
                while (reader.NJ())
                {
                    bool isPartitionKey = true;
                    string keyAliases = (string)reader.yi(0);
                    keyAliases = StripBrackets(keyAliases);
                    // After StripBrackets, ["id","ts"] is id","ts, which is passed to HG.um with
                    // the "," separator including its surrounding quotes.
                    string[] keyNames = HG.um(keyAliases, "\",\"");
                    string keyValidator = (string)reader.yi(1);
                    string[] keyTypes = SplitCompositeType(keyValidator);
                    int s = 0;
                    while (s < keyNames.Length)
                    {
                        columns.L(CreateKeyColumn(this.U, index++, keyTypes[s], E, dfn, table, keyNames[s], isPartitionKey, this.x));
                        s++;
                    }
                    isPartitionKey = false;
                    string columnAliases = (string)reader.yi(2);
                    columnAliases = StripBrackets(columnAliases);
                    string[] clusteringNames = null;
                    // StripBrackets returns "" for a missing or [] value; when HG.WU holds for the
                    // result, no clustering names are read.
                    if (HG.WU(columnAliases))
                    {
                        clusteringNames = new string[0];
                    }
                    else
                    {
                        clusteringNames = HG.um(columnAliases, "\",\"");
                    }
                    string comparator = (string)reader.yi(3);
                    string[] comparatorTypes = SplitCompositeType(comparator);
                    // A composite comparator's last component describes the regular column names,
                    // not a clustering key, so it is dropped; e.g. CompositeType(Int32Type,UTF8Type)
                    // leaves only Int32Type.
                    string[] clusteringTypes = new string[HG.OR(comparator, "org.apache.cassandra.db.marshal.CompositeType(", true) ? comparatorTypes.Length - 1 : comparatorTypes.Length];
                    for (s = 0; s < clusteringTypes.Length; s++)
                    {
                        clusteringTypes[s] = comparatorTypes[s];
                    }
                    for (s = 0; s < clusteringNames.Length; s++)
                    {
                        columns.L(CreateKeyColumn(this.U, index++, clusteringTypes[s], E, dfn, table, clusteringNames[s], isPartitionKey, this.x));
                    }
                }
                reader.lt();
                GGw[] result = columns.S();
                return result;
            }
        }

	    /// <summary>
	    /// Returns "" for a value that HG.WU flags or that is exactly []. A value that both starts
	    /// with [" and ends with "] loses them, e.g. ["a","b"] becomes a","b. Any other value is
	    /// returned unchanged.
	    /// </summary>
	    private static string StripBrackets(string value)
	    {
	        string text;
	        if (!HG.WU(value) && !HG.FG(value, "[]"))
	        {
                if (value.StartsWith("[\"") && value.EndsWith("\"]"))
                {
                    value = Cbm.M(value, 2, value.Length - 2);
                }
	            text = value;
	        }
	        else
	        {
	            text = "";
	        }
	        return text;
	    }

	    /// <summary>
	    /// Splits a CompositeType validator's component list on ","; any other validator becomes a
	    /// one-element array, so a single key type lines up with a single key name.
	    /// </summary>
	    private static string[] SplitCompositeType(string validator)
	    {
	        string[] parts;
	        checked
	        {
	            string[] result;
	            if (HG.OR(validator, "org.apache.cassandra.db.marshal.CompositeType(", true))
	            {
	                // The substring runs to the last ")", so a component type with its own
	                // parentheses is kept whole.
	                validator = Cbm.M(validator, validator.IndexOf("(") + 1, validator.LastIndexOf(")"));
	                parts = HG.um(validator, ",");
	                result = parts;
	            }
	            else
	            {
	                result = new string[]
	                {
				        validator
	                };
	            }
	            return result;
	        }
	    }

	    /// <summary>
	    /// Key columns are never nullable. For data type 16, connection.a().dep is passed as both
	    /// the second and fourth arguments of typeInfo.F, whereas the regular columns in yy pass -1
	    /// as the fourth. The properties are a flat name, value, name, value list: SystemDataType
	    /// and its name, then COF.v and the validator.
	    /// </summary>
	    private static GGw CreateKeyColumn(CXb connection, int index, string validator, string catalog, string keyspace, string table, string column, bool isPartitionKey, Xd typeInfo)
	    {
	        int cqlType = COF.T(validator);
	        string systemType = COq.L(cqlType);
	        int dataType = COq.I(cqlType);
	        if (cqlType == 14 && connection.a().dev)
	        {
	            dataType = 16;
	        }
	        bool nullable = false;
	        Ksi typeSize = typeInfo.F(dataType, (dataType != 16) ? -1 : connection.a().dep, -1, (dataType != 16) ? -1 : connection.a().dep);
	        int size = typeSize.n;
	        int precision = typeSize.byy;
	        int scale = typeSize.L;
	        if (dataType == 7)
	        {
	            precision = connection.a().deq;
	            size = connection.a().deq;
	            scale = connection.a().der;
	        }
	        KJV<string> properties = new KJV<string>();
	        properties.Add("SystemDataType");
	        properties.Add(systemType);
	        properties.Add(COF.v);
	        properties.Add(validator);
	        GGw result = new GGw(index, catalog, keyspace, table, column, dataType, 0, size, precision, scale, false, false, false, nullable, true, isPartitionKey, false, null, null,
				properties);
	        return result;
	    }
	}
}
