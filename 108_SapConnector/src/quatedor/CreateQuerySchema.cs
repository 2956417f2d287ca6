/*
 * Generates a View schema (.rsd) for an SAP query by making two Xc calls on one request item and
 * collecting their rows through hL. functionName is set before each call so that hL knows which
 * kind of row it is handling. Variant rows are joined into a comma-separated string, and field
 * rows become QueryField entries. The fields become read-only attr columns or inputs, followed by
 * Workspace, Variant and rows@next inputs and a GET script that calls sapadoExecuteQuery with the
 * query name.
 */
using System;
using System.Collections.Generic;
using System.Security;

namespace quatedor
{
	/// <summary>
	/// The two Xc calls fill variants and queryFields, and ho reads both of them afterwards.
	/// </summary>
	internal class CreateQuerySchema : wq, En
	{
		private TdV context;
		/// <summary>
		/// Fields in the order hL received them; ho writes them in that same order, so outputs and
		/// inputs are not regrouped.
		/// </summary>
		private readonly List<QueryField> queryFields = new List<QueryField>();
		/// <summary>
		/// Comma-separated variant names; it stays empty when no variant rows arrive, and ho then
		/// treats the query as having no variants.
		/// </summary>
		private string variants = "";
		/// <summary>
		/// Tells hL which call's rows it is receiving; ho sets it before each Xc call.
		/// </summary>
		private string functionName = "";

		public string IX()
		{
			TOE c = new TOE();
			c.Yb("<rsb:info                     \tdesc='Creates the schema for the tables at the location specified by the Location connection string property.'>");
			c.Yb("<input name='TableName'        desc='The name of the table. If empty, the query is used.'/>");
			c.Yb("<input name='Query'           \tdesc='The name of the query to create the schemas for.' required='true'/>");
			c.Yb("<input name='UserGroup'        desc='The user group the group is associated with.' required='true' />");
			c.Yb("<input name='QueryDescription' desc='An optional description of the table.'/>");
			c.Yb("<input name='Variant'          desc='The default variant to use when calling the query.'/>");
			c.Yb("<input name='Workspace'        desc='The workspace for the query.' default='Global' values='Global,Local'/>");
			c.Yb("<output name='Result' \t\t\t    desc='Returns Success or Failure.'/>");
			c.Yb("<output name='SchemaFile' \t\t  desc='The generated schema file.'/>");
			c.Yb("<output name='Columns' \t\t    desc='The number of columns found.'/>");
			c.Yb("</rsb:info>");
			string e = c.ToString();
			return e;
		}


		public void ho(TdV context)
		{
			this.context = context;
			Trm item = context.GG();
			Tam.p(context.GK(), item, false);
			TpF.l(context, item);

			string queryName = context.YF("query");
			string tableName = context.YF("tablename");

			if (Tam.QR(tableName))
			{
				// Without a TableName value, the query name gives the schema title and file name.
				tableName = queryName;
			}

			string userGroup = context.YF("usergroup");

			// A '*' in the query name is rejected before any SAP call.
			if (queryName.IndexOf("*") > -1)
			{
				throw Tpm.C("Create Query Schema", "The query cannot contain a '*' when creating a schema for the query.");
			}

			string schemaFilePath = TpF.D(context);
			if (Tam.QR(schemaFilePath))
			{
				throw Tpm.C("Create Query Schema", "The Location connection property must be specified. The Location is the folder where schema files are created.");
			}

			// Variants are gathered first and field info second; hL treats any value other than
			// sapListQueries as field rows.
			functionName = "sapListQueries";
			((Tdw)(object)context).Xc(new Tpp(), item, this);

			functionName = "sapGetQueryInfo";
			((Tdw)(object)context).Xc(new TpV(), item, this);

			string description = this.context.YF("QueryDescription");
			if (description == null || description.Equals(""))
			{
				description = "The SAP query " + queryName + ".";
			}

			string schemaName = Tam.QA(tableName);
			if (schemaName.StartsWith("_"))
			{
				schemaName = TOh.g(schemaName, 1);
			}
			string schemaFileName = schemaName + ".rsd";

			schemaFilePath += schemaFileName;

			TOE schema = new TOE();

			schema.Yb("");
			schema.Yb("  <rsb:info title=\"" + schemaName + "\" description=\"" + SecurityElement.Escape(description) + ".\">\n\n");
			schema.Yb("    <!--You may add to or remove from the columns below.-->\n");

			bool inputsStarted = false;
			for (int i = 0; i < queryFields.Count; ++i)
			{
				QueryField currentField = queryFields[i];
				string columnSize = "";
				string other = "";
				// A size of 0, which is what remains when FieldLength is missing, leaves out
				// columnsize; scale is written only for outputs mapped to double.
				if (currentField.Columnsize > 0)
				{
					columnSize = " columnsize='" + currentField.Columnsize + "'";
				}

				if (!Tam.QR(currentField.other))
				{
					other = " other='" + currentField.other + "'";
				}
				if (currentField.fieldClass.Equals("output"))
				{
					string scale = "";
					if (currentField.GetFieldType().Equals("double"))
					{
						scale = " scale='" + currentField.Scale + "'";
					}
					schema.Yb("    <attr name='" + currentField.fieldName + "' xs:type='" + currentField.GetFieldType() + "'" + columnSize + scale + other + " description='" + SecurityElement.Escape((currentField.description.Equals("")) ? currentField.fieldName : currentField.description) + "' readonly='true'/>\n");
				}
				else
				{
					// A single blank line separates the first input from the output columns before
					// it.
					if (!inputsStarted)
					{
						schema.Yb("\n");
						inputsStarted = true;
					}
					schema.Yb("    <input name='" + currentField.fieldName + "' xs:type='" + currentField.GetFieldType() + "'" + columnSize + other + " description='" + SecurityElement.Escape((currentField.description.Equals("")) ? currentField.fieldName : currentField.description) + "' readonly='true'/>\n");
				}
			}

			string variant = "";
			if (!Tam.QR(context.YF("variant")))
			{
				variant = Tam.Qb(context.YF("variant"));
			}

			// A requested variant must exist: the run fails when no variants were listed, or when
			// the name does not occur in the joined variants string, which the error message
			// shows.
			if (!Tam.QR(variant) && Tam.QR(variants))
			{
				throw Tpm.C("Create Query Schema", "A variant cannot not be specified for this query. There are no variants available for the query.");
			}

			if (!Tam.QR(variant) && !variants.Contains(variant))
			{
				throw Tpm.C("Create Query Schema", "The specified variant is not available for this query. The available variants are the following: {0}.", Tam.QS(variants));
			}


			schema.Yb("    <input name='Workspace' xs:type='string' description='The workspace to use when executing the query.' values='Global,Local' default='" + SecurityElement.Escape(context.YF("Workspace")) + "'/>\n");
			// The Variant input offers the variants string as its values, and carries a default
			// only when a variant was requested.
			schema.Yb("    <input name='Variant' xs:type='string' description='The variant for the query.' values='" + variants + "'" + ((!Tam.QR(variant)) ? " default='" + Tam.Qb(context.YF("variant")) + "'" : "") + "/>\n");
			schema.Yb("    <input name='rows@next' xs:type='string' description='This is a system column used to page through the results in SAP.'/>\n");

			schema.Yb("  </rsb:info>\n\n");
			// usergroup is set outside the GET script.
			schema.Yb("  <rsb:set attr=\"usergroup\" value=\"" + SecurityElement.Escape(userGroup) + "\"/>");
			schema.Yb("  \n\n");
			schema.Yb("<rsb:script method='GET'>\n");
			schema.Yb("  <rsb:set attr=\"queryname\" value=\"" + SecurityElement.Escape(queryName) + "\"/>\n");
			schema.Yb("  <rsb:call op='sapadoExecuteQuery' out='outi'>\n");
			schema.Yb("    <rsb:push item='outi'/>\n");
			schema.Yb("  </rsb:call>\n");
			schema.Yb("\n</rsb:script>\n\n\n");
			schema.Yb("</rsb:script>");

			Tam.y(this.context, schema.ToString(), schemaFilePath, false);

			this.context.KL("result", "success");
			this.context.KL("schemafile", schemaFilePath);
			this.context.KR("Schema: " + tableName + ".rsd", "The schema " + schemaFilePath + " was created.");
		}

