namespace owo220a {
    using System;

    /// <summary>
    /// Describes a result chunk.
    /// </summary>
    internal class ChunkInfo
    {

        /// <summary>
        /// The number of rows contained within the chunk.
        /// </summary>
        public int RowCount;

        /// <summary>
        /// The index of the chunk.
        /// </summary>
        public int Index;

        /// <summary>
        /// The size of the chunk in bytes.
        /// </summary>
        public int UncompressedSize;

        /// <summary>
        /// Url and CompressedSize carry no documented unit or format in the code shown.
        /// </summary>
        public string Url;
        public int CompressedSize;
    }
}
