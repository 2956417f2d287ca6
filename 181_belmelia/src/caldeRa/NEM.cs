/*
 * Holds the state and SOAP helpers shared by the Exchange operations. cwv carries the request
 * input, E is the transport, r is the query, and cww and cwx hold the recurrence type and
 * duration. W() builds E and r from cwv, so subclasses set cwv first and call W() before any
 * request. The helpers build folder-id lists, the impersonation header, FieldURI lists, attachment
 * nodes and the envelope and header, and map table names to element names and paths. The
 * recurrence values are stored by W(string) and b(string) and read by V() and I(), which throw
 * while they are empty.
 */
using System;
using MelmeTro;

using System.Data.SqlTypes;
using DT = System.Data;
using System.Net.NetworkInformation;
using System.IO;
using System.Net.Mail;

namespace caldeRa {
  // Common attributes for all ExchangeAPI operations.
  class NEM {
    /// <summary>
    /// Assigned by W() from the "query" input; NEG.R() reads its column values.
    /// </summary>
    protected internal kaE r;
    /// <summary>
    /// Replaced on every W() call, so a transport configured before that call is lost.
    /// </summary>
    public NC E;
    public RjO cwv = null;
    /// <summary>
    /// Starts empty, so V() and I() throw until a recurrence value is stored.
    /// </summary>
    private String cww = "";
    private String cwx = "";

    public void W() {
      RUG _props = cwv.Et();
      E = new NC(_props);

      // A non-empty token is sent as a bearer authorization value; otherwise the transport keeps
      // whatever NC sets up from the properties.
      if (!MF.OO(_props.Cw("token"))) {
        E.tP("Bearer " + _props.Cw("token"));
      }
      E.sF(cwv.Cv("server"));
      E.tL("text/xml; charset=utf-8");
      // Optional Request Logging parameter
      String logFile = cwv.Cv("logfile");
        // Only the presence of logfile is checked here; its value is not passed to the transport.
        if (!MF.OO(logFile)) {
        E.te("TransferredRequest=On");
      }

      String recordToFile = cwv.Cv("recordtofile");
      if (!MF.OO(recordToFile)) {
        // The record file name is wrapped in double quotes inside the setting.
        E.te("RecordToFile=\"" + recordToFile + "\"");
      }
      r = (kaE) cwv.Ch("query");
    }

    /// <summary>
    /// Builds the inner XML of a folder-id list. In distinguished mode, the output follows the
    /// order of the fixed list, not the order of folderList, and names are compared by case. For
    /// example, "inbox,calendar" gives calendar and then inbox, and names not in the list are
    /// dropped. A sharedmailboxemail adds an escaped Mailbox block to each entry.
    /// </summary>
    public String c(String folderList, bool searchDistinguished, String platform) {
    	String folders = "";
    	if (searchDistinguished) {
		String legacyFolderName = "calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs";
        	// Versions rejected by Y() (the 2007 and 2010 ones) get the shorter list of
        	// distinguished names.
        	if (!Y(platform)) {
        		legacyFolderName = "calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,publicfoldersroot";
        	}
        	
        	String[] legacyFolders = MF.Sf(legacyFolderName, false, ',');
        	foreach(String legacyFolder in legacyFolders) {
			String[] folderArray = MF.Sf(folderList, false, ',');
			foreach(String folderItem in folderArray) {
				if (legacyFolder.Equals(folderItem)) {
					if (!MF.OO(cwv.Cv("sharedmailboxemail"))) {
						folders += "        <t:DistinguishedFolderId Id=\"" + folderItem + "\">\n";
					    folders += "\t   <t:Mailbox>\n";
					    folders += "\t     <t:EmailAddress>" + System.Security.SecurityElement.Escape(cwv.Cv("sharedmailboxemail")) + "</t:EmailAddress>\n";
					    folders += "\t   </t:Mailbox>\n";
					    folders += "        </t:DistinguishedFolderId>\n";
			    	} else {
			    		folders += MF.MD("        <t:DistinguishedFolderId Id=\"{0}\"/>\r\n", folderItem);
				}
				    // Stops scanning the input once a match is found, so each name in the fixed
				    // list is written at most once.
				    break;
			}
		}
        }
    	} else {
        	String[] folderArray = MF.Sf(folderList, false, ',');
        	foreach(String folderItem in folderArray) {
        		// Plain ids are escaped, whereas distinguished names are written unescaped because
        		// each one equals an entry of the fixed list.
        		folders += MF.MD("        <t:FolderId Id=\"{0}\"/>\r\n", System.Security.SecurityElement.Escape(folderItem));
        	}
   	}	    	
    
    	return folders;
    }
    
