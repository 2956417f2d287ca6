using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;

namespace EvdeFen.EntityFrameworkCore.Square.Design.Internal
{
	/// <summary>
	///     <para>
	///         Interface for generating EF provider specified code in a design-time service.
	///         This service is not used at runtime.
	///     </para>
	/// </summary>
	public class SquareProviderCodeGenerator : ProviderCodeGenerator
	{
		public SquareProviderCodeGenerator(ProviderCodeGeneratorDependencies dependencies)
			: base(dependencies)
		{
		}

		/// <summary>
		/// Scaffolded contexts get a UseSquare call with only the connection string;
		/// providerOptions is ignored.
		/// </summary>
		public override MethodCallCodeFragment GenerateUseProvider(
			string connectionString,
			MethodCallCodeFragment? providerOptions)
			=> new MethodCallCodeFragment(
				nameof(SquareDbContextOptionsBuilderExtensions.UseSquare),
				connectionString);
	}
}
