/*
 * Provides the pieces behind a REST-backed command layer: a verifier string with its matching
 * challenge method and value, three adapters behind the XZ contract (a seekable reader over a
 * Stream, a write-only Stream sink and a write-only in-memory buffer), and checks for required
 * connection properties. MFh turns a parsed SQL statement into request settings. Its DELETE and
 * INSERT subclasses send either one request or a single batch POST whose JSON parts are numbered
 * and tracked in submittedRows. MFn builds column metadata from an internal schema file or a
 * describe request. Every NX runs Initialize first, directly or through ExecuteCommon, so
 * settings, connection and processor are filled before any request. Each command passes itself to
 * backend.kT and receives MdC rows in its qi method.
 */
namespace eo230H {
  using System;
  using System.IO;

  /// <summary>
  /// Static helpers that make a verifier string and derive its challenge method name and challenge
  /// value.
  /// </summary>
  internal class MjZ {
    /// <summary>
    /// When masked is true, returns a fixed run of x characters. Otherwise it passes five Kv.x()
    /// results to streamBuilder.DX and returns its ToString. A call that throws GX is skipped, so
    /// fewer than five pieces may end up in the result.
    /// </summary>
    public static string d(bool masked) {
      string result;
      if (masked) {
        result = "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx";
      } else {
        MMs streamBuilder = new MMs();
        for (int index = 0; index < 5; ++index) {
          try {
            streamBuilder.DX(Kv.x());
          } catch (GX) {
          }
        }
        result = streamBuilder.ToString();
      }
      return result;
    }

    /// <summary>
    /// Returns "S256" only when Ub() is 1; any other value, including 0, gives "plain". t uses the
    /// same test, so the two stay in step.
    /// </summary>
    public static string f(MjC challengeMethod) {
      string result;
      if (challengeMethod.Ub() == 1) {
        result = "S256";
      } else {
        result = "plain";
      }
      return result;
    }

    /// <summary>
    /// With Ub() equal to 1, the verifier from Un() goes to bytes through Kv.oW, is hashed with
    /// SHA-256 by rh.Y, and the hash goes through Kv.Pv. Otherwise the verifier is returned
    /// unchanged, which matches the "plain" name that f gives.
    /// </summary>
    public static string t(MjC responseType) {
      string verifier = responseType.Un();
      string result;
      if (responseType.Ub() == 1) {
        byte[] bytes = Kv.oW(verifier);
        byte[] hash = rh.Y("SHA-256", bytes);
        result = Kv.Pv(hash);
      } else {
        result = verifier;
      }
      return result;
    }
  }

  /// <summary>
  /// Reader over a wrapped Stream that keeps its own position in mCounter, so relative moves can be
  /// computed without asking the stream.
  /// </summary>
  internal class MFU : MFd, XZ {
    protected internal Stream mStream;
    /// <summary>
    /// Shadow of the stream position. gr copies Stream.Position into it, reads add the byte count,
    /// and iN and iq change it and then write it back to Position.
    /// </summary>
    protected internal long mCounter;

    /// <summary>
    /// Seek support simply follows the wrapped stream's CanSeek; gr checks it before moving.
    /// </summary>
    public bool Xc() {
      bool result = mStream.CanSeek;
      return result;
    }

    /// <summary>
    /// XT, XU, XD and XB are fixed flags. This reader returns true, false, true, true; the
    /// write-only MFq and MFy return the reverse pattern false, true, false, false.
    /// </summary>
    public bool XT() {
      bool result = true;
      return result;
    }

    public bool XU() {
      bool result = false;
      return result;
    }

    public bool XD() {
      bool result = true;
      return result;
    }

    public bool XB() {
      bool result = true;
      return result;
    }

    /// <summary>
    /// Maps each MFM value to the matching SeekOrigin and throws IOException when the stream cannot
    /// seek. After moving, it resyncs mCounter from Position. An MFM value outside the three cases
    /// moves nothing but still resyncs.
    /// </summary>
    public void gr(long index, MFM type) {
      if (Xc()) {
        switch (type) {
          case MFM.CURRENT:
            mStream.Seek(index, SeekOrigin.Current);
            break;

          case MFM.BEGIN:
            mStream.Seek(index, SeekOrigin.Begin);
            break;

          case MFM.END:
            mStream.Seek(index, SeekOrigin.End);
            break;
        }
        mCounter = mStream.Position;
      } else {
        throw new IOException("Seek/reset is not supported.");
      }
    }

    /// <summary>
    /// Fills the whole array from offset 0 and returns the byte count that Stream.Read reports,
    /// which is 0 once the stream is exhausted.
    /// </summary>
    public int ik(byte[] streamBytes) {
      int headCount = mStream.Read(streamBytes, 0, streamBytes.Length);
      mCounter += headCount == -1 ? 0 : headCount;
      int num = headCount;
      return num;
    }

    /// <summary>
    /// Reads at most headCount bytes into streamBytes starting at index and advances mCounter by
    /// the amount actually read.
    /// </summary>
    public int Ow(byte[] streamBytes, int index, int headCount) {
      int actualAmount = mStream.Read(streamBytes, index, headCount);
      mCounter += actualAmount == -1 ? 0 : actualAmount;
      int num = actualAmount;
      return num;
    }

    /// <summary>
    /// Writes are accepted and ignored in this reader; nothing reaches the stream.
    /// </summary>
    public void iO(byte[] streamBytes) {
    }

