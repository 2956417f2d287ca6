/*
 * Builds and sends a request for a resource by one of two routes, chosen by the
 * usetransactionalapi input. The transactional route appends the resource to MandrillBaseUrl and
 * sends a POST, with postdata as the body when it is given. The other route needs a datacenter and
 * appends an optional id to ApiBaseUrl. It adds count, offset and fields as a query string and
 * sends a GET. On both routes the reply goes to BuildResponseSchema.
 */
using System;
using System.Runtime.Serialization.Json;

namespace App.Records
{
	internal class MailChimpResourceRequest : MailChimpClientBase, IOperation
	{
		/// <summary>
		/// Returns the description of the operation.
		/// </summary>
		/// <returns>Always null.</returns>
		public string GetDescription()
		{
			string getUrlStr = null;

			return getUrlStr;
		}

		/// <summary>
		/// Executes the get command.
		/// </summary>
		/// <param name="execData">The execution data.</param>
		public void Execute(RequestContext execData)
		{
			string resource = execData.dc("resource");

			if (PropertyChecker.XE(resource))
			{
				throw new MailChimpException("MailChimpException", "No resource specified");
			}

			string datacenter = execData.dc("datacenter");
			string resourceID = execData.dc("id");
			string method = "GET";
			string urlParams = "";
			TextAppender queryParams = new TextAppender();

			// Starts empty, so a GET, or a transactional call without postdata, is sent with an
			// empty body.
			string postData = "";
			if (PropertyChecker.Nv(execData.dc("usetransactionalapi"), false))
			{
				urlParams = MailChimpClientBase.MandrillBaseUrl + "/" + resource;
				method = "POST";
				if (!PropertyChecker.XE(execData.dc("postdata")))
				{
					postData = execData.dc("postdata");
				}
			}
			else
			{
				// The datacenter is required only here, because the transactional route never
				// fills a {dc} placeholder.
				if (PropertyChecker.XE(datacenter))
				{
					throw new MailChimpException("MailChimp", "Connection Property: DataCenter is required.");
				}

				// With resource "lists" and id "x", the URL ends in "/lists/x". When the id fails
				// the XE check, only "/lists" is appended.
				urlParams = MailChimpClientBase.ApiBaseUrl.Replace("{dc}", datacenter) + "/" + resource + (PropertyChecker.XE(resourceID) ? "" : "/" + resourceID);

				// The query parameters are added in a fixed order: count, offset, fields.
				if (!PropertyChecker.XE(execData.dc("count"))) queryParams.ka("count=" + execData.dc("count"));
				if (!PropertyChecker.XE(execData.dc("offset")))
				{
					if (queryParams.P() > 0) queryParams.ka("&");
					queryParams.ka("offset=" + execData.dc("offset"));
				}
				if (!PropertyChecker.XE(execData.dc("fields")))
				{
					if (queryParams.P() > 0) queryParams.ka("&");
					queryParams.ka("fields=" + execData.dc("fields"));
				}
			}

			// Nothing is added to queryParams on the transactional route, so there the URL never
			// gets a "?" part.
			this.BuildResponseSchema(this.SendRequest(execData, urlParams + (queryParams.P() > 0 ? "?" + queryParams.ToString() : ""), postData, method), execData);
		}
	}
}
