using System;
using System.Collections.Generic;

namespace QueryRewriting {
	/// <summary>
	/// Reader that pages through a primary and a secondary page provider and removes duplicate rows.
	/// </summary>
	internal sealed class PagedResultReader : IPageSource, IRowReader, ICursor {
		/// <summary>
		/// Prefix of page tokens.
		/// </summary>
		private static readonly string ClientPagePrefix = "CLIENTPAGE=";

		/// <summary>
		/// Prefix used to indicate a custom page token.
		/// </summary>
		public static readonly string CustomPrefix = "CUSTOM:";

		/// <summary>
		/// The default value for the max number of duplicates checked.
		/// </summary>
		private static readonly int DefaultDuplicateCheckCount = 100;

		/// <summary>
		/// The counter for the next page.
		/// </summary>
		private int nextOffset = 0;

		/// <summary>
		/// The number of rows per page.
		/// </summary>
		private int pageSize = -1;

		/// <summary>
		/// True if sync is needed for readahead.
		/// </summary>
		private bool prefetchPending = false;

		/// <summary>
		/// True if pages are read from the primary provider.
		/// </summary>
		private bool usePrimary = false;

		/// <summary>
		/// The primary provider.
		/// </summary>
		private PageProviderBase primary;

		/// <summary>
		/// The secondary provider.
		/// </summary>
		private PageProviderBase secondary;

		/// <summary>
		/// The max number of rows to check for duplicates.
		/// </summary>
		private int duplicateCheckCount = 0;

		/// <summary>
		/// The exception that occurred during paging, if any.
		/// </summary>
		private System.Exception pagingError;

		/// <summary>
		/// The list of candidate primary keys.
		/// </summary>
		private ValueList<string> keyColumns = null;

		/// <summary>
		/// The query connection.
		/// </summary>
		private DataConnection connection;

		/// <summary>
		/// The keys seen on the previous page.
		/// </summary>
		private LookupTable<string, string> seenKeys = null;

		/// <summary>
		/// The pk map.
		/// </summary>
		private LookupTable<string, ColumnMapping> keyMap = null;

		/// <summary>
		/// Max number of bookmarks to record.
		/// </summary>
		private int maxBookmarks = -1;

		/// <summary>
		/// Bookmark counter.
		/// </summary>
		private int bookmarkCount = 0;

		/// <summary>
		/// True if the secondary provider has been initialized.
		/// </summary>
		private bool hasSecondary = false;

