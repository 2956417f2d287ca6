/*
 * Encodes and decodes header blocks in the QPACK format, using a fixed static table plus one
 * dynamic table per direction. EncodeHeaders turns a flat name/value list into encoder-stream
 * instructions and a field section. DecodeHeaders reads a field section back into such a list and
 * may acknowledge it on the decoder stream. ProcessEncoderInstructions applies the peer's table
 * updates to the decoder table and reports how many entries arrived. SetSettings should run first,
 * since the capacities it stores drive the Required Insert Count arithmetic and the capacity
 * check.
 */
namespace tordetor {
	internal sealed class QpackCodec {
		private BId logger = null;
		private bool useHuffman = false;
		private QpackTable staticTable = new QpackTable(false);
		private QpackTable encoderTable = new QpackTable(true);
		private QpackTable decoderTable = new QpackTable(true);
		private long maxTableCapacity = 0L;
		private long blockedStreams = 0L;
		private long peerMaxTableCapacity = 0L;
		private long peerBlockedStreams = 0L;

		public QpackCodec(BId log) {
			logger = log;
		}


		/// <summary>
		/// headers alternates name, value, so it must hold an even count. Each lowercased name is
		/// matched against exact static entries, then exact dynamic entries, then names alone.
		/// Instructions go to encoderStream; output gets the prefix before the field lines, which
		/// is why both are built in separate buffers first.
		/// </summary>
		public void EncodeHeaders(BNu headers, Btm encoderStream, Btm output) {
			Btm instructions = new Btm();
			Btm fields = new Btm();
			Btm prefix = new Btm();
			long baseIndex = encoderTable.GetInsertCount();
			long requiredInsertCount = 0L;
			for (int position = 0; position < headers.Count; position += 2) {
				string name = ((string)headers[position]).ToLower(System.Globalization.CultureInfo.InvariantCulture);
				string value = (string)headers[position + 1];
				int staticNameIndex = -1;
				int dynamicIndex = -1;
				int dynamicNameIndex = -1;
				int staticIndex = staticTable.FindEntry(name, value);
				if (staticIndex >= 0) {
					WriteIndexedField(fields, true, staticIndex, -1L);
					continue;
				}

				dynamicIndex = encoderTable.FindEntry(name, value);
				if (dynamicIndex < 0) {
					staticNameIndex = staticTable.FindName(name);
					if (staticNameIndex < 0) {
						dynamicNameIndex = encoderTable.FindName(name);
					}

					if (ShouldIndex(name, value) && encoderTable.CanInsert(name, value)) {
						WriteInsertInstruction(instructions, staticNameIndex, dynamicNameIndex, name, value, useHuffman);
						dynamicIndex = encoderTable.Insert(name, value);
					}
				}

				if (dynamicIndex >= 0) {
					if (dynamicIndex > requiredInsertCount) {
						requiredInsertCount = dynamicIndex;
					}

					WriteIndexedField(fields, false, dynamicIndex, baseIndex);
				} else if (dynamicNameIndex >= 0) {
					WriteNameReferenceField(fields, false, dynamicNameIndex, baseIndex, value, useHuffman);
					if (dynamicNameIndex > requiredInsertCount) {
						requiredInsertCount = dynamicNameIndex;
					}
				} else if (staticNameIndex >= 0) {
					WriteNameReferenceField(fields, true, staticNameIndex, -1L, value, useHuffman);
				} else {
					WriteLiteralField(fields, name, value, useHuffman);
				}
			}

			if (requiredInsertCount == 0L) {
				WriteInteger(prefix, 0, 0L, 8);
				WriteInteger(prefix, 0, 0L, 7);
			} else {
				long encodedInsertCount = requiredInsertCount / (2L * (peerMaxTableCapacity / 32L)) + 1L;
				WriteInteger(prefix, 0, encodedInsertCount, 8);
				// Base is written relative to the Required Insert Count: with the sign bit and
				// delta - 1 when Base is smaller, otherwise as a plain difference. Example:
				// required 5, base 3 gives the sign set and delta 1.
				if (baseIndex < requiredInsertCount) {
					WriteInteger(prefix, 128, requiredInsertCount - baseIndex - 1L, 7);
				} else {
					WriteInteger(prefix, 0, baseIndex - requiredInsertCount, 7);
				}
			}

			encoderStream.K(instructions.i());
			output.K(prefix.i());
			output.K(fields.i());
		}

