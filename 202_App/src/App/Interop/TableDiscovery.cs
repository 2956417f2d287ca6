/*
 * Emits one table row per entity set per company, together with the href metadata that later table
 * requests read. Execute checks nD, applies the connection settings, asks CompanyDiscovery for the
 * companies and loads the entity sets once through IE, then calls AddTables for each company.
 * AddTables builds each entity set's href, either at the service root or under the company prefix.
 * AddTableEntry writes the row and, for company-based services, adds parent-navigation metadata
 * from GetParentInfo and a mapping from lowercased entity id to table name. After all companies
 * are done, the mapping is stored under tablemappingskey, where InsertTable, NavigationTable and
 * SnapshotTable read it.
 */
using System;

namespace App.Interop
{
	class TableDiscovery : tch, IBatchRequest, IResultConsumer
	{
		private string serviceUrl;

		private bool useSimpleNames;

		private bool companyBased;

		private HeaderList<string> usedNames;

		public void Execute(IRequestContext context)
		{
			// Nothing is emitted when nD returns false for the context.
			if (!DataAccessHelper.nD(context))
			{
				return;
			}

			BusinessCentralProvider provider = new BusinessCentralProvider();
			this.bv(context);
			this.g = false;
			this.dga = true;
			provider.ApplyConnectionSettings(context, this.i);
			this.dgd = provider.GetODataVersion(context);
			StringHelper.Sr(this.serviceUrl = this.i.vr("url"), "There was a problem when building the URL.");
			// Decides for every entry whether parent metadata and table mappings are written.
			this.companyBased = BusinessCentralProvider.IsModernApi(this.serviceUrl);
			this.useSimpleNames = this.dgc.uJ("UseSimpleNames", false);
			// usedNames exists only with UseSimpleNames and is only touched under that same check.
			if (this.useSimpleNames)
			{
				this.usedNames = new HeaderList<string>();
			}

			RecordRow[] companies = CompanyDiscovery.GetCatalogs(context);
			if (companies.Length > 0)
			{
				// Fetched once and reused for every company.
				tWa entities = BatchHelper.IE(context, this.i);

				for (int index = 0; index < companies.Length; index++)
				{
					if (this.useSimpleNames)
					{
						// Cleared per company, so S only sees names already produced for the
						// current company.
						this.usedNames.Clear();
					}
					this.AddTables(context, entities, companies[index]);
				}
				// Skipped when no company was found, so no mapping is stored in that case.
				DataAccessHelper.d(DataAccessHelper.nh(this.C), "tablemappingskey", this.tableMappings);
			}

		}

		public string GetNullValue()
		{
			string returnObject = "";
			return returnObject;
		}

		private void AddTables(IRequestContext context, tWa entities, RecordRow company)
		{
			string companyPrefix = BusinessCentralProvider.BuildCompanyPrefix(company, this.serviceUrl);
			string baseUrl = this.serviceUrl;
			// Ensures a single slash between the service URL and the entity name or company
			// prefix.
			if (!baseUrl.EndsWith("/"))
			{
				baseUrl += "/";
			}
			string tableHref = "";
			string entityName = "";

			foreach (tau container in entities.l)
			{
				foreach (tWf entitySet in container.B)
				{
					entityName = entitySet.J;
					string companyUrl = baseUrl + (!StringHelper.Dt(companyPrefix) ? companyPrefix : "");
					// These four entity sets, matched through xA, sit at the service root rather
					// than under the company prefix.
					if (StringHelper.xA(entityName, "company") || StringHelper.xA(entityName, "companies") || StringHelper.xA(entityName, "subscriptions") || StringHelper.xA(entityName, "entitydefinitions"))
					{
						tableHref = baseUrl + entityName;
					}
					else
					{
						// Other sets go under the company URL; the name passes through Xb with '
						// and '' before Dp, and through Xb with + and %20 after it.
						tableHref = companyUrl + StringHelper.Xb(StringHelper.Dp(StringHelper.Xb(entityName, "'", "''")), "+", "%20");
					}
					// entityId falls back to an empty string when the set has no d.
					this.AddTableEntry(context, tableHref, company, entityName, companyUrl, this.companyBased, entitySet.d == null ? "" : entitySet.d.J);
				}
			}
		}

