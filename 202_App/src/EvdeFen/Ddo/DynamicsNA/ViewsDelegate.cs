/*
 * Exposes each navigation property in the metadata as a read-only view, once per company, when the
 * NavigationPropertiesAsViews property is on. Execute loads the companies into schemas before
 * calling ListViews, and WriteMetaData relies on that field when it writes a row for every entity,
 * navigation property and company.
 */
namespace EvdeFen.Ddo.DynamicsNA
{
	using System;
	using System.Data;
	using System.Data.Common;
	using EvdeFen.Ddo.DynamicsNA.Utilities;
    using System.Linq;

    // Lists the navigation properties as views
    class ViewsDelegate : ODataViews, IDelegate
    {
        internal SchemaInfo[] schemas;

    #region Listing Methods
        public void Execute(IProvider provider)
        {
            Connection connection = (Connection)provider.GetValue("connection");
            if(connection.GetPropertyBool("NavigationPropertiesAsViews", false))
            {
                try
                {
                    // Must be set before WriteMetaData runs, since it iterates this field; a
                    // failure here is reported as a 500 error.
                    schemas = connection.GetSchemas("EvdeFen");
                }
                catch(Exception e)
                {
                    throw CommonHelper.Ex("500", @"An error occurred when retrieving the schemas. Error: {0}", Tools.toString(e), e);
                }
                this.ListViews(provider, new ODataRequest());
            }
        }

        protected internal override void WriteMetaData(MetaInfo metaInfo)
        {
            //Build the views
            FastStringBuilder sb = new FastStringBuilder();
            string table;
            // Appending the slash changes baseHref itself, so later uses also see the trailing
            // slash.
            if(!baseHref.EndsWith("/"))
                baseHref += "/";

            foreach(Schema schema in metaInfo.Schemas)
            foreach(EntityType meta in schema.Entities)
            foreach(NavigationProperty property in meta.NavigationProperties.Items)
            foreach(SchemaInfo schemaInfo in schemas)
            {
                sb.SetLength(0);
                // Example: entity customer with navigation property picture gives the view
                // customer_picture.
                sb.Append(meta.Name).Append("_").Append(property.Name);
                table = sb.ToString();

                provider.Set("TableName", AutoToDisplayCase(useSimpleNames ? Tools.ToAlphaNumericName(table) : table));
                provider.Set("BaseSchemaName", schemaInfo.GetName());
                provider.Set("BaseCatalogName", connection.GetCatalog());
                provider.Set("TableType", "VIEW");
                provider.Set("IsUpdateable", "false");
                provider.Set("other:TableRealName", table);

                sb.SetLength(0);
                // The href is baseHref, then the company path, then entity/property, such as
                // customer/picture.
                sb.Append(baseHref).Append(ODataRequest.GetCompanyPath(provider, schemaInfo, schemaInfo.RawName, baseHref)).Append(meta.Name).Append("/").Append(property.Name);
                provider.Set("other:TableHref", sb.ToString());
                // Collection properties become navigation_set views and single-valued ones
                // navigation_single.
                provider.Set("other:TableKind", property.IsCollection ? "navigation_set" : "navigation_single");
                provider.Set("other:ParentIsSingle", meta.IsSingleton ? "true" : "false");
                provider.Set("other:executeAsSP", "false");
                provider.Set("other:odataversion", connection.GetPropertyString("_DetectedODataVersion"));
                WriteExtraAttributes(provider);
                provider.Write();
            }
        }

        public string GetContentType()
        {
            return "";
        }

        #endregion
    }
}
