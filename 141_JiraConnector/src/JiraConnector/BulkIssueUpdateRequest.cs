/*
 * Holds two classes that work on the service's data. BulkIssueUpdateRequest prepares and sends
 * write requests. PrepareMultipartPost builds the URL and post body from the JqlSearchBuilder
 * rows, turning on a multipart post for attachments and setting a repeat XPath for role actors.
 * SendIssueRequests then either posts every payload from BuildIssueUpdates to the "issue/bulk"
 * endpoint, one o.jz call each, or builds and posts one request per result row.
 * CollectSortedRecord and AddSuccessFlag handle the returned rows. AttachmentMappingFilter reads
 * the Issues metadata once, flags each row as custom or not, and copies a custom field's name and
 * description into the row from the matching Issues column.
 */
using JiraConnector;
using System;
using System.Data;


namespace JiraConnector
{
    /// <summary>
    /// Modifies objects in the JIRA service.
    /// </summary>
    internal class BulkIssueUpdateRequest : nis
    {
        /// <summary>
        /// Indicates that the request targets role actors.
        /// </summary>
        private bool isRoleActors;

        /// <summary>
        /// Called before the request is sent to the service.
        /// The method switches attachments to a multipart post and builds the request URI and body.
        /// </summary>
        public override void PrepareMultipartPost()
        {
            // For attachments the request becomes a multipart post. The Name, FilePath and
            // ContentEncoded input columns are copied into dhg before the filename entry is
            // written.
            if (ConnectionStringParser.tQ(v, "Attachments"))
            {
                dhg.Iz("usemultipart", "true");
                this.k = "post";
                this.CollectAttachmentInputs();
                dhg.Iz("filename", GetColumnName());
            }
            // The cast assumes that e is a JqlSearchBuilder; any other builder throws
            // InvalidCastException here.
            JqlSearchBuilder search = (JqlSearchBuilder)((JiraRequestBase)this).e;
            // ResolveProjectKey fills this store only for Issues; for other entities
            // BuildJsonPayload gets it empty.
            UserInputStore inputs = new UserInputStore();
            if (ConnectionStringParser.tQ(v, "Issues"))
            {
                this.ResolveProjectKey(search.GetContext().yI(), null, inputs);
            }
            ((JiraRequestBase)this).e.t();
            ((JiraRequestBase)this).Q = ((JiraRequestBase)this).X + ((JiraRequestBase)this).e.p();
            // The body is built only after e.t() and the URL, from the same rows the builder
            // holds.
            dhg.Iz("postdata", this.BuildJsonPayload(search.Rows, v, false, false, ((JiraRequestBase)this).o, inputs));
            // For the two role-actor entity names, dhh is derived from the builder's ResultPath.
            // The flag is set so that CollectSortedRecord switches to its role-actor handling.
            if (ConnectionStringParser.Un(new string[] { "RoleActors", "ProjectRoleActors" }, v, true))
            {
                dhh = ResolveRepeatXPath(false, false, ((JqlSearchBuilder)((JiraRequestBase)this).e).ResultPath);
                this.isRoleActors = true;
            }
            o = true;
        }
        /// <summary>
        /// Sends the requests for the rows of the result.
        /// </summary>
        /// <param name="result">The rows to send.</param>
        public override void SendIssueRequests(TempTableResult result)
        {
            // Issues go through one bulk endpoint. Every other entity is posted row by row in the
            // else branch.
            if (ConnectionStringParser.tQ(v, "Issues"))
            {
                // Cloud instances get a URL that Ur builds from the base URL and the
                // "rest/api/2"/"rest/api/3" pair; other instances append to X unchanged. For
                // example, a base of ".../rest/api/2/" gives ".../rest/api/2/issue/bulk".
                if (ConnectionStringParser.tn(dhg.gk("IsCloudInstance"), false))
                {
                    ((JiraRequestBase)this).Q = ConnectionStringParser.Ur(((JiraRequestBase)this).X, "rest/api/2", "rest/api/3") + "issue/bulk";
                }
                else
                {
                    ((JiraRequestBase)this).Q = ((JiraRequestBase)this).X + "issue/bulk";
                }
                // These entries are the same for every payload, so they are set once before the
                // loop.
                dhg.Iz("requesttype", "post");
                dhg.Iz("repeatelementxpath", "/json/issues");
                dhg.Iz("url", ((JiraRequestBase)this).Q);
                // Each payload overwrites "postdata" before its own o.jz call, so there is one
                // call per payload and none if BuildIssueUpdates yields nothing.
                SequenceEnumerator<string> payloads = this.BuildIssueUpdates(result).S();
                try
                {
                    while (payloads.MoveNext())
                    {
                        dhg.Iz("postdata", payloads.Current);
                        ((JiraRequestBase)this).o.jz(a, dhg, this);
                    }
                }
                finally
                {
                    // Disposal sits in finally so the enumerator is released even when a call in
                    // the loop throws.
                    if (payloads != null)
                    {
                        ((IDisposable)payloads).Dispose();
                    }
                }
            }
            else
            {
                qsm parser;
                // The parser's bph and bpi arrays are read in parallel by index below, so they are
                // assumed to have matching lengths.
                parser = new qsm(result, ((JiraRequestBase)this).l.bt().H().yI(), ((JiraRequestBase)this).l.bt().yI(), ((JiraRequestBase)this).l.bt().yb(), ((JiraRequestBase)this).I);
                dhg.Iz("requesttype", "post");
                // One request is built and sent per pass, for as long as result.bF() returns true.
                while (result.bF())
                {
                    // A new list is created on each pass so that values from one row never carry
                    // over into the next.
                    ColumnList<ColumnDescriptor> columns = new ColumnList<ColumnDescriptor>();
                    for (int i = 0; i < parser.bph.Length; i++)
                    {
                        if (result.bF(result.bv(parser.bph[i])))
                        {
                            // The column name comes from bpi and the value from the result column
                            // that bph names at the same index.
                            string columnName = parser.bpi[i].GetDataTypeName();
                            string value = result.bN(result.bv(parser.bph[i]));
                            columns.Add(new CustomField(columnName, new IIssueSource(new Lqf(TokenKind.String, value))));
                            if (ConnectionStringParser.tQ(v, "Attachments"))
                            {
                                // These are the same three names that CollectAttachmentInputs
                                // copies for the multipart case.
                                if (ConnectionStringParser.tQ(columnName, "Name") || ConnectionStringParser.tQ(columnName, "FilePath") || ConnectionStringParser.tQ(columnName, "ContentEncoded"))
                                {
                                    dhg.Iz(columnName, value);
                                }
                            }
                        }
                    }
                    // Each attachment row gets its own multipart settings: c is given "post" and
                    // the URL Q, then stored under "OpSettings".
                    if (ConnectionStringParser.tQ(v, "Attachments"))
                    {
                        dhg.Iz("filename", GetColumnName());
                        dhg.Iz("usemultipart", "true");
                        this.c.W("post");
                        this.c.pe(((JiraRequestBase)this).Q);
                        ((JiraRequestBase)this).o.IP("OpSettings", this.c);
                    }
                    ((JqlSearchBuilder)((JiraRequestBase)this).e).SetResultSource(columns);
                    ((JiraRequestBase)this).e.t();
                    // dhh is set only by PrepareMultipartPost for role actors; otherwise it keeps
                    // whatever value it already had.
                    dhg.Iz("repeatelementxpath", this.dhh);
                    // The URL is rebuilt for each row because SetResultSource and e.t() run first
                    // with that row's columns.
                    dhg.Iz("url", ((JiraRequestBase)this).X + ((JiraRequestBase)this).e.p());
                    dhg.Iz("postdata", this.BuildRequestBody(((JqlSearchBuilder)((JiraRequestBase)this).e).Rows, v, false, ((JiraRequestBase)this).o));
                    ((JiraRequestBase)this).o.jz(a, dhg, this);
                }
            }
            // a is cleared only after every request has been issued.
            this.a = null;
        }