		public void AddTableEntry(IRequestContext context, string tableHref, RecordRow company, string tableName, string companyUrl, bool isCompanyBased, string entityId)
		{
			context.Cz("BaseSchemaName", company.y());
			// Only TableName is simplified; the entity value and the table mapping keep the raw
			// name.
			context.Cz("TableName", useSimpleNames ? StringHelper.S(this.usedNames, StringHelper.Dy(tableName), true) : tableName);
			context.Cz("other:TableHref", tableHref);
			context.Cz("other:TableKind", "EntitySet");
			context.Cz("other:fullCompanyUrl", companyUrl);
			context.Cz("other:companyId", company.tg("other:companyId"));
			context.Cz("other:companyName", company.tg("other:companyName"));
			context.Cz("TableType", "TABLE");
			context.Cz("entity", tableName);

			if (isCompanyBased)
			{
				ParentTableInfo parent = TableDiscovery.GetParentInfo(tableName);
				if (parent != null)
				{
					// Read back by ParentKeyTable.CY and VendorPaymentsTable.ResolveParentHref.
					context.Cz("other:isParentKeyRequired", "true");
					// Only dimensionsetlines supplies SelectColumns, so every other table with
					// parent info gets id.
					context.Cz("other:selectrequired", parent.SelectColumns == null ? "id" : parent.SelectColumns);
					if (parent.ParentFieldName != null)
					{
						context.Cz("other:parentRequiredFieldName", parent.ParentFieldName);
					}
					if (parent.ParentSetName != null)
					{
						// With companyUrl U/ and salesInvoiceLines this gives
						// U/salesInvoices/salesInvoiceLines and
						// U/salesInvoices({DocumentId})/salesInvoiceLines; VendorPaymentsTable
						// later substitutes the placeholder.
						context.Cz("other:expandFromParentsHref", companyUrl + parent.ParentSetName + "/" + parent.EntityName);
						context.Cz("other:expandFromParentHref", companyUrl + parent.ParentSetName + "({" + parent.ParentFieldName + "})/" + parent.EntityName);
					}
					if (parent.InsertColumns != null)
					{
						context.Cz("other:insertrequiredcolumns", parent.InsertColumns);
					}
					if (parent.UpdateColumns != null)
					{
						context.Cz("other:updaterequiredcolumns", parent.UpdateColumns);
					}
					if (parent.DeleteColumns != null)
					{
						context.Cz("other:deleterequiredcolumns", parent.DeleteColumns);
					}
				}
				// Written for each company-based entry, whether or not it has parent info.
				this.tableMappings.n(entityId.ToLower(), tableName);
			}
			context.bf();
		}
		public static ParentTableInfo GetParentInfo(string tableName)
		{
			ParentTableInfo info = null;
			// Matching is on the lowercased name, and unknown names return null; every case sets
			// EntityName from tableName except applyvendorentries.
			switch (tableName.ToLower())
			{
				case "salesinvoicelines":
					{
						info = new ParentTableInfo();
						info.EntityName = tableName;
						info.ParentFieldName = "DocumentId";
						info.ParentSetName = "salesInvoices";
						break;
					}
				case "salesquotelines":
					{
						info = new ParentTableInfo();
						info.EntityName = tableName;
						info.ParentFieldName = "DocumentId";
						info.ParentSetName = "salesQuotes";
						break;
					}
				case "salesorderlines":
					{
						info = new ParentTableInfo();
						info.EntityName = tableName;
						info.ParentFieldName = "DocumentId";
						info.ParentSetName = "salesOrders";
						break;
					}
				case "salescreditmemolines":
					{
						info = new ParentTableInfo();
						info.EntityName = tableName;
						info.ParentFieldName = "DocumentId";
						info.ParentSetName = "salesCreditMemos";
						break;
					}
				case "purchaseinvoicelines":
					{
						info = new ParentTableInfo();
						info.EntityName = tableName;
						info.ParentFieldName = "DocumentId";
						info.ParentSetName = "purchaseInvoices";
						break;
					}
				case "generalledgerentryattachments":
					{
						info = new ParentTableInfo();
						info.EntityName = tableName;
						info.ParentFieldName = "generalLedgerEntryNumber";
						info.ParentSetName = "generalLedgerEntries";
						break;
					}
				case "vendorpayments":
					{
						info = new ParentTableInfo();
						info.EntityName = tableName;
						info.ParentFieldName = "journalId";
						info.ParentSetName = "vendorPaymentJournals";
						break;
					}
				case "applyvendorentries":
					{
						info = new ParentTableInfo();
						// applyVendorEntries is reached through vendorPayments under
						// vendorPaymentJournals, so its hrefs end in vendorPayments.
						info.EntityName = "vendorPayments";
						info.ParentFieldName = "journalId";
						info.ParentSetName = "vendorPaymentJournals";
						break;
					}
				case "dimensionsetlines":
					{
						info = new ParentTableInfo();
						info.EntityName = tableName;
						// No parent navigation: instead of hrefs it supplies column lists for
						// select, insert, update and delete.
						info.ParentFieldName = null;
						info.ParentSetName = null;
						info.SelectColumns = "parentId,parentType";
						info.InsertColumns = "parentId,parentType";
						info.UpdateColumns = "id,parentId,parentType";
						info.DeleteColumns = "id,parentId,parentType";
						break;
					}
			}
			return info;
		}
		/// <summary>
		/// Collected across all companies and stored once at the end of Execute.
		/// </summary>
		private KeyValueStore<string, string> tableMappings = new KeyValueStore<string,string>();
	}
}
