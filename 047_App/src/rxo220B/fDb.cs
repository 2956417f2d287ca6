namespace rxo220B {
	///
	/// This class defines a error value. The error type is one of:
	/// <UL>
	/// <LI>NULL</LI>
	/// <LI>DIV0</LI>
	/// <LI>VALUE</LI>
	/// <LI>REF</LI>
	/// <LI>NAME</LI>
	/// <LI>NUM</LI>
	/// <LI>NA</LI>
	/// </UL>
	///
	internal sealed class fDb : fDf {

		private RelationalOperator condition;
		private int errorCode;

		///
		/// Construct a error value with the specified relational condition.
		///
		/// @param CON relational condition
		/// @param value the value to which the specified condition is applied.
		///
		public fDb(RelationalOperator CON, fwS value) {
			condition = CON;
			errorCode = value.D();
		}

		///
		/// Apply relational condition to the operand value
		///
		/// @param operand value to condition to, which may be null
		/// @return true if the value meets the condition, false otherwise.
		///
		public bool JJo(object operand) {
			// The two errors F and v never match, either as criterion or as operand. Others
			// compare by their codes.
			if (operand is fwS) {
				if (errorCode == fwS.v.D() || errorCode == fwS.F.D()
					|| operand == fwS.F || operand == fwS.v) {
					return false;
				}
				int n = ((fwS) operand).D();
				// The comparison runs on the difference of the error codes, which ranks errors
				// under the ordering operators.
				return condition.k(n - errorCode);
			} else {
				return false;
			}
		}
	}
}
