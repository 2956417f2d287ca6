/*
 * Presents a CRy as a write-only, non-seekable System.IO.Stream. Writes, flushes and closes go to
 * target. Reads, seeks, length and position all throw NotSupportedException.
 */
using System;
using System.Windows.Forms;

namespace welleFen
{
	internal class OutputStreamAdapter : System.IO.Stream
	{
		/// <summary>
		/// Has to be assigned before use, because nothing in this class sets it. A null target
		/// throws NullReferenceException on the first forwarded call.
		/// </summary>
		internal CRy target;

		public override bool CanRead
		{
			get
			{
				bool b = false;
				return b;
			}
		}

		public override bool CanSeek
		{
			get
			{
				bool b = false;
				return b;
			}
		}

		public override bool CanWrite
		{
			get
			{
				bool b = true;
				return b;
			}
		}

		public override long Length
		{
			get
			{
				throw new System.NotSupportedException("Length property not supported.");
			}
		}

		public override long Position
		{
			get
			{
				throw new System.NotSupportedException("Position property not supported.");
			}
			set
			{
				throw new System.NotSupportedException("Length property not supported.");
			}
		}

		/// <summary>
		/// Stream.Dispose calls Close, so disposing the adapter also invokes target.ph.
		/// </summary>
		public override void Close()
		{
			target.ph();
		}

		public override void Flush()
		{
			target.pR();
		}

		public override int Read(byte[] b, int c, int e)
		{
			throw new System.NotSupportedException("Reading not supported.");
		}

		public override int ReadByte()
		{
			throw new System.NotSupportedException("Reading not supported.");
		}

		public override long Seek(long b, System.IO.SeekOrigin c)
		{
			throw new System.NotSupportedException("Seeking not supported.");
		}

		public override void SetLength(long b)
		{
			throw new System.NotSupportedException("SetLength not supported.");
		}

		/// <summary>
		/// The buffer, offset and count go to fc unchanged, with no range checks here.
		/// </summary>
		public override void Write(byte[] b, int c, int e)
		{
			target.fc(b, c, e);
		}

		public override void WriteByte(byte b)
		{
			target.VU(b);
		}
	}
}
