/*
 * Builds and sends an Exchange Web Services CreateItem SOAP request that saves one new item into a
 * distinguished folder, then emits the new item's Id and ChangeKey. Run gathers connection
 * settings and arguments. It calls createPayload to turn the indexed fieldname, fieldvalue,
 * fieldotherxpath and fieldotherindex arguments into item XML, and replyWithMsgOpt to choose the
 * CreateItem attributes for the folder. The filled REQUEST_TEMPLATE is posted through a Stuff
 * buffer. The reply is read with XmlInterop against MessageTable mappings from XPath to output
 * name, and error replies and SOAP faults become ExchangeException values wrapped in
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
  /// <summary>
  /// ARGS is set at the start of Run and read later by createPayload, so the helper methods depend
  /// on Run having stored the arguments first.
  /// </summary>
  internal class Remoting_CreateItem : evdefen.remoting.Engine
  {
    /// <summary>
    /// XPath of the per-item response message, used both to pull ResponseCode and MessageText on
    /// failure and as the base of ITEM_XPATH.
    /// </summary>
    private static String MESSAGE_RESPONSE_XPATH  = "/Envelope/Body/CreateItemResponse/ResponseMessages/CreateItemResponseMessage";
    /// <summary>
    /// The {0} slot is filled with AppUtils.ItemRootPath of the folder name, so the item element
    /// looked for in the reply depends on the folder.
    /// </summary>
    private static String ITEM_XPATH       = MESSAGE_RESPONSE_XPATH + "/Items/{0}/ItemId";

    /// <summary>
    /// Slots are {0} server version, {1} CreateItem attributes from replyWithMsgOpt, {2}
    /// distinguished folder id, {3} item XML from createPayload and {4} impersonation header; any
    /// literal brace added to this text would need doubling for String.Format.
    /// </summary>
    private static String REQUEST_TEMPLATE =
        "<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n" +
        "               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"\r\n" +
        "               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n" +
        "               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n" +
        "               xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\">\r\n" +
        "  <soap:Header>\r\n" +
        "    <t:RequestServerVersion Version=\"{0}\" />\r\n" +
        "{4}"+
        "  </soap:Header>\r\n" +
        "  <soap:Body>\r\n" +
        "    <CreateItem {1} >\r\n" +
        "      <SavedItemFolderId>\r\n" +
        "        <t:DistinguishedFolderId Id=\"{2}\"/>\r\n" +
        "      </SavedItemFolderId>\r\n" +
        "      <Items>\r\n" +
        "        {3}\r\n" +
        "      </Items>\r\n" +
        "    </CreateItem>\r\n" +
        "  </soap:Body>\r\n" +
        "</soap:Envelope>";






    private CeoArguments ARGS;
    public void Run(CeoArguments _mughargs)
    {
      ARGS = _mughargs;
      Stuff sbuff = new Stuff();
      XmlInterop xmlInterop = new XmlInterop(_mughargs);
      MessageTable mT = new MessageTable();
      
      AppUtils.SetupProxy(_mughargs, sbuff);
      if (CeoUtils.isPlatformClientAvailable() == true)
      {
        CeoUtils.ExplicitlySetAsNull(_mughargs, null);
        sbuff.PutInQueryStringBlindly("UsePlatformHTTPClient=true");
      }
      
      // Set all argument objects independently
      // ================================================================
      String inTable       =   ARGS.getArgumentValue("foldername");
      
      // The value Exchange_Online is replaced with AppUtils.ONLINE_PLATFORM_PATH; any other value
      // goes into RequestServerVersion as given.
      String platform        = this.ARGS.getArgumentValue("platform").Equals("Exchange_Online") ? AppUtils.ONLINE_PLATFORM_PATH : this.ARGS.getArgumentValue("platform");
      String impUser         = AppUtils.GetImpersonationSAX(_mughargs.getArgumentValue("ImpersonationUser"),_mughargs.getArgumentValue("ImpersonationType"));

      // This folder test ignores case. Recurrence arguments are read before createPayload runs,
      // because the payload fills {rec_type} and {rec_dur} from AppUtils.
      if ( CeoUtils.EqualsIgnoreCase(inTable, "Calendar") || CeoUtils.EqualsIgnoreCase(inTable, "Tasks") )
      {
        AppUtils.ReadRecurrence(_mughargs, inTable);
      }
      
      String payload         = createPayload(inTable);
      // replyWithMsgOpt picks the attributes by the exact folder name string.
      String deliver         = replyWithMsgOpt(inTable);

      // Request is assembled.
      sbuff.SetPostData(String.Format(REQUEST_TEMPLATE, 
          SecurityElement.Escape(platform)
        , deliver         
        , SecurityElement.Escape(inTable)
        , payload
        , impUser
      ));

      // do rpc
      try
      {
        // Only platform and folder name pass through SecurityElement.Escape; payload and
        // impersonation header are placed as they are. The post data is built before this try, so
        // setup errors do not reach the fault handling below.
        sbuff.SendRequest(sbuff.GetUrl());
        String response = CeoUtils.ConvertBytesToString(sbuff.GetResponse());
        // Success means the text NoError appears anywhere in the reply. Otherwise the first row of
        // the response message supplies ResponseCode and MessageText, and the ExchangeException
        // thrown inside the try also passes through the catch below.
        if ( response.IndexOf("NoError") < 0)
        {
          mT.Put(MESSAGE_RESPONSE_XPATH+ "/ResponseCode"  , "ResponseCode" );
          mT.Put(MESSAGE_RESPONSE_XPATH+ "/MessageText"   , "MessageText"  );
          // An empty namespace setting goes with the prefix-free XPaths used for the error fields.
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
        String iTable   = String.Format(ITEM_XPATH, AppUtils.ItemRootPath(inTable));
        // Maps the Id and ChangeKey attributes of the new ItemId element to outputs; for a folder
        // whose ItemRootPath is R, the Id XPath is MESSAGE_RESPONSE_XPATH + /Items/R/ItemId@Id.
        mT.Put(iTable   + "@Id"       , "ItemId"    );
        mT.Put(iTable   + "@ChangeKey", "ChangeKey"  );
        xmlInterop.SetTables( mT, iTable, false );
        xmlInterop.SetStreams(response);
        xmlInterop.Output();
      }
      catch (System.Exception except)
      {
        // Runs for any failure, including the ExchangeException above; the raw reply is read again
        // and, if it holds a SOAP fault element, the exception is replaced by one built from
        // faultcode and faultstring.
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
        // If CheckConnectionException returns, the exception leaves Run wrapped in MughException,
        // so a failure never ends Run normally.
        AppUtils.CheckConnectionException( _mughargs, sbuff, except);
        throw new MughException(except);
      }
    }

    /**
     * Builds the item XML from the fieldname/fieldvalue arguments.
     */
    private String createPayload( String inTable )
    {
      // All fields go into one unindented XmlBuilder whose string fills slot {3}; with no
      // fieldname arguments the loop never runs.
      XmlBuilder xb = new XmlBuilder();
      xb.SetIndented(false);
      String rootPath = AppUtils.ItemRootPath(inTable);

      for (int pI = 0; pI < ARGS.cntArgument("fieldname"); pI++)
      {
        // The _Aggregate suffix is stripped for the skip check, but the original name still
        // decides below whether the field name is appended to the path.
        String fieldName      = ARGS.getArgumentValueIndexed("fieldname", pI).Replace("_Aggregate", "");
        String fieldXPath     = ARGS.getArgumentValueIndexed("fieldotherxpath", pI);
        String fieldIndex     = ARGS.getArgumentValueIndexed("fieldotherindex", pI);

        if (AppUtils.SKIPPED_FIELDS.IndexOf(fieldName) < 0)
        {
          // A plain name gives root/name, an _Aggregate name leaves the root alone, and a defined
          // fieldotherxpath replaces either with AppUtils.BuildFieldPath of root, xpath and index.
          String path = rootPath;
          if (ARGS.getArgumentValueIndexed("fieldname", pI).IndexOf("_Aggregate") < 0)
          {
            path = path + "/" + fieldName;
          }
          if (CeoUtils.IsDefined(fieldXPath))
          {
            path = AppUtils.BuildFieldPath(rootPath, fieldXPath, fieldIndex);
          }
          // Dropping a trailing slash keeps prefixPath from leaving a dangling t: step, since X/
          // would become t:X/t:.
          if (path.EndsWith("/"))
          {
            path = StringUtil.mid(path, 0, path.Length - 1);
          }
          // For example, Message/Subject becomes t:Message/t:Subject.
          path = prefixPath("t", rootPath, path);

          if (path.IndexOf("{rec_type}") > -1)
          {
            path = path.Replace("{rec_type}", AppUtils.GetRecurrenceType());
          }
          if (path.IndexOf("{rec_dur}") > -1)
          {
            path = path.Replace("{rec_dur}", AppUtils.GetRecurrenceDuration());
          }

          // The value element is written at the path with {key} removed, so t:A/t:B{key} is
          // written at t:A/t:B.
          xb.InsertNodeAt(path.Replace("{key}", ""), ARGS.getArgumentValueIndexed("fieldvalue", pI));

          // A given index becomes a Key attribute, placed on the element just before {key} if that
          // marker exists and otherwise at the end of the path; t:A/t:B{key} with index Home adds
          // Key=Home at t:A/t:B.
          if (CeoUtils.IsDefined(fieldIndex))
          {
            if (path.IndexOf("{key}") > -1)
            {
              xb.InsertNodeAt(StringUtil.mid(path, 0, path.IndexOf("{key}")) + "@Key", fieldIndex);
            }
            else
            {
              xb.InsertNodeAt(path + "@Key", fieldIndex);
            }
          }
        }
      } // end fors

      return xb.ToString();
    }

    /**
     * Puts the namespace prefix in front of every step of the path.
     */
    private String prefixPath(String prefix, String root, String path)
    {
      // The prefix goes on the first step and after every slash, so with prefix t the path A/B/C
      // becomes t:A/t:B/t:C.
      return prefix + ":" + path.Replace("/", "/" + prefix + ":");
    }

    /**
     * The MessageDisposition XML attribute for the Exchange Web Service
     */
    private String replyWithMsgOpt(String intable)
    {
      // The returned string follows CreateItem directly in the template, so each non-empty choice
      // begins with a space.
      String MSG_ATTR = " MessageDisposition=\"SaveOnly\"";
      String CLD_ATTR = " SendMeetingInvitations=\"SendToNone\"";

      String toReturn;
      // calendar gets SendMeetingInvitations=SendToNone, contacts and tasks get no attribute, and
      // every other folder gets MessageDisposition=SaveOnly; matching uses String.Equals and is
      // case-sensitive.
      if ( intable.Equals( "calendar" ) )
      {
        toReturn = CLD_ATTR;
      }
      else if ( intable.Equals("contacts") || intable.Equals("tasks"))
      {
        toReturn = "";
      }
      else
      {
        toReturn = MSG_ATTR;
      }
      return toReturn;
    }

    public String GetInfo()
    {
      return this.BuildInfo();
    }

    /// <summary>
    /// Builds the description of inputs and outputs that GetInfo returns, with connection and
    /// common inputs taken from AppUtils.
    /// </summary>
    protected internal virtual String BuildInfo()
    {
      String info = "<rsb:info desc='Finds the specified Items on an Exchange Instance.'>"
        + InfoBuilder.DescribeInputs(AppUtils.CONNECTION_INPUTS)
        + AppUtils.COMMON_INPUTS
        + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
        + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>"
        + "<input name=foldername          desc='The folder to insert the item(s) into.'/>"
        + "<input name=fieldname#          desc='The name of the field(s) being inserted.'/>"
        + "<input name=fieldotherxpath#    desc='The XPath for the field(s), specific to the request/response.'/>"
        + "<input name=fieldvalue#         desc='The value of the field(s) being inserted.' />"
        + "<output name=itemid             desc='The ID of the item.' />"
        + "<output name=itemchangekey      desc='The ChangeKey of the item.' />"
        + "<output name=*                    desc='Entities may be returned with many values.'/>"
        + "</rsb:info>";
      return info;
    }
  }
}
