namespace BigQueryConnector
{
    internal interface ICountProvider
    {
        /// <summary>
        /// Returns the number of items.
        /// </summary>
        int GetCount();
    }
}
