/*
 * Supplies a new OptionsProvider, and with it a fresh QueryBuilder, on each call.
 */
namespace Records
{
  internal sealed class ProviderFactory : ProviderFactoryBase
  {
    public override OptionsProviderBase CreateProvider()
    {
      OptionsProviderBase provider = new OptionsProvider();
      return provider;
    }
  }
}
