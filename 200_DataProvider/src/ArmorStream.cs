/*
 * Reads and writes ASCII-armored blocks: a "-----BEGIN name-----" line, "Key: value" headers, a
 * blank line, the body, an "=" checksum line and an END line. A signed message carries
 * dash-escaped cleartext before a signature block. ParseArmor and WriteArmor work on a whole text
 * held in TextBuilder values. BeginRead with Read, ReadBytes and ReadByte, and BeginWrite with the
 * Write methods, FlushOutput and FinishWrite, stream through StreamWrapper objects; BeginRead or
 * BeginWrite must come before the matching calls, and FinishWrite comes last. The armored read
 * paths all drive the line state machine in ProcessLine, the writers emit the layout it accepts,
 * and the streaming paths share m_scratchBuffer, m_lineBuffer, m_pending and their offsets.
 */
using System;

using System.IO;



namespace DataProvider
{
	/// <summary>
	/// Holds one armored block at a time: parallel header name and value lists, the cleartext and
	/// hashes of a signed message, and the body, plus the buffers and offsets the streaming read
	/// and write paths share.
	/// </summary>
	sealed internal class ArmorStream : BaseComponent, InputStream, PacketWriter
	{
		/// <summary>
		/// States of the line parser in ProcessLine, reached in this order: StateBegin until a
		/// BEGIN line, StateHeaders until an empty line, StateSignedText or StateBody,
		/// StateChecksum after the "=" line, and StateEnd after the END line.
		/// </summary>
		private const int StateBegin = 0;

		private const int StateHeaders = 1;

		private const int StateSignedText = 2;

		private const int StateBody = 3;

		private const int StateChecksum = 4;

		private const int StateEnd = 5;


		/// <summary>
		/// Values 0 to 6 index GetBlockName and are the range ProcessLine scans, so their order
		/// matters: ArmorMessagePartOf comes before ArmorMessagePart and both share one name.
		/// ArmorNone lies outside that range and makes the streaming paths pass raw bytes through.
		/// </summary>
		private const int ArmorMessage = 0;

		private const int ArmorPublicKey = 1;

		private const int ArmorPrivateKey = 2;

		private const int ArmorMessagePartOf = 3;

		private const int ArmorMessagePart = 4;

		private const int ArmorSignature = 5;

		private const int ArmorSignedMessage = 6;

		private const int ArmorNone = 99;


		/// <summary>
		/// For a signed message this becomes ArmorSignature while the signature part is handled,
		/// and ProcessLine sets it back to ArmorSignedMessage at the END line.
		/// </summary>
		private int m_type;

		private int m_stateType;

		/// <summary>
		/// Characters per encoded body line and the limit for header wrapping; Reset sets 64.
		/// </summary>
		private int m_lineWidth;

		/// <summary>
		/// Stays true until the first cleartext line is stored, so only later lines get
		/// EnvironmentInfo.s in front; StateChecksum also reads it to learn whether cleartext was
		/// seen.
		/// </summary>
		private bool m_firstLine;

		private bool m_wrapHeaders;

		/// <summary>
		/// Offset and fill count of m_scratchBuffer, which holds body bytes: decoded bytes on the
		/// read path, raw bytes waiting for encoding on the write path.
		/// </summary>
		private int m_cbScratchOffset;

		private int m_cbScratchHave;

		/// <summary>
		/// Offset and fill count of m_lineBuffer, which holds raw input for ReadLine when reading
		/// and cleartext bytes from blocksMode writes when writing.
		/// </summary>
		private int m_cbOffset;

		private int m_cbHave;

		/// <summary>
		/// Running CRC over body bytes on the streaming paths; BeginRead and BeginWrite seed it
		/// with 11994318, the seed ComputeChecksum also uses.
		/// </summary>
		private int m_checksumSeed;

		private StreamWrapper m_inputStream;

		private StreamWrapper m_outputStream;

		private IPgpPacketHandler m_eventMonitor;

		private StringList m_headerKeys = new StringList();

		private StringList m_headerValues = new StringList();

		private TextBuilder m_data = new TextBuilder();

		private TextBuilder m_hashes = new TextBuilder();

		private TextBuilder m_textLines = new TextBuilder();

		private byte[] m_scratchBuffer = new byte[1572864];

		/// <summary>
		/// Carry-over text between calls: line output that did not fit in the scratch buffer when
		/// reading; a partial cleartext line, or encoded text shorter than one output line, when
		/// writing.
		/// </summary>
		private TextBuilder m_pending = new TextBuilder();

		private byte[] m_lineBuffer = new byte[1572864];


		/// <summary>
		/// Starts from Reset's defaults and adds a Version header from PgpUtility.GetLastStatus()
		/// only when StringHelper.yC(version) is false. ParseArmor and BeginRead call Reset, which
		/// drops this header again.
		/// </summary>
		public ArmorStream()
			{
				this.Reset();


				string version;

				bool isNull;


				version = PgpUtility.GetLastStatus();


				isNull = StringHelper.yC(version);

				if (!isNull)
				{
					m_headerKeys.Add("Version");

					m_headerValues.Add(version);
				}


				m_cbScratchOffset = 0;

				m_cbScratchHave = 0;

				m_cbOffset = 0;

				m_cbHave = 0;

				m_checksumSeed = 0;

				m_inputStream = null;

				m_outputStream = null;

				m_eventMonitor = null;

			}


		public int HeaderCount()
			{
				int r;


				r = m_headerKeys.Count();


				return r;
			}


		/// <summary>
		/// Names and values are parallel lists, so index i of one belongs to index i of the other;
		/// callers change both at the same index, as ProcessLine does.
		/// </summary>
		public void RemoveHeader(int i)
			{
				m_headerKeys.Truncate(i);

				m_headerValues.Truncate(i);

			}


		public String GetHeaderName(int i)
			{
				String r;


				r = m_headerKeys.GetItem(i);


				return r;
			}


