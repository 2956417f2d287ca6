/*
 * Lists custom field definitions. Without a customfieldtype input, it runs a PvZ lookup for each
 * of eight custom field types in turn. Each reference found adds indexed entries to byu, and its
 * type is recorded in fieldTypes in the same order. With a customfieldtype, that type and the
 * given ids form a single reference. A PrO call with five child lists follows, and each record
 * collected in i becomes one output row. CustomFieldType is taken from fieldTypes by row position.
 * pz appends result sets to i, which is cleared before each call.
 */
using System;
using EvdeFen.DotNet.ExcelCommand;
using EvdeFen.Seven;

namespace dno150U
{
	/// <summary>
	/// Lists custom field definitions for one or all custom field types.
	/// </summary>
	internal class PgY : Pgb, Um, TX
	{

		#region Version

		/// <summary>
		/// Returns version information.
		/// </summary>
		/// <returns>Version information.</returns>
		public string @is()
		{
			// Builds the same fixed info block text as the custom record command, one description
			// with wildcard input and output entries.
			PHU info = new PHU();
			info.ac("<rsb:info                     desc='Lists custom record information for one or many custom record types.'>");
			info.ac("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.ac("<output name='*'              desc='Entities may be returned with many values.' />");
			info.ac("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="input">Input settings for the command</param>
		public void ps(PnY input)
		{
			d(input);
			PeT<string> fieldTypes = new PeT<string>();
			// Only a null from input.GE selects the all-types branch. Any non-null value, even an
			// empty one, is used as the type.
			bool flag = (input.GE("customfieldtype") == null);
			if (flag)
			{
				string[] customFieldTypes = new string[]
				{
					"crmCustomField",
					"entityCustomField",
					"itemCustomField",
					"itemNumberCustomField",
					"itemOptionCustomField",
					"otherCustomField",
					"transactionBodyCustomField",
					"transactionColumnCustomField"
				};
				// aD runs on the four keys once, before the loop over all eight types and not per
				// type, so the entries from every type are added after the same single set of
				// calls.
				byu.aD("basereftype");
				byu.aD("type");
				byu.aD("internalid");
				byu.aD("scriptid");
				string[] typesToList = customFieldTypes;
				for (int typeIndex = 0; typeIndex < typesToList.Length; typeIndex++)
				{
					string fieldType = typesToList[typeIndex];
					// includeinactives=false is set for each type, so inactive custom fields are
					// left out of the listing.
					byu.@is("customizationtype", fieldType);
					byu.@is("includeinactives", "false");
					// i is cleared for each type, so the inner loop sees only references added
					// during that type's call and pairs each one with fieldType.
					this.i.Clear();
					this.T(new PvZ(), input, byu, this);
					for (int refIndex = 0; refIndex < this.i.e(); refIndex++)
					{
						PbT customizationRef = (PbT)this.i.W(refIndex);
						byu.@is("basereftype#", "CustomizationRef");
						byu.@is("type#", fieldType);
						byu.@is("internalid#", customizationRef.Gz("customizationref_internalid"));
						byu.@is("scriptid#", customizationRef.Gz("customizationref_scriptid"));
						// fieldTypes gains one entry per reference, in the order the indexed
						// entries are added. For example, two crmCustomField references and one
						// entityCustomField reference give crm, crm, entity. Output rows are
						// matched to this list by index.
						fieldTypes.Add(fieldType);
					}
				}
			}
			else
			{
				// When only one id was given, the other is set to empty, as aV yielding 0 decides.
				// Both keys are set before type and basereftype.
				flag = (byu.aV("internalid") == 0);
				if (flag)
				{
					byu.@is("internalid", "");
				}
				flag = (byu.aV("scriptid") == 0);
				if (flag)
				{
					byu.@is("scriptid", "");
				}
				byu.@is("type", input.GE("customfieldtype"));
				byu.@is("basereftype", "CustomizationRef");
				// In this branch fieldTypes holds just the given type. Only the first row takes it
				// from the list, and later rows get the same value through input.GE.
				fieldTypes.Add(input.GE("customfieldtype"));
			}
			// These five lists come back as DeptAccessList, ItemsList, RoleAccessList,
			// SubAccessList and TranslationsList, and each is written to a column with Aggregate
			// appended.
			byu.@is("listnames", "deptAccessList,itemsList,roleaccesslist,subAccessList,translationsList");
			i.Clear();
			this.T(new PrO(), input, byu, this);
			// One output row per record in i: every column is set with input.ii, and input.Gi is
			// called once per record after the last aggregate column.
			for (int rowIndex = 0; rowIndex < this.i.e(); rowIndex++)
			{
				PbT record = (PbT)this.i.W(rowIndex);
				// record_internalid goes to Internalid, while scriptid and description are read in
				// lower case and written under capitalized names. The remaining columns copy the
				// attribute of the same name.
				input.ii("Internalid", record.Gz("record_internalid"));
				input.ii("Scriptid", record.Gz("scriptid"));
				input.ii("Label", record.Gz("Label"));
				input.ii("Description", record.Gz("description"));
				input.ii("Help", record.Gz("Help"));
				// Rows beyond the recorded types report the given type, or null when none was
				// given.
				input.ii("CustomFieldType", (rowIndex < fieldTypes.T()) ? fieldTypes.C(rowIndex) : input.GE("customfieldtype"));
				input.ii("AccessLevel", record.Gz("AccessLevel"));
				input.ii("CheckSpelling", record.Gz("CheckSpelling"));
				input.ii("DefaultChecked", record.Gz("DefaultChecked"));
				input.ii("DefaultSelection_InternalId", record.Gz("DefaultSelection_InternalId"));
				input.ii("DefaultSelection_Name", record.Gz("DefaultSelection_Name"));
				input.ii("DefaultValue", record.Gz("DefaultValue"));
				input.ii("DisplayType", record.Gz("DisplayType"));
				input.ii("DynamicDefault", record.Gz("DynamicDefault"));
				input.ii("FieldType", record.Gz("FieldType"));
				input.ii("GlobalSearch", record.Gz("GlobalSearch"));
				input.ii("IsFormula", record.Gz("IsFormula"));
				input.ii("IsMandatory", record.Gz("IsMandatory"));
				input.ii("IsParent", record.Gz("IsParent"));
				input.ii("ItemSubType", record.Gz("ItemSubType"));
				input.ii("MaxLength", record.Gz("MaxLength"));
				input.ii("MaxValue", record.Gz("MaxValue"));
				input.ii("MinValue", record.Gz("MinValue"));
				input.ii("Owner_Name", record.Gz("Owner_Name"));
				input.ii("Owner_InternalId", record.Gz("Owner_InternalId"));
				input.ii("SelectRecordType_InternalId", record.Gz("SelectRecordType_InternalId"));
				input.ii("SelectRecordType_Name", record.Gz("SelectRecordType_Name"));
				input.ii("StoreValue", record.Gz("StoreValue"));
				input.ii("ShowInList", record.Gz("ShowInList"));
				input.ii("Subtab_Name", record.Gz("Subtab_Name"));
				input.ii("Subtab_InternalId", record.Gz("Subtab_InternalId"));
				input.ii("RecType_InternalId", record.Gz("RecType_InternalId"));
				input.ii("RecType_Name", record.Gz("RecType_Name"));
				// The AppliesTo columns are copied one to one. A record that lacks an attribute
				// passes whatever Gz yields for it straight to ii.
				input.ii("AvailableExternally", record.Gz("AvailableExternally"));
				input.ii("AppliesToContact", record.Gz("AppliesToContact"));
				input.ii("AppliesToTask", record.Gz("AppliesToTask"));
				input.ii("AppliesToMfgProjectTask", record.Gz("AppliesToMfgProjectTask"));
				input.ii("AppliesToProjectTask", record.Gz("AppliesToProjectTask"));
				input.ii("AppliesToPhoneCall", record.Gz("AppliesToPhoneCall"));
				input.ii("AppliesToEvent", record.Gz("AppliesToEvent"));
				input.ii("AppliesToCase", record.Gz("AppliesToCase"));
				input.ii("AppliesToCampaign", record.Gz("AppliesToCampaign"));
				input.ii("AppliesPerKeyword", record.Gz("AppliesPerKeyword"));
				input.ii("AppliesToSolution", record.Gz("AppliesToSolution"));
				input.ii("AppliesToAllItems", record.Gz("AppliesToAllItems"));
				input.ii("AppliesToSerialized", record.Gz("AppliesToSerialized"));
				input.ii("AppliesToStatement", record.Gz("AppliesToStatement"));
				input.ii("AppliesToLots", record.Gz("AppliesToLots"));
				input.ii("AppliesToGiftCerts", record.Gz("AppliesToGiftCerts"));
				input.ii("AppliesToInventory", record.Gz("AppliesToInventory"));
				input.ii("AppliesToService", record.Gz("AppliesToService"));
				input.ii("AppliesToOtherCharge", record.Gz("AppliesToOtherCharge"));
				input.ii("AppliesToGroup", record.Gz("AppliesToGroup"));
				input.ii("AppliesToKit", record.Gz("AppliesToKit"));
				input.ii("AppliesToItemAssembly", record.Gz("AppliesToItemAssembly"));
				input.ii("AppliesToCustomer", record.Gz("AppliesToCustomer"));
				input.ii("AppliesToProject", record.Gz("AppliesToProject"));
				input.ii("AppliesToVendor", record.Gz("AppliesToVendor"));
				input.ii("AppliesToEmployee", record.Gz("AppliesToEmployee"));
				input.ii("AppliesToOtherName", record.Gz("AppliesToOtherName"));
				input.ii("AppliesToPartner", record.Gz("AppliesToPartner"));
				input.ii("AppliesToWebSite", record.Gz("AppliesToWebSite"));
				input.ii("AppliesToPriceList", record.Gz("AppliesToPriceList"));
				input.ii("AppliesToIssue", record.Gz("AppliesToIssue"));
				// The Body columns are copied under their own names, with no renaming or
				// conversion.
				input.ii("BodyPurchase", record.Gz("BodyPurchase"));
				input.ii("BodySale", record.Gz("BodySale"));
				input.ii("BodyOpportunity", record.Gz("BodyOpportunity"));
				input.ii("BodyJournal", record.Gz("BodyJournal"));
				input.ii("BodyExpenseReport", record.Gz("BodyExpenseReport"));
				input.ii("BodyStore", record.Gz("BodyStore"));
				input.ii("BodyTransferOrder", record.Gz("BodyTransferOrder"));
				input.ii("BodyItemReceipt", record.Gz("BodyItemReceipt"));
				input.ii("BodyItemReceiptOrder", record.Gz("BodyItemReceiptOrder"));
				input.ii("BodyItemFulfillment", record.Gz("BodyItemFulfillment"));
				input.ii("BodyItemFulfillmentOrder", record.Gz("BodyItemFulfillmentOrder"));
				input.ii("BodyInventoryAdjustment", record.Gz("BodyInventoryAdjustment"));
				input.ii("BodyAssemblyBuild", record.Gz("BodyAssemblyBuild"));
				input.ii("BodyPrintFlag", record.Gz("BodyPrintFlag"));
				input.ii("BodyPickingTicket", record.Gz("BodyPickingTicket"));
				input.ii("BodyPrintPackingSlip", record.Gz("BodyPrintPackingSlip"));
				input.ii("BodyCustomerPayment", record.Gz("BodyCustomerPayment"));
				input.ii("BodyVendorPayment", record.Gz("BodyVendorPayment"));
				input.ii("BodyDeposity", record.Gz("BodyDeposity"));
				input.ii("BodyBom", record.Gz("BodyBom"));
				input.ii("BodyPrintStatement", record.Gz("BodyPrintStatement"));
				// The Col columns follow the same one-to-one copy as the Body and AppliesTo
				// groups.
				input.ii("ColExpense", record.Gz("ColExpense"));
				input.ii("ColPurchase", record.Gz("ColPurchase"));
				input.ii("ColSale", record.Gz("ColSale"));
				input.ii("ColOpportunity", record.Gz("ColOpportunity"));
				input.ii("ColStore", record.Gz("ColStore"));
				input.ii("ColStoreHidden", record.Gz("ColStoreHidden"));
				input.ii("ColJournal", record.Gz("ColJournal"));
				input.ii("ColBuild", record.Gz("ColBuild"));
				input.ii("ColExpenseReport", record.Gz("ColExpenseReport"));
				input.ii("ColTime", record.Gz("ColTime"));
				input.ii("ColTransferOrder", record.Gz("ColTransferOrder"));
				input.ii("ColItemReceipt", record.Gz("ColItemReceipt"));
				input.ii("ColItemReceiptOrder", record.Gz("ColItemReceiptOrder"));
				input.ii("ColItemFulfillment", record.Gz("ColItemFulfillment"));
				input.ii("ColItemFulfillmentOrder", record.Gz("ColItemFulfillmentOrder"));
				input.ii("ColPrintFlag", record.Gz("ColPrintFlag"));
				input.ii("ColPickingTicket", record.Gz("ColPickingTicket"));
				input.ii("ColPackingSlip", record.Gz("ColPackingSlip"));
				input.ii("ColReturnForm", record.Gz("ColReturnForm"));
				input.ii("ColStoreWithGroups", record.Gz("ColStoreWithGroups"));
				input.ii("ColGroupOnInvoices", record.Gz("ColGroupOnInvoices"));
				input.ii("ColKitItem", record.Gz("ColKitItem"));
				input.ii("ColAllItems", record.Gz("ColAllItems"));
				input.ii("ColOptionLabel", record.Gz("ColOptionLabel"));
				input.ii("ColTimeGroup", record.Gz("ColTimeGroup"));
				input.ii("DeptAccessListAggregate", record.Gz("DeptAccessList"));
				input.ii("ItemsListAggregate", record.Gz("ItemsList"));
				input.ii("RoleAccessListAggregate", record.Gz("RoleAccessList"));
				input.ii("SubAccessListAggregate", record.Gz("SubAccessList"));
				input.ii("TranslationsListAggregate", record.Gz("TranslationsList"));
				input.Gi();
			}
		}

		#endregion

		#region TX Implementation


		/// <summary>
		/// Receives the generated result sets. \n
		/// </summary>
		/// <param name="resultSet">The result set that is being returned.</param>
		public void pz(PbT resultSet)
		{
			// Result sets are appended unchanged in arrival order, and ps reads them back by index
			// as PbT.
			i.Add(resultSet);
		}

		#endregion

	}

}
