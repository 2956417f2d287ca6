/*
 * Deletes one Files or Projects resource, choosing the DELETE URL from the Resource name, the
 * schema and ResourceId. Compound IDs are written as "first/second". An ID that doesn't split into
 * exactly two parts ends the call silently, with no request and no output. A 404 from the service
 * is swallowed and still reported as success.
 */
using System;
namespace dxo200P
{
	internal class SSF : SSO, DD
	{
		public string vH()
		{
			string result = "";
			return result;
		}

		public void vM(RGR connection)
		{
			this.DN(connection);
			string resourceId = connection.wU("ResourceId");
			if (Fe.Dq(this.crn))
			{
				throw new vx("XeroOpsDeleteData", "Resource must be set.");
			}
			if (Fe.Dq(resourceId))
			{
				throw new vx("XeroOpsSendData", "ResourceId must be set.");
			}
			string url;
			if (this.crn.Equals("Associations"))
			{
				// For Associations, ResourceId must be "fileId/objectId", e.g. "f1/o2" gives
				// ".../Files/f1/Associations/o2". One part, or three, returns without any request
				// or output.
				string[] ids = Fe.KK(resourceId, "/");
				if (ids.Length != 2)
				{
					return;
				}
				// Each part is validated on its own before it is built into the URL.
				this.Db(ids[0]);
				this.Db(ids[1]);
				url = "https://api.xero.com/files.xro/1.0/Files/" + ids[0] + "/Associations/" + ids[1];
			}
			else
			{
				if (this.j == SSO.Rw.PSFiles)
				{
					this.Db(resourceId);
					url = "https://api.xero.com/files.xro/1.0/" + this.crn + "/" + resourceId;
				}
				else
				{
					if (this.j != SSO.Rw.PSProjects)
					{
						throw new vx("Xero", "DELETE is not allowed on the " + this.j + " schema");
					}
					// Project sub-resources also take "projectId/childId", e.g. "p1/t9" with
					// Resource "Tasks" gives ".../projects/p1/Tasks/t9".
					string[] ids = Fe.KB(resourceId, '/');
					if (ids.Length != 2)
					{
						return;
					}
					this.Db(ids[0]);
					this.Db(ids[1]);
					url = "https://api.xero.com/projects.xro/2.0/projects/" + ids[0] + "/" + this.crn + "/" + ids[1];
				}
			}
			Rcx settings = connection.DF();
			settings.lx(connection.DS());
			this.De(settings);
			RT request = new RT(settings);
			request.wo(url);
			request.g(this.h(url, "DELETE"));
			// Adds the Xero-tenant-id header, which is required under OAUTH2 or PKCE.
			this.p(request, this.crn, true);
			RG client = new RG(request);
			RN receiver = new RN();
			client.X(receiver);
			try
			{
				client.N();
			}
			catch (vx ex)
			{
				// With b false, Y returns quietly on a 404 response, so a resource that is already
				// gone still reaches the success output below.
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
