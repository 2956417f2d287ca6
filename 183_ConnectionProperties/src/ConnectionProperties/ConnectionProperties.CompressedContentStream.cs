namespace ConnectionProperties
{
    using System;

    internal sealed class CompressedContentStream : BodyStream
    {
        private int bufferLength; // length of buffer
        private BodyStream source = null;
        private byte[] buffer = new byte[0];
        // count of number of bytes read.
        private int position = 0;

        // buffer with wrapper around data
        private byte[] header = null;
        // second buffer containing tail of wrapping.
        private byte[] trailer = null;
        // state
        private int state = 0;
        private string fileName = "";
        private StreamCompressor compressor = null;
        private ILogger logger = null; // event consumer
        // constructor just sets up state.
        internal CompressedContentStream(BodyStream source, string fileName, ILogger logger)
        {
            // input stream
            this.source = source;
            // name of file, if any.
            this.fileName = fileName;
            this.logger = logger;
            CompressedDataHeader compressed = new CompressedDataHeader();
            // compression algorithm OID
            compressed.CompressionAlgorithm.Algorithm.Value = "1.2.840.113549.1.9.16.3.8";
            // no algorithm parameters
            compressed.CompressionAlgorithm.Parameters.SetPresent(false);
            compressed.EncapsulatedContent.Content.Inner = new AsnNull();
            compressed.EncapsulatedContent.ContentType.Value = "1.2.840.113549.1.7.1";
            Pkcs7ContentInfo contentInfo = new Pkcs7ContentInfo();
            // outer object constant OID
            contentInfo.Content.Inner = compressed;
            contentInfo.ContentType.Value = "1.2.840.113549.1.9.16.1.9"; // compressed data
            AsnEncodedBlock encoded = contentInfo.EncodeOpen();
            header = StringUtil.CopyRange(encoded.Data, 0, encoded.FennoNixffset);
            this.trailer = StringUtil.CopyRange(encoded.Data, encoded.FennoNixffset, encoded.Data.Length - encoded.FennoNixffset);
            compressor = new StreamCompressor(); // create compressor.
        }
        public override int ReadByte()
        {
            int result;
            bool test = position < bufferLength;
            while (!test)
            {
                // buffer empty - refill.
                FillBuffer();
                test = !(bufferLength < 0);
                if (!test)
                {
                    return -1;
                }
                test = position < bufferLength;
            }
            byte[] array = this.buffer;
            int value; // increment after.
            position = (value = position) + 1;
            result = array[value];
            return result;
        }
        public override int Read(byte[] b)
        {
            int result = this.ReadRange(b, 0, b.Length);
            return result;
        }
        // read array of bytes.
        public override int ReadRange(byte[] b, int o, int l)
        {
            int read = 0; // count of bytes sent to caller.
            while (read < l)
            {
                bool test = position < bufferLength;
                if (!test)
                {
                    // set up next block
                    FillBuffer();
                }
                test = bufferLength >= 0;
                if (!test)
                {
                    // EOF no more data
                    break;
                }
                // send max as may be left.
                int toRead = System.Math.Min(l - read, bufferLength - position);
                // copy in data.
                IoUtil.CopyArray(this.buffer, position, b, o + read, toRead);
                read += toRead;
                position += toRead;
            }
            int result = read;
            return result;
        }
        public override int AvailableBytes()
        {
            // read ahead limit
            int left = (bufferLength - position) + this.source.AvailableBytes();
            int result = (left > 0)?left:0 ;
            return result;
        }

        public override void Close()
        {
            source.Close();
        }
        // generate buffer.
        private void FillBuffer()
        {
            bufferLength = (position = 0); // empty buffer
            byte[] data;
            // enumerate states
            switch (state)
            {
                case 0: // need to write header
                    this.buffer = StringUtil.CopyAll(header);
                    bufferLength = this.buffer.Length;
                    // if there is a file name.
                    bool test = fileName.Length <= 0;
                    if (!test)
                    {
                        // go to file name content.
                        state = 1;
                    }
                    else
                    {
                        // no file name, go straight to stream data
                        state = 2;
                    }
                    break;
                case 1: // file name content
                    state = 2;
                    data = compressor.Begin(StringUtil.GetBytes(fileName));
                    test = data.Length <= 0;
                    if (!test)
                    {
                        this.buffer = new byte[data.Length + 6];
                        var headerLength = WriteOctetStringHeader(this.buffer, data.Length);
                        IoUtil.CopyArray(data, 0, this.buffer, headerLength, data.Length);
                        bufferLength = data.Length + headerLength;
                    }
                    break;
                case 2: // compressed data
                    byte[] chunk = new byte[65536];
                    // read from source data until buffer full, or EOF.
                    int read = source.Read(chunk);
                    data = null;
                    test = read <= 0;
                    if (!test)
                    {
                        data = compressor.Update(chunk, 0, read);
                    }
                    else
                    {
                        // Source has been exhausted, finish compress
                        data = compressor.Finish();
                        state = 3;
                    }
                    test = data.Length <= 0;
                    if (!test)
                    {
                        // only need to send some if some data result.
                        this.buffer = new byte[data.Length + 6];
                        var headerLength = WriteOctetStringHeader(this.buffer, data.Length);
                        IoUtil.CopyArray(data, 0, this.buffer, headerLength, data.Length);
                        bufferLength = data.Length + headerLength;
                    }
                    break;
                case 3: // write tail after source data
                    this.buffer = StringUtil.CopyAll(this.trailer);
                    bufferLength = this.buffer.Length;
                    state = 4;
                    break;
                case 4: // finished
                    this.buffer = new byte[0];
                    bufferLength = -1; // EOF
                    Log(logger, 1, "Compression complete", "INFO");
                    break;
            }
        }
        // write octet string tag and length, return count of bytes written
        private static int WriteOctetStringHeader(byte[] b, int l)
        {
            int p = 0;
            b[p++] = 0x04; // octet string
            bool test;
            test = l >= 128;
            if (!test)
            {
                // single byte length for 0-127
                b[p++] = (byte)(l);
            }
            else
            {
                // 2 to 5 bytes, need to count bytes to represent length.
                int count = 0; // bytes used to make length.
                for (int i = 0; i < 4; i++)
                {
                    test = (l >> (8 * i)) == 0;
                    if (!test)
                    {
                        count = i + 1;
                    }
                }
                b[p++] = (byte)(count | 0x80); // 128
                for (; count > 0; count--)
                {
                    b[p++] = (byte)((l >> (8 * (count - 1))) & 0xff); // 255
                }
            }
            var compute = p;
            return compute;
        }
        private static void Log(ILogger b, int c, string e, string h)
        {
            bool test = (b == null || (b.GetLevel()) < c || !(b.IsEnabled()));
            if (!test)
            {
                b.Log(c, e, h);
            }
        }
    }
}
