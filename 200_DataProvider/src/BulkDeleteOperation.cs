/*
 * Deletes list items for a parsed DELETE statement. It first tries ExecuteBulk on the base class;
 * when that returns false, it builds one request for a single item and hands it to ItemUpdater
 * through the context. In the bulk path, result rows arrive through Track, which stores each row
 * and records the first error. Those rows are turned into the result set before any pending error
 * is raised.
 */
using System;

namespace DataProvider
{
	internal class BulkDeleteOperation : BulkOperationBase, IIdentified, IEventSink
	{
		private ResultList<AttributeCollection2> results = new ResultList<AttributeCollection2>();

		public void Accept(RequestContext context)
		{
			base.Initialize(context);
			string str = "spsDelete";
			string text = "";
			string listName = this.Query.GetNode().GX().GetName();
			bool flag = listName == null;
			if (flag)
			{
				throw SharePointMessages.CreateException("Delete", "The list must be specified.", new object[0]);
			}
			// A false result means the query carries no temporary table of rows, so the
			// single-item request below is built from Request instead.
			bool flag2 = base.ExecuteBulk(str, this);
			flag = !flag2;
			if (flag)
			{
				ColumnKey table = ConnectionHelper.ListTablesForSource(context, listName, false);
				string text2 = table.ResolveName("internaltablename");
				try
				{
					ConnectionSettings5[] array = ConnectionHelper.ListColumnsFromConnection(this.Connection, listName);
					ConnectionSettings5[] array2 = array;
					int i = 0;
					// Stops at the first column whose AllowBatch() is true. Its value must be on
					// Request, or the exception thrown inside the loop is caught below and
					// rethrown as a generic SharePoint Exception. If no column qualifies, itemid
					// is sent as an empty string.
					while (i < array2.Length)
					{
						ConnectionSettings5 column = array2[i];
						string text3 = column.GetPassword();
						flag = column.AllowBatch();
						if (flag)
						{
							flag = (this.Request.Lf(text3) != null);
							if (flag)
							{
								text = this.Request.Lf(text3);
								break;
							}
							throw SharePointMessages.CreateException("SharePoint Exception", "Specify the {0} to delete data from {1}.", new object[]
							{
								text3,
								listName
							});
						}
						else
						{
							i++;
						}
					}
				}
				catch (Exception ex)
				{
					throw SharePointMessages.CreateException("SharePoint Exception", ExceptionFormatter.T(ex), new object[0]);
				}
				// list gets the resolved internaltablename, not the name written in the query.
				// fileref is copied from the context only when it passes the vO test.
				this.Request.XP("itemid", text);
				bool flag3 = !StringUtil.vO(context.La("fileref"));
				if (flag3)
				{
					this.Request.XP("fileref", context.La("fileref"));
				}
				this.Request.XP("list", text2);
				((ResultContext)context).Xu(new ItemUpdater(), this.Request);
			}
			else
			{
				ConnectionHelper.BuildColumnResultSet(null, this.Connection.GetSessionInfo(), this.results);
				base.ThrowPendingError();
			}
		}

		public string GetIdentifier()
		{
			return "";
		}

		public void Track(AttributeCollection2 row)
		{
			// Called once per result row of the batches that ExecuteBulk dispatches with this
			// object as the sink.
			this.results.Add(row);
			base.CaptureErrors(row);
		}
	}
}
