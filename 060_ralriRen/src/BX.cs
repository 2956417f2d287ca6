/*
 * Lists CRM entities and signs in through the CRM 2011 discovery service. BxP and Bxx each send a
 * fixed RetrieveAllEntities SOAP body. Their parse callbacks (D, which reports a node, and p,
 * which also passes its value) route to ParseValue. ParseValue matches lowercased XPaths, collects
 * each entity's schema and logical name, and writes one output row per entity not on an exclusion
 * list. Bxn holds the state shared by sign-in procedures, plus static helpers that derive the
 * organization name, base URL and URN from the server URL, map the version property and save
 * device credentials. BxS fills Bxn's fields in order: Qh validates inputs and builds f, Login
 * resolves c, RetrieveTicket runs the discovery exchange, and the results become one row.
 */
namespace ralriRen {
    using System;
    using System.IO;
    using System.Security.Permissions;

    /// <summary>
    /// Returns a list of all entities for discovery.
    /// </summary>
    internal  class BxP : BPk, wT
    {
        /// <summary>
        /// SOAP body appended after the envelope header text. It is built once in the static
        /// constructor and shared by every instance.
        /// </summary>
        private static string RequestBody;

        /// <summary>
        /// XPath of one result key/value pair. In ParseValue a value callback at this path turns
        /// ckv off, and in g a node at this path sets cku.
        /// </summary>
        private static string ResultPath;

        /// <summary>
        /// A value of exactly "EntityMetadata" at this path turns ckv on, which opens capture of
        /// the entity that follows.
        /// </summary>
        private static string KeyPath;

        /// <summary>
        /// A callback at this path while ckv is on writes the names collected so far as one row.
        /// </summary>
        private static string EntityMetadataPath;

        private static string SchemaNamePath;

        private static string LogicalNamePath;

        private static string LegacyMetadataPath;

        private static string LegacySchemaNamePath;

        private static string LegacyLogicalNamePath;

        /// <summary>
        /// Built on LegacyMetadataPath. Its value is copied to the InputNames.L column, but in BxP
        /// only while ckv is on.
        /// </summary>
        private static string DisplayLabelPath;

        /// <summary>
        /// Set by Qh before the request is sent, so ParseValue writes its rows into the same block
        /// the caller passed in.
        /// </summary>
        private BuM block;

        /// <summary>
        /// Exact names rejected by IsIncluded. Each entry is compared with an entity's logical name
        /// through BEM.e.
        /// </summary>
        private static string[] excludedTables;

        /// <summary>
        /// Second list checked by IsIncluded. It uses the same BEM.e comparison as excludedTables.
        /// </summary>
        private static string[] excludedTablePrefixes;

        /// <summary>
        /// Schema name of the entity being parsed. It is cleared to "" once that entity's row is
        /// written.
        /// </summary>
        private string schemaName = "";

        /// <summary>
        /// Logical name of the entity being parsed. IsIncluded tests this name, and it is also the
        /// fallback output name.
        /// </summary>
        private string logicalName = "";

        /// <summary>
        /// Becomes true in g when a node at ResultPath is reported. ParseValue reads it at
        /// InputNames.WQ to tell an empty answer from a malformed one.
        /// </summary>
        internal bool cku = false;

        /// <summary>
        /// Capture gate for ParseValue. It is true from the "EntityMetadata" key until the next
        /// value callback at ResultPath.
        /// </summary>
        internal bool ckv = false;

        /// <summary>
        /// This method returns the information about this procedure.
        /// </summary>
        public string NV()
        {
            // Assembles the procedure description: each tD call appends one chunk, and ToString
            // joins them for the return value.
            BEA blde = new BEA();
            blde.tD("<rsb:info                    desc='Returns the names of all entities in MSCRM.'>");
            // Shared input definitions from BPd go right after the opening info tag, ahead of this
            // procedure's own inputs.
            blde.tD(BPd.ciy);
            blde.tD(
                "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
            );
            blde.tD(
                "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
                "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
                "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
                "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
                "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
                "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
                "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
                "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
            );
            blde.tD(
                "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
                "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
                "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
                "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
                "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
            );
            blde.tD(
                "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>"
            );
            // An empty chunk separates the input definitions from the output definition.
            blde.tD("");
            blde.tD(
                "<output name=entityset        desc='The entity set that contains the entity.' />"
            );
            blde.tD("</rsb:info>");
            string s = blde.ToString();
            return s;
        }

        /// <summary>
        /// This is the entry point for the procedure.  This is the only method called from outside this class.
        /// </summary>
        /// <param name="rsbBlock">An RSBBlock containing all of the inputs and outputs for this procedure.</param>
        public void Qh(BuM rsbBlock)
        {
            // ParseValue writes to this.block rather than to a parameter, so the block has to be
            // stored before the request runs.
            this.block = rsbBlock;
            this.x(rsbBlock);
            this.ExecuteRequest(rsbBlock);
            base.g("ListTablesException");
        }

        private void ExecuteRequest(BuM rsbBlock)
        {
            // Target derived by BPk.k from base.f. Both branches below send to it.
            string value = BPk.k(base.f);
            string actionName = "Execute";
            // base.R picks the request builder. When it is false, the header comes from w with
            // action "Execute" and the InputNames.Q input, is joined to RequestBody and sent
            // through BPd.U. When it is true, BPk.x receives the action from BPk.U and the body
            // separately.
            bool flag = !base.R;
            if (flag)
            {
                this.J(
                    BPd.U(base.I, null, value, this.w(rsbBlock.bQ(InputNames.Q), actionName, value, false) + RequestBody));
            }
            else
            {
                this.J(BPk.x(base.I, value, BPk.U(actionName, false), RequestBody));
            }
        }

