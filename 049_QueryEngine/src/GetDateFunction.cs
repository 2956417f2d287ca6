using QueryEngine;

namespace QueryEngine
{
	/// <summary>
	/// Implementation of the SQL function GETDATE()
	/// </summary>
	internal class GetDateFunction: FunctionBase {
		/// <summary>
		/// No arguments at all (minimum 0, maximum 0).
		/// </summary>
		public GetDateFunction() : base("GETDATE", 6, 0, 0) {
		}

		/// <summary>
		/// No arguments are accepted
		/// </summary>
		public override object Go(EvaluationContextBase context, object[] args) {
			ValidateArguments(args);

			// GETDATE has no logic of its own; it returns exactly what CURRENT_TIMESTAMP returns.
			var function = new CurrentTimestampFunction();
			var result = function.Go(context, args);

			return result;
		}

	}
}
