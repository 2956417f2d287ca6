/*
 * Minimal HubSpot adapter over the shared data-access base: it supplies the provider and class
 * names, accepts every data type, and matches connection names containing HubSpot
 * case-insensitively, with null or empty names never matching.
 */
namespace DataProviders {
  internal class HubSpotAccess: DataAccessBase {
    public HubSpotAccess(ConnectionProperties properties)
    : base(properties) {
    }

    public override string ProviderName() { string name = "HubSpot"; return name; }

    protected internal override bool SupportsDataType(string typeName) { bool supported = true; return supported; }

    public static bool IsHubSpotName(string name) { bool matches = !KeywordValidator.IsNullOrEmpty(name) && (KeywordValidator.ContainsIgnoreCase(name, "HubSpot") || KeywordValidator.ContainsIgnoreCase(name, "System.Data.CData.HubSpot")); return matches; }

    public override string DataAccessClassName() { string name = "CDATAHubSpotDataAccess"; return name; }
  }
}
