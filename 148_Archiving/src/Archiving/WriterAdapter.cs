using System.Diagnostics.CodeAnalysis;

namespace Archiving {
    /// <summary>
    /// Sends character writes to an HtmlWriter buffer.
    /// </summary>
    internal class WriterAdapter : ICharSink {
        /// <summary>
        /// Appends an array of chars to the buffer.
        /// </summary>
        public void Write(char[] c) {
            // Throws if c is null.
            this.buffer.hl(c, 0, c.Length);
        }

        /// <summary>
        /// Appends an array of chars to the buffer.
        /// </summary>
        public void Write(char[] c, int d, int e) {
            this.buffer.hl(c, d, e);
        }

        /// <summary>
        /// Sets the length of the buffer to zero.
        /// </summary>
        public void Flush() {
            // Flush clears the buffer instead of pushing its content on.
            this.buffer.pv(0);
        }

        /// <summary>
        /// Releases the buffer.
        /// </summary>
        public void Release() {
            // Any write after Release fails because the buffer is null.
            this.buffer = null;
        }

        /// <summary>
        /// The actual buffer containing the characters that have
        /// been stored.
        /// </summary>
        HtmlWriter buffer = new HtmlWriter();
    }
}