    public String b(String impersonationUser, String impersonationType) {
    	String impersonationString = "";    	
    	if(!MF.OO(impersonationUser)) {    		
    		    // The type becomes the element name and the user becomes its text. For example,
    		    // "PrimarySmtpAddress" and "u" give <t:PrimarySmtpAddress>u</t:PrimarySmtpAddress>
    		    // inside ConnectingSID.
    		    impersonationString = MF.MD("    <t:ExchangeImpersonation>\r\n      <t:ConnectingSID>\r\n        <t:{0}>{1}</t:{0}>\r\n      </t:ConnectingSID>\r\n    </t:ExchangeImpersonation>\r\n", 
    		    	    System.Security.SecurityElement.Escape(impersonationType), System.Security.SecurityElement.Escape(impersonationUser));
        }
        return impersonationString;
    }
    
    protected internal String H() {
    	// Shallow is passed as the fallback, and only the three exact, case-sensitive values pass
    	// the check below.
    	String traversal = MF.Oi(cwv.Cv("traversal"), "Shallow");
    	if (!(traversal.Equals("Shallow") || traversal.Equals("Deep") || traversal.Equals("SoftDeleted"))) {
		throw new Wh("ExchangeError", "Traversal must be be one of [\"Shallow\", \"Deep\", \"SoftDeleted\"].");
	}
    return traversal;
    }


    /* Prepare the Fields XML string to be used in GetItems and FindItem methods.
      Fields can be either URI query strings or regular queries */
      public String p(RjO __RSBInput) {
      String selectList = __RSBInput.Cv("select");
      String fieldUriTemplate = "          <t:FieldURI FieldURI=\"{0}\" />\r\n";
      String indexedFieldTemplate = "          <t:IndexedFieldURI FieldURI=\"{0}\" FieldIndex=\"{1}\" />\r\n";

      selectList = selectList.ToLower();//Make string comparisons case-insensitive as it is the Exchange convention.

      String fieldsXml = "";
      // Since the last alternative is a non-empty select, the loop runs for any non-empty select;
      // an empty select returns "".
      if ((selectList.IndexOf("itemid") > 0 && selectList.IndexOf("itemchangekey") > 0 && selectList.Length > ("itemid" + "," + "itemchangeky").Length) || (selectList.IndexOf("itemid") > 0 && selectList.Length > "itemid".Length) ||
        (selectList.IndexOf("itemchangekey") > 0 && selectList.Length > "itemchangekey".Length) || selectList.Length > 0) {
        for (int i1 = 0; i1 < __RSBInput.CL("fieldname"); i1++) {
          String fieldName = __RSBInput.hP("fieldname", i1).ToLower();

          // A field is included when it has a fielduri and either select is "*" or the lowercased
          // select contains its lowercased name. For example, select "subject,body" includes the
          // field "Subject".
          if ((!(MF.OO(__RSBInput.hP("fielduri", i1)) || !selectList.Equals("*") && !(selectList.IndexOf(fieldName) > -1)))) {
            if (MF.OO(__RSBInput.hP("fieldindex", i1))) {

              // Searching the text built so far skips any element that has already been written,
              // so repeated fields appear once.
              if (fieldsXml.IndexOf(MF.MD(fieldUriTemplate, __RSBInput.hP("fielduri", i1))) < 0) {
                fieldsXml += MF.MD(fieldUriTemplate, __RSBInput.hP("fielduri", i1));
              }
            } else {

              if (fieldsXml.IndexOf(MF.MD(indexedFieldTemplate, __RSBInput.hP("fielduri", i1), __RSBInput.hP("fieldindex", i1))) < 0) {
                fieldsXml += MF.MD(indexedFieldTemplate, __RSBInput.hP("fielduri", i1), __RSBInput.hP("fieldindex", i1));
              }
            }
          }
        }
      }

      String __RSBResult = fieldsXml;

      return __RSBResult;
    }

