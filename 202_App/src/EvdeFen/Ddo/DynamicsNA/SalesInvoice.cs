/*
 * Lists each entity type of the service metadata as a table, once per company. Execute reads the
 * service URL and the company, then either writes the tables of that one company or loops over
 * every schema of the catalog, fetching the metadata on the first pass and reusing it. WriteTables
 * turns each entity into a row with a company-scoped href. WriteTable writes the row and, for API
 * URLs, adds parent-set links where GetParentInfo knows that the entity must be read through a
 * parent. ParentInfo carries that parent relation.
 */
namespace EvdeFen.Ddo.DynamicsNA
{
	using System;
	using System.Data.Common;
	using EvdeFen.Ddo.DynamicsNA.Utilities;

    // Lists the entity sets as tables
    internal class TablesDelegate : ODataTables, IDelegate, ITableLister
    {
        private string companyName;
        private string baseUrl;
        /// <summary>
        /// With UseSimpleNames, table names are made alphanumeric and kept unique through
        /// myregistery.
        /// </summary>
        private bool simpleNames;
        private bool isApiUrl;
        private ItemList<string> myregistery;

    #region Listing Methods
        public void Execute(IProvider provider)
        {
            ODataRequest request;
            string companyPath;
            SchemaInfo[] schemas;
            MetaInfo metaInfo;

            // An inactive provider gets no rows and no request.
            if(!ProviderState.IsActive(provider))
                return;

            request = new ODataRequest();
            base.Initialize(provider);
            cacheResults = false;
            base.isTableListing = true;
            request.LoadInputs(provider, this.inputs);
            serviceRoot = request.GetServiceRoot(provider);
            companyName = ODataRequest.GetCompanyName(provider, connection);

            // The url input must be present; an empty value stops the listing with an error.
            Tools.ThrowErrorWhenNullOrEmpty(baseUrl = this.inputs.Get("url"), "There was a problem when building the URL.");

            isApiUrl = ODataRequest.IsApiUrl(baseUrl);
            simpleNames = connection.GetPropertyBool("UseSimpleNames", false);
            if(simpleNames)
                myregistery = new ItemList<string>();

            if(!Tools.IsNullOrEmpty(companyName))
            {
                companyPath = ODataRequest.GetCompanyPath(provider, null, companyName, baseUrl);
                WriteTables(provider, ODataSchemas.GetMetadata(provider, this.inputs), companyName, companyPath);
            }
            else
            {
                try
                {
                    schemas = connection.GetSchemas("EvdeFen");
                    metaInfo = null;
                    for(int i = 0; i < schemas.Length; i++)
                    {
                        //The metadata is the same for every company
                        if(i == 0)
                            metaInfo = ODataSchemas.GetMetadata(provider, this.inputs);

                        companyPath = ODataRequest.GetCompanyPath(provider, schemas[i], schemas[i].GetName(), baseUrl);
                        if(simpleNames)
                            myregistery.Clear();

                        WriteTables(provider, metaInfo, schemas[i].GetName(), companyPath);
                    }
                }
                catch(Exception e)
                {
                    // Wraps any failure in the loop, including metadata and writing errors, as a
                    // 500 error; the single-company path above is not wrapped.
                    throw CommonHelper.Ex("500", @"An error occurred when retrieving the schemas. Error: {0}", Tools.toString(e), e);
                }
            }
        }

        public string GetContentType()
        {
            return "";
        }

        private void WriteTables(IProvider provider, MetaInfo metaInfo, string schemaName, string companyPath)
        {
            string url = baseUrl;
            // The trailing slash lets company paths and entity names be appended directly.
            if(!url.EndsWith("/"))
                url += "/";

            string href = "";
            string entity = "";
            string companyUrl;

            foreach(Schema schema in metaInfo.Schemas)
            foreach(EntityType entityType in schema.Entities)
            {
                entity = entityType.Name;
                companyUrl = url + (!Tools.IsNullOrEmpty(companyPath) ? companyPath : "");

                //These entity sets are not scoped to a company
                if(Tools.IsEqual(entity, "company") || Tools.IsEqual(entity, "companies") || Tools.IsEqual(entity, "subscriptions") || Tools.IsEqual(entity, "entitydefinitions"))
                    href = url + entity;
                else
                    href = companyUrl + Tools.Replace(Tools.URLEncode(Tools.Replace(entity, "'", "''")), "+", "%20");

                WriteTable(provider, href, schemaName, entity, companyUrl, isApiUrl);
            }
        }