        public override void p(string channel, string msgIn, string msgBlock, bool isXpathEx)
        {
            try
            {
                // ParseValue runs through d before base.p, so each value is seen here first. h
                // supplies the XPath, cjg the node name and cjf the value text.
                this.d(this.h.ToString(), base.cjg, this.cjf.ToString());
                base.p(channel, msgIn, msgBlock, isXpathEx);
            }
            catch (Exception ex)
            {
                // Every exception is swallowed. The parse message replaces cjd only when cjd is
                // still empty, so an earlier message such as "Parse XML failed." survives.
                if (BYn.kj(base.cjd))
                {
                    base.cjd = BYn.SJ("The XML could not be parsed: {0}", new string[] {
												BYn.On(ex)});
                }
            }
        }

        public override void D(string channel, string msgIn, string msgBlock, bool isXpathEx)
        {
            try
            {
                // The order here is the reverse of p: base.D runs first, and only then does g
                // record whether the node was a result pair.
                base.D(channel, msgIn, msgBlock, isXpathEx);
                this.g(this.h.ToString(), base.cjg);
            }
            catch (Exception ex)
            {
                // Same rule as in p: an existing cjd message is kept and the exception itself is
                // not rethrown.
                if (BYn.kj(base.cjd))
                {
                    base.cjd = BYn.SJ("The XML could not be parsed: {0}", new string[] {
												BYn.On(ex)});
                }
            }
        }

        /// <summary>
        /// Traps the XML returned and converting it into SQL for our recordset.
        /// </summary>
        /// <param name="xPath">XPath of the node within the XML being parsed.</param>
        /// <param name="xmlName">Name of the current node being parsed.</param>
        /// <param name="xmlValue">Value of the current node being parsed.</param>
        protected internal new void d(string xPath, string xmlName, string xmlValue)
        {
            // d is declared new, not override. Only calls made through a BxP reference, such as
            // the one in p, reach ParseValue.
            this.ParseValue(xPath, xmlName, xmlValue);
        }

        /// <summary>
        /// Traps the XML returned and converting it into SQL for our recordset.
        /// </summary>
        /// <param name="xPath">XPath of the node within the XML being parsed.</param>
        /// <param name="xmlName">Name of the current node being parsed.</param>
        /// <param name="xmlValue">Value of the current node being parsed.</param>
        private void ParseValue(string xPath, string xmlName, string xmlValue)
        {
            // Convert XPath to lower case
            string key = xPath.ToLower();
            // Entity state machine. A key node whose text is "EntityMetadata" opens an entity, and
            // the next value at ResultPath itself closes it. Keys with any other text leave ckv
            // false, so their pairs are ignored.
            if (key.Equals(KeyPath) && xmlValue.Equals("EntityMetadata")) this.ckv = true;
            else if (key.Equals(ResultPath)) this.ckv = false;
            else if (this.ckv)
            {
                // Name capture. For example, schemaname "Account" and logicalname "account" end up
                // in the two fields, whichever of the two arrives first.
                if (key.Equals(SchemaNamePath)) this.schemaName = xmlValue;
                else if (key.Equals(LogicalNamePath)) this.logicalName = xmlValue;

                else if (key.Equals(DisplayLabelPath))
                {
                    // The display label is set on the current row as InputNames.L, ahead of the
                    // entity name that EntityMetadataPath adds later.
                    this.block.mu(InputNames.L, xmlValue);
                }
                else if (key.Equals(EntityMetadataPath))
                {
                    // A callback at the entity node writes the row. An excluded logical name skips
                    // both the row and the reset, so its names stay until the next entity's name
                    // paths overwrite them.
                    if (this.IsIncluded(this.logicalName))
                    {
                        // The names are compared case-insensitively. "Account" and "account" give
                        // the schema name "Account", while "Contact2" and "contact" differ, so
                        // "contact" is written.
                        if (this.schemaName.ToLower().Equals(this.logicalName.ToLower())) this.block.mu(InputNames.c, this.schemaName);
                        else this.block.mu(InputNames.c, this.logicalName);

                        // block.YG follows the column assignments. Each included entity gives
                        // exactly one YG call.
                        this.block.YG();
                        // The names are cleared after output so that one entity's values do not
                        // leak into a following entity that lacks one of the paths.
                        this.schemaName = "";
                        this.logicalName = "";
                    }
                }
            }
            // When the parse reaches InputNames.WQ and no result pair was ever opened (cku is still
            // false), the response is marked as failed instead of returning an empty table list.
            if (key.Equals(InputNames.WQ) && !this.cku) base.cjd = "Parse XML failed.";
        }

        /// <summary>
        /// Traps the XML returned and setting up the parsing for our recordset.
        /// </summary>
        /// <param name="xPath">XPath of the node within the XML being parsed.</param>
        /// <param name="xmlName">Name of the current node being parsed.</param>
        protected internal new void g(string xPath, string xmlName)
        {
            // cku records that at least one result key/value pair began, and the check against
            // InputNames.WQ in ParseValue depends on it.
            if (xPath.ToLower().Equals(ResultPath)) this.cku = true;
        }

        /// <summary>
        /// Returns false at the first entry in either list that BEM.e matches to tableName, and
        /// true otherwise. An empty list rejects nothing.
        /// </summary>
        private bool IsIncluded(string tableName)
        {
            // Exclude MS CRM system tables
            foreach (string tableItem in excludedTables)
            {
                if (BEM.e(tableName, tableItem)) return false;
            }

            // Exclude MS CRM internal tables
            foreach (string tablePrefixItem in excludedTablePrefixes)
            {
                if (BEM.e(tableName, tablePrefixItem)) return false;
            }

            return true;
        }

        public BxP()
            : base()
        {
        }

