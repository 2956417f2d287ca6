/*
 * Exposes a CoreStream as a forward-only, write-only System.IO.Stream. Write, WriteByte and Flush
 * pass through to BaseStream. The reading, seeking, length and position members throw
 * NotSupportedException. Close and Dispose close the inner stream once and clear the reference.
 */
using System;
using MelmeTro.core.j2cs;

namespace MelmeTro.core.j2cs
{
	public class DotNetOutputStream : System.IO.Stream
	{

		/// <summary>
		/// Has to be set by code in the same assembly before writing or flushing.
		/// </summary>
		internal CoreStream BaseStream;

		public override bool CanRead {
			get {
				return false;
			}
		}

		public override bool CanSeek {
			get {
				return false;
			}
		}

		public override bool CanWrite {
			get {
				return true;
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
			// The null check makes repeated Close or Dispose calls harmless.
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

			
			// The inner stream is already closed and cleared by the time base disposal runs.
			base.Dispose (disposing);
		}

		public override void Flush ()
		{
			BaseStream.Flush ();
		}

		public override int Read (byte[] buf, int off, int len)
		{
			throw new System.NotSupportedException ("Read() not supported");
		}

		public override int ReadByte() {
            throw new System.NotSupportedException ("ReadByte() not supported");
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
			// The arguments are forwarded unchanged, and nothing is buffered at this layer.
			BaseStream.Write(buf, off, len);
		}

		public override void WriteByte(byte b) {
			// The byte is widened to an int in the range 0–255 to call CoreStream's single-value
			// Write.
			BaseStream.Write((int)b);
		}
	}
}
