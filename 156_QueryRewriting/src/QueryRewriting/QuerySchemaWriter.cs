/*
 * Builds an .rsd schema script for a named query from two reads run through the context as
 * IExecutionHost. The operation field tells Visit what each row is. Variant rows are joined into
 * one comma-separated variants string, and field rows become QueryField entries in fields.
 * ApplyKey then writes output fields as attr elements and other fields as input elements, with
 * sizes from TypeMapper and ColumnMapRewriter. It adds fixed Workspace and Variant inputs, checks
 * any requested variant against the collected list, and writes the file under Location.
 */
using System;
using EvdeFen.Sql;

namespace QueryRewriting
{
	internal class QuerySchemaWriter : SapMetadataBase, IKeyProvider2, IReportVisitor
	{
		public string GetKeyText()
		{
			return "";
		}

		public void ApplyKey(RequestContext context)
		{
			base.Initialize(context);
			this.Connection.k(TraceFlags.CreateSchemaName, "CreateQuerySchema");
			string text = context.aa("query");
			// tablename only shapes the file name and the message. It falls back to the query
			// name.
			string text2 = context.aa("tablename");
			bool flag = StringUtil2.CZ(text2);
			if (flag)
			{
				text2 = text;
			}
			string text3 = context.aa("usergroup");
			// A '*' anywhere in the query text stops the call before any read.
			flag = text.IndexOf("*") > -1;
			if (flag)
			{
				throw SapMessages.CreateErrorWithCode(ErrorCode.InvalidArgument, "The query cannot contain a '*' when creating a schema for the query.", new object[0]);
			}
			string text4 = this.Connection.rx("Location");
			flag = StringUtil2.CZ(text4);
			if (flag)
			{
				throw SapMessages.CreateErrorWithCode(ErrorCode.InvalidArgument, "The Location connection property must be specified. The Location is the folder where schema files are created.", new object[0]);
			}
			// operation must be set before each read because Visit branches on it. The first read
			// only adds to variants.
			this.operation = "sapListQueries";
			((IExecutionHost)context).oM(new SapQueryVariantCommand(), this.RequestContext, this);
			// Rows from QueryFieldReader reach the field branch of Visit, since operation no
			// longer matches sapListQueries.
			this.operation = "sapGetQueryInfo";
			((IExecutionHost)context).oM(new QueryFieldReader(), this.RequestContext, this);
			string text5 = context.aa("QueryDescription");
			// Without a QueryDescription, a generic text is used. A period is appended again when
			// it is written at the description attribute.
			flag = text5 == null || text5.Equals("");
			if (flag)
			{
				text5 = "The SAP query " + text + ".";
			}
			string text6 = StringUtil2.vv(text2);
			flag = text6.StartsWith("_");
			if (flag)
			{
				text6 = StringHelper.N(text6, 1);
			}
			string text7 = text6 + ".rsd";
			text4 += text7;
			// One flag marks the whole query. It is written as isStandardTable and repeated as
			// IsStandardColumn on every attr.
			bool flag2 = this.IsSapStandardName(text6);
			TextBuilder builder = new TextBuilder();
			builder.Md("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\n\n");
			builder.Md("  <api:info title=\"").Md(text6).Md("\"");
			builder.Md("  other:version=\"").Md("20").Md("\"");
			builder.Md(" other:saptabletype=\"").Md("SAPQuery").Md("\"");
			builder.Md(" other:isStandardTable=\"").Md(flag2).Md("\"");
			builder.Md(" description=\"").Md(text5).Md(".\">\n\n");
			builder.Md("    <!--You may add to or remove from the columns below.-->\n");
			bool flag3 = false;
			for (int i = 0; i < this.fields.p(); i++)
			{
				QuerySchemaWriter.QueryField field = (QuerySchemaWriter.QueryField)this.fields.F(i);
				string text8 = "";
				string text9 = "";
				// The TypeMapper.i array gives fallbacks. Element 0 is the size when the field has
				// no positive Length, and elements 1 and 2 fill the next two arguments of
				// ColumnMapRewriter.W.
				int[] array = TypeMapper.i(this.Connection, TypeMapper.W(field.GetMappedType()), null, null, null, false);
				int num = (field.Length > 0) ? field.Length : array[0];
				int num2 = array[1];
				int num3 = array[2];
				// A field with an InputIndex carries it as an other attribute, on both attr and
				// input elements.
				flag = !StringUtil2.CZ(field.InputIndex);
				if (flag)
				{
					text8 = " other='" + field.InputIndex + "'";
				}
				flag = field.FieldClass.Equals("output");
				if (flag)
				{
					// Numeric output fields take their sizes from the field itself. For example,
					// Length 10 and Decimals 2 give size 12, second value 10 and third value 2.
					flag = (field.GetMappedType().Equals("double") || field.GetMappedType().Equals("decimal"));
					if (flag)
					{
						num3 = field.Decimals;
						num2 = field.Length;
						num = field.Length + 2;
					}
					text9 = ColumnMapRewriter.W(TypeMapper.W(field.GetMappedType()), num, num2, num3);
					string[] array2 = new string[12];
					array2[0] = "    <attr name='";
					array2[1] = StringUtil2.Ux(field.ApiName, false, true);
					array2[2] = "' xs:type='";
					array2[3] = field.GetMappedType();
					array2[4] = "'";
					array2[5] = text9;
					array2[6] = text8;
					array2[7] = " description='";
					// An empty description falls back to the field's ApiName.
					array2[8] = System.Security.SecurityElement.Escape(field.Description.Equals("") ? field.ApiName : field.Description);
					array2[9] = "' IsStandardColumn='";
					array2[10] = flag2.ToString();
					array2[11] = "' readonly='true'/>\n";
					builder.Md(string.Concat(array2));
				}
				else
				{
					// A single blank line separates the first input element from what precedes it.
					flag = !flag3;
					if (flag)
					{
						builder.Md("\n");
						flag3 = true;
					}
					text9 = ColumnMapRewriter.W(TypeMapper.W(field.GetMappedType()), num, num2, num3);
					string[] array3 = new string[10];
					array3[0] = "    <input name='";
					array3[1] = StringUtil2.Ux(field.ApiName, false, true);
					array3[2] = "' xs:type='";
					array3[3] = field.GetMappedType();
					array3[4] = "'";
					array3[5] = text9;
					array3[6] = text8;
					array3[7] = " description='";
					array3[8] = System.Security.SecurityElement.Escape(field.Description.Equals("") ? field.ApiName : field.Description);
					array3[9] = "' readonly='true'/>\n";
					builder.Md(string.Concat(array3));
				}
			}
			string text10 = "";
			flag = !StringUtil2.CZ(context.aa("variant"));
			if (flag)
			{
				// The requested variant is normalized with StringUtil2.vK before it is checked.
				text10 = StringUtil2.vK(context.aa("variant"));
			}
			// Requesting a variant fails when the first read returned none.
			flag = (StringUtil2.CZ(text10) || !StringUtil2.CZ(this.variants));
			if (!flag)
			{
				throw SapMessages.CreateErrorWithCode(ErrorCode.InvalidArgument, "A variant cannot not be specified for this query. There are no variants available for the query.", new object[0]);
			}
			// The check uses string Contains against the comma-joined variants text.
			flag = (StringUtil2.CZ(text10) || this.variants.Contains(text10));
			if (!flag)
			{
				throw SapMessages.CreateErrorWithCode(ErrorCode.InvalidArgument, "The specified variant is not available for this query. The available variants are the following: {0}.", new object[]
				{
					StringUtil2.vm(this.variants)
				});
			}
			// Workspace defaults to Global when the request gives none.
			builder.Md("    <input name='Workspace' xs:type='string' description='The workspace to use when executing the query.' values='Global,Local' default='").Md(StringUtil2.uX(context.aa("Workspace"), "Global")).Md("'/>\n");
			// The values attribute lists every collected variant. A default is written only when a
			// variant was requested.
			builder.Md("    <input name='Variant' xs:type='string' description='The variant for the query.' values='").Md(this.variants).Md("'").Md(StringUtil2.CZ(text10) ? "" : (" default='" + StringUtil2.vK(context.aa("variant")) + "'")).Md("/>\n");
			builder.Md("  </api:info>\n\n");
			builder.Md("  <api:set attr=\"usergroup\" value=\"").Md(text3).Md("\"/>");
			builder.Md("  \n\n");
			builder.Md("<api:script method='GET'>\n");
			builder.Md("  <api:set attr=\"queryname\" value=\"").Md(text).Md("\"/>\n");
			builder.Md("  <api:call op='sapadoExecuteQuery' out='outi'>\n");
			builder.Md("    <api:push item='outi'/>\n");
			builder.Md("  </api:call>\n");
			builder.Md("\n</api:script>\n\n\n");
			builder.Md("</api:script>");
			this.Connection.k(TraceFlags.DiskIoName, "CreateQuerySchema");
			// The file goes to the Location value with the file name appended directly.
			ProtectedFile.WriteUtf8File(context, builder.ToString(), text4, 2, false);
			context.rw("result", "success");
			context.rw("schemafile", text4);
			context.ra("Schema: " + text2 + ".rsd", "The schema " + text4 + " was created.");
		}

