/*
 * Sends a PATCH with the postdata body to one resource on the datacenter API, addressed as
 * resource/id. The reply goes to BuildResponseSchema. A missing resource or body throws a
 * MailChimpException.
 */
using System;
using System.Runtime.Serialization.Json;

namespace App.Records
{
	internal class ResourceUpdateRequest : MailChimpClientBase, IOperation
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
		/// Executes the update command.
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
			// The id segment is always appended, so resource "lists" with id "abc" gives a URL
			// ending in "/lists/abc".
			string urlParams = MailChimpClientBase.ApiBaseUrl.Replace("{dc}", datacenter) + "/" + resource + "/" + resourceID;

			string postData = execData.dc("postdata");
			// The body is checked after the URL is built but before SendRequest is called, so a
			// missing body throws before any request is made.
			if (PropertyChecker.XE(postData))
			{
				throw new MailChimpException("MailChimpError", "No post data specified");
			}

			this.BuildResponseSchema(this.SendRequest(execData, urlParams, postData, "PATCH"), execData);
		}
	}
}
