/*
 * Writes the provider call for scaffolded DbContext code: GenerateUseProvider returns a fragment
 * for a UseSendGrid call with the connection string as its only argument.
 */
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Infrastructure;

using EvdeFen.EntityFrameworkCore.SendGrid;
using EvdeFen.EntityFrameworkCore.SendGrid.Design;

namespace EvdeFen.EntityFrameworkCore.SendGrid.Design.Internal {
  public class SendGridProviderCodeGenerator : ProviderCodeGenerator {
    public SendGridProviderCodeGenerator(ProviderCodeGeneratorDependencies dependencies)
      : base(dependencies) {}

    /// <summary>
    /// providerOptions does not go into the fragment, so a connection string S always yields
    /// UseSendGrid(S).
    /// </summary>
    public override MethodCallCodeFragment GenerateUseProvider(string connectionString, MethodCallCodeFragment providerOptions) {
      return new MethodCallCodeFragment("UseSendGrid", connectionString);
    }
  }
}