		public void SetHeaderName(int i, String s)
			{
				m_headerKeys.InsertAt(i, s);

			}


		public String GetHeaderValue(int i)
			{
				String r;


				r = m_headerValues.GetItem(i);


				return r;
			}


		public void SetHeaderValue(int i, String s)
			{
				m_headerValues.InsertAt(i, s);

			}


		public int GetBlockKind()
			{
				int r;


				r = m_type;


				return r;
			}


		public void SetBlockKind(int i)
			{
				m_type = i;

			}


		public void SetWrapHeaders(bool b)
			{
				m_wrapHeaders = b;

			}


		/// <summary>
		/// Returns the cleartext of a signed message as collected by ParseArmor or given through
		/// SetTextLines.
		/// </summary>
		public String GetIsDirectory()
			{
				String r;


				r = m_textLines.E();


				return r;
			}


		public void SetTextLines(String s)
			{
				m_textLines.C(s);

			}


		/// <summary>
		/// The values of all Hash headers joined with commas, for example "SHA1,SHA256" after two
		/// Hash lines; WriteHeader writes them back as one Hash header.
		/// </summary>
		public String GetHashes()
			{
				String r;


				r = m_hashes.E();


				return r;
			}


		public void SetHashes(String s)
			{
				m_hashes.C(s);

			}


		/// <summary>
		/// Holds the body as gathered by ParseArmor, passed through lE at the checksum line, or as
		/// given for WriteArmor, which copies it into the output unchanged.
		/// </summary>
		public byte[] GetData()
			{
				byte[] r;


				r = m_data.l();


				return r;
			}


		public int GetDataLength()
			{
				int r;


				r = m_data.x();


				return r;
			}


		public void AppendData(byte[] v, int l)
			{
				m_data.C(v, l);

			}


		public int GetDefaultState()
			{
				int r;


				r = 0;


				return r;
			}


		/// <summary>
		/// Parses a whole armored text in memory. The text is cut at each "\n", each piece goes
		/// through TrimLineEnds and ProcessLine, and the state after that call decides where the
		/// piece's output goes. Throws 101 when source.x() is not positive and 103 on a checksum
		/// mismatch. It also throws 101 when the text ends before the END line, unless
		/// allowIncomplete is set and no BEGIN line was found.
		/// </summary>
		public void ParseArmor(TextBuilder source, bool allowIncomplete)
			{
				TextBuilder headerBuffer, bodyBuffer;

				int position, lastPosition;

				String file;

				TextBuilder outChecksum;

				bool isNull;


				isNull = !(source.x() > 0);

				if (isNull)
				{
					throw new ArchiveException(101, PgpUtility.GetErrorMessage(101));
				}


				Reset();


				headerBuffer = new TextBuilder();

				bodyBuffer = new TextBuilder();

				position = 0;

				lastPosition = 0;

				file = source.E();

				do
				{
					lastPosition = position;

					position = file.IndexOf("\n", lastPosition, StringComparison.Ordinal);

					// A last line with no "\n" runs up to source.x().
					position = position < 0 ? source.x() : position;



					headerBuffer.C(StringHelper.yN(file, lastPosition, position));

					PgpUtility.TrimLineEnds(headerBuffer);



					// Cleared for each line, so the cases below see only this line's output.
					bodyBuffer.s();

					this.ProcessLine(headerBuffer, bodyBuffer);


					switch (m_stateType)
					{
						case StateSignedText:
							m_textLines.H(bodyBuffer.l(), bodyBuffer.x());

							break;
						case StateBody:
							m_data.H(bodyBuffer.l(), bodyBuffer.x());

							break;
						// Reached on the "=" line itself, whose four checksum characters
						// ProcessLine put in bodyBuffer. m_data goes through lE first, and the CRC
						// is compared with those characters via Ns, throwing 103 when they differ.
						case StateChecksum:
							outChecksum = new TextBuilder();

							m_data.lE();

							ComputeChecksum(m_data, outChecksum);

							isNull = outChecksum.Ns(bodyBuffer.E());

							if (!isNull)
							{
								throw new ArchiveException(103, PgpUtility.GetErrorMessage(103));
							}


							break;
					}


					// Steps past the "\n". The loop stops past the end or once the END line has
					// set StateEnd, so text after the block is not consumed.
					position++;

					isNull = (position <= source.x()) && (m_stateType != StateEnd);

				}
				while (isNull);


				isNull = (m_stateType == StateEnd) || (allowIncomplete && (m_stateType == StateBegin));

				if (!isNull)
				{
					throw new ArchiveException(101, PgpUtility.GetErrorMessage(101));
				}


				// With allowIncomplete, source.pw is given the offset just past the last consumed
				// line.
				isNull = !allowIncomplete;

				if (!isNull)
				{
					source.pw(position);

				}

			}


		/// <summary>
		/// Writes the held block as armored text into target. A signed message gets its BEGIN line
		/// with the Hash header and the dash-escaped cleartext first, then switches to a signature
		/// block. Every block then gets the BEGIN line and headers, m_data, an "=" checksum line
		/// and an END line naming the block.
		/// </summary>
		public void WriteArmor(TextBuilder target)
			{
				TextBuilder checksum = new TextBuilder();

				int state = m_type;

				int wrap, position;

				TextBuilder body;

				bool isNull;


				if (state == ArmorSignedMessage)
				{
					this.WriteHeader(state, target, true);



					wrap = 0;

					position = 0;

					do
					{
						position = wrap;

						// Splits m_textLines at "\n" via n; a last piece with no "\n" runs up to
						// m_textLines.x().
						wrap = m_textLines.n("\n", position);

						wrap = wrap < 0 ? m_textLines.x() : wrap;



						body = new TextBuilder();

						body.F(m_textLines.pG(position), wrap - position);


						// Dash-escaping keeps a cleartext line such as "-----END" from being taken
						// for an armor line; ProcessLine removes the "- " again when reading.
						EscapeLine(body);


						target.q(body.E());


						wrap++;

					}
					while (wrap <= m_textLines.x());



					state = ArmorSignature;
				}



				this.WriteHeader(state, target, false);


				target.HH(m_data.l(), m_data.x());


				// The checksum must start its own line, so EnvironmentInfo.s is added only when
				// the body does not already end in '\n'.
				isNull = target.pH(target.x() - 1) == '\n';

				if (!isNull)
				{
					target.q(EnvironmentInfo.s);
				}



				target.q("=");


				ComputeChecksum(m_data, checksum);


				target.q(checksum.E());


				target.q(EnvironmentInfo.s);



				target.q("-----END ");

				target.q(GetBlockName(state));

				target.q("-----");

				target.q(EnvironmentInfo.s);

			}


