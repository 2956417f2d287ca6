/*
 * Produces the provider call that scaffolded DbContext code uses to configure Excel Services.
 */
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;

namespace EvdeFen.EntityFrameworkCore.ExcelServices.Design.Internal
{
    public class ExcelServicesProviderCodeGenerator : ProviderCodeGenerator
    {
        public ExcelServicesProviderCodeGenerator(ProviderCodeGeneratorDependencies dependencies)
            : base(dependencies)
        {
        }

        /// <summary>
        /// Emits UseExcelServices with the connection string as its one argument; providerOptions
        /// is not placed in the fragment.
        /// </summary>
        public override MethodCallCodeFragment GenerateUseProvider(string? connectionString, MethodCallCodeFragment? providerOptions)
            => new("UseExcelServices", connectionString);
    }
}
