/*
 * Provider that hands both supported-table listing and query translation to one FilterProvider and
 * adds no logic of its own. ProviderFactory.CreateProvider returns a new instance of it.
 */
namespace YouTubeAnalytics
{
  #region AnalyticsProviderAdapter
  internal class AnalyticsProviderAdapter : ProviderBase
    {
        #region Private Fields
        /// <summary>
        /// Each adapter has its own FilterProvider, so that provider's conditions list belongs to
        /// this adapter alone.
        /// </summary>
        private FilterProvider filterProvider = new FilterProvider();
        #endregion
        #region Public Methods
        
        public override ItemList<string> GetSupportedTables() {
            ItemList<string> tables = filterProvider.GetSupportedTables();
            return tables;
        }
        public override string TranslateQuery(string query, QueryContext context) {
            string result = filterProvider.TranslateQuery(query, context);
            return result;
        }

        #endregion
  }
  #endregion
}
