/*
 * Read-only, non-seekable Stream built on one virtual ReadNextByte that returns a byte value or -1
 * at the end. Subclasses override ReadNextByte and RemainingBytes, because the base versions
 * return 0 and so never signal an end. Length reports RemainingBytes, so it shrinks as bytes are
 * read. Position, Seek, SetLength and Write all throw NotSupportedException.
 */
using System;
using System.IO;

namespace ConnectionProperties
{
	internal class ReadOnlyByteStream : System.IO.Stream
	{
		public override bool CanRead
		{
			get
			{
				return true;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return false;
			}
		}

		public override void Flush()
		{
		}

		public override long Length
		{
			get
			{
				long length = RemainingBytes();
				return length;
			}
		}

		public override long Position
		{
			get
			{
				throw new System.NotSupportedException();
			}
			set
			{
				throw new System.NotSupportedException();
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int value;
			int read;
			int result;
			bool hasBuffer = !(buffer == null);
			if (!hasBuffer)
			{
				throw new System.NullReferenceException();
			}
			// A null buffer or a range outside it throws before anything is read, and a count of 0
			// returns 0.
			bool valid = offset >= 0 && count >= 0 && !(count > buffer.Length - offset);
			if (!valid)
			{
				throw new System.IndexOutOfRangeException();
			}
			bool wanted = !(count == 0);
			if (!wanted)
			{
				result = 0;
			}
			else
			{
				value = ReadNextByte();
				bool gotByte = !(value == -1);
				if (!gotByte)
				{
					result = 0;
				}
				else
				{
					buffer[offset] = (byte)value;
					read = 1;
					// An IOException after the first byte ends the read early but keeps the bytes
					// already stored.
					try
					{
						while (read < count)
						{
							value = ReadNextByte();
							if (value == -1)
							{
								break;
							}
							buffer[offset + read] = (byte)value;
							read++;
						}
					}
					catch (System.IO.IOException)
					{
					}
					result = read;
				}
			}
			return result;
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			throw new System.NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new System.NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new System.NotSupportedException();
		}

		public virtual int RemainingBytes()
		{
			return 0;
		}

		public virtual int ReadNextByte()
		{
			return 0;
		}

		public override int ReadByte()
		{
			return ReadNextByte();
		}
	}
}
