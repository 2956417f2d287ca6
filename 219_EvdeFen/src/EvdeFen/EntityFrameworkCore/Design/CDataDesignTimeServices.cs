using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.Design
{
	/// <summary>
	///     <para>
	///         Implements the design-time EF services.
	///     </para>
	/// </summary>
	public abstract class CDataDesignTimeServices : IDesignTimeServices
	{
		/// <summary>
		///     <para>
		///         Initializes a new instance of the <see cref="CDataDesignTimeServices" /> class.
		///     </para>
		/// </summary>
		protected CDataDesignTimeServices()
		{
		}
		
		/// <summary>
		/// Each concrete provider must register its own design-time services here.
		/// </summary>
		public abstract void ConfigureDesignTimeServices(IServiceCollection serviceCollection);
	}
}
