/*
 * Implements JSON_MAX. Each selected value that HttpUtil.To does not flag is converted with
 * HttpUtil.m and compared with the running maximum. The largest value is returned through
 * HttpUtil.Ta.
 */
using System;

namespace Formatters
{
	internal class JsonMaxFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='JSON_MAX(json, jsonpath)' desc='Gets the maximum value in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8] or [1..12] are accepted. [x] selects all nodes.'/><output desc='Gets the maximum value in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.' xsi:type='string'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 1)
			{
				throw ErrorFactory.L("JSON_MAX", "You must set at least one parameter.");
			}
			if (args[0] == null)
			{
				return null;
			}
			ObjectList values = JsonSelector.t(args);
			double res = 0.0;
			// found lets the first accepted value replace the 0.0 start, so all-negative input
			// such as "-5", "-2" yields -2 rather than 0.
			bool found = false;
			foreach (object obj in values)
			{
				string svalue = (string)obj;
				if (!HttpUtil.To(svalue))
				{
					try
					{
						double num = HttpUtil.m(svalue, 0.0);
						if (!found || num > res)
						{
							res = num;
							found = true;
						}
					}
					catch (Exception ex)
					{
						throw new ConnectorException("The value " + obj + " is not a numeric.");
					}
				}
			}
			// When no value is accepted, res is still 0.0 and that is what gets returned.
			return HttpUtil.Ta(res);
		}
	}
}
