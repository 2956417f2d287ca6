using System;
namespace fi200n
{
	/// <summary>
	/// Recursive parser for server type names such as nested MAP, STRUCT and ARRAY. Qualified names
	/// carry their parameters in parentheses.
	/// </summary>
	internal class WLD
	{
		/// <summary>
		/// Parses the type information of a column.
		/// </summary>
		/// <param name="name">column's label name</param>
		/// <param name="typeName">type name</param>
		/// <param name="table">database connection informations</param>
		/// <param name="properties">Properties for connections</param>
		/// <returns>Parent object of the type and its sub-objects</returns>
		public static ut I(string name, string typeName, Vbc table, Lj properties)
		{
			ut result = WLD.ParseType(name, new WLx(typeName), table, properties);
			return result;
		}
		/// <summary>
		/// parse type and its sub-types
		/// </summary>
		/// <param name="name">column's label name</param>
		/// <param name="parser">type which would be parsed</param>
		/// <param name="table">database connection informations</param>
		/// <param name="properties">Properties for connections</param>
		/// <returns>Parent object of the type and its sub-objects</returns>
		private static ut ParseType(string name, WLx parser, Vbc table, Lj properties)
		{
			string text = parser.p();
			ut utVar;
			ut result;
			// The order of checks matters: "varchar" must be tested before "char".
			if (iOs.O(text, "MAP"))
			{
				utVar = WLD.ParseMap(name, parser, table, properties);
				// Each complex type records the parser's state at the end of its parse through T.
				utVar.T(parser.F());
				result = utVar;
				return result;
			}
			if (iOs.O(text, "STRUCT"))
			{
				utVar = WLD.ParseStruct(name, parser, table, properties);
				utVar.T(parser.F());
				result = utVar;
				return result;
			}
			if (iOs.O(text, "ARRAY"))
			{
				utVar = WLD.ParseArray(name, parser, table, properties);
				utVar.T(parser.F());
				result = utVar;
				return result;
			}
			if (iOs.O(text, "decimal"))
			{
				result = WLD.ParseDecimal(name, parser, table, properties);
				return result;
			}
			if (iOs.O(text, "varchar"))
			{
				result = WLD.ParseVarchar(name, parser, table, properties);
				return result;
			}
			if (iOs.O(text, "char"))
			{
				result = WLD.ParseChar(name, parser, table, properties);
				return result;
			}
			// Every other token is treated as a primitive type name with default size information.
			int num = WLR.u(text);
			Vtt<string> vtt = new Vtt<string>();
			vtt.Add("SystemDataType");
			vtt.Add(xt.j(num));
			VEs vEs = properties.p(num, null, null, null);
			utVar = ut.I(name, new VOP(0, table.b(), table.k(), table.y(), name, num, 0, vEs.e, vEs.w, vEs.C, false, true, false, true, false, false, false, null, null, vtt));
			result = utVar;
			return result;
		}
		/// <summary>
		/// parse column typed as decimal type
		/// </summary>
		/// <param name="name">column's label name</param>
		/// <param name="parser">type which would be parsed</param>
		/// <param name="table">database connection informations</param>
		/// <param name="properties">Properties for connections</param>
		/// <returns>Parent object of the type and its sub-objects</returns>
		private static ut ParseDecimal(string name, WLx parser, Vbc table, Lj properties)
		{
			parser.j("(");
			string text = parser.p();
			parser.j(",");
			string text2 = parser.p();
			parser.j(")");
			int num = WLR.u("decimal");
			Vtt<string> vtt = new Vtt<string>();
			vtt.Add("SystemDataType");
			vtt.Add(xt.j(num));
			// Precision and scale are passed on as the raw token strings.
			VEs vEs = properties.p(num, null, text, text2);
			ut result = ut.I(name, new VOP(0, table.b(), table.k(), table.y(), name, num, 0, vEs.e, vEs.w, vEs.C, false, true, false, true, false, false, false, null, null, vtt));
			return result;
		}
		/// <summary>
		/// parse column typed as varchar type
		/// </summary>
		/// <param name="name">column's label name</param>
		/// <param name="parser">type which would be parsed</param>
		/// <param name="table">database connection informations</param>
		/// <param name="properties">Properties for connections</param>
		/// <returns>Parent object of the type and its sub-objects</returns>
		private static ut ParseVarchar(string name, WLx parser, Vbc table, Lj properties)
		{
			parser.j("(");
			string text = parser.p();
			parser.j(")");
			int num = WLR.u("varchar");
			Vtt<string> vtt = new Vtt<string>();
			vtt.Add("SystemDataType");
			vtt.Add(xt.j(num));
			VEs vEs = properties.p(num, text, null, null);
			return ut.I(name, new VOP(0, table.b(), table.k(), table.y(), name, num, 0, vEs.e, vEs.w, vEs.C, false, true, false, true, false, false, false, null, null, vtt));
		}
		/// <summary>
		/// parse column typed as char type
		/// </summary>
		/// <param name="name">column's label name</param>
		/// <param name="parser">type which would be parsed</param>
		/// <param name="table">database connection informations</param>
		/// <param name="properties">Properties for connections</param>
		/// <returns>Parent object of the type and its sub-objects</returns>
		private static ut ParseChar(string name, WLx parser, Vbc table, Lj properties)
		{
			parser.j("(");
			string text = parser.p();
			parser.j(")");
			int num = WLR.u("char");
			Vtt<string> vtt = new Vtt<string>();
			vtt.Add("SystemDataType");
			vtt.Add(xt.j(num));
			VEs vEs = properties.p(num, text, null, null);
			return ut.I(name, new VOP(0, table.b(), table.k(), table.y(), name, num, 0, vEs.e, vEs.w, vEs.C, false, true, false, true, false, false, false, null, null, vtt));
		}
		/// <summary>
		/// Parses map type
		/// </summary>
		/// <param name="name">column's label name</param>
		/// <param name="parser">type which would be parsed</param>
		/// <param name="table">database connection informations</param>
		/// <param name="properties">Properties for connections</param>
		/// <returns>Parent object of the type and its sub-objects</returns>
		private static ut ParseMap(string name, WLx parser, Vbc table, Lj properties)
		{
			parser.j("<");
			ut utVar = WLD.ParseType("", parser, table, properties);
			// A map whose key is not primitive is rejected. The key type is parsed only for this
			// check and is not kept.
			if (!utVar.q())
			{
				throw new NW("", "The key type must be a primitive type in map.");
			}
			parser.j(",");
			ut utVar2 = ut.T(name, WLD.ParseType("", parser, table, properties));
			parser.j(">");
			return utVar2;
		}
		/// <summary>
		/// Parses struct type
		/// </summary>
		/// <param name="name">column's label name</param>
		/// <param name="parser">type which would be parsed</param>
		/// <param name="table">database connection informations</param>
		/// <param name="properties">Properties for connections</param>
		/// <returns>Parent object of the type and its sub-objects</returns>
		private static ut ParseStruct(string name, WLx parser, Vbc table, Lj properties)
		{
			parser.j("<");
			ut utVar = ut.p(name);
			while (true)
			{
				// Fields are read as name:type pairs until a token other than "," is reached. That
				// token is taken as the closing ">".
				string text = parser.p();
				parser.j(":");
				ut utVar2 = WLD.ParseType(text, parser, table, properties);
				string text2 = parser.p();
				utVar.x(utVar2);
				if (text2 == null || !text2.Equals(","))
				{
					break;
				}
			}
			return utVar;
		}
		/// <summary>
		/// Parses array type
		/// </summary>
		/// <param name="name">column's label name</param>
		/// <param name="parser">type which would be parsed</param>
		/// <param name="table">database connection informations</param>
		/// <param name="properties">Properties for connections</param>
		/// <returns>Parent object of the type and its sub-objects</returns>
		private static ut ParseArray(string name, WLx parser, Vbc table, Lj properties)
		{
			parser.j("<");
			ut utVar = WLD.ParseType("", parser, table, properties);
			// The element type is wrapped in an array node with 0 as its last argument.
			ut utVar2 = ut.E(name, utVar, 0);
			parser.j(">");
			return utVar2;
		}
	}
}
