/*
 * Describes the columns of one table. xT looks up the TableName input, uppercased, in J's metadata
 * map and emits one row per column entry. Each row carries the entity and namespace, the raw Edm
 * type, the simpler type from a, and the key, required, multiselect and collection flags. ED
 * describes the command's inputs and outputs.
 */
using System;
using System.IO.Compression;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    internal class MDj : MDE, Sz
    {
#region Fields
        /// <summary>
        /// Column entries of the table being described; it starts empty, so on a new instance a
        /// table missing from the map yields no rows.
        /// </summary>
        internal MxU X = new MxU();
#endregion

#region Public Methods
        public void xT(Mfw context)
        {
            this.r(context);
            Mxt<String, MxU> metadata = this.J(context);
            // Uppercased because J stores its table keys uppercased, so an input of "customers"
            // matches the key "CUSTOMERS".
            string tableKey = context.oL("TableName").ToUpper();
            if (metadata.ContainsKey(tableKey))
            {
                this.X = ((MxU)(metadata.g(tableKey)));
            }
            for (int i = 0; ((this.X != null) && (i < this.X.I())); i++)
            {
                MIP metadataentry = ((MIP)(this.X.e(i)));
                string columnType = metadataentry.GetAttr("ColumnType");
                // Entries without a ColumnType are skipped, so a is never handed a null type, on
                // which its StartsWith call would throw.
                if ((columnType == null))
                {
                    continue;
                }
                // "Schema.Address.Edm.Int64" gives "long" here, while a type with no Edm part
                // gives null.
                string systemType = this.a(columnType);
                this.Q.EK("EntityName", metadataentry.GetAttr("EntityName"));
                this.Q.EK("SchemaNamespace", metadataentry.GetAttr("SchemaNamespace"));
                this.Q.EK("ColumnName", metadataentry.GetAttr("ColumnName"));
                this.Q.EK("DataSourceDataType", columnType);
                this.Q.EK("IsKey", metadataentry.GetAttr("ColumnIsKey"));
                // "ColumnRequied" is the spelling J used when storing the entry, so the lookup has
                // to match it.
                this.Q.EK("Required", metadataentry.GetAttr("ColumnRequied"));
                this.Q.EK("ColumnMultiselect", metadataentry.GetAttr("ColumnMultiselect"));
                this.Q.EK("ColumnIscollection", metadataentry.GetAttr("ColumnIscollection"));
                this.Q.EK("SystemDataType", systemType);
                // IsReadOnly is filled from ColumnIsKey, so it always carries the same value as
                // IsKey.
                this.Q.EK("IsReadOnly", metadataentry.GetAttr("ColumnIsKey"));
                this.Q.GR();
            }
        }

        public string ED()
        {
            MwH clb = new MwH();
            clb.Co("<rsb:info                     desc='Returns the columns for a spcified table.'>");
            clb.Co("<input name='TableName'       desc='The name of the table being searched.' required='true' />");
            clb.Co("<input name='*'               desc='Various connection string properties may change' />");
            clb.Co("<output name='EntityName'                 desc='The underlying entity name.' />");
            clb.Co("<output name='SchemaNamespace'            desc='The underlying schema namespace associated witht he entity.' />");
            clb.Co("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
            clb.Co("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
            clb.Co("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
            clb.Co("<output name='Description'                desc='The description of the column.' />");
            clb.Co("<output name='Required'                   desc='Boolean indicating if the column is required on inserts - these map to the actual Keys in the OData structure and not just the Id url. There can be several of these, but they will always be included in the Id url.' />");
            clb.Co("<output name='ColumnMultiselect'                 desc='Boolean indicating if the column is Multiselect.' />");
            clb.Co("<output name='ColumnIscollection'                 desc='Boolean indicating if the column is  collection.' />");
            clb.Co("<output name='SystemDataType'             desc='The column type used by sqlite. For example: string.' />");
            clb.Co("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read only.' />");
            clb.Co("</rsb:info>");
            string result = clb.ToString();
            return result;
        }
#endregion
    }
}
