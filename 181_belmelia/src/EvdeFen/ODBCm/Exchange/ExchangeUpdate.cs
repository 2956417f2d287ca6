using System;
using System.Data.Common;

namespace EvdeFen.ODBCm.Exchange {
  /// <summary>
  /// Updates one Exchange item. Prepare loads the table's schema columns and sets the url, the
  /// lowercased folder name, ItemId and an item change key, taken from EXCHANGE_ItemChangeKey or
  /// looked up when blank. It pairs EXCHANGE_Update names with values against the schema and
  /// executes ExchangeCreateUpdateFieldCommand with itself as handler. Load writes any non-blank
  /// response code, message, item id and change key as one output row per result node.
  /// </summary>
  class ExchangeUpdate : DataProcessor, IOperation, ICommand
  {
    AttrNode _connection = null;
    IRSBusContext m_rsbContext = null;


    public void Prepare(IRSBusContext context)
    {
      m_rsbContext = context;
      Init(m_rsbContext);

      LanguageService o = (LanguageService)context.GetClassicObject("language.service");
      _connection = o.GetNext("_connection");
      AttrNode query = o.GetNext("_query");

      string tableName = query.GetAttr("table");
      AttrNode originFields = context.NewQuery();

      originFields.SetAttr("query:table", tableName);
      originFields.SetAttr("connectionobject", _connection.GetAttr("connectionobject"));

      AttrNode[] columns = context.Schema(new SchemaOptions(), originFields);


      requestNode.SetAttr("url", context.GetAttributeString("server"));
      requestNode.SetAttr("foldername", tableName.ToLower());
      requestNode.SetAttr("itemid", context.GetAttributeString("ItemId"));

      string itemChangeKey = query.GetAttr("EXCHANGE_ItemChangeKey");
      
      if (Validate.IsBlank(itemChangeKey)) {
        // A blank change key is fetched through GetItemChangeKey from the table name and ItemId.
        itemChangeKey = GetItemChangeKey(tableName, context.GetAttributeString("ItemId"));
      }
      requestNode.SetAttr("itemchangekey", itemChangeKey);

      string update = query.GetAttr("EXCHANGE_Update");
      if (Validate.IsBlank(update))
        throw new RsbException("ExchangeError", "You must specify column(s) to update");

      //There should be as many elements as columns, and they must correspond to the order of columns.
      string[] columnNames = Validate.Split(Validate.Split(update, false, "|")[0], false, ",");
      string[] columnValues = Validate.Split(Validate.Split(update, false, "|")[1], false, ",");
   
      // Columns are emitted in schema order. Names that match no schema column are ignored without
      // error.
      foreach (AttrNode column in columns) 
      {
        int index = IndexOf(columnNames, column.GetAttr("columnname").ToString());
        if (index > -1) 
        {
          string otherXPath = column.GetAttr("other:XPath");  
          otherXPath = Validate.IsBlank(otherXPath) ? ElementXPath(tableName) + "/" + columnNames[index] : otherXPath;
          requestNode.SetAttr("fieldotherxpath#", otherXPath);
          // A missing field index is sent as an empty string, while the field URI is passed
          // through as read.
          requestNode.SetAttr("fieldotherindex#", Validate.Str(column.GetAttr("other:FieldIndex"),""));
          requestNode.SetAttr("fieldotheruri#",  column.GetAttr("other:FieldURI"));
          requestNode.SetAttr("fieldname#", columnNames[index]);
          requestNode.SetAttr("fieldvalue#", columnValues[index]);
        }
      }      

      responseNode.Clear();
      context.ExecuteCore(new ExchangeCreateUpdateFieldCommand(), requestNode, this);
    }

    public string Documentation()
    {
      GuidData sb = new GuidData();
      sb.Line("<rsb:info                     desc='Updates an entity in Exchange.'>");
      sb.Line("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.Line("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.Line("</rsb:info>");
      return sb.ToString();
    }

    public void Load(AttrNode node) {

      // Each of the four attributes is written only when non-blank, so a row may carry fewer than
      // four columns, yet FinalizeOutput always closes one row.
      if (!Validate.IsBlank(node.GetAttr("ResponseCode")))
      {
        m_rsbContext.WriteOutput("ResponseCode", node.GetAttr("ResponseCode"));
      }
      if (!Validate.IsBlank(node.GetAttr("MessageText")))
      {
        m_rsbContext.WriteOutput("MessageText", node.GetAttr("MessageText"));
      }
      if (!Validate.IsBlank(node.GetAttr("ItemId")))
      {
        m_rsbContext.WriteOutput("ItemId", node.GetAttr("ItemId"));
      }
      if (!Validate.IsBlank(node.GetAttr("ChangeKey")))
      {
        m_rsbContext.WriteOutput("ChangeKey", node.GetAttr("ChangeKey"));
      }

      m_rsbContext.FinalizeOutput();      
    }
  }
}
