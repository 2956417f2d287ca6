/*
 * Implements JSON_COUNT. After the argument check and a shortcut that returns null for a null
 * document, it counts the non-null entries in the list JsonSelector.t builds from the arguments.
 * That count is returned through HttpUtil.Tj.
 */
namespace Formatters
{
	internal class JsonCountFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='JSON_COUNT(json, jsonpath)' desc='Returns the number of elements in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8] or [1..12] are accepted. [x] selects all nodes.'/><output desc='Returns the number of elements in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.' xsi:type='string'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 1)
			{
				throw ErrorFactory.L("JSON_COUNT", "You must set at least one parameter.");
			}
			if (args[0] == null)
			{
				return null;
			}
			ObjectList values = JsonSelector.t(args);
			int count = 0;
			// Null entries are not counted, so a selection of "a", null, "b" gives 2, and an empty
			// selection gives 0.
			foreach (object obj in values)
			{
				if (obj != null)
				{
					count++;
				}
			}
			return HttpUtil.Tj(count);
		}
	}
}
