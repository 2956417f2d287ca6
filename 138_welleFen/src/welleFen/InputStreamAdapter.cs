/*
 * Presents a CRy as a forward-only, read-only System.IO.Stream, so it can go to code that expects
 * a Stream. Reads, single-byte reads, flushes and closes are forwarded to source. The seek,
 * length, position and write members all throw NotSupportedException.
 */
using System;
using System.Windows.Forms;

namespace welleFen
{
	internal class InputStreamAdapter : System.IO.Stream
	{
		/// <summary>
		/// Must be assigned before any member is used, because no constructor sets it.
		/// </summary>
		internal CRy source;

		public override bool CanRead
		{
			get
			{
				bool b = true;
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
				bool b = false;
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
		/// Stream.Dispose calls Close, so a using block also reaches source.ph.
		/// </summary>
		public override void Close()
		{
			source.ph();
		}

		public override void Flush()
		{
			source.pR();
		}

		public override int Read(byte[] b, int c, int e)
		{
			// A -1 from fY becomes 0, which is the Stream convention for end of data.
			int f = source.fY(b, c, e);
			int g;
			bool h = !(f == -1);
			if (!h)
			{
				g = 0;
			}
			else
			{
				g = f;
			}
			return g;
		}

		public override int ReadByte()
		{
			int b = source.pJ();
			return b;
		}

		public override long Seek(long b, System.IO.SeekOrigin c)
		{
			throw new System.NotSupportedException("Seeking not supported.");
		}

		public override void SetLength(long b)
		{
			throw new System.NotSupportedException("SetLength not supported.");
		}

		public override void Write(byte[] b, int c, int e)
		{
			throw new System.NotSupportedException("Write not supported.");
		}

		public override void WriteByte(byte b)
		{
			throw new System.NotSupportedException("Write not supported.");
		}
	}
}
