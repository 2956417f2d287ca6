/*
 * Collects the bytes passed to Write in one buffer, and BuildFrame emits a four-byte header
 * followed by that buffer's contents. Write failures surface as IOException.
 */
using System;
using System.IO;

namespace App.Keyed
{
	internal class FrameWriter
	{
		private ByteBuffer buffer;

		public FrameWriter()
		{
			buffer = new ByteBuffer();
		}

		public virtual void Write(byte[] data)
		{
			try
			{
				buffer.SL(data);
			}
			catch (IOException iOException)
			{
				ThrowWriteError(iOException);
			}
		}

		public virtual byte[] BuildFrame(byte messageType)
		{
			int num = (int)buffer.v();
			// These are the low 24 bits of num, least significant byte first, then the type: num
			// 0x012345 gives 45 23 01 and then the type, and any higher bits are dropped.
			byte[] array = new byte[4]
			{
				(byte)(0xFF & num),
				(byte)(0xFF & (num >> 8)),
				(byte)(0xFF & (num >> 16)),
				messageType
			};
			ByteBuffer frame = new ByteBuffer();
			try
			{
				frame.SL(array);
				frame.SL(buffer.R());
			}
			catch (IOException)
			{
			}
			byte[] result = frame.R();
			return result;
		}

		private void ThrowWriteError(Exception error)
		{
			// A non-null error keeps its own message, while a null one gets the fixed text below.
			if (error != null)
			{
				string b = "";
				b = error.Message;
				throw new IOException(b);
			}
			throw new IOException(ErrorMessages2.FormatMessage("Cannot write bytes to the stream.", new object[0]));
		}
	}
}
