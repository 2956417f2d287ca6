/*
 * Creates a mailbox folder through an Exchange Web Services CreateFolder SOAP call. Wf reads the
 * new folder's name and its parent from the connection, builds the parent folder XML and the
 * folder body, fills the envelope template, sends it through Qx, and reads the new FolderId and
 * ChangeKey from the response into dbm. The folder body comes from request, which turns each
 * fieldname/fieldvalue pair in c into a t:-prefixed path through Translatetv and writes it into an
 * IQ builder. GetConnectionProperties supplies parentfolderid and parentfoldername. A response
 * without NoError, or a SOAP fault, ends as an OW wrapped in Bd.
 */
using System;
using System.Security.Cryptography;

namespace belmelia {
    internal class AvA: Avv, Yl, Az {
        // ADD_FOLDER_EXCHANGE_SOAP

        public void Wf(QQU a) {
            // request reads its field lists from c, so c has to be set before request runs further
            // down.
            c = a;
            IH dbm = new IH(c);
            QOF ncol = new QOF();

            string strpath;
            string version;

            HBv<QdM> rows;
            vJd<string, string> props;
            string foldername;
            string parentfoldername;
            string parentfolderid;
            string parentfolderxml;
            string impersonationUser;
            string attributeType;
            string folderSchema;
            string nodekey;
            bool useInPlaceArchive;
            string archiveTableName;

            X();

            if(rH.o())
            {
                rH.pX(c, null);
                S.qp("UsePlatformHTTPClient=true");
            }

            // GetConnectionProperties lower-cases every property name, so the lookups that follow
            // must use lowercase keys.
            props = GetConnectionProperties();

            foldername = c.OO("foldername");
            parentfoldername = props.b("parentfoldername");
            parentfolderid = props.b("parentfolderid");
            parentfolderxml = "";

            // ArchiveTableName from c.mI() is passed to j only when the in-place archive option is
            // on; otherwise j receives null.
            useInPlaceArchive = rH.DF(c.OO("useinplacearchive"), false);
            archiveTableName = null;
            if(useInPlaceArchive)
                archiveTableName = rH.Do(c.mI().BI("ArchiveTableName"), null);

            // A parent id takes precedence over a parent name. The name is lower-cased and passed
            // to j with true. If neither is set, no request is built.
            if(!rH.Le(parentfolderid))
            {
                parentfolderxml = j(parentfolderid, false, c.OO("platform"), useInPlaceArchive, archiveTableName);
            }
            else if(!rH.Le(parentfoldername))
            {
                parentfolderxml = j(parentfoldername.ToLower(), true, c.OO("platform"), useInPlaceArchive, archiveTableName);
            }
            else
            {
                throw new OW("ExchangeError", "ParentFolderName must be specified to create a new folder.");
            }

            version = e();
            impersonationUser = b(c.OO("ImpersonationUser"), c.OO("ImpersonationType"));
            // CreateFolder takes no disposition attribute, so none is set.
            attributeType = "";
            folderSchema = request(foldername);

            // The slots are: {0} server version, {1} CreateFolder attributes (empty here), {2}
            // parent folder XML inside ParentFolderId, {3} the folder body from request, and {4}
            // the impersonation header inside soap:Header.
            strpath = "<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"\r\n               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n               xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{4}  </soap:Header>\r\n  <soap:Body>\r\n    <CreateFolder {1} >\r\n      <ParentFolderId>\r\n{2}      </ParentFolderId>\r\n      <Folders>\r\n        {3}\r\n      </Folders>\r\n    </CreateFolder>\r\n  </soap:Body>\r\n</soap:Envelope>";
            string[] formatVars = new string[5];
            formatVars[0] = version;
            formatVars[1] = attributeType;
            formatVars[2] = parentfolderxml;
            formatVars[3] = folderSchema;
            formatVars[4] = impersonationUser;
            QI req = new QI(S);
            req.r(rH.py(strpath, formatVars));

            //execute
            string result = "";
            try
            {
                result = new Qx().A(req);
                // The value req.D() returns after the call must contain xml, in any case, before
                // it is handed to dbm.o. Any other value raises a 500 error.
                string resultType = req.D();
                
                if(resultType.ToLower().Contains("xml"))
                {
                    dbm.o(resultType);
                } 
                else
                {
                    throw dY.k("500", "Invalid XML markup. Expected xml, but instead found [{0}].", resultType);
                }
                
                // check response
                if(result.IndexOf("NoError") < 0)      // an error occurred
                {
                    // Any response text without NoError counts as a failure. ResponseCode and
                    // MessageText from the first CreateFolderResponseMessage become an OW, and the
                    // catch below wraps that OW in Bd.
                    ncol.F("/Envelope/Body/CreateFolderResponse/ResponseMessages/CreateFolderResponseMessage/ResponseCode", "ResponseCode");
                    ncol.F("/Envelope/Body/CreateFolderResponse/ResponseMessages/CreateFolderResponseMessage/MessageText", "MessageText");
                    dbm.A("");
                    dbm.D(ncol, "/Envelope/Body/CreateFolderResponse/ResponseMessages/CreateFolderResponseMessage", false);
                    dbm.X(result);
                    rows = dbm.u();
                    throw new OW("ExchangeError [" + rows.gm(0).BI("ResponseCode") + "]", rows.gm(0).BI("MessageText"));
                }

                // With Folder substituted, the path ends in .../Folders/Folder/FolderId. Its Id
                // and ChangeKey attributes map to the FolderId and ChangeKey output columns.
                nodekey = rH.py("/Envelope/Body/CreateFolderResponse/ResponseMessages/CreateFolderResponseMessage/Folders/{0}/FolderId", new string[] { "Folder" });
                ncol.F((object)(nodekey + "@Id"), (object)"FolderId");
                ncol.F((object)(nodekey + "@ChangeKey"), (object)"ChangeKey");
                dbm.sP(this);
                dbm.D(ncol, nodekey, false);
                dbm.X(result);
                dbm.q();

            }
            catch(Exception eX)
            {
                // result starts as an empty string, so if the send itself threw, no fault parsing
                // is tried. When a SOAP fault is present, its faultcode and faultstring replace
                // the caught exception with an OW.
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
            finally
            {
                // This runs whether or not the call succeeded, so @affectedrows is set to 1 even
                // after a failure.
                c.gC("@affectedrows", "1");
                c.mW();
                req.K();
            }

        }

    /// <summary>
    /// Builds the markup for one folder element. Each fieldname entry j in c becomes a path under
    /// b(name), and its fieldvalue is written there with rng.t. rng.ToString() returns the finished
    /// XML. A name with _Aggregate adds no segment of its own, and a non-empty fieldotherxpath
    /// replaces the path with t(basenodekey, fieldotherxpath, fieldotherindex).
    /// </summary>
    private string request(string name)
    {
      string strValue;

      IQ rng = new IQ();
      rng.D(false);

      string basenodekey = b(name);

      int j = 0;
      while(j < c.OQ("fieldname"))
      {
        string fieldname = c.Nz("fieldname", j).Replace("_Aggregate", "");
        string fieldotherxpath = c.Nz("fieldotherxpath", j);
        string fieldotherindex = c.Nz("fieldotherindex", j);

        // IndexOf on the joined text is a substring test. Recurrence_Type, Recurrence_Duration and
        // any fieldname contained in that text, such as Recurrence, are all skipped.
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

          // The trailing slash is trimmed because Translatetv would otherwise end the path with a
          // bare t: prefix, for example A/ becoming t:A/t:.
          if(nodekey.EndsWith("/"))
          {
            nodekey = QTA.X(nodekey, 0, nodekey.Length - 1);
          }

          nodekey = Translatetv("t", basenodekey, nodekey);

          if(nodekey.IndexOf("{rec_type}") > -1)
          {
            nodekey = nodekey.Replace("{rec_type}", s());
          }

          if(nodekey.IndexOf("{rec_dur}") > -1)
          {
            nodekey = nodekey.Replace("{rec_dur}", L());
          }

          // The value goes to the path with the {key} marker removed. When fieldotherindex is set,
          // a Key attribute is also written: before the marker if one is present, otherwise on the
          // whole path. Example: t:Items/t:Entry{key} with index Home writes the value at
          // t:Items/t:Entry and Home at t:Items/t:Entry@Key.
          rng.t(nodekey.Replace("{key}", ""), c.Nz("fieldvalue", j));

          if(!rH.Le(fieldotherindex))
          {
            if(nodekey.IndexOf("{key}") > -1)
            {
              rng.t(QTA.X(nodekey, 0, nodekey.IndexOf("{key}")) + "@Key", fieldotherindex);
            }
            else
            {
              rng.t(nodekey + "@Key", fieldotherindex);
            }
          }
        }

        j++;
      }
      strValue = rng.ToString();
      return strValue;
    }

