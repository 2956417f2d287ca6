/*
 * Uploads an attachment to a list item. Exec configures a lists client from the connection, checks
 * the site URL, picks a local file or streamed content, registers this object as the paged handler
 * and runs AddAttachment. VisitPage turns each AddAttachmentResponse result into a row holding the
 * full URL and a Success flag. siteurl is the state the two methods share, so Exec sets it before
 * any page is visited.
 */
using System;
using MelmeTro;

using EvdeFen.AmazonADO;

namespace EvdeFen.AmazonADO {
   class OP_ADDATTACHMENT : RSBOperation, IProcedurePaged {

      /// <summary>
      /// Always ends with a slash, so appending the relative result in VisitPage forms the full
      /// URL.
      /// </summary>
      private string siteurl;

      public void Exec(RSBContext ctx) {
         AmazonAdoListsClient native = new AmazonAdoListsClient(this);
         BridgeInternals.LoadConnectionProps(ctx, native);
         if (KnowledgeConvert.UsePlatformHttpClient()) {
           KnowledgeConvert.SetDebugHttpLogger(ctx, null);
           native.Config("UsePlatformHTTPClient=true");
         }
         String cookies = native.Config("HttpCookies");
         if (!String.IsNullOrEmpty(cookies)) {
            native.Config("HttpCookies=" + cookies); 
         }
         string method = (ctx.GetInput("list") == null) ? "" : ctx.GetInput("list");
         string itemid = (ctx.GetInput("itemid") == null) ? "" : ctx.GetInput("itemid");
         // Backslashes become forward slashes, so dir\a.txt becomes dir/a.txt.
         string filename = (ctx.GetInput("file") == null) ? "" : ctx.GetInput("file").Replace("\\", "/");
         // A local file name sets the connection's update state to AddAttachment before the call.
         if (!String.IsNullOrEmpty(filename)) {
            RSBConnection conn = (RSBConnection)ctx.GetObject("connection");
            conn.SetProperty(ConnEvent.UPDATE_CSTATE, "AddAttachment");
         }

         try {
            siteurl = ctx.GetInput("siteurl");
            if (String.IsNullOrEmpty(siteurl)) {
               throw CommonException.Create("SharePoint Exception", "URL is null or empty.");
            }
            siteurl = siteurl.EndsWith("/") ? siteurl : siteurl + "/";

            native.AddPagedProcedure(this);
            native.PrepareProcedure(method);
            native.BindXsltRoot("/soap:Envelope/soap:Body/AddAttachmentResponse/");

            // Streamed content takes the place of the local path. The filename input then becomes
            // required and names the attachment.
            if (ctx.GetObject("stream:content") != null) {
               if (String.IsNullOrEmpty(ctx.GetInput("filename")))
                  throw new QueryNeedsRequestException(908, "FileName is required when content is not null");
               else
                  filename = ctx.GetInput("filename");

               System.IO.Stream strm = (System.IO.Stream)ctx.GetObject("stream:content");
               native.AddFile(strm);
            }
            native.AddAttachment(itemid, filename);
         } catch (QueryNeedsRequestException e) {
            BridgeInternals.ErrorInfo(ctx, native, e);
            BridgeInternals.ErrorCatcher(ctx, e);
         } catch (RSBException e) {
            BridgeInternals.ErrorInfo(ctx, native, e);
            throw;
         }
         BridgeInternals.UpdateRecordsUpdated(ctx, native);
      }

      public string Info() {
         string ts = null;
         return ts;
      }

      public void VisitPage(RSBContext ctx) {
         RSBItem outItem = ctx.GetOutputItem();
         string result = outItem.GetAttr("addattachmentresult");
         outItem.UseVectorItem(false);
         // An empty result gives Success false and no url attribute.
         if (String.IsNullOrEmpty(result))
         {
            outItem.SetAttr("Success", "false");
         }
         else
         {
            outItem.SetAttr("url", siteurl + result);
            outItem.SetAttr("Success", "true");
         }
         ctx.PushItem();
      }

   }
}