		public void Visit(ResultRow row)
		{
			// Any operation other than sapListQueries is treated as a field row.
			bool flag = this.operation.Equals("sapListQueries");
			if (flag)
			{
				// Variants are joined with commas in arrival order, so rows V1 and V2 give
				// "V1,V2".
				flag = (this.variants.Length > 0);
				if (flag)
				{
					this.variants = this.variants + "," + StringUtil2.vK(row.Br("Variant"));
				}
				else
				{
					this.variants = StringUtil2.vK(row.Br("Variant"));
				}
			}
			else
			{
				QuerySchemaWriter.QueryField field = new QuerySchemaWriter.QueryField();
				field.Description = row.Br("FieldDescription");
				field.FieldClass = row.Br("FieldClass");
				field.InputIndex = row.Br("FieldInputIndex");
				flag = !StringUtil2.CZ(row.Br("FieldApiName"));
				if (flag)
				{
					// FieldApiName is preferred, and FieldName is used only when it is missing.
					// Both go through StringUtil2.vv.
					field.ApiName = StringUtil2.vv(row.Br("FieldApiName"));
				}
				else
				{
					field.ApiName = StringUtil2.vv(row.Br("FieldName"));
				}
				field.SetFieldType(row.Br("FieldType"));
				flag = !StringUtil2.CZ(row.Br("FieldDecimals"));
				if (flag)
				{
					// Decimals and Length stay 0 when their columns are missing. Length 0 then
					// falls back to the TypeMapper size in ApplyKey.
					field.Decimals = StringUtil2.CG(row.Br("FieldDecimals"));
				}
				flag = !StringUtil2.CZ(row.Br("FieldLength"));
				if (flag)
				{
					field.Length = StringUtil2.CG(row.Br("FieldLength"));
				}
				this.fields.Add(field);
			}
		}

