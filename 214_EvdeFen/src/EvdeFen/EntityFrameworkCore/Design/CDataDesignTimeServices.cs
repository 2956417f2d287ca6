using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.Design
{
  /// <summary>
  /// Base class for specifying design time service configurations.
  /// </summary>.
  public abstract class CDataDesignTimeServices: IDesignTimeServices
  {
    /// <summary>
    /// Override to add custom services to the EF design-time service collection.
    /// </summary>
    public abstract void ConfigureDesignTimeServices(IServiceCollection serviceCollection);
  }
}
