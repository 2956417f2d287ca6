/*
 * Script that reports one table's columns. rj runs Initialize, gets the table map from GetTables,
 * and looks the requested table up by its upper-cased TableName input, so any letter case matches.
 * For each column of that table it passes the stored fields and the MapDataType result to
 * output.Ht and ends each column with output.fl. HX returns the rsb:info markup that describes the
 * inputs and the output fields.
 */
using rsbdto150P;

namespace dto150P
{
  internal class ListColumnsScript: ExcelServicesScriptBase, BG
   {
     /// <summary>
     /// Starts empty, so a table name that GetTables does not know produces no rows.
     /// </summary>
     internal yrP Columns = new yrP();

   public void rj(yxw a)
     {
       Initialize(a);
       yrt<string, yrP> tables = this.GetTables(a);
       // Upper-cased to match the keys GetTables stores; for example, 'orders' finds ORDERS.
       string tableName = a.Ip("TableName").ToUpper();

       if (tables.ContainsKey(tableName))
       {
         this.Columns = tables.s(tableName);
       }

       for (int index = 0; this.Columns != null && index < this.Columns.q(); index++)
       {
         yjV column = (yjV)this.Columns.q(index);
         string dataSourceType = column.cm("ColumnType");
         // A column whose ColumnType reads back as null is skipped and produces no row.
         if (dataSourceType == null)
         {
           continue;
         }

         // MapDataType returns null for a type with no Edm part, and that null goes out as
         // SystemDataType.
         string systemType = MapDataType(dataSourceType);
         output.Ht("EntityName", column.cm("EntityName"));
         output.Ht("SchemaNamespace", column.cm("SchemaNamespace"));
         output.Ht("ColumnName", column.cm("ColumnName"));
         output.Ht("DataSourceDataType", dataSourceType);
         output.Ht("IsKey", column.cm("ColumnIsKey"));
         output.Ht("Required", column.cm("ColumnRequied"));
         output.Ht("ColumnMultiselect", column.cm("ColumnMultiselect"));
         output.Ht("ColumnIscollection", column.cm("ColumnIscollection"));
         output.Ht("SystemDataType", systemType);
         // IsReadOnly is given the same ColumnIsKey value as IsKey, so the two outputs always
         // match.
         output.Ht("IsReadOnly", column.cm("ColumnIsKey"));
         output.fl();
       }
     }

   /// <summary>
   /// Returns the rsb:info markup, assembled from fixed strings through a.cD: the TableName input,
   /// a wildcard input for connection properties, and the per-column output fields.
   /// </summary>
   public string HX()
     {
       yqV a = new yqV();
       a.cD("<rsb:info                     desc='Returns the columns for a spcified table.'>");
       a.cD("<input name='TableName'       desc='The name of the table being searched.' required='true' />");
       a.cD("<input name='*'               desc='Various connection string properties may change' />");
       a.cD("<output name='EntityName'                 desc='The underlying entity name.' />");
       a.cD("<output name='SchemaNamespace'            desc='The underlying schema namespace associated witht he entity.' />");
       a.cD("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
       a.cD("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
       a.cD("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
       a.cD("<output name='Description'                desc='The description of the column.' />");
       a.cD("<output name='Required'                   desc='Boolean indicating if the column is required on inserts - these map to the actual Keys in the OData structure and not just the Id url. There can be several of these, but they will always be included in the Id url.' />");
       a.cD("<output name='ColumnMultiselect'                 desc='Boolean indicating if the column is Multiselect.' />");
       a.cD("<output name='ColumnIscollection'                 desc='Boolean indicating if the column is  collection.' />");
       a.cD("<output name='SystemDataType'             desc='The column type used by sqlite. For example: string.' />");
       a.cD("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read only.' />");
       a.cD("</rsb:info>");
       string c = a.ToString();
       return c;
     }
   }
}
