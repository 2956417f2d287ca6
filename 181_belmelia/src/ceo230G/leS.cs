/*
 * Downloads one or more file attachments by id with an EWS GetAttachment request, then either
 * saves them to a folder or writes a single one to a stream held in the query settings. EY first
 * checks the id list against the chosen target, builds an optional AttachmentShape, sends the
 * envelope through Yk and maps each FileAttachment element to a row. Saved bytes come from the
 * row's content value passed through qd.bu, and file names are cut to their last path segment and
 * numbered when overwriting is off. Failures leave as rq around the original exception or a kU
 * built from a SOAP fault.
 */
using System;

namespace ceo230G
{
  internal class leS : lem, Sw
  {
    public void EY(dSv querySettings)
    {
      evb = querySettings;
      Pm xmlParser = new Pm(querySettings);
      xmlParser.l("ews");
      xmlParser.u(true);

      llb tableMapping = new llb();

      R();

      if (qd.O())
      {
        qd.bq(querySettings, (string[])null);
        r.yO("UsePlatformHTTPClient=true");
      }

      deS fileStream = (deS)querySettings.ox("stream:FileStream");
      bool hasStream = null != fileStream;

      // correct the platform into what we expect. SOAP Requests are the same for Exchange Online as they are for Exchange2013_SP1
      string platform = evb.oJ("platform").Equals("Exchange_Online") ? "Exchange2013_SP1" : evb.oJ("platform");

      // Add the impersonation, if any.
      string impersonate = ir(evb.oJ("ImpersonationUser"), evb.oJ("ImpersonationType"));

      string attachmentIDs = evb.oJ("AttachmentIDs");
      // The separator passed to qd.ym is a comma whenever the list contains one and a semicolon
      // otherwise, so in a mixed list such as "A,B;C" the semicolon is never chosen.
      string attachmentIDSeparator = attachmentIDs.Contains(",") ? "," : ";";
      string[] attachmentIDsArray = qd.ym(attachmentIDs, false, attachmentIDSeparator);
      string attachmentFolder = evb.oJ("AttachmentFolder");

      // More than one id needs a folder and rules out a stream, because the stream branch writes
      // only the first row; a single id may use either target.
      if (1 < attachmentIDsArray.Length)
      {
        if (hasStream)
        {
          throw new kU("400", "Stream is not supported for multiple attachments download");
        }

        if (qd.Ft(attachmentFolder))
        {
          throw new kU("400", "AttachmentFolder is required when downloading multiple attachments.");
        }
      }

      string attachmentIdsXml = "";
      foreach (string id in attachmentIDsArray)
      {
        attachmentIdsXml += "<t:AttachmentId Id=\"" + id + "\"/>\r\n";
      }
      string attachmentIds = "<AttachmentIds>\r\n" + attachmentIdsXml + "</AttachmentIds>\r\n";

      bool includeMimeContent = qd.yv(evb.oJ("IncludeMimeContent"), false);
      string bodyType = evb.oJ("BodyType");
      string attachmentShape = "";
      bool overwrite = qd.yv(evb.oJ("Overwrite"), true);

      // The AttachmentShape block is sent only when MIME content is requested or a BodyType is
      // given; otherwise slot {2} stays empty.
      if (includeMimeContent || !qd.Ft(bodyType))
      {
        attachmentShape = qd.bb("<AttachmentShape>\r\n  <IncludeMimeContent>{0}</IncludeMimeContent>\r\n  <BodyType>{1}</BodyType>\r\n</AttachmentShape>\r\n", new[]
        {
					includeMimeContent ? "true" : "false",
					ResolveBodyType(bodyType)
				});
      }

      lO soapRequest = new lO(r);
      // Slot {1} holds the AttachmentIds block, {2} the optional shape and {3} the impersonation
      // header from ir; GetAttachment declares the messages namespace as its default, so its
      // unprefixed children belong to it.
      soapRequest.I(qd.bb("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\nxmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"\r\nxmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\nxmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{3}  </soap:Header>\r\n  <soap:Body>\r\n    <GetAttachment xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n    xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">\r\n      {1}      {2}    </GetAttachment>\r\n  </soap:Body>\r\n</soap:Envelope>", new[]
      {
				platform,
				attachmentIds,
				attachmentShape,
				impersonate
			}));

      string strResponse = "";
      try
      {
        strResponse = new Yk().R(soapRequest);

        string responseToken = soapRequest.M();
        if (responseToken.ToLower().Contains("xml"))
        {
          xmlParser.O(responseToken);
        }
        else
        {
          throw PH.B("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[1]
          {
						responseToken
					});
        }

        if (strResponse.IndexOf("NoError") < 0)
        {
          tableMapping.K("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/ResponseCode", "ResponseCode");
          tableMapping.K("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/MessageText", "MessageText");
          xmlParser.l("");
          xmlParser.aL(tableMapping, "/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage", insertEmptyRows: false);
          xmlParser.y(strResponse);

          Jbq<lJY> respMessages = xmlParser.l();

          throw new kU("ExchangeError [" + respMessages.gY(0).Fb("ResponseCode") + "]", respMessages.gY(0).Fb("MessageText"));
        }

        tableMapping.K("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage@ResponseClass", "ResponseClass");
        tableMapping.K("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/ResponseCode", "ResponseCode");
        tableMapping.K("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/AttachmentId@Id", "AttachmentId");
        tableMapping.K("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/Name", "Name");
        tableMapping.K("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/ContentType", "ContentType");
        tableMapping.K("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/ContentId", "ContentId");
        tableMapping.K("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/ContentLocation", "ContentLocation");
        tableMapping.K("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/Size", "Size");
        tableMapping.K("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/LastModifiedTime", "LastModifiedTime");
        tableMapping.K("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/IsInline", "IsInline");
        tableMapping.K("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/IsContactPhoto", "IsContactPhoto");
        tableMapping.K("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/Content", "Content");

        xmlParser.aL(tableMapping, "/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment", insertEmptyRows: false);
        xmlParser.y(strResponse);
        xmlParser.y();

        // A folder takes priority over a stream when both are set; with neither, the rows are
        // parsed but nothing is written.
        if (!qd.Ft(attachmentFolder))
        {
          ((vS)querySettings.ox("connection")).M(Zt.bss, "GetAttachment");
          string attachmentDirectoryPath = attachmentFolder;
          // A trailing backslash is added when missing, so "out" becomes "out\" and file names can
          // be appended directly.
          if (!attachmentDirectoryPath.EndsWith("\\"))
          {
            attachmentDirectoryPath += "\\";
          }

          for (int attachmentIndex = 0; attachmentIndex < xmlParser.l().dW(); attachmentIndex++)
          {
            // Rows are read by the "ews:name" and "ews:content" keys, in line with the "ews" value
            // given to the parser through l at the start.
            string attachmentFileName = ToLeafFileName(xmlParser.l().gY(attachmentIndex).Fb("ews:name"));
            // The counter n starts at 1 and rises while qd.yF still reports the candidate path;
            // each candidate joins the two lle.R pieces cut at dotIndex with "(n)" between them,
            // and dotIndex is the last dot or, for a name without a dot, the name length.
            if (!overwrite && qd.yF(attachmentDirectoryPath + attachmentFileName))
            {
              int dotIndex = attachmentFileName.LastIndexOf(".");
              if (dotIndex < 0)
              {
                dotIndex = attachmentFileName.Length;
              }
              string namePart = lle.R(attachmentFileName, 0, dotIndex);
              string extensionPart = lle.R(attachmentFileName, dotIndex);
              int duplicateIndex = 1;
              string indexedFileName = namePart + "(" + duplicateIndex + ")" + extensionPart;
              while (qd.yF(attachmentDirectoryPath + indexedFileName))
              {
                duplicateIndex++;
                indexedFileName = namePart + "(" + duplicateIndex + ")" + extensionPart;
              }
              attachmentFileName = indexedFileName;
            }
            // Each row is written on its own, so a failure on a later attachment leaves the files
            // already written in place.
            JdP.p(querySettings, qd.bu(xmlParser.l().gY(attachmentIndex).Fb("ews:content")), attachmentDirectoryPath + attachmentFileName, 2);
          }
        }
        else if (hasStream)
        {
          fileStream.oV(qd.bu(xmlParser.l().gY(0).Fb("ews:content")));
          querySettings.Ji();
        }
      }
      catch (Exception ex)
      {
        if (!qd.Ft(strResponse) && strResponse.IndexOf("<s:Fault>") > -1)
        {
          tableMapping.K("/Envelope/Body/Fault/faultcode", "ResponseCode");
          tableMapping.K("/Envelope/Body/Fault/faultstring", "MessageText");
          xmlParser.l("");
          xmlParser.aL(tableMapping, "/Envelope/Body/Fault", insertEmptyRows: false);
          xmlParser.y(strResponse);

          Jbq<lJY> respMessages = xmlParser.l();

          ex = new kU("ExchangeError [" + respMessages.gY(0).Fb("ResponseCode") + "]", respMessages.gY(0).Fb("MessageText"));
        }
        throw new rq(ex);
      }
      finally
      {
        soapRequest.B();
      }
    }

    /// <summary>
    /// Returns null or empty input unchanged; otherwise keeps the text after the last backslash or
    /// forward slash, so "dir/sub\a.txt" becomes "a.txt" and "a.txt" stays as it is.
    /// </summary>
    private static string ToLeafFileName(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        return name;
      }
      int separatorIndex = name.LastIndexOfAny(new[] { '\\', '/' });
      return separatorIndex < 0 ? name : name.Substring(separatorIndex + 1);
    }

    /// <summary>
    /// An empty value or one that lle.j matches to "best" gives Best, one matching "html" gives
    /// HTML, and anything else, such as "plain", gives Text.
    /// </summary>
    private string ResolveBodyType(string bodyType)
    {
      string result = "";
      if (qd.Ft(bodyType))
      {
        result = "Best";
      }
      else if (lle.j(bodyType, "best"))
      {
        result = "Best";
      }
      else if (lle.j(bodyType, "html"))
      {
        result = "HTML";
      }
      else
      {
        result = "Text";
      }

      return result;
    }

    public string SU()
    {
      string result = "";
      return result;
    }
  }
}
