/*
 * Base class for forward-only read streams. Subclasses supply Read, while Length, Position, Seek,
 * SetLength and Write throw NotSupportedException.
 */
using System;
using System.IO;
namespace QueryRewriting
{
	internal abstract class ReadOnlyStream : Stream
	{
		public abstract override int Read(byte[] buffer, int offset, int count);
		/// <summary>
		/// CanRead being true while CanSeek and CanWrite are false tells Stream consumers to stay
		/// away from the members that throw.
		/// </summary>
		public override bool CanRead
		{
			get
			{
				bool result = true;
				return result;
			}
		}
		public override bool CanSeek
		{
			get
			{
				bool result = false;
				return result;
			}
		}
		public override bool CanWrite
		{
			get
			{
				bool result = false;
				return result;
			}
		}
		public override long Length
		{
			get
			{
				throw new NotSupportedException();
			}
		}
		public override long Position
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}
		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}
		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}
		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// Flush does nothing, because writing is not supported.
		/// </summary>
		public override void Flush()
		{
		}
		protected ReadOnlyStream() : base()
		{
		}
	}
}
