using System;
using System.Data.Common;

namespace DataProvider{
	/// <summary>
	/// Registered as _ROW_NUMBER_; Evaluate always returns -1 and the result is never treated as
	/// deterministic.
	/// </summary>
	internal class RowNumberFunction : ScalarFunction {
		public RowNumberFunction() : base("_ROW_NUMBER_",11,0,1) {
		}
		
		public override Object Evaluate(FormulaContext c, Object[] f) {
			Object myrowid= -1;
			
			
			return myrowid;
		}
		
		
		/** Is this function deterministic
		  */
		public override bool IsDeterministic() {
			bool b=false;
			return b;
		}
	}//end of RowNumberFunction
} //end of namespace
