/*
 * Uploads a Document into a folder or an Attachment onto a parent record; the kind depends on
 * whether the operation name matches UploadDocument. Pc first reads a kind-specific temp table.
 * Several rows, or an input that meets the folder/object/path checks, go through UploadBatch,
 * whose upload calls back into gJ to submit the batch once and gather ids in createdIds. Otherwise
 * a single file is taken from a content stream, Base64Data or FullPath. It is then written as a
 * row, sent through xJs for Lightning-mode attachments, or created directly, with gJ storing the
 * returned row in dib so its id can be read back.
 */
using System;

namespace rfo230H
{
  class xJc : xWV, VI, IIH
  {
    /// <summary>
    /// There are only two kinds: any operation name not matching UploadDocument counts as
    /// Attachment.
    /// </summary>
    private enum UploadKind
    {
      Document = 0,
      Attachment = 1
    }

    private bool batchMode = false;
    private bool batchSubmitted = false;
    /// <summary>
    /// Filled in batch mode as "id1,id2,", with a comma after each id, then handed to WriteIds with
    /// a comma as the separator.
    /// </summary>
    private string createdIds = "";
    /// <summary>
    /// Set in Pc before any upload, because gJ reads it when it submits the batch.
    /// </summary>
    private string objectName = "";
    
    public void Pc(AVM context)
    {
      QT(context);
      string operationName = context.yE("operationname");
      UploadKind kind = this.GetUploadKind(operationName);
      this.objectName = kind == UploadKind.Document ? "Document" : "Attachment";
      bool isBatch = false;

      if (this.dif is ft)
      {
        ((ft)this.dif).S(context.yE("ConstraintType"), operationName);
      }

      xRV[] tempRows = (xRV[])new xRV[0];

      // The temp table name depends on the kind. If reading it throws, tempRows stays empty and
      // isBatch false.
      try
      {
        tempRows = ((ft)this.dif).fK().I(context.yE(kind == UploadKind.Document ? "DocumentTempTable" : "AttachmentTempTable"));
        isBatch = tempRows.Length > 1;
      }
      catch (Exception)
      {}

      if (tempRows.Length == 1) 
      {
        this.dic = tempRows[0];
      }

      // Batch route: more than one temp row, or a single input meeting one of the
      // folderid/folderpath/objectid/fullpath checks. Anything else uses the single-file code
      // below.
      if (this.dic.wb("folderid") > 1 || this.dic.wb("folderpath") > 0 || this.dic.wb("objectid") > 1 || this.dic.wb("fullpath") > 1 || isBatch)
      {
        xRV batchInput = this.dic;

        // For several rows, each column is added to a new record under its row index. A single
        // input is passed through as it is.
        if (isBatch)
        {
          batchInput = context.ir();
          int row = 0;

          while (row < tempRows.Length)
          {
            string[] names = tempRows[row].iQ();

            foreach (string name in names)
            {
              batchInput.Av(name, tempRows[row].wK(name), row);
            }

            row++;
          }
        }

        UploadBatch(context, kind, batchInput);
      }
      else
      {
        ALW contentStream = (ALW)context.wA("stream:Content");

        // A missing FolderId (Document) or ObjectId (Attachment) is rejected only when there is no
        // content stream.
        if (contentStream == null)
        {
          if (Ec.DA((object)this.dic.wK("FolderId")) && kind == UploadKind.Document)
          {
            throw new uJ(Ec.fW("The input '{0}' is required.", new object[]{"FolderId"}));
          }
          else if (Ec.DA((object)this.dic.wK("ObjectId")) && kind == UploadKind.Attachment)
          {
            throw new uJ(Ec.fW("The input '{0}' is required.", new object[]{"ObjectId"}));
          }
        }

        // LightningMode defaults to false. When true, it rules out the Content and Base64Data
        // sources, so only FullPath is accepted.
        bool lightningMode = Ec.IA(this.dic.wK("LightningMode"), false);
        string nameInput = kind == UploadKind.Document ? "Name" : "FileName";
        string fileName, data;

        if (contentStream != null && !Ec.DA((object)this.dic.wK(nameInput))) 
        {
          if (lightningMode)
          {
            throw new uJ("When 'LightningMode' is set to true, you must specify the 'FullPath' instead of 'Content' and the '" + nameInput + "'.'");
          }
          else
          {
            data = Ec.rH(Ec.S(contentStream));
            fileName = this.dic.wK(nameInput);
          }
        }
        else if (!Ec.DA((object)this.dic.wK("base64data")) && !Ec.DA((object)this.dic.wK(nameInput)))
        {
          if (lightningMode)
          {
            throw new uJ("When 'LightningMode' is set to true, you must specify the 'FullPath' instead of 'Base64Data' and the '" + nameInput + "'.'");
          }
          else
          {
            data = this.dic.wK("base64data");
            fileName = this.dic.wK(nameInput);
          }
        }
        else
        {
          string fullPath = this.dic.wK("FullPath");
          if (Ec.DA((object)fullPath))
          {
            throw new uJ("You must specify either the Base64Data and the " + nameInput + " or the FullPath to the file.");
          }

          ((ft)this.dif).S(Zu.Q, operationName);
          xAZ file = new xAZ(fullPath);

          if (!file.O())
          {
            throw new uJ("Could not locate the file specified in the FullPath.");
          }

          if (Ec.DA((object)this.dic.wK(nameInput)))
          {
            fileName = xxQ.S(fullPath, fullPath.LastIndexOf('\\') + 1);
          }
          else
          {
            fileName = this.dic.wK(nameInput);
          }

          data = Ec.rH(IAA.R(context, fullPath, 2));
        }

        string contentType = xfJ.x(fileName);

        // With isBatchUpload set and true, the prepared values are written as an output row.
        // Lightning attachments use the objectid/filename columns, everything else uses
        // folderid/name.
        if (!Ec.DA((object)this.dic.wK("isBatchUpload")) && Ec.IA(this.dic.wK("isBatchUpload"), true))
        {
          if (lightningMode && kind == UploadKind.Attachment)
          {
            context.HU("objectid", this.dic.wK("objectid"));
            context.HU("filename", fileName);
          }
          else
          {
            context.HU("folderid", this.dic.wK("folderid"));
            context.HU("name", fileName);
          }

          context.HU("body", data);
          context.HU("contenttype", contentType);
          context.iU();
        }
        else
        {
          // Lightning attachments go through xJs, which creates a content version and links it to
          // the record, instead of creating an Attachment.
          if (lightningMode && kind == UploadKind.Attachment)
          {
            this.dic.lK("fileContent", data);
            this.dic.lK("fileName", fileName);
            context.Hy(new xJs(), this.dic);
          }
          else
          {
            // A Document gets its folder and timeout, while an Attachment takes its parent id from
            // the objectid input.
            if (kind == UploadKind.Document)
            {
              this.dic.lK("timeout", "0");
              this.dic.lK("new:folderid", this.dic.wK("folderid"));
              this.dic.lK("datatype:folderid", "String");
            }
            else
            {
              this.dic.lK("new:parentid", this.dic.wK("objectid"));
              this.dic.lK("datatype:parentid", "String");
            }

            this.dic.lK("objectname", this.objectName);
            this.dic.lK("new:name", fileName);
            this.dic.lK("datatype:name", "String");
            this.dic.lK("new:body", data);
            this.dic.lK("datatype:body", "String");
            this.dic.lK("new:contenttype", contentType);
            this.dic.lK("datatype:contenttype", "String");
            context.Ai(new xJQ(), this.dic, this);
            // batchMode is false here, so gJ has added the created row to dib. Its first row
            // supplies the new id, and the list is cleared so the next call starts empty.
            AZt created = (AZt)this.dib.k(0);
            context.HU("id", created.B("id"));
            context.iU();
            this.dib.Clear();
          }
        }
      }
    }

