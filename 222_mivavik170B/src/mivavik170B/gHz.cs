/*
 * Builds and runs a SELECT whose columns may include MIN, MAX, SUM, COUNT, COUNT_DISTINCT or AVG
 * formulas, and returns a gDH result set over the reply of one QueryRequest. oB first builds the
 * request through ggw. It then builds a gDY reader over a result path picked by c.bpz and over a
 * flat list of result column names made from the statement's columns. Next it passes the plain
 * columns and the MIN/MAX/SUM arguments to g.fp and merges the ColumnInfo that comes back with
 * fixed double and integer entries for AVG and COUNT columns. The result is one ColumnInfo per
 * statement column, in statement order.
 */
using EvdeFen.Sql;

namespace mivavik170B
{
    internal sealed class gHz : gHJ
    {
        protected internal gHz(IDataConnection connection, gHw owner, SqlStatement statement, QueryParameterCollection parameters) : base(connection, owner, statement, parameters)
        {
        }

        /// <summary>
        /// K.S and K.Q are read from h only after h.oI(B) has been given the statement, so the
        /// request's contents depend on that call order.
        /// </summary>
        protected internal override IResultSet oB()
        {
            h = new ggw(this.o, c);
            K = new QueryRequest(G, gHu.C, c.v);
            K.h = -1;
            gLg resultPath;
            // The result array sits under cursor.firstBatch for server version 3.5 (L.U) or later,
            // and under result otherwise.
            if (c.bpz.L > 3 || (c.bpz.L == 3 && c.bpz.U >= 5))
            {
                resultPath = gLg.P(new SqlTable(gHu.C + ".cursor.firstBatch"));
            }
            else
            {
                resultPath = gLg.P(new SqlTable(gHu.C + ".result"));
            }
            // One scratch SELECT over the statement's table is used twice: first with flat result
            // column names to build the reader, then with the metadata columns for g.fp.
            SqlSelectStatement select = new SqlSelectStatement(null);
            SqlCollection<SqlColumn> resultColumns = new SqlCollection<SqlColumn>();
            foreach (SqlColumn column in B.GetColumns())
            {
                SqlColumn resultColumn;
                // Aliased columns are read back by alias. Other columns get a name from gDw.T over
                // alias, column name, "," and c.bpw[0], and that name is then passed to gDw.n with
                // "_".
                if (column.HasAlias())
                {
                    resultColumn = new SqlGeneralColumn(column.GetAlias());
                }
                else
                {
                    gDw nameParts = gDw.T(column.GetAlias(), column.GetColumnName(), ",", c.bpw[0]);
                    resultColumn = new SqlGeneralColumn(gDw.n(nameParts, "_"));
                }
                resultColumns.Add(resultColumn);
            }
            select.SetColumns(resultColumns);
            select.SetTable(B.GetTable());
            gLH selectInfo = gLH.v(select);
            // V reads rows at resultPath.S using the g and R parts that gLH.v took from the
            // scratch SELECT.
            this.V = new gDY(c, resultPath.S, selectInfo.g, selectInfo.R);
            h.oI(B);
            K.S = h.oN();
            K.Q = h.od();
            // g is created here, before the second pass, because its fp call supplies the
            // ColumnInfo for plain and MIN/MAX/SUM columns.
            g = new gwJ(R, this.o.GetCatalogName());
            SqlCollection<SqlColumn> metaColumns = new SqlCollection<SqlColumn>();
            foreach (SqlColumn column in B.GetColumns())
            {
                SqlColumn metaColumn = column;
                if (column is SqlFormulaColumn)
                {
                    SqlFormulaColumn formula = (SqlFormulaColumn)column;
                    // For formula columns that VD.Z matches to MIN, MAX or SUM, metadata is asked
                    // for the formula's first argument under the formula's alias. For example,
                    // SUM(price) AS total is requested as price with alias total.
                    if (VD.Z("MIN", column.GetColumnName()) || VD.Z("MAX", column.GetColumnName()) || VD.Z("SUM", column.GetColumnName()))
                    {
                        SqlColumn argument = (SqlColumn)formula.GetParameters().Get(0);
                        metaColumn = new SqlGeneralColumn(argument.GetColumnName(), formula.GetAlias());
                    }
                    else if (VD.Z("COUNT", column.GetColumnName()) || VD.Z("COUNT_DISTINCT", column.GetColumnName()))
                    {
                        // COUNT, COUNT_DISTINCT and AVG columns get fixed types in the loop below,
                        // so they are left out of the metadata request.
                        metaColumn = null;
                    }
                    else if (VD.Z("AVG", column.GetColumnName()))
                    {
                        metaColumn = null;
                    }
                }
                if (metaColumn != null)
                {
                    metaColumns.Add(metaColumn);
                }
            }
            select.SetColumns(metaColumns);
            ColumnInfo[] metaInfos = new ColumnInfo[0];
            // When every column is COUNT, COUNT_DISTINCT or AVG, metaColumns is empty, g.fp is
            // never called and metaInfos stays an empty array.
            if (0 < metaColumns.Size())
            {
                metaInfos = g.fp(G, select);
            }
            ColumnInfo[] columnInfos = new ColumnInfo[B.GetColumns().Size()];
            for (int index = 0; index < columnInfos.Length; index++)
            {
                SqlColumn column = B.GetColumns().Get(index);
                // AVG formulas get type code 8 with type name double, and COUNT formulas get 11
                // with integer. The three int fields in each case come from LJ.G.
                if (VD.Z("AVG", column.GetColumnName()) && column is SqlFormulaColumn)
                {
                    int[] typeInfo = LJ.G(8, null, null);
                    ColumnInfo info = new ColumnInfo(index, column.GetColumnName(), this.o.GetCatalogName(), G, B.GetTableName(), B.GetTable().GetAlias(), column.GetColumnName(), column.GetAlias(), 8, typeInfo[0], typeInfo[1], typeInfo[2], "double", false, false, false, false, true, false, false, null, null, null);
                    columnInfos[index] = info;
                }
                else if ((VD.Z("COUNT", column.GetColumnName()) || VD.Z("COUNT_DISTINCT", column.GetColumnName())) && column is SqlFormulaColumn)
                {
                    int[] typeInfo = LJ.G(11, null, null);
                    ColumnInfo info = new ColumnInfo(index, column.GetColumnName(), this.o.GetCatalogName(), G, B.GetTableName(), B.GetTable().GetAlias(), column.GetColumnName(), column.GetAlias(), 11, typeInfo[0], typeInfo[1], typeInfo[2], "integer", false, false, false, false, true, false, false, null, null, null);
                    columnInfos[index] = info;
                }
                else if ((VD.Z("MIN", column.GetColumnName()) || VD.Z("MAX", column.GetColumnName()) || VD.Z("SUM", column.GetColumnName())) && column is SqlFormulaColumn)
                {
                    SqlColumn argument = (SqlColumn)((SqlFormulaColumn)column).GetParameters().Get(0);
                    ColumnInfo match = null;
                    // The match needs both the argument name and the formula alias, because that
                    // is the pair under which the metadata column was requested above.
                    foreach (ColumnInfo candidate in metaInfos)
                    {
                        if (VD.Z(argument.GetColumnName(), candidate.GetColumnName()) && VD.Z(column.GetAlias(), candidate.GetColumnAlias()))
                        {
                            match = candidate;
                            break;
                        }
                    }
                    if (match != null)
                    {
                        columnInfos[index] = new ColumnInfo(index, match);
                    }
                    else
                    {
                        // When nothing in metaInfos matches, a ColumnInfo built from name and
                        // alias alone keeps the slot filled at this index.
                        columnInfos[index] = new ColumnInfo(index, new ColumnInfo(column.GetColumnName(), column.GetAlias()));
                    }
                }
                else
                {
                    ColumnInfo match = null;
                    foreach (ColumnInfo candidate in metaInfos)
                    {
                        // Other columns match on alias only. The first hit wins, so if two
                        // metadata entries share an alias, the earlier one is used.
                        if (VD.Z(column.GetAlias(), candidate.GetColumnAlias()))
                        {
                            match = candidate;
                            break;
                        }
                    }
                    if (match != null)
                    {
                        columnInfos[index] = new ColumnInfo(index, match);
                    }
                    else
                    {
                        columnInfos[index] = new ColumnInfo(index, new ColumnInfo(column.GetColumnName(), column.GetAlias()));
                    }
                }
            }
            IResultSet result = new gDH(columnInfos, new gDB(R, K, this.V), this.o);
            return result;
        }
    }
}
