/*
 * Builds column metadata for a JSON table. Execute calls Initialize and records the connection's
 * catalog and schema names, then chooses one of two routes. Each route fills schema settings and
 * hands schema and this object to context.sY with a parser. ExecuteColumnsQuery maps the jsonpath
 * list onto indexed repeatelement entries and may set a URI. ExecuteLegacyColumns reads table
 * definitions through ConnectionHelper.l, splits dotted table names into parts and resolves repeat
 * paths through JsonOps. OnFinished writes the two recorded names to context, so Execute must have
 * run before it.
 */
using System;

namespace ProviderMetadata
{
    internal class JsonSysColumnsCommand : JsonOps, ActionBase, ISchemaHandler
    {
        /// <summary>
        /// Captured from connection.jv() in Execute and written out by OnFinished; it stays null if
        /// OnFinished runs before Execute.
        /// </summary>
        internal String BaseCatalogName;
        internal String BaseSchemaName;

        public String GetDefaultText()
        {
            String text = "";
            return text;
        }
        public void Execute(ActionContext actionContext)
        {
            Initialize(actionContext);
            this.BaseCatalogName = connection.jv();
            this.BaseSchemaName = connection.jH();
            // The flag is negated twice. When fG on BackwardsCompatibilityMode, with false as its
            // second argument, yields true, notBackwardsCompatible is false and
            // ExecuteColumnsQuery runs; any other result takes the legacy route.
            bool notBackwardsCompatible = !(StringUtil.fG(schema.uu("BackwardsCompatibilityMode"), false));
            if (!notBackwardsCompatible)
            {
                ExecuteColumnsQuery(actionContext);
            }
            else
            {
                ExecuteLegacyColumns(actionContext);
            }
        }

        public void ExecuteColumnsQuery(ActionContext actionContext)
        {
            //General settings
            schema.OL("getallrepeatelementtags", "TRUE");

            //Handle DIRECT mode
            if (!(StringUtil.Jf(schema.uu("jsonpath"))))
            {
                int index = 0;
                // Each element aV returns for the ';'-separated jsonpath becomes its own
                // repeatelement entry at index 0, 1, 2 and so on, so three paths yield three
                // indexed entries.
                String[] jsonpaths = (StringUtil.aV(schema.uu("jsonpath"), true, ";"));
                foreach (String element in jsonpaths)
                {
                    schema.su("repeatelement", element, index);
                    ++index;
                }
            }

            //Determine URI
            if (CommonSettings.i(schema.uu("URI")))
            {
                // The URI is only computed when CommonSettings.i accepts the current URI value,
                // and a computed value that fails the Jf test leaves the URI as it was.
                String uri = CommonSettings.U(context, schema, "JSON,TXT", context.uO("tablename"));
                if (!(StringUtil.Jf((uri))))
                {
                    schema.OL("URI", uri);
                }
            }

            //Execute the Tables command
            context.sY(new XmlRowSchemaProvider(), schema, this);
        }

