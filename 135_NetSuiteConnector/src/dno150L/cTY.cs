/*
 * Lists custom field definitions in two passes over the shared attribute set g. With no
 * customfieldtype input, a first call per customization type collects refs to every field of that
 * type; with one, a single ref is built from the given type instead. A second call with cuR then
 * fetches details for all queued refs at once, and each returned row becomes one output row of
 * fixed columns. Rows from either call reach LZ, which appends them to cjp, so cjp is cleared
 * before each call and read right after it.
 */
using System;

namespace dno150L
{
	class cTY : cdL, Lc, hd
	{
		/// <summary>
		/// Builds the descriptive info markup for this operation from local values only and returns
		/// it as a string.
		/// </summary>
		public String tO()
		{
			cOi info = new cOi();

			info.eG("<rsb:info                     desc='Lists custom record information for one or many custom record types.'>");
			info.eG("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.eG("<output name='*'              desc='Entities may be returned with many values.' />");
			info.eG("</rsb:info>");

			String result = info.ToString();
			return result;
		}

		/// <summary>
		/// fieldTypes gets one type name per queued ref, in the order refs are added, so the i-th
		/// detail row is labelled with the i-th type; this relies on the second call returning rows
		/// in that same order.
		/// </summary>
		public void LO(cQc input)
		{
			this.W(input);

			ckv<String> fieldTypes = new ckv<string>(); String fieldType;
			int i; cPv row;

			// No type given: search all eight customization types in turn and queue a ref for
			// every field found.
			if (input.qy("customfieldtype") == null)
            {                
                String[] CustomFieldTypes = { "crmCustomField", "entityCustomField", "itemCustomField", "itemNumberCustomField", "itemOptionCustomField", "otherCustomField", "transactionBodyCustomField", "transactionColumnCustomField" };
				// Clears the ref attributes first so only the refs queued below are sent; each
				// found field then adds its basereftype, type, internalid and scriptid through the
				// '#' names.
				this.g.ClearAttrs("basereftype");
				this.g.ClearAttrs("type");
				this.g.ClearAttrs("internalid");
				this.g.ClearAttrs("scriptid");

				for (int t = 0; t < CustomFieldTypes.Length; t += 1)
				{
					fieldType = CustomFieldTypes[t];
					this.g.SetAttr("customizationtype", fieldType);
					this.g.SetAttr("includeinactives", "false");
					// Cleared per type so the inner loop sees only the rows returned for this
					// type.
					cjp.Clear();

					this.h(new cuG(), input, this.g, (hd)this);
					for (i = 0; i < cjp.g(); i += 1)
					{
						row = (cPv)cjp.T(i);

						this.g.SetAttr("basereftype#", "CustomizationRef");
						this.g.SetAttr("type#", fieldType);
						this.g.SetAttr("internalid#", row.GetAttr("customizationref_internalid"));
						this.g.SetAttr("scriptid#", row.GetAttr("customizationref_scriptid"));
						// One entry per found field keeps fieldTypes in step with the queued refs;
						// e.g. two crmCustomField hits then one entityCustomField hit give
						// [crmCustomField, crmCustomField, entityCustomField], so detail row 2 is
						// labelled entityCustomField.
						fieldTypes.Add(fieldType);
					}
				}
			} else {
				// Type given: internalid and scriptid default to empty strings only when none were
				// supplied, and supplied values are kept; fieldTypes then holds just this one
				// type.
				if (this.g.GetAttrCount("internalid") == 0)
				{ 
					this.g.SetAttr("internalid", ""); 
				}

				if (this.g.GetAttrCount("scriptid") == 0)
				{ 
					this.g.SetAttr("scriptid", ""); 
				}

				this.g.SetAttr("type", input.qy("customfieldtype"));
				this.g.SetAttr("basereftype", "CustomizationRef");
				fieldTypes.Add(input.qy("customfieldtype"));
			}

			// The values returned for these five lists are written as the five Aggregate columns
			// at the end of each output row.
			this.g.SetAttr("listnames", "deptAccessList,itemsList,roleaccesslist,subAccessList,translationsList");
			cjp.Clear();

			// Second pass: fetch details for every queued ref and write one output row per
			// returned row.
			this.h(new cuR(), input, this.g, (hd)this);
			for (i = 0; i < cjp.g(); i += 1)
			{
				row = (cPv)cjp.T(i);

				// Column names are fixed; most copy the row attribute of the same name, except
				// Internalid, which reads record_internalid, CustomFieldType, and the five
				// Aggregate columns.
				input.tt("Internalid", row.GetAttr("record_internalid"));
				input.tt("Scriptid", row.GetAttr("scriptid"));
				input.tt("Label", row.GetAttr("Label"));
				input.tt("Description", row.GetAttr("description"));
				input.tt("Help", row.GetAttr("Help"));
				// Rows beyond the number of queued refs report the given type, or null when none was given.
				input.tt("CustomFieldType", i < fieldTypes.qr() ? fieldTypes.a(i) : input.qy("customfieldtype"));
				input.tt("AccessLevel", row.GetAttr("AccessLevel"));
				input.tt("CheckSpelling", row.GetAttr("CheckSpelling"));
				input.tt("DefaultChecked", row.GetAttr("DefaultChecked"));
				input.tt("DefaultSelection_InternalId", row.GetAttr("DefaultSelection_InternalId"));
				input.tt("DefaultSelection_Name", row.GetAttr("DefaultSelection_Name"));
				input.tt("DefaultValue", row.GetAttr("DefaultValue"));
				input.tt("DisplayType", row.GetAttr("DisplayType"));
				input.tt("DynamicDefault", row.GetAttr("DynamicDefault"));
				input.tt("FieldType", row.GetAttr("FieldType"));
				input.tt("GlobalSearch", row.GetAttr("GlobalSearch"));
				input.tt("IsFormula", row.GetAttr("IsFormula"));
				input.tt("IsMandatory", row.GetAttr("IsMandatory"));
				input.tt("IsParent", row.GetAttr("IsParent"));
				input.tt("ItemSubType", row.GetAttr("ItemSubType"));
				input.tt("MaxLength", row.GetAttr("MaxLength"));
				input.tt("MaxValue", row.GetAttr("MaxValue"));
				input.tt("MinValue", row.GetAttr("MinValue"));
				input.tt("Owner_Name", row.GetAttr("Owner_Name"));
				input.tt("Owner_InternalId", row.GetAttr("Owner_InternalId"));
				input.tt("SelectRecordType_InternalId", row.GetAttr("SelectRecordType_InternalId"));
				input.tt("SelectRecordType_Name", row.GetAttr("SelectRecordType_Name"));
				input.tt("StoreValue", row.GetAttr("StoreValue"));
				input.tt("ShowInList", row.GetAttr("ShowInList"));
				input.tt("Subtab_Name", row.GetAttr("Subtab_Name"));
				input.tt("Subtab_InternalId", row.GetAttr("Subtab_InternalId"));
				input.tt("RecType_InternalId", row.GetAttr("RecType_InternalId"));
				input.tt("RecType_Name", row.GetAttr("RecType_Name"));
				input.tt("AvailableExternally", row.GetAttr("AvailableExternally"));
				input.tt("AppliesToContact", row.GetAttr("AppliesToContact"));
				input.tt("AppliesToTask", row.GetAttr("AppliesToTask"));
				input.tt("AppliesToMfgProjectTask", row.GetAttr("AppliesToMfgProjectTask"));
				input.tt("AppliesToProjectTask", row.GetAttr("AppliesToProjectTask"));
				input.tt("AppliesToPhoneCall", row.GetAttr("AppliesToPhoneCall"));
				input.tt("AppliesToEvent", row.GetAttr("AppliesToEvent"));
				input.tt("AppliesToCase", row.GetAttr("AppliesToCase"));
				input.tt("AppliesToCampaign", row.GetAttr("AppliesToCampaign"));
				input.tt("AppliesPerKeyword", row.GetAttr("AppliesPerKeyword"));
				input.tt("AppliesToSolution", row.GetAttr("AppliesToSolution"));
				input.tt("AppliesToAllItems", row.GetAttr("AppliesToAllItems"));
				input.tt("AppliesToSerialized", row.GetAttr("AppliesToSerialized"));
				input.tt("AppliesToStatement", row.GetAttr("AppliesToStatement"));
				input.tt("AppliesToLots", row.GetAttr("AppliesToLots"));
				input.tt("AppliesToGiftCerts", row.GetAttr("AppliesToGiftCerts"));
				input.tt("AppliesToInventory", row.GetAttr("AppliesToInventory"));
				input.tt("AppliesToService", row.GetAttr("AppliesToService"));
				input.tt("AppliesToOtherCharge", row.GetAttr("AppliesToOtherCharge"));
				input.tt("AppliesToGroup", row.GetAttr("AppliesToGroup"));
				input.tt("AppliesToKit", row.GetAttr("AppliesToKit"));
				input.tt("AppliesToItemAssembly", row.GetAttr("AppliesToItemAssembly"));
				input.tt("AppliesToCustomer", row.GetAttr("AppliesToCustomer"));
				input.tt("AppliesToProject", row.GetAttr("AppliesToProject"));
				input.tt("AppliesToVendor", row.GetAttr("AppliesToVendor"));
				input.tt("AppliesToEmployee", row.GetAttr("AppliesToEmployee"));
				input.tt("AppliesToOtherName", row.GetAttr("AppliesToOtherName"));
				input.tt("AppliesToPartner", row.GetAttr("AppliesToPartner"));
				input.tt("AppliesToWebSite", row.GetAttr("AppliesToWebSite"));
				input.tt("AppliesToPriceList", row.GetAttr("AppliesToPriceList"));
				input.tt("AppliesToIssue", row.GetAttr("AppliesToIssue"));
				input.tt("BodyPurchase", row.GetAttr("BodyPurchase"));
				input.tt("BodySale", row.GetAttr("BodySale"));
				input.tt("BodyOpportunity", row.GetAttr("BodyOpportunity"));
				input.tt("BodyJournal", row.GetAttr("BodyJournal"));
				input.tt("BodyExpenseReport", row.GetAttr("BodyExpenseReport"));
				input.tt("BodyStore", row.GetAttr("BodyStore"));
				input.tt("BodyTransferOrder", row.GetAttr("BodyTransferOrder"));
				input.tt("BodyItemReceipt", row.GetAttr("BodyItemReceipt"));
				input.tt("BodyItemReceiptOrder", row.GetAttr("BodyItemReceiptOrder"));
				input.tt("BodyItemFulfillment", row.GetAttr("BodyItemFulfillment"));
				input.tt("BodyItemFulfillmentOrder", row.GetAttr("BodyItemFulfillmentOrder"));
				input.tt("BodyInventoryAdjustment", row.GetAttr("BodyInventoryAdjustment"));
				input.tt("BodyAssemblyBuild", row.GetAttr("BodyAssemblyBuild"));
				input.tt("BodyPrintFlag", row.GetAttr("BodyPrintFlag"));
				input.tt("BodyPickingTicket", row.GetAttr("BodyPickingTicket"));
				input.tt("BodyPrintPackingSlip", row.GetAttr("BodyPrintPackingSlip"));
				input.tt("BodyCustomerPayment", row.GetAttr("BodyCustomerPayment"));
				input.tt("BodyVendorPayment", row.GetAttr("BodyVendorPayment"));
				input.tt("BodyDeposity", row.GetAttr("BodyDeposity"));
				input.tt("BodyBom", row.GetAttr("BodyBom"));
				input.tt("BodyPrintStatement", row.GetAttr("BodyPrintStatement"));
				input.tt("ColExpense", row.GetAttr("ColExpense"));
				input.tt("ColPurchase", row.GetAttr("ColPurchase"));
				input.tt("ColSale", row.GetAttr("ColSale"));
				input.tt("ColOpportunity", row.GetAttr("ColOpportunity"));
				input.tt("ColStore", row.GetAttr("ColStore"));
				input.tt("ColStoreHidden", row.GetAttr("ColStoreHidden"));
				input.tt("ColJournal", row.GetAttr("ColJournal"));
				input.tt("ColBuild", row.GetAttr("ColBuild"));
				input.tt("ColExpenseReport", row.GetAttr("ColExpenseReport"));
				input.tt("ColTime", row.GetAttr("ColTime"));
				input.tt("ColTransferOrder", row.GetAttr("ColTransferOrder"));
				input.tt("ColItemReceipt", row.GetAttr("ColItemReceipt"));
				input.tt("ColItemReceiptOrder", row.GetAttr("ColItemReceiptOrder"));
				input.tt("ColItemFulfillment", row.GetAttr("ColItemFulfillment"));
				input.tt("ColItemFulfillmentOrder", row.GetAttr("ColItemFulfillmentOrder"));
				input.tt("ColPrintFlag", row.GetAttr("ColPrintFlag"));
				input.tt("ColPickingTicket", row.GetAttr("ColPickingTicket"));
				input.tt("ColPackingSlip", row.GetAttr("ColPackingSlip"));
				input.tt("ColReturnForm", row.GetAttr("ColReturnForm"));
				input.tt("ColStoreWithGroups", row.GetAttr("ColStoreWithGroups"));
				input.tt("ColGroupOnInvoices", row.GetAttr("ColGroupOnInvoices"));
				input.tt("ColKitItem", row.GetAttr("ColKitItem"));
				input.tt("ColAllItems", row.GetAttr("ColAllItems"));
				input.tt("ColOptionLabel", row.GetAttr("ColOptionLabel"));
				input.tt("ColTimeGroup", row.GetAttr("ColTimeGroup"));
				input.tt("DeptAccessListAggregate", row.GetAttr("DeptAccessList"));
				input.tt("ItemsListAggregate", row.GetAttr("ItemsList"));
				input.tt("RoleAccessListAggregate", row.GetAttr("RoleAccessList"));
				input.tt("SubAccessListAggregate", row.GetAttr("SubAccessList"));
				input.tt("TranslationsListAggregate", row.GetAttr("TranslationsList"));
				// Called once per detail row, after all of its columns are set.
				input.qt();
			}
		}

		/// <summary>
		/// Callback for both passes: collects each delivered row into cjp, which LO reads once the
		/// call returns.
		/// </summary>
		public void LZ(cPv row)
		{
			cjp.Add(row);
		}

		public cTY()
		{
		}
	}
}
