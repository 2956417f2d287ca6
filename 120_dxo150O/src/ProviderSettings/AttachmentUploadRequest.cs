/*
 * Uploads one file as an attachment to an Accounting API record and reports the result as rows.
 * UploadAttachment takes the bytes from FilePath, a FileStream object or hex FileData, checked in
 * that order, and settles the filename and content type. It builds the record's attachment URL
 * ending in the encoded filename, POSTs the data and parses the XML reply. The reader calls back
 * into LoadResponse, which stamps IncludeOnline and Success on each returned attachment row, and
 * the includeOnline field carries the flag from the upload call into those callbacks.
 */
using System;
using System.IO;

namespace ProviderSettings {
  internal class AttachmentUploadRequest : XeroOperationBase, IOperation, IOperationContext {
    /// <summary>
    /// Set in UploadAttachment and read later in LoadResponse, so the rows echo the flag the
    /// request was sent with.
    /// </summary>
    private bool includeOnline = false;

    public string GetDefaultValue() {
      return "";
    }

    public void UploadAttachment(OperationContext c) {
      LoadContext(c);

      if(schema != SchemaKind.ACCOUNTING) {
        throw new XeroException("XeroOpsPostAttachment", "Attachments are only supported in the Accounting API.");
      }

      includeOnline = NameEncoder.GetBool(c.Param("IncludeOnline"), false);

      string table = NameEncoder.GetDefaultString(c.Param("Table"), "");
      string objId = NameEncoder.GetDefaultString(c.Param("ObjectId"), "");
      string fileName = NameEncoder.GetDefaultString(c.Param("Filename"), "");
      string contentType = NameEncoder.GetDefaultString(c.Param("ContentType"), "application/octet-stream");

      FileContent dataDoc;
      string filePath = c.Param("FilePath");
      // A local path wins over the other two sources. When Filename is empty the name comes from
      // the path, so a path ending in report.pdf yields report.pdf, and any failure extracting it
      // is rethrown as a XeroException.
      if(!NameEncoder.IsNullOrEmpty(filePath)) {
        ((QueryContext) c.GetParam("connection")).LogMessage(ConnectionAction.Statistics, "UploadAttachment");
        dataDoc = (FileContent) FileContentFactory.Create(c, filePath, 2);
        if(NameEncoder.IsNullOrEmpty(fileName)) {
          try {
            fileName = NameEncoder.GetFileName(filePath);
          } catch (Exception e) {
            throw new XeroException("XeroOpsPostAttachment", NameEncoder.GetMessage(e), e);
          }
        }
      } else {
        // A caller-supplied stream has no name of its own, so Filename is required here.
        if(c.GetParam("stream:FileStream") != null) {
          dataDoc = (FileContent) c.GetParam("stream:FileStream");
          if(NameEncoder.IsNullOrEmpty(fileName)) {
            throw new XeroException("XeroOpsPostAttachment", "Filename must be set when using FileStream to provide data.");
          }
        } else {
          string fileData = NameEncoder.GetDefaultString(c.Param("FileData"), "");
          // FileData is read as hex text, and an empty value uploads a zero-length body rather
          // than failing.
          byte[] fileBytes = NameEncoder.IsNullOrEmpty(fileData) ? new byte[0] : NameEncoder.HexStringToByteArray(fileData);
          dataDoc = new ByteFileContent(fileBytes);
          if(NameEncoder.IsNullOrEmpty(fileName)) {
            throw new XeroException("XeroOpsPostAttachment", "Filename must be set when using FileData to provide data.");
          }
        }
      }

      // These checks run after the data source is resolved, so a missing Filename is reported
      // before a missing Table or ObjectId.
      if (NameEncoder.IsNullOrEmpty(table)) {
        throw new XeroException("XeroOpsPostAttachment", "Table must be set.");
      }

      if (NameEncoder.IsNullOrEmpty(objId)) {
        throw new XeroException("XeroOpsPostAttachment", "ObjectId must be set.");
      }

      // ContentType defaults to application/octet-stream, so the extension lookup runs only when
      // that call still yields an empty value. Scan.PDF lowercases to .pdf and maps to
      // application/pdf, while an unlisted extension gets null and is rejected.
      if (NameEncoder.IsNullOrEmpty(contentType)) {
        contentType = GetContentType(NameEncoder.GetFileNameExtension(fileName).ToLower());
        if (NameEncoder.IsNullOrEmpty(contentType)) {
          throw new XeroException("XeroOpsPostAttachment", "Unsupported filetype.");
        }
      }

      // The filename is the last path segment and is URI-encoded, so a name such as "Q1
      // report.pdf" stays within that segment; IncludeOnline is the only query parameter.
      string resource = "https://api.xero.com/api.xro/2.0/" + table + "/" + objId + "/Attachments/" + EncodeUriComponent(fileName);
      if (includeOnline) {
        resource += "?IncludeOnline=true";
      }

      QueryParameters headers = c.NewParameters();
      headers.CopyFrom(c.GetConfigParameters());
      SetUserAgentHeader(headers);

      XeroRequest xwr = new XeroRequest(headers, XeroMetadata.GetRequestSettings(c));
      xwr.SetUrl(resource);
      xwr.SetAuthorization(BuildAuthorizationHeader());
      xwr.SetContentType(contentType);
      xwr.SetAccept("application/xml");
      xwr.SetData(dataDoc);
      ApplyTenantHeader(xwr, "PostAttachment", true);

      XeroHttpClient rawResponse = new XeroHttpClient(xwr);

      ResponseCollector rawResponseSB = new ResponseCollector();
      rawResponse.SetResponseCollector(rawResponseSB);
      try {
        rawResponse.Post();
      } catch (XeroException se) {
        hasRetried = true;
        HandleErrorResponse(c, se, rawResponseSB, rawResponse.GetResponseHeaders());
      } finally {
        RateLimitTracker.RecordRateLimits(c, rawResponse.GetResponseHeaders());
        rawResponse.Close();
      }
      c.SetParam("Success", "true");
      XmlResponseReader xeb = new XmlResponseReader(c);
      xeb.SetOperationContext(this);
      xeb.SetContentType(rawResponse.GetContentType());
      xeb.ParseDocuments(rawResponseSB.GetText(), null, "/Response/Attachments/Attachment", true);
    }

