/*
 * Chooses the data provider for a request. It requires a url setting and switches the shared path
 * template to the HCM one. Statements in schema mode get the schema provider. Otherwise the
 * lower-cased operationname picks the connection test, listviews or listcolumns processor, and any
 * other name throws.
 */
using System;
using EvdeFen.OracleHCM;

namespace EvdeFen.OracleHCM
{
  internal class OracleHCMRestProviderFactory : ProviderFactory {
    public DataProvider CreateProvider(Setting settings, Statement statement, Request request) {
      if (String.IsNullOrEmpty(settings.GetString("url")))
        throw RestErrorProcessor.Create("500", "Url is a required connection property.");

      // RestConnection.Url is static, so this changes the path that every later
      // CreateHttpConnection call formats, not only this instance's.
      new HCMRestConnection().AddSiteAuth();

      if (statement != null) {
        ResponseMode mode = request.GetQuery().GetMode();
        if (mode == ResponseMode.Schema) {
          return new OracleHCMRestDataProvider();
        }
      }

      Context command = request.GetContext();
      string operationname = StringUtility.Coalesce(command.GetValue("operationname"), "").ToLower();

      settings.SetValue(command.GetValue("constraintTypes"), operationname);

      if (operationname.Equals("testconnection"))
        return new OracleHCMRestConnectionTestProcessor();
      else if (operationname.Equals("listviews"))
        return new ListViewsMethodProcessor();
      else if (operationname.Equals("listcolumns"))
        return new ListColumnsMethodProcessor();
      else
        throw new DataProviderException("Could not execute operation.");
    }
  }
}
