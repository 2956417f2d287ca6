/*
 * Adds an attachment to a list item through a ListsSoapClient. Accept reads list, itemid, file and
 * siteurl from the request context and applies client options such as HttpCookies. It then sends
 * the request with either a local file path or a supplied content stream. WriteResult later joins
 * the response's addattachmentresult to the site URL that Accept stored, so Accept must run first.
 */
using System;

namespace DataProvider {

  internal class AddAttachmentCommand : IIdentified, IOutputSink {
    // Site URL used to build the attachment URL
    private string strUrl;
    public void Accept(RequestContext context) {

      ListsSoapClient http = new ListsSoapClient(this);
      RequestDispatcher.B(context, http);
      if (StringUtil.g()) {
        StringUtil.rA(context, null);
        http.ReadOption("UsePlatformHTTPClient=true");
      }
      String cookies = http.ReadOption("HttpCookies");
      if (!StringUtil.vO(cookies)) {
        http.ReadOption("HttpCookies=" + cookies);
      }
      // Missing list, itemid and file parameters become empty strings, so no null reaches the
      // client.
      String list = context.La("list") == null ? "" : context.La("list");
      String itemid = context.La("itemid") == null ? "" : context.La("itemid");
      // Backslashes become forward slashes, so dir\a.txt is sent as dir/a.txt.
      String file = context.La("file") == null ? "" : context.La("file").Replace("\\", "/");
      if (!StringUtil.vO(file)) {
        var connection = (ConnectionContext)context.Lk("connection");
        connection.g(ScriptingOptions.DiskIo, "AddAttachment");
      }
      try {
        strUrl = context.La("siteurl");
        if (StringUtil.vO(strUrl)) {
          throw SharePointMessages.CreateException("SharePoint Exception", "URL is null or empty.", new object[0]);
        }
        // A single trailing slash is ensured so WriteResult can append the returned path directly.
        strUrl = strUrl.EndsWith("/") ? strUrl : strUrl + "/";
        http.SetParentClient(this);

        http.SendSoapRequest(list);
        http.AddAllowedPath("/soap:Envelope/soap:Body/AddAttachmentResponse/");

        // Inline content needs a filename, which replaces any file path; without one the call
        // fails with code 908.
        if (context.Lk("stream:content") != null) {
          if (StringUtil.vO(context.La("filename"))) {
            throw new CodedException(908, "FileName is required when content is not null");
          }
          file = context.La("filename");
          http.SetCredentials((DataStream)context.Lk("stream:content"));
        }
        http.AddAttachment(itemid, file);
      } catch (CodedException ex) {
        RequestDispatcher.F(context, (SharePointClient)http, ex);
        RequestDispatcher.F(context, ex);
        context.hS("Success", "false");
        context.hS("URL", null);
        context.Oh();
      } catch (DetailedException ex) {
        RequestDispatcher.F(context, (SharePointClient)http, ex);
        throw;
      }
      RequestDispatcher.r(context, http);
    }

    public string GetIdentifier() {
      String identifier = null;
      return identifier;
    }

    public void WriteResult(RequestContext context) {
      AttributeCollection2 results = context.OV();

      var addAttachmentResult = results.Lf("addattachmentresult");
      results.Ne(false);
      if (StringUtil.vO(addAttachmentResult)) {
        results.XP("Success", "false");
      } else {
        results.XP("url", strUrl + addAttachmentResult);
        results.XP("Success", "true");
      }
      context.Oh();
    }
  }
}
