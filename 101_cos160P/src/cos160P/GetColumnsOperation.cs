/*
 * Lists the columns of one table. Execute calls c on the request context, then SetEntitySet from
 * the ColumnLister base. GetInfoXml returns a fixed XML info block that names the required
 * tablename input and one output per column property: entity and schema names, internal and
 * visible column names, type names, and key, read-only, description and required flags.
 */
using System;
using System.Security.Cryptography;
using System.Net.Security;

namespace cos160P {
    class GetColumnsOperation : ColumnLister, ICommandHandler {
        public void Execute(RequestContext context) {
            this.c(context);
            this.SetEntitySet(context);
        }

        /// <summary>
        /// Built one UC call per line, so the result is the same on every call and depends on no
        /// instance state.
        /// </summary>
        public string GetInfoXml() {
            TextBuilder builder = new TextBuilder();
            builder.UC("<rsb:info                     desc='Returns the columns for a specified table.'>");
            builder.UC("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
            builder.UC("<input name='*'               desc='Various connection string properties, which may change.' />");
            builder.UC("<output name='EntityName'                 desc='The underlying entity name.' />");
            builder.UC("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
            // The two name outputs differ only in form: the internal name joins nested parts with
            // dots, while the visible name joins them with underscores.
            builder.UC("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
            builder.UC("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
            builder.UC("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
            builder.UC("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
            builder.UC("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
            builder.UC("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
            builder.UC("<output name='Description'                desc='The description of the column.' />");
            // The descriptor says Required marks the structure's real key fields, of which there
            // may be several, and that each of them also appears in the Id URL.
            builder.UC("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");
            builder.UC("</rsb:info>");
            string info = builder.ToString();
            return info;
        }
    }
}
