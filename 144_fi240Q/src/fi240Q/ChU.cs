/*
 * Builds an OBG tree from a textual type description by recursive descent over CCO tokens. T wraps
 * the variable text in CCO and calls ParseType, which reads one token and dispatches on it. MAP,
 * STRUCT and ARRAY recurse into their inner types; decimal, varchar and char read their
 * parenthesised parameters. Any other token is turned into a data type code by CCF.j. Each leaf is
 * made by OBG.WP from an FFt holding fields of the query info, the rule name and the type details
 * returned by session.D, and every leaf passes the same resultName. For example,
 * "MAP<string,ARRAY<int>>" yields a map node whose value is an array node of int.
 */
using System;
using System.Collections.Generic;

namespace fi240Q
{
	internal class ChU
	{
		public static OBG T(string ruleName, string varName, string resultName, FBO queryInfo, eP session)
		{
			OBG result = ParseType(ruleName, new CCO(varName), resultName, queryInfo, session);
			return result;
		}

		/// <summary>
		/// Map, struct and array nodes receive varInfo.B() through C after they are built; the
		/// other types return directly.
		/// </summary>
		private static OBG ParseType(string ruleName, CCO varInfo, string resultName, FBO queryInfo, eP session)
		{
			OBG node;
			OYA typeInfo;
			OBG result;
			string typeName = varInfo.n();
			if (hdP.C(typeName, "MAP"))
			{
				node = ParseMap(ruleName, varInfo, resultName, queryInfo, session);
				node.C(varInfo.B());
				result = node;
				return result;
			}
			if (hdP.C(typeName, "STRUCT"))
			{
				node = ParseStruct(ruleName, varInfo, resultName, queryInfo, session);
				node.C(varInfo.B());
				result = node;
				return result;
			}
			if (hdP.C(typeName, "ARRAY"))
			{
				node = ParseArray(ruleName, varInfo, resultName, queryInfo, session);
				node.C(varInfo.B());
				result = node;
				return result;
			}
			if (hdP.C(typeName, "decimal"))
			{
				result = ParseDecimal(ruleName, varInfo, resultName, queryInfo, session);
				return result;
			}
			if (hdP.C(typeName, "varchar"))
			{
				result = ParseVarchar(ruleName, varInfo, resultName, queryInfo, session);
				return result;
			}
			if (hdP.C(typeName, "char"))
			{
				result = ParseChar(ruleName, varInfo, resultName, queryInfo, session);
				return result;
			}
			int dataType = CCF.j(typeName);
			typeInfo = session.D(dataType, null, null, null);
			result = OBG.WP(ruleName, new FFt(0, queryInfo.e(), queryInfo.j(), queryInfo.u(), ruleName, dataType, 0, typeInfo.e, typeInfo.b, typeInfo.r, false, true, false, true, false, false, false, resultName, (string)null, (IList<string>)null));
			return result;
		}

		/// <summary>
		/// Precision and scale are kept as strings, e.g. decimal(10,2) passes "10" and "2" as the
		/// third and fourth arguments of session.D. varInfo.Q is called with each expected
		/// delimiter in turn.
		/// </summary>
		private static OBG ParseDecimal(string ruleName, CCO varInfo, string resultName, FBO queryInfo, eP session)
		{
			varInfo.Q("(");
			string precision = varInfo.n();
			varInfo.Q(",");
			string scale = varInfo.n();
			varInfo.Q(")");
			int dataType = CCF.j("decimal");
			OYA typeInfo = session.D(dataType, null, precision, scale);
			OBG result = OBG.WP(ruleName, new FFt(0, queryInfo.e(), queryInfo.j(), queryInfo.u(), ruleName, dataType, 0, typeInfo.e, typeInfo.b, typeInfo.r, false, true, false, true, false, false, false, resultName, (string)null, (IList<string>)null));
			return result;
		}

		/// <summary>
		/// The length goes to session.D as its second argument.
		/// </summary>
		private static OBG ParseVarchar(string ruleName, CCO varInfo, string resultName, FBO queryInfo, eP session)
		{
			varInfo.Q("(");
			string length = varInfo.n();
			varInfo.Q(")");
			int dataType = CCF.j("varchar");
			OYA typeInfo = session.D(dataType, length, null, null);
			OBG result = OBG.WP(ruleName, new FFt(0, queryInfo.e(), queryInfo.j(), queryInfo.u(), ruleName, dataType, 0, typeInfo.e, typeInfo.b, typeInfo.r, false, true, false, true, false, false, false, resultName, (string)null, (IList<string>)null));
			return result;
		}

		/// <summary>
		/// Handled the same way as varchar, with the char type code.
		/// </summary>
		private static OBG ParseChar(string ruleName, CCO varInfo, string resultName, FBO queryInfo, eP session)
		{
			varInfo.Q("(");
			string length = varInfo.n();
			varInfo.Q(")");
			int dataType = CCF.j("char");
			OYA typeInfo = session.D(dataType, length, null, null);
			OBG result = OBG.WP(ruleName, new FFt(0, queryInfo.e(), queryInfo.j(), queryInfo.u(), ruleName, dataType, 0, typeInfo.e, typeInfo.b, typeInfo.r, false, true, false, true, false, false, false, resultName, (string)null, (IList<string>)null));
			return result;
		}

		/// <summary>
		/// The key is parsed with an empty rule name and must satisfy F(), otherwise tW is thrown.
		/// The value type, also parsed with an empty name, is what WU receives.
		/// </summary>
		private static OBG ParseMap(string ruleName, CCO varInfo, string resultName, FBO queryInfo, eP session)
		{
			varInfo.Q("<");
			OBG keyType = ParseType("", varInfo, resultName, queryInfo, session);
			if (!keyType.F())
			{
				throw new tW("", "The key type must be a primitive type in map.");
			}
			varInfo.Q(",");
			OBG node = OBG.WU(ruleName, ParseType("", varInfo, resultName, queryInfo, session));
			varInfo.Q(">");
			OBG result = node;
			return result;
		}

		/// <summary>
		/// Each field is read as name, ":", type, then one more token. A "," continues the loop;
		/// any other token, or null, ends it. The closing "&gt;" is consumed as that last token, so
		/// no separate Q("&gt;") call follows as it does in map and array.
		/// </summary>
		private static OBG ParseStruct(string ruleName, CCO varInfo, string resultName, FBO queryInfo, eP session)
		{
			varInfo.Q("<");
			OBG node = OBG.B(ruleName);
			string fieldName;
			while (true)
			{
				fieldName = varInfo.n();
				varInfo.Q(":");
				OBG field = ParseType(fieldName, varInfo, resultName, queryInfo, session);
				string separator = varInfo.n();
				node.F(field);
				if (!(separator != null && separator.Equals(",")))
				{
					break;
				}
			}
			OBG result = node;
			return result;
		}

		/// <summary>
		/// The element type is parsed with an empty rule name and wrapped by OBG.D with 0 as its
		/// third argument.
		/// </summary>
		private static OBG ParseArray(string ruleName, CCO varInfo, string resultName, FBO queryInfo, eP session)
		{
			varInfo.Q("<");
			OBG elementType = ParseType("", varInfo, resultName, queryInfo, session);
			OBG node = OBG.D(ruleName, elementType, 0);
			varInfo.Q(">");
			OBG result = node;
			return result;
		}
	}
}
