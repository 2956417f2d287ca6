/*
 * Wraps two page providers, a custom one and a paging one, and forwards waits, tokens, peeks,
 * status and reads to whichever one useCustomProvider selects. Pages are requested by sending
 * command text of the form PagePrefix + "offset:count". Each request advances rowOffset and
 * requestedRows, and maxRows caps the total. Once key columns are found from the statement's
 * derived table, ReadPage drops rows at the edges of each page whose key was already recorded at
 * the edges of the previous page. Page size and offset can only be set before the metadata marks
 * the object as initialized.
 */
using System;
using System.Threading;

namespace DataProvider
{
	internal sealed class PagedRowProvider : IQueryState, IRowSource, IIdentifierSink
	{
		/// <summary>
		/// Registers itself with both providers under "pageprovider". If the paging provider has
		/// metadata, page size, offset and row cap are taken from it, and the setters then throw.
		/// When q() is true, the first pages are requested at once.
		/// </summary>
		public PagedRowProvider(ConnectionContext conn, PageProviderBase bulk1, PageProviderBase bulk2)
		{
			this.rowOffset = 0;
			pageSize = -1;
			customProvider = bulk1;
			customProvider.StateStore.XD("pageprovider", this);
			pageProvider = bulk2;
			pageProvider.StateStore.XD("pageprovider", this);
			this.connection = conn;
			seenKeys = new ConnectionProperties<string, string>();
			duplicateCheckCount = StringUtil.tk(this.connection.GetConnectionOption("DUPLICATECHECKCOUNT"), DefaultDuplicateCheckCount);
			bool flag = bulk2.Metadata == null;
			if (!flag)
			{
				pageSize = bulk2.Metadata.A();
				this.rowOffset = bulk2.Metadata.l();
				maxRows = bulk2.Metadata.E();
				initialized = true;
				flag = !bulk2.Metadata.q();
				if (!flag)
				{
					RequestPages(pageProvider);
				}
			}
		}

		/// <summary>
		/// Reads text built by RequestNextPage. It returns -1 unless the text starts with
		/// PagePrefix and the rest yields exactly two parts. Otherwise it returns the first part
		/// and, when last has room, stores the second in last[0], with -1 as the fallback for each.
		/// Example: "CLIENTPAGE=40:20" gives 40, with last[0] = 20.
		/// </summary>
		public static int ParsePageHeader(string Arg53470_0, int[] last)
		{
			bool flag = !Arg53470_0.StartsWith(PagePrefix);
			int result;
			if (flag)
			{
				result = -1;
			}
			else
			{
				string s = StringSlicer.g(Arg53470_0, PagePrefix.Length, Arg53470_0.Length);
				string[] array = StringUtil.ti(s, true, ":");
				flag = array.Length != 2;
				if (flag)
				{
					result = -1;
				}
				else
				{
					flag = (last != null && last.Length > 0);
					if (flag)
					{
						last[0] = StringUtil.tk(array[1], -1);
					}
					result = StringUtil.tk(array[0], -1);
				}
			}
			return result;
		}

		public void SetPageSize(int pageSize)
		{
			bool flag = initialized;
			if (flag)
			{
				throw new Exception("This option can not be changed after the initial setup!");
			}
			this.pageSize = pageSize;
		}

		public void SetRowOffset(int offset)
		{
			bool flag = initialized;
			if (flag)
			{
				throw new Exception("This option can not be changed after the initial setup!");
			}
			this.rowOffset = offset;
		}

		/// <summary>
		/// A CustomPrefix query after initialization, when metadata H() holds, goes to the paging
		/// provider with the prefix removed. Otherwise, with the paging provider selected, the
		/// query text is not forwarded; the next pages are requested instead.
		/// </summary>
		public void SetCommandText(string pageQuery)
		{
			bool flag = !StringUtil.vO(pageQuery);
			if (!flag)
			{
			}
			else
			{
				flag = (initialized && pageProvider.Metadata.H() && StringUtil.tU(pageQuery, CustomPrefix, true));
				if (flag)
				{
					pageProvider.SetCommandText(StringSlicer.j(pageQuery, CustomPrefix.Length));
				}
				else
				{
					flag = useCustomProvider;
					if (flag)
					{
						customProvider.SetCommandText(pageQuery);
					}
					else
					{
						RequestPages(pageProvider);
					}
				}
			}
		}

		public void Close()
		{
			// Only the custom provider is marked inactive before both are closed.
			customProvider.MarkInactive();
			customProvider.Close();
			pageProvider.Close();
		}

		public bool WaitForNextRows()
		{
			bool result = useCustomProvider ? customProvider.WaitForNextRows() : pageProvider.WaitForNextRows();
			return result;
		}

		public string GetToken()
		{
			string result = useCustomProvider ? customProvider.GetToken() : pageProvider.GetToken();
			return result;
		}

