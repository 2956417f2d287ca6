/*
 * Abstract base for the provider factories, adding only a protected constructor to
 * DbProviderFactory.
 */
using System.Data.Common;
using System.Security;
using System.Security.Permissions;
using ZenraRa;

namespace QueryRewriting {
  public abstract class ProviderFactoryBase : System.Data.Common.DbProviderFactory {
    protected ProviderFactoryBase() {}
  }
}
