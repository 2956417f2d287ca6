/*
 * Updates one list item. When RunBatch does not handle the request, the code resolves the table to
 * its internal list name and walks the list's columns to gather writable values and the key. It
 * then submits them through UpdateItemCall. Writable columns that have a value in the context
 * become name#, value# and format# entries, and the key column supplies the item id. When RunBatch
 * does handle the request, the rows collected into Rows go to ProcessResponse instead.
 */
using System;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Diagnostics;

namespace Inventory.Records
{
	internal class ExecuteUpdateOperation : ListOperationBase, IActivity, IListHost
	{
		public void Run(ActivityContext context)
		{
			this.Prepare(context);
			string operation = "spsUpdate";
			LanguageService language = (LanguageService) context.gg("language.service");
			ParameterBag query = language.WJ("_query");
			ParameterBag connection = language.WJ("_connection");
			string itemId = "";
			string table = context.gU("table");
			// A missing table stops the update before any request is made.
			if (table == null)
			{
				throw ErrorFactory.t("Update",  "The list must be specified.");
			}

			bool handled = false;
			handled = this.RunBatch(operation, this);

			if (!handled)
			{

				ParameterBag input = context.WU();
				input.SR("connectionobject", connection.gR("connectionobject"));
				input.SR("tablename", table);
				input.SR("query:table", table);
				ParameterBag[] lists = ((ActivityRunner)context).UX(new GetListsQuery(), input);
				// Stays null when no list's display name matches the table (the match ignores
				// case), and is passed on as null.
				string internalName = null;
				for (int index = 0; index < lists.Length; index++)
				{
					ParameterBag list = lists[index];
					if (list.gR("tablename").ToLower().Equals(table.ToLower()))
					{
						internalName = list.gR("internaltablename");
						break;
					}
				}
				this.Parameters.SR("list", internalName);
				// Columns are fetched with the same input bag used for the list lookup, so they
				// are keyed by the table's display name.
				ParameterBag[] columns = ((ActivityRunner)context).UX(new GetColumnsOperation(), input);
				for (int index = 0; index < columns.Length; index++)
				{
					ParameterBag column = columns[index];
					string columnName = column.gR("ColumnName");
					// The context value is looked up under the name ListUtil.Ks gives, which is
					// the same transform the select uses for its output names.
					string attributeName = ListUtil.Ks(columnName);
					
					// A column is written only when it is not read-only and the context holds a
					// value for it. Failing that, a key column other than FileRef must supply the
					// item id, or the update fails with an error naming the column and the table.
					if (!BoolHelper.e(column.gR("IsReadOnly")) && (context.gU(attributeName) != null))
					{
						this.Parameters.SR("name#", column.gR("internalcolumnname"));
						this.Parameters.SR("value#", context.gU(attributeName));
						this.Parameters.SR("format#", column.gR("systemdatatype"));
					}
					else if (ListUtil.x(column.gR("iskey"), false) && !columnName.Equals("FileRef"))
					{
						if (context.gU(attributeName) != null)
						{
							itemId = context.gU(attributeName);
						}
						else
						{
							throw ErrorFactory.t("Update",  "Specify the {0} column  to update data in the {1} table.", new object[] { columnName, table });
						}
					}
				}
				
		
			
				// itemId stays empty when no column reached the key branch.
				this.Parameters.SR("itemid", itemId);

				((ActivityRunner)context).UT(new UpdateItemCall(), this.Parameters);

			}
			else
			{
				this.ProcessResponse(Rows);
			}

		}		
		
		public string DescribeOperation()
		{
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.gA("<rsb:info                     desc='Updates a SharePoint list.'>");
			builder.gA("<input name='Id'              desc='The Id of the list item to be updated.' />");
			builder.gA("<input name='*'               desc='Other columns that need to be updated.' />");
			builder.gA("<output name='*'              desc='The Id and other results from the update.' />");
			builder.gA("</rsb:info>");
			string description = builder.ToString();
			return description;
		}	

		/// <summary>
		/// Appends each collected item to Rows as a DataRow.
		/// </summary>
		public void CollectRow(ParameterBag item)
		{
			DataRow row = ((IRowFactory) item).a();
			this.Rows.Add(row);
		}		
		
	}
}
