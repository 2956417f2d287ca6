/*
 * Converts data read from InputStream and writes the result to OutputStream, with one method per
 * format: Base32 decoding, percent-style escaping and unescaping, BinHex, Base64 and uuencode
 * output. The percent unescaper and the BinHex and Base64 encoders first gather the whole input in
 * a ByteAccumulator and then convert it in one call. The Base32 decoder, the escaper and the
 * uuencoder work through the input in chunks. Each conversion method calls ReportProgress as it
 * reads. The text stored through SetSource adds characters that the escaper writes unchanged.
 */
using System;
using System.Globalization;
using MelmeTro.core;
using MelmeTro.core.j2cs;

namespace Codec
{
    internal sealed partial class Base64EncodeStream : ConfigSettings
    {
        /// <summary>
        /// Collects eight symbols per group, skipping any input byte whose table entry is negative,
        /// so separators and line breaks are ignored. The table has two halves, and the
        /// extended-hex alphabet reads from the half starting at 128. A trailing entry of 99 marks
        /// padding and is trimmed before decoding. Lengths 2, 4, 5, 7 and 8 produce 1, 2, 3, 4 and
        /// 5 bytes. Lengths 1, 3 and 6 produce nothing. When input runs out, an incomplete group is
        /// dropped.
        /// </summary>
        internal void DecodeBase32()
        {
            sbyte[] group = new sbyte[8];
            int tableOffset = IsExtendedHex() ? 128 : 0;
            byte[] buffer = new byte[65536];
            int position = 0;
            int count = 0;
            while (true)
            {
                int filled = 0;
                while (filled < 8)
                {
                    if (position >= count)
                    {
                        position = 0;
                        count = InputStream.Read(buffer);
                    }
                    this.ReportProgress();
                    if (count <= 0)
                    {
                        return;
                    }
                    int ch = buffer[position++];
                    // The first condition keeps ch inside one half of the table.
                    if (ch < decodeTableSize2 / 2 && decodeTable2[ch + tableOffset] >= 0)
                    {
                        group[filled++] = decodeTable2[tableOffset + ch];
                    }
                }
                int length = 8;
                while (group[length - 1] == 99)
                {
                    length--;
                }
                switch (length)
                {
                    case 2:
                        // For example, symbols 1 and 4 give (1<<3 | 4>>2) = 8|1 = 9. Each later
                        // byte takes its remaining bits from the next symbols in the same way.
                        this.OutputStream.Write((group[0] << 3 | group[1] >> 2) & 255);
                        break;
                    case 4:
                        this.OutputStream.Write((group[0] << 3 | group[1] >> 2) & 255);
                        this.OutputStream.Write((group[1] << 6 | group[2] << 1 | group[3] >> 4) & 255);
                        break;
                    case 5:
                        this.OutputStream.Write((group[0] << 3 | group[1] >> 2) & 255);
                        this.OutputStream.Write((group[1] << 6 | group[2] << 1 | group[3] >> 4) & 255);
                        this.OutputStream.Write((group[3] << 4 | group[4] >> 1) & 255);
                        break;
                    case 7:
                        this.OutputStream.Write((group[0] << 3 | group[1] >> 2) & 255);
                        this.OutputStream.Write((group[1] << 6 | group[2] << 1 | group[3] >> 4) & 255);
                        this.OutputStream.Write((group[3] << 4 | group[4] >> 1) & 255);
                        this.OutputStream.Write((group[4] << 7 | group[5] << 2 | group[6] >> 3) & 255);
                        break;
                    case 8:
                        this.OutputStream.Write((group[0] << 3 | group[1] >> 2) & 255);
                        this.OutputStream.Write((group[1] << 6 | group[2] << 1 | group[3] >> 4) & 255);
                        this.OutputStream.Write((group[3] << 4 | group[4] >> 1) & 255);
                        this.OutputStream.Write((group[4] << 7 | group[5] << 2 | group[6] >> 3) & 255);
                        this.OutputStream.Write((group[6] << 5 | (byte)group[7]) & 255);
                        break;
                }
            }
        }

        public string GetSource()
        {
            return this.options.ErrorMessage;
        }

        /// <summary>
        /// The stored text is read by EncodeQuotedPrintable as a list of extra characters to leave
        /// unescaped.
        /// </summary>
        public void SetSource(string b)
        {
            this.options.ErrorMessage = b;
        }

        internal void EncodeQuotedPrintable()
        {
            // Copies PrintableMap so that adding characters from the source text does not change
            // the shared map. The map is indexed by ch - 32, so it must hold at least 96 entries.
            bool[] allowed = new bool[this.PrintableMap.Length];
            SystemUtils.CopyArray(PrintableMap, 0, allowed, 0, allowed.Length);
            string source = this.options.ErrorMessage;
            for (int index = 0; index < source.Length; index++)
            {
                char ch = source[index];
                // Characters outside 32..127 in the source text are ignored.
                if (ch >= 32 && ch < 128)
                {
                    allowed[ch - 32] = true;
                }
            }
            char[] digits = base.IsLocked ? HexDigits : UpperHexDigits;
            byte[] buffer = new byte[4096];
            byte[] escape = new byte[3];
            // Every escape is written as '%' followed by two hex digits. IsLocked chooses between
            // the two digit sets.
            escape[0] = 37;
            int read;
            while ((read = InputStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int index = 0; index < read; index++)
                {
                    byte value = buffer[index];
                    if (value >= 32 && value < 128 && allowed[value - 32])
                    {
                        this.OutputStream.Write(value);
                    }
                    else
                    {
                        // For byte 0x0A this writes '%', digits[0] and digits[10].
                        escape[1] = (byte)digits[value >> 4 & 15];
                        escape[2] = (byte)digits[value & 15];
                        this.OutputStream.Write(escape, 0, 3);
                    }
                }
                this.ReportProgress();
            }
        }

