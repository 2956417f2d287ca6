/*
 * Wraps LZMA decoding and encoding as coders. Each caches the streams given for index 0 and, in
 * Code, passes them to Mpg or MpX with the sizes reported by the stream wrappers. Streams must be
 * set before Code runs, since the cached fields are null until then. The encoder keeps its
 * properties after each run for GetProperties, and its level picks the dictionary size and the
 * fast byte count.
 */
namespace QueryRewriting {
    /// <summary>
    /// The LZMA decoding coder.
    /// </summary>
    internal sealed class LzmaDecodingCoder : Coder {
        private ByteStream input;
        private ByteStream output;
        private byte[] properties;
        /// <summary>
        /// Initializes a new instance of the <see cref="LzmaDecodingCoder"/> class with the LZMA coder id.
        /// </summary>
        public LzmaDecodingCoder() : base(196865L) {
            // Intentionally left blank.
        }

        ///<inheritdoc/>
        public override void Code() {
            // Both sizes come from the base lists, so SetInputStream and SetOutputStream must
            // already have been called for index 0.
            long inSize = GetInputStream(0).Vyy();
            long outSize = GetOutputStream(0).Vyy();
            try {
                Mpg decoder = new Mpg();
                // Null or empty properties leave the decoder without VTX; otherwise VTX receives
                // them before decoding.
                bool noProperties = properties == null || !(properties.Length>0);
                if (!noProperties) {
                    decoder.VTX(properties);
                }
                // An IOException becomes PgpException, and other exceptions pass through
                // unchanged.
                decoder.KK((System.IO.Stream)this.input,(System.IO.Stream)this.output, inSize, outSize, null);
            }
            catch(System.IO.IOException ex) {
                throw new PgpException((System.Exception)ex);
            }
        }

        ///<inheritdoc/>
        public override void SetProperties(byte[] data) {
            properties = data;
        }

        ///<inheritdoc/>
        public override void SetInputStream(int index, cfa stream) {
            base.SetInputStream(index, stream);
            // The stream from Vyl() is cached for Code after the base list is updated.
            this.input = stream.Vyl();
        }

        ///<inheritdoc/>
        public override void SetOutputStream(int index, cff stream) {
            base.SetOutputStream(index, stream);
            this.output = stream.VyQ();
        }
    }

    /// <summary>
    /// The LZMA encoding coder.
    /// </summary>
    internal sealed class LzmaEncodingCoder : Coder {
        private ByteStream input;
        private ByteStream output;
        /// <summary>
        /// Stays null until Code runs, and GetProperties returns an empty array until then.
        /// </summary>
        private byte[] properties = null;
        /// <summary>
        /// Level 1 is used when no level is set, which ConfigureEncoder treats like any level at or
        /// below 1.
        /// </summary>
        private int level = 1;
        /// <summary>
        /// Initializes a new instance of the <see cref="LzmaEncodingCoder"/> class with the LZMA coder id.
        /// </summary>
        public LzmaEncodingCoder() : base(196865L) {
            // Intentionally Left Blank.
        }

        ///<inheritdoc/>
        public override byte[] GetProperties() {
            byte[] result;
            bool noProperties = properties == null;
            if (!noProperties) {
                result = properties;
            }
            else {
                result = new byte[0];
            }
            return result;
        }

        /// <summary>
        /// Sets the compression level.
        /// </summary>
        public new void GetOutputStream(int value) {
            // Hides the base method of the same name and only stores the level read by
            // ConfigureEncoder.
            level = value;
        }

        ///<inheritdoc/>
        public override void SetInputStream(int index, cfa stream) {
            base.SetInputStream(index, stream);
            this.input = stream.Vyl();
        }

        ///<inheritdoc/>
        public override void SetOutputStream(int index, cff stream) {
            base.SetOutputStream(index, stream);
            this.output = stream.VyQ();
        }

        ///<inheritdoc/>
        public override void Code() {
            long inSize = GetInputStream(0).Vyy();
            long outSize = base.GetOutputStream(0).Vyy();
            MpX encoder;
            ByteBuffer3 buffer;
            // An output size of 0 is passed to the encoder as -1.
            bool known = !(outSize==0L);
            if (!known) {
                outSize = -1L;
            }
            try {
                encoder = new MpX();
                this.ConfigureEncoder(encoder);
                encoder.KK((System.IO.Stream)this.input,(System.IO.Stream)this.output, inSize, outSize, null);
                try {
                    buffer = new ByteBuffer3();
                    // After encoding, the encoder writes its properties into a memory buffer, and
                    // its bytes replace the stored properties.
                    encoder.VTH((System.IO.Stream)(ByteStream)buffer);
                    properties = buffer.t();
                }
                catch(System.IO.IOException ex) {
                    throw new PgpException((System.Exception)ex);
                }
            }
            catch(System.IO.IOException ex) {
                throw new PgpException((System.Exception)ex);
            }
        }

        /// <summary>
        /// Sets the dictionary size and fast byte count from the compression level.
        /// </summary>
        /// <param name="encoder">The encoder to configure.</param>
        private void ConfigureEncoder(MpX encoder) {
            // Level 1 or less gives 262144, 2 gives 1048576, 3 gives 16777216, 4 gives 33554432
            // with 64 fast bytes, and anything higher gives 67108864 with 64. Example: level 3
            // yields 16777216 and 32.
            int dictionarySize = 131072;
            int fastBytes = 32;
            bool high = level>1;
            if (!high) {
                dictionarySize = 262144;
            }
            else if (level == 2) {
                dictionarySize = 1048576;
            }
            else if (level == 3) {
                dictionarySize = 16777216;
            }
            else if (level == 4) {
                dictionarySize = 33554432;
                fastBytes = 64;
            }
            else {
                dictionarySize = 67108864;
                fastBytes = 64;
            }
            Mpv[] ids = new Mpv[2];
            ids[0] = Mpv.DictionarySize;
            ids[1] = Mpv.NumFastBytes;
            object[] values = new object[2];
            values[0] = dictionarySize;
            values[1] = fastBytes;
            // Both settings go to QH in one call, with ids and values paired by array position.
            encoder.QH(ids, values);
        }
    }
}
