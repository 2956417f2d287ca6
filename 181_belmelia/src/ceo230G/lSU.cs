/*
 * Fetches one or more items by id with an EWS GetItem request and streams the returned item rows
 * to a parser that has this object attached. EY reads the folder name, item ids, shape options and
 * platform from evb, picks a shorter envelope for platforms whose name contains "2007", and sends
 * it through Yk. Attendee tables only receive the raw reply text, and Calendar and Tasks folders
 * go through bd before the error check. aq builds the shared mapping k once, and every error is
 * rethrown as rq, with SOAP faults first turned into kU.
 */
using System;

namespace ceo230G
{
  internal class lSU : lem, Sw, wb
  {
    public void EY(dSv querySettings)
    {
      evb = querySettings;
      Pm xmlParser = new Pm(evb);

      llb tableMapping = new llb();

      R();

      if (qd.O())
      {
        qd.bq(evb, (string[])null);
        r.yO("UsePlatformHTTPClient=true");
      }

      string foldername = evb.oJ("foldername");
      string baseShape = "IdOnly";

      // mime content defaults to true when not set
      string includeMimeContent = qd.Ft(evb.oJ("includemimecontent")) ? "true" : evb.oJ("includemimecontent");
      string bodyType = qd.yq(evb.oJ("bodytype"), "Best");
      string filterhtml = "true";
      // correct the platform into what we expect. SOAP Requests are the same for Exchange Online as they are for Exchange2013_SP1
      string platform = evb.oJ("platform").Equals("Exchange_Online") ? "Exchange2013_SP1" : evb.oJ("platform");
      string impersonate = ir(evb.oJ("ImpersonationUser"), evb.oJ("ImpersonationType"));
      string id = evb.oJ("itemid");

      string ids = BuildItemIds(id);
      string extProps;

      // Attendee tables ask only for the item id and one attendee list. The choice rests on the
      // substring "iona": "calendar_optionalattendees" contains it and gets OptionalAttendees,
      // while "calendar_requiredattendees" does not and gets RequiredAttendees.
      if (qd.yx(evb.oJ("tablename"), "calendar_optionalattendees") || qd.yx(evb.oJ("tablename"), "calendar_requiredattendees"))
      {
        string elementName = evb.oJ("tablename").Contains("iona") ? "OptionalAttendees" : "RequiredAttendees";
        extProps = "        <t:AdditionalProperties>\n          <t:FieldURI FieldURI=\"item:ItemId\" />\n          <t:FieldURI FieldURI=\"calendar:" + elementName + "\" />\n        </t:AdditionalProperties>\n";
      }
      else
      {
        extProps = I(evb);
        if (!qd.Ft(extProps))
        {
          extProps = qd.bb("        <t:AdditionalProperties>\r\n{0}        </t:AdditionalProperties>\r\n", new string[1]
          {
						extProps
					});
        }
      }

      lO soapRequest = new lO(r);
      // The template for a platform name containing "2007" drops FilterHtmlContent and
      // ConvertHtmlCodePageToUTF8, so its slots shift: extProps is {4}, ids {5} and the
      // impersonation header {6}, against {6}, {7} and {8} in the full template.
      if (!platform.Contains("2007"))
      {
        soapRequest.I(qd.bb("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n               xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{8}  </soap:Header>\r\n  <soap:Body>\r\n    <m:GetItem>\r\n      <m:ItemShape>\r\n        <t:BaseShape>{1}</t:BaseShape>\r\n        <t:IncludeMimeContent>{2}</t:IncludeMimeContent>\r\n        <t:BodyType>{3}</t:BodyType>\r\n        <t:FilterHtmlContent>{4}</t:FilterHtmlContent>\r\n        <t:ConvertHtmlCodePageToUTF8>{5}</t:ConvertHtmlCodePageToUTF8>\r\n{6}      </m:ItemShape>\r\n      <m:ItemIds>\r\n{7}      </m:ItemIds>\r\n    </m:GetItem>\r\n  </soap:Body>\r\n</soap:Envelope>", new string[9]
        {
					platform,
					baseShape,
					includeMimeContent,
					bodyType,
					filterhtml,
					"true",
					extProps,
					ids,
					impersonate
				}));
      }
      else
      {
        soapRequest.I(qd.bb("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n               xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{6}  </soap:Header>\r\n  <soap:Body>\r\n    <m:GetItem>\r\n      <m:ItemShape>\r\n        <t:BaseShape>{1}</t:BaseShape>\r\n        <t:IncludeMimeContent>{2}</t:IncludeMimeContent>\r\n        <t:BodyType>{3}</t:BodyType>\r\n{4}      </m:ItemShape>\r\n      <m:ItemIds>\r\n{5}      </m:ItemIds>\r\n    </m:GetItem>\r\n  </soap:Body>\r\n</soap:Envelope>", new string[7]
        {
					platform,
					baseShape,
					includeMimeContent,
					bodyType,
					extProps,
					ids,
					impersonate
				}));
      }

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

        // This path stores the raw reply under "response" in evb and returns before the NoError
        // check and any row mapping.
        if (qd.yv(evb.oJ("isAttendeesTable"), false))
        {
          evb.PV("response", strResponse);
          evb.Ji();
          return;
        }

        // bd gets the raw reply before the NoError test, so it also sees replies that are raised
        // as errors afterwards.
        if (qd.yx(foldername, "Calendar") || qd.yx(foldername, "Tasks"))
        {
          bd(evb, foldername, strResponse);
        }
        if (strResponse.IndexOf("NoError") < 0)
        {
          tableMapping.K("/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage/ResponseCode", "ResponseCode");
          tableMapping.K("/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage/MessageText", "MessageText");
          xmlParser.l("");
          xmlParser.aL(tableMapping, "/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage", insertEmptyRows: false);
          xmlParser.y(strResponse);
          Jbq<lJY> respMessages = xmlParser.l();

          throw new kU("ExchangeError [" + respMessages.gY(0).Fb("ResponseCode") + "]", respMessages.gY(0).Fb("MessageText"));
        }

        // A fresh parser with u, R and j switched on reads the item rows; it takes no table
        // mapping, and its repeat path is the response message path followed by the text from
        // u(foldername).
        xmlParser = new Pm(evb);
        xmlParser.u(true);
        xmlParser.R(true);
        xmlParser.j(true);
        if (!qd.Ft(evb.oJ("subrepeatelement")))
        {
          // The value is appended directly, so "/Items" yields ".../GetItemResponseMessage/Items".
          xmlParser.K("/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage" + evb.oJ("subrepeatelement"));
        }
        xmlParser.aL((llb)null, "/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage" + u(foldername), true);
        xmlParser.yS(this);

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

    /// <summary>
    /// Returns an empty string when qd.Ft(id) is true. Otherwise parentheses and single quotes are
    /// removed, the text goes to qd.yx with ',' as the separator argument, and each entry it
    /// returns becomes one ItemId line; for example "('A1','B2')" is cleaned to "A1,B2" before that
    /// call.
    /// </summary>
    private string BuildItemIds(string id)
    {
      string result = "";
      if (!qd.Ft(id))
      {
        string[] array = qd.yx(id.Replace("(", "").Replace(")", "").Replace("'", ""), true, ',');

        for (int i = 0; i < array.Length; i++)
        {
          result += qd.bb("        <t:ItemId Id=\"{0}\" />\r\n", new string[1]
          {
						array[i]
					});
        }
      }
      return result;
    }

    /// <summary>
    /// Always returns an empty string.
    /// </summary>
    public string SU()
    {
      string result = "";
      return result;
    }

    /// <summary>
    /// Sets k only on the first call, from settings.JS().JF() and then OY.VB with the table OY.X
    /// resolves for the current tablename; later calls keep that mapping. settings.Ji() runs on
    /// every call.
    /// </summary>
    public void aq(dSv settings)
    {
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
