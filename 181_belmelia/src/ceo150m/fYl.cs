namespace ceo150m {
	/// <summary>
	/// Tests the connection by requesting a single item from the inbox.
	/// </summary>
	internal class fYl : fYE, sf,IY {

private fKd connection;
private fNh context;
		public void aI(fNh executionContext) {
			context = executionContext;

			e(executionContext);

			fdI languageService = (fdI)executionContext.VL("language.service");
			connection = languageService.Vh("_connection");

			fKd query = languageService.Vh("_query");
			// A search for one item from the inbox is enough to prove the connection and
			// credentials work.
			string folderName = "inbox";
			int limit = 1;
			string select = "*";

			this.P.SetAttr("url", executionContext.Vs("server"));
			this.P.SetAttr("limit", limit + "");
			this.P.SetAttr("foldername", folderName);
			this.P.SetAttr("select", select);

			this.Q.Clear();

			// The test succeeds if the call completes; returned rows are discarded by aZ.
			executionContext.hd(new fGK(), this.P, this);
		}

		/// <summary>
		/// Provides info describing the operation.
		/// </summary>
		public string KI() {
			string info = "";

			return info;
		}

		/// <summary>
		/// Returned rows are not output.
		/// </summary>
		/// <param name="row"></param>
		public void aZ(fKd row) {
		}
	}
}
