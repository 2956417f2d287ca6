/*
 * A parenthesised expression node. It evaluates to exactly what its inner node evaluates to, so
 * the parentheses only show up in the formula text from Ha. Rewriting, visitor passes and PW all
 * forward to the inner node.
 */
using rxo220u;

namespace rxo220u
{
	/// <summary>
	/// An expression enclosed in parentheses.
	/// </summary>
	internal sealed class WAW : WWu {
		private WWu inner;
		public WAW(WWu inner, WSl context) : base(context) {
			this.inner = inner;
			this.R = context;
		}
		protected internal override object WQ(int row, int column, int sheet, CalculationEnvironment tracker) {
			object result = this.inner.WQ(row, column, sheet, tracker);
			return result;
		}
		public override string Ha(int row, int column, int sheet) {
			ckS builder = new ckS();
			builder.Mg("(");
			builder.Mg(this.inner.Ha(row, column, sheet));
			builder.Mg(")");
			return builder.ToString();
		}
		public override WWu HN(int row, int column, int sheet) {
			// The rewritten result becomes the wrapped node.
			WWu rewritten = this.inner;
			// A null inner node is carried into the new wrapper unchanged.
			if (this.inner != null)
				rewritten = this.inner.HN(row, column, sheet);
			return new WAW(rewritten, this.R);
		}
		public override void tc(WSl.Di visitor) {
			if (this.inner != null)
				this.inner.tc(visitor);
		}
		public override void tB(WSl.Di visitor) {
			if (this.inner != null)
				this.inner.tB(visitor);
		}
		public override object Clone() {
			// The inner node is cloned, not shared.
			return new WAW((WWu) this.inner.Clone(), this.R);
		}
		public override void PW() {
			if (this.inner != null)
				this.inner.PW();
		}
	}
}
