/*
 * Turns parsed SQL statements into remote service calls. L reads the context, connection and query
 * into instance fields and builds the shared property set crh. The write paths then read the rows
 * to be written from a result set and serialize them. T sends SOAP batches of at most 200 rows
 * through g, which re-runs a call once after a session refresh. The g(handler) overload sends Bulk
 * API jobs with a bounded number of batches in flight and logs each batch to a temp table. Other
 * helpers build custom-field metadata XML, report filter JSON and per-operation objects by name,
 * and map column and table names to internal names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Web;

namespace rfo200D {
   /// <summary>
   /// Holds per-command state that is set by L and then read by the write, bulk and report helpers,
   /// so L must run before any instance method that reads u, e, crg or crh.
   /// </summary>
   internal class WAg {

      /// <summary>
      /// Paths to the error message, kept index-aligned with cre: entry 0 is the SOAP fault
      /// location used for xml responses and entry 1 is the first JSON array element used for json
      /// responses.
      /// </summary>
      public static string[] crd;
      /// <summary>
      /// Paths to the error code, aligned index-for-index with crd.
      /// </summary>
      public static string[] cre;
      /// <summary>
      /// Paired index-by-index with D, so each of the three codes in D is matched at the same SOAP
      /// faultcode path.
      /// </summary>
      public static string[] q;
      public static string[] D;

      /// <summary>
      /// Fills the four path and code tables that L passes to Dz.m, together with the "EQUALS" mode
      /// and the response format.
      /// </summary>
      static WAg() {
         q = new string[3];
         q[0] = "/Envelope/Body/Fault/faultcode";
         q[1] = "/Envelope/Body/Fault/faultcode";
         q[2] = "/Envelope/Body/Fault/faultcode";
         D = new string[3];
         D[0] = "QUERY_TIMEOUT";
         D[1] = "REQUEST_RUNNING_TOO_LONG";
         D[2] = "SERVER_UNAVAILABLE";
         cre = new string[2];
         cre[0] = "/Envelope/Body/Fault/faultcode";
         cre[1] = "/json/[1]/errorCode";
         crd = new string[2];
         crd[0] = "/Envelope/Body/Fault/faultstring";
         crd[1] = "/json/[1]/message";
      }

      /// <summary>
      /// Result rows from the last call; T and the bulk path clear it before calling, and CreateJob
      /// reads the new job id from its first entry.
      /// </summary>
      protected internal fLN crf = new fLN();
      protected internal fRY crg = null;
      protected internal fYC crh = null;
      protected internal Xtz u = null;
      protected internal tL e = null;
      protected internal Wtg cri = null;
      protected internal string y = null;
      /// <summary>
      /// Row count per page. It starts at 2000 and is replaced by the bulkpagesize property in L
      /// when Dz.z yields a value for it.
      /// </summary>
      protected internal int crj = 2000;
      /// <summary>
      /// Read from stripcustomsuffix; when true, table and column names are replaced by their
      /// "internal" metadata value before they are sent.
      /// </summary>
      protected internal bool crk = false;
      /// <summary>
      /// Read from usedisplaynames and passed on to cri together with crk.
      /// </summary>
      protected internal bool crl = false;
      /// <summary>
      /// Read from aggregatecompoundfields; it defaults to false when the property is absent.
      /// </summary>
      protected internal bool crm;
      protected internal ei crn;

      /// <summary>
      /// Must run first: it caches the context, connection, connection object name and query, and
      /// builds crh from the context's properties before the derived settings are read from it.
      /// Without a query, cri stays null and the table-name push below is skipped.
      /// </summary>
      protected internal void L(fRY context) {
         crg = context;
         this.e = (tL) context.ek("connection");
         y = this.e.qH("connectionobject");
         crn = this.e.qj();
         u = (Xtz) crg.ek("query");

         // Only a Select whose select part reports T() is rewritten; if RewriteQuery fails it
         // keeps the original query, so a failure here never stops setup.
         if (u != null) {
            if (u.T() == XSX.Select && u.s().T()) {
               u = RewriteQuery(u);
            }

            // cri is built from the query after any rewrite, so it sees the rewritten statement.
            cri = new Wtg(this.e, u.X());
         }

         // crh starts as a fresh property set, and the context's dH() values are copied into it
         // with false as the third argument; CreateBatch passes true for the same helper.
         crh = context.dV();
         Dz.gE(context.dH(), crh, false);

         // JSON error paths in crd and cre only match when UseReportAPI switches the format to
         // json; otherwise the SOAP fault paths apply.
         string format = "xml";

         if (Dz.lh(context.eq("UseReportAPI"), false)) {
            format = "json";
         }

         // WAS.n runs after Dz.m on the same crh, so it sees the error configuration already set;
         // the same WAS.n call is repeated after a session refresh in Execute.
         Dz.m(crh, crd, cre, q, D, "EQUALS", (string[]) null, (string[]) null, format);
         WAS.n(context, crh);
         // Options are read from crh, not from the connection, so they reflect both the context's
         // dH() values and the WAS.n changes made just above.
         crj = Dz.z(crh.eu("bulkpagesize"), crj);
         crk = Dz.lh(crh.eu("stripcustomsuffix"), false);
         crl = Dz.lh(crh.eu("usedisplaynames"), false);
         crm = Dz.lh(crh.eu("aggregatecompoundfields"), false);

         if (cri != null) {
            cri.VR(crk);
            cri.Vo(crl);
         }

         // When PushTableNameAs names a target key and TableName is empty, the value that vR.SK
         // finds under TableName in the WHERE tree is stored under that key. The WHERE tree is
         // null when the statement has no X() part.
         if (!Dz.CT(crh.eu("PushTableNameAs"))) {
            string pushAs = crh.eu("PushTableNameAs");

            if (u != null) {
               XAD where = u.X() != null ? u.X().kP() : null;

               // An explicit TableName property wins; the value is pushed only to fill a gap.
               if (Dz.CT(crh.eu("TableName"))) {
                  crh.bu(pushAs, vR.SK(where, "TableName"));
               }
            }
         }
      }

      /// <summary>
      /// Maps an operation name to a new operation object. The comparison uses string.Equals, so it
      /// is case-sensitive and "SalesforceQuery" would fall through to the exception.
      /// salesforceAuth and salesforceRefreshSession both produce a WtM, and every call returns a
      /// fresh instance.
      /// </summary>
      public static jM v(string name) {
         jM op = null;

         if (name.Equals("salesforceQuery")) {
            op = new WSU();
         } else if (name.Equals("salesforceQueryMore")) {
            op = new WSY();
         } else if (name.Equals("salesforceQueryBulk")) {
            op = new WSt();
         } else if (name.Equals("salesforceUpdateRow")) {
            op = new WSB();
         } else if (name.Equals("salesforceDeleteRow")) {
            op = new WRg();
         } else if (name.Equals("salesforceAddRow")) {
            op = new WtB();
         } else if (name.Equals("salesforceUpsertRow")) {
            op = new WSp();
         } else if (name.Equals("salesforceGetUserInfo")) {
            op = new WRi();
         } else if (name.Equals("salesforceAuth")) {
            op = new WtM();
         } else if (name.Equals("salesforceGetCustomReport")) {
            op = new WRR();
         } else if (name.Equals("salesforceGetUserAuthorizationURL")) {
            op = new WRh();
         } else if (name.Equals("salesforceAbortJob")) {
            op = new Wto();
         } else if (name.Equals("salesforceCloseJob")) {
            op = new Wti();
         } else if (name.Equals("salesforceCloseJobV2")) {
            op = new Wtz();
         } else if (name.Equals("salesforceDeleteJobV2")) {
            op = new WRk();
         } else if (name.Equals("salesforceCreateBatch")) {
            op = new WRX();
         } else if (name.Equals("salesforceCreateJob")) {
            op = new WRf();
         } else if (name.Equals("salesforceCreateJobV2")) {
            op = new WRW();
         } else if (name.Equals("salesforceUploadJobDataV2")) {
            op = new WSM();
         } else if (name.Equals("salesforceJobRecordResultsV2")) {
            op = new WRN();
         } else if (name.Equals("salesforceGetBatch")) {
            op = new WRA();
         } else if (name.Equals("salesforceGetBatchResults")) {
            op = new WRt();
         } else if (name.Equals("salesforceGetJob")) {
            op = new WRj();
         } else if (name.Equals("salesforceRefreshSession")) {
            // Same type as salesforceAuth; a session refresh reuses the auth operation.
            op = new WtM();
         } else if (name.Equals("salesforceadoDownloadAttachment")) {
            op = new WAe();
         } else if (name.Equals("salesforceDescribeObject")) {
            op = new WRD();
         } else if (name.Equals("salesforceadoQueryBatch")) {
            op = new WtW();
         } else if (name.Equals("salesforceGetJobBatchIds")) {
            op = new WRe();
         } else if (name.Equals("salesforceConvertLead")) {
            op = new WRq();
         } else if (name.Equals("salesforceGetDeleted")) {
            op = new WRv();
         } else if (name.Equals("salesforceGetUpdated")) {
            op = new WRp();
         } else if (name.Equals("salesforceUploadDocument")) {
            op = new Wte();
         } else if (name.Equals("salesforceMerge")) {
            op = new WSD();
         } else if (name.Equals("salesforceUndelete")) {
            op = new WSo();
         } else {
            // An unknown name never yields null; it raises gS carrying the name.
            throw new gS("operation", "The operation [" + name + "] has not been mapped.");
         }

         return op;
      }

      /// <summary>
      /// Public entry point; it starts Execute at attempt 0, which allows exactly one
      /// session-refresh retry.
      /// </summary>
      public static void g(jM op, fRY context, fYC props, Nt handler) {
         Execute(op, context, props, handler, 0);
      }

      /// <summary>
      /// Runs op through one of three paths. A bulk query (WSt) becomes a row iterator paged by K.
      /// With no handler the call goes through MG, and with a handler through qy. If gS is raised
      /// and its message contains INVALID_SESSION_ID, WAS.U is asked to renew the connection. When
      /// it succeeds, the properties are re-applied with WAS.n and the whole call is repeated with
      /// attempt 1. Any other error, a failed renewal or a second failure rethrows.
      /// </summary>
      private static void Execute(jM op, fRY context, fYC props, Nt handler, int attempt) {
         try {
            // The iterator is stored in the state store as bulkiterator before K pulls rows, so
            // later calls can resume from it.
            if (op is WSt) {
               Yg conn = (Yg) context.ek("connection");
               // These defaults are separate from crj: bulkpagesize falls back to 10000 here and
               // BulkQueryTimeout to 25.
               int bulkpagesize = Dz.z(props.eu("bulkpagesize"), 10000);
               int queryTimeout = conn.Nt("BulkQueryTimeout", 25);

               XgX state = (XgX) context.ek("statestore");

               XkU iter = new XkU();

               iter.u = context.MZ(op, props);
               R(iter.u, bulkpagesize, queryTimeout);
               state.qk("bulkiterator", iter);

               K(context, iter, bulkpagesize, queryTimeout);
            } else if (handler == null) {
               context.MG(op, props);
            } else {
               context.qy(op, props, handler);
            }
         } catch (gS ex) {
            string msg = Dz.GY(ex);
            bool retry = false;

            // attempt < 1 caps renewal at one try; a retry that fails again reaches this check
            // with attempt 1 and rethrows.
            if (msg.Contains("INVALID_SESSION_ID") && attempt < 1) {
               retry = WAS.U(0, (tL) context.ek("connection"), context, props);

               if (retry) {
                  WAS.n(context, props);
                  Execute(op, context, props, handler, attempt + 1);
               }
            }

            // When the retry runs and succeeds, retry is true and the original exception is
            // swallowed, because the repeated call has already done the work.
            if (!retry) {
               throw ex;
            }
         }
      }

      /// <summary>
      /// Pushes up to page rows from the iterator in s into the context, and returns how many it
      /// pushed. The first eZ call of each round passes -1 and later calls pass 0. The inner loop
      /// stops at page rows or when dP() reports true. If neither holds, the outer loop starts a
      /// new round with first reset. When a page ends, a pending bulkpageitem with entries in Y or
      /// N replaces the iterator with a new WSt query. In that case, or when the page is full, the
      /// page provider receives the next row offset.
      /// </summary>
      public static int K(fRY context, XkU s, int page, int timeout) {
         bool first = true;
         int i = 0;
         bool retry = false;

         while (true) {
            // The first call of each round passes -1 and later calls pass 0, so only the first
            // read of a round uses the -1 argument.
            while (s.u.eZ(first ? -1 : 0)) {
               i ++;
               s.u.dw(context);
               first = false;

               // The check sits after dw, so the row that reaches the limit is still pushed; with
               // page 2000 the loop exits with i == 2000.
               if (i >= page || s.u.dP()) {
                  break;
               }
            }

            // Yields the thread briefly between rounds so the outer loop does not spin without
            // pause.
            System.Threading.Thread.Sleep(1);

            // Leaving the outer loop always goes through this block; with neither condition true,
            // the loop repeats.
            if (s.u.dP() || i >= page) {
               retry = false;

               // A follow-up query is considered only when the current iterator reports dP() or
               // has no row left on a -1 check.
               if (s.u.dP() || !s.u.eZ( - 1)) {
                  XgX pagestate = (XgX) context.ek("statestore");

                  Wth pageitem = (Wth)(pagestate.bS("bulkpageitem"));

                  // The old iterator is closed with dG before it is replaced. The new one is
                  // configured with the same page and timeout values through R, so its limits
                  // match the first one's.
                  if (pageitem.Y.kd() > 0 || pageitem.N.kd() > 0) {
                     s.u.dG();
                     s.u = context.MZ(new WSt(), pageitem.t);
                     R(s.u, page, timeout);
                     retry = true;
                  }
               }

               // The next-page marker is rows@next plus the rows pushed. For example, rows@next
               // 4000 with i 2000 gives "6000", and a missing rows@next counts as 0 through Dz.z.
               if (retry || i >= page) {
                  Xqv prov = (Xqv) context.ek("pageprovider");
                  long rowIdx = Dz.z(context.eq("rows@next"), 0);
                  prov.bH((rowIdx + i).ToString());
               }

               break;
            }

            first = true;
         }

         return i;
      }

      /// <summary>
      /// Configures an iterator with fixed scaling: dq gets 1, da gets page times 5 and df gets
      /// timeout times 60. For example, page 10000 and timeout 25 give 50000 and 1500.
      /// </summary>
      public static void R(fYo s, int page, int timeout) {
         s.dq(1);
         s.da(page * 5);
         s.df(timeout * 60);
      }

      /// <summary>
      /// Copies every column/value pair from a new Wtg over the query into crh, each key prefixed
      /// with "new:" (for example column Name becomes new:Name). Requires u to be set by L.
      /// </summary>
      protected internal void n() {
         Wtg keys = new Wtg(this.e, u.X());
         ffW<string, string> colval = keys.VX();

         for (fLp o = colval.X(); o.uq();) {
            string key = (string) o.ua();
            string val = colval.n(key);

            crh.bu("new:" + key, val);
         }
      }

      /// <summary>
      /// Returns false without sending anything when the statement type is Unknown or no target
      /// table is found; otherwise it sends the rows through T and returns true.
      /// </summary>
      public bool F(string operation, Nt handler) {
         bool result = false;
         XSX type = L();
         string TableName = this.C();

         if (!((type == XSX.Unknown) || Dz.CT(TableName))) {
            result = true;

            // An INSERT that mentions the [externalidcolumn] pseudo-column, in any letter case, is
            // sent as an upsert, and the operation name passed in is overridden.
            if (type == XSX.Insert && u.Q().ToLower().Contains("[externalidcolumn]")) {
               operation = "salesforceUpsertRow";
               type = XSX.Upsert;
            }

            T(TableName, type, operation, handler);
         }

         return result;
      }

      /// <summary>
      /// Sends the rows of tableName as SOAP requests of at most batchsize sObjects each. The
      /// element name depends on type: create for Insert, otherwise update, upsert or delete, and
      /// empty for any other type. Each batch is written into crh as soapbody and sent through g,
      /// so a session refresh can repeat a batch. Update and Delete rows must carry a non-empty Id.
      /// A table that yields no rows (HV() not above 0) sends nothing.
      /// </summary>
      public void T(string tableName, XSX type, string operation, Nt handler) {
         string action = "";
         string element = "";

         if (type == XSX.Insert) {
            action = "insert";
            element = "create";
         } else if (type == XSX.Update) {
            element = action = "update";
         } else if (type == XSX.Upsert) {
            element = action = "upsert";
         } else if (type == XSX.Delete) {
            element = action = "delete";
         }

         vh tx = ((Yg) this.e).fq();
         vB r;

         try {
            r = tx.s(new XRS(tableName));
         } catch (Exception ex) {
            throw new gS("", fBe.v(ex));
         }

         // The batch size stays at 200 unless the batchsize setting is between 1 and 199. For
         // example, 50 gives 50, while 500, 0 or a negative value all keep 200.
         bool allOrNone = Dz.lh(this.e.qH("allornone"), false);
         int batchsize = 200;

         if (!Dz.CT(this.e.qH("batchsize"))) {
            int tmpBatchSize = Dz.CY(this.e.qH("batchsize"));

            if (tmpBatchSize > 0 && tmpBatchSize < 200) {
               batchsize = tmpBatchSize;
            }
         }

         int batchrowcount = 0;

         // Stored as lowercase "true" or "false" so that AllOrNone also governs whether SOAP
         // errors are raised.
         crh.bu("throwsoaperrors", allOrNone.ToString().ToLower());
         //clear lastresults
         crf.Clear();

         // Determine which SOAP operation name we'll want to use
         jM udm = v(operation);

         // Per-run state: the external id value is read from rows until the first non-empty one is
         // found, and wrote_ext_id records whether the current batch already holds it.
         if (r.HV() > 0) {
            string tmpUpsertExtIdVal = "";
            BatchColumns x = new BatchColumns(r, u, this.e);
            fjL sbFieldsToNull = new fjL();
            fjL sb = new fjL();
            // With crk set, the object name is swapped for the table's "internal" metadata name;
            // otherwise the query's table name is used as is.
            string ObjName = h(crk, this.e, u.X().I());
            bool wrote_ext_id = false;

            while (r.HM()) {
               if (allOrNone && batchrowcount >= 200) {
                  throw new DS("The AllOrNone connection property cannot be used when " + action + "ing more than 200 records at a time. Please set AllOrNone to false.");
               }

               // Override the upsert entry if the query contains a [ExternalIdColumn] pseudo-column
               if (type == XSX.Upsert && tmpUpsertExtIdVal.Equals("")) {
                  // Only rows read before an external id is found are checked; once it is set,
                  // later rows are not read for it.
                  int uefld = r.fr("externalidcolumn");
                  string eid = null;

                  try {
                     eid = r.fG(uefld);
                  } catch (Exception ex1) {
                     throw new gS("BulkRowsManger", Dz.GY(ex1), ex1);
                  }

                  if (!Dz.CT(eid)) {
                     tmpUpsertExtIdVal = eid;
                  }
               }

               // An empty buffer means a new batch, so the opening element is written before the
               // first row of each batch.
               if (sb.L() == 0) {
                  sb.dV("<").dV(element).dV(" xmlns=\"urn:enterprise.soap.sforce.com\">");
               }

               // Every update or delete row is checked before any XML is written for it, so a
               // missing Id fails the whole call at that row.
               if (action.Equals("update") || action.Equals("delete")) {
                  int f = r.fr("id");
                  string id = null;

                  try {
                     id = r.fG(f);
                  } catch (Exception ex1) {
                     throw new gS("BulkRowsManager", Dz.GY(ex1), ex1);
                  }

                  if (Dz.CT(id)) {
                     throw new gS("IdNotFound", "The Id column was not specified for all the rows to be updated or deleted.");
                  }
               }

               // Delete writes only the record ids; all other types write a full sObject.
               if (type == XSX.Delete) {
                  int fid = r.fr("id");
                  string id = null;

                  try {
                     id = r.fG(fid);
                  } catch (Exception ex1) {
                     throw new gS("BulkRowsManager", Dz.GY(ex1), ex1);
                  }

                  sb.dV("<ids>").dV(id).dV("</ids>");
               } else {
                  // The externalIDFieldName element is written once per batch, before that batch's
                  // first sObject, because wrote_ext_id is reset after each send.
                  if (!wrote_ext_id && type == XSX.Upsert && !(tmpUpsertExtIdVal.Equals(""))) {
                     sb.dV("<externalIDFieldName>").dV(tmpUpsertExtIdVal).dV("</externalIDFieldName>");
                     wrote_ext_id = true;
                  }

                  WriteSObject(sb, sbFieldsToNull, ObjName, r, type, x);
               }

               batchrowcount ++;

               // A full batch is closed, sent and cleared, and the counter restarts. For example,
               // 450 rows with batchsize 200 send requests of 200, 200 and then 50 after the loop.
               if (batchrowcount == batchsize) {
                  sb.dV("</").dV(element).dV(">");

                  crh.bu("soapbody", sb.ToString());

                  g(udm, crg, crh, handler);
                  sb.K(0);
                  batchrowcount = 0;
                  wrote_ext_id = false;
               }
            }

            // Sends the last partial batch; when the row count is an exact multiple of batchsize,
            // this is skipped and no empty request goes out.
            if (batchrowcount > 0) {
               sb.dV("</").dV(element).dV(">");

               crh.bu("soapbody", sb.ToString());

               g(udm, crg, crh, handler);
            }
         }
      }

      /// <summary>
      /// Appends one sObject element for the current row. A column is written only when it has
      /// metadata or a relation. If metadata says qD(), it must also say qg(). For inserts, the
      /// column must not be marked non-createable (iscreateable defaults to true). The
      /// externalidcolumn pseudo-column is always left out. Empty values are collected as
      /// fieldsToNull entries and appended after all set fields.
      /// </summary>
      private static void WriteSObject(fjL sb, fjL fieldsToNull, string ObjName, vB currRow, XSX type, BatchColumns x) {
         // The null-field buffer is reused across rows and is emptied here so that entries from
         // the previous row do not leak in.
         fieldsToNull.K(0);
         sb.dV("<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + ObjName + "' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'>");

         for (int i = 0; i < x.azh.Length; i ++) {
            bool include = (x.x[i] != null || x.Relations[i] != null)
               && (x.x[i] == null || !x.x[i].qD() || x.x[i].qg())
               && (type != XSX.Insert || x.x[i] == null || Dz.lh(x.x[i].ky("iscreateable"), true))
               && !x.Names[i].Equals("externalidcolumn");

            if (!include) {
               continue;
            }

            string cl = null;

            try {
               cl = currRow.fG(x.q[i]);
            } catch (Exception ex) {
               throw new gS("BulkRowsManager", Dz.GY(ex), ex);
            }

            // An empty value sends the field in fieldsToNull instead of writing an empty element,
            // so the target field is cleared.
            if (Dz.CT(cl)) {
               fieldsToNull.dV("<ns:fieldsToNull>").dV(x.Names[i]).dV("</ns:fieldsToNull>");
            } else {
               if (x.Relations[i] == null && x.x[i] != null) {
                  sb.dV("<ns:").dV(x.Names[i]).dV(">").dV(Dz.XI(K(x.x[i], cl))).dV("").dV(x.Names[i]).dV(">");
               } else if (x.Relations[i] != null) {
                  // A relation column such as Account__r.Name becomes a nested element: the
                  // relation name wraps the field name, which holds the escaped value.
                  sb.dV(Dz.hX("<ns:{0}><{1}>{2}</{1}></ns:{0}>", new string[] { x.Relations[i][0], x.Relations[i][1], Dz.XI(cl) }));
               }
            }
         }

         // fieldsToNull entries always follow the value elements inside the same sObject.
         if (fieldsToNull.L() > 0) {
            sb.dV(fieldsToNull.ToString());
         }

         sb.dV("</sObjects>");
      }

      /// <summary>
      /// Turns the per-record results into rows of the azi result table. The row columns are:
      /// success, status code, message, action or status code, 1/0, action and record id. The
      /// action comes from the operation name. For upserts it is decided per record: the record's
      /// created flag picks CREATED, and a missing flag also counts as created. Operations not
      /// listed leave the action null.
      /// </summary>
      public void B(fLN results, string operation) {
         vh tx = ((Yg) this.e).fq();

         string crudAction = null;

         if (Dz.ly("salesforceAddRow", operation)) {
            crudAction = "CREATED";
         } else {
            if (Dz.ly("salesforceUpdateRow", operation)) {
               crudAction = "UPDATED";
            } else {
               if (Dz.ly("salesforceDeleteRow", operation)) {
                  crudAction = "DELETED";
               }
            }
         }

         // Each result is written as it is read. A failed write is wrapped in gS, and results
         // already written stay written.
         for (int i = 0; i < results.L(); i ++) {
            fLN row = new fLN();
            fRi sresult = (fRi) results.F(i);

            // Upsert is re-evaluated for every row, because each record can be created or updated
            // on its own.
            if (Dz.ly("salesforceUpsertRow", operation)) {
               crudAction = Dz.lh(sresult.D("created"), true) ? "CREATED" : "UPDATED";
            }

            bool success = Dz.lh(sresult.D("success"), false);
            string strid = sresult.D("id");

            // Failed records repeat the status code in the fourth column where successful ones
            // carry the action.
            row.Add(success ? "True" : "False");
            row.Add(sresult.D("errors_statuscode"));
            row.Add(sresult.D("errors_message"));

            if (success) {
               row.Add(crudAction);
            } else {
               row.Add(sresult.D("errors_statuscode"));
            }

            row.Add(success ? "1" : "0");
            row.Add(crudAction);
            row.Add(strid);

            try {
               tx.J(vh.azi, row);
            } catch (Exception ex) {
               throw new gS("BulkRowsManager", Dz.GY(ex), ex);
            }
         }
      }

      /// <summary>
      /// Builds a createMetadata request with one CustomField per column and adds each full field
      /// name to fieldNames. The caller can then pass that list to R to grant permissions. Each
      /// column goes through K, which can throw for a primary key or an unmapped type error.
      /// </summary>
      public string W(XUp<XAf> columns, string objectName, Xki<string> fieldNames) {
         fjL sb = new fjL();

         sb.dV("<createMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");

         using (XUi<XAf> fields = columns.s()) {
            while (fields.MoveNext()) {
               XAf currField = fields.get_Current();

               sb.dV("<metadata xsi:type=\"CustomField\">");

               // The field name is the object name, a dot, the lowercased column name and __c. For
               // example, object Acct__c and column Score give Acct__c.score__c.
               string fieldName = (objectName + "." + currField.q.ToLower() + "__c");

               fieldNames.Add(fieldName);

               this.K(fieldName, currField, sb);

               sb.dV("</metadata>");
            }
         }

         sb.dV("</createMetadata>");

         return sb.ToString();
      }

      /// <summary>
      /// Builds an updateMetadata request for the Admin profile that makes every name in fieldNames
      /// readable and editable. Names are inserted as they are, without XML escaping.
      /// </summary>
      public string R(Xki<string> fieldNames) {
         fjL sb = new fjL();

         sb.dV("<updateMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
         sb.dV("<metadata xsi:type=\"Profile\">");
         sb.dV("<fullName>Admin</fullName>");

         using (fjW<string> s = fieldNames.Y()) {
            while (s.MoveNext()) {
               string currFieldName = s.get_Current();

               sb.dV("<fieldPermissions>");
               sb.dV("<editable>true</editable>");
               sb.dV("<field>" + currFieldName + "</field>");
               sb.dV("<readable>true</readable>");
               sb.dV("</fieldPermissions>");
            }
         }

         sb.dV("</metadata>");
         sb.dV("</updateMetadata>");

         return sb.ToString();
      }

      /// <summary>
      /// Appends the body of one CustomField element. Primary key columns are rejected at once. The
      /// type comes from Q. Number fields get precision 18 and scale 0 unless the column supplies
      /// them. Other types get a length only when one is set. A column with G false is marked
      /// required, and a default value is written only when it is non-empty.
      /// </summary>
      public void K(string fieldName, XAf fField, fjL sb) {
         if (fField.U) {
            throw new gS("500", "You can not deifine a column as Primary Key for a custom object.Instead you can use the 'Id column autogenerated by Salesforce.");
         }

         string fieldType = "";

         try {
            fieldType = Q(fField.X);
         } catch (Exception ex) {
            throw new gS("500", Dz.GY(ex));
         }

         sb.dV("<fullName>" + fieldName + "</fullName>");
         sb.dV("<label>" + fField.q + "</label>");
         sb.dV("<type>" + fieldType + "</type>");

         if (Dz.ly(fieldType, "LongTextArea")) {
            sb.dV("<visibleLines>10</visibleLines>");
         }

         if (!(Dz.CT(fField.T))) {
            sb.dV("<defaultValue>" + fField.T + "</defaultValue>");
         }

         // G false marks the field as required.
         if (!fField.G) {
            sb.dV("<required>true</required>");
         }

         if (fField.U) {
            sb.dV("<externalId>true</externalId>");
         }

         // Example: a decimal column with precision 10 and no scale yields precision 10 and scale
         // 0; a text column with length 80 yields a length of 80.
         if (fieldType.Equals("Number")) {
            string precision = Dz.CT(fField.H) ? "18" : fField.H;
            string scale = Dz.CT(fField.n) ? "0" : fField.n;

            sb.dV("<precision>" + precision + "</precision>");
            sb.dV("<scale>" + scale + "</scale>");
         } else if (!(Dz.CT(fField.H))) {
            sb.dV("<length>" + fField.H + "</length>");
         }
      }

      /// <summary>
      /// Maps a column type name to a metadata field type by matching it against fixed lists with
      /// Dz.ly. Integer and floating names give Number, date gives Date, time gives Time, timestamp
      /// or datetime give DateTime, and longtext gives LongTextArea. Any name not listed, such as
      /// varchar, becomes Text.
      /// </summary>
      public string Q(string oFT) {
         string fType;

         if (Dz.ly(oFT, "tinyint") || Dz.ly(oFT, "smallint") || Dz.ly(oFT, "int") || Dz.ly(oFT, "integer") || Dz.ly(oFT, "long") || Dz.ly(oFT, "double") || Dz.ly(oFT, "float") || Dz.ly(oFT, "bigint") || Dz.ly(oFT, "decimal") || Dz.ly(oFT, "numeric")) {
            fType = "Number";
         } else {
            if (Dz.ly(oFT, "date")) {
               fType = "Date";
            } else {
               if (Dz.ly(oFT, "time")) {
                  fType = "Time";
               } else {
                  if (Dz.ly(oFT, "timestamp") || Dz.ly(oFT, "datetime")) {
                     fType = "DateTime";
                  } else {
                     if (Dz.ly(oFT, "longtext")) {
                        fType = "LongTextArea";
                     } else {
                        fType = "Text";
                     }
                  }
               }
            }
         }

         return fType;
      }

      /// <summary>
      /// Builds report filter JSON without column definitions, so each column name is used exactly
      /// as written.
      /// </summary>
      public string o(string filter) {
         string result = this.Q(filter, null);
         return result;
      }

      /// <summary>
      /// Parses the filter text by placing it after a dummy SELECT, so frmla must be a clause that
      /// can follow a FROM, such as a WHERE or ORDER BY clause. The result is a list of JSON path
      /// assignments: the report filters and the boolean filter, both from F; detail rows and
      /// record count set to true; and one sortBy pair per ORDER BY item, with names resolved
      /// through dfns.
      /// </summary>
      public string Q(string frmla, jz dfns) {
         kW clist = new kW();
         fjL bfilter = new fjL();
         // Example: "WHERE A='x' AND B='y'" gives filter 0 as A equals x, filter 1 as B equals y,
         // and the boolean filter "(1 AND 2)".
         Xtz query = Xtz.E("Select * from foo " + frmla);

         // A missing statement or WHERE part fails with the filter text quoted, so a filter that
         // is only an ORDER BY is rejected here.
         if (query.X() == null || query.s().kP() == null) {
            throw WSj.X("500", "Failed to parse report filter [{0}].", new object[] { frmla });
         }

         XRW qfq = query.s();

         // The one-element array is a counter shared by every level of the recursion; it starts at
         // 1, so filter slot N-1 is labelled N in the boolean filter.
         F(dfns, (XAq) qfq.kP(), clist, bfilter, new int[] { 1 });

         clist.Y("/json/reportMetadata/hasDetailRows", "true", Wo<WM>.akf);
         clist.Y("/json/reportMetadata/hasRecordCount", "true", Wo<WM>.akf);

         // Sort items are written at their position in the ORDER BY list, and the direction is
         // converted through vR.Hj.
         if (qfq.Sx().U() > 0) {
            XUp<Xtp> sorts = qfq.Sx();

            for (int i = 0; i < sorts.U(); i ++) {
               clist.Y("/json/reportMetadata/sortBy[" + i + "]/sortColumn", GetInternalName(dfns, qfq.Sx().U(i).U()), Wo<WM>.ake);
               clist.Y("/json/reportMetadata/sortBy[" + i + "]/sortOrder", vR.Hj(qfq.Sx().U(i).Y()), Wo<WM>.ake);
            }
         }

         // Written last, after the recursion has filled bfilter.
         clist.Y("/json/reportMetadata/reportBooleanFilter", bfilter.ToString(), Wo<WM>.ake);

         return clist.ToString();
      }

      /// <summary>
      /// Walks a WHERE tree in order. AND and OR nodes wrap their two sides in parentheses joined
      /// by the uppercased operator. Any other binary node is skipped and writes nothing. A leaf
      /// with a literal right side adds column, operator and value at the current slot, writes the
      /// slot number into bfilter and advances the counter. A leaf without such a value throws.
      /// </summary>
      protected internal void F(jz dfns, XAq qfqexp, kW clist, fjL bfilter, int[] filtidx) {
         if (qfqexp is XAU) {
            XAU q2t = (XAU) qfqexp;
            XtA relop = q2t.K();

            // Nested groups keep their precedence. For example, A AND (B OR C) becomes "(1 AND (2
            // OR 3))".
            if (relop == XtA.And || relop == XtA.Or) {
               // encapsulate in a ( ) set of grouping symbols,
               bfilter.dV("(");

               // process the left node
               F(dfns, q2t.v(), clist, bfilter, filtidx);

               // then add the logical operator
               bfilter.dV(" ").dV(vR.Hs(q2t).ToUpper()).dV(" ");

               // finish with the right node
               F(dfns, q2t.J(), clist, bfilter, filtidx);

               bfilter.dV(")");
            }
         } else if (qfqexp is XAt) {
            XAt q1t = (XAt) qfqexp;
            XAX colnode = (XAX)(q1t.X());

            // Only XRh right-hand sides are accepted; a comparison between two columns falls
            // through to the exception.
            if (q1t.n() is XRh) {
               XRh bexp = (XRh) q1t.n();
               string rltc = F(q1t.F());
               string bv = bexp.Sq().v(null);

               // The slot is the counter minus 1, so JSON arrays start at 0 while the boolean
               // filter numbers start at 1.
               clist.Y("/json/reportMetadata/reportFilters[" + (filtidx [0] - 1) + "]/column", GetColumnName(dfns, colnode), Wo<WM>.ake);
               clist.Y("/json/reportMetadata/reportFilters[" + (filtidx [0] - 1) + "]/operator", rltc, Wo<WM>.ake);
               // A null value is written with the y kind instead of ake, so it stays distinct from
               // a string value.
               clist.Y("/json/reportMetadata/reportFilters[" + (filtidx [0] - 1) + "]/value", bv, (bv == null) ? Wo<WM>.y : Wo<WM>.ake);

               // The label is written and the counter advanced only after all three entries are
               // set, so every label matches a complete filter.
               bfilter.dV(filtidx [0]);

               filtidx [0] ++;
            } else {
               throw new gS("SalesforceReportException", "Invalid filter criteria in ReportFilter parameter. Criteria must be in the format: WHERE ColumnName='value'.");
            }
         }
      }

      /// <summary>
      /// Prefixes the table qualifier and a dot when the column has one, and then adds the internal
      /// name of the bare column.
      /// </summary>
      private static string GetColumnName(jz dfns, XAX colnode) {
         fjL colname = new fjL();

         if (!(colnode.Sf() == null)) {
            colname.dV(colnode.Sf().Q()).dV(".");
         }

         colname.dV(GetInternalName(dfns, colnode.v()));

         return colname.ToString();
      }

      /// <summary>
      /// Uses the column definition's other:internalName when dfns has the column and that key is
      /// set; a null dfns, an unknown column or a missing key all return the name unchanged.
      /// </summary>
      private static string GetInternalName(jz dfns, string colname) {
         string name;

         if ((dfns != null) && dfns.U(colname, null) > - 1 && dfns.L(dfns.U(colname, null)).ky("other:internalName") != null) {
            name = dfns.L(dfns.U(colname, null)).ky("other:internalName");
         } else {
            name = colname;
         }

         return name;
      }

      /// <summary>
      /// Translates SQL comparison symbols to report operator names. Any other operator text, for
      /// example "like", is returned unchanged.
      /// </summary>
      protected internal string F(string frmlaOp) {
         string result;

         if (frmlaOp.Equals("=")) {
            result = "equals";
         } else {
            if (frmlaOp.Equals("!=")) {
               result = "notEqual";
            } else {
               if (frmlaOp.Equals("<")) {
                  result = "lessThan";
               } else {
                  if (frmlaOp.Equals(">")) {
                     result = "greaterThan";
                  } else {
                     if (frmlaOp.Equals("<=")) {
                        result = "lessOrEqual";
                     } else {
                        if (frmlaOp.Equals(">=")) {
                           result = "greaterOrEqual";
                        } else {
                           result = frmlaOp;
                        }
                     }
                  }
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Starts one Bulk API batch for jobId. The properties are a copy of crh merged with true as
      /// the third argument, plus the job id, the payload, the content type, the temp directory and
      /// the log id. The iterator's da receives size, and df receives the Timeout setting (default
      /// 60) without the 60 times scaling that R applies. When startNow is true, eZ(0) is called at
      /// once; otherwise the first wait in WaitForBatch triggers it.
      /// </summary>
      private fYo CreateBatch(string jobId, string content, string contentType, string tempDir, int size, string logId, bool startNow) {
         fYC props = crg.dV();

         Dz.gE(crh, props, true);

         props.bu("id", jobId);
         props.bu("aggregate", content);
         props.bu("contenttype", contentType);
         props.bu("temporarydirectory", tempDir);
         props.bu("loggingbatchid", logId);

         int timeout = Dz.z(crh.eu("Timeout"), 60);
         fYo s = crg.MZ(new WRX(), props);

         s.da(size);
         s.dq(1);
         s.df(timeout);

         if (startNow) {
            s.eZ(0);
         }

         return s;
      }

      /// <summary>
      /// Creates the bulk job and returns its id. The mode is Serial only when
      /// BulkAPIConcurrencyMode equals serial in any case, and otherwise Parallel. The object name
      /// is mapped through h when crk is set. crf is cleared before the call, so the id read
      /// afterwards comes from this call only; if no result arrives, the method throws.
      /// </summary>
      private string CreateJob(tL connprops, Nt handler, string obj, string action, string contentType, string extIdField) {
         string concurrencyMode = "Parallel";

         if (!Dz.CT(connprops.qH("BulkAPIConcurrencyMode")) && "serial".Equals(connprops.qH("BulkAPIConcurrencyMode").ToLower())) {
            concurrencyMode = "Serial";
         }

         crh.bu("ObjectName", h(crk, this.e, obj));
         crh.bu("Action", action);
         crh.bu("ConcurrencyMode", concurrencyMode);
         crh.bu("ContentType", contentType);
         crh.bu("ExternalIdColumn", extIdField);

         crf.Clear();

         g(new WRf(), crg, crh, handler);

         if (crf.L() == 0) {
            throw new DS("Unable to create a job for the batch!");
         }

         return ((fRi) crf.T(0)).D("id");
      }

      /// <summary>
      /// Blocks until one pending batch finishes, scanning the slots in order and waiting up to 10
      /// on each. The first finished batch has its id recorded at the same index in batchids, its
      /// slot set to null and its iterator closed. Callers keep num_plql equal to the number of
      /// non-null slots and call this only while it is above zero. Otherwise the loop would never
      /// find a batch and would spin forever.
      /// </summary>
      private void WaitForBatch(Xki<fYo> pending, Xki<string> batchids) {
         while (true) {
            for (int i = 0; i < pending.kd(); i ++) {
               fYo j = pending.Vj(i);

               if (j == null) {
                  continue;
               }

               if (j.eZ(10)) {
                  fYC props = j.dr();

                  batchids.W(i, props.eu("id"));
                  pending.W(i, null);
                  j.dG();
                  return;
               }
            }
         }
      }

      /// <summary>
      /// Records one batch in Info#TEMP. When LastResultInfo logging is on, it also adds a success
      /// row to azi with the batch's row count, batch id, job id and table. gS passes through
      /// unchanged and any other exception is wrapped in gS.
      /// </summary>
      private void LogBatch(string batchId, int rows, string jobid, string tn, vh tx, bool logLastInfo) {
         try {
            fYC props = crg.dV();
            props.bu("batchid", batchId);
            props.bu("jobid", jobid);
            props.bu("TableName", tn);
            tx.C("Info#TEMP", props);

            if (logLastInfo) {
               fLN row = new fLN();

               row.Add("true");
               row.Add(null);
               row.Add(null);
               row.Add(null);
               row.Add(rows.ToString());
               row.Add(batchId);
               row.Add(jobid);
               row.Add(tn);
               row.Add(null);

               tx.J(vh.azi, row);
            }
         } catch (gS) {
            throw;
         } catch (Exception ex) {
            throw new gS("Salesforce", Dz.GY(ex), ex);
         }
      }

      /// <summary>
      /// Used when waiting for results: for each batch it records the batch in Info#TEMP and
      /// fetches per-record results with WRt. It counts the records whose success equals "true"
      /// and, when logging is on, writes one azi row per record. It returns the success count,
      /// which the caller reports as the affected rows. It also overwrites jobid, batchid and
      /// contenttype in the shared crh.
      /// </summary>
      private int LogBatchResults(Xki<string> batchIds, string jobid, string content, string tn, vh tx, bool logLastInfo) {
         int i = 0;

         using (fjW<string> s = batchIds.Y()) {
            while (s.MoveNext()) {
               string b = s.get_Current();

               fYC props = crg.dV();
               props.bu("batchid", b);
               props.bu("jobid", jobid);
               props.bu("TableName", tn);

               tx.C("Info#TEMP", props);

               crh.bu("jobid", jobid);
               crh.bu("batchid", b);
               crh.bu("contenttype", content);

               fYC[] result = crg.MP(new WRt(), crh);

               foreach (fYC m in result) {
                  fLN row = new fLN();

                  // Only an explicit success value of "true" counts; a missing value counts as a
                  // failure.
                  bool success = Dz.ly(m.eu("success"), "true");

                  if (success) {
                     ++ i;
                  }

                  if (logLastInfo) {
                     row.Add(success ? "true" : "false");
                     row.Add(success ? "1" : "0");
                     row.Add(m.eu("errors_statuscode"));
                     row.Add(m.eu("errors_message"));
                     row.Add(success ? "1" : "0");
                     row.Add(b);
                     row.Add(jobid);
                     row.Add(tn);
                     row.Add(m.eu("id"));

                     tx.J(vh.azi, row);
                  }
               }
            }
         }

         return i;
      }

      /// <summary>
      /// Bulk API write path. Rows are serialized as XML or CSV into batches of maxBatchSize. The
      /// job is created lazily when the first batch is full or the input ends. At most maxThreads
      /// batches run at a time, and finished batches are logged in submission order. At the end,
      /// the method either logs every batch or polls until each batch reaches a final state and
      /// then counts the per-record successes. It returns false only when the statement type or
      /// target table is unknown.
      /// </summary>
      protected internal bool g(Nt handler) {
         bool allgood = false;
         string query = u.Q();
         string action = "";
         XSX statementtype = L();
         string TableName = this.C();

         if (!((statementtype == XSX.Unknown) || Dz.CT(TableName))) {
            if (statementtype == XSX.Insert) {
               action = "insert";

               // An INSERT that mentions [externalidcolumn] becomes an upsert action, although
               // statementtype stays Insert.
               if (query.ToLower().Contains("[externalidcolumn]")) {
                  action = "upsert";
               }
            } else if (statementtype == XSX.Update) {
               action = "update";
            } else if (statementtype == XSX.Delete) {
               action = "delete";
            } else if (statementtype == XSX.Upsert) {
               action = "upsert";
            }

            tL connprops = (tL) crg.ek("connection");
            vh tx = ((Yg) this.e).fq();

            bool logLastInfo;

            try {
               logLastInfo = tx.U("LastResultInfo");
            } catch (Exception ex) {
               throw new gS("Salesforce", Dz.GY(ex), ex);
            }

            // Bulk batches default to 10000 rows; the batchsize setting is used only when it is
            // between 1 and 9999.
            int maxBatchSize = 10000;

            if (!Dz.CT(connprops.qH("batchsize"))) {
               int tmpBatchSize = Dz.CY(connprops.qH("batchsize"));

               if (tmpBatchSize > 0 && tmpBatchSize < maxBatchSize) {
                  maxBatchSize = tmpBatchSize;
               }
            }

            allgood = true;

            string Obj = u.X().I();
            string ExtIdField = "";

            // An upsert starts with id as the external id field. For Upsert statements, the first
            // row's externalidcolumn value replaces it when the batch is built.
            if (action.Equals("upsert")) {
               ExtIdField = "id";
            }

            vB r = null;

            try {
               r = tx.s(new XRS(TableName));
            } catch (Exception ex) {
               throw new gS("", fBe.v(ex));
            }

            // Column layout shared by the CSV header and the row writers; columns with neither
            // metadata nor a relation are skipped everywhere.
            BatchColumns x = new BatchColumns(r, u, connprops);

            // Always put the column list on the first line for CSV content
            fjL stdin = new fjL();
            // Defaults to ZIP_XML. Only the four known values of BulkAPIContentType change it, in
            // any letter case; contentName keeps just the payload syntax, XML or CSV.
            string BulkAPIContentType = "ZIP_XML";
            string contentName = "XML";

            if (!(Dz.CT(connprops.qH("BulkAPIContentType")))) {
               if (connprops.qH("BulkAPIContentType").ToLower().Equals("xml")) {
                  BulkAPIContentType = "XML";
                  contentName = "XML";
               } else if (connprops.qH("BulkAPIContentType").ToLower().Equals("zip_xml")) {
                  BulkAPIContentType = "ZIP_XML";
                  contentName = "XML";
               } else if (connprops.qH("BulkAPIContentType").ToLower().Equals("csv")) {
                  BulkAPIContentType = "CSV";
                  contentName = "CSV";
               } else if (connprops.qH("BulkAPIContentType").ToLower().Equals("zip_csv")) {
                  BulkAPIContentType = "ZIP_CSV";
                  contentName = "CSV";
               }
            }

            // Chooses the finish mode: log batches as they complete, or poll until every batch
            // ends and then read per-record results.
            bool waitForResults = Dz.lh(connprops.qH("WaitForBulkResults"), false);

            fjL stdinTmp = new fjL();

            // The CSV header repeats the row writer's column filter, except that it does not skip
            // externalidcolumn or unset fields, and it keeps a copy in stdinTmp for later batches.
            if (contentName.Equals("CSV")) {
               for (int s = 0; s < x.azh.Length; s ++) {
                  XjU fld = x.x[s];

                  if ((fld == null) && (x.Relations[s] == null)) {
                     continue;
                  }

                  // Skips columns that say qD() without qg(), and non-createable columns on
                  // insert, matching the checks in the row loop.
                  if (fld != null && ((fld.qD() && !fld.qg()) || (statementtype == XSX.Insert && !Dz.lh(fld.ky("iscreateable"), true)))) {
                     continue;
                  }

                  if (s > 0 && stdinTmp.L() != 0) {
                     stdinTmp.dV(",");
                  }

                  stdinTmp.dV(A(crk, fld, x.Names[s]));
               }

               stdin.dV(stdinTmp);
               stdin.dV("\r\n");
            }

            crf.Clear();

            // Bulk state: pending holds the running iterators, plbi the finished batch ids in
            // matching slots (null until done), and vals the row count per slot. plbi_first is the
            // next slot to log and plbi_last the number of batches created.
            string stdin_dir = connprops.qH("temporarydirectory");
            string jobid = null;

            Xki<fYo> pending = new Xki<fYo>();
            Xki<string> plbi = new Xki<string>();
            Xki<int> vals = new Xki<int>();

            int row = 0;
            int plbi_last = 0;
            // Each batch gets a log id made of the _userconnection value plus :batch- and its
            // sequence number, for example ":batch-3" after the connection value for the third
            // batch.
            string parentLogIdPrefix = connprops.qH("_userconnection") + ":batch-";
            int plbi_first = 0;
            int num_plql = 0;
            // Parallel mode runs up to MaxThreads batches (default 5). Serial mode runs one batch
            // at a time and defers starting each batch to WaitForBatch.
            int maxThreads = Dz.z(connprops.qH("MaxThreads"), 5);

            bool startImmediately = true;
            if (!Dz.CT(connprops.qH("BulkAPIConcurrencyMode")) && "serial".Equals(connprops.qH("BulkAPIConcurrencyMode").ToLower())) {
               startImmediately = false;
               maxThreads = 1;
            }

            // Info#TEMP gets three columns: BatchId, JobId and TableName.
            XjU[] enqbColDefs = new XjU[3];

            enqbColDefs [0] = new XjU("BatchId", 16, 30);
            enqbColDefs [1] = new XjU("JobId", 16, 30);
            enqbColDefs [2] = new XjU("TableName", 16, 255);

            CreateTempTable("Info#TEMP", enqbColDefs, tx);

            // A source with no rows creates no job and no batch; it still logs nothing and sets
            // the affected rows to 0 when logging is off.
            if (r.HV() > 0) {
               int currbatchsize = 0;

               // Each XML batch opens with the declaration and the sObjects root; the root is
               // closed only when the batch is sent.
               if (contentName.Equals("XML")) {
                  stdin.dV("<?xml version=\"1.0\" encoding=\"UTF-8\"?><sObjects xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
               }

               bool wrote_field = false;
               // Length of the buffer right after the last batch header. A leftover batch is sent
               // at the end only when the buffer has grown past it. The value starts at -1, so the
               // first batch always counts as having content.
               int xmlStdinLastRowLen = - 1;

               while (r.HM()) {
                  currbatchsize ++;

                  if (contentName.Equals("XML")) {
                     stdin.dV("<sObject>");
                  }

                  for (int s = 0; s < x.azh.Length; s ++) {
                     // The externalidcolumn pseudo-column is never written as a field; the first
                     // row that reaches it replaces the default id field name.
                     if (statementtype == XSX.Upsert && !(x.Names[s] == null) && x.Names[s].ToLower().Equals("externalidcolumn")) {
                        if (ExtIdField.Equals("id")) {
                           ExtIdField = r.fG(r.fr("externalidcolumn"));
                        }

                        continue;
                     } else if ((x.x[s] == null) && (x.Relations[s] == null)) {
                        continue;
                     }

                     // Same filter as the CSV header, applied per row.
                     if (x.x[s] != null && ((x.x[s].qD() && !x.x[s].qg()) || (statementtype == XSX.Insert && !Dz.lh(x.x[s].ky("iscreateable"), true)))) {
                        continue;
                     }

                     string cl = null;

                     try {
                        cl = r.fG(x.q[s]);
                     } catch (Exception ex) {
                        throw new gS("BulkRowsManager", Dz.GY(ex), ex);
                     }

                     // Non-empty values are reformatted by type through K; empty values become
                     // null so that they are written as explicit nulls.
                     if (!Dz.CT(cl)) {
                        cl = K(x.x[s], cl);
                     } else {
                        cl = null;
                     }

                     // A null value is left out of the payload entirely, instead of being written
                     // as null, when its column has metadata, qh() is false and L() is 3.
                     bool skip_unset_field = (cl == null && x.x[s] != null && !x.x[s].qh() && x.x[s].L() == 3);

                     if (skip_unset_field) {
                        continue;
                     }

                     // XML writes null as xsi:nil, a relation as a nested sObject keyed by the
                     // related field, and plain columns as escaped elements named by their mapped
                     // names.
                     if (contentName.Equals("XML")) {
                        if (cl == null) {
                           stdin.dV("<").dV(x.Names[s]).dV(" xsi:nil=\"true\"/>");
                        } else if (!(Dz.CT(cl))) {
                           if (x.Relations[s] != null) {
                              stdin.dV("<").dV(x.Relations[s][0]).dV("><sObject><").dV(x.Relations[s][1]).dV(">").dV(Dz.XI(cl)).dV("</").dV(x.Relations[s][1]).dV("></sObject></").dV(x.Relations[s][0]).dV(">");
                           } else {
                              string sfld = x.Names[s];
                              stdin.dV("<").dV(sfld).dV(">").dV(Dz.XI(cl)).dV("</").dV(sfld).dV(">");
                           }
                        }
                     } else if (contentName.Equals("CSV")) {
                        if (s > 0 && wrote_field) {
                           stdin.dV(",");
                        }
                        // CSV writes null as #N/A; values pass through ki.U before they are added
                        // to the line.
                        if (cl == null) {
                           stdin.dV("#N/A");
                        } else if (!(Dz.CT(cl))) {
                           stdin.dV(ki.U(cl));
                        }

                        wrote_field = true;
                     }
                  }

                  if (contentName.Equals("XML")) {
                     stdin.dV("</sObject>");
                  } else {
                     stdin.dV("\r\n");
                  }

                  // A full batch: the XML root is closed, the job is created if it does not exist
                  // yet, and a slot is freed when maxThreads batches are already running.
                  if (currbatchsize == maxBatchSize) {
                     if (contentName.Equals("XML")) {
                        stdin.dV("</sObjects>");
                     }

                     if (jobid == null) {
                        jobid = CreateJob(connprops, handler, Obj, action, BulkAPIContentType, ExtIdField);
                     }

                     // Frees one slot before another batch is created. For example, with 5 threads
                     // the sixth batch waits here for one of the first five.
                     if (num_plql == maxThreads) {
                        WaitForBatch(pending, plbi);

                        // get the outstanding job info and log it
                        num_plql --;

                        // Logs finished batches strictly in submission order; it stops at the
                        // first slot whose batch is still running, even if later batches are done.
                        while (waitForResults == false && plbi_first < plbi_last && plbi.Vj(plbi_first) != null) {
                           LogBatch(plbi.Vj(plbi_first), vals.Vj(plbi_first), jobid, Obj, tx, logLastInfo);
                           plbi.W(plbi_first, null);
                           plbi_first ++;
                        }
                     }

                     // The count is advanced before the batch is created, so the first batch gets
                     // log id suffix 1.
                     plbi_last ++;

                     fYo job = CreateBatch(jobid, stdin.ToString(), BulkAPIContentType, stdin_dir, maxBatchSize, parentLogIdPrefix + plbi_last, startImmediately);

                     pending.Add(job);
                     plbi.Add(null);
                     vals.Add(currbatchsize);
                     row += currbatchsize;

                     num_plql ++;

                     // The buffer is cleared and restarted with the XML header or the saved CSV
                     // header line, and its length is recorded as the empty-batch mark.
                     stdin.K(0);

                     if (contentName.Equals("XML")) {
                        stdin.dV("<?xml version=\"1.0\" encoding=\"UTF-8\"?><sObjects xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
                        xmlStdinLastRowLen = stdin.L();
                     } else if (contentName.Equals("CSV")) {
                        stdin.dV(stdinTmp).dV("\n");
                        xmlStdinLastRowLen = stdin.L();
                     }

                     currbatchsize = 0;
                  }
               }

               // Sends the last partial batch. With 25000 rows and a batch size of 10000, batches
               // of 10000, 10000 and 5000 are sent. With exactly 20000 rows, the buffer holds only
               // the header here and no empty batch is sent.
               if (contentName.Equals("XML") && stdin.L() > xmlStdinLastRowLen) {
                  stdin.dV("</sObjects>");

                  if (jobid == null) {
                     jobid = CreateJob(connprops, handler, Obj, action, BulkAPIContentType, ExtIdField);
                  }

                  if (num_plql == maxThreads) {
                     WaitForBatch(pending, plbi);

                     // get the outstanding job info and log it
                     num_plql --;

                     while (waitForResults == false && plbi_first < plbi_last && plbi.Vj(plbi_first) != null) {
                        LogBatch(plbi.Vj(plbi_first), vals.Vj(plbi_first), jobid, Obj, tx, logLastInfo);
                        plbi.W(plbi_first, null);
                        plbi_first ++;
                     }
                  }

                  plbi_last ++;
                  fYo job = CreateBatch(jobid, stdin.ToString(), BulkAPIContentType, stdin_dir, maxBatchSize, parentLogIdPrefix + plbi_last, startImmediately);

                  pending.Add(job);
                  plbi.Add(null);
                  vals.Add(currbatchsize);
                  row += currbatchsize;

                  num_plql ++;
               } else if (contentName.Equals("CSV") && stdin.L() > xmlStdinLastRowLen) {
                  if (jobid == null) {
                     jobid = CreateJob(connprops, handler, Obj, action, BulkAPIContentType, ExtIdField);
                  }

                  if (num_plql == maxThreads) {
                     WaitForBatch(pending, plbi);

                     // get the outstanding job info and log it
                     num_plql --;

                     while (waitForResults == false && plbi_first < plbi_last && plbi.Vj(plbi_first) != null) {
                        LogBatch(plbi.Vj(plbi_first), vals.Vj(plbi_first), jobid, Obj, tx, logLastInfo);
                        plbi.W(plbi_first, null);
                        plbi_first ++;
                     }
                  }

                  plbi_last ++;
                  fYo job = CreateBatch(jobid, stdin.ToString(), BulkAPIContentType, stdin_dir, maxBatchSize, parentLogIdPrefix + plbi_last, startImmediately);

                  pending.Add(job);
                  plbi.Add(null);
                  vals.Add(currbatchsize);
                  row += currbatchsize;

                  num_plql ++;
               }
            }

            // Waits for every batch still running, so every used slot in plbi holds a batch id
            // before the logging or polling below.
            while (num_plql > 0) {
               this.WaitForBatch(pending, plbi);
               num_plql --;
            }

            // Without waiting for results, row holds the submitted row count and every remaining
            // batch is logged in order.
            if (waitForResults == false) {
               try {
                  while (plbi_first < plbi.kd()) {
                     LogBatch(plbi.Vj(plbi_first), vals.Vj(plbi_first), jobid, Obj, tx, logLastInfo);
                     plbi.W(plbi_first, null);
                     plbi_first ++;
                  }
               } catch (Exception ex) {
                  throw new gS("Salesforce", Dz.GY(ex), ex);
               }

               crf.Clear();

               // The affected rows are reported through the context only when LastResultInfo
               // logging is off.
               if (!logLastInfo) {
                  crg.Mr("@affectedrows", row.ToString());
                  crg.dk();
               }
            } else {
               // wait for the bulk operation to be completed.
               int pollItv = Dz.z(connprops.qH("BulkPollingInterval"), 500);

               // Keeps the set of batch ids that have not yet reached a final state; each poll
               // removes the ones that have.
               ffW<string, string> cnIds = new ffW<string, string>();

               using (fjW<string> s = plbi.Y()) {
                  while (s.MoveNext()) {
                     string batchId = s.get_Current();

                     cnIds.K(batchId, batchId);
                  }
               }

               crh.bu("jobid", jobid);

               // Each round sleeps pollItv (default 500) through z, then lists the job's batches
               // with WRe. A batch counts as finished when its state is Completed, Failed or Not
               // Processed. Batches of other jobs or ids not in the set are ignored, and the loop
               // never ends if a batch never reaches a final state.
               while (cnIds.Q() > 0) {
                  this.z(pollItv);

                  fYC[] results = crg.MP(new WRe(), crh);

                  foreach (fYC batch in results) {
                     string batchId = batch.eu("id");

                     if (!cnIds.ContainsKey(batchId)) {
                        continue;
                     }

                     string state = batch.eu("state");
                     bool done = state.Equals("Completed") || state.Equals("Failed") || state.Equals("Not Processed");

                     if (done) {
                        cnIds.R(batchId);
                     }
                  }
               }

               // Here row is replaced by the number of records that succeeded, not the number
               // submitted.
               try {
                  row = LogBatchResults(plbi, jobid, contentName, Obj, tx, logLastInfo);
               } catch (Exception ex) {
                  throw new gS("Salesforce", Dz.GY(ex), ex);
               }

               crf.Clear();

               if (!logLastInfo) {
                  crg.Mr("@affectedrows", row.ToString());
                  crg.dk();
               }
            }
         }

         return allgood;
      }

      /// <summary>
      /// Prepares a temp table by calling tx.A and then tx.n with the column definitions; each
      /// failure is wrapped in gS.
      /// </summary>
      private static void CreateTempTable(string tn, XjU[] d, vh tx) {
         try {
            tx.A(tn);
         } catch (Exception e1) {
            throw new gS("", fBe.v(e1));
         }

         try {
            tx.n(tn, d);
         } catch (Exception e1) {
            throw new gS("", fBe.v(e1));
         }
      }

      /// <summary>
      /// Tests whether a name is a relationship path: it needs a "__r." not at the start, whose dot
      /// is the first dot in the name, with text after it, compared in lowercase. For example,
      /// account__r.name gives true, while a.b__r.c, __r.x and acct__r. give false.
      /// </summary>
      public static bool X(string name) {
         bool result = false;

         if (!(name == null)) {
            name = name.ToLower();

            result = name.IndexOf("__r.") > 0 && (name.IndexOf("__r.") + 3 == name.IndexOf(".")) && (name.Length > (name.IndexOf(".") + 1));
         }

         return result;
      }

      /// <summary>
      /// Checks insert, delete, update and upsert clauses in that order and takes the first whose
      /// target is present; C must keep the same order so that the type and the table name match.
      /// </summary>
      protected internal XSX L() {
         XSX type = XSX.Unknown;

         if (u.B() != null && u.B().v() != null) {
            type = XSX.Insert;
         } else if (u.m() != null && u.m().m() != null) {
            type = XSX.Delete;
         } else if (u.n() != null && u.n().n() != null) {
            type = XSX.Update;
         } else if (u.o() != null && u.o().v() != null) {
            type = XSX.Upsert;
         }

         return type;
      }

      /// <summary>
      /// Returns the target table of the same clause that L selects, or null when none is present.
      /// </summary>
      protected internal string C() {
         string r = null;

         if (u.B() != null && u.B().v() != null) {
            r = u.B().v().I();
         } else if (u.m() != null && u.m().m() != null) {
            r = u.m().m().I();
         } else if (u.n() != null && u.n().n() != null) {
            r = u.n().n().I();
         } else if (u.o() != null && u.o().v() != null) {
            r = u.o().v().I();
         }

         return r;
      }

      protected internal XjU[] n(string tableName) {
         XjU[] t = vR.D(this.e, tableName);

         return t;
      }

      protected internal string I() {
         string typ = this.e.qH("connectionobject");
         return typ;
      }

      /// <summary>
      /// Reformats a value by its column's type code: 5 uses the yyyy-MM-dd pattern, 6 and 17 use
      /// an empty pattern, and any other code or missing metadata returns the value unchanged.
      /// </summary>
      protected internal static string K(XjU fld, string d) {
         if (fld != null) {
            int type = fld.L();

            if (type == 6) {
               gv w = gv.F(d, false, true);

               d = w.Nr("");
            } else if (type == 5) {
               gv w = gv.F(d, false, true);

               d = w.Nr("yyyy-MM-dd");
            } else if (type == 17) {
               gv w = gv.F(d, false, true);

               d = w.Nr("");
            }
         }

         return d;
      }

      /// <summary>
      /// True only when the select part exists and its Se list has at least one entry.
      /// </summary>
      protected internal bool W() {
         bool hassample;

         if (u.s() != null && u.s().Se() != null && u.s().Se().U() > 0) {
            hassample = true;
         } else {
            hassample = false;
         }

         return hassample;
      }

      /// <summary>
      /// Returns the row limit as text only for an XRD statement with a limit of at least 0;
      /// otherwise it returns an empty string.
      /// </summary>
      protected internal string F() {
         string limit = "";

         if (u.X() is XRW) {
            if (u.X() is XRD && ((XRW)(u.X())).X() >= 0) {
               limit = ((XRW)(u.X())).X().ToString();
            }
         }

         return limit;
      }

      /// <summary>
      /// Same rule as F, applied to the skip count Q().
      /// </summary>
      protected internal string A() {
         string skip = "";
         XUv psr = u.X();

         if (psr is XRW) {
            if (psr is XRD && ((XRW)(psr)).Q() >= 0) {
               skip = ((XRW)(psr)).Q().ToString();
            }
         }

         return skip;
      }

      /// <summary>
      /// Looks up a metadata key, trying "OTHER:" plus the key when the plain key is absent.
      /// </summary>
      public static string J(XjU fld, string key) {
         string alt = fld.ky(key);

         if (alt == null) {
            alt = fld.ky("OTHER:" + key);
         }

         return alt;
      }

      /// <summary>
      /// Rewrites the query through vY.g with a vt built from the connection; any exception falls
      /// back to the original query.
      /// </summary>
      private Xtz RewriteQuery(Xtz cmd) {
         Xtz cmd2;

         try {
            cmd2 = vY.g(cmd, new vt().h((Yg) this.e, cmd));
         } catch (Exception) {
            cmd2 = cmd;
         }

         return cmd2;
      }

      /// <summary>
      /// Busy-waits until fLj.p() exceeds its start value plus delta, calling Dz.T(this, 50, true)
      /// on each pass; delta uses the same unit as fLj.p().
      /// </summary>
      public void z(int delta) {
         long endtime = fLj.p() + delta;

         while (fLj.p() < endtime) {
            Dz.T(this, 50, true);
         }
      }

      /// <summary>
      /// With the flag set, returns the table's "internal" metadata value when one exists; a
      /// disabled flag, missing metadata or a missing key return the name as given.
      /// </summary>
      public static string h(bool i, tL c, string a) {
         if (i) {
            XeS b = vR.T(c, null, null, a, true, false);

            if (b != null && b.ky("internal") != null) {
               return b.ky("internal");
            }
         }

         return a;
      }

      /// <summary>
      /// Column version of h: looks up column n in table a and returns its "internal" value, or n
      /// when the flag is off, the column is unknown or the key is absent.
      /// </summary>
      public static string h(bool i, tL c, string a, string n) {
         if (i) {
            jz cols = vR.B(c, null, null, a);
            int fI = cols.U(n, null);

            if (fI > - 1) {
               XjU b = cols.v(n);

               if (b.ky("internal") != null) {
                  return b.ky("internal");
               }
            }
         }

         return n;
      }

      /// <summary>
      /// Same lookup as h, against column definitions already loaded; a null b returns the name.
      /// </summary>
      public static string J(bool i, jz b, string a) {
         if (i && b != null) {
            int fI = b.U(a, null);

            if (fI > - 1) {
               XjU c = b.L(fI);

               if (c.ky("internal") != null) {
                  return c.ky("internal");
               }
            }
         }

         return a;
      }

      /// <summary>
      /// With metadata, returns the internal name when the flag is set and the key exists, and
      /// otherwise W(); without metadata, returns the raw column name.
      /// </summary>
      public static string A(bool i, XjU blE, string colname) {
         string s;

         if (blE != null) {
            if (i && blE.ky("internal") != null) {
               s = blE.ky("internal");
            } else {
               s = blE.W();
            }
         } else {
            s = colname;
         }

         return s;
      }

      /// <summary>
      /// Case-sensitive suffix check, so Foo__C gives false.
      /// </summary>
      public static bool eL(string s) {
         string[] suffix = {
            "__c", "__s", "__r"
         };

         if (!(s == null)) {
            foreach (string currs in suffix) {
               if (s.EndsWith(currs)) {
                  return true;
               }
            }
         }

         return false;
      }

      public static string Y(Xki<string> names, string n) {
         string s = E(names, n, n);

         return s;
      }

      /// <summary>
      /// Returns a name not present in names, which must hold lowercase entries. A taken n is first
      /// replaced by def, and numbers are then appended to the original n, not to def. For example,
      /// names {name, name1} and n Name give Name2.
      /// </summary>
      public static string E(Xki<string> names, string n, string def) {
         int ctr = 1;
         string defwoNo = n;

         if (names.Contains(n.ToLower())) {
            n = def;
         }

         while (names.Contains(n.ToLower())) {
            n = defwoNo + ctr ++;
         }

         return n;
      }

      /// <summary>
      /// Maps each lowercased column of the statement to a value. Sb() gives an empty string, and a
      /// literal gives its text (empty when missing). A non-literal expression or no expression at
      /// all gives null, so a caller can tell an empty value from an unset one.
      /// </summary>
      protected internal ffW<string, string> ev(XUv obj) {
         ffW<string, string> colval = new ffW<string, string>();

         using (XUi<XAX> l = obj.kt().s()) {
            while (l.MoveNext()) {
               XAX col = l.get_Current();
               string colname = col.v().ToLower();

               if (col.Sb()) {
                  colval.K(colname, "");
               } else if (col.SH() != null) {
                  if (col.SH().Sa()) {
                     colval.K(colname, col.SH().Sq().v(""));
                  } else {
                     colval.K(colname, null);
                  }
               } else {
                  colval.K(colname, null);
               }
            }
         }

         return colval;
      }

      /// <summary>
      /// Collects foreign-key values from relation filters on the id column. Only AND branches are
      /// followed, so anything under an OR is ignored. IN adds every listed value, and = splits the
      /// value on commas. Other operators, and relations whose column is not id, add nothing.
      /// </summary>
      protected internal void p(Xki<string> names, string tn, XAq q) {
         if (q is XAU) {
            XAU q2t = (XAU) q;

            XtA relop = q2t.K();

            if (relop == XtA.And) {
               this.p(names, tn, q2t.v());
               this.p(names, tn, q2t.J());
            }
         } else if (q is XAt) {
            XAt q1t = (XAt) q;
            XDe op = q1t.m();

            if (op == XDe.In || op == XDe.Equal) {
               CR col = new CR();
               CR fk = new CR();
               bool isRel = vR.g(q1t, (Ct) col, (Ct) fk, vR.U(crg, tn), op, "");

               if (isRel && Dz.ly(col.Mx().W(), "id")) {
                  if (op == XDe.In) {
                     names.m((ICollection<string>) fk.My());
                  } else {
                     string[] o = Dz.hl(fk.MS(), ",");

                     if (names != null && o.Length > 0) {
                        Dz.hC(names, o);
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Column layout for the write paths: for each source column, Names holds the name to send
      /// and Relations holds a two-part relationship path, or null.
      /// </summary>
      private sealed class BatchColumns : vo {
         public string[] Names;
         public string[][] Relations;

         public BatchColumns(vB rows, Xtz query, tL props) : base(rows, query, props, true) {
         }

         /// <summary>
         /// Sizes both arrays to the number of columns before fi runs for each index.
         /// </summary>
         public override void HH() {
            Names = new string[x.Length];
            Relations = new string[x.Length][];
         }

         /// <summary>
         /// A column with metadata uses its internal name when present, otherwise its own name. A
         /// relationship path such as Account__r.Name is split around its first dot into Account__r
         /// and Name. Any other column gets neither a name nor a relation, so the writers skip it.
         /// </summary>
         public override void fi(int index) {
            string name = azh[index];

            if (x[index] != null) {
               Relations[index] = null;
               Names[index] = x[index].ky("internal") != null ? x[index].ky("internal") : name;
            } else if (WAg.X(name)) {
               Relations[index] = new string[2];
               Relations[index][0] = fjR.g(name, 0, name.IndexOf('.'));
               Relations[index][1] = fjR.X(name, Relations[index][0].Length + 1);
               Names[index] = name;
            } else {
               Relations[index] = null;
            }
         }
      }
   }
}
