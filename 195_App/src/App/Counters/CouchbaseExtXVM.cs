/*
 * Turns a streamed query response into rows. QueryResultHandler receives JSON events from the
 * JsonNavigator it creates and follows a state machine over the "results" array. It collects each
 * object's fields into a row by column index and hands each finished row to
 * ExecuteN1qlCommand.ProcessRow. A server "errors" block with a "msg" value, or a failure in
 * ProcessRow, is stored and later raised by ThrowIfFailed, and every event after that is ignored.
 * JsonBuilder rebuilds JSON text from the same events for nested values and whole rows.
 * BucketCreator uses RestRequestBase to create a bucket and then polls it until a node reports a
 * status.
 */
using System;
using System.Collections;

namespace App.Counters {
internal class QueryResultHandler : bZ {
   private const int NullToken = 5;
   private const int NumberToken = 3;
   private const int LiteralToken = 4;
   private ComparisonException error;
   private ArrayList row;
   private bool[] quoted;
   private ExecuteN1qlCommand command;
   /// <summary>
   /// Maps a column key (an alias or a lowercased name) to its index in row. It grows across rows
   /// and is never cleared, so indices stay the same for the whole response.
   /// </summary>
   private Hashtable columnIndexes;
   private JsonNavigator navigator;
   /// <summary>
   /// 0 is outside results, 1 inside the results array, 2 inside a row object, 3 after a field
   /// name, 4 inside a nested field value, 10 inside errors, and 11 after an errors "msg" label.
   /// </summary>
   private int state;
   /// <summary>
   /// Bracket depth within a nested field value. It starts at 1 for the opening token, and state
   /// returns to 3 when it reaches 0.
   /// </summary>
   private int depth;
   private string fieldName;
   private QueryBuilder fieldValue;
   private bool isNull;
   private bool isQuotedValue;
   private JsonBuilder nestedJson;
   private KeyIndex<string, string> aliases;
   /// <summary>
   /// Maps each column key back to the field name first seen for it; it is passed to ProcessRow
   /// with every row.
   /// </summary>
   private KeyIndex<string, string> realNames;
   private string collectionName;
   /// <summary>
   /// Non-null only when an initial collection name is given. It then records every event at state
   /// 2 or above, and its text becomes an extra unquoted column named after the collection.
   /// </summary>
   private JsonBuilder wholeDocument;
   public QueryResultHandler(ExecuteN1qlCommand handler, string initialCollName, KeyIndex<string, string> aliases) {
      this.state = 0;
      command = handler;
      columnIndexes = new Hashtable();
      this.aliases = aliases;
      realNames = new KeyIndex<string, string>();
      fieldValue = new QueryBuilder();
      nestedJson = new JsonBuilder();
      bool isMultiColl = (initialCollName != null);
      if (isMultiColl) {
         collectionName = initialCollName;
         wholeDocument = new JsonBuilder();
      }
      navigator = new JsonNavigator();
      navigator.j(this);
      navigator.T(false);
      navigator.q(false);
      navigator.B("CacheContent=false");
      navigator.B("FireEventsOnBrackets=True");
   }
   public void WriteChars(char[] buffer, int offset, int len) {
      navigator.L(buffer, offset, len);
   }
   public void ThrowIfFailed() {
      if (error != null) {
         throw error;
      }
   }
   public void OnStartValue(string label) {
      if (error != null) {
         return;
      }
      // Recorded before the switch, so the row's opening "{" seen at state 1 is added separately
      // after the Reset below.
      if (wholeDocument != null && state >= 2) {
         wholeDocument.AppendToken(label);
      }
      switch (state) {
         case 0:
            if (label.Equals("results")) {
               state = 1;
            }
            else if (label.Equals("errors")) {
               state = 10;
            }
            break;
         case 10:
            if (label.Equals("msg")) {
               state = 11;
            }
            break;
         case 1:
            if (label.Equals("{")) {
               // Each row starts with one null per known column, so a field absent from this
               // object stays null. For example, with columns id and name already known, a row
               // holding only id sends name as null.
               state = 2;
               row = new ArrayList();
               while (columnIndexes.Count > row.Count) {
                  row.Add(null);
               }
               EnsureFlagCapacity(columnIndexes.Count);
               // Clears every flag, including those beyond the current column count.
               for(int i = 0; i < quoted.Length; i++) {
                  quoted[i] = false;
               }
               if (wholeDocument != null) {
                  wholeDocument.Reset();
                  wholeDocument.AppendToken(label);
               }
            }
            break;
         case 2:
            // In state 2, any start label is a field name.
            fieldName = label;
            fieldValue.y(0);
            isNull = false;
            state = 3;
            break;
         case 3:
            // A start event while a field value is expected means the value is an object or array,
            // so it is collected as text in nestedJson.
            depth = 1;
            state = 4;
            nestedJson.Reset();
            nestedJson.AppendToken(label);
            break;
         case 4:
            nestedJson.AppendToken(label);
            if (label.Equals("{") || label.Equals("[")) {
               depth++;
            }
            break;
      }
   }
   public void OnEndValue(string label) {
      if (error != null) {
         return;
      }
      if (wholeDocument != null && state >= 2) {
         wholeDocument.CloseToken(label);
      }
      switch (state) {
         case 1:
            // Leaving results returns to state 0, where a later "errors" label can still be
            // recognised.
            if (label.Equals("results")) {
               state = 0;
            }
            break;
         case 2:
            // At the end of a row object, the whole-document column is added last and the row then
            // goes to ProcessRow. A ComparisonException there is kept in error and stops all
            // further event handling.
            state = 1;
            if (wholeDocument != null) {
               AddColumn(collectionName, wholeDocument.ToString(), false);
            }
            try {
               command.ProcessRow(realNames, columnIndexes, row, quoted);
            }
            catch (ComparisonException ex) {
               error = ex;
            }
            break;
         case 3:
            state = 2;
            // isNull selects a null value over the buffered text.
            AddColumn(fieldName, isNull ? null : fieldValue.ToString(), isQuotedValue);
            break;
         case 4:
            nestedJson.CloseToken(label);
            if (label.Equals("}") || label.Equals("]")) {
               depth--;
            }
            // Back at depth 0, the nested text becomes the field value; JsonBuilder yields "" for
            // an empty "{}" or "[]".
            if (depth == 0) {
               state = 3;
               isNull = false;
               fieldValue.Ti(nestedJson.ToString());
            }
            break;
      }
   }
   public void OnStringValue(string value) {
      if (error != null) {
         return;
      }
      if (wholeDocument != null && state >= 2) {
         wholeDocument.AppendValue(value);
      }
      switch (state) {
         case 4:
            nestedJson.AppendValue(value);
            break;
         // The first string after an errors "msg" label becomes the stored error.
         case 11:
            error = new ComparisonException("Couchbase", "Received error from server: " + KeywordValidator.ja(value));
            break;
         case 3:
            // navigator.y() decides how the scalar is stored. NullToken marks it null, NumberToken
            // and LiteralToken copy the text unquoted, and anything else goes through sg and is
            // marked quoted.
            switch (navigator.y()) {
               case NullToken:
                  isQuotedValue = false;
                  isNull = true;
                  break;
               case NumberToken:
               case LiteralToken:
                  isQuotedValue = false;
                  fieldValue.Ti(value);
                  break;
               default:
                  isQuotedValue = true;
                  KeywordValidator.sg(value, true, fieldValue);
                  break;
            }
            break;
      }
   }
   public void OnNumberValue(int i, string value) {
   }
   public void OnKey(string val) {}
   public void OnRaw(string val) {}
   public void OnStart() {}
   public void OnFinish() {}
   /// <summary>
   /// Keys a column by its alias when aliases holds the name, otherwise by its lowercase form, so
   /// without an alias "Name" and "name" share one column. A new key takes the next index and is
   /// appended to row; a known key overwrites its slot.
   /// </summary>
   private void AddColumn(string realColl, string realValue, bool isQuoted) {
      string tableName;
      if (aliases != null && aliases.ContainsKey(realColl)) {
         tableName = aliases.r(realColl);
      }
      else {
         tableName = realColl.ToLower();
      }
      if (columnIndexes.ContainsKey(tableName)) {
         int index = (int) columnIndexes[tableName];
         row[index] = realValue;
         EnsureFlagCapacity(index + 1);
         quoted[index] = isQuoted;
      }
      else {
         int index = columnIndexes.Count;
         columnIndexes[tableName] = index;
         realNames.g(tableName, realColl);
         row.Add(realValue);
         EnsureFlagCapacity(index + 1);
         quoted[index] = isQuoted;
      }
   }
   /// <summary>
   /// Keeps at least 16 flags and grows by doubling, copying the old flags across. For example,
   /// length 16 with size 40 grows to 32 and then to 64.
   /// </summary>
   private void EnsureFlagCapacity(int size) {
      size = Math.Max(size, 16);
      if (quoted == null) {
         quoted = new bool[size];
      }
      else if (quoted.Length < size) {
         int newSize = quoted.Length * 2;
         while (newSize < size) {
            newSize *= 2;
         }
         bool[] grown = new bool[newSize];
         Array.Copy(quoted, 0, grown, 0, quoted.Length);
         quoted = grown;
      }
   }
}

/// <summary>
/// Writes JSON text from start, end and value events. "{" and "[" open a container, and any other
/// start label is written as a key through sv followed by ":". afterKey suppresses a separator
/// between a key and its value.
/// </summary>
internal sealed class JsonBuilder : System.Object {
   private QueryBuilder buffer;
   private iCj<bool> hasItems;
   private bool afterKey;
   public JsonBuilder() {
      buffer = new QueryBuilder();
      hasItems = new iCj<bool>();
      afterKey = false;
   }
   /// <summary>
   /// Must run before each reuse; QueryResultHandler resets at each row and at each nested value.
   /// </summary>
   public void Reset() {
      buffer.y(0);
      hasItems.C();
      afterKey = false;
   }
   public override string ToString() {
      string t = buffer.ToString();
      // An empty object or array reads back as an empty string.
      return (t.Equals("[]") || t.Equals("{}")) ? "" : t;
   }
   private void AppendSeparator() {
      if (hasItems.N() == 0) {
         return;
      }
      if (afterKey) {
         afterKey = false;
         return;
      }
      if (hasItems.r()) {
         buffer.Ti(",");
      } 
      else {
         hasItems.E();
         hasItems.A(true);
      }
   }
   public void AppendToken(string prefix) {
      if (prefix.Equals("{")) {
         AppendSeparator();
         hasItems.A(false);
         buffer.Ti(prefix);
      }
      else if (prefix.Equals("[")) {
         AppendSeparator();
         hasItems.A(false);
         buffer.Ti(prefix);
      }
      else {
         AppendSeparator();
         KeywordValidator.sv(prefix, true, buffer);
         buffer.Ti(":");
         afterKey = true;
      }
   }
   public void CloseToken(string suffix) {
      // Only closing brackets write anything; other end labels are ignored.
      if (suffix.Equals("}") || suffix.Equals("]")) {
         hasItems.E();
         buffer.Ti(suffix);
      }
   }
   public void AppendValue(string val) {
      AppendSeparator();
      buffer.Ti(val);
   }
}

/// <summary>
/// Posts a new bucket and then waits until a GET on it lists a node with a status.
/// </summary>
internal class BucketCreator : RestRequestBase, IProcedure, IJsonCollector {
   private static string[] RequiredSettings;
   private static string[] OptionalSettings;
   public string GetDescription() {
      string ret = "";
      return ret;
   }
   /// <summary>
   /// The order matters: required settings are checked and added first, then the auth-specific one,
   /// then the optional ones that are set. EnsureBucketAbsent runs before the POST, and polling
   /// follows it.
   /// </summary>
   public void CreateBucket(ProcedureSession props) {
      SetRequestContext(props);
      ResponseBodyCollector createHandler = new ResponseBodyCollector(props);
      ItemList<string> names = new ItemList<string>();
      ItemList<string> values = new ItemList<string>();
      string[] cfgNames = RequiredSettings;
      for (int i = 0; i < cfgNames.Length; i++) {
         string nm = cfgNames[i];
         RequireSetting("CreateBucket", nm);
         names.Add(nm);
         values.Add(props.YG(nm));
      }
      string authType = props.YG("authType");
      // With authType "sasl" the password is sent; any other type instead sends bucketProxyPort
      // under the name proxyPort.
      if (authType.Equals("sasl")) {
         string password = props.YG("saslPassword");
         if (!KeywordValidator.ji(password)) {
            names.Add("saslPassword");
            values.Add(password);
         }
      }
      else {
         string proxyPort = props.YG("bucketProxyPort");
         if (!KeywordValidator.ji(proxyPort)) {
            names.Add("proxyPort");
            values.Add(proxyPort);
         }
      }
      cfgNames = OptionalSettings;
      for (int i = 0; i < cfgNames.Length; i++) {
         string nm = cfgNames[i];
         string val = props.YG(nm);
         if (!KeywordValidator.ji(val)) {
            names.Add(nm);
            values.Add(val);
         }
      }
      string URI = "/pools/default/buckets/" + KeywordValidator.jd(props.YG("name"));
      EnsureBucketAbsent(props, URI);
      SendRequest("POST", "/pools/default/buckets", names, values, createHandler);
      object LOCK = new object();
      // Timeout is multiplied by 1000, so 30 gives 30000 ms. A value of 0 or less makes the loop
      // poll with no deadline.
      int timeoutInMs = KeywordValidator.ty(props.YG("Timeout"), 60) * 1000;
      long timeend = Clock.C() + timeoutInMs;
      while (timeoutInMs <= 0 || Clock.C() <= timeend) {
         ResponseBodyCollector nodeHandler = new ResponseBodyCollector(props);
         nodeHandler.SetCollectBody(true);
         SendRequest("GET", URI, null, null, nodeHandler);
         // Reset before each parse because ReadResponse only adds to it.
         readyNodes = 0;
         PathSplitter nodeParser = new PathSplitter(props);
         nodeParser.L(true);
         nodeParser.D(this);
         nodeParser.H(false);
         nodeParser.j("/nodes");
         nodeParser.v(nodeHandler.GetBody());
         nodeParser.F();
         if (readyNodes > 0) {
            break;
         }
         try {
            KeywordValidator.m(LOCK, 500);
         }
         catch (Exception) {
         }
      }
      // Reached when the deadline passes with no node counted.
      if (readyNodes == 0) {
         throw new ComparisonException("Couchbase", "Timed out while waiting for bucket to be initialized.");
      }
      props.Tc().fs("*");
      props.ba("success", "true");
      props.Te();
   }
   private void EnsureBucketAbsent(ProcedureSession p, string path) {
      ResponseBodyCollector h2 = new ResponseBodyCollector(p);
      h2.SetCollectBody(true);
      try {
         SendRequest("GET", path, null, null, h2);
      }
      catch (Exception ex) {
         // A not-found failure means the bucket is absent; ResponseBodyCollector raises exactly
         // this message when a response chunk contains it.
         string mesg = KeywordValidator.Mq(ex);
         bool contains = mesg.Contains("Requested resource not found.");
         if (contains) {
            return;// Make sure this is the exception we are expecting
         }
         throw;
      }
      PathSplitter p2 = new PathSplitter(p);
      p2.L(true);
      p2.D(this);
      p2.H(false);
      p2.j("/nodes");
      p2.v(h2.GetBody());
      p2.F();
      // A successful GET whose "/nodes" entries include a status means the bucket already exists.
      bool exists = readyNodes >= 1;
      if (exists) {
         throw new ComparisonException("Couchbase", "Bucket with given name already exists");
      }
   }
   private int readyNodes = 0;
   /// <summary>
   /// Counts each element at the parser's path whose status ji does not report.
   /// </summary>
   public void ReadResponse(ProcedureSession p) {
      string status = p.Tc().fR("status");
      bool isSuccessElem = !KeywordValidator.ji(status);
      if (isSuccessElem) {
         readyNodes++;
      }
   }
   static BucketCreator() {
      string[] requiredTmp = {
         "name",
         "authType",
         "bucketType",
         "ramQuotaMB"
      };
      RequiredSettings = requiredTmp;
      string[] optionalTmp = {
         "evictionPolicy",
         "flushEnabled",
         "parallelDBAndViewCompaction",
         "replicaIndex",
         "replicaNumber",
         "threadsNumber",
         "compressionMode",
         "conflictResolutionType"
      };
      OptionalSettings = optionalTmp;
   }
}
}