        static BxP()
        {
            // Requests RetrieveAllEntities with EntityFilters set to Entity and
            // RetrieveAsIfPublished set to true. The text starts at soap:Body but closes
            // soap:Envelope, so the opening envelope and header must come before it, as in
            // ExecuteRequest.
            RequestBody = "\n  <soap:Body>" +
                "\n    <Execute" +
                "\n    xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\"" +
                "\n    xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">" +
                "\n      <request i:type=\"a:RetrieveAllEntitiesRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">" +
                "\n        <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">" +
                "\n          <a:KeyValuePairOfstringanyType>" +
                "\n            <b:key>EntityFilters</b:key>" +
                "\n            <b:value i:type=\"c:EntityFilters\" xmlns:c=\"http://schemas.microsoft.com/xrm/2011/Metadata\">Entity</b:value>" +
                "\n          </a:KeyValuePairOfstringanyType>" +
                "\n          <a:KeyValuePairOfstringanyType>" +
                "\n            <b:key>RetrieveAsIfPublished</b:key>" +
                "\n            <b:value i:type=\"c:boolean\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">true</b:value>" +
                "\n          </a:KeyValuePairOfstringanyType>" +
                "\n        </a:Parameters>" +
                "\n        <a:RequestId i:nil=\"true\"/>" +
                "\n        <a:RequestName>RetrieveAllEntities</a:RequestName>" +
                "\n      </request>" +
                "\n    </Execute>" +
                "\n  </soap:Body>" +
                "\n</soap:Envelope>";
            // The paths are stored in lowercase without namespace prefixes, because ParseValue
            // lowercases the incoming XPath before each Equals comparison.
            ResultPath = "/envelope/body/executeresponse/executeresult/results/keyvaluepairofstringanytype";
            KeyPath = ResultPath + "/key";
            EntityMetadataPath = ResultPath + "/value/entitymetadata";
            SchemaNamePath = EntityMetadataPath + "/schemaname";
            LogicalNamePath = EntityMetadataPath + "/logicalname";
            // Paths for the older crmmetadata response shape. BxP reads only DisplayLabelPath from
            // this group.
            LegacyMetadataPath = "/envelope/body/executeresponse/response/crmmetadata/crmmetadata";
            LegacySchemaNamePath = LegacyMetadataPath + "/schemaname";
            LegacyLogicalNamePath = LegacyMetadataPath + "/logicalname";
            DisplayLabelPath = LegacyMetadataPath + "/displayname/loclabels/loclabel/label";
            string[] tableArray = {
                                      // internal tables
                                      "authorizationserver",
                                      "businessprocessflowinstance",
                                      "calendarrule",
                                      "complexcontrol",
                                      "imagedescriptor",
                                      "integrationstatus",
                                      "multientitysearch",
                                      "multientitysearchentities",
                                      "partnerapplication",
                                      "postregarding",
                                      "postrole",
                                      "sqlencryptionaudit",
                                      "systemapplicationmetadata",
                                      "traceassociation",
                                      "traceregarding",
                                      "userapplicationmetadata"
                                  };
            // The array built above is installed as the exact-name exclusion list.
            excludedTables = tableArray;

            string[] tablePrefixArray = {
                                            // internal table prefixes
                                            "lookupmapping",
                                            "organizationui",
                                            "principalattributeaccessmap",
                                            "principalentitymap",
                                            "principalobjectaccessreadsnapshot",
                                            "recordcountsnapshot",
                                            "rollupjob",
                                            "subscription",
                                            "subscriptionclients",
                                            "subscriptionmanuallytrackedobject",
                                            "subscriptionsyncinfo",
                                            "subscriptiontrackingdeletedobject",
                                            "teamtemplate",
                                            "workflowwaitsubscription"
                                        };
            // The prefix array is installed. IsIncluded compares its entries with BEM.e, just like
            // the exact names.
            excludedTablePrefixes = tablePrefixArray;
        }
    }

    /// <summary>
    /// Returns a list of all entities for discovery.
    /// </summary>
    internal  class Bxx : BPl, wT
    {
        /// <summary>
        /// Request body whose elements use the web: prefix. That prefix must already be declared in
        /// the envelope text that v returns in ExecuteRequest.
        /// </summary>
        private static string RequestBody;

        private static string ResultPath;

        private static string KeyPath;

        private static string EntityMetadataPath;

        private static string SchemaNamePath;

        private static string LogicalNamePath;

        /// <summary>
        /// Entity node of the older response shape. A callback here writes the collected entity as
        /// a row.
        /// </summary>
        private static string MetadataPath;

        private static string MetadataSchemaNamePath;

        private static string MetadataLogicalNamePath;

        /// <summary>
        /// Label path under MetadataPath. Its value goes to the InputNames.L column with no gating.
        /// </summary>
        private static string DisplayLabelPath;

        /// <summary>
        /// Stored by Qh before the request so that ParseValue can add rows to the caller's block.
        /// </summary>
        private BuM block;

        private static string[] excludedTables;

        private static string[] excludedTablePrefixes;

        private string schemaName = "";

        private string logicalName = "";

        /// <summary>
        /// Becomes true in c when a node at ResultPath is reported.
        /// </summary>
        internal bool clb = false;

        internal bool clc = false;

        /// <summary>
        /// This method returns the information about this procedure.
        /// </summary>
        public string NV()
        {
            BEA blde = new BEA();
            blde.tD("<rsb:info                    desc='Returns the names of all entities in MSCRM.'>");
            blde.tD(BPd.ciy);
            blde.tD(
                "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
            );
            blde.tD(
                "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
                "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
                "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
                "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
                "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
                "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
                "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
                "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
            );
            blde.tD(
                "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
                "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
                "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
                "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
                "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
            );
            blde.tD(
                "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>"
            );
            blde.tD("");
            blde.tD(
                "<output name=entityset        desc='The entity set that contains the entity.' />"
            );
            blde.tD("</rsb:info>");
            string s = blde.ToString();
            return s;
        }

