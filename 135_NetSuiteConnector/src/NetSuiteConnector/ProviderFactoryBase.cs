/*
 * Abstract DbProviderFactory base with only a protected constructor.
 */
namespace NetSuiteConnector {
    public abstract class ProviderFactoryBase : System.Data.Common.DbProviderFactory {
        protected ProviderFactoryBase() {
        }
    }
}
