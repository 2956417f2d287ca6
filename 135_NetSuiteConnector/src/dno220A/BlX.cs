/*
 * Reads custom field definitions and writes a wide, fixed set of their properties through q, one
 * row per field. Yq takes the direct path only when the request gives both a customfieldtype and
 * an internalid condition. Otherwise it runs one Boo query per customization type, gathers every
 * reference together with its type, and passes them to WriteCustomFields in batches of 1000. The
 * BoC result rows are not read for a type, so Yq builds fieldTypes alongside the references in l,
 * and WriteCustomFields pairs the two by position. dhu, filled by gc, is cleared before each X
 * call.
 */
using System;
using System.Linq;
using System.Data.Common;
using EvdeFen.ODBCm.NetSuite;
using NetSuite;
using NetSuite.Services;

namespace dno220A {
  class BlX : BMq, Wl, Gi {

    public string gS() // TestConnection
    {
      string result = "";
      return result;
    }

    public void Yq(UJv context) // GetCustomField
    {
      A(context);

      string crmCustomFieldType = CR.dq(dhw.M().Ol(), "customfieldtype");
      string internalid = CR.dq(dhw.M().Ol(), "internalid");
      yRi[] internalids = BMq.N(dhw.M().Ol(), "internalid");
      string scriptid = CR.dq(dhw.M().Ol(), "scriptid");
      yRi[] scriptids = BMq.N(dhw.M().Ol(), "scriptid");


      // fieldTypes gets one customization type per reference, in the same order the references are
      // added to l.
      UGl<string> fieldTypes = new UGl<string>();
      // A scriptid alone, or an internalid without a customfieldtype, falls through to the
      // enumeration branch below. There, a given customfieldtype narrows the types that are
      // queried.
      if (crmCustomFieldType != null && (internalid != null || internalids != null)) {
        int count = 1;
        if (internalid == null && internalids == null) {
          //no value to assign to internalid search from others...treat as blank.
          l.tg("internalid", "");
        }
        else if (internalid != null) {
          l.tg("internalid", internalid);
        }
        else {
          // count becomes the number of listed internalids, counting entries skipped for not being
          // yNN or having no value. For example, four entries with one skipped give count 4 and
          // three internalid values.
          count = 0;
          for (int i = 0; i < internalids.Length; ++i) {
            count++; //allows for the null value assigned.
            if ((internalids[i] is yNN) && ((yNN)internalids[i]).On().L(null) != null) {
              l.tn("internalid", ((yNN)internalids[i]).On().L(null));
            }
          }
        }

        if(scriptid == null && scriptids == null) {
          //no value to assign to scriptid search from others...treat as blank.
          l.tg("scriptid", "");
        }
        else if (scriptid != null) {
          l.tg("scriptid", scriptid);
        }
        else {
          for (int i = 0; i < scriptids.Length; ++i) {
            if ((scriptids[i] is yNN) && ((yNN)scriptids[i]).On().L(null) != null) {
              l.tn("scriptid", ((yNN)scriptids[i]).On().L(null));
            }
          }
        }

        // count is 0 only for an empty internalids array; raising it to 1 ensures one
        // basereftype/type pair is still added.
        if (count == 0) { // reset to 1 in situation whereby no values are returned but cfk sends search request.
          count = 1;
        }
        // Every pair uses the same crmCustomFieldType, so fieldTypes ends up with count copies of
        // it, one for each position WriteCustomFields may read.
        for(int i = 0; i < count; ++i) {
          l.tn("basereftype", "CustomizationRef");
          l.tn("type", crmCustomFieldType);
          fieldTypes.Add(crmCustomFieldType);
        }
        //call data
        WriteCustomFields(fieldTypes);
      }
      else {
        // These eight types are queried in turn when no customfieldtype is given; a given one
        // replaces the whole list with itself.
        string[] customizationTypes = new string[] { "crmCustomField", "entityCustomField", "itemCustomField",
          "itemNumberCustomField", "itemOptionCustomField", "otherCustomField", "transactionBodyCustomField",
          "transactionColumnCustomField"};
        if(crmCustomFieldType != null) {
          customizationTypes = new String[] { crmCustomFieldType };
        }
        this.l.Ja("basereftype");
        this.l.Ja("type");
        this.l.Ja("internalid");
        this.l.Ja("scriptid");
        // Rows are moved out of dhu into customizations because dhu is cleared before the next
        // type's query.
        UGl<UHE> customizations = new UGl<UHE>();
        foreach(string type in customizationTypes) {
          this.l.tg("customizationtype", type);
          this.l.tg("includeinactives", "false");
          dhu.Clear();
          X(new Boo(), context, this.l, this);
          AddWithFieldType(customizations, dhu, type);
        }
        // Each reference and its type are added in the same step, which keeps fieldTypes in step
        // with the references in l. A flush happens at every 1000th entry.
        for(int i = 0; i < customizations.E(); ++i) {
          UHE customization = customizations.K(i);
          this.l.tg("basereftype#", "CustomizationRef");
          this.l.tg("type#", customization.JD("customFieldType"));
          this.l.tg("internalid#", customization.JD("customizationref_internalid"));
          this.l.tg("scriptid#", customization.JD("customizationref_scriptid"));
          fieldTypes.Add(customization.JD("customFieldType"));
          if ((i + 1) % 1000 == 0) {
            WriteCustomFields(fieldTypes);
            // fieldTypes is emptied together with the Ja calls, so the next batch's types start
            // again at index 0.
            fieldTypes.Clear();
            this.l.Ja("basereftype");
            this.l.Ja("type");
            this.l.Ja("internalid");
            this.l.Ja("scriptid");
          }
        }
        // Sends the trailing partial batch. For example, 2300 entries flush at i = 999 and i =
        // 1999 inside the loop and leave 300 for this call.
        if (this.l.Jq("basereftype") > 0) {
          WriteCustomFields(fieldTypes);
        }
      }
    }

