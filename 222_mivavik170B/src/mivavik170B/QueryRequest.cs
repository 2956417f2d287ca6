namespace mivavik170B {
	/// <summary>
	/// A class that aids the tracking of the state of a request sent to the server.
	/// </summary>
	internal sealed class QueryRequest {
		public readonly string H;
		public readonly string w;
		public readonly bool N;
		/// <summary>
		/// Batch size.
		/// </summary>
		public int u;
		/// <summary>
		/// Batch start.
		/// </summary>
		public int h;
		/// <summary>
		/// Set to 1 and passed to ggJ.k when each response is created.
		/// </summary>
		public readonly int d;
		/// <summary>
		/// The query document.
		/// </summary>
		public byte[] S = new byte[0];
		/// <summary>
		/// The fields document.
		/// </summary>
		public byte[] Q = new byte[0];

		/// <summary>
		/// The batch size and the limit both start at 0, which means no cap on the batch and no
		/// limit on records.
		/// </summary>
		protected internal QueryRequest(string database, string collection, bool option){
			H = database;
			this.w = collection;
			d = 1;
			N = option;
			u = 0;
			h = 0;
		}
	}
}
