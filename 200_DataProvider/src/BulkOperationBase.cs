/*
 * Holds the shared state and steps for bulk SharePoint list operations. Initialize must run first:
 * it fills Context, Request, Connection, Query, the batch size and the continue-on-error setting
 * from the request context. ExecuteBulk then reads rows from a temporary table named by the
 * statement and groups them into batches of at most BatchSize items. DispatchBatch sends each
 * batch to the writer for the operation, with the calling operation as the sink. The sink's Track
 * calls CaptureErrors, and ThrowPendingError later decides whether the first recorded error is
 * thrown.
 */
using System;

namespace DataProvider
{
	internal class BulkOperationBase
	{
		/// <summary>
		/// Pairs a column's internalcolumnname with its GetPort() value, which ExecuteBulk sends as
		/// the column's format.
		/// </summary>
		internal sealed class ColumnInfo
		{
			public string ColumnName;

			public int Format;

			public ColumnInfo(string columnName, int format)
			{
				this.ColumnName = columnName;
				this.Format = format;
			}
		}

		/// <summary>
		/// Cleared at the end of each bulk run; nothing in this class adds to it.
		/// </summary>
		protected internal TypeMappingList ResultBuffer = new TypeMappingList();

		protected internal RequestContext Context = null;

		protected internal AttributeCollection2 Request = null;

		protected internal ConnectionContext Connection = null;

		protected internal ParsedStatement Query = null;

		protected internal TypedValueList Parameters;

		protected internal SharePointQueryDefaults QueryDefaults;

		protected internal int BatchSize;
		/// <summary>
		/// Holds only the first error captured from result rows; later errors do not replace it.
		/// </summary>
		internal Exception PendingError = null;

		protected internal string ContinueOnError;

		/// <summary>
		/// The order matters: Connection and Query must be assigned before ApplyConnectionSettings
		/// and CollectColumnNames read them. Request is filled from the context first, so the
		/// connection settings and WHERE values are layered on top.
		/// </summary>
		protected internal void Initialize(RequestContext context)
		{
			this.Context = context;
			this.Request = this.Context.OQ();
			StringUtil.Uk(this.Context.OR(), this.Request, false);
			this.Connection = (ConnectionContext)context.Lk("connection");
			this.Query = (ParsedStatement)context.Lk("query");
			this.Parameters = (TypedValueList)context.Lk("parameters");
			this.QueryDefaults = new SharePointQueryDefaults();
			SharePointConnectionSetup.ApplyConnectionSettings(this.Context, this.Request, this.Connection);
			BulkOperationBase.CollectColumnNames(this.Query, this.Request);
			this.Request.XP("preauthenticate", "true");
			this.ContinueOnError = StringUtil.tQ(this.Connection.GetConnectionOption("continueonerror"), "true");
			this.BatchSize = StringUtil.tk(this.Connection.GetConnectionOption("batchsize"), 4000);
			// BatchSize must lie between 1 and 4999, or it falls back to 4000. For example,
			// batchsize=5000 or 0 becomes 4000, and 2500 is kept.
			bool flag = this.BatchSize > 0 && this.BatchSize <= 4999;
			if (!flag)
			{
				this.BatchSize = 4000;
			}
		}

