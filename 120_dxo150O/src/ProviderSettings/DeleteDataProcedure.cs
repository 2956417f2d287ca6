/*
 * Removes a record through the accounting API in one of two ways: a direct removal for Accounts,
 * Items, LinkedTransactions and contact-group members, or an XML update that sets a status path to
 * DELETED for payment-like resources. Execute first checks its inputs, then builds the target path
 * from the ResourceId property and the ResourceId value in the context, and then picks the
 * operation from the resource name. It sends exactly one request. A XeroException from the send
 * goes to HandleErrorResponse; rate-limit data is recorded and the client's Tc is called in every
 * case, and success and responseXml are written back afterwards.
 */
using System;

namespace ProviderSettings
{
	/// <summary>
	/// Underlying process to deleete data.
	/// </summary>
	internal class DeleteDataProcedure : XeroOperationBase, IOperation
	{
		/// <summary>
		/// Resources in this list take the UPDATE route: NameEncoder.TQ is given this list and
		/// ResourceId.
		/// </summary>
		private static string[] acceptedPaymentDelegates = { "Payments", "BatchPayments",
                                                              "BankTransactions" };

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
			string xpath = "";
			string resourceId = data.Na("ResourceId");
			string op = "";
			string postPath;

			if (NameEncoder.br(ResourceId))
			{
				throw new XeroException("XeroOpsDeleteData", "Resource must be set.");
			}
			if (schema == SchemaKind.AccountsDotCom_Payroll)
			{
				throw new XeroException("XeroOpsDeleteData", "DELETEs are not supported with the Payroll API.");
			}

			// Removing a group member needs both the group id and the contact id in the path, e.g.
			// group g1 and contact c9 give ContactGroups/g1/Contacts/c9.
			if (ResourceId.Equals("ContactGroups#Contacts"))
			{
				string deleteContactId = data.Na("DeleteContactId");
				if (NameEncoder.br(deleteContactId)) {
					throw new XeroException("XeroOpsDeleteData", "DeleteContactId must be set when deleting ContactGroup member.");
				}
				postPath = "https://api.xero.com/api.xro/2.0/ContactGroups/" + resourceId + "/Contacts/" + data.Na("DeleteContactId");
			} else {
				postPath = "https://api.xero.com/api.xro/2.0/" + ResourceId;
			}

			#region status update building
			//to be used in constructing the update requests, bank transaction special cases status
			//not needed in other resources here but is required for bnking.
			AllocationXmlBuilder updateBuilder = new AllocationXmlBuilder();
			updateBuilder.cG(false);

			// Paths and values are paired, so the NM results for the two keys must be equal; a
			// mismatch is rejected before any request is built.
			if (data.NM("xmlRequestPath") != data.NM("xmlRequestPathValue"))
			{
				throw new XeroException("XeroOpsDeleteData", "You must specify an xmlRequestPath for each xmlRequestPathValue, and vice versa.");
			}
			#endregion

			#region post setup params
			// The ContactGroups#Contacts path already holds resourceId, so only other resources
			// get it appended here, e.g. Items with value abc ends in Items/abc.
			if (!NameEncoder.br(resourceId))
			{
				if (!ResourceId.Equals("ContactGroups#Contacts"))
				{
					postPath = postPath + "/" + resourceId;
				}
			} else
			{
				throw new XeroException("XeroOpsDeleteData", "ResourceId must be set.");
			}

			// Any resource matched neither here nor by the TQ check keeps op at its initial value,
			// and the br check below turns that into a not supported error.
			if (ResourceId.Equals("Accounts") || ResourceId.Equals("Items") || ResourceId.Equals("LinkedTransactions") || ResourceId.Equals("ContactGroups#Contacts")) {
				op = "DELETE";
			}
			else if (NameEncoder.TQ(acceptedPaymentDelegates, ResourceId, true)) {
				op = "UPDATE";
			}
			if (NameEncoder.br(op))
			{
				throw new XeroException("XeroOpsDeleteData", "DELETEs for " + ResourceId + "not supported");
			}
			// Only the first request path that contains Status is used. It is passed to
			// updateBuilder.Tv with DELETED, and then the loop stops.
			if (IdHelpers.I(op, "UPDATE"))
			{
				int i;
				for (i = 0; i < data.NM("xmlRequestPath"); i++)
				{
					if (!data.DZ("xmlRequestPath", i).Contains("Status"))
						continue;

					xpath = data.DZ("xmlRequestPath", i);
					string pathTest = "/Response/" + ResourceId;
					// Paths may carry the response prefix, e.g. /Response/Payments/Status;
					// IdHelpers.K is then given the prefix length, 18 for /Response/Payments.
					if (xpath.StartsWith(pathTest))
					{
						xpath = IdHelpers.K(xpath, pathTest.Length);
					}

					updateBuilder.Tv(xpath, "DELETED");
					break;
				}
			}
			string postBody = updateBuilder.ToString();
			#endregion


			QueryParameters outputProps = data.lF();
			outputProps.Ub(data.lc());

			SetUserAgentHeader(outputProps);
			XeroRequest webrequest = new XeroRequest(outputProps, XeroMetadata.hK(data));
			webrequest.rl(postPath);
			webrequest.cJ("application/xml");
			webrequest.cg("UTF-8");

			ApplyTenantHeader(webrequest, ResourceId, true);

			if (IdHelpers.I(op, "DELETE") || IdHelpers.I(op, "UPDATE"))
			{
				webrequest.cc(BuildAuthorizationHeader());
			}
			else
			{
				throw new XeroException("XeroOpsDeleteData", "Invalid operation type specified.");
			}

			XeroHttpClient webresponse = new XeroHttpClient(webrequest);
			webresponse.u(NameEncoder.bl(postBody.Trim()));
			ResponseCollector memoryStream = new ResponseCollector();

			webresponse.K(memoryStream);

			// A XeroException goes to HandleErrorResponse with the collected body, and
			// CaughtNotFound is then set to true; the finally block still records rate limits and
			// calls Tc.
			try
			{
				if (IdHelpers.I(op, "DELETE"))
				{
					webresponse.TT();
				}
				else if (IdHelpers.I(op, "UPDATE"))
				{
					webresponse.w();
				}
			} catch (XeroException ex)
			{
				hasRetried = false;
				HandleErrorResponse(data, ex, memoryStream, webresponse.TO());
				data.ey("CaughtNotFound", "true");
			}
			finally
			{
				RateLimitTracker.RecordRateLimits(data, webresponse.TO());
				webresponse.Tc();
			}

			// These outputs are written after the try block, so they are also set when
			// HandleErrorResponse returns normally after a failed send.
			data.ey("success", "true");
			data.ey("responseXml", memoryStream.v());
			data.lx();

			return;
		}
	}
}
