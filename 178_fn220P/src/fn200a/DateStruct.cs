namespace fn200a
{
    /// <summary>Maps date.</summary>
    internal struct DateStruct
    {
        /// <summary>Year.</summary>
        public short n;
        /// <summary>Month.</summary>
        public ushort s;
        /// <summary>Day.</summary>
        public ushort R;
    }
}