    /// <summary>
    /// Prefixes every path segment with tv and a colon. Example: tv t and ncol Folder/DisplayName
    /// give t:Folder/t:DisplayName.
    /// </summary>
    private string Translatetv(string tv, string tablename, string ncol)
    {
      string strTranslatetv;

      strTranslatetv = tv + ":" + ncol.Replace("/", "/" + tv + ":");

      return strTranslatetv;
    }

    /// <summary>
    /// Chooses an attribute by exact match on the argument. Null, contacts or tasks give an empty
    /// string, calendar gives SendMeetingInvitations="SendToNone", and any other value gives
    /// MessageDisposition="SaveOnly".
    /// </summary>
    private string SaveOnlyOrSendInDisposition(string sendmeetinginvitations)
    {
      string strSaveOnlyOrSendInDisposition;

      string disposition = " MessageDisposition=\"SaveOnly\"";
      string meetingDisposition = " SendMeetingInvitations=\"SendToNone\"";

      if(sendmeetinginvitations == null || sendmeetinginvitations.Equals("contacts") || sendmeetinginvitations.Equals("tasks"))
      {
        strSaveOnlyOrSendInDisposition = "";
      }
      else if(sendmeetinginvitations.Equals("calendar"))
      {
        strSaveOnlyOrSendInDisposition = meetingDisposition;
      }
      else
      {
        strSaveOnlyOrSendInDisposition = disposition;
      }

      return strSaveOnlyOrSendInDisposition;
    }

    /// <summary>
    /// Copies each connection property into a map keyed by its lower-cased name. The value is the
    /// string form of property.PQ().PE().F(). The enumerator is disposed in finally even if reading
    /// a property throws.
    /// </summary>
    private vJd<string, string> GetConnectionProperties()
    {
      vJd<string, string> htProp = new vJd<string, string>();

            Hpd<HYY> properties = ecd.ae().Pg();
            HpO<HYY> enumerator = properties.M();
            try
            {
                while (enumerator.MoveNext())
                {
                    HYY property = enumerator.Current;
                    htProp.k(property.c().ToLower(), property.PQ().PE().F().ToString());
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            return htProp;
    }

    public string WI()
    {
            return "";
    }

    public void fy(QQU a)
    {
    }

        public void fl(HBv<QdM> a)
        {
        }

    }
}