    public void Ok(byte[] streamBytes, int index, int headCount) {
    }

    /// <summary>
    /// Relative forward move. With mCounter at 10, iN(5) sets both the counter and Position to 15.
    /// Assigning Position on a non-seekable stream throws NotSupportedException.
    /// </summary>
    public void iN(long index) {
      mCounter += index;
      mStream.Position = mCounter;
    }

    /// <summary>
    /// Relative backward move; with mCounter at 10, iq(4) lands on 6.
    /// </summary>
    public void iq(long index) {
      mCounter -= index;
      mStream.Position = mCounter;
    }

    /// <summary>
    /// Absolute move expressed through the relative ones. With mCounter at 10, iM(3) calls iq(7)
    /// and lands on 3, while iM(20) calls iN(10).
    /// </summary>
    public void iM(int index) {
      if (index > mCounter) {
        iN(index - mCounter);
      } else {
        iq(mCounter - index);
      }
    }

    /// <summary>
    /// Rewind to the start through iM(0).
    /// </summary>
    public void Xi() {
      iM(0);
    }

    public void NX() {
      mStream.Close();
    }

    public void XX() {
    }

    /// <summary>
    /// Bytes left to read: with Length 100 and mCounter 40 the result is 60. Stream.Length throws
    /// on streams that cannot seek.
    /// </summary>
    public long XP() {
      long result = mStream.Length - mCounter;
      return result;
    }
  }

  /// <summary>
  /// Write-only sink over a Stream. Reads return -1, position moves do nothing, and XP reports -1.
  /// </summary>
  internal class MFq : MFd, XZ {
    private Stream mStream;

    public bool Xc() {
      bool result = false;
      return result;
    }

    public bool XT() {
      bool result = false;
      return result;
    }

    public bool XU() {
      bool result = true;
      return result;
    }

    public bool XD() {
      bool result = false;
      return result;
    }

    public bool XB() {
      bool result = false;
      return result;
    }

    public void gr(long index, MFM type) {
    }

    public int ik(byte[] streamBytes) {
      int num = -1;
      return num;
    }

    public int Ow(byte[] streamBytes, int index, int headCount) {
      int num = -1;
      return num;
    }

    /// <summary>
    /// Writes the whole array by forwarding it to Ok with offset 0.
    /// </summary>
    public void iO(byte[] streamBytes) {
      Ok(streamBytes, 0, streamBytes.Length);
    }

    public void Ok(byte[] streamBytes, int index, int headCount) {
      mStream.Write(streamBytes, index, headCount);
    }

    public void iN(long index) {
    }

    public void iq(long index) {
    }

    public void iM(int index) {
    }

    public void Xi() {
    }

    public void NX() {
      mStream.Close();
    }

    /// <summary>
    /// Flushes the wrapped stream so buffered bytes are pushed out before the caller continues.
    /// </summary>
    public void XX() {
      mStream.Flush();
    }

    public long XP() {
      long result = -1L;
      return result;
    }
  }

  internal class MFW {
  }

  /// <summary>
  /// Write-only collector that keeps written bytes in its own hZ buffer, with the text available
  /// through ToString. Reads return -1 like MFq.
  /// </summary>
  internal class MFy : MFd, XZ {
    public bool Xc() {
      bool result = false;
      return result;
    }

    public bool XT() {
      bool result = false;
      return result;
    }

    public bool XU() {
      bool result = true;
      return result;
    }

    public bool XD() {
      bool result = false;
      return result;
    }

    public bool XB() {
      bool result = false;
      return result;
    }

    public void gr(long index, MFM type) {
    }

    public int ik(byte[] streamBytes) {
      int num = -1;
      return num;
    }

    public int Ow(byte[] streamBytes, int index, int headCount) {
      int num = -1;
      return num;
    }

    /// <summary>
    /// A GX thrown by buffer.b is swallowed, so a failed write is dropped without reaching the
    /// caller.
    /// </summary>
    public void iO(byte[] streamBytes) {
      try {
        buffer.b(streamBytes);
      } catch (GX) {
      }
    }

    /// <summary>
    /// Same as iO for a slice; GX from buffer.p is swallowed.
    /// </summary>
    public void Ok(byte[] streamBytes, int index, int headCount) {
      try {
        buffer.p(streamBytes, index, headCount);
      } catch (GX) {
      }
    }

    public void iN(long index) {
    }

    public void iq(long index) {
    }

    public void iM(int index) {
    }

    /// <summary>
    /// Unlike the stream reader, Xi here moves no position; it only delegates to buffer.S.
    /// </summary>
    public void Xi() {
      buffer.S();
    }

    public void NX() {
    }

    public void XX() {
    }

    public long XP() {
      long result = -1L;
      return result;
    }

    public override string ToString() {
      String result = buffer.x();
      return result;
    }

    /// <summary>
    /// Created with each instance, so every MFy collects into its own buffer.
    /// </summary>
    private hZ buffer = new hZ();
  }

