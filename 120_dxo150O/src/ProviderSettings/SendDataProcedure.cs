/*
 * Removes an association or a Files/Projects sub-resource with one request built from the
 * ResourceId property and the ResourceId value in the context. For Associations, the value is
 * split on / into a file id and a linked object id. For the Files API it is a single id. For the
 * Projects API it is split into a project id and a sub-resource id. Any other schema is rejected.
 * The send, error handling and rate-limit recording follow the same steps as DeleteDataProcedure.
 */
using System;

namespace ProviderSettings
{
	/// <summary>
	/// Underlying process to delete an association. Note: Not supported
	/// with the Payroll API.
	/// </summary>
	internal class SendDataProcedure : XeroOperationBase, IOperation
	{
		public string GetRequestSuffix()
		{
			string rv = "";
			return rv;
		}

		/// <summary>
		/// Executes the process.
		/// </summary>
		/// <param name="data"></param>
		public void Execute(OperationContext data)
		{
			LoadContext(data);
			string associationPath, xeroResource;

			string objectId = data.Na("ResourceId");
			if (NameEncoder.br(ResourceId))
			{
				throw new XeroException("XeroOpsDeleteData", "Resource must be set.");
			}
			if (NameEncoder.br(objectId))
			{
				throw new XeroException("XeroOpsSendData", "ResourceId must be set.");
			}

			if (ResourceId.Equals("Associations"))
			{
				// NameEncoder.Oi is given the / separator; anything but exactly two parts returns
				// without a request and without any success output, e.g. f1/o2 gives file f1 and
				// object o2.
				string[] sArray = NameEncoder.Oi(objectId, "/");
				if (sArray.Length != 2) {
					return;
				}
				xeroResource = sArray[0];
				string objectLink = sArray[1];
				// Each part goes through ValidateResourceId before it is placed in the path.
				ValidateResourceId(xeroResource);
				ValidateResourceId(objectLink);
				associationPath = "https://api.xero.com/files.xro/1.0/Files/" + xeroResource + "/Associations/" + objectLink;

			}
			else if (schema == SchemaKind.AccountsDotCom_FilesAPI)
			{
				ValidateResourceId(objectId);
				associationPath = "https://api.xero.com/files.xro/1.0/" + ResourceId + "/" + objectId;
			}
			else if (schema == SchemaKind.AccountsDotCom_ProjectsAPI)
			{
				// Here NameEncoder.Ok takes a char separator; the path then ends in
				// projects/project/ResourceId/sub-id.
				string[] sArray = NameEncoder.Ok(objectId, '/');
				if (sArray.Length != 2) {
					return;
				}
				xeroResource = sArray[0];
				string objectResource = sArray[1];
				ValidateResourceId(xeroResource);
				ValidateResourceId(objectResource);
				associationPath = "https://api.xero.com/projects.xro/2.0/projects/" + xeroResource + "/" + ResourceId + "/" + objectResource;

			}
			else
			{
				throw new XeroException("Xero", "DELETE is not allowed on the " + schema + " schema");
			}

			QueryParameters outputProps = data.lF();
			outputProps.Ub(data.lc());

			SetUserAgentHeader(outputProps);
			XeroRequest webrequest = new XeroRequest(outputProps, XeroMetadata.hK(data));
			webrequest.rl(associationPath);
			webrequest.cc(BuildAuthorizationHeader());
			ApplyTenantHeader(webrequest, ResourceId, true);

			XeroHttpClient webresponse = new XeroHttpClient(webrequest);

			ResponseCollector memoryStream = new ResponseCollector();
			webresponse.K(memoryStream);

			try
			{
				webresponse.TT();
			} catch (XeroException ex)
			{
				// hasRetried is cleared, and CaughtNotFound is set after any XeroException that
				// HandleErrorResponse returns from.
				hasRetried = false;
				HandleErrorResponse(data, ex, memoryStream, webresponse.TO());
				data.ey("CaughtNotFound", "true");
			}
			finally
			{
				RateLimitTracker.RecordRateLimits(data, webresponse.TO());
				webresponse.Tc();
			}

			data.ey("success", "true");
			data.ey("responseXml", memoryStream.v());
			data.lx();

			return;
		}
	}
}
