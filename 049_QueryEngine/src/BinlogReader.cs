/*
 * Reads a binary replication log from disk through one large in-memory buffer and hands back one
 * parsed event for each NextEvent call. Open fills the buffer and must run first. NextEvent then
 * checks the four magic bytes and reads the first header to fix binlogVersion. After that it reads
 * each event header and dispatches on the event type. Every read advances two counters together:
 * position, the index into buffer, and filePosition, the absolute offset in the file. The format
 * description event supplies per-type post-header lengths, and the latest table map event supplies
 * the column types and metadata used to decode rows events.
 */
using System;

namespace QueryEngine
{
	internal class BinlogReader
	{
		/// <summary>
		/// Fills the buffer with the first read and records startPos. A short read marks end of
		/// file, and bufferEnd is set to the index of the last valid byte. For a 100-byte file, 100
		/// is less than the buffer length, so endOfFile becomes true and bufferEnd becomes 99. A
		/// zero-byte read throws instead.
		/// </summary>
		public void Open(string path, int startPos)
		{
			FileSource file = new FileSource(path);
			bool flag = !file.O() || !file.cf();
			if (flag)
			{
				throw new System.Exception("File not found, path: " + path);
			}
			this.reader = new BufferedFileReader(file);
			int num = this.reader.d(this.buffer, 0, this.buffer.Length);
			flag = num < this.buffer.Length;
			if (flag)
			{
				this.endOfFile = true;
			}
			flag = num > 0;
			if (flag)
			{
				this.bufferEnd = num - 1;
			}
			else
			{
				throw new System.Exception("This file is empty, path: " + path);
			}
			this.filePosition = 0;
			this.startPosition = startPos;
		}

		/// <summary>
		/// Runs after every event. It measures the room from position to the end of the array, not
		/// to bufferEnd. Only when fewer than 8192 bytes of that room remain does it move that tail
		/// to the front and read more of the file into the freed space. A short read marks end of
		/// file.
		/// </summary>
		private void RefillBuffer()
		{
			bool flag = this.endOfFile;
			if (!flag)
			{
				int num = this.buffer.Length - this.position;
				flag = num >= 8192;
				if (!flag)
				{
					Clock.Y(this.buffer, this.position, this.buffer, 0, num);
					this.bufferEnd = num - 1;
					this.position = 0;
					int num2 = this.buffer.Length - num;
					int num3 = this.reader.d(this.buffer, num, num2);
					flag = num3 < num2;
					if (flag)
					{
						this.endOfFile = true;
					}
					flag = num3 > 0;
					if (flag)
					{
						this.bufferEnd += num3;
					}
				}
			}
		}

		/// <summary>
		/// When true, rows events come back without their rows. The caller must then call
		/// ReadRowsBody or SkipEventTail before the next NextEvent. Otherwise the next header would
		/// be read from inside the row data.
		/// </summary>
		public void SetReadRowEvents(bool value)
		{
			this.deferRowsBody = value;
		}

		/// <summary>
		/// Returns nextPosition as read from the current event header. That field is only read when
		/// binlogVersion is above 1.
		/// </summary>
		public int GetEventEnd()
		{
			int result = this.nextPosition;
			return result;
		}

		public TableMapEvent GetTableMap()
		{
			TableMapEvent result = this.tableMap;
			return result;
		}

		public void Close()
		{
			bool flag = this.reader != null;
			if (flag)
			{
				this.reader.NK();
			}
		}

		/// <summary>
		/// Moves the unread bytes, from position through bufferEnd, to the front and reads from the
		/// file into the rest. With position 8388000 and bufferEnd 8388607, the 608 unread bytes
		/// move to indexes 0 to 607, and up to 8388000 new bytes are read starting at index 608.
		/// </summary>
		private void FillBuffer()
		{
			int num = this.bufferEnd - this.position + 1;
			Clock.Y(this.buffer, this.position, this.buffer, 0, num);
			this.bufferEnd = num - 1;
			this.position = 0;
			int num2 = this.buffer.Length - num;
			int num3 = this.reader.d(this.buffer, num, num2);
			if (num3 < num2)
			{
				this.endOfFile = true;
			}
			if (num3 > 0)
			{
				this.bufferEnd += num3;
			}
		}

		private void EnsureAvailable(int count)
		{
			// bufferEnd is inclusive, hence the +1. Example: position 10 and bufferEnd 13 leave 4
			// bytes. When too few are left, the buffer is refilled from the file once.
			int num = this.bufferEnd - this.position + 1;
			bool flag = num >= count;
			// A refill is tried only when more file data may exist and position is above 0. At
			// position 0 no space can be freed, so a request larger than the whole buffer always
			// ends in the exception.
			if (!flag && !this.endOfFile && this.position > 0)
			{
				this.FillBuffer();
				num = this.bufferEnd - this.position + 1;
				flag = num >= count;
			}
			if (!flag)
			{
				throw new SinkException(null, "Insufficient incoming buffer to read.");
			}
		}

		/// <summary>
		/// Rejects negative lengths before the availability check. A negative length can come from
		/// subtracting header sizes from a small event size.
		/// </summary>
		private void EnsureCount(int count)
		{
			if (count < 0)
			{
				throw new SinkException(null, "Invalid length in incoming buffer.");
			}
			this.EnsureAvailable(count);
		}

		private void SkipByte()
		{
			this.Skip(1);
		}

		/// <summary>
		/// The finally block advances both counters even if the getter throws, so a failed read
		/// still consumes its four bytes.
		/// </summary>
		private int ReadInt32()
		{
			this.EnsureAvailable(4);
			int result;
			try
			{
				result = BinaryReaderBase.GetInt32(this.buffer, this.position);
			}
			finally
			{
				this.position += 4;
				this.filePosition += 4;
			}
			return result;
		}

		private int ReadByte()
		{
			this.EnsureAvailable(1);
			int result;
			try
			{
				result = BinaryReaderBase.GetByte(this.buffer, this.position);
			}
			finally
			{
				this.position++;
				this.filePosition++;
			}
			return result;
		}

