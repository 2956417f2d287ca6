/*
 * Abstract design-time entry point; each subclass must supply its own ConfigureDesignTimeServices
 * registrations, as SendGridDesignTimeServices does.
 */
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.Design {
  public abstract class CDataDesignTimeServices : IDesignTimeServices {
    public abstract void ConfigureDesignTimeServices(IServiceCollection serviceCollection);
  }
}
