/*
 * Passes rows from a ResourceCursor listing to the StorageContext sink, sending the name, the
 * result of type == 1, the size and the modified text, and ignores WriteRow. Base code, status and
 * data reports are muted while the cursor's hU() is false.
 */
namespace ConnectionProperties
{
	internal sealed class OneDriveListener : LogForwarderBase, IFormattedWriter, IValueWriter, IBlockWriter
	{
		private ResourceCursor source;

		public OneDriveListener(StorageContext sink) : base(sink)
		{
		}

		public void SetSource(ResourceCursor cursor)
		{
			source = cursor;
		}

		protected internal override bool IsSuppressed()
		{
			bool suppressed = source != null && !source.hU();
			return suppressed;
		}

		public void WriteRow(string first, string second, string third, int type, string fourth, string fifth)
		{
		}

		public void WriteRowWithFlags(string id, string name, string parentId, string path, int type, string created, string modified, long size, string webUrl, bool shared)
		{
			bool skip = sink == null;
			if (!skip)
			{
				sink.m(name, type == 1, size, modified, "");
			}
		}
	}
}