  internal class MFG {
    /// <summary>
    /// Runs Xi.d on the connection and then requires Username, Password and HostURL in that order.
    /// Each must make Kv.Qy false to be copied into mBackendProps; otherwise MFC.d raises code
    /// "500" with the property name filled into the message. Because the checks are sequential, a
    /// missing Username is reported even when Password is also absent.
    /// </summary>
    public static void S(MdC mBackendProps, Ts dsConn) {
      Xi.d(mBackendProps, (pb)dsConn);

      // Test if the connection properties have been set.

      if (!Kv.Qy(dsConn.kq("Username"))) { // Check if the user is defined.
        mBackendProps.gg("Username", dsConn.kq("Username"));
      } else {
        object[] ptrObject;
        string cb = "500";
        String message =
          "Parameter {0} is required in the connection string.";
        ptrObject = new object[1];
        ptrObject[0] = "Username";
        throw MFC.d(cb, message, ptrObject);
      }

      if (!Kv.Qy(dsConn.kq("Password"))) { // Check if the user's password is defined.
        mBackendProps.gg("Password", dsConn.kq("Password"));
      } else {
        object[] dataProviderConstant;
        string constantInstance = "500";
        String dataMessage = "Parameter {0} is required in the connection string.";
        dataProviderConstant = new object[1];
        dataProviderConstant[0] = "Password";
        throw MFC.d(constantInstance, dataMessage, dataProviderConstant);
      }

      string prefix = dsConn.kq("HostURL"); // Check if the host is defined.
      if (!Kv.Qy(prefix)) {
        // Drops one trailing slash, so "host/" is stored as "host" and later paths appended after
        // it do not double the slash; "host//" still keeps one.
        if (prefix.LastIndexOf("/") == prefix.Length - 1) {
          prefix = MMb.o(prefix, 0, prefix.Length - 1);
        }
        mBackendProps.gg("HostURL", prefix);
      } else {
        object[] inputConstant;
        string actualValue = "500";
        String dataValues =
          "Parameter {0} is required in the connection string.";
        inputConstant = new object[1];
        inputConstant[0] = "HostURL";
        throw MFC.d(actualValue, dataValues, inputConstant);
      }

      // pagesize is copied as read from the connection, without the required-value check the other
      // three get.
      mBackendProps.gg("pagesize", dsConn.kq("pagesize"));
    }
  }

  /// <summary>
  /// Base for the commands. It holds connection, settings, the parsed query and the MFp processor
  /// that Initialize and ExecuteCommon fill, and it builds the JSON bodies and batch handling
  /// shared by insert and delete.
  /// </summary>
  internal class MFh {
    /// <summary>
    /// Holds six string fields, each starting as an empty string rather than null.
    /// </summary>
    public sealed class oq {
      public string a;
      public string y;
      public string M;
      public string H;
      public string b;
      public string e;
      public oq() {
        a = "";
        y = "";
        M = "";
        H = "";
        b = "";
        e = "";
      }
    }

    /// <summary>
    /// Column description written out by MFn. S is the name, k the type, X the description, dsi the
    /// key flag, U filterable, dsj path parameter, M references, O the size with -1 as the unset
    /// value, m the pseudo-column flag, and dsk extra properties emitted after the fixed ones.
    /// </summary>
    public sealed class oa {
      public bool U;
      public string S = "";
      public string k = "";
      public string X = "";
      public string M = "";
      public bool dsi = false;
      public bool dsj = false;
      public int O = -1;
      public bool m = false;
      public qnA<string, string> dsk = new qnA<string, string>();

      public oa() {}

      public oa(string name) {
        S = name;
      }

      /// <summary>
      /// Argument order differs from the field order: filterable goes to U and pathParam to dsj.
      /// The parameterless constructor leaves U false.
      /// </summary>
      public oa(string name, string type, string description, bool isKey, bool filterable,
        bool pathParam) {
        S = name;
        k = type;
        X = description;
        dsi = isKey;
        U = filterable;
        dsj = pathParam;
      }
    }

    /// <summary>
    /// Date pattern with milliseconds and offset that FormatJsonValue applies to values of type 5.
    /// </summary>
    public static readonly string j = "yyyy-MM-dd'T'HH:mm:ss.fffzzzz";
    /// <summary>
    /// These keys are looked up on the table description with Li: dry gives the resource path, H
    /// the parent path and E the key column name.
    /// </summary>
    public static readonly string X = "APINAME";
    public static readonly string dry = "HREF";
    public static readonly string H = "PARENTHREF";
    public static readonly string E = "KEYCOLUMNNAME";
    public static readonly string R = "OTHER:PATHPARAMETER";
    public static readonly string b = "OTHER:QUERYABLE";
    public static readonly string K = "OTHER:DEFAULTFILTER";
    public static readonly string D = "OTHER:FIELD";
    /// <summary>
    /// Connection property names. a switches custom fields in MFn, and drz goes to processor.eY
    /// with true as its fallback.
    /// </summary>
    public static readonly string t = "applicationtype";
    public static readonly string u = "IncludeCustomObjects";
    public static readonly string a = "IncludeCustomFields";
    public static readonly string drz = "ExpandFields";

    /// <summary>
    /// Set only by EvaluateKeys. MFr.qi and MFe.qi test it for null to tell batch callbacks from
    /// single-request ones.
    /// </summary>
    protected internal Cp client;
    protected internal Ts connection = null; // We store the connection here.
    protected internal qir backend = null;
    protected internal Uol defaultSchema = null;
    protected internal MdC settings = null;
    protected internal MFp processor = new MFp();
    protected internal UTK query = null;
    protected internal qdv tableInfo = null; // The table to be accessed.
    protected internal ib queryFilter = null; // The filter based on the query criteria.
    /// <summary>
    /// Batch part numbers in the order they were sent; HandleBatchErrors builds one failed row for
    /// each entry.
    /// </summary>
    protected internal Ubq<int> submittedRows = new Ubq<int>();

