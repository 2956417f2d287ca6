using System;

namespace dyo150f
{
    internal class SHr : Sri, SKw
    {
        protected internal SPZ f;

        /// <summary>
        /// Index 0 is the script location; index 1, when set, becomes inner.B.g.
        /// </summary>
        private string[] pathParts = new string[2];

        private SKw outerWriter = null;

        private SiM outerContext = null;

        private SPr inputItem = null;

        private SPr metaItem = null;

        private SPr outputItem = null;

        /// <summary>
        /// Set by Jh; JO calls outerContext.z() in its finally only after at least one row was
        /// written.
        /// </summary>
        private bool rowsWritten = false;

        private string scriptPath = "";

        /// <summary>
        /// Rows collected for the cache during one JO run; reset at the start of each run.
        /// </summary>
        protected internal SbO O = new SbO();

        protected internal SPr o = new SPr();

        public SHr(string path)
        {
            bool embedded = false;

            if (path.StartsWith("resource://"))
            {
                scriptPath = Sun.E(path, "resource://".Length);
                embedded = true;
            }
            else if (path.StartsWith("jar://"))
            {
                scriptPath = Sun.E(path, "jar://".Length);
                embedded = true;
            }
            else
            {
                scriptPath = path;
            }

            Stg.F(scriptPath, o, this.pathParts);

            // Only non-embedded paths are loaded through f.n(); embedded ones go through f.w with
            // the location and Stg.E of it.
            if (!embedded)
            {
                f = new SPZ(this.pathParts[0]);
                f.n();
            }
            else
            {
                f = new SPZ(null);
                f.w(null, this.pathParts[0], Stg.E(this.pathParts[0]), null, null);
            }
        }

        /// <summary>
        /// Replaces the parameters with those parsed from the stored path plus value, for example a
        /// query suffix.
        /// </summary>
        public void qV(string value)
        {
            o = new SPr();
            Stg.F(scriptPath + value, o, null);
        }

        public virtual void JO(SiM context, bool copyState)
        {
            Srb frame = null;
            Srb frameData = null;

            // Captured before the inner context exists, because Jh later writes through these
            // outer objects.
            this.outputItem = context.n();
            inputItem = context.v();
            this.outerWriter = context.l();
            metaItem = context.G();

            this.outerContext = context;
            this.outerContext.B.U.j(f.E);

            // With copyState, the caller's bof and wR() state is passed in and copied back from
            // the inner context in finally.
            if (copyState)
            {
                frame = context.bof;
                frameData = context.wR();
            }

            SiM inner = this.outerContext.n(this, frame, frameData);
            inner.B = this.outerContext.B;
            inner.bob.u("_meta", metaItem);

            // Only keys listed in B.bis that have a non-null value in the outer bob are copied.
            for (int i = 0; i < this.outerContext.B.bis.w(); i++)
            {
                // keep the input params from outer input to this inner
                string key = (string) this.outerContext.B.bis.n(i);
                if (this.outerContext.bob.o(key) != null)
                {
                    inner.bob.u(key, this.outerContext.bob.o(key));
                }
            }

            inner.z();
            inner.ia(metaItem);

            if (this.pathParts[1] != null)
            {
                inner.B.g = this.pathParts[1];
            }

            // Path parameters are merged first, then the outer input item.
            SPr input = inner.T("_input");
            input.Na(o);
            input.Na(inputItem);

            inner.ww();

            inner.u = context.u;

            this.O = new SbO();
            try
            {
                f.C(inner);
                if (this.O != null && this.O.w() > 0)
                {
                    f.E.K()
                            .E(context, this.O);
                }
            }
            finally
            {
                if (rowsWritten)
                {
                    this.outerContext.z();
                }

                // Undoes the push of f.E onto B.U even when the script throws.
                this.outerContext.B.U.E();

                if (copyState)
                {
                    context.bof = inner.bof;
                    context.ib(inner.wR());
                }
            }
        }

        public virtual void Jh(SiM context, SPr row)
        {
            // The shared output item is reset before the row is copied in and reset again after
            // handing off, so values from one row do not carry into the next.
            this.outputItem.Nq(null);
            this.outputItem.JI(row, false);

            SPr current = context.o();
            SPr meta = context.G();
            // Merges meta into the current item only when the two are different objects.
            if (current != meta)
            {
                current.Na(meta);
            }

            this.outerContext.ia(current);

            rowsWritten = true;
            this.outerWriter.Jh(this.outerContext, this.outputItem);
            this.outputItem.Nq(null);

            if (f.E != null && f.E.K() != null)
            {
                SrF cache = f.E.K();
                if (!cache.D() && cache.bkr)
                {
                    if (this.O.w() == 0)
                    {
                        this.O.Add(SPr.B(metaItem, false));
                    }

                    this.O.Add(SPr.B(row, false));
                }
            }
        }

        public Sig qf(SiM context)
        {
            Sig operation = f.E.u();
            return operation;
        }
    }
}
