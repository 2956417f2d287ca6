/*
 * Makes one call from request attributes and turns the results into output rows. Execute runs the
 * inherited Configure and passes the Function attribute to ParamWriter. It then copies each
 * param:* attribute onto the matching entries and fills table cells from the four parallel
 * InputTable* lists. An RfcException is either rethrown or replaced by a catalog error built from
 * StatusCode and StatusText, and ParamWriter.T() runs in finally either way. After that, every
 * table that passes Filter emits one output row per table row.
 */
using System;

namespace SapConnector
{
	internal class RfcFunctionCaller : RfcConnector, IOperation
	{
		///<summary>
		///Retrieves the XML string definition
		///
		///</summary>
		public string GetDescription()
		{
			string description = "<rsb:info desc='Calls the specified RFC function.'>" + 
				ConnectorBase.M + 
				"<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" + 
				"<input name='Function' desc='The RFC function to invoke.' required='true'/>" + 
				"<input name='Filter' desc='Use this attribute for filtering the tables in the output.' default=''/>" + 
				"<input name=param:* desc='The parameters to pass to the function.' default=''/>" + 
				"<input name='InputTableName#'   desc='The name of a table for a given input if inserting on a table parameter.' default=''/>" + 
				"<input name='InputTableColumn#' desc='The name of a column on a table for a given input if inserting on a table parameter.' default=''/>" + 
				"<input name='InputTableValue#'  desc='The value to insert into a given table if inserting on a table.' default=''/>" + 
				"<input name='InputTableRow#'    desc='The row number to insert a value to a given table on.' default=''/>" + 
				"<output name='Table' desc='The table name of the current output.'/>" + 
				"<output name='Row' desc='The row index of the current output.'/>" + 
				"<output name='Column' desc='The column index of the current output.'/>" + 
				"<output name='Name' desc='The name of the current output column.'/>" + 
				"<output name='Value' desc='The value of the current output item in the table.'/>" + 
				"<output name='Name' desc='The name of the output parameter. This represents a single value and not a value in a table.'/>" + 
				"<output name='Value' desc='The value of the output parameter. This represents a single value and not a value in a table.'/>" + 
				"</rsb:info>";
			return description;
		}
		
