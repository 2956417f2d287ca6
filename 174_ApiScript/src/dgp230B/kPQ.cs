/*
 * Exposes path-based operations that mostly forward to inherited methods, and passes each item
 * given to QY to an optional handler supplied at construction. L and m build a fresh listing and
 * fill it through W; L then swaps it into sm(), while m reports whether filling threw Ibk.
 */
namespace dgp230B
{
    sealed class kPQ : kPR
    {
        kjD listener;

        public kPQ(object owner, object options, kjD handler) : base(owner, options)
        {
            this.listener = handler;
        }

        protected internal override void
        QY(bbk item)
        {
            // With no handler, QY drops the item.
            bool missing = this.listener == null;
            if (!missing) {
                this.listener.R(item);
            }
        }

        public void
        b(string path)
        {
            this.AL(path);
        }

        public void
        L(string path)
        {
            try {
                kjH listing = new kjH();
                this.W(path, listing);
                // Clearing happens only after W returns, so a throw from W leaves sm() unchanged
                // and skips Av.
                this.sm().Clear();
                this.sm().Add(listing);
            } finally {
            }
            this.Av(path);
        }

        public bool
        m(string path)
        {
            kjH listing = new kjH();
            bool @bool;
            try {
                this.W(path, listing);
                @bool = true;
            } catch (Ibk) {
                @bool = false;
            }
            return @bool;
        }

        public void
        S(string path)
        {
            bool more = default;
            // AJ always runs once, then repeats while W over z() returns a positive count.
            do
                this.AJ(path);
            while ((more = ((vZv)this).W(this.z()) > 0));
        }

        public void
        D(string path)
        {
            base.R(path);
        }

        public void
        h(string path)
        {
            this.b(path);
        }

        public void
        q(string path, string newName)
        {
            IPv builder = new IPv();
            builder.E(path);
            // The span passed to L runs one past the index XP returns for '/', so it covers the
            // slash itself.
            builder.L(0, builder.XP('/') + 1);
            builder.U(newName);
            this.o(path, builder.b());
        }

        public void
        R(string path)
        {
            this.Ay(path);
        }

        public void
        R(string path, string target)
        {
            this.m(path, target);
        }
    }
}
