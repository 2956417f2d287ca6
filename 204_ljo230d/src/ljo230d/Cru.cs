/*
 * Presents the select columns of query over the rows of bqk. Each column is either read directly
 * from a matching bqk column or computed through an expression. The setters L, N, U(zB) and V come
 * first, and U() then builds the column descriptions l, the expressions array and columnMap. N
 * must have set columnResolver before U() in every case where a plain column is resolved. Cursor
 * moves go to bqk and keep rowPosition in step, and value reads go through GetValue. Exceptions
 * from bqk and from expressions are rethrown as Fa tagged WrapperResultSet.
 */
using System;
using System.Text;

namespace ljo230d
{
    internal sealed class Cru : CNK, zK, CSx
    {
        private CQS query;
        private Col table;
        /// <summary>
        /// The order of the select list fixes the index used by l, expressions and columnMap.
        /// </summary>
        private CQa<CQx> selectColumns;
        /// <summary>
        /// One entry per select column, built by MapSourceColumns: SourceIndex is the matching bqk
        /// column, or -1 when the column is computed or no match was found.
        /// </summary>
        private ColumnMapping[] columnMap;
        /// <summary>
        /// Holds a non-null entry at an index only when that column is computed; BuildColumns fills
        /// it and MapSourceColumns reads it.
        /// </summary>
        private tH[] expressions;
        private zB context;
        private tP expressionBuilder;
        private tF columnResolver;
        /// <summary>
        /// When true, Ctt columns are matched to source columns by N() instead of L().
        /// </summary>
        private bool useSourceNames;
        /// <summary>
        /// -1 before the first move; afterwards it follows each successful El, Eq or Ep on bqk.
        /// </summary>
        private int rowPosition;
        public Cru(DJ b, CQS c, GI e): base(b, e)
        {
            query = c;
            // A null query leaves table and selectColumns null, which gives zero columns in both
            // build steps.
            if (query != null)
            {
                table = query.Wn();
                selectColumns = query.WD();
            }
            useSourceNames = false;
            rowPosition = - 1;
        }
        public void L(tP b)
        {
            expressionBuilder = b;
        }
        public void N(tF b)
        {
            columnResolver = b;
        }
        public void U(zB b)
        {
            context = b;
        }
        public void V(bool b)
        {
            useSourceNames = b;
        }
        public void U()
        {
            if (context == null)
            {
                // The default context is built over bqk's columns, so bqk must be non-null when
                // U() runs without a context set.
                context = new zB(base.k, query, bqk.EW());
            }
            context.m(this);
            if (expressionBuilder == null)
            {
                expressionBuilder = new tP();
            }
            // The order matters: MapSourceColumns reads expressions, which BuildColumns fills.
            BuildColumns(selectColumns);
            MapSourceColumns();
        }
        public int qf()
        {
            return rowPosition;
        }
        public override bool Eq()
        {
            // When base.P is true, every move returns false without touching bqk.
            if (base.P)
            {
                return false;
            }
            try
            {
                context.vb();
                if (bqk.Eq())
                {
                    // rowPosition changes only when bqk's move succeeds, so a failed move leaves
                    // it unchanged.
                    rowPosition--;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw new Fa("WrapperResultSet", Imz.K(ex), ex);
            }
        }
        public override bool El()
        {
            if (base.P)
            {
                return false;
            }
            try
            {
                context.vb();
                if (bqk.El())
                {
                    rowPosition++;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw new Fa("WrapperResultSet", Imz.K(ex), ex);
            }
        }
        public override bool Ep(int b)
        {
            if (base.P)
            {
                return false;
            }
            try
            {
                context.vb();
                if (bqk.Ep(b))
                {
                    // Example: a successful Ep(5) sets rowPosition to 5 whatever it was before.
                    rowPosition = b;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw new Fa("WrapperResultSet", Imz.K(ex), ex);
            }
        }
        public override void Ek()
        {
            bool b = base.P;
            if (!b)
            {
                table = null;
                selectColumns = null;
                this.l = null;
                bub = null;
                columnMap = null;
                // context must be non-null here, either from U() or from the U(zB) setter.
                context.vb();
                context = null;
                rowPosition = -1;
                base.Ek();
            }
        }
        public override object EC(int b)
        {
            // -99 asks for the column's own type: a mapped column then uses the type from l, and a
            // computed column returns its value unconverted.
            object c = GetValue(b, - 99, - 1);
            return c;
        }
        public override object pA(int b, int c)
        {
            object e = GetValue(b, c, - 1);
            return e;
        }
        public bool EO(int b, int c)
        {
            // False for computed or unmapped columns, or when bqk is not a CSx; otherwise the call
            // is passed on with the source index.
            return columnMap != null && columnMap[b].SourceIndex > - 1 && bqk is CSx && ((CSx)bqk).EO(columnMap[b].SourceIndex, c);
        }
        public bool O(int b, out byte[] c, out int e, out int f, out Encoding h)
        {
            // No checks here: an unmapped column passes -1 on, and a bqk that is not a CSx throws
            // InvalidCastException.
            bool i = ((CSx)bqk).O(columnMap[b].SourceIndex, out c, out e, out f, out h);
            return i;
        }
        private void BuildColumns(CQa<CQx> columns)
        {
            // A null select list gives zero columns and empty arrays.
            int count = columns == null ? 0 : columns.B();
            this.l = new uNu[count];
            expressions = new tH[count];
            for (int index = 0; index < count; index++)
            {
                CQx column = columns.Q(index);
                Col owner = column.Xf();
                uNu info = null;
                string tableName = owner == null ? null : owner.J();
                // A CtE column keeps its expression unless the expression is a BJ whose reference
                // reports RS(); in that case it falls through to CreateColumn like a plain column.
                if (column is CtE)
                {
                    tH expression = expressionBuilder.tn(column);
                    oG reference = null;
                    if (expression is BJ)
                    {
                        reference = ((BJ)expression).tu(context);
                    }
                    if (!(reference != null && reference.RS()))
                    {
                        info = CreateExpressionColumn(index, tableName, column, expression);
                        expressions[index] = expression;
                    }
                }
                else if (column is CtS)
                {
                    // A CtS column is computed when the builder returns an expression; a null
                    // result leaves it to CreateColumn.
                    expressions[index] = expressionBuilder.tn(column);
                    if (expressions[index] != null)
                    {
                        info = CreateExpressionColumn(index, tableName, column, expressions[index]);
                    }
                }
                // info can still be null afterwards when the resolver finds nothing, so l may hold
                // null entries, which GetValue handles.
                if (info == null)
                {
                    info = CreateColumn(index, tableName, column);
                }
                this.l[index] = info;
            }
        }
        private object GetValue(int index, int dataType, int option)
        {
            // With no bqk, every value reads as null.
            if (bqk == null)
            {
                return null;
            }
            ColumnMapping mapping = columnMap[index];
            int sourceIndex = mapping.SourceIndex;
            // Mapped column: the value is read directly from bqk, and -99 uses the type from l, or
            // EC when l has no entry for the index.
            if (sourceIndex > - 1)
            {
                try
                {
                    if (dataType == - 99)
                    {
                        uNu column = this.l[index];
                        if (column != null)
                        {
                            return bqk.pA(sourceIndex, column.r());
                        }
                        return bqk.EC(sourceIndex);
                    }
                    return bqk.pA(sourceIndex, dataType);
                }
                catch (Exception ex)
                {
                    throw new Fa("WrapperResultSet", Imz.K(ex), ex);
                }
            }
            tH expression = expressions[index];
            // An unmapped column with no expression reads as null.
            if (expression == null)
            {
                return null;
            }
            object value;
            try
            {
                // The expression is evaluated against the current bqk row through context.
                // Failures go to R.ft when R is set and are rethrown as Fa.
                value = expression.Cq(context, bqk);
            }
            catch (Exception ex)
            {
                if (R != null)
                {
                    R.ft(0, lv.LS, ex);
                }
                throw new Fa("WrapperResultSet", Imz.K(ex), ex);
            }
            if (dataType == - 99)
            {
                return value;
            }
            CQu info;
            try
            {
                info = expression.tj(context);
            }
            catch (Exception ex)
            {
                if (R != null)
                {
                    R.ft(0, lv.LS, ex);
                }
                throw new Fa("WrapperResultSet", Imz.K(ex), ex);
            }
            // No conversion is needed when the requested type equals the expression's own type
            // info.v.
            if (dataType == info.v)
            {
                return value;
            }
            try
            {
                // Otherwise the converter from context.vu() receives the value, the target type
                // and option.
                uNQ converter = context.vu();
                return converter.pp(value, dataType, option, null);
            }
            catch (Exception ex)
            {
                // On a conversion failure there are three outcomes. When s(dataType) is true, the
                // error is logged and null returned. Otherwise, when buc is set, a new Fa names
                // the column and both type names. In the remaining case the original exception is
                // rethrown.
                if (s(dataType))
                {
                    if (R != null)
                    {
                        R.ft(0, lv.LS, ex);
                    }
                    return null;
                }
                if (buc)
                {
                    Imm message = new Imm();
                    message.OG("Error obtaining value for column '" + expression.tu(context).RW() + "'. ");
                    message.OG("Failed to convert  to datatype: '" + Clo.d(dataType) + "'. The original datatype of the column is: '" + Clo.d(info.v) + "'.");
                    throw new Fa("", message.ToString());
                }
                throw;
            }
        }
        private void MapSourceColumns()
        {
            // qualify decides whether lookup keys carry a lower-cased table prefix, in the form
            // table.column.
            bool qualify = query != null && query.WG();
            IIQ positions = null;
            if (bqk != null)
            {
                try
                {
                    uNu[] sourceColumns = bqk.EW();
                    if (sourceColumns != null && sourceColumns.Length > 0)
                    {
                        positions = new IIQ();
                        int position = 0;
                        foreach (uNu sourceColumn in sourceColumns)
                        {
                            // Keys are lower-cased, using XA() when present and c() otherwise.
                            // Example: a source column with XA "Id" from table "Orders" gives the
                            // key "orders.id" when qualify is set, and "id" when it is not.
                            string name = sourceColumn.XA() != null ? sourceColumn.XA().ToLower() : sourceColumn.c().ToLower();
                            if (qualify)
                            {
                                string tableName = sourceColumn.XS();
                                if (vE.qq(tableName))
                                {
                                    // A source column without a table name takes the query's table
                                    // for its prefix, and stays unprefixed if that is empty too.
                                    tableName = table != null ? table.J() : null;
                                }
                                string key = vE.qq(tableName) ? name : tableName.ToLower() + "." + name;
                                // Only the first source column with a given key is kept, so
                                // duplicate names map to the earliest position.
                                if (!positions.ContainsKey(key))
                                {
                                    positions.N(key, position);
                                }
                            }
                            else if (!positions.ContainsKey(name))
                            {
                                positions.N(name, position);
                            }
                            // position counts every source column, including skipped duplicates,
                            // so it always equals the index in sourceColumns.
                            position++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Fa("WrapperResultSet", Imz.K(ex), ex);
                }
            }
            Col defaultTable = table;
            int count = selectColumns == null ? 0 : selectColumns.B();
            columnMap = new ColumnMapping[count];
            for (int index = 0; index < count; index++)
            {
                CQx column = selectColumns.Q(index);
                string alias = column.L();
                // Computed columns never map to a source column.
                if (expressions[index] != null)
                {
                    columnMap[index] = new ColumnMapping(- 1, alias);
                    continue;
                }
                object position = null;
                if (positions != null)
                {
                    string key;
                    Col owner;
                    string ownerName;
                    if (column is Ctt)
                    {
                        // Ctt columns match by L(), or by N() when useSourceNames is set. With
                        // qualify they are prefixed with their own table, or with the default
                        // table when they have none.
                        key = useSourceNames ? column.N() : column.L();
                        if (qualify)
                        {
                            owner = column.Xf();
                            if (owner == null)
                            {
                                owner = defaultTable;
                            }
                            if (owner != null)
                            {
                                ownerName = owner.J();
                                if (!vE.qq(ownerName))
                                {
                                    key = ownerName.ToLower() + "." + key;
                                }
                            }
                        }
                        if (key != null)
                        {
                            // The key is lower-cased here to match how the source names were
                            // stored.
                            position = positions.K(key.ToLower());
                        }
                    }
                    else if (column is CtE)
                    {
                        // CtE columns that were not computed match by N(), and only the default
                        // table can prefix them.
                        key = column.N();
                        if (qualify && defaultTable != null)
                        {
                            ownerName = defaultTable.J();
                            if (!vE.qq(ownerName))
                            {
                                key = ownerName.ToLower() + "." + key;
                            }
                        }
                        position = positions.K(key.ToLower());
                    }
                    else
                    {
                        // Other columns use their own table or the default one. Without an N(),
                        // the name comes from columnResolver. With qualify, owner.J() is called,
                        // so owner must be non-null.
                        owner = column.Xf();
                        if (owner == null)
                        {
                            owner = defaultTable;
                        }
                        key = column.N();
                        if (key == null)
                        {
                            key = columnResolver.Cv(owner, column).XA();
                        }
                        if (qualify)
                        {
                            ownerName = owner.J();
                            if (!vE.qq(ownerName))
                            {
                                key = ownerName.ToLower() + "." + key;
                            }
                        }
                        position = positions.K(key.ToLower());
                    }
                }
                // A missing key leaves -1; because expressions is null for this index, GetValue
                // then returns null for the column.
                int sourceIndex = - 1;
                if (position != null)
                {
                    sourceIndex = (int)position;
                }
                columnMap[index] = new ColumnMapping(sourceIndex, alias);
            }
        }
        private uNu CreateExpressionColumn(int b, string c, CQx e, tH f)
        {
            // The computed column's type details come from the expression's tj(context) and its
            // name from the select column's N().
            CQu h = f.tj(context);
            uNu i = new uNx(b, "", "", null, null, e.N(), e.N(), h.v, 0, h.G, h.clj, h.C, false, false, false, true, true, false, false, null, null, null);
            return i;
        }
        private uNu CreateColumn(int b, string c, CQx e)
        {
            // The resolver is tried without a table first, then with the query's table.
            uNu f = columnResolver.Cv(null, e);
            if (f == null)
            {
                f = columnResolver.Cv(table, e);
            }
            string h = e is Ctt ? e.L() : e.N();
            string i = e.N();
            // The names fall back to the resolved column's c() and XA() only when the select
            // column supplies neither.
            if (h == null && i == null && f != null)
            {
                h = f.c();
                i = f.XA();
            }
            if (f == null)
            {
                return null;
            }
            // For a query where WG() is true, the value from hj() is replaced by true and those
            // from hA() and ho() by false; the other values are copied from f.
            if (query.WG())
            {
                return new uNx(b, f.o(), f.Y(), f.L(), c, h, i, f.r(), f.F(), f.V(), f.T(), f.z(), f.hh(), f.hI(), f.hW(), true, f.hq(), false, false, f.hG(), f.hY(), uND.m(f));
            }
            return new uNx(b, f.o(), f.Y(), f.L(), c, h, i, f.r(), f.F(), f.V(), f.T(), f.z(), f.hh(), f.hI(), f.hW(), f.hj(), f.hq(), f.hA(), f.ho(), f.hG(), f.hY(), uND.m(f));
        }
        /// <summary>
        /// Pairs a select column's alias with its bqk column index, which is -1 when there is none.
        /// </summary>
        private sealed class ColumnMapping
        {
            public readonly int SourceIndex;
            public readonly string Name;
            public ColumnMapping(int sourceIndex, string name)
            {
                SourceIndex = sourceIndex;
                Name = name;
            }
        }
    }
}
