/*
 * Mutable holder for one request's source and target names, query options, node mode and filter
 * list. All fields start null except mode, which starts at the enum's default value.
 */
namespace App.Interop {
	internal class RequestState {
		private string sourceName;
		private string targetName;
		private QueryNode options;
		private NodeKind mode = default(NodeKind);
		private HeaderList<string> filters = null;

		public RequestState() {}

		public string GetSourceName() {
			string retVal = sourceName;
			return retVal;
		}
		public void SetSourceName(string name) {
			sourceName = name;
		}
		public NodeKind GetMode() {
			NodeKind retVal = mode;
			return retVal;
		}
		public void SetMode(NodeKind value) {
			mode = value;
		}
		public void SetTargetName(string name) {
			targetName = name;
		}
		public QueryNode GetOptions() {
			QueryNode retVal = options;
			return retVal;
		}
		public void SetOptions(QueryNode value) {
			options = value;
		}
		public void SetFilters(HeaderList<string> value) {
			filters = value;
		}
	}
}
