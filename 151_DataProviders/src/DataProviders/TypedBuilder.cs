/*
 * Base for builders that map a source to a TResult. Create222 chooses between a wrapper path and a
 * source path, and each goes through a Core method that rethrows any exception unchanged. The
 * constructor runs Initialize once.
 */
using System;

namespace DataProviders {
    internal abstract class TypedBuilder<TResult, TContext> : IMapper<TResult, TContext> {
        public abstract TResult Build();
        protected abstract TResult CreateFromSource(IVisitorTarget<TContext> source, TContext context);
        protected abstract TResult CreateFromWrapper(TreeNode<TContext> node, TContext context);
        protected abstract void Initialize(TContext context);
        /// <summary>
        /// Initialize is called here, before the derived constructor body runs, so overrides see
        /// derived fields only as their initializers left them.
        /// </summary>
        protected TypedBuilder(TContext context) {
            this.InitializeCore(context);
        }
        private TResult CreateFromSourceCore(IVisitorTarget<TContext> source, TContext context) {
            try {
                return this.CreateFromSource(source, context);
            } catch (Exception) {
                // throw; keeps the original stack trace, so callers see the subclass's exception
                // as it was raised.
                throw;
            }
        }
        private TResult CreateFromWrapperCore(TreeNode<TContext> node, TContext context) {
            try {
                return CreateFromWrapper(node, context);
            } catch (Exception) {
                throw;
            }
        }
        /// <summary>
        /// When Rf() is null, the source is treated as a TreeNode wrapper; otherwise the
        /// source-based path is used. A null source gets default(TResult).
        /// </summary>
        public TResult Create222(IVisitorTarget<TContext> source, TContext context) {
            TResult result;
            // A non-null source whose Rf() is null must be a TreeNode, or the cast below throws
            // InvalidCastException.
            bool hasTarget = !(source != null && source.Rf() == null);
            if (!hasTarget) {
                result = CreateFromWrapperCore((TreeNode<TContext>)source, context);
            } else {
                hasTarget = source != null;
                if (!hasTarget) {
                    TResult empty;
                    empty = default(TResult);
                    result = empty;
                } else {
                    result = CreateFromSourceCore(source, context);
                }
            }
            return result;
        }
        private void InitializeCore(TContext context) {
            this.Initialize(context);
        }
    }
}