		/// <summary>
		/// Returns the index of the first header whose name equals s (ordinal, case-sensitive
		/// string Equals), or -1 when nothing matches or when PgpUtility.IsBlank(s) is true.
		/// </summary>
		public int FindHeaderIndex(String s)
			{
				int r, i;

				bool isNull;


				isNull = !(PgpUtility.IsBlank(s));
				if (!isNull)
				{
					r = -1;
				}
				else
				{
					r = -1;


					for (i = 0; i < this.HeaderCount(); i++)
					{

						isNull = !(s.Equals(GetHeaderName(i)));
						if (!isNull)
						{
							r = i;

							break;
						}

					}

				}


				return r;
			}


		/// <summary>
		/// The listener gets the byte count of each ReadInto call through ReportProgress.
		/// </summary>
		public void SetProgressListener(IPgpPacketHandler monitor)
			{
				m_eventMonitor = monitor;

			}


		/// <summary>
		/// Starts streaming input from s. One byte is read first. If nothing arrives (accepted only
		/// with allowEmpty, otherwise 141), or the byte fails PgpUtility.HasNoHighBit, the input is
		/// taken as unarmored: the byte is kept in the scratch buffer and m_type becomes ArmorNone.
		/// Otherwise the byte starts the first line, and lines are consumed until the headers are
		/// done.
		/// </summary>
		public void BeginRead(StreamWrapper s, bool allowEmpty)
			{
				Reset();


				m_inputStream = s;

				m_checksumSeed = 11994318;



				byte[] b = new byte[1];

				int read;

				TextBuilder line, headerValueBuffer;

				int position;

				bool isNull;


				try
				{
					read = m_inputStream.ReadInto(b, 0, 1);


					isNull = allowEmpty || !(read < 1);

					if (!isNull)
					{
						throw new ArchiveException(141, PgpUtility.GetErrorMessage(141));
					}


					ReportProgress(read);



					isNull = (read >= 1) && PgpUtility.HasNoHighBit((byte)(b[0] & 0xFF));

					if (!isNull)
					{
						if (read >= 1)
						{
							m_scratchBuffer[m_cbScratchHave++] = (byte)(b[0] & 0xFF);
						}

						m_type = ArmorNone;

						return;

					}
				}
				catch (IOException e)
				{
					throw new ArchiveException(115, "An I/O exception has occurred: " + ArchiveException.A(e));
				}



				line = new TextBuilder();

				// The probed byte is put back at the front of the first line, so ReadLine carries
				// on from it.
				line.C(b, 1);



				headerValueBuffer = new TextBuilder();


				// Stops at the first state that carries content: StateSignedText, StateBody, or
				// StateChecksum for an empty body. Input that ends before then throws 101.
				while (true)
				{
					position = 0;



					position = this.ReadLine(line);



					isNull = position >= 0;

					if (!(isNull))
					{
						throw new ArchiveException(101, PgpUtility.GetErrorMessage(101));
					}


					this.ProcessLine(line, headerValueBuffer);



					line.s();

					headerValueBuffer.s();


					isNull = m_stateType != StateSignedText && m_stateType != StateBody && !(m_stateType == StateChecksum);

					if (!isNull)
					{
						break;

					}
				}
			}


		public int Read(byte[] v, int l)
			{
				int r = this.ReadBytes(v, l, false);


				return r;
			}


		/// <summary>
		/// Fills v from index 0 with up to l bytes and returns the count, or -1 when none are left.
		/// The first byte comes from ReadNextByte, which refills as needed. The rest are copied in
		/// runs from the scratch buffer, refilling whenever it empties and stopping early when a
		/// refill yields nothing. Example: l = 10 with 4 bytes left after the first gives a run of
		/// 4, then a refill, then up to 5 more.
		/// </summary>
		public int ReadBytes(byte[] v, int l, bool blocksMode)
			{
				int c = this.ReadNextByte(blocksMode);

				int available;

				bool isNull;


				isNull = !(c == -1);

				if (!(isNull))
				{
					return c;
				}

				v[0] = (byte)c;


				c = 1;

				l--;


				while (l > 0)
				{

					isNull = m_cbScratchOffset < m_cbScratchHave;

					if (!(isNull))
					{
						this.FillReadBuffer(blocksMode);

						isNull = !(m_cbScratchHave == 0);

						if (!(isNull))
						{
							break;

						}
					}



					available = (l < (m_cbScratchHave - m_cbScratchOffset)) ? l : (m_cbScratchHave - m_cbScratchOffset);


					PgpUtility.CopyBytes(m_scratchBuffer, m_cbScratchOffset, v, c, available);


					l -= available;

					m_cbScratchOffset += available;

					c += available;

				}



				return c;
			}


		public int ReadByte()
			{
				int r = this.ReadNextByte(false);


				return r;
			}


