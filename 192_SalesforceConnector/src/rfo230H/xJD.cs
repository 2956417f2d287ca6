/*
 * Uploads file content as ContentVersion records, then outputs each created version Id paired with
 * its ContentDocumentId. Pc takes one of three paths: several temp-table rows go out as one batch,
 * a single input that meets the else-if condition also goes the batch route, and any other input
 * is built into one record from Base64Data, a content stream or a file on disk. During a batch, gJ
 * submits the batch content on its first callback and collects quoted version ids in versionIds.
 * LookUpDocumentIds then resolves them all in one IN query, and WriteResults writes one row per
 * documentIds entry.
 */
using System;

namespace rfo230H
{
  class xJD : xWV, VI, IIH
  {
    /// <summary>
    /// Decides how gJ handles a result: false looks up the document id at once, true submits the
    /// batch and collects ids. Both batch branches set it before their upload call.
    /// </summary>
    private bool batchMode = false;
    /// <summary>
    /// Makes gJ submit the batch content only on its first callback.
    /// </summary>
    private bool batchSubmitted = false;
    /// <summary>
    /// Built by gJ: a comma between entries and each escaped id in single quotes, e.g. 'v1','v2'.
    /// Its ToString goes straight into the IN (...) list.
    /// </summary>
    internal xxg versionIds = new xxg();
    /// <summary>
    /// Version id to ContentDocumentId; WriteResults writes one output row per key.
    /// </summary>
    internal AcR<string, string> documentIds = new AcR<string, string>();

    public void Pc(AVM context)
    {
      ft connection = (ft)context.wA("connection");
      connection.S(context.yE("ConstraintType"), "UploadContentDocument");
      xRV[] tempRows = (xRV[])new xRV[0];

      // If reading the temp table throws, the error is swallowed and tempRows stays empty, so the
      // single-input paths below run.
      try 
      {
        tempRows = connection.fK().I(context.yE("ContentDocumentTempTable"));
      }
      catch (Exception) 
      {}

      string data = "";
      string title = "";
      string extension = "";
      xRV input = context.iX();

      // A one-row temp table replaces the normal input and is handled like direct input, not as a
      // batch.
      if (tempRows.Length == 1) 
      {
        input = tempRows[0];
      }

      // Two or more rows: every column of each row is added to batchInput under its row index, so
      // the whole set goes out in one upload call.
      if (tempRows.Length > 1)
      {
        this.batchMode = true;
        xRV batchInput = context.ir();
        int row = 0;

        while (row < tempRows.Length)
        {
          xRV rowInput = tempRows[row];

          if (rowInput.wb("folderpath") > 0 || rowInput.wb("fullpath") > 0) 
            connection.S(Zu.Q, "UploadContentDocument");
          {
            string[] names = rowInput.iQ();

            foreach (string name in names)
            {
              batchInput.Av(name, rowInput.wK(name), row);
            }
          }

          row++;
        }

        // The order matters: the upload call drives the gJ callbacks that fill versionIds, which
        // LookUpDocumentIds needs before WriteResults has anything to write.
        QT(context);
        context.Ai(new xfL(), batchInput, this);
        LookUpDocumentIds(context, dic);
        WriteResults(context);
      }
      else if (input.wb("folderpath") > 0 || input.wb("fullpath") > 1 || input.wb("base64data") > 1)
      {
        if (input.wb("folderpath") > 0 || input.wb("fullpath") > 0) 
          connection.S(Zu.Q, "UploadContentDocument");

        this.batchMode = true;
        QT(context);
        context.Ai(new xfL(), input, this);
        LookUpDocumentIds(context, dic);
        WriteResults(context);
      }
      else
      {
        ALW contentStream = (ALW)context.wA("stream:Content");

        // The sources are checked in order: Base64Data with Title and FileExtension, then a
        // content stream with Title and FileExtension, and only then FullPath.
        if (!Ec.DA((object)input.wK("base64data")) && !Ec.DA((object)input.wK("title")) && !Ec.DA((object)input.wK("fileextension"))) 
        {
          data = input.wK("base64data");
          title = input.wK("title");
          extension = input.wK("fileextension");
        }
        else if (contentStream != null && !Ec.DA((object)input.wK("title")) && !Ec.DA((object)input.wK("fileextension"))) 
        {
          data = Ec.rH(Ec.S(contentStream));
          title = input.wK("title");
          extension = input.wK("fileextension");
        }
        else
        {
          if (Ec.DA((object)input.wK("fullpath")))
          {
            throw new uJ("You must specify either the Base64Data, Title and the FileExtension or the FullPath to the file.");
          }
          else
          {
            connection.S(Zu.Q, "UploadContentDocument");
            string fullPath = input.wK("fullpath");
            xAZ file = new xAZ(fullPath);

            if (!file.O())
            {
              throw new uJ("Could not locate the file specified in the FullPath.");
            }

            title = file.F();
            // The start index is one past the last dot, so for report.PDF it begins at P before
            // lowercasing. With no dot, LastIndexOf gives -1 and the start is 0.
            extension = xxQ.V(title, title.LastIndexOf('.') + 1, title.Length).ToLower();

            // Without a Title input, the name is cut at its last dot, or kept whole if it has
            // none. A given Title replaces it, but the extension still comes from the file.
            if (Ec.DA((object)input.wK("title")))
            {
              title = xxQ.V(title, 0, title.LastIndexOf(".") < 0 ? title.Length : title.LastIndexOf("."));
            }
            else
            {
              title = input.wK("title");
            }

            data = Ec.rH(IAA.R(context, fullPath, 2));
          }
        }

        QT(context);

        // With isBatchUpload set and true, the prepared title, data and path are written as an
        // output row and no record is created here.
        if (!Ec.DA((object)input.wK("isBatchUpload")) && Ec.IA(input.wK("isBatchUpload"), true))
        {
          context.HU("title", title);
          context.HU("versiondata", data);
          context.HU("pathonclient", title + "." + extension);
          context.iU();
        }
        else
        {
          // Single upload: each field is sent as a new:<field> value paired with a datatype:
          // entry. batchMode stays false, so gJ looks up the document id for the returned id.
          this.dic.lK("timeout", "0");
          this.dic.lK("objectname", "ContentVersion");
          this.dic.lK("new:title", title);
          this.dic.lK("datatype:title", "String");
          this.dic.lK("new:versiondata", data);
          this.dic.lK("datatype:versiondata", "String");
          this.dic.lK("new:pathonclient", title + "." + extension);
          this.dic.lK("datatype:pathonclient", "String");
          this.dic.lK("new:description", input.wK("description"));
          this.dic.lK("datatype:description", "String");
          context.Ai(new xJQ(), this.dic, this);
          WriteResults(context);
        }

      }
    }
    /// <summary>
    /// Reuses the caller's input record by overwriting its query entry. The version id is
    /// quote-escaped before it is inserted, and only the first returned row is read.
    /// </summary>
    private void LookUpDocumentId(AVM context, xRV input, string versionId)
    {
      string query = "SELECT ContentDocumentId FROM ContentVersion WHERE Id = '{0}'";
      query = Ec.fW(query, EscapeLiteral(versionId));
      input.lK("query", query);
      xRV[] rows = context.Hi(new xVA(), input);

      if (!Ec.DA((object)rows[0].wK("contentDocumentId"))) 
      {
        this.documentIds.Pi(versionId, rows[0].wK("contentDocumentId"));
      }
    }

