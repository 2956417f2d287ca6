/*
 * Registers soql request options with InfoKey.Ise set, and selects the soql provider key only when
 * the UsePK_Chunking setting is true, otherwise default.
 */
namespace SalesforceConnector
{
internal class SoqlConfiguration : ConfigurationBase
  {
  public override void Configure()
    {
    RequestOptions ee = new RequestOptions();
    ProviderRegistry.ConfigureSettings(ee);
    ee.B(InfoKey.Ise, true);
    B("soql", ee);
    }
  protected internal override string GetProviderKey()
    {
    bool ug = DataUtils.AU(this.oR().wP("UsePK_Chunking"), false);
    string GA = ug ? "soql" : "default";
    return GA;
    }

  public SoqlConfiguration()
    {
    }
}
}
