/*
 * Uploads files as Document records into the folder given by folderid, by routes like those of the
 * attachment uploader. Several DocumentTempTable rows, a folderid above 1 or any folderpath send
 * the input through BatchUploadOperation with this object as callback. OnRowProcessed then starts
 * one AddRecordStep and gathers ids for doCommonCustomInsert. Otherwise content comes from
 * base64data plus name or from the file at fullpath. It either goes to act.su and act.IM when
 * isBatchUpload holds, or is inserted as one Document whose id is read from resultRows.
 */
using System;
using SalesforceConnector;

namespace SalesforceConnector
{
    class DocumentUploader : SalesforceCommand, IOperation, IQueryProgress
    {
      
    /// <summary>
    /// batchMode picks the OnRowProcessed branch, and doBulkOps keeps the bulk AddRecordStep to the
    /// first batch callback.
    /// </summary>
    private bool batchMode = false;
    private bool doBulkOps = false;
	    /// <summary>
	    /// Comma-terminated list of non-empty batch ids, consumed by doCommonCustomInsert after NM
	    /// returns.
	    /// </summary>
	    private String ids = "";
    public DocumentUploader() { }



    public void Process(IExecutionContext act)
	{        
        Initialize(act);
       
        // Constraint Type
        if ((connection is ConfigProvider))
            ((ConfigProvider)connection).y(act.AX("ConstraintType"), "UploadDocument");

        // document temp Table checks	  
        IOptionBag[] list = new IOptionBag[0];
        // A lookup exception is swallowed, leaving list empty so act.IY() is used.
        try
        {
            list = ((ConfigProvider)connection).Vw().E(act.AX("DocumentTempTable"));
        }
        catch (Exception ig) { }
		    
        IOptionBag atts = act.IY();
        if (list.Length == 1)
        {
            atts = list[0];
        }
        //batch upload
        if (list.Length > 1)
        {
            batchMode = true;
            IOptionBag actInput = act.Ih();
            // Each member of row i is passed to NX with its value and index i, so one NM call
            // covers every row.
            for (int i = 0; i < list.Length; i++)
            {
                string[] members = list[i].IX();
                foreach (string mem in members)
                    actInput.NX(mem, list[i].Gk(mem), i);
            }
            act.NM(new BatchUploadOperation(), actInput, this);
            doCommonCustomInsert(act, ids, "id");
            return;
        }

        // Unlike attachments, this check tests only folderid above 1 or folderpath above 0;
        // fullpath is not checked here.
        if (atts.Gw("folderid") > 1 || atts.Gw("folderpath") > 0)
        {
            batchMode = true;
            act.NM(new BatchUploadOperation(), atts, this);
            doCommonCustomInsert(act, ids, "id");
            return;
        }

        // Only single uploads reach this check, since both batch routes return before it.
        if (SafeStringUtil.Pd(atts.Gk("folderid")))
        {
            throw new SalesforceJobException("The attribute FolderId is required.");
        }

    
        String b64 = "";
        String fileName = "";
        // Inline content needs both base64data and name non-empty per Pd; otherwise fullpath is
        // required.
        if (!(SafeStringUtil.Pd(atts.Gk("base64data")) || SafeStringUtil.Pd(atts.Gk("name"))))
        {
            b64 = atts.Gk("base64data");
            fileName = atts.Gk("name");
        }
        else
        {
            if (SafeStringUtil.Pd(atts.Gk("fullpath")))
            {
                throw new SalesforceJobException("You must specify either the Base64Data and the Name or the FullPath to the file.");
            }

            ((ConfigProvider)connection).y(ConfigKeys.dwh, "UploadDocument");

            String filePath = atts.Gk("fullpath");
            FileReader f = new FileReader(filePath);
            if (!f.K())
                throw new SalesforceJobException("Could not locate the file specified in the FullPath.");

            // The default name starts one past the last backslash. For D:\in\x.txt LastIndexOf
            // gives 5, so d starts at 6; a path with only forward slashes starts at 0.
            if (SafeStringUtil.Pd(atts.Gk("name")))
                fileName = ColumnPathHelper.d(filePath, (filePath.LastIndexOf('\\') + 1), filePath.Length);
            else
                fileName = atts.Gk("name");

            b64 = SafeStringUtil.GC(FileBytes.U(act, filePath, 2));
        }

     
        String contType = AttachmentBatchOperation.GetMimeType(fileName);

        // Uses yH with default true, where the attachment uploader uses yA. When it holds, the
        // fields go to act.su and act.IM and no Document is inserted.
        if (!(SafeStringUtil.Pd(atts.Gk("isBatchUpload")) || !SafeStringUtil.yH(atts.Gk("isBatchUpload"), true)))
        {
            act.su("folderid", atts.Gk("folderid"));
            act.su("name", fileName);
            act.su("body", b64);
            act.su("contenttype", contType);
            act.IM();
        }
        else
        {           
            requestOptions.Ts("timeout", "0");
            requestOptions.Ts("objectname", "Document");
            requestOptions.Ts("new:folderid", atts.Gk("folderid"));
            requestOptions.Ts("datatype:folderid", "String");
            requestOptions.Ts("new:name", fileName);
            requestOptions.Ts("datatype:name", "String");
            requestOptions.Ts("new:body", b64);
            requestOptions.Ts("datatype:body", "String");
            requestOptions.Ts("new:contenttype", contType);
            requestOptions.Ts("datatype:contenttype", "String");
            act.NM(new AddRecordStep(), requestOptions, this);
            // GA(0) relies on OnRowProcessed having stored a row before NM returns. Clear resets
            // the list for later calls.
            IResultRow obj = (IResultRow)resultRows.GA(0);
            act.su("id",obj.L("id"));
            act.IM();
            resultRows.Clear();            
        }
		
		
	

	}
    /// <summary>
    /// Returns at once when Pd holds for ids. Otherwise it passes ids and a comma to kf and calls
    /// su under attribIdName, then IM, for each entry where Pd does not hold.
    /// </summary>
    private void doCommonCustomInsert(IExecutionContext parentAct, String ids, String attribIdName)
    {
        if (SafeStringUtil.Pd(ids))
            return;

        string[] idList = SafeStringUtil.kf(ids, ",");
        foreach (string id in idList)
        {
            if (SafeStringUtil.Pd(id))
                continue;

            parentAct.su(attribIdName, id);
            parentAct.IM();
        }
    }
    /// <summary>
    /// ag must implement IResultSource in single mode, or the cast throws InvalidCastException. In
    /// batch mode only ids for which Pd does not hold are appended.
    /// </summary>
    public void OnRowProcessed(IOptionBag ag)
    {
        if (!batchMode)
        {
            IResultRow acty3 = ((IResultSource)ag).a();
            resultRows.Add(acty3);
        }
        else
        {
            if (!doBulkOps)
            {
                doBulkOps = true;
                requestOptions.Ts("timeout", "0");
                requestOptions.Ts("objectname", "Document");
                requestOptions.Ts("XMLBatchContent", ag.Gk("XMLBatchContent"));
                context.NM(new AddRecordStep(), requestOptions, this);
            }
          
            if (!SafeStringUtil.Pd(ag.Gk("id")))
            {
                ids = ids + ag.Gk("id") + ",";
            }
        }
    }
	
    public string GetDescription() {
        return null;
    }



    
    }
}
