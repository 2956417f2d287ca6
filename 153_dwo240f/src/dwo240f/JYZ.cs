/*
 * Calls a wrapped operation with a copy of the input item marked FromRecordsAffected, collects
 * every item it fires, then pushes an @affectedrows row followed by those items. The count is the
 * number collected, or 1 when none came back and defaultToOneRow is set.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    internal class JYZ : MelmeTro.RSBOperation, MelmeTro.RSBCallback
    {
        private readonly bool defaultToOneRow;
        private MelmeTro.RSBOperation operation;
        private gEA<MelmeTro.RSBItem> items;

        public void Exec(MelmeTro.RSBContext db)
        {
            MelmeTro.RSBItem processedInput = dwo240f.gqf.Q();
            dwo240f.LA.bP(db.GetInputItem(), processedInput, false);
            processedInput.SetAttr("FromRecordsAffected", "true");
            db.Call(this.operation, processedInput, (MelmeTro.RSBCallback)this);
            // E.g. zero items with defaultToOneRow set still reports 1 affected row and then
            // pushes no rows; three items report 3.
            if ((this.defaultToOneRow && (this.items.Lq() == (0))))
            {
                dwo240f.JYZ.Ls(db, (1));
            }
            else
            {
                dwo240f.JYZ.Ls(db, this.items.Lq());
            }
            dwo240f.JYZ.EZ(db, this.items);
        }

        public static void EZ(MelmeTro.RSBContext context, dwo240f.gEA<MelmeTro.RSBItem> rows)
        {
            MelmeTro.RSBItem item;
            dwo240f.JAf<MelmeTro.RSBItem> iterator = rows.H();
            try
            {
                while (iterator.MoveNext())
                {
                    item = iterator.get_Current();
                    // Each row is copied into the single output item with JYN.F before pushing, so
                    // the output item is reused for all rows.
                    dwo240f.JYN.F(item, context.GetOutputItem());
                    context.PushItem();
                }
            }
            finally
            {
                if ((iterator != null))
                {
                    ((IDisposable)iterator).Dispose();
                }
            }
        }

        public static void Ls(MelmeTro.RSBContext context, int ra)
        {
            MelmeTro.RSBItem item = context.GetOutputItem();
            // The count is written as a decimal string to @affectedrows on the current output
            // item.
            item.SetAttr("@affectedrows", (ra + ""));
            context.PushItem();
        }
        public string Info()
        {
            string desc = null;
            return desc;
        }

        public void FireItem(MelmeTro.RSBItem ed)
        {
            this.items.Add(ed);
        }
    }
}