        public void WriteTable(IProvider provider, string href, string schemaName, string entity, string companyUrl, bool includeParents)
        {
            provider.Set("BaseSchemaName", schemaName);
            // TableName is the unique simple name when simple names are on, while entity always
            // keeps the raw entity set name.
            provider.Set("TableName", simpleNames ? Tools.UniqueName(myregistery, Tools.ToAlphaNumericName(entity), true) : entity);
            provider.Set("other:TableHref", href);
            provider.Set("other:TableKind", "EntitySet");
            provider.Set("other:fullCompanyUrl", companyUrl);
            provider.Set("TableType", "TABLE");
            provider.Set("entity", entity);

            // At the call in WriteTables, includeParents is isApiUrl.
            if(includeParents)
            {
                ParentInfo parent = GetParentInfo(entity);
                if(parent != null)
                {
                    provider.Set("other:isParentKeyRequired", "true");
                    provider.Set("other:parentRequiredFieldName", parent.KeyField);
                    // Example: for salesInvoiceLines with company URL C these become C +
                    // salesInvoices/salesInvoiceLines and C +
                    // salesInvoices({DocumentId})/salesInvoiceLines, the braces holding the key
                    // field name.
                    provider.Set("other:expandFromParentsHref", companyUrl + parent.ParentSet + "/" + parent.ChildSet);
                    provider.Set("other:expandFromParentHref", companyUrl + parent.ParentSet + "({" + parent.KeyField + "})/" + parent.ChildSet);
                }
            }
            provider.Write();
        }

        public static ParentInfo GetParentInfo(string entity)
        {
            // Matching uses the lowered name, so case does not matter, and a null entity throws;
            // applyVendorEntries maps to the vendorPayments child set, so its links run through
            // vendorPaymentJournals and vendorPayments.
            switch(entity.ToLower())
            {
                case "salesinvoicelines":
                    return new ParentInfo(entity, "DocumentId", "salesInvoices");
                case "salesquotelines":
                    return new ParentInfo(entity, "DocumentId", "salesQuotes");
                case "salesorderlines":
                    return new ParentInfo(entity, "DocumentId", "salesOrders");
                case "salescreditmemolines":
                    return new ParentInfo(entity, "DocumentId", "salesCreditMemos");
                case "purchaseinvoicelines":
                    return new ParentInfo(entity, "DocumentId", "purchaseInvoices");
                case "generalledgerentryattachments":
                    return new ParentInfo(entity, "generalLedgerEntryNumber", "generalLedgerEntries");
                case "vendorpayments":
                    return new ParentInfo(entity, "journalId", "vendorPaymentJournals");
                case "applyvendorentries":
                    return new ParentInfo("vendorPayments", "journalId", "vendorPaymentJournals");
            }
            // Any other entity set has no parent, so no parent links are written for it.
            return null;
        }
    #endregion
    }

    // The parent entity set a child entity set has to be read through
    internal class ParentInfo
    {
        /// <summary>
        /// Entity set reached under the parent; it is the last segment of both parent hrefs.
        /// </summary>
        public string ChildSet;
        /// <summary>
        /// Name of the parent key; it is also the field marked as required and the placeholder
        /// inside braces in the single-parent href.
        /// </summary>
        public string KeyField;
        /// <summary>
        /// Entity set that holds the parent rows, placed right after the company URL.
        /// </summary>
        public string ParentSet;

        public ParentInfo()
        {
        }

        internal ParentInfo(string childSet, string keyField, string parentSet)
        {
            ChildSet = childSet;
            KeyField = keyField;
            ParentSet = parentSet;
        }
    }
}
