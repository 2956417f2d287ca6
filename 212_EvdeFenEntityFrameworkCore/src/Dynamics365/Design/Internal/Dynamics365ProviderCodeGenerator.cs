using System.Diagnostics.CodeAnalysis;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;

namespace EvdeFen.EntityFrameworkCore.Dynamics365.Design.Internal
{
    /// <inheritdoc />
    public class Dynamics365ProviderCodeGenerator : ProviderCodeGenerator
    {
        /// <inheritdoc />
        [RequiresUnreferencedCode("EF Core providers are not currently trimming-safe")]
        public Dynamics365ProviderCodeGenerator(ProviderCodeGeneratorDependencies dependencies)
            : base(dependencies)
        {
        }

        /// <inheritdoc />
        public override MethodCallCodeFragment GenerateUseProvider(
            string connectionString,
            MethodCallCodeFragment? providerOptions)
            => new MethodCallCodeFragment(
                nameof(Dynamics365DbContextOptionsExtensions.UseDynamics365),
                connectionString);
    }
}
