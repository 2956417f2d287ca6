/*
 * Generates a schema file for an SAP function module through two Xc calls on the same context,
 * reusing one request item for both. The first call sends RFC_GET_FUNCTION_INTERFACE for the named
 * function, and ParseInterface sorts the rows handed to hL into scalar imports, structure-typed
 * import tables, exports and table parameters. The table names found are set as Tables# values on
 * the same item. A second call returns field rows, which ParseFields merges into imports or
 * expands into one column per parameter. The sorted columns are written as rsb markup in View
 * (.rsd) or Stored Procedure (.rsb) form, with a GET script that calls sapadoExecuteFunction.
 */
using System;
using System.Security;

namespace quatedor
{
	/// <summary>
	/// IX describes the operation's inputs and outputs, ho builds and writes the schema, and hL
	/// buffers rows; the collections below are instance state that ho fills and then reads.
	/// </summary>
	internal class CreateFunctionSchema : Tmx, wq, En
	{
		private static readonly string[] abapTypes = {
			"ACCP","CHAR","CLNT","CUKY","CURR",
			"DATS","DEC","FLTP",
			"DF34_RAW","DF34_SCL","DF34_DEC",
			"DF16_RAW","DF16_SCL","DF16_SCL",
			"DF16_DEC",
			"INT1","INT2","INT4",
			"LANG","LCHR","LRAW",
			"NUMC","PREC","QUAN",
			"RAW","RAWSTRING","STRING",
			"SSTRING","TIMS","UNIT",
			"VARC"
		};

		private static readonly string[] typeCodes = {
			"C",
			"N",
			"D",
			"T",
			"X",
			"I",
			"P",
			"F",
			"b",
			"s",
			"g",
			"y",
			"u",
			"v",
			"h",
			"l"
		};

		private TdV context;
		/// <summary>
		/// Columns built by ParseFields for table-typed import parameters, one per structure field
		/// per parameter; they are written as INPUT_ columns.
		/// </summary>
		private ObjectList tableInputs = new ObjectList();
		/// <summary>
		/// Scalar exports from ParseInterface plus the columns ParseFields expands for table and
		/// structured export parameters; ho empties it before the first SAP call.
		/// </summary>
		private ObjectList outputs = new ObjectList();
		/// <summary>
		/// Maps a structure name (TABNAME) to the table or structured export parameters typed with
		/// it, so that one structure row can be expanded once for each such parameter.
		/// </summary>
		private TOT tableToColumns = new TOT();
		/// <summary>
		/// Scalar import parameters keyed by their FIELDNAME value; ParseFields later copies
		/// lengths, text and data type into them from matching structure rows.
		/// </summary>
		private TOT imports = new TOT();
		/// <summary>
		/// Maps a structure name to the import parameters with type code u that use it.
		/// </summary>
		private TOT importTables = new TOT();
		/// <summary>
		/// Upper-cased names from the ReturnTables input; when the list is empty, the return-table
		/// filter lets every table parameter through.
		/// </summary>
		private ObjectList returnTables = new ObjectList();
		/// <summary>
		/// Buffer for rows given to hL; ho clears it before each Xc call that receives this object
		/// and parses it straight after.
		/// </summary>
		private ObjectList rows = new ObjectList();
		/// <summary>
		/// Stays View until ho reads the SchemaType input, and that read happens after
		/// ParseInterface has already used this value.
		/// </summary>
		private string schemaType = "View";