        internal void DecodePercent()
        {
            ByteAccumulator collected = new ByteAccumulator();
            byte[] buffer = new byte[1000];
            int read;
            // The whole input is gathered before decoding, so an escape that spans two reads is
            // still seen whole.
            while ((read = InputStream.Read(buffer)) != -1)
            {
                this.ReportProgress();
                collected.PushRange(buffer, 0, read);
            }
            string text = DataConverter.BytesToString(collected.ToArray());
            for (int position = 0; position < text.Length; position++)
            {
                char ch = text[position];
                int value = ch;
                if (ch == '%')
                {
                    try
                    {
                        // If fewer than two characters follow the '%', Substring throws. If the
                        // pair is not hex, Parse throws. In both cases the catch writes the '%'
                        // itself and the following characters are handled normally. Because
                        // HexNumber allows surrounding white space, a pair such as " A" also
                        // parses. For "%41", value becomes 65 and position skips the two digits.
                        value = int.Parse(text.Substring(position + 1, 2), NumberStyles.HexNumber);
                        position += 2;
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (ch == '+')
                {
                    value = 32;
                }
                this.OutputStream.Write(value);
            }
        }

        internal void EncodeBinHex()
        {
            ByteAccumulator collected = new ByteAccumulator();
            byte[] buffer = new byte[1000];
            int read;
            while ((read = InputStream.Read(buffer)) != -1)
            {
                this.ReportProgress();
                collected.PushRange(buffer, 0, read);
            }
            // The BinHex text is passed through DataConverter.DecodeString with a value from
            // NumberHelper.GetText before it is written.
            this.OutputStream.Write(DataConverter.DecodeString(DataConverter.ToBinHex(collected.ToArray()), NumberHelper.GetText(14, 0, 1108396221)));
        }

        internal void EncodeBase64()
        {
            ByteAccumulator collected = new ByteAccumulator();
            byte[] buffer = new byte[1000];
            int read;
            while ((read = InputStream.Read(buffer)) != -1)
            {
                this.ReportProgress();
                collected.PushRange(buffer, 0, read);
            }
            // The Base64 conversion takes a second argument from NumberHelper.GetText, and the
            // result is turned into bytes before it is written.
            this.OutputStream.Write(DataConverter.StringToBytes(DataConverter.ToBase64(collected.ToArray(), NumberHelper.GetText(0, 4, 1108396217))));
        }

        internal void EncodeUuencode()
        {
            // The header joins three fixed strings with cachePath and options.Label.
            string[] header = new string[5];
            header[0] = BlockTransformer.DecodeString(208580341, null, 4, 6);
            header[1] = this.cachePath;
            header[2] = BlockTransformer.DecodeString(208579613, null, 28, 0);
            header[3] = this.options.Label;
            header[4] = BlockTransformer.DecodeString(208576567, null, 1, 0);
            this.OutputStream.Write(DataConverter.StringToBytes(DialogHelper.JoinStrings(header, '϶', 991)));
            int read;
            // Reads up to 45 bytes per output line.
            while ((read = InputStream.Read(InputBuffer, 0, 45)) != -1)
            {
                this.ReportProgress();
                // Zeroing the two bytes after the data lets a final group of one or two bytes be
                // encoded as a full triple. This requires InputBuffer to hold read + 2 bytes.
                InputBuffer[read] = 0;
                InputBuffer[read + 1] = 0;
                // The first character of each line encodes the byte count. A full line of 45 bytes
                // gives 77.
                OutputBuffer[0] = (byte)(read + 32);
                InputOffset = 0;
                OutputLength = 1;
                while (InputOffset < read)
                {
                    int value = InputBuffer[InputOffset] >> 2;
                    // A six-bit value of 0 is written as 96 rather than 32, so no line holds a
                    // space. The other values are offset by 32.
                    OutputBuffer[OutputLength++] = (byte)(value == 0 ? 96 : value + 32);
                    value = (InputBuffer[InputOffset] & 3) << 4 | (InputBuffer[InputOffset + 1] & 255) >> 4;
                    OutputBuffer[OutputLength++] = (byte)(value == 0 ? 96 : value + 32);
                    value = (InputBuffer[InputOffset + 1] & 15) << 2 | (InputBuffer[InputOffset + 2] & 255) >> 6;
                    OutputBuffer[OutputLength++] = (byte)(value == 0 ? 96 : value + 32);
                    value = InputBuffer[InputOffset + 2] & 63;
                    OutputBuffer[OutputLength++] = (byte)(value == 0 ? 96 : value + 32);
                    InputOffset = InputOffset + 3;
                }
                // A full line is the count character, 60 data characters and CR LF, which is 63
                // bytes in OutputBuffer.
                OutputBuffer[OutputLength++] = 13;
                OutputBuffer[OutputLength++] = 10;
                this.OutputStream.Write(OutputBuffer, 0, OutputLength);
            }
            // A closing trailer is written after the last line.
            this.OutputStream.Write(DataConverter.StringToBytes(ConfigSetting.Ⴅ(1, 233233652, typeof(Block40))));
        }
    }
}
