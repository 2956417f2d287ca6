/*
 * Writes one schema row for each company, with its id, name and catalog. Execute reads the
 * configured company and the service URL, detects the endpoint type from the URL and takes one of
 * three paths: simple names, a single configured company, or every company listed from the
 * service. ListSchemas queries the company entity set named for the endpoint type, and
 * GetCompanyId uses it to find one company's id on API endpoints.
 */
namespace EvdeFen.Ddo.DynamicsNA
{
	using System;
	using System.Data;
	using System.Data.Common;
	using EvdeFen.Ddo.DynamicsNA.Utilities;

    // Lists the companies as schemas
    class SchemasDelegate : ODataSchemas, IDelegate
    {
    #region Listing Methods
        public void Execute(IProvider listingProvider)
        {
            connection = (Connection)listingProvider.GetValue("connection");
            string myCompany = ODataRequest.GetCompanyName(listingProvider, connection);
            base.Initialize(listingProvider);

            string baseUrl;
            ODataRequest request = new ODataRequest();
            request.LoadInputs(listingProvider, this.inputs);
            Tools.ThrowErrorWhenNullOrEmpty(baseUrl = this.inputs.Get("url"), "There was a problem when building the URL.");

            ODataRequest.EndpointType endpoint = ODataRequest.GetEndpointType(baseUrl);

            ParameterSet[] sbuservals;
            // With simple names, each company gets a unique alphanumeric name in listing order,
            // and a configured company is matched against that simple name, not the raw name.
            if(connection.GetPropertyBool("UseSimpleNames", false))
            {
                ItemList<string> schemaValues = new ItemList<string>();

                sbuservals = ListSchemas(listingProvider, endpoint);
                foreach(ParameterSet sb in sbuservals)
                {
                    string companyName = sb.Get("name");
                    // The name is registered before the filter below, so a company's simple name
                    // does not depend on whether a company is configured.
                    string finalizedName = Tools.UniqueName(schemaValues, Tools.ToAlphaNumericName(companyName), true);

                    //When myCompany it's set, then we only want to give out one schema (profile)
                    if((myCompany != null) && (!Tools.IsEqual(myCompany, finalizedName)))
                        continue;

                    listingProvider.Set("other:companyId", sb.Get("id"));
                    listingProvider.Set("other:companyName", companyName); 
                    listingProvider.Set("BaseSchemaName", finalizedName);
                    listingProvider.Set("BaseCatalogName", connection.GetCatalog());
                    listingProvider.Write();
                }
            }
            else if(!Tools.IsNullOrEmpty(myCompany))
            {
                // A configured company without simple names is written without listing; only API
                // endpoints spend a request to look up its id, and other endpoints get an empty
                // id.
                listingProvider.Set("other:companyId", (endpoint == ODataRequest.EndpointType.Api) ? GetCompanyId(listingProvider, myCompany) : "");
                listingProvider.Set("BaseCatalogName", connection.GetCatalog());
                listingProvider.Set("BaseSchemaName", myCompany);
                listingProvider.Set("other:companyName", myCompany);
                listingProvider.Write();
            }
            else
            {
                sbuservals = ListSchemas(listingProvider, endpoint);
                foreach(ParameterSet sb in sbuservals)
                {
                    myCompany = sb.Get("name");
                    listingProvider.Set("BaseCatalogName", connection.GetCatalog());
                    listingProvider.Set("BaseSchemaName", myCompany);
                    listingProvider.Set("other:companyId", sb.Get("id"));
                    listingProvider.Set("other:companyName", myCompany);
                    listingProvider.Write();
                }
            }

        }

        private ParameterSet[] ListSchemas(IProvider listingProvider, ODataRequest.EndpointType endpoint)
        {
            this.inputs.Set("urltype", "search");
            // ODataV4 endpoints expose the companies as Company and all others as companies;
            // inputs is changed in place, so urltype and entityset stay set after this call.
            this.inputs.Set("entityset", endpoint == ODataRequest.EndpointType.ODataV4 ? "Company" : "companies");

            try
            {
                return listingProvider.ListSource(new ODataSource(), this.inputs);
            }
            catch (Exception e)
            {
                throw CommonHelper.Ex("500", @"An error occurred when retrieving the schemas. Error: {0}", Tools.toString(e), e);
            }
        }

        private string GetCompanyId(IProvider listingProvider, string myCompany)
        {
            ParameterSet[] schematab = ListSchemas(listingProvider, ODataRequest.EndpointType.Api);
            foreach(ParameterSet sb in schematab)
            {
                string mySchemaName = sb.Get("name");
                // A company given by its id also matches, so that id is returned unchanged.
                if(Tools.IsEqual(myCompany, mySchemaName) || Tools.IsEqual(myCompany, sb.Get("id")))
                {
                    return sb.Get("id");
                }
            }
            // No match by name or id is an error, not an empty id.
            throw CommonHelper.Ex("500", @"Unable to find the Id for the '{0} company.", myCompany);
        }

        public string GetContentType()
        {
            // Returns null, while the other delegates return an empty string.
            return null; 
        }
    #endregion
	}
}
