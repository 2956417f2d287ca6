/*
 * Forwards WriteWide rows from a LinkState source to the StorageContext sink, sending the name,
 * the result of type == 1, the size and the modified text, and ignores WriteShort. Base code,
 * status and data reports stop while the source's hU() is false.
 */
namespace ConnectionProperties
{
	internal sealed class WebDavListener : LogForwarderBase, IRowWriter, IValueWriter, IBlockWriter
	{
		private LinkState source;

		public WebDavListener(StorageContext sink) : base(sink)
		{
		}

		public void SetSource(LinkState state)
		{
			source = state;
		}

		protected internal override bool IsSuppressed()
		{
			bool suppressed = source != null && !source.hU();
			return suppressed;
		}

		public void WriteWide(string id, string name, string path, int type, string modified, long size, int flags, string owner, string extra, bool shared)
		{
			bool skip = sink == null;
			if (!skip)
			{
				sink.m(name, type == 1, size, modified, "");
			}
		}

		public void WriteShort(string first, string second, string third, string fourth, int type, int flags, string extra)
		{
		}
	}
}