		/// <summary>
		/// Returns rsb:info markup: a required Function input, an optional FunctionDescription,
		/// ReturnTables defaulting to '*', SchemaType limited to View or Stored Procedure, and
		/// Result, SchemaFile and Columns outputs.
		/// </summary>
		public string IX() {
			TOE c = new TOE();
			c.Yb("<rsb:info                     \tdesc='Creates the schema for the tables specified at location.'>");
			c.Yb("<input name='Function'         desc='The name of the function to create the schemas for.' required='true' />");
			c.Yb("<input name='FunctionDescription' desc='An optional description of the function.'/>");
			c.Yb("<input name='ReturnTables'     desc='A comma separated list of tables that should be returned.' default='*'/>");
			c.Yb("<input name='SchemaType'       desc='The type of schema to generate.' default='View' values='View,Stored Procedure'/>");
			c.Yb("<output name='Result' \t\t\t    desc='Success or Failure.'/>");
			c.Yb("<output name='SchemaFile' \t\t  desc='The generated schema file.'/>");
			c.Yb("<output name='Columns' \t\t    desc='The number of columns found.'/>");
			c.Yb("</rsb:info>");
			string e = c.ToString();
			return e;
		}

		public void ho(TdV context) {
			this.context = context;

			Trm item = context.GG();
			Tam.p(context.GK(), item, false);
			TpF.l(context, item);

			string functionName = context.YF("function");
			// The request asks SAP's RFC_GET_FUNCTION_INTERFACE for the interface of the function
			// given as the 'function' value, with NONE_UNICODE_LENGTH passed as 'X'.
			item.SetAttr("Function", "RFC_GET_FUNCTION_INTERFACE");
			item.SetAttr("param:FUNCNAME", functionName);
			item.SetAttr("param:NONE_UNICODE_LENGTH", "X");
			outputs = new ObjectList();

			string schemaFilePath = TpF.D(context);
			// This check throws before any Xc call, so a missing Location fails without a round
			// trip to SAP.
			if (Tam.QR(schemaFilePath))
			{
				throw Tpm.C("Create Function Schema", "The Location connection property must be specified. The Location is the folder where schema files are created.");
			}

			// Emptied so that only the interface rows from this call reach ParseInterface.
			rows.Clear();
			((Tdw)(object)context).Xc(new Tpg(), item, this);

			if (!Tam.QR(this.context.YF("returntables")))
			{
				string[] tables = Tam.iO(this.context.YF("returntables"), ",");
				// Each name is stored upper-cased, and a '*' empties the list and stops the scan.
				// For example, 'RETURN,*,ITAB' adds RETURN, clears it at '*' and never reads ITAB,
				// so all tables are selected.
				for (int i = 0; i < tables.Length; ++i)
				{
					if (tables[i].Equals("*"))
					{
						returnTables.Clear();
						break;
					}
					returnTables.Add(tables[i].ToUpper());
				}
			}
			// Must run after returnTables is filled, because its table filter reads that list.
			ParseInterface(rows);

			// Gathers the distinct structure names the second call must describe; tableNames
			// ensures each name is set on Tables# only once.
			ObjectList tableNames = new ObjectList();
			ListEnumerator keys = imports.T();
			while (keys.GU())
			{
				string key = (string)keys.Gn();
				Tmx.OE field = (Tmx.OE)imports.j(key);
				if (!tableNames.Contains(field.t))
				{
					item.SetAttr("Tables#", field.t);
					tableNames.Add(field.t);
				}
			}
			keys = importTables.T();
			while (keys.GU())
			{
				string table = (string)keys.Gn();
				if (!tableNames.Contains(table))
				{
					item.SetAttr("Tables#", table);
					tableNames.Add(table);
				}
			}
			// A structure from tableToColumns is requested only if one of its parameters passes
			// the ReturnTables filter; the inner loop stops at the first such parameter.
			keys = tableToColumns.T();
			while (keys.GU())
			{
				string table = (string)keys.Gn();
				ObjectList columns = (ObjectList)tableToColumns.j(table);
				for (int i = 0; i < columns.x(); ++i)
				{
					Tmx.OE field = (Tmx.OE)columns.T(i);
					if (!tableNames.Contains(table) &&
						(returnTables.x() == 0 || returnTables.Contains(field.s)))
					{
						item.SetAttr("Tables#", table);
						tableNames.Add(table);
						break;
					}
				}
			}

			// Drops the interface rows so that ParseFields sees only the field rows for the
			// Tables# values.
			rows.Clear();
			((Tdw)(object)context).Xc(new TpL(), item, this);

			ParseFields(rows);

			// From here on schemaType follows the SchemaType input, which decides the sort keys,
			// the file extension and the markup form.
			if (!Tam.QR(context.YF("schematype")))
			{
				schemaType = context.YF("schematype");
			}

			// Sorting waits until schemaType is final, because View mode sorts on the
			// parameter_field name.
			outputs = SortFields(outputs);
			tableInputs = SortFields(tableInputs);

			string description = this.context.YF("FunctionDescription");
			if (description == null || description.Equals(""))
			{
				description = "The SAP table for function " + functionName;
			}

			if (!schemaFilePath.EndsWith(TiE.S()))
			{
				schemaFilePath += TiE.S();
			}

			string schemaName = Tam.QA(functionName);
			if (schemaName.StartsWith("_"))
			{
				schemaName = TOh.g(schemaName, 1);
			}

			// .rsd for View; any other schema type value gives .rsb.
			string schemaFileName = schemaName + ((schemaType.Equals("View")) ? ".rsd" : ".rsb");
			schemaFilePath += schemaFileName;

			TOE schema = new TOE();
			schema.Yb("");
			schema.Yb("  <rsb:info title=\"" + schemaName + "\" description=\"" + SecurityElement.Escape(description) + ".\">\r\n\r\n");
			// The ID column is always written first, and it is the extra 1 in the Columns output.
			schema.Yb("    <attr name='ID' xs:type='integer' columnsize='10' description='The index of the row.' readonly='true'/>\r\n");

			int inputCount = 0;
			keys = imports.T();
			while (keys.GU())
			{
				if (inputCount == 0)
				{
					schema.Yb("\r\n    <!-- Inputs -->\r\n");
				}
				string key = (string)keys.Gn();
				Tmx.OE field = (Tmx.OE)imports.j(key);
				// other begins by closing the quote of the attribute before it and leaves its last
				// value open, so the text that follows it must start with a quote.
				string other = "' other:datatype='" + field.N + "' other:abaptype='" + field.Q;
				if (schemaType.Equals("View"))
				{
					// In View mode each scalar import becomes a writable INPUT_ column named after
					// its parameter and described by PARAMTEXT, or by the name when Tam.QR holds
					// for the text; stored procedures get a plain input.
					schema.Yb("    <attr name='INPUT_" + field.s + "' xs:type='string' columnsize='" + field.cuv + "' description='" + SecurityElement.Escape((Tam.QR(field.A)) ? field.s : field.A) + other + "' readonly='false'/>\r\n");
				}
				else
				{
					schema.Yb("    <input name='" + field.s + "' description='" + SecurityElement.Escape((Tam.QR(field.A)) ? field.s : field.A) + "'/>\r\n");
				}
				++inputCount;
			}

			for (int i = 0; i < tableInputs.x(); ++i)
			{
				if (inputCount == 0)
				{
					schema.Yb("\r\n    <!-- Inputs -->\r\n");
				}
				Tmx.OE field = (Tmx.OE)tableInputs.T(i);
				string size = "";
				// The size comes from LENG (X) for type codes C and N, from the internal length
				// cuv when M() yields string, and from cuv plus scale u() for int, double and
				// decimal; other types get no size.
				if (field.Q.Equals("C") || field.Q.Equals("N"))
				{
					size = "' columnsize='" + field.X;
				}
				else if (field.M() == "string")
				{
					size = "' columnsize='" + field.cuv;
				}
				else if ("int".Equals(field.M()) ||
					"double".Equals(field.M()) ||
					"decimal".Equals(field.M()))
				{
					size = "' columnsize='" + field.cuv + "' scale='" + field.u();
				}
				else
				{
					size = "";
				}
				string other = "' other:datatype='" + field.N + "' other:abaptype='" + field.Q +
					"' other:fieldname='" + field.s + "' other:tablename='" + field.f;
				if (schemaType.Equals("View"))
				{
					schema.Yb("    <attr name='INPUT_" + ((!Tam.QR(field.f)) ? field.f + "_" + field.s : field.s) + "#' xs:type='string' description='" + SecurityElement.Escape((Tam.QR(field.A)) ? field.s : field.A) + "' readonly='false" + size + other + "'/>\r\n");
				}
				else
				{
					schema.Yb("    <output name='" + field.s + "' description='" + SecurityElement.Escape((Tam.QR(field.A)) ? field.s : field.A) + "' readonly='true'/>\r\n");
				}
			}

			// The Outputs header is written only when at least one output exists.
			if (outputs.x() > 0)
			{
				schema.Yb("\r\n    <!-- Outputs -->\r\n");
			}
			for (int i = 0; i < outputs.x(); ++i)
			{
				Tmx.OE field = (Tmx.OE)outputs.T(i);
				string size = "";
				if (field.Q.Equals("C") || field.Q.Equals("N"))
				{
					size = "' columnsize='" + field.X;
				}
				else if (field.M() == "string")
				{
					size = "' columnsize='" + field.cuv;
				}
				else if ("int".Equals(field.M()) ||
					"double".Equals(field.M()) ||
					"decimal".Equals(field.M()))
				{
					size = "' columnsize='" + field.cuv + "' scale='" + field.u();
				}
				else
				{
					size = "";
				}
				string other = "' other:datatype='" + field.N + "' other:abaptype='" + field.Q +
					"' other:fieldname='" + field.s + "' other:tablename='" + field.f;
				if (schemaType.Equals("View"))
				{
					schema.Yb("    <attr name='" + ((!Tam.QR(field.f)) ? field.f + "_" + field.s : field.s) + "' xs:type='string' description='" + SecurityElement.Escape((Tam.QR(field.A)) ? field.s : field.A) + "' readonly='true" + size + other + "'/>\r\n");
				}
				else
				{
					schema.Yb("    <output name='" + field.s + "' description='" + SecurityElement.Escape((Tam.QR(field.A)) ? field.s : field.A) + "' readonly='true'/>\r\n");
				}
			}
			schema.Yb("  </rsb:info>\r\n\r\n\r\n\r\n");

			// The GET script sets function, returntables and schematype again before it calls
			// sapadoExecuteFunction and pushes the results; when Tam.QR holds for the returntables
			// value, '*' is stored instead.
			schema.Yb("<rsb:script method='GET'>\r\n");
			schema.Yb("  <rsb:set attr='function' value='" + SecurityElement.Escape(functionName) + "'/>\r\n");
			schema.Yb("  <rsb:set attr='returntables' value='" + ((Tam.QR(this.context.YF("returntables"))) ? "*" : Tam.Qb(this.context.YF("returntables"))) + "'/>\r\n");
			schema.Yb("  <rsb:set attr='schematype' value='" + schemaType + "'/>\r\n");
			schema.Yb("  <rsb:call op='sapadoExecuteFunction'>\r\n");
			schema.Yb("    <rsb:push/>\r\n");
			schema.Yb("  </rsb:call>\r\n");
			schema.Yb("</rsb:script>\r\n\r\n\r\n");
			schema.Yb("</rsb:script>");

			Tam.y(this.context, schema.ToString(), schemaFileName, false);

			this.context.KL("result", "success");
			this.context.KL("schemafile", schemaFilePath);
			// The count is outputs plus scalar imports plus the ID column; for example, 2 imports
			// and 7 outputs report 10.
			this.context.KL("columns", "" + (outputs.x() + inputCount + 1));
			this.context.KR("Schema: " + functionName + ((schemaType.Equals("View")) ? ".rsd" : ".rsb"), "The schema " + schemaFilePath + " was created.");
		}

