/*
 * Lists a table's columns by building the request row through the base Initialize and passing it
 * unchanged to a new TableColumnsService via ctxt.Yw. Description declares TableName, the
 * connection inputs and four column outputs.
 */
using System;
namespace Compression.Tables {
    internal class ListColumnsOperation : ConnectionOperationBase, IClusterOperation
    {
        public string Description()
        {
          // The runs of spaces between attributes are literal parts of each string handed to
          // builder.nc, and the result is taken from builder.ToString.
          TextBuilder builder = new TextBuilder();
          builder.nc("<rsb:info                     desc='Returns the columns for a spcified table.'>");
          builder.nc("<input name='TableName'       desc='The name of the table being searched.' required='true' />");
          builder.nc("<input name='*'               desc='Various connection string properties may change' />");
          builder.nc("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
          builder.nc("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
          builder.nc("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
          builder.nc("<output name='SystemDataType'             desc='The column type used by sqlite. For example: string.' />");
          builder.nc("</rsb:info>");
          string info_spec_md5 = builder.ToString();
          return info_spec_md5;
        }

        public void Execute(IServiceContext ctxt)
        {
          this.Initialize(ctxt);
          // No TableName value is set here; requestNode carries only what Initialize put on it.
          ctxt.Yw(new TableColumnsService(), requestNode);
        }
    }
}
