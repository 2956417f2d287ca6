/*
 * Adds part of a fixed catalog of view descriptors, for names from unitsTypeUom through zone, to a
 * list owned by the caller. The single method reads nothing, returns nothing and holds no state,
 * so the list passed in is the only thing it changes. Each added array begins with the kind marker
 * "VIEW" and then alternates key strings and value strings. Whoever reads the list has to walk
 * each array in pairs starting at index 1.
 */
namespace NetSuiteConnector {
  using System.Collections.Generic;
  
  internal partial class TableViewCatalog {
    /// <summary>
    /// Appends 69 entries to the list in the order written. Each Add puts its entry after whatever
    /// the list already holds, so calling this twice adds every view twice. Nothing here checks for
    /// duplicates or for names already present. A null list throws NullReferenceException on the
    /// first Add, before any entry goes in. No existing entry is removed or replaced.
    /// </summary>
    private static void AddTableViews3(List<string[]> tables) {
      // Layout of the 9-element form: index 0 is the kind, 1/2 is title and the view name, 3/4 is
      // other:isinternal and its value, 5/6 is other:customfieldtype and its value, and 7/8 is
      // description and its text. For this row the title is unitsTypeUom, the customfieldtype is
      // internal and the description is "The unitsTypeUom table.". The name appears twice, as the
      // title value and inside the description sentence, so renaming a view means editing both
      // strings.
      tables.Add(new string[9] { "VIEW", "title", "unitsTypeUom", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The unitsTypeUom table." });
      tables.Add(new string[9] { "VIEW", "title", "unitstype", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The unitstype table." });
      tables.Add(new string[9] { "VIEW", "title", "unlockedtimeperiod", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The unlockedtimeperiod table." });
      tables.Add(new string[9] { "VIEW", "title", "upsellItem", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The upsellItem table." });
      tables.Add(new string[9] { "VIEW", "title", "usagestatus", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The usagestatus table." });
      // The entry for usage comes after usagestatus, so the entries are not in strict alphabetical
      // order. Any consumer that needs sorted names has to sort them itself and cannot rely on the
      // order they were added.
      tables.Add(new string[9] { "VIEW", "title", "usage", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The usage table." });
      // Names keep their own casing, such as UserAuthorizationConsent next to usereventscript. The
      // strings are added exactly as written, and nothing here lowercases or normalizes them.
      tables.Add(new string[9] { "VIEW", "title", "UserAuthorizationConsent", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The UserAuthorizationConsent table." });
      tables.Add(new string[9] { "VIEW", "title", "usereventscript", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The usereventscript table." });
      tables.Add(new string[9] { "VIEW", "title", "UserOAuthToken", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The UserOAuthToken table." });
      tables.Add(new string[9] { "VIEW", "title", "usrauditlog", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The usrauditlog table." });
      tables.Add(new string[9] { "VIEW", "title", "usrdsauditlog", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The usrdsauditlog table." });
      tables.Add(new string[9] { "VIEW", "title", "usrdsexecutionlog", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The usrdsexecutionlog table." });
      tables.Add(new string[9] { "VIEW", "title", "usrexecutionlog", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The usrexecutionlog table." });
      tables.Add(new string[9] { "VIEW", "title", "usrsavedsearchexec", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The usrsavedsearchexec table." });
      tables.Add(new string[9] { "VIEW", "title", "usrsavedsearch", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The usrsavedsearch table." });
      tables.Add(new string[9] { "VIEW", "title", "validatePostbackStatus", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The validatePostbackStatus table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorAchAcct", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorAchAcct table." });
      // This is the first 11-element row. Its customfieldtype is RECORD instead of internal, and
      // an extra pair, other:recordtype with the value -289, comes before description. That pushes
      // description from indexes 7/8 to 9/10, so code that reads by fixed position instead of by
      // key would misread rows like this one. The declared array size must match the number of
      // initializer values, and C# rejects a mismatch at compile time. Adding or removing a pair
      // therefore also means changing the size.
      tables.Add(new string[11] { "VIEW", "title", "vendorAddressbookEntityAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The vendorAddressbookEntityAddress table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorAddressbook", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorAddressbook table." });
      // This row and the other billing, payee and main address views below use the same RECORD
      // type with recordtype -289, as vendorAddressbookEntityAddress does.
      tables.Add(new string[11] { "VIEW", "title", "vendorBillBillingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The vendorBillBillingAddress table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorBillExpenseMachine", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorBillExpenseMachine table." });
      tables.Add(new string[9] { "VIEW", "title", "VendorBillInstallment", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The VendorBillInstallment table." });
      // vendorbill is its own entry, separate from vendorBillBillingAddress and
      // vendorBillExpenseMachine. Every related view gets its own flat row, and no array holds any
      // link or nesting that points to another entry.
      tables.Add(new string[9] { "VIEW", "title", "vendorbill", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorbill table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorBulkMerge", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorBulkMerge table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorCampaigns", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorCampaigns table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorcategory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorcategory table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorCompanyContact", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorCompanyContact table." });
      // This row follows the same 11-element RECORD layout as the vendor bill address row. Only
      // the title and description strings differ.
      tables.Add(new string[11] { "VIEW", "title", "vendorCreditBillingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The vendorCreditBillingAddress table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorCreditExpenseMachine", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorCreditExpenseMachine table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorcredit", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorcredit table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorCurrencyBalance", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorCurrencyBalance table." });
      tables.Add(new string[11] { "VIEW", "title", "vendorPaymentPayeeAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The vendorPaymentPayeeAddress table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorpayment", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorpayment table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorprepaymentapplication", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorprepaymentapplication table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorprepayment", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorprepayment table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorRate", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorRate table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorRequestForQuoteItemItemPricingDiscount", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorRequestForQuoteItemItemPricingDiscount table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorRequestForQuoteItemItemPricing", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorRequestForQuoteItemItemPricing table." });
      // This row also uses RECORD with -289. Keeping the recordtype pair directly before
      // description matches the position used by the other 11-element rows.
      tables.Add(new string[11] { "VIEW", "title", "vendorReturnAuthorizationBillingAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The vendorReturnAuthorizationBillingAddress table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorReturnAuthorizationExpenseMachine", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorReturnAuthorizationExpenseMachine table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorreturnauthorization", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorreturnauthorization table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorRolesForSearch", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorRolesForSearch table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorSubscriptionMessageHistory", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorSubscriptionMessageHistory table." });
      tables.Add(new string[9] { "VIEW", "title", "vendorSubscriptions", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vendorSubscriptions table." });
      // This is a RECORD row, but its recordtype value is -549 instead of -289. The recordtype
      // value therefore changes from row to row, and RECORD alone does not determine it.
      tables.Add(new string[11] { "VIEW", "title", "vendorsubsidiaryrelationship", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-549", "description", "The vendorsubsidiaryrelationship table." });
      // vendor is the only entry in this method whose customfieldtype is ENTITY. It still uses the
      // 9-element form with no recordtype pair, so description stays at indexes 7/8.
      tables.Add(new string[9] { "VIEW", "title", "vendor", "other:isinternal", "true", "other:customfieldtype", "ENTITY", "description", "The vendor table." });
      // Every entry in this method sets other:isinternal to the string "true". It is text, not a
      // bool, so any consumer has to compare or parse the string.
      tables.Add(new string[9] { "VIEW", "title", "verificationMatchCode", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The verificationMatchCode table." });
      tables.Add(new string[9] { "VIEW", "title", "vsoeDeferralType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vsoeDeferralType table." });
      tables.Add(new string[9] { "VIEW", "title", "vsoeDiscountType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vsoeDiscountType table." });
      tables.Add(new string[9] { "VIEW", "title", "vsoeSopGroupType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The vsoeSopGroupType table." });
      // Plain rows like this one carry only the four standard pairs. The description is always
      // "The " plus the title plus " table.".
      tables.Add(new string[9] { "VIEW", "title", "wave", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The wave table." });
      tables.Add(new string[9] { "VIEW", "title", "WbsAmount", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The WbsAmount table." });
      tables.Add(new string[9] { "VIEW", "title", "WbsLine", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The WbsLine table." });
      tables.Add(new string[9] { "VIEW", "title", "wbs", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The wbs table." });
      tables.Add(new string[9] { "VIEW", "title", "webSiteFieldsetRecordType", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The webSiteFieldsetRecordType table." });
      tables.Add(new string[9] { "VIEW", "title", "website", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The website table." });
      tables.Add(new string[9] { "VIEW", "title", "winlossreason", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The winlossreason table." });
      tables.Add(new string[9] { "VIEW", "title", "workCalendarHoliday", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The workCalendarHoliday table." });
      tables.Add(new string[9] { "VIEW", "title", "workCalendar", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The workCalendar table." });
      tables.Add(new string[9] { "VIEW", "title", "workflowactionscript", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The workflowactionscript table." });
      tables.Add(new string[9] { "VIEW", "title", "workorderclose", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The workorderclose table." });
      tables.Add(new string[9] { "VIEW", "title", "workordercompletion", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The workordercompletion table." });
      tables.Add(new string[9] { "VIEW", "title", "workorderissue", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The workorderissue table." });
      tables.Add(new string[9] { "VIEW", "title", "workOrderPartner", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The workOrderPartner table." });
      tables.Add(new string[9] { "VIEW", "title", "workOrderSalesTeam", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The workOrderSalesTeam table." });
      tables.Add(new string[9] { "VIEW", "title", "workorder", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The workorder table." });
      // This is the last RECORD row in the method. It again uses recordtype -289 and the
      // 11-element layout, so its description sits at indexes 9/10.
      tables.Add(new string[11] { "VIEW", "title", "WorkplaceMainAddress", "other:isinternal", "true", "other:customfieldtype", "RECORD", "other:recordtype", "-289", "description", "The WorkplaceMainAddress table." });
      tables.Add(new string[9] { "VIEW", "title", "workplace", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The workplace table." });
      // zone is the final entry. After this Add the method returns, leaving the list longer by
      // exactly the number of rows above. A new view placed after this row would need the same 9-
      // or 11-element shape to be read consistently with the rest.
      tables.Add(new string[9] { "VIEW", "title", "zone", "other:isinternal", "true", "other:customfieldtype", "internal", "description", "The zone table." });
    }
  }
}
