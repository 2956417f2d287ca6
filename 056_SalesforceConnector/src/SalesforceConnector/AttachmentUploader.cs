/*
 * Uploads files as Attachment records by one of three routes, after Initialize and the
 * ConstraintType call on the connection. Several AttachmentTempTable rows, or input that passes
 * the Gw checks, set batchMode and run AttachmentBatchOperation with this object as callback.
 * OnRowProcessed then starts one AddRecordStep from the first row's XMLBatchContent and collects
 * ids, which doCommonCustomInsert passes to su and IM after NM returns. Otherwise the content
 * comes from base64data plus filename or from the file at fullpath. It is then handed to act.su
 * (isBatchUpload), sent through DocumentLinkCreator (LightningMode), or inserted as one Attachment
 * whose id is read from resultRows.
 */
using System;
using SalesforceConnector;

namespace SalesforceConnector
{
    class AttachmentUploader : SalesforceCommand, IOperation, IQueryProgress
    {
        /// <summary>
        /// Set by both batch routes in Process before NM runs; OnRowProcessed reads it to choose
        /// between storing result rows and the bulk path.
        /// </summary>
        private bool batchMode = false;
        /// <summary>
        /// Limits the bulk insert to the first batch callback; later callbacks only add their ids.
        /// </summary>
        private bool doBulkOps = false;
    /// <summary>
    /// Grows by one id plus a comma per batch callback, e.g. "a1,b2,", and is read by
    /// doCommonCustomInsert once NM has returned.
    /// </summary>
    private String ids = "";

    public AttachmentUploader() {}



    public void Process(IExecutionContext act)
	{
         
      Initialize(act);
	  
      // Constraint Type
      if((connection is ConfigProvider))
        ((ConfigProvider)connection).y(act.AX("ConstraintType"),"UploadAttachment");
		
	//Attachment temp Table checks	  
     IOptionBag[] list = new IOptionBag[0];
    // An exception from the temp-table lookup is swallowed, leaving list empty, so the code falls
    // back to the input from act.IY().
    try {
    list = ((ConfigProvider)connection).Vw().E(act.AX("AttachmentTempTable"));
       } catch (Exception ig) { }
		    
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
        // Each member of row i goes to NX with its value and the index i, so all rows reach
        // AttachmentBatchOperation in one NM call.
        for (int i = 0; i < list.Length; i++)
        {
            string[] members = list[i].IX();
            foreach (string mem in members)
                actInput.NX(mem, list[i].Gk(mem), i);
        }
        act.NM(new AttachmentBatchOperation(), actInput, this);
        doCommonCustomInsert(act, ids, "id");
        return;
    }

    // A single input also takes the batch route when Gw gives more than 1 for objectid or
    // fullpath, or more than 0 for folderpath.
    if (atts.Gw("objectid") > 1 || atts.Gw("folderpath") > 0 || atts.Gw("fullpath") > 1)
    {
        batchMode = true;
        act.NM(new AttachmentBatchOperation(), atts, this);
        doCommonCustomInsert(act, ids, "id");
        return;
    }

    if (SafeStringUtil.Pd(atts.Gk("objectid")))
    {
        throw new SalesforceJobException("The attribute ObjectId is required.");
    }