		/// <summary>
		/// Returns true only when the parsed statement yields a temporary table statement; callers
		/// then skip their single-item path. The sink must be the operation class matching the
		/// operation string, because it is cast to read ContinueOnError. A mismatch throws
		/// InvalidCastException.
		/// </summary>
		protected internal bool ExecuteBulk(string operation, IEventSink sink)
		{
			bool result = false;
			SelectStatement statement = null;
			string text = "";
			bool flag = operation.Equals("spsUpdate");
			if (flag)
			{
				text = "update";
				this.Request.XP("continueonerror", ((BulkUpdateOperation)sink).ContinueOnError);
				statement = this.Query.AsCase().m();
			}
			else
			{
				flag = operation.Equals("spsDelete");
				if (flag)
				{
					text = "delete";
					this.Request.XP("continueonerror", ((BulkDeleteOperation)sink).ContinueOnError);
					statement = this.Query.AsFrom().x();
				}
				else
				{
					flag = operation.Equals("spsInsert");
					if (flag)
					{
						text = "insert";
						this.Request.XP("continueonerror", ((BulkInsertOperation)sink).ContinueOnError);
						statement = this.Query.AsWhere().q();
					}
				}
			}
			flag = (statement != null);
			if (flag)
			{
				result = true;
				bool flag2 = StringUtil.tX(this.Connection.GetConnectionOption("UseDisplayNames"), false);
				string text2 = "";
				// The temporary table name comes from the statement's F(). An empty name aborts
				// with a ParseException before any row is read.
				text2 = ((ColumnSchemaRow)statement).F();
				flag = text2.Equals("");
				if (flag)
				{
					throw new ParseException("Unable to determine the name of the temporary table used to perform the bulk operation!");
				}
				string text3 = this.Query.GetNode().F();
				QualifiedName tableName = this.Query.GetNode().GX();
				CookieJar columnMap = this.BuildColumnMap(tableName);
				BulkRowsTableManager manager = this.Connection.GetSessionInfo();
				AttributeCollection2[] array;
				try
				{
					array = manager.ReadRowsByName(text2);
				}
				catch (Exception arg)
				{
					throw new DetailedException("", ExceptionFormatter.T(arg));
				}
				try
				{
					// When catalog.q accepts the query's table name, the name is replaced with
					// that entry's internaltablename before being sent as List.
					TableCatalog catalog = new TableCatalog(this.Connection.GetProcedures(null, null, null));
					flag = catalog.q(text3);
					if (flag)
					{
						text3 = catalog.GetStringByName(text3, "internaltablename");
					}
				}
				catch (Exception arg2)
				{
					throw SharePointMessages.CreateException("SharePoint Exception", ExceptionFormatter.T(arg2), new object[0]);
				}
				this.Request.XP("List", text3);
				ResultList<string> fieldNames = new ResultList<string>();
				// batch starts as a fresh collection filled from Request through StringUtil.Uk, so
				// every batch carries the same connection and list settings.
				AttributeCollection2 batch = this.Context.OQ();
				StringUtil.Uk(this.Request, batch, false);
				int num = 0;
				int i = 0;
				while (i < array.Length)
				{
					AttributeCollection2 row = array[i];
					int j = 0;
					while (j < row.LZ("*").Length)
					{
						string text4 = row.LZ("*")[j].ToString().ToLower();
						// Headers are lowercased before the lookup because BuildColumnMap stores
						// its keys lowercased. A header with no map entry fails the whole run with
						// ParseException.
						BulkOperationBase.ColumnInfo column = (BulkOperationBase.ColumnInfo)columnMap.Y(text4);
						flag = (column == null);
						if (flag)
						{
							throw new ParseException("The '" + text4 + "' column is not found in table.");
						}
						// fieldname and format are written once per distinct column per batch,
						// indexed by fieldNames.d() taken before the name is added.
						flag = !fieldNames.Contains(column.ColumnName.ToLower());
						if (flag)
						{
							batch.Ve("fieldname", column.ColumnName, fieldNames.d());
							batch.Ve("format", string.Concat(column.Format), fieldNames.d());
							fieldNames.Add(column.ColumnName.ToLower());
						}
						string text5 = "attr_" + column.ColumnName.ToLower();
						// With UseDisplayNames, the row value is read by its header text;
						// otherwise it is read by the internal column name.
						string text6 = row.Lf(flag2 ? text4 : column.ColumnName);
						// A value that is the SGG.k instance (compared by reference) is sent as an
						// empty string.
						flag = object.ReferenceEquals(SGG.k, text6);
						if (flag)
						{
							batch.Ve(text5, "", num);
						}
						else
						{
							batch.Ve(text5, text6, num);
						}
						j++;
					}
					num++;
					// Example: 9000 rows with BatchSize 4000 send batches of 4000 and 4000 here,
					// and the final 1000 after the loop. After each send the counter, the field
					// list and batch are reset and batch is refilled from Request.
					flag = (num == this.BatchSize);
					if (flag)
					{
						batch.XP("itemcount", string.Concat(num));
						this.DispatchBatch(text, batch, sink);
						num = 0;
						fieldNames = new ResultList<string>();
						batch.Nu("*");
						StringUtil.Uk(this.Request, batch, false);
					}
					i++;
				}
				flag = (num > 0);
				if (flag)
				{
					batch.XP("itemcount", string.Concat(num));
					this.DispatchBatch(text, batch, sink);
				}
				this.ResultBuffer.Clear();
			}
			return result;
		}

		/// <summary>
		/// insert goes to ListItemBatchWriter. update and delete first set itemid to "placeholder"
		/// and go to UpdateListItemsActivity or ItemUpdater. Any other string dispatches nothing.
		/// </summary>
		private void DispatchBatch(string operation, AttributeCollection2 batch, IEventSink sink)
		{
			bool flag = !operation.Equals("insert");
			if (!flag)
			{
				this.Context.Rf(new ListItemBatchWriter(), batch, sink);
			}
			else
			{
				flag = !operation.Equals("update");
				if (!flag)
				{
					batch.XP("itemid", "placeholder");
					this.Context.Rf(new UpdateListItemsActivity(), batch, sink);
				}
				else
				{
					flag = !operation.Equals("delete");
					if (!flag)
					{
						batch.XP("itemid", "placeholder");
						this.Context.Rf(new ItemUpdater(), batch, sink);
					}
				}
			}
		}

