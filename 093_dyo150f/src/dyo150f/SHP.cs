/*
 * Runs a script the same way as SHr, but inside the caller's own context rather than a new inner
 * context. It pushes the script's f.E onto context.B.U and merges the path parameters into
 * "_input". It then installs itself as the context's writer, so each row is forwarded to the
 * writer that was active before. The finally block undoes both pushes.
 */
namespace dyo150f
{
    internal sealed class SHP : SHr
    {
        private SKw innerWriter = null;

        public SHP(string path) : base(path)
        {
        }

        public override void JO(SiM context, bool copyState)
        {
            // The order matters here: the U push and the writer push are undone in reverse order
            // in the finally block.
            context.B.U.j(f.E);

            SPr input = context.T("_input");
            input.Na(o);

            this.O = new SbO();

            try
            {
                // Saves the previous writer before context.@in replaces it, because Jh forwards
                // rows to it.
                innerWriter = context.l();
                context.@in(this);

                f.C(context);

                if (this.O != null && this.O.w() > 0)
                {
                    f.E.K()
                            .E(context, this.O);
                }
            }
            finally
            {
                context.E();
                context.B.U.E();
            }
        }

        public override void Jh(SiM context, SPr row)
        {
            if (innerWriter != null)
            {
                innerWriter.Jh(context, row);
            }

            if (f.E != null && f.E.K() != null)
            {
                SrF cache = f.E.K();
                // When collecting, the first entry added is a copy of context.G(), followed by one
                // copy per row, which is the list passed to the cache after the run.
                if (!cache.D() && cache.bkr)
                {
                    if (this.O.w() == 0)
                    {
                        this.O.Add(SPr.B(context.G(), false));
                    }

                    this.O.Add(SPr.B(row, false));
                }
            }
        }
    }
}
