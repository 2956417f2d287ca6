/*
 * Handles only nlO nodes: an nlr is split and its L() and F() parts pass back through this method,
 * while any other node gets an nvA pass and then a column rewrite that gives each nbl column where
 * uc() is true a generated "c"-numbered name.
 */
namespace ue220y
{
    internal sealed class nIA : nId
    {
        public nIA(nId parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors)
        {
        }
        public override void YO(nAw node, nIv context)
        {
            if (!(node is nlO))
            {
                return;
            }
            if (node is nlr)
            {
                nlr combined = (nlr)node;
                this.YO(combined.L(), context);
                this.YO(combined.F(), context);
                return;
            }
            // The nvA pass runs before the columns are read, so the rewrite sees the column list
            // as it stands after that pass.
            nvA visitor = new nvA(this, h, context);
            node.OY(visitor);
            nlM select = (nlM)node;
            nAI<nAJ> columns = new nAI<nAJ>();
            // Only renamed columns advance the counter, so the third such column becomes "c3" even
            // with plain columns between them.
            int aliasCount = 0;
            nAP<nAJ> enumerator = select.cl().k();
            try
            {
                while (enumerator.MoveNext())
                {
                    nAJ column = enumerator.Current;
                    if (column.uc() && column is nbl)
                    {
                        nbl expression = (nbl)column;
                        aliasCount++;
                        columns.Add(new nbl(column.d(), "c" + aliasCount, expression.o(), expression.m()));
                    }
                    else
                    {
                        columns.Add(column);
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            // With no renamed columns, OG is never called and the original list stays in place.
            if (aliasCount > 0)
            {
                select.OG(columns);
            }
        }
    }
}
