/*
 * Builds table-level SQL statements (create, drop, rename, truncate, create index and a
 * hand-written MERGE upsert), wraps the text in a SqlCommandRequest and runs it on the given
 * connection or session. It also provides helpers for matching column names, picking columns by
 * index and rewriting type codes and type names for unsigned columns. Each method that runs SQL
 * follows the same order. It builds the SQL text, calls hQ with the request, passes the result to
 * en, and then in a finally block calls BP on that result and IG on the prepared statement. Only
 * TableExists catches errors from building or running a statement; the other methods let them
 * reach the caller.
 */
using System;

namespace GoogleDrive.Metadata
{
    internal sealed class SqlCommandHelper
    {
        /// <summary>
        /// With ignoreCase true the comparison is left entirely to ConnectionStringUtil.cz; no null
        /// handling is done here.
        /// </summary>
        public static Boolean NamesEqual(String s1, String s2, bool ignoreCase)
        {
            if (!(ignoreCase))
            {
                // The case-sensitive path uses ordinal String.Equals, so two nulls are equal and a
                // null against a non-null is false.
                return (s1 == null ? s2 == null : s1.Equals(s2));
            }
            else return ConnectionStringUtil.cz(s1, s2);
        }

        /// <summary>
        /// Returns the zero-based position of the first column whose name matches, or -1 when none
        /// does; for example, a match on the third column returns 2. A null columns array throws in
        /// the foreach.
        /// </summary>
        public static int FindColumnIndex(ColumnInfo[] columns, String name, bool ignoreCase)
        {
            int i = 0;
            foreach (ColumnInfo column in columns)
            {
                // Sy() is compared when it is non-null and j() is used only as the fallback, so a
                // column whose Sy() differs from j() is not found under its j() value.
                if (column.Sy() != null)
                {
                    if (NamesEqual(name, column.Sy(), ignoreCase)) return i;
                }
                else
                {
                     if (NamesEqual(name, column.j(), ignoreCase)) return i;
                }
                i++;
            }
            return -1;
        }


