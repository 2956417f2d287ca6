/*
 * Extends GEm's settings with the connection's scope and AzureTenant values. It throws an Ad error
 * when IF.Uq is true for AzureTenant.
 */
namespace owo220a
{
internal class GoQ : GEm
{
  public override VWX EA(VTd context)
  {
    VWX settings = base.EA(context);
    LU connection = (LU) context.Hn("connection");
    VWX result;
    if ((!IF.Uq(settings.HH(connection.XH("scope"))) || IF.Uq(connection.XH("scope"))) == false)
    {
      settings.nT("scope", connection.XH("scope"));
    }
    if ((IF.Uq(connection.XH("AzureTenant"))) == false)
    {
      settings.nT("AzureTenant", connection.XH("AzureTenant"));
    }
    else
    {
      throw new Ad("AzureOAuth", IF.sf("The parameter '{0}' is missing from connection string.", "AzureTenant"));
    }
    result = settings;
    return result;
  }
}

}
