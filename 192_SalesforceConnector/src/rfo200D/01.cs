/*
 * Four connector actions build keyed request rows in crh and hand them to other handlers: WtL
 * sends a column-based record update, Wtj and Wte upload a file as an Attachment or Document
 * record, and WtC creates a content version, looks up its document id and links it to an object.
 * Each class passes itself as the Nt argument of qy, and its MN method is where results are
 * gathered into crf or, in batch mode, where a single batch request is sent and ids are collected
 * in batchIds. HM reads crf or batchIds back once the dispatch returns.
 */
namespace rfo200D {
    using System;

    /// <summary>
    /// Tries the bulk and batch routes first and builds a per-column update only when neither of
    /// them reports that it handled the call.
    /// </summary>
    internal class WtL : WAg, jM, Nt { //SalesforceUpdateRow
        public void HM(fRY input) {
            L(input);
            // objectname is stored before the route is chosen, so it is already in crh whichever
            // route runs.
            crh.bu("objectname", WAg.h(crk, this.e, u.X().I()));
            bool bulkHandled = false;
            bool batchHandled = false;
            string actionName = "salesforceUpdateRow";
            // usebulkapi picks between g and F; only one of them runs, so at most one of the two
            // flags can become true.
            bool useBulkApi = Dz.lh(this.e.qH("usebulkapi"), false);
            if (useBulkApi) {
                bulkHandled = this.g((Nt)this);
            } else {
                batchHandled = F(actionName, (Nt)this);
            }
            string table = u.X().I();
            if (!bulkHandled && !batchHandled) {
                fYC query = input.dV();
                WAS.n(input, query);
                query.bu("query:table", table);
                query.bu("connectionobject", this.e.qH("connectionobject"));
                // Both column lists are lowercased, like each columnName below, so the IndexOf
                // lookups ignore case: a column Name matches an entry NAME in the list.
                string nullColumns = cri.n(u.X()).ToLower();
                string otherColumns = cri.X(u.X()).ToLower();
                fLo<string> nullList = Dz.GG(fjR.m(nullColumns, ","));
                fLo<string> otherList = Dz.GG(fjR.m(otherColumns, ","));
                XjU[] columns = n(table);
                ffW<string, string> values = this.ev(u.X());
                Xki<string> ids = new Xki<string>();
                this.p(ids, table, (XAq)u.X().kP());
                foreach (XjU column in columns) {
                    // Columns flagged IsPseudoColumn, or for which qD() holds, are never sent.
                    if (Dz.lh(column.ky("IsPseudoColumn"), false) || column.qD()) {
                        continue;
                    }
                    string columnName = column.W().ToLower();
                    string fieldName = WAg.A(crk, column, columnName);
                    XjU tableColumn = vR.U(crg, crg.eq("table")).v(columnName);
                    // A column is also left out when its table counterpart fails qh(), has L() of
                    // 3 and its value passes Dz.CT.
                    if (!tableColumn.qh() && tableColumn.L() == 3 && Dz.CT(values.n(columnName))) {
                        continue;
                    }
                    // Null-listed columns, and other-listed columns whose L() is 6, go out as an
                    // empty new: value plus a null: entry of true, the pairing WtN.W turns into a
                    // fieldsToNull element; columns for which values.n returns null are omitted
                    // entirely.
                    if (nullList.IndexOf(columnName) != -1 || (otherList.IndexOf(columnName) != -1 && column.L() == 6)) {
                        crh.bu("new:" + fieldName, "");
                        crh.bu("null:" + fieldName, "true");
                    } else if (values.n(columnName) != null) {
                        // Values pass through WAg.K together with their column before being stored
                        // under the field name.
                        string value = WAg.K(column, values.n(columnName));
                        crh.bu("new:" + fieldName, value);
                    }
                }
                n();
                // Only the first collected id is sent, so a single id accompanies the request.
                crh.bu("id", ids.Vj(0));
                crh.bu("connectionobject", y);
                ((fRv)input).qy(new WSB(), crh, (Nt)this);
            }
            // Batch results are reported through B with the action name; the bulk and per-column
            // routes both end in WriteResult.
            if (batchHandled) {
                this.B(crf, actionName);
            } else {
                WriteResult(crf);
            }
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public string HP() {
            string str = null;
            return str;
        }

        /// <summary>
        /// Appends the X() result of each incoming row, cast to fYN, to crf, where WriteResult and
        /// the upload classes read it.
        /// </summary>
        public void MN(fYC row) {
            fRi result = ((fYN)row).X();
            crf.Add(result);
        }

        private void WriteResult(fLN results) {
            if (results.L() > 0) {
                fRi result = (fRi)results.F(0);
                if (Dz.lh(result.D("success"), false)) {
                    crg.Mr("@affectedrows", "1");
                    crg.dk();
                    crg.Mr("id", result.D("id"));
                    crg.dk();
                } else {
                    crg.Mr("@affectedrows", "0");
                    crg.dk();
                }
            }
        }
    }

