/*
 * Deletes one mailbox item through an Exchange Web Services DeleteItem SOAP call. Wf takes itemid,
 * itemchangekey, deletetype (default HardDelete) and foldername from c. foldername selects extra
 * DeleteItem attributes through DeleteTypeAttributes and must appear in the distinguished folder
 * list. The request is sent through Qx. On success, ResponseClass and ResponseCode are read into
 * dbm; a response without NoError, or a SOAP fault, ends as an OW wrapped in Bd.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace belmelia {
    internal class AvO: Avv, Yl {
        public void Wf(QQU a) {
        c = a;
      IH dbm = new IH(a);

      dbm.A("ews");
      
      QOF ncol = new QOF();
      string request;
      string deletesoap;

      string impersonationuser;
      string version;
      string foldername;
       string itemid;      
       string itemchangekey;      

      HBv<QdM> rows;
      string deletetype;

      string result;

      X();

      if(rH.o())
      {
        rH.pX(a, null);
        this.S.qp("UsePlatformHTTPClient=true");
      }

      deletetype = rH.Do(c.OO("deletetype"), "HardDelete");
      foldername = c.OO("foldername");
      itemid = c.OO("itemid");
      itemchangekey = c.OO("itemchangekey");
      version = e();

      // The attributes are built from foldername exactly as given, before the list check below.
      // The calendar and tasks branches in DeleteTypeAttributes match only the exact lowercase
      // names.
      deletesoap = DeleteTypeAttributes(foldername, deletetype);

      impersonationuser = base.b(c.OO("ImpersonationUser"), c.OO("ImpersonationType"));
      
      // The lower-cased name is tested as a substring of the comma-joined list, so a fragment such
      // as box also passes.
      if (!("calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs").Contains(foldername.ToLower())) {
        throw new Bd("The table name [" + foldername + "] is not a valid table name.");
      }

      // The slots are: {0} version, {1} attributes from DeleteTypeAttributes, {2} item id, {3}
      // change key and {4} impersonation header. Id and change key are XML-escaped so they stay
      // inside their quotes.
      request = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{4}  </soap:Header>\r\n  <soap:Body>" + "    <m:DeleteItem {1}>" + "      <m:ItemIds>" + "        <t:ItemId Id=\"{2}\" ChangeKey=\"{3}\" />" + "      </m:ItemIds>" + "    </m:DeleteItem>" + "  </soap:Body></soap:Envelope>";
      var rNF6 = new string[5];
      rNF6[0] = version;
      rNF6[1] = deletesoap;
      rNF6[2] = SecurityElement.Escape(itemid);
      rNF6[3] = SecurityElement.Escape(itemchangekey);
      rNF6[4] = impersonationuser;
      QI req = new QI(this.S);

      req.r(rH.py(request, rNF6));
        result = "";
      try
      {
        result = new Qx().A(req);
        // foldername is reused to hold what req.D() returns. The folder name is no longer needed
        // at this point.
        foldername = req.D();
        
        if(foldername.ToLower().Contains("xml"))
        {
          dbm.o(foldername);
        } 
        else
        {
          throw dY.k("500", "Invalid XML markup. Expected xml, but instead found [{0}].", foldername);
        }

        // check response
        if(result.IndexOf("NoError") < 0)     // an error occurred
        {
          // Any response without NoError is a failure. ResponseCode and MessageText of the
          // DeleteItemResponseMessage become an OW, which the catch wraps in Bd.
          ncol.F("/Envelope/Body/DeleteItemResponse/ResponseMessages/DeleteItemResponseMessage/ResponseCode", "ResponseCode");
          ncol.F("/Envelope/Body/DeleteItemResponse/ResponseMessages/DeleteItemResponseMessage/MessageText", "MessageText");
          dbm.A("");
          dbm.D(ncol, "/Envelope/Body/DeleteItemResponse/ResponseMessages/DeleteItemResponseMessage", false);
          dbm.X(result);
          rows = dbm.u();
          throw new OW("ExchangeError [" + rows.gm(0).BI("ResponseCode") + "]", rows.gm(0).BI("MessageText"));
        }

        ncol.F("/Envelope/Body/DeleteItemResponse/ResponseMessages/DeleteItemResponseMessage@ResponseClass", "ResponseClass");
        ncol.F("/Envelope/Body/DeleteItemResponse/ResponseMessages/DeleteItemResponseMessage@ResponseCode", "ResponseCode");
        dbm.D(ncol, "/Envelope/Body/DeleteItemResponse/ResponseMessages/DeleteItemResponseMessage", false);
        dbm.X(result);
        dbm.q();

      }
      catch(Exception eX)
      {
        // result is still empty if the send threw. When a SOAP fault is present, its faultcode and
        // faultstring become the OW.
        if(!rH.Le(result) && result.IndexOf("<s:Fault>") > -1)   // an error occurred
        {
          ncol.F("/Envelope/Body/Fault/faultcode", "ResponseCode");
          ncol.F("/Envelope/Body/Fault/faultstring", "MessageText");
          dbm.A("");
          dbm.D(ncol, "/Envelope/Body/Fault", false);
          dbm.X(result);
          rows = dbm.u();
          eX = new OW("ExchangeError [" + rows.gm(0).BI("ResponseCode") + "]", rows.gm(0).BI("MessageText"));
        }

        throw new Bd(eX);
      }
      finally {
        // Only the request is released here; this path sets no @affectedrows value.
        req.K();
      }

    }
         

    /// <summary>
    /// Builds the DeleteItem attributes. Example: deleteType HardDelete, fname calendar and an
    /// empty SendCancellationsMode give DeleteType="HardDelete"
    /// SendMeetingCancellations="SendToNone". fname tasks appends
    /// AffectedTaskOccurrences="SpecifiedOccurrenceOnly", and any other name gives the DeleteType
    /// attribute alone.
    /// </summary>
    private string DeleteTypeAttributes(string fname, string deleteType)
    {
      string strb;

      string deleteSoapType = "DeleteType=\"" + SecurityElement.Escape(deleteType) + "\"";
      string sendcancellationsmode = rH.Le(c.OO("SendCancellationsMode")) ? " SendMeetingCancellations=\"SendToNone\"" : " SendMeetingCancellations=\"" + SecurityElement.Escape(c.OO("SendCancellationsMode")) + "\"";
      string affectedtaskoccurrencesmode = " AffectedTaskOccurrences=\"SpecifiedOccurrenceOnly\"";

      if(fname.Equals("calendar"))
      {
        deleteSoapType += sendcancellationsmode;
      }
      else if(fname.Equals("tasks"))
      {
        deleteSoapType += affectedtaskoccurrencesmode;
      }

      strb = deleteSoapType;

      return strb;
    }

    public string WI()
    {
            return "";
    }
    }
}
