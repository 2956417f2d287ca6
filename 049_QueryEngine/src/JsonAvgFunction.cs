using System;
using QueryEngine;

namespace QueryEngine
{
	/// <summary>
	/// The JSON_AVG function calculates the arithmetic mean (or average) of the values
	/// selected by a JSON path expression.
	/// The function is meaningful only for numeric values.
	/// </summary>
	internal class JsonAvgFunction: FunctionBase {
		public JsonAvgFunction() : base("JSON_AVG", 8, 1, 2) {
		}

		public override object Go(EvaluationContextBase context, object[] args) {
			ValidateArguments(args);

			// Every argument is converted to a string and passed along as part of the path.
			String[] xpath = new String[args.Length] ;
			for (int i=0;i<args.Length;++i) {
				Object item = args[i];
				xpath[i] = ValueCast.ToStringValue( item,null );
			}

			CellBatch values = JsonPathHelper.SelectValues(xpath);
			double sum = 0;
			int count = 0;
			foreach (Object o in values) {
				// Nulls count neither toward the sum nor toward the divisor.
				if (o != null) {
					count ++;
					// Each selected value is cast to String. A value that is not a string fails
					// the cast.
					String value = (String)o;
					try {
						sum += StringUtil.ParseDouble(value, 0);
					} catch(Exception) {
						throw ResourceMessages2.CreateException("Function",
							ResourceMessages2.FormatMessage( "The value {0} is not a numeric." , value));
					}
				}
			}

			// No non-null values gives null, which avoids dividing by zero.
			if(count == 0) {
				return null;
			}

			// Example: the values "2", "4" and null give a sum of 6 over a count of 2, which is
			// 3.0.
			return (object) (sum/count);
		}
	}
}
