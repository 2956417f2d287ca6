/*
 * Prepares a domain listing request and hands it to context.wI with a new SimpleDbListDomains and
 * this handler. The maxdomains attribute comes from the "limit" attribute of the "_query" item
 * when present. ProcessItem copies each item's amz:domain into tablename and then calls
 * Context.Af.
 */
using System;
using App.Connectors.Amazon;
using System.Xml.Schema;

namespace App.Connectors.Amazon
{
  internal class ListDomainsHandler : OperationBase2, IRequestHandler, IDescribedHandler
  {
    /// <summary>
    /// An instance field, so a limit applied by one Execute call remains in effect for later calls
    /// on the same instance that have no limit.
    /// </summary>
    private int MaxDomains = 100;

    public void Execute (ConnectorContext context)
    {
      Initialize(context);
      ogL languageService = (ogL) context.Ld("language.service");
      oFs query = languageService.AS("_query");
      // Without a _query item, or when ConnectorUtil.XE rejects its limit, MaxDomains keeps its
      // current value, 100 on a fresh instance.
      bool noLimit = query == null || ConnectorUtil.XE(query.GetAttr("limit"));
      if (!noLimit)
      {
        MaxDomains = ConnectorUtil.XG(query.GetAttr("limit"));
      }
      // Buffer is cleared after the request is set up, so nothing from an earlier run is left in
      // it when wI is called.
      Request.SetAttr("maxdomains", "" + MaxDomains);
      Buffer.Clear();
      context.wI(new SimpleDbListDomains(), Request, this);
    }

    public string GetDescription ()
    {
      oRk description = new oRk();
      description.Lo("<rsb:info                     desc='Executes a stored procedure.'>");
      description.Lo("<input name='*'               desc='Inputs may vary for various operations.' />");
      description.Lo("<output name='domain'         desc='The name of the domain.' />");
      description.Lo("<output name='nexttoken'      desc='The next token for the list of domains. Returned only in the last item if the number of domains exceeds \'maxdomains\'. Can be passed into subsequents calls to \'amazonDbListDomains\' to retrieve more results.' />");
      description.Lo("</rsb:info>");
      string result = description.ToString();
      return result;
    }

    public void ProcessItem (oFs item)
    {
      item.SetAttr("tablename", item.GetAttr("amz:domain"));
      Context.Af();
    }

    public ListDomainsHandler ()
    {
    }
  }
}
