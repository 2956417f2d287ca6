/*
 * Returns per-component deploy details for a job. Execute requires JobId, then sends a
 * checkDeployStatus request with includeDetails set to true through DeployStatusRequest.
 * HandleResponse emits one statement row for each response delivered.
 */
using System;

namespace SalesforceConnector {
   internal class DeployDetailsOperation : IOperation, IBulkResultListener
   {
      public void Execute(IStatementContext context)
      {
         statementContext = context;
         IResultRow request = context.CreateRow();
         DataUtils.CopyProperties(context.GetInputs(), request, false);
         ConnectionConfigurator.BuildConnectionProperties(context, request);
         if (DataUtils.IsNullOrEmpty(request.Get("JobId")))
         {
            throw ErrorMessages.CreateException("", DataUtils.Format("The attribute {0} is required by {1}.", "JobId", "DeployDetails"), new object[0]);
         }

         // Pointing the repeat path at the details element rather than the result makes each
         // details element a separate response, so each one becomes its own row.
         request.Set("repeatelementpath", "/Envelope/Body/checkDeployStatusResponse/result/details");
         request.Set("query", "<checkDeployStatus xmlns=\"http://soap.sforce.com/2006/04/metadata\"><asyncProcessId>" + request.Get("JobId") + "</asyncProcessId><includeDetails>true</includeDetails></checkDeployStatus>");
         request.Set("deployDetails", "true");

         context.Invoke(new DeployStatusRequest(), request, this);
      }

      public void HandleResponse(IResultRow response) {
         statementContext.EmitRow();
      }

      public string GetEmptyContent()
      {
         String content = null;
         return content;
      }

      private ResultList results = new ResultList();
      private IStatementContext statementContext = null;
   }
}
