/*
 * Factory handed to ProviderRegistry by DriverRegistry's static constructor. Each CreateProvider
 * call returns a new AnalyticsProviderAdapter.
 */
namespace YouTubeAnalytics
{  
  #region ProviderFactory
  internal sealed class ProviderFactory : ProviderFactoryBase
  {

    #region ProviderFactoryBase Members
    public override ProviderBase CreateProvider() {
        ProviderBase provider = new AnalyticsProviderAdapter();
        return provider;
    }
    #endregion
  }
  #endregion
}
