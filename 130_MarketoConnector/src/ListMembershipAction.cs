/*
 * Connector action that checks, adds or removes Marketo list membership for comma-separated lead
 * ids. Execute prepares the request item and sends it to MarketoOpsReceiveData when Action is
 * QUERY, or otherwise to MarketoRestWriter with an INSERT or DELETE operation. BindLeadId handles
 * response rows: it copies each row's id into a leadid attribute and pushes the row as output,
 * using the Context saved by Execute, so Execute must run first.
 */
using System;

namespace MarketoConnector
{
  class ListMembershipAction : ActionBase, IConnectorAction
  {
    /// <summary>
    /// Set by Execute and read by BindLeadId.
    /// </summary>
    internal ExecutionContext Context;
    /// <summary>
    /// Returns a fixed rsb:info markup string that describes the action's inputs and outputs.
    /// </summary>
    public string GetDescription()
    {
      StringAccumulator info;
      string description;
      info = new StringAccumulator();
      info.Append("<rsb:info                    desc='Adds leads to a list in Marketo.'>");
      info.Append("<input name='Action'         desc='The action to take with the leads.' values='QUERY,ADD,DELETE' required='true' />");
      info.Append("<input name='ListId'         desc='The Id of the list to add leads to.' required='true' />");
      info.Append("<input name='LeadId'         desc='A comma-separated list of lead Ids to be added to the list specified by ListId.' required='true' />");
      info.Append("<output name='LeadId'        desc='The LeadId that was attempted to be added to the list.'/>");
      info.Append("<output name='Status'        desc='The status of the lead being added to the list.'/>");
      info.Append("<output name='ReasonCode'    desc='The reason code pertaining to why a lead was skipped (status will return skipped).'/>");
      info.Append("<output name='ReasonMessage' desc='The reason message pertaining to why a lead was skipped (status will return skipped).'/>");
      info.Append("</rsb:info>");
      description = info.ToString();
      return description;
    }
    public void Execute(ExecutionContext context)
    {
      JsonResponse request;
      string[] leadIds;
      int index;
      Exception error;
      this.Context = context;
      request = Context.GetItem();
      RequestSetup.Prepare(Context, request);
      string action = Context.GetInput("Action");
      string listId = Context.GetInput("ListId");
      // Action is matched case-insensitively; any value other than QUERY takes the write branch.
      if (StringHelper.EqualsIgnoreCase(action, "QUERY"))
      {
        request.SetAttribute("Resource", "/lists/" + listId + "/leads/ismember.json");
        // Response path and attribute name are added as alternating pairs, each path directly
        // followed by the name it binds to.
        request.AddAttribute("JSONResponsePath", "/json/result/reasons/code");
        request.AddAttribute("JSONResponseAttrName", "ReasonCode");
        request.AddAttribute("JSONResponsePath", "/json/result/reasons/message");
        request.AddAttribute("JSONResponseAttrName", "ReasonMessage");
        leadIds = StringSplitter.Split(StringSplitter.DefaultIfNull(Context.GetInput("LeadId"), ""), ",");
        for (index = 0; index < leadIds.Length; index++)
        {
          // Each lead id becomes its own repeated id query parameter.
          request.AddAttribute("QueryParamName", "id");
          request.AddAttribute("QueryParamValue", leadIds[index]);
        }
        try
        {
          this.Context.InvokeAction(new MarketoOpsReceiveData(), request, this);
        }
        catch (Exception ex)
        {
          error = ex;
          // Any failure from the invoked action is rethrown wrapped in MarketoCallException.
          throw new MarketoCallException(error);
        }
      }
      else
      {
        request.SetAttribute("Resource", "/lists/" + listId + "/leads.json");
        request.SetAttribute("ErrorOnReason", "FALSE");
        leadIds = StringSplitter.Split(StringSplitter.DefaultIfNull(this.Context.GetInput("LeadId"), ""), ",");
        for (index = 0; index < leadIds.Length; index++)
        {
          // Lead ids fill consecutive request rows, e.g. "7,9" gives Row[0]/id = 7 and Row[1]/id =
          // 9.
          request.AddAttribute("JSONRequestPath", "/json/input/Row[" + index + "]/id");
          request.AddAttribute("JSONRequestValue", leadIds[index]);
        }
        // Only ADD maps to INSERT; DELETE and any other value map to DELETE.
        if (StringHelper.EqualsIgnoreCase(action, "ADD"))
          request.SetAttribute("Operation", "INSERT");
        else
          request.SetAttribute("Operation", "DELETE");
        try
        {
          this.Context.InvokeAction(new MarketoRestWriter(), request, this);
        }
        catch (Exception ex)
        {
          error = ex;
          throw new MarketoCallException(error);
        }
      }
      return;
    }
    /// <summary>
    /// The id column index is found once and reused, so every later response must keep id at the
    /// same position.
    /// </summary>
    public void BindLeadId(JsonResponse response)
    {
      if (this.LeadIdColumn < 0)
        this.LeadIdColumn = response.IndexOfAttribute("id");
      response.SetAttribute("leadid", response.GetAttribute(this.LeadIdColumn));
      this.Context.PushOutput();
      return;
    }
    /// <summary>
    /// -1 means the id column has not been looked up yet.
    /// </summary>
    internal int LeadIdColumn = -1;
  }
}
