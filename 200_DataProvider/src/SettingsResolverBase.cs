/*
 * Holds a database context and resolves option values from a settings bag chosen by the subclass's
 * GetCacheKey. It uses OperationRegistry.FormatOptions when the key is null or not cached.
 */
namespace DataProvider {
	internal abstract class SettingsResolverBase : ISchemaLoader, IHolder {
		private IDatabase database;
		private ConnectionProperties<string, OptionBag> settingsCache;
		public abstract void Execute();
		protected internal abstract string GetCacheKey();
		/// <summary>
		/// Also replaces the cache with a new empty one, so it must run before GetSetting whenever
		/// GetCacheKey can return a non-null key.
		/// </summary>
		public void SetContext(IDatabase value) {
			database = value;
			settingsCache = new ConnectionProperties<string, OptionBag>();
		}
		public IDatabase GetContext() {
			IDatabase result = database;
			return result;
		}
		public IDatabase GetConnectionAlias() {
			IDatabase result = database;
			return result;
		}
		public object GetSetting(ConnectionOption option) {
			object result = GetSettingsStore().GetObject(option);
			return result;
		}
		protected internal OptionBag GetSettingsStore() {
			string key = GetCacheKey();
			OptionBag result;
			if (key != null && settingsCache.ContainsKey(key)) {
				result = settingsCache.j(key);
			} else {
				result = OperationRegistry.FormatOptions;
			}
			return result;
		}
	}
}
