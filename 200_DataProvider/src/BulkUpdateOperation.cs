/*
 * Updates list items for a parsed UPDATE statement. The bulk path through the base class is tried
 * first. The statement is then validated: it must be an UPDATE whose set entries are plain columns
 * with values that can be evaluated. Without bulk rows, a single request is built: ordinary
 * columns take their SET values or an empty value, and the list's key column supplies the item id
 * from Request. It is sent through UpdateListItemsActivity. Track gathers the rows returned by
 * bulk batches and their first error.
 */
using System;

namespace DataProvider
{
	internal class BulkUpdateOperation : BulkOperationBase, IIdentified, IEventSink
	{
		/// <summary>
		/// Written by IsValidUpdate and read only to build the invalid-query message.
		/// </summary>
		private string validationError = null;

		private ResultList<AttributeCollection2> results = new ResultList<AttributeCollection2>();

		public void Accept(RequestContext context)
		{
			base.Initialize(context);
			QualifiedName qualifiedName = this.Query.GetNode().GX();
			string str = "spsUpdate";
			string itemId = "";
			string listName = qualifiedName.GetName();
			bool flag = listName == null;
			if (flag)
			{
				throw SharePointMessages.CreateException("Update", "The list must be specified.", new object[0]);
			}
			// ExecuteBulk has already run when validation happens, so the check below applies to
			// the bulk path as well as the single-item path.
			bool flag2 = base.ExecuteBulk(str, this);
			flag = !this.IsValidUpdate(this.Query.GetNode());
			if (flag)
			{
				throw SharePointMessages.CreateException("SharePointException", "The {0} query is invalid. Error: {1}", new object[]
				{
					this.Query.GetText(),
					this.validationError
				});
			}
			flag = !flag2;
			if (flag)
			{
				ColumnKey table = ConnectionHelper.ListTablesForSource(context, listName, false);
				string value = table.ResolveName("internaltablename");
				this.Request.XP("list", value);
				// The lowercased list from BuildColumnList, split on commas, names the columns
				// that are sent with an empty value, whatever the SET clause holds.
				string text = this.QueryDefaults.BuildColumnList(this.Query.GetNode()).ToLower();
				ResultList<string> nullColumns = StringUtil.IL(StringSlicer.U(text, ","));
				try
				{
					ConnectionSettings5[] array = ConnectionHelper.ListColumnsCore(this.Connection, qualifiedName.GetCatalog(), qualifiedName.GetSchema(), qualifiedName.GetName());
					this.Request.Nu("name");
					this.Request.Nu("value");
					this.Request.Nu("format");
					ItemList2<SqlNode> columns = this.Query.GetNode().Ga();
					ConnectionSettings5[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						ConnectionSettings5 column = array2[i];
						string text2 = column.GetPassword();
						// Columns whose ForceEncryption() is false carry data. Columns where it is
						// true are only considered as possible item-id sources below.
						flag = !column.ForceEncryption();
						if (flag)
						{
							string columnValue = ConnectionHelper.FindColumnExpression(columns, text2);
							flag = (nullColumns.IndexOf(text2.ToLower()) != -1);
							if (flag)
							{
								this.Request.XP("name#", column.ResolveName("internalcolumnname"));
								this.Request.XP("value#", "");
								this.Request.XP("format#", string.Concat(column.GetPort()));
							}
							else
							{
								// A column that is neither in the empty-value list nor found by
								// FindColumnExpression is left out of the request.
								flag = (columnValue != null);
								if (flag)
								{
									this.Request.XP("name#", column.ResolveName("internalcolumnname"));
									this.Request.XP("value#", columnValue);
									this.Request.XP("format#", string.Concat(column.GetPort()));
								}
							}
						}
						else
						{
							// FileRef is excluded as an id source. If several columns qualify, the
							// last one read from Request sets itemId. A missing value throws, and
							// the catch below rewraps that as a generic SharePoint Exception.
							flag = (column.AllowBatch() && !text2.Equals("FileRef"));
							if (flag)
							{
								flag = (this.Request.Lf(text2) != null);
								if (flag)
								{
									itemId = this.Request.Lf(text2);
								}
								else
								{
									throw SharePointMessages.CreateException("Update", "Specify the {0} column  to update data in the {1} table.", new object[]
									{
										text2,
										listName
									});
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					throw SharePointMessages.CreateException("SharePoint Exception", ExceptionFormatter.T(ex), new object[0]);
				}
				this.Request.XP("itemid", itemId);
				((ResultContext)context).Xu(new UpdateListItemsActivity(), this.Request);
			}
			else
			{
				ConnectionHelper.BuildColumnResultSet(null, base.Connection.GetSessionInfo(), this.results);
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

		/// <summary>
		/// Returns true for an UpdateStatement2 whose every Ga() entry is a ColumnExpression with a
		/// null GL() or one whose GJ() is true. An empty list passes. On the first failing entry,
		/// it stores the matching message and returns false.
		/// </summary>
		private bool IsValidUpdate(ColumnSchemaRow node)
		{
			this.validationError = null;
			bool result;
			if (node is UpdateStatement2)
			{
				ItemListEnumerator<SqlNode> enumerator = node.Ga().GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						SqlNode current = enumerator.Current;
						if (current is ColumnExpression)
						{
							Expression expression = current.GL();
							bool flag = expression == null || expression.GJ();
							if (!flag)
							{
								this.validationError = Messages.GetMessage(SharePointMessages.Instance, "The value in set clause could not be evaluated.", new string[0]);
								result = false;
								return result;
							}
							continue;
						}
						else
						{
							this.validationError = Messages.GetMessage(SharePointMessages.Instance, "The column in set clause MUST be the general column.", new string[0]);
							result = false;
							return result;
						}
					}
				}
				finally
				{
					bool flag2 = enumerator != null;
					if (flag2)
					{
						enumerator.Dispose();
					}
				}
				return true;
			}
			this.validationError = Messages.GetMessage(SharePointMessages.Instance, "The statement is not an UPDATE statement.", new string[0]);
			result = false;
			return result;
		}
	}
}