    /// <summary>
    /// batchMode is set before the upload call so that every gJ callback takes the batch branch.
    /// The ids are written only after the call returns.
    /// </summary>
    private void UploadBatch(AVM context, UploadKind kind, xRV batchInput)
    {
      this.batchMode = true;

      if (kind == UploadKind.Document)
      {
        context.Ai(new xfV(), batchInput, this);
      }
      else
      {
        context.Ai(new xfJ(), batchInput, this);
      }

      WriteIds(context, this.createdIds, "id");
    }

    private UploadKind GetUploadKind(string operationName)
    {
      if (Ec.IC(operationName, "UploadDocument"))
      {
        return UploadKind.Document;
      }
      else
      {
        return UploadKind.Attachment;
      }
    }

    /// <summary>
    /// Writes one row per id in the comma-separated list, under columnName. An empty list writes
    /// nothing.
    /// </summary>
    private void WriteIds(AVM context, string idList, string columnName)
    {
      if (!Ec.DA((object)idList))
      {
        string[] ids = Ec.eA(idList, ",");

        for (int index = 0; index < ids.Length; index++)
        {
          string id = ids[index];

          if (!Ec.DA((object)id))
          {
            context.HU(columnName, id);
            context.iU();
          }
        }
      }
    }

    public void gJ(xRV result)
    {
      // Single mode keeps the whole created row in dib for Pc to read the id back.
      if (this.batchMode == false)
      {
        AZt row = ((xRZ)result).B();
        this.dib.Add(row);
      } 
      else
      {
        // The first batch callback submits the XMLBatchContent for the current objectName. Every
        // callback then appends its id.
        if (this.batchSubmitted == false)
        {
          this.batchSubmitted = true;
          this.dic.lK("timeout", "0");
          this.dic.lK("objectname", this.objectName);
          this.dic.lK("XMLBatchContent", result.wK("XMLBatchContent"));
          r.Ai(new xJQ(), this.dic, this);
        }

        if (!Ec.DA((object)result.wK("id"))) 
        {
          this.createdIds = this.createdIds + result.wK("id") + ",";
        }
      }
    }

    /// <summary>
    /// Always returns null.
    /// </summary>
    public string gy()
    { 
      string value = null;

      return value;
    }
  }
}
