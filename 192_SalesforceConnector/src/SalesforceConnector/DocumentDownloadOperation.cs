/*
 * Downloads files stored in the Body field of Attachment or Document records. Execute picks the
 * mode from the operation name, and attachment downloads with LightningMode on are handed off
 * whole to ContentDocumentDownloadOperation. Otherwise it queries Id, Name and Body and decodes
 * each Base64 body. It writes the result to a local folder, to a supplied stream, or into the
 * filedata output, emitting one row per record with Success and, on failure, FailureMessage.
 */
using System;

namespace SalesforceConnector {
   internal partial class DocumentDownloadOperation
   : IOperation
   {

      public void Execute(IStatementContext context)
      {
         String encoding = context.GetInput("encoding");
         String localPath = context.GetInput("localpath");
         String operationName = context.GetInput("operationname");
         ContentStream fileStream = (ContentStream)context.GetObject("stream:FileStream");
         ConnectionHandle connection = (ConnectionHandle)context.GetObject("connection");
         // Local file access permission is demanded only when a target folder is given.
         if (!DataUtils.IsNullOrEmpty(localPath))
         {
            connection.CheckPermission(ConnectionFlags.LocalFileAccess, operationName);
         }
         DownloadMode mode = this.GetDownloadMode(operationName);
         
         // LightningMode defaults to false; forwarding passes along the same inputs, and this
         // method does nothing further in that case.
         if (mode == DownloadMode.Content && DataUtils.ParseBool(context.GetInput("lightningmode"), false))
         {
            context.Forward(new ContentDocumentDownloadOperation(), context.GetInputs());
         }
         else
         {
            OrderSource query = this.BuildQuery(context, mode);
            QueryCursor cursor = null;
            try
            {
               cursor = connection.GetQueryProvider().Execute(new BatchQueryCall(connection, new CommandInfo(query, 1)), new QueryParameters(), 0);
               LookupMap<string, int> columns = null;
               bool found = false;
               // With an explicit Id, a SoapFaultException aborts the statement; without one it is
               // recorded in the row. Other exception types are not caught per row and stop the
               // whole loop.
               bool failOnError = this.HasIdInput(context);
               while (cursor.Next()) {
                  
                  if (!found) {
                     found = true;
                  }
                  if (columns == null)
                  {
                     // Column positions are read once from the first row and keyed by lowercase
                     // field name.
                     columns = new LookupMap<string, int>();
                     FieldDescriptor2[] fields = cursor.GetFields();
                     for (int index = 0; index < fields.Length; index++)
                     {
                        columns.Put(fields[index].GetName().ToLower(), index);
                     }
                  }
                  System.Exception error = null;
                  string recordId = (string)cursor.GetValue(columns.Get("id"), 16);
                  try
                  {
                     string body = (string)cursor.GetValue(columns.Get("body"), 16);
                     string name = (string)cursor.GetValue(columns.Get("name"), 16);
                     // Columns are reset and FileId is set before the file is written, so a failed
                     // row still shows which record it belongs to.
                     context.GetResultWriter().SetColumns("*");

                     context.SetOutput("FileId", recordId);
                     
                     if (!DataUtils.IsNullOrEmpty(localPath))
                     {
                        // The record Name serves as the file name with no separate extension, and
                        // the resulting path is checked to stay inside localPath.
                        String fullPath = SalesforceDataLoader.ResolveQualifiedName(localPath, name, (string)null);
                        EnsureInsideFolder(localPath, fullPath);
                        ContentEncoder.WriteFile(context, DataUtils.FromBase64(body), fullPath, 2);

                        context.SetOutput("filename", SalesforceDataLoader.NormalizeValue(fullPath));
                        context.SetOutput("fullpath", fullPath);
                     }
                     else if (fileStream != null)
                     {
                        // The caller's stream receives the decoded bytes and is left open, so
                        // multiple records are appended in cursor order.
                        fileStream.Write(DataUtils.FromBase64(body));
                     }
                     else
                     {
                        // With encoding "base64" the stored Body is returned as it is; otherwise
                        // it is decoded to text.
                        context.SetOutput("filedata", DataUtils.EqualsIgnoreCase(encoding, "base64") ? body : DataUtils.DecodeBase64String(body));
                     }
                  }
                  catch (SoapFaultException ex)
                  {
                     if (failOnError) {
                        throw;
                     }
                     error = ex;
                  }
                  if (error != null)
                  {
                     context.SetOutput("Success", "false");
                     context.SetOutput("FailureMessage", DataUtils.GetMessage(error));
                  }
                  else
                  {
                     context.SetOutput("Success", "true");
                  }
                  context.EmitRow();
               }
               // Finding no matching records is reported as an error, which the catch below wraps
               // with code 500 like any other failure.
               if (!found)
               {
                  throw ErrorMessages.CreateException("500", "No available files were found for the specified inputs.", new object[0]);
               }
            }
            catch (Exception ex)
            {
               throw new SoapFaultException("500", DataUtils.GetMessage(ex), ex);
            }
            finally
            {
               if (cursor != null)
               {
                  try
                  {
                      // Close errors are ignored so they do not mask the original exception.
                      cursor.Close();
                  }
                  catch (Exception) {}
               }
            }
         }
      }

      /// <summary>
      /// Only "downloaddocument", in any case, selects Document; every other operation name selects
      /// Content, which reads attachments.
      /// </summary>
      private DownloadMode GetDownloadMode(String operationName)
      {
         DownloadMode mode;
         if (DataUtils.EqualsIgnoreCase(operationName, "downloaddocument"))
         {
            mode = DownloadMode.Document;
         }
         else
         {
            mode = DownloadMode.Content;
         }
         return mode;
      }

      private bool HasIdInput(IStatementContext context)
      {
         bool hasId = !DataUtils.IsNullOrEmpty(context.GetInput("id"));
         return hasId;
      }

      /// <summary>
      /// The resolved path must equal the folder or lie below it, compared case-insensitively; for
      /// folder "C:\out", "C:\out\..\a.txt" fails.
      /// </summary>
      private static void EnsureInsideFolder(String folder, String path)
      {
         String baseFull = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
         String target = System.IO.Path.GetFullPath(path);
         if (!String.Equals(target, baseFull, StringComparison.OrdinalIgnoreCase)
            && !target.StartsWith(baseFull + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
         {
            throw ErrorMessages.CreateException("500", "The file name resolves to a path outside the local folder: " + path, new object[0]);
         }
      }

      /// <summary>
      /// Content mode reads Attachment and uses the ObjectId input as the ParentId filter; Document
      /// mode reads Document and uses ParentId. Id, parent and Name each add an equality filter
      /// only when given; with none of them, every record of the table is read.
      /// </summary>
      private OrderSource BuildQuery(IStatementContext context, DownloadMode mode)
      {
         bool isContent = mode == DownloadMode.Content;

         string id = context.GetInput("Id");
         string name = context.GetInput("Name");
         String table = isContent ? "Attachment" : "Document";

         String parentId = isContent ? context.GetInput("ObjectId") : context.GetInput("ParentId");

         OrderSource query = OrderSource.Parse("SELECT Id,Name,Body FROM " + table);
         if (!DataUtils.IsNullOrEmpty(id))
         {
            query.GetCriteria().Add(new RequestContext((Expression)(new AllDayEventField("Id")), ComparisonOperator.Equal, (Expression)(new ConstantExpression(new NumericValue(NullHandling.Text, id)))));
         }
         if (!DataUtils.IsNullOrEmpty(parentId))
         {
            query.GetCriteria().Add(new RequestContext((Expression)(new AllDayEventField("ParentId")), ComparisonOperator.Equal, (Expression)(new ConstantExpression(new NumericValue(NullHandling.Text, parentId)))));
         }
         if (!DataUtils.IsNullOrEmpty(name))
         {
            query.GetCriteria().Add(new RequestContext((Expression)(new AllDayEventField("Name")), ComparisonOperator.Equal, (Expression)(new ConstantExpression(new NumericValue(NullHandling.Text, DataUtils.EscapeValue(name))))));
         }
         OrderSource result = query;
         return result;
      }

      public String GetEmptyContent()
      {
         String content = null;
         return content;
      }
   }
}
