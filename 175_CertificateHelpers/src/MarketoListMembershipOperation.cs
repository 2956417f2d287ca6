/*
 * Builds one list-membership REST call from Action, ListId and LeadId and runs it through
 * context.CU, with this object handling responses. QUERY calls lists/{ListId}/leads/ismember.json
 * with one id query parameter per lead, and maps the reason code and message into ReasonCode and
 * ReasonMessage. Every other action sends the ids as a JSON body to lists/{ListId}/leads.json
 * through MarketoRestWriter. ProcessResponse copies the id value of each response into leadid.
 */
using System;
using System.Runtime.CompilerServices;
namespace CertificateHelpers
{
	internal class MarketoListMembershipOperation : ConnectorBase, IOperation
	{
		internal RequestContext context;
		internal int IdAttributeIndex = -1;
		public string GetDescription()
		{
			TextBuilder builder = new TextBuilder();
			builder.mN("<rsb:info                    desc='Adds leads to a list in Marketo.'>");
			builder.mN("<input name='Action'         desc='The action to take with the leads.' values='QUERY,ADD,DELETE' required='true' />");
			builder.mN("<input name='ListId'         desc='The Id of the list to add leads to.' required='true' />");
			builder.mN("<input name='LeadId'         desc='A comma-separated list of lead Ids to be added to the list specified by ListId.' required='true' />");
			builder.mN("<output name='LeadId'        desc='The LeadId that was attempted to be added to the list.'/>");
			builder.mN("<output name='Status'        desc='The status of the lead being added to the list.'/>");
			builder.mN("<output name='ReasonCode'    desc='The reason code pertaining to why a lead was skipped (status will return skipped).'/>");
			builder.mN("<output name='ReasonMessage' desc='The reason message pertaining to why a lead was skipped (status will return skipped).'/>");
			builder.mN("</rsb:info>");
			string result = builder.ToString();
			return result;
		}
		public void Execute(RequestContext context)
		{
			this.context = context;
			AttributeBag attributes = this.context.pp();
			ConnectionHelper.CopyConnectionAttributes(this.context, attributes);
			string action = this.context.pJ("Action");
			string listId = this.context.pJ("ListId");
			if (StringHelper.M(action, "QUERY"))
			{
				attributes.SetAttr("Resource", "/lists/" + listId + "/leads/ismember.json");
				// Paths and names are appended in pairs, so the nth JSONResponsePath goes with the
				// nth JSONResponseAttrName.
				attributes.AppendAttr("JSONResponsePath", "/json/result/reasons/code");
				attributes.AppendAttr("JSONResponseAttrName", "ReasonCode");
				attributes.AppendAttr("JSONResponsePath", "/json/result/reasons/message");
				attributes.AppendAttr("JSONResponseAttrName", "ReasonMessage");
				string[] leadIds = ValueHelper.Fd(ValueHelper.G(this.context.pJ("LeadId"), ""), ",");
				for (int i = 0; i < leadIds.Length; i++)
				{
					attributes.AppendAttr("QueryParamName", "id");
					attributes.AppendAttr("QueryParamValue", leadIds[i]);
				}
				try
				{
					this.context.CU(new RestQueryOperation(), attributes, this);
				}
				catch (Exception ex)
				{
					throw new MarketoException(ex);
				}
			}
			else
			{
				attributes.SetAttr("Resource", "/lists/" + listId + "/leads.json");
				attributes.SetAttr("ErrorOnReason", "FALSE");
				string[] leadIds = ValueHelper.Fd(ValueHelper.G(this.context.pJ("LeadId"), ""), ",");
				for (int i = 0; i < leadIds.Length; i++)
				{
					// Ids are numbered by position. If ValueHelper.Fd returns "5" and "9", the
					// body gets /json/input/Row[0]/id = 5 and /json/input/Row[1]/id = 9.
					attributes.AppendAttr("JSONRequestPath", "/json/input/Row[" + i + "]/id");
					attributes.AppendAttr("JSONRequestValue", leadIds[i]);
				}
				// Only ADD yields INSERT; DELETE, and any other action that is not QUERY, yields
				// DELETE.
				if (StringHelper.M(action, "ADD"))
				{
					attributes.SetAttr("Operation", "INSERT");
				}
				else
				{
					attributes.SetAttr("Operation", "DELETE");
				}
				try
				{
					this.context.CU(new MarketoRestWriter(), attributes, this);
				}
				catch (Exception ex)
				{
					throw new MarketoException(ex);
				}
			}
		}
		public void ProcessResponse(AttributeBag attributes)
		{
			// The index of the id attribute is looked up once, on the first response, and reused
			// afterwards. This assumes every response bag keeps its attributes in the same order.
			if (this.IdAttributeIndex < 0)
			{
				this.IdAttributeIndex = attributes.GetAttrIndex("id");
			}
			attributes.SetAttr("leadid", attributes.GetAttr(this.IdAttributeIndex));
			this.context.pm();
		}
	}
}