        /// <summary>
        /// This is the entry point for the procedure.  This is the only method called from outside this class.
        /// </summary>
        /// <param name="rsbBlock">An RSBBlock containing all of the inputs and outputs for this procedure.</param>
        public void Qh(BuM rsbBlock)
        {
            // The block is saved first because the parse callbacks write through this.block.
            this.block = rsbBlock;
            this.x(rsbBlock);
            this.ExecuteRequest(rsbBlock);
            base.g("ListTablesException");
        }

        private void ExecuteRequest(BuM rsbBlock)
        {
            // base.q combines f with the name "ListEntities" into the target passed to BPd.U. The
            // body is the v text for the InputNames.Q input followed by RequestBody.
            string b = base.q(f, "ListEntities");
            base.J(BPd.U(base.I, null, b, v(rsbBlock.bQ(InputNames.Q)) + RequestBody));
        }

        public override void p(string channel, string msgIn, string msgBlock, bool isXpathEx)
        {
            try
            {
                // i runs before base.p, the same ordering BxP uses, so ParseValue sees each value
                // first.
                this.i(this.h.ToString(), base.cjg, this.cjf.ToString());
                base.p(channel, msgIn, msgBlock, isXpathEx);
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed. The parse message is stored only when cjd is still
                // empty.
                if (BYn.kj(base.cjd))
                {
                    base.cjd = BYn.SJ("The XML could not be parsed: {0}", new string[] {
												BYn.On(ex)});
                }
            }
        }

        public override void D(string channel, string msgIn, string msgBlock, bool isXpathEx)
        {
            try
            {
                base.D(channel, msgIn, msgBlock, isXpathEx);
                // base.D runs first, then c records whether the node was a result pair.
                this.c(this.h.ToString(), base.cjg);
            }
            catch (Exception ex)
            {
                if (BYn.kj(base.cjd))
                {
                    base.cjd = BYn.SJ("The XML could not be parsed: {0}", new string[] {
												BYn.On(ex)});
                }
            }
        }

        /// <summary>
        /// Traps the XML returned and converting it into SQL for our recordset.
        /// </summary>
        /// <param name="xPath">XPath of the node within the XML being parsed.</param>
        /// <param name="xmlName">Name of the current node being parsed.</param>
        /// <param name="xmlValue">Value of the current node being parsed.</param>
        internal protected void i(string xPath, string xmlName, string xmlValue)
        {
            // Unlike BxP.d, this is an ordinary member with its own name, so nothing hides a base
            // member here.
            this.ParseValue(xPath, xmlName, xmlValue);
        }

        /// <summary>
        /// Traps the XML returned and converting it into SQL for our recordset.
        /// </summary>
        /// <param name="xPath">XPath of the node within the XML being parsed.</param>
        /// <param name="xmlName">Name of the current node being parsed.</param>
        /// <param name="xmlValue">Value of the current node being parsed.</param>
        private void ParseValue(string xPath, string xmlName, string xmlValue)
        {
            // Convert XPath to lower case
            string key = xPath.ToLower();
            // Unlike BxP there is no gate flag. Any callback at these paths, wherever it occurs,
            // updates the names or the label.
            if (key.Equals(MetadataSchemaNamePath))
                this.schemaName = xmlValue;
            else if (key.Equals(MetadataLogicalNamePath))
                this.logicalName = xmlValue;
            else if (key.Equals(DisplayLabelPath))
                this.block.mu(InputNames.L, xmlValue);

            else if (key.Equals(MetadataPath))
            {
                // A callback at the crmmetadata node writes the row. Excluded names are neither
                // written nor reset.
                if (this.IsIncluded(this.logicalName))
                {
                    // Same rule as BxP: equal names ignoring case write the schema name, otherwise
                    // the logical name is written.
                    if (this.schemaName.ToLower().Equals(this.logicalName.ToLower()))
                        this.block.mu(InputNames.c, this.schemaName);
                    else
                        this.block.mu(InputNames.c, this.logicalName);
                    // block.YG ends the row, then both names are cleared for the next crmmetadata
                    // element.
                    this.block.YG();
                    this.schemaName = "";
                    this.logicalName = "";
                }
            }
        }

        /// <summary>
        /// Traps the XML returned and setting up the parsing for our recordset.
        /// </summary>
        /// <param name="xPath">XPath of the node within the XML being parsed.</param>
        /// <param name="xmlName">Name of the current node being parsed.</param>
        internal protected void c(string xPath, string xmlName)
        {
            if (xPath.ToLower().Equals(ResultPath)) this.clb = true;
        }

        /// <summary>
        /// Checks only excludedTables: any BEM.e match returns false, and everything else is
        /// included.
        /// </summary>
        private bool IsIncluded(string tableName)
        {
            // Exclude CRM system tables
            foreach (string tableItem in Bxx.excludedTables)
            {
                if (BEM.e(tableName, tableItem)) return false;
            }

            return true;
        }

        public Bxx()
            : base()
        {
        }