		/// <summary>
		/// Stores each row as it is; the rows are read only when ho passes the collected list to
		/// ParseInterface or ParseFields.
		/// </summary>
		public void hL(Trm row) {
			rows.Add(row);
		}

		private void ParseInterface(ObjectList parameters) {
			for (int i = 0; i < parameters.x(); ++i)
			{
				Trm row = (Trm)parameters.T(i);
				Tmx.OE field = new Tmx.OE();
				string paramClass = "";
				// Each row holds parallel Name and Value attributes; the Value at the same index
				// as a recognized Name is read, and all other names are ignored.
				for (int j = 0; j < row.GetAttrCount("Name"); ++j)
				{
					string name = row.GetAttr("Name", j);
					if ("PARAMCLASS".Equals(name))
					{
						paramClass = row.GetAttr("Value", j);
					}
					else if ("PARAMETER".Equals(name))
					{
						field.s = row.GetAttr("Value", j);
					}
					else if ("FIELDNAME".Equals(name))
					{
						field.v = row.GetAttr("Value", j);
					}
					else if ("TABNAME".Equals(name))
					{
						field.t = row.GetAttr("Value", j);
					}
					else if ("EXID".Equals(name))
					{
						field.Q = row.GetAttr("Value", j);
					}
					else if ("DECIMALS".Equals(name))
					{
						field.U = row.GetAttr("Value", j);
					}
					else if ("INTLENGTH".Equals(name))
					{
						field.cuv = Tam.Qo(row.GetAttr("Value", j));
					}
					else if ("PARAMTEXT".Equals(name))
					{
						field.A = row.GetAttr("Value", j);
					}
				}
				if (paramClass.Equals("I"))
				{
					if (!Tam.QR(field.v))
					{
						imports.M(field.v, field);
					}
					else if (field.Q.Equals("u"))
					{
						ObjectList fields = new ObjectList();
						// Parameters that share a structure are grouped under the structure's
						// name, and the list is created on first use.
						if (importTables.ContainsKey(field.t))
						{
							fields = (ObjectList)importTables.j(field.t);
						}
						else
						{
							importTables.M(field.t, fields);
						}
						fields.Add(field);
					}
				}
				else if (paramClass.Equals("E") &&
					(!(field.Q.Equals("v") || field.Q.Equals("u") || field.Q.Equals("h"))))
				{
					outputs.Add(field);
				}
				else if (paramClass.Equals("T") || paramClass.Equals("E"))
				{
					// With schemaType still View, this reduces to: type code u, v or h, and either
					// the name is in returnTables, or returnTables is empty and the name is not
					// RETURN. So with no ReturnTables input RETURN is skipped, but naming RETURN
					// includes it.
					if (((!((field.s.Equals("RETURN") || !schemaType.Equals("View")) && !schemaType.Equals("Stored Procedure")) && returnTables.x() == 0)
						|| returnTables.Contains(field.s))
						&& (field.Q.Equals("u") || field.Q.Equals("v") || field.Q.Equals("h")))
					{
						ObjectList fields = new ObjectList();
						if (tableToColumns.ContainsKey(field.t))
						{
							fields = (ObjectList)tableToColumns.j(field.t);
						}
						else
						{
							tableToColumns.M(field.t, fields);
						}
						fields.Add(field);
					}
				}
			}
		}