		/// <summary>
		/// Masking with 0xFF returns 0 to 255, so a byte such as 0xFF is never confused with the -1
		/// end marker.
		/// </summary>
		public int ReadNextByte(bool blocksMode)
			{
				int ret = -1;

				bool isNull;



				isNull = m_cbScratchOffset < m_cbScratchHave;

				if (!(isNull))
				{
					this.FillReadBuffer(blocksMode);


					isNull = !(m_cbScratchHave == 0);

					if (!(isNull))
					{
						return ret;

					}
				}


				ret = m_scratchBuffer[m_cbScratchOffset++] & 0xFF;



				return ret;
			}


		/// <summary>
		/// Starts streaming output to value. Buffers and the checksum seed are reset, but headers,
		/// hashes and m_type are kept, so they must be set before this call. For an armored type
		/// the BEGIN line and headers are written at once, with the Hash header for a signed
		/// message. ArmorNone writes nothing here.
		/// </summary>
		public void BeginWrite(StreamWrapper value)
			{
				m_outputStream = value;

				m_pending.s();

				m_cbScratchOffset = 0;

				m_cbScratchHave = 0;

				m_cbOffset = 0;

				m_cbHave = 0;

				m_checksumSeed = 11994318;



				TextBuilder header;

				bool isNull;


				isNull = m_type == ArmorNone;

				if (!isNull)
				{
					m_stateType = m_type == ArmorSignedMessage ? StateSignedText : StateBody;



					header = new TextBuilder();

					this.WriteHeader(m_type, header, m_type == ArmorSignedMessage);

					WriteOutput(header.l(), 0, header.x());
				}

			}


		/// <summary>
		/// Ends streaming output: encodes what is still buffered, writes the last short encoded
		/// line, then the "=" checksum from m_checksumSeed and the END line. For a signed message
		/// the END line names the signature block. With ArmorNone nothing is written.
		/// </summary>
		public void FinishWrite(bool b)
			{
				TextBuilder tail;

				TextBuilder checksum;

				bool isNull;


				isNull = m_type == ArmorNone;

				if (!isNull)
				{
					// When no body bytes have closed the cleartext yet, this flush writes the
					// signature header first.
					FlushBuffers(false);


					isNull = m_pending.x() <= 0;

					if (!(isNull))
					{
						m_pending.q(EnvironmentInfo.s);

						WriteOutput(m_pending.l(), 0, m_pending.x());

						m_pending.s();

					}



					tail = new TextBuilder();

					checksum = new TextBuilder();


					tail.q("=");


					EncodeChecksum(m_checksumSeed, checksum);

					tail.q(checksum.E());

					tail.q(EnvironmentInfo.s);

					tail.q("-----END ");

					tail.q(GetBlockName(m_type == ArmorSignedMessage ? ArmorSignature : m_type));

					tail.q("-----");

					tail.q(EnvironmentInfo.s);

					WriteOutput(tail.l(), 0, tail.x());



					m_stateType = StateEnd;
				}

			}


		public void WriteBytes(byte[] v, int l)
			{
				this.WriteBytesBuffered(v, l, false);

			}


		/// <summary>
		/// With ArmorNone the bytes go straight to the output. Otherwise they are copied into
		/// m_lineBuffer (blocksMode, the cleartext) or m_scratchBuffer (the body), flushing first
		/// whenever the chosen buffer is full. Example: with 1572860 bytes held and l = 10, 4 bytes
		/// fill the buffer, the next pass flushes, and the other 6 start it again.
		/// </summary>
		public void WriteBytesBuffered(byte[] v, int l, bool blocksMode)
			{
				int offset, wrap;

				bool isNull;


				isNull = !(m_type == ArmorNone);
				if (!isNull)
				{
					WriteOutput(v, 0, l);
				}
				else
				{
					offset = 0;


					while (l > 0)
					{
						isNull = (blocksMode ? m_cbHave : m_cbScratchHave) < (1572864);

						if (!isNull)
						{
							FlushBuffers(blocksMode);

						}



						wrap = PgpUtility.Min(l, 1572864 - (blocksMode ? m_cbHave : m_cbScratchHave));

						PgpUtility.CopyBytes(v, offset, blocksMode ? m_lineBuffer : m_scratchBuffer, blocksMode ? m_cbHave : m_cbScratchHave, wrap);


						isNull = !(blocksMode);

						if (!isNull)
						{
							m_cbHave += wrap;


						}
						else
						{
							m_cbScratchHave += wrap;


						}


						offset += wrap;


						l -= wrap;

					}
				}
			}


		public void WriteByte(int b)
			{
				WriteByteBuffered(b, false);

			}


		/// <summary>
		/// Single-byte form of WriteBytesBuffered, with the same buffer choice and flush-when-full
		/// rule.
		/// </summary>
		public void WriteByteBuffered(int b, bool blocksMode)
			{
				bool isNull;


				isNull = !(m_type == ArmorNone);
				if (!isNull)
				{
					WriteOutputByte(b);
				}
				else
				{
					isNull = (blocksMode ? m_cbHave : m_cbScratchHave) < (1572864);

					if (!isNull)
					{
						FlushBuffers(blocksMode);

					}


					isNull = !(blocksMode);

					if (!isNull)
					{
						m_lineBuffer[m_cbHave++] = (byte)b;
					}
					else
					{
						m_scratchBuffer[m_cbScratchHave++] = (byte)b;
					}
				}
			}


		/// <summary>
		/// Buffered body bytes are encoded here only when the scratch buffer is full; otherwise
		/// they wait for later writes or FinishWrite.
		/// </summary>
		public void FlushOutput()
			{
				TextBuilder trailer;

				bool isNull;


				isNull = m_cbScratchHave < (1572864);

				if (!isNull)
				{
					FlushBuffers(false);

				}



				try
				{
					m_outputStream.FlushStream();

				}
				catch (IOException e)
				{
					trailer = new TextBuilder();

					trailer.C("An I/O exception has occurred: ");

					trailer.q(ArchiveException.A(e));


					throw new ArchiveException(e, 116, trailer.E());
				}
			}


