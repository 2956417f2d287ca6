/*
 * Wraps a ConfigChain and forwards each interface call to it, adding a retry path around most of
 * them. A typical forwarding method first calls C with a CallFlags value and then invokes the same
 * member on inner. If that call throws, gI reports the exception as a RetryableException and H()
 * is nonzero, the method calls ii() and invokes itself again with the same arguments. Any other
 * failure is rethrown with a bare throw, which keeps the original stack trace. When inner is null,
 * the methods return fixed fallbacks: true, -1, empty arrays or null, depending on the member.
 */
using System.Dynamic;
using System.Data.Common;
using System.Security;

namespace App.Records {
	// Summary:
	//     Forwards calls to an inner result set and retries them after a retryable failure.
	internal sealed class RetryingProxy : RetryBase, ConfigChain, IQueryHandler, ILookup  {

		/// <summary>
		/// The wrapped target, assigned only by the constructor; it may be null, and each method
		/// that uses it checks for that first.
		/// </summary>
		private ConfigChain inner;

		// Summary:
		//     Constructor
		public RetryingProxy(ConnectionBase connection, ConfigChain rs) : base(connection) {
			// rs is stored without a null check; a null inner makes the proxy return fallbacks
			// instead of failing.
			this.inner = rs;
		}

		public bool CanRead() {
			this.C(CallFlags.Read);
			try {
				if ((this.inner != null)) {
					return this.inner.CanRead();
				}
			} catch (MailChimpException ex1) {
				// Retries only when both tests pass. The recursive call repeats the whole method,
				// including C, so retrying ends only when the inner call succeeds, gI rejects the
				// exception, or H() returns 0. Each retry adds a stack frame.
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					return this.CanRead();
				} else {
					throw;
				}
			}
			// Reached only when inner is null, so a missing target reports true.
			return true;
		}

		public void SetEnabled(bool flag) {
			this.C(CallFlags.Read);
			try {
				if ((this.inner != null)) {
					this.inner.SetEnabled(flag);
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					this.SetEnabled(flag);
				} else {
					throw;
				}
			}
		}

		public void Connect() {
			this.C(CallFlags.Read);
			try {
				if ((this.inner != null)) {
					this.inner.Connect();
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					this.Connect();
				} else {
					throw;
				}
			}
		}

		public void Flush() {
			this.C(CallFlags.Read);
			try {
				if ((this.inner != null)) {
					this.inner.Flush();
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					this.Flush();
				} else {
					throw;
				}
			}
		}

		// Summary:
		//     Closes the result.
		public void Close() {
			this.C(CallFlags.Read);
			try {
				if ((this.inner != null)) {
					this.inner.Close();
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					this.Close();
				} else {
					throw;
				}
			}
		}

		// Summary:
		//     Gets the underlying result set.
		public ConfigChain GetInner() {
			// Returns the field itself, so calls made on the result go straight to the inner set
			// and skip the retry handling.
			ConfigChain rs1 = this.inner;
			return rs1;
		}

		public int Peek() {
			this.C(CallFlags.Read);
			try {
				if ((this.inner != null)) {
					return this.inner.Peek();
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					return this.Peek();
				} else {
					throw;
				}
			}
			// With no inner set, Peek returns -1.
			return -1;
		}

		public void Seek(int i) {
			this.C(CallFlags.Read);
			try {
				if ((this.inner != null)) {
					this.inner.Seek(i);
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					this.Seek(i);
					// This return behaves the same as falling through, since nothing follows the
					// try block.
					return;
				} else {
					throw;
				}
			}
		}

		public void SetContext(ExpressionNode loader) {
			// Forwards without calling C and without the retry catch, so any exception from the
			// inner call reaches the caller directly.
			ConfigChain rs1 = this.inner;
			if ((rs1 != null)) {
				rs1.SetContext(loader);
			}
		}

		public void Touch() {
		}

		public TableInfo[] GetTables() {
			this.C(CallFlags.Read);
			try {
				if ((this.inner != null)) {
					return this.inner.GetTables();
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					return this.GetTables();
				} else {
					throw;
				}
			}
			// A null inner yields an empty array rather than null, so callers can iterate the
			// result without a null check; FindItems, QueryRecords, ListNames, ListFolders,
			// ListFiles and ListLinks follow the same rule.
			TableInfo[] testArray1 = new TableInfo[0];
			return testArray1;
		}

		public ItemInfo[] FindItems(string scope) {
			this.C(CallFlags.Read);
			try {
				if ((this.inner != null)) {
					return this.inner.FindItems(scope);
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					return this.FindItems(scope);
				} else {
					throw;
				}
			}
			ItemInfo[] testArray1 = new ItemInfo[0];
			return testArray1;
		}

		public ResourceInfo[] QueryRecords(string catalog, string schema, string tableName, string[] columns) {
			this.C(CallFlags.Read);
			try {
				if ((this.inner != null)) {
					return this.inner.QueryRecords(catalog, schema, tableName, columns);
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					return this.QueryRecords(catalog, schema, tableName, columns);
				} else {
					throw;
				}
			}
			ResourceInfo[] testArray1 = new ResourceInfo[0];
			return testArray1;
		}

