/*
 * Execute keeps the context, issues "SELECT * FROM `table` LIMIT 1" through context.wI with a
 * SimpleDbQuery and this handler, and then calls BuildColumns. AddItem appends handed-over items
 * to Buffer. Once wI returns, BuildColumns writes a fixed id column row and then one row for each
 * amz: attribute of each item in Buffer.
 */
using System;
using App.Connectors.Amazon;
using System.Xml.Schema;

namespace App.Connectors.Amazon
{
  internal class TableSchemaHandler : OperationBase2, IRequestHandler, IDescribedHandler
  {
    /// <summary>
    /// Kept so that BuildColumns, which takes no parameters, can write rows to the context given to
    /// Execute.
    /// </summary>
    private ConnectorContext SchemaContext;

    public void Execute (ConnectorContext context)
    {
      SchemaContext = context;
      Initialize(context);
      ogL languageService = (ogL) context.Ld("language.service");
      oFs query = languageService.AS("_query");
      string tableName = "";
      string select = "";
      tableName = context.AZ("tablename");
      // Backticks in the name are doubled, so a`b yields SELECT * FROM `a``b` LIMIT 1, and a null
      // name yields ``.
      select = "SELECT * FROM `" + (tableName ?? "").Replace("`", "``") + "` LIMIT 1";
      Request.SetAttr("query", select);
      Buffer.Clear();
      context.wI(new SimpleDbQuery(), Request, this);
      BuildColumns();
    }

    private void BuildColumns ()
    {
      // The id row is always written first, even when Buffer is empty.
      SchemaContext.fN("ColumnName", "id");
      SchemaContext.fN("InternalName", "id");
      SchemaContext.fN("IsKey", "true");
      SchemaContext.fN("SystemDataType", "string");
      SchemaContext.fN("IsReadOnly", "false");
      SchemaContext.fN("Description", "The primary key of the table.");
      SchemaContext.Af();
      for (int index = 0; index < Buffer.M(); index++)
      {
        oFs item = (oFs) Buffer.P(index);
        string[] attributes = item.ListAttrs("amz:*");
        foreach (string attribute in attributes)
        {
          // Replace removes "amz:" wherever it appears, so "amz:Color" gives "Color".
          string column = attribute.Replace("amz:", "");
          // Any casing of "id" is skipped so that the fixed key row is not repeated. Rows are
          // written per item, so an attribute present on two items produces two rows.
          if (!column.ToLower().Equals("id"))
          {
            SchemaContext.fN("ColumnName", column);
            // The internal name is taken from the item's map entry for the column.
            SchemaContext.fN("InternalName", item.GetAttr("map:" + column));
            SchemaContext.fN("IsKey", "false");
            SchemaContext.fN("SystemDataType", "string");
            SchemaContext.fN("IsReadOnly", "false");
            SchemaContext.fN("Description", "This field is dynamic and maps to the SimpleDB column with the same name.");
            SchemaContext.Af();
          }
        }
      }
    }

    public string GetDescription ()
    {
      oRk description = new oRk();
      description.Lo("<rsb:info                     desc='Executes a stored procedure.'>");
      description.Lo("<input name='*'               desc='Inputs may vary for various operations.' />");
      description.Lo("<output name='domain'         desc='The name of the domain.' />");
      description.Lo("<output name='nexttoken'      desc='The next token for the list of domains. Returned only in the last item if the number of domains exceeds \'maxdomains\'. Can be passed into subsequents calls to \'amazonDbListDomains\' to retrieve more results.' />");
      description.Lo("</rsb:info>");
      string result = description.ToString();
      return result;
    }

    /// <summary>
    /// Execute clears Buffer before the query, so only items from the current run are collected.
    /// </summary>
    public void AddItem (oFs item)
    {
      Buffer.Add(item);
    }

    public TableSchemaHandler ()
    {
    }
  }
}
