/*
 * Produces an OAuth authorization URL: Execute calls Init and then ProcessAuthorizationUrl with
 * the request state. GetMetaInfo returns a fixed XML block listing wildcard inputs and the id
 * output.
 */
using System.Web;

namespace cos160A {
  class GetOAuthAuthorizationUrlCommand : OAuthAuthorizationUrlProcessor, ICommand {
    #region ICommand members
    public void Execute(RequestState state) {
      Init(state);
      // The work is done in the inherited processor method; this class only supplies the call
      // order.
      ProcessAuthorizationUrl(state);
    }

    #endregion

    public string GetMetaInfo() {
      InfoWriter writer = new InfoWriter();

      writer.WriteLine("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
      writer.WriteLine("<input name='*'               desc='Inputs may vary for various operations.' />");
      writer.WriteLine("<output name='id'             desc='Id of the returned entity.' />");
      writer.WriteLine("<output name='*'              desc='Entities may be returned with many values.' />");
      writer.WriteLine("</rsb:info>");

      return writer.ToString();
    }
  }
}
