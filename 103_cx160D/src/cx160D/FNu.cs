/*
 * Gathers column metadata for one table. The steps in a fix the entity set name in n and clear T.
 * They then pass n to context.KO with an Fvb handler and this object as the receiver, which makes
 * KO call vn for each item. vn turns each item into an FiE and appends it to T, and N runs once KO
 * returns. Because T is cleared first, only results from the current call are in T when N runs.
 */
using cx160D;
using System;
namespace cx160D
{
    class FNu : FNy, cr, vP
    {
        public void vs(Fia context)
        {
            L(context);
            a(context);
        }
        public void a(Fia context)
        {
            FJv languageService = (FJv)cki.jK("language.service");
            // The query is fetched even when tablename is given, but its "table" attribute is used
            // only as the fallback.
            Fxq query = languageService.sw("_query");
            // An explicit tablename input takes precedence over the table named in the current
            // query.
            bool noTableName = FKy.Ov(n.GetAttr("tablename"));
            if (!noTableName)
            {
                n.SetAttr("entityset", n.GetAttr("tablename"));
            }
            else
            {
                n.SetAttr("entityset", query.GetAttr("table"));
            }
            T.Clear();
            context.KO(new Fvb(), n, this);
            N();
        }
        public void vn(Fxq item)
        {
            // The item must be an Fxi, or this cast throws InvalidCastException.
            FiE entity = ((Fxi)(object)item).d();
            T.Add((object)entity);
        }
        public string iY()
        {
            FDx info = new FDx();
            info.jO("<rsb:info                     desc='Returns the columns for a specified table.'>");
            info.jO("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
            info.jO("<input name='*'               desc='Various connection string properties, which may change.' />");
            info.jO("<output name='EntityName'                 desc='The underlying entity name.' />");
            info.jO("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
            info.jO("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
            info.jO("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
            info.jO("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
            info.jO("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
            info.jO("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
            info.jO("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
            info.jO("<output name='Description'                desc='The description of the column.' />");
            info.jO("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");
            info.jO("</rsb:info>");
            string result = info.ToString();
            return result;
        }
    }
}
