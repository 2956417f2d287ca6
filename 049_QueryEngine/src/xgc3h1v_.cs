/*
 * Decodes base64-style text into bytes, finds a payload between two PEM-style markers in chunked
 * input, and copies writes to two targets. Base64Decoder looks up each input byte in a 128-entry
 * table and packs every four 6-bit values into up to three bytes. It keeps an unfinished group
 * from one call to the next. The caller feeds PemCmsReader successive chunks through ProcessChunk,
 * then reads a window of data through GetData, GetOffset and GetRemaining. The first calls settle
 * whether the stream starts with BeginMarker, and later calls look for EndMarker. TeeStream sends
 * each write to an optional ContentType and an optional DataSink; both decoder and reader hold
 * state across calls, so one instance serves one stream in order.
 */
using System;

namespace QueryEngine
{

    sealed class Base64Decoder
    {
        /// <summary>
        /// Holds the 6-bit values gathered so far for the current group of four. It and m_SeqLen
        /// persist between Decode calls, so the next call completes a group split across two
        /// chunks.
        /// </summary>
        sbyte [] m_SeqBuffer = new sbyte [4];
        int m_SeqLen = 0;
        /// <summary>
        /// Shared lookup from input byte to value: -1 marks bytes that Decode skips, 0 to 63 are
        /// data values, and 99 is the value Decode treats as padding in slots 2 and 3 of a group.
        /// </summary>
        static sbyte [] DecMap;
        static int DecMapLen;

        /// <summary>
        /// Fills all 128 entries in index order, and each trailing number is the index that line
        /// sets, so adding or removing a line shifts every later entry.
        /// </summary>
        static Base64Decoder()
        {
            DecMap = new sbyte[128];
            DecMapLen = DecMap.Length;

            int i = 0;

            DecMap[i++] = -1; // 0 
            DecMap[i++] = -1; // 1 
            DecMap[i++] = -1; // 2 
            DecMap[i++] = -1; // 3 
            DecMap[i++] = -1; // 4 
            DecMap[i++] = -1; // 5 
            DecMap[i++] = -1; // 6 
            DecMap[i++] = -1; // 7 
            DecMap[i++] = -1; // 8 
            DecMap[i++] = -1; // 9 
            DecMap[i++] = -1; // 10 
            DecMap[i++] = -1; // 11 
            DecMap[i++] = -1; // 12 
            DecMap[i++] = -1; // 13 
            DecMap[i++] = -1; // 14 
            DecMap[i++] = -1; // 15 
            DecMap[i++] = -1; // 16 
            DecMap[i++] = -1; // 17 
            DecMap[i++] = -1; // 18 
            DecMap[i++] = -1; // 19 
            DecMap[i++] = -1; // 20 
            DecMap[i++] = -1; // 21 
            DecMap[i++] = -1; // 22 
            DecMap[i++] = -1; // 23 
            DecMap[i++] = -1; // 24 
            DecMap[i++] = -1; // 25 
            DecMap[i++] = -1; // 26 
            DecMap[i++] = -1; // 27 
            DecMap[i++] = -1; // 28 
            DecMap[i++] = -1; // 29 
            DecMap[i++] = -1; // 30 
            DecMap[i++] = -1; // 31 
            DecMap[i++] = -1; // 32 
            DecMap[i++] = -1; // 33 
            DecMap[i++] = -1; // 34 
            DecMap[i++] = -1; // 35 
            DecMap[i++] = -1; // 36 
            DecMap[i++] = -1; // 37 
            DecMap[i++] = -1; // 38 
            DecMap[i++] = -1; // 39 
            DecMap[i++] = -1; // 40 
            DecMap[i++] = -1; // 41 
            DecMap[i++] = -1; // 42 
            DecMap[i++] = 62; // 43 
            DecMap[i++] = -1; // 44 
            DecMap[i++] = -1; // 45 
            DecMap[i++] = -1; // 46 
            DecMap[i++] = 63; // 47 
            DecMap[i++] = 52; // 48 
            DecMap[i++] = 53; // 49 
            DecMap[i++] = 54; // 50 
            DecMap[i++] = 55; // 51 
            DecMap[i++] = 56; // 52 
            DecMap[i++] = 57; // 53 
            DecMap[i++] = 58; // 54 
            DecMap[i++] = 59; // 55 
            DecMap[i++] = 60; // 56 
            DecMap[i++] = 61; // 57 
            DecMap[i++] = -1; // 58 
            DecMap[i++] = -1; // 59 
            DecMap[i++] = -1; // 60 
            DecMap[i++] = 99; // 61 
            DecMap[i++] = -1; // 62 
            DecMap[i++] = -1; // 63 
            DecMap[i++] = -1; // 64 
            DecMap[i++] = 0; // 65 
            DecMap[i++] = 1; // 66 
            DecMap[i++] = 2; // 67 
            DecMap[i++] = 3; // 68 
            DecMap[i++] = 4; // 69 
            DecMap[i++] = 5; // 70 
            DecMap[i++] = 6; // 71 
            DecMap[i++] = 7; // 72 
            DecMap[i++] = 8; // 73 
            DecMap[i++] = 9; // 74 
            DecMap[i++] = 10; // 75 
            DecMap[i++] = 11; // 76 
            DecMap[i++] = 12; // 77 
            DecMap[i++] = 13; // 78 
            DecMap[i++] = 14; // 79 
            DecMap[i++] = 15; // 80 
            DecMap[i++] = 16; // 81 
            DecMap[i++] = 17; // 82 
            DecMap[i++] = 18; // 83 
            DecMap[i++] = 19; // 84 
            DecMap[i++] = 20; // 85 
            DecMap[i++] = 21; // 86 
            DecMap[i++] = 22; // 87 
            DecMap[i++] = 23; // 88 
            DecMap[i++] = 24; // 89 
            DecMap[i++] = 25; // 90 
            DecMap[i++] = -1; // 91 
            DecMap[i++] = -1; // 92 
            DecMap[i++] = -1; // 93 
            DecMap[i++] = -1; // 94 
            DecMap[i++] = -1; // 95 
            DecMap[i++] = -1; // 96 
            DecMap[i++] = 26; // 97 
            DecMap[i++] = 27; // 98 
            DecMap[i++] = 28; // 99 
            DecMap[i++] = 29; // 100 
            DecMap[i++] = 30; // 101 
            DecMap[i++] = 31; // 102 
            DecMap[i++] = 32; // 103 
            DecMap[i++] = 33; // 104 
            DecMap[i++] = 34; // 105 
            DecMap[i++] = 35; // 106 
            DecMap[i++] = 36; // 107 
            DecMap[i++] = 37; // 108 
            DecMap[i++] = 38; // 109 
            DecMap[i++] = 39; // 110 
            DecMap[i++] = 40; // 111 
            DecMap[i++] = 41; // 112 
            DecMap[i++] = 42; // 113 
            DecMap[i++] = 43; // 114 
            DecMap[i++] = 44; // 115 
            DecMap[i++] = 45; // 116 
            DecMap[i++] = 46; // 117 
            DecMap[i++] = 47; // 118 
            DecMap[i++] = 48; // 119 
            DecMap[i++] = 49; // 120 
            DecMap[i++] = 50; // 121 
            DecMap[i++] = 51; // 122 
        }

