/*
 * Builds the table-listing rows for a JSON source; each row carries catalog, schema, table name
 * and type plus "other:" settings and is pushed with A.PushItem. Exec stores the catalog and
 * schema names, stops when IO.Qr gives false, and then takes one of two routes. Either the
 * BackwardsCompatibilityMode route goes through VVI.R and ProcessResult, or Execution2 picks the
 * uri and calls Execution. Execution writes one row for JSONROWS, one for a document with a
 * TableName, one per path for the relational data model, or one named from a chosen root path.
 * SplitPaths and ToJsonPath normalize ';'-separated paths and turn /json paths into $-rooted ones.
 */
using System;
using System.Data.Common;
using System.Xml.XPath;


using dwo240f;

namespace dwo240f
{ 	
	internal class VLr : VLq, MelmeTro.RSBOperation
	{

		/// <summary>
		/// Both names are set at the start of Exec from d.WD() and d.WJ(). ProcessResult and
		/// Execution copy them into every row, so they must be assigned before either runs.
		/// </summary>
		internal  String catalogName;
		internal  String schemaName;

		
		/// <summary>
		/// This is set from p(A, dta) only on the non-compatibility route and stays false
		/// otherwise. When true, the JSONROWS row and the document row without TableName carry
		/// other:pusherrorsinresultset=TRUE.
		/// </summary>
		internal  bool pushErrors=false;

		public string Info() {
			string sInfo = "";

			return sInfo;
		}
		public void Exec(MelmeTro.RSBContext context)
		{
			Q(context);
            

            catalogName = d.WD();
            schemaName = d.WJ();

            // When IO.Qr gives false, Exec returns before any row is pushed, so the listing is
            // empty rather than failing.
            bool fileExists = IO.Qr(A);


            if (!fileExists)
                return;

            // The route depends on LA.LS of the item's BackwardsCompatibilityMode attribute. The
            // compatibility route passes ProcessResult the first element of VVI.R's result, or
            // null when VVI.R returns null.
            if (LA.LS(dta.GetAttr("BackwardsCompatibilityMode"), false)) {
                string[] res = VVI.R(dta.GetAttr("URI", 0), A, dta, true);

                ProcessResult(context, (res != null ? res[0] : null));

            } else {
                pushErrors = p(A, dta);
                Execution2(context);
            }
			

		}

        /// <summary>
        /// Pushes at most one row. The row is named after the connection's TableName when LA.Gh
        /// fails for it; otherwise it is named JSONData when LA.Gh fails for the item's uri. When
        /// both hold, no row is pushed. The uri argument only fills other:uri and may be null.
        /// </summary>
        public void ProcessResult(MelmeTro.RSBContext context, string uri)
        {
            if (!LA.Gh(d.Wu("TableName")))
            {
                A.SetOutput("BaseCatalogName", catalogName);
                A.SetOutput("BaseSchemaName", schemaName);
                A.SetOutput("tablename", d.Wu("TableName"));
                A.SetOutput("TableType", "TABLE");
                A.SetOutput("other:uri", uri);

                A.PushItem();

                return;
            }

            if (!LA.Gh(dta.GetAttr("uri")))
            {
                A.SetOutput("BaseCatalogName", catalogName);
                A.SetOutput("BaseSchemaName", schemaName);
                A.SetOutput("tablename", "JSONData");
                A.SetOutput("TableType", "TABLE");
                A.SetOutput("other:uri", uri);

                A.PushItem();
            }
        }

