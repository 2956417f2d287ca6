namespace TwitterConnector {
	/// <summary>
	/// Keeps track of the active requests.
	/// </summary>
	internal class EntryRegistry {
		/// <summary>
		/// Registers a new request, or returns the one already registered for the statement.
		/// </summary>
		/// <param name="statement">Statement that issues the request.</param>
		/// <param name="source">Source of the request.</param>
		/// <returns>The unique ID to recognize this request.
		/// </returns>
		public static string GetOrCreateKey(QueryStatement statement, ExcelDate source) {
			CacheEntry entry;
			// The lookup and the insert share one lock, so two concurrent calls for the same
			// statement always get the same key and never register two entries.
			lock (entries) {
				entry = FindByConnection(statement);
				if (entry == null) {
					entry = new CacheEntry(statement, source);
					entries.j(entry.Key, entry);
				}
				return entry.Key;
			}
		}

		/// <summary>
		/// Returns the list of active requests.
		/// </summary>
		/// <returns>An array of active requests.
		/// </returns>
		public static CacheEntry[] FindEntries(string connectionName, string key) {
			List2<CacheEntry> result;
			CacheEntry entry;
			IEnumeratorWrapper keys;
			lock (entries) {
				result = new List2<CacheEntry>();
				// A non-empty key is looked up directly. Otherwise every entry is scanned and
				// filtered by connection name.
				if (!StringUtil.Pl(key)) {
					entry = Find(key);
					if (entry != null && (connectionName == null || StringUtil.TP(entry.ConnectionName, connectionName))) {
						// Clones are returned so callers can read Flagged and Counter without
						// holding the lock and without changing the registered entries.
						result.Add(entry.Clone());
					}
				} else {
					for (keys = entries.g(); keys.CM(); ) {
						entry = entries.Y((string) keys.Cq());

						if (connectionName != null && !StringUtil.TP(connectionName, entry.ConnectionName))
							continue;
						if (key != null && !StringUtil.TP(key, entry.Key))
							continue;
						result.Add(entry.Clone());
					}
				}
				return result.O();
			}
		}

		/// <summary>
		/// Determines whether this request has been flagged.
		/// </summary>
		/// <param name="key">Request's ID.</param>
		/// <returns>True if the request is flagged, false otherwise.
		/// </returns>
		public static bool GetFlag(string key) {
			if (key != null) {
				lock (entries) {
					CacheEntry entry = Find(key);
					if (entry != null) {
						return entry.Flagged;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sets the flag of this request.
		/// </summary>
		/// <param name="key">Request's ID.</param>
		/// <param name="flag">True to set, false to clear.
		/// </param>
		public static void SetFlag(string key, bool flag) {
			if (key != null) {
				lock (entries) {
					CacheEntry entry = Find(key);
					if (entry != null) {
						entry.Flagged = flag;
					}
				}
			}
		}

		/// <summary>
		/// Announces that this request has processed some data.
		/// </summary>
		/// <param name="key">Request's ID.</param>
		/// <param name="length">Length of the data that has been processed.
		/// </param>
		public static void AddOffset(string key, long length) {
			if (key != null) {
				lock (entries) {
					CacheEntry entry = Find(key);
					if (entry != null) {
						entry.Counter += length;
					}
				}
			}
		}

		/// <summary>
		/// Marks a request as completed.
		/// </summary>
		/// <param name="key">Request's ID.
		/// </param>
		public static void RemoveEntry(string key) {
			lock (entries) {
				if (entries.ContainsKey((object) key))
					entries.S(key);
			}
		}

		/// <summary>
		/// Matches by reference identity with the statement, not by name. This method takes no lock
		/// itself, so callers must already hold the lock on entries, as GetOrCreateKey does.
		/// </summary>
		public static CacheEntry FindByConnection(ConnectionRef connection) {
			CacheEntry entry;
			IEnumeratorWrapper keys;
			for (keys = entries.g(); keys.CM(); ) {
				entry = entries.Y((string) keys.Cq());
				if ((object) connection == (object) entry.GetConnection())
					return entry;
			}
			return null;
		}

		/// <summary>
		/// Gets a reference to the request object corresponding to the given ID.
		/// </summary>
		/// <param name="key">Request's ID.</param>
		/// <returns>The request if one matches, null otherwise.
		/// </returns>
		private static CacheEntry Find(string key) {
			CacheEntry entry;
			// Re-entering this lock from a caller that already holds it is allowed, because
			// Monitor locks are reentrant on the same thread.
			lock (entries) {
				if (entries.ContainsKey((object) key)) {
					entry = entries.Y(key);
				} else {
					entry = null;
				}
				return entry;
			}
		}

		/// <summary>
		/// Keyed by CacheEntry.Key. Every read and write of this dictionary must happen under a
		/// lock on this same object.
		/// </summary>
		private static Dictionary2<string, CacheEntry> entries = new Dictionary2<string, CacheEntry>();
	}
}