    /// <summary>
    /// Matches the extension exactly, case-sensitively and with its leading dot, so callers must
    /// lowercase first, as UploadAttachment does. The pairs .jpg/.jpeg and .tif/.tiff share one
    /// type, and any extension not listed returns null.
    /// </summary>
    public String GetContentType(String fileExtension) {
      if(fileExtension.Equals(".bmp")) {
        return "image/bmp";
      } else if(fileExtension.Equals(".csv")) {
        return "text/csv";
      } else if(fileExtension.Equals(".doc")) {
        return "application/msword";
      } else if(fileExtension.Equals(".docx")) {
        return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
      } else if(fileExtension.Equals(".eml")) {
        return "message/rfc822";
      } else if(fileExtension.Equals(".gif")) {
        return "image/gif";
      } else if(fileExtension.Equals(".jpeg") || fileExtension.Equals(".jpg")) {
        return "image/jpeg";
      } else if(fileExtension.Equals(".keynote")) {
        return "application/x-iwork-keynote-sffkey";
      } else if(fileExtension.Equals(".msg")) {
        return "application/vnd.ms-outlook";
      } else if(fileExtension.Equals(".numbers")) {
        return "application/x-iwork-numbers-sffnumbers";
      } else if(fileExtension.Equals(".odf")) {
        return "application/vnd.oasis.opendocument.formula";
      } else if(fileExtension.Equals(".ods")) {
        return "application/vnd.oasis.opendocument.spreadsheet";
      } else if(fileExtension.Equals(".odt")) {
        return "application/vnd.oasis.opendocument.text";
      } else if(fileExtension.Equals(".pages")) {
        return "application/x-iwork-pages-sffpages";
      } else if(fileExtension.Equals(".pdf")) {
        return "application/pdf";
      } else if(fileExtension.Equals(".png")) {
        return "image/png";
      } else if(fileExtension.Equals(".ppt")) {
        return "application/vnd.ms-powerpoint";
      } else if(fileExtension.Equals(".pptx")) {
        return "application/vnd.openxmlformats-officedocument.presentationml.presentation";
      } else if(fileExtension.Equals(".rar")) {
        return "application/x-rar-compressed";
      } else if(fileExtension.Equals(".rtf")) {
        return "application/rtf";
      } else if(fileExtension.Equals(".tif") || fileExtension.Equals(".tiff")) {
        return "image/tiff";
      } else if(fileExtension.Equals(".txt")) {
        return "text/plain"; 
      } else if(fileExtension.Equals(".xls")) {
        return "application/vnd.ms-excel";
      } else if(fileExtension.Equals(".xlsx")) {
        return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
      } else if(fileExtension.Equals(".zip")) {
        return "application/zip";
      } else {
        return null;
      }
    }

    public void LoadResponse(OperationContext c) {
      // While the base class is still executing, the row goes to its handler. Otherwise each
      // parsed attachment row gets IncludeOnline as True or False from the stored flag, plus
      // Success True, loses the listed extended columns and is submitted.
      if (isExecuting) {
        base.LoadResponse(c);
      } else {
        QueryParameters t = c.GetCurrentRow();
        if (includeOnline) {
          t.Set("IncludeOnline", "True");
        } else {
          t.Set("IncludeOnline", "False");
        }
        t.Set("Success", "True");
        t.DropExtendedColumn("");
        t.DropExtendedColumn("_*");
        t.DropExtendedColumn("operation");
        c.SubmitRow();
      }
    }
  }
}
