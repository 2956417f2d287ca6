/*
 * Flags looked up per connection profile; SapTableReader reads IsTransparentTable and
 * IsServerSideCounted.
 */
namespace QueryRewriting {
	internal class TableSettings : IRefresher {
		public bool IsServerSideCounted = false;
		public bool IsAggregated = false;
		public bool IsVisible = true;
		public bool IsTransparentTable = false;
		public bool IsCached = false;

		public void Refresh() {
		}
	}
}
