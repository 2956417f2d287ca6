/*
 * Classes for a table-style data connector. ListColumnsCommand, ListTablesCommand, SelectCommand,
 * TestConnectionCommand and UpdateCommand each fill an input node with request settings and pass
 * it to factory.nT, along with a new mec and the command itself. Select and Update then walk the
 * rows that AddRow collected in w, and ListColumns adds fixed system columns. CommandRegistry maps
 * upper-case command names to these types and registers EvdezaCrmProviderFactory.
 * EvdezaCrmRequestBuilder turns the statement and parameters in a kZ context into query-string
 * pieces: criteria, selected columns, operation name, last-modified filter and an XML payload.
 * XmlDataLoader fetches XML text from inline text, a local path or an HTTP request.
 */
namespace App.Channels {
   using System.Management;
   using System.Net;
   using System.Text;
   using System.Threading;
   using System.Windows.Forms;
   using System;

   /// <summary>
   /// Describes a table's columns: the columns reported by the request, followed by six fixed
   /// read-only system columns.
   /// </summary>
   internal class ListColumnsCommand : mYj, Nl, Yl {
      /// <summary>
      /// Assigned at the start of Execute, because AddColumn and AddSystemColumns both read it
      /// rather than taking the factory as an argument.
      /// </summary>
      private NodeFactory factory;

      /// <summary>
      /// Returns an empty info string, unlike EndXmlReaderCommand, which returns an rsb:info
      /// descriptor.
      /// </summary>
      public string GetInfo () {
         string info = "";
         return info;
      }

      /// <summary>
      /// The factory field is set first, so the public AddColumn has a factory to use whenever it
      /// is called while this command runs.
      /// </summary>
      public void Execute (NodeFactory factory) {
         this.factory = factory;
         XmlElementNode input = this.factory.vd ();
         XmlUtil.eI (this.factory.vn (), input, false);
         mYh.E (this.factory, input);
         string table = input.TB ("TableName");
         string uri = this.I (this.factory, table, "ListColumns");
         input.HZ ("uri", uri);
         // Both repeat paths are built from the table name. For table "Leads" they are
         // "/Leads/section" and "/Leads/section/FL".
         input.HZ("repeatelement", "/" + table + "/section");
         input.HZ ("subrepeatelement", "/" + table + "/section/FL");
         input.HZ ("errormsgxpath", "/response/error/message");
         // Clear runs before nT, so entries left in w by an earlier Execute on the same instance
         // are not mixed with this request's rows.
         this.w.Clear ();
         this.factory.nT ((Nl) new mec (), input, (Yl) this);

         // Runs only after nT has returned, so the fixed system columns come after any output
         // produced during the request.
         AddSystemColumns ();
      }

      /// <summary>
      /// Each block sets the same six names (ColumnName, TableName, IsKey, SystemDataType,
      /// IsReadOnly, Description) and ends with vF. ID is the only block with IsKey True.
      /// Created_Time and Modified_Time are datetime and the other four are string. Modified_Time
      /// is also the column named in CommandRegistry's ReplicationTimeCheckColumn setting and the
      /// one the request builder treats as a last-modified filter.
      /// </summary>
      private void AddSystemColumns () {
         string tableName = this.factory.vs ("tablename");
         this.factory.HF ("ColumnName", "ID");
         this.factory.HF ("TableName", tableName);
         this.factory.HF ("IsKey", "True");
         this.factory.HF ("SystemDataType", "string");
         this.factory.HF ("IsReadOnly", "True");
         this.factory.HF ("Description", "Primary key for this table.");
         this.factory.vF ();
         this.factory.HF ("ColumnName", "SMOWNERID");
         this.factory.HF ("TableName", tableName);
         this.factory.HF ("IsKey", "False");
         this.factory.HF ("SystemDataType", "string");
         this.factory.HF ("IsReadOnly", "True");
         this.factory.HF ("Description", "SMOWNERID.");
         this.factory.vF ();
         this.factory.HF ("ColumnName", "SMCREATORID");
         this.factory.HF ("TableName", tableName);
         this.factory.HF ("IsKey", "False");
         this.factory.HF ("SystemDataType", "string");
         this.factory.HF ("IsReadOnly", "True");
         this.factory.HF ("Description", "SMCREATORID.");
         this.factory.vF ();
         this.factory.HF ("ColumnName", "Created_Time");
         this.factory.HF ("TableName", tableName);
         this.factory.HF ("IsKey", "False");
         this.factory.HF ("SystemDataType", "datetime");
         this.factory.HF ("IsReadOnly", "True");
         this.factory.HF ("Description", "Created Time.");
         this.factory.vF ();
         this.factory.HF ("ColumnName", "Modified_Time");
         this.factory.HF ("TableName", tableName);
         this.factory.HF ("IsKey", "False");
         this.factory.HF ("SystemDataType", "datetime");
         this.factory.HF ("IsReadOnly", "True");
         this.factory.HF ("Description", "Modified Time.");
         this.factory.vF ();
         this.factory.HF ("ColumnName", "MODIFIEDBY");
         this.factory.HF ("TableName", tableName);
         this.factory.HF ("IsKey", "False");
         this.factory.HF ("SystemDataType", "string");
         this.factory.HF ("IsReadOnly", "True");
         this.factory.HF ("Description", "MODIFIEDBY.");
         this.factory.vF ();
      }

      /// <summary>
      /// Maps a field type to a system type. integer, datetime, date and boolean pass through
      /// lower-cased, currency becomes double, and everything else becomes string. For example
      /// "currency" gives "double" and "email" gives "string".
      /// </summary>
      private string MapDataType (string type) {
         string mapped = "";
         string result;
         bool skip = !TextSlice.a (type, "integer") && !TextSlice.a (type, "datetime") && !TextSlice.a (type,
            "date") && !TextSlice.a (type, "boolean");
         if (!skip) {
            mapped = type.ToLower ();
         } else {
            skip = !TextSlice.a (type, "currency");
            if (!skip) {
               mapped = "double";
            } else {
               mapped = "string";
            }
         }

         result = mapped;
         return result;
      }