    /// <summary>
    /// Order matters. Settings come from BM and are merged with BO through Kv.Fn before MFG.S
    /// validates the connection, so hosturl and the credentials are present before any request
    /// reads them.
    /// </summary>
    protected internal virtual void Initialize(qir mBackend) {
      backend = mBackend;

      // Get the connection and command settings.

      settings = mBackend.BM();
      Kv.Fn(mBackend.BO(), settings, false);
      connection = (Ts)mBackend.UP("connection");
      MFG.S(settings, connection);

      // Get the default schema.

      defaultSchema = Mpq.A(mBackend);
    }

    /// <summary>
    /// Initializes, then refuses a null query with code "500". The filter and table description go
    /// to the processor before the filter settings and the expansion flag, which relies on both.
    /// </summary>
    protected internal void ExecuteCommon(qir mBackend) {
      Initialize(mBackend);
      // Get the SQL query.
      query = (UTK)mBackend.UP("query");

      if (query == null) {
        throw MFC.d("500", "The SQL statement must not be empty.", new object[0]);
      }

      string sqlStr = query.J().n();
      queryFilter = Xi.W(mBackend, sqlStr);
      processor.x(queryFilter);

      // Get the corresponding table description.

      tableInfo = Xi.I(mBackend, sqlStr, true);
      processor.u(tableInfo);

      // defFilter is read as a boolean with false as its fallback; filter is passed as read.
      processor.f(settings.Dv("filter"), Kv.sU(settings.Dv("defFilter"), false));
      processor.eY(connection.vh(drz, true));
    }

    /// <summary>
    /// Builds one JSON object with each entry at "/JSON/" plus the column name from d.H(). The
    /// value is formatted by data type and tagged with the matching JSON type.
    /// </summary>
    public string V(Ubq<MFp.oM> values) {
      yo dsJSonObject = new yo();
      for (int countConstant = 0; countConstant < values.aj(); countConstant++) {
        MFp.oM entry = values.gU(countConstant);
        string key = entry.d.H();
        string value = FormatJsonValue(entry.dtf, entry.d.I());
        int type = GetJsonType(entry.d.I());
        dsJSonObject.J("/JSON/" + key, value, type);
      }

      string dsJsonString = dsJSonObject.ToString();
      return dsJsonString;
    }

    /// <summary>
    /// Maps data type codes to JSON value kinds. Code 3 is the one FormatJsonValue renders as
    /// "true"/"false", so the two methods must change together; any unlisted code falls back to
    /// os&lt;oX&gt;.B.
    /// </summary>
    private int GetJsonType(int dataType) {
      int result;
      if (dataType == 3) {
        result = os<oX>.u;
      } else if (dataType == 7 || dataType == 8 || dataType == 15 ||
                 dataType == 11 || dataType == 12) {
        result = os<oX>.ala;
      } else {
        result = os<oX>.B;
      }
      return result;
    }

    /// <summary>
    /// Type 5 values go through Gv.t and are rendered with pattern j. Type 3 values become the
    /// literal "true" or "false", with false when unparsable. Everything else passes through
    /// unchanged.
    /// </summary>
    private string FormatJsonValue(string value, int dataType) {
      if (dataType == 5) {
        value = Gv.t(value, false, true).vj(j);
      } else if (dataType == 3) {
        value = Kv.sU(value, false) ? "true" : "false";
      }
      return value;
    }

    /// <summary>
    /// Refreshes client from the connection on every call. It returns null when Kv.Qy holds for
    /// href, and wraps any failure in KW.
    /// </summary>
    protected internal Ce EvaluateKeys(string href) {
      client = connection.Oa();
      Ce result;
      try {
        result = Kv.Qy(href) ? null : client.V(new UTv(href));
      } catch (Exception e) {
        throw new KW(MWn.d(e));
      }
      return result;
    }

    /// <summary>
    /// For each row dsWeb yields, it writes part id 0, 1, 2 and so on, plus the operation and the
    /// path from processor.x()[0], and a payload except for "delete". It records the row values in
    /// dsDso and the index in submittedRows. keys and columns are read in parallel, so their order
    /// must match. The URL uses row_data[1] of the last row; with no rows row_data stays {"", ""}
    /// and the URL is just hosturl.
    /// </summary>
    protected internal String[] BuildBatchRequest(Mqi<MdC> dsDso, Ce dsWeb, Cl changes, string operation) {
      string[] keys = changes.s;
      UZj[] columns = changes.y;
      yo dsJSonObject = new yo();
      string[] row_data = { "", "" };
      int countConstant = 0;
      while (dsWeb.NP()) {
        dsJSonObject.J("/json/parts[" + countConstant + "]/id", String.Format("{0}", countConstant),
          os<oX>.B);
        dsJSonObject.J("/json/parts[" + countConstant + "]/operation", operation, os<oX>.B);

        UFq<UFG> row = new UFq<UFG>();
        MdC buffer = backend.BM();
        for (int countEntry = 0; countEntry < keys.Length; countEntry++) {
          if (dsWeb.Nq(dsWeb.NN(keys[countEntry]))) {
            String name = columns[countEntry].H();
            String value = dsWeb.NM(dsWeb.NN(keys[countEntry]));
            buffer.gg(name, value);
            row.Add(new Usy(name, new UXr(new UXK(UXl.String, value))));
          }
        }

        // Add the row to the result object array.
        dsDso.Add(buffer);

        // dsw is cleared for each row so values from the previous part do not leak into this
        // part's path or payload.
        processor.dsw.Clear();
        processor.dsx = processor.Y(row);
        row_data = processor.x();
        dsJSonObject.J("/json/parts[" + countConstant + "]/path", row_data[0],
          os<oX>.B);
        if (!Kv.sy(operation, "delete")) {
          dsJSonObject.J("/json/parts[" + countConstant + "]/payload",
            V(processor.dsx),
            os<oX>.aky);
        }

        submittedRows.Add(countConstant);
        countConstant++;
      }

      processor.W();

      string webReq = settings.Dv("hosturl") + row_data[1];
      string reqObj = dsJSonObject.ToString();
      // Returns the URL at index 0 and the JSON body at index 1, which callers store as url and
      // postdata.
      row_data = new[] {webReq, reqObj};
      return row_data;
    }

