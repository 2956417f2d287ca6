/*
 * Named expression wrapping an optional boolean constant. Its value is the constant's value, or
 * the null marker when no constant is set.
 */
using System.Web;
using System.Security.Cryptography;
namespace QueryEngine {
    internal
    sealed class ColumnExpr: Expression, ISqlElement {
        private readonly BoolConstant value;

        /// <summary>
        /// The unnamed form passes null for both base arguments, so HasName reports false.
        /// </summary>
        public ColumnExpr(BoolConstant value): base(null, null) {
            this.value = value;
        }

        public ColumnExpr(string name, BoolConstant value): base(name, name) {
            this.value = value;
        }

        public override Expr GetInnerExpression() {
            Expr result = value;
            return result;
        }

        /// <summary>
        /// The copy shares the same constant instance with the original before CopyFrom is applied.
        /// </summary>
        public override object Clone() {
            ColumnExpr copy = new ColumnExpr(Name(), value);
            copy.CopyFrom(this);
            object result = copy;
            return result;
        }

        /// <summary>
        /// Comparison against a string never matches, whatever the argument.
        /// </summary>
        public override bool Equals(string other) {
            bool result = false;
            return result;
        }

        public override bool HasValue() {
            bool result = !(value == null);
            return result;
        }

        public override MarkerStyle GetValue() {
            MarkerStyle result;

            if (!(value == null)) {
                result = value.GetValue();
            } else {
                result = MarkerStyle.GetNull();
            }
            return result;
        }

        public override bool HasName() {
            bool result;

            if (!(Name() == null)) {
                result = true;
            } else {
                result = false;
            }
            return result;
        }
    }
}
