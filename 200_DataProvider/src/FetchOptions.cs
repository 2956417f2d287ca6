/*
 * Holds a fetch-mode bit set and resolves it per statement. ResolveFlags may clear the default bit
 * and add the no-count bit in its result, and it resets flags to the constructor value before
 * returning.
 */
namespace DataProvider {
	internal sealed class FetchOptions {
		public static int FlagNone = 0;
		public static int FlagDefault = 1;
		public static int FlagStreaming = 2;
		public static int FlagNoCount = 4;
		public static int FlagAllowRetry = 8;
		public static FetchOptions DefaultMode = new FetchOptions(FlagDefault);
		public static FetchOptions NoneMode = new FetchOptions(FlagNone);
		public static FetchOptions StreamingMode = new FetchOptions(FlagStreaming);
		public static FetchOptions RetryMode = new FetchOptions(FlagAllowRetry);
		private int initialFlags;
		private int flags;
		public FetchOptions(int value) {
			flags = initialFlags = value;
		}
		protected internal FetchOptions() : this (FlagNone) { }
		public int ResolveFlags(IDatabase database, EvdeFenStatement statement) {
			NamedItem item = statement.ww();
			CommandKind kind = item.GetTarget().GetKind();
			int result = flags;
			if (flags == FlagDefault) {
				// Applies only when flags is exactly FlagDefault: a MaxThreads check through tE at
				// 1 or below, an HTTP test file, or a command that is neither Select nor Execute
				// turns the result from 1 into 0.
				if (StringUtil.tE(database.GetConnectionOption("MaxThreads"), 5) <= 1 || ConnectionHelper.HasHttpTestFile(database) || (kind != CommandKind.Select && kind != CommandKind.Execute)) {
					result &= ~FlagDefault;
				}
			}
			// Independent of the first check: with ServerSidePaging on and a select whose Y is 0
			// or less, FlagNoCount is added, e.g. a kept default of 1 becomes 5.
			if (database is ConnectionContext) {
				if (((ConnectionContext) database).GetBoolSetting(ConnectionOption.ServerSidePaging)) {
					SelectStatement select = item.GetTarget().AsSelect();
					if (select != null && select.Y() <= 0) {
						result |= FlagNoCount;
					}
				}
			}
			flags = initialFlags;
			return result;
		}
		protected internal PaginationInfo CreatePaginationInfo() {
			PaginationInfo result = null;
			return result;
		}
	}
}
