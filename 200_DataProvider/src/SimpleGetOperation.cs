/*
 * Runs a WebHDFS GET for the operation given to its constructor. Besides op, it sends only
 * user.name, and it writes no output fields of its own.
 */
using System.Xml.Serialization;

using System.Security.Cryptography.X509Certificates;


using System.Security.Cryptography;

namespace DataProvider
{
	internal class SimpleGetOperation : IIdentified
  {
    private OperationNames.WebHdfsOperation operation;

    private bool omitPath;

    private RequestParameters helper = new RequestParameters();

    public SimpleGetOperation(OperationNames.WebHdfsOperation op)
    {
      this.operation = op;
    }

    public void Accept(RequestContext prArg)
    {
      this.helper.LoadFrom(prArg, this.operation);

      string[] arrKeys, arrValues;
      string[] vk0 = { "user.name" };
      arrKeys = vk0;
      string[] vs1 = { this.helper.GetUserName() };
      arrValues = vs1;

      this.helper.AddParameters(arrKeys, arrValues);

      // When omitPath is true, the path is set to null before GetUrl, so the loaded Path setting
      // is not passed to BuildUrl.
      if (this.omitPath)
      {
        this.helper.SetPath(null);
      }

      WebHdfsRequest syncProvider = new WebHdfsRequest(prArg);
      syncProvider.InitializeRequest("", this.helper.GetUrl());
      syncProvider.ExecuteRequest("get");
    }

    public string GetIdentifier()
    {
      string jsonStr = "";
      return jsonStr;
    }
  }
}
