/*
 * Runs the operation returned by Q with this object as its callback and re-emits the items it
 * fires as vector rows, preceded once by schema rows inferred from buffered items. Exec reads the
 * page size from the connection and calls Q; FireItem buffers items until the count reaches that
 * size, then flushes and pushes later items straight through. Flush always pushes the schema
 * first, then the buffered rows, and clears the buffer.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    internal abstract class JXg : MelmeTro.RSBOperation, MelmeTro.RSBCallback
    {
        private gEA<MelmeTro.RSBItem> pendingItems;
        private int pageSize;
        private int itemCount;
        private MelmeTro.RSBContext context;
        private bool schemaPushed = false;
        private string tableName;

        public abstract MelmeTro.RSBOperation Q();

        public void Exec(MelmeTro.RSBContext a)
        {
            dwo240f.gZr query = ((dwo240f.gZr)(a.GetObject("query")));
            dwo240f.fk connection = ((dwo240f.fk)(a.GetObject("connection")));
            tableName = ((query == null) ? a.GetInput("TableName") : query.b().uY());
            schemaPushed = false;
            context = a;
            this.pendingItems = new dwo240f.gEA<MelmeTro.RSBItem>();
            pageSize = connection.JD("PageSize", (100));
            // If LA.Gh is false for rows@next, itemCount starts at pageSize + 1, so the first
            // FireItem already meets the limit, flushes the still-empty buffer and pushes every
            // item directly; with nothing buffered no schema rows come out, yet schemaPushed still
            // turns true.
            if (!dwo240f.LA.Gh(a.GetInput("rows@next")))
            {
                itemCount = (pageSize + (1));
                a.Call(this.Q(), a.GetInputItem(), (MelmeTro.RSBCallback)this, null);
            }
            else
            {
                // Otherwise counting starts at zero and the Flush after Call emits the schema and
                // whatever is still buffered, e.g. all 40 items of a 40-item result with pageSize
                // 100.
                itemCount = (0);
                a.Call(this.Q(), a.GetInputItem(), (MelmeTro.RSBCallback)this, null);
                this.Flush();
            }
        }

        public string Info()
        {
            string desc = null;
            return desc;
        }

        public void FireItem(MelmeTro.RSBItem ed)
        {
            // With pageSize 3, items 1 to 3 are buffered; item 4 finds itemCount 3, flushes them
            // and is pushed itself, and later items flush an empty buffer and go straight out.
            if ((itemCount >= pageSize))
            {
                this.Flush();
                this.PushRow(ed);
            }
            else
            {
                this.pendingItems.Add(ed);
            }
            itemCount++;
        }

        private void PushSchema()
        {
            dwo240f.EJ columns;
            MelmeTro.RSBItem row;
            string attr;
            int ordinal;
            string col;
            // Runs once per Exec: columns collects every attribute of every buffered row through
            // EJ.i, then one schema row per column is pushed in the order columns.w() yields, with
            // ordinals from 0.
            if (!schemaPushed)
            {
                columns = new dwo240f.EJ();
                dwo240f.JAf<MelmeTro.RSBItem> rowIterator = this.pendingItems.H();
                string[] attrs;
                int i;
                try
                {
                    while (rowIterator.MoveNext())
                    {
                        row = rowIterator.get_Current();
                        attrs = row.ListAttrs();
                        for (i = (0); (i < attrs.Length); i = (i + 1))
                        {
                            attr = attrs[i];
                            columns.i(attr, row.GetAttr(attr));
                        }
                    }
                }
                finally
                {
                    if ((rowIterator != null))
                    {
                        ((IDisposable)rowIterator).Dispose();
                    }
                }
                ordinal = (0);
                dwo240f.JAf<string> columnIterator = columns.w().H();
                try
                {
                    while (columnIterator.MoveNext())
                    {
                        col = columnIterator.get_Current();
                        // A column matching rows@next through LA.NL is skipped and uses no
                        // ordinal.
                        if (!dwo240f.LA.NL(col, "rows@next"))
                        {
                            dwo240f.JYN.i(context, new dwo240f.DDW(ordinal++, tableName, tableName, col, col, dwo240f.gWf.Eq(columns.S(col)), columns.n(col)));
                        }
                    }
                }
                finally
                {
                    if ((columnIterator != null))
                    {
                        ((IDisposable)columnIterator).Dispose();
                    }
                }
            }
            schemaPushed = true;
        }

        private void Flush()
        {
            this.PushSchema();
            this.PushPending();
        }

        private void PushPending()
        {
            MelmeTro.RSBItem item;
            dwo240f.JAf<MelmeTro.RSBItem> iterator = this.pendingItems.H();
            try
            {
                while (iterator.MoveNext())
                {
                    item = iterator.get_Current();
                    this.PushRow(item);
                }
            }
            finally
            {
                if ((iterator != null))
                {
                    ((IDisposable)iterator).Dispose();
                }
            }
            this.pendingItems.Clear();
        }

        /// <summary>
        /// Reuses the context's output item: clears it, makes it a vector item and copies the
        /// source's key index and values before pushing.
        /// </summary>
        private void PushRow(MelmeTro.RSBItem a)
        {
            context.GetOutputItem().ClearAttrs(null);
            context.GetOutputItem().UseVectorItem(true);
            context.GetOutputItem().SetKeyIndex(a.GetKeyIndex());
            context.GetOutputItem().SetValues(a.GetValues());
            context.PushItem();
        }
    }
}
