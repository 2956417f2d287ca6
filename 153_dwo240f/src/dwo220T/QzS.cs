/*
 * Runs a read against an XML source and pushes rows to the context's output, either by resuming a
 * cursor saved under an iterator id or by starting a new run. Exec picks CompatibleGet or Get from
 * BackwardsCompatibilityMode. Both build the id "XML-" plus lC.Ka and look up saved state in the
 * statestore. When a new run is needed, they set request attributes for one of three sources: a
 * plain rgQ call when R is null, a schema feed read from a .rsb path, or table columns from lC.a.
 * Rows come back through FireItem, which pushes each one. The affectedRowsHandled field, shared
 * between the run and FireItem, tells whether any row arrived for Call, Delete, Insert and Update
 * statements.
 */
using System;
using System.Linq;

namespace dwo220T
{
    internal class QzS : QzP, MelmeTro.RSBOperation, MelmeTro.RSBCallback
    {
        public String Info()
        {
            String retVal = "";
            return retVal;
        }

        #region Implementation of MelmeTroOperation

        /// <summary>
        /// Built from lC.a's table columns in the non-.rsb branches. When it is null,
        /// SetAggregatePaths reads schemaColumns instead.
        /// </summary>
        private Ek columnInfo;
        /// <summary>
        /// True means no count handling is pending. It is set to false before a Call, Delete,
        /// Insert or Update run and back to true by the first FireItem, so a false value after the
        /// run means no row came back.
        /// </summary>
        private bool affectedRowsHandled = true;
        /// <summary>
        /// Schema items whose info:type is exactly "output", kept in feed order. It is internal, so
        /// code outside this class can read it.
        /// </summary>
        internal MelmeTro.RSBItem[] schemaColumns;

        /// <summary>
        /// s(c) is called before either path reads dud or R.
        /// </summary>
        public void Exec(MelmeTro.RSBContext c)
        {
            s(c);

            if (Wv.wv(dud.GetAttr("BackwardsCompatibilityMode"), false))
            {
                CompatibleGet(c);
            }
            else
            {
                Get(c);
            }
        }


