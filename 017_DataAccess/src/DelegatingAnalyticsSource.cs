namespace DataAccess
{
    // Data source that forwards its requests to the analytics query builder.
    internal class DelegatingAnalyticsSource : DataSourceBase
    {

        #region InnerClasses

        // Inner query builder that serves the requests.
        private AnalyticsQueryBuilder innerQueryProcessor = new AnalyticsQueryBuilder();

        #endregion

        #region AuxiliaryMethods

        // Get the attributes and return the results.
        public override ItemList<string> GetRowNames()
        {
            ItemList<string> returnProcess = innerQueryProcessor.GetQueryAttributes();
            return returnProcess;
        }
        // Obtain the value from the inner builder.
        public override string ConvertValue(string operation, QueryOptions query)
        {
            // Obtain the values.
            string returnOperation = innerQueryProcessor.GetQueryValue(operation, query);
            return returnOperation;
        }

        #endregion
    }
}
