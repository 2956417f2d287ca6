/*
 * Reports the columns of a table: Execute runs Init and then ProcessColumns on the request state.
 * GetMetaInfo returns fixed XML that declares tablename as the one required input and lists, for
 * each column, its entity, naming, types, key, read-only and required flags.
 */
using System;

namespace cos160A {
  class GetColumnsCommand : ColumnsProcessor, ICommand {

    public void Execute(RequestState state) {
      Init(state);
      ProcessColumns(state);
    }

    public string GetMetaInfo() {
      InfoWriter writer = new InfoWriter();

      writer.WriteLine("<rsb:info                     desc='Returns the columns for a specified table.'>");
      // tablename is the only input marked required; the wildcard entry lets connection-string
      // properties pass through as extra inputs.
      writer.WriteLine("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
      writer.WriteLine("<input name='*'               desc='Various connection string properties, which may change.' />");
      writer.WriteLine("<output name='EntityName'                 desc='The underlying entity name.' />");
      writer.WriteLine("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
      // The internal name keeps the dotted path of a nested property, so a Country field inside
      // Address is Address.Country.
      writer.WriteLine("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
      // The visible name is the internal one with each dot replaced by an underscore:
      // Address.Country becomes Address_Country.
      writer.WriteLine("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
      writer.WriteLine("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
      writer.WriteLine("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
      writer.WriteLine("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
      writer.WriteLine("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
      writer.WriteLine("<output name='Description'                desc='The description of the column.' />");
      // Required differs from IsKey: it marks columns needed on insert, and several columns may
      // carry it at once.
      writer.WriteLine("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");

      writer.WriteLine("</rsb:info>");

      return writer.ToString();
    }
  }
}
