/*
 * Wraps a CGA built from two objects, forwarding events to an optional listener and exposing
 * string operations that delegate to inherited members. Parsing runs D into a fresh CjW: s
 * replaces the contents of w() with that single result before calling OI, while x only reports
 * whether D succeeds.
 */
using System.Data.Common;
using System.IO.Compression;
using System.Security.Authentication;
using System.Transactions;
using fi230Q;
using fi231Q;

namespace fi240Q
{
    internal sealed class CGe : CGA
    {
        private Cjt listener;

        public CGe(object first, object second, Cjt eventListener)
            : base(first, second)
        {
            listener = eventListener;
        }

        /// <summary>
        /// Events reach the listener only when one was supplied; with a null listener they are
        /// dropped.
        /// </summary>
        protected internal override void ZZ(KUF eventArgs)
        {
            bool noListener = listener == null;
            if (!noListener)
            {
                listener.g(eventArgs);
            }
        }

        public void A(string value)
        {
            this.OC(value);
        }

        public void s(string value)
        {
            CjW parsed = new CjW();
            // D runs before Clear, so if D throws, w() keeps its previous contents.
            D(value, parsed);
            w().Clear();
            w().Add(parsed);
            this.OI(value);
        }

        public bool x(string value)
        {
            CjW parsed = new CjW();
            bool isValid;
            try
            {
                D(value, parsed);
                isValid = true;
            }
            catch (IUF)
            {
                isValid = false;
            }
            return isValid;
        }

        public void F(string value)
        {
            bool hasMore;
            // Oj always runs at least once and repeats while Mcf(h()) stays positive.
            do
            {
                this.Oj(value);
                hasMore = Mcf(this.h()) > 0;
            }
            while (hasMore);
        }

        public void g(string value)
        {
            this.Oh(value);
        }

        public void B(string value)
        {
            A(value);
        }

        public void L(string path, string newName)
        {
            IGF builder = new IGF();
            builder.A(path);
            // Keeps everything from the start through the last '/', so the new name replaces
            // only the final segment; with no '/', Os presumably yields -1, so nothing is kept.
            builder.L(0, builder.Os('/') + 1);
            builder.B(newName);
            // h receives both the original path and the rebuilt one from builder.r().
            this.h(path, builder.r());
        }

        public void n(string value)
        {
            ((CtI)this).j(true);
            // 5242880 is 5 × 1024 × 1024; j(true) and ZN are both applied before OQ runs.
            this.ZN(5242880);
            this.OQ(value);
        }

        public void u(string first, string second)
        {
            e(first, second);
        }
    }
}