    /// <summary>
    /// Uploads a file as an Attachment record, directly for one file or, when several are given, by
    /// passing the input to WAt and sending the rows that reach MN as a single batch.
    /// </summary>
    internal class Wtj : WAg, jM, Nt { //UploadAttachment
        /// <summary>
        /// isBatch switches MN between collecting one result and batch handling, batchStarted keeps
        /// the batch request to one send, and batchIds gains each row id plus a comma, for example
        /// a,b, after two rows.
        /// </summary>
        private bool isBatch = false;
        private bool batchStarted = false;
        private string batchIds = "";

        public void HM(fRY input) {
            L(input);
            if (this.e is Yg) {
                ((Yg)this.e).R(input.eq("ConstraintType"), "UploadAttachment");
            }
            // More than one objectid or fullpath, or any folderpath, counts as a batch; a single
            // objectid with one file stays on the direct path.
            if (input.ea("objectid") > 1 || input.ea("folderpath") > 0 || input.ea("fullpath") > 1) {
                isBatch = true;
                ((fRv)input).qy(new WAt(), input.dH(), (Nt)this);
                // Once qy returns, each id gathered by MN is written as a separate id output.
                if (!Dz.CT(batchIds)) {
                    foreach (string id in Dz.hl(batchIds, ",")) {
                        input.Mr("id", id);
                        input.dk();
                    }
                }
            } else {
                bool lightningMode = Dz.lh(input.eq("LightningMode"), false);
                string base64Data;
                string fileName;
                // Base64Data with FileName wins over FullPath, but that pair is rejected in
                // LightningMode because WtC needs the fullpath value.
                if (!Dz.CT(input.eq("base64data")) && !Dz.CT(input.eq("filename"))) {
                    if (lightningMode) {
                        throw new DS("When 'LightningMode' is set to true, you must specify the 'FullPath' instead of 'Base64Data' and the 'FileName'.'");
                    }
                    base64Data = input.eq("base64data");
                    fileName = input.eq("filename");
                } else {
                    if (Dz.CT(input.eq("fullpath"))) {
                        throw new DS("You must specify either the Base64Data and the FileName or the FullPath to the file.");
                    }
                    string fullPath = input.eq("fullpath");
                    fLC file = new fLC(fullPath);
                    if (!file.E()) {
                        throw new DS("Could not locate the file specified in the FullPath.");
                    }
                    if (Dz.CT(input.eq("filename"))) {
                        // The name starts just past the last backslash: for C:\docs\a.txt the
                        // start index passed to fjR.g is 7 + 1 = 8, and with no backslash it is -1
                        // + 1 = 0.
                        fileName = fjR.g(fullPath, fullPath.LastIndexOf('\\') + 1, fullPath.Length);
                    } else {
                        fileName = input.eq("filename");
                    }
                    byte[] bytes = Dz.B(input, fullPath);
                    base64Data = Dz.Xn(bytes);
                }
                string contentType = WAt.C(fileName);
                // With isBatchUpload matching true the prepared fields are written out as one
                // output row instead of being sent; LightningMode hands the data to WtC; otherwise
                // an Attachment record is created here.
                if (!Dz.CT(input.eq("isBatchUpload")) && Dz.ly(input.eq("isBatchUpload"), "true")) {
                    input.Mr("objectid", input.eq("objectid"));
                    input.Mr("filename", fileName);
                    input.Mr("body", base64Data);
                    input.Mr("contenttype", contentType);
                    input.dk();
                } else if (lightningMode) {
                    // WtC.CreateContentVersion reads this fileContent key as the VersionData of
                    // the new content version.
                    crh.bu("fileContent", base64Data);
                    input.MG(new WtC(), crh);
                } else {
                    // Every new: field is paired with a datatype: entry of String.
                    crh.bu("objectname", "Attachment");
                    crh.bu("new:parentid", input.eq("objectid"));
                    crh.bu("datatype:parentid", "String");
                    crh.bu("new:name", fileName);
                    crh.bu("datatype:name", "String");
                    crh.bu("new:body", base64Data);
                    crh.bu("datatype:body", "String");
                    crh.bu("new:contenttype", contentType);
                    crh.bu("datatype:contenttype", "String");
                    ((fRv)input).qy(new WtB(), crh, (Nt)this);
                    // The id comes from the first result MN stored in crf, and clearing crf
                    // afterwards keeps it from being read by a later call.
                    fRi result = (fRi)crf.T(0);
                    input.Mr("id", result.D("id"));
                    input.dk();
                    crf.Clear();
                }
            }
        }

