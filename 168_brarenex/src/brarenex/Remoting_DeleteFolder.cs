/*
 * Sends an Exchange Web Services DeleteFolder request for one folder id and emits the
 * ResponseClass and ResponseCode of the reply. Run reads the arguments, validates the folder name
 * against AppUtils.TABLE_NAMES, fills REQUEST_TEMPLATE and posts it through a Stuff buffer. A
 * reply without NoError, or a SOAP fault, is turned into an ExchangeException built from the
 * reply's codes and then wrapped in MughException.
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
  internal class Remoting_DeleteFolder : evdefen.remoting.Engine
  {
    private static String MESSAGE_RESPONSE_XPATH = "/Envelope/Body/DeleteFolderResponse/ResponseMessages/DeleteFolderResponseMessage";

    /// <summary>
    /// Slots are {0} server version, {1} delete type, {2} folder id and {3} impersonation header;
    /// the body lines carry no line breaks, unlike the header lines.
    /// </summary>
    private static String REQUEST_TEMPLATE =
                  "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                  "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">  <soap:Header>\r\n" +
                  "    <t:RequestServerVersion Version=\"{0}\" />\r\n" +
                  "{3}" +
                  "  </soap:Header>\r\n" +
                  "  <soap:Body>" +
                  "    <m:DeleteFolder DeleteType=\"{1}\" >" +
                  "      <m:FolderIds>" +
                  "        <t:FolderId Id=\"{2}\"/>" +
                  "      </m:FolderIds>" +
                  "    </m:DeleteFolder>" +
                  "  </soap:Body>" +
                  "</soap:Envelope>";



    private CeoArguments ARGS;
    public void Run(CeoArguments _mughargs)
    {
      ARGS = _mughargs;
      Stuff sbuff = new Stuff();
      XmlInterop xmlInterop = new XmlInterop(_mughargs);
      // The ews namespace setting applies to the success output; the error branches switch it to
      // empty before reading their prefix-free XPaths.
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
      
      // The folder name is only checked against TABLE_NAMES; the request itself targets the folder
      // through the folderid argument.
      String inTable         = ARGS.getArgumentValue("foldername");
      String inItemId        = ARGS.getArgumentValue("folderid");
      
      // More HARD-CODED crap that won't change, but maybe will if they introduce
      // a new version just to jack with me.
      // ============================================================
      String impUser           = AppUtils.GetImpersonationSAX(ARGS.getArgumentValue("ImpersonationUser"),ARGS.getArgumentValue("ImpersonationType"));
      // Exchange_Online maps to AppUtils.ONLINE_PLATFORM_PATH; other values are sent as given.
      String platform        = this.ARGS.getArgumentValue("platform").Equals("Exchange_Online") ? AppUtils.ONLINE_PLATFORM_PATH : this.ARGS.getArgumentValue("platform");
      
      // The name is lower-cased before lookup, so TABLE_NAMES needs lower-case entries to match.
      // An unknown name stops Run before any request is built or sent.
      if ( !AppUtils.TABLE_NAMES.Contains(inTable.ToLower()))
      {
        throw new MughException("The table name ["+inTable+"] is not a valid table name.");
      }
      
      // Finalize the request.
      sbuff.SetPostData(String.Format(REQUEST_TEMPLATE, 
          SecurityElement.Escape(platform)
        , SecurityElement.Escape(deletetype)
        , SecurityElement.Escape(inItemId)
        , impUser
      ));

      // do rpc
      try
      {
        // Platform, delete type and folder id were escaped with SecurityElement.Escape, so
        // characters such as < or quotes in them cannot break the XML.
        sbuff.SendRequest(sbuff.GetUrl());
        String response = CeoUtils.ConvertBytesToString(sbuff.GetResponse());
        // NoError anywhere in the text counts as success; otherwise the thrown ExchangeException
        // is caught below, where a SOAP fault in the reply may replace it.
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
        // On success the outputs are the ResponseClass and ResponseCode attributes of the response
        // message.
        mT.Put(MESSAGE_RESPONSE_XPATH   + "@ResponseCode"                 , "ResponseCode"                );
        xmlInterop.SetTables( mT, MESSAGE_RESPONSE_XPATH, false );
        xmlInterop.SetStreams(response);
        xmlInterop.Output();
      }
      catch (System.Exception except)
      {
        // Reads the reply again after any failure; when <s:Fault> is present, faultcode and
        // faultstring under AppUtils.FAULTSTRING_XPATH build the replacement exception.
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
        // Run ends by throwing MughException here whenever CheckConnectionException returns.
        AppUtils.CheckConnectionException( _mughargs, sbuff, except);
        throw new MughException(except);
      }
    }

    public String GetInfo()
    {
      return this.BuildInfo();
    }

    /// <summary>
    /// Text describing inputs and outputs, returned by GetInfo.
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
