/*
 * Requests a mailbox's out-of-office settings with an EWS SOAP call and loads the answer into rows
 * through the Pm parser. EY stores the query settings in evb, builds the envelope from the OofUser
 * address and an impersonation header from ir, sends it through Yk, and then checks the reply in
 * stages: content token, a plain "NoError" text search, and finally row mapping. Every failure
 * leaves as an rq wrapping either the original exception or a kU rebuilt from a SOAP fault, and
 * soapRequest.B() runs in the finally on every path.
 */
using System;

namespace ceo230G
{
  internal class lSJ : lem, Sw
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

      string oofUser = evb.oJ("OofUser");

      // The header element is always emitted, even when ir gives no text for the impersonation
      // values; this block fills slot {1} of the envelope, while the mailbox address fills {0}.
      string authAndImp = "  <soap:Header>\r\n" + ir(evb.oJ("ImpersonationUser"), evb.oJ("ImpersonationType")) + "  </soap:Header>\r\n";

      lO soapRequest = new lO(r);
      soapRequest.I(qd.bb("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" \r\n               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" \r\n               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">\r\n{1}  <soap:Body>\r\n    <m:GetUserOofSettingsRequest>\r\n      <t:Mailbox>\r\n        <t:Address>{0}</t:Address>\r\n      </t:Mailbox>\r\n    </m:GetUserOofSettingsRequest>\r\n  </soap:Body>\r\n</soap:Envelope>", new[]
      {
				oofUser,
				authAndImp
			}));

      string strResponse = "";
      try
      {
        strResponse = new Yk().R(soapRequest);

        string responseToken = soapRequest.M();
        // The content token must contain "xml" in any case, for example "text/xml; charset=utf-8";
        // anything else is raised as a 500 before the body is parsed.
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

        // A reply without the literal text "NoError" anywhere is treated as failed; the fault
        // fields and the response message fields are all mapped from the root, so whichever set is
        // present fills the first row.
        if (strResponse.IndexOf("NoError") < 0)
        {
          tableMapping.K("/Envelope/Body/Fault/detail/ErrorCode", "FaultCode");
          tableMapping.K("/Envelope/Body/Fault/faultstring", "FaultString");
          tableMapping.K("/Envelope/Body/GetUserOofSettingsResponse/ResponseMessage/ResponseCode", "ResponseCode");
          tableMapping.K("/Envelope/Body/GetUserOofSettingsResponse/ResponseMessage/MessageText", "MessageText");
          xmlParser.l("");
          xmlParser.aL(tableMapping, "/", insertEmptyRows: false);
          xmlParser.y(strResponse);
          Jbq<lJY> respMessages = xmlParser.l();
          // The placeholder takes FaultCode when present, else ResponseCode; with neither, the
          // code stays as the literal "ExchangeError [<code>]" and the description stays empty.
          string errorCode = "ExchangeError [<code>]";
          string errorDesc = "";
          lJY newRow = respMessages.gY(0);

          if (!qd.Ft(newRow.Fb("FaultCode")))
          {
            errorCode = errorCode.Replace("<code>", newRow.Fb("FaultCode"));
            errorDesc = newRow.Fb("FaultString");
          }
          else if (!qd.Ft(newRow.Fb("ResponseCode")))
          {
            errorCode = errorCode.Replace("<code>", newRow.Fb("ResponseCode"));
            errorDesc = newRow.Fb("MessageText");
          }

          // This kU is thrown inside the try, so the catch below still wraps it in rq.
          throw new kU(errorCode, errorDesc);
        }

        tableMapping.K("/Envelope/Body/GetUserOofSettingsResponse/OofSettings/OofState", "OofState");
        tableMapping.K("/Envelope/Body/GetUserOofSettingsResponse/OofSettings/ExternalAudience", "ExternalAudience");
        tableMapping.K("/Envelope/Body/GetUserOofSettingsResponse/OofSettings/Duration/StartTime", "StartTime");
        tableMapping.K("/Envelope/Body/GetUserOofSettingsResponse/OofSettings/Duration/EndTime", "EndTime");
        tableMapping.K("/Envelope/Body/GetUserOofSettingsResponse/OofSettings/InternalReply/Message", "InternalReply");
        tableMapping.K("/Envelope/Body/GetUserOofSettingsResponse/OofSettings/ExternalReply/Message", "ExternalReply");
        xmlParser.aL(tableMapping, "/Envelope/Body/GetUserOofSettingsResponse/OofSettings", insertEmptyRows: false);
        xmlParser.y(strResponse);
        xmlParser.y();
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

    public string SU()
    {
      string result = "";
      return result;
    }
  }
}
