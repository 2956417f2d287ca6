/*
 * Generates the provider-configuration call that is scaffolded into a DbContext: a
 * UseMicrosoftProject call that takes only the connection string. The providerOptions fragment is
 * ignored, so no options chain is emitted after it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;


namespace EvdeFen.EntityFrameworkCore.MicrosoftProject.Design.Internal
{
    public class MicrosoftProjectProviderCodeGenerator : ProviderCodeGenerator
    {
		public MicrosoftProjectProviderCodeGenerator(ProviderCodeGeneratorDependencies dependencies) : base(dependencies) { }
		public override MethodCallCodeFragment GenerateUseProvider(string connectionString, MethodCallCodeFragment providerOptions) => new MethodCallCodeFragment(nameof(MicrosoftProjectDbContextOptionsBuilderExtensions.UseMicrosoftProject), connectionString);
    }
}