        static Bxx()
        {
            // Older-style RetrieveAllEntities request that asks for EntitiesOnly and the
            // as-if-published view.
            RequestBody = "\n   <soap:Body>" +
                "\n      <web:Execute>" +
                "\n         <web:Request xsi:type=\"web:RetrieveAllEntitiesRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" +
                "\n            <web:MetadataItems>EntitiesOnly</web:MetadataItems>" +
                "\n            <web:RetrieveAsIfPublished>true</web:RetrieveAsIfPublished>" +
                "\n         </web:Request>" +
                "\n      </web:Execute>" +
                "\n   </soap:Body>" +
                "\n</soap:Envelope>";
            ResultPath = "/envelope/body/executeresponse/executeresult/results/keyvaluepairofstringanytype";
            KeyPath = ResultPath + "/key";
            EntityMetadataPath = ResultPath + "/value/entitymetadata";
            SchemaNamePath = EntityMetadataPath + "/schemaname";
            LogicalNamePath = EntityMetadataPath + "/logicalname";
            // Root of the older response shape. Every path that ParseValue reads in this class is
            // built from it.
            MetadataPath = "/envelope/body/executeresponse/response/crmmetadata/crmmetadata";
            MetadataSchemaNamePath = MetadataPath + "/schemaname";
            MetadataLogicalNamePath = MetadataPath + "/logicalname";
            DisplayLabelPath = MetadataPath + "/displayname/loclabels/loclabel/label";
            string[] tableArray = {
                                      // internal tables
                                      "authorizationserver",
                                      "businessprocessflowinstance",
                                      "calendarrule",
                                      "complexcontrol",
                                      "imagedescriptor",
                                      "integrationstatus",
                                      "multientitysearch",
                                      "multientitysearchentities",
                                      "partnerapplication",
                                      "postregarding",
                                      "postrole",
                                      "sqlencryptionaudit",
                                      "systemapplicationmetadata",
                                      "traceassociation",
                                      "traceregarding",
                                      "userapplicationmetadata"
                                  };
            // The exact-name list is installed for IsIncluded.
            Bxx.excludedTables = tableArray;

            string[] tablePrefixArray =
                {
                    // internal table prefixes
                    "lookupmapping",
                    "organizationui",
                    "principalattributeaccessmap",
                    "principalentitymap",
                    "principalobjectaccessreadsnapshot",
                    "recordcountsnapshot",
                    "subscription",
                    "subscriptionclients",
                    "subscriptionmanuallytrackedobject",
                    "subscriptionsyncinfo",
                    "subscriptiontrackingdeletedobject",
                    "teamtemplate",
                    "workflowwaitsubscription"
                };
            // The prefix array is installed on the class.
            Bxx.excludedTablePrefixes = tablePrefixArray;
        }
    }

    /// <summary>
    /// This class contains the common code that must be shared among all the procedures.  There is still code
    /// necessary to implement the procedure in each derived class.
    /// </summary>
    internal abstract class Bxn : BPd
    {
        /// <summary>
        /// Security token. n fills it from the EncryptedData node, BxS.RetrieveTicket from BPn.V,
        /// and BxS.Qh writes it to InputNames.Wm.
        /// </summary>
        protected internal string a;

        protected internal string Q = "";

        /// <summary>
        /// Value from the InputNames.r setting, or derived in BxS.Login. It is passed to BPn.B and
        /// used as the target address for the discovery post.
        /// </summary>
        protected internal string c = "";

        /// <summary>
        /// Copied from BPn.X after the discovery exchange and written to InputNames.WN.
        /// </summary>
        protected internal string H = "";

        /// <summary>
        /// Copied from BPn.b after the discovery exchange and written to InputNames.WA.
        /// </summary>
        protected internal string G = "";

        /// <summary>
        /// Written to InputNames.WB by BxS.Qh. It starts as "".
        /// </summary>
        protected internal string cld = "";

        /// <summary>
        /// Holds the second element of BPd.o() and is written to InputNames.Wr.
        /// </summary>
        protected internal string l = "";

        /// <summary>
        /// This method returns the information about this procedure.
        /// </summary>
        public string NV()
        {
            // Same assembly pattern as the entity listers, but it begins with the BPd.cix block
            // and declares the sign-in outputs.
            BEA blde = new BEA();
            blde.tD("<rsb:info                     desc='Adds a given entity.'>");
            blde.tD(BPd.cix);
            blde.tD(
                "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
            );
            blde.tD(
                "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
                "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
                "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
                "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
                "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
                "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
                "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
                "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
            );
            blde.tD(
                "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
                "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
                "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
                "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
                "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
            );
            blde.tD("");
            blde.tD("<output name='success'                         desc='Whether or not the entity was deleted.' />");
            blde.tD("<output name='securitydata'                    desc='securitydata' />");
            blde.tD("<output name='crmticket'                       desc='crmticket' />");
            blde.tD("<output name='crmurl'                          desc='crmurl' />");
            blde.tD("<output name='organizationname'                desc='organizationname' />");
            blde.tD("<output name='organizationid'                  desc='organizationid' />");
            blde.tD("<output name='pricingdecimalprecision'         desc='pricingdecimalprecision' />");
            blde.tD("</rsb:info>");
            string s = blde.ToString();
            return s;
        }

        /// <summary>
        /// Forwards unchanged to L: i is the block, r the user name and s the password.
        /// </summary>
        protected internal static void d(BuM i, string r, string s)
        {
            Bxn.L(i, r, s);
        }

