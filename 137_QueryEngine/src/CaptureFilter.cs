/*
 * Abstract base for filter expressions that can be visited, resolve their children and report
 * whether they filter rows.
 */
using System.Web;
using System.Security.Cryptography;
namespace QueryEngine {
    internal
    abstract class CaptureFilter: Expr, ISqlElement {
        public abstract bool IsRowFiltered();

        public abstract void ResolveChildren();

        public abstract void Accept(IVisitor visitor);

        protected override void CopyFrom(Expr source) {
        }
    }
}
