/*
 * Encodes its input through an LZMA encoder stream and then produces a one-byte property for the
 * dictionary size. The level from SetLevel picks the dictionary size before encoding starts. Code
 * reads the bound input in 1 MiB chunks into the encoder until a read returns zero or less.
 * BindInput and BindOutput must run before Code, since they store the wrappers it uses.
 */
using System;


using System.IO;



namespace DataProvider
{
    internal sealed class Lzma2Encoder : CoderFactory
    {
        public Lzma2Encoder() : base(33)
        {
        }

        /// <summary>
        /// properties is only filled by Code, so an empty array is returned before Code has
        /// finished.
        /// </summary>
        public override byte[] GetProperties()
        {
            byte[] data;
            if (properties != null)
            {
                data = properties;
            }
            else
            {
                data = new byte[0];
            }
            return data;
        }

        public void SetLevel(int value)
        {
            level = value;
        }

        public override void BindInput(int index, Coder input)
        {
            base.BindInput(index, input);
            inputStream = input.AsCprHandle();
        }

        public override void BindOutput(int index, IDataSink2 output)
        {
            base.BindOutput(index, output);
            outputStream = output.bXt();
        }

        public override void Code()
        {
            try
            {
                LzmaEncoderSettings settings = new LzmaEncoderSettings();
                ConfigureDictionary(settings);

                LzmaEncoderStream encoder = new LzmaEncoderStream(outputStream, settings);

                int chunkSize = 1048576;
                byte[] buffer = new byte[chunkSize];
                for (; ; )
                {
                    int read = inputStream.ReadInto(buffer, 0, chunkSize);
                    if (read <= 0)
                    {
                        break;
                    }
                    encoder.Write(buffer, 0, read);
                }
                encoder.cf();

                // The property is 0 when settings.j() is 0. Otherwise the dictionary size, raised
                // to at least 4096, is passed to DictionarySizer.q and lowered by 23.
                properties = new byte[1];
                if (settings.j() == 0)
                {
                    properties[0] = 0;
                }
                else
                {
                    int dictionarySize = Math.Max(settings.r(), 4096);
                    properties[0] = (byte)(DictionarySizer.q(dictionarySize - 1) - 23);
                }
            }
            catch (IOException ex)
            {
                throw new ArchiveException(ex);
            }
        }

        /// <summary>
        /// Level 1 or below gives 256 KiB, 2 gives 1 MiB, 3 gives 16 MiB, 4 gives 32 MiB and any
        /// higher level 64 MiB; the starting 128 KiB is always replaced. An LzmaException from
        /// applying the size is ignored, leaving settings as they were.
        /// </summary>
        private void ConfigureDictionary(LzmaEncoderSettings settings)
        {
            int dictionarySize = 1 << 17;
            if (level <= 1)
            {
                dictionarySize = 1 << 18;
            }
            else if (level == 2)
            {
                dictionarySize = 1 << 20;
            }
            else if (level == 3)
            {
                dictionarySize = 1 << 24;
            }
            else if (level == 4)
            {
                dictionarySize = 1 << 25;
            }
            else
            {
                dictionarySize = 1 << 26;
            }

            try
            {
                settings.p(dictionarySize);
            }
            catch (LzmaException)
            {
            }
        }

        private StreamWrapper inputStream;
        private StreamWrapper outputStream;
        private byte[] properties = null;
        private int level = 1;
    }
}