        /// <summary>
        /// Saves the device user name and password to the file named by InputNames.Wx. With no file set,
        /// nothing is written. If BYn.L reports the file, the save is refused rather than
        /// overwriting it.
        /// </summary>
        protected internal static void L(BuM i, string r, string s)
        {
            // Path of the credentials file. An empty path turns the whole save into a no-op.
            string t = i.bQ(InputNames.Wx);
            string w = "";
            if (BYn.kj(t))
            {
                // Do nothing - We are not storing credentials cache file
            }
            else if (BYn.L(t))
            {
                // This check is outside the try block, so its exception reaches the caller
                // unchanged instead of being rewrapped.
                throw Bni.i("CoreException", "The device credentials could not be saved. The file already exists.", new object[0]);
            }
            else
            {
                // The InputNames.WW value is read only once a file will actually be written.
                w = i.bQ(InputNames.WW);
                try
                {
                    // With no InputNames.WW value, the password is written as given; otherwise it is
                    // first passed through wH.i together with that value.
                    if (BYn.kj(w))
                    {
                        // SecurityElement.Escape replaces &, <, >, quotes and apostrophes with XML
                        // entities. A user name such as a&b is stored as a&amp;b, which keeps the
                        // attribute well formed.
                        BYn.d(i, string.Format(CredentialsTemplate, System.Security.SecurityElement.Escape(r), System.Security.SecurityElement.Escape(s)), t);
                    }
                    else
                    {
                        // Escaping is applied to the output of wH.i, so the file holds the
                        // transformed password in escaped form.
                        BYn.d(i, string.Format(CredentialsTemplate, System.Security.SecurityElement.Escape(r), System.Security.SecurityElement.Escape(wH.i(w, BYn.Oj(s)))), t);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure from the transform or the write, such as an I/O error, becomes a
                    // CoreException carrying the original message from BYn.On.
                    throw Bni.i("CoreException", "The device name and password could not be saved: {0}", new object[] { BYn.On(ex) });
                }
            }
        }

        /// <summary>
        /// Builds a random string of length characters drawn from str. When str contains a space,
        /// the first and last positions never get the last space in str. str must be non-empty
        /// whenever length is above zero, because chars[0] is then read.
        /// </summary>
        protected internal static string d(string str, int length)
        {
            char[] o = new char[length];
            char[] chars = str.ToCharArray();
            int locate = -1;
            // The loop runs to the end without breaking, so locate ends as the index of the last
            // space, or -1 when str has none.
            for (int i = 0; i < chars.Length; i++)
            {
                if (' ' == chars[i])
                {
                    locate = i;
                }
            }

            // A cryptographic generator supplies the index bytes, so picks come from
            // RandomNumberGenerator rather than System.Random.
            System.Security.Cryptography.RandomNumberGenerator ran = System.Security.Cryptography.RandomNumberGenerator.Create();
            for (int i = 0; i < length; i++)
            {
                int size = chars.Length;

                // At the edge positions one slot is removed from the range, and the shift below
                // then skips the space.
                if (locate != -1 && (i == 0 || length == i + 1))
                {
                    size--;
                }
                int nextInt = Bxn.NextIndex(ran, size);
                // Any index at or past the space moves up by one. For "ab c" (space at 2) an edge
                // pick of 0, 1 or 2 reads a, b or c.
                if (size != chars.Length && nextInt >= locate)
                {
                    nextInt++;
                }
                o[i] = chars[nextInt];
            }
            string x = new string(o);
            return x;
        }

        /// <summary>
        /// Reduces four random bytes, read as an unsigned 32-bit value, modulo size. A value of 10
        /// with size 3 gives 1. A size of zero or less always returns 0.
        /// </summary>
        private static int NextIndex(System.Security.Cryptography.RandomNumberGenerator rng, int size)
        {
            if (size <= 0)
            {
                return 0;
            }
            byte[] buffer = new byte[4];
            rng.GetBytes(buffer);
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)size);
        }

        /// <summary>
        /// Turns the version connection property into one of the InputNames version constants. An empty
        /// value gives InputNames.WK. The input is lower-cased and has its spaces removed before it is
        /// compared.
        /// </summary>
        public static string q(BTA blde)
        {
            // Reads the version property named by InputNames.G from the connection settings.
            string s = blde.tY(
                            InputNames.G
                            );
            string v = "";
            // If no connection string version was specified, use the default.
            if (BYn.kj(s))
            {
                v = InputNames.WK;
            }
            else
            {
                // Normalising first lets case and spacing variants match. For example, "CRM 2011"
                // becomes "crm2011" before the comparisons.
                s = s.ToLower().Replace(" ", "");
                if (s.Equals(InputNames.WK.ToLower()))
                {
                    // The InputNames.WK value becomes InputNames.Wd when the "CRM4.0Services" property is true;
                    // it defaults to false when missing.
                    if (BYn.Sr(
                            blde.tY(
                                "CRM4.0Services"
                                ), false
                            ))
                    {
                        v = InputNames.Wd;
                    }
                    else
                    {
                        v = InputNames.WK;
                    }
                }
                else if (s.Equals(InputNames.mm.ToLower()))
                {
                    v = InputNames.mm;
                }
                else if (s.Equals(InputNames.Wd.ToLower()))
                {
                    v = InputNames.Wd;
                }
                else if (s.Equals(InputNames.WP.ToLower()))
                {
                    v = InputNames.WP;
                }
                else if (s.Equals(InputNames.mv.ToLower()))
                {
                    v = InputNames.mv;
                }
                else if (s.Equals(InputNames.mx.ToLower()))
                {
                    v = InputNames.mx;
                }
                else if (s.Equals(InputNames.mW.ToLower()))
                {
                    v = InputNames.mW;
                }
                else if (s.Equals(InputNames.WZ.ToLower()))
                {
                    v = InputNames.WZ;
                }
                else if (s.Equals(InputNames.mA.ToLower()))
                {
                    v = InputNames.mA;
                }
                else if (s.Equals(InputNames.mN.ToLower()))
                {
                    // InputNames.mN is an alias and resolves to InputNames.mm.
                    v = InputNames.mm;
                }
                else if (s.Equals(InputNames.mB.ToLower()))
                {
                    // InputNames.mB is an alias and resolves to InputNames.mA.
                    v = InputNames.mA;
                }
                else
                {
                    // Any value not matched above, including an alias spelled another way, stops
                    // the procedure with this message.
                    throw Bni.i("CoreException", "Set the '{0}' connection string property to one of the following values: CRM 4.0, CRM 4.0 IFD, CRM 2011, CRM 2011IFD, CRM Online.", new object[] { InputNames.G });
                }
            }
            return v;
        }

