/*
 * Deploys a zip package and waits for the job to finish. Execute reads the file at FullPath into
 * Base64 and sends a deploy SOAP request. It then keeps sending checkDeployStatus for the returned
 * job id until the status is final, and HandleResponse collects each parsed response row in
 * results. When a final status arrives, one summary row is emitted. If a deploy pass returns no
 * job id, the loop ends without emitting anything. An Id input skips the upload and starts polling
 * that job directly.
 */
using System;

namespace SalesforceConnector {
   internal class DeployOperation
   : IOperation, IBulkResultListener
   {

      public void Execute(IStatementContext context)
      {
         OperationContext = context;
         String zipContent = null;

         IResultRow request = context.CreateRow();
         DataUtils.CopyProperties(context.GetInputs(), request, false);
         ConnectionConfigurator.BuildConnectionProperties(context, request);
         // Poll delay in milliseconds; it doubles after each wait, giving 1, 2, 4, 8 and more
         // seconds.
         int delay = 1000;

         // FullPath is required even when polling an existing job by Id, because the zip is read
         // before the loop starts.
         if (DataUtils.IsNullOrEmpty(request.Get("FullPath"))) {
           throw ErrorMessages.CreateException("", DataUtils.Format("The attribute {0} is required by {1}.", "FullPath", "Deploy"), new object[0]);
         }

         try
         {
            zipContent = ReadZipAsBase64();
         }
         catch (Exception e)
         {
            // File errors are rethrown as a plain connector exception that carries only the
            // message.
            throw ErrorMessages.CreateException("", DataUtils.GetMessage(e), new object[0]);
         }
         do
         {
            // While there is no job id, the request is the deploy itself; once an id is known, the
            // same request object switches to a status check.
            if (DataUtils.IsNullOrEmpty(request.Get("id"))) {
               SqlBuilder body = new SqlBuilder();
               body
                 .Append("<deploy xmlns=\"http://soap.sforce.com/2006/04/metadata\"><ZipFile>")
                 .Append(zipContent)
                 .Append("</ZipFile>");
               body.Append("<DeployOptions>");
               // Each boolean option comes from the inputs and defaults to false, except
               // rollbackOnError, which defaults to true.
               body.Append("<allowMissingFiles>").Append(SalesforceDataLoader.GetBoolSettingText(request, "allowMissingFiles", false)).Append("</allowMissingFiles>");
               body.Append("<autoUpdatePackage>").Append(SalesforceDataLoader.GetBoolSettingText(request, "autoUpdatePackage", false)).Append("</autoUpdatePackage>");
               body.Append("<checkOnly>").Append(SalesforceDataLoader.GetBoolSettingText(request, "checkOnly", false)).Append("</checkOnly>");
               body.Append("<ignoreWarnings>").Append(SalesforceDataLoader.GetBoolSettingText(request, "ignoreWarnings", false)).Append("</ignoreWarnings>");
               body.Append("<performRetrieve>").Append(SalesforceDataLoader.GetBoolSettingText(request, "performRetrieve", false)).Append("</performRetrieve>");
               body.Append("<purgeOnDelete>").Append(SalesforceDataLoader.GetBoolSettingText(request, "purgeOnDelete", false)).Append("</purgeOnDelete>");
               body.Append("<runAllTests>").Append(SalesforceDataLoader.GetBoolSettingText(request, "runAllTests", false)).Append("</runAllTests>");
               // runTests and testLevel are included only when they are supplied.
               if (!DataUtils.IsNullOrEmpty(request.Get("RunTests")))
               {
                     body.Append("<runTests>").Append(request.Get("runTests")).Append("</runTests>");
               }
               body.Append("<rollbackOnError>").Append(SalesforceDataLoader.GetBoolSettingText(request, "rollbackOnError", true)).Append("</rollbackOnError>");
               body.Append("<singlePackage>").Append(SalesforceDataLoader.GetBoolSettingText(request, "singlePackage", false)).Append("</singlePackage>");
               if (!DataUtils.IsNullOrEmpty(request.Get("testLevel")))
               {
                     body.Append("<testLevel>").Append(request.Get("testLevel")).Append("</testLevel>");
               }
               body.Append("</DeployOptions></deploy>");
               request.Set("query", body.ToString());
               
               request.Set("repeatelementpath", "/Envelope/Body/deployResponse/result");
            } else {
               request.Set("repeatelementpath", "/Envelope/Body/checkDeployStatusResponse/result");
               request.Set("query", "<checkDeployStatus xmlns=\"http://soap.sforce.com/2006/04/metadata\"><asyncProcessId>" + request.Get("id") + "</asyncProcessId><includeDetails>true</includeDetails></checkDeployStatus>");
            }
            // HandleResponse fills results during this call, and the rows are examined only after
            // it returns.
            context.Invoke(new DeployStatusRequest(), request, this);
            
            for (int index = 0; index < results.GetCount(); index++)
            {
               ResultRow row = (ResultRow)results.Get(index);

               if (!DataUtils.IsNullOrEmpty(row.Get("id"))) {
                 // Pending, InProgress and Canceling, in any case, mean the job is still running;
                 // any other non-empty status is final and ends the operation. A row with an id
                 // but an empty status is treated as still running.
                 if (!DataUtils.IsNullOrEmpty(row.Get("status")) && !(DataUtils.EqualsIgnoreCase(row.Get("status"), "pending") || DataUtils.EqualsIgnoreCase(row.Get("status"),"inprogress") || DataUtils.EqualsIgnoreCase(row.Get("status"), "canceling"))) {
                   // The writer is reset so that only this summary row, with the fields set below,
                   // is output.
                   context.GetResultWriter().Reset(false);

                   context.SetOutput("JobId", row.Get("id"));
                   context.SetOutput("Success", row.Get("success"));
                   context.SetOutput("Status", row.Get("status"));
                   context.SetOutput("IgnoreWarnings", row.Get("ignoreWarnings"));
                   context.SetOutput("numberComponentErrors", row.Get("numberComponentErrors"));
                   context.SetOutput("numberComponentsDeployed", row.Get("numberComponentsDeployed"));
                   context.SetOutput("numberComponentsTotal", row.Get("numberComponentsTotal"));
                   context.SetOutput("numberTestErrors", row.Get("numberTestErrors"));
                   context.SetOutput("numberTestsCompleted", row.Get("numberTestsCompleted"));
                   context.SetOutput("numberTestsTotal", row.Get("numberTestsTotal"));

                   context.EmitRow();
                   return;
                 }
                 try
                 {
                   // The wait is skipped when the connection has an HttpTestFile property, so test
                   // runs poll without delay; any error while checking or sleeping is ignored.
                   if (DataUtils.IsNullOrEmpty(((ConnectionHandle)(context.GetObject("connection"))).GetProperty("HttpTestFile")))
                   {
                     System.Threading.Thread.Sleep(delay);
                     delay *= 2;
                   }
                 }
                 catch (Exception) {}
                 // Storing the id makes the next pass send checkDeployStatus for this job.
                 request.Set("id", row.Get("id"));
               }
            }
            // Cleared so the next pass sees only its own responses.
            results.Clear();
            if(DataUtils.IsNullOrEmpty(request.Get("id")))
               break;
         } while (true);

      }

      /// <summary>
      /// Reads the whole file into memory one byte at a time and returns it as Base64; a missing
      /// path or a directory gives a "Cannot find the zip file" error that names the path.
      /// </summary>
      private String ReadZipAsBase64()
      {
         LocalFile file = new LocalFile(OperationContext.GetInput("FullPath"));
         if (!(file.Exists() && file.IsFile()))
         {
          throw ErrorMessages.CreateException("", "Cannot find the zip file to deploy. Looking for " + file.GetPath(), new object[0]);
         }
         FileInputStream input = new FileInputStream(file);
         ByteArrayOutputStream output = new ByteArrayOutputStream();
         try
         {
            int value = -1;
            while ((value = input.Read()) != -1)
            {
               output.Write(value);
            }
         }
         finally
         {
            input.Close();
            output.Close();
         }
         String encoded = DataUtils.ToBase64(output.ToByteArray());
         return encoded;
      }

      /// <summary>
      /// The response must expose its parsed row through IHeaderOptions; the row is stored, not
      /// emitted.
      /// </summary>
      public void HandleResponse(IResultRow response) {
         ResultRow row = ((IHeaderOptions)response).GetRow();
         results.Add(row);
      }

      public string GetEmptyContent()
      {
         String content = null;
         return content;
      }

      private ResultList results = new ResultList();
      internal IStatementContext OperationContext = null;
   }
}
