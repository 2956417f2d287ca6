/*
 * Describes one coder: its id, method name, the two counts Coder uses to size its stream lists,
 * and its property bytes. Every instance starts with the LZMA values.
 */
namespace QueryRewriting {
    internal sealed class CoderInfo {
        internal string methodName;
        internal int flags;
        internal int minorVersion;
        internal long coderId;
        internal byte[] properties;
        /// <summary>
        /// Initializes a new instance of the <see cref="CoderInfo"/> class for the LZMA coder.
        /// </summary>
        internal CoderInfo() {
            this.methodName = "LZMA";
            flags = 1;
            this.minorVersion = 1;
            coderId = 196865L;
            properties = Constants.edg;
        }

        /// <summary>
        /// Gets whether both stream counts are one.
        /// </summary>
        /// <returns><c>true</c> if both counts are one.</returns>
        internal bool IsDefault() {
            // Example: a freshly built instance has both counts at 1 and returns true.
            bool result = flags == 1 && this.minorVersion == 1;
            return result;
        }
        /// <summary>
        /// Creates the coder information for the specified coder id.
        /// </summary>
        /// <param name="id">The coder id.</param>
        public static CoderInfo FromId(long id) {
            // Only coderId and methodName change, while flags, minorVersion and properties keep
            // the constructor's values.
            CoderInfo info = new CoderInfo();
            info.coderId = id;
            info.methodName = cfB.P(id);
            CoderInfo result = info;
            return result;
        }
    }
}
