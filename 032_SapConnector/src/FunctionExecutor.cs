/*
 * Calls the function named by the 'function' input and writes its result records to the context as
 * rows. Execute first runs a TableQueryOperation for the current table and keeps the column
 * definitions that name a linked table. Those definitions decide whether each INPUT_* input is
 * sent as a scalar param: entry or expanded into indexed input-table entries. It then runs a
 * CallFunctionOperation with this object as sink, and WriteResults turns each buffered record into
 * output rows. WriteResults throws a ConnectorException when a RETURN table reports TYPE E. Params
 * is shared by both runs and is cleared before each.
 */
using System;
using System.Text;

namespace SapConnector
{
	internal class FunctionExecutor : SapValueConverter, IRfcFunction, IRecordSink
	{
		private ITableConnection _context;

		public String GetDescription() 
		{
			StringBuilder settings = new StringBuilder();
			settings.Append("<rsb:info                     	desc='Executes the entered ABAP code.'>");
			settings.Append("<input name='function'         desc='The name of the function to execute.' required='true' />");
			settings.Append("<input name='schematype'       desc='The type of execution to perform. Enter either View or Stored Procedure.' default='view' values='View,Stored Procedure' required='true' />");
			settings.Append("<input name='*'                desc='All inputs are passed directly to the op.'/>");
			settings.Append("<output name='*'               desc='All outputs are returned from the op.' />");
			settings.Append("</rsb:info>");
			return settings.ToString();
		}

		public void Execute(ITableConnection connectorContext) 
		{
			_context = connectorContext;
			ColumnInfo2 localConnectionProperties = connectorContext.GetParameters();
			CommonHelpers.CopyItems(connectorContext.GetTableList(), localConnectionProperties, false);


			// The language service supplies the _query property set, whose Table value names the
			// table whose column definitions are requested.
			LanguageService languageService = (LanguageService)connectorContext.ReadScalar("language.service");

			ColumnInfo2 localConnectionProperties2 = languageService.CX("_connection");
			ColumnInfo2 localQueryProperties = languageService.CX("_query");
			ColumnInfo2 columnInfo = connectorContext.GetParameters();
			columnInfo.mC("query:table", localQueryProperties.Vi("Table"));
			columnInfo.mC("sysresults", "TRUE");
			columnInfo.mC(CacheConnection.ConnectionObjectKey, ConnectionSettingsReader.GetConfiguredValue(connectorContext));

			// Cleared so the loop below reads only the column-definition records from this query.
			Params.Clear();
			((IExecutionHost)(object)connectorContext).EK(new TableQueryOperation(),columnInfo,this);

			NameIndex inputTables = new NameIndex();

			for(int x=0;x<Params.w();x++)
			{
				ColumnInfo2 columnDef = (ColumnInfo2) Params.s(x);

				String columnName = columnDef.Vi("ColumnName");
				String otherTable = columnDef.Vi("other:fieldname");
				String otherColumn = columnDef.Vi("other:tablename");
				// A column counts as an input-table link only when both other: values are
				// non-empty and it is not read-only; IsReadOnly 'true' skips it even with both
				// values set.
				bool isReadOnly = CommonHelpers.ParseBoolOrDefault(columnDef.Vi("IsReadOnly"), false);
				
				if((CommonHelpers.IsNullOrEmpty(otherTable) || CommonHelpers.IsNullOrEmpty(otherColumn) || isReadOnly)) 
				{
					continue;
				}

				SapValueConverter.FieldDescriptor tableInfo = new SapValueConverter.FieldDescriptor();

				tableInfo.Label = otherTable;
				tableInfo.TableName = otherColumn;
				inputTables.u(columnName, tableInfo);
			}

			// Substring(6) below strips the six-character INPUT_ prefix, so an input INPUT_MATNR
			// becomes param:MATNR.
			String[] inputs = _context.GetTableList().VX("INPUT_*");

			for(int x=0;x<inputs.Length;x++) 
			{
				// The first value of each input is kept in tableValues so WriteResults can echo it
				// on every output row.
				tableValues.u(inputs[x],_context.GetFieldValue(inputs[x],0));
				if(!inputTables.ContainsKey(inputs[x].ToUpper())) 
				{
					localConnectionProperties.mC("param:"+inputs[x].Substring(6),_context.GetFieldType(inputs[x]));
				} 
				else 
				{
					SapValueConverter.FieldDescriptor tableInfo2 = (SapValueConverter.FieldDescriptor)inputTables.H(inputs[x].ToUpper());
					// For a linked input, the four # keys are set once per value, with
					// InputTableRow# holding the index y, so three values give rows 0, 1 and 2.
					for(int y=0;y<_context.GetFieldCount(inputs[x]);y++) 
					{
						localConnectionProperties.mC("InputTableName#",tableInfo2.TableName);
						localConnectionProperties.mC("InputTableColumn#",tableInfo2.Label);
						localConnectionProperties.mC("InputTableValue#", _context.GetFieldValue(inputs[x],y));
						localConnectionProperties.mC("InputTableRow#", (y+""));
					}
				}
			}

			localConnectionProperties.mC("Function",_context.GetFieldType("function"));
			ConnectionSettingsReader.CopyConnectionProperties(connectorContext,localConnectionProperties);


			// Cleared again so the column-definition records from the first query are not treated
			// as function results.
			Params.Clear();
			((IExecutionHost)(object)connectorContext).EK(new CallFunctionOperation(), localConnectionProperties, this);
			
			WriteResults();
		}