		private int ReadInt16()
		{
			this.EnsureAvailable(2);
			int result;
			try
			{
				result = BinaryReaderBase.GetInt16(this.buffer, this.position);
			}
			finally
			{
				this.position += 2;
				this.filePosition += 2;
			}
			return result;
		}

		/// <summary>
		/// Assembles the three bytes least significant first. Bytes 01 02 03 give 0x030201, which
		/// is 197121.
		/// </summary>
		private int ReadInt24()
		{
			this.EnsureAvailable(3);
			int result;
			try
			{
				result = ((int)this.buffer[this.position + 2] << 16 | (int)this.buffer[this.position + 1] << 8 | (int)this.buffer[this.position]);
			}
			finally
			{
				this.position += 3;
				this.filePosition += 3;
			}
			return result;
		}

		private long ReadInt64()
		{
			this.EnsureAvailable(8);
			long result;
			try
			{
				result = BinaryReaderBase.GetInt64(this.buffer, this.position);
			}
			finally
			{
				// Advance is called without its check because EnsureAvailable has already
				// guaranteed the 8 bytes.
				this.Advance(8, false);
			}
			return result;
		}

		/// <summary>
		/// Each full group of nine digits takes 4 bytes, and the leftover digits take 1 to 4 bytes
		/// as the switch shows. For 14 digits this gives 14 / 9 = 1 group, so 4 bytes, plus 5
		/// leftover digits, so 3 bytes, for 7 bytes in all. Zero digits give 0.
		/// </summary>
		private int GetDecimalBytes(int digits)
		{
			int num = digits / 9 * 4;
			int num2 = 0;
			switch (digits % 9)
			{
				case 1:
				case 2:
					num2 = 1;
					break;
				case 3:
				case 4:
					num2 = 2;
					break;
				case 5:
				case 6:
					num2 = 3;
					break;
				case 7:
				case 8:
					num2 = 4;
					break;
			}
			return num + num2;
		}

