/*
 * Implements JSON_EXTRACT. The caller's path is translated once into a slash-separated form rooted
 * at "/json" and cached in a static store. The translated path is then used with a fresh JsonQuery
 * loaded with the document. The selected node's text is returned with surrounding quotes handled,
 * or the query's B result is returned when xnode.j() is positive.
 */
using System;

namespace Formatters
{
	internal class JsonExtractFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='JSON_EXTRACT(json, jsonpath)' desc='Selects any value in a JSON array or object. The path to the array is specified in the jsonpath argument.  Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to extract.' required='true'/><input name='jsonpath' desc='The XPath used to select the nodes. The JSONPath must be a string constant. The values of the nodes selected will be returned in a token-separated list.' required='true'/><output desc='Selects any value in a JSON array or object. Return value is numeric or null.' xsi:type='string'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 2)
			{
				throw ErrorFactory.L("JSON_EXTRACT", "You must set at least two parameters.");
			}
			if (args[0] == null)
			{
				return null;
			}
			string data = args[0];
			string jpath = args[1];
			// root is computed from the untranslated path, true when it does not start with "/",
			// and is passed to evaluator.j.
			bool root = false;
			if (!jpath.StartsWith("/"))
			{
				root = true;
			}
			if (!JsonExtractFunction.pathCache.ContainsKey(jpath))
			{
				// The cache is checked again inside the lock, so a path stored by another thread
				// between the two checks is not translated twice.
				lock ("")
				{
					if (!JsonExtractFunction.pathCache.Contains(jpath))
					{
						string spath = jpath;
						string translatedpath = spath;
						if (spath.StartsWith("$"))
						{
							translatedpath = StringUtil.N(spath, 1);
						}
						else if (spath.StartsWith("x."))
						{
							translatedpath = StringUtil.N(spath, 1);
						}
						if (translatedpath.StartsWith(".["))
						{
							translatedpath = StringUtil.N(translatedpath, 1);
						}
						// Dots become slashes and each "[" gains a slash before it, so ".a.b[1]"
						// becomes "/a/b/[1]" and then "/json/a/b/[1]".
						translatedpath = translatedpath.Replace('.', '/');
						translatedpath = translatedpath.Replace("[", "/[");
						translatedpath = "/json" + translatedpath;
						JsonExtractFunction.pathCache.h(spath, translatedpath);
					}
				}
			}
			jpath = JsonExtractFunction.pathCache.K(jpath);
			// A new JsonQuery is created on every call, so only the path cache is shared between
			// calls.
			JsonQuery evaluator = new JsonQuery(null, new object());
			evaluator.h(true);
			evaluator.R(data);
			evaluator.j(root);
			JsonNode xnode = evaluator.v(jpath);
			if (xnode == null)
			{
				return null;
			}
			if (xnode.j() > 0)
			{
				evaluator.O(jpath);
				return evaluator.B();
			}
			string value = xnode.s();
			// A value that both starts and ends with a double quote is passed through StringUtil.Q
			// with 1 and Length - 1 before HttpUtil.TL.
			if ((value != null) && value.StartsWith("\"") && value.EndsWith("\""))
			{
				return HttpUtil.TL(StringUtil.Q(value, 1, value.Length - 1));
			}
			return HttpUtil.TL(value);
		}

		private static KeyValueStore<string, string> pathCache = new KeyValueStore<string, string>();
	}
}