        /// <summary>
        /// Each column is turned into a ColumnDefinition through ColumnDefinitionBuilder.i, and the
        /// statement is rendered with the Sqlite SqlBuilder through jF. The other statement helpers
        /// use SqlBuilder.T() with x and q instead.
        /// </summary>
        public static void CreateTable(DatabaseContext connection, QualifiedName path, ColumnInfo[] columns, String value, String valueParamName)
        {
            ColumnCollection<ColumnDefinition> listParam = new ColumnCollection<ColumnDefinition>();
            foreach (ColumnInfo column in columns)
            {
                ColumnDefinition param = ColumnDefinitionBuilder.i(column);
                param.u = true;
                // Both conditions must hold for the type name to be replaced. The dhi flag on
                // connection.hQ() must be set, and cG must return true for the column's
                // "isUnsigned" entry and false. If neither condition holds, the name from the
                // builder is kept.
                if (connection.hQ().dhi && ConnectionStringUtil.cG(column.tX("isUnsigned"), false))
                {
                    param.I = MapUnsignedTypeName(param.I);
                }
                listParam.Add(param);
            }
            
            CreateTableStatement stm = new CreateTableStatement((OwnerContext)null);
            stm.tw(path);
            stm.V(value);
            stm.q(valueParamName);
            stm.W(listParam);
            SqlBuilder sqlGen = SqlBuilder.N("Sqlite");

            SqlCommandRequest request = new SqlCommandRequest(QueryData.i(sqlGen.jF(stm)), 1);
            PreparedStatement com = null;
            ConnectionContext dataReader = null;
            try
            {
                com = ((DatabaseConnection)connection).hQ(request);
                dataReader = connection.en(com, new ExecutionOptions(), 0);
            }
            finally
            {
                // Each cleanup call has its own try/catch, so a failure in BP does not stop IG
                // from running. Errors during cleanup are discarded, and an exception from the try
                // block still propagates.
                if (dataReader != null)
                {
                    try
                    {
                        dataReader.BP();
                    }
                    catch (Exception ex2)
                    {
                    }
                }
                if (com != null)
                {
                    try
                    {
                        com.IG();
                    }
                    catch (Exception ex3)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// A table counts as existing only when er returns a non-null, non-empty column array for
        /// the three parts of path.
        /// </summary>
        public static bool TableExists(DatabaseConnection connection, QualifiedName path)
        {
            try
            {
                ColumnInfo[] chs = connection.er(path.m(), path.A(), path.N());
                if (chs != null && chs.Length > 0)
                    return true;
                else return false;
            }
            catch (Exception ex)
            {
                // Any failure in the lookup is reported as "not existing", so it cannot be told
                // apart from a missing table.
                return false;
            }
        }

        public static void DropTable(DatabaseConnection connection, QualifiedName path)
        {
            DropTableStatement stm = new DropTableStatement((OwnerContext)null);
            stm.tw(path);
            SqlBuilder sqlGen = SqlBuilder.T();
            sqlGen.x(stm);

            SqlCommandRequest request = new SqlCommandRequest(QueryData.i(sqlGen.q()), 1);
            PreparedStatement com = null;
            ConnectionContext dataReader = null;
            try
            {
                com = connection.hQ(request);
                dataReader = connection.en(com, new ExecutionOptions(), 0);
            }
            finally
            {
                if (dataReader != null)
                {
                    try
                    {
                        dataReader.BP();
                    }
                    catch (Exception ex2)
                    {
                    }
                }
                if (com != null)
                {
                    try
                    {
                        com.IG();
                    }
                    catch (Exception ex3)
                    {
                    }
                }
            }
        }

        public static void RenameTable(DatabaseSession connection, QualifiedName path, QualifiedName newPath)
        {
            RenameTableStatement sql = new RenameTableStatement((OwnerContext)null);
            // Only newPath.N() is carried into the new-name clause; any other parts of newPath are
            // not used.
            NewNameClause name = new NewNameClause(new QualifiedName(newPath.N()));
            sql.b(name);
            sql.tw(path);

            SqlBuilder sqlGen = SqlBuilder.T();
            sqlGen.x(sql);

            SqlCommandRequest request = new SqlCommandRequest(QueryData.i(sqlGen.q()), 1);
            PreparedStatement com = null;
            ConnectionContext dataReader = null;
            try
            {
                com = connection.hQ(request);
                dataReader = connection.en(com, new ExecutionOptions(), 0);
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.BP();
                }
                if (com != null)
                {
                    com.IG();
                }
            }
        }

        public static void TruncateTable(DatabaseSession connection, QualifiedName path)
        {
            TruncateTableStatement stm = new TruncateTableStatement((OwnerContext)null);
            stm.tw(path);
            SqlBuilder sqlGen = SqlBuilder.T();
            sqlGen.x(stm);

            SqlCommandRequest request = new SqlCommandRequest(QueryData.i(sqlGen.q()), 1);
            PreparedStatement com = null;
            ConnectionContext dataReader = null;
            try
            {
                com = connection.hQ(request);
                dataReader = connection.en(com, new ExecutionOptions(), 0);
            }
            finally
            {
                if (dataReader != null)
                {
                    try
                    {
                        dataReader.BP();
                    }
                    catch (Exception ex2)
                    {
                    }
                }
                if (com != null)
                {
                    try
                    {
                        com.IG();
                    }
                    catch (Exception ex3)
                    {
                    }
                }
            }
        }

        public static void CreateIndex(DatabaseSession connection, QualifiedName path, QualifiedName newPath)
        {
            // The index lists every column that er returns for path, in that order, by its j()
            // name. A null result makes the foreach throw.
            ColumnInfo[] chs = connection.er(path.m(), path.A(), path.N());
            ColumnCollection<BulkParameter> selCol = new ColumnCollection<BulkParameter>();
            foreach (ColumnInfo ch in chs)
            {
                IndexColumn rs = new IndexColumn(ch.j());
                selCol.Add(rs);
            }

            IndexDefinition ds = new IndexDefinition((OwnerContext)null);
            ds.yO(selCol);
            ds.tw(path);

            CreateIndexStatement insertSelect = new CreateIndexStatement((OwnerContext)null);
            insertSelect.tw(newPath);
            insertSelect.yO(selCol);
            // The same column collection is given both to the IndexDefinition on path and to the
            // statement named newPath.
            insertSelect.W((ISqlClause)ds);

            SqlBuilder sqlGen = SqlBuilder.T();
            sqlGen.x(insertSelect);

            SqlCommandRequest request = new SqlCommandRequest(QueryData.i(sqlGen.q()), 1);
            PreparedStatement com = null;
            ConnectionContext dataReader = null;
            try
            {
                com = connection.hQ(request);
                dataReader = connection.en(com, new ExecutionOptions(), 0);
            }
            finally
            {
                if (dataReader != null)
                {
                    try
                    {
                        dataReader.BP();
                    }
                    catch (Exception ex2)
                    {
                    }
                }
                if (com != null)
                {
                    try
                    {
                        com.IG();
                    }
                    catch (Exception ex3)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Writes MERGE text by hand with target pathOld as D and source pathNew as S, instead of
        /// going through a SqlBuilder. Every column in pks goes into the UPDATE SET list, the
        /// INSERT column list and the VALUES list. Only the ON condition depends on PU().
        /// </summary>
        public static void UpsertRows(DatabaseSession connection, QualifiedName pathNew, ColumnInfo[] pks, QualifiedName pathOld)
        {
            String ps = connection.hd(pathNew);
            String sAlias = "S";
            String p = connection.hd(pathOld);
            String dAlias = "D";
            CharBuffer ons = new CharBuffer();
            CharBuffer ons1 = new CharBuffer();
            CharBuffer updates = new CharBuffer();
            CharBuffer insertTable = new CharBuffer();
            CharBuffer insertValue = new CharBuffer();
            foreach (ColumnInfo pk in pks)
            {
                String colName = connection.E(pk.j());
                String pName = colName;
                // Columns with PU() true build the ON condition in ons, and the others build ons1.
                // The ON clause uses ons if any column was added to it, and falls back to ons1
                // otherwise.
                if (pk.PU())
                {
                    if (ons.T() > 0)
                        ons.da(" AND ");
                    ons.da(dAlias).da(".").da(pName);
                    ons.da("=");
                    ons.da(sAlias).da(".").da(colName);
                }
                else
                {
                    if (ons1.T() > 0)
                        ons1.da(" AND ");
                    ons1.da(dAlias).da(".").da(pName);
                    ons1.da("=");
                    ons1.da(sAlias).da(".").da(colName);
                }
                // Separators are added only after something has been written, so the first entry
                // in each list has no leading comma.
                if (updates.T() > 0)
                {
                    updates.da(", ");
                }
                updates.da(dAlias).da(".").da(pName);
                updates.da("=");
                updates.da(sAlias).da(".").da(colName);
                if (insertTable.T() > 0)
                {
                    insertTable.da(", ");
                }
                insertTable.da(pName);
                if (insertValue.T() > 0)
                {
                    insertValue.da(", ");
                }
                insertValue.da(sAlias).da(".").da(colName);
            }
            CharBuffer sql = new CharBuffer();
            // Example: a (PU true) and b (PU false) give ON (D.a=S.a) UPDATE SET D.a=S.a, D.b=S.b
            // INSERT (a, b) VALUES (S.a, S.b). An empty pks gives ON () and empty lists.
            sql.da("MERGE INTO ").da(p).da(" AS ").da(dAlias).da(" USING ")
                .da(" ").da(ps).da(" AS ").da(sAlias).da(" ON (")
                .da(ons.T()>0 ? ons : ons1).da(")")
                .da(" WHEN MATCHED THEN")
                .da(" UPDATE SET ").da(updates)
                .da(" WHEN NOT MATCHED THEN")
                .da(" INSERT (").da(insertTable).da(")")
                .da(" VALUES (").da(insertValue).da(");");

            SqlCommandRequest request = new SqlCommandRequest(QueryData.i(sql.ToString()), 1);
            PreparedStatement com = null;
            ConnectionContext dataReader = null;
            try
            {
                com = connection.hQ(request);
                dataReader = connection.en(com, new ExecutionOptions(), 0);
            }
            finally
            {
                if (dataReader != null)
                {
                    try
                    {
                        dataReader.BP();
                    }
                    catch (Exception ex2)
                    {
                    }
                }
                if (com != null)
                {
                    try
                    {
                        com.IG();
                    }
                    catch (Exception ex3)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns the chs entries at the given indices, in index order, and skips -1 entries. For
        /// example, {2, -1, 0} yields chs[2] then chs[0]. Any other index outside chs throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static ColumnInfo[] SelectColumns(ColumnInfo[] chs, int[] indiceAlternativeInterne)
        {
            ChangeList<ColumnInfo> vec = new ChangeList<ColumnInfo>();
            int i = 0;
            foreach (int o in indiceAlternativeInterne)
            {
                if (indiceAlternativeInterne[i] == -1)
                {
                    i++;
                    continue;
                }
                vec.Add(chs[indiceAlternativeInterne[i]]);
                i++;
            }
            return vec.fy();
        }

        /// <summary>
        /// Shifts 2 to 10, 10 to 11 and 11 to 12, and returns every other code unchanged. For
        /// example, 10 becomes 11.
        /// </summary>
        public static int MapUnsignedTypeCode(int typeCode)
        {
            switch (typeCode)
            {
                case 2:
                    return 10;
                case 10:
                    return 11;
                case 11:
                    return 12;
                default:
                    return typeCode;
            }
        }

        /// <summary>
        /// Resolves typeName to a code through TypeCodeResolver.tv and returns the matching
        /// UNSIGNED name. Any other code returns the input string as given, so a name is not
        /// changed twice.
        /// </summary>
        public static String MapUnsignedTypeName(String typeName)
        {
            switch (TypeCodeResolver.tv(typeName))
            {
                case 2:
                    return "UNSIGNED TINYINT";
                case 10:
                    return "UNSIGNED SMALLINT";
                case 11:
                    return "UNSIGNED INTEGER";
                case 12:
                    return "UNSIGNED BIGINT";
                default:
                    return typeName;
            }
        }
    }
}