    /// <summary>
    /// Runs only in batch mode with at least one collected id. A single IN query resolves every
    /// version id, and each returned Id/ContentDocumentId pair is stored.
    /// </summary>
    private void LookUpDocumentIds(AVM context, xRV input)
    {
      if (this.batchMode && this.versionIds.k() > 0) 
      {
        string query = "SELECT Id, ContentDocumentId FROM ContentVersion WHERE Id IN ({0})";
        query = Ec.fW(query, this.versionIds.ToString());
        input.lK("query", query);
        xRV[] rows = context.Hi(new xVA(), input);

        for (int index = 0; index < rows.Length; index++)
        {
          this.documentIds.Pi(rows[index].wK("Id"), rows[index].wK("contentDocumentId"));
        }
      }
    }

    /// <summary>
    /// yZ("*") runs first. Then one row is written per version id key, together with the
    /// ContentDocumentId mapped to it.
    /// </summary>
    private void WriteResults(AVM context)
    {
      context.yZ("*");
      string[] versionIdList = Ec.it<string, string>(this.documentIds);

      for (int index = 0; index < versionIdList.Length; index++)
      {
        string versionId = versionIdList[index];
        context.HU("Id", versionId);
        context.HU("ContentDocumentId", this.documentIds.W(versionId));
        context.iU();
      }
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted literal, e.g. O'Neil becomes
    /// O''Neil. Null is returned unchanged.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
      return value == null ? value : value.Replace("'", "''");
    }

    public void gJ(xRV result)
    {
      // Single mode: the result id is resolved to its document id straight away, using the shared
      // dic record for the query.
      if (this.batchMode == false)
      {
        if (!Ec.DA((object)result.wK("id")))
        {
          LookUpDocumentId(r, dic, result.wK("id"));
        }
      } 
      else
      {
        // The first batch callback sends the XMLBatchContent as a ContentVersion request. Later
        // callbacks only collect ids.
        if (!this.batchSubmitted)
        {
          this.batchSubmitted = true;
          dic.lK("timeout", "0");
          dic.lK("objectname", "ContentVersion");
          dic.lK("XMLBatchContent", result.wK("XMLBatchContent"));
          r.Ai(new xJQ(), this.dic, this);
        }
        
        // The comma goes in before every id except the first, so the list never starts or ends
        // with a comma.
        if (!Ec.DA((object)result.wK("id"))) 
        {
          if (this.versionIds.k() > 0) 
          {
            this.versionIds.im(",");
          }

          this.versionIds.im("'" + EscapeLiteral(result.wK("id")) + "'");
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
