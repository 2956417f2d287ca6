using System;
using System.Data;
using System.IO;


using System.Linq;

namespace DataProviderCore
{
	internal class OperationRegistry
	{

		///<summary>A list of class file names.</summary>
		public static KeyedValueMap<string, System.Type> TypeRegistry = new KeyedValueMap<string, System.Type>();

		///<summary>Cached instance of the DBMetaData for this instance.</summary>
		public static KeyedValueMap<string, System.Type> PrimaryTypes = null;

		///<summary>An hashing object of connection properties.</summary>
		public static OptionsTable ProviderOptions = new OptionsTable();

		static OperationRegistry()
		{
			ProviderOptions.e(OptionKey.SupportedAggregates, new string[] { "COUNT" });
			ProviderOptions.e(OptionKey.ReservedWords, DefaultValues.l);
			ProviderOptions.e(OptionKey.SupportsBatch, false);
			ProviderOptions.e(OptionKey.ConnectionProperties, new string[]
			{
				"Url",
				"User",
				"File"
			});
			ProviderOptions.e(OptionKey.SupportsPaging, true);
			ProviderOptions.e(OptionKey.FilterType, typeof(RestQueryFilter));
			OperationRegistry.TypeRegistry.D("MELMETRO.EXCELSERVICESADOOPS.QUERY", typeof(QueryOperation));
			OperationRegistry.TypeRegistry.D("MELMETRO.EXCELSERVICESADOOPS.LISTCOLUMNS", typeof(ColumnSchemaReader));
			OperationRegistry.TypeRegistry.D("MELMETRO.EXCELSERVICESADOOPS.LISTTABLES", typeof(TableListReader));
		}

		///<summary>Builds the chain of stream layers.</summary>
		///<param name="source">The stream source.</param>
		///<param name="mode">The current connection mode.</param>
		///<returns>The outermost stream layer.</returns>
		public static IStreamFilter BuildStreamChain(IStreamSource source, ConnectionMode mode)
		{
			// Only mode r adds the caching layer; each layer wraps the one built before it.
			if (mode == ConnectionMode.r)
			{
				IStreamFilter baseLayer = new BaseStreamLayer(source, null);
				IStreamFilter countingLayer = new CountingStreamLayer(source, baseLayer);
				IStreamFilter cachingLayer = new CachingStreamLayer(source, countingLayer);
				IStreamFilter bufferedLayer = new BufferedStreamLayer(source, cachingLayer);
				return bufferedLayer;
			}
			IStreamFilter baseLayer2 = new BaseStreamLayer(source, null);
			IStreamFilter countingLayer2 = new CountingStreamLayer(source, baseLayer2);
			IStreamFilter bufferedLayer2 = new BufferedStreamLayer(source, countingLayer2);
			return bufferedLayer2;
		}

	}

	internal class ValueParser
	{

		///<summary>Parse a string into a number value.</summary>
		///<param name="strInt">The string to convert.</param>
		///<returns>The converted number.</returns>
		public static int ParseInt(string strInt)
		{
			if (strInt == null)
			{
				return 0;
			}
			try
			{
				// Surrounding whitespace is ignored; any parse failure, including overflow, ends
				// up as the MetadataException below.
				return int.Parse(strInt.Trim());
			}
			catch (Exception)
			{
			}
			throw new MetadataException("rsb:StrFormat", "Error parsing integer value [" + strInt + "]");
		}

		///<summary>Parse a string into a long value.</summary>
		///<param name="strLInt">The string to convert.</param>
		///<returns>The converted long value.</returns>
		public static long ParseLong(string strLInt)
		{
			if (strLInt == null)
			{
				return 0L;
			}
			try
			{
				return long.Parse(strLInt.Trim());
			}
			catch (Exception)
			{
			}
			throw new MetadataException("rsb:StrFormat", "Error parsing long value [" + strLInt + "]");
		}

		///<summary>Parse a string into a bool value.</summary>
		///<param name="strBool">The string to convert.</param>
		///<returns>The converted bool value.</returns>
		public static bool ParseBool(string strBool)
		{
			if (strBool == null)
			{
				return false;
			}
			strBool = strBool.Trim();
			// Matching is case-insensitive after trimming; any value other than 1/0, yes/no or
			// true/false throws.
			if (strBool.Equals("1") || strBool.ToLower().Equals("yes") || strBool.ToLower().Equals("true"))
			{
				return true;
			}
			if (strBool.Equals("0") || strBool.ToLower().Equals("no") || strBool.ToLower().Equals("false"))
			{
				return false;
			}
			throw new MetadataException("rsb:StrFormat", "Error parsing boolean value [" + strBool + "]");
		}

	}

