using System;
using Ugml;

namespace dgp150N
{
	internal sealed class BsonByteIO
	{
		private NEU _buffer;
		
		/// <exception cref="Exception">
		/// </exception>
		public BsonByteIO() {
			_buffer = new NEU();
		}
		
		/// <param name="value">(0≤value≤255)
		/// </param>
		/// <exception cref="IOException">
		/// </exception>
		public void WriteByte(int value) {
			// Only the low 8 bits are kept, so 256 is written as 0.
			byte[] bytes = new byte[1];
			bytes[0] = (byte) (0xFF & value);
			this.WriteBytes(bytes);
		}
		
		/// <param name="value">
		/// </param>
		/// <throws>  IOException </throws>
		public void WriteInt32(int value) {
			// Little-endian: 0x01020304 is written as 04 03 02 01.
			byte[] bytes = new byte[4];
			bytes[0] = (byte) (0xFF & value);
			bytes[1] = (byte) (0xFF & (value >> 8));
			bytes[2] = (byte) (0xFF & (value >> 16));
			bytes[3] = (byte) (0xFF & (value >> 24));
			this.WriteBytes(bytes);
		}
		
		/// <param name="value">
		/// </param>
		/// <throws>  IOException </throws>
		public void WriteInt64(long value) {
			// Little-endian, low byte first, as with the 32-bit form.
			byte[] bytes = new byte[8];
			bytes[0] = (byte) (0xFFL & value);
			bytes[1] = (byte) (0xFFL & (value >> 8));
			bytes[2] = (byte) (0xFFL & (value >> 16));
			bytes[3] = (byte) (0xFFL & (value >> 24));
			bytes[4] = (byte) (0xFFL & (value >> 32));
			bytes[5] = (byte) (0xFFL & (value >> 40));
			bytes[6] = (byte) (0xFFL & (value >> 48));
			bytes[7] = (byte) (0xFFL & (value >> 56));
			this.WriteBytes(bytes);
		}
		
		/// <summary>
		/// Zero-terminated with no length prefix, so the value must not itself contain a zero
		/// character.
		/// </summary>
		public void WriteCString(string value) {
			byte[] bytes = EncodeUtf8(value);
			this.WriteBytes(bytes);
			WriteByte(0);
		}
		
		/// <summary>
		/// The length prefix counts the bytes plus the final zero: "ab" is written as length 3,
		/// 'a', 'b', 0.
		/// </summary>
		public void WriteString(string value) {
			byte[] bytes = EncodeUtf8(value);
			
			// String length including ending \0
			WriteInt32(bytes.Length + 1);
			this.WriteBytes(bytes);
			
			// Term str
			WriteByte(0);
		}
		
		public void WriteDouble(double value) {
			// Follows the machine byte order, which is little-endian on the usual .NET platforms.
			byte[] bytes = System.BitConverter.GetBytes(value);
			this.WriteBytes(bytes);
		}
		
		/// <param name="bytes">
		/// </param>
		/// <throws>  IOException </throws>
		public void WriteBytes(byte[] bytes) {
			try {
				_buffer.gL(bytes);
			}
			catch (System.IO.IOException e) {
				// Any failure from the buffer comes out as an IOException carrying only the
				// message.
				ThrowAsIOException(e);
			}
		}
		
		/// <summary>Get buffer
		/// 
		/// </summary>
		/// <returns> byte[]
		/// </returns>
		public byte[] ToArray() {
			byte[] bytes = _buffer.F();
			return bytes;
		}
		
		/// <param name="error">
		/// </param>
		/// <returns> void
		/// </returns>
		/// <throws>  IOException </throws>
		private void ThrowAsIOException(System.Exception error) {
			if (error != null) {
				throw new System.IO.IOException(error.Message);
			}
			throw new System.IO.IOException(Nxv.E);
		}
		
		/// <summary> Encode a <code>String</code> for the storage.
		/// 
		/// </summary>
		/// <param name="str">the <code>String</code> which you would like to encode.
		/// </param>
		/// <returns> a <code>byte[] </code> converted from the passed <code>String</code>.
		/// </returns>
		internal static byte[] EncodeUtf8(string str) {
			byte[] bytes = NEm.U(str, "utf-8");
			return bytes;
		}
		
		/// <param name="str">
		/// </param>
		/// <returns> int
		/// </returns>
		internal static int GetUtf8ByteCount(string str) {
			// Counts UTF-8 bytes, not characters: "é" counts as 2.
			int count = System.Text.Encoding.UTF8.GetByteCount(str);
			return count;
		}
	}
}
