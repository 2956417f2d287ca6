/*
 * Sends a WebHDFS SETOWNER as a PUT with Owner, Group and user.name in the query. Once
 * ExecuteRequest returns, Success is written as True without reading the response.
 */
using System.Xml.Serialization;

using System.Security.Cryptography.X509Certificates;


using System.Security.Cryptography;

namespace DataProvider
{
	internal class SetOwnerOperation : IIdentified
  {
    public void Accept(RequestContext prArg)
    {
      this.helper.LoadFrom(prArg, OperationNames.WebHdfsOperation.SETOWNER);

      string[] arrKeys, arrValues;
      string[] vk0 = { "Owner", "Group", "user.name" };
      arrKeys = vk0; 
      string[] vs1 = { this.helper.GetOwner(), this.helper.GetGroup(), this.helper.GetUserName() };
      arrValues = vs1; 
      this.helper.AddParameters(arrKeys, arrValues);

      WebHdfsRequest syncProvider = new WebHdfsRequest(prArg);
      // GetUrl must be called after AddParameters, because the URL is built from the query list at
      // that moment. The first argument to InitializeRequest is empty.
      syncProvider.InitializeRequest("", this.helper.GetUrl());
      syncProvider.ExecuteRequest("put");

      prArg.OV().Nu("*");
      prArg.hS("Success", "True");
      prArg.Oh();

    }

    public string GetIdentifier()
    {
      string jsonStr = "";
      return jsonStr;
    }

    private RequestParameters helper = new RequestParameters();

    public SetOwnerOperation()
    {
    }
  }
}
