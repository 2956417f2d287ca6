/*
 * Base for the row readers. It holds the options, the shared sheet context, the sheet name, the
 * row counter and the column layout. Columns come either from a fixed array sized by Dimensions or
 * from a growing list, chosen by Initialize. SetColumnPosition writes positions into whichever one
 * is active, and GetColumns returns an array in both modes.
 */
namespace App.Failures
{
    internal abstract class RowReaderBase : ReaderBase
    {
        /// <summary>
        /// Zero-based count of rows consumed so far; -1 means none yet.
        /// </summary>
        protected int currentRow = -1;
        protected readonly QueryOptions Options;
        protected readonly SheetReader2 Context;
        protected readonly string Name;
        protected FormatRange Dimensions;
        protected ColumnDefinition[] columns;
        protected CellList<ColumnDefinition> columnList;
        private bool useFixedColumns = true;

        protected RowReaderBase(string name, QueryOptions options, SheetReader2 context)
        {
            Name = name;
            Options = options;
            Context = context;
        }

        public void SetDimensions(int first, int second, int third, int fourth)
        {
            Dimensions = new FormatRange(first, second, third, fourth);
        }

        public void SetColumnPosition(int index, int position)
        {
            if (useFixedColumns)
            {
                // In fixed mode, indexes beyond the array made by Initialize are ignored silently.
                if (index >= columns.Length)
                {
                    return;
                }
                columns[index].SetPosition(position);
            }
            else
            {
                // In list mode a new definition replaces any existing one. Gaps are filled with
                // default definitions; for example, with 2 entries and index 5, defaults for 2, 3
                // and 4 are added before 5.
                ColumnDefinition column = new ColumnDefinition(index);
                column.SetPosition(position);

                if (index == columnList.GetCount())
                {
                    columnList.Add(column);
                }
                else if (index < columnList.GetCount())
                {
                    columnList.SetAt(index, column);
                }
                else
                {
                    for (int missing = columnList.GetCount(); missing < index; missing++)
                    {
                        columnList.Add(new ColumnDefinition(missing));
                    }
                    columnList.Add(column);
                }
            }
        }

        public void Initialize(bool fixedColumns)
        {
            useFixedColumns = fixedColumns;
            // Fixed mode needs SetDimensions to have run first, because the array has
            // Dimensions.End + 1 slots, one for each index from 0 to End.
            if (useFixedColumns)
            {
                columns = new ColumnDefinition[Dimensions.End + 1];
                for (int index = 0; index <= Dimensions.End; index++)
                {
                    columns[index] = new ColumnDefinition(index);
                }
            }
            else
            {
                columnList = new CellList<ColumnDefinition>();
                // List mode begins with the index 0 definition, so the first column set by
                // SetColumnPosition is usually index 1.
                columnList.Add(new ColumnDefinition(0));
            }
        }

        public virtual ColumnDefinition[] GetColumns()
        {
            // Rebuilds the array from the list on every call in list mode. In fixed mode it
            // returns the array made by Initialize.
            if (!useFixedColumns && columnList.GetCount() > 0)
            {
                columns = new ColumnDefinition[columnList.GetCount()];
                columns = columnList.ToArray();
            }
            return columns;
        }

        public virtual FormatRange GetDimensionInfo()
        {
            return Dimensions;
        }

        public abstract void AddRow(object[] row);

        public abstract object[] GetCurrentRow();

        public abstract void SkipRows();

        public abstract bool MoveNext();

        public abstract void Reset();
    }
}
