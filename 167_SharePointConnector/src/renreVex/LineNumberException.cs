using System;

namespace renreVex {
    /// <summary>
    /// An <see cref="Exception"/> which contains the line number.
    /// </summary>
    internal sealed class LineNumberException : AlJ {
        /// <summary>
        /// Create a <see cref="LineNumberException"/>.
        /// </summary>
        /// <param name="line">The associated line number.</param>
        /// <param name="message">The exception message.</param>
        public LineNumberException(int line, string message) : base(line, message) { }
    }
}