		private RowValues fields = new RowValues();

		private string variants = "";

		private string operation = "";

		/// <summary>
		/// Holds one field row from the field-info read. fieldType stores the result of
		/// MapFieldType rather than the raw type text.
		/// </summary>
		internal sealed class QueryField
		{
			public string GetMappedType()
			{
				return this.fieldType;
			}

			public void SetFieldType(string v)
			{
				this.fieldType = this.MapFieldType(v);
			}

			/// <summary>
			/// The match ignores case. date, time and integer stay as they are, packeddecimal and
			/// float become double, and anything else becomes string. For example, PackedDecimal
			/// becomes double and char becomes string.
			/// </summary>
			private string MapFieldType(string t)
			{
				string text = "";
				t = t.ToLower();
				bool flag = t.Equals("date");
				string result;
				if (flag)
				{
					text = "date";
				}
				else
				{
					flag = t.Equals("time");
					if (flag)
					{
						text = "time";
					}
					else
					{
						flag = t.Equals("integer");
						if (flag)
						{
							text = "integer";
						}
						else
						{
							flag = (t.Equals("packeddecimal") || t.Equals("float"));
							if (flag)
							{
								text = "double";
							}
							else
							{
								text = "string";
							}
						}
					}
				}
				result = text;
				return result;
			}

			private string fieldType = "";

			public string Description = "";

			public string ApiName = "";

			public string FieldClass = "";

			public string InputIndex = "";

			public int Length = 0;

			public int Decimals = 0;
		}
	}
}
