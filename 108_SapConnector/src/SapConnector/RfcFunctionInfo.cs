/*
 * Reports the parameter layout of one function. Execute configures, passes the Function attribute
 * to ParamWriter and handles RfcException the same way as the function caller. It then writes one
 * REQUEST entry per request parameter and one RESPONSE entry per response parameter, and emits one
 * row per column of every table.
 */
using System;

namespace SapConnector
{
	internal class RfcFunctionInfo : RfcConnector, IOperation
	{
		///<summary>
		///Returns the xml string definition
		///
		///</summary>
		public string GetDescription()
		{
			string description = "<rsb:info desc='Retrieves information about the request and response parameters for the specified RFC function.'>" + 
				ConnectorBase.M + 
				"<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" + 
				"<input name='Function' desc='The RFC function to retrieve information.' required='true'/>" + 
				"<output name='ParamType' desc='The type of function parameter.' values='REQUEST,RESPONSE,RESPONSECOLUMN'/>" + 
				"<output name='ParamName' desc='The function parameter name.'/>" + 
				"<output name='ColType'   desc='The type of column.'/>" + 
				"<output name='ColLength' desc='The length of the column in bytes.'/>" + 
				"<output name='TableName' desc='The name of the table if applicable.'/>" + 
				"</rsb:info>";
			return description;
		}
		
		///<summary>
		///Executes the rfc function.  First determines the function (for request params, and response/response columns)
		///and lists them on output, afterwards a list of tables is output with each one's columns and types being
		///listed.  If an exception occurs an appropriate message is thrown.
		///</summary>
		public void Execute(ActionContext context)
		{
			{
				CookieList requestTables;
				int index;
				string paramName, typeName, tableName;
				int column;
				string columnName;
				int columnType, columnLength;
				bool flag;
				
				try
				{
					Configure(context);
					/// <summary> Call function</summary>
					ParamWriter.h(context.Sr("Function"));
					ParamWriter.B();
				}
				catch (RfcException ex)
				{
					flag = HasStatus && ! HttpUtil.AK(context.Sr("RFCUrl"));
					if (flag)
					{
						throw MessageCatalog.CreateException("Function Info", "ERROR: {0}. Message: {1}", new object[] { StatusCode, this.StatusText });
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
				// The list serves only as a set of names: request parameters whose type name is
				// Table or Structure are added here and looked up later by table name.
				requestTables = new CookieList();
				for (index = 0; index < ParamWriter.d(); index++)
				{
					paramName = ParamWriter.L(index);
					context.au("ParamType", "REQUEST");
					context.au("ParamName", paramName);
					context.au("ColLength", "" + ParamWriter.i(index));
					// The decision uses the type name string rather than the number, so only the
					// names "Table" and "Structure" cause a parameter to be collected.
					typeName = N(ParamWriter.Y(index));
					if (typeName.Equals("Table") || typeName.Equals("Structure"))
					{
						requestTables.Add(paramName);
					}
					// Request and response entries end with context.aD under the parameter name,
					// whereas table columns below end with context.HS().
					context.aD(paramName, null);
				}
				for (index = 0; index < ParamWriter.Q(); index++)
				{
					paramName = ParamWriter.V(index);
					context.au("ParamType", "RESPONSE");
					context.au("ParamName", paramName);
					context.au("ColLength", "" + ParamWriter.w(index));
					context.aD(paramName, null);
				}
				for (index = 0; index < ParamWriter.F(); index++)
				{
					ParamWriter.ES(index);
					tableName = ParamWriter.Y();
					for (column = 0; column < ParamWriter.w(); column++)
					{
						columnName = ParamWriter.Q(column);
						columnType = ParamWriter.c(column);
						columnLength = ParamWriter.J(column);
						context.au("TableName", tableName);
						// A request parameter ITEMS of type Table makes every column of the table
						// ITEMS a REQUESTCOLUMN; columns of every other table are RESPONSECOLUMN.
						context.au("ParamType", ((requestTables.Contains(tableName) == true)?"REQUESTCOLUMN":"RESPONSECOLUMN"));
						context.au("ParamName", columnName);
						context.au("ColType", N(columnType));
						context.au("ColLength", "" + columnLength);
						context.HS();
					}
				}
			}
		}
		public RfcFunctionInfo() : base()
		{
		}
	}
}
