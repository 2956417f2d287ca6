/*
 * Turns a table name or inline document text into an array of ICF entities. G first normalizes the
 * input with vE.nD and vE.na. It then classifies the result as XML (wrapped in angle brackets),
 * JSON (wrapped in braces or square brackets) or a temp-table name (containing "#temp" after the
 * first character). XML and JSON text is parsed into a CYK collector, and temp tables are read
 * from the Hz provider. s passes temp-table names to the provider's s method and ignores anything
 * else.
 */
using System;

namespace ljo230d
{
	internal class CYB
	{
		#region Public methods

		public static ICF[] G(Hz tempTableProvider, string tableNameOrJsonParam, string extraParseInfoParam, string schemaNameParam, bool tableRead, bool jsonRead)
		{
			ICF[] returnValue = null;
			string schemaText = vE.nD(tableNameOrJsonParam);
			schemaText = vE.na(schemaText);
			bool tempTable = false;
			bool xmlFile = false;
			bool jsonFile = false;
			// Input that is empty after normalization yields null, not an exception.
			if (vE.qq(schemaText))
			{
				return returnValue;
			}
			if (schemaText.StartsWith("<") && schemaText.EndsWith(">"))
			{
				xmlFile = true;
			}
			else if ((schemaText.StartsWith("{") && schemaText.EndsWith("}"))
				|| (schemaText.StartsWith("[") && schemaText.EndsWith("]")))
			{
				jsonFile = true;
			}
			else if (schemaText.ToLower().IndexOf("#temp") > 0)
			{
				schemaText = ImN.H(schemaText, 0, schemaText.ToLower().IndexOf("#temp"));
				tempTable = true;
			}
			// The format flag alone is not enough. XML text with tableRead false, or JSON text
			// with jsonRead false, falls through to the exception below.
			if (xmlFile && tableRead)
			{
				uWB fileTextParser = new IrN().w();
				YS fileTextXmlParser = new YS(fileTextParser);
				CYK list = new CYK();
				// The collector is attached before T parses the text, so it is in place to receive
				// the parsed rows.
				fileTextXmlParser.s(list);
				fileTextXmlParser.w(false);
				// Bare <Row> or <row> content is wrapped in an element named after the schema, so
				// that the "/schema/Row" path built on the next line has a root to match.
				if (!vE.qq(schemaNameParam)
					&& (schemaText.IndexOf("<Row>") == 0 || schemaText.IndexOf("<row>") == 0))
				{
					schemaText = "<" + schemaNameParam + ">" + schemaText + "</" + schemaNameParam + ">";
				}
				fileTextXmlParser.T(schemaText, (vE.qq(schemaNameParam) ? string.Empty : ("/" + schemaNameParam)) + "/Row");
				IIP<ICF> entityCollection = list.s();
				returnValue = new ICF[entityCollection.N()];
				for (int i3 = 0; i3 < entityCollection.N(); i3++)
				{
					returnValue[i3] = entityCollection.r(i3);
				}
			}
			else if (jsonFile && jsonRead)
			{
				uWB fileTextParser = new IrN().w();
				Sv fileTextJsonParser = new Sv(fileTextParser);
				CYK list = new CYK();
				fileTextJsonParser.c(list);
				fileTextJsonParser.KP(false);
				fileTextJsonParser.T(schemaText, "/json");
				IIP<ICF> entityCollection = list.s();
				returnValue = new ICF[entityCollection.N()];
				for (int i3 = 0; i3 < entityCollection.N(); i3++)
				{
					returnValue[i3] = entityCollection.r(i3);
				}
			}
			else if (tempTable && tempTableProvider != null)
			{
				returnValue = tempTableProvider.a(schemaText);
			}
			else
			{
				// This is reached for unrecognized text, for a disabled format, or for a temp
				// table when no provider was given.
				throw CNC.P("500", "The input for [{0}] was not recognized as a valid table name or aggregate.", new object[]
				{
					extraParseInfoParam
				});
			}
			return returnValue;
		}

		public static void s(Hz tempTableProvider, string tableNameOrJsonParam)
		{
			string schemaText = vE.nD(tableNameOrJsonParam);
			schemaText = vE.na(schemaText);
			// Uses the same "#temp" position rule as G.
			if (schemaText.ToLower().IndexOf("#temp") > 0 && tempTableProvider != null)
			{
				tempTableProvider.s(schemaText);
			}
		}
		#endregion
	}
}
