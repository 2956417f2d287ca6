/*
 * Turns uuencoded text back into bytes and writes data as quoted-printable text, each as a loop in
 * which a switch advances a numbered state one step at a time. Encode decodes one line at a time
 * from a 63-byte window in InputBuffer into OutputBuffer, writes it to OutputStream, then slides
 * the unread bytes to the front and refills from InputStream. EncodeStream2 reads InputStream byte
 * by byte, appends literal bytes or "=" escapes with HexDigits to OutputBuffer, and passes long
 * lines to FlushEncodedBlock, which ends them with CR LF and swaps between two buffers.
 * IsWhiteSpace decides which bytes EncodeStream2 writes unescaped, and both paths call
 * ReportProgress as they go.
 */
namespace Codec {

    internal sealed partial class Base64EncodeStream : ConfigSettings {

        /// <summary>
        /// Decodes uuencoded lines: the first character of a line minus 32 gives how many bytes the
        /// line holds, and each following group of four characters, each minus 32, carries six bits
        /// apiece that make three output bytes. The first line must already be in InputBuffer when
        /// this starts.
        /// </summary>
        internal void Encode()
        {
            int lineLength = 0, first = 0, second = 0, third = 0, fourth = 0, bytesRead = 0;
            int index;
            bool flag = false;
            bool finished;
            int state;
            byte[] sharedBuffer = StoreBase.SharedBuffer;
            char[] alphabet = ChunkTables.Alphabet;
            int[] lookupTable = LookupTables.Table;
            char[] javaFileTable = MelmeTro.core.j2cs.JavaFile.CharTable;
            char[] byteBufferTable = MelmeTro.core.j2cs.ByteBuffer.ByteBufferTable;
            byte[] keyBytes = StreamReader2.KeyBytes;
            byte[] cachedData = CachedKeyHolder.CachedData;
            char[] resourceCharTable = ResourceTable.CharTable;
            char[] letters = Alphabets.Letters;
            char[] chunkCharTable = ChunkWriter.CharTable;

            // maxSize starts at the largest short value; once cases 35 and 41 replace it with a
            // line length, case 20 sees it differ from MAX_VALUE.
            const int MAX_VALUE = 32767;
            int maxSize = 32767;

            finished = false;
            try {
                state = 7;

                for (;;)
                {
                    switch (state) {
                    case 45:
                        // A character's value less 32 is the byte count, so 'M' (77) gives 45
                        // bytes, the usual full uuencoded line.
                        lineLength = InputBuffer[0] - 32;
                        flag = lineLength >= maxSize;
                        state = 9;
                        break;

                    case 9:
                        state = flag ? 2 : 20;
                        break;

                    case 20:
                        flag = maxSize != MAX_VALUE;
                        state = flag ? 43 : sharedBuffer[45];
                        break;

                    case 35:
                    case 41:
                        maxSize = lineLength;
                        state = 38;
                        break;

                    case 43:
                        finished = true;
                        state = alphabet[213] - 45376;
                        break;

                    case 38:
                        state = 2;
                        break;

                    case 2:
                        // Index 0 holds the length character, so decoding starts at 1;
                        // OutputLength counts the bytes decoded for this line.
                        InputOffset = 1;
                        OutputLength = 0;
                        state = 4;
                        break;

                    case 39:
                        first = InputBuffer[InputOffset++];
                        state = 31;
                        break;

                    case 31:
                        // A backquote (96) stands for zero, so cases 12, 30, 3 and 33 use 0
                        // instead of subtracting 32; every other character gives its value less
                        // 32, which is 0 to 63 for valid input.
                        state = first == 96 ? 12 : 14;
                        break;

                    case 12:
                    case 14:
                        first = state == 14 ? first - 32 : 0;
                        second = InputBuffer[InputOffset++];
                        state = lookupTable[144] - 29679;
                        break;

                    case 18:
                        state = second == 96 ? 30 : javaFileTable[195] - 27042;
                        break;

                    case 21:
                    case 30:
                        second = state == 21 ? second - 32 : 0;
                        index = OutputLength++;
                        MelmeTro.core.j2cs.JavaFile.CharTable[356] = (char)((MelmeTro.core.j2cs.JavaFile.CharTable[356] | MelmeTro.core.j2cs.JavaFile.CharTable[172]) & 27);
                        // The first byte takes all six bits of first and the top two of second.
                        // For "0V%T": '0' gives 16 and 'V' gives 54, so (16 << 2) + (54 >> 4) = 64
                        // + 3 = 67, which is 'C'.
                        OutputBuffer[index] = (byte)((first << 2) + (second >> 4));
                        state = byteBufferTable[272] - 14451;
                        break;

                    case 28:
                        third = InputBuffer[InputOffset++];
                        state = 23;
                        break;

                    case 23:
                        state = third == 96 ? 3 : keyBytes[147] - 163;
                        break;

                    case 3:
                    case 10:
                        third = state == 10 ? third - 32 : 0;
                        // The cast to byte drops the bits of second already used: with 54 and '%'
                        // (5), (54 << 4) + (5 >> 2) = 865, and 865 & 255 = 97, which is 'a'.
                        OutputBuffer[OutputLength++] = (byte)((second << 4) + (third >> 2));
                        state = cachedData[447] / 7;
                        break;

                    case 17:
                        fourth = InputBuffer[InputOffset++];
                        state = 25;
                        break;

                    case 25:
                        state = fourth == 96 ? 33 : resourceCharTable[472] - 20526;
                        break;

                    case 33:
                    case 40:
                        fourth = state == 40 ? fourth - 32 : 0;
                        // Continuing the example, (5 << 6) + 52 from 'T' is 372, and 372 & 255 =
                        // 116, which is 't'.
                        OutputBuffer[OutputLength++] = (byte)((third << 6) + fourth);
                        state = 4;
                        break;

                    case 4:
                        // The count is checked only after a whole group, so the last group can put
                        // up to two bytes past lineLength into OutputBuffer.
                        flag = OutputLength < lineLength;
                        state = flag ? 39 : 8;
                        break;

                    case 8:
                        // Exactly lineLength bytes are written, which drops any padding bytes the
                        // last group decoded.
                        OutputStream.Write(OutputBuffer, 0, lineLength);
                        // After the data, case 44 skips a lone LF and cases 22, 36 and 5 skip CR
                        // LF together; a CR not followed by LF, or any other byte, is left where
                        // it is.
                        flag = InputBuffer[InputOffset] != 10;
                        state = 34;
                        break;

                    case 34:
                        state = flag ? byteBufferTable[330] - 26834 : 44;
                        break;

                    case 44:
                        InputOffset++;
                        state = 15;
                        break;

                    case 22:
                        state = InputBuffer[InputOffset] != 13 ? 11 : resourceCharTable[151] - 23584;
                        break;

                    case 11:
                    case 36:
                        // This reads the byte after the CR, so the CR must not be the last byte of
                        // the window.
                        flag = state != 36 || InputBuffer[InputOffset + 1] != 10;
                        state = flag ? 15 : 5;
                        break;

                    case 5:
                        InputOffset += 2;
                        state = 15;
                        break;

                    case 15:
                        // The window is 63 bytes long; an offset at or past its end means nothing
                        // unread remains to move.
                        flag = InputOffset >= 63;
                        state = flag ? letters[136] - 45620 : 19;
                        break;

                    case 19:
                        // Moves the unread tail to index 0, where cases 45 and 29 expect the next
                        // line's length character. If InputOffset is 47, bytes 47 to 62 move to 0
                        // to 15 and 47 bytes are free at the end.
                        SystemUtils.CopyArray(InputBuffer, InputOffset, InputBuffer, 0, 63 - InputOffset);
                        state = sharedBuffer[143] / 6;
                        break;

                    case 16:
                    case 24:
                        state = 27;
                        break;

                    case 27:
                        bytesRead = 0;
                        int got = 1;
                        // A stream may return fewer bytes than asked before its end, so reading
                        // goes on until the freed part of the window is full or the input ends.
                        while (bytesRead < InputOffset && got > 0) {
                            // Fills the free tail starting at 63 - InputOffset; with InputOffset
                            // 47 it asks for up to 47 bytes at index 16.
                            got = InputStream.Read(InputBuffer, 63 - InputOffset + bytesRead, InputOffset - bytesRead);
                            if (got > 0)
                                bytesRead += got;
                        }
                        state = 37;
                        break;

                    case 37:
                        this.ReportProgress();
                        // A read that returned no bytes means the input has ended, so cases 1 and
                        // 13 set finished instead of decoding further.
                        flag = bytesRead > 0;
                        state = flag ? 32 : 1;
                        break;

                    case 1:
                        flag = !finished;
                        state = flag ? 13 : cachedData[79];
                        break;

                    case 6:
                        state = 42;
                        break;

                    case 0:
                    case 13:
                        finished = true;
                        state = 32;
                        break;

                    case 32:
                        state = 29;
                        break;

                    case 29:
                        // A backquote as the first character marks uuencoding's zero-length end
                        // line, which takes the other branch.
                        flag = InputBuffer[0] != 96;
                        state = flag ? chunkCharTable[92] - 37660 : chunkCharTable[155] - 6789;
                        break;

                    case 42:
                        return;

                    default:
                        state = 29;
                        break;
                    }
                }
            } catch (System.Exception) {
                // Any exception raised while decoding, including an index past the window on
                // malformed input, surfaces as a DecodeException with code 1; the original
                // exception is not passed on.
                throw new DecodeException(1, AssemblyLoader.DecodeString(127056776, 5, null));
            }
        }

