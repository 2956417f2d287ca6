/*
 * Wraps a fixed WJR error value as an expression: evaluation returns the error itself at any
 * position, and Ha renders it through the error's O().
 */
using  rxo220u;

namespace rxo220u
{
	/// <summary>
	/// An expression wrapping an error value.
	/// </summary>
	internal sealed class WAJ : WWu {
		private WJR error;
		public WAJ(WJR value, WSl context) : base(context) {
			this.error = value;
			this.R = context;
		}
		protected internal override object WQ(int row, int column, int sheet, CalculationEnvironment tracker) {
			return (object) this.error;
		}
		public override string Ha(int row, int column, int sheet) {
			return this.error.O();
		}
		public WJR p() {
			return this.error;
		}
		/// <summary>
		/// The clone shares the same WJR value.
		/// </summary>
		public override object Clone() {
			return new WAJ(this.error, this.R);
		}
	}
}
