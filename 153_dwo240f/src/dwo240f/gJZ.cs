/*
 * Emits one output row per column of the table named by the catalogName, schemaName and tableName
 * inputs for which sq() holds, marking each as a key, unique index of type 3. The connection comes
 * from the context object "connection". Any failure is rethrown as an RSBException in the "Core"
 * category.
 */
namespace dwo240f {
using System;
using System.Data.Common;
using MelmeTro;
internal class gJZ : MelmeTro.RSBOperation {
   private MelmeTro.RSBContext context;
   private fk connection;

   public string Info () {
      return null;
   }

   public void Exec (MelmeTro.RSBContext ctx) {
      this.context = ctx;
      this.connection = (fk)this.context.GetObject("connection");
      string catalog = this.context.GetInput("catalogName");
      string schema = this.context.GetInput("schemaName");
      string table = this.context.GetInput("tableName");

      try {
         YB options = new YB();
         DDW[] columns = this.connection.U(catalog, schema, table, options);

         for (int i = 0; i < columns.Length; ++i) {
            DDW column;
            // Columns whose sq() is false produce no row, so a table with none of them yields no
            // output at all.
            if ((column = columns[i]).sq()) {
               ctx.SetOutput("IndexName", IO.QN(column));
               ctx.SetOutput("ColumnName", column.U());
               ctx.SetOutput("BaseCatalogName", column.G());
               ctx.SetOutput("BaseSchemaName", column.R());
               ctx.SetOutput("TableName", column.w());
               ctx.SetOutput("IsKey", "true");
               ctx.SetOutput("IsUnique", "true");
               ctx.SetOutput("IndexType", Convert.ToString(3));
               ctx.PushItem();
            }
         }
      } catch (Exception ex) {
         throw new RSBException("Core", LA.hx(ex), ex);
      }
   }
}
}
