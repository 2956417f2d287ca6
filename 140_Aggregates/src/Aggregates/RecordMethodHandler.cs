/*
 * Runs a named method on one record. The "id" parameter goes into keyTemplate to form the key XML,
 * which is passed with the "gpobject" and "method" parameters to a PolicyRecordHandler through
 * context.ql.
 */
using AnotherCode;
using EvdeFen.ODBC;
using Aggregates;
namespace Aggregates
{
  //--------------------------------------------------------------------------------------------------------
  // class RecordMethodHandler
  //--------------------------------------------------------------------------------------------------------
  internal class RecordMethodHandler : ServiceRequestBase, IRequestHandler
  {
    //----------------------------------------------------------------------------
    // Instance fields
    //
    //----------------------------------------------------------------------------
    private static string keyTemplate="<key xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\"\n  xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n  <b:Id>{0}</b:Id>\n</key>"
    ;

    //----------------------------------------------------------------------------
    // Handle
    public void Execute(RequestContext2 context)
    {
      Initialize(context);
      // keyTemplate has one {0} slot, inside b:Id, and the id from the context is given to
      // StringUtil.AQ for that slot.
      string record=StringUtil.AQ(keyTemplate, context.sq("id"));
      string method=context.sq("method");
      string gpObject=context.sq("gpobject");
      RequestData.qw("record", record);
      RequestData.qw("gpobject", gpObject);
      RequestData.qw("method", method);
      context.ql(new PolicyRecordHandler(), RequestData);
    }
    /// <summary>
    /// This handler never pages, so it returns null.
    /// </summary>
    public string GetPageToken()
    {
      string token=null;
      return token;
    }
  }
}
