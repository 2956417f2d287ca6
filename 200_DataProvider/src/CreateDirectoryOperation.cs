/*
 * Sends a WebHDFS MKDIRS request as a PUT and reports the server's boolean answer. Accept builds
 * the query (op, Permission, user.name), copies the settings into a new attribute collection that
 * also holds url and requesttype, and passes it to prArg.Rf with this object as the event sink.
 * Track then reads "boolean" from the result and writes it as Success.
 */
using System.Xml.Serialization;

using System.Security.Cryptography.X509Certificates;


using System.Security.Cryptography;

namespace DataProvider
{
	internal class CreateDirectoryOperation : IIdentified, IEventSink
  {
    private RequestContext prArg;

    public void Accept(RequestContext prArg)
    {
      this.helper.LoadFrom(prArg, OperationNames.WebHdfsOperation.MKDIRS);

      string[] arrKeys, arrValues;
      string[] vk0 = { "Permission", "user.name" };
      arrKeys = vk0;

      string[] vs1 = { this.helper.GetPermission(), this.helper.GetUserName() };
      arrValues = vs1;

      this.helper.AddParameters(arrKeys, arrValues);

      // prArg must be stored before Rf is called, because Track writes its output through this
      // field.
      this.prArg = prArg;

      AttributeCollection2 prArgForOp1 = prArg.OQ();
      StringUtil.Uk(prArg.OR(), prArgForOp1, true);


      WebHdfsRequest syncProvider = new WebHdfsRequest(prArg, true);
      prArgForOp1.XP("url", this.helper.GetUrl());
      prArgForOp1.XP("requesttype", "put");

      this.prArg.Rf(syncProvider, prArgForOp1, this);

    }

    public string GetIdentifier()
    {
      string jsonStr = "";
      return jsonStr;
    }

    public void Track(AttributeCollection2 result)
    {
      // The "boolean" result is passed to StringUtil.tX with false as its second argument.
      bool created = StringUtil.tX(result.Lf("boolean"), false);

      this.prArg.OV().ND(new CookieJar());
      this.prArg.hS("Success", created.ToString());
      this.prArg.Oh();
      return;
    }


    private RequestParameters helper = new RequestParameters();

    public CreateDirectoryOperation()
    {
    }
  }
}