		/// <summary>
		/// When pad is set, the text from StringUtil.cd is left-padded with zeros to width. A zero
		/// value without pad writes nothing and returns false, which is how leading zero groups of
		/// an integer part are dropped.
		/// </summary>
		private bool AppendDigits(TextBuilder builder, int width, int value, bool pad)
		{
			bool flag = value != 0 || pad;
			bool result;
			if (flag)
			{
				string text = StringUtil.cd(value);
				flag = !pad;
				if (!flag)
				{
					int length = text.Length;
					flag = width > length;
					if (flag)
					{
						int num = 0;
						while (num < width - length)
						{
							builder.NV("0");
							num++;
						}
					}
				}
				builder.NV(text);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Decodes one half of a packed decimal into digits. In the integer part the partial group
		/// comes first and the full 9-digit groups follow. In the fraction the full groups come
		/// first and the partial group comes last. The return value is the change in builder.k()
		/// across the appends.
		/// </summary>
		private int AppendDecimalPart(TextBuilder builder, byte[] data, int digits, bool integerPart)
		{
			int start = builder.k();
			bool flag = data == null || data.Length == 0;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				int num = digits / 9;
				int num2 = digits % 9;
				int num3 = 0;
				int num4 = 0;
				flag = integerPart;
				if (!flag)
				{
					// Fraction groups are always padded to nine digits, so a group value of 5
					// appears as 000000005 after the point.
					for (int i = 0; i < num; i++)
					{
						int value = BinaryReaderBase.GetInt32BigEndian(data, i * 4);
						this.AppendDigits(builder, 9, value, true);
						num4 += 4;
					}
				}
				flag = num2 > 0;
				if (flag)
				{
					int num5 = 0;
					switch (num2)
					{
						case 1:
						case 2:
							num3 = 1;
							num5 = BinaryReaderBase.GetByte(data, num4);
							break;
						case 3:
						case 4:
							num3 = 2;
							num5 = BinaryReaderBase.GetUInt16BigEndian(data, num4);
							break;
						case 5:
						case 6:
							num3 = 3;
							num5 = BinaryReaderBase.GetInt24BigEndian(data, num4);
							break;
						case 7:
						case 8:
							num3 = 4;
							num5 = BinaryReaderBase.GetInt32BigEndian(data, num4);
							break;
					}
					// The partial group is padded only in the fraction. A 3-digit fraction group
					// holding 7 writes 007, while in the integer part it writes 7, or nothing if
					// it is 0.
					this.AppendDigits(builder, num2, num5, !integerPart);
				}
				flag = integerPart;
				if (flag)
				{
					// flag2 becomes true once any digit has been written. From then on every full
					// group is padded to nine digits. With 12 integer digits, a 2-byte leading
					// group of 5 followed by a group of 123456789 gives 5123456789.
					bool flag2 = builder.k() > start;
					for (int i = 0; i < num; i++)
					{
						int value2 = BinaryReaderBase.GetInt32BigEndian(data, num3 + i * 4);
						flag2 = this.AppendDigits(builder, 9, value2, flag2);
					}
				}
				result = builder.k() - start;
			}
			return result;
		}

		/// <summary>
		/// Reads a fixed-width packed decimal whose integer and fraction byte counts come from
		/// GetDecimalBytes. The bytes are turned into decimal text and parsed with the invariant
		/// culture. The finally block skips the whole field even when parsing fails.
		/// </summary>
		private decimal ReadDecimal(int precision, int scale)
		{
			int num = this.GetDecimalBytes(precision - scale);
			int num2 = this.GetDecimalBytes(scale);
			this.EnsureAvailable(num + num2);
			decimal result;
			try
			{
				bool flag = false;
				byte[] array = new byte[num];
				Clock.Y(this.buffer, this.position, array, 0, num);
				byte[] array2 = new byte[num2];
				Clock.Y(this.buffer, this.position + num, array2, 0, num2);
				byte[] array3 = (num > 0 ? array : array2);
				// The top bit of the first byte carries the sign, and a clear bit means negative.
				// In that case every byte of both parts is inverted before the sign bit is masked
				// off below.
				bool flag2 = (array3[0] & 128) == 0;
				if (flag2)
				{
					flag = true;
					for (int i = 0; i < array.Length; i++)
					{
						array[i] = (byte)~array[i];
					}
					for (int i = 0; i < array2.Length; i++)
					{
						array2[i] = (byte)~array2[i];
					}
				}
				array3[0] &= 127;
				TextBuilder builder = new TextBuilder(flag ? "-" : "");
				int size = this.AppendDecimalPart(builder, array, precision - scale, true);
				flag2 = size == 0;
				if (flag2)
				{
					builder.NV("0");
				}
				else
				{
					// Integer text longer than 29 characters cannot fit in System.Decimal. Exactly
					// 29 characters are compared as text against decimal.MaxValue, and
					// Substring(1) first drops a leading minus sign.
					flag2 = size > 28;
					if (flag2)
					{
						bool flag3 = false;
						flag2 = size == 29;
						if (flag2)
						{
							string text = flag ? builder.ToString().Substring(1) : builder.ToString();
							flag2 = (text.CompareTo("79228162514264337593543950335") > 0);
							if (flag2)
							{
								flag3 = true;
							}
						}
						else
						{
							flag3 = true;
						}
						flag2 = flag3;
						if (flag2)
						{
							throw new System.Exception("The Decimal value is out of range, value: " + builder.ToString());
						}
					}
				}
				flag2 = (scale > 0);
				if (flag2)
				{
					builder.NV(".");
					this.AppendDecimalPart(builder, array2, scale, false);
				}
				result = System.Convert.ToDecimal(builder.ToString(), System.Globalization.CultureInfo.InvariantCulture);
			}
			finally
			{
				this.Advance(num + num2, false);
			}
			return result;
		}

		private string ReadString(int length)
		{
			this.EnsureCount(length);
			string result;
			try
			{
				result = StringUtil.Dm(this.buffer, this.position, length, "utf-8");
			}
			finally
			{
				this.position += length;
				this.filePosition += length;
			}
			return result;
		}

		private string ReadLengthEncodedString()
		{
			long num = this.ReadPackedLength(true);
			string result = this.ReadString((int)num);
			return result;
		}

		private long ReadLengthEncodedInt()
		{
			long result = this.ReadPackedLength(false);
			return result;
		}

		/// <summary>
		/// A first byte below 251 is the value itself. 252, 253 and 254 announce a 2-, 3- or 8-byte
		/// value, and 251 or 255 throw. For example, FD 01 00 01 reads 0x010001, which is 65537.
		/// With skipZeros, zero bytes after a one-byte length are stepped over before the caller
		/// reads the data.
		/// </summary>
		private long ReadPackedLength(bool skipZeros)
		{
			int num = this.ReadByte();
			long result;
			bool flag = num < 251;
			if (flag)
			{
				flag = !skipZeros;
				if (!flag)
				{
					while (this.buffer[this.position] == 0)
					{
						this.Skip(1);
					}
				}
				result = (long)num;
			}
			else
			{
				flag = (num == 252);
				if (flag)
				{
					result = (long)this.ReadInt16();
				}
				else
				{
					flag = (num == 253);
					if (flag)
					{
						result = (long)this.ReadInt24();
					}
					else
					{
						flag = (num == 254);
						if (flag)
						{
							result = this.ReadInt64();
						}
						else
						{
							throw new System.Exception("Invalid length-encoded integer");
						}
					}
				}
			}
			return result;
		}

		private string ReadShortString()
		{
			int length = this.ReadByte();
			string result = this.ReadString(length);
			return result;
		}

		/// <summary>
		/// A zero count returns an empty array without touching the buffer checks.
		/// </summary>
		private byte[] ReadBytes(int count)
		{
			bool flag = count == 0;
			byte[] result;
			if (flag)
			{
				result = new byte[0];
			}
			else
			{
				this.EnsureCount(count);
				try
				{
					byte[] array = new byte[count];
					Clock.Y(this.buffer, this.position, array, 0, count);
					result = array;
				}
				finally
				{
					this.position += count;
					this.filePosition += count;
				}
			}
			return result;
		}

		private void Skip(int count)
		{
			this.Advance(count, true);
		}

		/// <summary>
		/// Pass check as false only when the caller has already called EnsureAvailable for the same
		/// count.
		/// </summary>
		private void Advance(int count, bool check)
		{
			bool flag = check;
			if (flag)
			{
				this.EnsureAvailable(count);
			}
			this.position += count;
			this.filePosition += count;
		}

		/// <summary>
		/// State 0 moves to 1, and 1 checks the magic bytes and moves to 2. State 2 reads the first
		/// header and fixes the version, state 3 reads any later header, and state 4 parses the
		/// body. After the body the state is 3 for another event or -1 to stop. The recursion
		/// passes only through header states, so one call returns at most one event, and null once
		/// the state is -1.
		/// </summary>
		public BinlogEvent NextEvent()
		{
			BinlogEvent result3;
			switch (this.state)
			{
				case 0:
					this.state = 1;
					result3 = this.NextEvent();
					break;
				case 1:
					{
						byte[] magic = this.ReadBytes(4);
						for (int num3 = 0; num3 < BinlogReader.BinlogMagic.Length; num3++)
						{
							bool flag = magic[num3] != BinlogReader.BinlogMagic[num3];
							if (flag)
							{
								throw new System.Exception("This is not a Binlog file.");
							}
						}
						this.state = 2;
						result3 = this.NextEvent();
						break;
					}
				case 2:
					{
						// The base header is 13 bytes: timestamp 4, type 1, server id 4 and size
						// 4. Versions above 1 add a 4-byte next position and 2-byte flags, for 19
						// bytes.
						this.eventTimestamp = this.ReadInt32();
						this.eventType = this.ReadByte();
						this.serverId = this.ReadInt32();
						this.eventSize = this.ReadInt32();
						bool flag = this.eventType == 1;
						// A first event of type 1 is told apart by its size: 69 means version 1
						// and 75 means version 3. A first event of type 15 means version 4, and
						// any other type throws.
						if (flag)
						{
							if (this.eventSize == 69)
							{
								this.binlogVersion = 1;
							}
							else if (this.eventSize == 75)
							{
								this.binlogVersion = 3;
							}
							else
							{
								throw new System.Exception("Invalid event size " + this.eventSize);
							}
						}
						else if (this.eventType == 15)
						{
							this.binlogVersion = 4;
						}
						else
						{
							throw new System.Exception("Unexpected first event " + this.eventType);
						}
						flag = this.binlogVersion > 1;
						if (flag)
						{
							this.nextPosition = this.ReadInt32();
							this.eventFlags = this.ReadInt16();
						}
						this.state = 4;
						result3 = this.NextEvent();
						break;
					}
				case 3:
					{
						this.eventTimestamp = this.ReadInt32();
						this.eventType = this.ReadByte();
						this.serverId = this.ReadInt32();
						this.eventSize = this.ReadInt32();
						bool flag = this.binlogVersion > 1;
						if (flag)
						{
							this.nextPosition = this.ReadInt32();
							this.eventFlags = this.ReadInt16();
						}
						this.state = 4;
						result3 = this.NextEvent();
						break;
					}
				case 4:
					{
						BinlogEvent q;
						if (this.eventType == 1)
						{
							q = this.ReadStartEvent();
						}
						else if (this.eventType == 2)
						{
							q = this.ReadQueryEvent();
						}
						else if (this.eventType == 3)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 4)
						{
							q = this.ReadRotateEvent();
						}
						else if (this.eventType == 5)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 6)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 7)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 8)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 9)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 10)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 11)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 12)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 13)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 14)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 15)
						{
							q = this.ReadFormatDescriptionEvent();
							this.formatDescription = (q as FormatDescriptionEvent);
							// A start position past the 4 magic bytes is reached by skipping the
							// bytes before it, so the buffer and the file offset stay together.
							bool flag3 = this.startPosition > 4;
							if (flag3)
							{
								while (this.filePosition < this.startPosition)
								{
									this.Skip(Math.Min(this.startPosition - this.filePosition, this.buffer.Length));
								}
							}
						}
						else if (this.eventType == 16)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 17)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 18)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 19)
						{
							q = this.ReadTableMapEvent();
							this.tableMap = (q as TableMapEvent);
						}
						else if (this.eventType == 20)
						{
							q = this.ReadRowsEvent();
						}
						else if (this.eventType == 21)
						{
							q = this.ReadRowsEvent();
						}
						else if (this.eventType == 22)
						{
							q = this.ReadRowsEvent();
						}
						else if (this.eventType == 23)
						{
							q = this.ReadRowsEvent();
						}
						else if (this.eventType == 24)
						{
							q = this.ReadRowsEvent();
						}
						else if (this.eventType == 25)
						{
							q = this.ReadRowsEvent();
						}
						else if (this.eventType == 26)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 27)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 28)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 29)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 30)
						{
							q = this.ReadRowsEvent();
						}
						else if (this.eventType == 31)
						{
							q = this.ReadRowsEvent();
						}
						else if (this.eventType == 32)
						{
							q = this.ReadRowsEvent();
						}
						else if (this.eventType == 33)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 34)
						{
							q = this.SkipEvent();
						}
						else if (this.eventType == 35)
						{
							q = this.SkipEvent();
						}
						else
						{
							throw new System.Exception("Unknown event type " + this.eventType);
						}
						q.NextPosition = this.serverId;
						q.Timestamp = this.eventTimestamp;
						// The refill runs before the end test so that data beyond the buffered
						// part of a large file is loaded first. Reading stops after a type 4
						// event, or when no buffered bytes remain after the refill.
						this.RefillBuffer();
						bool flag2 = (this.eventType == 4 || this.position > this.bufferEnd);
						if (flag2)
						{
							this.state = -1;
						}
						else
						{
							this.state = 3;
						}
						result3 = q;
						break;
					}
				default:
					result3 = null;
					break;
			}
			return result3;
		}

		/// <summary>
		/// The name length is whatever is left of the event after the header, the 8-byte position
		/// and the 4 trailing bytes. For version 4 with eventSize 50, this gives 50 - 19 - 8 - 4 =
		/// 19 bytes of name.
		/// </summary>
		private BinlogEvent ReadRotateEvent()
		{
			RotateEvent rotateEvent = new RotateEvent();
			bool flag = this.binlogVersion > 1;
			if (flag)
			{
				rotateEvent.Position = this.ReadInt64();
			}
			rotateEvent.NextFileName = this.ReadString(this.eventSize - (this.binlogVersion > 1 ? 19 : 16) - (this.binlogVersion > 1 ? 8 : 0) - 4);
			rotateEvent.Flags = this.ReadInt32();
			return rotateEvent;
		}

		/// <summary>
		/// Jumps to the header's next position, so version 1, whose headers have no such field,
		/// cannot skip and throws.
		/// </summary>
		private BinlogEvent SkipEvent()
		{
			bool flag = this.binlogVersion <= 1;
			if (flag)
			{
				throw new System.Exception("This binlog version does not support skipping event " + this.eventType);
			}
			BinlogEvent result = new BinlogEvent(this.eventType);
			this.Skip(this.nextPosition - this.filePosition);
			return result;
		}

		/// <summary>
		/// Reads a 2-byte version, a 50-byte server version and a 4-byte timestamp, then replaces
		/// binlogVersion with the version from the event.
		/// </summary>
		private BinlogEvent ReadStartEvent()
		{
			StartEvent startEvent = new StartEvent();
			startEvent.BinlogVersion = this.ReadInt16();
			startEvent.ServerVersion = this.ReadString(50);
			startEvent.CreateTimestamp = this.ReadInt32();
			this.binlogVersion = startEvent.BinlogVersion;
			return startEvent;
		}

		/// <summary>
		/// Sets isMysql56Plus by comparing up to three dot-separated parts of the server version,
		/// each taken through StringUtil.Qj. Parts 5, 6, 4 give true, 5, 6, 3 give false, and 5, 7
		/// decide true at the second part. A version such as 5.6 with no third part, or one with no
		/// dot after the first character, leaves the flag as it was, which is true at the start.
		/// </summary>
		private BinlogEvent ReadFormatDescriptionEvent()
		{
			FormatDescriptionEvent formatEvent = new FormatDescriptionEvent();
			formatEvent.BinlogVersion = this.ReadInt16();
			formatEvent.ServerVersion = this.ReadString(50);
			bool flag = formatEvent.ServerVersion.IndexOf('.') > 0;
			if (flag)
			{
				string[] array = formatEvent.ServerVersion.Split(new char[]
				{
					'.'
				});
				for (int i = 0; i < array.Length; i++)
				{
					int num = StringUtil.Qj(array[i], 0);
					flag = (i == 0);
					if (flag)
					{
						flag = (num > 5);
						if (flag)
						{
							this.isMysql56Plus = true;
							break;
						}
						flag = (num < 5);
						if (flag)
						{
							this.isMysql56Plus = false;
							break;
						}
					}
					else
					{
						flag = (i == 1);
						if (flag)
						{
							flag = (num > 6);
							if (flag)
							{
								this.isMysql56Plus = true;
								break;
							}
							flag = (num < 6);
							if (flag)
							{
								this.isMysql56Plus = false;
								break;
							}
						}
						else
						{
							flag = (i == 2);
							if (flag)
							{
								flag = (num < 4);
								if (flag)
								{
									this.isMysql56Plus = false;
									break;
								}
								this.isMysql56Plus = true;
							}
						}
					}
				}
			}
			formatEvent.CreateTimestamp = this.ReadInt32();
			formatEvent.HeaderLength = this.ReadByte();
			// What follows the fixed fields is one post-header length per event type, read back by
			// GetPostHeaderLength. With eventSize 100 and HeaderLength 19, that is 100 - 19 - 57 =
			// 24 bytes.
			formatEvent.EventTypeLengths = this.ReadBytes(this.eventSize - formatEvent.HeaderLength - 2 - 50 - 4 - 1);
			return formatEvent;
		}

		/// <summary>
		/// Reads the 1-byte schema length before the 2-byte error code. For version 4 and above it
		/// also reads the status block length and skips that block. The query takes everything left
		/// in the event except the last 4 bytes, so 30 remaining bytes give a 26-byte query.
		/// </summary>
		private BinlogEvent ReadQueryEvent()
		{
			QueryEvent queryEvent = new QueryEvent();
			queryEvent.SlaveProxyId = this.ReadInt32();
			queryEvent.ExecutionTime = this.ReadInt32();
			int num = this.ReadByte();
			queryEvent.ErrorCode = this.ReadInt16();
			int num2 = 0;
			bool flag = this.binlogVersion >= 4;
			if (flag)
			{
				num2 = this.ReadInt16();
			}
			this.Skip(num2);
			queryEvent.SchemaName = this.ReadString(num);
			this.SkipByte();
			queryEvent.Query = this.ReadString(this.RemainingInEvent() - 4);
			this.SkipToEventEnd();
			return queryEvent;
		}

		/// <summary>
		/// A post-header length of 6 means a 4-byte id. Any other value gives a 6-byte id,
		/// including -1 when no format description has been seen.
		/// </summary>
		private byte[] ReadTableId()
		{
			int num = this.GetPostHeaderLength(this.eventType);
			return (num == 6) ? this.ReadBytes(4) : this.ReadBytes(6);
		}

		/// <summary>
		/// The remembered table map is what later rows events decode against, so it must appear
		/// before them in the log.
		/// </summary>
		private BinlogEvent ReadTableMapEvent()
		{
			TableMapEvent tableMapEvent = new TableMapEvent();
			tableMapEvent.RawPayload = this.ReadTableId();
			tableMapEvent.TableId = this.ReadInt16();
			tableMapEvent.DatabaseName = this.ReadShortString();
			this.SkipByte();
			tableMapEvent.TableName = this.ReadShortString();
			this.SkipByte();
			// EnsureCount rejects a negative or oversized column count before the array is
			// allocated. Each column type then takes one byte.
			int num = (int)this.ReadLengthEncodedInt();
			this.EnsureCount(num);
			tableMapEvent.ColumnTypes = new int[num];
			for (int i = 0; i < tableMapEvent.ColumnTypes.Length; i++)
			{
				tableMapEvent.ColumnTypes[i] = this.ReadByte();
			}
			int num2 = (int)this.ReadLengthEncodedInt();
			this.EnsureCount(num2);
			tableMapEvent.ColumnMetadata = new int[num2];
			for (int i = 0; i < num2; i++)
			{
				tableMapEvent.ColumnMetadata[i] = this.ReadByte();
			}
			// The bitmap has one bit per column, rounded up to whole bytes: 10 columns need (10 +
			// 7) / 8 = 2 bytes.
			int num3 = (num + 7) / 8;
			tableMapEvent.NullBitmap = this.ReadBytes(num3);
			this.SkipToEventEnd();
			return tableMapEvent;
		}

		/// <summary>
		/// The event is kept in currentRows so that ReadRowsBody can fill it now or on a later
		/// call, as deferRowsBody decides.
		/// </summary>
		private BinlogEvent ReadRowsEvent()
		{
			this.currentRows = new RowsEvent(this.eventType);
			bool flag = !this.deferRowsBody;
			if (flag)
			{
				this.ReadRowsBody();
			}
			return this.currentRows;
		}

		/// <summary>
		/// Must run right after NextEvent has returned a rows event, while the reader still sits at
		/// that event's body. It decodes every row against the current table map and then skips to
		/// the event end.
		/// </summary>
		public void ReadRowsBody()
		{
			RowsEvent rowsEvent = this.currentRows;
			rowsEvent.Rows = new TypedList<object[]>();
			rowsEvent.UpdatedRows = new TypedList<object[]>();
			rowsEvent.ColumnBitmap = this.ReadTableId();
			rowsEvent.ColumnCount = this.ReadInt16();
			// Types 30, 31 and 32 carry an extra block whose 2-byte length counts itself, so only
			// num - 2 bytes follow.
			bool flag = this.eventType == 31 || this.eventType == 30 || this.eventType == 32;
			if (flag)
			{
				int num = this.ReadInt16();
				rowsEvent.NullBitmapData = this.ReadBytes(num - 2);
			}
			int num2 = (int)this.ReadLengthEncodedInt();
			byte[] array = this.ReadBytes((num2 + 7) / 8);
			byte[] array2 = null;
			// Types 24 and 31 carry a second column bitmap here, and each of their rows is
			// followed by a second image stored in UpdatedRows.
			flag = (this.eventType == 24 || this.eventType == 31);
			if (flag)
			{
				array2 = this.ReadBytes((num2 + 7) / 8);
			}
			TableMapEvent map = this.tableMap;
			// Rows are decoded with the types of the latest table map, so more columns than it
			// describes cannot be decoded.
			if (map == null || num2 < 0 || num2 > map.ColumnTypes.Length)
			{
				throw new System.Exception("Column count does not match the table map: " + num2);
			}
			// The loop reads at least one row and continues while more than 4 bytes remain in the
			// event. The last 4 bytes are left for SkipToEventEnd.
			do
			{
				byte[] array3 = this.ReadBytes((num2 + 7) / 8);
				object[] array4 = new object[num2];
				int num3 = 0;
				for (int i = 0; i < num2; i++)
				{
					int num4 = this.GetMetadataLength(map.ColumnTypes[i]);
					// A set bit marks a null column, which stays null in the row. The metadata
					// offset still moves on so that later columns stay aligned.
					bool flag2 = BinlogReader.IsBitSet(array3, i);
					if (flag2)
					{
						num3 += num4;
					}
					else
					{
						array4[i] = this.ReadColumnValue(map.ColumnTypes[i], map.ColumnMetadata, num3);
						num3 += num4;
					}
				}
				rowsEvent.Rows.Add(array4);
				flag = (this.eventType == 24 || this.eventType == 31);
				if (flag)
				{
					byte[] array5 = this.ReadBytes((num2 + 7) / 8);
					object[] array6 = new object[num2];
					num3 = 0;
					for (int i = 0; i < num2; i++)
					{
						int num5 = this.GetMetadataLength(map.ColumnTypes[i]);
						bool flag2 = BinlogReader.IsBitSet(array5, i);
						if (flag2)
						{
							num3 += num5;
						}
						else
						{
							array6[i] = this.ReadColumnValue(map.ColumnTypes[i], map.ColumnMetadata, num3);
							num3 += num5;
						}
					}
					rowsEvent.UpdatedRows.Add(array6);
				}
			}
			while (this.RemainingInEvent() > 4);
			this.SkipToEventEnd();
		}

		public void SkipEventTail()
		{
			this.SkipToEventEnd();
		}

		private double ReadDouble()
		{
			this.EnsureAvailable(8);
			double result;
			try
			{
				result = BinaryReaderBase.GetDouble(this.buffer, this.position);
			}
			finally
			{
				this.Skip(8);
			}
			return result;
		}

		private float ReadSingle()
		{
			this.EnsureAvailable(4);
			float result;
			try
			{
				result = BinaryReaderBase.GetSingle(this.buffer, this.position);
			}
			finally
			{
				this.Skip(4);
			}
			return result;
		}

		/// <summary>
		/// Gives how many table-map metadata bytes each column type uses, which is how ReadRowsBody
		/// walks ColumnMetadata. For columns of types 246, 15 and 3, the offsets are 0, 2 and 4.
		/// Types not listed use none.
		/// </summary>
		private int GetMetadataLength(int type)
		{
			int result;
			switch (type)
			{
				case 0:
					result = 2;
					break;
				case 4:
				case 5:
					result = 1;
					break;
				case 15:
				case 253:
				case 254:
					result = 2;
					break;
				case 252:
				case 255:
					result = 1;
					break;
				case 16:
					result = 2;
					break;
				case 246:
					result = 2;
					break;
				case 247:
				case 248:
					result = 2;
					break;
				case 17:
				case 18:
				case 19:
					result = 1;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}

		private object ReadColumnValue(int type, int[] metadata, int offset)
		{
			object result;
			switch (type)
			{
				case 15:
				case 247:
				case 248:
				case 253:
				case 254:
				case 255:
					{
						// A first metadata byte of 247 or 248 makes the value a single byte. Any
						// other value reads a length-prefixed string.
						bool flag6 = metadata[offset] != 247 && metadata[offset] != 248;
						if (flag6)
						{
							result = this.ReadLengthEncodedString();
						}
						else
						{
							result = this.ReadByte();
						}
						break;
					}
				case 249:
				case 250:
				case 251:
				case 252:
					{
						long length = this.ReadPackedLength(true);
						result = this.ReadBytes((int)length);
						break;
					}
				case 16:
					{
						// The byte count is 1 if the first metadata byte is nonzero, plus the
						// second byte. Metadata 3, 1 gives 2 raw bytes, and a total of 1 or less
						// reads one byte as an int.
						int num13 = ((metadata[offset] > 0) ? 1 : 0) + metadata[offset + 1];
						bool flag3 = num13 > 1;
						if (flag3)
						{
							result = this.ReadBytes(num13);
						}
						else
						{
							result = this.ReadByte();
						}
						break;
					}
				case 0:
				case 246:
					result = this.ReadDecimal(metadata[offset], metadata[offset + 1]);
					break;
				case 1:
					result = this.ReadByte();
					break;
				case 2:
					result = this.ReadInt16();
					break;
				case 9:
					result = this.ReadInt24();
					break;
				case 3:
					result = this.ReadInt32();
					break;
				case 8:
					result = this.ReadInt64();
					break;
				case 5:
					result = this.ReadDouble();
					break;
				case 4:
					result = this.ReadSingle();
					break;
				case 13:
					// A stored byte of 124 gives 2024.
					result = this.ReadByte() + 1900;
					break;
				case 10:
					{
						byte[] dateBytes = this.ReadBytes(3);
						// The three bytes hold day + month * 32 + year * 512, least significant
						// byte first. Bytes 6F D0 0F decode as day 15, month 3 and year 2024.
						int dateYear = ((int)(dateBytes[2] & 255) << 7) + ((int)(dateBytes[1] & 254) >> 1);
						int dateMonth = ((int)(dateBytes[1] & 1) << 3) + ((int)(dateBytes[0] & 224) >> 5);
						int dateDay = (int)dateBytes[0] & 31;
						result = new DateTimeParts(dateYear, dateMonth, dateDay, 0, 0, 0, 0);
						break;
					}
				case 7:
				case 12:
					{
						int year = 0;
						int month = 0;
						int day = 0;
						int hour = 0;
						int minute = 0;
						int second = 0;
						int millisecond3 = 0;
						// TIMESTAMP is a 4-byte epoch second count, DATETIME an 8-byte
						// YYYYMMDDhhmmss value. Zero means the zero date.
						if (type == 7)
						{
							result = new UnixTimestamp(this.ReadInt32(), 0);
							break;
						}
						long packedValue = this.ReadInt64();
						bool flag5 = packedValue == 0;
						if (flag5)
						{
							result = DateTimeParts.Zero;
						}
						else
						{
							// 20240315123045 splits into 20240315 and 123045, which give
							// 2024-03-15 12:30:45.
							long datePart = packedValue / 1000000;
							long timePart = packedValue % 1000000;
							year = (int)(datePart / 10000);
							month = (int)((datePart % 10000) / 100);
							day = (int)(datePart % 100);
							hour = (int)(timePart / 10000);
							minute = (int)((timePart % 10000) / 100);
							second = (int)(timePart % 100);
							result = new DateTimeParts(year, month, day, hour, minute, second, millisecond3);
						}
						break;
					}
				case 18:
					{
						bool flag = this.isMysql56Plus;
						if (flag)
						{
							// Five big-endian bytes hold a sign bit, 17 bits of year * 13 + month,
							// then 5 bits each of day and hour and 6 bits each of minute and
							// second. A year-month field of 26315 is 2024 * 13 + 3, so year 2024
							// and month 3.
							byte[] array = this.ReadBytes(5);
							bool isNegativeYear = ((((int)array[0] & 128) >> 7) == 0);
							int num2 = (((int)array[0] & 127) << 10) + (((int)array[1] & 255) << 2) + (((int)array[2] & 192) >> 6);
							int newYear = num2 / 13;
							int newMonth = num2 % 13;
							int newDay = (((int)array[2] & 62) >> 1);
							int num3 = (((int)array[2] & 1) << 4) + (((int)array[3] & 240) >> 4);
							int newMinute = (((int)array[3] & 15) << 2) + (((int)array[4] & 192) >> 6);
							int newSecond = (int)array[4] & 63;
							int millisecond = this.ReadFractionalSeconds(metadata[offset]);
							result = new DateTimeParts(newYear, newMonth, newDay, num3, newMinute, newSecond, millisecond);
						}
						else
						{
							// The older layout has two 4-byte little-endian numbers, YYYYMMDD and
							// hhmmss. 20240315 gives day 15, month 3 and year 2024.
							int num4 = this.ReadByte() + (this.ReadByte() << 8) + (this.ReadByte() << 16) + (this.ReadByte() << 24);
							int newDay = num4 % 100;
							int newMonth = num4 % 10000 / 100;
							int newYear = num4 / 10000;
							int num5 = this.ReadByte() + (this.ReadByte() << 8) + (this.ReadByte() << 16) + (this.ReadByte() << 24);
							int newSecond = num5 % 100;
							int newMinute = num5 % 10000 / 100;
							int num3 = num5 / 10000;
							result = new DateTimeParts(newYear, newMonth, newDay, num3, newMinute, newSecond, 0);
						}
						break;
					}
				case 17:
					{
						byte[] array2 = this.ReadBytes(4);
						bool flag = this.isMysql56Plus;
						// The 4 bytes are read as big-endian seconds. When isMysql56Plus is false
						// they are reversed first, so the value is effectively read little-endian.
						if (!flag)
						{
							byte b = array2[0];
							array2[0] = array2[3];
							array2[3] = b;
							b = array2[1];
							array2[1] = array2[2];
							array2[2] = b;
						}
						int num6 = (((int)array2[0] & 255) << 24) + (((int)array2[1] & 255) << 16) + (((int)array2[2] & 255) << 8) + ((int)array2[3] & 255);
						int millisecond2 = this.ReadFractionalSeconds(metadata[offset]);
						result = new UnixTimestamp(num6, millisecond2);
						break;
					}
				case 11:
					{
						int num14 = 0;
						bool isPositiveTime = true;
						int num15 = 0;
						int num16 = 0;
						int num17 = 0;
						int num18 = 0;
						// The first byte gives the payload length: 0 means the zero time, 8 or 12
						// are accepted, and anything else throws. A length of 12 adds a 4-byte
						// fraction after days, sign, hour, minute and second.
						int num19 = this.ReadByte();
						bool flag4 = num19 == 0;
						if (flag4)
						{
							result = TimeValue2.Zero;
						}
						else
						{
							flag4 = (num19 != 8 && num19 != 12);
							if (flag4)
							{
								throw new System.Exception("Invalid binary length for type " + type);
							}
							num14 = this.ReadInt32();
							isPositiveTime = ((this.ReadByte() != 0) ? false : true);
							num15 = this.ReadByte();
							num16 = this.ReadByte();
							num17 = this.ReadByte();
							flag4 = (num19 == 12);
							if (flag4)
							{
								num18 = this.ReadInt32();
							}
							result = new TimeValue2(num14, isPositiveTime, num15, num16, num17, num18);
						}
						break;
					}
				case 19:
					{
						bool flag2 = this.isMysql56Plus;
						if (flag2)
						{
							// The top bit set marks a positive time. The hour comes from the low 6
							// bits of the first byte and the high 4 of the second. Minute and
							// second take 6 bits each, and the fraction follows in 0 to 3 bytes.
							byte[] array3 = this.ReadBytes(3);
							bool isNegativeDay = (((int)array3[0] & 128) >> 7) == 0;
							int num7 = (((int)array3[0] & 63) << 4) + (((int)array3[1] & 240) >> 4);
							int num8 = (((int)array3[1] & 15) << 2) + (((int)array3[2] & 192) >> 6);
							int num9 = (int)array3[2] & 63;
							int num10 = this.ReadFractionalSeconds(metadata[offset]);
							result = new TimeValue2(0, !isNegativeDay, num7, num8, num9, num10);
						}
						else
						{
							// A 3-byte little-endian count of seconds is split into parts. 90061
							// gives 1 day, 1 hour, 1 minute and 1 second.
							int num11 = this.ReadByte() + (this.ReadByte() << 8) + (this.ReadByte() << 16);
							int num9 = num11 % 60;
							int num8 = num11 % 3600 / 60;
							int num7 = num11 % 86400 / 3600;
							int num12 = num11 / 86400;
							result = new TimeValue2(num12, false, num7, num8, num9, 0);
						}
						break;
					}
				default:
					throw new System.Exception("Unknown MySQL data type " + type);
			}
			return result;
		}

		/// <summary>
		/// Precision 1 to 2 uses 1 byte, 3 to 4 uses 2 bytes and 5 to 6 uses 3 bytes. Any other
		/// precision reads none and returns 0. The bytes form a big-endian number, and odd
		/// precisions drop one digit: precision 3 with bytes 04 D2 gives 1234, then 123.
		/// </summary>
		private int ReadFractionalSeconds(int precision)
		{
			int num = 0;
			bool flag = precision == 1 || precision == 2;
			if (flag)
			{
				num = 1;
			}
			else
			{
				flag = (precision == 3 || precision == 4);
				if (flag)
				{
					num = 2;
				}
				else
				{
					flag = (precision == 5 || precision == 6);
					if (flag)
					{
						num = 3;
					}
				}
			}
			byte[] array = this.ReadBytes(num);
			int num2 = 0;
			for (int i = 0; i < array.Length; i++)
			{
				byte b = array[i];
				num2 += (int)(b & 255) << (array.Length - 1 - i) * 8;
			}
			flag = (precision % 2 == 1);
			if (flag)
			{
				num2 /= 10;
			}
			return num2;
		}

		/// <summary>
		/// Bits are numbered from the least significant bit of each byte. Index 10 tests mask 4 in
		/// byte 1.
		/// </summary>
		private static bool IsBitSet(byte[] bitmap, int index)
		{
			int mask = 1 << index % 8;
			bool result = (bitmap[index / 8] & 255 & mask) != 0;
			return result;
		}

		/// <summary>
		/// Moves to the next position read from the header, consuming whatever part of the body was
		/// not parsed.
		/// </summary>
		private void SkipToEventEnd()
		{
			int num = this.nextPosition - this.filePosition;
			this.Skip(num);
		}

		private int RemainingInEvent()
		{
			int result = this.nextPosition - this.filePosition;
			return result;
		}

		/// <summary>
		/// Returns -1 when no format description has been read or when the type falls outside its
		/// length table.
		/// </summary>
		private int GetPostHeaderLength(int type)
		{
			bool flag = this.formatDescription != null && this.formatDescription.EventTypeLengths != null && type >= 0 && type < this.formatDescription.EventTypeLengths.Length;
			int result;
			if (flag)
			{
				result = this.formatDescription.EventTypeLengths[type];
			}
			else
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// The absolute file offset of the next unread byte. It is kept in step with position and
		/// compared against nextPosition and startPosition.
		/// </summary>
		private int filePosition;

		private int startPosition;

		private int eventTimestamp;

		private int eventType;

		private int serverId;

		private int eventSize;

		/// <summary>
		/// The absolute offset where the next event starts, taken from the current header. The
		/// SkipEvent, SkipToEventEnd and RemainingInEvent methods all depend on it.
		/// </summary>
		private int nextPosition;

		private int eventFlags;

		private BufferedFileReader reader = null;

		private bool endOfFile = false;

		/// <summary>
		/// 8388608 bytes is 8 MB. No single read can ask for more than this.
		/// </summary>
		private byte[] buffer = new byte[8388608];

		/// <summary>
		/// An inclusive index: the buffered bytes are buffer[position..bufferEnd].
		/// </summary>
		private int bufferEnd = 0;

		private int position = 0;

		/// <summary>
		/// Drives NextEvent, as described there. The value -1 makes every later call return null.
		/// </summary>
		private int state = 0;

		/// <summary>
		/// Stays 1 until the first header or a start event sets it. It decides the header size and
		/// whether skipping is possible.
		/// </summary>
		private int binlogVersion = 1;

		private FormatDescriptionEvent formatDescription = null;

		private TableMapEvent tableMap = null;

		private RowsEvent currentRows = null;

		private bool deferRowsBody = false;

		/// <summary>
		/// Selects between the newer and older layouts of types 17, 18 and 19 in ReadColumnValue.
		/// </summary>
		internal bool isMysql56Plus = true;

		/// <summary>
		/// The four bytes that the first read of NextEvent must match exactly.
		/// </summary>
		private static byte[] BinlogMagic = new byte[]
		{ 254, 98, 105, 110 };

		/// <summary>
		/// A flat list read in groups of three: a type code, a small count and a name.
		/// </summary>
		private static object[] ColumnTypeInfo = new object[]
		{
			0,
			2,
			"DECIMAL",
			1,
			0,
			"TINY",
			2,
			0,
			"SHORT",
			3,
			0,
			"LONG",
			4,
			1,
			"FLOAT",
			5,
			1,
			"DOUBLE",
			6,
			0,
			"NULL",
			7,
			0,
			"TIMESTAMP",
			8,
			0,
			"LONGLONG",
			9,
			0,
			"INT24",
			10,
			0,
			"DATE",
			11,
			0,
			"TIME",
			12,
			0,
			"DATETIME",
			13,
			0,
			"YEAR",
			14,
			0,
			"NEWDATE",
			15,
			2,
			"VARCHAR",
			16,
			0,
			"BIT",
			17,
			0,
			"TIMESTAMP2",
			18,
			0,
			"DATETIME2",
			19,
			0,
			"TIME2",
			246,
			2,
			"NEWDECIMAL",
			247,
			2,
			"ENUM",
			248,
			2,
			"SET",
			249,
			0,
			"TINY_BLOB",
			250,
			0,
			"MEDIUM_BLOB",
			251,
			0,
			"LONG_BLOB",
			252,
			1,
			"BLOB",
			253,
			2,
			"VAR_STRING",
			254,
			2,
			"STRING",
			255,
			0,
			"GEOMETRY"
		};
	}
}
