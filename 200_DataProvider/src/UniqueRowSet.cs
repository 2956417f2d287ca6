/*
 * Collects result rows in a hash set to detect duplicates. Uniqueness can be judged on a subset of
 * columns chosen by a mask, while the full row is still returned.
 */
namespace DataProvider {
    using System.Collections.Generic;

    internal sealed class UniqueRowSet : HashSet<IChildCollection>
     {
        private ICompilationContext
        context;
        public UniqueRowSet(ICompilationContext context)
        {
            this.context = context;
        }

        private RowValueExpr
        CreateRow(ResultSet result, int[] columnMask)
        {
            ConnectionSettings5[] columns = result.Rc();
            RowValueExpr row = new RowValueExpr(this.context);
            if (columnMask == null)
            {
                // Called with the column count only when every column is kept.
                row.g(columns.Length);
            }
            for (int index = 0; index < columns.Length; index++)
            {
                // A mask entry of 0 drops that column, and columns beyond the mask's length are
                // always kept. For example, mask {1,0} over columns a, b, c keeps a and c.
                if (columnMask != null && index < columnMask.Length && columnMask[index] == 0)
                {
                    continue;
                }
                IElement value = new ValueHolder2(result.Ve(index), columns[index].GetPort(), this.context.IsActive());
                row.AddItem(value);
            }
            RowValueExpr created = row;
            return created;
        }

        private bool
        AddRow(RowValueExpr row)
        {
            int before = this.Count;
            this.Add(row);
            // Uses the change in count rather than Add's return value; a row equal to one already
            // present leaves the count unchanged.
            bool added = before < this.Count;
            return added;
        }

        internal IChildCollection CreateRowFrom(ResultSet result)
        {
            IChildCollection row = this.CreateRow(result, null);
            return row;
        }

        internal IChildCollection TryAddRow(ResultSet result, int[] columnMask)
        {
            RowValueExpr row = this.CreateRow(result, columnMask);
            // Example: with mask {1,0}, rows (1,x) and (1,y) collide on the first column. The
            // second returns null, while the first returns a freshly built full row (1,x).
            IChildCollection added = this.AddRow(row) ? (columnMask == null ? row : this.CreateRow(result, null)) : null;
            return added;
        }

        internal bool AddDistinct(IChildCollection row)
        {
            RowValueExpr values;
            // Rows of another type are copied item by item into a RowValueExpr, so they are
            // compared like rows built here.
            if (!(row is RowValueExpr))
            {
                values = new RowValueExpr(this.context);
                System.Collections.Generic.IEnumerator<IElement> items = row.GetEnumerator();
                try
                {
                    while (items.MoveNext())
                    {
                        IElement item = items.Current;
                        values.Add(item);
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        items.Dispose();
                    }
                }
            }
            else
            {
                values = (RowValueExpr)row;
            }
            bool added = this.AddRow(values);
            return added;
        }
    }
}
