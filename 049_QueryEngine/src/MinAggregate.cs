/*
 * Implements MIN: Go returns the first parameter unchanged, or null when the parameter array is
 * null or empty.
 */
namespace QueryEngine {
	internal sealed class MinAggregate : AggregateFunction {
		#region constructors/destructors
		public MinAggregate(bool preferWideType) : base("MIN", -99, preferWideType) {
		}
		#endregion

		#region AggregateFunction Members
		public override object Go(EvaluationContextBase context, object[] parameters) {
			return (parameters != null && parameters.Length > 0) ? parameters[0] : null;
		}
		#endregion
	}
}
