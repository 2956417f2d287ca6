using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.Design
{
    /// <summary>
    /// Used to configure the design-time services for the providers.
    /// </summary>
    public abstract class CDataDesignTimeServices : IDesignTimeServices
    {
        /// <summary>
        /// Configures design-time services.
        /// </summary>
        public abstract void ConfigureDesignTimeServices(IServiceCollection serviceCollection);
    }
}
