/*
 * Runs statements against in-memory tables that are kept by lower-cased name. Build checks the
 * statement's parts in a fixed order. A query filters a table's rows and pairs them with its
 * column list to build a ScriptDataReader; the column list comes from the stored entry or, failing
 * that, from the connection's column schema. Insert, create and drop change the table map and
 * return a NonQueryResult. Inserting into an unknown table creates that table with no columns. Map
 * changes and table reads take a static lock that every loader instance shares.
 */
using System;

using evdefen.wpi;

namespace cos160P
{
    class MetadataLoader
    {
        CacheConnection connection;

        /// <summary>
        /// Keys are lower-cased table names; each entry holds that table's columns and its inserted
        /// rows.
        /// </summary>
        private EntityMap<string, CacheEntry2> tables = new EntityMap<string, CacheEntry2>();
        /// <summary>
        /// Because the lock is static, all loader instances share it, even though each instance has
        /// its own map.
        /// </summary>
        private static object syncRoot = new object();
		
        public MetadataLoader(CacheConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Executes the statement against the temporary tables and returns a reader.
        /// </summary>
        public DataReaderBase Build(DatabaseInfo st, RowList<BoundParameter> parameters)
        {
            // Only an insert changes this, setting it to 1; create and drop leave it at 0.
            int count = 0;
            DataReaderBase reader;
            
            // A query part takes precedence, then insert, then create, then drop. If none is set,
            // nothing runs and a non-query result is still returned.
            if (st.f() != null)
            {
                // Filled by SelectRows with the lower-cased table name mapped to its column list,
                // and then handed to the reader.
                EntityMap<string, RowList<HOT>> table_cache = new EntityMap<string, RowList<HOT>>();
                RowList<HOT> objOs = SelectRows(st.f(), parameters, table_cache);
                reader = CreateReader(st, table_cache, objOs);
            }
            else
            {
                if (st.R() != null)
                    count = InsertRow(st.R(), parameters);
                else if (st.e() != null)
                    CreateTable(st.e());
                else if (st.c() != null)
                    DropTable(st.c());

                reader = CreateNonQueryResult(count);
            }
			
            return reader;
        }
		
        public void ClearCache()
        {
            // Swaps in a new empty map, which discards every table's columns and rows.
            tables = new EntityMap<string, CacheEntry2>();
        }
		
        private void CreateTable(CreateTableSpec ctStmt)
        {
            // Lower-casing makes the name lookup case-insensitive, while the error message keeps
            // the name as it was written.
            string name = ctStmt.l.ToLower();

            // An existing table is kept when the statement allows it; otherwise creating it
            // again throws.
            if (tables.ContainsKey(name))
            {
                if (ctStmt.I == false)
                    throw ErrorFactory2.u("ExecuteException", "The table [{0}] already exists.", new object[] { ctStmt.l });
                return;
            }

            // Column rows are numbered from zero in declaration order; for example, columns a, b,
            // c get orders 0, 1, 2.
            RowList<HOT> cols = new RowList<HOT>();
            int order = 0;
			
            foreach (ColumnDef2 ct in ctStmt.R)
            {
                HOT obj = SchemaHelper.BuildColumnRow(null, null, ctStmt.l, ct.c, ct.n, order++, ct.W(), ct.bdk, false, ct.l ? "true" : "false", "", "", null, false, "false", false);
                cols.Add(obj);
            }

            lock (syncRoot)
            {
                // A created table starts with its declared columns and no rows.
                tables.W(name, new CacheEntry2(cols, new RowList<HOT>()));
            }
        }
		
        private void DropTable(DropTableSpec frpTable)
        {
            string table = frpTable.l.ToLower();
			
            // Dropping a table that is not in the map does nothing.
            if (tables.ContainsKey(table))
            {
                lock (syncRoot)
                {
                    tables.A(table);
                }
            }
        }
		
        private RowList<HOT> SelectRows(ExternalTable from, RowList<BoundParameter> parameters, EntityMap<string, RowList<HOT>> table_cache)
        {
            string tableName = from.l;
            RowList<HOT> rows = new RowList<HOT>();
			
            RowList<HOT> objOs = null;

            // The copies are taken under the lock, so the filtering below works on private lists
            // while other threads may add rows.
            lock (syncRoot)
            {
                CacheEntry2 table = GetTable(tableName, false);
				
                if (table != null)
                {
                    rows = table.GetPending();
                    objOs = table.GetSnapshot();
                }
            }
			
            rows = FilterRows(rows, from.Y, parameters);

            // Column lists are null for a table the map does not know and for one created
            // implicitly by an insert; in both cases the connection supplies them.
            if (objOs == null)
                objOs = LoadColumns(tableName);

            lock (syncRoot)
            {
                table_cache.W(tableName.ToLower(), objOs);
            }

            return rows;
        }
		
        private int InsertRow(CommandSpec ast, RowList<BoundParameter> parameters)
        {
            string table = ast.l;
            // Each insert builds one new row. A column's value comes either from a bound parameter
            // or from a literal.
            HOT obj = TempRowFactory.CreateRow();

            foreach (ColumnDef tp in ast.bcz)
            {
                string value = null;

                if (tp.p.t())
                {
                    // A parameter's value is turned into text by string concatenation; a null
                    // value stays null.
                    BoundParameter p = parameters == null ? null : ParameterResolver.M(parameters, tp.p.x);
                    
                    if (p == null)
                        throw ErrorFactory2.u("", "Parameter {0} was not found in the parameter collection.", new object[] { tp.p.x });

                    value = p.awt == null ? null : "" + p.awt;
                }
                else
                {
                    // A constant of kind ConstantKind.I gives no value; any other constant uses
                    // its text.
                    value = tp.p.bdu == ConstantKind.I ? null : tp.p.x;
                }
				
                // A column is set only when its value is non-null and is not the text NULL in any
                // letter case. For example, 'null' leaves the column unset on the row.
                if (value != null && (value == null || !value.ToUpper().Equals("NULL")))
                {
                    string key = StringUtil.He(tp.c, true);
					
                    obj.SetAttr(key, value);
                }
            }
			
            lock (syncRoot)
            {
                // Because forceCreate is true, the first insert into an unknown table creates an
                // entry with null columns and then adds the row.
                CacheEntry2 objD = GetTable(table, true);

                objD.AddRow(obj);
            }

            return 1;
        }
		
        /// <summary>
        /// Returns null for an unknown table unless forceCreate is set. Both callers hold syncRoot
        /// around this call, because it can add to the map.
        /// </summary>
        private CacheEntry2 GetTable(string table, bool forceCreate)
        {
            CacheEntry2 objTable = null;
            string name = table.ToLower();

            if (tables.ContainsKey(name))
            {
                objTable = tables.N(name);
            }
            else
            {
                if (!forceCreate)
                    return null;
                else
                {
                    objTable = new CacheEntry2(null, new RowList<HOT>());
                    tables.W(name, objTable);
                }
            }

            return objTable;
        }
		
        private RowList<HOT> LoadColumns(string tableName)
        {
            // Used for tables this loader holds no column list for.
            RowList<HOT> rows = connection.GetColumnSchemaMode(tableName, 0);
			
            return rows;
        }
		
        private DataReaderBase CreateReader(DatabaseInfo st, EntityMap<string, RowList<HOT>> cache, RowList<HOT> rows)
        {
            DataReaderBase reader = new ScriptDataReader(rows, cache, st.bds, connection);

            return reader;
        }
		
        private DataReaderBase CreateNonQueryResult(int count)
        {
            DataReaderBase reader = new NonQueryResult();

            return reader;
        }
		
        private RowList<HOT> FilterRows(RowList<HOT> rows, FilterExpression expr, RowList<BoundParameter> parameters)
        {
            RowList<HOT> newRows = new RowList<HOT>();
            
            // Matching rows keep their original order.
            foreach (HOT row in rows)
            {
                if (Matches(row, expr, parameters))
                    newRows.Add(row);
            }

            return newRows;
        }
		
        private bool Matches(HOT row, FilterExpression expr, RowList<BoundParameter> parameters)
        {
            // Fd.W joins the two sub-conditions with AND and Fd.S joins them with OR. The right
            // side is evaluated only when the left side does not already decide the result.
            if (expr is CompositeCondition)
            {
                if (((CompositeCondition)expr).p == Fd.W)
                    return (Matches(row, ((CompositeCondition)expr).q, parameters) && Matches(row, ((CompositeCondition)expr).P, parameters));

                if (((CompositeCondition)expr).p == Fd.S)
                    return (Matches(row, ((CompositeCondition)expr).q, parameters) || Matches(row, ((CompositeCondition)expr).P, parameters));
            }
            else if (expr is ComparisonFilter)
            {
                ComparisonFilter pex = (ComparisonFilter)expr;

                // Only a plain comparison is handled; an expression with bdl or S set is rejected.
                if (pex.bdl != null || pex.S != null)
                {
                    throw ErrorFactory2.u("", "This query expression is not supported.", new object[0]);
                }

                string val = null;

                if (pex.bdn.t())
                {
                    BoundParameter p = parameters == null ? null : ParameterResolver.M(parameters, pex.bdn.x);
                    
                    if (p == null)
                        throw ErrorFactory2.u("", "Parameter {0} was not found in the parameter collection.", new object[] { pex.bdn.x });

                    val = p.awt == null ? null : "" + p.awt;
                }
                else
                {
                    val = pex.bdn.x;
                }

                string key = StringUtil.He(pex.bdm.x, true);
                string val2 = null;

                // A row that lacks the attribute makes GetAttr throw, and that is treated as a
                // null column value.
                try
                {
                    val2 = row.GetAttr(key);
                }
                catch (MelmeTroException)
                {
                }

                // A null operand matches only rows whose column is unset; any other operand is
                // compared with TextUtil.e.
                if (val == null)
                {
                    return val2 == null;
                }
                else
                {
                    return TextUtil.e(val, val2);
                }
            }

            // Every other case returns true, so a null filter (no condition) and a composite with
            // any other operator match every row.
            return true;
        }
    }	
}
