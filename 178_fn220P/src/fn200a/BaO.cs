namespace fn200a
{
    /// <summary>Maps time.</summary>
    internal struct BaO
    {
        /// <summary>Hour.</summary>
        public ushort n;
        /// <summary>Minute.</summary>
        public ushort j;
        /// <summary>Second.</summary>
        public ushort W;
    }
}