    public void WriteResults()
    {
      LanguageService languageService = (LanguageService)_context.ReadScalar("language.service");
      ColumnInfo2 localConnectionProperties2 = languageService.CX("_connection");
      // Verbosity stays 0 when the _connection property is unset, so the log write below needs an
      // explicit value above 2.
      int verbosity = 0;
      if(!CommonHelpers.IsNullOrEmpty(localConnectionProperties2.Vi("verbosity"))) 
      {
        verbosity = CommonHelpers.ParseInteger(localConnectionProperties2.Vi("verbosity"));
      }
      String Message_LogFile = localConnectionProperties2.Vi("logfile");
	     
		  // Output rows are numbered from 1 in the order the records were buffered.
		  int id = 1;
		  for(int i=0;i<Params.w();i++) 
		  {
			  // Each record's row starts with every remembered INPUT_* value.
			  KeyEnumerator outputsEnum = tableValues.k();
			  ColumnInfo2 outputp2 = (ColumnInfo2) Params.g(i);
			  while(outputsEnum.Cr()) 
			  {
				  String output = (String)outputsEnum.CS();
				  _context.SetFieldValue(output, (String)tableValues.H(output));
			  }

			  _context.SetFieldValue("id", (id++)+""); 
        // Each Name/Value pair is written twice: once prefixed with the record's Table, e.g.
        // RETURN_TYPE, and once under its bare name below. Names beyond the Value count are
        // skipped in this loop.
        for(int x=0;x<outputp2.Vb("Name");x++) 
			  {
				  if (x < outputp2.Vb("Value"))
				  {
						_context.SetFieldValue(outputp2.Vi("Table")+"_"+outputp2.mL("Name", x), outputp2.mL("Value", x));
				  }
			  }

			  for(int x=0;x<outputp2.Vb("Name");x++) 
			  {
				  _context.SetFieldValue(outputp2.mL("Name", x), outputp2.mL("Value", x));
			  }

			  _context.ClearParameters();


			  // RETURN records are also scanned after their row is written. A TYPE of E marks
			  // failure, and every non-empty MESSAGE* value is added to the error text, joined by
			  // ' | '.
			  if("RETURN".Equals(outputp2.Vi("Table")))
			  {
				  bool error = false;
				  String errorDesc = "";
				  // The pairs are also gathered into an XML-like string for the log file.
				  String logFileResultSet = "Return Table for function "+_context.GetFieldType("function")+": <RETURN>";

				  for(int x=0;x<outputp2.Vb("Name");x++) 
				  {
					  if (x < outputp2.Vb("Value"))
					  {
						  logFileResultSet=logFileResultSet+"<"+outputp2.mL("Name", x)+">"+outputp2.mL("Value", x)+"</"+outputp2.mL("Name", x)+">";
						  if(outputp2.mL("Name", x).Equals("TYPE") && outputp2.mL("Value", x).Equals("E")) 
						  {
							  error = true;
						  }
						  else if(outputp2.mL("Name", x).StartsWith("MESSAGE") && !CommonHelpers.IsNullOrEmpty(outputp2.mL("Value", x))) 
						  {
							  if(errorDesc.Length>0) 
							  {
								  errorDesc+=" | ";
							  }
							  errorDesc+= MessageCatalog.FormatMessage("Error returned from SAP when retrieving data from {0}. {1} = {2}", new object[] { _context.GetFieldType("function"), outputp2.mL("Name", x), outputp2.mL("Value", x) });
						  }
					  }
				  }
				  logFileResultSet=logFileResultSet+"</RETURN>";

				  // The log line is appended only when verbosity exceeds 2 and a logfile is
				  // configured.
				  if(verbosity>2 && !CommonHelpers.IsNullOrEmpty(Message_LogFile)) 
				  {
					  String time = ConfigValue.I().x(CommonHelpers.IsoDateTimeFormat);
					  CommonHelpers.WriteFileText(_context, "\r\n"+time+"\t"+verbosity+"\t"+logFileResultSet+"\r\n",Message_LogFile,true);
				  }

				  // Throwing here stops processing of any later buffered records.
				  if(error) 
				  {
					  throw new ConnectorException(errorDesc);
				  }
			  }

		  }
    }

    /// <summary>
    /// Buffers every record unchanged in Params, which Execute and WriteResults read.
    /// </summary>
    public void ReceiveRow(ColumnInfo2 record) 
		{
			Params.Add(record);
			return;
		}

		private ColumnIndex Params = new ColumnIndex();
		/// <summary>
		/// Maps each INPUT_* input name to its first value.
		/// </summary>
		private NameIndex tableValues = new NameIndex();
	}
}
