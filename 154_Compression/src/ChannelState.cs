/*
 * Plain mutable holder for one channel's status; it starts open, with a zero byte count, no
 * stream, empty strings and disabled.
 */
#pragma warning disable 219
#pragma warning disable 162

namespace Compression {
	internal sealed class ChannelState {
		#region declarations

		public bool isOpen = true;
		public long byteCount = 0L;
		public ByteStream stream = null;
		public string label = "";
		public string name = "";
		public string text = "";
		public string detail = "";
		public bool isEnabled = false;
		
		#endregion
	}
}
