/*
 * Lists functions by running the fixed call RFC_FUNCTION_SEARCH with the filter attribute as
 * FUNCNAME, using the same configure step and error handling as the other calls. Only the first
 * result table is read, row by row. FUNCNAME becomes Name, GROUPNAME becomes Group, and every
 * other column keeps its trimmed name. Each row ends under the function name found in it.
 */
using System;

namespace SapConnector
{
	internal class RfcFunctionSearch : RfcConnector, IOperation
	{
		///<returns>The XML definition of the class
		///</returns>
		public string GetDescription()
		{
			string description = "<rsb:info desc='Lists available RFC functions.'>" + 
				ConnectorBase.M + 
				"<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" + 
				"<input name='Filter' desc='Use this attribute for filtering out the output (for example &apos;RFC*&apos; will list only the RFC functions on the server).' default='RFC*'/>" + 
				"<output name='Name' desc='The name of the function in the current entry.'/>" + 
				"<output name='Group' desc='The group name for the function.'/>" + 
				"<output name=sap:* desc='The attribute names will be determined by SAP.'/></rsb:info>";
			return description;
		}
		
		///<summary>
		///Loads the list of all rfc functions and their types.
		///It lists them one by one on ouput.  If an exception occurs
		///an appropriate message is thrown
		///
		///</summary>
		public void Execute(ActionContext context)
		{
			{
				string functionName, fieldName, fieldValue;
				int row, column;
				bool flag;
				
				try
				{
					Configure(context);
					/// <summary> Call function</summary>
					ParamWriter.h("RFC_FUNCTION_SEARCH");
					ParamWriter.B();
					ParamWriter.T("FUNCNAME", context.Sr("filter"));
					ParamWriter.s();
				}
				catch (RfcException ex)
				{
					flag = HasStatus && ! HttpUtil.AK(context.Sr("RFCUrl"));
					if (flag)
					{
						throw MessageCatalog.CreateException("Function Search", "ERROR: {0}. Message: {1}", new object[] { StatusCode, this.StatusText });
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
				// Only index 0 is passed to ES, so the loops below read a single table.
				ParamWriter.ES(0);
				// functionName starts empty and keeps the last FUNCNAME value seen, so a row is
				// finished under whatever name was read most recently.
				functionName = "";
				fieldName = "";
				fieldValue = "";
				for (row = 0; row < ParamWriter.J(); row++)
				{
					ParamWriter.Eo(row);
					for (column = 0; column < ParamWriter.w(); column++)
					{
						fieldName = ParamWriter.Q(column).Trim();
						// Both the column names and the values are trimmed; with a Charset the
						// value goes through HttpUtil.YA, and without one it goes through
						// HttpUtil.AD.
						flag = HttpUtil.AK(this.Charset);
						if (!flag)
						{
							fieldValue = HttpUtil.YA(ParamWriter.x(column), this.Charset).Trim();
						}
						else
						{
							fieldValue = HttpUtil.AD(ParamWriter.x(column)).Trim();
						}
						if (fieldName.Equals("FUNCNAME"))
						{
							functionName = fieldValue;
							context.au("Name", fieldValue);
						}
						else if (fieldName.Equals("GROUPNAME"))
						{
							context.au("Group", fieldValue);
						}
						else
						{
							context.au(fieldName, fieldValue);
						}
					}
					context.aD(functionName, null);
				}
			}
		}
		public RfcFunctionSearch() : base()
		{
		}
	}
}
