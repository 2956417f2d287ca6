/*
 * Runs one named Exchange operation chosen by the "operationname" context attribute. Prepare
 * stores the context, takes the _connection and _query nodes from the language service, and lets
 * PrepareRequest validate inputs and copy them onto requestNode. It then sets the server url,
 * clears responseNode and executes the command that GetCommand returns, passing itself as the
 * handler. Load turns each result node into one output row. PrepareRequest and GetCommand accept
 * the same six operation names, and both throw RsbException for any other name.
 */
using System;
using System.Data.Common;

namespace EvdeFen.ODBCm.Exchange {
  class ExchangeProcessor : DataProcessor, IOperation, ICommand
  {
    AttrNode _connection = null;
    IRSBusContext m_rsbContext = null;
    AttrNode _query = null;

    /// <summary>
    /// The match is exact and case-sensitive through String.Equals, and each call builds a new
    /// command object. A null cmdName throws NullReferenceException before any comparison succeeds.
    /// </summary>
    public static IOperation GetCommand(String cmdName)
    {
      IOperation retVal = null;
      if (cmdName.Equals("ewsSendItem"))
      {
        retVal = new ExchangeSendItemCommand();
      }
      else
      if (cmdName.Equals("ewsCreateFolder"))
      {
        retVal = new ExchangeCreateFolderCommand();
      }
      else
      if (cmdName.Equals("ewsUpdateFolder"))
      {
        retVal = new ExchangeUpdateFolderCommand();
      }
      else
      if (cmdName.Equals("ewsDeleteFolder"))
      {
        retVal = new ExchangeDeleteFolderCommand();
      }
      else
      if (cmdName.Equals("ewsGetUserOofSettings"))
      {
        retVal = new ExchangeGetUserOofSettingsCommand();
      }
      else
      if (cmdName.Equals("ewsGetAttachment"))
      {
        retVal = new ExchangeGetAttachmentCommand();
      }
      else
        throw new RsbException("operation", "The operation [" + cmdName + "] has not been mapped.");
      return retVal;
    }
    
    public void Prepare(IRSBusContext context)
    {
      m_rsbContext = context;

      // Init runs before requestNode and responseNode are touched below.
      Init(m_rsbContext);
      LanguageService o = (LanguageService)context.GetClassicObject("language.service");
      // Both nodes must be read here, because the folder branches of PrepareRequest read table
      // names, change keys and field lists from _query and the connection object from _connection.
      _connection = o.GetNext("_connection");
      _query = o.GetNext("_query");

      string operationName = m_rsbContext.GetAttributeString("operationname");
      // For an unknown name this throws before GetCommand is reached, so no command runs.
      PrepareRequest(operationName);

      // This is set after PrepareRequest, so the send-item, OOF and attachment branches, which
      // never set url themselves, still carry the server address.
      requestNode.SetAttr("url", m_rsbContext.GetAttributeString("server"));

      responseNode.Clear();
      // Passing this as the handler lets the command hand each result node to Load below.
      context.ExecuteCore(GetCommand(operationName), requestNode, this);
    }