        /// <summary>
        /// Decodes octets[start, start + length). Skipped bytes do not count toward a group. Worked
        /// example: the values 19, 22, 5 and 46 give (19&lt;&lt;2)|(22&gt;&gt;4) = 77,
        /// ((22&lt;&lt;4)|(5&gt;&gt;2)) &amp; 0xff = 97 and ((5&lt;&lt;6)|46) &amp; 0xff = 110.
        /// </summary>
        public byte [] Decode(byte [] octets, int start, int length)
        {
            int end = length + start;
            ByteBuilder os = new ByteBuilder();
            int    i  = start;

            while (i < end)
            {
                while (m_SeqLen < 4)
                {
                    // Input ran out mid-group, so the partial values stay in m_SeqBuffer for the
                    // next call and only the groups completed in this call are emitted.
                    if (i >= end)
                    {
                        return os.C();
                    }

                    // Bytes of 128 or more would index past the table, so the length test comes
                    // first; byte is unsigned, so a negative index cannot occur.
                    if ((octets[i] < DecMapLen) && (DecMap[octets[i]] >= 0))
                    {
                        m_SeqBuffer[m_SeqLen++] = DecMap[octets[i]];
                    }

                    i++;
                }

                // we have one complete sequence and need to decode it
                {
                    // First output byte: the six bits of value 0 followed by the top two bits of
                    // value 1, with the mask dropping bits shifted above bit 7.
                    byte oneByte = (byte)(((m_SeqBuffer[0] << 2) | (m_SeqBuffer[1] >> 4)) & 0xff);

                    // nZeros is the number of bytes this group yields: 1 when slots 2 and 3 both
                    // hold 99, 2 when only slot 3 does, otherwise 3.
                    int  nZeros = (m_SeqBuffer[3] == 99) ?
                                    ((m_SeqBuffer[2] == 99) ?
                                      1 : 2) :
                                    3;

                    switch (nZeros)
                    {
                        case 1:  // ==
                            os.p(oneByte);
                            break;
                        case 2:  // =
                            os.p(oneByte);
                            // Second byte: the low four bits of value 1 followed by the top four
                            // bits of value 2.
                            os.p((byte)(((m_SeqBuffer[1] << 4) | (m_SeqBuffer[2] >> 2)) & 0xff));
                            break;
                        case 3:  // no padding
                            os.p(oneByte);
                            os.p((byte)(((m_SeqBuffer[1] << 4) | (m_SeqBuffer[2] >> 2)) & 0xff));
                            // Third byte: the low two bits of value 2 followed by value 3, which,
                            // being 0 to 63, passes the inner mask unchanged.
                            os.p((byte)(((m_SeqBuffer[2] << 6) | (byte)(0xff & (m_SeqBuffer[3]))) & 0xff));
                            break;
                    }
                }

                // Without this reset m_SeqLen stays 4, the inner loop is skipped, i never advances
                // and the outer loop does not end.
                m_SeqLen = 0;
            }

            return os.C();
        }
    }


