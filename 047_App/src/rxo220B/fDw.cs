namespace rxo220B {
	///
	/// This class defines a numeric value.
	///
	internal sealed class fDw : fDf {

		private bool ignoreCase;
		private RelationalOperator condition;
		private double value;

		///
		/// Construct a numeric value with the specified relational condition.
		///
		/// @param conditionType
		/// @param value
		/// @param ignoreCaseSensitive
		///
		public fDw(RelationalOperator conditionType, double value, bool ignoreCaseSensitive) {
			this.condition = conditionType;
			this.value = value;
			ignoreCase = ignoreCaseSensitive;
		}

		///
		/// Apply relational condition to the value operand.
		///
		/// @param operand value to condition to, which may be null
		/// @return true if the value meets the condition, false otherwise.
		///
		public bool JJo(object operand) {
			double[] d = new double[1];
			if (operand is string) {
				// Text never equals a number, so "<>" matches and the ordering operators fail
				// before any parsing is tried.
				switch(this.condition.q())
				{
					case 0:
					case 1:
						break;
					case 2:
						return true;
					default:
						return false;
				}
			}
			// Operands that do not parse as numbers never match.
			if (!fDt.e(operand, d, ignoreCase, false, true, false, true, false)) {
				return false;
			}
			return this.condition.k(d[0] - this.value);
		}
	}
}
