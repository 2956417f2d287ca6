/*
 * Looks up custom field definitions in two stages: it first gathers references to custom fields,
 * then fetches the full definition for each reference and writes one output row per definition. If
 * the request has no custom field type, or has no internal id in either form, references are
 * listed per customization type: the fixed list of eight, or the single given type. Otherwise
 * references are built straight from the given type, internal ids and script ids. Both stages call
 * d with this as the last argument. GT appends each result it receives to C, and C is cleared
 * before each call and read after it.
 */
namespace dno230Y {
	/// <summary>
	/// Methods for retrieving custom field definitions.
	/// </summary>
	internal class qmI : qmf, Vc, Aey {
		public string GD() {
			return "";
		}

		public void FE(hKf request) {
			J(request);
			
			// Internalid and scriptid are each read both as a single value and as an array, and
			// later steps accept either form.
			string customFieldType = yX.GG(Y.b().hm(), "customfieldtype");
			string internalId = yX.GG(Y.b().hm(), "internalid");
			Ame[] internalIds = qmf.TT(Y.b().hm(), "internalid");
			string scriptId = yX.GG(Y.b().hm(), "scriptid");
			Ame[] scriptIds = qmf.TT(Y.b().hm(), "scriptid");
			
			qhu<string> fieldTypes = new qhu<string>();
			
			// Listing runs when no type is given or no internal id is given in either form.
			// Example: customfieldtype with no internalid lists only that type, while
			// customfieldtype together with an internalid skips listing and goes to the else
			// branch.
			if (customFieldType == null || (internalId == null && internalIds == null)) {
				string[] customizationTypes = new string[] {"crmCustomField", "entityCustomField", "itemCustomField", "itemNumberCustomField", "itemOptionCustomField", "otherCustomField", "transactionBodyCustomField", "transactionColumnCustomField"};
				if (customFieldType != null) {
					customizationTypes = new string[] {customFieldType};
				}
				
				// The four reference keys are cleared so the listing calls run without them; the
				// loop below fills them again from the listed rows.
				dhh.jK("basereftype");
				dhh.jK("type");
				dhh.jK("internalid");
				dhh.jK("scriptid");
				
				qhu<qeR> references = new qhu<qeR>();
				foreach (string customizationType in customizationTypes) {
					// Customizationtype is replaced on each pass, so each listing call sees only
					// the current type, and includeinactives is false for every call.
					dhh.PP("customizationtype", customizationType);
					dhh.PP("includeinactives", "false");
					
					// C is cleared before each type's call, so CollectRows copies only the rows
					// from this pass and no rows left from the previous type.
					C.Clear();
					
					d(new qye(), request, dhh, this);

					// Rows must be copied and tagged here, because the next pass clears C.
					CollectRows(references, C, customizationType);
				}
				for (int i = 0; i < references.C(); i++) {
					qeR reference = references.f(i);
					
					// The '#'-suffixed keys receive one entry per reference. Type comes from the
					// customFieldType tag added by CollectRows; internal id and script id come
					// from the customizationref_ columns.
					dhh.PP("basereftype#", "CustomizationRef");
					dhh.PP("type#", reference.jQ("customFieldType"));
					dhh.PP("internalid#", reference.jQ("customizationref_internalid"));
					dhh.PP("scriptid#", reference.jQ("customizationref_scriptid"));
					
					// FieldTypes keeps the same order as the reference entries, because
					// WriteFields matches them to fetched rows by position.
					fieldTypes.Add(reference.jQ("customFieldType"));

					// References are sent in batches of 1000. Example: with 2500 references,
					// WriteFields runs at i = 999 and i = 1999, and the last 500 are written after
					// the loop.
					if ((i + 1) % 1000 == 0) {
						WriteFields(fieldTypes);
						fieldTypes.Clear();
						
						// After each batch, fieldTypes and the four keys are reset, so the next
						// batch starts with no references.
						dhh.jK("basereftype");
						dhh.jK("type");
						dhh.jK("internalid");
						dhh.jK("scriptid");
					}
				}

				// This final call writes the last partial batch, and runs only while basereftype
				// still reports entries.
				if (dhh.jh("basereftype") > 0)
					WriteFields(fieldTypes);
			} else {
				// ReferenceCount sets how many basereftype/type pairs are added below; it defaults
				// to 1 for a single internal id.
				int referenceCount = 1; 
				if (internalId != null || internalIds != null) {
					if (internalId != null) {
						// A single internalid takes precedence over the array form.
						dhh.PP("internalid", internalId);
					} else {
						referenceCount = 0;
						// Every array element is counted, but only elements that are Ayt and have
						// a non-null BU().QE(null) are added as internalid entries.
						for (int i = 0; i < internalIds.Length; i++) {
							referenceCount++;
							if (internalIds[i] is Ayt && ((Ayt)internalIds[i]).BU().QE(null) != null)
								dhh.PQ("internalid", ((Ayt)internalIds[i]).BU().QE(null));
						}
					}
				} else {
					dhh.PP("internalid", "");
				}
				
				// Script ids follow the same single-or-array rule as internal ids, but they do not
				// affect referenceCount; an empty scriptid is set when neither form is present.
				if (scriptId != null || scriptIds != null) {
					if (scriptId != null) {
						dhh.PP("scriptid", scriptId);
					} else {
						for (int i = 0; i < scriptIds.Length; i++) {
							if (scriptIds[i] is Ayt && ((Ayt)scriptIds[i]).BU().QE(null) != null)
								dhh.PQ("scriptid", ((Ayt)scriptIds[i]).BU().QE(null));
						}
					}
				} else {
					dhh.PP("scriptid", "");
				}

				// An empty internalIds array leaves the count at 0, so it is raised to 1 and at
				// least one reference pair is built.
				if (referenceCount == 0)
					referenceCount = 1;
				
				// One basereftype and type entry is added per reference, all with the given type.
				// Example: three internal ids give three CustomizationRef/type pairs, and
				// fieldTypes holds the type three times.
				for (int i = 0; i < referenceCount; i++) {
					dhh.PQ("basereftype", "CustomizationRef");
					dhh.PQ("type", customFieldType);
					fieldTypes.Add(customFieldType);
				}
				
				// Direct lookups are written in a single call with no 1000-reference batching.
				WriteFields(fieldTypes);
			}
		}
		
