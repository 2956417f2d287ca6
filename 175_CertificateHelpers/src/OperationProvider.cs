/*
 * Supplies the operation's descriptive markup and chooses the operation object for a request from
 * the connection's Schema attribute.
 */
namespace CertificateHelpers
{
  class OperationProvider : ConnectorBase
  {
    public string GetOperationDocumentation()
    {
      TextBuilder sb = new TextBuilder();
      sb.mN("<rsb:info                    desc='Performs the desired procedure, setting up the connection first.'>");
      sb.mN("<input name='*'              desc='Inputs may vary for various operations.' />");
      sb.mN("<output name='id'            desc='Id of the returned entity.' />");
      sb.mN("<output name='*'             desc='Entities may be returned with many values.' />");
      sb.mN("</rsb:info>");
      string sInfo = sb.ToString();
      return sInfo;
    }
    public void SelectHandler(RequestContext aVar)
    {
      // If the Schema attribute of the "_connection" bag matches "SOAP" under StringHelper.M,
      // aVar.pr receives a MarketoDescribedOperation. Any other value gives a
      // MarketoQueryExecutor.
      ILanguageService ftq = (ILanguageService)aVar.pl("language.service");
      AttributeBag fqi = ftq.pp("_connection");
      string sAttr = fqi.GetAttr("Schema");
      if (StringHelper.M(sAttr, "SOAP"))
      {
        aVar.pr(new MarketoDescribedOperation()); 
      }
      else
      {
        aVar.pr(new MarketoQueryExecutor()); 
      }
    }
  }
}
