/*
 * Sends a WebHDFS TRUNCATE with NewLength and user.name in the query through prArg.Rf, with this
 * object as the event sink. Track reports the server's boolean answer as Success.
 */
using System.Xml.Serialization;

using System.Security.Cryptography.X509Certificates;


using System.Security.Cryptography;

namespace DataProvider
{
	internal class TruncateOperation : IIdentified, IEventSink
  {
    private RequestContext prArg;

    public void Accept(RequestContext prArg)
    {
      this.helper.LoadFrom(prArg, OperationNames.WebHdfsOperation.TRUNCATE);

      string[] arrKeys, arrValues;
      string[] vk0 = { "NewLength", "user.name" };
      arrKeys = vk0;

      string[] vs1 = { this.helper.GetNewLength(), this.helper.GetUserName() };
      arrValues = vs1;

      this.helper.AddParameters(arrKeys, arrValues);

      // prArg is kept in a field before Rf runs, because Track writes its output through it.
      this.prArg = prArg;

      AttributeCollection2 prArgForOp1 = prArg.OQ();
      StringUtil.Uk(prArg.OR(), prArgForOp1, true);


      WebHdfsRequest syncProvider = new WebHdfsRequest(prArg, true);
      prArgForOp1.XP("url", this.helper.GetUrl());
      // TRUNCATE is sent with requesttype "post", while the MKDIRS and RENAME operations built the
      // same way use "put".
      prArgForOp1.XP("requesttype", "post");

      this.prArg.Rf(syncProvider, prArgForOp1, this);

    }

    public string GetIdentifier()
    {
      string jsonStr = "";
      return jsonStr;
    }

    public void Track(AttributeCollection2 result)
    {
      bool truncateDone = StringUtil.tX(result.Lf("boolean"), false);

      this.prArg.OV().ND(new CookieJar());
      this.prArg.hS("Success", truncateDone.ToString());
      this.prArg.Oh();
      return;
    }


    private RequestParameters helper = new RequestParameters();

    public TruncateOperation()
    {
    }
  }
}