		/// <summary>
		/// Parses the prefix, then reads field lines until the input runs out, appending each name
		/// and value to headers. Dynamic indices resolve against decoderTable, whose list positions
		/// equal absolute insert indices.
		/// </summary>
		public void DecodeHeaders(byte[] data, BNu headers, long streamId, Btm decoderStream) {
			Btm input = new Btm(data);
			long requiredInsertCount = 0L;
			long baseIndex = 0L;
			long encodedInsertCount = ReadInteger(input, 8);
			// The sign is the top bit of the Base byte, taken before ReadInteger masks it away.
			byte sign = (byte)((input.A(input.A()) & 128) >> 7);
			long deltaBase = ReadInteger(input, 7);
			// Unwraps the encoded Required Insert Count. Example: capacity 320 gives 10 entries
			// and a range of 20; with 25 inserts received, max value is 35 and max wrapped 20.
			// Encoded 8 then yields 27, while encoded 18 yields 37, which exceeds 35 and drops to
			// 17.
			long maxEntries = maxTableCapacity / 32L;
			long fullRange = 2L * maxEntries;
			if (encodedInsertCount != 0L) {
				if (encodedInsertCount > fullRange) {
					throw new BxG(512, "Failed to parse RequiredInsertCount");
				}

				long maxValue = decoderTable.ReceivedInsertCount + maxEntries;
				long maxWrapped = maxValue / fullRange * fullRange;
				requiredInsertCount = maxWrapped + encodedInsertCount - 1L;
				if (requiredInsertCount > maxValue) {
					if (requiredInsertCount <= fullRange) {
						throw new BxG(512, "Failed to parse RequiredInsertCount");
					}

					requiredInsertCount -= fullRange;
				}

				if (requiredInsertCount == 0L) {
					throw new BxG(512, "Failed to parse RequiredInsertCount");
				}
			}

			// Sign 0 puts Base above the Required Insert Count by the delta; sign 1 puts it below
			// by delta + 1.
			if (sign == 0) {
				baseIndex = requiredInsertCount + deltaBase;
			} else {
				baseIndex = requiredInsertCount - deltaBase - 1L;
			}

			bool referencesDynamicTable = false;
			while (input.D() > 0) {
				string name = "";
				string value = "";
				byte first = input.A(input.A());
				bool isStatic;
				long index;
				HeaderField field;
				// Indexed field line: bit 64 selects the static table, and a dynamic index counts
				// back from Base - 1.
				if ((first & 128) == 128) {
					isStatic = (first & 64) == 64;
					index = ReadInteger(input, 6);
					if (!isStatic) index = baseIndex - 1L - index;
					field = LookupEntry(isStatic ? staticTable : decoderTable, index, 512);
					name = field.GetName();
					value = field.GetValue();
					if (!isStatic) {
						referencesDynamicTable = true;
					}
				} else if ((first & 240) == 16) {
					index = baseIndex + ReadInteger(input, 4);
					field = LookupEntry(decoderTable, index, 512);
					name = field.GetName();
					value = field.GetValue();
					referencesDynamicTable = true;
				} else if ((first & 192) == 64) {
					isStatic = (first & 16) == 16;
					index = ReadInteger(input, 4);
					if (!isStatic) index = baseIndex - 1L - index;
					name = LookupEntry(isStatic ? staticTable : decoderTable, index, 512).GetName();
					value = ReadString(input, 7);
					if (!isStatic) {
						referencesDynamicTable = true;
					}
				} else if ((first & 240) == 0) {
					index = baseIndex + ReadInteger(input, 3);
					name = LookupEntry(decoderTable, index, 512).GetName();
					value = ReadString(input, 7);
					referencesDynamicTable = true;
				} else if ((first & 224) == 32) {
					name = ReadString(input, 3);
					value = ReadString(input, 7);
				} else {
					throw new BxG(514, "Invalid field line representation: " + first);
				}

				headers.Add(name);
				headers.Add(value);
			}

			// A Section Acknowledgement carrying the stream id is sent only for sections that
			// depended on the dynamic table.
			if (requiredInsertCount > 0L) {
				WriteInteger(decoderStream, 128, streamId, 7);
				logger.N(3, "[Decoder Instruction]: Section Acknowledgement", "Info");
			}
		}

		public void SetSettings(bool local, long tableCapacity, long streams) {
			if (local) {
				maxTableCapacity = tableCapacity;
				blockedStreams = streams;
			} else {
				peerMaxTableCapacity = tableCapacity;
				peerBlockedStreams = streams;
			}
		}


