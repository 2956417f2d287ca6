/*
 * Turns each row of a source result set into zero or more output rows by stepping a set of LineRow
 * objects held in the pending and active FrameStack fields. HasPreviousRow is the forward step:
 * StartRow moves the source and resets every line, then AdvanceLines and Backtrack call MoveNext
 * on lines taken from those stacks and Reset(false) on exhausted ones. A source row whose lines
 * give no value is skipped. Values are read through ReadValue, which converts column text with the
 * base class readers.
 */
using System;

namespace DataProvider
{
    internal sealed class RowCursor : ColumnFilteringAccessor
    {
        private ResultSet source;
        private ColumnInfo[] columnInfos;
        private LineRow[] lines;
        /// <summary>
        /// True when the next HasPreviousRow must first move the source to a new row; it starts
        /// true and is set again when the lines of a row run out.
        /// </summary>
        private bool needsNewRow;
        private FrameStack<LineRow> pending;
        private FrameStack<LineRow> active;
        /// <summary>
        /// Zero-based index of the last row produced, -1 before the first; GetCount returns it, so
        /// after three rows it gives 2.
        /// </summary>
        private int rowIndex;
        private bool convertDateTimeToGmt;

        public RowCursor(ResultSet a, IDatabaseEx d, ColumnInfo[] f, LineRow[] g) : base(d, null)
        {
            source = a;
            columnInfos = f;
            lines = g;
            needsNewRow = true;
            pending = new FrameStack<LineRow>();
            active = new FrameStack<LineRow>();
            rowIndex = -1;
            columns = CollectColumnSettings();
            BuildReaders();
            // The convertdatetimetogmt option, false by default, is passed to every value
            // conversion in ReadValue.
            convertDateTimeToGmt = d.GetBoolValue("convertdatetimetogmt", false);
        }

        /// <summary>
        /// Movement is forward only, through HasPreviousRow; this and Seek always answer false.
        /// </summary>
        public override bool HasNextRow()
        {
            return false;
        }

        public override bool HasPreviousRow()
        {
            if (needsNewRow)
            {
                if (!StartRow())
                {
                    return false;
                }
            }
            // If the current source row's lines yield nothing, the loop keeps starting new source
            // rows until one does or the source reports no more rows.
            bool d = AdvanceLines();
            needsNewRow = !d;
            while (needsNewRow)
            {
                d = StartRow();
                if (!d)
                {
                    break;
                }
                d = AdvanceLines();
                needsNewRow = !d;
            }
            if (d)
            {
                rowIndex++;
            }
            return d;
        }

        public override bool Seek(int a)
        {
            return false;
        }

        /// <summary>
        /// Guarded by the base class rewound flag; otherwise the source is rewound and the cursor
        /// returns to its starting state, so the next HasPreviousRow begins a fresh source row.
        /// </summary>
        public override void Rewind()
        {
            if (!rewound)
            {
                source.Rewind();
                base.Rewind();
                needsNewRow = true;
                rowIndex = -1;
                pending.U();
                active.U();
            }
        }

        public override int GetCount()
        {
            return rowIndex;
        }

        public override int GetCurrentIndex()
        {
            return source.GetCurrentIndex();
        }

        public override void Accept(IConnectionHandler a)
        {
            source.Accept(a);
        }

        public override object GetRawValue(int a)
        {
            return GetNestedValue(a, -99);
        }

        public override object GetNestedValue(int a, int d)
        {
            return ReadValue(a, d);
        }

        /// <summary>
        /// An index outside columnInfos gives null. A type of -99 means the column's own GetPort
        /// value, or 16 when columns is null; for types 7, 8 and 15 the column's GetPoolSize is
        /// passed along too. When hu() holds, Re(source, f) supplies the value; otherwise the text
        /// from QO is converted by the column's reader.
        /// </summary>
        private object ReadValue(int a, int d)
        {
            if (!(a >= 0 && a < columnInfos.Length))
            {
                return null;
            }
            int f = d == -99 ? 16 : d;
            int g = 0;
            if (a > -1 && columns != null)
            {
                ConnectionSettings5 i = columns[a];
                if (d == -99)
                {
                    f = i.GetPort();
                }
                if (f == 7 || f == 8 || f == 15)
                {
                    g = i.GetPoolSize();
                }
            }
            ColumnInfo j = columnInfos[a];
            if (j.hu())
            {
                return j.Re(source, f);
            }
            string l = j.QO(source);
            if (f == -99)
            {
                f = columns[a].GetPort();
            }
            try
            {
                return readers[a].t.bG(l, f, g, convertDateTimeToGmt);
            }
            catch (Exception n)
            {
                if (ContainsColumn(f))
                {
                    if (context != null)
                    {
                        Logger o = context.GetEventLog();
                        if (o != null)
                        {
                            o.a(0, LogEntry.CoreLog, ExceptionFormatter.T(n), new object[0]);
                        }
                    }
                    return null;
                }
                throw;
            }
        }

        private ConnectionSettings5[] CollectColumnSettings()
        {
            ConnectionSettings5[] a = new ConnectionSettings5[columnInfos.Length];
            for (int d = 0; d < a.Length; d++)
            {
                a[d] = columnInfos[d].hb();
            }
            return a;
        }

        /// <summary>
        /// Takes lines from active until one advances, which goes back to active and makes the
        /// result true; each line that cannot advance gets Reset(false) and is handed to pending.
        /// When active.q() holds before any line advances, the result is false.
        /// </summary>
        private bool Backtrack()
        {
            while (!active.q())
            {
                LineRow a = active.j();
                if (a.MoveNext())
                {
                    active.U(a);
                    return true;
                }
                a.Reset(false);
                pending.U(a);
            }
            return false;
        }

        /// <summary>
        /// Each line taken from pending moves to active once its MoveNext succeeds; an exhausted
        /// line is reset, returned to pending, and Backtrack must advance an earlier active line.
        /// False comes back only when Backtrack fails.
        /// </summary>
        private bool AdvanceLines()
        {
            if (pending.q())
            {
                if (!Backtrack())
                {
                    return false;
                }
            }
            while (pending.x() > 0)
            {
                LineRow a = pending.j();
                if (!a.MoveNext())
                {
                    a.Reset(false);
                    pending.U(a);
                    if (!Backtrack())
                    {
                        return false;
                    }
                    continue;
                }
                active.U(a);
            }
            return true;
        }

        /// <summary>
        /// Every line gets Reset(true), which makes a DelimitedLine reread its column for the new
        /// source row, and the lines go to pending from the last index to the first. The stacks are
        /// rebuilt even when the source reports no further row.
        /// </summary>
        private bool StartRow()
        {
            needsNewRow = false;
            bool a = source.HasPreviousRow();
            pending.U();
            active.U();
            for (int d = lines.Length - 1; d >= 0; d--)
            {
                lines[d].Reset(true);
                pending.U(lines[d]);
            }
            return a;
        }
    }
}