		/// <summary>
		/// Reads the structure field rows from the second call and uses each one to complete a
		/// matching scalar import, and to add columns for import table parameters and for table
		/// parameters typed with the row's TABNAME.
		/// </summary>
		private void ParseFields(ObjectList fieldRows)
		{
			for (int i = 0; i < fieldRows.x(); ++i)
			{
				Trm row = (Trm)fieldRows.T(i);
				Tmx.OE field = new Tmx.OE();
				for (int j = 0; j < row.GetAttrCount("Name"); ++j)
				{
					if ("FIELDNAME".Equals(row.GetAttr("Name", j)))
					{
						string value = row.GetAttr("Value", j);
						field.s = Tmx.r(value);
					}
					else if ("INTLEN".Equals(row.GetAttr("Name", j)))
					{
						field.cuv = Tam.Qo(row.GetAttr("Value", j));
					}
					else if ("LENG".Equals(row.GetAttr("Name", j)))
					{
						field.X = Tam.Qo(row.GetAttr("Value", j));
					}
					else if ("INTTYPE".Equals(row.GetAttr("Name", j)))
					{
						field.Q = row.GetAttr("Value", j);
					}
					else if ("DATATYPE".Equals(row.GetAttr("Name", j)))
					{
						field.N = row.GetAttr("Value", j);
					}
					else if ("FIELDTEXT".Equals(row.GetAttr("Name", j)))
					{
						field.A = row.GetAttr("Value", j);
					}
					else if ("DECIMALS".Equals(row.GetAttr("Name", j)))
					{
						field.U = row.GetAttr("Value", j);
					}
					else if ("TABNAME".Equals(row.GetAttr("Name", j)))
					{
						field.t = row.GetAttr("Value", j);
					}
				}
				bool found = false;
				// An import is completed only when the row's field name is an imports key and its
				// TABNAME equals the row's Tables attribute; only the lengths, text, data type and
				// decimals are copied.
				if (imports.ContainsKey(field.s))
				{
					if (field.t.Equals(row.GetAttr("Tables")))
					{
						found = true;
					}
				}
				if (found)
				{
					Tmx.OE existing = (Tmx.OE)imports.j(field.s);
					existing.cuv = field.cuv;
					existing.X = field.X;
					existing.A = field.A;
					existing.N = field.N;
					existing.U = field.U;
				}
				// One structure row fans out into one column per parameter using that structure;
				// with parameters A and B both typed on the same structure, field F yields two
				// columns whose f values are A and B.
				if (!Tam.QR(field.s) && importTables.ContainsKey(field.t))
				{
					ObjectList tableFields = (ObjectList)importTables.j(field.t);
					for (int n = 0; n < tableFields.x(); ++n)
					{
						Tmx.OE tableField = (Tmx.OE)tableFields.S(n);
						Tmx.OE column = new Tmx.OE();
						field.M(column);
						column.f = tableField.s;
						tableInputs.Add(column);
					}
				}
				if (!Tam.QR(field.s) && tableToColumns.ContainsKey(field.t))
				{
					ObjectList tableFields = (ObjectList)tableToColumns.j(field.t);
					for (int n = 0; n < tableFields.x(); ++n)
					{
						Tmx.OE tableField = (Tmx.OE)tableFields.S(n);
						Tmx.OE column = new Tmx.OE();
						field.M(column);
						column.f = tableField.s;
						outputs.Add(column);
					}
				}
			}
		}