        /// <summary>
        /// Older path: on a new run it always forces usevectoritems and splits xpath into
        /// repeatelement values before choosing a source. It has no pusherrorsinresultset, XMLTABLE
        /// or vertical-table handling.
        /// </summary>
        public void CompatibleGet(MelmeTro.RSBContext c)
        {
            string id = "XML-" + lC.Ka(c, dud);

            dud.SetAttr("iteratorid", id);

            // True only when R exists, R.F() is neither Select nor Describe, and R.e() is false.
            // It is only the default for enablepaging, so such statements run with F true unless
            // enablepaging says otherwise.
            bool isWrite = R != null && R.F() != gMd.Select && R.F() != gMd.Describe && !R.e();

            this.F = Wv.wv(dud.GetAttr("enablepaging"), isWrite);

            gCa store = (gCa)c.GetObject("statestore");

            // A missing entry leaves C null, which forces a new run below.
            QzC savedState = (QzC)store.XY(id);

            if (savedState != null)
            {
                this.C = savedState.d;
            }
            else
            {
                this.C = null;
            }

            // A saved cursor is reused only when F is false; with F true, a new run starts even if
            // state was saved.
            if ((this.C != null) && !F)
            {
                // If we have a cursor, just push the next result.
                if (this.C.HasNext())
                {
                    QzP.O(duc, dud, this.C);
                }
                else
                {
                    this.C.End();
                }
            }
            else
            {
                dud.SetAttr("usevectoritems", "TRUE");
                // Keeps any getallrepeatelementtags value already given and defaults it to FALSE.
                dud.SetAttr("getallrepeatelementtags", Wv.wf(dud.GetAttr("getallrepeatelementtags"), "FALSE"));

                // pushrowsnext is always the inverse of F.
                if (this.F)
                {
                    dud.SetAttr("pushrowsnext", "FALSE");
                }
                else
                {
                    dud.SetAttr("pushrowsnext", "TRUE");
                }

                // Runs only when no repeatelement is given and xpath is non-empty. Each string
                // Wv.IU yields from xpath and ";" is stored at the next repeatelement index,
                // starting at 0.
                if (dud.GetAttrCount("repeatelement") == 0 && !Wv.gm(dud.GetAttr("xpath")))
                {
                    int j = 0;
                    foreach (string repeatElement in Wv.IU(dud.GetAttr("xpath"), true, ";"))
                    {
                        dud.SetAttr("repeatelement", repeatElement, j);
                        j++;
                    }
                }

                // With no R, rgQ runs directly with this object as callback, and nothing else in
                // this method applies.
                if (this.R == null)
                {
                    duc.Call(new rgQ(), dud, this);
                    return;
                }

                // .rsb branch: the path comes from R.Jq().PZ().W() when both parts exist,
                // otherwise from R.N(), and then ".rsb" is appended.
                if (R.e())
                {
                    String path;
                    if ((R.Jq() != null) && (R.Jq().PZ() != null))
                    {
                        path = R.Jq().PZ().W();
                    }
                    else
                    {
                        path = R.N();
                    }
                    path += ".rsb";
                    if (!Wv.gm(path))
                    {
                        // @info is set to empty before GetFeed. Only items whose info:type equals
                        // "output", case-sensitively, are kept as columns.
                        dud.SetAttr("@info", "");
                        MelmeTro.RSBItem[] request = duc.GetFeed(path, dud, null);
                        Pun list = new Pun();
                        foreach (MelmeTro.RSBItem rsbItem in request)
                        {
                            if (rsbItem.GetAttr("info:type") != null && rsbItem.GetAttr("info:type").Equals("output"))
                            {
                                list.Add(rsbItem);
                            }
                        }

                        schemaColumns = new MelmeTro.RSBItem[list.F()];
                        for (int j = 0; j < list.F(); j++)
                        {
                            schemaColumns[j] = (MelmeTro.RSBItem)list.md(j);
                        }
                        // Reads schemaColumns here whenever columnInfo is null, so it has to
                        // follow the copy above.
                        SetAggregatePaths(dud);
                    }
                    else
                    {
                        throw new MelmeTro.RSBException("XMLProviderError", "Failed to get columns for table.");
                    }
                    // The last argument is the inverse of F, matching pushrowsnext.
                    D(duc, schemaColumns, dud, this, !this.F);
                }
                else
                {
                    gdE ge = R.J();
                    gfE gf = ge.PZ();
                    
                    string path = gf.W();
                    // When QtM.O holds for the uri attribute, QtM.b maps the table path to a uri,
                    // which replaces the attribute only if non-empty.
                    if (QtM.O(dud.GetAttr("uri")))
                    {
                        String uri = QtM.b(duc, path);
                        if (!Wv.gm(uri))
                        {
                            dud.SetAttr("uri", uri);
                        }
                    }

                    gnx[] tableColumns = lC.a((da)due, gf.H(), gf.Q(), gf.W());
                    this.columnInfo = new Ek(tableColumns);

                    SetAggregatePaths(dud);
                    dud.SetAttr("query:table", gf.W());
                    // False for Call, Delete, Insert and Update, so that FireItem inspects the
                    // first row for @affectedrows.
                    this.affectedRowsHandled = !((R.F() == gMd.Call) || (R.F() == gMd.Delete) || (R.F() == gMd.Insert) || (R.F() == gMd.Update));
                    D(duc, this.columnInfo, dud, this, !this.F);
                    // Still false means no row reached FireItem during D, so a single item with
                    // @affectedrows 1 is pushed.
                    if (!this.affectedRowsHandled)
                    {
                        duc.SetOutput("@affectedrows", "1");
                        duc.PushItem();
                    }
                }
            }
        }

        /// <summary>
        /// Reads from columnInfo when it is set, otherwise from schemaColumns, so one of them must
        /// be filled first. For each column whose other:valueformat is "aggregate" in any case, it
        /// appends the lower-cased other:xPath to splitaggregatepath and the lower-cased name to
        /// splitaggregatename. Appends follow column order, so the n-th path pairs with the n-th
        /// name.
        /// </summary>
        private void SetAggregatePaths(MelmeTro.RSBItem refdude)
        {
            int columnsCount = 0;
            if (this.columnInfo != null)
            {
                columnsCount = this.columnInfo.C();
            }
            else
            {
                columnsCount = schemaColumns.Length;
            }

            for (int i = 0; i < columnsCount; i++)
            {
                string valueFormat = "";
                if (this.columnInfo != null)
                {
                    valueFormat = Wv.wf(this.columnInfo.dA(i, "other:valueformat"), "");
                }
                else
                {
                    valueFormat = Wv.wf(schemaColumns[i].GetAttr("other:valueformat"), "");
                }

                if (valueFormat.ToLower().Equals("aggregate"))
                {
                    string aggregatepath = (this.columnInfo != null) ? Wv.wf(this.columnInfo.dA(i, "other:xPath"), "").ToLower() : Wv.wf(schemaColumns[i].GetAttr("other:xPath"), "").ToLower();

                    String pathName = "";

                    if (this.columnInfo != null)
                    {
                        pathName = this.columnInfo.G(i);
                    }
                    else
                    {
                        // Schema items without columnname fall back to info:name.
                        pathName = schemaColumns[i].GetAttr("columnname");
                        if (pathName == null)
                        {
                            pathName = schemaColumns[i].GetAttr("info:name");
                        }
                    }

                    refdude.AppendAttr("splitaggregatepath", aggregatepath);
                    refdude.AppendAttr("splitaggregatename", pathName.ToLower());
                }
            }
        }