		public RecordList2<AttributeCollection2> ReadPage()
		{
			RecordList2<AttributeCollection2> bef;
			try
			{
				bef = (useCustomProvider ? customProvider.ReadPage() : pageProvider.ReadPage());
			}
			catch (DetailedException systemException)
			{
				// Retry applies only when the exception passes the StringUtil.CU check against
				// HttpStatusException and ThrowsKeyNotFound is false; every other case rethrows.
				bool flag = !StringUtil.CU(systemException, typeof(HttpStatusException)) || this.connection.GetBoolValue("ThrowsKeyNotFound", false);
				if (!flag)
				{
					flag = WaitForNextRows();
					if (flag)
					{
						// The retry is recursive. If no more rows come, an empty page is returned
						// and the error is kept for GetLastError.
						return ReadPage();
					}
					else
					{
						bef = new RecordList2<AttributeCollection2>();
						lastError = systemException;
					}
				}
				else
				{
					throw;
				}
			}
			// Key detection repeats on every read while columnMappings stays null, which happens
			// whenever the statement is not a derived table.
			bool flag2 = columnMappings == null && !useCustomProvider;
			if (flag2)
			{
				DetectKeyColumns();
			}
			// Pages deferred because no slot was free are requested now.
			flag2 = refillPending;
			if (flag2)
			{
				refillPending = false;
				RequestPages(useCustomProvider ? customProvider : pageProvider);
			}
			RemoveDuplicates(bef);
			return bef;
		}

		public RecordList2<AttributeCollection2> PeekRows()
		{
			RecordList2<AttributeCollection2> result = useCustomProvider ? customProvider.PeekRows() : pageProvider.PeekRows();
			return result;
		}

		public ColumnInfoCollection GetStatus()
		{
			ColumnInfoCollection result = useCustomProvider ? customProvider.GetStatus() : pageProvider.GetStatus();
			return result;
		}

		public Exception GetLastError()
		{
			Exception result = lastError;
			return result;
		}

		private void RequestPages(PageProviderBase bulk)
		{
			// Requests as many pages as there are free slots: threadCount minus in-flight tokens.
			// With 4 threads and 1 token in flight, 3 requests go out. With no free slot,
			// refillPending makes the next ReadPage try again.
			bool flag = pageProvider is PageProvider;
			if (flag)
			{
				PageProvider provider = (PageProvider)bulk;
				bool lockTaken = false;
				try
				{
					Monitor.Enter(provider, ref lockTaken);
					int num = provider.threadCount - provider.inFlightTokens.Count;
					flag = (num > 0);
					if (flag)
					{
						for (int i = 0; i < num; i++)
						{
							this.RequestNextPage(bulk);
						}
					}
					else
					{
						refillPending = true;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(provider);
					}
				}
			}
			else
			{
				this.RequestNextPage(bulk);
			}
		}

		private void RequestNextPage(PageProviderBase bulk)
		{
			// Example: with pageSize 50, maxRows 120 and requestedRows 100, the count is 20. A
			// count of zero or less, such as the initial pageSize of -1 with no cap, sends
			// nothing.
			int num = (maxRows > 0) ? Math.Min(pageSize, maxRows - requestedRows) : pageSize;
			bool flag = num <= 0;
			if (!flag)
			{
				string text = StringUtil.rb(PagePrefix + "{0}:{1}", new string[]
				{
					Convert.ToString(this.rowOffset),
					Convert.ToString(num)
				});
				bulk.SetCommandText(text);
				this.rowOffset += num;
				this.requestedRows += num;
			}
		}

		/// <summary>
		/// Collects the names of read-only columns from each mapping as key candidates. Each
		/// candidate must be covered by a wildcard or a matching ColumnExpression in the select
		/// list, and with PATCH the expression's l() name replaces it. If any candidate is not
		/// covered, keyColumns becomes null, scanning stops and duplicate removal is off.
		/// </summary>
		private void DetectKeyColumns()
		{
			ColumnSchemaRow unsafeData = pageProvider.Statement.r().C();
			bool flag = unsafeData is DerivedTable && !connection.IsPassthroughEnabled() && unsafeData != null;
			if (flag)
			{
				columnMappings = connection.GetColumnMappings(unsafeData);
				ConnectionStringEnumerator enumerator = columnMappings.Y();
				bool flag2 = true;
				while (enumerator.ie() && flag2)
				{
					bool flag3;
					string text = (string)enumerator.ib();
					ColumnInfoCollection columns = columnMappings.j(text);
					ResultList<string> keyNames = new ResultList<string>();
					for (int i = 0; i < columns.U(); i++)
					{
						flag3 = !columns.IsReadOnly(i);
						if (!flag3)
						{
							flag3 = (keyColumns == null);
							if (flag3)
							{
								keyColumns = new RecordList2<string>();
							}
							keyNames.Add(columns.GetColumnName(i));
						}
					}
					for (int j = 0; j < keyNames.d(); j++)
					{
						bool flag4 = false;
						string text2 = keyNames.K(j);
						ItemList2<SqlNode> nodes = unsafeData.Ga();
						for (int k = 0; k < nodes.GetCount(); k++)
						{
							SqlNode node = nodes.GetAt(k);
							flag3 = (node is WildcardSource);
							if (flag3)
							{
								flag4 = true;
							}
							else
							{
								flag3 = (node is ColumnExpression && StringUtil.tA(text2, node.q()));
								if (flag3)
								{
									flag3 = this.connection.GetBoolSetting(ConnectionOption.PATCH);
									if (flag3)
									{
										keyNames.j(node.l(), j);
										text2 = node.l();
									}
									flag4 = true;
									break;
								}
							}
						}
						bool flag5 = !flag4;
						if (flag5)
						{
							keyColumns = null;
							flag2 = false;
							break;
						}
						keyColumns.Add(text2);
					}
				}
			}
		}

