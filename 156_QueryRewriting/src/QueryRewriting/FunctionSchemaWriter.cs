/*
 * Builds a schema script file for a named function from metadata read back over the connection.
 * ApplyKey checks the Location property and the function name. It then runs up to two reads
 * through Command.oM, with this object as the row visitor. The stage field tells Visit whether
 * each incoming row carries description text or a parameter definition, so stage must be set
 * before each read. Parameters go into procedureParameters for the default StoredProcedure type,
 * or into inputParameters and outputColumns for View. The matching Build method turns them into
 * XML text, which is written under Location with an .rsb or .rsd extension.
 */
using System;
using EvdeFen.Sql;

namespace QueryRewriting
{
	/// <summary>
	/// One instance is both the command entry point and the visitor for its own reads, so the lists
	/// and flags below carry state from the reads into script building within one ApplyKey call.
	/// </summary>
	internal class FunctionSchemaWriter : SapMetadataBase, IKeyProvider2, IReportVisitor
	{
		/// <summary>
		/// The key text is empty in every case.
		/// </summary>
		public string GetKeyText()
		{
			return "";
		}

		public void ApplyKey(RequestContext context)
		{
			// Base initialization runs before any use of Connection, RequestContext or Command
			// below.
			base.Initialize(context);
			this.Connection.k(TraceFlags.CreateSchemaName, "CreateFunctionSchema");
			// The output folder comes from the Location connection property. When StringUtil2.CZ
			// reports true for it, the call stops with InvalidArgument before any metadata is
			// read.
			string text = this.Connection.rx("Location");
			bool flag = StringUtil2.CZ(text);
			if (flag)
			{
				throw SapMessages.CreateErrorWithCode(ErrorCode.InvalidArgument, "The Location connection property must be specified. The Location is the folder where schema files are created.", new object[0]);
			}
			// The function name is the only required request value. Without it, nothing is read or
			// written.
			string text2 = context.aa("function");
			flag = StringUtil2.CZ(text2);
			if (flag)
			{
				throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(ErrorCode.InvalidArgument, "The necessary parameter \"Function\" is not specified."));
			}
			// stage must be set before the description lookup so that Visit stores the STEXT
			// column of the returned rows.
			this.stage = "FunctionDesc";
			// A FunctionDescription given by the caller is used as is. The TFTIT lookup runs only
			// when StringUtil2.CZ reports true for it.
			string text3 = context.aa("FunctionDescription");
			flag = StringUtil2.CZ(text3);
			if (flag)
			{
				text3 = this.GetFunctionDescription(text2);
			}
			// From here on, Visit treats rows as parameter definitions. SchemaType must be stored
			// before LoadFunctionParameters runs, because Visit picks the target lists by
			// schemaType.
			this.stage = "FunctionParameters";
			string schemaTypeValue = context.aa("SchemaType");
			// Without a SchemaType value, schemaType keeps its initial StoredProcedure value.
			if (!StringUtil2.CZ(schemaTypeValue))
			{
				this.schemaType = schemaTypeValue;
			}
			// text4 keeps the raw ReturnTables value; only the View script writes it out.
			string text4 = context.aa("ReturnTables");
			this.LoadFunctionParameters(text2, context.aa("ReturnTables"));
			// Location is made to end with ConfigPath.J() so that the file name can be appended
			// directly.
			flag = !text.EndsWith(ConfigPath.J());
			if (flag)
			{
				text += ConfigPath.J();
			}
			// The file base name comes from StringUtil2.vv of the function name. A result starting
			// with an underscore goes through StringHelper.N with 1 before use.
			string text7 = StringUtil2.vv(text2);
			flag = text7.StartsWith("_");
			if (flag)
			{
				text7 = StringHelper.N(text7, 1);
			}
			string text5 = text + text7;
			// Only a SchemaType that StringUtil2.uQ matches to View gives the .rsd view script
			// with inputs and columns apart. Any other value, including the default, gives the
			// .rsb procedure script with every kept parameter in one list.
			flag = !StringUtil2.uQ("View", this.schemaType);
			string text6;
			if (flag)
			{
				text5 += ".rsb";
				text6 = this.BuildProcedureScript(text2, text3, this.procedureParameters);
			}
			else
			{
				text5 += ".rsd";
				text6 = this.BuildViewScript(text2, text3, this.inputParameters, this.outputColumns, text4);
			}
			this.Connection.k(TraceFlags.DiskIoName, "CreateFunctionSchema");
			// The script text is written to the full path text5.
			ProtectedFile.WriteUtf8File(context, text6, text5, 2, false);
			context.rw("result", "success");
			// schemafile receives the folder text, while the message below names the full file
			// path text5.
			context.rw("schemafile", text);
			context.rw("Columns", "");
			context.ra("Schema: " + text2, "The schema file " + text5 + " was created.");
		}

