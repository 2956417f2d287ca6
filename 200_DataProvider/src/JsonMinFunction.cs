/*
 * Finds the smallest number in JSON data, following the same two branches as JSON_MAX with the
 * comparison reversed. A JsonResponseReader first argument selects the path branch, where
 * FindMinValue expands "[x]" markers recursively. Otherwise the arguments go through
 * JsonSumFunction.ExpandPaths and each string is converted and compared.
 */
using System;

namespace DataProvider
{
	internal class JsonMinFunction : ScalarFunction
	{
		public JsonMinFunction() : base("JSON_MIN", 8, 1, 2) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			JsonResponseReader jPObject = null;
			ValidateArguments(arg);

			string[] array = new string[arg.Length];
			for (int i = 0; i < arg.Length; i++)
			{
				object obj = arg[i];

				if (i == 0 && obj is JsonResponseReader)
				{
					jPObject = (JsonResponseReader)obj;
				}
				else
				{
					array[i] = Functions.VN(obj, null);
				}
			}

			object result;
			if (jPObject != null)
			{
				try
				{
					string path = array.Length > 1 ? array[1] : null;
					path = JsonCountFunction.NormalizePath(path);
					result = GetMinValue(jPObject, path);
				}
				catch (Exception ex)
				{
					// Either the data source or its event log may be null. Either one being null
					// suppresses the log entry, but the result is still null.
					IDatabase ushp = executionContext.GetDataSource();
					if (ushp != null)
					{
						Logger conn = ushp.GetEventLog();
						if (conn != null)
						{
							conn.a(3, LogEntry.FuncErrorLog, "{0}: {1}", "JSON_MIN", ExceptionFormatter.T(ex));
						}
					}

					result = null;
				}
			}
			else
			{
				TypeMappingList jsonArray = JsonSumFunction.ExpandPaths(array);
				double? min = null;
				foreach (string value in jsonArray)
				{
					// Entries for which StringUtil.vO holds are skipped, which leaves min null
					// when nothing is compared.
					if (!StringUtil.vO(value))
					{
						try
						{
							double x = Functions.VS(value, 0d);
							if (min == null)
							{
								min = x;
							}
							else if (x < (double)min)
							{
								min = x;
							}
						}
						catch (Exception)
						{
							// Any exception from the conversion is replaced by a function error
							// that names the offending value.
							throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The value {0} is not a numeric.", value), new object[0]);
						}
					}
				}

				result = min;
			}

			return result;
		}

		private static double GetMinValue(JsonResponseReader jPObject, string path)
		{
			object valueObject = FindMinValue(jPObject, path);
			double result;
			if (valueObject == null)
			{
				// No matching value gives 0 rather than null, so an empty match cannot be told
				// apart from a real 0.
				result = 0d;
			}
			else
			{
				result = (double)valueObject;
			}

			return result;
		}

		private static object FindMinValue(JsonResponseReader jPObject, string path)
		{
			object result;

			// Each level splits at the first "[x]" only: the prefix ends at its index and the
			// suffix starts at index + 3. It then recurses once per index from 0 up to
			// jPObject.P(), so two markers nest two levels deep.
			if (path.Contains("[x]"))
			{
				object min = null;

				int pathLength = path.Length;
				int index = path.IndexOf("[x]");
				string beforeIndexStringPath = StringSlicer.g(path, 0, index);
				string afterIndexStringPath = StringSlicer.g(path, index + "[x]".Length, pathLength);
				jPObject.l(beforeIndexStringPath);
				int numValues = jPObject.P();
				for (int i = 0; i < numValues; i++)
				{
					SqlBuilder sb = new SqlBuilder();
					sb.NM(beforeIndexStringPath);
					sb.NM("[");
					sb.NM(i);
					sb.NM("]");
					sb.NM(afterIndexStringPath);
					object x = FindMinValue(jPObject, sb.ToString());
					// A null result for an index is ignored, and min changes only on a strictly
					// smaller value.
					if (x != null)
					{
						if (min == null)
						{
							min = x;
						}
						else if ((double)x < (double)min)
						{
							min = x;
						}
					}
				}

				result = min;
			}
			else
			{
				bool hasValue = jPObject.g(path);
				if (!hasValue)
				{
					result = null;
				}
				else
				{
					jPObject.l(path);
					string value = jPObject.o();
					if (StringUtil.St(value))
					{
						result = StringUtil.tr(jPObject.o(), 0d);
					}
					else
					{
						result = null;
					}
				}
			}

			return result;
		}
	}
}