    bool lightningMode = SafeStringUtil.yH(atts.Gk("LightningMode"), false);
    String b64 = "";
    String fileName = "";
    // Inline content wins over fullpath only when Pd holds for neither base64data nor filename,
    // and LightningMode rejects that combination.
    if (!(SafeStringUtil.Pd(atts.Gk("base64data")) || SafeStringUtil.Pd(atts.Gk("filename"))))
    {
        // Lightning now has the ability to do file uploads using its own internal data. Hence, this functionality should not be used.
        if (lightningMode)
        {
            throw new SalesforceJobException("When 'LightningMode' is set to true, you must specify the 'FullPath' instead of 'Base64Data' and the 'FileName'.'");
        }
        b64 = atts.Gk("base64data");
        fileName = atts.Gk("filename");
    }
    else
    {
        if (SafeStringUtil.Pd(atts.Gk("fullpath")))
        {
            throw new SalesforceJobException("You must specify either the Base64Data and the FileName or the FullPath to the file.");
        }

        ((ConfigProvider)connection).y(ConfigKeys.dwh, "UploadAttachment");

        String filePath = atts.Gk("fullpath");
        FileReader f = new FileReader(filePath);
        if (!f.K())
            throw new SalesforceJobException("Could not locate the file specified in the FullPath.");

        // Without a filename, the name starts one past the last backslash: for C:\docs\a.pdf
        // LastIndexOf gives 7, so d starts at 8; a path with no backslash starts at 0.
        if (SafeStringUtil.Pd(atts.Gk("filename")))
            fileName = ColumnPathHelper.d(filePath, (filePath.LastIndexOf('\\') + 1), filePath.Length);
        else
            fileName = atts.Gk("filename");

        b64 = SafeStringUtil.GC(FileBytes.U(act, filePath, 2));
    }

    String contType = AttachmentBatchOperation.GetMimeType(fileName);
    // Holds only when isBatchUpload is non-empty and yA matches it against "true"; the fields then
    // go to act.su and act.IM, and no record is created here.
    if (!(SafeStringUtil.Pd(atts.Gk("isBatchUpload")) || !SafeStringUtil.yA(atts.Gk("isBatchUpload"), "true")))
    {
        act.su("objectid", atts.Gk("objectid"));
        act.su("filename", fileName);
        act.su("body", b64);
        act.su("contenttype", contType);
        act.IM();
        return;
    }

    if (lightningMode == true)
    {
        // fileContent is the key DocumentLinkCreator.createContentVersion reads for VersionData.
        requestOptions.Ts("fileContent", b64);
        act.sC(new DocumentLinkCreator(), requestOptions);
    }
    else
    {
        requestOptions.Ts("objectname", "Attachment");
        requestOptions.Ts("new:parentid", atts.Gk("objectid"));
        requestOptions.Ts("datatype:parentid", "String");
        requestOptions.Ts("new:name", fileName);
        requestOptions.Ts("datatype:name", "String");
        requestOptions.Ts("new:body", b64);
        requestOptions.Ts("datatype:body", "String");
        requestOptions.Ts("new:contenttype", contType);
        requestOptions.Ts("datatype:contenttype", "String");
        act.NM(new AddRecordStep(), requestOptions, this);
        // GA(0) depends on OnRowProcessed having added a row before NM returns. Clear then empties
        // the list for later calls.
        IResultRow obj = (IResultRow)resultRows.GA(0);
        act.su("id",obj.L("id"));
        act.IM();
        resultRows.Clear();
    }

	}
    /// <summary>
    /// Returns at once when Pd holds for ids. Otherwise it passes ids and a comma to kf and, for
    /// each entry where Pd does not hold, calls su under attribIdName and then IM. The ids
    /// parameter shadows the field of the same name.
    /// </summary>
    private void doCommonCustomInsert(IExecutionContext parentAct, String ids, String attribIdName)
    {
        if (SafeStringUtil.Pd(ids))
            return;
               
        string[] idList = SafeStringUtil.kf(ids, ",");
        foreach(string id in idList)
        {
           if (SafeStringUtil.Pd(id))
              continue;
           
           parentAct.su(attribIdName, id);
           parentAct.IM();          
        }
    }
    /// <summary>
    /// Callback for every NM call in this class. The cast requires ag to implement IResultSource,
    /// or it throws InvalidCastException. In batch mode, every call appends its id without an
    /// emptiness check.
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
                requestOptions.Ts("objectname", "Attachment");
                requestOptions.Ts("XMLBatchContent", ag.Gk("XMLBatchContent"));
                context.NM(new AddRecordStep(), requestOptions, this);
            }           
            ids = ids + ag.Gk("id") + ",";
        }
    }
	
    public string GetDescription() {
        return null;
    }



    
    }
}
