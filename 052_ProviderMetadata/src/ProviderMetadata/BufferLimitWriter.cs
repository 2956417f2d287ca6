namespace ProviderMetadata
{
	/// <summary>
	/// Counts the characters received while reading and finishes the read
	/// operation once the buffer limit has been used up.
	/// </summary>
	internal sealed class BufferLimitWriter : xcA {
	
		private ReadOperationBase parent;
	
		private bool isOffTop = false;
	
		private int flushLimit = 4096;

		internal BufferLimitWriter(ReadOperationBase parent) {
			this.parent = parent;
		}

		public void WriteChars(char[] data) {
			//if at top, just return
			if (isOffTop) {
				return;
			}
			flushLimit -= data.Length;

			//finish the read if we have reached our limit
			if (flushLimit <= 0) {
				parent.Finish();
			}
		}

		public void WriteCharRange(char[] ch, int start, int length) {
			//if at top, just return
			if (isOffTop) {
				return;
			}

			flushLimit -= length;

			//finish the read if we have reached our limit
			if (flushLimit <= 0) {
				parent.Finish();
			}
		}
		public void Reset() {
			//turn off the manual top detection
			isOffTop = false;
			//reset the response length
			flushLimit = 4096;
		}

		public void Flush() {

		}
	}
}
