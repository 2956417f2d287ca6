namespace ConnectionProperties
{
	/// <summary>
	/// Forwards share listing rows to the host unless the client is busy with an internal probe.
	/// </summary>
	internal sealed class SftpListener : LogForwarderBase, IStatementWriter, IValueWriter, IBlockWriter
	{
		private FileShareClient2 source;

		public SftpListener(StorageContext sink) : base(sink)
		{
		}

		public void SetSource(FileShareClient2 client)
		{
			source = client;
		}

		protected internal override bool IsSuppressed()
		{
			bool suppressed = source != null && !source.hU();
			return suppressed;
		}

		public void WriteStatement(string name, string parentId, string fileId, int type, string lastModified, long size, string attributes)
		{
			bool skip = sink == null || source.isBusy;
			if (!skip)
			{
				// Type 1 is reported as a directory; every other type is reported as a file.
				sink.m(name, type == 1, size, "", "");
			}
		}

		public void WriteCommand(string name, string parentId, string shareId, int type)
		{
			bool skip = sink == null || source.isBusy;
			if (!skip)
			{
				sink.m(name, true, 0L, "", "");
			}
		}
	}
}