        /// <summary>
        /// Returns whether a byte may be written as it is in quoted-printable output; EncodeStream2
        /// writes an "=" and two hex digits for each byte for which this returns false.
        /// </summary>
        private static bool IsWhiteSpace(int value)
        {
            int state = 0;
            int[] offsets = ByteSource.Offsets;
            char[] alphabet = ChunkTables.Alphabet;
            byte[] payloadBytes = PayloadTables.PayloadBytes;
            for (;;)
            {
                switch (state)
                {
                    case 0:
                    case 3:
                        // Bytes below 32 go to case 6 and then case 2, so among control bytes only
                        // tab (9) returns true.
                        state = value < 32 ? 6 : alphabet[318] - 34689;
                        break;

                    case 1:
                    case 4:
                    case 7:
                        // Only values up to 126 return true here, so DEL and bytes with the high
                        // bit set do not pass this test.
                        state = value <= 126 ? 5 : payloadBytes[359];
                        break;

                    case 2:
                        return value == 9;

                    case 5:
                        return true;

                    case 6:
                        state = value < 62 ? 2 : 7;
                        break;

                    case 9:
                        // Values from here up to 60 return true; 61, the "=" escape character
                        // itself, goes through cases 6 and 2 and returns false, while 62 to 126
                        // reach case 7 and return true.
                        state = value <= 60 ? 5 : 6;
                        break;

                    default:
                        state = offsets[140] - 35259;
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the pending line in OutputBuffer to OutputStream with CR LF. When it is longer
        /// than 76 bytes, the line is cut near the limit, ended with "=" as a soft break, and the
        /// remainder is carried into the other buffer of the pair, which becomes OutputBuffer.
        /// </summary>
        private void FlushEncodedBlock()
        {
            int length = 0;
            byte[] spare = null;
            int position = 0;
            byte last = 0;
            bool flag = false;
            int state;
            byte[] decodeTable = Asn1Sequence.DecodeTable;
            char[] byteBufferTable = MelmeTro.core.j2cs.ByteBuffer.ByteBufferTable;
            char[] alphabet = ChunkTables.Alphabet;
            int[] offsets = ByteSource.Offsets;
            byte[] keyBytes = StreamReader2.KeyBytes;
            byte[] sharedBuffer = StoreBase.SharedBuffer;
            byte[] cipherTable = SymmetricCipher.DefaultTable;
            state = 3;
            for (;;) {
                switch (state) {
                case 0:
                    state = alphabet[373] - 24975;
                    break;

                case 1:
                    // 76 is the most characters quoted-printable allows on one line, not counting
                    // CR LF.
                    flag = OutputLength <= 76;
                    state = flag ? decodeTable[155] : 2;
                    break;

                case 2:
                    // Scans from 73 up to OutputLength - 3 for an "=" and cuts just before it, so
                    // an "=XX" escape is never split across lines. If none is found, length keeps
                    // 75, and 75 bytes plus the soft-break "=" make 76.
                    position = 73;
                    state = byteBufferTable[397] - 57055;
                    break;

                case 4:
                    // With OutputLength 80 and length 75, the last 5 bytes move to the start of
                    // spare and OutputLength becomes 5, the size of the carried part.
                    OutputLength -= length;
                    SystemUtils.CopyArray(OutputBuffer, length, spare, 0, OutputLength);
                    state = 15;
                    break;

                case 5:
                    // With length 0, case 11 puts CR LF at the start and case 6 writes just those
                    // two bytes.
                    length = 0;
                    state = 11;
                    break;

                case 6:
                    OutputStream.Write(OutputBuffer, 0, length);
                    // The buffer just written becomes the next spare, because bufferIndex flips on
                    // every call.
                    OutputBuffer = spare;
                    return;

                case 7:
                    flag = OutputLength <= 0;
                    state = flag ? keyBytes[167] - 247 : 23;
                    break;

                case 8:
                case 22:
                    state = 1;
                    break;

                case 9:
                    OutputBuffer[length++] = (byte)HexDigits[last & 15];
                    state = sharedBuffer[297] - 121;
                    break;

                case 10:
                case 20:
                    // Reached after case 19 found no space; flag is true only when the last byte
                    // is not a tab either, so only a trailing space or tab is escaped.
                    flag = state == 20 && last != 9;
                    state = flag ? 0 : 13;
                    break;

                case 11:
                case 12:
                    OutputBuffer[length++] = 13;
                    OutputBuffer[length++] = 10;
                    state = 6;
                    break;

                case 13:
                    // The trailing byte is replaced in place by "=" and followed by its two hex
                    // digits, so a trailing space (0x20) is written as "=" with HexDigits[2] and
                    // HexDigits[0], and the line grows by two.
                    OutputBuffer[length - 1] = 61;
                    OutputBuffer[length++] = (byte)HexDigits[last >> 4 & 15];
                    state = 9;
                    break;

                case 14:
                    state = cipherTable[68] - 48;
                    break;

                case 15:
                    // Appends the soft-break "=" after the kept bytes, so the line written is
                    // length + 1 bytes plus CR LF.
                    OutputBuffer[length++] = 61;
                    state = sharedBuffer[127] - 43;
                    break;

                case 16:
                    state = flag ? alphabet[283] - 50549 : 24;
                    break;

                case 17:
                    flag = OutputBuffer[position] != 61;
                    state = 16;
                    break;

                case 18:
                    flag = position < OutputLength - 2;
                    state = flag ? 17 : 4;
                    break;

                case 19:
                    state = last == 32 ? alphabet[81] - 20821 : 20;
                    break;

                case 21:
                    position++;
                    state = keyBytes[139];
                    break;

                case 23:
                    length = OutputLength;
                    OutputLength = 0;
                    // Quoted-printable does not allow a space or tab at the end of a line, so the
                    // last byte is checked before the line goes out.
                    last = OutputBuffer[length - 1];
                    state = byteBufferTable[236] - 11431;
                    break;

                case 24:
                    length = position;
                    state = offsets[133] - 11367;
                    break;

                default:
                    length = 75;
                    // Alternates between buffers[0] and buffers[1] as long as bufferIndex starts
                    // at 0 or 1.
                    bufferIndex = 1 - bufferIndex;
                    spare = buffers[bufferIndex];
                    state = 1;
                    break;
                }
            }
        }

        /// <summary>
        /// Encodes all of InputStream as quoted-printable. current holds the byte being encoded,
        /// and next holds a byte read ahead after a CR so it is not lost.
        /// </summary>
        internal void EncodeStream2()
        {
            // next starts as, and is reset to, 10 (LF) so that no byte read ahead is pending.
            int current = 0, next = 0;
            bool flag = false;
            int index, state;
            byte[] cipherTable = SymmetricCipher.DefaultTable;
            char[] byteBufferTable = MelmeTro.core.j2cs.ByteBuffer.ByteBufferTable;
            int[] lookupTable = LookupTables.Table;
            byte[] scratchBytes = TeaDecryptor.ScratchBytes;
            byte[] keyBytes = StreamReader2.KeyBytes;
            char[] chunkCharTable = ChunkWriter.CharTable;
            char[] javaFileTable = MelmeTro.core.j2cs.JavaFile.CharTable;
            state = 3;
            for (;;) {
                switch (state) {
                case 0:
                case 5:
                    this.ReportProgress();
                    FlushEncodedBlock();
                    // After a forced flush, the next byte of input is read here and encoding
                    // carries on.
                    current = InputStream.Read();
                    state = 2;
                    break;

                case 1:
                    OutputStream.Write(OutputBuffer, 0, OutputLength);
                    state = 13;
                    break;

                case 2:
                    this.ReportProgress();
                    state = 7;
                    break;

                case 4:
                    current = InputStream.Read();
                    state = 2;
                    break;

                case 6:
                    state = keyBytes[137] - 122;
                    break;

                case 7:
                    // Read returns -1 at end of stream; case 11 then returns at once when no bytes
                    // are pending, and case 1 writes whatever remains.
                    flag = current != -1;
                    state = flag ? javaFileTable[424] - 31318 : 11;
                    break;

                case 8:
                    current = next;
                    state = 25;
                    break;

                case 9:
                    flag = next != 10;
                    state = flag ? 8 : 19;
                    break;

                case 10:
                    // A CR makes case 23 read one byte ahead to see whether an LF follows it.
                    flag = current != 13;
                    state = flag ? 16 : 23;
                    break;

                case 11:
                    flag = OutputLength <= 0;
                    state = flag ? 13 : scratchBytes[153];
                    break;

                case 12:
                    state = flag ? lookupTable[142] - 12625 : byteBufferTable[230] - 21184;
                    break;

                case 13:
                    return;

                case 14:
                    FlushEncodedBlock();
                    // After the line ends, case 9 keeps a byte read ahead that is not LF as the
                    // next current byte (case 8); if it is LF, the CR LF pair is used up and case
                    // 19 reads a fresh byte.
                    state = 9;
                    break;

                case 15:
                    // An escape is "=" from case 18, then the high nibble here and the low nibble
                    // in case 21; byte 0xE9 becomes "=" with HexDigits[14] and HexDigits[9].
                    OutputBuffer[OutputLength++] = (byte)HexDigits[current >> 4 & 15];
                    state = 21;
                    break;

                case 16:
                    flag = !IsWhiteSpace(current);
                    state = flag ? 18 : 17;
                    break;

                case 17:
                    OutputBuffer[OutputLength++] = (byte)current;
                    state = scratchBytes[39];
                    break;

                case 18:
                    OutputBuffer[OutputLength++] = 61;
                    state = scratchBytes[158] - 8;
                    break;

                case 19:
                    current = InputStream.Read();
                    state = 25;
                    break;

                case 20:
                    // Once the pending line is longer than 76 bytes, it has to be cut by
                    // FlushEncodedBlock.
                    flag = OutputLength <= 76;
                    state = flag ? scratchBytes[198] - scratchBytes[82] : scratchBytes[200] - 232;
                    break;

                case 21:
                    index = OutputLength;
                    Asn1Sequence.DecodeTable[276] = (byte)((Asn1Sequence.DecodeTable[276] ^ Asn1Sequence.DecodeTable[451]) & 250);
                    OutputLength = index + 1;
                    OutputBuffer[index] = (byte)HexDigits[current & 15];
                    state = 20;
                    break;

                case 22:
                    state = 16;
                    break;

                case 23:
                    flag = (next = InputStream.Read()) != 10;
                    state = cipherTable[30] - 14;
                    break;

                case 24:
                    state = 7;
                    break;

                case 25:
                    this.ReportProgress();
                    next = 10;
                    state = chunkCharTable[331] - 32020;
                    break;

                default:
                    current = InputStream.Read();
                    next = 10;
                    OutputLength = 0;
                    state = 7;
                    break;
                }
            }
        }

        internal void CloseEncoder()
        {
            this.Decode(false);
        }

    } // class Base64EncodeStream
} // package Codec