        /// <summary>
        /// In role-actor mode, Add runs only while dhi.IN() is not positive, which normally means
        /// the first row. After that, a row whose numeric "id" is larger than the first entry's is
        /// passed to dhi.jx at index 0, and any other row is dropped. long.Parse throws on an empty
        /// or non-numeric id.
        /// </summary>
        public override void CollectSortedRecord(ResultRow row)
        {
            if (this.isRoleActors && this.dhi.IN() > 0)
            {
                ResultRow first = this.dhi.Ik(0);
                long firstId = long.Parse(first.gk("id"));
                long rowId = long.Parse(row.gk("id"));
                if (rowId > firstId)
                {
                    this.dhi.jx(0, row);
                    return;
                }
            }
            else
            {
                this.dhi.Add(row);
            }
        }

        /// <summary>
        /// Marks every row it receives as successful before adding it to h.
        /// </summary>
        public override void AddSuccessFlag(ResultRow row)
        {
            row.Iz("Success", "true");
            h.Add(row);
        }

        private void CollectAttachmentInputs()
        {
            // Walks the input columns and copies only the three file-related ones into dhg, each
            // with the value that n("") returns.
            IRecordEnumerator<ColumnDescriptor> enumerator = (((JiraRequestBase)this).l.m().yI()).m();
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnDescriptor column = enumerator.Current;
                    string columnName = column.R();
                    if (ConnectionStringParser.tQ(columnName, "Name") || ConnectionStringParser.tQ(columnName, "FilePath") || ConnectionStringParser.tQ(columnName, "ContentEncoded"))
                    {
                        dhg.Iz(columnName, column.yF().yd().n(""));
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
        }
    }