		private void RemoveDuplicates(RecordList2<AttributeCollection2> serv)
		{
			// Checks the first duplicateCheckCount/2 rows and then the last duplicateCheckCount/2
			// rows. Example with 100: a 120-row page checks indexes 0–49 and 70–119, and a 30-row
			// page checks only the first window. Rows are compared with the previous page's edge
			// keys, not with each other. The keys found here replace seenKeys for the next page.
			bool flag = keyColumns == null || serv == null || duplicateCheckCount <= 0;
			if (!flag)
			{
				int num = 0;
				ConnectionProperties<string, string> keys = new ConnectionProperties<string, string>();
				while (num < serv.Length() && num < duplicateCheckCount / 2)
				{
					int length = serv.Length();
					this.CheckDuplicate(serv, num, keys);
					if (serv.Length() == length)
					{
						num++;
					}
				}
				int i = duplicateCheckCount / 2;
				bool flag2 = serv.Length() >= i;
				if (flag2)
				{
					i = serv.Length() - i;
				}
				while (i < serv.Length())
				{
					int length = serv.Length();
					this.CheckDuplicate(serv, i, keys);
					if (serv.Length() == length)
					{
						i++;
					}
				}
				this.seenKeys = keys;
			}
		}

		private void CheckDuplicate(RecordList2<AttributeCollection2> serv, int i, ConnectionProperties<string, string> map)
		{
			AttributeCollection2 record = serv.GetAt(i);
			// Rows whose "@isschema" value passes the StringUtil.tX check are skipped.
			bool flag = StringUtil.tX(record.Lf("@isschema"), false);
			if (!flag)
			{
				bool flag2 = false;
				SqlBuilder builder = new SqlBuilder();
				// The key is the key values, each prefixed with its length. A row whose key values
				// are all empty is never compared or recorded.
				for (int j = 0; j < keyColumns.Length(); j++)
				{
					string text = record.Lf(keyColumns.GetAt(j));
					flag = !StringUtil.vO(text);
					if (flag)
					{
						flag2 = true;
					}
					builder.NM((text == null ? 0 : text.Length) + ":" + text);
				}
				flag = !flag2;
				if (!flag)
				{
					string text = builder.ToString();
					// Only keys from the previous call are matched; keys from this page go into
					// map, so a page never removes its own rows.
					flag = seenKeys.ContainsKey(text);
					if (flag)
					{
						// A removed row shifts later rows down one place; the caller then checks
						// the same index again.
						serv.Remove(record);
					}
					else
					{
						map.I(text, text);
					}
				}
			}
		}

		private static readonly string PagePrefix = "CLIENTPAGE=";
		public static readonly string CustomPrefix = "CUSTOM:";
		/// <summary>
		/// Default size of the two edge windows combined, used when DUPLICATECHECKCOUNT gives none.
		/// </summary>
		private static readonly int DefaultDuplicateCheckCount = 100;
		private int rowOffset;
		private int pageSize;
		/// <summary>
		/// Set when RequestPages finds no free slot, and cleared by ReadPage.
		/// </summary>
		private bool refillPending;
		private PageProviderBase customProvider;
		private PageProviderBase pageProvider;
		private int duplicateCheckCount;
		private Exception lastError;
		private RecordList2<string> keyColumns;
		private ConnectionContext connection;
		private ConnectionProperties<string, string> seenKeys;
		private ConnectionProperties<string, ColumnInfoCollection> columnMappings;
		/// <summary>
		/// Any value of zero or less means no cap on requested rows.
		/// </summary>
		private int maxRows = -1;
		private int requestedRows = 0;
		private bool useCustomProvider = false;
		private bool initialized = false;
	}
}
