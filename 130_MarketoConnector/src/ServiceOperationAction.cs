/*
 * Picks the procedure implementation from the Schema attribute of the _connection item held by the
 * language service. A Schema of SOAP, in any case, delegates to MarketoOperationRouter, and any
 * other value delegates to MarketoQueryProcessor. GetDescription returns the rsb:info markup that
 * describes its inputs and outputs.
 */
namespace MarketoConnector
{
  class ServiceOperationAction : ActionBase
  {
    public string GetDescription()
    {
      StringAccumulator info;
      string description;
      info = new StringAccumulator();
      info.Append("<rsb:info                    desc='Performs the desired procedure, setting up the connection first.'>");
      info.Append("<input name='*'              desc='Inputs may vary for various operations.' />");
      info.Append("<output name='id'            desc='Id of the returned entity.' />");
      info.Append("<output name='*'             desc='Entities may be returned with many values.' />");
      info.Append("</rsb:info>");
      description = info.ToString();
      return description;
    }
    public void Execute(ExecutionContext context)
    {
      LanguageService service;
      JsonResponse connection;
      string schema;
      // The connection settings come from the "_connection" item of the service registered as
      // "language.service".
      service = (LanguageService)context.GetService("language.service");
      connection = service.GetItem("_connection");
      schema = connection.GetAttribute("Schema");
      if (StringHelper.EqualsIgnoreCase(schema, "SOAP"))
        context.DelegateAction(new MarketoOperationRouter());
      else
        context.DelegateAction(new MarketoQueryProcessor());
      return;
    }
  }
}
