/*
 * Forwards file statistics from a HadoopDfsClient listing to the StorageContext sink. Through the
 * base class, it mutes code, status and data reports while the client's hU() is false.
 */
namespace ConnectionProperties
{
	internal sealed class BoxListener : LogForwarderBase, IStatWriter, IValueWriter, IBlockWriter
	{
		private HadoopDfsClient source;

		public BoxListener(StorageContext sink) : base(sink)
		{
		}

		public void SetSource(HadoopDfsClient client)
		{
			source = client;
		}

		protected internal override bool IsSuppressed()
		{
			bool suppressed = source != null && !source.hU();
			return suppressed;
		}

		public void WriteStats(string name, string owner, int type, long modificationTime, long accessTime, long length, string group, string permission, string storagePolicy, int replication)
		{
			bool skip = sink == null;
			if (!skip)
			{
				// With no source set, the time text is empty; otherwise modificationTime is
				// formatted by the source.
				sink.m(name, type == 1, length, source != null ? source.FormatTimestamp(modificationTime) : "", "");
			}
		}
	}
}