        /// <summary>
        /// Decides which URI Execution reads from dta's uri attribute. When LA.Gh holds for
        /// metadatadiscoveryuri, each entry of dtb is written into uri and tried in order; the
        /// first Execution that returns ends the method. A failed attempt is logged through IO.cQ's
        /// result, when that is not null, before the next entry is tried. Otherwise uri is
        /// overwritten with metadatadiscoveryuri and Execution runs once, with any exception
        /// passing straight out.
        /// </summary>
        public void Execution2(MelmeTro.RSBContext context)
        {


            if (LA.Gh(dta.GetAttr("metadatadiscoveryuri")))
            {
                Ak preOp = IO.cQ(A);

                Exception discoveryException = null;
                foreach (String URI in dtb)
                {

                    dta.SetAttr("uri", URI);
                    try
                    {
                        Execution(context);
                        return;
                    }
                    catch (Exception ex)
                    {
                        discoveryException = ex;
                        if (preOp != null)
                        {
                            preOp.L(3, qC.XS.Jg("JSONValidation"), URI + " is not a valid JSON resource.", new object[0]);
                            preOp.gW(3, qC.XS.Jg("JSONValidation"), ex);
                        }
                    }
                }
                // Only the last failure is kept and attached as the cause. An empty dtb skips the
                // loop and reaches the second throw, which has no cause.
                if(discoveryException != null) {
                    throw new MelmeTro.RSBException("TABLES", "Unable to find any valid JSON resource for supplied URI: " + LA.hx(discoveryException), discoveryException);
                }
                throw new MelmeTro.RSBException("TABLES", "Unable to find any valid JSON resource for supplied URI.");
                
            }

            dta.SetAttr("uri", dta.GetAttr("metadatadiscoveryuri"));
            Execution(context);
        }

