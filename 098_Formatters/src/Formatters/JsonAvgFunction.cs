/*
 * Implements JSON_AVG. The values JsonSelector.t selects from the arguments are converted with
 * HttpUtil.m and summed, and the sum is divided by the count of non-null values. The result is
 * returned through HttpUtil.Ta.
 */
using System;

namespace Formatters
{
	internal class JsonAvgFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='JSON_AVG(json, jsonpath)' desc='Computes the average value of a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8] or [1..12] are accepted. [x] selects all nodes.'/><output desc='Computes the average value of a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.' xsi:type='string'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 1)
			{
				throw ErrorFactory.L("JSON_AVG", "You must set at least one parameter.");
			}
			// A null JSON document returns null before any selection happens.
			if (args[0] == null)
			{
				return null;
			}
			ObjectList values = JsonSelector.t(args);
			double sum = 0.0;
			int count = 0;
			foreach (object obj in values)
			{
				// Null entries are skipped and not counted, so "2", null, "4" gives a sum of 6
				// over a count of 2, an average of 3.
				if (obj != null)
				{
					count++;
					string value = (string)obj;
					try
					{
						sum += HttpUtil.m(value, 0.0);
					}
					catch (Exception ex)
					{
						// A conversion failure stops the whole call, with the offending value
						// named in the message.
						throw new ConnectorException("The value " + obj + " is not a numeric.");
					}
				}
			}
			// With no counted values the sum is still 0.0, so 0.0 is passed to Ta instead of
			// dividing by zero.
			if (count == 0)
			{
				return HttpUtil.Ta(sum);
			}
			return HttpUtil.Ta(sum / (double)count);
		}
	}
}
