/*
 * Forwards each provider operation to an inner provider C. When C is null, calls that return a
 * value throw SinkException "Feature is not supported." In that case setters and lifecycle calls
 * do nothing. BeginTransaction and EnsureOpen run f or t before delegating, and BeginTransaction
 * also retries once on an OAuth failure.
 */
namespace QueryEngine
{
	internal sealed class FeatureGuard : CryptoHelper, BaseProvider {

		public bool IsEnabled() {
			if (C != null) {
				return C.IsEnabled();
			}
			throw new SinkException("", ErrorFactory.R("Feature is not supported.", new object[0]));
		}
		/// <summary>
		/// Setters and lifecycle calls silently do nothing without C, unlike the value-returning
		/// calls.
		/// </summary>
		public void SetFlag(bool b) {
			if (C != null) {
				C.SetFlag(b);
			}
		}
		public void Suspend() {
			if (C != null) {
				C.Suspend();
			}
		}
		public void Resume() {
			if (C != null) {
				C.Resume();
			}
        }
		public void Stop() {
			if (C != null) {
				C.Stop();
			}
		}
		/// <summary>
		/// Returns C as it is, possibly null, without throwing.
		/// </summary>
		public BaseProvider GetInner() {
			return C;
		}
		/// <summary>
		/// This returns the inner provider's count, and throws when C is not set.
		/// </summary>
		public int GetCount() {
			if (C != null) {
				return C.GetCount();
			}
			throw new SinkException("", ErrorFactory.R("Feature is not supported.", new object[0]));
		}
		public void SetLimit(int timeout) {
			if (C != null) {
				C.SetLimit(timeout);
			}
		}
		public void Attach(ConnectionHandle c) {
			if (C != null) {
				C.Attach(c);
			}
		}
		/// <summary>
		/// Empty, so initialization has no effect here.
		/// </summary>
		public void Init() {
		}
		public TypeNameKey[] GetColumns() {
			if (C != null) {
				return C.GetColumns();
			}
			throw new SinkException("", ErrorFactory.R("Feature is not supported.", new object[0]));
		}
		public NamedDescriptor[] GetTables(string s) {
			if (C != null) {
				return C.GetTables(s);
			}
			throw new SinkException("", ErrorFactory.R("Feature is not supported.", new object[0]));
		}
		public CacheKey[] GetProcedures(string s, string text, string text2, string[] array) {
			if (C != null) {
				return C.GetProcedures(s, text, text2, array);
			}
			throw new SinkException("", ErrorFactory.R("Feature is not supported.", new object[0]));
		}
		public ColumnMetadata[] GetIndexes(string s, string text, string text2) {
			if (C != null) {
				return C.GetIndexes(s, text, text2);
			}
			throw new SinkException("", ErrorFactory.R("Feature is not supported.", new object[0]));
		}
		public IndexDefinition[] GetForeignKeys(string s, string text, string text2) {
			if (C != null) {
				return C.GetForeignKeys(s, text, text2);
			}
			throw new SinkException("", ErrorFactory.R("Feature is not supported.", new object[0]));
		}
		public FieldDefinition[] GetStatistics(string s, string text, string text2, int value) {
			if (C != null) {
				return C.GetStatistics(s, text, text2, value);
			}
			throw new SinkException("", ErrorFactory.R("Feature is not supported.", new object[0]));
		}
		public ColumnSpec[] GetViews(string s, string text, string text2) {
			if (C != null) {
				return C.GetViews(s, text, text2);
			}
			throw new SinkException("", ErrorFactory.R("Feature is not supported.", new object[0]));
		}
		public ModuleDescriptor[] GetFunctions(string s, string text, string text2) {
			if (C != null) {
				return C.GetFunctions(s, text, text2);
			}
			throw new SinkException("", ErrorFactory.R("Feature is not supported.", new object[0]));
		}
		public ScanSettings[] GetTypes(string s, string text, string text2) {
			if (C != null) {
				return C.GetTypes(s, text, text2);
			}
			throw new SinkException("", ErrorFactory.R("Feature is not supported.", new object[0]));
		}

		public ConnectionHandle Open(SessionContext context) {
			if (C != null) {
				return C.Open(context);
			}
			throw new SinkException("", ErrorFactory.R("Feature is not supported.", new object[0]));
		}
		public FunctionSignature GetPlan(ConnectionHandle connection) {
			if (C != null) {
				return C.GetPlan(connection);
			}
			throw new SinkException("", ErrorFactory.R("Feature is not supported.", new object[0]));
		}
		public DbConnection2 CreateStatement(ConnectionHandle connection, DataValueCollection values, int num) {
			if (C != null) {
				return C.CreateStatement(connection, values, num);
			}
			throw new SinkException("", ErrorFactory.R("Feature is not supported.", new object[0]));
		}
		/// <summary>
		/// Set only around the recursive retry in BeginTransaction, so a failure inside that retry
		/// is rethrown instead of retried again. It is one field per instance, shared by every
		/// caller on it.
		/// </summary>
		private bool beginRetrying;
        /// <summary>
        /// An OAuthException is retried after forcing "oauthexpiresin" to "1", but only while E()
        /// is non-zero, and only once; if the retry fails again, that error is thrown.
        /// </summary>
        public void BeginTransaction() {
			// Runs f(AccessMode.Execute) even when C is null, before the null check.
			f(AccessMode.Execute);
			try {
				if (C != null) {
					C.BeginTransaction();
				}
			} catch (SinkException ex) {
				if (StringUtil.HO(ex, typeof(OAuthException)) && E() != 0 && !beginRetrying) {
					v.S("oauthexpiresin", "1");
					beginRetrying = true;
					try {
						// The recursion reruns f(AccessMode.Execute) before the second attempt.
						// The finally clears the flag even when that attempt throws, so a later
						// call can retry again.
						BeginTransaction();
					} finally {
						beginRetrying = false;
					}
					return;
				}
				throw;
			}
		}
		public void EnsureOpen() {
			// t() runs before the null check. Unlike BeginTransaction, there is no OAuth retry.
			t();
			if (C != null) {
				C.EnsureOpen();
			}
		}
		public void Commit() {
			if (C != null) {
				C.Commit();
			}
        }
	}
}