    /// <summary>
    /// Marks every submitted record as successful before handing the rows and the processor's
    /// columns to Xi.V.
    /// </summary>
    protected internal void HandleBatchResponse(Mqi<MdC> dsDso, Cp dsDbReader) {
      UZj[] columns = processor.C();
      foreach (MdC package in dsDso) {
        package.gg("Success", "true");
      }
      Xi.V(columns, dsDbReader, dsDso);
    }

    /// <summary>
    /// Each piece Kv.BF gives for "\n" is cut again at " ". The first part becomes the map key and
    /// the rest of the line after that part and one more character becomes the message. A line with
    /// nothing after its first part makes Substring throw ArgumentOutOfRangeException.
    /// </summary>
    protected internal void HandleBatchErrors(string exceptionMsg, Ubq<int> error, Cp dsDbReader, string exceptionCode) {
      qnA<string, string> se = new qnA<string, string>();
      string[] lines = Kv.BF(exceptionMsg, "\n");
      for (int index = 0; index < lines.Length; index++) {
        string[] parts = Kv.BF(lines[index], " ");
        se.u(parts[0], lines[index].Substring(parts[0].Length + 1));
      }

      UZj[] columns = processor.C();
      Mqi<MdC> errorDso = new Mqi<MdC>();

      // Add an entry for every record we tried to submit to the
      // result object array, marking it as failed.

      for (int countConstant = 0; countConstant < error.aj(); countConstant++) {
        MdC buffer = backend.BM();
        if (se.ContainsKey("" + error.gU(countConstant))) {
          buffer.gg("ErrorMessage", se.V("" + countConstant));
          buffer.gg("ErrorStatusCode", exceptionCode);
          buffer.gg("ErrorDescription", se.V("" + countConstant));
          buffer.gg("Success", "false");
        } else {
          buffer.gg("Success", "false");
        }

        errorDso.Add(buffer);
      }

      Xi.V(columns, dsDbReader, errorDso);
    }

    /// <summary>
    /// Decides which failures become per-row errors: code "500" with "Not Found" in the message, or
    /// code "400" with "failed". Callers rethrow every other GX.
    /// </summary>
    public bool n(string excMessage, string excCode) {
      bool result;
      if ((Kv.sy(excCode, "500") && excMessage.Contains("Not Found")) ||
          (Kv.sy(excCode, "400") && excMessage.Contains("failed"))) {
        result = true;
      } else {
        result = false;
      }
      return result;
    }
  }

  /// <summary>
  /// Sets the "CreatingSchema" flag to the string "True" while base.NX runs and then clears it to
  /// null; MFn.Initialize reads that flag.
  /// </summary>
  internal class MFK : ZT, Ai {
    public override void NX(qir mBackend) {
      Mpq.K(mBackend, "CreatingSchema", "" + true);
      base.NX(mBackend);
      Mpq.K(mBackend, "CreatingSchema", null);
    }
  }

  internal class MFr : MFh, Ai, UUM {
    private Mqi<MdC> deletedRows = new Mqi<MdC>();

    /// <summary>
    /// ExecuteCommon must run first because it sets query. Any statement other than DELETE is
    /// rejected with code "500" and its text from query.W().
    /// </summary>
    public void NX(qir mBackend) {
      ExecuteCommon(mBackend);
      // The statement type is checked before the statement runs.

      if (query.A() != UXb.Delete) {
        string exp = "500";
        string message = "The SQL statement '{0}' is not supported.";
        throw MFC.d(exp, message, new object[] { query.W() });
      }
      this.A();
    }

    /// <summary>
    /// Uses the batch path when t finds an expression in the statement, and a single DELETE request
    /// otherwise.
    /// </summary>
    public void A() {
      // Handle the DELETE statement.
      UjT evalObject = t(query);
      if (evalObject != null) {
        DeleteBatch(evalObject);
      } else {
        DeleteSingle();
      }
    }

