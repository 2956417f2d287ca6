using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.DependencyInjection;


namespace EvdeFen.EntityFrameworkCore.Design
{
    /// <summary>
    /// Base for provider design-time services; each provider supplies its own registrations.
    /// </summary>
    public abstract class CDataDesignTimeServices : IDesignTimeServices
    {
        /// <summary>
        ///     Configures the design-time services.
        /// </summary>
        /// <param name="serviceCollection">The design-time service collection.</param>
        public abstract void ConfigureDesignTimeServices(IServiceCollection serviceCollection);
    }
}