        /// <summary>
        /// {0} is the user name and {1} is the password, or its transformed form. Both values are
        /// XML-escaped by the caller.
        /// </summary>
        private static string CredentialsTemplate = "<?xml version=\"1.0\"?>\n" + "<Data version=\"1\">\n" +
                                  "  <User username=\"{0}\" type=\"Logical\">\n" +
                                  "    <Pwd>{1}</Pwd>\n" +
                                  "  </User>\n" +
                                  "</Data>";

        /// <summary>
        /// Processes the security response xml.
        /// </summary>
        /// <param name="str">The security response.</param>
        protected internal void n(string str)
        {
            try
            {
                // Loads the response into Hx and selects the EncryptedData node. The token becomes
                // that node's value from dom.d.
                Hx dom = new Hx();
                dom.f(str);
                dom.e("/Envelope/Body/RequestSecurityTokenResponse/RequestedSecurityToken/EncryptedData");
                this.a = dom.d();
            }
            catch (Exception)
            {
                // Any parse failure comes here. BPd.B is first asked for a message from the
                // response text, and that message is thrown as is when it is non-empty.
                if (!BYn.kj(str))
                {
                    string s = BPd.B(str);
                    if (!s.Equals(""))
                    {
                        throw Bni.i("CoreException", s, new object[0]);
                    }
                }

                // Reached for an empty response, or when BPd.B finds no message.
                throw Bni.i("CoreException", "The security response could not be parsed", new object[0]);
            }
        }

        /// <summary>
        /// Parses the server url for the organization.
        /// </summary>
        /// <returns>The organization name.</returns>
        protected internal static string k(string serverURL, string organizationName)
        {
            // Strips a lowercase-matched http or https scheme. A URL with neither scheme leaves s
            // as "" before the split.
            string s = "";
            if (serverURL.ToLower().StartsWith("http://"))
            {
                s = serverURL.Substring(7);
            }
            else if (serverURL.ToLower().StartsWith("https://"))
            {
                s = serverURL.Substring(8);
            }

            // For a URL whose text after the scheme is srv:5555/Sales/, the split gives srv:5555
            // first and Sales second, so tempName is "Sales".
            string[] splitURL = BEM.q(s, "/");
            string tempName = "";
            if (splitURL.Length >= 2)
            {
                tempName = splitURL[1];
            }

            // With no organization supplied, the name from the URL is returned. When the URL has
            // none either, the empty organizationName falls through to the end.
            if (BYn.kj(organizationName))
            {
                if (!BYn.kj(tempName))
                {
                    return tempName;
                }
            }
            else
            {
                if (!BYn.kj(tempName))
                {
                    // A supplied name must match the URL segment under BEM.e. For example, "Sales"
                    // against segment "Sales" passes, and "HR" against "Sales" throws.
                    if (!BEM.e(organizationName, tempName))
                    {
                        throw Bni.i("CoreException", "The specified organization name does not match the organization name in the URL {0}", new object[] { serverURL });
                    }
                }
            }
            return organizationName;
        }

        /// <summary>
        /// Parses the server url for the URN information.
        /// </summary>
        /// <returns>The URN for server url supplied.</returns>
        protected internal static string e(string serverURL)
        {
            // The checks are case-insensitive substring tests and the first match wins.
            // "crm4.dynamics.com" does not contain "crm.dynamics.com", so each regional host
            // reaches its own branch.
            if (serverURL.ToLower().Contains("crm.dynamics.com"))
            {
                return "urn:crmna:dynamics.com";
            }
            else if (serverURL.ToLower().Contains("crm4.dynamics.com"))
            {
                return "urn:crmemea:dynamics.com";
            }
            else if (serverURL.ToLower().Contains("crm5.dynamics.com"))
            {
                return "urn:crmapac:dynamics.com";
            }
            else if (serverURL.ToLower().Contains("crm2.dynamics.com"))
            {
                return "urn:crmsam:dynamics.com";
            }
            else if (serverURL.ToLower().Contains("crm6.dynamics.com"))
            {
                return "urn:crmoce:dynamics.com";
            }
            else if (serverURL.ToLower().Contains("crm7.dynamics.com"))
            {
                return "urn:crmjpn:dynamics.com";
            }
            else if (serverURL.ToLower().Contains("crm9.dynamics.com"))
            {
                return "urn:crmgcc:dynamics.com";
            }
            else
            {
                // A URL matching none of the known hosts cannot be given a URN and is rejected.
                throw Bni.i("CoreException", "The URN address could not be obtained from the Dynamics CRM URL.", new object[0]);
            }
        }

        /// <summary>
        /// Generates the full url server address based on the server address and the given path.
        /// </summary>
        /// <returns>The server url address with the given path appended.</returns>
        protected internal static string U(string str, string str2)
        {
            // str is the organization segment and str2 the server URL. The result keeps only the
            // scheme and host of str2 and then appends str.
            string str3 = "";
            string http = "";
            // One trailing slash is dropped so that a URL ending in the host alone does not keep
            // an empty path.
            if (str2.EndsWith("/"))
            {
                str2 = str2.Substring(0, str2.Length - 1);
            }

            // Unlike k, the scheme test here is case-sensitive. Without a lowercase http or https
            // prefix, str3 stays "" and at most "/" plus str is returned.
            if (str2.StartsWith("http://"))
            {
                http = "http://";
            }
            else if (str2.StartsWith("https://"))
            {
                http = "https://";
            }

            if (!BYn.kj(http))
            {
                string s = str2.Substring(http.Length);
                // Everything from the first slash after the host on is dropped. For
                // srv:5555/Sales, str3 becomes the scheme plus srv:5555.
                if (s.IndexOf("/") != -1)
                {
                    str3 = http + s.Substring(0, s.IndexOf("/"));
                }
                else
                {
                    str3 = http + s;
                }
            }

            if (!BYn.kj(str))
            {
                // The organization is appended unless str3 already ends with it, ignoring case.
                // With str "Sales", the example gives the scheme, then srv:5555/Sales.
                if (!str3.ToLower().EndsWith(str.ToLower()))
                {
                    str3 = str3 + "/" + str;
                }
            }
            return str3;
        }

