/*
 * Lists the columns of the virtual OrderItemsREST table. It merges the REST describe of OrderItem
 * with Order's fields renamed with an "Order" prefix and adds an OrderExternalId column. Any other
 * table is passed to WAi.
 */
namespace rfo200D {
  using System;

  internal class WAz : WAg, jM {
    
    public void HM(fRY context) {
      L(context);
      string tableName = context.eq("tableName");
      if ((Dz.ly(tableName, "OrderItemsREST") == true)) {
        string apiVersion = Dz.lq(this.e.qH("ApiVersion"), "50.0");
        // Everything in ServerUrl from /services/ on is replaced with the describe path;
        // ApiVersion defaults to 50.0.
        crh.bu("DescribeUrl", Dz.gW(crh.eu("ServerUrl"), "/services/.*", ("/services/data/v" + (apiVersion + "/sobjects/OrderItem/describe"))));
        // OrderItem columns go first and Order columns second, so the Order pass can rename onto
        // names OrderItem left free.
        this.AddColumns(context, context.MP(new Wtq(), crh), false);
        crh.bu("DescribeUrl", Dz.gW(crh.eu("ServerUrl"), "/services/.*", ("/services/data/v" + (apiVersion + "/sobjects/Order/describe"))));
        this.AddColumns(context, context.MP(new Wtq(), crh), true);
        context.Mr("ColumnName", "OrderExternalId");
        context.Mr("CatalogName", this.e.qb());
        context.Mr("SchemaName", this.e.qV());
        context.Mr("TableName", "OrderItemsREST");
        context.dk();
      }
      else  {
        context.MG(new WAi(), context.dH());
        return;
      }
    }
    
    public string HP() {
      string result = null;
      return result;
    }
    
    /// <summary>
    /// Every value of every key in a describe row is copied onto the current output row before the
    /// fixed catalog, schema and table values are set.
    /// </summary>
    private void AddColumns(fRY context, fYC[] rows, bool isOrder) {
      fYC[] list = rows;
      for (int rowIndex = 0; (rowIndex < list.Length);rowIndex ++) {
        fYC row = list[rowIndex];
        string[] keys = row.de();
        for (int keyIndex = 0; (keyIndex < keys.Length);keyIndex ++) {
          string key = keys[keyIndex];
          for (int valueIndex = 0; (valueIndex < row.el(key)); valueIndex ++) {
            context.dM().bl(key, row.bd(key, valueIndex));
          }
        }
        context.Mr("CatalogName", this.e.qb());
        context.Mr("SchemaName", this.e.qV());
        context.Mr("TableName", "OrderItemsREST");
        string columnName = context.dM().eu("ColumnName");
        // An Order field already starting with Order keeps its name, others get the prefix, so
        // Status becomes OrderStatus. Either way isOrderColumn and the original name are recorded.
        bool hasOrderPrefix = columnName.StartsWith("Order");
        if ((isOrder == true)) {
          if ((hasOrderPrefix == false)) {
            context.Mr("ColumnName", ("Order" + columnName));
          }
          context.Mr("isOrderColumn", "true");
          context.Mr("other:internalName", columnName);
          context.dk();
        }
        else  {
          // OrderItem columns starting with Order, such as OrderId, are dropped so they do not
          // clash with the prefixed Order columns.
          if ((hasOrderPrefix == false)) {
            context.dk();
          }
        }
        // The row is cleared after each field so values do not carry over to the next one.
        context.dM().er(null);
      }
    }
  }
}