      /// <summary>
      /// Builds one column description from a returned field. Spaces in the label become
      /// underscores in both ColumnName and Description, so "First Name" becomes "First_Name".
      /// IsKey is always False here; the only key column comes from AddSystemColumns.
      /// </summary>
      public void AddColumn (XmlElementNode row) {
         string dataType = MapDataType (row.TB ("fl@type"));
         this.factory.HF ("ColumnName", row.TB ("fl@label").Replace (" ", "_"));
         this.factory.HF ("TableName", row.TB ("tablename"));
         this.factory.HF ("IsKey", "False");
         this.factory.HF ("SystemDataType", dataType);
         // Required and IsReadOnly are copied unchanged from the fl@req and fl@isreadonly values.
         this.factory.HF ("Required", row.TB ("fl@req"));
         this.factory.HF ("IsReadOnly", row.TB ("fl@isreadonly"));
         this.factory.HF ("Description", row.TB ("fl@label").Replace (" ", "_"));
         this.factory.vF ();
      }
   }

   /// <summary>
   /// Lists tables. It sends a request with no table name and adds one output entry per accepted
   /// row.
   /// </summary>
   internal class ListTablesCommand : mYj, Nl, Yl {
      private NodeFactory factory;

      public string GetInfo () {
         string info = "";
         return info;
      }

      public void Execute (NodeFactory factory) {
         this.factory = factory;
         XmlElementNode input = this.factory.vd ();
         XmlUtil.eI (this.factory.vn (), input, false);
         mYh.E (this.factory, input);
         // null is passed as the table because this request is not tied to one table;
         // TestConnectionCommand builds its uri the same way.
         string uri = this.I (this.factory, null, "ListTables");
         input.HZ ("uri", uri);
         input.HZ ("repeatelement", "/response/result/row");
         input.HZ ("errormsgxpath", "/response/error/message");
         this.w.Clear ();
         this.factory.nT ((Nl) new mec (), input, (Yl) this);
      }

      /// <summary>
      /// A row is dropped when te holds for its value or when mYj.c against mYj.h returns zero or
      /// more. Otherwise the same value is written as both TableName and SchemaName.
      /// </summary>
      public void AddTable (XmlElementNode row) {
         bool skip = XmlUtil.te(row.TB("_")) || !(mYj.c(mYj.h, row.TB("_")) < 0);
         if (!skip) {
            factory.HF("TableName", row.TB("_"));
            factory.HF("SchemaName", row.TB("_"));
            factory.vF();
         }
      }
   }

   /// <summary>
   /// Static registry of command types and settings. Everything is set up in the static
   /// constructor, which the runtime runs once, before the first use of any static member.
   /// </summary>
   internal class CommandRegistry {
      public static bool IsInitialized = false;
      public static bool IsLoaded = false;
      public static string[] ColumnNames = new string [0];
      public static string [] SchemaNames=null;
      /// <summary>
      /// Keys are upper-case dotted command names; values are the types that implement them.
      /// </summary>
      public static LookupTable<string, System.Type> CommandTypes = new LookupTable<string, System.Type> ();
      public static LookupTable<string, System.Type> LegacyCommandTypes=null;
      public static ew Configuration = new ew();

      /// <summary>
      /// Registers a new EvdezaCrmProviderFactory through hD.l, adds one configuration line, and
      /// adds eight command types: list tables, list columns, test connection, select, insert,
      /// update, delete and get-auth-token.
      /// </summary>
      static CommandRegistry () {
         hD.l (new EvdezaCrmProviderFactory ());
         // Names Modified_Time, the same column ListColumnsCommand adds as a fixed datetime
         // column.
         Configuration.G ("ReplicationTimeCheckColumn=Modified_Time");
         CommandTypes.u ("MELMETRO.ZOHOCRMADOOPS.LISTTABLES", typeof (ListTablesCommand));
         CommandTypes.u ("MELMETRO.ZOHOCRMADOOPS.LISTCOLUMNS", typeof (ListColumnsCommand));
         CommandTypes.u ("MELMETRO.ZOHOCRMADOOPS.TESTCONNECTION", typeof (TestConnectionCommand));
         CommandTypes.u ("MELMETRO.ZOHOCRMADOOPS.SELECT", typeof (SelectCommand));
         CommandTypes.u ("MELMETRO.ZOHOCRMADOOPS.INSERT", typeof (meg));
         CommandTypes.u ("MELMETRO.ZOHOCRMADOOPS.UPDATE", typeof (UpdateCommand));
         CommandTypes.u ("MELMETRO.ZOHOCRMADOOPS.DELETE", typeof (mYv));
         CommandTypes.u ("MELMETRO.ZOHOCRMADOOPS.GETAUTHTOKEN", typeof (mYZ));
      }
   }

   /// <summary>
   /// Reads one page of rows per Execute. The paging position is carried between calls in the
   /// rows@next value that ProcessRecords writes.
   /// </summary>
   internal class SelectCommand : mYj, Nl, Yl {
      /// <summary>
      /// Rows emitted so far across pages. It is restored from rows@next and increased once per row
      /// in ProcessRecords.
      /// </summary>
      private int rowCount = 0;
      /// <summary>
      /// Read from the query's limit; the code treats any value of zero or less as no limit.
      /// </summary>
      private int limit = 0;
      /// <summary>
      /// firstRow and lastRow bound the row window of the current request and stay -1 until
      /// rows@next or the window calculation sets them.
      /// </summary>
      private int firstRow = -1;
      private int lastRow = -1;
      private NodeFactory factory;

      public string GetInfo () {
         string info = "";
         return info;
      }

