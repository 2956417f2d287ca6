/*
 * Turns the rows returned by a SQL query into batched HTTP requests. F picks the statement object
 * and batch size, and must run before L, because every later step reads dtm and dtq. L then
 * inspects the first row to settle the key columns in q and walks the rows in ExecuteBatches. For
 * each row, S adds one request to the current batch, using headers from X and a body from aE and
 * b. SendBatch hands each full batch to context.gI and passes the results to Sv. Subclasses plug
 * in through yv, lK, S, aE, Sv and lx.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.Net;
using System.Web;
using System.Text.RegularExpressions;

namespace belmelia {
  internal class QFz : QFF, Yl {
    protected internal vJd<string, QzU> U = new vJd<string, QzU>();
    protected internal vQl dtq;
    protected internal HYx dtm;
    protected internal bool H = false;
    /// <summary>
    /// Gates the request body, Content-Type and accept headers; F clears it for vUl.@as, so those
    /// statements send bodiless requests.
    /// </summary>
    protected internal bool N = true;
    /// <summary>
    /// Rows per batch, read from "batchsize"; 0 means no limit, so everything goes out in one batch
    /// when the reader runs out.
    /// </summary>
    protected internal int dtn = 0;
    /// <summary>
    /// Key-to-column map that q may replace with the key columns reported by the first row.
    /// </summary>
    protected internal vJd<string, string> dto = new vJd<string, string>();
    protected internal Qpd dtp = new Qpd();
    private bool useTestFile;
    /// <summary>
    /// Column ordinal of "etag", or -1 when none was found; it is looked up on each batch's first
    /// request and kept in the field between batches.
    /// </summary>
    private int etagIndex = -1;
    private string batchTableHref;
    /// <summary>
    /// D runs before the yv hook, which is empty here and overridden by subclasses.
    /// </summary>
    public void Wf(QQU context) {
      D(context);
      yv(context);
    }
    public virtual void yv(QQU context) {
    }
    protected internal virtual void F(QQU context, vUl statementType) {
      dsn = context;
      //prepare the query for batch
      Hzr batchCUD = (Hzr)context.Ox("query");
      // Each supported statement type selects the matching statement from the batch query; any
      // other type throws OW.
      if(statementType == vUl.ac) {
        dtm = (HYx)batchCUD.ac();
      } else if(statementType == vUl.ae) {
        dtm = (HYx)batchCUD.ae();
      } else if(statementType == vUl.@as) {
        dtm = (HYx)batchCUD.@as();
        N = false;
      } else if(statementType == vUl.ao) {
        dtm = (HYx)batchCUD.ao();
      } else {
        throw new OW("ODataCUDOperation", "Statement type not supported.");
      }
      //extract the number of batches to be inserted
      dtn = dsu.Tf("batchsize", 0);
      //extract the properties

      dtq = QFF.v(dsu, context, base.N, dtm.PN().s(), dtm.PN().j(), dtm.Y(), true);

    }
    protected internal virtual void L(QQU context) {
      // useTestFile and batchTableHref must be set before ExecuteBatches, because NewBatch copies
      // them into every batch.
      this.useTestFile = !rH.Le(this.dsu.aI("HTTPTestFile"));
      this.batchTableHref = rH.Do(base.N.BI("batch_tablehref"), this.dtq.dE("other:TableHref"));
      string entitySet = this.dtq.Y();
      FS connection = this.dsu.aH();
      // This reader is kept for ExecuteBatches; q opens its own reader, so inspecting the first
      // row there consumes nothing from this one.
      FN reader = this.OpenReader(connection);
      FW columnMap = this.CreateColumnMap(reader);
      q(entitySet, context, this.U, this.dto, this.dtp, connection);
      this.ExecuteBatches(connection, reader, columnMap);
    }
    private FN OpenReader(FS connection) {
      try {
        string sql = ez.XN(this.dtm);
        return connection.L(HzG.M(sql).q());
      } catch(Exception ex) {
        throw new Bd(QBQ.k(ex));
      }
    }
    private FW CreateColumnMap(FN reader) {
      FW columnMap;
      try {
        if(this.dtm is HGU) {
          columnMap = new FW(reader, ((HGU)this.dtm).q().Pg(), ((HGU)this.dtm).q().Pg(), this.dtm.PN(), (SA)this.dsu);
        } else if(this.dtm is HGT) {
          columnMap = new FW(reader, ((HGT)this.dtm).e().Pg(), this.dtm.Pg(), this.dtm.PN(), (SA)this.dsu);
        } else {
          columnMap = new FW(reader, ((vUQ)this.dtm).X().Pg(), this.dtm.Pg(), this.dtm.PN(), (SA)this.dsu);
        }
      } catch(Exception ex) {
        throw new Bd(QBQ.k(ex));
      }
      return columnMap;
    }
    protected internal virtual void q(string entitySet, QQU context, vJd<string, QzU> columns, vJd<string, string> keys, Qpd parameters, FS connection) {
      base.r(entitySet, context, columns, keys, parameters);
      FN reader = this.OpenReader(connection);
      FW columnMap = this.CreateColumnMap(reader);
      // If the query returns no rows, keys stay as they are.
      bool hasRow = reader.Uz();
      if(!hasRow) {
        return;
      }
      bool missingKey = false;
      QOJ keyNames = rH.DH<string, string>(keys);
      while(keyNames.yf()) {
        string keyName = (string)keyNames.yC();
        int ordinal = reader.Uy(keyName);
        // A key counts as missing when its column is absent (Uy below 0) or when the rH.Le test
        // holds for its value; one missing key is enough to rebuild the map.
        bool hasValue = ordinal >= 0 && !rH.Le(reader.UK(ordinal));
        if(!hasValue) {
          missingKey = true;
        }
      }
      // All keys present: the map is kept and the reader is closed through WT.
      if(!missingKey) {
        reader.WT();
        return;
      }
      QdM row = QFF.V(context, reader, columnMap);
      string[] rowKeys = row.mP();
      // The keys are rebuilt from the names the row reports, each mapped from column.w to
      // column.J; names without an entry in columns are skipped, and an empty name list leaves the
      // old keys untouched.
      if(rowKeys.Length > 0) {
        keys.Clear();
        string[] names = rowKeys;
        for(int index = 0; index < names.Length; index++) {
          string name = names[index];
          QzU column = columns.b(name);
          if(column == null) {
            continue;
          }
          keys.k(column.w, column.J);
        }
      }
      reader.WT();
    }
    private void ExecuteBatches(FS connection, FN reader, FW columnMap) {
      bool continueBatch = true;
      vQl properties = QFF.v(this.dsu, this.dsn, base.N, this.dtm.PN().s(), this.dtm.PN().j(), this.dtm.Y(), true);
      string contentType = this.o(properties);
      QYG batchset = this.NewBatch();
      int index = 0;
      // Batching trace with batchsize 2 and Uz returning true five times: the first two rows are
      // sent, then the next two, then the last one alone, so the batches hold 2, 2 and 1 requests.
      while(reader.Uz()) {
        while(continueBatch) {
          this.S(index, contentType, batchset, reader, columnMap, "");
          index++;
          continueBatch = index < this.dtn || this.dtn == 0;
          // The end-of-rows check comes before the full-batch check, so a batch that fills on the
          // last row is sent once, with no empty batch after it.
          if(!reader.Uz()) {
            this.SendBatch(this.dsn, connection, batchset);
            batchset = null;
            break;
          }
          if(!continueBatch) {
            this.SendBatch(this.dsn, connection, batchset);
            batchset = this.NewBatch();
            continueBatch = true;
            index = 0;
          }
        }
      }
      // After sending, any value read from a mapped column that contains "#temp" is passed to
      // HAI.X, and failures are wrapped in Bd.
      for(int column = 0; column < columnMap.y.Length; column++) {
        string tableName = reader.UK(columnMap.n[column]);
        // IndexOf > 0 requires "#temp" after the first character, so a value that starts with
        // "#temp" is skipped.
        if(tableName != null && tableName.ToLower().IndexOf("#temp") > 0) {
          try {
            HAI.X(this.dsu.aH(), tableName);
          } catch(Exception ex) {
            throw new Bd(ex);
          }
        }
      }
    }
    protected internal virtual string lK() {
      return "";
    }
    protected internal virtual void Sv(FS connection, QdM[] results) {
      X(this.dsn, connection, this.dto, results, this.dsq, null);
    }
    protected internal virtual void S(int index, string contentType, QYG batchset, FN reader, FW columnMap, string url) {
      string keyPath = this.HD(reader), body = "";
      if(this.N) {
        body = this.aE(contentType, reader, columnMap);
      }
      HBv<HttpHeader> headers = X(index, contentType, batchset.b() + keyPath);
      if(this.dss) {
        // The etag column is looked up only on a batch's first request; later rows reuse the
        // stored ordinal.
        if(index == 0) {
          if(reader.Uy("etag") > -1) {
            this.etagIndex = reader.Uy("etag");
          }
        }
        string etag = "";
        if(this.etagIndex > -1) {
          etag = reader.UK(this.etagIndex);
        }
        etag = HL(etag);
        // When the etag is empty, "*" is sent instead, which matches any current version.
        headers.Add(new HttpHeader("If-Match", !rH.Le(etag) ? etag : "*"));
      }
      batchset.q(index, body, url, headers);
    }
    protected internal virtual HBv<HttpHeader> X(int index, string contentType, string host) {
      HBv<HttpHeader> headers = new HBv<HttpHeader>();
      headers.Add(new HttpHeader("Host", host));
      headers.Add(new HttpHeader("Accept-Encoding", "gzip, deflate"));
      if(this.N) {
        headers.Add(new HttpHeader("Content-Type", contentType));
      }
      // Built from index + 1, so Content-ID values count from 1 within each batch.
      headers.Add(new HttpHeader("Content-ID", rH.px(index + 1)));
      if(this.T) {
        headers.Add(new HttpHeader("Cookie", this.dsu.aI("_sapcookie")));
        headers.Add(new HttpHeader("X-CSRF-Token", this.dsu.aI("")));
      }
      if(this.N) {
        // Only the exact "application/atom+xml" content type gets the XML accept list; every other
        // type asks for JSON.
        if(contentType.Equals("application/atom+xml")) {
          headers.Add(new HttpHeader("accept", "application/atom+xml,application/atomsvc+xml,application/xml"));
        } else {
          headers.Add(new HttpHeader("accept", "application/json"));
        }
      }
      return headers;
    }
    protected internal virtual string aE(string contentType, FN reader, FW columnMap) {
      string body = this.b(contentType, reader, columnMap, false);
      return body;
    }
    protected internal virtual string b(string contentType, FN reader, FW columnMap, bool isCreate) {
      string operation = "";
      // The operation comes from the statement type: vUQ gives "update", HGT gives "insert", and
      // any other type gives an empty string.
      if(this.dtm is vUQ) {
        operation = "update";
      } else if(this.dtm is HGT) {
        operation = "insert";
      }
      string body = this.L(reader, contentType, this.e(), this.dtp, this.U, this.dto, columnMap, "", "", operation, isCreate);
      // XML bodies get a declaration prefixed; an empty body is left as it is.
      if(!rH.Le(body) && contentType.Contains("xml")) {
        body = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + body;
      }
      string result = body;
      return result;
    }
    private void SendBatch(QQU context, FS connection, QYG batchset) {
      base.N.gx("batchid", batchset.i());
      base.N.gx("postdata", batchset.ToString());
      // When dtc is false, "true" is always sent; otherwise the configured ContinueOnError value
      // is used.
      base.N.gx("continueonerror", this.dtc ? this.dsu.aI("ContinueOnError") : "true");
      this.G(base.N);
      base.N.gx("parentType", "Singleton");
      // lx runs after all batch parameters are set and before gI executes the batch, so an
      // override can add to or change them.
      this.lx();
      QdM[] results = context.gI(new QpJ(), base.N);
      this.Sv(connection, results);
    }
    private QYG NewBatch() {
      QYG batch = new QYG(this.useTestFile);
      batch.D(this.batchTableHref);
      // lK supplies the method for the batch, which subclasses override (POST or DELETE by
      // default).
      batch.L(this.lK());
      batch.q(this.dtc);
      QYG result = batch;
      return result;
    }
    protected internal virtual void lx() {
    }
    public string WI() {
      string result = null;
      return result;
    }
  }
}
