namespace rxo220B {
	///
	/// This class defines a boolean value.
	///
	internal sealed class fDD : fDf {

		private RelationalOperator condition;
		private int value;

		///
		/// Construct a boolean value with the specified relational condition.
		///
		/// @param CON relational condition
		/// @param value the value to which the specified condition is applied.
		///
		public fDD(RelationalOperator CON, bool value) {
			this.condition = CON;
			this.value = value ? 1 : 0;
		}

		///
		/// Apply relational condition to the value operand.
		///
		/// @param operand value to condition to, which may be null
		/// @return true if the value meets the condition, false otherwise.
		///
		public bool JJo(object operand) {
			if (operand is bool) {
				bool b = (bool) operand;
				int a = b ? 1 : 0;
				// Booleans compare as 0 and 1, so true is greater than false under ordering
				// operators.
				return this.condition.k(a - value);
			} else {
				return false;
			}
		}
	}
}
