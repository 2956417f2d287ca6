/*
 * Creates one item in a mailbox folder through an Exchange Web Services CreateItem SOAP call. Wf
 * picks the target folder: folderid if set, otherwise the distinguished foldername, which is
 * replaced by ArchiveTableName when the in-place archive option is on. It adds a time zone header
 * for the calendar and builds the item body with request. request maps each fieldname/fieldvalue
 * pair in c to a t:-prefixed path and numbers repeated paths with arrayIndexOf.
 * SoapAddRowExchangeAttributeTypeCreateItem picks the CreateItem attribute. After sending through
 * Qx, the new ItemId and ChangeKey are read into iHELPER; response errors and SOAP faults end as
 * an OW wrapped in Bd.
 */
using System;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;

namespace belmelia {
    internal class Avd: Avv, Yl {
        // ADD_ROW_EXCHANGE_SOAP

        public void Wf(QQU a) {
            c = a;
            var iHELPER = new IH(c);
            QOF x1ncol = new QOF();

            string impersonationuser;
            string sendmeetinginvitations;
            string createdfolder;
            string foldername;
            string folderid;
            string version;

            string folderxml;
            string insertsoap;
            string disposition;

            string result;
            string requesttype;
            HBv<QdM> rows;

            X();

            if(rH.o())
            {
                rH.pX(c, null);
                S.qp("UsePlatformHTTPClient=true");
            }


            foldername = c.OO("foldername");
            folderid = c.OO("folderid");

            // In archive mode, foldername becomes ArchiveTableName from a.mI(), defaulting to
            // null. That value then drives the folder element, the calendar and tasks handling,
            // the item body and the response path.
            bool useInPlaceArchive = rH.DF(a.OO("useinplacearchive"), false);      
            if(useInPlaceArchive)
                foldername = rH.Do(a.mI().BI("ArchiveTableName"), null);
            folderxml = "";
            // A folder id takes precedence. Otherwise the escaped folder name goes into a
            // DistinguishedFolderId element.
            if(!rH.Le(folderid))
            {
                folderxml = rH.py("<t:FolderId Id=\"{0}\"/>", new string[] { SecurityElement.Escape(folderid) });
            }
            else
            {
                folderxml = rH.py("<t:DistinguishedFolderId Id=\"{0}\"/>", new string[] { SecurityElement.Escape(foldername) });
            }

            version = e();
            impersonationuser = b(c.OO("ImpersonationUser"), c.OO("ImpersonationType"));
            sendmeetinginvitations = (c.OO("sendmeetinginvitations"));
            disposition = "";

            if(rH.Dm(foldername, "Calendar"))
            {
                // The header names the local machine's standard time zone, taken from
                // System.TimeZone.CurrentTimeZone. It fills slot {5} inside soap:Header.
                string standardTimeZone = "" + System.TimeZone.CurrentTimeZone.StandardName;
                disposition = "    <t:TimeZoneContext>\n      <t:TimeZoneDefinition Id=\"" + standardTimeZone + "\">\n       </t:TimeZoneDefinition>\n    </t:TimeZoneContext>\n";
            }

            // Begin special handling (required fields that must exist)
            if(rH.Dm(foldername, "Calendar") || rH.Dm(foldername, "Tasks"))
            {
                A(c, foldername);
            } // End special handling

            insertsoap = request(foldername);

                // The slots are: {0} version, {1} CreateItem attribute, {2} target folder element,
                // {3} item body from request, {4} impersonation header and {5} time zone header.
                requesttype = "<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"\r\n               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n               xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{4}{5}  </soap:Header>\r\n  <soap:Body>\r\n    <CreateItem {1} >\r\n      <SavedItemFolderId>\r\n        {2}\r\n      </SavedItemFolderId>\r\n      <Items>\r\n        {3}\r\n      </Items>\r\n    </CreateItem>\r\n  </soap:Body>\r\n</soap:Envelope>";
                string[] rN2f = new string[6];
                rN2f[0] = version;
                // Selects the attribute by exact lowercase comparison on foldername, so Calendar
                // spelled with a capital gets MessageDisposition="SaveOnly".
                rN2f[1] = SoapAddRowExchangeAttributeTypeCreateItem(foldername, sendmeetinginvitations);
                rN2f[2] = folderxml;
                rN2f[3] = insertsoap;
                rN2f[4] = impersonationuser;
                rN2f[5] = disposition;
                var req = new QI(this.S);

                req.r(rH.py(requesttype, rN2f));

                result = "";

                try
                {
                    result = new Qx().A(req);
                    createdfolder = req.D();
                    if(createdfolder.ToLower().Contains("xml"))
                    {
                        iHELPER.o(createdfolder);

                    } 
                    else
                    {
                        throw dY.k("500", "Invalid XML markup. Expected xml, but instead found [{0}].", createdfolder);
                    }

                
                    // check response
                    if(result.IndexOf("NoError") < 0)     // an error occurred
                    {
                        // Any response without NoError is a failure. ResponseCode and MessageText
                        // of the CreateItemResponseMessage become an OW, which the catch wraps in
                        // Bd.
                        x1ncol.F("/Envelope/Body/CreateItemResponse/ResponseMessages/CreateItemResponseMessage/ResponseCode", "ResponseCode");
                        x1ncol.F("/Envelope/Body/CreateItemResponse/ResponseMessages/CreateItemResponseMessage/MessageText", "MessageText");
                        iHELPER.A("");
                        iHELPER.D(x1ncol, "/Envelope/Body/CreateItemResponse/ResponseMessages/CreateItemResponseMessage", false);
                        iHELPER.X(result);
                        rows = iHELPER.u();
                        throw new OW("ExchangeError [" + rows.gm(0).BI("ResponseCode") + "]", rows.gm(0).BI("MessageText"));
                    }
                    // The item element name comes from b(foldername), giving
                    // .../Items/<element>/ItemId. Its Id and ChangeKey attributes become the
                    // ItemId and ChangeKey columns.
                    string ncolKey = rH.py("/Envelope/Body/CreateItemResponse/ResponseMessages/CreateItemResponseMessage/Items/{0}/ItemId", new string[] { b(foldername) });
                    x1ncol.F((object)(ncolKey + "@Id"), (object)"ItemId");
                    x1ncol.F((object)(ncolKey + "@ChangeKey"), (object)"ChangeKey");
                    iHELPER.D(x1ncol, ncolKey, false);
                    iHELPER.X(result);
                    iHELPER.q();
                } catch(System.Exception eX)
                {
                    // result stays empty if the send threw. When a SOAP fault is present, its
                    // faultcode and faultstring become the OW.
                    if(!rH.Le(result) && result.IndexOf("<s:Fault>") > -1)   // an error occurred
                    {
                        x1ncol.F("/Envelope/Body/Fault/faultcode", "ResponseCode");
                        x1ncol.F("/Envelope/Body/Fault/faultstring", "MessageText");
                        iHELPER.A("");
                        iHELPER.D(x1ncol, "/Envelope/Body/Fault", false);
                        iHELPER.X(result);
                        rows = iHELPER.u();
                        eX = new OW("ExchangeError [" + rows.gm(0).BI("ResponseCode") + "]", rows.gm(0).BI("MessageText"));
                    }

                    throw new Bd(eX);
                } finally
                {
                    req.K();
                }


            }