    private void PrepareRequest(string operationName)
    {
      if (operationName.Equals("ewsSendItem"))
      {
        // Both ItemId and ItemChangeKey must be non-blank, and each is checked separately with its
        // own error.
        if (Validate.IsBlank(m_rsbContext.GetAttributeString("ItemId")))
          throw new RsbException("ExchangeError", "ItemdId is required to send an item.");

        if (Validate.IsBlank(m_rsbContext.GetAttributeString("ItemChangeKey")))
          throw new RsbException("ExchangeError", "ItemdChangeKey is required to send an item.");

        requestNode.SetAttr("itemid", m_rsbContext.GetAttributeString("ItemId"));
        requestNode.SetAttr("itemchangekey", m_rsbContext.GetAttributeString("ItemChangeKey"));
      }
      else if (operationName.Equals("ewsCreateFolder"))
      {
        // The table's schema supplies per-column XPath and field index metadata that decide how
        // each field is addressed in the request.
        string tableName = this._query.GetAttr("table");
        AttrNode originFields = m_rsbContext.NewQuery();
        originFields.SetAttr("query:table", tableName);
        originFields.SetAttr("connectionobject", _connection.GetAttr("connectionobject"));
        AttrNode[] columns = m_rsbContext.Schema(new SchemaOptions(), originFields);

        requestNode.SetAttr("url", m_rsbContext.GetAttributeString("server"));
        // Unlike the update and delete branches, the folder name keeps the table name's original
        // case here.
        requestNode.SetAttr("foldername", this._query.GetAttr("table"));

        //Add.
        string add = this._query.GetAttr("EXCHANGE_Add");
        // EXCHANGE_Add holds names and values separated by "|", each side comma-separated. For
        // example "DisplayName,Class|Work,IPF.Note" gives names [DisplayName, Class] and values
        // [Work, IPF.Note], paired by position.
        if (Validate.IsBlank(add))
          throw new RsbException("ExchangeError", "You must specify column(s) to update");
        //There should be as many elements as columns, and they must correspond to the order of columns.
        string[] columnNames = Validate.Split(Validate.Split(add, false, "|")[0], false, ",");
        string[] columnValues = Validate.Split(Validate.Split(add, false, "|")[1], false, ",");
        // Fields are emitted in schema order, not in the order of the add string. Names that match
        // no schema column are dropped without error.
        foreach (AttrNode column in columns)
        {
          int index = IndexOf(columnNames, column.GetAttr("columnname").ToString());
          if (index > -1)
          {
            string otherXPath = column.GetAttr("other:XPath");
            // When the schema gives no XPath, the default is the table's element path plus "/" and
            // the column name.
            otherXPath = Validate.IsBlank(otherXPath) ? ElementXPath(tableName) + "/" + columnNames[index] : otherXPath;
            // Every matched column sets the same group of "#" attributes once, so requestNode
            // carries one name, value, XPath and index entry per column.
            requestNode.SetAttr("fieldotherxpath#", otherXPath);
            requestNode.SetAttr("fieldotherindex#", Validate.Str(column.GetAttr("other:FieldIndex"), ""));
            requestNode.SetAttr("fieldname#", columnNames[index]);
            requestNode.SetAttr("fieldvalue#", columnValues[index]);
          }
        }
      }
      else if (operationName.Equals("ewsUpdateFolder"))
      {
        string tableName = this._query.GetAttr("table");
        AttrNode originFields = m_rsbContext.NewQuery();
        originFields.SetAttr("query:table", tableName);
        originFields.SetAttr("connectionobject", _connection.GetAttr("connectionobject"));
        AttrNode[] columns = m_rsbContext.Schema(new SchemaOptions(), originFields);

        requestNode.SetAttr("url", m_rsbContext.GetAttributeString("server"));
        // Update and delete lowercase the folder name before sending it.
        requestNode.SetAttr("foldername", tableName.ToLower());
        
        string fid = m_rsbContext.GetAttributeString("FolderId");
        requestNode.SetAttr("folderid", fid);
        
        string fck = this._query.GetAttr("EXCHANGE_FolderChangeKey");
        // When the query supplies no change key, GetFolderChangeKey looks it up from the table and
        // folder id.
        if (Validate.IsBlank(fck))
        {
          fck = GetFolderChangeKey(tableName, fid);
        }
        requestNode.SetAttr("folderchangekey", fck);

        string update = this._query.GetAttr("EXCHANGE_Update");
        if (Validate.IsBlank(update))
          throw new RsbException("ExchangeError", "You must specify column(s) to update");

        //There should be as many elements as columns, and they must correspond to the order of columns.
        string[] columnNames = Validate.Split(Validate.Split(update, false, "|")[0], false, ",");
        string[] columnValues = Validate.Split(Validate.Split(update, false, "|")[1], false, ",");
        foreach (AttrNode column in columns)
        {
          int index = IndexOf(columnNames, column.GetAttr("columnname").ToString());
          if (index > -1)
          {
            string otherXPath = column.GetAttr("other:XPath");
            otherXPath = Validate.IsBlank(otherXPath) ? ElementXPath(tableName) + "/" + columnNames[index] : otherXPath;
            requestNode.SetAttr("fieldotherxpath#", otherXPath);
            requestNode.SetAttr("fieldotherindex#", Validate.Str(column.GetAttr("other:FieldIndex"), ""));
            // The update branch also sends each column's field URI, which the create branch leaves
            // out.
            requestNode.SetAttr("fieldotheruri#", column.GetAttr("other:FieldURI"));
            requestNode.SetAttr("fieldname#", columnNames[index]);
            requestNode.SetAttr("fieldvalue#", columnValues[index]);            
          }
        }
      }
      else if (operationName.Equals("ewsDeleteFolder"))
      {
        string tableName = this._query.GetAttr("table");
        requestNode.SetAttr("url", m_rsbContext.GetAttributeString("server"));
        requestNode.SetAttr("foldername", tableName.ToLower());
        // Delete sends no field list, only the folder identity, its parent name and the change
        // key.
        requestNode.SetAttr("parentfoldername", this._query.GetAttr("EXCHANGE_ParentFolderName"));
        requestNode.SetAttr("folderid", m_rsbContext.GetAttributeString("FolderId"));

        string fck = this._query.GetAttr("EXCHANGE_FolderChangeKey");
        if (Validate.IsBlank(fck))
        {
          fck = GetFolderChangeKey(tableName, m_rsbContext.GetAttributeString("FolderId"));
        }
        requestNode.SetAttr("folderchangekey", fck);
        
      }
      else if (operationName.Equals("ewsGetUserOofSettings"))
      {
        // These values are copied unchecked, so blank inputs pass straight through to the command.
        requestNode.SetAttr("OofUser", m_rsbContext.GetAttributeString("User"));
        requestNode.SetAttr("ImpersonationUser", m_rsbContext.GetAttributeString("ImpersonationUser"));
      }
      else if (operationName.Equals("ewsGetAttachment"))
      {
        requestNode.SetAttr("AttachmentIds", m_rsbContext.GetAttributeString("AttachmentIds"));
        requestNode.SetAttr("IncludeMimeContent", m_rsbContext.GetAttributeString("IncludeMimeContent"));
        requestNode.SetAttr("BodyType", m_rsbContext.GetAttributeString("BodyType"));
      }
      else
        throw new RsbException("operation", "The operation [" + operationName + "] has not been mapped.");
    }



    /// <summary>
    /// Returns a fixed rsb:info block. Inputs and outputs are wildcards because they differ per
    /// operation.
    /// </summary>
    public string Documentation()
    {
      GuidData sb = new GuidData();
      sb.Line("<rsb:info                     desc='Executes on of many operations against an Exchange Server.'>");
      sb.Line("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.Line("<output name='*'              desc='Outputs may vary for various operations.' />");
      sb.Line("</rsb:info>");
      return sb.ToString();
    }
   

    /// <summary>
    /// Each non-blank "ews:" attribute becomes an output column with the 4 characters of "ews:"
    /// removed, so "ews:ItemId" is written as "ItemId". Blank values are skipped, and
    /// FinalizeOutput then closes exactly one row per node.
    /// </summary>
    public void Load(AttrNode node) {
      string[] outputColumns = node.ListAttrs("ews:*");
      for (int i = 0; i < outputColumns.Length; i++) {
        string orig = outputColumns[i];
        if (Validate.IsBlank(node.GetAttr(orig))) {
          continue;
        }
        m_rsbContext.WriteOutput(GuidUtils.RemovePrefix(orig, 4), node.GetAttr(orig));        
      }
      m_rsbContext.FinalizeOutput();
    }
   
   
  }
}