      public void Execute (NodeFactory factory) {
         this.factory = factory;
         XmlElementNode input = this.factory.vd ();
         XmlUtil.eI (this.factory.vn (), input, false);
         mYh.E (this.factory, input);
         mPg language = (mPg)this.factory.vP ("language.service");
         XmlElementNode connection = language.vd ("_connection");
         XmlElementNode query = language.vd ("_query");
         // Called with -1 for limit and 20 for the page size as second arguments.
         limit = XmlUtil.a (query.TB ("limit"), -1);
         int pageSize = XmlUtil.a (input.TB ("pagesize"), 20);
         string[] paging;
         string table, uri;
         // rows@next holds "rowCount|firstRow|lastRow" as written in ProcessRecords, for example
         // "20|1|20". Parts 0, 1 and 2 restore the three fields in that order.
         bool noPaging = XmlUtil.te (this.factory.vs ("rows@next"));
         if (!noPaging) {
            paging = XmlUtil.b (this.factory.vs ("rows@next"), false, '|');
            this.rowCount = XmlUtil.a (paging [0], -1);
            firstRow = XmlUtil.a (paging [1], -1);
            this.lastRow = XmlUtil.a (paging [2], -1);
         }

         // Fetching stops when the limit has been reached, or when the last window ended beyond
         // the rows actually received. Example: window 1..20 with only 15 rows returned leaves
         // rowCount 15 and lastRow 20, so 20 > 15 means no more data. A full page (20 and 20)
         // continues.
         bool canFetch = (limit <= 0 || this.rowCount < limit) && (this.lastRow <= 0 || !(this.lastRow > this.rowCount));
         if (!canFetch) {
            return;
         }

         // The next window starts right after the rows already emitted.
         firstRow = this.rowCount + 1;
         // With a limit, the page shrinks to the rows still allowed. Example: limit 50, rowCount
         // 40, pageSize 20 gives 10 remaining, which is not more than 20, so the window is 41..50.
         // Without a limit, rowCount 20 gives 21..40.
         this.lastRow = limit > 0 ? this.rowCount + (limit - this.rowCount > pageSize ? pageSize : limit - this.rowCount) : this.rowCount + pageSize;
         input.HZ ("connectionobject", mYh.W (this.factory));
         table = input.TB ("Table");
         uri = this.q (this.factory, table, "SELECT", firstRow, this.lastRow);
         input.HZ ("uri", uri);
         // Unlike the column listing, the repeat path here includes the table name under
         // /response/result.
         input.HZ ("repeatelement", "/response/result/" + table + "/row");
         input.HZ ("errormsgxpath", "/response/error/message");
         this.w.Clear ();
         this.factory.nT ((Nl) new mec (), input, (Yl) this);
         this.ProcessRecords ();
      }

      /// <summary>
      /// Turns each record collected by AddRow into one output entry. Field names and values are
      /// paired by position, and the loop stops once the limit count has been emitted.
      /// </summary>
      public void ProcessRecords () {
         bool limitReached = false;
         for (int row = 0; row < this.w.W () && !limitReached; row++) {
            mAN record = (mAN) this.w.t (row);
            bool firstId = true;
            // Only the count of fl*@val matches is used here; it sets how many field positions are
            // read from the record.
            ObjectList values = record.D ("fl*@val");
            for (int i = 0; i < values.W (); i++) {
               // Position 0 uses the name key "fl@val" and later positions use "fl_" plus the
               // index, while the value lookup is 1-based. For i = 2 the name key is "fl_2@val"
               // and the value is O("fl", 3).
               string column = i == 0 ? record.t ("fl@val") : record.t ("fl_" + i + "@val");
               string value = record.O ("fl", i + 1);
               // Only the first name ending in "ID" is written as ID. Later ones, such as a second
               // id column, go through the normal path under their own names.
               if (firstId && column.EndsWith ("ID")) {
                  this.factory.HF ("ID", value);
                  firstId = false;
               } else {
                  column = XmlUtil.tM (column);
                  // A name that ends in '_' after tM has its last character removed.
                  if (column.EndsWith ("_")) {
                     column = TextSlice.t (column, 0, column.Length - 1);
                  }

                  this.factory.HF (column, value);
               }
            }

            this.rowCount++;
            if (!limitReached) {
               NodeFactory target = this.factory;
               string key = "rows@next";
               object[] parts = new object [5];
               parts [0] = this.rowCount;
               parts [1] = "|";
               parts [2] = firstRow;
               parts [3] = "|";
               parts [4] = this.lastRow;
               // rows@next is rewritten after every row, so it is current even when the loop stops
               // part way through the page, and the next Execute resumes from it.
               target.HF (key, string.Concat (parts));
            }

            this.factory.vF ();
            // The limit is checked after vF, so the row that reaches the limit is still emitted.
            // With limit 5, the loop ends after the fifth row.
            limitReached = limit > 0 ? this.rowCount == limit : false;
         }
      }

      /// <summary>
      /// Casts the row to mOU and keeps the result of G in w. Execute reads w through
      /// ProcessRecords only after nT returns.
      /// </summary>
      public void AddRow (XmlElementNode row) {
         mAN record = ((mOU) row).G ();
         this.w.Add (record);
      }
   }

   /// <summary>
   /// Sends the same table-listing uri as ListTablesCommand, with no repeat or error paths.
   /// IgnoreRow has an empty body, so rows passed to it add no output.
   /// </summary>
   internal class TestConnectionCommand : mYj, Nl, Yl {
      private NodeFactory factory;

      public string GetInfo () {
         string info = "";
         return info;
      }

      public void Execute (NodeFactory factory) {
         this.factory = factory;
         XmlElementNode input = this.factory.vd ();
         XmlUtil.eI (this.factory.vn (), input, false);
         mYh.E (this.factory, input);
         string uri = this.I (this.factory, null, "ListTables");
         input.HZ ("uri", uri);
         this.w.Clear ();
         this.factory.nT ((Nl) new mec (), input, (Yl) this);
      }

      public void IgnoreRow (XmlElementNode row) {
      }
   }

