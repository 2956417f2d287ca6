/*
 * Sends an Exchange Web Services DeleteItem request for one item id and change key, then emits the
 * ResponseClass and ResponseCode of the reply. Run validates the folder name against
 * AppUtils.TABLE_NAMES and asks createDelOptsAttr for the DeleteItem attributes that suit the
 * folder. It then fills REQUEST_TEMPLATE and posts it through a Stuff buffer. The reply is checked
 * for NoError; failures and SOAP faults become ExchangeException values that are wrapped in
 * MughException.
 */
using System;
using System.Xml.Serialization;
using evdefen.util;
using evdefen.core;
using System.Web;
using System.Net.NetworkInformation;
using System.Security;

namespace brarenex
{
  internal class Remoting_DeleteItem : evdefen.remoting.Engine
  {
    private static String MESSAGE_RESPONSE_XPATH = "/Envelope/Body/DeleteItemResponse/ResponseMessages/DeleteItemResponseMessage";

    /// <summary>
    /// Slots are {0} server version, {1} DeleteItem attributes, {2} item id, {3} change key and {4}
    /// impersonation header; a space already precedes {1}, so createDelOptsAttr starts with
    /// DeleteType and no leading space.
    /// </summary>
    private static String REQUEST_TEMPLATE =
                  "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                  "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">  <soap:Header>\r\n" +
                  "    <t:RequestServerVersion Version=\"{0}\" />\r\n" +
                  "{4}" +
                  "  </soap:Header>\r\n" +
                  "  <soap:Body>" +
                  "    <m:DeleteItem {1}>" +
                  "      <m:ItemIds>" +
                  "        <t:ItemId Id=\"{2}\" ChangeKey=\"{3}\" />" +
                  "      </m:ItemIds>" +
                  "    </m:DeleteItem>" +
                  "  </soap:Body>" +
                  "</soap:Envelope>";
    //===================================================================================



    private CeoArguments ARGS;
    public void Run(CeoArguments _mughargs)
    {
      ARGS = _mughargs;
      Stuff sbuff = new Stuff();
      XmlInterop xmlInterop = new XmlInterop(_mughargs);
      xmlInterop.SetNamespaces("ews");
      MessageTable mT = new MessageTable();
      
      AppUtils.SetupProxy(_mughargs, sbuff);
      if (CeoUtils.isPlatformClientAvailable() == true)
      {
        CeoUtils.ExplicitlySetAsNull(_mughargs, null);
        sbuff.PutInQueryStringBlindly("UsePlatformHTTPClient=true");
      }

      // Set all argument objects independently
      // ================================================================
      String deletetype        = CeoUtils.CheckUndefined(ARGS.getArgumentValue("deletetype"), "HardDelete");
      
      // foldername only selects the extra attributes and is validated; itemid and itemchangekey
      // identify the item in the request.
      String inTable         = ARGS.getArgumentValue("foldername");
      String inItemId        = ARGS.getArgumentValue("itemid");
      String inChangeKey     = ARGS.getArgumentValue("itemchangekey");
      
      // More HARD-CODED crap that won't change, but maybe will if they introduce
      // a new version just to jack with me.
      // ============================================================
      String platform        = this.ARGS.getArgumentValue("platform").Equals("Exchange_Online") ? AppUtils.ONLINE_PLATFORM_PATH : this.ARGS.getArgumentValue("platform");
      // createDelOptsAttr receives the folder name as given, not lower-cased.
      String deleteVerb      = createDelOptsAttr(inTable, deletetype);
      
      String impUser         = AppUtils.GetImpersonationSAX(ARGS.getArgumentValue("ImpersonationUser"),ARGS.getArgumentValue("ImpersonationType"));
      // Lookup is on the lower-cased name; an unknown folder name throws before any request is
      // built or sent.
      if ( !AppUtils.TABLE_NAMES.Contains(inTable.ToLower()))
      {
        throw new MughException("The table name ["+inTable+"] is not a valid table name.");
      }
      
      // Finalize the request.
      sbuff.SetPostData(String.Format(REQUEST_TEMPLATE, 
          SecurityElement.Escape(platform)
        , deleteVerb         
        , SecurityElement.Escape(inItemId)
        , SecurityElement.Escape(inChangeKey)
        , impUser
      ));

      // do rpc
      try
      {
        // Item id, change key and platform are escaped for XML, and the delete type is already
        // escaped inside createDelOptsAttr.
        sbuff.SendRequest(sbuff.GetUrl());
        String response = CeoUtils.ConvertBytesToString(sbuff.GetResponse());
        // NoError must appear in the text; otherwise an ExchangeException with the parsed code and
        // message is thrown into the catch below.
        if ( response.IndexOf("NoError") < 0)
        {
          mT.Put(MESSAGE_RESPONSE_XPATH+ "/ResponseCode"  , "ResponseCode" );
          mT.Put(MESSAGE_RESPONSE_XPATH+ "/MessageText"   , "MessageText"  );
          xmlInterop.SetNamespaces("");
          xmlInterop.SetTables( mT, MESSAGE_RESPONSE_XPATH, false );
          xmlInterop.SetStreams(response);
          ResultList<RowSet> rset = xmlInterop.ToRowset();
          throw new ExchangeException( "ExchangeError ["
          + rset.Get(0).GetFirstValue("ResponseCode")+ "]"
          , rset.Get(0).GetFirstValue("MessageText"));
        }
        AppUtils.RefineSslErrorLexically(_mughargs, sbuff);

        // OUTPUT!
        mT.Put(MESSAGE_RESPONSE_XPATH   + "@ResponseClass"                , "ResponseClass"               );
        // Success outputs are the ResponseClass and ResponseCode attributes of
        // DeleteItemResponseMessage.
        mT.Put(MESSAGE_RESPONSE_XPATH   + "@ResponseCode"                 , "ResponseCode"                );
        xmlInterop.SetTables( mT, MESSAGE_RESPONSE_XPATH, false );
        xmlInterop.SetStreams(response);
        xmlInterop.Output();
      }
      catch (System.Exception except)
      {
        // Any failure lands here; a reply holding <s:Fault> replaces the exception with one
        // carrying faultcode and faultstring.
        String resp_str = CeoUtils.ConvertBytesToString(sbuff.GetResponse());
        if ( CeoUtils.IsDefined(resp_str)   &&
             resp_str.IndexOf("<s:Fault>") > -1)
        {
          mT.Put( AppUtils.FAULTSTRING_XPATH   + "/faultcode"    , "ResponseCode");
          mT.Put( AppUtils.FAULTSTRING_XPATH   + "/faultstring"  , "MessageText" );
          xmlInterop.SetNamespaces("");
          xmlInterop.SetTables( mT, AppUtils.FAULTSTRING_XPATH, false);
          xmlInterop.SetStreams(resp_str);
          ResultList<RowSet> rset = xmlInterop.ToRowset();
          except = new ExchangeException( "ExchangeError ["
          + rset.Get(0).GetFirstValue("ResponseCode")+ "]"
          , rset.Get(0).GetFirstValue("MessageText"));
        }
        // If CheckConnectionException returns, the exception leaves Run wrapped in MughException.
        AppUtils.CheckConnectionException( _mughargs, sbuff, except);
        throw new MughException(except);
      }
    }

