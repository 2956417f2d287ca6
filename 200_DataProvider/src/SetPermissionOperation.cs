/*
 * Sends a WebHDFS SETPERMISSION as a PUT with Permission and user.name in the query. Once
 * ExecuteRequest returns, Success is written as True without reading the response.
 */
using System.Xml.Serialization;

using System.Security.Cryptography.X509Certificates;


using System.Security.Cryptography;

namespace DataProvider
{
	internal class SetPermissionOperation : IIdentified
  {
    public void Accept(RequestContext prArg)
    {
      this.helper.LoadFrom(prArg, OperationNames.WebHdfsOperation.SETPERMISSION);

      string[] arrKeys, arrValues;
      string[] vk0 = { "Permission", "user.name" };
      arrKeys = vk0;
      string[] vs1 = { this.helper.GetPermission(), this.helper.GetUserName() };
      arrValues = vs1;
      this.helper.AddParameters(arrKeys, arrValues);

      WebHdfsRequest syncProvider = new WebHdfsRequest(prArg);
      syncProvider.InitializeRequest("", this.helper.GetUrl());
      syncProvider.ExecuteRequest("put");

      // If the PUT throws, these output steps are skipped, so Success appears only after the
      // request has run without an exception.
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

    public SetPermissionOperation()
    {
    }
  }
}
