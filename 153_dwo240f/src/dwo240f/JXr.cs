/*
 * Strips "%" from schema columns of type codes 7, 8 or 15. TO collects those column names once
 * from the tablename schema. Tq then rewrites each non-blank value in every item, so "12%" becomes
 * "12". Blank values are left as they are.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    internal class JXr : JXM
    {
        private gEA<string> columns = new gEA<string>();
        public override void TO(MelmeTro.RSBContext context)
        {
            DDW[] schema = IO.U(context, context.GetInput("tablename"));
            for (int i = 0; i < schema.Length; ++i)
            {
                DDW col = schema[i];
                int type = col.b();
                if (type == 7 || type == 8 || type == 15)
                {
                    columns.Add(col.U());
                }
            }
        }
        public override void Tq(MelmeTro.RSBItem item)
        {
            JAf<string> it = columns.H();
            try
            {
                while (it.MoveNext()) {
                    string name = it.Current;
                    string value = item.GetAttr(name);
                    if (!LA.Gh(value))
                    {
                        item.SetAttr(name, LA.ot(value, "%", ""));
                    }
                }
            }
            finally
            {
                if (it != null)
                {
                    ((IDisposable)it).Dispose();
                }
            }
        }
    }
}
