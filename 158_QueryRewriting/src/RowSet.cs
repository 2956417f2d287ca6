/*
 * Hash set of rows that builds sQQ rows from a data reader, or converts other row lists, and uses
 * the set's duplicate detection to report whether a row is new. CreateFilteredRow checks
 * uniqueness on the selected columns only, but returns a row with every column, and null for a
 * duplicate. TakeFirst removes and returns whichever row enumeration yields first.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{

    sealed class RowSet : HashSet<IRowList2>
    {
        private IExecutionContext context;
        public RowSet(IExecutionContext a)
        {
            this.context = a;
        }
        private sQQ BuildRow(DataReaderWrapper reader, Int32[] selection)
        {
            ColumnDescriptor[] columns = reader.pd();
            sQQ row = new sQQ(this.context);
            if( selection == null )
            {
                row.i(columns.Length);
            }
            for(Int32 i=0; i < columns.Length; i++)
            {
                // A column is kept when there is no selection, when it lies past the end of the
                // selection array, or when its entry is non-zero. Example: selection {1,0} over
                // three columns keeps columns 0 and 2.
                if( selection == null || i >= selection.Length || selection[i]!=0 ){
                    IDataValue cell = new ConstantCell(reader.ln(i),columns[i].GetColumnSize(), context.IsEnabled()); 
                    row.AddFlattened(cell);
                }
            }
            return row;
        }
        private sQQ ToRow(IRowList2 a)
        {
            sQQ row;
            if( a is sQQ)
            {
                // Rows already of type sQQ are used as they are, not copied.
                row = (sQQ)a;
            }
            else
            {
                row=new sQQ(this.context);
                foreach(IDataValue value in a)
                {
                    row.Add(value);
                }
            }
            return row;
        }
        private bool AddUnique(sQQ a)
        {
            Int32 before = this.Count;
            this.Add(a);
            // Count grows only when Add stored a new row, so an equal row reports false.
            bool added = (before < this.Count);
            return added;
        }

        internal IRowList2 CreateRow(DataReaderWrapper a)
        {
            return this.BuildRow(a,null);
        }

        internal IRowList2 CreateFilteredRow(DataReaderWrapper reader, Int32[] selection)
        {
            sQQ row = this.BuildRow(reader,selection);
            // With a selection, the deduplicated row is rebuilt unfiltered; with none, the same
            // row is returned.
            IRowList2 result = this.AddUnique(row) ? selection == null ? row : this.BuildRow(reader,null) : null;
            return result;
        }
        internal bool AddRow(IRowList2 rowList)
        {
            sQQ row = this.ToRow(rowList);
            bool added = this.AddUnique(row);
            return added;
        }
        internal bool ContainsRow(IRowList2 rowList)
        {
            sQQ row = this.ToRow(rowList);
            bool found = this.Contains(row);
            return found;
        }
        internal IRowList2 TakeFirst()
        {
            IRowList2 first = null;
            // HashSet order is unspecified, so which row is taken cannot be predicted.
            IEnumerator<IRowList2> enumerator = (IEnumerator<IRowList2>)GetEnumerator();
            if( enumerator.MoveNext() )
            {
                first = enumerator.Current;
            }
            if( first != null )
            {
                Remove(first);
            }
            return first;
        }
    } // class RowSet

}