		///<summary>
		///Executes the actual rfc call.  Sets the rfc function, then sets all
		///parameters (on the function or on a table if applicable).  The function
		///is then executed and the outputs are read from output tables and filtered
		///if proper filter has been defined
		///</summary>
		public void Execute(ActionContext context)
		{
			string filter;
			{
				string[] attrs;
				int attrIndex, paramIndex, inputIndex, rowIndex, tableIndex, columnIndex;
				string name, value, tableName, columnName;
				bool flag;
				int table, row;
				
				try
				{
					Configure(context);
					/// <summary> Call function</summary>
					ParamWriter.h(context.Sr("Function"));
					ParamWriter.B();
					attrs = context.Ha().ListAttrs("param:*");
					if ((attrs != null) && (attrs.Length > 0))
					{
						for (attrIndex = 0; attrIndex < attrs.Length; attrIndex++)
						{
							// The prefix and its separator, "param".Length + 1 = 6 characters, are
							// cut off, so "param:BAPI" gives "BAPI".
							name = attrs[attrIndex].Substring("param".Length + 1);
							value = context.Sr(attrs[attrIndex]);
							// The loop does not stop at the first hit, so every entry whose
							// lowercased name equals the attribute name gets the value.
							for (paramIndex = 0; paramIndex < ParamWriter.d(); paramIndex++)
							{
								if (ParamWriter.L(paramIndex).ToLower().Equals(name))
								{
									ParamWriter.U(paramIndex, value);
								}
							}
						}
					}
					if (context.Sj("InputTableName") > 0)
					{
						// Entry i of each list together describes one cell, so all four counts
						// must match; two table names with only one row number fail here before
						// any cell is written.
						if (!((context.Sj("InputTableName") == context.Sj("InputTableColumn")) && (context.Sj("InputTableName") == context.Sj("InputTableValue")) && (context.Sj("InputTableName") == context.Sj("InputTableRow"))))
						{
							throw MessageCatalog.CreateException("Function Call", "An equal number of input values for the table names, table columns, table values, and table rows must be specified.", new object[0]);
						}
						for (inputIndex = 0; inputIndex < context.Sj("InputTableName"); inputIndex++)
						{
							tableName = context.at("InputTableName", inputIndex).ToUpper();
							columnName = context.at("InputTableColumn", inputIndex).ToUpper();
							value = context.at("InputTableValue", inputIndex);
							// When ParamWriter.J() is below rowIndex + 1, Ea(rowIndex + 1) is
							// called before Eo(rowIndex); for InputTableRow 2 the threshold is 3.
							rowIndex = HttpUtil.Av(context.at("InputTableRow", inputIndex));
							for (tableIndex = 0; tableIndex < ParamWriter.F(); tableIndex++)
							{
								ParamWriter.ES(tableIndex);
								if (tableName.Equals(ParamWriter.Y()) == true)
								{
									for (columnIndex = 0; columnIndex < ParamWriter.w(); columnIndex++)
									{
										if (columnName.Equals(ParamWriter.Q(columnIndex)) == true)
										{
											/// <summary> Add row</summary>
											if (!(ParamWriter.J() >= (rowIndex + 1)))
											{
												ParamWriter.Ea(rowIndex + 1);
											}
											ParamWriter.Eo(rowIndex);
											ParamWriter.e(columnIndex, value);
											// The inner break stops at the first matching column
											// and the outer one at the first matching table, so
											// duplicate names affect only the first match, and a
											// matching table with no matching column ignores the
											// input without any error.
											break ;
										}
									}
									break ;
								}
							}
						}
					}
					ParamWriter.s();
				}
				catch (RfcException ex)
				{
					// The catalog error replaces the original exception only when HasStatus is set
					// and an RFCUrl attribute is present; otherwise the caught exception is
					// rethrown.
					flag = HasStatus && ! HttpUtil.AK(context.Sr("RFCUrl"));
					if (flag)
					{
						throw MessageCatalog.CreateException("Function Call", "ERROR: {0}. Message: {1}", new object[] { StatusCode, this.StatusText });
					}
					else
					{
						throw ex;
					}
				}
				finally
				{
					ParamWriter.T();
				}
				// An empty Filter keeps every table; otherwise a table is kept only when UrY.e
				// returns true for its name and the filter.
				filter = context.Sr("Filter");
				for (table = 0; table < ParamWriter.F(); table++)
				{
					ParamWriter.ES(table);
					if ((filter.Length == 0) || UrY.e(ParamWriter.Y(), filter))
					{
						for (row = 0; row < ParamWriter.J(); row++)
						{
							ParamWriter.Eo(row);
							context.au("Table", ParamWriter.Y());
							context.au("Row", "" + row);
							for (columnIndex = 0; columnIndex < ParamWriter.w(); columnIndex++)
							{
								// Column#, Name# and Value# are written once per column of the
								// current row, so three columns give three of each before
								// context.HS() ends the row.
								context.au("Column#", "" + columnIndex);
								context.au("Name#", ParamWriter.Q(columnIndex));
								flag = HttpUtil.AK(this.Charset);
								if (!flag)
								{
									context.au("Value#", HttpUtil.YA(ParamWriter.x(columnIndex), this.Charset));
								}
								else
								{
									context.au("Value#", HttpUtil.AD(ParamWriter.x(columnIndex)));
								}
							}
							// The single-value outputs are appended to every emitted row, so they
							// repeat once per row and appear nowhere when no table row is emitted.
							for (paramIndex = 0; paramIndex < ParamWriter.Q(); paramIndex++)
							{
								context.au("Name#", ParamWriter.V(paramIndex));
								context.au("Value#", ParamWriter.EE(paramIndex));
							}
							context.HS();
						}
					}
				}
			}
		}
		public RfcFunctionCaller() : base()
		{
		}
	}
}
