namespace SharePointProvider
{
    /// <summary>
    /// Stores the internal name and data type
    /// of a column.
    /// </summary>
    sealed class ColumnInfo
    {
        public string InternalName;
        public string DataType;

        public ColumnInfo(string internalName, string dataType)
        {
            InternalName = internalName;
            DataType = dataType;
        }
    }
}
