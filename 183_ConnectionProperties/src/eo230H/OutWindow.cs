using System.IO;

namespace eo230H
{
	 sealed internal class OutWindow
	{
		private byte[] buffer = null;
		private uint size = 0;
		public uint A = 0;
		private uint position;
		private uint flushedPosition;
		private System.IO.Stream output;
		public void S(uint windowSize) {
			if (size != windowSize) {
				buffer = new byte[windowSize];
			}
			size = windowSize;
			position = 0;
			flushedPosition = 0;
		}
		public void I(System.IO.Stream stream, bool keepState) {
			p();
			output = stream;
			if (keepState)
			{
				return;
			}
			flushedPosition = 0;
			position = 0;
			A = 0;
		}
		public void p() {
			f();
			output = null;
		}
		public void f() {
			uint pending = position - flushedPosition;
			if (pending == 0)
			{
				return;
			}
			output.Write(buffer, (int)flushedPosition, (int)pending);
			if (position >= size)
			{
				position = 0;
			}
			flushedPosition = position;
		}
		public void H(uint distance, uint length) {
			// Distance 0 means the previous byte, and underflow wraps by adding size. Example:
			// size 8, position 2 and distance 4 give source 5. Copying byte by byte lets a match
			// overlap the bytes it produces.
			uint source = position - distance - 1;
			if (source >= size) {
				source += size;
			}
			while (length != 0) {
				if (source >= size) {
					source = 0;
				}
				buffer[position++] = buffer[source++];
				if (position >= size)
				{
					f();
				}
				length--;
			}
		}
		public void u(byte value) {
			buffer[position++] = value;
			if (position >= size)
			{
				f();
			}
		}
		public byte Y(uint distance) {
			uint index = position - distance - 1;
			if (index >= size) {
				index += size;
			}
			return buffer[index];
		}


	}
}
