/*
 * A constant boolean node: WQ returns the stored value at any position, and Ha renders it with
 * bool's default text, "True" or "False".
 */
using  rxo220u;

namespace rxo220u
{
	/// <summary>
	/// An expression representing a logical (boolean) value.
	/// </summary>
	internal sealed class WAY : WWu {
		public bool I;
		internal WAY(bool value, WSl context) : base(context) {
			I = value;
			this.R = context;
		}
		protected internal override object WQ(int row, int column, int sheet, CalculationEnvironment tracker) { return I; }
		public override string Ha(int row, int column, int sheet) {
			return "" + I;
		}
		public override object Clone() {
			return new WAY(I, this.R);
		}
	}
}
