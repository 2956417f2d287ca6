/*
 * Lists tables for a CSV connection. When the parser's D is set, Exec emits a single
 * AggregatedFiles view row if Wa.bY agrees, and nothing otherwise. When D is not set and Wa.be
 * agrees, it emits one row for a local or single resolvable file, or one row per file from a
 * storage listing. Each row goes through RetrieveDownloadableFileResults, which derives the table
 * name, and is pushed by RetrieveDownloadableFileResultsDownloadVersions. historyCollapsed decides
 * whether a hidden extra row precedes each visible one.
 */
using System;
using System.IO;

using MelmeTro;

namespace dwo230R {
/// <summary>
/// Lists the tables available from the CSV files.
/// </summary>
internal class Qyv:RSBOperation {
    /// <summary>
    /// Shared by every naming call on this instance; it is passed to KK.U with each candidate name
    /// when history is not collapsed.
    /// </summary>
    private readonly BmU<String> subResources = new BmU<String>();
    /// <summary>
    /// Set to the inverse of the parser's dwa before any row is produced. ensureFormat receives dwa
    /// itself, so KK.Rq is applied exactly when history is not collapsed.
    /// </summary>
    private bool historyCollapsed;

    public void Exec(RSBContext context) {
        sG connection = (sG)context.GetObject("connection");
        QKN columnInput = QKN.E(context, context.GetInputItem(), connection.Js());
        bool getTables = columnInput.D;
        if(getTables) {
            bool isaggregate = Wa.bY(context);
            if (isaggregate) {
                RSBItem resourceItem = context.GetOutputItem();
                resourceItem.SetAttr("BaseCatalogName",connection.Ou());
                resourceItem.SetAttr("BaseSchemaName",connection.Os());
                resourceItem.SetAttr("BaseTableName","AggregatedFiles");
                resourceItem.SetAttr("TableName","AggregatedFiles");
                resourceItem.SetAttr("TableType","VIEW");
                resourceItem.SetAttr("other:uri",columnInput.A);
                context.PushItem();
                // Returns right after the single view row; when Wa.bY does not agree, this branch
                // pushes nothing.
                return;
            }
        } else {
            bool elements = Wa.be(context);
            if (elements) {
              RSBItem query_item = context.CreateItem();
              KK.BU(context.GetInputItem(), query_item, false);
              Wa.E(query_item, connection);
              jZa.C(context, query_item, connection);
              String uri = query_item.GetAttr("URI");
              String localDir = jZa.v(uri);
              jve localConn = jvv.C(uri, connection);
              // IncludeFiles is lower-cased and split on "," before it is matched against the URI.
              String[] includeFiles = KK.ak(KK.Rx(columnInput.dvw,"").ToLower(),",");
              String tableName = context.GetInput("TableName");
              historyCollapsed = !columnInput.dwa;
              try {
                // Local-file and aggregated connection types produce one row with the fixed name
                // "streamedtable".
                if (localConn == jve.File || localConn == jve.Aggregated || localConn == jve.Aggregated_Multi ) {
                  RetrieveLocalFiles(context, uri, "streamedtable", columnInput);
            }else if (!H(uri, localConn) && jZa.p(includeFiles, KK.Cp(new String[] { uri }), localDir).Length == 1) {
                        tableName = KK.Rx(tableName, connection.OP("TableName"));
                        RetrieveLocalFiles(context, uri, !KK.aG(tableName) ? tableName : KK.E(uri), columnInput);
              }else{
                jvx operation = new jvx(context, query_item);
                jOR csvList = jvO.b().N(operation);
                operation.S("IncludeFiles", columnInput.dvw);
                string fileToDownload = operation.E();
                BmU<jvR> results = csvList.sK(new jvR(operation.k(), fileToDownload));
                // rx() is called on the listing only after sK has returned its results.
                csvList.rx();
                // With no results, only a fileToDownload ending in ".gz" still yields a row;
                // anything else yields none.
                if (results.hK() == 0) {
                  if(fileToDownload.EndsWith(".gz")) {
                    RetrieveLocalFiles(context, localDir+fileToDownload, KK.E(fileToDownload), columnInput);
                    }
                }else{
                      using (jNh<jvR> iterator = results.M()) {
                        while (iterator.MoveNext()) {
                          jvR storageFile = iterator.Current;
                          bool validExtension = ExtensionIsValid(storageFile.L());
                          // Entries for which I() does not hold, and entries whose L() ends in
                          // .tar.gz, .tar or .zip, are skipped.
                          if(!storageFile.I() || validExtension) {
                            continue;
                          }
                          String fileName = storageFile.g();
                          // folderPath comes from jNR.C with the length of fileToDownload. When
                          // jZa.D holds, it goes through jNR.C with 1 again, except for objects
                          // when fileToDownload is empty or ends with "/".
                          String folderPath = jNR.C(fileName, fileToDownload.Length);
                          if(jZa.D(folderPath)){
                            bool isObject = jvv.R(storageFile.D());
                            if(!(isObject && (fileToDownload.Length <= 0 || fileToDownload.EndsWith("/"))))
                              folderPath = jNR.C(folderPath, 1);
                          }
                          RetrieveDownloadableFileResults(context, localDir+fileName, folderPath, storageFile.H(), columnInput);
                        }
                      }
                  }
                }
	      }catch(IOException){
              }
            }
        }
    }

