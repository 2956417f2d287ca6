/*
 * Base class for coders: each holds a CoderInfo, input and output stream lists sized from that
 * info, and a name. CreateCoder maps a coder id to a concrete subclass and applies the info's
 * properties. Callers then set streams by index, run Code, and may call VerifySizes to confirm
 * every output was filled. Subclasses that cache a stream override the setters and call the base
 * first, so the lists and the cached values stay in step.
 */
namespace QueryRewriting {
    /// <summary>
    /// Base class of the archive coders.
    /// </summary>
    internal abstract class Coder {
        /// <summary>
        /// The information of this coder.
        /// </summary>
        private CoderInfo coderInfo;
        protected internal string outputName;
        /// <summary>
        /// Sized from info.flags in ApplyInfo, while outputStreams is sized from info.minorVersion.
        /// </summary>
        protected internal caH inputStreams = new caH();
        protected internal caB outputStreams = new caB();

        /// <summary>
        /// Runs the coder.
        /// </summary>
        public abstract void Code();

        /// <summary>
        /// Initializes a new instance of the <see cref="Coder"/> class with the specified coder information.
        /// </summary>
        /// <param name="info">The coder information.</param>
        protected internal Coder(CoderInfo info) {
            this.ApplyInfo(info);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Coder"/> class for the specified coder id.
        /// </summary>
        /// <param name="id">The coder id.</param>
        protected internal Coder(long id) {
            // FromId always starts from the LZMA defaults, so the stream counts and properties
            // come from those defaults whatever the id.
            CoderInfo info = CoderInfo.FromId(id);
            bool found = !(info == null);
            if (!found) {
                throw new PgpException(string.Concat((object)"Not supported coder id:",(object)id));
            }
            this.ApplyInfo(info);
        }

        /// <summary>
        /// Sets the coder information and sizes the stream lists.
        /// </summary>
        /// <param name="info">The coder information.</param>
        public void ApplyInfo(CoderInfo info) {
            // Both counts are 1 for every info built through CoderInfo's constructor or FromId.
            this.coderInfo = info;
            outputStreams.h(info.minorVersion);
            inputStreams.h(info.flags);
        }

        /// <summary>
        /// The coder information getter.
        /// </summary>
        /// <returns>The coder information.</returns>
        public CoderInfo GetCoderInfo() {
            CoderInfo info = this.coderInfo;
            return info;
        }

        /// <summary>
        /// Sets the input stream for the specified index.
        /// </summary>
        /// <param name="index">The index to set.</param>
        /// <param name="stream">The stream to set for the given index.</param>
        public virtual void SetInputStream(int index, cfa stream) {
            inputStreams.i(index, stream);
        }

        /// <summary>
        /// Sets the output stream for the specified index.
        /// </summary>
        /// <param name="index">The index to set.</param>
        /// <param name="stream">The stream to set for the given index.</param>
        public virtual void SetOutputStream(int index, cff stream) {
            outputStreams.i(index, stream);
        }
        /// <summary>
        /// Gets the output stream for the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The output stream.</returns>
        public cff GetOutputStream(int index) {
            cff stream = outputStreams.i(index);
            return stream;
        }

        /// <summary>
        /// Gets the input stream for the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The input stream.</returns>
        public cfa GetInputStream(int index) {
            cfa stream = inputStreams.B(index);
            return stream;
        }

        /// <summary>
        /// Checks that every output stream with a known size was written completely.
        /// </summary>
        /// <exception cref="PgpException">Thrown when an output stream is short.</exception>
        public void VerifySizes() {
            // Streams whose Vyy() is zero or negative are not checked. Example: Vyy() 100 with
            // Vyg() 80 throws, while Vyy() 0 never does.
            for (int i = 0; i < outputStreams.B(); i++) {
                cff stream = outputStreams.i(i);
                long size = stream.Vyy();
                if (size > 0L && stream.Vyg() < size) {
                    throw new PgpException("Code error");
                }
            }
        }

        /// <summary>
        /// Gets the coder properties.
        /// </summary>
        /// <returns>The properties.</returns>
        public virtual byte[] GetProperties() {
            // Returns a new empty array on each call; LzmaEncodingCoder overrides it to return the
            // properties from its last run.
            byte[] result = new byte[0];
            return result;
        }

        /// <summary>
        /// Sets the coder properties.
        /// </summary>
        /// <param name="data">The properties.</param>
        public virtual void SetProperties(byte[] data) {
            // Intentionally Left Blank.
        }

        /// <summary>
        /// Gets whether the coded data has an end marker.
        /// </summary>
        /// <returns><c>false</c> by default.</returns>
        public virtual bool HasEndMarker() {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Sets the name used by the coder.
        /// </summary>
        /// <param name="name">The name.</param>
        public virtual void SetFileName(string name) {
            // Stored for subclasses, since the base class never reads it.
            outputName = name;
        }

        /// <summary>
        /// Returns the number of output streams.
        /// </summary>
        /// <returns>The stream count, or 1 if there is no list.</returns>
        public int GetStreamCount() {
            int count;
            bool noStreams = outputStreams == null;
            if (!noStreams) {
                count = outputStreams.B();
            }
            else {
                count = 1;
            }
            return count;
        }

        /// <summary>
        /// Creates the coder for the specified coder information.
        /// </summary>
        /// <param name="info">The coder information.</param>
        /// <param name="encode">Indicates whether the coder encodes.</param>
        /// <returns>The coder, or <c>null</c> if the id is not supported.</returns>
        public static Coder CreateCoder(CoderInfo info, bool encode) {
            Coder coder = null;
            // Each recognised id maps to a fixed class, with encode choosing between two classes
            // for 196865 and 33. Both 50528515 and 3 build cfe with the info, while 197633 and
            // unknown ids return null. Example: id 0 yields cfv whatever encode is.
            if (196865L == info.coderId) {
                if (encode) {
                    coder = new LzmaEncodingCoder();
                }
                else {
                    coder = new LzmaDecodingCoder();
                }
            }
            else if (33L == info.coderId) {
                if (encode) {
                    coder = new cTs();
                }
                else {
                    coder = new cTM();
                }
            }
            else if (197633L == info.coderId) {
                return null;
            }
            else if (50528515L == info.coderId) {
                coder = new cfe(encode, info);
            }
            else if (3L == info.coderId) {
                coder = new cfe(encode, info);
            }
            else if (262658L == info.coderId) {
                coder = new cfl(encode);
            }
            else if (0L == info.coderId) {
                coder = new cfv();
            }
            else if (262408L == info.coderId) {
                coder = new cfw(encode);
            }
            else if (116459265L == info.coderId) {
                coder = new cTj(encode);
            }
            else {
                return null;
            }
            // The info's properties go through SetProperties, which the base ignores and
            // LzmaDecodingCoder keeps for decoding.
            if (coder != null) {
                coder.SetProperties(info.properties);
            }
            return coder;
        }
    }
}
