/*
 * Defines the base of the formula expression tree and the unary-operator node WWk. Subclasses
 * override WQ to evaluate at a row, column and sheet with a CalculationEnvironment, and Ha to
 * render formula text. HN rewrites a node for a position, tc and tB pass a visitor down to the
 * children, and Clone and PW are also overridable. The base throws NotSupportedException for WQ,
 * Ha and Clone and does nothing for the rest. The static instances o, m and r are shared markers
 * compared by reference.
 */
using System;




using  rxo220u;

namespace rxo220u
{
	/// <summary>
	/// Base of the spreadsheet formula expression tree.
	/// </summary>
	internal class WWu : ICloneable {
		/// <summary>
		/// WAA stores o after a failed parse and treats m as the placeholder that starts a parse,
		/// and WAS compares arguments against r to spot an empty argument. These markers are plain
		/// WWu instances, so evaluating one throws.
		/// </summary>
		public static WWu o = new WWu(null);
		public static WWu m = new WWu(null);
		public static WWu r = new WWu(null);
		protected internal WSl R = null;
		protected internal WWu(WSl context) {
			this.R = context;
		}
		/// <summary>
		/// Starts evaluation with a fresh CalculationEnvironment, which each node then passes down
		/// to its children.
		/// </summary>
		public virtual object S(int row, int column, int sheet) {
			return this.WQ(row, column, sheet, new CalculationEnvironment());
		}
		public static object E = new object();
		protected internal virtual object WQ(int row, int column, int sheet, CalculationEnvironment tracker) {
			throw new NotSupportedException();
		}
		public virtual string Ha(int row, int column, int sheet) {
			throw new NotSupportedException();
		}
		public virtual WWu HN(int row, int column, int sheet) {
			return this;
		}
		public virtual void tc(WSl.Di visitor) {
		}
		public virtual void tB(WSl.Di visitor) {
		}
		public virtual object Clone() {
			throw new NotSupportedException();
		}
		public virtual void PW() {
		}
	}
	internal sealed class WWk : WWu {
		private WWu operand;
		private WVc op;
		public WWk(WVc op, WWu operand, WSl context) : base(context) {
			this.operand = operand;
			this.op = op;
			this.R = context;
		}
		protected internal override object WQ(int row, int column, int sheet, CalculationEnvironment tracker) {
			tracker.V(op.j());
			tracker.K(op.PH());
			object[] values = (new object[]{operand.WQ(row, column, sheet, tracker)});
			// An error operand is returned unchanged rather than passed to the operator.
			return values[0] is WJR?values[0] : op.ou(values, this.R.dvo);
		}
		public override string Ha(int row, int column, int sheet) {
			ckS builder = new ckS();
			// WVV operators are written after their operand and WVX or WVt operators before it;
			// any other operator type renders as an empty string.
			if (op is WVV) {
				builder.Mg(operand.Ha(row, column, sheet));
				builder.Mg(op.PD());
			}
			else if (op is WVX || op is WVt) {
				builder.Mg(op.PD());
				builder.Mg(operand.Ha(row, column, sheet));
			}
			return builder.ToString();
		}
		/// <summary>
		/// The operand field is overwritten before the new node is built, so both nodes share the
		/// rewritten operand.
		/// </summary>
		public override WWu HN(int row, int column, int sheet) {
			if (operand != null)
				operand = operand.HN(row, column, sheet);
			return new WWk(op, operand, this.R);
		}
		public override void tc(WSl.Di visitor) {
			if (operand != null)
				operand.tc(visitor);
		}
		public override void tB(WSl.Di visitor) {
			if (operand != null)
				operand.tB(visitor);
		}
		public override object Clone() {
			return new WWk(op, (WWu) operand.Clone(), this.R);
		}
		public override void PW() {
			if (operand != null)
				operand.PW();
		}
	}
}