		/// <summary>
		/// Consumes every instruction and updates decoderTable. Relative indices count back from
		/// the insert count; since this table never removes entries, insertCount - 1 - index is
		/// also a list position. If entries were added, one Insert Count Increment with their
		/// number follows, e.g. three inserts give the single byte 3.
		/// </summary>
		public void ProcessEncoderInstructions(BdS encoderStream, Btm decoderStream) {
			long insertCountBefore = decoderTable.GetInsertCount();
			while (encoderStream.D() > 0) {
				byte first = encoderStream.A(encoderStream.A());
				if ((first & 224) == 32) {
					long capacity = ReadInteger(encoderStream, 5);
					// A zero maxTableCapacity disables this check.
					if (capacity > maxTableCapacity && maxTableCapacity > 0L) {
						throw new BxG(513, "Dynamic Table Capacity(" + capacity + ") exceeds the Max Table Capacity(" + maxTableCapacity + ")");
					}

					logger.N(3, "[Encoder Instruction]: Set Dynamic Table Capacity: " + decoderTable.GetCapacity() + " -> " + capacity, "Info");
					decoderTable.SetCapacity(capacity);
				} else if ((first & 128) == 128) {
					bool isStatic = (first & 64) == 64;
					long nameIndex = ReadInteger(encoderStream, 6);
					if (!isStatic) nameIndex = decoderTable.GetInsertCount() - 1L - nameIndex;
					string name = LookupEntry(isStatic ? staticTable : decoderTable, nameIndex, 513).GetName();
					string value = ReadString(encoderStream, 7);
					decoderTable.Insert(name, value);
					logger.N(3, "[Encoder Instruction]: Insert With Name Reference: " + name + ":" + value, "Info");
				} else if ((first & 192) == 64) {
					string name = ReadString(encoderStream, 5);
					string value = ReadString(encoderStream, 7);
					decoderTable.Insert(name, value);
					logger.N(3, "[Encoder Instruction]: Insert With Literal Name: " + name + ":" + value, "Info");
				} else if ((first & 224) == 0) {
					long index = ReadInteger(encoderStream, 5);
					HeaderField field = LookupEntry(decoderTable, decoderTable.GetInsertCount() - 1L - index, 513);
					decoderTable.Insert(field.GetName(), field.GetValue());
					logger.N(3, "[Encoder Instruction]: Duplicate: " + field.GetName() + ":" + field.GetValue(), "Info");
				} else {
					throw new BxG(513, "Unknown Encoder instruction: " + first);
				}
			}

			encoderStream.h(0, encoderStream.A());
			encoderStream.V();
			decoderStream.je();
			if (decoderTable.GetInsertCount() > insertCountBefore) {
				long increment = decoderTable.GetInsertCount() - insertCountBefore;
				WriteInteger(decoderStream, 0, increment, 6);
				logger.N(3, "[Decoder Instruction]: Insert Count Increment: " + increment, "Info");
			}
		}

		public void ProcessDecoderInstructions(BdS decoderStream) {
		}

		private bool ShouldIndex(string name, string value) {
			return false;
		}

		/// <summary>
		/// Checks the range before the list access and reports failure with the caller's error
		/// code, so request-stream and encoder-stream errors stay distinct.
		/// </summary>
		private static HeaderField LookupEntry(QpackTable table, long index, int errorCode) {
			if (index < 0L || index >= table.GetEntryCount()) {
				throw new BxG(errorCode, "Invalid table index: " + index);
			}

			return table.GetEntry((int)index);
		}

		/// <summary>
		/// With no name reference this writes pattern 01 plus a 5-bit name length. Otherwise it
		/// writes pattern 1 with a 6-bit index, bit 64 marking static. The value always follows
		/// with a 7-bit length prefix.
		/// </summary>
		private void WriteInsertInstruction(Btm output, int staticNameIndex, int dynamicNameIndex, string name, string value, bool huffman) {
			if (staticNameIndex < 0 && dynamicNameIndex < 0) {
				byte flags = 64;
				byte[] literalName = EncodeString(name, 5, huffman);
				literalName[0] |= flags;
				output.K(literalName);
				output.K(EncodeString(value, 7, huffman));
			} else {
				byte flags = 128;
				if (staticNameIndex >= 0) {
					flags |= 64;
				}

				WriteInteger(output, flags, staticNameIndex >= 0 ? staticNameIndex : dynamicNameIndex, 6);
				output.K(EncodeString(value, 7, huffman));
			}
		}

