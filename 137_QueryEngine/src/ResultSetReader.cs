/*
 * Reads rows that a BindingContext already holds in memory and exposes them through DataReaderBase
 * with a forward-only position. The constructor copies the row list, the name-to-index map, the
 * column names and any column titles. MoveNext then steps through the rows, and the value methods
 * read from the current row by index, treating NullMarkers.fvd as a null value. Release drops only
 * the row list and the index map.
 */
using System;

namespace QueryEngine
{
    internal sealed class ResultSetReader : DataReaderBase
    {
        private ItemList<IDocumentNode> rows;
        private ConnectionContext3 columnIndexes;
        /// <summary>
        /// Starts at -1 so the first MoveNext lands on row 0; current stays null until then, and
        /// while it is null the value methods return true, null or -1.
        /// </summary>
        private int position = -1;
        private IDocumentNode current = null;
        private int rowCount = 0;
        private string[] fieldNames = null;
        private string[] altNames = null;
        public ResultSetReader(BindingContext rsRow)
        {
            // With a null context every field keeps its default, so MoveNext returns false at once
            // and GetFieldNames returns null.
            if (rsRow != null)
            {
                columnIndexes = rsRow.O();
                rows = rsRow.p();
                rowCount = rows.CountItems();

                ItemList<string> columnTitles = rsRow.W();
                // altNames stays null unless the context supplies at least one title.
                if (columnTitles != null && columnTitles.CountItems() > 0)
                    altNames = columnTitles.ToArray();

                IColumnInfo[] columnNames = rsRow.M();
                int j = columnNames.Length;
                fieldNames = new String[j];
                for (int i = 0; i < j; i++)
                {
                    fieldNames[i] = columnNames[i].mf();
                }
            }
        }

        public override int GetOrdinal(string label)
        {
            if (columnIndexes == null)
            {
                return -1;
            }
            // The label is tried as given first and then lower-cased, so an exact key wins over a
            // lower-case one; the stored value is cast to int.
            if (columnIndexes.ContainsKey(label))
            {
                return (int)columnIndexes.U(label);
            }
            label = label.ToLower();
            if (columnIndexes.ContainsKey(label))
            {
                return (int)columnIndexes.U(label);
            }
            return -1;
        }

        public override bool MoveNext()
        {
            position += 1;
            if (position < rowCount)
            {
                current = rows.GetAt(position);
                return true;
            }
            return false;
        }

        public override string[] GetFieldNames()
        {
            return fieldNames;
        }
        public override string[] GetAltNames()
        {
            return altNames;
        }
        public override int GetFieldCount()
        {
            return rowCount;
        }

        public override bool IsNull(int index)
        {
            if (current != null)
            {
                Object col = current.Gq(index);
                if (ReferenceEquals(NullMarkers.fvd, col))
                {
                    return true;
                }
                else if (col == null)
                {
                    return false;
                }
                return true;
            }

            return true;
        }

        public override string GetText(int index)
        {
            if (current != null)
            {
                Object col = current.Gq(index);
                // The null marker becomes null; any other value is cast to string, so a non-string
                // value throws InvalidCastException.
                return ReferenceEquals(NullMarkers.fvd, col)?null:(string)col;
            }
            return null;
        }

        public override int ReadBytes(int index, byte[] b, int offset, int count)
        {
            if (current != null)
            {
                Object o;

                // When an index map is present, the current row must be a RowWrapper, and the
                // value is reached through its n().Y().Q(index) chain instead of Gq(index).
                if (columnIndexes != null)
                {
                    o = ((RowWrapper) current).n().Y().Q(index);
                }
                else
                {
                    o = current.Gq(index);
                }
                // -1 is returned for the null marker, for a value that is not a ByteArrayValue,
                // and when no row is current; only an IOException is wrapped in CdcException.
                if (ReferenceEquals(NullMarkers.fvd, o))
                {
                    return -1;
                }
                else if (o is ByteArrayValue)
                {
                    try
                    {
                        int num = ((ByteArrayValue)o).R(b, offset, count);
                        return num;
                    }
                    catch (System.IO.IOException ioe)
                    {
                        throw new CdcException("", StringUtil.jE(ioe), ioe);
                    }
                }
            }
            return -1;
        }
        public override void Release()
        {
            // Release objects held in this implementation
            columnIndexes = null;
            rows = null;
        }
    }
}
