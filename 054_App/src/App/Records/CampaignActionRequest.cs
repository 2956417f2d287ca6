/*
 * Sends a POST to a campaign endpoint on the datacenter API, first putting the campaign identifier
 * into the resource path. Both resource and CampaignID must pass the PropertyChecker.XE checks, or
 * a MailChimpException is thrown. The parseResponse input then picks between building a response
 * schema from the reply and just setting Success.
 */
using System;
using System.Net.Security;
using System.Runtime.Serialization.Json;

namespace App.Records
{
	internal class CampaignActionRequest : MailChimpClientBase, IOperation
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
		/// Executes the campaign action.
		/// </summary>
		/// <param name="execData">The execution data.</param>
		public void Execute(RequestContext execData)
		{
			string resource = execData.dc("resource");
			string campaignId = execData.dc("CampaignID");

			if (PropertyChecker.XE(resource))
			{
				throw new MailChimpException("MailChimpError", "No resource specified");
			}

			if (PropertyChecker.XE(campaignId))
			{
				throw new MailChimpException("MailChimpError", "The CampaignID must be specified");
			}

			// Every {campaign_id} placeholder is replaced, so
			// "campaigns/{campaign_id}/actions/send" with id "abc" becomes
			// "campaigns/abc/actions/send". A resource without the placeholder is passed on
			// unchanged.
			resource = resource.Replace("{campaign_id}", campaignId);

			string datacenter = execData.dc("datacenter");
			string urlParams;

			// The {dc} placeholder in ApiBaseUrl is filled with the datacenter value, and then a
			// slash and the resolved resource are added.
			urlParams = MailChimpClientBase.ApiBaseUrl.Replace("{dc}", datacenter) + "/" + resource;

			string postData = execData.dc("postdata");

			bool parseResponse = PropertyChecker.Nv(execData.dc("parseResponse"), false);

			if (parseResponse)
			{
				this.BuildResponseSchema(this.SendRequest(execData, urlParams, postData, "POST"), execData);
			}
			else
			{
				// The return value of SendRequest is ignored on this path, so the result is
				// reported only through the Success output set below.
				this.SendRequest(execData, urlParams, postData, "POST");

				execData.Oh("Success", "true");
				execData.wS();
			}
		}
	}
}
