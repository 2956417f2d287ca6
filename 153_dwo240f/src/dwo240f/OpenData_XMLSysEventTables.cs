/*
 * Provides metadata operations over XML resources: listing columns, listing tables, a connection
 * test, and shared helpers that gather per-request state and expand resource URIs. VLX and VLh
 * each call y(context), check IO.Qr(dth), then branch on BackwardsCompatibilityMode between an
 * older attribute-driven path and a discovery path. VLh turns a set of repeat-element XPaths into
 * table rows; in the flattened data model it gives each path its own table, with parent and
 * excluded paths. VMD puts one read interface over either an in-memory column table or a reader.
 * VMJ must have U(context, ...) run before its other members, since that call fills the fields
 * they read.
 */
using System;
using System.Linq;
using MelmeTro;

namespace dwo240f
{
    /// <summary>
    /// Lists a table's columns; Exec sets up state and picks a path, and every row the called
    /// operation returns comes back through FireItem, which adds catalog and schema names before
    /// pushing it.
    /// </summary>
    class VLX : VLT, RSBOperation, RSBCallback
    {
        /// <summary>
        /// Both names are captured in Exec once the ready check passes, so FireItem can stamp them
        /// on every pushed row.
        /// </summary>
        internal string catalogName;
        internal string schemaName;
        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string Info()
        {
            string info = "";
            return info;
        }
        /// <summary>
        /// y(context) must run first; if IO.Qr(dth) returns false, Exec returns without listing
        /// anything and the catalog and schema fields are left unset.
        /// </summary>
        public void Exec(RSBContext context)
        {
            y(context);
            bool ready = IO.Qr(dth);
            if (!ready)
            {
                return;
            }
            catalogName = J.WD();
            schemaName = J.WJ();
            // A missing or unparsable BackwardsCompatibilityMode counts as false, so the discovery
            // path in ListColumns is the default.
            if (LA.LS(U.GetAttr("BackwardsCompatibilityMode"), false))
            {
                ListColumnsCompatible(context);
            }
            else
            {
                ListColumns(context);
            }
        }
        public void ListColumnsCompatible(RSBContext context)
        {
            // rowscandepth is copied from the J setting only when the attribute is empty and the
            // setting has a value, so an explicit attribute is never overwritten.
            if (LA.Gh(U.GetAttr("rowscandepth")) && !LA.Gh(J.Wu("rowscandepth")))
            {
                U.SetAttr("rowscandepth", J.Wu("rowscandepth"));
            }
            U.SetAttr("getallrepeatelementtags", "TRUE");
            if (!LA.Gh(U.GetAttr("xpath")))
            {
                int index = 0;
                // Each ';'-separated piece becomes a repeatelement value at consecutive indexes,
                // so "a;b" gives index 0 and index 1.
                string[] xpaths = LA.oj(U.GetAttr("xpath"), true, ";");
                foreach (string xpath in xpaths)
                {
                    U.SetAttr("repeatelement", xpath, index);
                    index++;
                }
            }
            // A URI is resolved from the tablename input for XML or TXT resources only when VVI.y
            // accepts the current uri attribute, and it is stored only if the result is non-empty.
            if (VVI.y(U.GetAttr("uri")))
            {
                string uri = VVI.j(dth, U, "XML,TXT", dth.GetInput("tablename"));
                if (!LA.Gh(uri))
                {
                    U.SetAttr("URI", uri);
                }
            }
            // Passing this as the callback routes every column row back through FireItem.
            dth.Call(new Vuq(), U, this);
        }
        /// <summary>
        /// Works out the repeat element, parent path and URI for the requested table and then calls
        /// the column operation; a flattened table name such as "parent.child" is resolved through
        /// the table info of its parts.
        /// </summary>
        public void ListColumns(RSBContext context)
        {
            // Starts from the attribute; later table-info lookups overwrite it with their own
            // metadatadiscoveryuri value.
            string discoveryUri = U.GetAttr("metadatadiscoveryuri");
            // The model counts as flattened when DataModel, defaulting to VLT.dte, matches VLT.dtf
            // after upper-casing.
            bool flattened = LA.LU(J.Wu("DataModel"), VLT.dte).ToUpper().Equals(VLT.dtf);
            string tableName = LA.LU(U.GetAttr("tablename"), "");
            string xpath = null;
            DJf tableInfo;
            // The XMLTABLE format needs an XPath; any failed table-info lookup is swallowed, so
            // VLT.p may receive a null tableInfo.
            if (LA.LU(U.GetAttr("XMLFormat"), "XML").ToUpper().Equals("XMLTABLE"))
            {
                if (LA.Gh(U.GetAttr("XPath")))
                {
                    throw new RSBException("XMLSysTableColumns",
                        "An XPath value must be specified when using the " + U.GetAttr("XMLFormat").ToUpper() +
                        " XMLFormat.");
                }
                tableInfo = null;
                try
                {
                    tableInfo = IO.S(context, tableName, false);
                }
                catch (Exception)
                {
                }
                VLT.p(U, tableInfo);
                U.SetAttr("xmlformat", "XMLTABLE");
                dth.Call(new Vuh(), U, this);
            }
            else
            {
                if (flattened)
                {
                    string excludePaths = null;
                    string parentTableName = null;
                    string parentTablePath = null;
                    string parentName = "";
                    string childName = "";
                    string childPath = "";
                    string middlePath = "";
                    // Cuts the name at its first and last dot; for "a.b.c" lastDot is 3 and
                    // firstDot is 1, and middlePath is filled only when there are two or more
                    // dots. A name with no dot, or with a dot only at index 0, leaves every piece
                    // empty.
                    int lastDot = tableName.LastIndexOf('.');
                    if (lastDot > 0)
                    {
                        childName = JqD.H(tableName, lastDot + 1);
                        int firstDot = tableName.IndexOf('.');
                        parentName = JqD.Q(tableName, 0, firstDot);
                        childPath = JqD.H(tableName, firstDot + 1);
                        if (firstDot < lastDot)
                        {
                            middlePath = JqD.Q(tableName, firstDot + 1, lastDot);
                        }
                    }
                    bool found = false;
                    try
                    {
                        // The child part is looked up when there is one, otherwise the whole name;
                        // found becomes true only if every step up to the parenttablepath write
                        // succeeds, and any exception leaves it false with whatever was already
                        // set.
                        tableInfo = IO.S(context, !LA.Gh(childName) ? childName : tableName, false);
                        discoveryUri = tableInfo.ML("metadatadiscoveryuri");
                        LA.LS(tableInfo.ML("pusherrorsinresultset"), false);
                        xpath = tableInfo.ML("xpath");
                        excludePaths = tableInfo.ML("excludepaths");
                        parentTableName = tableInfo.ML("parenttablename");
                        parentTablePath = tableInfo.ML("parenttablepath");
                        U.SetAttr("repeatelement", xpath);
                        if (!LA.Gh(excludePaths))
                        {
                            // excludepaths is split on VLT.dtd and each piece is stored as an
                            // indexed excludecolumnpaths value.
                            string[] paths = LA.NS(excludePaths, VLT.dtd);
                            for (int i = 0; i < paths.Length; i++)
                            {
                                U.SetAttr("excludecolumnpaths", paths[i], i);
                            }
                        }
                        U.SetAttr("parenttablepath", parentTablePath);
                        found = true;
                    }
                    catch (Exception)
                    {
                    }
                    // With no XPath from the child lookup but a known parent part, the parent's
                    // table info is tried next, then the xpath attribute; if both are empty the
                    // table cannot be vertically flattened and an error is thrown.
                    if (LA.Gh(xpath) && !LA.Gh(parentName))
                    {
                        try
                        {
                            tableInfo = IO.S(context, parentName, false);
                            discoveryUri = tableInfo.ML("metadatadiscoveryuri");
                            LA.LS(tableInfo.ML("pusherrorsinresultset"), false);
                            xpath = tableInfo.ML("xpath");
                        }
                        catch (Exception)
                        {
                        }

                        if (LA.Gh(xpath))
                        {
                            xpath = U.GetAttr("xpath");
                        }

                        if (LA.Gh(xpath))
                        {
                            throw new RSBException("XMLGet",
                                "Vertically flattening tables defined in RSD files is not permitted.  A XMLPath must be specified to vertically flatten this table.");
                        }

                        string parentPath = VLT.v(U, xpath, parentName, childPath, LA.LU(J.Wu("DataModel"), VLT.dte));
                        // When the name had a middle part, it is appended with a dot: for "a.b.c"
                        // the stored parent path is the computed path followed by ".b".
                        U.SetAttr("parenttablepath", LA.Gh(middlePath) ? parentPath : parentPath + "." + middlePath);
                    }
                    else if (!found)
                    {
                        return;
                    }
                }
                else
                {
                    // The non-flattened model splits only at the first dot, so for "a.b.c" the
                    // base name is the text before index 1 and childPath is everything after it.
                    string baseName = "";
                    string childPath = "";
                    int dot = tableName.IndexOf('.');
                    if (dot > 0)
                    {
                        baseName = JqD.Q(tableName, 0, dot);
                        childPath = JqD.H(tableName, dot + 1);
                    }
                    try
                    {
                        tableInfo = IO.S(context, !LA.Gh(baseName) ? baseName : tableName, false);
                        discoveryUri = tableInfo.ML("metadatadiscoveryuri");
                        LA.LS(tableInfo.ML("pusherrorsinresultset"), false);
                        xpath = tableInfo.ML("xpath");
                    }
                    catch (Exception)
                    {
                    }

                    // The xpath attribute is used only when the table info supplied no XPath or
                    // the lookup failed.
                    if (LA.Gh(xpath))
                    {
                        xpath = U.GetAttr("xpath");
                    }

                    VLT.v(U, xpath, baseName, childPath, LA.LU(J.Wu("DataModel"), VLT.dte));
                }

                // Every branch above must leave at least one repeatelement; without one the column
                // operation could not find rows, so an error is raised.
                if (U.GetAttrCount("repeatelement") == 0)
                {
                    throw new RSBException("XMLGet",
                        "Unable to identify table.  Ensure that the table name and XPath are set correctly.");
                }

                // With no discovery URI from the attributes or table info, K(dth, U) runs and the
                // first uri value is used.
                if (LA.Gh(discoveryUri))
                {
                    K(dth, U);
                    discoveryUri = U.GetAttr("uri", 0);
                }

                U.SetAttr("uri", discoveryUri);
                // The uri attribute is overwritten with the chosen discovery URI before the call,
                // and all repeat-element tags are requested.
                U.SetAttr("getallrepeatelementtags", "TRUE");
                dth.Call(new Vuh(), U, this);
            }
        }
        /// <summary>
        /// Sets the catalog and schema outputs on dth before each push, so they sit alongside the
        /// columns the called operation has already set.
        /// </summary>
        public void FireItem(RSBItem item)
        {
            dth.SetOutput("BaseCatalogName", catalogName);
            dth.SetOutput("BaseSchemaName", schemaName);
            dth.PushItem();
        }
    }
    /// <summary>
    /// Lists tables; rows are written straight to dth with SetOutput and PushItem, with no
    /// callback.
    /// </summary>
    class VLh : VLT, RSBOperation
    {
        internal string catalogName;
        internal string schemaName;
        public string Info()
        {
            string info = "";
            return info;
        }
        /// <summary>
        /// Unlike VLX, catalog and schema are read before the ready check, so they are set even
        /// when Exec returns early.
        /// </summary>
        public void Exec(RSBContext context)
        {
            y(context);
            catalogName = J.WD();
            schemaName = J.WJ();
            bool ready = IO.Qr(dth);
            if (!ready)
            {
                return;
            }
            if (LA.LS(U.GetAttr("BackwardsCompatibilityMode"), false))
            {
                // Only the first resolved URI is passed on; a null result passes null.
                string[] uris = VVI.R(U.GetAttr("URI", 0), dth, U, true);
                ListTablesCompatible(context, uris != null ? uris[0] : null);
            }
            else
            {
                // The flag from K is kept so later table rows can carry
                // other:pusherrorsinresultset.
                pushErrorsInResultSet = K(dth, U);
                DiscoverTables(context);
            }
        }
        /// <summary>
        /// Without a metadatadiscoveryuri, each candidate URI from dtk is tried in turn: the first
        /// one for which ListTables completes ends the method, and each failure is logged at level
        /// 3 and kept. If every candidate fails, the last error's message is included in the thrown
        /// exception; if there were no candidates, a plain error is thrown.
        /// </summary>
        public void DiscoverTables(RSBContext context)
        {
            if (LA.Gh(U.GetAttr("metadatadiscoveryuri")))
            {
                Ak logger = IO.cQ(dth);
                Exception lastError = null;
                JAf<string> uris = dtk.H();
                try
                {
                    while (uris.MoveNext())
                    {
                        string uri = uris.Current;
                        U.SetAttr("uri", uri);
                        try
                        {
                            ListTables(context);
                            return;
                        }
                        catch (Exception ex)
                        {
                            lastError = ex;
                            if (logger != null)
                            {
                                logger.L(3, qC.XS.Jg("XMLValidation"), uri + " is not a valid XML resource.");
                                logger.gW(3, qC.XS.Jg("XMLValidation"), ex);
                            }
                        }
                    }
                }
                finally
                {
                    // The finally block disposes the enumerator even when a successful ListTables
                    // returns from inside the loop.
                    if (uris != null)
                    {
                        ((IDisposable)uris).Dispose();
                    }
                }
                if (lastError != null)
                {
                    throw new RSBException("TABLES", "Unable to find any valid XML resource for supplied URI: " + LA.hx(lastError), lastError);
                }
                throw new RSBException("TABLES", "Unable to find any valid XML resource for supplied URI.");
            }
            // An explicit discovery URI is used directly, with no validation loop.
            U.SetAttr("uri", U.GetAttr("metadatadiscoveryuri"));
            ListTables(context);
        }
        /// <summary>
        /// Pushes at most one row: the TableName setting when present, otherwise "XMLData", but
        /// only if both uri and xpath attributes are set.
        /// </summary>
        public void ListTablesCompatible(RSBContext context, string uri)
        {
            if (!LA.Gh(J.Wu("TableName")))
            {
                dth.SetOutput("tablename", J.Wu("TableName"));
                dth.SetOutput("other:uri", uri);
                SetTableOutputs();
                dth.PushItem();
            }
            else
            {
                if (!LA.Gh(U.GetAttr("uri")) && !LA.Gh(U.GetAttr("xpath")))
                {
                    dth.SetOutput("tablename", "XMLData");
                    dth.SetOutput("other:uri", uri);
                    SetTableOutputs();
                    dth.PushItem();
                }
            }
        }
        public void ListTables(RSBContext context)
        {
            // An empty first uri value yields no rows and no error.
            if (LA.Gh(U.GetAttr("uri", 0)))
            {
                return;
            }
            string uri = U.GetAttr("uri", 0);
            string defaultTableName = VLT.c(U, null);
            gEA<string> xpaths;
            JAf<string> enumerator;
            // The XMLTABLE format emits exactly one table row; each parsed path is routed by its
            // prefix, and a later path with the same kind overwrites an earlier one.
            if (LA.LU(J.Wu("XMLFormat"), "XML").ToUpper().Equals("XMLTABLE"))
            {
                if (LA.Gh(U.GetAttr("XPath")))
                {
                    throw new RSBException("XMLSysTables",
                        "An XPath value must be specified when using the " + J.Wu("XMLFormat").ToUpper() +
                        " XMLFormat.");
                }
                dth.SetOutput("BaseCatalogName", catalogName);
                dth.SetOutput("BaseSchemaName", schemaName);
                xpaths = ParseXPaths(U.GetAttr("xpath"));
                enumerator = xpaths.H();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string path = enumerator.Current;
                        // The prefix lengths 5, 6 and 4 match "name:", "value:" and "row:", so
                        // only the path after the prefix is stored; a path with no known prefix is
                        // taken as the rows path.
                        if (path.StartsWith("name:"))
                        {
                            dth.SetOutput("columnnamepath", JqD.H(path, 5));
                        }
                        else if (path.StartsWith("value:"))
                        {
                            dth.SetOutput("columnvaluepath", JqD.H(path, 6));
                        }
                        else if (path.StartsWith("row:"))
                        {
                            dth.SetOutput("rowspath", JqD.H(path, 4));
                        }
                        else
                        {
                            dth.SetOutput("rowspath", path);
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                dth.SetOutput("xmlformat", J.Wu("XMLFormat").ToUpper());
                dth.SetOutput("tablename", defaultTableName);
                dth.SetOutput("TableType", "TABLE");
                if (pushErrorsInResultSet)
                {
                    dth.SetOutput("other:pusherrorsinresultset", "TRUE");
                }
                dth.PushItem();
            }
            else
            {
                // The separator joins path steps into flattened table names; "_" is used when
                // PathSeparator is unset.
                bool flattened = LA.LU(J.Wu("DataModel"), VLT.dte).ToUpper().Equals(VLT.dtf);
                string separator = LA.LU(J.Wu("PathSeparator"), "_");
                JqO allXPaths = new JqO();
                VuZ discovery = new VuZ();
                // Without an XPath setting, paths come from the repeatelement attribute of each
                // discovery feed item; otherwise discovery runs with a callback that discards its
                // items, and the paths are read from the xpath attribute afterwards.
                if (LA.Gh(J.Wu("XPath")))
                {
                    RSBItem[] items = dth.GetFeed(discovery, U, (RSBItem)null);
                    xpaths = new gEA<string>();
                    for (int i = 0; i < items.Length; i++)
                    {
                        string repeatElement = items[i].GetAttr("repeatelement");
                        xpaths.Add(repeatElement);
                    }
                }
                else
                {
                    dth.Call(discovery, U, new VLZ());
                    xpaths = ParseXPaths(U.GetAttr("xpath"));
                }
                // allXPaths is built from the sorted copy and joined with VLT.dtd, while xpaths
                // keeps its original order for the loops below.
                string[] sortedXPaths = LA.sc(xpaths.t(typeof(string)));
                foreach (string sortedXPath in sortedXPaths)
                {
                    if (allXPaths.i() > 0)
                    {
                        allXPaths.Pu(VLT.dtd);
                    }
                    allXPaths.Pu(sortedXPath);
                }
                VLT.Q(xpaths, J.Wu("DataModel"));
                string tableNameSetting = J.Wu("TableName");
                // A non-flattened model with an explicit TableName gives one row under that name
                // carrying every path; unlike the last branch, it does not add the
                // pusherrorsinresultset output.
                if (!flattened && !LA.Gh(tableNameSetting))
                {
                    dth.SetOutput("tablename", tableNameSetting);
                    dth.SetOutput("other:metadatadiscoveryuri", uri);
                    if (allXPaths.i() > 0)
                    {
                        dth.SetOutput("other:xpath", allXPaths.ToString());
                    }
                    SetTableOutputs();
                    dth.PushItem();
                }
                else if (flattened)
                {
                    // Each path is named by its last step. When that name is already taken, both
                    // paths are renamed by prefixing earlier steps joined with the separator. For
                    // example, if /a/item is stored as item and /b/item then arrives, the first
                    // becomes a_item and the second b_item.
                    DPL<string, string> usedNames = new DPL<string, string>();
                    DPL<string, string> tableXPaths = new DPL<string, string>();
                    for (int index = 0; index < xpaths.Lq(); index++)
                    {
                        string xpath = xpaths.EN(index);
                        string[] parts = LA.oj(xpath, true, "/");
                        int partIndex = 0;
                        string name = defaultTableName;
                        if (parts.Length > 0)
                        {
                            partIndex = parts.Length - 1;
                            name = parts[partIndex];
                        }
                        // A path ending in OC.k takes its name from the step before it; if that is
                        // the only step, the default table name is used.
                        if (name.Equals(OC.k) && partIndex > 0)
                        {
                            partIndex--;
                            name = parts[partIndex];
                        }
                        else if (name.Equals(OC.k))
                        {
                            name = defaultTableName;
                        }
                        // usedNames keeps every name ever tried, including item after the rename,
                        // so a third path ending in item is also prefixed rather than taking the
                        // bare name.
                        while (usedNames.ContainsKey(name) && partIndex > 0)
                        {
                            usedNames.e(name, "");
                            if (tableXPaths.ContainsKey(name))
                            {
                                string otherXPath = tableXPaths.S(name);
                                // The same path seen twice keeps its existing name instead of
                                // being renamed again.
                                if (otherXPath.Equals(xpath))
                                {
                                    break;
                                }
                                string[] otherParts = LA.oj(otherXPath, true, "/");
                                int otherIndex = otherParts.Length - 1;
                                string otherName = name;
                                if (otherIndex > 0 && otherParts[otherIndex].Equals(OC.k))
                                {
                                    otherIndex--;
                                    otherName = otherParts[otherIndex];
                                }
                                // The other table's name grows one step at a time until it is
                                // strictly longer than the colliding name or its steps run out.
                                while (otherName.Length <= name.Length && otherIndex > 0)
                                {
                                    otherIndex--;
                                    otherName = otherParts[otherIndex] + separator + otherName;
                                }
                                tableXPaths.Q(name);
                                tableXPaths.e(otherName, otherXPath);
                                usedNames.e(otherName, "");
                            }
                            partIndex--;
                            name = parts[partIndex] + separator + name;
                        }
                        // When no steps are left and the name is still taken, a numeric suffix
                        // starting at 2 is added: item2, then item3, and so on.
                        if (partIndex == 0 && tableXPaths.ContainsKey(name))
                        {
                            int suffix = 2;
                            while (tableXPaths.ContainsKey(name + suffix))
                            {
                                suffix++;
                            }
                            name = name + suffix;
                        }
                        usedNames.e(name, "");
                        tableXPaths.e(name, xpath);
                    }
                    usedNames.Clear();
                    // Reverse map from path to final table name, used to name each table's parent.
                    DPL<string, string> namesByXPath = new DPL<string, string>();
                    JAN tableNames = tableXPaths.w();
                    while (tableNames.Tq())
                    {
                        string name = (string)tableNames.TA();
                        namesByXPath.e(tableXPaths.S(name), name);
                    }
                    tableNames = tableXPaths.w();
                    while (tableNames.Tq())
                    {
                        string name = (string)tableNames.TA();
                        string xpath = tableXPaths.S(name);
                        dth.SetOutput("tablename", name);
                        dth.SetOutput("other:metadatadiscoveryuri", uri);
                        dth.SetOutput("other:xpath", xpath);
                        // For each table, every longer path that starts with its path is excluded,
                        // joined by VLT.dtd; a path ending in "/" followed by OC.k has its last
                        // two characters cut first.
                        JqO excludePaths = new JqO();
                        string parentPath = "";
                        enumerator = xpaths.H();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                string otherXPath = enumerator.Current;
                                if (!otherXPath.Equals(xpath))
                                {
                                    if (otherXPath.StartsWith(xpath))
                                    {
                                        if (excludePaths.i() > 0)
                                        {
                                            excludePaths.Pu(VLT.dtd);
                                        }
                                        if (otherXPath.EndsWith("/" + OC.k))
                                        {
                                            excludePaths.Pu(JqD.Q(otherXPath, 0, otherXPath.Length - 2));
                                        }
                                        else
                                        {
                                            excludePaths.Pu(otherXPath);
                                        }
                                    }
                                    else if (xpath.StartsWith(otherXPath + "/"))
                                    {
                                        if (otherXPath.Length > parentPath.Length)
                                        {
                                            parentPath = otherXPath;
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                ((IDisposable)enumerator).Dispose();
                            }
                        }
                        // parenttablepath is always written, and is empty for a top-level table;
                        // parenttablename is written only when the parent path is itself one of
                        // the named tables.
                        dth.SetOutput("other:excludepaths", excludePaths.ToString());
                        if (namesByXPath.ContainsKey(parentPath))
                        {
                            dth.SetOutput("other:parenttablename", namesByXPath.S(parentPath));
                        }
                        dth.SetOutput("other:parenttablepath", parentPath);
                        SetTableOutputs();
                        dth.PushItem();
                    }
                }
                else
                {
                    // Keeps the first path, then replaces it with any later path that is a prefix
                    // of it: for /r/a/b then /r/a the result is /r/a, but /r/a then /r/b stays
                    // /r/a.
                    string commonPath = "";
                    enumerator = xpaths.H();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            string path = enumerator.Current;
                            if (commonPath.Length == 0)
                            {
                                commonPath = path;
                            }
                            else if (commonPath.StartsWith(path))
                            {
                                commonPath = path;
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                    // The table name is the step after the last '/'; an empty step falls back to
                    // the default name, and an OC.k step is dropped so the step before it is used,
                    // falling back to the default name when nothing meaningful is left.
                    string name = defaultTableName;
                    if (!LA.Gh(commonPath))
                    {
                        int slash = commonPath.LastIndexOf('/');
                        name = JqD.H(commonPath, slash + 1);
                        if (LA.Gh(name))
                        {
                            name = defaultTableName;
                        }
                        else if (name.Equals(OC.k))
                        {
                            commonPath = JqD.Q(commonPath, 0, slash);
                            slash = commonPath.LastIndexOf('/');
                            if (slash > 0 || commonPath.Length > 1)
                            {
                                name = JqD.H(commonPath, slash + 1);
                            }
                            else
                            {
                                name = defaultTableName;
                            }
                        }
                    }
                    dth.SetOutput("tablename", name);
                    dth.SetOutput("other:metadatadiscoveryuri", uri);
                    if (pushErrorsInResultSet)
                    {
                        dth.SetOutput("other:pusherrorsinresultset", "TRUE");
                    }
                    if (allXPaths.i() > 0)
                    {
                        dth.SetOutput("other:xpath", allXPaths.ToString());
                    }
                    SetTableOutputs();
                    dth.PushItem();
                }
            }
        }
        /// <summary>
        /// Splits on VLT.dtd, normalizes each path with OC.y, and drops duplicates while keeping
        /// first-seen order.
        /// </summary>
        private gEA<string> ParseXPaths(string value)
        {
            string[] paths = LA.oj(value, true, VLT.dtd);
            gEA<string> result = new gEA<string>();
            foreach (string path in paths)
            {
                string normalized;
                if (LA.LU(J.Wu("XMLFormat"), "XML").ToUpper().Equals("XMLTABLE"))
                {
                    // For XMLTABLE, a prefix such as "row:" ahead of ":/" is kept as it is and
                    // only the path after the colon is normalized; a ":/" at index 0 is treated as
                    // having no prefix.
                    int prefixEnd = path.IndexOf(":/");
                    if (prefixEnd > 0)
                    {
                        normalized = JqD.Q(path, 0, prefixEnd + 1) + OC.y(JqD.H(path, prefixEnd + 1), true);
                    }
                    else
                    {
                        normalized = OC.y(path, true);
                    }
                }
                else
                {
                    normalized = OC.y(path, true);
                }
                if (!result.Contains(normalized))
                {
                    result.Add(normalized);
                }
            }
            return result;
        }
        /// <summary>
        /// Writes the columns shared by every table row; callers set the name and URI outputs and
        /// then push.
        /// </summary>
        private void SetTableOutputs()
        {
            dth.SetOutput("BaseCatalogName", catalogName);
            dth.SetOutput("BaseSchemaName", schemaName);
            dth.SetOutput("TableType", "TABLE");
        }
        /// <summary>
        /// Set only on the non-compatible Exec path; it stays false in compatibility mode.
        /// </summary>
        internal bool pushErrorsInResultSet = false;
    }
    /// <summary>
    /// A callback that ignores every item, so a call made only for its side effects on the
    /// attributes pushes nothing.
    /// </summary>
    sealed class VLZ : RSBCallback
    {
        public void FireItem(RSBItem item)
        {
        }
    }
    /// <summary>
    /// Tests the connection: it tries one set of tables and then another, checks the first table
    /// found, and fails when there are no tables and no URI.
    /// </summary>
    class VMs : VLT, RSBOperation
    {
        public string Info()
        {
            string info = "";
            return info;
        }
        public void Exec(RSBContext context)
        {
            y(context);
            K(dth, U);
            string uri = U.GetAttr("uri", 0);
            try
            {
                // DM is consulted only when DL returns null or an empty array.
                DJf[] tables = J.DL(J.WD(), J.WJ(), null);
                if (tables == null || tables.Length == 0)
                {
                    tables = J.DM(J.WD(), J.WJ(), null);
                }
                if (tables != null && tables.Length > 0)
                {
                    J.Du(tables[0].H(), tables[0].b(), tables[0].S());
                }
                else
                {
                    if (LA.Gh(uri))
                    {
                        throw new RSBException("TestConnection",
                            "URI or DataSource must be set if schemas are not available in " + J.BR());
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure in the block, including the RSBException raised for a missing URI,
                // reaches the caller wrapped in EM.
                throw new EM(ex);
            }
            dth.SetOutput("success", "true");
            dth.PushItem();
        }
    }
    /// <summary>
    /// Holds an iterator and a Vuf; Ag ends the iterator and clears both references, so a must be
    /// set before Ag is called.
    /// </summary>
    class VMg : IA
    {
        public void Ag()
        {
            a.End();
            a = null;
            D = null;
        }
        public RSBIterator a = null;
        public Vuf D = null;
    }
    /// <summary>
    /// Presents the same read methods over either a table built from column definitions (mode 0) or
    /// a reader (mode 1). mode is set only in the constructors, so each switch picks one of those
    /// two sources.
    /// </summary>
    class VMD
    {
        private int mode;
        private XM table;
        private gEg source;
        public VMD(DDW[] columns)
        {
            mode = 0;
            table = new XM(columns);
        }
        public VMD(gEg reader)
        {
            mode = 1;
            source = reader;
        }
        /// <summary>
        /// Returns the built table; in reader mode it was never assigned and is null.
        /// </summary>
        public XM x()
        {
            XM result = table;
            return result;
        }
        public int y()
        {
            int result;
            switch (mode)
            {
                case 0:
                    result = table.c();
                    break;
                case 1:
                    result = source.c();
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }
        public string a(int index, string name)
        {
            string result;
            switch (mode)
            {
                case 0:
                    result = table.JI(index, name);
                    break;
                case 1:
                    result = source.JI(index, name);
                    break;
                default:
                    result = null;
                    break;
            }
            return result;
        }
        public string o(int index)
        {
            string result;
            switch (mode)
            {
                case 0:
                    result = table.w(index);
                    break;
                case 1:
                    result = source.w(index);
                    break;
                default:
                    result = null;
                    break;
            }
            return result;
        }
        /// <summary>
        /// The two sources use different members for this value, l on the table and v on the
        /// reader.
        /// </summary>
        public int b(int index)
        {
            int result;
            switch (mode)
            {
                case 0:
                    result = table.l(index);
                    break;
                case 1:
                    result = source.v(index);
                    break;
                default:
                    result = 16;
                    break;
            }
            return result;
        }
    }
    /// <summary>
    /// Base for operations that read resources: U(context, ...) fills the context, connection,
    /// query, parameters, item and settings fields, and Q, d, w and the error-table helpers read
    /// them afterwards.
    /// </summary>
    class VMJ
    {
        protected internal string O;
        protected internal string c;
        protected internal gZr dtp;
        protected internal DJu R;
        protected internal string H;
        protected internal VgD M;
        /// <summary>
        /// Collects _ResourceURI values from the query, falling back to a single value and then to
        /// X's URI. Each URI is opened as storage and its entries are listed; a URI with no listed
        /// entries is returned as it is, otherwise each entry that passes IP() and is not an
        /// archive becomes the base URI plus Iu().
        /// </summary>
        protected internal string[] Q()
        {
            gEA<string> resourceUris = new gEA<string>();
            if (dtp != null && dtp.b() != null && dtp.b().uB() != null)
            {
                IO.c((gXs)dtp.b().uB(), resourceUris, "_ResourceURI");
                if (resourceUris.Lq() == 0)
                {
                    string resourceUri = IO.ae(dtp.b().uB(), "_ResourceURI");
                    if (!LA.Gh(resourceUri))
                    {
                        resourceUris.Add(resourceUri);
                    }
                }
            }
            if (resourceUris.Lq() == 0)
            {
                resourceUris.Add(X.GetAttr("URI"));
            }
            gEA<string> result = new gEA<string>();
            JAf<string> uris = resourceUris.H();
            try
            {
                while (uris.MoveNext())
                {
                    string uri = uris.Current;
                    // X's URI attribute is updated for each candidate before the storage is built,
                    // so after the loop it holds the last URI tried.
                    X.SetAttr("URI", uri);
                    string baseUri = VVI.t(uri);
                    VVO storage = new VVO(dtn, X);
                    M = VVW.w().n(storage);
                    gEA<VVD> entries = new gEA<VVD>();
                    try
                    {
                        try
                        {
                            // A listing failure is logged at level 3 and leaves entries empty, so
                            // the URI itself is returned; M.Ag runs whether or not the listing
                            // succeeds.
                            entries = M.Tk(new VVD(storage.H(), storage.t()));
                        }
                        catch (Exception ex)
                        {
                            if (dto.WO() != null)
                            {
                                dto.WO().gW(3, qC.Ty, ex);
                            }
                        }
                    }
                    finally
                    {
                        M.Ag();
                    }
                    if (entries.Lq() == 0)
                    {
                        result.Add(uri);
                    }
                    else
                    {
                        JAf<VVD> entryEnumerator = entries.H();
                        try
                        {
                            while (entryEnumerator.MoveNext())
                            {
                                VVD entry = entryEnumerator.Current;
                                string entryName = entry.IM();
                                // Archives are detected by a case-sensitive suffix check, so a
                                // name ending in ".ZIP" is not treated as an archive.
                                bool archive = entryName.EndsWith(".tar.gz") || entryName.EndsWith(".tar") || entryName.EndsWith(".zip");
                                if (entry.IP() && !archive)
                                {
                                    result.Add(baseUri + entry.Iu());
                                }
                            }
                        }
                        finally
                        {
                            if (entryEnumerator != null)
                            {
                                ((IDisposable)entryEnumerator).Dispose();
                            }
                        }
                    }
                }
            }
            finally
            {
                if (uris != null)
                {
                    ((IDisposable)uris).Dispose();
                }
            }
            return LA.sc(result.i());
        }
        /// <summary>
        /// Same as U(context, true), so the table-info URI lookup is on unless the
        /// GetUriFromTableInfo attribute turns it off.
        /// </summary>
        protected internal void o(RSBContext context)
        {
            U(context, true);
        }
        /// <summary>
        /// Copies the input item into X, then reads PageSize (keeping N, 5000, when absent),
        /// Charset (utf-8) and FMT (","). The table name falls back to the query's table. Table
        /// info is fetched only when there is a name, the lookup is enabled, no ITERATOR object is
        /// present and the query kind is not 21; its other:uri replaces URI, and all its keys are
        /// copied into StorageExtraInfo.
        /// </summary>
        protected internal void U(RSBContext context, bool useTableInfo)
        {
            dtn = context;
            dto = (fk)context.GetObject("connection");
            dtp = (gZr)context.GetObject("query");
            R = (DJu)context.GetObject("parameters");
            X = context.CreateItem();
            LA.bP(context.GetInputItem(), X, false);
            VMO.y(context, dto, X);
            N = LA.LQ(X.GetAttr("PageSize"), N);
            O = LA.LU(X.GetAttr("Charset"), "utf-8");
            c = LA.LU(X.GetAttr("FMT"), ",");
            string tableName = X.GetAttr("TableName");
            if (LA.Gh(tableName) && dtp != null && dtp.b() != null)
            {
                tableName = dtp.b().uY();
            }
            useTableInfo = LA.LS(X.GetAttr("GetUriFromTableInfo"), useTableInfo);
            bool iterating = IO.cs(context).qY("ITERATOR") != null;
            if (!LA.Gh(tableName) && useTableInfo && !iterating && !(dtp != null && dtp.U() == (Dsf)21))
            {
                DJf tableInfo = FindTableInfo(context, dto, dtp, tableName);
                string tableUri = tableInfo != null ? tableInfo.ML("other:uri") : null;
                if (!LA.Gh(tableUri))
                {
                    X.SetAttr("URI", tableUri);
                }
                if (tableInfo != null)
                {
                    JAC extraInfo = new JAC();
                    string[] keys = tableInfo.BA();
                    foreach (string key in keys)
                    {
                        extraInfo.j(key, tableInfo.ML(key));
                    }
                    context.SetObject("StorageExtraInfo", (object)extraInfo);
                }
            }
            // H is read last so it reflects any URI taken from the table info.
            H = X.GetAttr("URI");
        }
        /// <summary>
        /// Any failure is rethrown wrapped in EM.
        /// </summary>
        public void U()
        {
            try
            {
                dto.Og().j("ErrorInfo");
            }
            catch (Exception ex)
            {
                throw new EM(ex);
            }
        }
        /// <summary>
        /// Creates the two-column ErrorInfo table on first use, then appends one row holding the
        /// URI and description; any failure is rethrown wrapped in EM.
        /// </summary>
        public void b(string uri, string description)
        {
            try
            {
                DDW[] columns;
                RSBItem row;
                if (!dto.Og().p("ErrorInfo"))
                {
                    columns = new DDW[2];
                    columns[0] = new DDW("URI", 16, 2000);
                    columns[1] = new DDW("Description", 16, 2000);
                    dto.Og().l("ErrorInfo", columns);
                }
                row = dtn.CreateItem();
                row.SetAttr("URI", uri);
                row.SetAttr("Description", description);
                dto.Og().a("ErrorInfo", row);
            }
            catch (Exception ex)
            {
                throw new EM(ex);
            }
        }
        protected internal string d()
        {
            string format = w(null);
            return format;
        }
        /// <summary>
        /// With settings, the FixedLength flag takes priority over dwd, and a null dwd becomes an
        /// empty string; without settings, the format comes from the FMT attribute through VNE.U.
        /// </summary>
        protected internal string w(VNE settings)
        {
            string format;
            if (settings != null)
            {
                if (settings.X)
                {
                    format = "FixedLength";
                }
                else
                {
                    format = settings.dwd ?? "";
                }
            }
            else
            {
                format = VNE.U(X.GetAttr("FMT"));
            }
            return format;
        }
        /// <summary>
        /// Schema and catalog inputs default to the connection's values. A not-found error may
        /// clear the metadata cache once and retry without a catalog; other errors are rethrown,
        /// and the result can be null.
        /// </summary>
        private static DJf FindTableInfo(RSBContext context, fk connection, gZr query, string tableName)
        {
            DJf tableInfo = null;
            string schema = LA.LU(context.GetInput("SchemaName"), connection.WJ());
            string catalog = LA.LU(context.GetInput("CatalogName"), connection.WD());
            try
            {
                tableInfo = IO.X((kE)connection, catalog, schema, tableName, true, true);
            }
            catch (RSBException ex)
            {
                // Only the specific "could not be found" message leads to a retry; every other
                // RSBException is rethrown unchanged.
                if (!IsTableNotFound(ex, tableName))
                {
                    throw;
                }
                try
                {
                    // The flag defaults to true and is set to "No" after one reset, so later
                    // lookups sharing that state skip the reset and return null.
                    if (LA.LS((string)IO.aX(IO.cs(context), "ShouldWeResetTheCache"), true))
                    {
                        ff metaCache = connection.Bx();
                        if (metaCache != null)
                        {
                            metaCache.OI();
                            if (connection.WO() != null)
                            {
                                connection.WO().L(5, qC.XT.DZ(connection.BU()).Dh(LA.LU((string)context.GetObject("queryid"), "0")), "Reset meta cache for no matching table. Query: " + (query == null ? "<NULL>" : query.w()));
                            }
                        }
                        IO.vG(IO.cs(context), "ShouldWeResetTheCache", "No");
                        tableInfo = IO.X((kE)connection, (string)null, schema, tableName, true, true);
                    }
                }
                catch (RSBException)
                {
                    // The outer error already matched not-found, so the retry's own RSBException
                    // is swallowed exactly when CanCreateSchema is true and rethrown otherwise.
                    if (!(IsTableNotFound(ex, tableName) && CanCreateSchema(query)))
                    {
                        throw;
                    }
                }
                catch (Exception other)
                {
                    // Any non-RSBException from the retry is logged at level 1 and swallowed,
                    // leaving tableInfo null.
                    if (connection.WO() != null)
                    {
                        connection.WO().gW(1, qC.Ty, new EM(other));
                    }
                }
            }
            return tableInfo;
        }
        /// <summary>
        /// Formats the expected not-found message with the table name and compares it with the
        /// error text through LA.ob, so other wordings are not treated as not-found.
        /// </summary>
        private static bool IsTableNotFound(RSBException error, string tableName)
        {
            string message = LA.hx(error);
            string format = "A table could not be found that matches {0}.";
            bool matches;
            object[] args = new object[1];
            args[0] = tableName;
            matches = LA.ob(message, hN.j(format, args), true);
            return matches;
        }
        /// <summary>
        /// A null query gives false and kind 4 gives true; otherwise, when query.K() holds, the
        /// answer is whether CreateSchema matches IO.QB(query), and any RSBException there counts
        /// as false.
        /// </summary>
        private static bool CanCreateSchema(gZr query)
        {
            bool result;
            if (query == null)
            {
                result = false;
            }
            else if (query.U() == (Dsf)4)
            {
                result = true;
            }
            else if (query.K())
            {
                try
                {
                    result = LA.NL("CreateSchema", IO.QB(query));
                }
                catch (RSBException)
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
        protected internal RSBContext dtn = null;
        protected internal RSBItem X = null;
        protected internal fk dto = null;
        /// <summary>
        /// Default page size, kept when the PageSize attribute is missing or cannot be parsed.
        /// </summary>
        protected internal int N = 5000;
    }
}
