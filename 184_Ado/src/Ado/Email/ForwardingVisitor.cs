/*
 * Wraps another visitor and passes each non-null element handler to the subclass's DispatchTo,
 * ignoring a null handler. The wrapped visitor is set at construction and returned by GetInner.
 */
namespace Ado.Email
{
	using System;

    internal abstract class ForwardingVisitor<TResult> : IVisitor<TResult>
    {
        private IVisitor<TResult> inner;

        protected abstract void DispatchTo<TElement>(IElementHandler<TElement, TResult> handler)
;

        public ForwardingVisitor(IVisitor<TResult> innerVisitor)
        {
            inner = innerVisitor;
        }

        public void Accept<TElement>(IElementHandler<TElement, TResult> oObject)
        {
            try
            {
                if (oObject != null)
                {
                    DispatchTo(oObject);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public IVisitor<TResult> GetInner()
        {
            return inner;
        }
    }
}
