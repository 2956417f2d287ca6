/*
 * Inserts list items for a parsed INSERT statement. It tries the base class's bulk path first.
 * Otherwise it pairs each schema column of the target list with the matching value from the
 * statement and sends one request through ListItemBatchWriter. Lists whose baseType is "1" are
 * refused with a message pointing to the document procedures. Track collects the rows returned by
 * bulk batches so their errors can be reported once the batches finish.
 */
using System;
using System.Globalization;

namespace DataProvider
{
	internal class BulkInsertOperation : BulkOperationBase, IIdentified, IEventSink
	{
		private ResultList<AttributeCollection2> results = new ResultList<AttributeCollection2>();

		public void Accept(RequestContext context)
		{
			base.Initialize(context);
			string str = "spsInsert";
			// The id comes from the request context, not from the statement, and is sent unchanged
			// as the request's id.
			string value = context.La("id");
			string listName = this.Query.GetNode().GX().GetName();
			bool flag = listName == null;
			if (flag)
			{
				throw SharePointMessages.CreateException("Insert", "The list in which the item is to be inserted must be specified.", new object[0]);
			}
			bool flag2 = base.ExecuteBulk(str, this);
			flag = !flag2;
			if (flag)
			{
				ColumnKey table = ConnectionHelper.ListTablesForSource(context, listName, false);
				// A baseType that tA matches to "1" is the case the thrown message calls a
				// Document Library, so INSERT stops here before anything is sent.
				flag = !StringUtil.tA(table.ResolveName("other:baseType"), "1");
				if (!flag)
				{
					throw new DetailedException("500", "INSERT is not supported for Document Library entities. Please use UploadDocument or CreateFolder Stored Procedure instead.");
				}
				string value2 = table.ResolveName("internaltablename");
				this.Request.XP("id", value);
				this.Request.XP("list", value2);
				try
				{
					// The indexed name, value and format keys are passed to Nu before the
					// per-column loop writes them again.
					this.Request.Nu("name");
					this.Request.Nu("value");
					this.Request.Nu("format");
					ConnectionSettings5[] columnList = ConnectionHelper.ListColumnsFromConnection(this.Connection, listName);
					ItemList2<SqlNode> columns = this.Query.GetNode().Ga();
					ConnectionSettings5[] array = columnList;
					// The loop follows the list's schema order, not the statement's column order.
					// Columns the statement does not mention are left out of the request.
					for (int i = 0; i < array.Length; i++)
					{
						ConnectionSettings5 column = array[i];
						string text = column.GetPassword();
						string text2 = null;
						ItemListEnumerator<SqlNode> enumerator = columns.GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								SqlNode current = enumerator.Current;
								// Takes the first ColumnExpression whose q() name tA matches the
								// schema column and whose GL() is non-null. Later duplicates of
								// the same column are ignored.
								flag = (current is ColumnExpression && StringUtil.tA(text, current.q()) && current.GL() != null);
								if (flag)
								{
									flag = current.GO();
									if (flag)
									{
										text2 = "";
									}
									else
									{
										// When GO() is false, the value is converted with
										// InvariantCulture, so numbers and dates are written the
										// same way whatever the machine's culture.
										text2 = current.GL().GM().VN("", CultureInfo.InvariantCulture);
									}
									break;
								}
							}
						}
						finally
						{
							flag = (enumerator != null);
							if (flag)
							{
								enumerator.Dispose();
							}
						}
						// Columns whose ForceEncryption() is true are never written, even if the
						// statement gives them a value.
						flag = (!column.ForceEncryption() && text2 != null);
						if (flag)
						{
							this.Request.XP("name#", column.ResolveName("internalcolumnname"));
							this.Request.XP("value#", text2);
							this.Request.XP("format#", string.Concat(column.GetPort()));
						}
					}
				}
				catch (Exception ex)
				{
					throw SharePointMessages.CreateException("SharePoint Exception", ExceptionFormatter.T(ex), new object[0]);
				}
				((ResultContext)context).Xu(new ListItemBatchWriter(), this.Request);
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
			this.results.Add(row);
			base.CaptureErrors(row);
		}
	}
}
