/*
 * Base for builders that make their result in uN at construction and then serve requests. yL sends
 * a request without a kQ() key to ye as a cnl list request and any keyed request to yN.
 */
using System;

namespace rxo220u
{
    internal abstract class cne<TResult, TContext> : cXS<TResult, TContext>
    {
        public abstract TResult Jr();
        protected abstract TResult yN(cQG<TContext> request, TContext context);
        protected abstract TResult ye(cnl<TContext> request, TContext context);
        protected abstract void uN(TContext context);
        /// <summary>
        /// uN runs inside this constructor, before a subclass's own constructor body, so it must
        /// not rely on fields that body assigns.
        /// </summary>
        protected cne(TContext context)
        {
            Initialize(context);
        }
        private TResult BuildGeneral(cQG<TContext> request, TContext context)
        {
            try
            {
                return yN(request, context);
            }
            catch (Exception)
            {
                throw;
            }
        }
        private TResult BuildList(cnl<TContext> request, TContext context)
        {
            try
            {
                return ye(request, context);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public TResult yL(cQG<TContext> request, TContext context)
        {
            TResult result;
            bool hasKey = request.kQ() != null;
            if (!hasKey)
            {
                // A keyless request must be a cnl; any other type fails this cast.
                result = BuildList((cnl<TContext>)(object)request, context);
            }
            else
            {
                bool hasRequest = request != null;
                if (hasRequest)
                {
                    result = BuildGeneral(request, context);
                }
                else
                {
                    result = default(TResult);
                }
            }
            return result;
        }
        private void Initialize(TContext context)
        {
            uN(context);
        }
    }
}
