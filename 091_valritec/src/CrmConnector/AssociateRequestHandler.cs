/*
 * Builds an associate request from the context's inputs, runs it through the connection type's
 * result writer, and turns each collected result into an output row. BuildAssociateRequest picks a
 * ConnectionType from CrmVersion, checks the paired related-entity inputs, then fills
 * ResponseAttributes with numbered parameter entries in one of two layouts chosen by IsOnPremise.
 * The handler passes itself as the sink to Execute, and items gathered in the results list through
 * AddResult are copied to outputs once Execute returns.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Security.Cryptography;
using System.Net.Security;
using System.Xml.Serialization;
using System.Reflection.Emit;

namespace  CrmConnector {

  internal class AssociateRequestHandler : CrmRequestBase
, IConnectorOperation, IResponseSink  {

    /// <summary>
    /// Throws an AssociateRequestException when the relatedentityid and relatedentitylogicalname
    /// counts differ or are zero, or when IsOnPremise is true and more than one related entity is
    /// given. Otherwise each item held in results after Execute becomes one pushed output.
    /// </summary>
    public void BuildAssociateRequest(IExecutionContext context) {
      Initialize(context);
      ConnectionType connectionType = ConnectionType.ForConnectionType(CrmVersion);
      // The input check comes after this call, so it has already run even when the inputs are then
      // rejected.
      ExecuteRequest(connectionType);
      // Both lists are read by the same index, so they must be equal in length. For example, two
      // ids with one logical name fails here, and so does no id at all.
      bool countsMatch = context.GetInputCount("relatedentityid") == context.GetInputCount("relatedentitylogicalname") && context.GetInputCount("relatedentityid") != 0;
      if (!countsMatch) {
        throw ErrorFactory.Create("AssociateRequestException", "The number of inputs for RelatedEntityId and RelatedEntityLogicalName must match and must be greater than 0.", new object[0]);
      }
      string targetId;
      string xml;
      // When IsOnPremise is false, the request is "AssociateRequest" with a Relationship parameter
      // and a collection of entity references. Otherwise it is "AssociateEntitiesRequest", built
      // from two monikers and a relationship name.
      if (!IsOnPremise) {
        ResponseAttributes.SetAttr("requestname", "AssociateRequest");
        ResponseAttributes.SetAttr("crmsdk", "CRM 2011");
        targetId = context.GetInput("targetid");
        // Braces are stripped only when both are present. The bounds 1 and Length-1 select the
        // text between them, so "{ABC}" becomes "ABC" while "ABC}" stays as it is.
        if (targetId.StartsWith("{") && targetId.EndsWith("}")) {
          targetId = TextHelper.Substring(targetId, 1, targetId.Length - 1);
        }
        // Each number groups a name, a type and a value for one request parameter. The Lookup type
        // also carries a ParamLogicalName.
        ResponseAttributes.SetAttr("ParamName#1", "Target");
        ResponseAttributes.SetAttr("ParamType#1", "Lookup");
        ResponseAttributes.SetAttr("ParamValue#1", targetId);
        ResponseAttributes.SetAttr("ParamLogicalName#1", context.GetInput("targetlogicalname"));
        ResponseAttributes.SetAttr("ParamName#2", "Relationship");
        ResponseAttributes.SetAttr("ParamType#2", "Relationship");
        ResponseAttributes.SetAttr("ParamValue#2", context.GetInput("relationshipname"));
        xml = "            <c:value i:type=\"b:EntityReferenceCollection\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\" xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\r\n";
        for (int i = 0; i < context.GetInputCount("relatedentityid"); i++) {
          string relatedId = context.GetInputAt("relatedentityid", i);
          if (relatedId.StartsWith("{") && relatedId.EndsWith("}")) {
            relatedId = TextHelper.Substring(relatedId, 1, relatedId.Length - 1);
          }
          // Only this branch lowercases the related logical name; the target's logical name is
          // passed as given.
          string logicalName = context.GetInputAt("relatedentitylogicalname", i).ToLower();
          // Id and logical name are XML-encoded before being spliced in. With two related
          // entities, the value holds two EntityReference elements, each with an Id, a LogicalName
          // and a nil Name.
          xml = String.Concat(new string[]{xml
,"              <b:EntityReference>\r\n                <b:Id>"
,AttributeHelper.XmlEncode(relatedId)
,"</b:Id>\r\n                <b:LogicalName>"
,AttributeHelper.XmlEncode(logicalName)
,"</b:LogicalName>\r\n                <b:Name i:nil=\"true\"/>\r\n              </b:EntityReference>\r\n"});
        }
        xml += "            </c:value>\r\n";
        ResponseAttributes.SetAttr("ParamName#3", "RelatedEntities");
        ResponseAttributes.SetAttr("ParamType#3", "Rawxml");
        ResponseAttributes.SetAttr("ParamValue#3", xml);
        ResponseAttributes.SetAttr("EntityPath", "/Envelope/Body/ExecuteResponse/ExecuteResult");
      } else {
        // A count of zero was already rejected above, so this branch proceeds only with exactly
        // one related entity.
        if (context.GetInputCount("relatedentityid") > 1) {
          throw ErrorFactory.Create("AssociateRequestException", "Only one entity may be related at a time in the CRM 4.0 SDK.", new object[0]);
        }
        ResponseAttributes.SetAttr("requestname", "AssociateEntitiesRequest");
        ResponseAttributes.SetAttr("crmsdk", "CRM 4.0");
        targetId = context.GetInput("targetid");
        if (targetId.StartsWith("{") && targetId.EndsWith("}")) {
          targetId = TextHelper.Substring(targetId, 1, targetId.Length - 1);
        }
        ResponseAttributes.SetAttr("ParamName#1", "Moniker1");
        ResponseAttributes.SetAttr("ParamType#1", "Rawxml");
        // Moniker1 carries the target as raw XML Id and Name elements, both XML-encoded. Moniker2
        // below does the same for the single related entity, reading its logical name at index 0.
        xml = String.Concat(new string[]{"\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">"
,AttributeHelper.XmlEncode(targetId)
,"</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">"
,AttributeHelper.XmlEncode(context.GetInput("targetlogicalname")),"</Name>\r\n"});
        ResponseAttributes.SetAttr("ParamValue#1", xml);
        string relatedId = context.GetInput("relatedentityid");
        if (relatedId.StartsWith("{") && relatedId.EndsWith("}")) {
          relatedId = TextHelper.Substring(relatedId, 1, relatedId.Length - 1);
        }
        ResponseAttributes.SetAttr("ParamName#2", "Moniker2");
        ResponseAttributes.SetAttr("ParamType#2", "Rawxml");
        xml = String.Concat(new string[]{"\r\n          <Id xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">"
,AttributeHelper.XmlEncode(relatedId)
,"</Id>\r\n          <Name xmlns=\"http://schemas.microsoft.com/crm/2006/CoreTypes\">"
,AttributeHelper.XmlEncode(context.GetInputAt("relatedentitylogicalname", 0)),"</Name>\r\n"});
        ResponseAttributes.SetAttr("ParamValue#2", xml);
        ResponseAttributes.SetAttr("ParamName#3", "RelationshipName");
        ResponseAttributes.SetAttr("ParamType#3", "Relationship");
        ResponseAttributes.SetAttr("ParamValue#3", context.GetInput("relationshipname"));
        ResponseAttributes.SetAttr("EntityPath", "/Envelope/Body/ExecuteResponse/Response");
      }
      ((IDataService)context).Execute(connectionType.CreateResultWriter(), ResponseAttributes, this);
      // Copies each collected item's attributes onto a fresh output. NewOutput opens the row and
      // PushOutput emits it, so the two calls must stay paired in this order.
      for (int index = 0; index < results.Size(); index++) {
        IRequestItem item = (IRequestItem)results.Get(index);
        IRequestItem output = ((IRequestContextProvider)context.NewOutput()).GetItem();
        output.SetAttributes(item.GetAttributes());
        context.PushOutput();
      }
    }

    /// <summary>
    /// Returns a fixed description of inputs and outputs. The trailing # on the two related-entity
    /// inputs matches that they are read by index.
    /// </summary>
    public string GetInfoXml() {
      StringAccumulator info = new StringAccumulator();
      info.Append("<rsb:info                     desc='Executes an associate request.'>");
      info.Append("<input name='relationshipname'       desc='Name of the relationship to be used for the association.'   required='true' />");
      info.Append("<input name='targetid'               desc='Id of the target to add associations to.'                   required='true'/>");
      info.Append("<input name='targetlogicalname'      desc='The logical name of the target to add associations to.'     required='true' />");
      info.Append("<input name='relatedentityid#'              desc='Id of an entity to relate to the target.'            required='true' />");
      info.Append("<input name='relatedentitylogicalname#'     desc='Logical name of the entity to relate to the target.' required='true' />");
      info.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
      info.Append("<output name='id'             desc='Id of the returned entity.' />");
      info.Append("<output name='*'              desc='Entities may be returned with many values.' />");
      info.Append("</rsb:info>");
      string text = info.ToString();
      return text;
    }


    /// <summary>
    /// Keeps the item obtained from the result through IRequestContextProvider, not the container
    /// itself. The cast throws if the result does not implement that interface.
    /// </summary>
    public void AddResult(AttributeContainer result) {
      IRequestItem item = ((IRequestContextProvider)result).GetItem();
      results.Add((object)item);
    }


    /// <summary>
    /// Items stored by AddResult and read back by the output loop after Execute.
    /// </summary>
    private ResultList results = new ResultList();
  }

}
