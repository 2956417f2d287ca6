/*
 * A function-call node. Evaluation records the function in the tracker and evaluates the arguments
 * from left to right. The values then go to the function through ov or He, depending on Po(). An
 * empty argument or an error value can end evaluation early, depending on what the function
 * accepts. Text rendering, HN rewriting, both visitor passes and PW all walk the argument array.
 */
using  rxo220u;

namespace rxo220u
{
	/// <summary>
	/// A function call expression with any number of arguments.
	/// </summary>
	internal sealed class WAS : WWu {
		private WAX function;
		private WWu[] args = new WWu[0];
		public WAS(WAX function, WWu[] args, WSl context) : base(context) {
			this.function = function;
			this.args = args;
			this.R = context;
		}
		protected internal override object WQ(int row, int column, int sheet, CalculationEnvironment tracker) {
			tracker.V(this.function.j());
			tracker.K(this.function.PH());
			object[] values = new object[this.args.Length];
			for (int p = 0;p < this.args.Length; p++) {
				// This checks the argument node against the shared empty-argument marker.
				if ((object) this.args[p] == (object) WWu.r && !this.function.tt(p))
					return WJR.J;
				values[p] = this.args[p].WQ(row, column, sheet, tracker);
				// If arguments (a, b, c) are given, b evaluates to an error and Pe() is false,
				// then c is never evaluated and b's error is returned.
				if (values[p] is WJR && !this.function.Pe())
					return values[p];
			}
			if (this.function.Po())
				return this.function.ov(values, this.R.dvo);
			return this.function.He(values, row, column);
		}
		public override string Ha(int row, int column, int sheet) {
			ckS builder = new ckS();
			builder.Mg("" + this.function.PD());
			builder.Mg("(");
			for (int p = 0;p < this.args.Length; p++) {
				if (p > 0)
					builder.Mg(",");
				builder.Mg(this.args[p].Ha(row, column, sheet));
			}
			builder.Mg(")");
			return builder.ToString();
		}
		/// <summary>
		/// The argument array is rewritten in place, so the new node and this one share that same
		/// array.
		/// </summary>
		public override WWu HN(int row, int column, int sheet) {
			// A null or empty argument list has nothing to rewrite, so the node returns itself.
			if (this.args == null || this.args.Length == 0)
				return this;
			for (int p = 0;p < this.args.Length; p++) {
				if (this.args[p] != null)
					this.args[p] = this.args[p].HN(row, column, sheet);
			}
			return new WAS(this.function, this.args, this.R);
		}
		public override void tc(WSl.Di visitor) {
			if (this.args == null || this.args.Length == 0)
				return ;
			for (int p = 0;p < this.args.Length; p++) {
				if (this.args[p] != null)
					this.args[p].tc(visitor);
			}
		}
		public override void tB(WSl.Di visitor) {
			if (this.args == null || this.args.Length == 0)
				return ;
			for (int p = 0;p < this.args.Length; p++) {
				if (this.args[p] != null)
					this.args[p].tB(visitor);
			}
		}
		public bool x() {
			if (this.function != null)
				return this.function.PN();
			return false;
		}
		public override object Clone() {
			// Unlike HN, Clone copies every argument, so the copy has its own argument array.
			WWu[] copies = new WWu[this.args.Length];
			for (int i = 0;i < this.args.Length; i++)
				copies[i] = (WWu) this.args[i].Clone();
			return new WAS(this.function, copies, this.R);
		}
		public override void PW() {
			if (this.args == null || this.args.Length <= 0)
				return ;
			for (int p = 0;p < this.args.Length; p++) {
				if (this.args[p] != null)
					this.args[p].PW();
			}
		}
	}
}
