/*
 * Creates an Exchange folder by filling a CreateFolder SOAP template and posting it. The parent
 * comes from the query's column values, with an id taking precedence over a name. The new folder's
 * properties are built from the field inputs by e(). A response without "NoError" is turned into
 * an error from its ResponseCode and MessageText. On success, FolderId and ChangeKey are parsed
 * with this object registered on the parser. Every failure leaves as an MW, and the finally block
 * always reports one affected row and closes the client.
 */
using System;
using MelmeTro;

using System.Data.SqlTypes;
using DT = System.Data;
using System.Net.NetworkInformation;
using System.Net.Mail;

namespace caldeRa {
  class NEG : NEM,  dE, NV {
    public void at(RjO input) {

      // Set before W(), which reads the connection properties and the query through cwv.
      cwv = input;
      xb parser = new xb(cwv);
      RFI fields = new RFI();
      W();
      
      // Runs after W(), because it changes the transport E that W() has just created.
      if (MF.W()) {
      	MF.Qi(cwv, null);
      	E.te("UsePlatformHTTPClient=true");
      }

      // Keys are lowercase column names, so "parentfoldername" and "parentfolderid" match whatever
      // case the columns use.
      RGT<String, String> field = R();
      String folderName = cwv.Cv("foldername");
      String parentFolderName = field.b("parentfoldername");
      String parentFolderId = field.b("parentfolderid");
      String folderList = "";
 
      // An id becomes escaped FolderId elements. A name is lowercased and matched against the
      // distinguished folder names, and a name not in that list yields no element.
      if (!MF.OO(parentFolderId))  {
        folderList = c(parentFolderId, false, cwv.Cv("platform"));
      } else if (!MF.OO(parentFolderName)) {
      	folderList = c(parentFolderName.ToLower(), true, cwv.Cv("platform"));
      } else {
        throw new Wh("ExchangeError", "ParentFolderName must be specified to create a new folder.");
      }

      // Exchange_Online is sent as version Exchange2013_SP1; any other platform value is used as
      // given.
      String platform = cwv.Cv("platform").Equals("Exchange_Online")? "Exchange2013_SP1" : cwv.Cv("platform");
      // Empty when no ImpersonationUser is given, so placeholder {4} adds nothing to the header.
      String impersonationString = this.b(cwv.Cv("ImpersonationUser"), cwv.Cv("ImpersonationType"));
      String fieldsXml = e(folderName);

      RI httpClient = new RI(this.E);
      // Placeholder {4} holds the impersonation header; {1} stays empty, as CreateFolder takes no
      // disposition attribute.
      httpClient.Y(MF.MD(@"<soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
               xmlns:xsd=""http://www.w3.org/2001/XMLSchema""
               xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/""
               xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types""
               xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"">
  <soap:Header>
    <t:RequestServerVersion Version=""{0}"" />
{4}  </soap:Header>
  <soap:Body>
    <CreateFolder {1} >
      <ParentFolderId>
{2}      </ParentFolderId>
      <Folders>
        {3}
      </Folders>
    </CreateFolder>
  </soap:Body>
</soap:Envelope>", platform, "", folderList, fieldsXml, impersonationString));

      String rawResponse = "";
      try {
        rawResponse = new Nx().R(httpClient);        
        String respContentType = httpClient.E();
        	
        // The content type is checked before any parsing, so a non-XML reply fails with code 500
        // and never reaches the XPath code.
        if (!respContentType.ToLower().Contains("xml") ){
        	throw xP.Y("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] { respContentType });
        }
        parser.A(respContentType);
        	
        // Any response lacking the "NoError" text is read as a failure. The code and text of its
        // first response message become a Wh, which the catch below wraps in MW.
        if (rawResponse.IndexOf ("NoError") < 0) {

          fields.e("/Envelope/Body/CreateFolderResponse/ResponseMessages/CreateFolderResponseMessage/ResponseCode", "ResponseCode");
          fields.e("/Envelope/Body/CreateFolderResponse/ResponseMessages/CreateFolderResponseMessage/MessageText", "MessageText");
          parser.d("");
          parser.D(fields, "/Envelope/Body/CreateFolderResponse/ResponseMessages/CreateFolderResponseMessage", false);
          parser.c(rawResponse);

          kTY<RUG> results = parser.T();
          throw new Wh("ExchangeError [" + results.PM(0).Cw("ResponseCode") + "]", results.PM(0).Cw("MessageText"));
        }
        
        String xpathString = MF.MD("/Envelope/Body/CreateFolderResponse/ResponseMessages/CreateFolderResponseMessage/Folders/{0}/FolderId", "Folder");

        // FolderId and ChangeKey are both attributes of the same FolderId element under
        // Folders/Folder.
        fields.e(xpathString + "@Id", "FolderId");
        fields.e(xpathString + "@ChangeKey", "ChangeKey");

        parser.cA(this);
        parser.D(fields, xpathString, false);
        parser.c(rawResponse);
        parser.p();

      }
      catch (Exception ex) {
        // When the raw response holds a SOAP fault, its faultcode and faultstring replace the
        // caught exception. Otherwise the original exception, including a Wh thrown above, is what
        // gets wrapped.
        if (!MF.OO(rawResponse) && rawResponse.IndexOf("<s:Fault>") > -1) {

          fields.e("/Envelope/Body/Fault/faultcode", "ResponseCode");
          fields.e("/Envelope/Body/Fault/faultstring", "MessageText");
          parser.d("");
          parser.D(fields, "/Envelope/Body/Fault", false);
          parser.c(rawResponse);

          kTY<RUG> results = parser.T();
          ex = new Wh("ExchangeError [" + results.PM(0).Cw("ResponseCode") + "]", results.PM(0).Cw("MessageText"));
        }

        throw new MW(ex);
      }
      finally {
        // Runs on success and on failure alike, so "@affectedrows" is always reported as "1" and
        // the HTTP client is always released.
        cwv.hQ("@affectedrows", "1");
        cwv.Ez();
        httpClient.y();
      }
    }

    /*
	 * Build up the folder properties requiring oddball processing, and 
	 * merge with the standard folder preperties into a set of SOAP xml elements.
	 */
    private String e(String folder) {
      // Collects path and value pairs, one per field, and renders them as the XML placed inside
      // Folders.
      xj mp = new xj();
      mp.c(false);
      String folder_i = folder;

      // The folder name is mapped through NEM.X: "calendar" gives CalendarItem, "folders" gives
      // Folder and most names give Message.
      String basePath = X(folder_i);

      for (int ii = 0; ii < cwv.CL("fieldname"); ii++) {
        String fieldName = cwv.hP("fieldname", ii).Replace("_Aggregate", "");
        String keyMap = cwv.hP("fieldotherxpath", ii);
        String index = cwv.hP("fieldotherindex", ii);
			
        // Fields named Recurrence_Type or Recurrence_Duration are skipped. Because this is a
        // substring test, any name contained in that text is skipped too.
        if ("Recurrence_Type,Recurrence_Duration".IndexOf(fieldName) < 0) {
          String objectPath = basePath;
          // An _Aggregate field keeps the base path alone, so its value is written on the base
          // element itself.
          if (cwv.hP("fieldname", ii).IndexOf("_Aggregate") < 0) {
            objectPath += @"/" + fieldName;
          }

          if (!MF.OO(keyMap)) {
            // An other-xpath replaces the computed path. For example, "Contact/EmailAddresses[1]"
            // with no index becomes "Contact/EmailAddresses".
            objectPath = d(basePath, keyMap, index);
          }

          // A trailing slash is detected and dropped.
          if (objectPath.EndsWith("/")) {
            objectPath = ROR.K(objectPath, 0, objectPath.Length - 1);
          }

          // Adds the types prefix to every segment. For example, "Message/DisplayName" becomes
          // "t:Message/t:DisplayName".
          objectPath = m("t", basePath, objectPath);

          // V() and I() throw when the recurrence values were never stored, so these placeholders
          // need Recurrence_Type and Recurrence_Duration to be set beforehand.
          if (objectPath.IndexOf("{rec_type}") > -1) {
            objectPath = objectPath.Replace("{rec_type}", V());
          }
          if (objectPath.IndexOf("{rec_dur}") > -1) {
            objectPath = objectPath.Replace("{rec_dur}", I());
          }

          // The value is written at the path with {key} removed. The key position is kept only to
          // place the Key attribute below.
          mp.J(objectPath.Replace("{key}", ""), cwv.hP("fieldvalue", ii));
			
          if (!MF.OO(index)) {             
            if (objectPath.IndexOf("{key}") > -1) {
              // With a {key} marker, the Key attribute goes on the segment before it; without one,
              // it goes on the full path.
              mp.J(ROR.K(objectPath, 0, objectPath.IndexOf("{key}")) + "@Key", index);
            } else {

              mp.J(objectPath + "@" + "Key", index);
            }
          }

        }
      }
      return mp.ToString();
    }
    
    private String m(String dnsPrefix, String basePath, String path) {
    	// Prefixes the start and every segment after a slash. For example, with "t" and
    	// "Folder/DisplayName" the result is "t:Folder/t:DisplayName". basePath is not read.
    	String xpath = dnsPrefix + ":" + path.Replace("/", "/" + dnsPrefix + ":");
    	return xpath;
    }
    
    private String messageDisposition(String parentFolderType) {
		String messageDisposition = " MessageDisposition=\"SaveOnly\"";
    		String sendMeetingInvitations = " SendMeetingInvitations=\"SendToNone\"";    		
    		
    		if(parentFolderType == null || parentFolderType.Equals("contacts") || parentFolderType.Equals("tasks")){
    			return "";
    		}
    		else if(parentFolderType.Equals("calendar")) {
    			return sendMeetingInvitations;
		}
		
		return messageDisposition;
    }
            
    /// <summary>
    /// Reads each column of the query r, which W() assigns, and maps its lowercased name to the
    /// text of its value. For example, a column ParentFolderName holding "Inbox" gives the entry
    /// "parentfoldername" → "Inbox".
    /// </summary>
    private RGT<String, String> R() {
      RGT<String, String> propsValue = new RGT<String, String>();

      kLT<kLa> cols = r.CC().xB();
      
		  kLY<kLa> columnEnumerator = cols.A();
		  try
		  {
		    while (columnEnumerator.MoveNext())
		    {
		      kLa kla = columnEnumerator.Current;
		      propsValue.N(kla.H().ToLower(), kla.Un().Ug().m().ToString());
		    }
		  }
		  finally
		  {
		    // The column enumerator is released even when reading a value throws.
		    if (columnEnumerator != null)
		      ((IDisposable)columnEnumerator).Dispose();
		  }

      return propsValue;
    }

    /// <summary>
    /// Always returns the empty string.
    /// </summary>
    public string nB() {
      string ret = "";
      return ret;
    }

    public void vv(RjO input) { }

    public void vk(kTY<RUG> rows) { }
  }
}
