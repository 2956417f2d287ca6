/*
 * Builds a URL from a base address plus a map of parameter names to value lists. It emits either
 * one name=value pair per value or, when joinValues is set, one pair whose values are joined with
 * commas. Values, but never names, pass through StringHelper.hj when encodeValues is set.
 */
using System;

namespace SharePointConnector
{
	internal class QueryStringBuilder
	{
		private readonly string baseUrl;
		private bool encodeValues;
		private bool joinValues;
		private StringMap<string, ColumnList<string>> parameters;

		/// <summary>
		/// Puts "&amp;" before every pair except the first, then writes name=value.
		/// </summary>
		private void AppendParameter(TextBuilder builder, string name, string value, bool firstParameter)
		{
			bool first = firstParameter;
			if (!first)
			{
				builder.vc("&");
			}
			builder.vc(name);
			builder.vc("=");
			builder.vc(encodeValues ? StringHelper.hj(value) : value);
		}

		public override string ToString()
		{
			// With no parameters, the base URL is returned unchanged.
			bool condition = !(parameters.y() == 0);
			string result;
			if (!condition)
			{
				result = baseUrl;
			}
			else
			{
				var builder = new TextBuilder(baseUrl);
				Enumerator keys = parameters.U();
				// The separator depends on the base URL: "?" when it has no query yet, otherwise
				// "&". For example, "list?x=1" plus id=[5,6] gives "list?x=1&id=5&id=6".
				bool first = !baseUrl.Contains("?");
				builder.vc(first ? "?" : "&");
				// Reset so that AppendParameter does not add a second separator right after the
				// one just written.
				first = true;
				while (keys.gu())
				{
					var key = (string)keys.gA();
					condition = !joinValues;
					string value;
					if (!condition)
					{
						value = StringHelper.Ld(",", parameters.S(key));
						this.AppendParameter(builder, key, value, first);
						first = false;
					}
					else
					{
						// The enumerator is disposed in the finally block, the same as a foreach
						// loop would do.
						ColumnEnumerator2<string> enumerator = parameters.S(key).I();
						try
						{
							while (enumerator.MoveNext())
							{
								value = enumerator.Current;
								this.AppendParameter(builder, key, value, first);
								first = false;
							}
						}
						finally
						{
							condition = enumerator == null;
							bool hasEnumerator = !condition;
							if (hasEnumerator)
							{
								enumerator.Dispose();
							}
						}
					}
				}
				result = builder.ToString();
			}
			return result;
		}
	}
}