        /// <summary>
        /// Newer path. It differs from CompatibleGet in several ways: a finished cursor hands the
        /// saved rgQ to a, and pusherrorsinresultset may be set. xpath is split into repeatelement
        /// values only for .rsb reads. XMLTABLE, logical and vertical table names are resolved
        /// before the run.
        /// </summary>
        public void Get(MelmeTro.RSBContext c)
        {
            string id = "XML-" + lC.Ka(c, dud);
            dud.SetAttr("iteratorid", id);

            bool isWrite = R != null && R.F() != gMd.Select && R.F() != gMd.Describe && !R.e();

            this.F = Wv.wv(dud.GetAttr("enablepaging"), isWrite);

            gCa store = (gCa)c.GetObject("statestore");

            QzC savedState = (QzC)store.XY(id);

            if (savedState != null)
            {
                this.C = savedState.d;
            }
            else
            {
                this.C = null;
            }

            if ((this.C != null) && !F)
            {
                // If we have a cursor, just push the next result.
                if (this.C.HasNext())
                {
                    QzP.O(duc, dud, this.C);
                }
                else
                {
                    // Once the saved cursor has no more rows, End runs and the saved state's u, if
                    // present, is passed to a.
                    this.C.End();
                    rgQ table = savedState.u;
                    if (table != null)
                    {
                        a(table);
                    }
                }
            }
            else
            {
                if (this.F)
                {
                    dud.SetAttr("pushrowsnext", "FALSE");
                }
                else
                {
                    dud.SetAttr("pushrowsnext", "TRUE");

                    // Only when rows are pushed directly, with F false, is QtM.Q asked whether
                    // errors go into the result set.
                    bool pushErrorsInResultSet = QtM.Q(duc, dud, d, base.u);

                    if (pushErrorsInResultSet)
                    {
                        dud.SetAttr("pusherrorsinresultset", "TRUE");
                    }
                }

                if (this.R == null)
                {
                    duc.Call(new rgQ(), dud, this);
                    return;
                }

                if (R.e())
                {
                    if (dud.GetAttrCount("repeatelement") == 0 && !Wv.gm(dud.GetAttr("xpath")))
                    {
                        int j = 0;
                        foreach (string repeatElement in Wv.IU(dud.GetAttr("xpath"), true, ";"))
                        {
                            dud.SetAttr("repeatelement", repeatElement, j);
                            j++;
                        }
                    }

                    String path;
                    if ((R.Jq() != null) && (R.Jq().PZ() != null))
                    {
                        path = R.Jq().PZ().W();
                    }
                    else
                    {
                        path = R.N();
                    }
                    path += ".rsb";
                    if (!Wv.gm(path))
                    {
                        dud.SetAttr("@info", "");
                        MelmeTro.RSBItem[] request = duc.GetFeed(path, dud, null);
                        Pun list = new Pun();
                        foreach (MelmeTro.RSBItem rsbItem in request)
                        {
                            if (rsbItem.GetAttr("info:type") != null && rsbItem.GetAttr("info:type").Equals("output"))
                            {
                                list.Add(rsbItem);
                            }
                        }

                        schemaColumns = new MelmeTro.RSBItem[list.F()];
                        for (int j = 0; j < list.F(); j++)
                        {
                            schemaColumns[j] = (MelmeTro.RSBItem)list.md(j);
                        }
                        SetAggregatePaths(dud);
                    }
                    else
                    {
                        throw new MelmeTro.RSBException("XMLProviderError", "Failed to get columns for table.");
                    }
                    D(duc, this.schemaColumns, dud, this, !this.F);
                }
                else
                {
                    String defaultDataModel;
                    bool isLogicalColumn;

                    // A non-empty datamodel attribute wins; otherwise the DataModel value from
                    // due.nA is used, with QzP.v as the default. isLogicalColumn compares the
                    // upper-cased model with QzP.y.
                    if (!Wv.gm(dud.GetAttr("datamodel")))
                    {
                        defaultDataModel = Wv.wf(dud.GetAttr("datamodel"), QzP.v);
                        isLogicalColumn = defaultDataModel.ToUpper().Equals(QzP.y);
                    }
                    else
                    {
                        defaultDataModel = Wv.wf(due.nA("DataModel"), QzP.v);
                        isLogicalColumn = defaultDataModel.ToUpper().Equals(QzP.y);
                    }

                    gdE tableSelect = R.J();
                    gfE tableName = tableSelect.PZ();
                    dud.SetAttr("query:table", tableName.W());

                    // For XMLTABLE, an RSBException from lC.V passes through unchanged, and any
                    // other exception is wrapped in Wg.
                    if (Wv.wf(dud.GetAttr("xmlformat"), "XML").ToUpper().Equals("XMLTABLE"))
                    {
                        gui request;
                        try
                        {
                            request = lC.V(c, tableName.W(), true);
                        }
                        catch (MelmeTro.RSBException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            throw new Wg(ex);
                        }
                        QzP.p(dud, request);
                    }
                    else if (isLogicalColumn)
                    {
                        String verticalTableName = "";
                        String xpathColumnName = "";
                        String parentTablePath = "";
                        String splitByPath = "";
                        // Splits on the first and last dots. Example a.b.c: xpathColumnName c,
                        // verticalTableName a, parentTablePath b.c, splitByPath b. For a.c:
                        // xpathColumnName c, verticalTableName a, parentTablePath c, and
                        // splitByPath stays empty because both dots are the same one. A name with
                        // no dot, or whose last dot is at position 0, keeps all four empty.
                        int verticalTableIndex = tableName.W().LastIndexOf('.');
                        if (verticalTableIndex > 0)
                        {
                            xpathColumnName = tableName.W().Substring(verticalTableIndex + 1);
                            int tableNameIndex = tableName.W().IndexOf('.');
                            verticalTableName = tableName.W().Substring(0, tableNameIndex);
                            parentTablePath = tableName.W().Substring(tableNameIndex + 1);
                            if (tableNameIndex < verticalTableIndex)
                            {
                                splitByPath = tableName.W().Substring(tableNameIndex + 1, verticalTableIndex - tableNameIndex - 1);
                            }
                        }

                        String parentXPath = null;
                        String xpath = null;

                        try
                        {
                            // Looks up the last segment, or the whole name when there is none. Any
                            // failure is ignored and leaves xpath and parentXPath null.
                            gui request = lC.V(c, !Wv.gm(xpathColumnName) ? xpathColumnName : tableName.W(), true);
                            xpath = request.qj("xpath");
                            parentXPath = request.qj("parenttablepath");

                            // If that table's xpath ends with the last segment, the name is
                            // handled as a plain table: the vertical name and parent path are
                            // cleared.
                            if ((xpath != null) && !Wv.gm(xpathColumnName) && xpath.EndsWith(xpathColumnName))
                            {
                                verticalTableName = "";
                                parentTablePath = "";
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // Vertical flattening: xpath comes from the vertical table, then from the
                        // request's xpath. If both are empty, it throws.
                        if (!Wv.gm(verticalTableName) && Wv.gm(xpath))
                        {
                            try 
                            {
                                gui columnRequest = lC.V(c, verticalTableName, false);
                                xpath = columnRequest.qj("xpath");
                            } 
                            catch (Exception) 
                            {
                            }

                            if (Wv.gm(xpath))
                            {
                                xpath = dud.GetAttr("xpath");
                            }

                            if (Wv.gm(xpath))
                            {
                                throw new MelmeTro.RSBException("XMLGet", "Vertically flattening tables defined in RSD files is not permitted.  A XPath must be specified to vertically flatten this table.");
                            }

                            String fullParentPath = QzP.O(dud, xpath, verticalTableName, parentTablePath, defaultDataModel);
                            // Example: for a.b.c, splitByPath b is appended to the path QzP.O
                            // returned; for a.c, that path is used alone.
                            dud.SetAttr("parenttablepath", Wv.gm(splitByPath) ? fullParentPath : fullParentPath + "." + splitByPath);
                        }
                        else
                        {
                            // Plain or matched table: the request's xpath is the fallback, and a
                            // found parent path is copied to parenttablepath. QzP.O then runs with
                            // the possibly cleared parts, and its return value is not used.
                            if (Wv.gm(xpath))
                            {
                                xpath = dud.GetAttr("xpath");
                            }

                            if (!Wv.gm(parentXPath))
                            {
                                dud.SetAttr("parenttablepath", parentXPath);
                            }

                            QzP.O(dud, xpath, verticalTableName, parentTablePath, defaultDataModel);
                        }
                    }
                    else
                    {
                        String verticalTableName = "";
                        String xpathColumnName = "";
                        // Splits at the first dot: a.b.c gives vertical table a and column path
                        // b.c. A name with no dot, or starting with one, keeps both empty.
                        int verticalTableIndex = tableName.W().IndexOf('.');
                        if (verticalTableIndex > 0)
                        {
                            verticalTableName = tableName.W().Substring(0, verticalTableIndex);
                            xpathColumnName = tableName.W().Substring(verticalTableIndex + 1);
                        }

                        bool columnFound = false;
                        String xpath = null;

                        try
                        {
                            gui request = lC.V(c, !Wv.gm(verticalTableName) ? verticalTableName : tableName.W(), false);
                            xpath = request.qj("xpath");
                            // Reached only when both lC.V and qj return without throwing.
                            columnFound = true;
                        }
                        catch (Exception)
                        {
                        }

                        if (Wv.gm(xpath))
                        {
                            xpath = dud.GetAttr("xpath");
                        }

                        // A vertical name with no xpath raises one of two errors: the
                        // invalid-vertical-table message when the lookup failed, and the
                        // not-permitted message when it succeeded.
                        if (!Wv.gm(verticalTableName))
                        {
                            if (!columnFound && Wv.gm(xpath))
                            {
                                throw new MelmeTro.RSBException("XMLGet", "Invalid vertical table specified for the provided XPaths.  The vertical table must start with the last element in the XPath.");
                            }

                            if (Wv.gm(xpath))
                            {
                                throw new MelmeTro.RSBException("XMLGet", "Vertically flattening tables defined in RSD files is not permitted.  A XPath must be specified to vertically flatten this table.");
                            }
                        }
                        QzP.O(dud, xpath, verticalTableName, xpathColumnName, defaultDataModel);
                    }

                    Puu<String> parentColumns = new Puu<String>();

                    // For Select only, select expressions with a dot after the first character are
                    // collected as parent columns; other statements pass an empty list. The using
                    // block disposes the enumerator.
                    if (R.F() == gMd.Select)
                    {
                        gff readSelect = (gff)R.O();

                        gHQ<gHa> selectColumns = readSelect.Eu();

                        using (gHx<gHa> enumerator = selectColumns.e())
                        {
                            while (enumerator.MoveNext())
                            {
                                gHa select = enumerator.Current;
                                if (select.Eh().IndexOf('.') > 0)
                                {
                                    parentColumns.Add(select.Eh());
                                }
                            }
                        }
                    }

                    gnx[] tableColumns = lC.a((da)due, tableName.H(), tableName.Q(), tableName.W());
                    columnInfo = new Ek(tableColumns);
                    affectedRowsHandled = !((R.F() == gMd.Call) || (R.F() == gMd.Delete) || (R.F() == gMd.Insert) || (R.F() == gMd.Update));
                    this.O(duc, parentColumns, this.columnInfo, dud, this, !F);
                    if (!this.affectedRowsHandled)
                    {
                        duc.SetOutput("@affectedrows", "1");
                        duc.PushItem();
                    }
                }
            }
        }

        #endregion

        #region Implementation of MelmeTro.RSBCallback

        public void FireItem(MelmeTro.RSBItem c)
        {

            if (this.F)
            {
                if (this.duf != null)
                {
                    if (this.duf.r(c))
                    {
                        this.duf.y(c);
                    }
                }
            }
            if (!this.affectedRowsHandled)
            {
                // Only the first row is checked, since affectedRowsHandled is set after it. When
                // it carries "@affectedrows", its attributes are kept aside, a count item with that
                // count is pushed, and the row is put back as the next output.
                string affectedrows =  c.GetAttr("@affectedrows");
                if (!Wv.gm(affectedrows))
                {
                    MelmeTro.RSBItem item = duc.CreateItem();
                    // The holding item takes the row's vector form before the attributes are
                    // copied into it.
                    if (c.IsVectorItem())
                    {
                        item.UseVectorItem(true);
                    }
                    Wv.OA(c, item, false);
                    duc.SetOutput("@affectedrows", affectedrows);
                    duc.PushItem();
                    Wv.OA(item, duc.GetOutputItem(), false);
                }
                // Set whether or not the first row carried a count, so later rows skip this block
                // and the caller can tell that a row arrived.
                this.affectedRowsHandled = true;
            }
            duc.PushItem();
            return;
        }
        #endregion
    }
}
