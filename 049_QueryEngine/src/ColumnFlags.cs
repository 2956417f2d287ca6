namespace QueryEngine
{
    /// <summary>
    /// A plain bag of per-column boolean attributes. Every flag starts false until a caller sets
    /// it.
    /// </summary>
    internal class ColumnFlags
    {
        //===============================================================================
        //*	Methods
        //===============================================================================

        public ColumnFlags()
        {
        }
        //===============================================================================
        //*	Public Fields
        //===============================================================================

        public bool IsNullable;

        /// <summary>
        /// Nothing in this class keeps the flags consistent with each other, so callers must set
        /// combinations that make sense.
        /// </summary>
        public bool IsPrimaryKey;

        public bool IsIdentity;

        public bool IsUnique;

        public bool IsComputed;

        public bool IsHidden;

        public bool IsReadOnly;

        public bool IsAutoIncrement;
    }

}
