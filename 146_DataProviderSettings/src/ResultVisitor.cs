/*
 * Base for scanners that wrap another scanner. Accept passes a non-null mapper to the subclass's
 * VisitTyped and does nothing with null, and GetInner returns the scanner given at construction.
 * Exceptions from VisitTyped propagate unchanged.
 */
namespace DataProviderSettings
{
    using System;

    internal abstract class ResultVisitor<TItem> : IScanner<TItem>
    {
        public ResultVisitor(IScanner<TItem> inner)
        {
            this.inner = inner;
        }

        public void Accept<TSource>(IMapper<TSource, TItem> mapper)
        {
            try
            {
                if (mapper != null)
                {
                    this.VisitTyped<TSource>(mapper);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public IScanner<TItem> GetInner()
        {
            return this.inner;
        }

        protected abstract void VisitTyped<TSource>(IMapper<TSource, TItem> mapper);

        private IScanner<TItem> inner;
    }
}
