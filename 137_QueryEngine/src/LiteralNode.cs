/*
 * Leaf filter holding a column set. It never has a constant value, yields the null marker, does
 * not filter rows and passes itself to the visitor.
 */
using System.Web;
using System.Security.Cryptography;
namespace QueryEngine {
    internal
    sealed class LiteralNode: CaptureFilter {
        private readonly ColumnSet value;

        public LiteralNode(ColumnSet value) {
            this.value = value;
        }

        public override void Accept(IVisitor visitor) {
            visitor.Traverse((CaptureFilter)this);
        }

        public override bool HasValue() {
            bool result = false;
            return result;
        }

        public override MarkerStyle GetValue() {
            MarkerStyle result = MarkerStyle.GetNull();
            return result;
        }

        public override bool IsRowFiltered() {
            bool result = false;
            return result;
        }

        public override void ResolveChildren() {
        }

        public ColumnSet Value() {
            ColumnSet result = value;
            return result;
        }

        /// <summary>
        /// The clone shares the same column set instance with the original.
        /// </summary>
        public override object Clone() {
            object result = new LiteralNode(Value());
            return result;
        }
    }
}
