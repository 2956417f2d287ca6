/*
 * Implements JSON_AVG: the whole argument array goes to JsonSumFunction.CollectValues, each
 * non-null entry is counted and converted with Xor.U, and the sum divided by the count is passed
 * to Xor.XC for the returned text.
 */
using System;

namespace Ldap.Scripts
{
	class JsonAvgFunction : FunctionBase, IFunction
	{
		public string GetDescription()
		{
			string text = "<rsb:info title='JSON_AVG(json, jsonpath)' desc='Computes the average value of a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.scripts.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8] or [1..12] are accepted. [x] selects all nodes.'/><output desc='Computes the average value of a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.' xsi:type='string'/></rsb:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length >= 1;
			checked
			{
				if (!flag)
				{
					throw ErrorFactory.c("JSON_AVG", "You must set at least one parameter.", new object[0]);
				}
				// A null document returns a null reference, not text.
				flag = (args[0] == null);
				string result;
				if (flag)
				{
					result = null;
				}
				else
				{
					ValueList values = JsonSumFunction.CollectValues(args);
					double sum = 0.0;
					int count = 0;
					foreach (object obj in values)
					{
						flag = (obj != null);
						if (flag)
						{
							count++;
							// The cast sits outside the try, so a non-string entry raises
							// InvalidCastException rather than the not-numeric message.
							string val = (string)obj;
							try
							{
								sum += Xor.U(val, 0.0);
							}
							catch (Exception)
							{
								throw new FunctionException("The value " + obj + " is not a numeric.");
							}
						}
					}
					// With no non-null entries the sum is still 0.0, so XC receives 0.0 and no
					// division takes place; entries 2, null and 4 that Xor.U reads as 2 and 4 give
					// count 2 and an average of 3.
					flag = (count == 0);
					if (flag)
					{
						result = Xor.XC(sum);
					}
					else
					{
						result = Xor.XC(sum / (double)count);
					}
				}
				return result;
			}
		}
	}
}
