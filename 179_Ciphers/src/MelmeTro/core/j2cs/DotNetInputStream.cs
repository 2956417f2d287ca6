/*
 * Exposes a CoreStream as a forward-only, read-only System.IO.Stream. Read, ReadByte and Flush
 * pass through to BaseStream. Length, Position, Seek, SetLength and the write members throw
 * NotSupportedException. Close and Dispose close BaseStream and clear it, so closing twice does
 * nothing more.
 */
using System;
using MelmeTro.core.j2cs;

namespace MelmeTro.core.j2cs
{
	public class DotNetInputStream : System.IO.Stream
	{

		/// <summary>
		/// Has to be set by code in the same assembly before any read or flush call.
		/// </summary>
		internal CoreStream BaseStream;

		public override bool CanRead {
			get {
				return true;
			}
		}

		public override bool CanSeek {
			get {
				return false;
			}
		}

		public override bool CanWrite {
			get {
				return false;
			}
		}

		public override long Length {
			get {
				throw new System.NotSupportedException ("Seek() not supported");
			}
		}


		public override long Position {
			get {
				throw new System.NotSupportedException ("Seek() not supported");
			}
			set {
				throw new System.NotSupportedException ("Seek() not supported");
			}
		}

		public override void Close ()
		{
			// Clearing the reference after closing makes later Close or Dispose calls skip the
			// inner close.
			if (BaseStream != null) {
				BaseStream.Close ();
				BaseStream = null;
			}
		}

		protected override void Dispose(bool disposing) {
			if (BaseStream != null) {
				BaseStream.Close ();
				BaseStream = null;
			}
			base.Dispose (disposing);
		}

		public override void Flush ()
		{
			BaseStream.Flush ();
		}

		public override int Read (byte[] buf, int off, int len)
		{
			int read = BaseStream.Read (buf, off, len);
			// Stream.Read signals end of data with 0, so a -1 from CoreStream is reported as 0.
			return (read == -1) ? 0 : read;
		}

		public override int ReadByte() {
			// Returned unchanged, which gives the byte value or whatever CoreStream uses to mark
			// the end.
			int b = BaseStream.Read();
			return b;
		}

		public override long Seek (long offset, System.IO.SeekOrigin origin)
		{
			throw new System.NotSupportedException ("Seek() not supported");
		}

		public override void SetLength (long length)
		{
			throw new System.NotSupportedException ("SetLength() not supported");
		}

		public override void Write (byte[] buf, int off, int len)
		{
			throw new System.NotSupportedException ("Write() not supported");
		}

		public override void WriteByte(byte b) {
			throw new System.NotSupportedException ("WriteByte() not supported");
		}
	}
}