        /// <summary>
        /// Outside batch mode the result is stored as in WtL.MN; in batch mode only the first row's
        /// XMLBatchContent is sent, with timeout 0, through crg, while every row's id is appended
        /// to batchIds.
        /// </summary>
        public void MN(fYC row) {
            if (!isBatch) {
                fRi result = ((fYN)row).X();
                crf.Add(result);
            } else {
                if (!batchStarted) {
                    batchStarted = true;
                    crh.bu("timeout", "0");
                    crh.bu("objectname", "Attachment");
                    crh.bu("XMLBatchContent", row.eu("XMLBatchContent"));
                    ((fRv)crg).qy(new WtB(), crh, (Nt)this);
                }
                batchIds = batchIds + row.eu("id") + ",";
            }
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public string HP() {
            string str = null;
            return str;
        }
    }

    /// <summary>
    /// Follows the Wtj flow for a Document record, keyed by folderid and name instead of objectid
    /// and filename, with no LightningMode route; more than one folderid or any folderpath selects
    /// batch mode.
    /// </summary>
    internal class Wte : WAg, jM, Nt { //UploadDocument
        private bool isBatch = false;
        private bool batchStarted = false;
        private string batchIds = "";

        public void HM(fRY input) {
            L(input);
            if (this.e is Yg) {
                ((Yg)this.e).R(input.eq("ConstraintType"), "UploadDocument");
            }
            if (input.ea("folderid") > 1 || input.ea("folderpath") > 0) {
                isBatch = true;
                ((fRv)input).qy(new WAR(), input.dH(), (Nt)this);
                WriteIds(input, batchIds, "id");
            } else {
                string base64Data;
                string fileName;
                if (!Dz.CT(input.eq("base64data")) && !Dz.CT(input.eq("name"))) {
                    base64Data = input.eq("base64data");
                    fileName = input.eq("name");
                } else {
                    if (Dz.CT(input.eq("fullpath"))) {
                        throw new DS("You must specify either the Base64Data and the FileName or the FullPath to the file.");
                    }
                    string fullPath = input.eq("fullpath");
                    fLC file = new fLC(fullPath);
                    if (!file.E()) {
                        throw new DS("Could not locate the file specified in the FullPath.");
                    }
                    if (Dz.CT(input.eq("name"))) {
                        fileName = fjR.g(fullPath, fullPath.LastIndexOf('\\') + 1, fullPath.Length);
                    } else {
                        fileName = input.eq("name");
                    }
                    base64Data = Dz.Xn(Dz.B(input, fullPath));
                }
                string contentType = WAt.C(fileName);
                // isBatchUpload is tested here with Dz.lh and a second argument of true, where Wtj
                // compares it to true with Dz.ly.
                if (!Dz.CT(input.eq("isBatchUpload")) && Dz.lh(input.eq("isBatchUpload"), true)) {
                    input.Mr("folderid", input.eq("folderid"));
                    input.Mr("name", fileName);
                    input.Mr("body", base64Data);
                    input.Mr("contenttype", contentType);
                    input.dk();
                } else {
                    // Unlike the direct upload in Wtj, this request also carries timeout 0.
                    crh.bu("timeout", "0");
                    crh.bu("objectname", "Document");
                    crh.bu("new:folderid", input.eq("folderid"));
                    crh.bu("datatype:folderid", "String");
                    crh.bu("new:name", fileName);
                    crh.bu("datatype:name", "String");
                    crh.bu("new:body", base64Data);
                    crh.bu("datatype:body", "String");
                    crh.bu("new:contenttype", contentType);
                    crh.bu("datatype:contenttype", "String");
                    ((fRv)input).qy(new WtB(), crh, (Nt)this);
                    fRi result = (fRi)crf.T(0);
                    input.Mr("id", result.D("id"));
                    input.dk();
                    crf.Clear();
                }
            }
        }

        /// <summary>
        /// Writes one columnName output per comma-separated entry of ids, the same loop Wtj runs
        /// inline; nothing is written when ids passes Dz.CT.
        /// </summary>
        private void WriteIds(fRY input, string ids, string columnName) {
            if (!Dz.CT(ids)) {
                foreach (string id in Dz.hl(ids, ",")) {
                    input.Mr(columnName, id);
                    input.dk();
                }
            }
        }