	internal class StopSignal
	{
		///<summary>Cancels the query.</summary>
		public void RequestStop()
		{
			stopRequested = true;
		}
		/// <summary>
		/// Volatile, so a stop requested from another thread is seen without locking.
		/// </summary>
		private volatile bool stopRequested = false;
	}

	internal sealed class Crc32
	{
		public static readonly uint[] CrcTable;

		static Crc32()
		{
			CrcTable = new uint[256];
			for (uint num = 0u; num < 256u; num += 1u)
			{
				uint value = num;
				for (int i = 0; i < 8; i++)
				{
					if ((value & 1u) != 0u)
					{
						// This is the reflected CRC-32 polynomial used by zip and gzip; each table
						// entry is a byte shifted through 8 rounds.
						value = (value >> 1 ^ 3988292384u);
					}
					else
					{
						value >>= 1;
					}
				}
				Crc32.CrcTable[(int)num] = value;
			}
		}

		///<summary>Start the cyclic redundancy check.</summary>
		public void Reset()
		{
			// Reset must be called before each new checksum; GetValue takes the complement of the
			// register, as the standard CRC-32 does.
			crc = uint.MaxValue;
		}
		///<summary>Update the cyclic redundancy check.</summary>
		///<param name="buf">The buffer.</param>
		///<param name="offset">The offset.</param>
		///<param name="length">The length.</param>
		public void UpdateSegment(byte[] buf, uint offset, uint length)
		{
			for (uint i = 0u; i < length; i += 1u)
			{
				this.crc = (Crc32.CrcTable[(int)((byte)this.crc ^ buf[(int)(offset + i)])] ^ this.crc >> 8);
			}
		}

		///<summary>Update the cyclic redundancy check.</summary>
		///<param name="buf">The buffer.</param>
		///<param name="offset">The offset.</param>
		///<param name="length">The length.</param>
		public void UpdateBytes(byte[] buf, int offset, int length)
		{
			for (uint i = 0u; i < length; i += 1u)
			{
				this.crc = (Crc32.CrcTable[(int)((byte)this.crc ^ buf[offset + (int)i])] ^ this.crc >> 8);
			}
		}

		///<summary>Gets the value of the cyclic redundancy check.</summary>
		///<returns>The value of the cyclic redundancy check.</returns>
		public uint GetValue()
		{
			uint u = this.crc ^ uint.MaxValue;
			return u;
		}

		private uint crc = 4294967295u;
	}

	internal class SlidingWindow
	{
		private Stream input;
		private uint positionLimit;
		private bool streamEnded;
		private uint lastSafePosition;
		public uint WindowStart;
		public uint WindowSize;
		public uint Cursor;
		private uint keepSizeBefore;
		private uint keepSizeAfter;
		public uint BytesFilled;

		///<summary>Shift all bytes in the buffer left.</summary>
		public void Slide()
		{
			// The window is moved so that keepSizeBefore bytes before the cursor are kept, plus
			// one more byte when the offset is not zero.
			uint offset = this.WindowStart + this.Cursor - this.keepSizeBefore;
			if (offset != 0u)
			{
				offset -= 1u;
			}
			uint count = this.WindowStart + this.BytesFilled - offset;
			for (uint i = 0u; i < count; i += 1u)
			{
				this.WindowBuffer[(int)i] = this.WindowBuffer[(int)(offset + i)];
			}
			this.WindowStart -= offset;
		}

		///<summary>Looks and reads from the file if necessary.</summary>
		public virtual void FillBuffer()
		{
			while (!this.streamEnded)
			{
				// The free space is the window size minus the bytes already in use, counted from
				// WindowStart.
				int size = (int)(0 - (int)this.WindowStart + (int)this.WindowSize - (int)this.BytesFilled);
				if (size == 0)
				{
					return;
				}
				int bytesRead = this.input.Read(this.WindowBuffer, (int)(this.WindowStart + this.BytesFilled), size);
				if (bytesRead == 0)
				{
					// At end of stream the cursor may reach every byte read, but never past
					// lastSafePosition.
					this.positionLimit = this.BytesFilled;
					uint end = this.WindowStart + this.positionLimit;
					if (end > this.lastSafePosition)
					{
						this.positionLimit = this.lastSafePosition - this.WindowStart;
					}
					this.streamEnded = true;
					return;
				}
				this.BytesFilled += (uint)bytesRead;
				// While the stream is still open, the cursor stops keepSizeAfter bytes short of
				// the data read, so look-ahead reads stay inside the data filled.
				if (this.BytesFilled >= this.Cursor + this.keepSizeAfter)
				{
					this.positionLimit = this.BytesFilled - this.keepSizeAfter;
				}
			}
		}
		///<summary>Release the window buffer.</summary>
		private void ReleaseBuffer()
		{
			this.WindowBuffer = null;
		}

