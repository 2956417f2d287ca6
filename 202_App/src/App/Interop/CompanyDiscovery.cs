/*
 * Lists the companies reachable through the configured service as schema rows, optionally narrowed
 * to one configured company. Execute either fetches the company set from the service or, when the
 * filter shortcut applies, builds a single row itself, then writes company id, company name,
 * schema and catalog values for each company through Cz and bf. BuildCatalogs runs the same
 * request through the context and folds each emitted row into a RecordRow, which TableDiscovery
 * consumes. The filterByCompany flag has to be set before Execute, which may then narrow it
 * further.
 */
namespace App.Interop
{
	// Executes service calls to enumerate Schemas (Companies).
	class CompanyDiscovery : BatchHelper, IBatchRequest
	{
		public void SetFilterByCompany(bool filter)
		{
			this.filterByCompany = filter;
		}
		public void Execute(IRequestContext context)
		{
			this.dgc = (ConnectionSettings)context.QD("connection");
			string companyName = BusinessCentralProvider.GetCompanyName(context, this.dgc);
			this.bv(context);
			BusinessCentralProvider provider = new BusinessCentralProvider();
			provider.ApplyConnectionSettings(context, this.i);
			
			StringHelper.Sr(this.i.vr("url"), "There was a problem when building the URL.");
			BusinessCentralProvider.ApiVersion apiVersion = BusinessCentralProvider.GetApiVersion(this.i.vr("url"));
			
			bool useSimpleNames = this.dgc.uJ("UseSimpleNames", false);
			IBatchResponse[] companies = null;

			// Filtering stays on only if Dt does not hold for the configured company name; without
			// one, every fetched company passes.
			this.filterByCompany = this.filterByCompany && !StringHelper.Dt(companyName);
			// Skipped when UseSimpleNames is on or apiVersion is the zero value, in which case all
			// companies are fetched and filtered in the loop below; the row built here carries an
			// empty id.
			if (this.filterByCompany && !useSimpleNames && (apiVersion != (BusinessCentralProvider.ApiVersion)0))
			{
				IBatchResponse row = context.be();
				row.YN("id", "");
				row.YN("name", companyName);
				companies = new IBatchResponse[] { row };
			}
			else
			{
				companies = this.FetchCompanies(context, apiVersion);
			}
			// One list serves the whole loop, so S sees the names already produced for earlier
			// companies.
			HeaderList<string> usedNames = new HeaderList<string>();
			foreach (IBatchResponse company in companies)
			{
				string name = company.vr("name");
				string schemaName = name;
				if (useSimpleNames)
				{
					schemaName = StringHelper.S(usedNames, StringHelper.Dy(name), true);
				}
				// With UseSimpleNames the comparison uses the derived name, not the raw company
				// name.
				if (this.filterByCompany && !StringHelper.xA(schemaName, companyName))
				{
					continue;
				}

				context.Cz("other:companyId", company.vr("id"));
				context.Cz("other:companyName", name);
				context.Cz("BaseSchemaName", schemaName);
				context.Cz("BaseCatalogName", this.dgc.rz()); // Use the catalog name in the connection properties
				// Reached once per company that passes the filter, after all four values are set.
				context.bf();
			}
		}

		private IBatchResponse[] FetchCompanies(IRequestContext context, BusinessCentralProvider.ApiVersion apiVersion)
		{
			this.i.YN("urltype", "search");
			// apiVersion 1 uses the entity set name Company; any other value uses companies.
			this.i.YN("entityset", apiVersion == (BusinessCentralProvider.ApiVersion)1 ? "Company" : "companies");
			try
			{
				return context.Yu(new tLz(), this.i);
			}
			catch (System.Exception e)
			{
				// Any failure from Yu is rethrown as a 500 error whose text carries ts(e), with e
				// passed along as a further format argument.
				throw ErrorDefaults.CreateException("500", "An error occurred when retrieving the schemas. Error: {0}", new object[] { StringHelper.ts(e), e });
			}
		}
		public static RecordRow[] GetCatalogs(IRequestContext context)
		{
			return CompanyDiscovery.BuildCatalogs(context, false);
		}
		public static RecordRow[] BuildCatalogs(IRequestContext context, bool filter)
		{
			// The discovery is always told to filter; it only narrows when a company name is
			// configured, as decided in Execute.
			CompanyDiscovery discovery = new CompanyDiscovery();
			discovery.SetFilterByCompany(true);
			IBatchResponse[] rows = context.Yu(discovery, context.be());
			RecordRow[] catalogs = new RecordRow[rows.Length];
			for (int index = 0; index < rows.Length; index++)
			{
				IBatchResponse row = rows[index];
				// values alternates column name and value, e.g. BaseSchemaName, S1,
				// BaseCatalogName, C1 and so on, in the order bA returns the names.
				HeaderList<string> values = new HeaderList<string>();
				foreach (string name in row.bA())
				{
					values.Add(name);
					values.Add(row.vr(name));
				}
				catalogs[index] = new RecordRow(row.vr("BaseCatalogName"), row.vr("BaseSchemaName"), values);
			}
			return catalogs;
		}
		
		public string GetNullValue()
		{
			string returnObject = null;
			return returnObject;
		}
		/// <summary>
		/// Defaults to false; only SetFilterByCompany and Execute write it.
		/// </summary>
		private bool filterByCompany = false;
	}
}