    /* Returns OtherXPath from attributePath + "/" on (all of it if absent), cut at "[" if otherIndex is empty */
    public String d(String attributePath, String OtherXPath, String otherIndex) {
      // For example, attributePath "Contact" and "x/Contact/Phone[1]" with no index give
      // "Contact/Phone". The bracket is cut only when it is past position 0 and a closing bracket
      // exists.
      int index = OtherXPath.IndexOf(attributePath + "/");
      String xpath = index < 0 ? OtherXPath : ROR.X(OtherXPath, index);
      int i1 = xpath.IndexOf("[");
      int i2 = xpath.IndexOf("]");
      if (i1 > 0 && i2 > 0 && MF.OO(otherIndex)) {
        xpath = ROR.K(xpath, 0, i1);
      }
      return xpath;
    }

    /* Maps a table or procedure to a Data Xpath string */
    public String X(String itemType) {
      String mapString;

      // Only the contact test is a substring test, so "MyContacts" maps to Contact. Calendar,
      // tasks and folders need exact matches, ignoring case.
      if (itemType.ToLower().Equals("calendar")) {
        mapString = "CalendarItem";
      } else if (itemType.ToLower().IndexOf("contact") > -1) {
        mapString = "Contact";
      } else if (itemType.ToLower().Equals("tasks")) {
        mapString = "Task";
      } else if (itemType.ToLower().Equals("folders")) {
        mapString = "Folder";
      } else {
        mapString = "Message";
      }

      return mapString;
    }

    /* Maps a table or procedure to a XPath string to target Response message */
    public String m(String itemType) {
      String mapString;

      // The plain calendar names are tested before Calendar_ModifiedOccurrences, and the
      // occurrence path is nested under CalendarItem.
      if (itemType.ToLower().Equals("calendar") || itemType.ToLower().Equals("calendar_requiredattendees") || itemType.ToLower().Equals("calendar_optionalattendees")) {
        mapString = "/Items/CalendarItem";
      } else if (itemType.ToLower().Equals("contacts")) {
        mapString = "/Items/Contact";
      } else if (itemType.ToLower().Equals("tasks")) {
        mapString = "/Items/Task";
      } else if (itemType.ToLower().Equals("folders")) {
        mapString = "/Folders/Folder";
      } else if (MF.OW(itemType, "Calendar_ModifiedOccurrences")) {
        mapString = "/Items/CalendarItem/ModifiedOccurrences/Occurrence";
      } else {
        mapString = "/Items/Message";
      }
      return mapString;
    }

    public void W(RjO pstmt, String operation) {
      X(pstmt, operation, "");
    }

    public void X(RjO pstmt, String operation, String IncludeComplete) {
      // With no IncludeComplete value, the field lists are scanned to store the recurrence type
      // and duration that V() and I() return later.
      if (MF.OO(IncludeComplete)) {

        for (int i = 0; i < pstmt.CL("fieldname"); i++) {

          if (MF.OW(pstmt.hP("fieldname", i), "Recurrence_Type")) {
            W(pstmt.hP("fieldvalue", i));
          } else if (MF.OW(pstmt.hP("fieldname", i), "Recurrence_Duration")) {
            this.b(pstmt.hP("fieldvalue", i));
          }
        }
        
      } else {
        RFI fields = new RFI();
        xb parser = new xb(pstmt);
        if (operation.Equals("Calendar")) {
          fields.e("", "rec_type");
          fields.e("", "rec_dur");
          parser.D(fields, "",false);
        } else if (operation.Equals("Tasks")) {
          fields.e("", "rec_type");
          fields.e("", "rec_dur");
          parser.D(fields, "", false);
        }
      }
    }


    public void W(String recurrenceType) {
      cww = recurrenceType;
    }

    public void b(string recurrenceDuration) {
      cwx = recurrenceDuration;
    }

    public String V() {
      if (MF.OO(cww)) {
        throw new Wh("ExchangeError", "Recurrence_Type field must be set.");
      }
      else return cww;
    }

    public String I() {
      if (MF.OO(cwx)) {
        throw new Wh("ExchangeError", "Recurrence_Duration field must be set.");
      } else return cwx;
    }

