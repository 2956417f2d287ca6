/*
 * Works out the target file for an insert and hands the row to the per-connection current-file
 * writer. Exec derives the extension, the table name and, for destinations, a folder from the
 * table attribute. It then builds the URI per batch through BuildBatchFileUri or by appending the
 * table name, and records the first file on the current-file state. GetCurrentFile issues BEGIN
 * through QTy when no state exists yet, and FilePerBatch ends every call with INTERNAL_COMMIT.
 * GetTargetFileName applies the same naming rules using only the context inputs.
 */
using System;
using System.IO;

using MelmeTro;

namespace dwo230R {
  internal class CsvInsertOperation : QGx, MelmeTro.RSBOperation {
    public void Exec(MelmeTro.RSBContext d) {
      this.U(d);
      QKN options = QKN.F(d, l, l.GetAttr("table"), dtd.Js());
      bool isDestination = KK.Rk(dtd.OP("IsDestination"), false);
      string baseUri = KK.Rx(dtd.OP("URI"), "");
      string insertMode = KK.Rx(l.GetAttr("InsertMode"), "SingleFile");
      string fileUri = l.GetAttr("uri");
      string extension = null;
      string tableName = null;
      string folder = null;
      string table = l.GetAttr("table");
      try {
        if(table != null) {
          extension = KK.RR(table);
          tableName = KK.Rq(table);
          if(isDestination) {
            string path = KK.Bo(table, "/", jBZ.N());
            folder = KK.Rx(KK.Rx(path), "");
            KK.p(CombineUri(baseUri, folder, "", false), "");
          }
        }
      }
      catch(IOException) {}
      // A child URI is one that passes KK.mA against baseUri, differs from it and fails KK.Rn. It
      // gets no folder, and in single-file mode no table name is appended.
      bool isChild = KK.mA(fileUri, baseUri, false) && !KK.Rd(fileUri, baseUri) && !KK.Rn(fileUri);
      bool filePerBatch = KK.Rd(insertMode, "FilePerBatch");
      var current = GetCurrentFile(d);
      if(filePerBatch) {
        fileUri = BuildBatchFileUri(fileUri, isChild ? "" : folder, tableName, current, options.dwd, options.U);
      }
      else if(tableName != null && !isChild) {
        fileUri = CombineUri(fileUri, folder, tableName, true);
      }
      // The fallback literal supplies its own dot, while extension is appended exactly as KK.RR
      // returned it.
      if(KK.aG(KK.RR(fileUri))) { 
        if(KK.aG(extension)) {
          fileUri = fileUri+"."+"csv";
        }
        else {
          fileUri = fileUri+extension;
        }
      }
      // A q of -1 marks a state with no file yet, so only the first call records the URI and
      // insert mode.
      if(current.q == -1) {
        current.q = KK.RE(fileUri);
        current.O = fileUri;
        current.V = insertMode;
      }
      if(KK.aG(l.GetAttr("OutputStreamURI"))) {
        l.SetAttr("OutputStreamURI", fileUri);
      }
      l.SetAttr("Delimiter", this.F(options));
      if(options.R) {
        l.SetAttr("HideRowNumber", "true");
      }
      String fullPath;
      try {
        fullPath = KK.E(fileUri);
      } catch(Exception) {
        fullPath = fileUri;
      }
      // When KK.Rp does not match the new path against the one stored last, J(true) is called on
      // the writer before the path is replaced.
      if(!KK.Rp(fullPath, current.S)) {
        current.I.J(true);
      }
      current.S = fullPath;
      if(KK.Rd(insertMode, "SingleFile") && options.dvv) {
        current.I.C(options.g());
      }
      d.Call(current.I, l);
      if(filePerBatch) {
        CallVerb("INTERNAL_COMMIT", d);
      }
    }
    public string Info() {
      string info = null;
      return info;
    }
    private static void CallVerb(string verb, MelmeTro.RSBContext context) {
      MelmeTro.RSBItem item = context.CreateItem();
      KK.BU(context.GetInputItem(), item, false);
      item.SetAttr("Verb", verb);
      context.Call(new QTy(), item);
    }
    private static String BuildBatchFileUri(string uri, string folder, string tableName, QTy.fp current, string namingConvention, bool appendTable) {
      string directory = CombineUri(uri, folder, tableName, appendTable);
      if(!KK.Ra(directory)) {
        KK.v(directory);
      }
      // The name is current.g.yn("") joined to current.f with "_". Under "TableName_BatchNumber"
      // the table name replaces the first part, so table "orders" with f 3 gives "orders_3".
      string fileName = current.g.yn("")+"_"+current.f;
      if(KK.Rd(namingConvention, "TableName_BatchNumber")) {
        fileName = tableName+"_"+current.f;
      }
      return KK.U(directory, fileName);
    }
    private static String CombineUri(string uri, string folder, string tableName, bool appendTable) {
      string result = uri;
      if(!KK.Rn(uri)) {
        result = KK.Rx(uri);
      }
      if(!KK.aG(folder)) {
        result = KK.U(result, folder);
      }
      string combined = appendTable ? KK.U(result, tableName) : result;
      return combined;
    }
    private static QTy.fp GetCurrentFile(MelmeTro.RSBContext d) {
      sG connection = (sG) d.GetObject("connection");
      var current = QTy.H(connection);
      if(current == null) {
        CallVerb("BEGIN", d);
        // The state is read again after BEGIN, and a second null means BEGIN did not create it, so
        // the insert fails.
        current = QTy.H(connection);
        if(current == null) {
          throw new MelmeTro.RSBException("", "Could not initialize the current file.");
        }
      }
      return current;
    }
    public static string GetTargetFileName(MelmeTro.RSBContext d) {
      string table = KK.Rx(d.GetInput("Table"), ((BRO) d.GetObject("Query")).v().X());
      string insertMode = KK.Rx(d.GetInput("InsertMode"), "SingleFile");
      string extension = null;
      try {
        if(table != null) {
          extension = KK.RR(table);
          table = KK.Rq(table);
        }
      }
      catch(System.Exception) {}
      string fileName = "";
      if(KK.Rd(insertMode, "FilePerBatch")) {
        var current = GetCurrentFile(d);
        string namingConvention = KK.Rx(d.GetInput("BatchNamingConvention"), "Timestamp_BatchNumber");
        bool createBatchFolder = KK.Rk(d.GetInput("CreateBatchFolder"), true);
        // CreateBatchFolder reads through KK.Rk with true and prefixes "table/", giving
        // "orders/orders_3" under TableName_BatchNumber.
        if(createBatchFolder) {
          fileName = table+"/";
        }          
        if(KK.Rd(namingConvention, "TableName_BatchNumber")) {
          fileName = fileName+table+"_"+current.f;
        }
        else {
          fileName = fileName+current.g.yn("")+"_"+current.f;
        }
      }
      else if(KK.aG(table)) {
        return "";
      }
      else {
        fileName = table;
      }
      if(KK.aG(KK.RR(fileName))) {
        fileName += KK.Rx(extension, ".csv");
      }
      return fileName;
    }
  }
}