		/// <summary>
		/// Maps each column's lowercased GetPassword() value to its internal name and format. Any
		/// failure while listing columns is rethrown as a SharePoint Exception.
		/// </summary>
		protected internal CookieJar BuildColumnMap(QualifiedName qualifiedName)
		{
			CookieJar columnMap = new CookieJar();
			string name = qualifiedName.GetName();
			string catalog = qualifiedName.GetCatalog();
			string schema = qualifiedName.GetSchema();
			try
			{
				ConnectionSettings5[] array = ConnectionHelper.ListColumnsCore(this.Connection, catalog, schema, name);
				ConnectionSettings5[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					ConnectionSettings5 column = array2[i];
					string key = column.GetPassword();
					BulkOperationBase.ColumnInfo info = new BulkOperationBase.ColumnInfo(column.ResolveName("internalcolumnname"), column.GetPort());
					columnMap.U(key.ToLower(), info);
				}
			}
			catch (Exception arg)
			{
				throw SharePointMessages.CreateException("SharePoint Exception", ExceptionFormatter.T(arg), new object[0]);
			}
			return columnMap;
		}

		/// <summary>
		/// Does nothing for a null statement or node. Otherwise it walks the node's Gy() predicate.
		/// </summary>
		public static void CollectColumnNames(ParsedStatement statement, AttributeCollection2 request)
		{
			bool flag = statement == null;
			if (!flag)
			{
				ColumnSchemaRow node = statement.GetNode();
				flag = (node != null);
				if (flag)
				{
					Predicate where = node.Gy();
					BulkOperationBase.CollectConditions(where, request);
				}
			}
		}

		/// <summary>
		/// Only Equal comparisons with a column on the left and a constant on the right are passed
		/// to request.XP, under the column's q() name. Both sides of an And are visited. Or, other
		/// operators and the reversed form 5 = ID are skipped. For example, ID = 5 AND Title = 'a'
		/// yields two entries.
		/// </summary>
		private static void CollectConditions(Predicate predicate, AttributeCollection2 request)
		{
			bool flag = predicate is ComparePredicate;
			if (flag)
			{
				ComparePredicate comparison = (ComparePredicate)predicate;
				flag = (comparison.d() == ComparisonKind.Equal);
				if (flag)
				{
					flag = (comparison.r() is ColumnExpression && comparison.C() is ValueExpression);
					if (flag)
					{
						ColumnExpression column = (ColumnExpression)comparison.r();
						ValueExpression constant = (ValueExpression)comparison.C();
						string value = constant.GetValue().q("");
						request.XP(column.q(), value);
					}
				}
			}
			else
			{
				flag = (predicate is BinaryPredicate);
				if (flag)
				{
					BinaryPredicate binary = (BinaryPredicate)predicate;
					flag = (binary.GetOperator() == CompareOperator.And);
					if (flag)
					{
						flag = (binary.GetLeft() is Predicate);
						if (flag)
						{
							BulkOperationBase.CollectConditions((Predicate)binary.GetLeft(), request);
						}
						flag = (binary.GetRight() is Predicate);
						if (flag)
						{
							BulkOperationBase.CollectConditions((Predicate)binary.GetRight(), request);
						}
					}
				}
			}
		}

		protected internal void CaptureErrors(AttributeCollection2 row)
		{
			string text = row.Lf("errortext");
			string text2 = row.Lf("errorcode");
			bool flag = !StringUtil.vO(text);
			if (flag)
			{
				// Example: errorcode "5" with errortext "Not found" gives "[5] Not found". A row
				// is recorded only when its errortext passes the vO test, and only if no error is
				// stored yet.
				this.PendingError = (this.PendingError ?? new Exception(string.Concat(new string[]
				{
					"[",
					text2,
					"] ",
					text
				})));
			}
		}

		protected internal void ThrowPendingError()
		{
			// The stored error is thrown only when StringUtil.tF rejects ContinueOnError;
			// otherwise it is silently kept.
			bool flag = StringUtil.tF(this.ContinueOnError, true);
			if (!flag)
			{
				flag = (this.PendingError != null);
				if (flag)
				{
					throw this.PendingError;
				}
			}
		}
	}
}
