/*
 * Turns one column of the current result-set row into a sequence of fields that RowCursor steps
 * through. The column is split with StringUtil.UX on the dialect's delimiter only when MoveNext
 * runs after a Reset(true), so each new row is read once, while Reset(false) merely rewinds to
 * before the first field.
 */
namespace DataProvider
{
    internal sealed class DelimitedLine : LineRow
    {
        private ResultSet resultSet;
        private int columnIndex;
        private CsvDialect dialect;
        private bool loaded;
        private FieldEnumerator fields;

        public DelimitedLine(ResultSet a, int f, CsvDialect g)
        {
            resultSet = a;
            columnIndex = f;
            dialect = g;
        }

        public void Reset(bool a)
        {
            if (a)
            {
                loaded = false;
            }
            if (fields != null)
            {
                fields.Rewind();
            }
        }

        public bool HasPrevious()
        {
            return fields != null && fields.Retreat();
        }

        public bool MoveNext()
        {
            if (!loaded)
            {
                Load();
            }
            return fields != null && fields.Advance();
        }

        public string GetField(string a)
        {
            return fields == null ? null : fields.GetCurrent(a);
        }

        public ColumnSpec3 ResolveType(SqlNode a)
        {
            return dialect.x(a);
        }

        public bool IsSameDialect(CsvDialect a)
        {
            return (object)dialect == (object)a;
        }

        /// <summary>
        /// When StringUtil.vO holds for the dialect's root path argument, a comma is used.
        /// </summary>
        private string GetDelimiter()
        {
            string a = TableFunctionRewriter2.GetRootPathArgument(dialect);
            return StringUtil.vO(a) ? "," : a;
        }

        private void Load()
        {
            loaded = true;
            string a = (string)resultSet.GetRawValue(columnIndex);
            string[] f = StringUtil.UX(a, GetDelimiter());
            fields = new FieldEnumerator(f);
        }

        private sealed class FieldEnumerator
        {
            private string[] values;
            private int position;

            /// <summary>
            /// A null split result becomes an array of one null element, so the line still yields a
            /// single null field. position starts at -1, before the first value.
            /// </summary>
            public FieldEnumerator(string[] a)
            {
                values = a != null ? a : new string[1];
                position = -1;
            }

            public int GetLength()
            {
                return values.Length;
            }

            /// <summary>
            /// Advance moves first and then checks, so with two values it returns true, true, then
            /// false; Retreat likewise returns false once it passes index 0.
            /// </summary>
            public bool Advance()
            {
                position++;
                return position < GetLength();
            }

            public bool Retreat()
            {
                position--;
                return position >= 0;
            }

            public void Rewind()
            {
                position = -1;
            }

            /// <summary>
            /// Any position outside 0 to length minus 1, including after Advance or Retreat ran
            /// past either end, gives null.
            /// </summary>
            public string GetCurrent(string a)
            {
                if (!(position >= 0 && position < GetLength()))
                {
                    return null;
                }
                return values[position];
            }
        }
    }
}
