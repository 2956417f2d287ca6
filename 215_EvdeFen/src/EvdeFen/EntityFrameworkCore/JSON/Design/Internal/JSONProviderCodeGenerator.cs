/*
 * Scaffolding code generator that writes the provider configuration call into generated context
 * code.
 */
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;

namespace EvdeFen.EntityFrameworkCore.JSON.Design.Internal
{
    public class JSONProviderCodeGenerator : ProviderCodeGenerator
    {
        public JSONProviderCodeGenerator(ProviderCodeGeneratorDependencies dependencies) : base(dependencies) { }

        public override MethodCallCodeFragment GenerateUseProvider(string connectionString, MethodCallCodeFragment providerOptions)
        {
            // The fragment carries the connection string as its single argument, so scaffolded
            // code calls UseJSON with that string.
            return new MethodCallCodeFragment("UseJSON", new object[1] { (object)connectionString });
        }
    }
}