    private void WriteCustomFields(UGl<string> fieldTypes) {
      // These five list names correspond to the five Aggregate columns written at the end of each
      // output row.
      l.tg("listnames", "deptAccessList,itemsList,roleaccesslist,subAccessList,translationsList");
      dhu.Clear();
      X(new BoC(), q, this.l, this);
      for (int i = 0; i < dhu.E(); ++i) {
        UHE row = dhu.K(i);
        // Output column names are mostly capitalised forms of the source keys; Internalid is read
        // from searchrow_internalid and Description from description.
        this.q.ne("Internalid", row.JD("searchrow_internalid"));
        this.q.ne("Scriptid", row.JD("scriptid"));
        this.q.ne("Label", row.JD("Label"));
        this.q.ne("Description", row.JD("description"));
        this.q.ne("Help", row.JD("Help"));
        // The type is taken by row position: result row i gets fieldTypes entry i, and rows past
        // the end of fieldTypes get null. The pairing is right only if result rows come back in
        // the order the references were added.
        this.q.ne("CustomFieldType", i < fieldTypes.E() ? (string)fieldTypes.K(i) : null);
        this.q.ne("AccessLevel", row.JD("AccessLevel"));
        this.q.ne("CheckSpelling", row.JD("CheckSpelling"));
        this.q.ne("DefaultChecked", row.JD("DefaultChecked"));
        this.q.ne("DefaultSelection_InternalId", row.JD("DefaultSelection_InternalId"));
        this.q.ne("DefaultSelection_Name", row.JD("DefaultSelection_Name"));
        this.q.ne("DefaultValue", row.JD("DefaultValue"));
        this.q.ne("DisplayType", row.JD("DisplayType"));
        this.q.ne("DynamicDefault", row.JD("DynamicDefault"));
        this.q.ne("FieldType", row.JD("FieldType"));
        this.q.ne("GlobalSearch", row.JD("GlobalSearch"));
        this.q.ne("IsFormula", row.JD("IsFormula"));
        this.q.ne("IsMandatory", row.JD("IsMandatory"));
        this.q.ne("IsParent", row.JD("IsParent"));
        this.q.ne("ItemSubType", row.JD("ItemSubType"));
        this.q.ne("MaxLength", row.JD("MaxLength"));
        this.q.ne("MaxValue", row.JD("MaxValue"));
        this.q.ne("MinValue", row.JD("MinValue"));
        this.q.ne("Owner_Name", row.JD("Owner_Name"));
        this.q.ne("Owner_InternalId", row.JD("Owner_InternalId"));
        this.q.ne("SelectRecordType_InternalId", row.JD("SelectRecordType_InternalId"));
        this.q.ne("SelectRecordType_Name", row.JD("SelectRecordType_Name"));
        this.q.ne("StoreValue", row.JD("StoreValue"));
        this.q.ne("ShowInList", row.JD("ShowInList"));
        this.q.ne("Subtab_Name", row.JD("Subtab_Name"));
        this.q.ne("Subtab_InternalId", row.JD("Subtab_InternalId"));
        this.q.ne("RecType_InternalId", row.JD("RecType_InternalId"));
        this.q.ne("RecType_Name", row.JD("RecType_Name"));
        this.q.ne("AvailableExternally", row.JD("AvailableExternally"));
        this.q.ne("AppliesToContact", row.JD("AppliesToContact"));
        this.q.ne("AppliesToTask", row.JD("AppliesToTask"));
        this.q.ne("AppliesToMfgProjectTask", row.JD("AppliesToMfgProjectTask"));
        this.q.ne("AppliesToProjectTask", row.JD("AppliesToProjectTask"));
        this.q.ne("AppliesToPhoneCall", row.JD("AppliesToPhoneCall"));
        this.q.ne("AppliesToEvent", row.JD("AppliesToEvent"));
        this.q.ne("AppliesToCase", row.JD("AppliesToCase"));
        this.q.ne("AppliesToCampaign", row.JD("AppliesToCampaign"));
        this.q.ne("AppliesPerKeyword", row.JD("AppliesPerKeyword"));
        this.q.ne("AppliesToSolution", row.JD("AppliesToSolution"));
        this.q.ne("AppliesToAllItems", row.JD("AppliesToAllItems"));
        this.q.ne("AppliesToSerialized", row.JD("AppliesToSerialized"));
        this.q.ne("AppliesToStatement", row.JD("AppliesToStatement"));
        this.q.ne("AppliesToLots", row.JD("AppliesToLots"));
        this.q.ne("AppliesToGiftCerts", row.JD("AppliesToGiftCerts"));
        this.q.ne("AppliesToInventory", row.JD("AppliesToInventory"));
        this.q.ne("AppliesToService", row.JD("AppliesToService"));
        this.q.ne("AppliesToOtherCharge", row.JD("AppliesToOtherCharge"));
        this.q.ne("AppliesToGroup", row.JD("AppliesToGroup"));
        this.q.ne("AppliesToKit", row.JD("AppliesToKit"));
        this.q.ne("AppliesToItemAssembly", row.JD("AppliesToItemAssembly"));
        this.q.ne("AppliesToCustomer", row.JD("AppliesToCustomer"));
        this.q.ne("AppliesToProject", row.JD("AppliesToProject"));
        this.q.ne("AppliesToVendor", row.JD("AppliesToVendor"));
        this.q.ne("AppliesToEmployee", row.JD("AppliesToEmployee"));
        this.q.ne("AppliesToOtherName", row.JD("AppliesToOtherName"));
        this.q.ne("AppliesToPartner", row.JD("AppliesToPartner"));
        this.q.ne("AppliesToWebSite", row.JD("AppliesToWebSite"));
        this.q.ne("AppliesToPriceList", row.JD("AppliesToPriceList"));
        this.q.ne("AppliesToIssue", row.JD("AppliesToIssue"));
        this.q.ne("BodyPurchase", row.JD("BodyPurchase"));
        this.q.ne("BodySale", row.JD("BodySale"));
        this.q.ne("BodyOpportunity", row.JD("BodyOpportunity"));
        this.q.ne("BodyJournal", row.JD("BodyJournal"));
        this.q.ne("BodyExpenseReport", row.JD("BodyExpenseReport"));
        this.q.ne("BodyStore", row.JD("BodyStore"));
        this.q.ne("BodyTransferOrder", row.JD("BodyTransferOrder"));
        this.q.ne("BodyItemReceipt", row.JD("BodyItemReceipt"));
        this.q.ne("BodyItemReceiptOrder", row.JD("BodyItemReceiptOrder"));
        this.q.ne("BodyItemFulfillment", row.JD("BodyItemFulfillment"));
        this.q.ne("BodyItemFulfillmentOrder", row.JD("BodyItemFulfillmentOrder"));
        this.q.ne("BodyInventoryAdjustment", row.JD("BodyInventoryAdjustment"));
        this.q.ne("BodyAssemblyBuild", row.JD("BodyAssemblyBuild"));
        this.q.ne("BodyPrintFlag", row.JD("BodyPrintFlag"));
        this.q.ne("BodyPickingTicket", row.JD("BodyPickingTicket"));
        this.q.ne("BodyPrintPackingSlip", row.JD("BodyPrintPackingSlip"));
        this.q.ne("BodyCustomerPayment", row.JD("BodyCustomerPayment"));
        this.q.ne("BodyVendorPayment", row.JD("BodyVendorPayment"));
        this.q.ne("BodyDeposity", row.JD("BodyDeposity"));
        this.q.ne("BodyBom", row.JD("BodyBom"));
        this.q.ne("BodyPrintStatement", row.JD("BodyPrintStatement"));
        this.q.ne("ColExpense", row.JD("ColExpense"));
        this.q.ne("ColPurchase", row.JD("ColPurchase"));
        this.q.ne("ColSale", row.JD("ColSale"));
        this.q.ne("ColOpportunity", row.JD("ColOpportunity"));
        this.q.ne("ColStore", row.JD("ColStore"));
        this.q.ne("ColStoreHidden", row.JD("ColStoreHidden"));
        this.q.ne("ColJournal", row.JD("ColJournal"));
        this.q.ne("ColBuild", row.JD("ColBuild"));
        this.q.ne("ColExpenseReport", row.JD("ColExpenseReport"));
        this.q.ne("ColTime", row.JD("ColTime"));
        this.q.ne("ColTransferOrder", row.JD("ColTransferOrder"));
        this.q.ne("ColItemReceipt", row.JD("ColItemReceipt"));
        this.q.ne("ColItemReceiptOrder", row.JD("ColItemReceiptOrder"));
        this.q.ne("ColItemFulfillment", row.JD("ColItemFulfillment"));
        this.q.ne("ColItemFulfillmentOrder", row.JD("ColItemFulfillmentOrder"));
        this.q.ne("ColPrintFlag", row.JD("ColPrintFlag"));
        this.q.ne("ColPickingTicket", row.JD("ColPickingTicket"));
        this.q.ne("ColPackingSlip", row.JD("ColPackingSlip"));
        this.q.ne("ColReturnForm", row.JD("ColReturnForm"));
        this.q.ne("ColStoreWithGroups", row.JD("ColStoreWithGroups"));
        this.q.ne("ColGroupOnInvoices", row.JD("ColGroupOnInvoices"));
        this.q.ne("ColKitItem", row.JD("ColKitItem"));
        this.q.ne("ColAllItems", row.JD("ColAllItems"));
        this.q.ne("ColOptionLabel", row.JD("ColOptionLabel"));
        this.q.ne("ColTimeGroup", row.JD("ColTimeGroup"));
        this.q.ne("DeptAccessListAggregate", row.JD("DeptAccessList"));
        this.q.ne("ItemsListAggregate", row.JD("ItemsList"));
        this.q.ne("RoleAccessListAggregate", row.JD("RoleAccessList"));
        this.q.ne("SubAccessListAggregate", row.JD("SubAccessList"));
        this.q.ne("TranslationsListAggregate", row.JD("TranslationsList"));
        this.q.Fx();
      }
    } // WriteCustomFields

    /// <summary>
    /// Appends each source row to target and passes the customization type it was queried under to
    /// that row's tg as customFieldType. The batching loop in Yq reads that value back with JD.
    /// </summary>
    private void AddWithFieldType(UGl<UHE> target, UGl<UHE> source, string crmCustomFieldType) {
      for (int i = 0; i < source.E(); ++i) {
        UHE row = source.s(i);
        target.Add(row);
        row.tg("customFieldType", crmCustomFieldType);
      }
    }

    /// <summary>
    /// Appends a delivered row to dhu; every X call in this class is preceded by dhu.Clear.
    /// </summary>
    public void gc(UHE row) {
      dhu.Add(row);
    }
  }
} // dno
