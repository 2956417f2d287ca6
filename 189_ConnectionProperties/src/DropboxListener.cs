/*
 * Forwards joined file entries from an HdfsFileSystem source to the StorageContext sink and
 * ignores the flag, width and verbose callbacks. Base code, status and data reports are muted
 * while the source's hU() is false.
 */
namespace ConnectionProperties
{
	internal sealed class DropboxListener : LogForwarderBase, IPairWriterLegacy, IValueWriter, IBlockWriter
	{
		private HdfsFileSystem source;

		public DropboxListener(StorageContext sink) : base(sink)
		{
		}

		public void SetSource(HdfsFileSystem fileSystem)
		{
			source = fileSystem;
		}

		protected internal override bool IsSuppressed()
		{
			bool suppressed = source != null && !source.hU();
			return suppressed;
		}

		public void WriteFlag(string first, string second, bool flag, string third, int type)
		{
		}

		public void WriteWidth(string name, int width, int height, string first, string second, bool flag)
		{
		}

		public void WriteJoined(string id, string name, string path, string parentId, int type, string created, string rev, string modified, long size, bool shared)
		{
			string normalizedName;
			// Entries are dropped when there is no source or while source.Probing is true. The
			// normalized name is read with the last index of source.H(); for example, with 3 items
			// the key is "NormalizedFileName[2]".
			bool skip = sink == null || source == null || source.Probing;
			if (!skip)
			{
				normalizedName = source.TE("NormalizedFileName[" + (source.H().Count - 1) + "]");
				sink.m(name, type == 1, size, modified, normalizedName);
			}
		}

		public void WriteVerbose(string first, string second, string third, bool flag, int type, int count)
		{
		}
	}
}
