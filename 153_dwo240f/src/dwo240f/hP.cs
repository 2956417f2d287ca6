/*
 * Generates a schema script for an existing table from the connection's metadata and delivers it
 * in one of three ways. Exec builds the text through p, then writes it to FileName (with .rsd
 * appended when needed), else to the FileStream object, else to the filedata output. p reads the
 * table definition and columns with the _ignore_generateschemafiles setting switched on. It then
 * writes the api:info section (Js), one api:set line per rsdattr: input (a), and api:call blocks
 * for the five methods (y). Js keeps column attributes aligned: w collects each attribute as text
 * and records the widest text per property in lengths, and P pads every column row to those
 * widths.
 */
using System;

namespace dwo240f
{
	internal class hP : MelmeTro.RSBOperation
	{
		protected internal fk E;

		protected internal MelmeTro.RSBContext bkx;

		protected internal DJf bky;

		public string Info()
		{
			string result = "<rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">\r\n  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>\r\n  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate. If not set the FileData output is used instead.\" />\r\n  <input name=\"FileStream\"      desc=\"OutputStream to write the created schema.\"  streamoutput=\"true\"  />\r\n  <input name=\"SimplifyNames\"   desc=\"Whether to output simple names for columns or not. Default is to simplify.\"/>\r\n  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>\r\n  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>\r\n  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>\r\n  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>\r\n  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>\r\n  <output name=\"Result\"         desc=\"Returns Success or Failure.\"/>\r\n  <output name=\"FileData\"       desc=\"The generated schema encoded in base64. Only returned if FileName is not set.\"/>\r\n</rsb:info>";
			return result;
		}

		public virtual void Exec(MelmeTro.RSBContext context)
		{
			bkx = context;
			E = (fk)context.GetObject("connection");
			// The diskio call is made only when a FileName is given, that is, when the script goes
			// to a file.
			E.G("createschema", "CreateSchema");
			string input = context.GetInput("FileName");
			if (!LA.Gh(input))
			{
				E.G("diskio", "CreateSchema");
			}
			JDW stream = (JDW)context.GetObject("stream:FileStream");
			JqO builder = new JqO();
			p(builder);
			string text = builder.ToString();
			// FileName takes precedence over the stream, and the stream over the filedata output.
			if (!LA.Gh(input))
			{
				// Appends .rsd unless LA.oo reports the name already ends with it.
				if (!LA.oo(input, ".rsd", true))
				{
					input += ".rsd";
				}
				gsA.Q(context, text, input, 2, false);
			}
			else if (stream != null)
			{
				try
				{
					stream.kZ(LA.hj(text));
				}
				catch (System.IO.IOException ex)
				{
					throw new MelmeTro.RSBException("500", LA.hx(ex));
				}
				finally
				{
					// The stream is closed even when writing fails; errors from closing are
					// swallowed so they do not replace the IOException.
					try
					{
						stream.Ts();
					}
					catch (System.Exception)
					{
					}
				}
			}
			else
			{
				context.SetOutput("filedata", LA.sW(text));
			}
			context.SetOutput("result", "success");
			context.PushItem();
		}

		protected internal virtual void p(JqO sb)
		{
			string catalogname = LA.LU(bkx.GetInput("CatalogName"), null);
			string schema = LA.LU(bkx.GetInput("SchemaName"), null);
			string input = bkx.GetInput("TableName");
			try
			{
				// The setting is switched on only around the metadata lookups and reset to false
				// in the finally block even if a lookup throws; failures of the setting calls
				// themselves are ignored.
				E.Js("_ignore_generateschemafiles", "true");
			}
			catch (System.Exception)
			{
			}
			DDW[] columns;
			try
			{
				bky = JJ(catalogname, schema, input);
				// When FileName is set, l swaps the table name in the definition for one derived
				// from that path.
				bky = l(bky, bkx.GetInput("FileName"));
				columns = JD(catalogname, schema, input);
			}
			finally
			{
				try
				{
					E.Js("_ignore_generateschemafiles", "false");
				}
				catch (System.Exception)
				{
				}
			}
			sb.Pu("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/ns?v1\">\r\n");
			Js(sb, bky, columns);
			a(sb);
			y(sb, "GET", bkx.GetInput("GetOp"), bky);
			y(sb, "POST", bkx.GetInput("PostOp"), bky);
			y(sb, "MERGE", bkx.GetInput("MergeOp"), bky);
			y(sb, "DELETE", bkx.GetInput("DeleteOp"), bky);
			y(sb, "GETDELETED", bkx.GetInput("GetDeletedOp"), bky);
			sb.Pu("</api:script>");
		}

