using System;

namespace App.Buffers {
	//builds the columns of the account combinations list by sampling its rows,
	//and adds the effective date parameter to the effective dated tables
	internal class AccountCombinationsBuilder : CatalogResourceBuilder {
		/// <summary>
		/// Set after the base build, so it is still false during the base describe callback.
		/// </summary>
		private bool isAccountCombinations; //true for the accountCombinationsLOV table

		public override void BuildCatalog(IRequestContext b, IRequestTarget c, RequestContext d) {
			// The base build runs first; its columns are cleared below when this table needs
			// different ones.
			base.BuildCatalog(b, c, d);
			//set the flag using the table name
			isAccountCombinations = StringHelper.si(resource.R(), "accountCombinationsLOV");
			if (isAccountCombinations) {
				IRowSource request = d.GetRequest();

				int rowsToScan = b.Gk("RowScanDepth", 1000);
				int limit = 0;
				base.entries.Clear();
				// Rows are fetched in pages of up to 100 until RowScanDepth rows have come back
				// through the callback. A page that returns no rows leaves rowCount unchanged and
				// ends the loop.
				while (rowCount < rowsToScan) {
					int top = Math.Min(rowsToScan - rowCount, 100);
					int countBefore = rowCount;
					scanningRows = true;
					ResourceDescriptor existingFu = RestDataService.CreateSqlQuery(request, this, "/json/items", false);
					RestDataService.ExecuteQuery(b, existingFu, "accountCombinationsLOV?limit=" + top + "&offset=" + limit, true);
					if (rowCount == countBefore) {
						break;
					}
					limit += 100;
				}
				ColumnMetadataWriter.WriteColumns(base.entries, request);
			} else {
				//if the table is effective dated, add the effectiveDate column to it
				if (StringHelper.bi(effectiveDatedTables, StringHelper.ye(resource.yd(RestDataService.ActualTableNameAnnotation), ".")[0], false)) {
					base.entries.Clear();
					AddColumnWithOptions("EffectiveDate", false, "date", "effectiveDate", "effectiveDate", "This query parameter is used to fetch resources which are effective dated as of the specified start date.", true, "=", false, true, false, true, null, false);
					ColumnMetadataWriter.WriteColumns(base.entries, d.GetRequest());
				}
			}
		} //BuildCatalog

		public override void AddColumnDefinitions(IRowSource b) {
			// While scanning, each returned row adds any key not seen before as a string column.
			// So the columns are the union of the keys over the sampled rows.
			if (scanningRows && isAccountCombinations) {
				//increase the count value
				rowCount++;
				IRowResult fu = b.fG();
				string[] keys = fu.fy();
				foreach (string key in keys) {
					//skip the columns already added, the '@context' columns and the internal columns
					if (!(attributeNames.Contains(StringHelper.RW(key)) || StringHelper.bb(key, "@context", true)) && !StringHelper.sQ(new string[]{"_op","operationname","tablename","schemaname"}, key)) {
						AddAttributeColumn(key, false, "string", key, null, key, false, "", false, false, false, false);
					}
				} //for loop for iterating through the keys
			} else {
				//call the super class method to do normal processing
				base.AddColumnDefinitions(b);
			}
		} //AddColumnDefinitions

		protected internal override void AddColumn(string n, bool isJoinName, string ty, string ph, string val, string dsc, bool hidden, string queryable, bool updatable, bool isimplename, bool discriminatorColumn, bool hasAdditionalProperties, string format, bool caseinsensitivecomparison, string actualTerm) {
			//check if the table is requisitionproductdetails & column is currencyunitprice
			if ((StringHelper.si(resource.R(), "RequisitionProductDetails") && StringHelper.si(n, "CurrencyUnitPrice"))) {
				// This one column is always typed decimal, whatever type the definition gives.
				base.AddColumn(n, isJoinName, "decimal", ph, val, dsc, hidden, queryable, updatable, isimplename, discriminatorColumn, hasAdditionalProperties, format, caseinsensitivecomparison, actualTerm);
			} else {
				//call super for normal procesing.
				base.AddColumn(n, isJoinName, ty, ph, val, dsc, hidden, queryable, updatable, isimplename, discriminatorColumn, hasAdditionalProperties, format, caseinsensitivecomparison, actualTerm);
			}
		} //AddColumn

		private int rowCount = 0; //count number of rows for limiting sake
		//true while the rows of the account combinations list are scanned
		private bool scanningRows = false;

		//this is the list of tables that get the effective date parameter
		private string[] effectiveDatedTables = new string[]{"purchaseOrders","approvedSupplierListSourceDocuments","complianceChecklistTemplates","complianceChecklists","contentZones","draftPurchaseOrders","draftSupplierNegotiationResponses","procurementApprovedSupplierListEntries","publicShoppingListLines","publicShoppingLists","purchaseAgreements","purchaseOrderSchedules","purchaseRequisitions","purchasingDocumentHistoryDetails","requisitionPreferences","requisitionProcessingRequests","shoppingCatalogSmartFormDetails","supplierNegotiationResponses","supplierNegotiations","workConfirmations","buyersLOV","purchaseOrdersLOV","supplierNegotiationsLOV","debitAuthorizations","expenseCashAdvances","expenseDelegations","expenseReports","expenses","fedBudgetExecutionControls","invoices","jointVentureSLATransactions","jointVentureTransactions","payablesTaxReportingEntities","finBusinessUnitsLOV"};
	}
}
