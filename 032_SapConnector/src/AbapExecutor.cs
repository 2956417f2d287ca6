/*
 * Runs a user-supplied ABAP text as a connector function. Execute merges the caller's table list
 * and connection settings into the parameter set, empties the buffer, and passes an
 * AbapExecuteOperation, those properties and this object as IRecordSink to the host's EK call.
 * Each record handed to ReceiveRow goes through t() and is buffered in destinationTable.
 * ExecuteStatements then walks the buffer in order, copying each entry into the context's field
 * list and calling ClearParameters after it.
 */
using System;
using System.Text;

namespace SapConnector
{
	internal class AbapExecutor : IRfcFunction, IRecordSink
	{
		private ITableConnection _context;

		public String GetDescription() 
		{
			StringBuilder settings = new StringBuilder();
			settings.Append("<rsb:info                     	desc='Executes the entered ABAP code.'>");
			settings.Append("<input name='abapcode'         desc='The full text of the ABAP code.' required='true' />");
			settings.Append("<input name='columnseparator'  desc='The single character column separator to use. Defaults to a comma.' default=',' />");
			settings.Append("<input name='rowseparator'     desc='The row separator to use. Defaults to newline.' />");
			settings.Append("<output name='column#' 	    	desc='Individual columns of data.'/>");
			settings.Append("</rsb:info>");
			return settings.ToString();
		}

		public void Execute(ITableConnection connectorContext) 
		{
			_context = connectorContext;
			ColumnInfo2 localConnectionProperties = connectorContext.GetParameters();
			CommonHelpers.CopyItems(connectorContext.GetTableList(), localConnectionProperties, false);
			ConnectionSettingsReader.CopyConnectionProperties(connectorContext, localConnectionProperties);

			// The buffer lives on the instance, so it is emptied before each run; without this a
			// reused executor would replay rows from an earlier call.
			destinationTable.Clear();

			((IExecutionHost)(object)connectorContext).EK(new AbapExecuteOperation(),localConnectionProperties,this);
			
			ExecuteStatements();
		}

		public void ExecuteStatements() 
		{
			for(int x=0;x<destinationTable.w();x++) {
				ColumnBuilder i= (ColumnBuilder) destinationTable.g(x);
				ColumnBuilder newi = ((RecordColumn)(object)_context.GetFieldList()).t();
				newi.H(i.f());
				_context.ClearParameters();
			}
		}

		public void ReceiveRow(ColumnInfo2 record) 
		{
			ColumnBuilder i= ((RecordColumn)(object)record).t();
			destinationTable.Add(i);
		    return;
		}


		private ColumnIndex destinationTable = new ColumnIndex();
	}
}