		/// <summary>
		/// Clears headers, hashes, text and data, and sets m_type to ArmorMessage, the state to
		/// StateBegin, the line width to 64 and both flags to true. The seed becomes 0, so
		/// BeginRead and BeginWrite set their own seed afterwards.
		/// </summary>
		private void Reset()
			{
				m_headerKeys.Clear();

				m_headerValues.Clear();


				m_data.s();

				m_hashes.s();

				m_textLines.s();


				m_type = ArmorMessage;



				m_stateType = StateBegin;

				m_lineWidth = 64;


				m_firstLine = true;

				m_wrapHeaders = true;


				m_pending.s();


				m_cbScratchOffset = 0;

				m_cbScratchHave = 0;

				m_cbOffset = 0;

				m_cbHave = 0;

				m_checksumSeed = 0;

			}


		/// <summary>
		/// Refills the scratch buffer from its start. With ArmorNone it reads up to 101 raw bytes.
		/// Otherwise it first takes text left in m_pending, then reads and parses lines, storing
		/// content output until the buffer is full or the END line is reached. It also stops when
		/// the state reaches the other mode's section: blocksMode takes only StateSignedText lines
		/// and stops at StateBody, and normal mode does the reverse.
		/// </summary>
		private void FillReadBuffer(bool blocksMode)
			{
				m_cbScratchOffset = 0;

				m_cbScratchHave = 0;



				TextBuilder scratch, buffer, checksum;

				int read;

				int position;

				TextBuilder decoded, value;

				bool isNull;



				isNull = !(m_type == ArmorNone);

				if (!isNull)
				{
					try
					{
						m_cbScratchHave = m_inputStream.ReadInto(m_scratchBuffer, 0, 101);

						// A negative ReadInto result counts as no data.
						isNull = m_cbScratchHave >= 0;

						if (!isNull)
						{
							m_cbScratchHave = 0;

						}



						ReportProgress(m_cbScratchHave);

					}
					catch (IOException e)
					{
						throw new ArchiveException(115, "An I/O exception has occurred: " + ArchiveException.A(e));
					}

				}
				else
				{



					isNull = !(m_inputStream == null);

					if (!isNull)
					{
						throw new ArchiveException(101, PgpUtility.GetErrorMessage(101));
					}



					isNull = m_pending.x() < (1572864);

					if (!isNull)
					{
						PgpUtility.CopyBytes(m_pending.l(), 0, m_scratchBuffer, m_cbScratchHave, 1572864);


						m_cbScratchHave += 1572864;


						m_pending.pw(m_cbScratchHave);


					}
					else
					{

						isNull = m_pending.x() <= 0;

						if (!isNull)
						{
							PgpUtility.CopyBytes(m_pending.l(), 0, m_scratchBuffer, m_cbScratchHave, m_pending.x());


							m_cbScratchHave += m_pending.x();



							m_pending.s();

						}
					}



					scratch = new TextBuilder();

					buffer = new TextBuilder();

					checksum = new TextBuilder();


					while (m_stateType != StateEnd && m_cbScratchHave < 1572864)
					{

						isNull = m_stateType != StateBody && m_stateType != StateSignedText || m_stateType == (blocksMode ? StateSignedText : StateBody);

						if (!isNull)
						{
							break;

						}



						scratch.s();

						buffer.s();


						read = 0;


						read = this.ReadLine(scratch);




						// ReadLine returning -1 means the input ended; that is accepted only after
						// the END line, otherwise 101.
						isNull = read >= 0;

						if (!isNull)
						{
							isNull = m_stateType == StateEnd;

							if (!isNull)
							{
								throw new ArchiveException(101, PgpUtility.GetErrorMessage(101));
							}



							break;

						}



						this.ProcessLine(scratch, buffer);



						isNull = (m_stateType != StateBody) && !(m_stateType == StateSignedText);

						if (!isNull)
						{
							// Output beyond the free space goes to m_pending for the next call;
							// for example, 10 free bytes and a 64-byte line store 10 now and 54
							// later.
							position = 1572864 - m_cbScratchHave;


							isNull = buffer.x() <= position;

							if (!isNull)
							{
								m_pending.C(buffer.pp(position), buffer.x() - position);

							}
							else
							{
								position = buffer.x();

							}


							PgpUtility.CopyBytes(buffer.l(), 0, m_scratchBuffer, m_cbScratchHave, position);


							m_cbScratchHave += position;

						}
						else

						{
							// The checksum line's output is kept for the comparison after
							// decoding.
							isNull = !(m_stateType == StateChecksum);

							if (!isNull)
							{
								checksum.GK(buffer);

							}
						}

					}





					// Only body text is decoded: lE runs on the collected text, the CRC is updated
					// over the result, and the result replaces the buffer contents. Cleartext read
					// in blocksMode is passed on unchanged and is not checksummed.
					isNull = blocksMode || !(m_cbScratchHave > 0);

					if (!isNull)
					{
						decoded = new TextBuilder();

						decoded.C(m_scratchBuffer, m_cbScratchHave);


						decoded.lE();


						m_checksumSeed = UpdateChecksum(decoded, m_checksumSeed);


						PgpUtility.CopyBytes(decoded.l(), 0, m_scratchBuffer, 0, decoded.x());


						m_cbScratchHave = decoded.x();


					}



					// Once a checksum line has been read, the running CRC over all decoded body
					// bytes is encoded and checked via Ns; a difference throws 103.
					isNull = checksum.x() <= 0;

					if (!isNull)
					{
						value = new TextBuilder();

						EncodeChecksum(m_checksumSeed, value);


						isNull = checksum.Ns(value.E());

						if (!isNull)
						{
							throw new ArchiveException(103, PgpUtility.GetErrorMessage(103));

						}
					}
				}
			}