    /// <summary>
    /// With calendar and HardDelete this returns DeleteType="HardDelete"
    /// SendMeetingCancellations="SendToNone". With tasks and SoftDelete it returns
    /// DeleteType="SoftDelete" AffectedTaskOccurrences="SpecifiedOccurrenceOnly". Any other folder
    /// gets only the DeleteType attribute.
    /// </summary>
    private String createDelOptsAttr(String intable, String deletetype)
    {
      String DLT_ATTR = "DeleteType=\"{0}\"";
      String CLD_ATTR = " SendMeetingCancellations=\"SendToNone\"";
      String ATD_ATTR = " AffectedTaskOccurrences=\"SpecifiedOccurrenceOnly\"";

      String toReturn = "";
      // The delete type is escaped before it goes into the attribute value.
      toReturn = String.Format(DLT_ATTR, SecurityElement.Escape(deletetype));
      
      // Folder names are compared with String.Equals, so only the exact forms calendar and tasks
      // add an extra attribute.
      if (intable.Equals( "calendar" ) )
      {
        toReturn = toReturn + CLD_ATTR;
      }
      else if ( intable.Equals("tasks") )
      {
        toReturn = toReturn + ATD_ATTR;
      }
      
      return toReturn;
    }

    public String GetInfo()
    {
      return this.BuildInfo();
    }

    /// <summary>
    /// Describes inputs and outputs for GetInfo.
    /// </summary>
    protected internal virtual String BuildInfo()
    {
      String info = "<rsb:info desc='Deletes the specified Item on an Exchange Instance.'>"
        + InfoBuilder.DescribeInputs(AppUtils.CONNECTION_INPUTS)
        + AppUtils.COMMON_INPUTS
        + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
        + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>"
        + "<input name=deletetype\t\t        desc='Defines the delete type for the command.' default='HardDelete'/>"
        + "<input name=foldername            desc='The folder containing the item.'/>"
        + "<input name=itemid                desc='The ID of the item.' />"
        + "<output name=*                    desc='Entities may be returned with many values.'/>"
        + "</rsb:info>";
      return info;
    }
  }
}
