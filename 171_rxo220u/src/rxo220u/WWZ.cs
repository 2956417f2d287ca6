/*
 * A binary-operator node. Evaluation records the operator in the tracker and evaluates both
 * operands. The two values then go to the operator's ok method, unless either one is an error
 * value. Ha writes the left text, the operator text and the right text without adding spaces or
 * parentheses. HN rewrites both operands in place and then builds a new node around them.
 */
using  rxo220u;

namespace rxo220u
{
	/// <summary>
	/// An expression combining two operands with a binary operator.
	/// </summary>
	internal class WWZ : WWu {
		private WWu left;
		private WWu right;
		private WVS op;
		public WWZ(WVS op, WWu left, WWu right, WSl context) : base(context) {
			this.left = left;
			this.right = right;
			this.op = op;
			this.R = context;
		}
		public WWu G() {
			return left;
		}
		public WWu C() {
			return right;
		}
		protected internal override object WQ(int row, int column, int sheet, CalculationEnvironment tracker) {
			// A missing operand is reported through the context and evaluates to WJR.g, without
			// calling the operator.
			if (left == null || right == null) {
				this.R.q(new WJf(WJe.a, "Argument is null."));
				return WJR.g;
			}
			tracker.V(op.j());
			tracker.K(op.PH());
			// Both operands are evaluated before either is checked, unlike WAS, which stops at the
			// first error. When both are errors, the left one is returned.
			object leftValue = left.WQ(row, column, sheet, tracker);
			object rightValue = right.WQ(row, column, sheet, tracker);
			if (leftValue is WJR)
				return leftValue;
			if (rightValue is WJR)
				return rightValue;
			return op.ok((new object[]{leftValue, rightValue}), this.R.dvo);
		}
		public override string Ha(int row, int column, int sheet) {
			ckS builder = new ckS();
			builder.Mg(left.Ha(row, column, sheet));
			builder.Mg(op.PD());
			builder.Mg(right.Ha(row, column, sheet));
			return builder.ToString();
		}
		/// <summary>
		/// The operand fields of this node are overwritten, so this node and the returned one end
		/// up sharing the rewritten children.
		/// </summary>
		public override WWu HN(int row, int column, int sheet) {
			if (left != null)
				left = left.HN(row, column, sheet);
			if (right != null)
				right = right.HN(row, column, sheet);
			return new WWZ(op, left, right, this.R);
		}
		public override void tc(WSl.Di visitor) {
			if (left != null)
				left.tc(visitor);
			if (right != null)
				right.tc(visitor);
		}
		public override void tB(WSl.Di visitor) {
			if (left != null)
				left.tB(visitor);
			if (right != null)
				right.tB(visitor);
		}
		public override object Clone() {
			return new WWZ(op, (WWu) left.Clone(), (WWu) right.Clone(), this.R);
		}
		public override void PW() {
			if (left != null)
				left.PW();
			if (right != null)
				right.PW();
		}
	}
}