		/// <summary>
		/// Collects the next line into head from m_lineBuffer, refilling that buffer from the input
		/// with up to its full capacity when it runs out. On a byte 10 it steps past it, runs
		/// TrimLineEnds and returns head.x(). At the end of input it returns head.x() for a last
		/// line with no newline, or -1 when nothing was collected.
		/// </summary>
		private int ReadLine(TextBuilder head)
			{
				int r = -1;

				bool isNull;


				while (true)
				{
					while (m_cbOffset < m_cbHave)
					{

						head.NH(m_lineBuffer[m_cbOffset]);


						isNull = !(m_lineBuffer[m_cbOffset] == 10);

						if (!(isNull))
						{
							break;

						}



						m_cbOffset++;

					}



					isNull = m_cbOffset >= m_cbHave;

					if (!(isNull))
					{
						m_cbOffset++;


						PgpUtility.TrimLineEnds(head);


						r = head.x();


						break;
					}



					m_cbOffset = 0;

					m_cbHave = 1572864;



					try
					{
						m_cbHave = m_inputStream.ReadInto(m_lineBuffer, 0, m_cbHave);


						ReportProgress(m_cbHave);

					}
					catch (IOException e)
					{
						throw new ArchiveException(115, "An I/O exception has occurred: " + ArchiveException.A(e));
					}


					isNull = m_cbHave > 0;

					if (!isNull)
					{
						isNull = head.x() <= 0;

						if (!(isNull))
						{
							r = head.x();

						}


						break;
					}
				}




				return r;
			}


		/// <summary>
		/// Feeds one line into the state machine shared by ParseArmor, BeginRead and
		/// FillReadBuffer. It updates m_type, m_stateType, headers and hashes, and appends any
		/// content the line carries to body. It throws 101 for a malformed line, 102 for an unknown
		/// block name, and 104 for a bad signed-message header or signature start.
		/// </summary>
		private void ProcessLine(TextBuilder head, TextBuilder body)
			{
				int position;

				TextBuilder key, value;

				TextBuilder fill;

				bool isNull;


				// Cleartext lines skip the head.F() call that every other state applies, so their
				// content reaches body as read.
				isNull = m_stateType == StateSignedText;

				if (!(isNull))
				{
					head.F();

				}


				switch (m_stateType)
				{
					// Empty lines before the BEGIN line are skipped; any other text there throws
					// 101.
					case StateBegin:
						isNull = head.x() <= 0;

						if (!isNull)
						{
							isNull = head.NC("-----BEGIN ");

							if (!isNull)
							{
								throw new ArchiveException(101, PgpUtility.GetErrorMessage(101));
							}



							head.NA(PgpUtility.GetStringLength("-----BEGIN "));



							// ArmorMessage is passed over when the line also matches the part
							// name, because "PGP MESSAGE" is a prefix of "PGP MESSAGE, PART ". The
							// part name is reached first as ArmorMessagePartOf, and Gq("/") then
							// picks PartOf or Part. If the loop ends at 7, no name matched.
							for (m_type = 0; m_type < 7; m_type++)
							{

								isNull = !(head.NC(GetBlockName(m_type))) ||
									(m_type == ArmorMessage && head.NC(GetBlockName(ArmorMessagePartOf)));


								if (!isNull)
								{

									isNull = m_type != ArmorMessagePartOf && !(m_type == ArmorMessagePart);

									if (!isNull)
									{
										m_type = head.Gq("/") > 0 ? ArmorMessagePartOf : ArmorMessagePart;
									}

									break;

								}
							}



							isNull = m_type < 7;

							if (!(isNull))
							{
								throw new ArchiveException(102, PgpUtility.GetErrorMessage(102));
							}



							m_stateType = StateHeaders;
						}


						break;
					// An empty line ends the headers and selects the content state.
					case StateHeaders:
						isNull = head.x() > 0;

						if (!(isNull))
						{
							m_stateType = m_type == ArmorSignedMessage ? StateSignedText : StateBody;
						}
						else
						{
							position = head.Gq(": ");


							isNull = position >= 0;
							if (!isNull)
							{
								throw new ArchiveException(101, PgpUtility.GetErrorMessage(101));
							}



							key = new TextBuilder();

							value = new TextBuilder();



							key.F(head.E(), position);

							value.C(head.pG(position + 2));



							// Inside a signed message only Hash headers are allowed, otherwise
							// 104; their values are joined with commas.
							isNull = !(m_type == ArmorSignedMessage);

							if (!isNull)
							{
								isNull = key.Ns("Hash");
								if (!isNull)
								{
									throw new ArchiveException(104, PgpUtility.GetErrorMessage(104));
								}



								isNull = m_hashes.x() <= 0;

								if (!(isNull))
								{
									m_hashes.q(",");

								}



								m_hashes.q(value.E());

							}
							else
							{

								// A repeated name gets its value appended with no separator, which
								// joins a value WriteHeader split over several lines: "Comment:
								// abc" then "Comment: def" gives "abcdef". A new name is stored at
								// index HeaderCount().
								position = this.FindHeaderIndex(key.E());


								isNull = position < 0;
								if (!isNull)
								{
									fill = new TextBuilder();


									fill.C(this.GetHeaderValue(position));

									fill.q(value.E());


									value.C(fill.E());


								}
								else
								{
									position = this.HeaderCount();

									this.RemoveHeader(position + 1);

								}
								SetHeaderName(position, key.E());

								this.SetHeaderValue(position, value.E());

							}
						}


						break;
					// Only a signed message has cleartext; any other type here throws 101.
					case StateSignedText:
						isNull = m_type == ArmorSignedMessage;
						if (!isNull)
						{
							throw new ArchiveException(101, PgpUtility.GetErrorMessage(101));
						}



						// The signature's BEGIN line ends the cleartext. It must name the
						// signature, otherwise 104, and the headers that follow belong to the
						// signature block.
						isNull = !head.NC("-----BEGIN ");
						if (!(isNull))
						{
							head.NA(PgpUtility.GetStringLength("-----BEGIN "));



							isNull = head.NC(GetBlockName(ArmorSignature));
							if (!isNull)
							{
								throw new ArchiveException(104, PgpUtility.GetErrorMessage(104));
							}



							m_type = ArmorSignature;

							m_stateType = StateHeaders;

						}
						else

						{

							// Undoes the "- " dash escape that EscapeLine adds when writing.
							isNull = !head.NC("- ");

							if (!(isNull))
							{
								head.NA(PgpUtility.GetStringLength("- "));

							}



							isNull = !(m_firstLine);

							if (!(isNull))
							{
								m_firstLine = false;

							}
							else
							{
								body.q(EnvironmentInfo.s);

							}
							body.H(head.l(), head.x());

						}


						break;
					// The checksum line is the one that passes NC("=") with head.x() equal to 5.
					// Its four characters after "=" become body output and the state moves on;
					// every other line is body text.
					case StateBody:
						isNull = !head.NC("=") || !(head.x() == 5);

						if (!(isNull))
						{
							body.H(head.pp(1), 4);

							m_stateType = StateChecksum;

						}
						else

						{
							body.H(head.l(), head.x());
						}


						break;
					// After the checksum only empty lines, or the END line for the current m_type,
					// are accepted, otherwise 101. When cleartext was seen, m_type goes back from
					// ArmorSignature to ArmorSignedMessage, so GetBlockKind reports the whole
					// message.
					case StateChecksum:
						isNull = head.x() <= 0;

						if (!(isNull))
						{
							isNull = head.NC("-----END ");

							if (!isNull)
							{
								throw new ArchiveException(101, PgpUtility.GetErrorMessage(101));
							}



							head.NA(PgpUtility.GetStringLength("-----END "));



							isNull = head.NC(GetBlockName(m_type));

							if (!isNull)
							{
								throw new ArchiveException(101, PgpUtility.GetErrorMessage(101));
							}



							m_stateType = StateEnd;



							isNull = m_firstLine;

							if (!(isNull))
							{
								m_type = ArmorSignedMessage;

							}
						}


						break;
				}
			}