		/// <summary>
		/// A dynamic index at or past Base takes the post-base form, index - Base in a 4-bit
		/// prefix; anything else uses a 6-bit prefix with bit 64 marking static.
		/// </summary>
		private void WriteIndexedField(Btm output, bool isStatic, int index, long baseIndex) {
			if (!isStatic && index >= baseIndex) {
				byte flags = 16;
				WriteInteger(output, flags, index - baseIndex, 4);
			} else {
				byte flags = 128;
				if (isStatic) {
					flags |= 64;
				}

				WriteInteger(output, flags, index, 6);
			}
		}

		/// <summary>
		/// Same choice for literals with a name reference: post-base takes a 3-bit prefix,
		/// otherwise a 4-bit prefix with bit 16 marking static. The value string follows.
		/// </summary>
		private void WriteNameReferenceField(Btm output, bool isStatic, int index, long baseIndex, string value, bool huffman) {
			if (!isStatic && index >= baseIndex) {
				byte flags = 8;
				WriteInteger(output, flags, index - baseIndex, 3);
			} else {
				byte flags = 64;
				if (isStatic) {
					flags |= 16;
				}

				WriteInteger(output, flags, index, 4);
			}

			output.K(EncodeString(value, 7, huffman));
		}

		/// <summary>
		/// Bit 32 marks a literal name; EncodeString may already have set the Huffman bit at 8, so
		/// the flag is ORed in.
		/// </summary>
		private void WriteLiteralField(Btm output, string name, string value, bool huffman) {
			byte[] literalName = EncodeString(name, 3, huffman);
			literalName[0] |= 32;
			output.K(literalName);
			output.K(EncodeString(value, 7, huffman));
		}

		/// <summary>
		/// The Huffman flag is the bit just above the length prefix, e.g. 128 with a 7-bit prefix
		/// and 32 with a 5-bit one.
		/// </summary>
		private byte[] EncodeString(string text, int prefixBits, bool huffman) {
			Btm buffer = new Btm();
			if (huffman) {
				byte[] encoded = BSq.N(text);
				WriteInteger(buffer, 1 << prefixBits, encoded.Length, prefixBits);
				buffer.E(encoded, 0, encoded.Length);
			} else {
				WriteInteger(buffer, 0, text.Length, prefixBits);
				buffer.K(Lxj.Ir(text));
			}

			return buffer.i();
		}

		private string ReadString(Btm input, int prefixBits) {
			byte first = input.A(input.A());
			bool huffman = (first & 1 << prefixBits) != 0;
			long encodedLength = ReadInteger(input, prefixBits);
			if (encodedLength > input.D()) {
				throw new BxG(512, "String length exceeds available data: " + encodedLength);
			}

			int length = (int)encodedLength;
			byte[] data = input.jY(length);
			return huffman ? BSq.A(data) : Lxj.IP(data);
		}

		/// <summary>
		/// N-bit prefix integer: values below 2^N - 1 fit in one byte. Larger values put 2^N - 1
		/// there and the rest in 7-bit groups, low first, with bit 128 set on all but the last.
		/// Example: 1337 with 5 bits gives 31, 154, 10. Flags are ORed into the first byte, so they
		/// may only use bits above the prefix.
		/// </summary>
		private static void WriteInteger(Btm output, int flags, long value, int prefixBits) {
			int start = output.A();
			int maxPrefix = (1 << prefixBits) - 1;
			// A value equal to 2^N - 1 still needs a continuation byte, so 63 with 6 bits becomes
			// 63, 0.
			if (value < maxPrefix) {
				output.qA((byte)(value & 255L));
			} else {
				output.qA((byte)(maxPrefix & 255));
				value -= maxPrefix;
				while (value >= 128L) {
					output.qA((byte)(value % 128L + 128L & 255L));
					value /= 128L;
				}

				output.qA((byte)(value & 255L));
			}

			output.p(start, (byte)(output.A(start) | flags));
		}

		/// <summary>
		/// Inverse of WriteInteger: 31, 154, 10 with 5 bits gives 31 + 26 + 10·128 = 1337. More
		/// than eight continuation bytes throw, which keeps the shifts within a long.
		/// </summary>
		private static long ReadInteger(Btm input, int prefixBits) {
			int maxPrefix = (1 << prefixBits) - 1;
			long value = input.K() & 255 & maxPrefix;
			if (value >= maxPrefix) {
				int shift = 0;
				int next;
				do {
					if (shift > 49) {
						throw new BxG(512, "Integer value exceeds the supported range");
					}

					next = input.K() & 255;
					value += (long)(next & 127) << shift;
					shift += 7;
				} while ((next & 128) == 128);
			}

			return value;
		}
	}
}
