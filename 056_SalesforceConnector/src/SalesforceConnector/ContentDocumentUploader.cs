/*
 * Uploads files as ContentVersion records and reports each new version id with its
 * ContentDocumentId. Several ContentDocumentTempTable rows, or input that passes the Gw checks, go
 * through ContentVersionBatchOperation. There, OnRowProcessed starts one AddRecordStep and
 * collects quoted version ids. A single input is read from base64data, title and fileextension, or
 * from fullpath. Version ids are mapped to ContentDocumentId by queries: one IN query after a
 * batch, or one query per id in single mode. doCommonCustomInsert then writes out the pairs
 * gathered in documentIdMap.
 */
using System;
using SalesforceConnector;

namespace SalesforceConnector
{
    class ContentDocumentUploader : SalesforceCommand, IOperation, IQueryProgress
    {
          
    private bool batchMode = false;
    private bool doBulkOps = false;
    /// <summary>
    /// Quoted, escaped version ids joined by commas in OnRowProcessed, e.g. 'a1','b2'.
    /// doBulkInsertForActivity places the text inside its IN clause.
    /// </summary>
    internal QueryTextBuilder batchVersionIds = new QueryTextBuilder();
    /// <summary>
    /// Pairs of version id and ContentDocumentId, added through hA by doContentdocMapping or
    /// doBulkInsertForActivity and read by doCommonCustomInsert.
    /// </summary>
    internal ConnectorTypeMap<string, string> documentIdMap = new ConnectorTypeMap<string, string>();

    public ContentDocumentUploader() { }

    

    public void Process(IExecutionContext act)
	{        
        // Here the connection comes from the context, and the constraint call runs before
        // Initialize, not after it.
        ConfigProvider connection = (ConfigProvider)act.Ar("connection");      
        connection.y(act.AX("ConstraintType"), "UploadContentDocument");

        // contentDocument temp Table checks
        IOptionBag[] list = new IOptionBag[0];
        // A lookup exception is swallowed, so list stays empty and act.IY() is used.
        try
        {
            list = connection.Vw().E(act.AX("ContentDocumentTempTable"));
        }
        catch (Exception ig) { }

        String title, type, tempVar;
        IOptionBag attsInput = act.IY();
        if (list.Length == 1)
        {
            attsInput = list[0];            
        }

        //batch insert
        if (list.Length > 1)
        {
            batchMode = true;
            IOptionBag actInput = act.Ih();
            for (int i = 0; i < list.Length; i++)
            {
                var temp = list[i];
                // The dwh constraint call is made for each temp-table row whose folderpath or
                // fullpath gives Gw above 0.
                if (temp.Gw("folderpath") > 0 || temp.Gw("fullpath") > 0)
                {
                    connection.y(ConfigKeys.dwh, "UploadContentDocument");
                }
                string[] members = temp.IX();
                foreach (string mem in members)
                    actInput.NX(mem, temp.Gk(mem), i);
            }
            // Initialize precedes the batch NM call, whose callback uses requestOptions and
            // context.
            Initialize(act);
            act.NM(new ContentVersionBatchOperation(), actInput, this);
            // The order matters. The IN query needs the ids collected during NM, and
            // doCommonCustomInsert needs the map that query fills.
            doBulkInsertForActivity(act, requestOptions);
            doCommonCustomInsert(act);
            return;
        }

        // The single-input batch route opens when folderpath is above 0, or fullpath or base64data
        // is above 1; only the file-based conditions make the dwh call.
        if (attsInput.Gw("folderpath") > 0 || attsInput.Gw("fullpath") > 1 || attsInput.Gw("base64data") > 1)
        {
            if (attsInput.Gw("folderpath") > 0 || attsInput.Gw("fullpath") > 0)
            {
                connection.y(ConfigKeys.dwh, "UploadContentDocument");
            }
            batchMode = true;
            Initialize(act);
            act.NM(new ContentVersionBatchOperation(), attsInput, this);
            doBulkInsertForActivity(act, requestOptions);
            doCommonCustomInsert(act);
        }
        else
        {
            bool isBase64InputUsed = false;
            // Inline input needs base64data, title and fileextension all non-empty per Pd. If one
            // is missing, the code falls through to fullpath even if the others are set.
            if (!(SafeStringUtil.Pd(attsInput.Gk("base64data")) || SafeStringUtil.Pd(attsInput.Gk("title")) || SafeStringUtil.Pd(attsInput.Gk("fileextension"))))
            {
                tempVar = attsInput.Gk("base64data");
                title = attsInput.Gk("title");
                type = attsInput.Gk("fileextension");
                isBase64InputUsed = true;
            }
            else
            {
                if (SafeStringUtil.Pd(attsInput.Gk("fullpath")))
                {
                    throw new SalesforceJobException("You must specify either the Base64Data, Title and the FileExtension or the FullPath to the file.");
                }

                connection.y(ConfigKeys.dwh, "UploadContentDocument");
                String filePath = attsInput.Gk("fullpath");
                FileReader f = new FileReader(filePath);
                if (!f.K())
                    throw new SalesforceJobException("Could not locate the file specified in the FullPath.");

                title = f.g();
                // Both the type and the title are cut at the last dot of f.g(). For Report.PDF the
                // dot is at 6, so the type starts at 7 and is lowercased, and the default title
                // ends at 6. With no dot, the type starts at 0 and the title is kept whole.
                type = ColumnPathHelper.d(title, title.LastIndexOf('.') + 1, title.Length).ToLower();
                if (SafeStringUtil.Pd(attsInput.Gk("title")))
                    title = title.LastIndexOf(".") < 0 ? title : ColumnPathHelper.d(title, 0, title.LastIndexOf("."));
                else
                    title = attsInput.Gk("title");

                tempVar = SafeStringUtil.GC(FileBytes.U(act, filePath, 2));
            }

            Initialize(act);
            // Holds when isBatchUpload is non-empty and yH reads it as true. The fields then go to
            // act.su and act.IM with no insert, and pathonclient is title + "." + type.
            if (!(SafeStringUtil.Pd(attsInput.Gk("isBatchUpload")) || !SafeStringUtil.yH(attsInput.Gk("isBatchUpload"), true)))
            {
                act.su("title", title);
                act.su("versiondata", tempVar);
                act.su("pathonclient", title + "." + type);
                act.IM();
            }
            else
            {
                requestOptions.Ts("timeout", "0");
                requestOptions.Ts("objectname", "ContentVersion");
                requestOptions.Ts("new:title", title);
                requestOptions.Ts("datatype:title", "String");
                requestOptions.Ts("new:versiondata", tempVar);
                requestOptions.Ts("datatype:versiondata", "String");
                // Inline input gets a built title.type name, while file input passes fullpath as
                // given.
                requestOptions.Ts("new:pathonclient", isBase64InputUsed ? title + "." + type : attsInput.Gk("fullpath"));
                requestOptions.Ts("datatype:pathonclient", "String");
                requestOptions.Ts("new:description", attsInput.Gk("description"));
                requestOptions.Ts("datatype:description", "String");
                act.NM(new AddRecordStep(), requestOptions, this);
                // Here the map is filled only by OnRowProcessed calling doContentdocMapping during
                // NM. If Pd holds for the returned ContentDocumentId, no pair is added.
                doCommonCustomInsert(act);
            }

        }
    }