    /// <summary>
    /// Builds the item body the same way as a plain field-to-path mapping, but also tracks every
    /// path it writes in arDupes. A repeated path gets an index suffix, and each Key attribute is
    /// written only once per base path.
    /// </summary>
    private string request(string name)
    {
      string strRequest;

      IQ rng = new IQ();
      HBv<string> arDupes = new HBv<string>();

      rng.D(false);

      string basenodekey = b(name);

      int j = 0;
      while(j < c.OQ("fieldname"))
      {
        string fieldname = c.Nz("fieldname", j).Replace("_Aggregate", "");
        string fieldotherxpath = c.Nz("fieldotherxpath", j);
        string fieldotherindex = c.Nz("fieldotherindex", j);

        if ("Recurrence_Type,Recurrence_Duration".IndexOf(fieldname) < 0)  // in EWS we have to strip out these 2 fields
        {
          string nodekey = basenodekey;

          if(c.Nz("fieldname", j).IndexOf("_Aggregate") < 0)
          {
            nodekey += "/" + fieldname;
          }
          
          if(!rH.Le(fieldotherxpath))
          {
            nodekey = t(basenodekey, fieldotherxpath, fieldotherindex);
          }

          if(nodekey.EndsWith("/"))
          {
            nodekey = QTA.X(nodekey, 0, nodekey.Length - 1);
          }

          nodekey = Translatetdb("t", basenodekey, nodekey);

          if(nodekey.IndexOf("{rec_type}") > -1)
          {
            nodekey = nodekey.Replace("{rec_type}", s());
          }

          if(nodekey.IndexOf("{rec_dur}") > -1)
          {
            nodekey = nodekey.Replace("{rec_dur}", L());
          }

          // The first use of a path is written as is. A repeat gets [n], where n counts earlier
          // entries with the same base. Example: t:A/t:B written three times yields t:A/t:B, then
          // t:A/t:B[1], then t:A/t:B[2].
          int dupes = 0;

          if(arDupes.Contains(nodekey))
          {
            dupes = arrayIndexOf(arDupes, nodekey);
            nodekey = nodekey + "[" + dupes + "]";
          }

          // The path is also numbered when its form with {key} replaced by fieldotherindex was
          // recorded earlier.
          if(arDupes.IndexOf(nodekey.Replace("{key}", fieldotherindex)) > -1)
          {
            nodekey = nodekey + "[" + arrayIndexOf(arDupes, nodekey.Replace("{key}", fieldotherindex)) + "]";
          }

          rng.t(nodekey.Replace("{key}", ""), c.Nz("fieldvalue", j));

          // The path is recorded after it is written, keeping any {key} marker and suffix, so
          // later lookups compare against that exact form.
          arDupes.Add(nodekey);

          if(!rH.Le(fieldotherindex))
          {
            // A numbered keyed path gets its own Key attribute, for example t:E{key}[1] writes
            // t:E[1]@Key. Otherwise the Key attribute is written once per base path and recorded
            // in arDupes with @Key, so later fields skip it.
            if(dupes > 0 && nodekey.IndexOf("{key}[" + dupes + "]") > -1)
            {
              rng.t(nodekey.Replace("{key}", "") + "@Key", fieldotherindex);
            }
            else if(nodekey.IndexOf("{key}") > -1 && arDupes.IndexOf(QTA.X(nodekey, 0, nodekey.IndexOf("{key}")) + "@Key") < 0)
            {
              rng.t(QTA.X(nodekey, 0, nodekey.IndexOf("{key}")) + "@Key", fieldotherindex);
              arDupes.Add(QTA.X(nodekey, 0, nodekey.IndexOf("{key}")) + "@Key");
            }
            else if(nodekey.IndexOf("{key}") < 0 && arDupes.IndexOf(nodekey + "@Key") < 0)
            {
              rng.t(nodekey + "@Key", fieldotherindex);
              arDupes.Add(nodekey + "@Key");
            }
          }
        }

        j++;
      }
      strRequest = rng.ToString();
      return strRequest;
    }

