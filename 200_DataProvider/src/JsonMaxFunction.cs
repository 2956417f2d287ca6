/*
 * Finds the largest number in JSON data. If the first argument is a JsonResponseReader, the second
 * is a path whose "[x]" markers FindMaxValue expands recursively over every index. Otherwise all
 * arguments go to JsonSumFunction.ExpandPaths and the returned strings are compared. Errors in the
 * reader branch are passed to the event log and give null, while a non-numeric string in the other
 * branch throws.
 */
using System;

namespace DataProvider
{
	internal class JsonMaxFunction : ScalarFunction
	{
		public JsonMaxFunction() : base("JSON_MAX", 8, 1, 2) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			JsonResponseReader jPObject = null;
			ValidateArguments(arg);

			string[] array = new string[arg.Length];
			for (int i = 0; i < arg.Length; i++)
			{
				object obj = arg[i];

				// Only index 0 can be taken as a reader, and array[0] then stays null.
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
					// The reader branch reads the path from the second argument; without one, the path is
					// null and the call gives null.
					path = JsonCountFunction.NormalizePath(path);

					result = GetMaxValue(jPObject, path);
				}
				catch (Exception ex)
				{
					IDatabase ushp = executionContext.GetDataSource();
					if (ushp != null)
					{
						Logger conn = ushp.GetEventLog();
						if (conn != null)
						{
							conn.a(3, LogEntry.FuncErrorLog, "{0}: {1}", "JSON_MAX", ExceptionFormatter.T(ex));
						}
					}

					result = null;
				}
			}
			else
			{
				TypeMappingList jsonArray = JsonSumFunction.ExpandPaths(array);
				double? max = null;
				foreach (string value in jsonArray)
				{
					// Entries for which StringUtil.vO holds are skipped, and if none remain, max
					// stays null.
					if (!StringUtil.vO(value))
					{
						try
						{
							double x = Functions.VS(value, 0d);
							if (max == null)
							{
								max = x;
							}
							else if (x > (double)max)
							{
								max = x;
							}
						}
						catch (Exception)
						{
							throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The value {0} is not a numeric.", value), new object[0]);
						}
					}
				}

				result = max;
			}

			return result;
		}

		private static double GetMaxValue(JsonResponseReader jPObject, string path)
		{
			object valueObject = FindMaxValue(jPObject, path);
			double result;
			// No match gives 0 here, so the reader branch returns 0 where the string branch would
			// return null.
			if (valueObject == null)
			{
				result = 0d;
			}
			else
			{
				result = (double)valueObject;
			}

			return result;
		}

		private static object FindMaxValue(JsonResponseReader jPObject, string path)
		{
			object result;

			// Each call handles only the first "[x]". The prefix ends at its index and the suffix
			// starts at index + 3. The recursion gets a path made of prefix, "[", i, "]" and
			// suffix, which leaves any later marker for the next level down.
			if (path.Contains("[x]"))
			{
				object max = null;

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
					object x = FindMaxValue(jPObject, sb.ToString());
					// Null results are ignored, and only a strictly greater value replaces max, so
					// ties keep the first one found.
					if (x != null)
					{
						if (max == null)
						{
							max = x;
						}
						else if ((double)x > (double)max)
						{
							max = x;
						}
					}
				}

				result = max;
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