    public string Info() {
        string data = null;
        return data;
    }
    private void RetrieveLocalFiles(RSBContext context, String localPath, String localName, QKN tableParser) {
      RetrieveDownloadableFileResults(context, localPath, localName, null, tableParser);
    }

    private void RetrieveDownloadableFileResults(RSBContext context, String localPath, String localName, jNy fileResult, QKN tableParser) {
      // KK.Bo is applied twice, pairing jBZ.N() and then "/" with the parser's dwb, before the
      // name goes to ensureFormat.
      String csvBaseName = KK.Bo(KK.Bo(localName, jBZ.N(), tableParser.dwb), "/", tableParser.dwb);
      String csvName = ensureFormat(csvBaseName, tableParser.dwa);

      // With history collapsed, each file yields two rows: a hidden one named by
      // evaluateDownloadVersions, then a visible one under csvName without the subResources step.
      if(historyCollapsed){
        RetrieveDownloadableFileResultsDownloadVersions(context, localPath, evaluateDownloadVersions(csvName), fileResult, true);
      }else{
        csvName = KK.U(subResources, csvName, true);
      }
      RetrieveDownloadableFileResultsDownloadVersions(context, localPath, csvName, fileResult, false);
    }

    private void RetrieveDownloadableFileResultsDownloadVersions(RSBContext context, String localPath, String csvName, jNy fileResult, bool hidden) {
      context.SetOutput("BaseTableName", csvName);
      context.SetOutput("TableName", csvName);
      sG conn = ((sG) context.GetObject("connection"));
      context.SetOutput("BaseSchemaName", conn.Os());
      context.SetOutput("BaseCatalogName", conn.Ou());
      context.SetOutput("TableType", "TABLE");
      // Attributes from fileResult are copied only where KK.aG holds for the output item's current
      // value, so the values set above are kept.
      context.SetOutput("IsHidden", KK.at (hidden));
      if(fileResult != null) {
        jNQ attrs = KK.BJ(fileResult);
        while (attrs.sh()) {
          String attr = (String) attrs.sq();
          if (KK.aG(context.GetOutputItem().GetAttr(attr))) {
            String attrValue = (String) fileResult.S(attr);
            context.SetOutput(attr, attrValue);
          }
        }
      }
      // Set after the copy loop, so it overrides any other:uri taken from fileResult.
      context.SetOutput("other:uri", localPath);
      context.PushItem();
    }
    private String ensureFormat(String filePath, bool returnHistoryOriginal) {
      String retValue = filePath;
      if (returnHistoryOriginal) {
        try {
          // If KK.Rq throws, the path is returned unchanged.
          retValue = KK.Rq(retValue);
        } catch (Exception ) {}
      }
      return retValue;
    }

    private bool H(String uri, jve type) {
      // Names ending in .tar.gz, .tar, .zip or .gz return true at once; for example, "a.zip" gives
      // true without further checks.
      var val = !ExtensionIsValid(uri) && !uri.EndsWith(".gz");
      bool retValue;
      if (!val) {
        retValue = true;
      }else if(type == jve.Multi){
        // For Multi connections, the result is KK.Rn(uri) alone.
        retValue = KK.Rn(uri);
      }else{
        try {
          // A dot in KK.E of the Ky parse result, or else in KK.E(uri), returns false; parse
          // errors fall through to the next check.
          string csvName = new Ky (uri).Q();
          if (KK.E(csvName).Contains(".")){
            retValue = false;
            return retValue;
          }
        } catch (Exception) {}
        try {
          if (KK.E(uri).Contains(".")){
            retValue = false;
            return retValue;
          }
        } catch (Exception) {}
        // Otherwise the URI counts only when it ends with "/".
        retValue = uri.EndsWith(@"/");
      }
      return retValue;
    }
    private bool ExtensionIsValid(String name) {
      // The suffix checks are case-sensitive, so ".ZIP" does not match.
      bool retValue = name.EndsWith(".tar.gz") || name.EndsWith(".tar") || name.EndsWith(".zip");
      return retValue;
    }
    private String evaluateDownloadVersions(String name) {
      String retValue;
      // When KK.RR gives an empty result, ".csv" is appended; otherwise trimOffExtension shortens
      // the name.
      if(KK.RR (name).Length == 0){
        retValue = name + ".csv";
      } else {
        retValue = trimOffExtension(name);
      }
      return retValue;
    }
    private String trimOffExtension(String input) {
      // Keeps, from index 0, a count equal to the input length minus the KK.RR length; for
      // example, 10 characters with a 4-character KK.RR result keep 6.
      String retValue = jNR.L(input, 0, input.Length - KK.RR (input).Length);
      return retValue;
    }
}
}
