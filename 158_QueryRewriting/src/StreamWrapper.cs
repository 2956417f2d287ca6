/*
 * Wraps a System.IO.Stream behind a small read/write API used by the codec streams. Implicit
 * conversions in both directions let either type be passed where the other is expected, and the
 * parameterless constructor wraps a new MemoryStream.
 */
using System.IO;
namespace QueryRewriting
{
	public class StreamWrapper
	{
		protected internal Stream baseStream;
		internal StreamWrapper(Stream stream)
		{
			baseStream = stream;
		}
		internal StreamWrapper() : this(new MemoryStream())
		{
		}
		/// <summary>
		/// Null converts to null in both directions, and converting a Stream creates a new wrapper
		/// each time.
		/// </summary>
		public static implicit operator Stream(StreamWrapper wrapper)
		{
			Stream result = (wrapper != null) ? wrapper.baseStream : null;
			return result;
		}
		public static implicit operator StreamWrapper(Stream stream)
		{
			StreamWrapper result = (stream == null) ? null : new StreamWrapper(stream);
			return result;
		}
		public virtual bool IsSeekable()
		{
			bool canSeek = baseStream.CanSeek;
			return canSeek;
		}
		public virtual int GetAvailable()
		{
			// Subtraction binds tighter than &, so the mask applies to the remaining length and
			// the int cast stays non-negative. For example, Length 100 and Position 40 give 60.
			int result = (int)(baseStream.Length - baseStream.Position & 268435455L);
			return result;
		}
		public virtual long SeekRelative(long offset)
		{
			long position = baseStream.Position;
			long newPosition = baseStream.Seek(offset, SeekOrigin.Current);
			long result = newPosition - position;
			return result;
		}
		public virtual int ReadSingleByte()
		{
			int result = baseStream.ReadByte();
			return result;
		}
		public virtual int ReadBuffer(byte[] buffer)
		{
			int result = ReadInto(buffer, 0, buffer.Length);
			return result;
		}
		public virtual int ReadInto(byte[] buffer, int offset, int count)
		{
			int read = baseStream.Read(buffer, offset, count);
			// Zero bytes read is reported as -1, the end-of-data value that DecodingStream's read
			// loop checks with <= 0.
			int result = (read == 0) ? -1 : read;
			return result;
		}
		public virtual void Write(string text)
		{
			Write(StringSlice.t(text));
		}
		public virtual void Write(int value)
		{
			// The int, long and char overloads each write only the low 8 bits of the value.
			baseStream.WriteByte((byte)value);
		}
		public virtual void Write(long value)
		{
			baseStream.WriteByte((byte)value);
		}
		public virtual void Write(char value)
		{
			baseStream.WriteByte((byte)value);
		}
		public virtual void WriteRange(byte[] buffer, int offset, int count)
		{
			baseStream.Write(buffer, offset, count);
		}
		public virtual void Write(byte[] buffer)
		{
			WriteRange(buffer, 0, buffer.Length);
		}
		public virtual byte[] ToArray2()
		{
			// Returns null unless the wrapped stream is a MemoryStream.
			byte[] result = (baseStream is MemoryStream) ? ((MemoryStream)baseStream).ToArray() : null;
			return result;
		}
		public virtual void CloseStream()
		{
			Stream stream;
			if ((stream = baseStream) != null)
			{
				stream.Close();
			}
		}
		public virtual void FlushStream()
		{
			baseStream.Flush();
		}
	}
}
