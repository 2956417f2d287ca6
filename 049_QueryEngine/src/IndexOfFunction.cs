/*
 * Hands the text and one or two further arguments, all as strings, to a shared ArgumentCombiner.
 * It returns the combiner's string answer converted to an int, with -1 as the conversion default.
 */
using QueryEngine;

namespace QueryEngine
{
	/// <summary>
	/// Implementation of the SQL function INDEXOF().
	/// </summary>
	internal class IndexOfFunction: FunctionBase {
		public IndexOfFunction() : base("INDEXOF", 11, 2, 3) {
		}

		/// <summary>
		/// 2 or 3 parameters are required.
		/// </summary>
		public override object Go(EvaluationContextBase context, object[] args)
		{
			ValidateArguments(args);

			if (IsNull(args[0]) || IsNull(args[1])) {
				return null;
			}

			string result;
			if (args.Length == 2) {
				string text = ValueCast.ToStringValue(args[0], null);
				result = combiner.Evaluate(text, new string[] { ValueCast.ToStringValue(args[1], null) });
			} else {
				string text = ValueCast.ToStringValue(args[0], null);
				result = combiner.Evaluate(text, new string[] { ValueCast.ToStringValue(args[1], null), ValueCast.ToStringValue(args[2], null) });
			}

			return ValueCast.ToInt(result, -1);
		}

		/// <summary>
		/// One combiner instance is static, so every call and every instance of this class shares
		/// it.
		/// </summary>
		private static ArgumentCombiner combiner = new ArgumentCombiner();
	}
}
