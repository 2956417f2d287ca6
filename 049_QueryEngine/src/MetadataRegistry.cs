namespace QueryEngine
{
    /// <summary>
    /// Has no state or members beyond the default constructor.
    /// </summary>
    internal class MetadataRegistry
    {
        //===============================================================================
        //*	Methods
        //===============================================================================

        public MetadataRegistry()
        {
        }

    }
}