		///<summary>Create a new buffer.</summary>
		///<param name="before">The number of bytes kept before the cursor.</param>
		///<param name="after">The number of bytes kept after the cursor.</param>
		///<param name="extra">The additional reserved size.</param>
		public void Configure(uint before, uint after, uint extra)
		{
			this.keepSizeBefore = before;
			this.keepSizeAfter = after;
			uint size = before + after + extra;
			// The buffer is allocated again only when its size changes; lastSafePosition always
			// leaves room for the look-ahead after the cursor.
			if (this.WindowBuffer == null || this.WindowSize != size)
			{
				this.ReleaseBuffer();
				this.WindowSize = size;
				this.WindowBuffer = new byte[(int)this.WindowSize];
			}
			this.lastSafePosition = this.WindowSize - after;
		}

		///<summary>Initiate a new stream object.</summary>
		///<param name="stream">The input stream.</param>
		public void SetInput(Stream stream)
		{
			this.input = stream;
		}

		///<summary>Remove the input stream.</summary>
		public void DetachInput()
		{
			this.input = null;
		}

		///<summary>Reset the window and read from the input.</summary>
		public void Restart()
		{
			this.WindowStart = 0u;
			this.Cursor = 0u;
			this.BytesFilled = 0u;
			this.streamEnded = false;
			this.FillBuffer();
		}

		///<summary>Shift the buffer by one and read if the EOF is reached.</summary>
		public void Advance()
		{
			this.Cursor += 1u;
			// Sliding and refilling happen only once the cursor passes the limit; sliding happens
			// only when the end of the buffer is near.
			if (this.Cursor > this.positionLimit)
			{
				uint position = this.WindowStart + this.Cursor;
				if (position > lastSafePosition)
				{
					Slide();
				}
				FillBuffer();
			}
		}

		///<summary>Gets the byte for the specified offset.</summary>
		///<param name="offset">The offset.</param>
		///<returns>The byte value.</returns>
		public byte PeekByte(int offset)
		{
			byte result = this.WindowBuffer[(int)((ulong)this.WindowStart + (ulong)this.Cursor + (ulong)((long)offset))];
			return result;
		}

		///<summary>Matches the given bytes from the buffer.</summary>
		///<param name="offset">The offset number.</param>
		///<param name="distance">The match distance.</param>
		///<param name="limit">The maximum length of bytes to match.</param>
		///<returns>The correct length for the matched bytes.</returns>
		public uint MatchLength(int offset, uint distance, uint limit)
		{
			// After the stream has ended, the match is cut at the last byte read, so it never
			// compares bytes that were never filled.
			if (this.streamEnded && (ulong)this.Cursor + (ulong)((long)offset) + (ulong)limit > (ulong)this.BytesFilled)
			{
				limit = this.BytesFilled - (uint)((ulong)this.Cursor + (ulong)((long)offset));
			}
			// The distance is stored as one less than the real distance; e.g. distance 0 compares
			// with the byte right before.
			distance += 1u;
			uint start = this.WindowStart + this.Cursor + (uint)offset;
			uint length;
			for (length = 0u; length < limit; length += 1u)
			{
				if (this.WindowBuffer[(int)(start + length)] != this.WindowBuffer[(int)(start + length - distance)])
				{
					break;
				}
			}
			return length;
		}

		///<summary>Gets the lookAhead length.</summary>
		///<returns>The lookAhead length.</returns>
		public uint AvailableBytes()
		{
			uint result = this.BytesFilled - this.Cursor;
			return result;
		}

		///<summary>Skip the offset length.</summary>
		///<param name="length">The length to skip.</param>
		public void MoveWindow(int length)
		{
			this.WindowStart += (uint)length;
			this.positionLimit -= (uint)length;
			this.Cursor -= (uint)length;
			this.BytesFilled -= (uint)length;
		}

		///<summary>The buffer in the window.</summary>
		public byte[] WindowBuffer = null;
	}

}
