using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Scaffolding;

namespace EvdeFen.EntityFrameworkCore.GoogleAnalytics.Design.Internal
{
  /// <summary>
  /// Code generator for GoogleAnalytics-specific configurations.
  /// </summary>.
  public class GoogleAnalyticsProviderCodeGenerator: ProviderCodeGenerator
  {
    /// <summary>
    /// Constructor for the GoogleAnalyticsProviderCodeGenerator.
    /// </summary>.
    public GoogleAnalyticsProviderCodeGenerator(ProviderCodeGeneratorDependencies dependencies)
      : base(dependencies)
    {
    }

    /// <summary>
    /// Generates provider-specific configuration code.
    /// </summary>
    /// <remarks>
    ///   See <see href="https://aka.ms/efcore-docs-providers">Implementation of database providers and extensions</see>
    ///   for more information and examples.
    /// </remarks>
    public override MethodCallCodeFragment GenerateUseProvider(string connectionString, MethodCallCodeFragment providerOptions)
    {
      // Scaffolded code calls UseGoogleAnalytics with only the connection string; providerOptions
      // is ignored, so no options appear in the generated code.
      return new MethodCallCodeFragment("UseGoogleAnalytics", new object[1] { (object) connectionString });
    }
  }
}