    /// <summary>
    /// Fills in the names and descriptions of custom issue fields.
    /// </summary>
    internal class AttachmentMappingFilter : nrZ
    {
        /// <summary>
        /// Indicates that the current row describes a custom field.
        /// </summary>
        private bool isCustom;

        public override void LoadFields(OperationRequest context)
        {
            // The Issues metadata is loaded once here and read by CopyCustomFieldNames for every
            // row.
            issueTable = StateHelper.W(context, "Issues");
        }

        /// <summary>
        /// Method is called for each data row in the IT table.
        /// </summary>
        /// <param name="row">The data row.</param>
        public override void ReadCustomFlag(ResultRow row)
        {
            // This per-row flag drives both IsNotExcluded and AppendNames.
            isCustom = ConnectionStringParser.tn(row.gk("Custom"), false);
        }
        public override bool IsNotExcluded()
        {
            // Custom rows return false here, while AppendNames acts only on custom rows.
            return !isCustom;
        }
        /// <summary>
        /// Method is called for each data row in the IT table.
        /// </summary>
        /// <param name="row">The data row.</param>
        public override void AppendNames(ResultRow row)
        {
            if (isCustom)
            {
                CopyCustomFieldNames(row);
            }
        }

        /// <summary>
        /// Modifies the data in the DataRow in the IT table.
        /// </summary>
        /// <param name="row">The data row.</param>
        private void CopyCustomFieldNames(ResultRow row)
        {
            // The row's Id is matched against each Issues column's "other:urlname", the attribute
            // that CustomFieldSchemaMapper writes with the field id. If several columns match, the
            // last one wins; if none match, the row is left unchanged.
            ColumnMetadata[] columns = issueTable.e();
            string id = row.gk("Id");
            foreach (ColumnMetadata column in columns)
            {
                if (ConnectionStringParser.tQ(id, column.GetAttribute("other:urlname")))
                {
                    row.Iz("EvdeFenName", column.GetDataTypeName());
                    row.Iz("Description", column.GetBaseTable());
                }
            }
        }

        /// <summary>
        /// Metadata of the Issues table.
        /// </summary>
        private qpa issueTable = new qpa();
    }
}
