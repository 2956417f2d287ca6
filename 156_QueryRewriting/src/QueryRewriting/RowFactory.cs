namespace QueryRewriting
{
    internal class RowFactory
    {
        /// <summary>
        /// Returns an empty / NULL parameter.  This is used when
        /// the user did not specify a particular SQL_PARAMETER.
        /// </summary>
        public static ResultRow CreateRow()
        {
            ResultSource _doc = new ResultSource();
            RowResult _empty = new RowResult(_doc);
            _empty.SetNull(true);
            return _empty;
        }
    }
}
