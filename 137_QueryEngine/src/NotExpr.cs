/*
 * Logical negation over a single expression. It folds to the opposite boolean when the inner value
 * is a known boolean and yields the null marker otherwise. It reports row filtering, and visiting
 * or cloning passes straight through to an inner filter.
 */
using System;
using System.Web;
using System.Security.Cryptography;
namespace QueryEngine {
    internal
    sealed class NotExpr: CaptureFilter {
        private readonly Expr inner;

        public NotExpr(Expr inner) {
            this.inner = inner;
        }

        public override bool IsRowFiltered() {
            bool result = true;
            return result;
        }

        public override void ResolveChildren() {
            CaptureFilter filter;

            if (inner is CaptureFilter) {
                filter = (CaptureFilter)inner;
                filter.ResolveChildren();
            }
        }

        /// <summary>
        /// Known exactly when the inner expression is known; GetValue may still return the null
        /// marker if that value is not a boolean.
        /// </summary>
        public override bool HasValue() {
            bool result = inner.HasValue();
            return result;
        }

        public override MarkerStyle GetValue() {
            MarkerStyle value;
            bool isTrue;
            MarkerStyle result;

            if (inner.HasValue()) {
                value = inner.GetValue();
                if (DataKind.Boolean == value.GetValueType()) {
                    isTrue = false;
                    // A read failure leaves isTrue false, so the result is TRUE.
                    try {
                        isTrue = value.GetBool(false);
                    } catch (System.Exception) {
                    }
                    if (isTrue) {
                        return new MarkerStyle(DataKind.Boolean, "FALSE");
                    }
                    return new MarkerStyle(DataKind.Boolean, "TRUE");
                }
            }
            result = MarkerStyle.GetNull();
            return result;
        }

        /// <summary>
        /// Only an inner filter is visited; the NOT node itself is never passed to the visitor.
        /// </summary>
        public override void Accept(IVisitor visitor) {
            if (inner is CaptureFilter) {
                ((CaptureFilter)inner).Accept(visitor);
            }
        }

        public Expr Inner() {
            Expr result = inner;
            return result;
        }

        public override object Clone() {
            Expr innerNode = Inner();
            object result;

            // An inner filter is deep-copied, while any other inner expression is shared.
            if (innerNode is CaptureFilter) {
                innerNode = (Expr)((CaptureFilter)innerNode).Clone();
            }
            result = new NotExpr(innerNode);
            return result;
        }
    }
}