    // similar to Instr, but returns the count of how many times subject is in arSearch
    private int arrayIndexOf(HBv<string> arSearch, string subject)
    {
      // Each entry is cut at its first [ before the exact comparison. Example: entries t:A, t:A[1]
      // and t:A@Key with subject t:A give 2.
      int intarrayIndexOf = 0;
      int x = 0;

      while(x < arSearch.SW())
      {
        string tmpstr = arSearch.gm(x);

        if(tmpstr.IndexOf("[") > -1)
        {
          tmpstr = QTA.X(tmpstr, 0, tmpstr.IndexOf("["));
        }

        if(tmpstr.Equals(subject))
        {
          intarrayIndexOf++;
        }

        x++;
      }

      return intarrayIndexOf;
    }

    /// <summary>
    /// Prefixes every path segment with tv and a colon. Example: t with Contact/GivenName gives
    /// t:Contact/t:GivenName.
    /// </summary>
    private string Translatetdb(string tv, string tablename, string ncol)
    {
      string strTranslatetdb;

      strTranslatetdb = tv + ":" + ncol.Replace("/", "/" + tv + ":");

      return strTranslatetdb;
    }

    /// <summary>
    /// Example: calendar with no invitation mode gives SendMeetingInvitations="SendToNone".
    /// Contacts and tasks give an empty string, and any other folder gives
    /// MessageDisposition="SaveOnly".
    /// </summary>
    private string SoapAddRowExchangeAttributeTypeCreateItem(string foldername, string sendinvitation)
    {
      string soapAddFolderExchangeAttributeTypeCreateItem;

      if(foldername.Equals("calendar"))
      {
        if(rH.Le(sendinvitation))
        {
          sendinvitation = "SendToNone";
        }
        soapAddFolderExchangeAttributeTypeCreateItem = " SendMeetingInvitations=\"" + SecurityElement.Escape(sendinvitation) + "\"";
      }
      else
      {
        if(foldername.Equals("contacts") || foldername.Equals("tasks"))
        {
          soapAddFolderExchangeAttributeTypeCreateItem = "";
        }
        else
        {
          soapAddFolderExchangeAttributeTypeCreateItem = " MessageDisposition=\"SaveOnly\"";
        }
      }

      return soapAddFolderExchangeAttributeTypeCreateItem;
    }

    public string WI()
    {
            return "";
    }
    }
}
