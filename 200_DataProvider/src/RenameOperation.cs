/*
 * Sends a WebHDFS RENAME as a PUT with Destination and user.name in the query. The request runs
 * through prArg.Rf with this object as the event sink, and Track reports the server's boolean
 * answer as Success.
 */
using System.Xml.Serialization;

using System.Security.Cryptography.X509Certificates;


using System.Security.Cryptography;

namespace DataProvider
{
	internal class RenameOperation : IIdentified, IEventSink
  {
    private RequestContext prArg;

    public void Accept(RequestContext prArg)
    {
      this.helper.LoadFrom(prArg, OperationNames.WebHdfsOperation.RENAME);

      string[] arrKeys, arrValues;
      string[] vk0 = { "Destination", "user.name" };
      arrKeys = vk0;

      string[] vs1 = { this.helper.GetDestination(), this.helper.GetUserName() };
      arrValues = vs1;

      this.helper.AddParameters(arrKeys, arrValues);

      // The context is stored before Rf runs, because Track writes its output through this field.
      this.prArg = prArg;

      AttributeCollection2 prArgForOp1 = prArg.OQ();
      StringUtil.Uk(prArg.OR(), prArgForOp1, true);


      WebHdfsRequest syncProvider = new WebHdfsRequest(prArg, true);
      prArgForOp1.XP("url", this.helper.GetUrl());
      prArgForOp1.XP("requesttype", "put");
      // A DetailedException from Rf is rethrown with the same code and details, but with
      // "RenameFile operation failed: " placed before the text from StringUtil.xB. This makes the
      // failing operation clear to the caller.
      try
      {
        this.prArg.Rf(syncProvider, prArgForOp1, this);
      }
      catch(DetailedException er)
      {
        throw new DetailedException(er.GetCode(), "RenameFile operation failed: " + StringUtil.xB(er), er.GetDetails());
      }
      
    }

    public string GetIdentifier()
    {
      string jsonStr = "";
      return jsonStr;
    }

    public void Track(AttributeCollection2 result)
    {
      bool operationResult = StringUtil.tX(result.Lf("boolean"), false);

      // Track clears the output with an empty CookieJar, sets Success from the parsed boolean and
      // then calls Oh, in that order.
      this.prArg.OV().ND(new CookieJar());
      this.prArg.hS("Success", operationResult.ToString());
      this.prArg.Oh();
      return;
    }


    private RequestParameters helper = new RequestParameters();

    public RenameOperation()
    {
    }
  }
}
