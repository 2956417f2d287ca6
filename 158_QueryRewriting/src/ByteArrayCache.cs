/*
 * Keeps byte arrays by string key in a Hashtable, so that a callback can hand the same bytes to
 * every cipher coder that uses the same path.
 */
namespace QueryRewriting {
    internal sealed class ByteArrayCache {
        /// <summary>
        /// The hashtable storing the values.
        /// </summary>
        private System.Collections.Hashtable entries = new System.Collections.Hashtable();
        /// <summary>
        /// Initializes a new instance of the <see cref="ByteArrayCache"/> class.
        /// </summary>
        public ByteArrayCache() {
        }

        /// <summary>
        /// Puts the specified name and value pair in the hashtable.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="data">The data.</param>
        public void Store(string key, byte[] data) {
            // Hashtable.Add throws ArgumentException for a key that is already present and
            // ArgumentNullException for a null key, so each key can be stored only once.
            this.entries.Add(key, data);
        }

        /// <summary>
        /// Gets the data for the specified name.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The byte array value, or <c>null</c> if none is stored.</returns>
        public byte[] Load(string key) {
            byte[] result;
            // A missing key gives null rather than an exception, and a stored null value also
            // comes back as null.
            bool missing = !this.entries.ContainsKey(key);
            if (!missing) {
                result = (byte[])this.entries[key];
            }
            else {
                result = null;
            }
            return result;
        }
    }
}