		/// <summary>
		/// Insertion sort into a new list: each field goes before the first entry whose name
		/// compares greater, or at the end, so equal names keep their input order. In View mode the
		/// key is f_s when f is set. For keys B, A, C the list grows [B], then [A,B], then [A,B,C].
		/// string.CompareTo is culture-sensitive, and the cost is quadratic in the field count.
		/// </summary>
		private ObjectList SortFields(ObjectList fields)
		{
			ObjectList sorted = new ObjectList();
			for (int i = 0; i < fields.x(); ++i)
			{
				Tmx.OE field = (Tmx.OE)fields.T(i);
				bool inserted = false;
				for (int j = 0; j < sorted.x(); ++j)
				{
					Tmx.OE current = (Tmx.OE)sorted.T(j);
					string name = field.s;
					string currentName = current.s;
					if (schemaType.Equals("View"))
					{
						name = (!Tam.QR(field.f)) ? field.f + "_" + field.s : field.s;
						currentName = (!Tam.QR(current.f)) ? current.f + "_" + current.s : current.s;
					}
					if (name.CompareTo(currentName) < 0)
					{
						sorted.e(field, j);
						inserted = true;
						break;
					}
				}
				if (!inserted)
				{
					sorted.Add(field);
				}
			}
			return sorted;
		}
	}
}
