using System.Data.Common;

namespace dgp200P
{
    internal sealed class uSr : uua
    {
        private lTh<lIh> sortOrder = new lTh<lIh>();
        protected internal uSr(IE context, uNQ command) : base(context, command, new YaP())
        {
        }
        protected internal override void Ah(lNM valTranslator)
        {
            base.Ah(valTranslator);
            // The cast requires cxo to be an lIX; any other statement type throws
            // InvalidCastException here.
            lIX li = (lIX)this.cxo;
            this.SetSortOrder(li.YS());
            this.cxq = li.a();
            this.cxr = li.q();
        }
        protected internal override byte[] AV()
        {
            uuh writer = new uuh(null);
            writer.M();
            writer.D("find", 2);
            writer.H(this.l.v());
            writer.a();
            bool flag = this.I != null;
            if (flag)
            {
                writer.D("filter", 3);
                this.i(writer, this.I);
                writer.a();
            }
            flag = (this.sortOrder != null && this.sortOrder.G() > 0);
            if (flag)
            {
                writer.D("sort", 3);
                using (lTT<lIh> enumerator = this.sortOrder.u())
                {
                    while (enumerator.MoveNext())
                    {
                        lIh current = enumerator.Current;
                        writer.D(current.D(), 16);
                        // An entry whose a() equals the default lNd gets 1, any other value gets
                        // -1. For example, [name with the default, age with another value] writes
                        // name 1 and then age -1.
                        flag = (current.a() == default(lNd));
                        if (flag)
                        {
                            writer.H("1");
                        }
                        else
                        {
                            writer.H("-1");
                        }
                        writer.a();
                    }
                }
                writer.a();
            }
            // projection is always written, whatever Ab returns for cxp.
            writer.D("projection", 3);
            uIa.a(writer, this.Ab(this.cxp));
            writer.a();
            flag = (this.cxr > 0);
            if (flag)
            {
                writer.D("skip", 16);
                writer.H(this.cxr.ToString());
                writer.a();
            }
            flag = (this.cxq > 0);
            if (flag)
            {
                writer.D("limit", 16);
                writer.H(this.cxq.ToString());
                writer.a();
            }
            writer.x();
            byte[] result = writer.p();
            return result;
        }
        private void SetSortOrder(lTh<lIh> order)
        {
            this.sortOrder = order;
        }
    }
}
