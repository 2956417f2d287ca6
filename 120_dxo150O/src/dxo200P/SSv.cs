/*
 * Deletes an accounting record, or voids a payment. Accounts, Items, LinkedTransactions and
 * contact group members get an HTTP DELETE. Payments are instead POSTed an XML body that sets
 * their status to "DELETED". Any other resource, and the Payroll schema, is rejected. A 404
 * response still ends in a success result.
 */
using System;
namespace dxo200P
{
	internal class SSv : SSO, DD
	{
		public string vH()
		{
			string result = "";
			return result;
		}

		public void vM(RGR connection)
		{
			this.DN(connection);
			string url;
			string operation = "";
			string resourceId = connection.wU("ResourceId");
			if (Fe.Dq(this.crn))
			{
				throw new vx("XeroOpsDeleteData", "Resource must be set.");
			}
			if (this.j == SSO.Rw.PSPayroll)
			{
				throw new vx("XeroOpsDeleteData", "DELETEs are not supported with the Payroll API.");
			}
			// A group member is addressed as
			// ".../ContactGroups/{ResourceId}/Contacts/{DeleteContactId}", so the ID isn't
			// appended a second time below.
			if (this.crn.Equals("ContactGroups#Contacts"))
			{
				string contactId = connection.wU("DeleteContactId");
				if (Fe.Dq(contactId))
				{
					throw new vx("XeroOpsDeleteData", "DeleteContactId must be set when deleting ContactGroup member.");
				}
				url = "https://api.xero.com/api.xro/2.0/ContactGroups/" + resourceId + "/Contacts/" + connection.wU("DeleteContactId");
			}
			else
			{
				url = "https://api.xero.com/api.xro/2.0/" + this.crn;
			}
			MF builder = new MF();
			builder.h(false);
			// xmlRequestPath and xmlRequestPathValue must have the same number of entries, even
			// though only a path is read below.
			if (connection.wD("xmlRequestPath") != connection.wD("xmlRequestPathValue"))
			{
				throw new vx("XeroOpsDeleteData", "You must specify an xmlRequestPath for each xmlRequestPathValue, and vice versa.");
			}
			if (Fe.Dq(resourceId))
			{
				throw new vx("XeroOpsDeleteData", "ResourceId must be set.");
			}
			if (!this.crn.Equals("ContactGroups#Contacts"))
			{
				url += "/";
				url += resourceId;
			}
			// This list decides the HTTP method: these four resources are deleted outright,
			// Payments are updated, and anything else leaves operation empty and is rejected.
			if (this.crn.Equals("Accounts") || this.crn.Equals("Items") || this.crn.Equals("LinkedTransactions") || this.crn.Equals("ContactGroups#Contacts"))
			{
				operation = "DELETE";
			}
			else
			{
				if (this.crn.Equals("Payments"))
				{
					operation = "UPDATE";
				}
			}
			if (Fe.Dq(operation))
			{
				throw new vx("XeroOpsDeleteData", "DELETEs for " + this.crn + " not supported");
			}
			if (RDj.V(operation, "UPDATE"))
			{
				for (int i = 0; i < connection.wD("xmlRequestPath"); i++)
				{
					// Only the first xmlRequestPath containing "Status" is used, and it is set to
					// "DELETED". For example, "/Response/Payments/Payment/Status" is trimmed past
					// the "/Response/Payments" prefix before it is written. If no path matches,
					// the body stays empty.
					if (RDj.V(this.crn, "Payments") && connection.Fe("xmlRequestPath", i).Contains("Status"))
					{
						string path = connection.Fe("xmlRequestPath", i);
						string prefix = "/Response/" + this.crn;
						if (path.StartsWith(prefix))
						{
							path = RDj.s(path, prefix.Length);
						}
						builder.h(path, "DELETED");
						break;
					}
				}
			}
			string body = builder.ToString();
			Rcx settings = connection.DF();
			settings.lx(connection.DS());
			this.De(settings);
			RT request = new RT(settings);
			request.wo(url);
			request.eu("application/xml");
			request.L("UTF-8");
			this.p(request, this.crn, true);
			if (RDj.V(operation, "DELETE"))
			{
				// The method signed into the header must match the one sent: DELETE for removals,
				// POST for the payment update.
				request.g(this.h(url, "DELETE"));
			}
			else
			{
				if (RDj.V(operation, "UPDATE"))
				{
					request.g(this.h(url, "POST"));
				}
				else
				{
					throw new vx("XeroOpsDeleteData", "Invalid operation type specified.");
				}
			}
			RG client = new RG(request);
			client.f(Fe.Dk(body.Trim()));
			RN receiver = new RN();
			client.X(receiver);
			try
			{
				if (RDj.V(operation, "DELETE"))
				{
					client.N();
				}
				else
				{
					if (RDj.V(operation, "UPDATE"))
					{
						client.U();
					}
				}
			}
			catch (vx ex)
			{
				// With b false, a 404 makes Y return, so a record that is already missing still
				// reports success.
				this.b = false;
				this.Y(connection, ex, receiver.h(), client.b());
			}
			finally
			{
				client.e();
			}
			connection.Fb("success", "true");
			connection.Fb("responseXml", receiver.h());
			connection.Dx();
		}
	}
}
