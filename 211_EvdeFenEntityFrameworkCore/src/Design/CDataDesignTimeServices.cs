/*
 * Abstract design-time services base; each concrete provider subclass must supply its own
 * registrations in ConfigureDesignTimeServices.
 */
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.Design
{
    public abstract class CDataDesignTimeServices : IDesignTimeServices
    {
        protected CDataDesignTimeServices()
        {
        }

        public abstract void ConfigureDesignTimeServices(IServiceCollection serviceCollection);
    }
}