		/// <summary>
		/// Fetches definitions for the reference keys currently set on dhh, then writes one output
		/// row per fetched row in C, mapping row keys to fixed output column names.
		/// </summary>
		private void WriteFields(qhu<string> fieldTypes) {
			// These five list names match the five *Aggregate columns written at the end of each
			// row.
			dhh.PP("listnames", "deptAccessList,itemsList,roleaccesslist,subAccessList,translationsList");
			
			C.Clear();
			
			// Unlike the listing calls, this call passes c rather than the request.
			d(new qyq(), c, dhh, this);
			
			for (int j = 0; j < C.C(); j++) {
				qeR row = C.f(j);
				
				// Output names do not always match the row keys; for example, Internalid is taken
				// from searchrow_internalid.
				c.NB("Internalid", row.jQ("searchrow_internalid"));

				c.NB("Scriptid", row.jQ("scriptid"));
				c.NB("Label", row.jQ("Label"));
				c.NB("Description", row.jQ("description"));	
				c.NB("Help", row.jQ("Help"));
				// The j-th fetched row is given the j-th requested type, so this depends on rows
				// coming back in reference order; rows past the end of fieldTypes get null.
				c.NB("CustomFieldType", j < fieldTypes.C() ? fieldTypes.f(j) : null);
				c.NB("AccessLevel", row.jQ("AccessLevel"));
				c.NB("CheckSpelling", row.jQ("CheckSpelling"));
				c.NB("DefaultChecked", row.jQ("DefaultChecked"));	
				c.NB("DefaultSelection_InternalId", row.jQ("DefaultSelection_InternalId"));
				c.NB("DefaultSelection_Name", row.jQ("DefaultSelection_Name"));
				c.NB("DefaultValue", row.jQ("DefaultValue"));
				c.NB("DisplayType", row.jQ("DisplayType"));
				c.NB("DynamicDefault", row.jQ("DynamicDefault"));
				c.NB("FieldType", row.jQ("FieldType"));
				c.NB("GlobalSearch", row.jQ("GlobalSearch"));
				c.NB("IsFormula", row.jQ("IsFormula"));
				c.NB("IsMandatory", row.jQ("IsMandatory"));
				c.NB("IsParent", row.jQ("IsParent"));
				c.NB("ItemSubType", row.jQ("ItemSubType"));
				c.NB("MaxLength", row.jQ("MaxLength"));
				c.NB("MaxValue", row.jQ("MaxValue"));
				c.NB("MinValue", row.jQ("MinValue"));
				c.NB("Owner_Name", row.jQ("Owner_Name"));
				c.NB("Owner_InternalId", row.jQ("Owner_InternalId"));
				c.NB("SelectRecordType_InternalId", row.jQ("SelectRecordType_InternalId"));
				c.NB("SelectRecordType_Name", row.jQ("SelectRecordType_Name"));
				c.NB("StoreValue", row.jQ("StoreValue"));
				c.NB("ShowInList", row.jQ("ShowInList"));
				c.NB("Subtab_Name", row.jQ("Subtab_Name"));
				c.NB("Subtab_InternalId", row.jQ("Subtab_InternalId"));
				c.NB("RecType_InternalId", row.jQ("RecType_InternalId"));
				c.NB("RecType_Name", row.jQ("RecType_Name"));
				c.NB("AvailableExternally", row.jQ("AvailableExternally"));		
				c.NB("AppliesToContact", row.jQ("AppliesToContact"));					
				c.NB("AppliesToTask", row.jQ("AppliesToTask"));								
				c.NB("AppliesToMfgProjectTask", row.jQ("AppliesToMfgProjectTask"));						
				c.NB("AppliesToProjectTask", row.jQ("AppliesToProjectTask"));								
				c.NB("AppliesToPhoneCall", row.jQ("AppliesToPhoneCall"));							
				c.NB("AppliesToEvent", row.jQ("AppliesToEvent"));										
				c.NB("AppliesToCase", row.jQ("AppliesToCase"));									
				c.NB("AppliesToCampaign", row.jQ("AppliesToCampaign"));									
				c.NB("AppliesPerKeyword", row.jQ("AppliesPerKeyword"));									
				c.NB("AppliesToSolution", row.jQ("AppliesToSolution"));									
				c.NB("AppliesToAllItems", row.jQ("AppliesToAllItems"));									
				c.NB("AppliesToSerialized", row.jQ("AppliesToSerialized"));										
				c.NB("AppliesToStatement", row.jQ("AppliesToStatement"));											
				c.NB("AppliesToLots", row.jQ("AppliesToLots"));										
				c.NB("AppliesToGiftCerts", row.jQ("AppliesToGiftCerts"));											
				c.NB("AppliesToInventory", row.jQ("AppliesToInventory"));												
				c.NB("AppliesToService", row.jQ("AppliesToService"));										
				c.NB("AppliesToOtherCharge", row.jQ("AppliesToOtherCharge"));												
				c.NB("AppliesToGroup", row.jQ("AppliesToGroup"));										
				c.NB("AppliesToKit", row.jQ("AppliesToKit"));											
				c.NB("AppliesToItemAssembly", row.jQ("AppliesToItemAssembly"));													
				c.NB("AppliesToCustomer", row.jQ("AppliesToCustomer"));											
				c.NB("AppliesToProject", row.jQ("AppliesToProject"));												
				c.NB("AppliesToVendor", row.jQ("AppliesToVendor"));												
				c.NB("AppliesToEmployee", row.jQ("AppliesToEmployee"));												
				c.NB("AppliesToOtherName", row.jQ("AppliesToOtherName"));												
				c.NB("AppliesToPartner", row.jQ("AppliesToPartner"));											
				c.NB("AppliesToWebSite", row.jQ("AppliesToWebSite"));												
				c.NB("AppliesToPriceList", row.jQ("AppliesToPriceList"));												
				c.NB("AppliesToIssue", row.jQ("AppliesToIssue"));												
				c.NB("BodyPurchase", row.jQ("BodyPurchase"));										
				c.NB("BodySale", row.jQ("BodySale"));										
				c.NB("BodyOpportunity", row.jQ("BodyOpportunity"));											
				c.NB("BodyJournal", row.jQ("BodyJournal"));										
				c.NB("BodyExpenseReport", row.jQ("BodyExpenseReport"));												
				c.NB("BodyStore", row.jQ("BodyStore"));										
				c.NB("BodyTransferOrder", row.jQ("BodyTransferOrder"));												
				c.NB("BodyItemReceipt", row.jQ("BodyItemReceipt"));												
				c.NB("BodyItemReceiptOrder", row.jQ("BodyItemReceiptOrder"));												
				c.NB("BodyItemFulfillment", row.jQ("BodyItemFulfillment"));													
				c.NB("BodyItemFulfillmentOrder", row.jQ("BodyItemFulfillmentOrder"));														
				c.NB("BodyInventoryAdjustment", row.jQ("BodyInventoryAdjustment"));														
				c.NB("BodyAssemblyBuild", row.jQ("BodyAssemblyBuild"));												
				c.NB("BodyPrintFlag", row.jQ("BodyPrintFlag"));											
				c.NB("BodyPickingTicket", row.jQ("BodyPickingTicket"));											
				c.NB("BodyPrintPackingSlip", row.jQ("BodyPrintPackingSlip"));												
				c.NB("BodyCustomerPayment", row.jQ("BodyCustomerPayment"));												
				c.NB("BodyVendorPayment", row.jQ("BodyVendorPayment"));												
				c.NB("BodyDeposity", row.jQ("BodyDeposity"));										
				c.NB("BodyBom", row.jQ("BodyBom"));									
				c.NB("BodyPrintStatement", row.jQ("BodyPrintStatement"));										
				c.NB("ColExpense", row.jQ("ColExpense"));									
				c.NB("ColPurchase", row.jQ("ColPurchase"));									
				c.NB("ColSale", row.jQ("ColSale"));									
				c.NB("ColOpportunity", row.jQ("ColOpportunity"));										
				c.NB("ColStore", row.jQ("ColStore"));									
				c.NB("ColStoreHidden", row.jQ("ColStoreHidden"));											
				c.NB("ColJournal", row.jQ("ColJournal"));									
				c.NB("ColBuild", row.jQ("ColBuild"));									
				c.NB("ColExpenseReport", row.jQ("ColExpenseReport"));											
				c.NB("ColTime", row.jQ("ColTime"));									
				c.NB("ColTransferOrder", row.jQ("ColTransferOrder"));											
				c.NB("ColItemReceipt", row.jQ("ColItemReceipt"));												
				c.NB("ColItemReceiptOrder", row.jQ("ColItemReceiptOrder"));												
				c.NB("ColItemFulfillment", row.jQ("ColItemFulfillment"));													
				c.NB("ColItemFulfillmentOrder", row.jQ("ColItemFulfillmentOrder"));														
				c.NB("ColPrintFlag", row.jQ("ColPrintFlag"));										
				c.NB("ColPickingTicket", row.jQ("ColPickingTicket"));											
				c.NB("ColPackingSlip", row.jQ("ColPackingSlip"));											
				c.NB("ColReturnForm", row.jQ("ColReturnForm"));											
				c.NB("ColStoreWithGroups", row.jQ("ColStoreWithGroups"));													
				c.NB("ColGroupOnInvoices", row.jQ("ColGroupOnInvoices"));														
				c.NB("ColKitItem", row.jQ("ColKitItem"));									
				c.NB("ColAllItems", row.jQ("ColAllItems"));									
				c.NB("ColOptionLabel", row.jQ("ColOptionLabel"));										
				c.NB("ColTimeGroup", row.jQ("ColTimeGroup"));											
				
				// Each aggregate column is read from the row key of the same list named in
				// listnames.
				c.NB("DeptAccessListAggregate", row.jQ("DeptAccessList"));
				c.NB("ItemsListAggregate", row.jQ("ItemsList"));
				c.NB("RoleAccessListAggregate", row.jQ("RoleAccessList"));
				c.NB("SubAccessListAggregate", row.jQ("SubAccessList"));
				c.NB("TranslationsListAggregate", row.jQ("TranslationsList"));
				c.yK();
			}
		}
		
		/// <summary>
		/// Appends every row of source to target and tags each one with the customization type it
		/// was listed under. WriteFields and the reference loop later read that tag as
		/// customFieldType.
		/// </summary>
		private void CollectRows(qhu<qeR> target, qhu<qeR> source, string fieldType) {
			for (int i = 0; i < source.C(); i++) {
				qeR row = source.l(i);
				target.Add(row);
				row.PP("customFieldType", fieldType);
			}
		}

		/// <summary>
		/// Appends each result passed in to C, where FE and WriteFields read it after each d call.
		/// </summary>
		public void GT(qeR result) {
			C.Add(result);
		}
	}
}