    /// <summary>
    /// Sends all matched rows as one batch POST with a batch JSON content type. A GX that n accepts
    /// becomes per-row error rows. Any other failure, including a rethrown GX, leaves through the
    /// outer catch wrapped in KW.
    /// </summary>
    private void DeleteBatch(UjT exprObject) {
      try {
        string exprStr = exprObject.n(); // Get the SQL expression.

        // Evaluates the expression string to a list of key-value-pairs.
        Ce dsWeb = EvaluateKeys(exprStr);

        Cl changes = new Cl(dsWeb, query, (pb)connection);

        string[] Jsonstring = BuildBatchRequest(deletedRows, dsWeb, changes, "delete");
        settings.gg("postdata", Jsonstring[1]);
        settings.gg("url", Jsonstring[0]);
        settings.gg("requesttype", "POST");
        settings.gg("repeatElementXpath", "/json/parts/payload");
        settings.gg("content-type", "application/vnd.oracle.adf.batch+json");

        try {
          backend.kT(new MFX(), settings, this);
          HandleBatchResponse(deletedRows, client);
        } catch (GX e) {
          if (n(e.o(), e.n())) {
            HandleBatchErrors(e.o(), submittedRows, client, e.n());
          } else {
            throw;
          }
        }
      } catch (Exception e) {
        throw new KW(MWn.d(e));
      }
    }

    /// <summary>
    /// processor.H derives the record path from the statement's criteria, which is appended to
    /// hosturl. After the request, Mpn.A reports one affected row to the backend.
    /// </summary>
    private void DeleteSingle() {
      // Prepare a request that deletes the addressed record.
      processor.H(query.J(), query.A());
      settings.gg("url", settings.Dv("hosturl") + processor.J());
      settings.gg("requesttype", "DELETE");
      settings.gg("repeatElementXpath", "/json");
      backend.kT(new MFX(), settings, this); // Execute the operation.
      Mpn.A(backend, 1);
    }

    /// <summary>
    /// On the single path EvaluateKeys never runs, so client is null and each callback goes to
    /// backend.Bg(). On the batch path callbacks are ignored here, because HandleBatchResponse
    /// writes the results.
    /// </summary>
    public void qi(MdC cback) {
      if (client == null) {
        backend.Bg();
      }
    }

    /// <summary>
    /// Returns the expression from hy().b() only when J() is a UFZ, otherwise null.
    /// </summary>
    public UjT t(UTK metadata) {
      UjT evalObject = metadata.J();
      return (evalObject is UFZ) ? metadata.hy().b() : null;
    }

    /// <summary>
    /// Returns an info element that has no content.
    /// </summary>
    public string qT() {
      MMs dataMetaStr = new MMs();
      dataMetaStr.DX("<rsb:info>");
      dataMetaStr.DX("</rsb:info>");
      String mdstring = dataMetaStr.ToString();
      return mdstring;
    }
  }

  /// <summary>
  /// Runs Xi.Y with an empty map; it declares no metadata, as qT returns null.
  /// </summary>
  internal class MFl : Ai {
    public string qT() {
      string result = null;
      return result;
    }

    public void NX(qir mBackend) {
      Xi.Y(mBackend, new qnA<string, MdA>(), new object());
    }
  }

  internal class MFe : MFh, Ai, UUM {
    /// <summary>
    /// Filled only by qi while client is set, that is, from callbacks on the batch path;
    /// HandleBatchResponse then marks these rows successful.
    /// </summary>
    protected internal Mqi<MdC> insertedRows = new Mqi<MdC>();

    public void NX(qir mdBackend) {
      ExecuteCommon(mdBackend);
      f();
    }

    public void f() {
      // Evaluate the INSERT statement.
      UjT evalObject = W(query);

      if (evalObject != null) {
        InsertBatch(evalObject);
      } else {
        InsertSingle();
      }
    }

    /// <summary>
    /// Builds the key list from the expression's columns and the statement's hF() parts. The
    /// request and error handling are the same as DeleteBatch, with "create" as the operation.
    /// </summary>
    private void InsertBatch(UjT evalObject) {
      try {
        Ce web_e = EvaluateKeys(evalObject.n());

        // Construct the key-value list from the expression
        Cl changes = new Cl(web_e, evalObject.aB(),
          query.hF().aB(), query.hF().aD(), (pb)connection);

        // The rows BuildBatchRequest collects go into a throwaway list; the reported rows come
        // from qi callbacks in insertedRows instead.
        string[] Jsonstring = BuildBatchRequest(new Mqi<MdC>(), web_e, changes, "create");

        settings.gg("postdata", Jsonstring[1]);
        settings.gg("url", Jsonstring[0]);
        settings.gg("requesttype", "POST");
        settings.gg("repeatElementXpath", "/json/parts/payload");
        settings.gg("content-type", "application/vnd.oracle.adf.batch+json");

        try {
          backend.kT(new MFX(), settings, this);
          HandleBatchResponse(insertedRows, client); // Handle response
        } catch (GX e) {
          if (n(e.o(), e.n())) {
            HandleBatchErrors(e.o(), submittedRows, client, e.n());
          } else {
            throw;
          }
        }
      } catch (Exception e) {
        throw new KW(MWn.d(e));
      }
    }

    /// <summary>
    /// The body is the JSON from V over processor.n(). The request is wrapped in Mpn so its result
    /// is reported through that wrapper.
    /// </summary>
    private void InsertSingle() {
      // Issues the INSERT statement to the data store and returns the first
      // row of the result data.
      processor.H(query.J(), query.A());
      string url = settings.Dv("hosturl") + processor.J();
      string postData = V(processor.n()); // The key-value pairs to be inserted
      settings.gg("postdata", postData);
      settings.gg("url", url);
      settings.gg("requesttype", "POST");
      settings.gg("repeatElementXpath", "/json");
      backend.kT(new Mpn(new MFX()), settings, this);
    }

