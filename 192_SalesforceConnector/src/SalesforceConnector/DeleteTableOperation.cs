/*
 * Drops a custom object's metadata. Execute accepts only TABLE targets, resolves the target's
 * object name to lower case, and wraps it in a deleteMetadata SOAP body of type CustomObject. It
 * then hands the request settings to MetadataOperation with this object as the listener.
 * HandleResponse discards each response, so a successful delete yields no rows.
 */
using System;

namespace SalesforceConnector {
   internal class DeleteTableOperation
   : SalesforceDataLoader, IOperation, IBulkResultListener
   {

      public void Execute(IStatementContext context)
      {
         Initialize(context);
         if (!"TABLE".Equals(queryDefinition.GetTargetType().GetName()))
         {
            throw ErrorMessages.CreateException("300", "Only Tables can be used as DDL targets.", new object[0]);
         }
         SqlBuilder body = new SqlBuilder();
         // The name is lowercased after it is resolved, so a mixed-case object name is sent in
         // lower case.
         String objectName = SalesforceDataLoader.ResolveObjectName(useDisplayOrStrippedNames, connectionInfo, queryDefinition.GetTarget().GetName()).ToLower();

         body.Append("<deleteMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
         body.Append("<type>CustomObject</type>");
         body.Append("<fullName>" + objectName + "</fullName>");
         body.Append("</deleteMetadata>");

         this.requestSettings.Set("soapbody", body.ToString());
         this.requestSettings.Set("method", "delete");
         context.Invoke(new MetadataOperation(), this.requestSettings, this);
         
      }

      public void HandleResponse(IResultRow response)
      {

      }

      public string GetEmptyContent()
      {
         string content = "";
         return content;
      }
   }
}