		/// <summary>
		/// Visit is called once for each row of the read now running. Rows that arrive while stage
		/// is neither FunctionDesc nor FunctionParameters are ignored.
		/// </summary>
		public void Visit(ResultRow row)
		{
			bool flag = StringUtil2.uQ(this.stage, "FunctionDesc");
			if (flag)
			{
				// Each description row overwrites the previous value, so when several rows come
				// back the last one is kept.
				this.functionDescription = row.Br("STEXT");
			}
			else
			{
				flag = StringUtil2.uQ(this.stage, "FunctionParameters");
				if (flag)
				{
					// Direction decides whether a row is kept and which list it joins.
					string text = row.Br("Direction");
					flag = StringUtil2.uQ(this.schemaType, "StoredProcedure");
					if (flag)
					{
						// includeAllTables stays true unless LoadFunctionParameters received a
						// specific table list. In that case every row is kept, whatever its
						// direction.
						flag = this.includeAllTables;
						if (flag)
						{
							this.procedureParameters.Add(new FunctionSchemaWriter.FunctionParameter(row));
						}
						else
						{
							// A RESULT_COLUMN row is kept when its other:tablename is empty, or
							// when StringUtil2.uo finds it in returnTables.
							flag = StringUtil2.uQ(text, "RESULT_COLUMN");
							if (flag)
							{
								string text2 = row.Br("other:tablename");
								flag = StringUtil2.CZ(text2) || StringUtil2.uo(this.returnTables, text2);
								if (flag)
								{
									this.procedureParameters.Add(new FunctionSchemaWriter.FunctionParameter(row));
								}
							}
							else
							{
								// For OUT and INOUT rows, a parameter whose NativeType is not
								// Table is always kept. A Table parameter is kept only when
								// StringUtil2.uo finds its ParameterName in returnTables.
								flag = StringUtil2.uQ(text, "OUT") || StringUtil2.uQ(text, "INOUT");
								if (flag)
								{
									string text3 = row.Br("NativeType");
									string text4 = row.Br("ParameterName");
									flag = !StringUtil2.uQ(text3, "Table") || StringUtil2.uo(this.returnTables, text4);
									if (flag)
									{
										this.procedureParameters.Add(new FunctionSchemaWriter.FunctionParameter(row));
									}
								}
								else
								{
									// Any other direction, such as IN, is always kept for the
									// procedure form.
									this.procedureParameters.Add(new FunctionSchemaWriter.FunctionParameter(row));
								}
							}
						}
					}
					else
					{
						// In the view form, IN rows become inputs and RESULT_COLUMN rows become
						// output columns. Rows with any other direction, such as OUT or INOUT, are
						// dropped in both branches.
						flag = this.includeAllTables;
						if (flag)
						{
							flag = StringUtil2.uQ(text, "IN");
							if (flag)
							{
								this.inputParameters.Add(new FunctionSchemaWriter.FunctionParameter(row));
							}
							else
							{
								flag = StringUtil2.uQ(text, "RESULT_COLUMN");
								if (flag)
								{
									this.outputColumns.Add(new FunctionSchemaWriter.FunctionParameter(row));
								}
							}
						}
						else
						{
							flag = StringUtil2.uQ(text, "IN");
							if (flag)
							{
								this.inputParameters.Add(new FunctionSchemaWriter.FunctionParameter(row));
							}
							else
							{
								// With a table list set, a result column needs an empty
								// other:tablename or a match in returnTables, the same rule as in
								// the procedure branch.
								flag = StringUtil2.uQ(text, "RESULT_COLUMN");
								if (flag)
								{
									string text5 = row.Br("other:tablename");
									flag = StringUtil2.CZ(text5) || StringUtil2.uo(this.returnTables, text5);
									if (flag)
									{
										this.outputColumns.Add(new FunctionSchemaWriter.FunctionParameter(row));
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The filter has the form FUNCNAME = 'name' AND SPRAS = 'language', with single quotes in
		/// the name doubled, so O'X becomes 'O''X'. The result is whatever Visit stored while stage
		/// was FunctionDesc. When no row comes back, that is the initial empty string.
		/// </summary>
		private string GetFunctionDescription(string function)
		{
			TextBuilder builder = new TextBuilder();
			builder.Md("FUNCNAME = '").Md(function.Replace("'", "''")).Md("'");
			builder.Md(" AND SPRAS = '").Md(base.GetSapLanguageCode()).Md("'");
			this.RequestContext.sf("Query", builder.ToString());
			this.RequestContext.sf("Table", "TFTIT");
			this.RequestContext.sf("Cols", "FUNCNAME, STEXT");
			this.Command.oM(new SapTableRowReader(), this.RequestContext, this);
			string description = this.functionDescription;
			return description;
		}

		/// <summary>
		/// An empty list or "*" leaves includeAllTables true and returnTables null. The filtering
		/// branches in Visit read returnTables only when includeAllTables is false, so the null is
		/// never reached.
		/// </summary>
		private void LoadFunctionParameters(string function, string tableList)
		{
			bool flag = StringUtil2.CZ(tableList) || StringUtil2.uQ(tableList, "*");
			if (!flag)
			{
				this.returnTables = StringUtil2.kX(tableList, ',');
				this.includeAllTables = false;
			}
			this.RequestContext.sf("procedurename", function);
			// The ProcedureMetadataExporter read feeds each parameter row back into Visit, which
			// fills the lists.
			this.Command.oM(new ProcedureMetadataExporter(), this.RequestContext, this);
		}

		/// <summary>
		/// The script has an info block with one output element per kept parameter, then sets the
		/// function attribute and calls sapadoExecuteFunction. Only the descriptions pass through
		/// SecurityElement.Escape; the other values are written as they are.
		/// </summary>
		private string BuildProcedureScript(string functionName, string functionDescription, ResultList<FunctionSchemaWriter.FunctionParameter> functionInputParams)
		{
			TextBuilder builder = new TextBuilder();
			builder.Md("<api:script xmlns:api='http://apiscript.com/ns?v1'>\r\n");
			builder.Md("  <api:info title='").Md(functionName).Md("' description='").Md(System.Security.SecurityElement.Escape(functionDescription))
				.Md("'>\r\n");
			using (RowEnumerator<FunctionSchemaWriter.FunctionParameter> enumerator = functionInputParams.c())
			{
				while (enumerator.MoveNext())
				{
					FunctionSchemaWriter.FunctionParameter parameter = enumerator.Current;
					builder.Md("    <output name='").Md(parameter.Name).Md("'")
						.Md(" type='")
						.Md(parameter.DataType)
						.Md("'")
						.Md(" description='")
						.Md(System.Security.SecurityElement.Escape(parameter.Description))
						.Md("'")
						.Md(" columnsize='")
						.Md(parameter.ColumnSize)
						.Md("'")
						.Md(" required='")
						.Md(parameter.IsRequired)
						.Md("'")
						.Md(" other:paramType='")
						.Md(parameter.Direction)
						.Md("'")
						.Md(" other:tablename='")
						.Md(parameter.TableName)
						.Md("'")
						.Md(" other:ParameterType='")
						.Md(parameter.ParameterType)
						.Md("'")
						.Md(" other:NativeType='")
						.Md(parameter.NativeType)
						.Md("'")
						.Md(" other:StructInfo='")
						.Md(parameter.StructInfo)
						.Md("'")
						.Md(" />\r\n");
				}
			}
			builder.Md("  </api:info>\r\n");
			builder.Md("  <api:set attr='function' value='").Md(functionName).Md("'/>\r\n");
			builder.Md("  <api:call op='sapadoExecuteFunction'>\r\n");
			builder.Md("    <api:push/>\r\n");
			builder.Md("  </api:call>\r\n");
			builder.Md("</api:script>\r\n");
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// The view script lists input elements first, then attr elements for the result columns.
		/// Precision repeats ColumnSize. StructInfo appears only on inputs. The GET sub-script
		/// passes both the function name and the raw ReturnTables text to sapadoExecuteFunction.
		/// </summary>
		private string BuildViewScript(string functionName, string functionDescription, ResultList<FunctionSchemaWriter.FunctionParameter> functionInputParams, ResultList<FunctionSchemaWriter.FunctionParameter> functionOutputAttrList, string returnTables)
		{
			TextBuilder builder = new TextBuilder();
			builder.Md("<api:script xmlns:api='http://apiscript.com/ns?v1'>\r\n");
			builder.Md("  <api:info title='").Md(functionName).Md("' description='").Md(System.Security.SecurityElement.Escape(functionDescription))
				.Md("' other:version='20'")
				.Md(" other:isStandardTable='")
				.Md(base.IsSapStandardName(functionName))
				.Md("'>\r\n");
			using (RowEnumerator<FunctionSchemaWriter.FunctionParameter> enumerator = functionInputParams.c())
			{
				while (enumerator.MoveNext())
				{
					FunctionSchemaWriter.FunctionParameter parameter = enumerator.Current;
					builder.Md("    <input name='").Md(parameter.Name).Md("'")
						.Md(" type='")
						.Md(parameter.DataType)
						.Md("'")
						.Md(" description='")
						.Md(System.Security.SecurityElement.Escape(parameter.Description))
						.Md("'")
						.Md(" columnsize='")
						.Md(parameter.ColumnSize)
						.Md("'")
						.Md(" precision='")
						.Md(parameter.ColumnSize)
						.Md("'")
						.Md(" scale='")
						.Md(parameter.Scale)
						.Md("'")
						.Md(" required='")
						.Md(parameter.IsRequired)
						.Md("'")
						.Md(" other:tablename='")
						.Md(parameter.TableName)
						.Md("'")
						.Md(" other:NativeType='")
						.Md(parameter.NativeType)
						.Md("'")
						.Md(" other:StructInfo='")
						.Md(parameter.StructInfo)
						.Md("'")
						.Md(" />\r\n");
				}
			}
			using (RowEnumerator<FunctionSchemaWriter.FunctionParameter> enumerator2 = functionOutputAttrList.c())
			{
				while (enumerator2.MoveNext())
				{
					FunctionSchemaWriter.FunctionParameter column = enumerator2.Current;
					builder.Md("    <attr name='").Md(column.Name).Md("'")
						.Md(" type='")
						.Md(column.DataType)
						.Md("'")
						.Md(" description='")
						.Md(System.Security.SecurityElement.Escape(column.Description))
						.Md("'")
						.Md(" columnsize='")
						.Md(column.ColumnSize)
						.Md("'")
						.Md(" precision='")
						.Md(column.ColumnSize)
						.Md("'")
						.Md(" scale='")
						.Md(column.Scale)
						.Md("'")
						.Md(" required='")
						.Md(column.IsRequired)
						.Md("'")
						.Md(" other:tablename='")
						.Md(column.TableName)
						.Md("'")
						.Md(" other:NativeType='")
						.Md(column.NativeType)
						.Md("'")
						.Md(" />\r\n");
				}
			}
			builder.Md("  </api:info>\r\n");
			builder.Md("  <api:script method=\"GET\">\r\n");
			builder.Md("    <api:set attr='function' value='").Md(functionName).Md("'/>\r\n");
			builder.Md("    <api:set attr='returntables' value='").Md(returnTables).Md("'/>\r\n");
			builder.Md("    <api:call op='sapadoExecuteFunction'>\r\n");
			builder.Md("      <api:push/>\r\n");
			builder.Md("    </api:call>\r\n");
			builder.Md("  </api:script>\r\n");
			builder.Md("</api:script>\r\n");
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Filled only in the View form, from IN rows.
		/// </summary>
		private ResultList<FunctionSchemaWriter.FunctionParameter> inputParameters = new ResultList<FunctionSchemaWriter.FunctionParameter>();

		/// <summary>
		/// Filled only in the View form, from RESULT_COLUMN rows.
		/// </summary>
		private ResultList<FunctionSchemaWriter.FunctionParameter> outputColumns = new ResultList<FunctionSchemaWriter.FunctionParameter>();

		/// <summary>
		/// Filled only in the StoredProcedure form, with every kept row whatever its direction.
		/// </summary>
		private ResultList<FunctionSchemaWriter.FunctionParameter> procedureParameters = new ResultList<FunctionSchemaWriter.FunctionParameter>();

		/// <summary>
		/// Set to false only by LoadFunctionParameters, when a table list other than empty or "*"
		/// is given.
		/// </summary>
		private bool includeAllTables = true;

		/// <summary>
		/// Visit compares this with StoredProcedure, while ApplyKey compares it with View.
		/// </summary>
		private string schemaType = "StoredProcedure";

		/// <summary>
		/// Routes Visit. ApplyKey sets it before each metadata read.
		/// </summary>
		private string stage = "";

		/// <summary>
		/// Stays null while includeAllTables is true.
		/// </summary>
		private string[] returnTables;

		private string functionDescription = "";

		/// <summary>
		/// Copies one metadata row into plain string fields, so the Build methods can run after the
		/// read without the row. Each value goes through StringUtil2.uX with an empty-string second
		/// argument.
		/// </summary>
		internal sealed class FunctionParameter
		{
			public FunctionParameter(ResultRow row)
			{
				this.Name = StringUtil2.uX(row.Br("ParameterName"), "");
				this.DataType = StringUtil2.uX(row.Br("DataTypeName"), "");
				this.ColumnSize = StringUtil2.uX(row.Br("ColumnSize"), "");
				this.Scale = StringUtil2.uX(row.Br("NumericScale"), "");
				this.Description = StringUtil2.uX(row.Br("Description"), "");
				this.Direction = StringUtil2.uX(row.Br("Direction"), "");
				this.TableName = StringUtil2.uX(row.Br("other:tablename"), "");
				this.IsRequired = StringUtil2.uX(row.Br("IsRequired"), "");
				this.ParameterType = StringUtil2.uX(row.Br("ParameterType"), "");
				this.NativeType = StringUtil2.uX(row.Br("NativeType"), "");
				this.StructInfo = StringUtil2.uX(row.Br("StructInfo"), "");
			}

			public string Name;

			public string DataType;

			public string ColumnSize;

			public string Scale;

			public string Description;

			public string Direction;

			public string TableName;

			public string IsRequired;

			public string ParameterType;

			public string NativeType;

			public string StructInfo;
		}
	}
}