   /// <summary>
   /// Sends an update for one table, then reports the id and a success flag taken from the first
   /// result the request returned.
   /// </summary>
   internal class UpdateCommand : mYj, Nl, Yl {
      private NodeFactory factory;

      public string GetInfo () {
         string info = "";
         return info;
      }

      public void Execute (NodeFactory factory) {
         this.factory = factory;
         XmlElementNode input = this.factory.vd ();
         XmlUtil.eI (this.factory.vn (), input, false);
         mYh.E (this.factory, input);
         string table = input.TB ("Table");
         input.HZ ("connectionobject", mYh.W (this.factory));
         string uri = this.I (this.factory, table, "UPDATE");
         input.HZ ("uri", uri);
         // The result element and its recorddetail child are the repeat paths; WriteResult later
         // reads recorddetail_fl and message from the first collected entry.
         input.HZ ("repeatelement", "/response/result");
         input.HZ ("subrepeatelement", "/response/result/recorddetail");
         input.HZ ("errormsgxpath", "/response/error/message");
         this.w.Clear ();
         this.factory.nT ((Nl) new mec (), input, (Yl) this);
         this.WriteResult ();
      }

      /// <summary>
      /// Emits nothing when w is empty. Only the first entry is used even if several were
      /// collected.
      /// </summary>
      private void WriteResult () {
         mAN result;
         bool empty = this.w.W () <= 0;
         if (!empty) {
            result = (mAN) this.w.t (0);
            this.factory.HF ("id", result.t ("recorddetail_fl"));
            // success is "True" only when the message contains "successfully", matched
            // case-sensitively by IndexOf. Concatenating a bool with "" gives "True" or "False".
            this.factory.HF ("success", "" + (result.t ("message").IndexOf ("successfully") > -1));
            this.factory.vF ();
         }
      }

      public void AddRow (XmlElementNode row) {
         mAN record = ((mOU) row).G ();
         this.w.Add (record);
      }
   }

   /// <summary>
   /// Forwards both overrides to a single EvdezaCrmRequestBuilder that lives as long as this
   /// provider, so the builder's cached filter and flags carry over between calls on the same
   /// provider.
   /// </summary>
   internal class EvdezaCrmQueryProvider : ek {
      public override ItemList <string> GetSupportedNames () {
         ItemList <string> names = requestBuilder.GetSupportedNames ();
         return names;
      }

      public override string ResolveValue (string name, kZ context) {
         string value = requestBuilder.ResolveValue (name, context);
         return value;
      }

      private EvdezaCrmRequestBuilder requestBuilder = new EvdezaCrmRequestBuilder ();
   }

   /// <summary>
   /// Resolves the names Criteria, Filter, Operation, LastModified and RequestXML into request
   /// fragments built from the statement tree and parameters in a kZ context. Any other name goes
   /// to the base class.
   /// </summary>
   internal class EvdezaCrmRequestBuilder : eY {
      /// <summary>
      /// Once set, this value is returned for every later Filter lookup on this instance, whatever
      /// context is passed.
      /// </summary>
      private string cachedFilter;
      /// <summary>
      /// Replaced on every ResolveValue call. All private builders read it, so they depend on
      /// ResolveValue having run first.
      /// </summary>
      private kZ context;
      public static string CriteriaKey = "Criteria";
      public static string FilterKey = "Filter";
      public static string OperationKey = "Operation";
      public static string LastModifiedKey = "LastModified";
      public static string RequestXmlKey = "RequestXML";
      /// <summary>
      /// If any of these appears among the selected columns, GetFilter asks for all columns instead
      /// of a list.
      /// </summary>
      private static string [] RelatedColumns = new string [] {"RELATEDTOID", "Related_To", "CONTACTID", "Contact_Name"};

      /// <summary>
      /// Adds the five names this builder answers to the names the base class supports.
      /// </summary>
      public override ItemList <string> GetSupportedNames () {
         ItemList <string> names = base.GetSupportedNames ();
         names.Add (CriteriaKey);
         names.Add (FilterKey);
         names.Add (OperationKey);
         names.Add (LastModifiedKey);
         names.Add (RequestXmlKey);
         ItemList<string> result = names;
         return result;
      }

      /// <summary>
      /// Dispatches on the name in a fixed order. Each branch runs its builder, and the last branch
      /// falls back to base.ResolveValue.
      /// </summary>
      public override string ResolveValue (string name, kZ context) {
         this.context = context;
         string value;
         bool skip = !TextSlice.a (name, CriteriaKey);
         if (!skip) {
            value = GetCriteria ();
         } else {
            skip = !TextSlice.a (name, FilterKey);
            if (!skip) {
               value = this.GetFilter ();
            } else {
               skip = !TextSlice.a (name, OperationKey);
               if (!skip) {
                  value = this.GetOperation ();
               } else {
                  skip = !TextSlice.a (name, LastModifiedKey);
                  if (!skip) {
                     value = GetLastModified ();
                  } else {
                     skip = !TextSlice.a (name, RequestXmlKey);
                     if (!skip) {
                        value = BuildRequestXml ();
                     } else {
                        value = base.ResolveValue (name, context);
                     }
                  }
               }
            }
         }

         return value;
      }