        /// <summary>
        /// Same as Wtj.MN, with Document as the batch objectname.
        /// </summary>
        public void MN(fYC row) {
            if (!isBatch) {
                fRi result = ((fYN)row).X();
                crf.Add(result);
            } else {
                if (!batchStarted) {
                    batchStarted = true;
                    crh.bu("timeout", "0");
                    crh.bu("objectname", "Document");
                    crh.bu("XMLBatchContent", row.eu("XMLBatchContent"));
                    ((fRv)crg).qy(new WtB(), crh, (Nt)this);
                }
                batchIds = batchIds + row.eu("id") + ",";
            }
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public string HP() {
            string str = null;
            return str;
        }
    }

    /// <summary>
    /// Runs three dependent requests in order: the new ContentVersion id selects its
    /// ContentDocumentId, which is then linked to the record in objectid.
    /// </summary>
    internal class WtC : jM {
        public void HM(fRY input) {
            string versionId = CreateContentVersion(input, input.dH());
            string documentId = GetContentDocumentId(input, input.dH(), versionId);
            bool linked = CreateDocumentLink(input, input.dH(), documentId);
            // The Id output is written only when CreateDocumentLink returns true; otherwise HM
            // writes nothing.
            if(linked) {
                input.Mr("Id", documentId);
                input.dk();
            }
        }

        /// <summary>
        /// Links the document with ShareType I; an empty response throws DS, and a first row whose
        /// id passes Dz.CT gives false.
        /// </summary>
        static private bool CreateDocumentLink(fRY context, fYC input, String documentID) {
            fYC request = CopyInput(context, input);
            String entityID = input.eu("objectid");
        
            request.bu("objectname", "ContentDocumentLink");
            request.bu("new:ContentDocumentId", documentID);
            request.bu("new:LinkedEntityId", entityID);
            request.bu("new:ShareType", "I");
            
            fYC[] output = context.MP(new WtB(), request);
            if(output.Length == 0) {
                throw new DS("Unexpected error. Could not create the documentLink. Please make sure you specified correct inputs, otherwise contact our support team.");
            }

            String id = output[0].eu("id");
            return !Dz.CT(id);
        }

        /// <summary>
        /// The content id is escaped by EscapeSoql before being placed between single quotes, and
        /// the answer is read from the lower-case contentdocumentid key of the first row.
        /// </summary>
        static private String GetContentDocumentId(fRY context, fYC input, String contentId) {
            fYC request = CopyInput(context, input);
            request.bu("query", Dz.hS("SELECT ContentDocumentId FROM ContentVersion WHERE (Id = '{0}')", EscapeSoql(contentId)));
            
            fYC[] output = context.MP(new WSU(), request);
            if(output.Length == 0) {
                throw new DS("Unexpected error. Could not get the contentDocumentId. Please make sure you specified correct inputs, otherwise contact our support team.");
            }

            return output[0].eu("contentdocumentid");
        }

        /// <summary>
        /// fullpath is checked before any request is sent because it becomes PathOnClient, beside
        /// fileContent as VersionData; failing the check throws WSj.X with code 500.
        /// </summary>
        static private String CreateContentVersion(fRY context, fYC input) {
            if(Dz.CT(input.eu("fullpath"))){
                throw WSj.X("500", "", new object[0]);
            }

            fYC request = CopyInput(context, input);
            request.bu("new:VersionData", input.eu("fileContent"));
            request.bu("new:PathOnClient", input.eu("fullpath"));

            request.bu("objectname", "ContentVersion");
            fYC[] output = context.MP(new WtB(), request);
            if(output.Length == 0) {
                throw new DS("Unexpected error. Could not create the contentVersion. Please make sure you specified correct inputs, otherwise contact our support team.");
            }

            String id = output[0].eu("id");
            return id;
        }

        /// <summary>
        /// Each step starts from context.dV() with input's entries copied by Dz.gE, so the
        /// objectname and new: keys one step sets are not carried into another step's request.
        /// </summary>
        static private fYC CopyInput(fRY context, fYC input) {
            fYC request = context.dV();
            Dz.gE(input, request, false);
            return request;
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped so the backslash added for a quote is
        /// not doubled again: a'b\c becomes a\'b\\c, and null comes back as null.
        /// </summary>
        static private string EscapeSoql(string value) {
            if (value == null) {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public String HP() {
            String str = null;
            return str;
        }
    }
}
