/*
 * Forwards GetValues and Resolve unchanged to one static HubSpotProviderImpl that every
 * HubSpotProvider instance shares.
 */
namespace Formatters {
  internal class HubSpotProvider : HubSpotProviderBase {
    private static HubSpotProviderImpl Implementation = new HubSpotProviderImpl();
    public override ResultSet<string> GetValues() {
      ResultSet<string> values = Implementation.GetValues();
      return values;
    }
    public override string Resolve(string name, ContextInfo info) {
      string result = Implementation.Resolve(name, info);
      return result;
    }
  }
}
