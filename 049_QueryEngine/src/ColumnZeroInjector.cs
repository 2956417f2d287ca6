/*
 * Makes sure a SELECT item list is not left empty. During the Select phase it drops
 * ColumnReference2 items when neither renamePreservation nor nameQualified is set. If nothing
 * remains, it inserts one replacement item. The replacement is taken from column metadata fetched
 * through the AdapterOptions callback for a plain primary field, or from the first table source of
 * a nested query. Otherwise it falls back to a COLUMN0 reference to the integer literal 1.
 */
using System.Data;

namespace QueryEngine
{
    internal sealed class ColumnZeroInjector : SqlTreeRewriter
    {
        private AdapterOptions callback;

        private bool renamePreservation;
        private SqlText subq;
        private bool nameQualified;

        public ColumnZeroInjector(SqlText iSubq, bool iRenamePreservation, AdapterOptions callback)
        {
            subq = iSubq;
            renamePreservation = iRenamePreservation;
            this.callback = callback;
            // nameQualified becomes true only when subq.B() is non-null and either it has no
            // primary field or DataTypeMapper.Y rejects that field's column name. It is not
            // changed after construction.
            if (!(iSubq.B() == null || iSubq.B().GetPrimaryField() != null && !DataTypeMapper.Y(iSubq.B().GetPrimaryField().GetColumnName())))
            {
                nameQualified = true;
            }
        }

        protected override ColumnList<T> Rewrite<T>(ColumnList<T> b)
        {
            if (currentPhase != ResolveMode.Select)
            {
                return b;
            }
			// Nothing is rewritten unless savedStates.g() holds or savedStates.a().y is
			// ResolveMode.None.
			if (!(savedStates.g() || savedStates.a().y == ResolveMode.None))
			{
				return b;
			}

            ColumnList<T> result = new ColumnList<T>();
            bool s = false;
            using (ItemSequence<T> it = b.n())
            {
                while (it.MoveNext())
                {
                    T fc = it.Current;
                    if (fc is ColumnReference2 && !renamePreservation && !nameQualified)
                    {
                        s = true;
                        continue;
                    }
                    result.Add(fc);
                }
            }
            // If no item was dropped and the input was non-empty, the original list is returned.
            // An empty input falls through, so a column is injected even when nothing was
            // filtered.
            if (!s && b.C() != 0)
            {
                return b;
            }
            if (result.C() > 0)
            {
                return result;
            }

            QueryField selList = subq.B().GetPrimaryField();

            // Without a callback no metadata can be fetched, so the literal COLUMN0 item is used.
            if (null == callback)
            {
                result.Add((T)(object)new ColumnReference2("COLUMN0", new ColumnRef(ValueKind.Integer, "1")));
                return result;
            }

            if (null == selList)
            {
                result.Add((T)(object)new ColumnReference2("COLUMN0", new ColumnRef(ValueKind.Integer, "1")));
                return result;
            }
            if (selList.IsPlainField())
            {
                ColumnMetadata[] columns = callback.yN(selList.GetSchemaName(), selList.GetTableName(), selList.GetColumnName());

                ColumnBase tc = null;
                // A hidden column is preferred. Failing that, the first returned column is used.
                // With no columns at all, the COLUMN0 literal is used.
                foreach(ColumnMetadata column in columns)
                {
					if (column.IsHidden())
					{
						tc = new ResultColumn(selList, column.GetDisplayName(), column.GetDisplayName());
						break;
					}
                }
                if (null == tc)
                {
                    if (columns.Length > 0)
                    {
                        tc = new ResultColumn(selList, columns[0].GetDisplayName(), columns[0].GetDisplayName());
                    } 
					else
					{
                        tc = new ColumnReference2("COLUMN0", new ColumnRef(ValueKind.Integer, "1"));
					}
                }
                result.Add((T)(object)tc);
            }
            else
            {
                // Only the first table source of the nested query is used. If there is none,
                // result is returned empty.
                ColumnSource origQuery = selList.GetNestedQuery();
                ColumnList<ColumnBase> orw = origQuery.GetTableSources();
                if (orw != null && orw.C() > 0)
                {
                    ColumnBase rs = orw.t(0);
                    ResultColumn tc = new ResultColumn(selList, rs.n());
                    result.Add((T)(object)tc);
                }
            }
            return result;
        }
   }
}