        protected Bxn()
        {
        }
    }

    /// <summary>
    /// This class implements the authentication process using the CRM 2011 discovery service.
    /// </summary>
    internal  class BxS : Bxn, wT
    {
        /// <summary>
        /// Runs the discovery exchange with BPn. B builds the request for the credentials, the
        /// discovery address and c, BPd.U posts it to c, q parses the reply, and three results are
        /// copied into the shared fields.
        /// </summary>
        private void RetrieveTicket(string str, string str2)
        {
            BPn nontransactionalCRM2011OnPremise = new BPn();
            // The discovery address is derived from f, which Qh has already set to the base URL
            // including the organization segment.
            string discV = nontransactionalCRM2011OnPremise.B(str, str2, this.GetDiscoveryUrl(f), base.c, false);
            string str3 = BPd.U(base.I, null, base.c, discV);
            nontransactionalCRM2011OnPremise.q(str3, false);
            // The copies have to follow q, because V, b and X are read from the same BPn instance
            // once its response has been parsed.
            this.a = nontransactionalCRM2011OnPremise.V;
            this.G = nontransactionalCRM2011OnPremise.b;
            this.H = nontransactionalCRM2011OnPremise.X;
        }

        public void Qh(BuM rsbBlock)
        {
            // Base setup from the block runs before any inputs are read.
            this.x(rsbBlock);
            // The server URL from InputNames.m is required. An empty value stops the procedure
            // before any network call.
            string str = rsbBlock.bQ(InputNames.m);
            if (BYn.kj(str))
            {
                throw Bni.i("CoreException", "The URL attribute is null or empty.", new object[0]);
            }

            // f is the scheme and host of the URL plus the organization, which k takes from
            // InputNames.h or from the URL's first path segment.
            this.f = Bxn.U(Bxn.k(rsbBlock.bQ(InputNames.m), rsbBlock.bQ(InputNames.h)), str);
            string username = rsbBlock.bQ(InputNames.A);
            string password = rsbBlock.bQ(InputNames.N);
            // Both credentials are checked after f is built and before the exchange. An empty
            // value throws CoreException.
            if (BYn.kj(username))
            {
                throw Bni.i("CoreException", "The user attribute is null or empty", new object[0]);
            }

            if (BYn.kj(password))
            {
                throw Bni.i("CoreException", "The password attribute is null or empty", new object[0]);
            }

            // Only the second element of BPd.o() is kept, and it is returned in the InputNames.Wr output.
            string[] b = BPd.o();
            this.l = b[1];
            // Login needs f from above and fills a, G and H, so the output writes below must come
            // after it.
            this.Login(base.I, username, password);
            rsbBlock.mu(InputNames.WB, this.cld);
            rsbBlock.mu(InputNames.WA, this.G);
            rsbBlock.mu(InputNames.Wr, this.l);
            rsbBlock.mu(InputNames.Wm, this.a);
            rsbBlock.mu(InputNames.WN, this.H);
            // All outputs go into a single row, closed by YG.
            rsbBlock.YG();
        }

        /// <summary>
        /// The method generates the url to the discovery web service from the url entered. Normally appends the discovery service path to the url
        /// like so -> http://localhost:5555/XRMServices/2011/Discovery.svc.
        /// However, this will change if the URL is nonstandard such as the CRM Online url. This will return the correct discovery service url.
        /// </summary>
        private string GetDiscoveryUrl(string discoveryUrl)
        {
            // Known online hosts, matched case-insensitively, map to fixed discovery addresses.
            // Any other URL gets the discovery path appended, for example the scheme, then
            // srv:5555/Sales/XRMServices/2011/Discovery.svc.
            if (discoveryUrl.ToLower().IndexOf("crm.dynamics.com") != -1)
            {
                return "https://disco.crm.dynamics.com/XRMServices/2011/Discovery.svc";
            }
            else if (discoveryUrl.ToLower().IndexOf("crm4.dynamics.com") != -1)
            {
                return "https://disco.crm4.dynamics.com/XRMServices/2011/Discovery.svc";
            }
            else if (discoveryUrl.ToLower().IndexOf("crm5.dynamics.com") != -1)
            {
                return "https://disco.crm5.dynamics.com/XRMServices/2011/Discovery.svc";
            }
            else
            {
                return discoveryUrl + "/XRMServices/2011/Discovery.svc";
            }
        }

        /// <summary>
        /// Performs the authentication.
        /// </summary>
        /// <param name="blde">The connection settings.</param>
        /// <param name="username">The user name.</param>
        /// <param name="password">The password.</param>
        private void Login(BTA blde, string username, string password)
        {
            // The InputNames.r setting, when present, takes precedence over the value derived from
            // f.
            this.c = blde.tY(
                        InputNames.r
                        );
            if (BYn.kj(this.c))
            {
                // BPk.P derives c from the settings and from BPk.k applied to f, which is why Qh
                // must set f before calling Login.
                this.c = BPk.P(blde, BPk.k(this.f));
            }
            // c has to be resolved first, because RetrieveTicket passes it to BPn.B and posts the
            // request to it.
            this.RetrieveTicket(username, password);
        }

        public BxS()
        {
        }
    }
}
