using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.Extensions.DependencyInjection;
using EvdeFen.EntityFrameworkCore.Design;
using EvdeFen.EntityFrameworkCore.Square.Design.Internal;
using EvdeFen.EntityFrameworkCore.Square.Scaffolding.Internal;

namespace EvdeFen.EntityFrameworkCore.Square.Design
{
	/// <summary>
	///     <para>
	///         Implements the design-time EF services.
	///     </para>
	/// </summary>
	public class SquareDesignTimeServices : CDataDesignTimeServices
	{
		/// <summary>
		///     <para>
		///         Initializes a new instance of the <see cref="SquareDesignTimeServices" /> class.
		///     </para>
		/// </summary>
		public SquareDesignTimeServices()
		{
		}		
		/// <summary>
		/// Registers the runtime provider services first, then the scaffolding services; TryAdd
		/// leaves any earlier registrations in place.
		/// </summary>
		public override void ConfigureDesignTimeServices(IServiceCollection serviceCollection)
		{
			serviceCollection.AddEntityFrameworkSquare();
			new EntityFrameworkRelationalDesignServicesBuilder(serviceCollection)
				.TryAdd<IAnnotationCodeGenerator, CDataAnnotationCodeGenerator>()
				.TryAdd<IDatabaseModelFactory, SquareDatabaseModelFactory>()
				.TryAdd<IProviderConfigurationCodeGenerator, SquareProviderCodeGenerator>()
				.TryAddCoreServices();
		}
	}
}