      /// <summary>
      /// Builds "&amp;newFormat=1&amp;xmlData=&lt;Table&gt;&lt;row no="1"&gt;" followed by one FL
      /// element per column and the closing tags, then replaces every space in the whole string
      /// with %20. For example, column First_Name gives val="First Name", which becomes
      /// First%20Name in the result.
      /// </summary>
      private string BuildRequestXml () {
         TextBuilder request = new TextBuilder ();
         string tableName = "";
         int columnCount = -1;
         // UPDATE statements read the table name and columns from S.k(); any other statement reads
         // them from S.x().
         bool isUpdate = context.S.V ().StartsWith ("UPDATE");
         ItemList<Ym> parameters = context.I;
         request.TX ("&newFormat=1");
         string fieldFormat;
         jR column;
         string name, dataType;
         XmlElementNode columnInfo;
         string value, result;
         if (isUpdate) {
            tableName = context.S.k ().bch;
            columnCount = context.S.k ().bcf.h ();
         } else {
            tableName = context.S.x ().bch;
            columnCount = context.S.x ().bcf.h ();
         }

         request.TX ("&xmlData=");
         request.TX ("<");
         request.TX (tableName);
         request.TX (">");
         request.TX ("<row no=\"1\">");
         fieldFormat = "<FL val=\"{0}\">{1}</FL>";
         for (int index = 0; index < columnCount; index++) {
            if (isUpdate) {
               column = context.S.k ().bcf.t (index);
            } else {
               column = context.S.x ().bcf.t (index);
            }

            name = column.Y;
            dataType = "string";
            // The data type comes from the first entry in context.O whose ColumnName matches, and
            // defaults to "string" when none does. The cursor is disposed in finally even if the
            // loop throws.
            ListCursor<XmlElementNode> cursor = context.O.q ();
            try {
               while (cursor.MoveNext ()) {
                  columnInfo = cursor.Current;
                  if (TextSlice.a (columnInfo.TB ("ColumnName"), name)) {
                     dataType = columnInfo.TB ("datatype");
                     break;
                  }
               }
            } finally {
               if (cursor != null) {
                  ((IDisposable) cursor).Dispose ();
               }
            }

            // Underscores become spaces because the column names in the payload use spaces;
            // AddColumn makes the reverse change when listing columns.
            name = name.Replace ("_", " ");
            // When column.q.l() holds, q.X is passed to Yg.y with the parameters and the result's
            // l is used; otherwise q.X is taken as the value directly.
            value = column.q.l () ? Yg.y (parameters, column.q.X).l.ToString () : column.q.X;
            // Values of datetime columns are rewritten with the pattern "yyyy-MM-dd HH:mm:ss"
            // before tK is applied.
            if (TextSlice.a (dataType, "datetime")) {
               value = XmlUtil.Fa (XmlUtil.FU (value, XmlUtil.l ()), "yyyy-MM-dd HH:mm:ss");
            }

            value = XmlUtil.tK (value);
            TextBuilder target = request;
            string format = fieldFormat;
            string [] arguments = new string [2];
            arguments [0] = name;
            arguments [1] = value;
            target.TX (XmlUtil.Fj (format, arguments));
         }

         request.TX ("</row>");
         request.TX ("</" + tableName + ">");
         result = request.ToString ().Replace (" ", "%20");
         return result;
      }

      /// <summary>
      /// Picks the operation from how the statement text begins. For SELECT, the flags set by
      /// GetCriteria choose between fetching by id, searching and listing; INSERT, UPDATE and
      /// DELETE map directly; any other start throws XmlBuildException.
      /// </summary>
      private string GetOperation () {
         string statement = context.S.V ();
         string operation;
         bool skip = !statement.StartsWith ("SELECT");
         if (!skip) {
            // GetCriteria sets byId and hasCriteria, so it runs here if it has not run yet;
            // otherwise the checks below would see their initial false values.
            skip = criteriaBuilt;
            if (!skip) {
               GetCriteria ();
            }

            // byId is checked before hasCriteria, so a condition on a key ID column gives
            // getRecordById even when other conditions are also present.
            skip = !byId;
            if (!skip) {
               operation = "getRecordById";
            } else {
               skip = !hasCriteria;
               if (!skip) {
                  operation = "searchRecords";
               } else {
                  operation = "getRecords";
               }
            }
         } else {
            skip = !statement.StartsWith ("INSERT");
            if (!skip) {
               operation = "insertRecords";
            } else {
               skip = !statement.StartsWith ("UPDATE");
               if (!skip) {
                  operation = "updateRecords";
               } else {
                  skip = !statement.StartsWith ("DELETE");
                  if (!skip) {
                     operation = "deleteRecords";
                  } else {
                     throw new XmlBuildException ("GetOperation", "The query was not understood.");
                  }
               }
            }
         }

         return operation;
      }

      /// <summary>
      /// Returns "&amp;lastModifiedTime=" plus the reformatted value when the where tree contains a
      /// Modified_Time &gt; or &gt;= comparison. It returns an empty string when there is none or
      /// when the statement, its I() or its bci is null.
      /// </summary>
      private string GetLastModified () {
         TextBuilder value = new TextBuilder ();
         ItemList<Ym> parameters;
         string result;
         bool skip = context.S == null || context.S.I () == null || context.S.I ().bci == null;
         if (!skip) {
            parameters = context.I;
            FindLastModified (context.S.I ().bci, value, parameters);
         }

         skip = XmlUtil.te (value.ToString ());
         if (!skip) {
            result = "&lastModifiedTime=" + XmlUtil.tK (XmlUtil.Fa (XmlUtil.FU (value.ToString (), XmlUtil.l ()),
               "yyyy-MM-dd HH:mm:ss"));
         } else {
            result = "";
         }

         return result;
      }

      /// <summary>
      /// Searches the condition tree recursively and writes the matching comparison's value to
      /// output. For a jc node, both sides are searched and the right side wins when both match. A
      /// jI leaf matches only a &gt; or &gt;= comparison on Modified_Time, with the column name
      /// compared in lower case.
      /// </summary>
      private bool FindLastModified (jl condition, TextBuilder output, ItemList<Ym> parameters) {
         bool found = false;
         TextBuilder left;
         bool leftFound;
         TextBuilder right;
         bool rightFound;
         TextBuilder chosen;
         jI item;
         string column, comparison, value;
         bool result;
         bool skip = !(condition is jc);
         if (!skip) {
            left = new TextBuilder ();
            leftFound = FindLastModified(((jc)condition).bcv, left, parameters);
            right = new TextBuilder ();
            rightFound = FindLastModified(((jc)condition).D, right, parameters);
            chosen = null;
            skip = !leftFound;
            if (!skip) {
               chosen = left;
            }

            skip = !rightFound;
            if (!skip) {
               chosen = right;
            }

            skip = chosen == null;
            if (!skip) {
               output.TX (chosen);
               found = true;
            }
         } else {
            item = (jI)condition;
            column = item.W.X;
            comparison = item.bcx;
            // && binds tighter than ||, so the leaf is skipped when the column is not
            // modified_time, or when the operator is neither > nor >=.
            skip = !column.ToLower ().Equals ("modified_time") || !comparison.ToUpper ().Equals (">") &&
               !comparison.ToUpper ().Equals (">=");
            if (!skip) {
               // The value is resolved from the parameters when item.C.l() holds; otherwise the
               // literal C.X is used, the same way as in BuildRequestXml.
               value = item.C.l () ? Yg.y (parameters, item.C.X).l.ToString () : item.C.X;
               output.TX (value);
               found = true;
            } else {
               found = false;
            }
         }

         result = found;
         return result;
      }

