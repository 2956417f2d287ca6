using System;

namespace ceo230G
{
  internal class leZ : lem, Sw, wb
  {
    /// <summary>
    /// Shared by the error mapping and the folder paths, so both read the same response message
    /// element.
    /// </summary>
    private static string ResponseMessagePath = "/Envelope/Body/GetFolderResponse/ResponseMessages/GetFolderResponseMessage";

    public void EY(dSv querySettings)
    {
      evb = querySettings;
      Pm xmlParser = new Pm(querySettings);
      xmlParser.u(true);

      llb tableMapping = new llb();

      R();

      if (qd.O())
      {
        qd.bq(querySettings, (string[])null);
        r.yO("UsePlatformHTTPClient=true");
      }

      string traversal = s();
      string baseShape = "IdOnly";
      // The folderid setting fills the single FolderId element, so one request reads exactly one
      // folder.
      string foldername = evb.oJ("folderid");
      string platform = evb.oJ("platform").Equals("Exchange_Online") ? "Exchange2013_SP1" : evb.oJ("platform");
      string impersonate = ir(evb.oJ("ImpersonationUser"), evb.oJ("ImpersonationType"));

      string additionalProperties = I(querySettings);
      if (!qd.Ft(additionalProperties))
      {
        additionalProperties = qd.bb("        <t:AdditionalProperties>\r\n{0}        </t:AdditionalProperties>\r\n", new string[1]
        {
					additionalProperties
				});
      }
      lO soapRequest = new lO(r);
      soapRequest.I(qd.bb("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n  xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n  xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{5}  </soap:Header>\r\n  <soap:Body>\r\n    <m:GetFolder Traversal=\"{1}\" >\r\n      <m:FolderShape>\r\n        <t:BaseShape>{2}</t:BaseShape>\r\n{3}      </m:FolderShape>\r\n      <m:FolderIds>\r\n        <t:FolderId Id=\"{4}\" />\r\n      </m:FolderIds>\r\n    </m:GetFolder>\r\n  </soap:Body>\r\n</soap:Envelope>", new string[6]
      {
				platform,
				traversal,
				baseShape,
				additionalProperties,
				foldername,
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
          tableMapping.K(ResponseMessagePath + "/ResponseCode", "ResponseCode");
          tableMapping.K(ResponseMessagePath + "/MessageText", "MessageText");
          xmlParser.l("");
          xmlParser.aL(tableMapping, ResponseMessagePath, insertEmptyRows: false);
          xmlParser.y(strResponse);
          Jbq<lJY> respMessages = xmlParser.l();

          throw new kU("ExchangeError [" + respMessages.gY(0).Fb("ResponseCode") + "]", respMessages.gY(0).Fb("MessageText"));
        }

        string foldersPath = ResponseMessagePath + "/Folders";
        // GetFolder can return any of these five element names under Folders; listing them all as
        // repeat paths lets each folder type become a row, and insertEmptyRows is true here,
        // unlike the error mappings.
        Jbq<string> paths = new Jbq<string>();

        paths.Add(foldersPath + "/Folder");
        paths.Add(foldersPath + "/SearchFolder");
        paths.Add(foldersPath + "/ContactsFolder");
        paths.Add(foldersPath + "/TasksFolder");
        paths.Add(foldersPath + "/CalendarFolder");

        xmlParser.ar((llb)null, paths, insertEmptyRows: true);

        xmlParser.yS(this);

        xmlParser.y(strResponse);
        xmlParser.y();
      }
      catch (Exception ex)
      {
        // Also reached by the kU from the NoError check: when the raw reply contains "<s:Fault>",
        // that exception is replaced by one built from faultcode and faultstring before it is
        // wrapped in rq.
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

    public string SU()
    {
      string result = "";
      return result;
    }

    public void aq(dSv settings)
    {
      // k is set only while still null, so the table from the first call decides the mapping for
      // later calls; settings.Ji() runs each time.
      if (null == k)
      {
        k = (llb)settings.JS().JF();
        OY.VB(k, OY.X(settings, settings.JE().Fb("tablename")), "other:internalname");
      }
      settings.Ji();
    }

    public void aN(Jbq<lJY> rows)
    {
    }
  }
}
