/*
 * Implements AVG: Go converts the first parameter to a double (0.0 if it can't be converted) and
 * returns 0 when no parameters are passed.
 */
namespace QueryEngine {
	internal sealed class AverageAggregate : AggregateFunction {
		#region constructors/destructors
		public AverageAggregate(bool preferWideType) : base("AVG", -99, preferWideType) {
		}
		#endregion

		#region AggregateFunction Members
		public override object Go(EvaluationContextBase context, object[] parameters) {
			return (parameters != null && parameters.Length > 0) ? FunctionBase.ValueCast.ToDouble(parameters[0], 0.0) : 0;
		}
		#endregion
	}
}
