/*
 * Reads, writes and inspects delimited files and XML through operations that each implement
 * RSBOperation and are driven by Exec with an RSBContext. VMB streams rows from the
 * MELMETRO.CSVV3OPS.CSVREAD operation, either through a callback or through an iterator kept in a
 * state store between calls. VMN lists tables or columns, VMr keeps per-connection transaction
 * state under "CurrentBatchFile", VMk probes a connection, and VMP sets up stream URIs for update
 * and delete. VMT loads content from a uri or text input and feeds it to its handler J, using VMf
 * for encoding detection, VMI for headers and VMY to cut raw reads short. VMC, VMX and VMh close,
 * query and search XML documents by handle.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net;
using MelmeTro;

#pragma warning disable 1591

namespace dwo240f {
  class VMB :
  VMJ, 
  RSBOperation, 
  RSBCallback {
    /// <summary>
    /// The read is set up when no iterator is stored for this aggregate or when paging is on.
    /// Otherwise only the next batch from the stored iterator is pushed, so repeated Exec calls
    /// walk one iterator N items at a time.
    /// </summary>
    public void Exec(RSBContext context) {
      o(context);
      string aggregateKey = LA.LU(X.GetAttr("@AggregateKey"), "");
      bool enablePaging = LA.LS(X.GetAttr("EnablePaging"), false);
      gEL stateStore = (gEL)dtn.GetObject("StateStore");
      // The aggregate key is part of the store key, so each aggregate keeps its own iterator in
      // the shared store.
      string iteratorKey = "ITERATOR" + aggregateKey;
      gqk state = (gqk)stateStore.qY(iteratorKey);
      // Trace: no stored state gives true (set up). Stored state with paging off gives false
      // (continue the iterator). Stored state with paging on gives true, so the read is set up
      // again and called directly.
      bool condition = state == null ? true : enablePaging;
      if(!condition) {
        H(state.j, stateStore, iteratorKey);
        return;
      }
      // "TRUE" is sent only in iterator mode, which is the mode that pushes rows through H.
      X.SetAttr("pushrowsnext", enablePaging ? "FALSE" : "TRUE");
      gYX statement = dtp.b();
      string catalog = LA.LU(dtn.GetInput("CatalogName"), dto.WD());
      string schema = LA.LU(dtn.GetInput("SchemaName"), dto.WJ());
      string table = statement.uY();
      DDW[] columns = IO.t(dto, catalog, schema, table);
      // colname# and datatype# are set once per column, in the order the columns come back.
      foreach(DDW column in columns) {
        X.SetAttr("colname#", column.U());
        X.SetAttr("datatype#", gWf.EM(column.b()));
      }
      X.SetAttr("ColumnsFromRSD", LA.Gi(HasSchemaColumns(statement)));
      X.SetAttr("URI", LA.LU(dtn.GetInput("URI"), X.GetAttr("URI")));
      X.SetAttr("query:table", statement.uM().e());
      // A limit is set only when dtp, dtp.x() are non-null and dtp.x().uB() is null. It is x()
      // plus S() floored at zero, so x()=10 with S()=-1 gives 10, and with S()=5 gives 15.
      condition = dtp == null || dtp.x() == null || dtp.x().uB() != null;
      if(!condition) {
        int limit = dtp.x().x() + System.Math.Max(dtp.x().S(), 0);
        X.SetAttr("limit", LA.Gj(limit));
      }
      condition = !enablePaging;
      // In paging mode the read runs to completion here, and each item comes back through FireItem
      // because this object is passed as the callback.
      if(!condition) {
        dtn.Call("MELMETRO.CSVV3OPS.CSVREAD", X, this);
        return;
      }
      // The iterator is created with a queue of five batches, blocking on overflow and a timeout
      // input that falls back to 120. It is stored before the first batch so that later Exec calls
      // find it.
      gqk newState = new gqk();
      newState.j = dtn.Iterate("MELMETRO.CSVV3OPS.CSVREAD", X);
      newState.j.SetQueueSize(N * 5);
      newState.j.SetOverflowPolicy(OverflowPolicy.BLOCK);
      newState.j.SetTimeout(LA.LQ(dtn.GetInput("Timeout"), 120));
      stateStore.VT(iteratorKey, newState);
      H(newState.j, stateStore, iteratorKey);
    }
    /// <summary>
    /// Pushes at most N items. With N=3 the test count++ &lt; N passes for counts 0, 1 and 2, so
    /// three pushes happen unless HasNext ends the loop first.
    /// </summary>
    public void H(RSBIterator iterator, gEL stateStore, string key) {
      int count = 0;
      try {
        while(count++ < N && iterator.HasNext()) {
          iterator.Push(dtn);
        }
      } catch (RSBException) {
        stateStore.qX(key);
        throw;
      }
    }
    /// <summary>
    /// Each callback item leads to one push from dtn, and the item argument itself is not read.
    /// </summary>
    public void FireItem(RSBItem item) {
      dtn.PushItem();
    }
    /// <summary>
    /// True only when the reader returns at least one column for the statement's table. Any
    /// exception is reported as false.
    /// </summary>
    bool HasSchemaColumns(gYX statement) {
      gqr reader = new gqr(dto, null);
      try {
        DDW[] columns = reader.u(null, null, statement.uY(), null);
        return columns.Length > 0;
      } catch (Exception) {
        return false;
      }
    }
    public string Info() {
      string returnValue = null;
      return returnValue;
    }
  }
  class VMN :
  VMJ, 
  RSBOperation {
    public string Info() {
      string returnValue = "";
      return returnValue;
    }
    /// <summary>
    /// Lower-casing op lets values such as "Columns" or "TABLES" match the comparisons in b.
    /// </summary>
    public void Exec(RSBContext context) {
      string op = context.GetInput("op");
      LA.TF(op, "op input is required to execute SysSchema.");
      op = op.ToLower();
      b(context, op);
    }
    public void b(RSBContext context, string op) {
      U(context, op.Equals("columns"));
      VNE aggregate = VNE.i(context, X, dto.BL());
      string operation;
      if(op.Equals("columns")) {
        operation = "MELMETRO.CSVV3OPS.LISTCOLUMNS";
        X.SetAttr("PreferredDateFormats", GetPreferredDateFormats());
        X.SetAttr("PreferredTimeFormats", GetPreferredTimeFormats());
        // For aggregates the URI comes from the first entry of Q() when LA.Gh(aggregate.dwl)
        // holds, otherwise from aggregate.dwl. An empty Q() result raises a 500 error.
        if(aggregate.a) {
          if(LA.Gh(aggregate.dwl)) {
            string[] files = Q();
            if(files.Length == 0) {
              throw VNJ.b("500", "No file found in the specified aggregated folder.");
            }
            X.SetAttr("URI", files[0]);
          }
          else {
            X.SetAttr("URI", aggregate.dwl);
          }
          X.SetAttr("Tablename", "AggregatedFiles");
        }
      }
      else if(op.Equals("tables")) {
        operation = "MELMETRO.CSVV3OPS.LISTTABLES";
      }
      else {
        throw VNJ.b("", "Invalid value for input: 'op'.");
      }
      context.Call(operation, X);
    }
    /// <summary>
    /// Configured formats come first, then the defaults, with a ";" inserted only if the configured
    /// part does not already end with one. Configured "yyyy-MM-dd" and defaults "A;B" give
    /// "yyyy-MM-dd;A;B".
    /// </summary>
    string GetPreferredDateFormats() {
      string returnValue = "";
      string configured = dto.Wu("PreferredDateFormats");
      string defaults = LA.NZ(";", VLO.dsz.i( 93 ));
      if(!LA.Gh(configured)) {
        returnValue += configured;
      }
      if(!LA.Gh(defaults)) {
        if(returnValue.Length > 0 && !returnValue.EndsWith(";")) {
          returnValue += ";";
        }
        returnValue += defaults;
      }
      return returnValue;
    }
    /// <summary>
    /// Same joining rule as GetPreferredDateFormats, using the time-format setting and its own
    /// defaults.
    /// </summary>
    string GetPreferredTimeFormats() {
      string returnValue = "";
      string configured = dto.Wu("PreferredTimeFormats");
      string defaults = LA.NZ(";", VLO.dsz.i( 94 ));
      if(!LA.Gh(configured)) {
        returnValue += configured;
      }
      if(!LA.Gh(defaults)) {
        if(returnValue.Length > 0 && !returnValue.EndsWith(";")) {
          returnValue += ";";
        }
        returnValue += defaults;
      }
      return returnValue;
    }
  }
  class VMr :
  VMJ, 
  RSBOperation {
    /// <summary>
    /// Per-connection batch record stored under "CurrentBatchFile". ResetBatch starts it with Q=0,
    /// k="", M=-1, N set from AutoCommit and a new VEA in c.
    /// </summary>
    public sealed class tu {
      public Af m;
      public int Q;
      public string k;
      public long M;
      public string v;
      public string i;
      public bool N;
      public VEA c = null;
    }
    /// <summary>
    /// Returns null when the connection's store has no "CurrentBatchFile" entry, so callers must
    /// check before use.
    /// </summary>
    public static tu F(fk connection) {
      tu returnValue = null;
      gJE store = connection.BL();
      if (store.qY("CurrentBatchFile") != null) {
        returnValue = (tu)IO.aX(store, "CurrentBatchFile");
      }
      return returnValue;
    }
    public void Exec(RSBContext context) {
      o(context);
      VNO writer = new VNO(H, LA.LU(X.GetAttr("InsertMode"), "SingleFile"), dto);
      string verb = context.GetInput("Verb");
      bool autoCommit = LA.LS(context.GetInput("AutoCommit"), true);
      // GETAUTOCOMMIT reports "false" and pushes an item. It then reaches the else branch below,
      // where no other verb matches, so no further action is taken.
      if(LA.NL(verb, "GETAUTOCOMMIT")) {
        context.SetOutput("AutoCommit", "false");
        context.PushItem();
      }
      // BEGIN, or turning auto-commit off, replaces any existing batch with a fresh one.
      if(LA.NL(verb, "BEGIN") || (LA.NL(verb, "SETAUTOCOMMIT") && !autoCommit)) {
        ResetBatch(context, autoCommit);
      }
      else {
        tu batch = F(dto);
        // Both commit verbs increment Q, but only COMMIT runs the batch's VEA and resets. The
        // reset sits in finally, so it happens even if that run throws.
        if(LA.NL(verb, "COMMIT") || LA.NL(verb, "INTERNAL_COMMIT")) {
          if(batch != null) {
            batch.Q++;
            if(LA.NL(verb, "COMMIT")) {
              try {
                batch.c.a(context);
              } finally {
                ResetBatch(context, autoCommit);
              }
            }
          }
        }
        else if(LA.NL(verb, "ROLLBACK")) {
          // Rollback acts only on an existing batch for which LA.Gh(batch.k) is false. Whether it
          // succeeds or fails, the batch is reset afterwards.
          if(batch != null && !LA.Gh(batch.k)) {
            try {
              // In FilePerBatch mode the writer handles the batch through k. Other modes undo the
              // changes in RollbackBatch.
              if(LA.NL(batch.i, "FilePerBatch")) {
                writer.S(batch.k);
                writer.y();
              }
              else {
                RollbackBatch(context, batch);
              }
            } catch (Exception ex) {
              throw new RSBException("", "Couldn't rollback the transaction, error : " + LA.hx(ex));
            } finally {
              ResetBatch(context, autoCommit);
            }
          }
        }
      }
    }
    static void ResetBatch(RSBContext context, bool autoCommit) {
      var store = IO.Qz(context);
      var batch = new tu();
      batch.m = Af.gf();
      batch.Q = 0;
      batch.k = "";
      batch.c = new VEA();
      batch.M = -1;
      batch.N = autoCommit;
      IO.vG(store, "CurrentBatchFile", batch);
    }
    /// <summary>
    /// Runs the batch's VEA, then handles file v according to M. A positive M opens the file "rw"
    /// and passes M to i. Zero passes the path to LA.jx. The reset value -1 leaves the file
    /// untouched.
    /// </summary>
    void RollbackBatch(RSBContext context, tu batch) {
      batch.c.a(context);
      if(!LA.Gh(batch.v)) {
        if(batch.M > 0) {
          var file = new JqB(batch.v, "rw");
          file.i(batch.M);
          file.U();
        }
        else {
          if(batch.M == 0) {
            LA.jx(batch.v);
          }
        }
      }
    }
    public string Info() {
      string returnValue = null;
      return returnValue;
    }
  }
  class VMk :
  VMJ, 
  RSBOperation {
    /// <summary>
    /// Sets two connection settings for the table listing and clears them again in finally. It then
    /// tries tables in order until Du succeeds on the first one whose i() is false.
    /// </summary>
    public void Exec(RSBContext context) {
      try {
        o(context);
        string path = VVI.Q(dto, X);
        VVA.Lj(path);
        dto.Js("__TypeDetectionScheme", "None");
        dto.Js("__IncludeSubdirectories", "false");
        DJf[] tables = dto.DL(dto.WD(), dto.WJ(), null);
        if(tables.Length > 0) {
          Exception error = null;
          foreach(DJf table in tables) {
            try {
              if (!table.i()) {
                dto.Du(table.H(), table.b(), table.S());
                // A success clears any error from earlier tables, so only a run with no successful
                // table reports a failure, and that report is the first error seen.
                error = null;
                break;
              }
            }
            catch (Exception tableError) {
              if(error == null) {
                error = tableError;
              }
            }
          }
          if(error != null) {
            throw error;
          }
        }
      }
      catch (Exception ex) {
        // Every failure, including the rethrown table error, leaves this method wrapped in EM.
        throw new EM(ex);
      }
      finally {
        dto.Js("__TypeDetectionScheme", "");
        dto.Js("__IncludeSubdirectories", "");
        // Closing the connection is best effort, and errors from it are swallowed so that they
        // cannot replace the original outcome.
        try {
          ff connection = dto.Bx();
          if (connection != null) {
            connection.OI();
          }
        } catch (Exception) {}
      }
    }
    public string Info() {
      string returnValue = "";
      return returnValue;
    }
  }
  class VMP :
  VMJ, 
  RSBOperation {
    public void Exec(RSBContext context) {
      o(context);
      VNO writer = new VNO(H, LA.LU(X.GetAttr("InsertMode"), "SingleFile"), dto);
      string format = d();
      if(LA.NL(format, "FixedLength")) {
        throw new RSBException("", "Operations Update and Delete are not supported for FixedLength files.");
      }
      // When F() has no uB() and LA.Gh(filter) holds, the writer's y() runs and JYZ.Ls reports 1.
      // The method then returns without the stream rewrite below.
      if(dtp.F() != null) {
        string filter = IO.QP(dtp.b());
        if(dtp.F().uB() == null && LA.Gh(filter)) {
          writer.y();
          JYZ.Ls(dtn, 1);
          return;
        }
      }
      string uri = X.GetAttr("URI");
      string table = X.GetAttr("table");
      // A table ending in ".csv" (any case) is passed to LA.o. An IOException leaves the table
      // name unchanged.
      if(table != null && table.ToLower().EndsWith(".csv")) {
        try {
          table = LA.o(table);
        } catch (IOException) {}
      }
      string folder = null;
      if(table != null && !LA.jR(uri)) {
        folder = LA.jY(uri);
      }
      // Without a table the URI itself is the base path. With a table, the table is combined with
      // the folder from LA.jY, or with the URI when no folder was taken.
      string basePath = table == null ? uri : LA.LL(folder != null ? folder : uri, table);
      string extension = LA.a(basePath);
      // An empty extension defaults to ".csv". Otherwise the extension's length is cut from the
      // end of basePath so that "_target" can be inserted before it.
      if(LA.Gh(extension)) {
        extension = ".csv";
      }
      else {
        basePath = JqD.Q(basePath, 0, basePath.Length - extension.Length);
      }
      // An InputStreamURI that is already set is kept.
      if(LA.Gh(X.GetAttr("InputStreamURI"))) {
        X.SetAttr("InputStreamURI", basePath + extension);
      }
      // Output goes beside the input, so base "orders" with ".csv" gives "orders_target.csv".
      X.SetAttr("OutputStreamURI", basePath + "_target" + extension);
      X.SetAttr("GenerateKey", "true");
      X.SetAttr("Delimiter", d());
      var result = new VEA();
      context.Call(result, X);
      result.a(context);
    }
    public string Info() {
      string returnValue = null;
      return returnValue;
    }
  }
  class VMC :
  RSBOperation {
    public string Info() {
      string returnValue = "";
      return returnValue;
    }
    /// <summary>
    /// Releases the document handle through VuE.Q, the same call DOMSearch uses for handles it
    /// opens itself.
    /// </summary>
    public void Exec(RSBContext context) {
      string handle = context.GetInput("handle");
      if(LA.Gh(handle)) {
        throw new RSBException("Close", "Handle required by Close operation");
      }
      VuE.Q(handle);
    }
  }
  /// <summary>
  /// Loads content and feeds it to handler J. Errors from J are held in e and thrown only after the
  /// request is closed. aborted marks a stop requested through S, dtq controls whether text-type
  /// URIs go through a request, and dts selects a decoding applied to directly read text.
  /// </summary>
  class VMT {
    public static string Q = "pxml";
    public static string K = "/";
    internal VMI X;
    protected internal VgD k = null;
    internal Oq J;
    protected internal RSBException e = null;
    bool aborted = false;
    protected internal bool dtq = true;
    protected internal bool dtr = false;
    protected internal string dts = "NONE";
    protected internal void l(RSBContext context) {
      kE connection = (kE)context.GetObject("connection");
      string fileLocation = context.GetInput("filelocation");
      string uri = context.GetInput("uri");
      string text = context.GetInput("text");
      bool ignoreContentType = LA.LS(context.GetInput("ignorecontenttype"), false);
      bool rawData = !LA.LS(context.GetInput("parsedata"), true);
      // uri takes priority over text, and at least one of them is required.
      if(LA.Gh(uri) && LA.Gh(text)) {
        throw new EM("The uri or text attribute must be specified.");
      }
      bool failed = false;
      dtr = false;
      if(!LA.Gh(uri)) {
        try {
          VVg uriType = VVq.K(uri, connection);
          if(uriType == VVg.File) {
            throw new EM("Could not resolve URI " + uri + ", check that a file exists there");
          }
          if(uriType == VVg.Text) {
            uri = LA.LL(fileLocation, LA.G(uri));
            // Text read directly only skips leading bytes when a BOM was found, because bomLength
            // is forced to 0 otherwise. The content is decoded per dts ("NONE" leaves it as is)
            // and passed to w. The finally block below still runs after the return.
            if(!dtq) {
              byte[] data = LA.S(context, uri);
              bool[] hasBom = new bool[1];
              int[] bomLength = new int[1];
              string encoding = VMf.j(data, "utf-8", hasBom, bomLength);
              if(!hasBom[0]) {
                bomLength[0] = 0;
              }
              string content = LA.F(data, bomLength[0], data.Length - bomLength[0], encoding);
              if(dts.Equals("BASE64")) {
                content = LA.sp(content);
              }
              else if(dts.Equals("HTML")) {
                content = LA.sj(content);
              }
              else if(dts.Equals("XML")) {
                content = LA.Gd(content);
              }
              w(content);
              n();
              return;
            }
          }
          RSBItem item = context.CreateItem();
          LA.bP(context.GetInputItem(), item, false);
          item.SetAttr("URI", uri);
          IO.a(item, connection);
          VVI.x(context, item, (fk)connection);
          VVO request = new VVO(context, item);
          // J takes priority. Without J, raw reads use a VMY, which stops the read through S after
          // 4096 characters.
          if(J != null) {
            request.R(J);
          }
          else if(rawData) {
            request.R(new VMY(this));
          }
          // Stream and object URIs are wrapped in VMI so that response headers, including
          // Content-Type, reach J.
          if (uriType == VVg.WithStreams || uriType == VVg.WithObjects) {
            X = new VMI(request, J);
            X.n(ignoreContentType);
            k = VVW.w().U(request, X);
          }
          else if(uriType == VVg.Text) {
            k = VVW.w().U(request, new VMf(request));
          }
          else {
            k = VVW.w().n(request);
          }
          VVD target = new VVD(request.H(), request.t());
          k.Tr(target);
        }
        catch (Exception ex) {
          failed = true;
          if(aborted) {
            failed = false;
          }
          else if(ex is RSBException) {
            throw;
          }
          else {
            throw new EM(ex);
          }
        }
        finally {
          CloseRequest();
          n();
          if(!failed && e != null) {
            throw e;
          }
        }
      }
      else {
        w(text);
        n();
      }
    }
    /// <summary>
    /// Runs at most once because aborted is set first. The flag is set before n and k.IV, so the
    /// exception those cause in l is treated as a stop, and errors here are swallowed.
    /// </summary>
    public void S() {
      if(aborted) {
        return;
      }
      try {
        aborted = true;
        n();
        if(k != null) {
          k.IV();
        }
      } catch (Exception) {}
    }
    /// <summary>
    /// An RSBException from J is kept in e for l to throw later, and each one replaces the
    /// previous.
    /// </summary>
    public void w(string text) {
      try {
        if(J != null) {
          J.Q(text);
        }
      }
      catch (RSBException ex) {
        e = ex;
      }
    }
    /// <summary>
    /// Unlike w, n keeps the first stored error and wraps other exceptions in EM.
    /// </summary>
    public void n() {
      try {
        if(J != null) {
          J.d();
        }
      }
      catch (RSBException ex) {
        if(e == null) {
          e = ex;
        }
      }
      catch (Exception ex) {
        if(e == null) {
          e = new EM(ex);
        }
      }
    }
    void CloseRequest() {
      if(k != null) {
        k.Ag();
      }
    }
  }
  sealed class VMf :
  VVV {
    public VMf(VVO request): base(request) {}
    /// <summary>
    /// The one-element arrays carry the BOM results back to the caller, and l reads hasBom[0] and
    /// bomLength[0] after this call.
    /// </summary>
    public static string j(byte[] data, string defaultEncoding, bool[] hasBom, int[] bomLength) {
      string bomEncoding = LA.bj(data, hasBom, bomLength);
      string encoding;
      // With a BOM the encoding found by LA.bj is used. Without a BOM the XML declaration is
      // checked, and if that check fails the default encoding is used.
      if (hasBom[0]) {
        encoding = bomEncoding;
      }
      else try {
        {
          encoding = ReadXmlDeclarationEncoding(data, defaultEncoding);
        }
      } catch(RSBException) {
        encoding = defaultEncoding;
      }
      return encoding;
    }
    /// <summary>
    /// Scans at most the first 100 bytes as UTF-8 for an XML declaration. In `&lt;?xml
    /// version="1.0" encoding="utf-16"?&gt;`, "encoding=" is at index 20, the quote at 29, so the
    /// text from index 30 up to the closing quote at 36 is taken.
    /// </summary>
    static string ReadXmlDeclarationEncoding(byte[] data, string defaultEncoding) {
      string encoding;
      try {
        encoding = defaultEncoding;
        int length = System.Math.Min(data.Length, 100);
        string header = LA.F(data, 0, length, "utf-8");
        if(header.StartsWith("<?xml")) {
          int encodingIndex = header.IndexOf("encoding=");
          int endIndex = header.IndexOf("?>");
          if(encodingIndex < endIndex) {
            int start = encodingIndex + 10;
            char quote = header[encodingIndex + 9];
            int end = header.IndexOf(quote, start);
            // The value is used only when it is quoted with ' or " and its closing quote comes
            // before "?>". Otherwise the default stays.
            if((quote == '\'' || quote == '"') && end != -1 && end < endIndex) {
              encoding = JqD.Q(header, start, end);
            }
          }
        }
      } catch (Exception ex) {
        // Failures become RSBException, which j catches to fall back to the default encoding.
        throw new RSBException("getXMLData", ex.Message, ex);
      }
      return encoding;
    }
    protected internal override string DZ(byte[] data, string defaultEncoding, bool[] hasBom, int[] bomLength) {
      string encoding = j(data, defaultEncoding, hasBom, bomLength);
      return encoding;
    }
  }
  sealed class VMI :
  VVV {
    readonly Oq contentTypeHandler;
    bool ignoreContentType;
    readonly DPL<string, string> headers = new DPL<string, string>();
    public VMI(VVO request, Oq handler): base(request) {
      contentTypeHandler = handler;
    }
    public void n(bool ignore) {
      ignoreContentType = ignore;
    }
    /// <summary>
    /// Set-Cookie values are collected under the lower-cased name and joined with commas, so "a=1"
    /// then "b=2" gives "a=1,b=2".
    /// </summary>
    public override void gJ(string name, string value) {
      base.gJ(name, value);
      if(LA.NL(name, "Set-Cookie")) {
        if(headers.ContainsKey(name.ToLower())) {
          value = headers.S(name.ToLower()) + "," + value;
        }
        headers.e(name.ToLower(), value);
      }
      // Content-Type is matched case-insensitively and forwarded only when a handler exists and
      // ignoreContentType is false.
      if (contentTypeHandler == null || ignoreContentType || !name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) {
        return;
      }
      contentTypeHandler.a(value);
    }
    public DPL<string, string> n() {
      return headers;
    }
  }
  /// <summary>
  /// Counts characters received and calls the owner's S once the 4096 budget is used up. Chunks of
  /// 3000 and 1500 leave 1096, then -404, which triggers S. Further calls are harmless because S
  /// runs only once.
  /// </summary>
  sealed class VMY: WM{
    VMT owner;
    bool stopped = false;
    int remaining = 4096;
    internal VMY(VMT reader) {
      owner = reader;
    }
    public void Ds(char[] chars) {
      if(stopped) {
        return;
      }
      remaining -= chars.Length;
      if(remaining <= 0) {
        owner.S();
      }
    }
    public void gD(char[] chars, int offset, int length) {
      if(stopped) {
        return;
      }
      remaining -= length;
      if(remaining <= 0) {
        owner.S();
      }
    }
    /// <summary>
    /// Restores the full 4096 budget and clears stopped.
    /// </summary>
    public void gD() {
      stopped = false;
      remaining = 4096;
    }
    public void gJ() {}
  }
  class VMX :
  RSBOperation {
    public string Info() {
      string returnValue = "";
      return returnValue;
    }
    /// <summary>
    /// Evaluates every map:* XPath under each base path, with a single empty base path when no
    /// repeatelement is given. An empty repeatelement adds an empty path, and others add every
    /// match from VNA.Wr.
    /// </summary>
    public void Exec(RSBContext context) {
      VuV document = VuE.b(context, context.GetInput("handle"));
      JAC map = LA.TN(context.GetInputItem(), "map:*");
      if (map.Q() == 0) {
        throw new RSBException("DOMGet", "At least one entry for map:* required by DOMGet operation");
      }
      JAM<string> paths = new JAM<string>();
      if(context.GetInputCount("repeatelement") > 0) {
        bool recurse = LA.LH(context.GetInput("recursenodes"), false);
        for(int index = 0; index < context.GetInputCount("repeatelement"); index++) {
          string element = LA.LU(context.GetInput("repeatelement", index), "");
          if(LA.Gh(element)) {
            paths.Add("");
          }
          else {
            paths.PN(VNA.Wr(document, element, recurse));
          }
        }
      }
      else {
        paths.Add("");
      }
      bool itemMode = LA.NL(LA.LU(context.GetInput("repeatmode"), "ITEM"), "ITEM");
      for(int pathIndex = 0; pathIndex < paths.TA(); pathIndex++) {
        string path = paths.Pk(pathIndex);
        // A non-empty base gets a trailing "/" so that the map's XPath is appended as a child
        // path.
        if(!LA.Gh(path) && !path.EndsWith("/")) {
          path += "/";
        }
        JAN keys = map.H();
        while(keys.Tq()) {
          string name = (string)keys.TA();
          string xpath = (string)map.S(name);
          string value = VuE.l(document, path + xpath);
          // ITEM mode (the default) pushes one item per base path and skips null values. Other
          // modes store each value at the path's index, with null written as "", and push a single
          // item at the end.
          if(itemMode) {
            if(value != null) {
              context.SetOutput(name, value);
            }
          }
          else {
            context.SetOutput(name, value == null ? "" : value, pathIndex);
          }
        }
        if(itemMode) {
          context.PushItem();
        }
      }
      if(!itemMode) {
        context.PushItem();
      }
    }
  }
  class VMh :
  RSBOperation {
    public string Info() {
      string returnValue = "";
      return returnValue;
    }
    /// <summary>
    /// With a handle, each matching path becomes one item. Without a handle, the "_xml" document
    /// from the context is reused when Ig accepts the uri or text. Otherwise a new one is loaded
    /// and its handle is released at the end.
    /// </summary>
    public void Exec(RSBContext context) {
      bool recurse = LA.LH(context.GetInput("recursenodes"), false);
      string xpath = context.GetInput("xpath");
      if(LA.Gh(xpath)) {
        throw new RSBException("DOMSearch", "XPath required by DOMSearch operation");
      }
      xpath = xpath.Trim();
      string handle = context.GetInput("handle");
      if(!LA.Gh(handle)) {
        JAM<string> paths = VNA.Wr(VuE.b(context, handle), xpath, recurse);
        for(int index = 0; index < paths.TA(); index++) {
          context.SetOutput("xpath", paths.Pk(index));
          context.PushItem();
        }
      }
      else {
        handle = null;
        object previous = context.GetObject("_xml");
        VuV document = (VuV)previous;
        string uri = context.GetInput("uri");
        string text = context.GetInput("text");
        if(!LA.Gh(uri)) {
          if (document == null || !document.Ig(uri)) {
            handle = VuE.l(1, uri, context.GetInput("schemafile"), context);
            document = VuE.b(context, handle);
          }
        }
        else if(!LA.Gh(text)) {
          if (document == null || !document.Ig(text)) {
            handle = VuE.l(3, text, context.GetInput("schemafile"), context);
            document = VuE.b(context, handle);
          }
        }
        else if(document == null) {
          throw new RSBException("DOMSearch", "Unable to find XML object, make sure the file has been loaded.");
        }
        try {
          // A reused document's current position is saved and restored after each item, so the
          // search does not move it. A new document returns to "/".
          string current = handle == null ? document.C() : "/";
          JAM<string> paths = VNA.Wr(document, xpath, recurse);
          // "_xml" points at the searched document while items are pushed and is then restored to
          // its previous value.
          context.SetObject("_xml", document);
          try {
            for(int index = 0; index < paths.TA(); index++) {
              document.C(paths.Pk(index));
              context.SetOutput("xpath", paths.Pk(index));
              context.SetOutput("xname", document.P());
              context.PushItem();
              if(current != null) {
                document.C(current);
              }
            }
          }
          finally {
            if(current != null) {
              document.C(current);
            }
            context.SetObject("_xml", previous);
          }
        }
        finally {
          if(handle != null) {
            VuE.Q(handle);
          }
        }
      }
    }
  }
}
