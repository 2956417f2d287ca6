/*
 * Collects custom field descriptions keyed by field id by paging through a field search endpoint
 * 50 entries at a time. GetCustomFields loops while hasMore is set, and each pass sends one page
 * request through LoadFieldPages. That request uses a CustomFieldSearchRequest built with this
 * loader and the current offset. ReadFieldEntry stores descriptions for which Kp does not hold and
 * sets hasMore from each row's isLast. Paging state lives in fields and is never reset, so an
 * instance serves one run.
 */
namespace JiraConnector
{
	internal class CustomFieldLoader : IBatchItem
	{
		private readonly RouteMap<string, string> descriptions;
		
		private ConnectionHandle connection;

		/// <summary>
		/// startAt grows by 50 after each page.
		/// </summary>
		private int startAt = 0;
		private bool hasMore = true;
		
		public CustomFieldLoader ()
		{
			this.descriptions = new RouteMap<string, string> ();
		}

		public RouteMap<string, string> GetCustomFields (OperationRequest request)
		{
			this.connection = (ConnectionHandle)request.Nz ("connection");
			RouteMap<string, string> result;
			bool check;
			while (this.hasMore) {
				try {
					// hasMore is cleared before each page, so the loop ends unless ReadFieldEntry
					// sets it again from a row.
					this.hasMore = false;
					this.LoadFieldPages (request);
				} catch (BatchException ex) {
					check = this.connection.ME () == null;
					if (!check) {
						this.connection.ME ().s (2, LogLevel.M, "Failed to obtain Descriptions for Custom Fields. Reason: " + ConnectionStringParser.rW (ex), new object[0]);
					}

					this.descriptions.Clear ();
					break;
				}

				this.startAt += 50;
			}

			result = this.descriptions;
			return result;
		}

		public void LoadFieldPages (OperationRequest request)
		{
			this.connection = (ConnectionHandle)request.Nz ("connection");
			PagedRequestRunner runner = new PagedRequestRunner ((ConnectionInfo)this.connection, (IRequestCallback)new CustomFieldSearchRequest (request, this, this.startAt));
			runner.o (true);
		}

		public void ReadFieldEntry (ResultRow row)
		{
			string id = row.gk ("id");
			string description = row.gk ("description");
			// hasMore is the negation of tn's result for isLast, with true passed as tn's second
			// argument.
			this.hasMore = !ConnectionStringParser.tn (row.gk ("isLast"), true);
			bool check = ConnectionStringParser.Kp (description);
			if (!check) {
				this.descriptions.R (id, description);
			}
		}
	}
	/// <summary>
	/// Builds one page request: the field/search URL with the loader's offset, the /values path and
	/// the isLast mapping. It stores these as OpSettings and submits a JiraRestRequest with the
	/// loader.
	/// </summary>
	internal sealed class CustomFieldSearchRequest : JiraTableBase, IRequestCallback
	{
		private readonly IBatchItem loader;
		private readonly OperationRequest request;
		private readonly int startAt;
		public CustomFieldSearchRequest (OperationRequest request, IBatchItem loader, int startAt) : base ()
		{
			this.loader = loader;
			this.request = request;
			this.startAt = startAt;
		}

		public void ConfigureRequest ()
		{
			base.ApplyConnectionSettings (this.request);
			// e.g. startAt 100 gives "field/search?maxResults=50&startAt=100". The page size of 50
			// matches the step in GetCustomFields.
			string url = ((JiraRequestBase)this).X + "field/search?maxResults=50&startAt=" + this.startAt;
			base.c.pe (url);
			base.c.p ("/values");
			base.c.o ("isLast", "/isLast");
			base.c.W ("get");
			this.request.IP ("OpSettings", base.c);
			this.request.jz ((ExecutableOperation)new JiraRestRequest (), dhg, this.loader);
		}

		/// <summary>
		/// Always returns null.
		/// </summary>
		public BatchList<ResultRow> GetPageResult ()
		{
			BatchList<ResultRow> result = null;
			return result;
		}
	}
}
