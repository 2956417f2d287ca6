/*
 * Adds up numbers from JSON data by one of two routes, chosen by the first argument. A
 * JsonResponseReader makes SumValues walk a path, expanding each "[x]" recursively and adding 0
 * for missing leaves; failures are passed to the event log and turned into null. Any other first
 * argument sends all converted arguments to ExpandPaths, which reads a bracketed selector and
 * returns one string per selected element. JSON_MAX and JSON_MIN reuse ExpandPaths for their own
 * string branch.
 */
using System;

namespace DataProvider
{
	internal class JsonSumFunction : ScalarFunction
	{
		public JsonSumFunction() : base("JSON_SUM", 8, 1, 2) {}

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
				// Unlike JSON_MAX and JSON_MIN, the path is read and normalized before the try, so
				// exceptions here propagate instead of being logged.
				string path = array[1];
				path = JsonCountFunction.NormalizePath(path);

				try
				{
					result = SumValues(jPObject, path);
				}
				catch (Exception ex)
				{
					IDatabase ushp = executionContext.GetDataSource();
					if (ushp != null)
					{
						Logger conn = ushp.GetEventLog();
						if (conn != null)
						{
							conn.a(3, LogEntry.FuncErrorLog, "{0}: {1}", "JSON_SUM", ExceptionFormatter.T(ex));
						}
					}

					result = null;
				}
			}
			else
			{
				TypeMappingList jsonArray = ExpandPaths(array);
				object obj = null;
				double sum = 0d;
				foreach (object value in jsonArray)
				{
					if (value != null)
					{
						string dataString = (string)value;
						try
						{
							sum += StringUtil.tr(dataString, 0d);
						}
						catch (Exception)
						{
							throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The value {0} is not a numeric.", dataString), new object[0]);
						}
						// obj is set only after a non-null value has been added. The result is
						// therefore null when the list is empty or every entry is null, and a
						// boxed double otherwise.
						obj = sum;
					}
				}

				result = obj;
			}

			return result;
		}

		public static TypeMappingList ExpandPaths(string[] p)
		{
			try
			{
				string path = p[0];
				// When StringUtil.vO holds for the first entry, an empty list is returned before
				// the path is parsed.
				if (StringUtil.vO(path))
				{
					return new TypeMappingList();
				}

				string jPath = "";
				if (p.Length >= 2)
				{
					jPath = p[1];
				}

				// Expressions that do not start with "/" select by zero-based position, while
				// "/"-rooted ones are one-based, as rangeIndex below shows.
				bool useNames = false;
				if (!jPath.StartsWith("/"))
				{
					useNames = true;
				}
				if (jPath.StartsWith("$"))
				{
					jPath = StringSlicer.j(jPath, 1);
				}

				SqlBuilder basePath = new SqlBuilder();
				SqlBuilder sufPath = new SqlBuilder();
				string arrayRangeString = "";
				basePath.NM("/json/");
				int begIndex = jPath.IndexOf("[");
				int endIndex = jPath.IndexOf("]");
				// Only the first "[" and the first "]" are used. The text before them goes under
				// "/json/" as the base and the text after them becomes the suffix; both have dots
				// turned into slashes, and a separating slash is added where missing.
				if (begIndex != -1 && endIndex != -1)
				{
					string baseSection = StringSlicer.g(jPath, 0, begIndex).Replace('.', '/');
					basePath.NM(baseSection);
					if (!baseSection.EndsWith("/") && baseSection.Length > 0)
					{
						basePath.NM("/");
					}
					string sufSection = StringSlicer.j(jPath, endIndex + 1).Replace('.', '/');
					if (!sufSection.StartsWith("/") && sufSection.Length > 0)
					{
						sufPath.NM("/");
					}
					sufPath.NM(sufSection);
					arrayRangeString = StringSlicer.g(jPath, begIndex + 1, endIndex);
				}
				bool specificElements = false;
				bool rangeFollowed = false;
				int startRange = -1;
				int endRange = -1;
				try
				{
					// The selector takes several forms. "a..b" sets a range, where an end that
					// cannot be parsed stays -1 and means no upper bound. Text for which
					// StringSlicer.I with "x" holds selects every element, and any other text is a
					// single index. Empty or absent brackets also select every element.
					if (arrayRangeString.Length > 0)
					{
						int r_iBeg = arrayRangeString.IndexOf("..");
						if (r_iBeg > -1)
						{
							rangeFollowed = true;
							string r_1Start = StringSlicer.g(arrayRangeString, 0, r_iBeg);
							startRange = StringUtil.tk(r_1Start, -1);
							string r_1End = StringSlicer.j(arrayRangeString, r_iBeg + 2);
							endRange = StringUtil.tk(r_1End, -1);
						}
						else if (StringSlicer.I(arrayRangeString, "x"))
						{
							specificElements = true;
						}
						else
						{
							startRange = StringUtil.tk(arrayRangeString, -1);
						}
					}
					else
					{
						specificElements = true;
					}
				}
				catch (DetailedException whe)
				{
					throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Invalid path :{0}, {1}.", jPath, ExceptionFormatter.T(whe)), new object[0]);
				}

				JsonDocument jsonProcessor;
				jsonProcessor = new JsonDocument(null, new object());
				jsonProcessor.E(true);
				jsonProcessor.B(path);
				jsonProcessor.s(useNames);
				TypeMappingList returnValue = new TypeMappingList();
				JsonNode2 jsonNode = jsonProcessor.x(basePath.ToString());
				if (jsonNode != null)
				{
					int nodeCount = jsonNode.C();
					for (int i = 0; i < nodeCount; i++)
					{
						// With four nodes and selector "[2..3]", a name-based path checks
						// rangeIndex 0 to 3 and keeps 2 and 3, which are the third and fourth
						// nodes. A "/"-rooted path checks 1 to 4 and keeps 2 and 3, which are the
						// second and third nodes.
						int rangeIndex = useNames ? i : i + 1;
						bool canAdd = false;
						if (rangeFollowed)
						{
							if (rangeIndex >= startRange)
							{
								if (rangeIndex <= endRange || endRange == -1)
								{
									canAdd = true;
								}
							}
						}
						else if (specificElements)
						{
							canAdd = true;
						}
						else if (rangeIndex == startRange)
						{
							canAdd = true;
						}
						if (canAdd)
						{
							string strValue = null;
							JsonNode2 val = jsonProcessor.x(basePath.ToString() + "[" + rangeIndex + "]" + sufPath.ToString());
							if (val != null)
							{
								strValue = val.g();
							}
							// A selected index whose lookup returns null still adds a null entry,
							// so positions are kept and callers skip the nulls.
							returnValue.Add(strValue);
						}
					}
				}

				return returnValue;
			}
			catch (Exception ex)
			{
				throw ErrorMessages2.CreateException("Function", ExceptionFormatter.T(ex), new object[0]);
			}
		}

		private static double SumValues(JsonResponseReader jPObject, string path)
		{
			double result;

			if (path.Contains("[x]"))
			{
				double sum = 0;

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
					sum += SumValues(jPObject, sb.ToString());
				}

				result = sum;
			}
			else
			{
				bool hasValue = jPObject.g(path);
				if (!hasValue)
				{
					result = 0;
				}
				else
				{
					jPObject.l(path);
					result = StringUtil.tr(jPObject.o(), 0d);
				}
			}

			return result;
		}
	}
}