    /// <summary>
    /// Returns the expression from hF().p() only when J() is a UsK, otherwise null.
    /// </summary>
    public UjT W(UTK metadata) {
      UjT evalObject = metadata.J();
      return (evalObject is UsK) ? metadata.hF().p() : null;
    }

    public string qT() {
      MMs dataMetaStr = new MMs();
      dataMetaStr.DX("<rsb:info>");
      dataMetaStr.DX("</rsb:info>");
      String mdstring = dataMetaStr.ToString();
      return mdstring;
    }

    public void qi(MdC cback) {
      if (client != null) {
        insertedRows.Add(cback);
      } else {
        backend.Bg();
      }
    }
  }

  /// <summary>
  /// Builds the column list of one table and writes one metadata row per column through backend.Mj
  /// and Bg.
  /// </summary>
  internal class MFn : MFh, Ai, UUM {
    /// <summary>
    /// found records whether any column data arrived; sortColumns is set only when the describe
    /// request is used, not the schema file.
    /// </summary>
    private qdv targetTable = null;
    private Ubq<MFh.oa> columns = new Ubq<MFh.oa>();
    private Ubq<string> columnNames = new Ubq<string>();
    private bool found = false;
    private bool creatingSchema = false;
    private bool sortColumns = false;
    private bool includeCustomFields = false;

    /// <summary>
    /// Uses Initialize, not ExecuteCommon, because no SQL query is involved. When the schema file
    /// does not settle the columns, the describe request fills or extends them.
    /// </summary>
    public void NX(qir mBackend) {
      Initialize(mBackend);

      // Check if a schema file describes the table.

      bool scheme_exists = this.n();
      if (scheme_exists != true) {
        sortColumns = true;
        p(); // Request the table description from the service.
      }

      WriteColumns(); // Produces the result rowset of this schema.
    }

    protected internal override void Initialize(qir mBackend) {
      base.Initialize(mBackend);

      // Reads the flag MFK sets for the duration of its run; custom fields are included unless the
      // connection says otherwise.
      creatingSchema = Kv.sU((string)Mpq.n(mBackend, "CreatingSchema"), false);
      includeCustomFields = Kv.sU(connection.kq(MFh.a), true);
      targetTable = Xi.I(mBackend, settings.Dv("TableName".ToLower()), true);
    }

    /// <summary>
    /// Cuts the href after "/latest/" (8 characters). It turns each "{name}" segment into a string
    /// path-parameter column with other:reference "root" and changes "child" to "children". For
    /// example ".../latest/accounts/{AccountId}/child/contacts" gives
    /// "/json/Resources/accounts/children/contacts/attributes" plus an AccountId column.
    /// </summary>
    private string BuildAttributesPath(string href) {
      string mUri = "/json/Resources/" + MMb.o(href, href.IndexOf("/latest/") + 8,
        href.Length);
      while (mUri.IndexOf('{') != -1) {
        string type = MMb.o(mUri, mUri.IndexOf('{') + 1, mUri.IndexOf('}'));
        mUri = mUri.Replace("/{" + type + "}", "");
        MFh.oa parameter = new MFh.oa(type, "string", "", false, true, true);
        parameter.dsk.u("other:reference", "root");
        if (!columnNames.Contains(parameter.S)) {
          this.columns.Add(parameter);
          columnNames.Add(parameter.S);
        }
      }

      string finishAsum = mUri.Replace("child", "children") + "/attributes";
      return finishAsum;
    }

    /// <summary>
    /// Skips names already recorded, which are the path parameters or the schema-file names when
    /// custom fields are included. A column is a key when its name equals the table's KEYCOLUMNNAME
    /// value. Keys are always filterable and become path parameters.
    /// </summary>
    public void qi(MdC row) {
      if (columnNames.Contains(row.Dv("name"))) { // The column is already known.
        return;
      }

      found = true; // Mark that we found some tables information.
      //  Save all the information into variables.
      var column = new MFh.oa();
      column.S = row.Dv("name");
      column.dsi = Kv.sy(column.S, targetTable.Li(MFh.E)); // Find out if this column is a key.
      column.k = ResolveDataType(row);
      column.X = row.Dv("annotations_description");
      column.U = column.dsi ||
                 Kv.sU(row.Dv(
                   "queryable"), false); // Check if Primary Key else check query ability. If queryable the column can be filtered by.
      column.dsj =
        column.dsi; // If the column is a key column it becomes a path parameter.

      this.columns.Add(column);
    }