        /// <summary>
        /// Three cases are chosen by JSONFormat and the connection's DataModel. JSONROWS fills the
        /// column and row path keys and runs JsonTableColumnsParser. A RELATIONAL model resolves
        /// parent and link paths from a dotted table name. Any other model resolves the repeat path
        /// from the part before the first dot. The last two cases share the metadata URI fallback
        /// and the final parser call.
        /// </summary>
        public void ExecuteLegacyColumns(ActionContext actionContext)
        {
            //Need the tablename for metadataURI
            String tablename = StringUtil.fd(schema.uu("tablename"), "");

            //Determine if we are defining a DDL for a datamodel table or a LINK table
            if (StringUtil.fd(schema.uu("JSONFormat"), "JSON").ToUpper().Equals("JSONROWS"))
            {
                //Check for provider-defined values
                if (StringUtil.Jf(schema.uu("JSONPath")))
                {
                    // JSONROWS cannot proceed without a JSONPath, because the prefixed path
                    // entries below are read from it when the table gives no columnspath.
                    throw new ConnectorException("JSONSysTableColumns", "A JSONPath value must be specified when using the " + schema.uu("JSONFormat").ToUpper() + " JSONFormat.");
                }

                //Obtain the DDL
                try
                {
                    // Path values defined for the table are copied first. The empty catch means a
                    // failed lookup leaves these keys unchanged, so the JSONPath parsing below has
                    // to supply them.
                    DocumentSource jsonanalyze = ConnectionHelper.l(actionContext, tablename, false);
                    schema.OL("jsonformat", jsonanalyze.Ys("jsonformat"));
                    schema.OL("columnspath", jsonanalyze.Ys("columnspath"));
                    schema.OL("columnnamepath", jsonanalyze.Ys("columnnamepath"));
                    schema.OL("rowspath", jsonanalyze.Ys("rowspath"));
                    schema.OL("rowvaluepath", jsonanalyze.Ys("rowvaluepath"));
                }
                catch (Exception se)
                {

                }

                // User entries are parsed only when the lookup gave no columnspath. Each entry's
                // prefix picks the key it fills, with PathUtil.B given the prefix length, and an
                // entry without a known prefix goes to rowspath. Entries are applied in order, so
                // in "row:$.a;$.b" the unprefixed second entry overwrites the rowspath set by the
                // first.
                if (StringUtil.Jf(schema.uu("columnspath")))
                {
                    string[] elements = (StringUtil.ka(schema.uu("jsonpath"), ";"));
                    foreach (string bh in elements)
                    {
                        if (bh.StartsWith("column:"))
                        {
                            schema.OL("columnspath", PathUtil.B(bh, "column:".Length));
                        }
                        else if (bh.StartsWith("columnname:"))
                        {
                            schema.OL("columnnamepath", PathUtil.B(bh, "columnname:".Length));
                        }
                        else if (bh.StartsWith("row:"))
                        {
                            schema.OL("rowspath", PathUtil.B(bh, "row:".Length));
                        }
                        else if (bh.StartsWith("rowvalue:"))
                        {
                            schema.OL("rowvaluepath", PathUtil.B(bh, "rowvalue:".Length));
                        }
                        else
                        {
                            schema.OL("rowspath", bh);
                        }
                    }
                }

                //Get into the Tables command
                schema.OL("jsonformat", "JSONROWS");
                context.sY(new JsonTableColumnsParser(), schema, this);

            }
            else
            {
                //Determine whether or not the model is DOCUMENT or RELATIONAL
                String metadataUri = schema.uu("metadatadiscoveryuri");
                // Only a DataModel of RELATIONAL, in any letter case, picks the relational branch;
                // DOCUMENT is passed as the fallback for fd.
                bool isrelationalmodel = StringUtil.fd(connection.qN("DataModel"), "DOCUMENT").ToUpper().Equals("RELATIONAL");
                String jsonpath = null;

                if (isrelationalmodel)
                {
                    // Determine if we need to query for a JSONPath by determining if the following are true:
                    //		1.) The user typed the virtual link table name into the URL (it contains a '.')
                    //		2.) The JSONPath is empty (if the user typed the virtual link table into the FROM clause for some reason this might happen)
                    String parent = "";
                    String child = "";
                    String linkpath = "";
                    String tablepath = "";

                    // For "A.B.C", d is 3 and rt is 1: child is taken from index 4, parent from 0
                    // to 1, linkpath from index 2, and tablepath from 2 to 3 only because rt < d.
                    // For "A.B" rt equals d, so tablepath stays empty. A name with no dot, or only
                    // a leading dot, leaves all four parts empty.
                    int d = tablename.LastIndexOf('.');
                    // mtdstatus turns true only when the child lookup and all the settings after
                    // it finish without an exception.
                    bool mtdstatus = false;
                    if (d > 0)
                    {
                        child = PathUtil.B(tablename, d + 1);
                        int rt = tablename.IndexOf('.');
                        parent = PathUtil.J(tablename, 0, rt);
                        linkpath = PathUtil.B(tablename, rt + 1);
                        if (rt < d)
                        {
                            tablepath = PathUtil.J(tablename, (rt + 1), d);
                        }
                    }

                    String excludepath = null;
                    String parenttablename = null;
                    String parenttablepath = null;
                    DocumentSource jsonanalyze = null;
                    try
                    {
                        // Parent table name is combined (only have to check child name)
                        // child would be BUYERS.parsejson
                        jsonanalyze = ConnectionHelper.l(actionContext, (!(StringUtil.Jf(child)) ? child : tablename), false);
                        metadataUri = jsonanalyze.Ys("metadatadiscoveryuri");
                        StringUtil.fG(jsonanalyze.Ys("pusherrorsinresultset"), false);

                        // Get child elements
                        jsonpath = jsonanalyze.Ys("jsonpath");
                        excludepath = jsonanalyze.Ys("excludepaths");
                        parenttablename = jsonanalyze.Ys("parenttablename");
                        parenttablepath = jsonanalyze.Ys("parenttablepath");

                        schema.OL("repeatelement", jsonpath);
                        if (!(StringUtil.Jf(excludepath)))
                        {
                            String[] excludepathss = StringUtil.ka(excludepath, ";");
                            for (int index = 0; index < excludepathss.Length; index++)
                            {
                                schema.su("excludecolumnpaths", excludepathss[index], index);
                            }
                        }
                        schema.OL("parenttablename", parenttablename);
                        schema.OL("parenttablepath", parenttablepath);
                        mtdstatus = true;
                    }
                    catch (Exception xe)
                    {
                        jsonanalyze = null;
                    }
                    // Check for parent names
                    if ((StringUtil.Jf(jsonpath)) && (!(StringUtil.Jf(parent))))
                    {
                        jsonanalyze = null;
                        try
                        {
                            // Parent table name is combined (only have to check child name) parent would be TRANSACTIONS.BUYERS
                            jsonanalyze = ConnectionHelper.l(actionContext, parent, false);
                            metadataUri = jsonanalyze.Ys("metadatadiscoveryuri");
                            StringUtil.fG(jsonanalyze.Ys("pusherrorsinresultset"), false);

                            // Get child elements
                            jsonpath = jsonanalyze.Ys("jsonpath");
                        }
                        catch (Exception xe)
                        {
                            jsonanalyze = null;
                        }
                        if (StringUtil.Jf(jsonpath))
                        {
                            jsonpath = schema.uu("jsonpath");
                        }
                        if (StringUtil.Jf(jsonpath))
                        {
                            throw new ConnectorException("JSONGet", "Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");
                        }
                        if (StringUtil.Jf(metadataUri))
                        {
                            CommonSettings.S(context, schema, uriSeparator, wildcardChar);
                            metadataUri = schema.Oq("uri", 0);
                        }
                        String rootTable = JsonOps.GetRootTableName(schema, metadataUri);
                        String repeatPath = JsonOps.ResolveRepeatPath(schema, jsonpath, rootTable, parent, linkpath, StringUtil.fd(connection.qN("DataModel"), "DOCUMENT"));
                        // For "A.B.C", tablepath "B" is appended after a dot to the resolved
                        // repeat path; with no middle part, the repeat path is used alone.
                        schema.OL("parenttablepath", (StringUtil.Jf(tablepath) ? repeatPath : repeatPath + "." + tablepath));
                    }
                    else
                    {
                        // When the child lookup failed and the parent route did not apply, the
                        // method returns without issuing the columns command.
                        if (!(mtdstatus))
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // Document model specifies relationships in the repeatelement and should be specified via this mechanism

                    // Determine if we are using a child virtual table or parent virtual table, etc
                    String parent = "";
                    String child = "";
                    // Only the first dot splits the name; for "A.B.C", x is 1. A name with no dot,
                    // or starting with one, keeps parent and child empty, and the whole table name
                    // is looked up instead.
                    int x = tablename.IndexOf('.');
                    if (x > 0)
                    {
                        parent = PathUtil.J(tablename, 0, x);
                        child = PathUtil.B(tablename, x + 1);
                    }
                    String jpath = null;
                    DocumentSource jsonanalyze = null;
                    try
                    {
                        // Parent table name is combined (only have to check child name)
                        // child would be BUYERS.jsonpath
                        jsonanalyze = ConnectionHelper.l(actionContext, (!(StringUtil.Jf(parent)) ? parent : tablename), false);
                        metadataUri = jsonanalyze.Ys("metadatadiscoveryuri");
                        StringUtil.fG(jsonanalyze.Ys("pusherrorsinresultset"), false);

                        // Get child elements
                        jpath = jsonanalyze.Ys("jsonpath");
                    }
                    catch (Exception xe)
                    {
                        jsonanalyze = null;
                    }
                    // A failed lookup, or one without a jsonpath, falls back to the schema's
                    // jsonpath.
                    if (StringUtil.Jf(jpath))
                    {
                        jpath = schema.uu("jsonpath");
                    }

                    if (StringUtil.Jf(metadataUri))
                    {
                        CommonSettings.S(context, schema, uriSeparator, wildcardChar);
                        metadataUri = schema.Oq("uri", 0);
                    }
                    String rootTable = JsonOps.GetRootTableName(schema, metadataUri);
                    JsonOps.ResolveRepeatPath(schema, jpath, rootTable, parent, child, StringUtil.fd(connection.qN("DataModel"), "DOCUMENT"));
                }

                //Setting up the columns command
                if (StringUtil.Jf(metadataUri))
                {
                    CommonSettings.S(context, schema, uriSeparator, wildcardChar);
                    metadataUri = schema.Oq("uri", 0);
                }
                schema.OL("uri", metadataUri);
                schema.OL("getallrepeatelementtags", "TRUE");//You must push all values out so that the relationship can be appropriately constructed.

                //Execute the columns command
                context.sY(new JsonTableColumnsParser(), schema, this);
            }
        }
        /// <summary>
        /// Relies on Execute having set both names; before Execute runs, both are null.
        /// </summary>
        public void OnFinished(HttpRequest row)
        {
            context.HF("BaseCatalogName", this.BaseCatalogName);
            context.HF("BaseSchemaName", this.BaseSchemaName);
            context.gH();
        }
    }
}