    /// <summary>
    /// Splits a chunked stream around BeginMarker and EndMarker. m_GotAllData is true until the
    /// header check is settled, and m_GotCompleteCms turns true once all of BeginMarker has
    /// matched, which moves later calls to the footer search.
    /// </summary>
    sealed class PemCmsReader
    {
        bool              m_GotAllData    = true;
        bool              m_GotCompleteCms = false;
        byte []           m_FilteredData  = null;
        int               m_StartOffset   = 0;
        int               m_DataLen       = 0;
        ByteBuilder       m_buf           = new ByteBuilder();

        public static byte [] BeginMarker = AsciiBytes.up("-----BEGIN CMS-----");
        public static byte [] EndMarker = AsciiBytes.up("-----END CMS-----");

        public byte [] GetData()
        {
            return m_FilteredData;
        }

        public int GetOffset()
        {
            return m_StartOffset;
        }

        public int GetRemaining()
        {
            return m_DataLen;
        }

        public bool IsFinished()
        {
            return m_GotCompleteCms;
        }

        /// <summary>
        /// Returns true when this call set the window. If the header check fails, m_GotAllData is
        /// cleared while m_GotCompleteCms stays false, so every later call skips both phases and
        /// returns false without touching the window.
        /// </summary>
        public bool ProcessChunk(byte [] data, int offset, int count)
        {
            bool result = false;

            if (m_GotAllData)
            {                               // looking for the PEM header
                // Takes only as many bytes as the marker still lacks, capped at count, so a marker
                // split across chunks is gathered over several calls while m_GotAllData stays
                // true.
                int sizeToAdd = BeginMarker.Length - m_buf.S();

                if (count < sizeToAdd)
                {
                    sizeToAdd = count;
                }

                m_buf.a(data, offset, offset + sizeToAdd);

                if (ByteBuilder.g(BeginMarker, m_buf.C()))
                {                      // yes, found the PEM header
                    // A partial match leads to the else branch, which reports a zero-length window
                    // so that the next chunk continues the match.
                    if (m_buf.S() == BeginMarker.Length)
                    {
                        m_GotCompleteCms = true;
                        m_GotAllData     = false;
                        m_buf.p();

                        // After the marker bytes are skipped, offset and count describe the rest
                        // of the chunk, and the footer phase below examines it in this same call.
                        offset += sizeToAdd;
                        count  -= sizeToAdd;

                        m_FilteredData = data;
                        m_StartOffset  = offset;
                        m_DataLen      = count;
                        result         = true;
                    }
                    else
                    {
                        m_FilteredData = ByteConstants.M;
                        m_StartOffset  = m_DataLen = 0;
                        return true;
                    }
                }
                else
                {                                   // not PEM data
                    // The header phase ends for good here. Because m_GotCompleteCms stays false,
                    // the footer phase never runs for this reader.
                    m_GotAllData = false;

                    if (sizeToAdd == m_buf.S())
                    {
                        result = false;
                    }
                    else
                    {
                        m_buf.a(data, offset + sizeToAdd, offset + count);
                        m_FilteredData = m_buf.C();

                        m_StartOffset  = 0;
                        m_DataLen      = m_FilteredData.Length;
                        result         = true;
                    }
                }

                m_buf.p();
            }

            if (m_GotCompleteCms)
            {                               // looking for the PEM footer
                // A nonzero m_buf.S() takes the carry-over path, where this call reports a
                // zero-length window and returns true.
                if (m_buf.S() > 0)
                {
                    m_buf.a(data, offset, offset + count);

                    if (m_buf.S() > EndMarker.Length)
                    {
                        // Every byte that m_buf.nO(EndMarker.Length) yields must be a space, tab,
                        // CR or LF; any other byte throws CodecException 10000.
                        byte [] tmpData = m_buf.nO(EndMarker.Length);

                        for (int i = 0; i < tmpData.Length; i++)
                        {
                            if (tmpData[i] != (byte)' ' && tmpData[i] != (byte)'\t' &&
                               tmpData[i] != (byte)'\r' && tmpData[i] != (byte)'\n')
                            {
                                throw new CodecException(10000, "Invalid PEM data.");
                            }
                        }

                        m_buf.g(EndMarker.Length);
                    }

                    m_FilteredData = ByteConstants.M;
                    m_StartOffset  = m_DataLen = 0;

                    return true;
                }

                // Only the last EndMarker.Length + 8 bytes are scanned for a '-'. With the 17-byte
                // EndMarker, offset 0 and count 100, end = max(0, 75) = 75, so bytes 75 to 99 are
                // checked; for a count under 25 the scan starts at offset.
                int end = System.Math.Max(offset, offset + count - EndMarker.Length - 8);

                for (int i = end;  i < offset + count;  i++)
                {
                    // The first '-' in that range ends the payload: the window runs from offset up
                    // to i, and the bytes from i onward are passed to m_buf.a.
                    if (data[i] == (byte)'-')
                    {
                        m_buf.a(data, i, offset + count);

                        if (m_buf.S() > EndMarker.Length)
                        {
                            byte [] tmpData = m_buf.nO(EndMarker.Length);

                            for (int j = 0; j < tmpData.Length;  j++)
                            {
                                if (tmpData[j] != (byte)' ' && tmpData[j] != (byte)'\t' &&
                                   tmpData[j] != (byte)'\r' && tmpData[j] != (byte)'\n')
                                {
                                    throw new CodecException(10000, "Invalid PEM data.");
                                }
                            }

                            m_buf.g(EndMarker.Length);
                        }

                        m_FilteredData = data;
                        m_StartOffset  = offset;
                        m_DataLen      = i - offset;
                        return true;
                    }
                }
            }

            // True here only when the header completed during this call; false means the window
            // was left as the previous call set it.
            return result;
        }
    }


