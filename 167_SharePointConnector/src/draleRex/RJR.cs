/*
 * Abstract wrapper that holds another Rhz of the same type, returned by cc, and runs a processor
 * through the subclass's sQ only when the processor is not null; a null processor is ignored.
 */
using System;

namespace draleRex
{
    internal abstract class RJR<RJC> : Rhz<RJC>
    {
        private Rhz<RJC> wrapped;

        public RJR(Rhz<RJC> c)
        {
            this.wrapped = c;
        }

        public void sP<D>(REF<D, RJC> processor)
        {
            try
            {
                bool tt11 = processor != null;
                if (tt11)
                    this.sQ<D>(processor);
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        protected abstract void sQ<A>(REF<A, RJC> processor);

        public Rhz<RJC> cc()
        {
            Rhz<RJC> qp = wrapped;
            return qp;
        }
    }
}
