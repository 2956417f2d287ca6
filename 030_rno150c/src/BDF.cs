using System;

namespace rno150c
{
    internal class BDF : Bit, Big
    {
        protected internal BuA bpt;
        /// <summary>
        /// Bgn.H fills slot 0 with the script location. Slot 1, when it is set, is copied into the
        /// child context's box.L before the run.
        /// </summary>
        private string[] scriptParts = new string[2];
        private Big outputHandler = null;
        private BDi parentContext = null;
        private BYF input = null;
        private BYF meta = null;
        private BYF item = null;
        /// <summary>
        /// Mi sets this flag once any item has been relayed. When it is set, the finally block in
        /// ss calls parentContext.nF().
        /// </summary>
        private bool itemsWritten = false;
        private string scriptPath = "";
        protected internal BvD g = new BvD();
        protected internal BYF bpu = new BYF();

        public BDF(string path)
        {
            bool isResource = false;
            if (path.StartsWith("resource://"))
            {
                scriptPath = BAB.F(path, "resource://".Length);
                isResource = true;
            }
            else if (path.StartsWith("jar://"))
            {
                scriptPath = BAB.F(path, "jar://".Length);
                isResource = true;
            }
            else
            {
                scriptPath = path;
            }
            Bgn.H(scriptPath, bpu, scriptParts);
            if (!isResource)
            {
                bpt = new BuA(scriptParts[0]);
                bpt.p();
            }
            else
            {
                bpt = new BuA((string)null);
                bpt.n(null, scriptParts[0], Bgn.R(scriptParts[0]), null, null);
            }
        }

        public void fn(string query)
        {
            bpu = new BYF();
            Bgn.H(scriptPath + query, bpu, (string[])null);
        }

        /// <summary>
        /// When shareState is true, the child reuses context.k and context.nX(), and both are
        /// copied back to context afterwards. When it is false, both are passed to the child as
        /// null.
        /// </summary>
        public virtual void ss(BDi context, bool shareState)
        {
            Biq sharedState = null;
            Biq sharedStack = null;
            item = context.nL();
            input = context.ny();
            outputHandler = context.e();
            meta = context.nn();
            parentContext = context;
            // This call is paired with the parameterless box.u.V() in the finally block, which
            // runs even when the script throws.
            parentContext.box.u.V(bpt.bob);
            if (shareState)
            {
                sharedState = context.k;
                sharedStack = context.nX();
            }
            BDi child = parentContext.p((Big)this, sharedState, sharedStack);
            child.box = parentContext.box;
            child.M.S("_meta", meta);
            // A name listed in box.bka is copied into the child only when the parent's M holds a
            // non-null value for it.
            for (int i = 0; i < child.box.bka.p(); i++)
            {
                string name = (string)parentContext.box.bka.D(i);
                if (parentContext.M.w(name) != null)
                {
                    child.M.S(name, parentContext.M.w(name));
                }
            }
            child.nF();
            child.mh(meta);
            if (scriptParts[1] != null)
            {
                child.box.L = scriptParts[1];
            }
            // The child's _input row receives bpu first and then the caller's input.
            BYF childInput = child.G("_input");
            childInput.fz(bpu);
            childInput.fz(input);
            child.nJ();
            child.W = context.W;
            // g is reset for every run, so rows gathered in an earlier run are not stored again.
            // Any rows gathered during this run are handed to the cache statement's V together
            // with the caller's context.
            g = new BvD();
            try
            {
                bpt.V(child);
                if (g != null && g.p() > 0)
                {
                    bpt.bob.j().V(context, g);
                }
            }
            finally
            {
                if (itemsWritten)
                {
                    parentContext.nF();
                }
                parentContext.box.u.V();
                if (shareState)
                {
                    context.k = child.k;
                    context.mc(child.nX());
                }
            }
        }

        public virtual void Mi(BDi context, BYF row)
        {
            // The same item row is reused for every relayed row, so it is cleared both before and
            // after each hand-off.
            item.XW(null);
            item.sk(row, false);
            BYF current = context.K();
            BYF currentMeta = context.nn();
            if (!object.ReferenceEquals(current, currentMeta))
            {
                current.fz(currentMeta);
            }
            parentContext.mh(current);
            itemsWritten = true;
            outputHandler.Mi(parentContext, item);
            item.XW(null);
            if (bpt.bob != null && bpt.bob.j() != null)
            {
                Bik cache = bpt.bob.j();
                if (!cache.I() && cache.blq)
                {
                    // The first entry gathered is a copy of meta, so g holds the metadata row
                    // followed by one copy per data row. After two items, g holds three entries.
                    if (g.p() == 0)
                    {
                        g.Add(BYF.N(meta, false));
                    }
                    g.Add(BYF.N(row, false));
                }
            }
        }

        public BDn fY(BDi context)
        {
            return bpt.bob.m();
        }
    }
}
