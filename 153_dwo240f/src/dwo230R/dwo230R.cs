/*
 * Sets up a REST-style provider. RestProviderConfig fills a static settings table, maps dotted
 * upper-case operation names to the types that run them, and builds a chain of handlers for a
 * connection. The three Rest operation classes share one pattern: Exec calls L with the context,
 * picks a script name from p (JSON, XML, or any other value going to a CSV script), adjusts
 * attributes on y and hands both to X.Call. The tables operation also passes itself as the
 * callback, so every returned item gets a tablepath attribute before X.PushItem.
 * RestSlicerColumnCollector walks two sets of definitions and passes their slicer columns to u.rB.
 * RestConnectionAttributes copies connection properties onto an item's attributes under KK.aG
 * checks and rejects unknown DataModel and JSONFormat values.
 */
using System;
using System.Web;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace dwo230R
{
    internal class RestSlicerColumnCollector : QjO
    {
        /// <summary>
        /// Reads the queryslicercolumn value of one definition and, when KK.aG is false for it,
        /// splits it with KK.ak on commas and passes the pieces to u.rB under the lower-cased
        /// result of definition.I(). For example, a value "a,b" on a definition whose I() is
        /// "Orders" reaches u.rB with the key "orders" and the pieces KK.ak returns. When KK.aG
        /// holds, nothing is passed for that definition.
        /// </summary>
        private void AddSlicerColumns(Nly definition)
        {
            string slicerColumns = definition.qu("queryslicercolumn");
            string[] columns;
            bool isEmpty = KK.aG(slicerColumns);
            if (!isEmpty)
            {
                columns = KK.ak(slicerColumns, ",");
                u.rB(definition.I().ToLower(), columns);
            }
        }
        /// <summary>
        /// Feeds every definition from Y.yi, then every definition from Y.yq, both called with null
        /// arguments, to AddSlicerColumns. An exception in either pass stops the remaining
        /// definitions and is discarded, so ct returns normally and keeps whatever reached u.rB
        /// before the exception.
        /// </summary>
        public override void ct()
        {
            try
            {
                Nly[] definitions = Y.yi(null, null, null);
                foreach (Nly definition in definitions)
                {
                    AddSlicerColumns(definition);
                }
                definitions = Y.yq(null, null, null);
                foreach (Nly definition in definitions)
                {
                    AddSlicerColumns(definition);
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
    /// <summary>
    /// Exec runs the column-listing script for the format in p. Info returns an empty string.
    /// </summary>
    internal class RestSysTableColumnsOperation : QQm, MelmeTro.RSBOperation
    {
        public string Info()
        {
            string info = "";
            return info;
        }
        public void Exec(MelmeTro.RSBContext context)
        {
            // L runs before y and p are read, so any attribute it places on y is already there
            // when the branches below inspect and change it.
            L(context);
            string script = "";
            string xpath = this.y.GetAttr("xpath");
            bool notJson = !this.p.Equals("JSON");
            if (!notJson)
            {
                // JSON scripts read jsonpath, so the caller's xpath attribute is copied there. The
                // XML branch leaves y untouched and uses xpath as given.
                this.y.SetAttr("jsonpath", xpath);
                script = "jsonproviderSysTableColumns";
            }
            else
            {
                notJson = !this.p.Equals("XML");
                if (!notJson)
                {
                    script = "xmlproviderSysTableColumns";
                }
                else
                {
                    // Any p other than JSON or XML shares the csvproviderSysSchema script with
                    // RestSysTablesOperation. The op attribute tells the two requests apart:
                    // columns here, tables there.
                    this.y.SetAttr("op", "columns");
                    script = "csvproviderSysSchema";
                }
            }
            // The chosen script name goes through g, and the result is passed to X.Call together
            // with y. No callback is given, so items are not post-processed here.
            X.Call(g(script), this.y);
        }
    }
    /// <summary>
    /// Same format dispatch as RestSysTableColumnsOperation. This class also implements RSBCallback
    /// and passes itself to X.Call, so FireItem sees each returned item.
    /// </summary>
    internal class RestSysTablesOperation : QQm, MelmeTro.RSBOperation, MelmeTro.RSBCallback
    {
        public string Info()
        {
            string info = "";
            return info;
        }
        public void Exec(MelmeTro.RSBContext context)
        {
            L(context);
            string script = "";
            string xpath = this.y.GetAttr("xpath");
            bool notJson = !this.p.Equals("JSON");
            if (!notJson)
            {
                this.y.SetAttr("jsonpath", xpath);
                script = "jsonproviderSysTables";
            }
            else
            {
                notJson = !this.p.Equals("XML");
                if (!notJson)
                {
                    script = "xmlproviderSysTables";
                }
                else
                {
                    this.y.SetAttr("op", "tables");
                    script = "csvproviderSysSchema";
                }
            }
            // Passing this as the callback is what routes each result through FireItem below.
            X.Call(g(script), this.y, (MelmeTro.RSBCallback)this);
        }
        /// <summary>
        /// Before X.PushItem, FireItem copies other:jsonpath (JSON) or other:xpath (XML) into
        /// tablepath. This is the attribute named by the XPath=tablepath setting in
        /// RestProviderConfig. Items from the CSV script are pushed unchanged, and X.PushItem is
        /// called for every item whatever p holds.
        /// </summary>
        public virtual void FireItem(MelmeTro.RSBItem item)
        {
            bool notJson = !this.p.Equals("JSON");
            if (!notJson)
            {
                item.SetAttr("tablepath", item.GetAttr("other:jsonpath"));
            }
            else
            {
                notJson = !this.p.Equals("XML");
                if (!notJson)
                {
                    item.SetAttr("tablepath", item.GetAttr("other:xpath"));
                }
            }
            X.PushItem();
        }
    }
    /// <summary>
    /// Follows the same JSON, XML and CSV dispatch for connection tests. Unlike the schema
    /// operations, the CSV branch sets no op attribute and uses its own script.
    /// </summary>
    internal class RestTestConnectionOperation : QQm, MelmeTro.RSBOperation
    {
        public string Info()
        {
            string info = "";
            return info;
        }
        public void Exec(MelmeTro.RSBContext context)
        {
            L(context);
            string script = "";
            string xpath = this.y.GetAttr("xpath");
            bool notJson = !this.p.Equals("JSON");
            if (!notJson)
            {
                this.y.SetAttr("jsonpath", xpath);
                script = "jsonproviderTestConnection";
            }
            else
            {
                notJson = !this.p.Equals("XML");
                if (!notJson)
                {
                    script = "xmlproviderTestConnection";
                }
                else
                {
                    script = "csvproviderTestConnection";
                }
            }
            X.Call(g(script), this.y);
        }
    }
    /// <summary>
    /// Holds process-wide static state: Settings and Operations are filled in the static
    /// constructor, and AdditionalOperations is left null in this class.
    /// </summary>
    internal class RestProviderConfig
    {
        public static Nmy<string, Type> Operations = new Nmy<string, Type>();
        public static Nmy<string, Type> AdditionalOperations = null ;
        public static BZy Settings = new BZy();
        /// <summary>
        /// Builds the chain from the inside out; each new handler receives the previous one. The
        /// order is BIp (innermost, given null), BIW, Ble, then Ncc only when mode equals BZG.h,
        /// and BNv last. The returned handler is always the BNv.
        /// </summary>
        public static hQ CreateHandlerChain(cN connection, BZG mode)
        {
            hQ handler = new BIp(connection, null);
            handler = new BIW(connection, handler);
            handler = new Ble(connection, handler);
            hQ result;
            // When KK.Rd matches AuthScheme against OAuthPKCE, L(4) is called on the Ble. At that
            // point Ble is the outermost handler, before Ncc and BNv wrap it.
            bool notPkce = !KK.Rd(connection.OP("AuthScheme"), "OAuthPKCE");
            if (!notPkce)
            {
                ((Ws)(object)handler).L(4);
            }
            // For any mode other than BZG.h, the chain goes straight from Ble to BNv.
            bool otherMode = mode != BZG.h;
            if (!otherMode)
            {
                handler = new Ncc(connection, handler);
            }
            handler = new BNv(connection, handler);
            result = handler;
            return result;
        }
        /// <summary>
        /// Runs once, before the first use of RestProviderConfig. It calls NOK.I twice, stores
        /// settings under BZK keys cast from integers, and registers the operation types.
        /// </summary>
        static RestProviderConfig()
        {
            NOK.I(2, true);
            NOK.I(10, true);
            Settings.o((BZK)175, (object)"*");
            Settings.o((BZK)187, (object)"Token");
            Settings.o((BZK)119, (object)true);
            Settings.o((BZK)76, (object)BcR.R(""));
            Settings.o((BZK)44, (object)new string[]
            {
                    "CreateSchema.RSB"
            });
            Settings.o((BZK)4, (object)true);
            Settings.o((BZK)58, (object)true);
            Settings.o((BZK)70, (object)new string[]
            {
                    "Location"
            });
            // The collector class appears in this document only here, as a Type value stored in
            // Settings.
            Settings.o((BZK)102, (object)typeof(RestSlicerColumnCollector));
            // The attribute names in these two entries match those FireItem reads and writes:
            // other:xpath and tablepath.
            Settings.o((BZK)31, (object)new string[]
            {
                    "XPath=other:xpath"
            });
            Settings.o((BZK)33, (object)new string[]
            {
                    "XPath=tablepath"
            });
            // Keys are upper-case dotted names. Several keys share one type: ADD, MERGE and DELETE
            // under CSVPROVIDEROPS all map to QTj, and CSVCLOUDREAD and CSVREAD map to QKj.
            Operations.rB("MELMETRO.RESTADOOPS.TESTCONNECTION", typeof(RestTestConnectionOperation));
            Operations.rB("MELMETRO.RESTADOOPS.DISCONNECT", typeof(QQc));
            Operations.rB("MELMETRO.RESTADOOPS.GETRESOURCE", typeof(QQe));
            Operations.rB("MELMETRO.RESTADOOPS.SYSTABLES", typeof(RestSysTablesOperation));
            Operations.rB("MELMETRO.RESTADOOPS.SYSTABLECOLUMNS", typeof(RestSysTableColumnsOperation));
            Operations.rB("MELMETRO.RESTADOOPS.CREATESCHEMA", typeof(QQU));
            Operations.rB("MELMETRO.RESTADOOPS.GET", typeof(QQF));
            Operations.rB("MELMETRO.XMLPROVIDEROPS.GET", typeof(QGc));
            Operations.rB("MELMETRO.JSONPROVIDEROPS.GET", typeof(QGj));
            Operations.rB("MELMETRO.CSVPROVIDEROPS.GET", typeof(QTT));
            Operations.rB("MELMETRO.CSVPROVIDEROPS.ADD", typeof(QTj));
            Operations.rB("MELMETRO.CSVPROVIDEROPS.MERGE", typeof(QTj));
            Operations.rB("MELMETRO.CSVPROVIDEROPS.DELETE", typeof(QTj));
            Operations.rB("MELMETRO.CSVV3OPS.CSVCLOUDREAD", typeof(QKj));
            Operations.rB("MELMETRO.CSVV3OPS.CSVREAD", typeof(QKj));
            Operations.rB("MELMETRO.CSVV3OPS.LISTCOLUMNS", typeof(Qyp));
            Operations.rB("MELMETRO.CSVV3OPS.LISTTABLES", typeof(Qyv));
            Operations.rB("MELMETRO.OAUTHOPS.GETACCESSTOKEN", typeof(jUs));
            Operations.rB("MELMETRO.OAUTHOPS.GETUSERAUTHORIZATIONURL", typeof(jUO));
            Operations.rB("MELMETRO.FILEOPS.DELETE", typeof(jaZ));
            Operations.rB("MELMETRO.FILEOPS.READ", typeof(jIj));
            Operations.rB("MELMETRO.FILEOPS.WRITE", typeof(jIG));
            Operations.rB("MELMETRO.HTTPOPS.GET", typeof(QKa));
            Operations.rB("MELMETRO.HTTPOPS.POST", typeof(QKI));
            Operations.rB("MELMETRO.HTTPOPS.UPLOAD", typeof(QKm));
            Operations.rB("MELMETRO.UTILADOOPS.PUSHPAGETOKEN", typeof(QQK));
            Operations.rB("MELMETRO.UTILADOOPS.SLEEP", typeof(QQh));
            Operations.rB("MELMETRO.UTILADOOPS.REFRESHOAUTH", typeof(QQa));
            Operations.rB("MELMETRO.UTILADOOPS.CLOUDOAUTH", typeof(jZI));
        }
    }
    internal class RestConnectionAttributes
    {
        /// <summary>
        /// Takes the connection from the context under the key "connection" and calls Wa.E first.
        /// Most blocks follow one rule: a connection property is copied only when KK.aG holds for
        /// the item's attribute and fails for the connection value. This lets values already on the
        /// item win. Steps run in order, so a throw partway through leaves the earlier attributes
        /// set and the later ones unset.
        /// </summary>
        public static void ApplyConnectionProperties(MelmeTro.RSBContext context, MelmeTro.RSBItem item)
        {
            cN connection = (cN)(object)context.GetObject("connection");
            Wa.E(item, connection);
            // The check looks at the Location property, but the value written comes from the
            // connection's JW(), not from Location itself.
            if (KK.aG(item.GetAttr("filelocation")) && !KK.aG(connection.OP("Location")))
            {
                item.SetAttr("filelocation", ((sG)(object)connection).JW());
            }
            if (KK.aG(item.GetAttr("backwardscompatibilitymode")) && !KK.aG(connection.OP("BackwardsCompatibilityMode")))
            {
                item.SetAttr("backwardscompatibilitymode", connection.OP("BackwardsCompatibilityMode"));
            }
            // Written without the usual check, so the result of KK.Rx on URISeparator and ","
            // replaces any uriseparator already on the item.
            item.SetAttr("uriseparator", KK.Rx(connection.OP("URISeparator"), ","));
            if (KK.aG(item.GetAttr("uri")) && !KK.aG(connection.OP("URI")))
            {
                item.SetAttr("uri", connection.OP("URI"));
            }
            // jZa.C runs after uri has been filled and before the jsonpath fallback below.
            jZa.C(context, item, (sG)(object)connection);
            // When the item's jsonpath passes KK.aG, the first source for which KK.aG fails wins:
            // the item's xpath, then the connection's JSONPath, then its XPath. For example, item
            // xpath "/a" and connection JSONPath "$.b" give jsonpath "/a". If none qualifies,
            // jsonpath is left as it was.
            if (KK.aG(item.GetAttr("jsonpath")))
            {
                if (!KK.aG(item.GetAttr("xpath")))
                {
                    item.SetAttr("jsonpath", item.GetAttr("xpath"));
                }
                else if (!KK.aG(connection.OP("JSONPath")))
                {
                    item.SetAttr("jsonpath", connection.OP("JSONPath"));
                }
                else if (!KK.aG(connection.OP("XPath")))
                {
                    item.SetAttr("jsonpath", connection.OP("XPath"));
                }
            }
            if (KK.aG(item.GetAttr("flattenarrays")) && !KK.aG(connection.OP("FlattenArrays")))
            {
                item.SetAttr("flattenarrays", connection.OP("FlattenArrays"));
            }
            if (KK.aG(item.GetAttr("flattenobjects")) && !KK.aG(connection.OP("FlattenObjects")))
            {
                item.SetAttr("flattenobjects", connection.OP("FlattenObjects"));
            }
            if (KK.aG(item.GetAttr("qualifycolumns")) && !KK.aG(connection.OP("QualifyColumns")))
            {
                item.SetAttr("qualifycolumns", connection.OP("QualifyColumns"));
            }
            if (KK.aG(item.GetAttr("dropprefixcount")) && !KK.aG(connection.OP("DropPrefixCount")))
            {
                item.SetAttr("dropprefixcount", connection.OP("DropPrefixCount"));
            }
            if (KK.aG(item.GetAttr("datamodel")) && !KK.aG(connection.OP("DataModel")))
            {
                // The value is upper-cased before checking, so "relational" is stored as
                // RELATIONAL. Anything outside DOCUMENT, FLATTENEDDOCUMENTS and RELATIONAL throws
                // an RSBException tagged ProviderJSON.
                string dataModel = connection.OP("DataModel").ToUpper();
                if (!dataModel.Equals("DOCUMENT") && !dataModel.Equals("FLATTENEDDOCUMENTS") && !dataModel.Equals("RELATIONAL"))
                {
                    throw new MelmeTro.RSBException("ProviderJSON", "Invalid DataModel Specified: " + dataModel);
                }
                item.SetAttr("datamodel", dataModel);
            }
            if (KK.aG(item.GetAttr("jsonformat")) && !KK.aG(connection.OP("JSONFormat")))
            {
                // Upper-cased and limited to JSON, JSONROWS or LDJSON. For example, "ldjson"
                // becomes LDJSON, while "xml" throws.
                string jsonFormat = connection.OP("JSONFormat").ToUpper();
                if (!jsonFormat.Equals("JSON") && !jsonFormat.Equals("JSONROWS") && !jsonFormat.Equals("LDJSON"))
                {
                    throw new MelmeTro.RSBException("ProviderJSON", "Invalid JSONFormat Specified: " + jsonFormat);
                }
                item.SetAttr("jsonformat", jsonFormat);
            }
            if (KK.aG(item.GetAttr("rowscandepth")) && !KK.aG(connection.OP("RowScanDepth")))
            {
                item.SetAttr("rowscandepth", connection.OP("RowScanDepth"));
            }
            if (KK.aG(item.GetAttr("pagesize")) && !KK.aG(connection.OP("PageSize")))
            {
                item.SetAttr("pagesize", connection.OP("PageSize"));
            }
            if (KK.aG(item.GetAttr("metadatadiscoveryuri")) && !KK.aG(connection.OP("MetadataDiscoveryURI")))
            {
                item.SetAttr("metadatadiscoveryuri", connection.OP("MetadataDiscoveryURI"));
            }
            if (KK.aG(item.GetAttr("tableidentificationoptions")) && !KK.aG(connection.OP("TableIdentificationOptions")))
            {
                // This value, pushkeycolumn and prefixcolumns are upper-cased when copied. The
                // other properties keep their case.
                item.SetAttr("tableidentificationoptions", connection.OP("TableIdentificationOptions").ToUpper());
            }
            if (KK.aG(item.GetAttr("pushkeycolumn")) && !KK.aG(connection.OP("PushKeyColumn")))
            {
                item.SetAttr("pushkeycolumn", connection.OP("PushKeyColumn").ToUpper());
            }
            if (KK.aG(item.GetAttr("keycolumnname")) && !KK.aG(connection.OP("KeyColumnName")))
            {
                item.SetAttr("keycolumnname", connection.OP("KeyColumnName"));
            }
            if (KK.aG(item.GetAttr("columnprefixdelimiter")) && !KK.aG(connection.OP("ColumnPrefixDelimiter")))
            {
                item.SetAttr("columnprefixdelimiter", connection.OP("ColumnPrefixDelimiter"));
            }
            if (KK.aG(item.GetAttr("prefixcolumns")) && !KK.aG(connection.OP("PrefixColumns")))
            {
                item.SetAttr("prefixcolumns", connection.OP("PrefixColumns").ToUpper());
            }
            if (KK.aG(item.GetAttr("pathdelimiter")) && !KK.aG(connection.OP("PathDelimiter")))
            {
                item.SetAttr("pathdelimiter", connection.OP("PathDelimiter"));
            }
            if (KK.aG(item.GetAttr("pushrepeatelementname")) && !KK.aG(connection.OP("PushRepeatElementName")))
            {
                item.SetAttr("pushrepeatelementname", connection.OP("PushRepeatElementName"));
            }
            // The item attribute roottablename is filled from the connection property TableName,
            // not from a property of the same name.
            if (KK.aG(item.GetAttr("roottablename")) && !KK.aG(connection.OP("TableName")))
            {
                item.SetAttr("roottablename", connection.OP("TableName"));
            }
            if (KK.aG(item.GetAttr("enablepaging")) && !KK.aG(connection.OP("enablepaging")))
            {
                item.SetAttr("enablepaging", connection.OP("enablepaging"));
            }
            if (KK.aG(item.GetAttr("sorttablecolumns")) && !KK.aG(connection.OP("sorttablecolumns")))
            {
                item.SetAttr("sorttablecolumns", connection.OP("sorttablecolumns"));
            }
            if (KK.aG(item.GetAttr("sorttablecolumnsordinal")) && !KK.aG(connection.OP("sorttablecolumnsordinal")))
            {
                item.SetAttr("sorttablecolumnsordinal", connection.OP("sorttablecolumnsordinal"));
            }
            if (KK.aG(item.GetAttr("includeresourcecolumns")) && !KK.aG(connection.OP("includeresourcecolumns")))
            {
                item.SetAttr("includeresourcecolumns", connection.OP("includeresourcecolumns"));
            }
            if (KK.aG(item.GetAttr("encodepostdata")) && !KK.aG(connection.OP("encodepostdata")))
            {
                item.SetAttr("encodepostdata", connection.OP("encodepostdata"));
            }
            if (KK.aG(item.GetAttr("generateschemaoptions")) && !KK.aG(connection.OP("generateschemaoptions")))
            {
                item.SetAttr("generateschemaoptions", connection.OP("generateschemaoptions"));
            }
            if (KK.aG(item.GetAttr("typedetectionscheme")) && !KK.aG(connection.OP("typedetectionscheme")))
            {
                item.SetAttr("typedetectionscheme", connection.OP("typedetectionscheme"));
            }
            if (KK.aG(item.GetAttr("flattenrowlimit")) && !KK.aG(connection.OP("flattenrowlimit")))
            {
                item.SetAttr("flattenrowlimit", connection.OP("flattenrowlimit"));
            }
            if (KK.aG(item.GetAttr("pushrowsfornullrepeat")) && !KK.aG(connection.OP("pushrowsfornullrepeat")))
            {
                item.SetAttr("pushrowsfornullrepeat", connection.OP("pushrowsfornullrepeat"));
            }
            string resultCodeXPath = connection.OP("resultcodexpath");
            // Besides setting resultcodexpath, the same value is appended to errorcodepath with
            // AppendAttr, so a value already present in errorcodepath is kept.
            if (KK.aG(item.GetAttr("resultcodexpath")) && !KK.aG(resultCodeXPath))
            {
                item.SetAttr("resultcodexpath", resultCodeXPath);
                item.AppendAttr("errorcodepath", resultCodeXPath);
            }
            string resultSuccessCode = connection.OP("resultsuccesscode");
            // Mirrors the block above: the success code is also appended to successcodepath.
            if (KK.aG(item.GetAttr("resultsuccesscode")) && !KK.aG(resultSuccessCode))
            {
                item.SetAttr("resultsuccesscode", resultSuccessCode);
                item.AppendAttr("successcodepath", resultSuccessCode);
            }
            string errorMessageXPath = connection.OP("");
            if (KK.aG(item.GetAttr("errormsgxpath")) && !KK.aG(errorMessageXPath))
            {
                item.SetAttr("errormsgxpath", errorMessageXPath);
                item.AppendAttr("errormessagepath", errorMessageXPath);
            }
            if (KK.aG(item.GetAttr("accept")) && !KK.aG(connection.OP("Accept")))
            {
                item.SetAttr("accept", connection.OP("Accept"));
            }
            if (KK.aG(item.GetAttr("acceptcontenttype")) && !KK.aG(connection.OP("AcceptContentType")))
            {
                item.SetAttr("acceptcontenttype", connection.OP("AcceptContentType"));
            }
            if (KK.aG(item.GetAttr("ignorecontenttype")) && !KK.aG(connection.OP("ignorecontenttype")))
            {
                item.SetAttr("ignorecontenttype", connection.OP("IgnoreContentType"));
            }
            // Maps the FollowRedirects text to a numeric string: False or Never give 0, True or
            // Always give 1, and SameScheme gives 2. For example, "Never" yields "0". Any value
            // that KK.Rd matches against none of these leaves followredirects unset.
            if (KK.aG(item.GetAttr("followredirects")) && !KK.aG(connection.OP("FollowRedirects")))
            {
                string followRedirects = connection.OP("FollowRedirects");
                if (KK.Rd(followRedirects, "False") || KK.Rd(followRedirects, "Never"))
                {
                    item.SetAttr("followredirects", "0");
                }
                else if (KK.Rd(followRedirects, "True") || KK.Rd(followRedirects, "Always"))
                {
                    item.SetAttr("followredirects", "1");
                }
                else if (KK.Rd(followRedirects, "SameScheme"))
                {
                    item.SetAttr("followredirects", "2");
                }
            }
        }
    }
}
