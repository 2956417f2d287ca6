/*
 * Abstract design-time entry point: each provider subclass must register its own scaffolding and
 * design services in ConfigureDesignTimeServices.
 */
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.Design
{
    public abstract class CDataDesignTimeServices : IDesignTimeServices
    {
        public abstract void ConfigureDesignTimeServices(IServiceCollection serviceCollection);
    }
}