		/// <summary>
		/// Initializes the reader.
		/// </summary>
		/// <param name="connection">the connection.</param>
		/// <param name="primaryProvider">the primary provider.</param>
		/// <param name="secondaryProvider">the secondary provider.</param>
		public PagedResultReader(DataConnection connection, PageProviderBase primaryProvider, PageProviderBase secondaryProvider) {
			// Offset and page size start unset here; they are overwritten from the secondary
			// provider's rules when it has a reader.
			nextOffset = 0;
			pageSize = -1;
			primary = primaryProvider;
			// Both providers get a back-reference to this reader in their context under
			// "pageprovider", so code run by them can reach it.
			primary.context.SetValue("pageprovider", this);
			secondary = secondaryProvider;
			secondary.context.SetValue("pageprovider", this);
			this.connection = connection;
			this.seenKeys = new LookupTable<string, string>();
			// A missing or unparsable DUPLICATECHECKCOUNT falls back to 100; zero or less turns
			// duplicate removal off.
			duplicateCheckCount = StringUtil.ParseInt(this.connection.GetLocalProperty("DUPLICATECHECKCOUNT"), DefaultDuplicateCheckCount);

			// Without a secondary reader, pageSize stays -1, so RequestNextPage never enqueues a
			// client page token.
			if(secondaryProvider.reader != null) {
				pageSize = secondaryProvider.reader.GetPageSize();
				nextOffset = secondaryProvider.reader.GetOffset();
				maxBookmarks = secondaryProvider.reader.GetMaxBookmarks();
				hasSecondary = true;
				// Readahead starts at construction, so the first page requests are already queued
				// before the first read.
				if(secondaryProvider.reader.IsPrefetch()) {
					Prefetch(secondary);
				}
			}

		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		/// <param name="token">the value.</param>
		public void Append(string token) {
			// Null or empty tokens are ignored entirely.
			if(!StringUtil.IsNullOrEmpty(token)) {
				bool customTokens;
				try {
					customTokens = hasSecondary && secondary.reader.SupportsCustomTokens();
				} catch(CodedException ex) {
					throw ExceptionFactory.ToCursorException(ex);
				}
				// A token with the CUSTOM: prefix (any case) goes to the secondary provider
				// without the prefix, and only when its rules allow custom tokens.
				if(customTokens && StringUtil.StartsWith(token, CustomPrefix, true)) {
					secondary.EnqueueToken(StringSlice.Substring(token, PagedResultReader.CustomPrefix.Length));
					return;
				}
				if(usePrimary) {
					primary.EnqueueToken(token);
				} else {
					//could be a token from the secondary provider - try to get a new bookmark.
					Prefetch(secondary);
				}
			}
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public void Close() {
			// Only the primary is deactivated before both release their resources; releasing the
			// secondary closes its open server tokens.
			primary.Deactivate();
			primary.ReleaseResources();
			secondary.ReleaseResources();
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public bool MoveNext() {
			return usePrimary ? primary.TryAdvance() : secondary.TryAdvance();
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public string GetCurrentToken() {
			return usePrimary ? primary.GetNextToken() : secondary.GetNextToken();
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public ValueList<IStringList> ReadPage() {
			ValueList<IStringList> rows = null;
			PageProviderBase provider = usePrimary ? primary : secondary;
			try {
				rows = provider.GetRows();
			} catch(CodedException ex) {
				// A recoverable error on a paging provider skips to the next page; on the last
				// page the error is kept for GetError and an empty page is returned.
				if(ExceptionFactory.GetRecoverableError(ex) != null && provider.supportsPaging) {
					if(this.MoveNext()) {
						// Recursion continues through consecutive failing pages until one succeeds
						// or none are left.
						return this.ReadPage();
					}else{
						rows = new ValueList<IStringList>();
						pagingError = ex;
					}
				} else {
					throw;
				}
			}
			// Key columns are looked up once, on the first secondary page; LoadKeyColumns sets
			// keyMap only for table targets, so other targets retry on each page.
			if(keyMap == null && !usePrimary) {
				this.LoadKeyColumns();
			}
			// Readahead deferred because all slots were busy is resumed only after a page has been
			// consumed.
			ResumePrefetch(usePrimary ? primary : secondary);
			// Duplicates are removed after readahead resumes, so the check does not delay the next
			// requests.
			RemoveDuplicates(rows);
			return rows;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public ValueList<IStringList> PeekPage() {
			return usePrimary ? primary.GetSchemaRows() : secondary.GetSchemaRows();
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public ColumnMapping GetSchema() {
			return usePrimary ? primary.GetOutputMap() : secondary.GetOutputMap();
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public System.Exception GetError() {
			return pagingError;
		}

		private void ResumePrefetch(PageProviderBase provider) {
			// The parallel provider's lock guards prefetchPending against worker threads; the
			// sequential path needs no lock.
			if(secondary is ParallelPageReader) {
				lock(provider) {
					if(prefetchPending) {
						prefetchPending = false;
						Prefetch(provider);
					}
				}
			} else {
				if(prefetchPending) {
					prefetchPending = false;
					Prefetch(provider);
				}
			}
		}

		private void Prefetch(PageProviderBase provider) { //maintain secondary provider's lead on the primary provider
			if(secondary is ParallelPageReader) {
				// The cast uses the given provider while the check tests secondary; callers pass
				// the secondary here.
				ParallelPageReader parallel = (ParallelPageReader)provider;

				lock(parallel) {
					// Requests only enough pages to fill the free slots, e.g. parallelism 4 with 1
					// pending gives 3 requests.
					int missing = parallel.parallelism - parallel.pendingRows.Count;
					if(missing > 0) {
						for(int k = 0; k < missing; k++) {
							RequestNextPage(provider);
						}
					} else {
						// All slots busy: the request is deferred until ResumePrefetch runs after
						// the next read.
						prefetchPending = true;
					}
				}
			} else {
				RequestNextPage(provider);
			}

		}

		private void RequestNextPage(PageProviderBase provider) {
			// With a bookmark limit the last request is shortened, e.g. pageSize 100, limit 250,
			// 200 used gives 50; once the limit is reached count is 0 and nothing is sent.
			var count = maxBookmarks > 0 ? System.Math.Min(pageSize, maxBookmarks - bookmarkCount) : pageSize;
			if(count > 0) {
				// Client tokens carry the offset and row count as CLIENTPAGE=offset:count, e.g.
				// CLIENTPAGE=200:50.
				string token = StringUtil.Format(ClientPagePrefix + "{0}:{1}", nextOffset.ToString(), count.ToString());
				provider.EnqueueToken(token);
				nextOffset += count;
				bookmarkCount += count;
			}
		}

		#region Duplicate checking

		private void LoadKeyColumns() {
			DbObject target = secondary.queryDescriptor.GetQuery().GetTarget();

			// Duplicate checking is used only for table targets and never in query passthrough
			// mode.
			if((target is SelectStatement2) && !this.connection.IsQueryPassthrough() && target != null) {//table
				keyMap = this.connection.GetPrimaryKeys(target);
				var keys = keyMap.Keys();
				bool searching = true;
				while(keys.MoveNext() && searching) {
					string key = (string)keys.Current();
					ColumnMapping mapping = keyMap.Get(key);
					ItemList<string> names = new ItemList<string>();
					for(int n = 0; n < mapping.Count(); n++) {
						if(mapping.IsKey(n)) {
							// keyColumns is created only once some mapping has a key column; if
							// none has one it stays null and duplicate checking is off.
							if(keyColumns == null) {
								keyColumns = new ValueList<string>();
							}
							names.Add(mapping.GetName(n));
						}
					}

					for(int o = 0; o < names.Count(); o++) {
						bool found = false;
						string name = names.Get(o);

						ColumnCollection<NamedReference> columns = target.GetDefinitionColumns();
						for(int z = 0; z < columns.Count(); z++) {
							NamedReference column = columns.Get(z);
							// A computed column in the definition counts as a match for any key
							// name.
							if(column is ComputedColumn) {
								found = true;
							} else if(column is NamedExpression && StringUtil.EqualsIgnoreCase(name, column.GetName())) {
								if(this.connection.GetBoolPropertyDefault(ConnectionFlag.UseColumnAliases)) {
									// With column aliases on, the alias replaces the key name in
									// names and is what gets added to keyColumns.
									names.Set(column.GetAlias(), o);
									name = column.GetAlias();
								}
								found = true;
								break;
							}
						}
						// If any key column is missing from the definition, the whole key set is
						// dropped and the search stops.
						if(!found) {
							keyColumns = null;
							searching = false;
							break;
						}
						keyColumns.Add(name);
					}
				}
			}
		}

		private void RemoveDuplicates(ValueList<IStringList> rows) {
			if(keyColumns == null || rows == null || duplicateCheckCount <= 0) {
				return;
			}
			//pass 1 - check the first rows of the page
			int i = 0;
			LookupTable<string, string> pageKeys = new LookupTable<string, string>();
			// Only the first and last halves of the check count are compared, e.g. a count of 100
			// checks rows 0–49 and the last 50.
			while(i < rows.Size() && i < (duplicateCheckCount / 2)) {
				int size = rows.Size();
				CheckDuplicate(rows, i, pageKeys);
				if(rows.Size() == size) i++;
			}
			//pass 2 - check the last rows of the page
			i = duplicateCheckCount / 2;
			// Pages shorter than half the count keep i at that half, so the second pass checks
			// only rows past it.
			if((rows.Size() >= i)) {
				i = rows.Size() - i;
			}
			while(i < rows.Size()) {
				int size = rows.Size();
				CheckDuplicate(rows, i, pageKeys);
				if(rows.Size() == size) i++;
			}
			// Only keys from this page are kept, so duplicates are detected only against the page
			// just before.
			seenKeys = pageKeys;
		}

		private void CheckDuplicate(ValueList<IStringList> rows, int index, LookupTable<string, string> pageKeys) {
			IStringList row = rows.Get(index);
			// Schema rows (@isschema true) are never treated as duplicates.
			if(false == StringUtil.ToBool(row.GetValue("@isschema"), false)) {
				bool hasKey = false;
				TextBuilder key = new TextBuilder();
				for(int n = 0; n < keyColumns.Size(); n++) {
					string value = row.GetValue(keyColumns.Get(n));
					// Each key value is prefixed with its length, so different key tuples yield
					// different text; a row whose key values are all empty has no key.
					if(!StringUtil.IsNullOrEmpty(value)) {
						hasKey = true;
					}
					key.Append((value == null ? 0 : value.Length) + ":" + value);
				}
				if(hasKey) {
					string keyText = key.ToString();
					if(this.seenKeys.ContainsKey(keyText)) {
						// Removing shifts later rows down by one; the caller then checks the
						// same index again.
						rows.Remove(row);
					} else {
						pageKeys.Put(keyText, keyText);
					}
				}

			}
		}
		#endregion Duplicate checking
	}
}