    private bool Y(String ver) {
    	// Case-insensitive; the five Exchange 2007 and 2010 versions give false and any other
    	// string gives true.
    	ver = ver.ToLower();
      if (ver.Equals("exchange2007") || ver.Equals("exchange2007_sp1") || ver.Equals("exchange2010") || ver.Equals("exchange2010_sp1") || ver.Equals("exchange2010_sp2")) {
        return false;
      } else return true;
    }
    protected internal xV o(String AttachmentPaths, String operation) {
      // SendMail attachments use the types prefix, while every other operation uses the messages
      // prefix.
      xV attachmentsNode = MF.OW(operation, "SendMail") ? new xV("t:Attachments") : new xV("m:Attachments");

      String []paths = MF.MT(AttachmentPaths, ",");

      foreach (String path in paths) {      	
      	try {      			
		// A path that passes both MF.hh and MF.hn is expanded with MF.u(path, "*"), and each
		// result that passes MF.hh becomes an attachment. Otherwise the path itself is attached
		// when it passes MF.hh.
		if (MF.hh(path) && MF.hn(path))
		{
			foreach (String subpath in MF.u(path, "*")) {
        				if (MF.hh(subpath))
        					attachmentsNode.b(o(MF.d(subpath), MF.OA(Oj.T(cwv, subpath, 2)), operation));
	      		}
	      		continue;
      		} else if (MF.hh(path))
        		attachmentsNode.b (o(MF.d(path), MF.OA(Oj.T(cwv, path, 2)), operation));
      	}
      	catch (System.IO.IOException ex)      	
       	{
               	// An IOException while reading any file aborts the whole list as a FileError.
               	throw new Wh("FileError", MF.xC(ex));
       	}
      }
      
      return attachmentsNode;
    }
    /*
	 * Builds the xV Object for an attachment, using the provided Name and Content.
	 * This method assumes the content is BASE64 encoded.
    */
    protected internal xV o(String name, String content, String operation) {
    
      xV attachment = new xV("t:FileAttachment");
      xV nameNode = new xV("t:Name");
      xV contentNode = new xV("t:Content");

      nameNode.p(name);
      contentNode.p(content);

      // For SendMail, IsInline and IsContactPhoto are appended first, so they come before Name and
      // Content inside the attachment.
      if(MF.OW(operation, "SendMail")) {
      	  xV isInlineNode = new xV("t:IsInline");
      	  xV isContactPhotoNode = new xV("t:IsContactPhoto");

      	  isInlineNode.p("false");
      	  isContactPhotoNode.p("false");
 
      	  attachment.b(isInlineNode);
      	  attachment.b(isContactPhotoNode);
      }

      attachment.b(nameNode);
      attachment.b(contentNode);

      return attachment;
    }


    /// <summary>
    /// Wraps the platform version in RequestServerVersion, the only child of the header.
    /// </summary>
    protected internal xV H(String platform) {
      xV header = new xV("soap:Header");
      xV requestServerVersion = new xV("t:RequestServerVersion");

      requestServerVersion.Y("Version", platform);
      header.b(requestServerVersion);

      return header;
    }

    //Converts the entry point into a SOAP document, which is still empty.
    protected internal xV b()
    {
      // Declares the xsi, m, t and soap prefixes that the header and body elements use; callers
      // append those elements.
      xV s1 = new xV("soap:Envelope");
      s1.Y("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
      s1.Y("xmlns:m", "http://schemas.microsoft.com/exchange/services/2006/messages");
      s1.Y("xmlns:t", "http://schemas.microsoft.com/exchange/services/2006/types");
      s1.Y("xmlns:soap", "http://schemas.xmlsoap.org/soap/envelope/");

      return s1;
    }

    /// <summary>
    /// Ignores the parser it is given and parses the response again. The message comes back
    /// unchanged unless the first row's response class is "Error", in which case the result is, for
    /// example, "ErrorItemNotFound. text".
    /// </summary>
    protected internal String R(String xpath, xb parser, String response, String returnMessage) {
      parser = new xb(cwv);

      RFI fields = new RFI();
      parser.D(fields, xpath, true);
      parser.c(response);
      kTY<RUG> resultSet = parser.T();

      String ret;

      if (resultSet.xy() <= 0 || !MF.OW(resultSet.PM(0).Cw("_@responseclass"), "Error"))
        ret = returnMessage;
      else {
      	
        ret = resultSet.PM(0).Cw("responsecode");
        ret += ". " + resultSet.PM(0).Cw("messagetext");
      }
      return ret;
    }

    public static String G = "M/d/yyyy h:mm:ss tt";
  }
}
