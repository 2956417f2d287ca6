/*
 * Dispatches to one of five operations chosen by the operationname input. It runs the chosen
 * operation through the host's EK call with this object as sink, then copies each record handed to
 * ReceiveRow into the context's field list. The parameter set is built from the caller's table
 * list and connection settings before dispatch. destinationTable is cleared beforehand so the
 * output covers only this call.
 */
using System;
using System.Text;

namespace SapConnector
{
	internal class OperationExecutor : IRfcFunction, IRecordSink
	{
		private ITableConnection _context;

		public String GetDescription() 
		{
			StringBuilder settings = new StringBuilder();
			settings.Append("<rsb:info                     	desc='Executes the entered ABAP code.'>");
			settings.Append("<input name='operationname'    desc='The name of the operation to call.' required='true' />");
			settings.Append("<input name='*'                desc='All inputs are passed directly to the op.'/>");
			settings.Append("<output name='*'                desc='All outputs are returned from the op.' />");
			settings.Append("</rsb:info>");
			return settings.ToString();
		}

		public void Execute(ITableConnection connectorContext) 
		{
			_context = connectorContext;
			ColumnInfo2 localConnectionProperties = connectorContext.GetParameters();
			CommonHelpers.CopyItems(connectorContext.GetTableList(), localConnectionProperties, false);
			ConnectionSettingsReader.CopyConnectionProperties(connectorContext, localConnectionProperties);
			
   
      IRfcFunction instance = null;
      String op = connectorContext.GetFieldType("operationname");

			// Names are compared case-sensitively with String.Equals; an unrecognised or
			// differently cased name leaves instance null.
			if(op.Equals("sapFunctionCall"))
			{
				instance = new CallFunctionOperation();
			} 
			else if(op.Equals("sapFunctionInfo"))
			{
				instance = new FunctionInfoOperation();
			} 
			else if(op.Equals("sapFunctionSearch"))
			{
				instance = new FunctionSearchOperation();
			} 
			else if(op.Equals("sapListQueries"))
			{
				instance = new QueryListHandler();
			}
			else if(op.Equals("sapTestSapConnection"))
			{
				instance = new TestConnectionAction();
			}
 
			destinationTable.Clear();

			((IExecutionHost)(object)connectorContext).EK(instance, localConnectionProperties,this);

   
			WriteOutputs();
		}

		public void WriteOutputs() 
		{
			// Records are replayed in the order they were received, with ClearParameters called
			// after each one.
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