		/// <summary>
		/// Reads the URI from dta's uri attribute, so the caller must set it first, as Execution2
		/// does. tableName from VLq.o names the /json root and serves as the fallback name.
		/// </summary>
		public void Execution(MelmeTro.RSBContext context)
		{

            String tableName = VLq.o(dta, null);

            // JSONROWS is handled without reading uri at all. It requires a JSONPath, otherwise it
            // throws, and it writes exactly one row before returning.
            if (LA.LU(d.Wu("JSONFormat"), "JSON").ToUpper().Equals("JSONROWS"))
            {
                if (LA.Gh(dta.GetAttr("JSONPath")))
                    throw new MelmeTro.RSBException("JSONSysTables", "A JSONPath value must be specified when using the " + d.Wu("JSONFormat").ToUpper() + " JSONFormat.");

                A.SetOutput("BaseCatalogName", catalogName);
                A.SetOutput("BaseSchemaName", schemaName);
                gEA<string> jsonpath = SplitPaths(dta.GetAttr("jsonpath"));
                
                // The prefix decides which output a path fills, and each Substring length equals
                // its prefix length: column: 7, columnname: 11, row: 4, rowvalue: 9. "columnname:"
                // never matches the "column:" test because its seventh character is 'n', not ':'.
                // A path with no known prefix fills rowspath.
                foreach (string path in jsonpath) {
                    if (path.StartsWith("column:")) {
                        A.SetOutput("columnspath", ToJsonPath(path.Substring(7)));
                    } else if (path.StartsWith("columnname:")) {
                        A.SetOutput("columnnamepath", ToJsonPath(path.Substring(11)));
                    } else if (path.StartsWith("row:")) {
                        A.SetOutput("rowspath", ToJsonPath(path.Substring(4)));
                    } else if (path.StartsWith("rowvalue:")) {
                        A.SetOutput("rowvaluepath", ToJsonPath(path.Substring(9)));
                    } else {
                        A.SetOutput("rowspath", ToJsonPath(path));
                    }
                }

                A.SetOutput("jsonformat", d.Wu("JSONFormat").ToUpper());
                A.SetOutput("tablename", tableName);
                A.SetOutput("TableType", "TABLE");

                if(pushErrors)
                    A.SetOutput("other:pusherrorsinresultset", "TRUE");

                A.PushItem();

                return;
            }

            // Outside JSONROWS, an item for which LA.Gh holds on uri yields no rows.
            if (LA.Gh(dta.GetAttr("uri", 0)))
                return;

            String URI = dta.GetAttr("uri", 0);
           
            // Only a DataModel that upper-cases to RELATIONAL selects the naming pass below; any
            // other value takes the document branches.
            bool relationalDataModel = LA.LU(d.Wu("DataModel"), "DOCUMENT").ToUpper().Equals("RELATIONAL");
            String pathSeparator = LA.LU(d.Wu("PathSeparator"), "_");

            JqO concatJsonPath = new JqO();
            VNg discovery = new VNg();

            gEA<string> TableList;
            // When LA.Gh holds for jsonpath, the paths are the repeatelement attributes of the
            // discovery feed's items. Otherwise discovery still runs, its items go to VLk and are
            // dropped, and the paths are SplitPaths' deduplicated list. In both cases
            // concatJsonPath collects each path in ToJsonPath form, joined with ';'.
            if (LA.Gh(dta.GetAttr("jsonpath"))) {

                TableList = new gEA<string>();
                MelmeTro.RSBItem[] items = this.A.GetFeed(discovery, dta, null);
                for (int i = 0; i < items.Length; i++) {
                    String path = items[i].GetAttr("repeatelement");
                    TableList.Add(path);
                    if (concatJsonPath.i() > 0)
                        concatJsonPath.Pu(";");
                    concatJsonPath.Pu(ToJsonPath(path));
                }

            } else
            {
                this.A.Call(discovery, dta, new VLk());
                TableList = SplitPaths(dta.GetAttr("jsonpath"));
                foreach (String path in TableList) {
                    if (concatJsonPath.i() > 0)
                        concatJsonPath.Pu(";");
                    concatJsonPath.Pu(ToJsonPath(path));
                }
            }
            

            VLq.H(TableList, d.Wu("DataModel"));

            // A non-relational source whose TableName fails LA.Gh gets a single row with that
            // name, carrying all paths in other:jsonpath. Under the relational model TableName
            // plays no part in naming.
            String TN = d.Wu("TableName");
            
            if (!relationalDataModel && !LA.Gh(TN))
            {
                A.SetOutput("BaseCatalogName", catalogName);
                A.SetOutput("BaseSchemaName", schemaName);
                A.SetOutput("tablename", TN);
                A.SetOutput("TableType", "TABLE");
                A.SetOutput("other:metadatadiscoveryuri", URI);

                if(concatJsonPath.i() > 0)
                    A.SetOutput("other:jsonpath", concatJsonPath.ToString());

                A.PushItem();
            }
            else
            {
                if (relationalDataModel) {

                    // tables records the names claimed during this pass, and jsonpaths pairs each
                    // final table name with its source path. Both are tested by candidate name.
                    DPL<string, string> tables = new DPL<string, string>();
                    DPL<string, string> jsonpaths = new DPL<string, string>();

                    for (int i = 0; i < TableList.Lq(); ++i)
                    {
                        // GET THE NAME OF THE TABLE
                        string jsonpath = TableList.EN(i);
                        // Names are built from the right. The first candidate is the last element
                        // of arr, passed through LA.ot with '.' and pathSeparator. When that
                        // candidate equals WT.l, the element before it is used instead and the
                        // path counts as an array table.
                        string[] arr = LA.oj(jsonpath, true, "/");
                        int index = arr.Length - 1;
                        string tablePath = LA.ot(arr[index], ".", pathSeparator);
                        bool arrayTable = false;
                        bool childTable = false;
                        if (tablePath.Equals(WT.l)) {
                            index--;
                            tablePath = arr[index];
                            arrayTable = true;
                        }

                        // A taken candidate at index 0 cannot be lengthened, so it gets the
                        // smallest free number from 2 up: with data and data2 taken, it becomes
                        // data3.
                        if (index == 0 && jsonpaths.ContainsKey(tablePath)) {
                            int j;
                            for (j = 2; jsonpaths.ContainsKey(tablePath + j); j++);
                            tablePath = tablePath + j;
                        }

                        if (jsonpath.Equals("/json")) {
                            tablePath = tableName;
                        }

                        // While the candidate is claimed and elements remain to its left, the
                        // earlier table holding it gets a longer childTablePath built from its own
                        // path. This candidate then grows by prefixing the next element on the
                        // left, joined with pathSeparator. If the clashing entry has this same
                        // path, the loop stops and the candidate is left unchanged.
                        while (tables.ContainsKey(tablePath) && index > 0) {
                            tables.e(tablePath, "");
                            if (jsonpaths.ContainsKey(tablePath)) {
                                string existingTableName = jsonpaths.S(tablePath);
                                if (existingTableName.Equals(jsonpath)) {
                                    break;
                                }
                                string[] arr2 = LA.oj(existingTableName, true, "/");
                                int arr2Length = arr2.Length-1;
                                string childTablePath;
                                childTablePath = existingTableName.Equals("/json") ? tablePath : arr2[arr2Length];
                                if(childTablePath.Equals(WT.l)) {
                                    arr2Length--;
                                    if(arr2Length > 0) {
                                        childTablePath = arr2[arr2Length];
                                    }
                                    childTable = true;
                                }
                                // The earlier table's name grows leftward until it is longer than
                                // the current candidate or its elements run out. Element 0 is
                                // never prepended, and WT.l elements are joined with _child_
                                // instead of pathSeparator.
                                while(childTablePath.Length <= tablePath.Length && arr2Length > 0) {
                                    arr2Length--;
                                    if(arr2Length == 0) {
                                        break;
                                    }
                                    if(arr2[arr2Length].Equals(WT.l)) {
                                        childTablePath = arr2[arr2Length] + "_child_" + childTablePath;
                                    } else {
                                        childTablePath = arr2[arr2Length] + pathSeparator + childTablePath;
                                    }
                                }
                                // _child is added only when the earlier path ended in WT.l, the
                                // current one did not, and the grown name is already taken.
                                if(!arrayTable && childTable) {
                                    if(jsonpaths.ContainsKey(childTablePath)) {
                                        childTablePath = childTablePath + "_child";
                                    }
                                }
                                // The contested name goes to jsonpaths.Q, and the earlier path is
                                // then filed under childTablePath in both maps.
                                jsonpaths.Q(tablePath);
                                jsonpaths.e(childTablePath, existingTableName);
                                tables.e(childTablePath, "");
                            }
                            index--;
                            if(index > 0) {
                                tablePath = arr[index] + pathSeparator + tablePath;
                            }
                        }
                        // An array table whose final name is already in jsonpaths gets _child
                        // appended. The numeric-suffix rule then runs again if index reached 0.
                        if(arrayTable) {
                            if(jsonpaths.ContainsKey(tablePath)) {
                                tablePath = tablePath + "_child";
                            }
                        }
                        if(index == 0 && jsonpaths.ContainsKey(tablePath)) {
                            int k;
                            for (k = 2; jsonpaths.ContainsKey(tablePath + k); k++);
                            tablePath = tablePath + k;
                        }
                        tables.e(tablePath, "");
                        jsonpaths.e(tablePath, jsonpath);
                    }

                    // tables only guards naming, so it is cleared once all names are settled.
                    tables.Clear();

                    // Maps each source path back to its table name, so a row can look up its
                    // parent's name below.
                    DPL<string, string> reverseTables = new DPL<string, string>();
                    JAN keys = jsonpaths.w();
                    while (keys.Tq())
                    {
                        string entry = (string)keys.TA();
                        reverseTables.e(jsonpaths.S(entry), entry);
                    }
                    keys = jsonpaths.w();
                    while (keys.Tq())
                    {
                        string entry = (string)keys.TA();
                        string jsonPath = jsonpaths.S(entry);
                        A.SetOutput("BaseCatalogName", catalogName);
                        A.SetOutput("BaseSchemaName", schemaName);
                        A.SetOutput("tablename", entry);
                        A.SetOutput("TableType", "TABLE");
                        A.SetOutput("other:metadatadiscoveryuri", URI);
                        A.SetOutput("other:jsonpath", ToJsonPath(jsonPath));


                        JqO excludePaths = new JqO();

                        string maxParent = "";
                        // excludepaths lists the other raw paths that start with this row's path,
                        // joined by ';'. maxParent is the longest other path that, followed by
                        // '/', starts this row's path: for /json/a/b with /json and /json/a
                        // listed, it is /json/a. With no parent, maxParent stays empty and
                        // ToJsonPath writes an empty other:parenttablepath.
                        foreach (string p in TableList) {
                            if (!p.Equals(jsonPath)) {
                                if (p.StartsWith(jsonPath)) {
                                    if (excludePaths.i() > 0)
                                        excludePaths.Pu(";");
                                    excludePaths.Pu(p);
                                } else if (jsonPath.StartsWith(p + "/")) {
                                    if (p.Length > maxParent.Length) {
                                        maxParent = p;
                                    }
                                }
                            }
                        }

                        A.SetOutput("other:excludepaths", excludePaths.ToString());
                        if (reverseTables.ContainsKey(maxParent)) {
                            A.SetOutput("other:parenttablename", reverseTables.S(maxParent));
                        }
                        A.SetOutput("other:parenttablepath", ToJsonPath(maxParent));

                        A.PushItem();
                    }

                } else {
                    // The first path is replaced by each later path it starts with, so /json/a/b,
                    // /json/a, /json/c gives /json/a. The name is JqD.H's result after the last
                    // '/'. If that equals WT.l, the part before the previous '/' is used, or
                    // tableName when no '/' lies past index 0. /json itself, or no path at all,
                    // gives tableName.
                    String initialJsonPath = "";
                    foreach (String jsonpath in TableList) {
                        if (initialJsonPath.Length == 0) {
                            initialJsonPath = jsonpath;
                        } else if (initialJsonPath.StartsWith(jsonpath)) {
                            initialJsonPath = jsonpath;
                        }
                    }
                    String name = tableName;
                    if (!LA.Gh(initialJsonPath)) {
                        int ind = initialJsonPath.LastIndexOf('/');
                        name = JqD.H(initialJsonPath, ind + 1);
                        if (name.Equals(WT.l))
                        {
                            initialJsonPath = JqD.Q(initialJsonPath, 0, ind);
                            ind = initialJsonPath.LastIndexOf('/');
                            if (ind > 0)
                                name = JqD.H(initialJsonPath, ind + 1);
                            else
                                name = tableName;
                        } else if (initialJsonPath.Equals("/json"))
                        {
                            name = tableName;
                        }
                    }
                        

                    A.SetOutput("BaseCatalogName", catalogName);
                    A.SetOutput("BaseSchemaName", schemaName);
                    A.SetOutput("tablename", LA.ot(name, ".", pathSeparator));
                    A.SetOutput("TableType", "TABLE");
                    A.SetOutput("other:metadatadiscoveryuri", URI);

                    if(pushErrors)
                        A.SetOutput("other:pusherrorsinresultset", "TRUE");

                    if (concatJsonPath.i() > 0)
                        A.SetOutput("other:jsonpath", concatJsonPath.ToString());

                    A.PushItem();
                }
            }
		}


		
		

