/*
 * Tells the scaffolder how to write the provider call in a generated context: it always emits
 * UseAPI with the connection string and drops any provider options fragment passed in.
 */
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;

namespace EvdeFen.EntityFrameworkCore.API.Design.Internal
{
    public class APIProviderCodeGenerator : ProviderCodeGenerator
    {
        public APIProviderCodeGenerator(ProviderCodeGeneratorDependencies dependencies) 
            : base(dependencies)
        {
        }

        public override MethodCallCodeFragment GenerateUseProvider(string connectionString, MethodCallCodeFragment providerOptions)
            => new MethodCallCodeFragment("UseAPI", connectionString);

    }
}
