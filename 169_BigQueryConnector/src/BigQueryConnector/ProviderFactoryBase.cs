/*
 * Abstract DbProviderFactory base that the concrete provider factory derives from.
 */
namespace BigQueryConnector {

  public abstract class ProviderFactoryBase : System.Data.Common.DbProviderFactory {
  }
}
