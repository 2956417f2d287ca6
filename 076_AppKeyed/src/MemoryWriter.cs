/*
 * Stores written bytes in a ByteBuffer. The typed writers of the base class all reach WriteRaw
 * through WriteBytes, and any exception raised during WriteRaw is rethrown as an IOException
 * through ThrowWriteError.
 */
using System;

namespace App.Keyed
{
	internal class MemoryWriter : BinaryWriterBase
	{
		private ByteBuffer buffer;

		public MemoryWriter()
		{
			this.buffer = new ByteBuffer();
		}

		public override void WriteRaw(byte[] a, int b, int c)
		{
			try
			{
				this.buffer.NS(a, b, c);
			}
			catch (Exception d)
			{
				base.ThrowWriteError(d);
			}
		}

		public override int GetLength()
		{
			int a = (int) this.buffer.v();
			return a;
		}

		public override byte[] ToArray()
		{
			byte[] a = this.buffer.R();
			return a;
		}

		public override void Reset()
		{
			this.buffer.n();
		}
	}
}
