/*
 * Column-listing operation built on FNu. vs calls L, fills unset keys in n with the shared Graph
 * defaults, sets j to false and then calls a. iY returns the XML descriptor naming one required
 * input, tablename, and ten outputs.
 */
using System;

using evdefen.tds;

using evdefen.tdsutil;

namespace cx160D
{
    class GetColumnsOperation : FNu,
        cr
    {
        /// <summary>
        /// ApplyDefaults writes only keys that FKy.Ov reports as unset, so any value n already
        /// holds when L returns is kept.
        /// </summary>
        public void vs(Fia f)
        {
            L(f);
            GraphOperationBase.ApplyDefaults(f, n);
            j = false;
            a(f);
        }

        /// <summary>
        /// The example values show how an internal dotted path maps to the visible column name:
        /// Address.Country is shown as Address_Country.
        /// </summary>
        public string iY()
        {
            FDx s = new FDx();

            s.jO("<rsb:info                     desc='Returns the columns for a specified table.'>");
            s.jO("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
            s.jO("<input name='*'               desc='Various connection string properties, which may change.' />");

            s.jO("<output name='EntityName'                 desc='The underlying entity name.' />");
            s.jO("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
            s.jO("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
            s.jO("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
            s.jO("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
            s.jO("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
            s.jO("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
            s.jO("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
            s.jO("<output name='Description'                desc='The description of the column.' />");
            s.jO("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");
            s.jO("</rsb:info>");

            return s.ToString();
        }
    }
}