		/// <summary>
		/// Writes the BEGIN line, then either the Hash header alone (when header is true; nothing
		/// if m_hashes is empty) or every stored header. It ends with the extra EnvironmentInfo.s
		/// that ProcessLine takes as the end of the headers.
		/// </summary>
		private void WriteHeader(int state, TextBuilder output, bool header)
			{
				output.q("-----BEGIN ");

				output.q(GetBlockName(state));

				output.q("-----");

				output.q(EnvironmentInfo.s);



				int iterator;

				TextBuilder hname, hvalue;

				bool isNull;


				isNull = !header;

				if (!isNull)
				{

					isNull = m_hashes.x() <= 0;

					if (!isNull)
					{

						output.q("Hash");

						output.q(": ");

						output.q(m_hashes.E());

						isNull = output.pH(output.x() - 1) == '\n';

						if (!isNull)
						{
							output.q(EnvironmentInfo.s);

						}
					}

				}
				else
				{

					for (iterator = 0; iterator < this.HeaderCount(); iterator++)
					{

						hname = new TextBuilder();

						hvalue = new TextBuilder();


						hname.C(this.GetHeaderName(iterator));

						hvalue.C(this.GetHeaderValue(iterator));



						// With wrapping on, a header longer than m_lineWidth is written as several
						// lines that repeat the name, each piece m_lineWidth minus the name minus
						// 2 wide. Example: "Comment" (7) with a 70-character value gives 79 > 64,
						// so a 55-wide piece is written; the remaining 15 make 24, which fits.
						while (m_wrapHeaders && hvalue.x() + hname.x() + PgpUtility.GetStringLength(": ") > m_lineWidth)
						{

							output.q(hname.E());

							output.q(": ");



							output.Y(hvalue.E(), m_lineWidth - hname.x() - PgpUtility.GetStringLength(": "));



							isNull = output.pH(output.x() - 1) == '\n';

							if (!isNull)
							{
								output.q(EnvironmentInfo.s);

							}



							hvalue.NA(m_lineWidth - hname.x() - PgpUtility.GetStringLength(": "));

						}



						output.q(hname.E());

						output.q(": ");

						output.q(hvalue.E());



						isNull = output.pH(output.x() - 1) == '\n';

						if (!isNull)
						{
							output.q(EnvironmentInfo.s);

						}
					}
				}


				output.q(EnvironmentInfo.s);

			}


		/// <summary>
		/// A write failure becomes ArchiveException 116 wrapping the IOException.
		/// </summary>
		private void WriteOutput(byte[] v, int o, int l)
			{
				try
				{
					m_outputStream.WriteRange(v, o, l);

				}
				catch (IOException e)
				{
					TextBuilder message = new TextBuilder();

					message.C("An I/O exception has occurred: ");

					message.q(ArchiveException.A(e));


					throw new ArchiveException(e, 116, message.E());
				}
			}


		private void WriteOutputByte(int b)
			{
				try
				{
					m_outputStream.Write(b);

				}
				catch (IOException e)
				{
					TextBuilder message = new TextBuilder();

					message.C("An I/O exception has occurred: ");

					message.q(ArchiveException.A(e));


					throw new ArchiveException(e, 116, message.E());
				}
			}


