namespace ConnectionProperties
{
	/// <summary>
	/// Forwards batch rows to the host except while the source is in bulk mode.
	/// </summary>
	internal sealed class GcsListener : LogForwarderBase, IBatchWriter, IValueWriter, IBlockWriter
	{
		private RemoteDirectoryClient source;

		public GcsListener(StorageContext sink) : base(sink)
		{
		}

		public void SetSource(RemoteDirectoryClient client)
		{
			source = client;
		}

		protected internal override bool IsSuppressed()
		{
			bool suppressed = source != null && !source.hU();
			return suppressed;
		}

		public void WriteBatch(string first, string second, int type, string third, string fourth, string fifth)
		{
		}

		public void WriteBatchRow(string id, string name, string parentId, int type, string created, string modified, long size, string contentType, string etag, string owner, bool shared, string extra)
		{
			bool skip = sink == null || source.IsBulkMode;
			if (!skip)
			{
				// Type 1 is reported as a directory.
				sink.m(name, type == 1, size, modified, "");
			}
		}
	}
}