    /// <summary>
    /// Fails with "ListTables" when neither the file nor the service supplied a column. Each column
    /// emits the fixed fields, then its extra dsk pairs, then one backend.Bg() to finish the row.
    /// </summary>
    private void WriteColumns() {
      // Check if a table was found first, otherwise throw an exception.

      if (!found) {
        throw ZF.d("ListTables", "A table could not be found that matches {0}.",
          new object[] { targetTable.n() });
      }

      if (sortColumns) {
        this.columns.VV(CompareByName);
      }

      using (MMG<MFh.oa> e = this.columns.W()) {
        while (e.MoveNext()) {
          var column = e.Current;

          // Prepare the row containing information about the column.

          backend.Mj("BaseCatalogName", connection.kc());
          backend.Mj("BaseSchemaName", connection.kT());
          backend.Mj("ColumnName", column.S);
          backend.Mj("DataTypeName", column.k);
          backend.Mj("Description", column.X);
          backend.Mj("TableName", settings.Dv("tablename"));
          backend.Mj("IsKey", "" + column.dsi);
          backend.Mj(MFh.b, "" + column.U);
          backend.Mj(MFh.R, "" + column.dsj);
          backend.Mj(MFh.D, column.S);
          backend.Mj("References", column.M);
          backend.Mj("ColumnSize", "" + column.O);
          backend.Mj("IsPseudoColumn", "" + column.m);

          MMU others = column.dsk.o();
          while (others.iw()) {
            string key = (string)others.iv();
            backend.Mj(key, column.dsk.V(key));
          }

          backend.Bg();
        }
      }
    }

    /// <summary>
    /// An integer with precision above 10 becomes "long"; 11 is the fallback passed to Kv.sA, so a
    /// missing precision also gives "long", while precision 10 keeps "integer". A number with
    /// positive scale or a currency code becomes "decimal", otherwise "double". An attachment
    /// becomes "string". Other types pass through unchanged.
    /// </summary>
    private string ResolveDataType(MdC row) {
      string odataType = row.Dv("type");
      string precision = row.Dv("precision");
      string scale = row.Dv("scale");
      string currencyCode = row.Dv("currencyCode");
      if (Kv.sy(odataType, "integer")) {
        if (Kv.sA(precision, 11) > 10) {
          return "long";
        }
      } else if (Kv.sy(odataType, "number")) {
        if (Kv.sA(scale, 0) > 0 || !Kv.Qy(currencyCode)) {
          odataType = "decimal";
        } else {
          return "double";
        }
      } else if (Kv.sy(odataType, "attachment")) {
        odataType = "string";
      }

      return odataType;
    }

    /// <summary>
    /// The rows are found under the attributes path built from HREF. The request targets PARENTHREF
    /// when present, else HREF, followed by "/describe".
    /// </summary>
    public void p() {
      string mDsLast = targetTable.Li(MFh.dry);
      settings.gg("repeatElementXpath", BuildAttributesPath(mDsLast));

      string path = !Kv.Qy(targetTable.Li(MFh.H))
        ? targetTable.Li(MFh.H)
        : mDsLast;

      string href = settings.Dv("HOSTURL") + path + "/describe";
      settings.gg("url", href);
      settings.gg("requesttype", "GET");
      backend.kT(new MFX(), settings, this);
    }

    /// <summary>
    /// Reads "&lt;table&gt;_internal.rsd" and adds a column for each definition of info type "data"
    /// or "input". When creatingSchema is true nothing is added, so the inner test reduces to
    /// includeCustomFields. It returns true only when neither flag is set; any exception gives
    /// false, so the describe request runs.
    /// </summary>
    public bool n() {
      ZG reader = new ZG(connection, null);
      string fileName = targetTable.n() + "_internal.rsd";
      try {
        if (reader.I(fileName) != null) {
          Ubq<MdC> definitions = reader.S(reader.I(fileName));

          using (MMG<MdC> e = definitions.W()) {
            while (e.MoveNext()) {
              MdC definition = e.Current;

              string info = definition.Dv("info:type");
              if (info != null && (MMb.p(info, "data") || MMb.p(info, "input")) && !creatingSchema) {
                found = true; // Mark that we found some tables information.
                if (creatingSchema || includeCustomFields) {
                  columnNames.Add(definition.Dv("info:name"));
                }
                //  Save all the information into variables.
                var column = new MFh.oa(definition.Dv("info:name"));
                I(definition, column);
                this.columns.Add(column);
              }
            }
          }

          return !creatingSchema && !includeCustomFields;
        }
      } catch (Exception) {
      }

      return false;
    }

    /// <summary>
    /// Fills a column from info:* attributes. Filterable defaults to true and the type to "string".
    /// Anything whose info:type is not "data" is a pseudo column. Every other:* attribute is copied
    /// to dsk, and long columns drop their size to -1.
    /// </summary>
    public virtual MFh.oa I(MdC row, MFh.oa column) {
      column.dsi = Kv.sU(row.Dv("info:iskey"), false);
      column.k = Kv.sr(row.Dv("info:datatype"), "string");
      column.X = Kv.sr(row.Dv("info:description"), "");
      column.U = Kv.sU(row.Dv("info:filterable"),
        true); // If not specified assume that the column is queryable.
      column.dsj = Kv.sU(row.Dv("other:pathparameter"), false);
      column.O = Kv.sA(row.Dv("info:columnsize"), -1);
      column.M = Kv.sr(row.Dv("info:references"), "");
      column.m = !Kv.sy(row.Dv("info:type"), "data");
      string key;
      string[] others = row.Dk("other:*");
      for (int counter = 0; counter < others.Length; counter++) {
        key = others[counter];
        column.dsk.u(key, row.Dv(key));
      }

      if (Kv.sy(column.k, "long")) {
        column.O = -1;
      }

      return column;
    }

    public string qT() {
      string result = null;
      return result;
    }

    /// <summary>
    /// Sorts by name with string.CompareTo, which compares using the current culture.
    /// </summary>
    private static int CompareByName(MFh.oa first, MFh.oa second) {
      int result = first.S.CompareTo(second.S);
      return result;
    }
  }
}