		/// <summary>
		/// Writes buffered output in two parts. Cleartext in m_lineBuffer gets any partial line
		/// from m_pending in front and is written line by line through EscapeLine; a trailing
		/// partial line is kept in m_pending under blocksMode, or escaped and written otherwise.
		/// Body bytes in m_scratchBuffer then update the CRC, are encoded by StringHelper.A, and
		/// are written in m_lineWidth-character lines, each followed by the two bytes of
		/// EnvironmentInfo.fhy.
		/// </summary>
		private void FlushBuffers(bool blocksMode)
			{
				TextBuilder line;

				int position;

				TextBuilder header;

				int remaining;

				byte[] encoded;

				bool isNull;


				isNull = m_cbHave <= 0;

				if (!isNull)
				{
					line = new TextBuilder();

					line.GK(m_pending);

					m_pending.s();


					for (position = 0; position < m_cbHave; position++)
					{
						line.NH(m_lineBuffer[position]);


						isNull = !(m_lineBuffer[position] == 10);

						if (!isNull)
						{
							EscapeLine(line);

							WriteOutput(line.l(), 0, line.x());

							line.s();

						}
					}


					m_cbHave = 0;


					isNull = line.x() <= 0;

					if (!isNull)
					{
						isNull = !blocksMode;

						if (!isNull)
						{
							m_pending.GK(line);

						}
						else
						{
							EscapeLine(line);

							WriteOutput(line.l(), 0, line.x());

						}
					}
					else
					{
						isNull = blocksMode;

						if (!isNull)
						{
							WriteOutput(EnvironmentInfo.fhy, 0, 2);

						}
					}
				}



				// A flush outside blocksMode while still in StateSignedText ends the cleartext:
				// the signature BEGIN line and headers are written, and the state becomes
				// StateBody, so later body bytes land in the signature block.
				isNull = blocksMode || !(m_stateType == StateSignedText);

				if (!isNull)
				{
					header = new TextBuilder();

					WriteHeader(ArmorSignature, header, false);

					WriteOutput(header.l(), 0, header.x());

					m_stateType = StateBody;

				}



				isNull = m_cbScratchHave <= 0;

				if (!isNull)
				{
					// The CRC is taken over the raw bytes before encoding, matching the read path,
					// which checksums after decoding.
					m_checksumSeed = ComputeCrc(m_scratchBuffer, m_cbScratchHave, m_checksumSeed);

					m_pending.p(StringHelper.A(m_scratchBuffer, 0, m_cbScratchHave, false));

					m_cbScratchHave = 0;


					position = 0;

					remaining = m_pending.x();

					encoded = m_pending.l();


					// Example: 100 encoded characters at width 64 give one 64-character line; the
					// other 36 wait in m_pending for more data or FinishWrite.
					while (remaining >= m_lineWidth)
					{
						WriteOutput(encoded, position, m_lineWidth);

						WriteOutput(EnvironmentInfo.fhy, 0, 2);


						position += m_lineWidth;

						remaining -= m_lineWidth;

					}


					m_pending.pw(position);

				}
			}


		/// <summary>
		/// Runs TrimLineEnds, puts "- " in front when the line passes NC("-") (so "-----BEGIN"
		/// becomes "- -----BEGIN"), and appends EnvironmentInfo.s.
		/// </summary>
		private void EscapeLine(TextBuilder line)
			{
				PgpUtility.TrimLineEnds(line);



				TextBuilder hold;

				bool isNull;


				isNull = !line.NC("-");
				if (!isNull)
				{
					hold = new TextBuilder();

					hold.C("- ");

					hold.q(line.E());


					line.C(hold.E());

				}



				line.q(EnvironmentInfo.s);

			}


		/// <summary>
		/// Passes a read byte count to the listener's bhe when one is set; at the end of input the
		/// count may be 0 or less.
		/// </summary>
		private void ReportProgress(long read)
			{
				bool isNull;

				isNull = m_eventMonitor == null;

				if (!isNull)
				{
					m_eventMonitor.bhe(read);

				}
			}


		/// <summary>
		/// ArmorMessagePartOf and ArmorMessagePart share one name; any other value, ArmorNone
		/// included, gives an empty string.
		/// </summary>
		private static String GetBlockName(int i)
			{
				String r;


				 switch(i)
				 {
					case ArmorMessage:		 r= "PGP MESSAGE";			 break;
					case ArmorPublicKey:		 r= "PGP PUBLIC KEY BLOCK";			 break;
					case ArmorPrivateKey:		 r= "PGP PRIVATE KEY BLOCK";			 break;
					case ArmorMessagePartOf:
					case ArmorMessagePart:		 r= "PGP MESSAGE, PART ";			 break;
					case ArmorSignature:		 r= "PGP SIGNATURE";			 break;
					case ArmorSignedMessage:		 r= "PGP SIGNED MESSAGE";			 break;
					default:		 r= "";			 break;
				}


				return r;
			}


		private static int UpdateChecksum(TextBuilder value, int hash)
			{
				int r = ComputeCrc(value.l(), value.x(), hash);


				return r;
			}


		/// <summary>
		/// Table-driven CRC: each byte is XORed into bits 16 to 23 of r, looked up in
		/// PgpUtility.CrcTable, and combined with r shifted left by 8. Bits above the low 24 never
		/// feed back into them, and EncodeChecksum keeps only those 24. A length of 0 returns crc
		/// unchanged.
		/// </summary>
		private static int ComputeCrc(byte[] a, int length, int crc)
			{
				int r = crc;

				bool isNull;


				isNull = length > 0;

				if (isNull)
				{
					int position;


					for (position = 0; position < length; )
					{

						r = r << 8 ^ PgpUtility.CrcTable[(r >> 16 ^ a[position++]) & 0xFF];

					}
				}


				return r;
			}


		/// <summary>
		/// Keeps the low 24 bits and formats them through PgpUtility.AppendNumber with 3. The
		/// result is what ParseArmor and FillReadBuffer compare against a checksum line.
		/// </summary>
		private static void EncodeChecksum(int hash, TextBuilder target)
			{
				hash &= 0xFFFFFF;


				TextBuilder converter = new TextBuilder();


				PgpUtility.AppendNumber(converter, hash, 3);


				target.s();

				target.HH(converter.l(), 3);

			}


		/// <summary>
		/// Checksum of a whole buffer from seed 11994318, the same seed the streaming paths start
		/// from, so both give equal results for equal bytes.
		/// </summary>
		private static void ComputeChecksum(TextBuilder value, TextBuilder target)
			{
				EncodeChecksum(UpdateChecksum(value, 11994318), target);

			}


	} // End Of Class
} // End Of Namespace