    /// <summary>
    /// Doubles backslashes first and only then prefixes single quotes, so the backslashes added for
    /// quotes are not doubled again: O'Br\x becomes O\'Br\\x. Null returns null.
    /// </summary>
    private static string escapeQueryValue(string value)
    {
        if (value == null)
            return null;
        return value.Replace("\\", "\\\\").Replace("'", "\\'");
    }

    /// <summary>
    /// Runs one query per version id and reads only query[0]. When called from OnRowProcessed, the
    /// query key is set on requestOptions, which still holds the insert fields.
    /// </summary>
    private void doContentdocMapping(IExecutionContext act, IOptionBag inp, string id)
    {
        string sql = SafeStringUtil.kP("SELECT ContentDocumentId FROM ContentVersion WHERE Id = '{0}'", escapeQueryValue(id));
        inp.Ts("query", sql);
        IOptionBag[] query = act.sF(new QueryOperation2(), inp);
        bool isContentdocidnull = SafeStringUtil.Pd(query[0].Gk("contentDocumentId"));
        if (!isContentdocidnull)
        {
            documentIdMap.hA(id, query[0].Gk("contentDocumentId"));
        }
    }

    /// <summary>
    /// Returns early outside batch mode, or when p() on batchVersionIds is not above 0. Otherwise
    /// the Id and contentDocumentId of each returned row go into documentIdMap.
    /// </summary>
    private void doBulkInsertForActivity(IExecutionContext act, IOptionBag parent)
    {
        if (!batchMode)
            return;

        if (batchVersionIds.p() <= 0)
            return;

        String sql = SafeStringUtil.kP("SELECT Id, ContentDocumentId FROM ContentVersion WHERE Id IN ({0})", batchVersionIds.ToString());
        parent.Ts("query", sql);
        IOptionBag[] query = act.sF(new QueryOperation2(), parent);

        for(int i=0; i<query.Length; i++)
        {
            documentIdMap.hA(query[i].Gk("Id"), query[i].Gk("contentDocumentId"));
        }        
    }

    // Writes out each content version id with its content document id
    private void doCommonCustomInsert(IExecutionContext parentAct)
    {
        parentAct.AC("*");
        string[] contentVersionIds = SafeStringUtil.MC(documentIdMap);
        foreach (string id in contentVersionIds)
        {
            parentAct.su("Id", id);
            parentAct.su("ContentDocumentId", documentIdMap.U(id));
            parentAct.IM();
        }
    }

    /// <summary>
    /// Callback for the NM calls. Single mode looks up the ContentDocumentId for each non-empty id
    /// right away. Batch mode starts one ContentVersion AddRecordStep from the first row's
    /// XMLBatchContent and defers the lookup by collecting ids.
    /// </summary>
    public void OnRowProcessed(IOptionBag ag)
    {
        if (!batchMode)
        {
            if (!SafeStringUtil.Pd(ag.Gk("id")))
            {
                doContentdocMapping(context, requestOptions, ag.Gk("id"));
            }
        }
        else
        {
            if (!doBulkOps)
            {
                doBulkOps = true;
                requestOptions.Ts("timeout", "0");
                requestOptions.Ts("objectname", "ContentVersion");
                requestOptions.Ts("XMLBatchContent", ag.Gk("XMLBatchContent"));
                context.NM(new AddRecordStep(), requestOptions, this);
            }
            if (!SafeStringUtil.Pd(ag.Gk("id")))
            {
                // A separator is added only once p() is above 0, so the first id has no leading
                // comma.
                if (batchVersionIds.p() > 0)
                    batchVersionIds.GD(",");
                batchVersionIds.GD("'" + escapeQueryValue(ag.Gk("id")) + "'");
            }
        }
    }

       public string GetDescription() {
        return null;
    }

    

    
    }
}