		protected internal virtual void y(JqO sb, string method, string op, DJf rsdd)
		{
			// For a VIEW only the GET block is written; BuildOperationScript returns empty text
			// when the op input is blank, so methods without an op add nothing.
			if (!LA.NL(rsdd.v(), "VIEW") || LA.NL("GET", method))
			{
				sb.Pu(BuildOperationScript(method, op));
			}
		}

		protected internal virtual void a(JqO sb)
		{
			MelmeTro.RSBItem item = bkx.CreateItem();
			// Each input named rsdattr:X becomes attribute X on a scratch item and is later
			// written as an api:set line.
			string[] array = bkx.GetInputItem().ListAttrs("rsdattr:*");
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];
				item.SetAttr(JqD.H(text, "rsdattr:".Length), bkx.GetInput(text));
			}
			if (!(null != item))
			{
				return;
			}
			array = item.ListAttrs();
			for (int j = 0; j < array.Length; j++)
			{
				string text2 = array[j];
				// Remains NULL if reading the attribute throws.
				string text3 = "NULL";
				try
				{
					text3 = item.GetAttr(text2);
				}
				catch (MelmeTro.RSBException)
				{
				}
				text3 = EscapeBackslashes(text3);
				sb.Pu("  <api:set attr=\"").Pu(LA.oK(text2, false, true)).Pu("\" value=\"")
					.Pu(text3)
					.Pu("\" />\r\n");
			}
		}

		protected internal virtual void Js(JqO sb, DJf tableDefinition, DDW[] columns)
		{
			// SimplifyNames defaults to true; the connection's UseSimpleNames is consulted only
			// then, so either one can turn simple names off.
			bool b = LA.LS(bkx.GetInput("SimplifyNames"), true);
			if (b)
			{
				b = LA.LS(E.Wu("UseSimpleNames"), true);
			}
			string text = k(b, tableDefinition.H(), true, false, false);
			string text2 = k(b, tableDefinition.b(), false, true, false);
			string text3 = k(b, tableDefinition.S(), false, false, true);
			sb.Pu("  <api:info title=\"" + text3 + "\" ");
			if (!LA.Gh(text))
			{
				sb.Pu("other:catalog=\"" + text + "\" ");
			}
			if (!LA.Gh(text2))
			{
				sb.Pu("other:schema=\"" + text2 + "\" ");
			}
			JqO otherAttrs = new JqO();
			y(tableDefinition, otherAttrs);
			// Adds a separator before other:version only when table-level other: attributes were
			// written.
			if (otherAttrs.i() > 0)
			{
				otherAttrs.Pu(" ");
			}
			otherAttrs.Pu(" other:version=\"").Pu("20").Pu("\"");
			sb.Pu("description=\"" + LA.Gv(LA.Gv(tableDefinition.x())) + "\"" + otherAttrs + ">\r\n");
			DPL<string, int> lengths = new DPL<string, int>();
			gEA<DPL<string, string>> columnItems = new gEA<DPL<string, string>>();
			gEA<DPL<string, string>> pseudoColumnItems = new gEA<DPL<string, string>>();
			for (int i = 0; i < columns.Length; i++)
			{
				DDW column = columns[i];
				bool flag = false;
				try
				{
					flag = LA.LS(column.ML("IsPseudoColumn"), false);
				}
				catch (System.Exception)
				{
				}
				// Pseudo columns are collected apart and written after a blank line as input
				// elements instead of attr elements.
				if (flag)
				{
					pseudoColumnItems.Add(w(lengths, column, bky.v(), b));
				}
				else
				{
					columnItems.Add(w(lengths, column, bky.v(), b));
				}
			}
			// Known properties come first in this fixed order; any other property seen in lengths,
			// such as other:* ones, is appended after them.
			gEA<string> order = new gEA<string>();
			order.Add("name");
			order.Add("xs:type");
			order.Add("key");
			order.Add("isrequired");
			order.Add("columnsize");
			order.Add("precision");
			order.Add("scale");
			order.Add("readonly");
			order.Add("references");
			order.Add("description");
			order.Add("isnullable");
			string[] array = LA.z<int>(lengths);
			foreach (string text4 in array)
			{
				if (!order.Contains(text4))
				{
					order.Add(text4);
				}
			}
			int spacer = 3;
			for (int j = 0; j < columnItems.Lq(); j++)
			{
				sb.Pu(P(spacer, lengths, order, columnItems.EN(j), false));
			}
			if (pseudoColumnItems.Lq() > 0)
			{
				sb.Pu("\r\n");
				for (int m = 0; m < pseudoColumnItems.Lq(); m++)
				{
					sb.Pu(P(spacer, lengths, order, pseudoColumnItems.EN(m), true));
				}
			}
			sb.Pu("  </api:info>\r\n\r\n");
		}

		protected internal static void y(DJf table, JqO loc)
		{
			// Clears the builder first, so loc holds only this table's other: attributes.
			loc.Q(0);
			string[] array = LA.so(table.BA());
			foreach (string text in array)
			{
				if (text.ToLower().StartsWith("other:"))
				{
					string text2 = table.ML(text);
					loc.Pu(" " + text.ToLower() + "=\"" + LA.Gv(text2) + "\"");
				}
			}
		}

		private static void AddItem(DPL<string, int> lengths, DPL<string, string> items, string prop, string val, bool forceAdd)
		{
			// Empty values are skipped unless forceAdd is set; name, xs:type, description and
			// other:* attributes are always written, even when empty.
			if (val.Length > 0 || forceAdd)
			{
				val = EscapeBackslashes(val);
				string text = prop + "=\"" + val + "\"";
				UpdateLength(lengths, prop, text);
				items.e(prop, text);
			}
		}

		/// <summary>
		/// Keeps, per property, the longest full text across all columns, e.g. name="Id" (9 chars)
		/// and name="CustomerName" (19 chars) leave 19.
		/// </summary>
		private static void UpdateLength(DPL<string, int> lengths, string prop, string str)
		{
			int val = 0;
			if (lengths.ContainsKey(prop))
			{
				val = lengths.S(prop);
			}
			lengths.e(prop, System.Math.Max(str.Length, val));
		}

		protected internal static DPL<string, string> w(DPL<string, int> lengths, DDW column, string view, bool simpleNames)
		{
			DPL<string, string> items = new DPL<string, string>();
			string prop = "name";
			string val = simpleNames ? LA.GY(column.U()) : LA.oK(column.U(), false, true);
			AddItem(lengths, items, prop, val, true);
			prop = "xs:type";
			val = gWf.EM(column.b());
			AddItem(lengths, items, prop, val, true);
			prop = "key";
			val = (column.sq() ? "true" : "");
			AddItem(lengths, items, prop, val, false);
			prop = "isrequired";
			val = LA.LU(column.ML("IsRequired"), "");
			AddItem(lengths, items, prop, val, false);
			string[] array = GetSizeValues(column);
			prop = "columnsize";
			val = array[0];
			AddItem(lengths, items, prop, val, false);
			prop = "precision";
			val = array[1];
			AddItem(lengths, items, prop, val, false);
			prop = "scale";
			val = array[2];
			AddItem(lengths, items, prop, val, false);
			prop = "readonly";
			val = GetReadOnly(column, view);
			AddItem(lengths, items, prop, val, false);
			prop = "references";
			val = LA.LU(column.sw(), "");
			AddItem(lengths, items, prop, val, false);
			prop = "description";
			val = LA.Gv(LA.LU(column.sR(), ""));
			AddItem(lengths, items, prop, val, true);
			prop = "isnullable";
			val = (column.sk() ? "true" : "");
			AddItem(lengths, items, prop, val, false);
			string[] array2 = column.BA();
			foreach (string text in array2)
			{
				string text2 = text.ToLower();
				if (text2.StartsWith("other:"))
				{
					string text3 = column.ML(text);
					AddItem(lengths, items, text2, LA.Gv(LA.Gv(text3)), true);
				}
			}
			return items;
		}

		private static string[] GetSizeValues(DDW column)
		{
			// The type code chosen decides which of size, precision and scale are filled; codes
			// not listed fill all three, and unfilled slots stay empty and are then dropped by
			// AddItem.
			int num = column.b();
			string[] array = new string[3]
			{
				"",
				"",
				""
			};
			switch (num)
			{
			case 8:
			case 10:
			case 11:
			case 12:
			case 14:
			case 15:
				array[0] = string.Concat(column.j());
				array[1] = string.Concat(column.p());
				break;
			case 1:
			case 3:
			case 5:
			case 16:
				array[0] = string.Concat(column.j());
				break;
			case 7:
			case 21:
				array[0] = string.Concat(column.j());
				array[1] = string.Concat(column.p());
				array[2] = string.Concat(column.t());
				break;
			case 6:
			case 17:
				array[0] = string.Concat(column.j());
				array[2] = string.Concat(column.t());
				break;
			default:
				array[0] = string.Concat(column.j());
				array[1] = string.Concat(column.p());
				array[2] = string.Concat(column.t());
				break;
			}
			return array;
		}

		private static string GetReadOnly(DDW column, string view)
		{
			string result = "";
			// For non-VIEW tables the value is always true or false and so is always written; for
			// views it is empty and omitted.
			if (!LA.NL(view, "VIEW"))
			{
				result = (column.sO() ? "true" : "false");
			}
			return result;
		}

		/// <summary>
		/// A blank value is returned unchanged; otherwise simpleNames chooses between LA.GY and
		/// LA.oK.
		/// </summary>
		protected internal virtual string k(bool simpleNames, string val, bool first, bool nameIsCatalog, bool nameIsSchema)
		{
			string result;
			if (LA.Gh(val))
			{
				result = val;
			}
			else
			{
				result = ((!simpleNames) ? LA.oK(val, false, true) : LA.GY(val));
			}
			return result;
		}

		/// <summary>
		/// Doubles each backslash, so a\b becomes a\\b.
		/// </summary>
		private static string EscapeBackslashes(string str)
		{
			if (LA.Gh(str))
			{
				return str;
			}
			JqO builder = new JqO();
			for (int i = 0; i < str.Length; i++)
			{
				char c = str[i];
				if (c == '\\')
				{
					builder.Pu('\\');
				}
				builder.Pu(c);
			}
			return builder.ToString();
		}

		private static string BuildOperationScript(string method, string opname)
		{
			string result = "";
			if (!LA.Gh(method) && !LA.Gh(opname))
			{
				result = "\r\n  <api:script method=\"{0}\">\r\n    <api:call op=\"{1}\">\r\n      <api:push/>\r\n    </api:call>\r\n  </api:script>\r\n";
				result = string.Format(result, method, opname);
			}
			return result;
		}

		/// <summary>
		/// Each present property is padded to its widest length plus spacer. With spacer 3 and a
		/// name width of 19, name="Id" (9 chars) is followed by 13 spaces. A property a row lacks,
		/// but that has a recorded width, becomes width+spacer blanks so later columns stay
		/// aligned. Both row prefixes are 8 characters wide, so pseudo and normal rows line up.
		/// </summary>
		protected internal static string P(int spacer, DPL<string, int> lengths, gEA<string> order, DPL<string, string> items, bool isPseudoColumn)
		{
			JqO builder = new JqO(isPseudoColumn ? "    <input  " : "    <attr   ");
			using (JAf<string> enumerator = order.H())
			{
				while (enumerator.MoveNext())
				{
					string current = enumerator.Current;
					if (items.ContainsKey(current))
					{
						string text = items.S(current);
						builder.Pu(text).Pu(Spaces(lengths.S(current) + spacer - text.Length));
					}
					else if (lengths.ContainsKey(current) && lengths.S(current) > 0)
					{
						builder.Pu(Spaces(lengths.S(current) + spacer));
					}
				}
			}
			builder.Pu("/>\r\n");
			return builder.ToString();
		}

		private static string Spaces(int len)
		{
			// len is never negative here because lengths holds the maximum text length for each
			// property.
			string result = new string(new char[len]).Replace('\0', ' ');
			return result;
		}

		protected internal virtual DDW[] JD(string catalogName, string schemaName, string tableName)
		{
			return IO.t((kE)E, catalogName, schemaName, tableName);
		}

		protected internal virtual DJf JJ(string catalogName, string schemaName, string tableName)
		{
			return IO.X((kE)E, catalogName, schemaName, tableName, true, false);
		}

		/// <summary>
		/// Returns tableDef unchanged when csvPath is blank or when building the renamed definition
		/// throws.
		/// </summary>
		public DJf l(DJf tableDef, string csvPath)
		{
			if (LA.Gh(csvPath))
			{
				return tableDef;
			}
			try
			{
				string name = LA.o(csvPath);
				return DJf.D(tableDef, tableDef.H(), tableDef.b(), name, tableDef.v(), tableDef.c(), tableDef.x(), tableDef.i());
			}
			catch (System.Exception)
			{
				return tableDef;
			}
		}
	}
}
