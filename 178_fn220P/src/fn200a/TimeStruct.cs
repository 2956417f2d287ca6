namespace fn200a
{
    /// <summary>Maps time.</summary>
    internal struct TimeStruct
    {
        /// <summary>Hour.</summary>
        public ushort n;
        /// <summary>Minute.</summary>
        public ushort j;
        /// <summary>Second.</summary>
        public ushort W;
    }
}