		public void hL(Trm row)
		{
			if (functionName.Equals("sapListQueries"))
			{
				// Example: variants V1 and then V2 arrive, and the string becomes 'V1' and then
				// 'V1,V2'.
				if (variants.Length > 0)
				{
					variants = variants + "," + Tam.Qb(row.GetAttr("Variant"));
				}
				else
				{
					variants = Tam.Qb(row.GetAttr("Variant"));
				}
			}
			else
			{
				QueryField field = new QueryField();
				field.description = row.GetAttr("FieldDescription");
				field.fieldClass = row.GetAttr("FieldClass");
				// FieldInputIndex is kept as it is and is later written as the column's other
				// attribute.
				field.other = row.GetAttr("FieldInputIndex");

				// FieldApiName is used over FieldName whenever Tam.QR does not hold for it.
				if (!Tam.QR(row.GetAttr("FieldApiName")))
				{
					field.fieldName = Tam.QA(row.GetAttr("FieldApiName"));
				}
				else
				{
					field.fieldName = Tam.QA(row.GetAttr("FieldName"));
				}

				field.SetFieldType(row.GetAttr("FieldType"));

				// Scale and Columnsize stay 0 when the row's decimals or length are absent.
				if (!Tam.QR(row.GetAttr("FieldDecimals")))
				{
					field.Scale = Tam.Qo(row.GetAttr("FieldDecimals"));
				}

				if (!Tam.QR(row.GetAttr("FieldLength")))
				{
					field.Columnsize = Tam.Qo(row.GetAttr("FieldLength"));
				}

				queryFields.Add(field);
			}
		}

		/// <summary>
		/// Record for one query field; fieldType is private, so it can only be set through the type
		/// mapping.
		/// </summary>
		internal sealed class QueryField
		{
			private string fieldType = "";
			public string description = "";
			public string fieldName = "";
			public string fieldClass = "";
			public string other = "";
			public int Columnsize = 0;
			public int Scale = 0;

			public string GetFieldType()
			{
				return fieldType;
			}

			public void SetFieldType(string type)
			{
				fieldType = MapFieldType(type);
			}

			/// <summary>
			/// Maps case-insensitively: date, time and integer keep their names, packeddecimal and
			/// float become double, and anything else becomes string; for example, 'PackedDecimal'
			/// gives 'double'. A null type throws at ToLower.
			/// </summary>
			private string MapFieldType(string type)
			{
				string result = "";
				type = type.ToLower();
				if (type.Equals("date"))
				{
					result = "date";
				}
				else if (type.Equals("time"))
				{
					result = "time";
				}
				else if (type.Equals("integer"))
				{
					result = "integer";
				}
				else if (type.Equals("packeddecimal") || type.Equals("float"))
				{
					result = "double";
				}
				else
				{
					result = "string";
				}
				return result;
			}
		}
	}
}