        /// <summary>
        /// Converts each entry of LA.oj's ';' split with WT.a and keeps only first occurrences, in
        /// order. In JSONROWS mode a leading tag ending in ':' before $ or / is kept and only the
        /// rest is converted, so row:$.items keeps row: and converts $.items. ":$" is searched
        /// before ":/", and a match at index 0 does not count as a tag.
        /// </summary>
        private gEA<string> SplitPaths(String jsonpath)
        {
            String[] jsonList = LA.oj(jsonpath, true, ";");
            gEA<string> paths = new gEA<string>();

            foreach (String path in jsonList) {
                String ep;
                if (LA.LU(d.Wu("JSONFormat"), "JSON").ToUpper().Equals("JSONROWS"))
                {
                    if (path.IndexOf(":$") > 0)
                    {
                        ep = path.Substring(0, path.IndexOf(":$") + 1) + WT.a(path.Substring(path.IndexOf(":$") + 1));
                    }
                    else if (path.IndexOf(":/") > 0)
                    {
                        ep = path.Substring(0, path.IndexOf(":/") + 1) + WT.a(path.Substring(path.IndexOf(":/") + 1));
                    }
                    else
                    {
                        ep = WT.a(path);
                    }
                }
                else
                {
                    ep = WT.a(path);
                }

                if (!paths.Contains(ep))
                    paths.Add(ep);
            }

            return paths;
        }

        /// <summary>
        /// Strips a leading /json and puts "$" before LA.ot of the rest with "/" and "."; /json
        /// alone gives "$." and an empty path gives "". When the original path has a '.' after
        /// index 0, the non-empty pieces from LA.NS are first rejoined with '/', and any piece
        /// containing '.' is wrapped in brackets. For example, pieces a and b.c give /a/[b.c].
        /// </summary>
        private String ToJsonPath(String path)
        {
            String realPath;
            if (path.Equals("/json"))
            {
                realPath = "$.";
            } else
            {
                realPath = path.StartsWith("/json") ? path.Substring(5) : path;
                if (realPath.Length == 0)
                {
                    realPath = "";
                }
                else
                {
                    if (path.IndexOf('.') > 0)
                    {
                        String[] splits = LA.NS(realPath, "/");
                        realPath = "";
                        foreach (String k in splits)
                        {
                            if (k.Length == 0)
                                continue;
                            realPath += "/";
                            if (k.IndexOf(".") >= 0)
                            {
                                realPath = realPath + "[" + k + "]";
                            }
                            else
                            {
                                realPath += k;
                            }
                        }
                    }
                    realPath = "$" + LA.ot(realPath, "/", ".");
                }
            }
            return realPath;
        }


  
	}
}
