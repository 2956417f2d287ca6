/*
 * Sends a WebHDFS RENAMESNAPSHOT as a PUT with SnapshotName, OldSnapshotName and user.name in the
 * query, then writes Success as True.
 */
using System.Xml.Serialization;

using System.Security.Cryptography.X509Certificates;


using System.Security.Cryptography;

namespace DataProvider
{
	internal class RenameSnapshotOperation : IIdentified
  {
    public void Accept(RequestContext prArg)
    {
      this.helper.LoadFrom(prArg, OperationNames.WebHdfsOperation.RENAMESNAPSHOT);

      string[] arrKeys, arrValues;
      string[] vk0 = { "SnapshotName", "OldSnapshotName", "user.name" };
      arrKeys = vk0; 
      string[] vs1 = { this.helper.GetSnapshotName(), this.helper.GetOldSnapshotName(), this.helper.GetUserName() };
      arrValues = vs1; 
      this.helper.AddParameters(arrKeys, arrValues);

      // No response body is read. Success is "True" whenever ExecuteRequest returns, and an
      // exception from it skips every output step below.
      WebHdfsRequest syncProvider = new WebHdfsRequest(prArg);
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

    public RenameSnapshotOperation()
    {
    }
  }
}