		public ColumnInfo[] ListNames(string catalog, string schema, string tableName) {
			this.C(CallFlags.Read);
			try {
				if ((this.inner != null)) {
					return this.inner.ListNames(catalog, schema, tableName);
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					return this.ListNames(catalog, schema, tableName);
				} else {
					throw;
				}
			}
			ColumnInfo[] testArray1 = new ColumnInfo[0];
			return testArray1;
		}

		public EntryInfo[] ListEntries(string catalog, string schema, string tableName) {
			// Unlike the array members around it, ListEntries and ListPage make no C call, have no
			// retry, and return null rather than an empty array when inner is null.
			if ((this.inner != null)) {
				return this.inner.ListEntries(catalog, schema, tableName);
			}
			return null;
		}

		public PageInfo[] ListPage(string catalog, string schema, string tableName, int unique) {
			if ((this.inner != null)) {
				return this.inner.ListPage(catalog, schema, tableName, unique);
			}
			return null;
		}

		public FolderInfo[] ListFolders(string catalog, string schema, string tableName) {
			this.C(CallFlags.Read);
			try {
				if ((this.inner != null)) {
					return this.inner.ListFolders(catalog, schema, tableName);
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					return this.ListFolders(catalog, schema, tableName);
				} else {
					throw;
				}
			}
			FolderInfo[] testArray1 = new FolderInfo[0];
			return testArray1;
		}

		public FileInfo[] ListFiles(string catalog, string schema, string tableName) {
			this.C(CallFlags.Read);
			try {
				if ((this.inner != null)) {
					return this.inner.ListFiles(catalog, schema, tableName);
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					return this.ListFiles(catalog, schema, tableName);
				} else {
					throw;
				}
			}
			FileInfo[] testArray1 = new FileInfo[0];
			return testArray1;
		}

		public LinkInfo[] ListLinks(string catalog, string schema, string tableName) {
			this.C(CallFlags.Read);
			try {
				if ((this.inner != null)) {
					return this.inner.ListLinks(catalog, schema, tableName);
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					return this.ListLinks(catalog, schema, tableName);
				} else {
					throw;
				}
			}
			LinkInfo[] testArray1 = new LinkInfo[0];
			return testArray1;
		}

		public ExpressionNode OpenStream(QueryContext cb) {
			// OpenStream and GetMetadata likewise forward directly and return null when there is
			// no inner.
			if ((this.inner != null)) {
				return this.inner.OpenStream(cb);
			}
			return null;
		}

		public Metadata GetMetadata(ExpressionNode option) {
			if ((this.inner != null)) {
				return this.inner.GetMetadata(option);
			}
			return null;
		}

		public QueryCursor OpenReader(ExpressionNode cb, RecordReaderOptions state, int timeoutms) {
			// Uses CallFlags.Execute rather than Read, as Commit and the ILookup members also do.
			this.C(CallFlags.Execute);
			try {
				if ((this.inner != null)) {
					var ar = this.inner.OpenReader(cb, state, timeoutms);
					// A non-null cursor from inner is passed this proxy through OO before it is
					// returned; a null cursor is returned as is.
					if ((ar != null)) {
						ar.OO(this);
					}
					return ar;
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					// The caught exception may come from inner.OpenReader or from OO, and either
					// is retried the same way, with the same cb, state and timeoutms.
					return this.OpenReader(cb, state, timeoutms);
				} else {
					throw;
				}
			}
			return null;
		}

		public void Commit() {
			this.C(CallFlags.Execute);
			try {
				if ((this.inner != null)) {
					this.inner.Commit();
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					this.Commit();
				} else {
					throw;
				}
			}
		}

		public void Sync() {
			// Sync starts with i() instead of C, but keeps the same retry handling as the other
			// members.
			this.i();
			try {
				if ((this.inner != null)) {
					this.inner.Sync();
				}
			} catch (MailChimpException ex1) {
				if ((PropertyChecker.gI(ex1, typeof(RetryableException)) && (this.H() != 0))) {
					this.ii();
					this.Sync();
				} else {
					throw;
				}
			}
		}

		public void Release() {
			// Release forwards without C and without retry, so a failure while releasing is never
			// repeated.
			ConfigChain rs1 = this.inner;
			if ((rs1 != null)) {
				rs1.Release();
			}
		}

		public void EnsureAuthorized(object state) {
			// b() runs only when Nv returns true for the value Y gives for the key
			// _nextpage_ensureoauth, compared against true; the state argument is not used.
			if (PropertyChecker.Nv(this.Y("_nextpage_ensureoauth"), true)) {
				this.b();
			}
		}

		public void OnChanged(ChangeArgs sp) {
		}

		public QueryCursor FindReader(string flag) {
			this.C(CallFlags.Execute);
			// The is test is false for a null inner, so these ILookup members need no separate
			// null check. They call C but catch nothing, so their failures are never retried, and
			// they return null when inner lacks ILookup.
			if ((this.inner is ILookup)) {
				return ((ILookup)this.inner).FindReader(flag);
			}
			return null;
		}

		public QueryCursor FindWriter(string option) {
			this.C(CallFlags.Execute);
			if ((this.inner is ILookup)) {
				return ((ILookup)this.inner).FindWriter(option);
			}
			return null;
		}

		public void Unregister(string scrollMode) {
			this.C(CallFlags.Execute);
			// When inner lacks ILookup, Unregister does nothing after calling C.
			if ((this.inner is ILookup)) {
				((ILookup)this.inner).Unregister(scrollMode);
			}
		}
	}
}
