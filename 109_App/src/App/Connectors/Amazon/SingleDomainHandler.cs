/*
 * Dispatches the same SimpleDbListDomains request through context.wI, but with maxdomains fixed at
 * "1" and Buffer cleared first.
 */
using System;
using App.Connectors.Amazon;
using System.Xml.Schema;

namespace App.Connectors.Amazon
{
  internal class SingleDomainHandler : OperationBase2, IRequestHandler, IDescribedHandler
  {
    public void Execute (ConnectorContext context)
    {
      Initialize(context);
      ogL languageService = (ogL) context.Ld("language.service");
      oFs query = languageService.AS("_query");
      // The _query limit is never consulted here.
      Request.SetAttr("maxdomains", "1");
      Buffer.Clear();
      context.wI(new SimpleDbListDomains(), Request, this);
    }

    public string GetDescription ()
    {
      string description = "";
      return description;
    }

    public void ProcessItem (oFs item)
    {
    }

    public SingleDomainHandler ()
    {
    }
  }
}