    /// <summary>
    /// Mirrors every write to the ContentType and the DataSink, tagging each sink call with m_Msg;
    /// either target may be null and is then skipped.
    /// </summary>
    sealed class TeeStream : ContentType
    {
        private DataSink m_loggerFacade = null;
        /// <summary>
        /// One-byte buffer reused by every WriteByte call instead of allocating one per byte.
        /// </summary>
        private byte [] m_ID        = new byte[1];
        private string  m_Msg       = null;
        private ContentType m_FileStream = null;

        public TeeStream(ContentType fs, DataSink loggerFacade, string msg)
        {
            m_loggerFacade = loggerFacade;
            m_Msg    = msg;
            m_FileStream = fs;
        }

        /// <summary>
        /// The stream receives value as given, but the sink gets only its low eight bits; for
        /// example, 0x1FF reaches the sink as 0xFF.
        /// </summary>
        public override void WriteByte(int value)
        {
            if (m_FileStream != null)
            {
                m_FileStream.WriteByte(value);
            }

            if (m_loggerFacade != null)
            {
                m_ID[0] = (byte)(value & 0xFF);
                m_loggerFacade.V(m_Msg, m_ID, 0, 1);
            }
        }
        public override void Write(byte[] buffer)
        {
            // A null buffer throws NullReferenceException at buffer.Length before either target is
            // written.
            this.Write(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// The ContentType is written first, so if it throws, the sink never sees these bytes.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (m_FileStream != null)
            {
                m_FileStream.Write(buffer, offset, count);
            }

            if (m_loggerFacade != null)
            {
                m_loggerFacade.V(m_Msg, buffer, offset, count);
            }
        }
        /// <summary>
        /// Only the wrapped ContentType is flushed; the DataSink is not touched.
        /// </summary>
        public override void Flush()
        {
            if (m_FileStream != null)
            {
                m_FileStream.Flush();
            }
        }
        /// <summary>
        /// Closing reaches only the ContentType; the DataSink stays open to the caller.
        /// </summary>
        public override void Close()
        {
            if (m_FileStream != null)
            {
                m_FileStream.Close();
            }
        }

    }
}
