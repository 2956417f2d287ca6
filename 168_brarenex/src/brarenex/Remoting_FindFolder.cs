/*
 * Runs an Exchange Web Services FindFolder search and emits paging details followed by one row per
 * folder found. Run picks the parent folder by id, by name, or *. It builds optional
 * AdditionalProperties, Restriction and IndexedPageFolderView fragments, fills REQUEST_TEMPLATE
 * and posts it through a Stuff buffer. After a NoError reply it outputs the RootFolder paging
 * attributes. It then maps each fieldname and fieldotherxpath pair under RootFolder to an
 * ews-prefixed column, with _Aggregate fields handled as aggregates. Failures and SOAP faults
 * become ExchangeException values wrapped in MughException.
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
  internal class Remoting_FindFolder : evdefen.remoting.Engine
  {
    private static String MESSAGE_RESPONSE_XPATH = "/Envelope/Body/FindFolderResponse/ResponseMessages/FindFolderResponseMessage";
    /// <summary>
    /// RootFolder is the base for both the paging attributes and the per-field XPaths.
    /// </summary>
    private static String FOLDERS_XPATH     = MESSAGE_RESPONSE_XPATH + "/RootFolder";
    private static String LAST_ITEM_IN_RANGE_ATTR_NAME = "IncludesLastItemInRange";
    /// <summary>
    /// {0} is either empty or a MaxEntriesReturned attribute ending in a space, and {1} is the
    /// offset, as built by CreateRequestedOffset.
    /// </summary>
    private static String R_PAGING_OFFSET   = "      <m:IndexedPageFolderView {0}BasePoint=\"Beginning\" Offset=\"{1}\"/>\r\n";
    /// The Request
    ///============================================================
    private static String REQUEST_TEMPLATE =
        "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
        "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n" +
        "  xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n" +
        "  xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">\r\n" +
        "  <soap:Header>\r\n" +
        "    <t:RequestServerVersion Version=\"{0}\" />\r\n" +
        "{8}" +
        "  </soap:Header>\r\n" +
        "  <soap:Body>\r\n" +
        "    <m:FindFolder Traversal=\"{1}\" >\r\n" +
        "      <m:FolderShape>\r\n" +
        "        <t:BaseShape>{2}</t:BaseShape>\r\n"
        + "{3}" +
        "      </m:FolderShape>\r\n"
        + "{4}"
        + "{5}"
        + "{6}"
        + "      <m:ParentFolderIds>\r\n"
        + "{7}"
        + "      </m:ParentFolderIds>\r\n" +
        "    </m:FindFolder>\r\n" +
        "  </soap:Body>\r\n" +
        "</soap:Envelope>";

    /// <summary>
    /// Template slots are {0} version, {1} traversal, {2} base shape, {3} additional properties,
    /// {4} paging view, {5} restriction, {6} sort order, {7} parent folder ids and {8}
    /// impersonation header. The filter is wrapped here unescaped, so it must already be
    /// restriction XML.
    /// </summary>
    private static String R_RESTRICTION     = "      <m:Restriction>{0}</m:Restriction>\r\n";
    /// <summary>
    /// Wraps the AppUtils.BuildAdditionalProperties output; the whole element is left out when that
    /// output is undefined.
    /// </summary>
    private static String R_ADDITIONAL_PROPS= "        <t:AdditionalProperties>\r\n{0}        </t:AdditionalProperties>\r\n";

    //============================================================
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
      String traversal  = _mughargs.getArgumentValue("traversal"                                                    );

      // hard-coded because this is always the case for this engine 
      String baseShape = "IdOnly";
      
      // Lower-cased here and used later only to choose the row XPath through
      // AppUtils.ProjectRootSubPath.
      String inTable         = _mughargs.getArgumentValue("foldername").ToLower();
      String inParentTable   = _mughargs.getArgumentValue("parentfoldername");
      String inParentFolderId= _mughargs.getArgumentValue("parentfolderid"  );
      
      // Traversal defaults to Shallow.
      traversal = CeoUtils.CheckUndefined( traversal, "Shallow");
      String parentFolder = "";
      // parentfolderid wins over parentfoldername (lower-cased), which wins over *;
      // MakeParentFolder gets false as its second argument only in the id case.
      if ( CeoUtils.IsDefined(inParentFolderId) )
      {
        parentFolder = AppUtils.MakeParentFolder( inParentFolderId, false );
      }
      else if ( CeoUtils.IsDefined(inParentTable)  )
      {
        parentFolder = AppUtils.MakeParentFolder( inParentTable.ToLower(), true );
      }
      else
      {
        parentFolder = AppUtils.MakeParentFolder( "*", true );
      }
      
      // HARD CODED: For now.
      String platform        = _mughargs.getArgumentValue("platform" ).Equals("Exchange_Online") ? AppUtils.ONLINE_PLATFORM_PATH : _mughargs.getArgumentValue("platform");
      String filter          = _mughargs.getArgumentValue("filter"                                          );
      String sortorder       = _mughargs.getArgumentValue("sortorder"                                       );
      String addProps        = "";
      String restriction     = "";
      // sortorder fills slot {6} as given, or an empty string when undefined.
      String order           = CeoUtils.CheckUndefined(_mughargs.getArgumentValue("sortorder"),""); 
      String addSelect     = "";
      
      String impUser       = AppUtils.GetImpersonationSAX(_mughargs.getArgumentValue("ImpersonationUser"),_mughargs.getArgumentValue("ImpersonationType"));
      // Through parseIntWithDefault, pagesize and limit fall back to -1 and nextpage to 0.
      int pageSize       = CeoUtils.parseIntWithDefault(_mughargs.getArgumentValue("pagesize")    , -1);
      int limit          = CeoUtils.parseIntWithDefault(_mughargs.getArgumentValue("limit")       , -1);
      int nextPage       = CeoUtils.parseIntWithDefault(_mughargs.getArgumentValue("nextpage")    ,  0);
      
      addProps = AppUtils.BuildAdditionalProperties( _mughargs );
      
      if ( CeoUtils.IsDefined(addProps) )
      {
        addProps = String.Format(R_ADDITIONAL_PROPS, addProps);
      }
      
      if ( CeoUtils.IsDefined(filter) )
      {
        restriction = String.Format(R_RESTRICTION, filter);
      }
      
      // The indexed paging crap
      addSelect = CreateRequestedOffset(nextPage, pageSize > 0 ? pageSize : limit);

      // Put the QS in da thingbuff
      sbuff.SetPostData(String.Format(REQUEST_TEMPLATE,
          SecurityElement.Escape(platform)           // platform
        , SecurityElement.Escape(traversal)          // traversal type
        , baseShape          // base shape
        , addProps           // additional properties
        , addSelect          // the indexed paging crap
        , restriction        // the filter, if we have one
        , order              // the sort order
        , parentFolder       // parent directory crap
        , impUser            // impersonation user in special header
      ));      

      // Only platform and traversal are escaped; the other slots are fragments built above or raw
      // arguments.
      try
      {
        // totalResult is used as a character position in the reply text.
        int nextPageIdx  = -1;
        Boolean isPaging = false;
        int totalResult  = 0;
        
        sbuff.SendRequest(sbuff.GetUrl());
        String response = CeoUtils.ConvertBytesToString(sbuff.GetResponse());
        // Success requires NoError somewhere in the text; otherwise an ExchangeException with the
        // parsed ResponseCode and MessageText is thrown into the catch below.
        if (response.IndexOf( "NoError") < 0)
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

        ///////////////////////////////////////////////////////////
        // If we are paging, establish a flag to tell us we're
        // paging, and find the index where we are. Needed for
        // next-page!
        //
        if ( response.IndexOf("<t:Message>") > 0)
        {
          // For a reply with IncludesLastItemInRange="true", the start offset steps past the name
          // and the two characters =" so the remainder begins true"; it is cut at the next quote
          // and parsed into isPaging.
          totalResult = response.IndexOf(LAST_ITEM_IN_RANGE_ATTR_NAME);
          if ( totalResult > 0 )
          {
            // This whole chunk is just getting the value of the attribute without XML parsing
            String tit = StringUtil.rip( response, totalResult + LAST_ITEM_IN_RANGE_ATTR_NAME.Length + 2);
            tit = StringUtil.mid(tit, 0, tit.IndexOf("\"") );
            isPaging = CeoUtils.parseBitWithDefault( tit, false);
          }
        }

        // OUTPUT!
        //
        mT.Put(FOLDERS_XPATH   + "@TotalItemsInView"             , "TotalItemsInView"            );
        mT.Put(FOLDERS_XPATH   + "@IncludesLastItemInRange"      , "IncludesLastItemInRange"     );
        mT.Put(FOLDERS_XPATH   + "@IndexedPagingOffset"          , "IndexedPagingOffset"         );
        
        // The first output pass holds only the three RootFolder paging attributes.
        xmlInterop.SetTables( mT, FOLDERS_XPATH, false );
        xmlInterop.SetStreams(response);
        xmlInterop.Output();


        // The second pass uses a fresh MessageTable and XmlInterop so the paging mappings above do
        // not repeat in the folder rows.
        int fieldCnt     = ARGS.cntArgument("fieldname");
        mT = new MessageTable();
        MessageTable mtblIas = new MessageTable();
        xmlInterop = new XmlInterop(ARGS);
        for (int pI = 0; pI < fieldCnt; pI++)
        {
          String fsName = ARGS.getArgumentValueIndexed("fieldname", pI);
          String fsIndx = ARGS.getArgumentValueIndexed("fieldindex",pI);
          // {key} is removed from each column XPath; a fieldotherxpath /X with fieldname N maps
          // FOLDERS_XPATH + /X to output ews:N.
          String fsPath = ARGS.getArgumentValueIndexed("fieldotherxpath",pI).Replace("{key}","");
          // A fieldname containing _Aggregate goes to the aggregate table with _Aggregate removed
          // from its path, while the output name keeps the suffix.
          if ( fsName.IndexOf("_Aggregate") > -1)
          {
            fsPath = fsPath.Replace("_Aggregate", "");
            mtblIas.Put( FOLDERS_XPATH + fsPath, "ews:"+fsName);
          }
          else
          {
            mT.Put( FOLDERS_XPATH + fsPath, "ews:"+fsName);
          }
        }
        xmlInterop.SetAggregates(mtblIas);
        xmlInterop.SetTables( mT, MESSAGE_RESPONSE_XPATH, false );
        // Each row is one node at RootFolder plus AppUtils.ProjectRootSubPath of the lower-cased
        // folder name.
        xmlInterop.AddRowsetXPathValue(FOLDERS_XPATH+AppUtils.ProjectRootSubPath(inTable));
        xmlInterop.SetStreams(response);
        xmlInterop.Output();

      }
      catch (System.Exception except)
      {
        // Any failure ends here; a SOAP fault in the reply replaces the exception with one built
        // from faultcode and faultstring before CheckConnectionException and the MughException
        // wrap.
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
        AppUtils.CheckConnectionException( _mughargs, sbuff, except);
        throw new MughException(except);
      }
    }

    /// <summary>
    /// nextpage 2 with pagesize 50 gives &lt;m:IndexedPageFolderView MaxEntriesReturned="50"
    /// BasePoint="Beginning" Offset="2"/&gt;. With pagesize and limit both at -1 the
    /// MaxEntriesReturned attribute is omitted, and the offset is sent even when it is 0. Run
    /// passes pagesize when positive, else limit.
    /// </summary>
    private String CreateRequestedOffset(int orderval, int pagesize)
    {
      String larg  = ""; // attributes
      String toRet = "";
      
      ///////////////////////////////////////////////////////
      // LIMIT
      // This is the number of records asked to be returned in at one
      // time. E.g. "Please give me 200 records", it sets it as an 
      // attribute.
      //
      if (pagesize > 0)
      {
        larg = "MaxEntriesReturned=\""+pagesize+"\" ";
      }
      
      ///////////////////////////////////////////////////
      // OFFSET
      // This is the index of the page you are paging through,
      // and this will inject that into the select attribute.
      //
      toRet = String.Format(R_PAGING_OFFSET, larg, orderval);
      
      return toRet;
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
      String info = "<rsb:info desc='Finds the specified Items on an Exchange Instance.'>"
        + InfoBuilder.DescribeInputs(AppUtils.CONNECTION_INPUTS)
        + AppUtils.COMMON_INPUTS
        + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
        + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>"
        + "<input name=traversal  \t\t        desc='Defines whether the search finds items in folders or the folders' dumpsters. This attribute is required.' default='Shallow'/>"
        + "<input name=select                desc='The columns to be selected.'/>"
        + "<input name=foldername            desc='The folder to search for items.'/>"
        + "<input name=platform              desc='The Exchange platform to use for the request.'/>"
        + "<input name=limit                 desc='The maximum number of results for the service to return per request. Default -1 means get all.' default='-1' />"
        + "<input name=filter                desc='The filter to send with the request. Used to limit the results to specific conditions.'/>"
        + "<input name=fieldname#            desc='The names of the columns to be returned.'/>"
        + "<input name=fieldotherxpath#      desc='The XPath of the column for the request/response.'/>"
        + "<input name=fieldotherindex#      desc='The index used to distinguished IndexedFields.'/>"
        + "<input name=fielduri#             desc='The Exchange-specific URI for the column.'/>"
        + "<output name=itemid               desc='The ID of the item.' />"
        + "<output name=itemchangekey        desc='The ChangeKey of the item.' />"
        + "<output name=nextpage             desc='The next page token of current result page.' />"
        + "<output name=*                    desc='Entities may be returned with many values.'/>"
        + "</rsb:info>";
      return info;
    }
  }
}
