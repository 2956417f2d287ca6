namespace ck150R {
	// Defines how query strings are produced for this data source.
	internal sealed class Bsc : Ko {
		// When you require another instance of the query producing class ensure it
		// is produced via this factory method and not a simple 'new'.
		public override KB Er() {
			KB builder = new Bsn();
			return builder;
		}
	}
}
