/*
 * Deletes a mailbox folder through an Exchange Web Services DeleteFolder SOAP call. Wf reads
 * deletetype (default HardDelete), foldername and folderid from c, and checks foldername against a
 * fixed list of distinguished folder names. It then fills the envelope and sends it through Qx. On
 * success, ResponseClass and ResponseCode are read into dbm; a response without NoError, or a SOAP
 * fault, ends as an OW wrapped in Bd.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace belmelia {
    internal class AvI: Avv, Yl {
        public void Wf(QQU a) {
      c = a;
      IH dbm = new IH(a);
      
      dbm.A("ews");

      QOF ncol = new QOF();
      string request;

      string impersonationuser;
      string version;
      string deletetype;
      string foldername;
      string folderid;

      string folderName;

      HBv<QdM> rows;

      string result;

      X();

      if(rH.o())
      {
        rH.pX(a, null);
        this.S.qp("UsePlatformHTTPClient=true");
      }

      deletetype = rH.Do(c.OO("deletetype"), "HardDelete");
      foldername = c.OO("foldername");
      folderid = c.OO("folderid");
      version = e();

      impersonationuser = b(c.OO("ImpersonationUser"), c.OO("ImpersonationType"));

      // The lower-cased name is tested as a substring of the comma-joined list, so inbox passes,
      // and so does any fragment such as box. The delete itself targets folderid, not this name.
      if (!("calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs").Contains(foldername.ToLower())) {
        throw new Bd("The table name [" + foldername + "] is not a valid table name.");
      }

      // The slots are: {0} version, {1} DeleteType, {2} folder id and {3} impersonation header.
      // SecurityElement.Escape turns &, <, >, quotes and apostrophes into entities, so the two
      // supplied values stay inside their attributes.
      request = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{3}  </soap:Header>\r\n  <soap:Body>" + "    <m:DeleteFolder DeleteType=\"{1}\" >" + "      <m:FolderIds>" + "        <t:FolderId Id=\"{2}\"/>" + "      </m:FolderIds>" + "    </m:DeleteFolder>" + "  </soap:Body></soap:Envelope>";
      var rN6B = new string[4];
      rN6B[0] = version;
      rN6B[1] = SecurityElement.Escape(deletetype);
      rN6B[2] = SecurityElement.Escape(folderid);
      rN6B[3] = impersonationuser;
      QI req = new QI(this.S);

      req.r(rH.py(request, rN6B));
        result = "";
      try
      {
        result = new Qx().A(req);
        // Despite its name, folderName holds what req.D() returns after the call. It must mention
        // xml before dbm.o reads it.
        folderName = req.D();
        
        if(folderName.ToLower().Contains("xml"))
        {
          dbm.o(folderName);
        } 
        else
        {
          throw dY.k("500", "Invalid XML markup. Expected xml, but instead found [{0}].", folderName);
        }

        // check response
        if(result.IndexOf("NoError") < 0)     // an error occurred
        {
          // Error fields are read from DeleteFolderResponse paths, and success from
          // DeleteFolderResponseMessage attributes.
          ncol.F("/Envelope/Body/DeleteFolderResponse/ResponseMessages/DeleteFolderResponseMessage/ResponseCode", "ResponseCode");
          ncol.F("/Envelope/Body/DeleteFolderResponse/ResponseMessages/DeleteFolderResponseMessage/MessageText", "MessageText");
          dbm.A("");
          dbm.D(ncol, "/Envelope/Body/DeleteFolderResponse/ResponseMessages/DeleteFolderResponseMessage", false);
          dbm.X(result);
          rows = dbm.u();
          throw new OW("ExchangeError [" + rows.gm(0).BI("ResponseCode") + "]", rows.gm(0).BI("MessageText"));
        }

        // On success, the ResponseClass and ResponseCode attributes of DeleteFolderResponseMessage
        // are read as a row.
        ncol.F("/Envelope/Body/DeleteFolderResponse/ResponseMessages/DeleteFolderResponseMessage@ResponseClass", "ResponseClass");
        ncol.F("/Envelope/Body/DeleteFolderResponse/ResponseMessages/DeleteFolderResponseMessage@ResponseCode", "ResponseCode");
        dbm.D(ncol, "/Envelope/Body/DeleteFolderResponse/ResponseMessages/DeleteFolderResponseMessage", false);
        dbm.X(result);
        dbm.q();

      }
      catch(Exception eX)
      {
        // result is empty if the send itself threw. When a SOAP fault is present, its faultcode
        // and faultstring replace the caught exception with an OW.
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
        // This runs whether or not the delete succeeded, so @affectedrows is set to 1 even after a
        // failure.
        c.gC("@affectedrows", "1");
        c.mW();
        req.K();
      }

    }

    public string WI()
    {
            return "";
    }
    }
}