      /// <summary>
      /// Returns true at the first of the four related names for which mYj.k returns more than -1,
      /// and false when none match.
      /// </summary>
      private bool HasRelatedColumn (ItemList <jR> columns) {
         foreach (string name in RelatedColumns) {
            if (mYj.k (columns, name) > -1) {
               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Builds the selectColumns part and an optional sort part, then caches the result for later
      /// lookups.
      /// </summary>
      private string GetFilter () {
         TextBuilder filter;
         string firstColumn, tableName;
         int count;
         jR column;
         string name;
         jR lastColumn;
         string lastName, sortColumn, sortOrder, result;
         bool skip = XmlUtil.te (cachedFilter);
         if (!skip) {
            result = cachedFilter;
         } else {
            filter = new TextBuilder ();
            filter.TX ("&selectColumns=");
            firstColumn = context.S.I ().bcf.t (0).Y;
            // "All" is used when the first selected column is "*" or any related column is
            // selected; otherwise columns are listed by name.
            skip = !firstColumn.Equals ("*") && !this.HasRelatedColumn (context.S.I ().bcf);
            if (!skip) {
               filter.TX ("All");
            } else {
               // The table name comes from the first entry of context.O, not from the statement.
               tableName = context.O.t (0).TB ("tableName");
               filter.TX (tableName + "(");
               count = context.S.I ().bcf.h ();
               // All columns except the last are written followed by a comma, and the last one is
               // written after the loop so there is no trailing comma. Columns First_Name and
               // Email give "Table(" + tK("First Name") + "," + tK("Email") + ")".
               for (int i = 0; i < count - 1; i++) {
                  column = context.S.I ().bcf.t (i);
                  name = column.Y.Replace ("_", " ");
                  filter.TX (XmlUtil.tK (name));
                  filter.TX (",");
               }

               lastColumn = context.S.I ().bcf.t (count - 1);
               lastName = lastColumn.Y.Replace ("_", " ");
               filter.TX (XmlUtil.tK (lastName));
               filter.TX (")");
            }

            skip = context.S.I ().bcj.h () <= 0;
            if (!skip) {
               // Only the first order entry is used. Underscores in its name become '+', so
               // "Last_Name" gives "Last+Name", and the order value is turned into text by
               // concatenation.
               sortColumn = context.S.I ().bcj.t (0).O.Replace ("_", "+");
               sortOrder = "" + context.S.I ().bcj.t (0).h;
               skip = XmlUtil.te (sortColumn) || XmlUtil.te (sortOrder);
               if (!skip) {
                  filter.TX ("&sortColumnString=");
                  filter.TX (sortColumn);
                  filter.TX ("&sortOrderString=");
                  filter.TX (sortOrder);
               }
            }

            // Cached after the first build, so a later call with a different statement on this
            // instance still returns this value.
            cachedFilter = filter.ToString ();
            result = cachedFilter;
         }

         return result;
      }

      /// <summary>
      /// Set to true by GetCriteria and never reset; GetOperation uses it to decide whether
      /// GetCriteria still has to run.
      /// </summary>
      private bool criteriaBuilt = false;
      /// <summary>
      /// Holds the result of the top-level AppendCriteria call; it stays false when there is no
      /// where tree.
      /// </summary>
      private bool hasCriteria = false;
      /// <summary>
      /// Set to true only by AppendCriteria when a key ID column is compared, and never set back to
      /// false.
      /// </summary>
      private bool byId = false;

      /// <summary>
      /// Returns "&amp;criteria=" followed by the whole condition in one pair of parentheses. With
      /// no where tree it returns "&amp;criteria=" with nothing after it. It also marks criteria as
      /// built for GetOperation.
      /// </summary>
      private string GetCriteria () {
         TextBuilder criteria = new TextBuilder ();
         ItemList<Ym> parameters;
         string result;
         bool skip = context.S == null || context.S.I () == null || context.S.I ().bci == null;
         if (!skip) {
            parameters = context.I;
            criteria.TX ("(");
            hasCriteria = this.AppendCriteria (context.S.I ().bci, criteria, parameters);
            criteria.TX (")");
         }

         criteriaBuilt = true;
         result = "&criteria=" + criteria.ToString ();
         return result;
      }

      /// <summary>
      /// Writes the condition tree as nested "(Name:value)" groups joined by AND or OR with no
      /// spaces. It returns whether anything was written, so the caller can drop branches that
      /// produced nothing.
      /// </summary>
      private bool AppendCriteria (jl condition, TextBuilder output, ItemList<Ym> parameters) {
         bool appended = false;
         TextBuilder left, right;
         bool leftAppended, rightAppended;
         string joiner;
         vg op;
         TextBuilder chosen;
         jI item;
         string column, comparison, value;
         ItemList<XmlElementNode> columns;
         XmlElementNode columnInfo;
         bool skip = !(condition is jc);
         if (!skip) {
            left = new TextBuilder ();
            right = new TextBuilder ();
            leftAppended = this.AppendCriteria (((jc)condition).bcv, left, parameters);
            rightAppended = this.AppendCriteria (((jc)condition).D, right, parameters);
            // Only when both sides wrote something are they joined with an operator. Example: two
            // leaves give "(A:x)AND(B:y)".
            skip = !leftAppended || !rightAppended;
            if (!skip) {
               output.TX (left.ToString ());
               joiner = "";
               // Only vg.bkU (AND) and vg.bkV (OR) are accepted; any other operator throws
               // XmlBuildException.
               op = ((jc)condition).U;
               skip = !(op == vg.bkU);
               if (!skip) {
                  joiner = "AND";
               } else {
                  skip = !(op == vg.bkV);
                  if (!skip) {
                     joiner="OR";
                  } else {
                     throw new XmlBuildException ("EvdezaCRMError", "Operator [" + op + "] not supported.");
                  }
               }

               output.TX (joiner);
               output.TX (right.ToString ());
               appended = true;
            } else {
               // When just one side wrote something, that side is written alone. This lets a
               // dropped Modified_Time comparison leave its sibling in place.
               chosen = null;
               skip = !leftAppended;
               if (!skip) {
                  chosen = left;
               }

               skip = !rightAppended;
               if (!skip) {
                  chosen = right;
               }

               skip = chosen == null;
               if (!skip) {
                  output.TX (chosen.ToString ());
                  appended = true;
               }
            }
         } else {
            item = (jI)condition;
            column = item.W.X;
            comparison = item.bcx;
            value = item.C.l () ? Yg.y (parameters, item.C.X).l.ToString () : item.C.X;
            // Modified_Time comparisons are left out of the criteria, because GetLastModified
            // sends them as lastModifiedTime instead.
            skip = !column.ToLower ().Equals ("modified_time");
            if (!skip) {
               return false;
            }

            // For a column ending in "id", byId is set when context.O has an entry with the same
            // name (compared in lower case) whose iskey is "true". The cursor is disposed in
            // finally.
            skip = !column.ToLower().EndsWith ("id");
            if (!skip) {
               columns = context.O;
               ListCursor<XmlElementNode> cursor = columns.q ();
               try {
                  while (cursor.MoveNext ()) {
                     columnInfo = cursor.Current;
                     skip = !columnInfo.TB ("columnname").ToLower ().Equals (column.ToLower ()) || !columnInfo.TB ("iskey"
                        ).ToLower ().Equals ("true");
                     if (!skip) {
                        byId = true;
                     }
                  }
               } finally {
                  if (cursor != null) {
                     ((IDisposable) cursor).Dispose ();
                  }
               }
            }

            output.TX ("(");
            output.TX (XmlUtil.tK (column.Replace ('_', ' ')));
            // Both "=" and "BeginsWith" are written as ":"; any other comparison throws
            // XmlBuildException before a value is written.
            skip = !TextSlice.a (comparison, "=") && !TextSlice.a (comparison, "BeginsWith");
            if (!skip) {
               output.TX (":");
            } else {
               throw new XmlBuildException ("EvdezaCRMQueryItemImplError", "Operator [" + comparison +
                  "] is not supported within EvdezaCRM.");
            }

            output.TX (XmlUtil.tK (value));
            output.TX (")");
            appended = true;
         }

         return appended;
      }
   }

   /// <summary>
   /// Each call returns a new EvdezaCrmQueryProvider, so each provider has its own request builder
   /// and cached filter. An instance is registered in CommandRegistry's static constructor.
   /// </summary>
   internal sealed class EvdezaCrmProviderFactory : hl {
      public override ek CreateProvider () {
         ek provider = new EvdezaCrmQueryProvider ();
         return provider;
      }
   }

   /// <summary>
   /// Ends an XML reader or writer identified by the required handle input.
   /// </summary>
   internal class EndXmlReaderCommand : Nl {
      public string GetInfo () {
         string info =
            "<rsb:info desc='End read or write an XML document. '> <input name='handle' desc='The handle of the specified XML reader.' required='true' /></rsb:info>";
         return info;
      }

      /// <summary>
      /// The handle value is passed as it is, with no check of its own, to meN.G.
      /// </summary>
      public void Execute (NodeFactory factory) {
         meN.G (factory.vs ("handle"));
      }
   }

   /// <summary>
   /// Fetches raw XML text for the XML commands. The static strings are input-definition markup
   /// fragments describing the inputs those commands accept.
   /// </summary>
   internal class XmlDataLoader {
      public static string XmlProtocolName = "pxml";
      public static string NamespaceDeclaration = "<ns name=http://www.melmetro.com/ns?XmlOps/v2/>";
      public static string UriInputDefinition = "<input name=uri desc='The URI of the XML resource to retrieve and parse.'/>";
      public static string TextInputDefinition = "<input name=text desc='XML text.'/>";
      public static string PathSeparator = "/";
      /// <summary>
      /// Proxy, firewall, custom header, logging and Kerberos inputs; timeout defaults to 60
      /// seconds, and zero means no timeout.
      /// </summary>
      public static string ProxyInputDefinitions = "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' /><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>";
      public static string OAuthInputDefinitions = "<input name='version' values='Disabled,1.0,2.0' default='Disabled' desc='The OAuth version. Use OAuth to authorize requests.'/><input name='token' desc='The request token for OAuth.'/><input name='token_secret' desc='The request token secret. OAuth 1.0 only.'/><input name='sign_method' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' desc='The signature method used to calculate the signature for OAuth 1.0.' /><input name='client_id' desc='The client Id. OAuth 1.0 only.'/><input name='client_secret' desc='The client secret. OAuth 1.0 only.'/><input name='other_options' desc='Other options to control the behavior of OAuth.'/>";

      /// <summary>
      /// Returns XML text from one of three sources. Inline text is used only when te holds for
      /// uri. A uri classed as local is read as UTF-8 bytes. Any other uri is fetched over HTTP
      /// with the given method, optional form parameters and optional OAuth signing.
      /// </summary>
      protected internal string GetXmlData (NodeFactory factory) {
         string uri = factory.vs ("uri");
         string text = factory.vs ("text");
         string method = factory.vs ("method");
         string data;
         // The method is upper-cased when present, so "get" and "GET" take the same branch later.
         bool skip = XmlUtil.te (method);
         if (!skip) {
            method = method.ToUpper ();
         }

         string version = factory.vs ("version");
         // Throws only when te holds for both uri and text. When both are given, uri wins and text
         // is ignored.
         skip = !XmlUtil.te (uri) || !XmlUtil.te (text);
         if (!skip) {
            throw new mxO("The uri or text attribute must be specified.");
         }

         bool isLocal = false;
         skip = XmlUtil.te (uri);
         if (!skip) {
            try {
               System.Uri parsed = new System.Uri (uri);
               string host = parsed.Host;
               skip = host != null && !"".Equals (host);
               if (!skip) {
                  isLocal = true;
               } else {
                  isLocal = false;
               }
            } catch (System.Exception error) {
               string lowerUri = uri.ToLower ();
               skip = !lowerUri.StartsWith ("http://") && !lowerUri.StartsWith ("https://");
               if (!skip) {
                  throw new XmlBuildException("getXMLData", XmlUtil.Ge(error));
               }

               isLocal = true;
            }

            skip = !isLocal;
            if (!skip) {
               byte[] bytes = XmlUtil.c (factory, uri);
               try {
                  data = System.Text.Encoding.UTF8.GetString(bytes);
               } catch (System.Exception) {
                  throw new mxO("UTF-8 Encoding is not supported by the current system.");
               }
            } else {
               // Any uri with a non-empty host is fetched over HTTP.
               mhI http = new mhI (factory.vn ());
               http.W (uri);
               string contentType = factory.vs ("contenttype");
               data = factory.vs ("data");
               TextBuilder body = new TextBuilder ();
               // paramname/paramvalue pairs are used only when te holds for data; otherwise data
               // supplies the body.
               skip = !XmlUtil.te (data);
               if (!skip) {
                  skip = factory.vL ("paramname") <= 0;
                  if (!skip) {
                     int nameCount = factory.vL ("paramname");
                     int valueCount = factory.vL ("paramvalue");
                     // The two lists must have the same count, or the call throws before any pair
                     // is written.
                     skip = nameCount == valueCount;
                     if (!skip) {
                        throw new mxO("Mismatch between paramname and paramvalue parameters.");
                     }

                     for (int index = 0; index < nameCount; index++) {
                        string paramName = factory.Hd ("paramname", index);
                        string paramValue = factory.Hd ("paramvalue", index);
                        skip = index <= 0;
                        if (!skip) {
                           body.TX ("&");
                        }

                        body.TX (paramName);
                        body.TX ("=");
                        // Pairs are joined as "a=1&b=2". Values go through meB.R when version is
                        // "1.0" or "2.0", and through XmlUtil.tK in every other case.
                        skip = XmlUtil.te (version) || !version.Equals ("1.0") && !version.Equals ("2.0");
                        if (!skip) {
                           body.TX (meB.R (paramValue));
                        } else {
                           body.TX (XmlUtil.tK (paramValue));
                        }
                     }
                  }
               }

               skip = !method.Equals ("GET") && !method.Equals ("DELETE");
               if (!skip) {
                  skip = body.b () <= 0;
                  if (!skip) {
                     skip = uri.IndexOf ('?') <= 0;
                     if (!skip) {
                        uri = uri + "&" + body.ToString ();
                     } else {
                        uri = uri + "?" + body.ToString ();
                     }
                  }

                  http.W (uri);
               } else {
                  // For POST and PUT the body is set with http.q; any other method sends no body.
                  skip = !method.Equals ("POST") && !method.Equals ("PUT");
                  if (!skip) {
                     // The content type defaults to application/x-www-form-urlencoded when te
                     // holds for it.
                     skip = !XmlUtil.te (contentType);
                     if (!skip) {
                        contentType = "application/x-www-form-urlencoded";
                     }

                     skip = XmlUtil.te (data);
                     if (!skip) {
                        // data is encoded only for the form content type; other content types send
                        // it unchanged. When te holds for data, the pairs built above are sent.
                        skip = !contentType.Equals ("application/x-www-form-urlencoded");
                        if (!skip) {
                           skip = XmlUtil.te (version) || !version.Equals ("1.0") && !version.Equals ("2.0");
                           if (!skip) {
                              body.TX (meB.R (data));
                           } else {
                              body.TX (XmlUtil.tK (data));
                           }
                        } else {
                           body.TX (data);
                        }
                     }

                     http.q (body.ToString ());
                  }
               }

               // The content type is passed for every method, including GET, where it may still be
               // empty.
               http.c (contentType);
               try {
                  // For OAuth versions 1.0 and 2.0, mhg.RX builds a signer from the factory
                  // inputs. The body is passed to it only when not empty, and meB.D's output is
                  // set under the Authorization name before http.E runs.
                  skip = XmlUtil.te (version) || !version.Equals ("1.0") && !version.Equals ("2.0");
                  if (!skip) {
                     mhg oauth = mhg.RX (factory);
                     oauth.Rd (contentType);
                     skip = body.b () <= 0;
                     if (!skip) {
                        oauth.Rb (http.R ());
                     }

                     http.V ("Authorization", meB.D (oauth, method, http.O ()));
                  }

                  http.E (method);
               } catch (System.Exception error) {
                  skip = http.j () == null || http.j ().Equals ("");
                  if (!skip) {
                     throw new mxO(http.j());
                  }

                  throw new mxO (error);
               }

               // A null http.j() after http.E is treated as failure, and the message names the
               // method and the uri input.
               skip = !(http.j () == null);
               if (!skip) {
                  throw new mxO("Unable to do a " + method + " on " + factory.vs("uri"));
               }

               data = http.j ();
            }
         } else {
            data = text;
         }

         string result = data;
         return result;
      }
   }
}
