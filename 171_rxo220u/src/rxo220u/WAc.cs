using  rxo220u;

namespace rxo220u
{
	/// <summary>
	/// An expression representing a number.
	/// </summary>
	internal sealed class WAc : WWu {
		public double e;
		public WAc(double value, WSl context) : base(context) {
			e = value;
			this.R = context;
		}
		protected internal override object WQ(int row, int column, int sheet, CalculationEnvironment tracker) { return e; }
		/// <summary>
		/// Uses the default double formatting of the invariant culture.
		/// </summary>
		public override string Ha(int row, int column, int sheet) {
			return e.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
		public override object Clone() {
			return new WAc(e, this.R);
		}
	}
}
