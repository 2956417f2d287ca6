/*
 * Holds one channel's settings as public fields, enabled and unflagged by default, with zero, null
 * or empty values otherwise.
 */
namespace QueryRewriting
{
	internal sealed class ChannelSettings
	{
		public bool IsEnabled = true;

		public long ByteCount = 0L;

		public OutputStream Input = null;

		public string Name = "";

		public string Path = "";

		public string Value = "";

		public string Label = "";

		public bool IsFlagged = false;
	}
}
