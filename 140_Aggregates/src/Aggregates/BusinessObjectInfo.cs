/*
 * Keeps a static, name-keyed table of business object descriptors. Each descriptor records which
 * of six operations its object allows, the service contract its operations go through, an optional
 * separate contract for write operations, and an enabled flag. The static constructor builds the
 * whole table once, before Lookup or any other static member is first used. Lookup hands back the
 * descriptor for a name or raises RequestException. BuildOperationUri then joins a fixed schema
 * namespace prefix, a contract chosen by GetOperationPath, and the operation name.
 */
using System.Linq;

namespace Aggregates
{
    /// <summary>
    /// Instances cannot change after construction: every field is private, only the ten-argument
    /// constructor assigns them, and no other member writes to them, so a registered descriptor
    /// keeps its capabilities for the life of the process.
    /// </summary>
    class BusinessObjectInfo
    {
        private string name;

        private bool readable;

        private bool creatable;

        private bool updatable;

        private bool deletable;

        private bool listable;

        private bool batchable;

        /// <summary>
        /// Contract for every operation that GetOperationPath treats as non-write, and the fallback
        /// for write operations whenever writeInterface is rejected by StringUtil.xD.
        /// </summary>
        private string serviceInterface;

        /// <summary>
        /// Null for every entry built with the eight-argument constructor; among the registered
        /// entries, only ten name it, and each of those pairs IInventoryCards with
        /// IInventoryTransactions.
        /// </summary>
        private string writeInterface;

        /// <summary>
        /// Defaults to true through the nine-argument constructor; only entries that pass false
        /// explicitly (Policy, AllLoggedExceptionData, LoggedExceptionDataByKey and
        /// BusinessObjectUserAssignment) turn it off, and it is set independently of the six
        /// capability flags.
        /// </summary>
        private bool enabledFlag;


        /// <summary>
        /// The Is* accessors return the constructor-supplied flags unchanged, and there are no
        /// setters, so a caller's answer for a given object name never varies between calls.
        /// </summary>
        public bool IsReadable()
        {
            bool result = this.readable;
            return result;
        }

        public bool IsCreatable()
        {
            bool result = this.creatable;
            return result;
        }

        public bool IsUpdatable()
        {
            bool result = this.updatable;
            return result;
        }

        public bool IsEnabledFlag()
        {
            bool result = this.enabledFlag;
            return result;
        }

        public bool IsDeletable()
        {
            bool result = this.deletable;
            return result;
        }

        public bool IsListable()
        {
            bool result = this.listable;
            return result;
        }

        public bool IsBatchable()
        {
            bool result = this.batchable;
            return result;
        }

        /// <summary>
        /// Eight-argument form passes null for writeInterface, and the next constructor in the
        /// chain adds enabledFlag true, so most registry entries end up with a single contract and
        /// enabled.
        /// </summary>
        public BusinessObjectInfo(string name, bool readable, bool creatable, bool updatable, bool deletable, bool listable, bool batchable, string serviceInterface) : this(name, readable, creatable, updatable, deletable, listable, batchable, serviceInterface, null)
        {
        }

        /// <summary>
        /// Nine-argument form supplies enabledFlag true; the ten inventory entries that name a
        /// separate write contract are built through it.
        /// </summary>
        public BusinessObjectInfo(string name, bool readable, bool creatable, bool updatable, bool deletable, bool listable, bool batchable, string serviceInterface, string writeInterface) : this(name, readable, creatable, updatable, deletable, listable, batchable, serviceInterface, writeInterface, true)
        {
        }

        /// <summary>
        /// The only constructor that assigns fields; the other two reach it through this(...)
        /// chaining, so any field added later must be set here or it stays at its default.
        /// </summary>
        public BusinessObjectInfo(string name, bool readable, bool creatable, bool updatable, bool deletable, bool listable, bool batchable, string serviceInterface, string writeInterface, bool enabledFlag)
        {
            this.name = name;
            this.readable = readable;
            this.creatable = creatable;
            this.updatable = updatable;
            this.deletable = deletable;
            this.listable = listable;
            this.batchable = batchable;
            this.serviceInterface = serviceInterface;
            this.writeInterface = writeInterface;
            this.enabledFlag = enabledFlag;
        }

        /// <summary>
        /// The result is the fixed prefix followed by contract, a slash and the operation. For
        /// example, on the Employee descriptor, an operation string that none of the three
        /// StringUtil.lc checks flags gives a result ending in IEmployee/ followed by that
        /// operation unchanged.
        /// </summary>
        public string BuildOperationUri(string operation)
        {
            string uri = "http://schemas.microsoft.com/dynamics/gp/2010/01/" + this.GetOperationPath(operation);
            return uri;
        }

        /// <summary>
        /// Chooses between the two contracts based only on the operation string; the operation
        /// itself is appended as given, with no change to its case.
        /// </summary>
        private string GetOperationPath(string operation)
        {
            string contract = "";
            string path;
            // isRead is true only when all three StringUtil.lc calls return false, so any
            // operation name those checks do not flag, whatever it means, falls into the read
            // branch.
            bool isRead = !StringUtil.lc(operation, "Create", true) && !StringUtil.lc(operation, "Update", true) && !StringUtil.lc(operation, "Delete", true);
            if (!isRead)
            {
                // Write branch: writeInterface is used unless StringUtil.xD returns true for it,
                // in which case serviceInterface is used. For InventoryAdjustment this picks
                // IInventoryTransactions over IInventoryCards.
                contract = (!StringUtil.xD(writeInterface) ? writeInterface : this.serviceInterface);
            }
            else
            {
                // Non-write operations never consult writeInterface, so the paired inventory
                // entries still resolve their other operations through IInventoryCards.
                contract = this.serviceInterface;
            }
            path = contract + "/" + operation;
            return path;
        }

        /// <summary>
        /// Callers get either a descriptor or an exception, never null; a name the table does not
        /// yield stops the request with a message that names the object.
        /// </summary>
        public static BusinessObjectInfo Lookup(string objectName)
        {
            // objectName reaches registry.x unchanged; the key strings given in the static
            // constructor are identical to each descriptor's own name argument, so lookups must
            // use those exact spellings.
            BusinessObjectInfo info = (BusinessObjectInfo)BusinessObjectInfo.registry.x(objectName);
            BusinessObjectInfo result;
            bool missing = info == null;
            if (!missing)
            {
                result = info;
            }
            else
            {
                // The message is built by string concatenation, which treats a null objectName as
                // empty text between the two literal parts.
                throw new RequestException("The object: " + objectName + " is not currently supported.");
            }
            return result;
        }

        /// <summary>
        /// Runs once, before Lookup or registry is first touched. registry is already constructed
        /// here because static field initializers execute before the static constructor body, even
        /// though its declaration sits below this method.
        /// </summary>
        static BusinessObjectInfo()
        {
            // Flags after the name are, in order, readable, creatable, updatable, deletable,
            // listable and batchable. InventoryVariance therefore reads, creates and updates but
            // cannot delete, list or batch, and its ninth argument gives its write operations
            // their own contract.
            BusinessObjectInfo.registry.V("InventoryVariance", new BusinessObjectInfo("InventoryVariance", true, true, true, false, false, false, "IInventoryCards", "IInventoryTransactions"));
            BusinessObjectInfo.registry.V("ServiceCall", new BusinessObjectInfo("ServiceCall", true, true, true, true, false, false, "IFieldService"));
            BusinessObjectInfo.registry.V("ChangedSalesOrderKey", new BusinessObjectInfo("ChangedSalesOrderKey", true, false, false, false, false, false, "ISalesChanges"));
            BusinessObjectInfo.registry.V("ChangedSalespersonKey", new BusinessObjectInfo("ChangedSalespersonKey", true, false, false, false, false, false, "IRecievableChanges"));
            BusinessObjectInfo.registry.V("SalesDocument", new BusinessObjectInfo("SalesDocument", true, false, false, false, false, false, "ISalesOrderTransactions"));
            BusinessObjectInfo.registry.V("ReceivablesFinanceCharge", new BusinessObjectInfo("ReceivablesFinanceCharge", true, true, true, false, false, false, "IReceivableTransactions"));
            BusinessObjectInfo.registry.V("PayablesMiscellaneousCharge", new BusinessObjectInfo("PayablesMiscellaneousCharge", true, true, true, false, false, false, "IPayablesTransactions"));
            // CorporateAccount reverses the usual pattern: IsReadable returns false while create,
            // update and delete are all allowed.
            BusinessObjectInfo.registry.V("CorporateAccount", new BusinessObjectInfo("CorporateAccount", false, true, true, true, false, false, "IReceivableCards"));
            BusinessObjectInfo.registry.V("EmployeeAddress", new BusinessObjectInfo("EmployeeAddress", true, true, true, true, true, false, "IEmployee"));
            BusinessObjectInfo.registry.V("Employee", new BusinessObjectInfo("Employee", true, true, true, true, false, false, "IEmployee"));
            BusinessObjectInfo.registry.V("MulticurrencySetup", new BusinessObjectInfo("MulticurrencySetup", true, true, false, false, false, false, "ICurrency"));
            BusinessObjectInfo.registry.V("CurrencyPostingAccount", new BusinessObjectInfo("CurrencyPostingAccount", true, true, false, false, false, false, "ICurrency"));
            // SalesBackorder sets all six capability flags, as do SalesInvoice, SalesReturn,
            // SalesQuote, SalesOrder and PurchaseOrder; SalesFulfillmentOrder, by contrast, omits
            // batchable.
            BusinessObjectInfo.registry.V("SalesBackorder", new BusinessObjectInfo("SalesBackorder", true, true, true, true, true, true, "ISalesOrderTransactions"));
            BusinessObjectInfo.registry.V("GLFixedAllocationAccount", new BusinessObjectInfo("GLFixedAllocationAccount", true, true, true, false, false, false, "IGeneralLedger"));
            BusinessObjectInfo.registry.V("PaymentTerms", new BusinessObjectInfo("PaymentTerms", true, true, false, false, false, false, "IPaymentTerms"));
            BusinessObjectInfo.registry.V("BackOfficeRoleAssignment", new BusinessObjectInfo("BackOfficeRoleAssignment", true, false, true, false, false, false, "IBackOfficeRole"));
            BusinessObjectInfo.registry.V("ProjectEmployeeExpense", new BusinessObjectInfo("ProjectEmployeeExpense", true, true, false, false, false, false, "IProjectAccounting"));
            BusinessObjectInfo.registry.V("VendorPlannedOrder", new BusinessObjectInfo("VendorPlannedOrder", true, true, false, false, false, false, "IPlannedOrder"));
            // ReceivablesReturn is batchable without being deletable or listable, so no capability
            // can be inferred from another; each must be read through its own accessor.
            BusinessObjectInfo.registry.V("ReceivablesReturn", new BusinessObjectInfo("ReceivablesReturn", true, true, true, false, false, true, "IReceivableTransactions"));
            BusinessObjectInfo.registry.V("Currency", new BusinessObjectInfo("Currency", true, true, false, false, false, false, "ICurrency"));
            BusinessObjectInfo.registry.V("Company", new BusinessObjectInfo("Company", true, true, false, false, false, false, "ICompany"));
            BusinessObjectInfo.registry.V("ApplicantTest", new BusinessObjectInfo("ApplicantTest", true, true, true, true, true, false, "IApplicant"));
            // LoggedValidationResult allows creation only; every other capability flag is false
            // while the object stays enabled.
            BusinessObjectInfo.registry.V("LoggedValidationResult", new BusinessObjectInfo("LoggedValidationResult", false, true, false, false, false, false, "IException"));
            BusinessObjectInfo.registry.V("ApplicantInterview", new BusinessObjectInfo("ApplicantInterview", true, true, true, true, true, false, "IApplicant"));
            BusinessObjectInfo.registry.V("ItemVendor", new BusinessObjectInfo("ItemVendor", true, true, true, true, false, false, "IInventoryCards", "IInventoryTransactions"));
            BusinessObjectInfo.registry.V("SalesInvoice", new BusinessObjectInfo("SalesInvoice", true, true, true, true, true, true, "ISalesOrderTransactions"));
            BusinessObjectInfo.registry.V("GLPostingAccount", new BusinessObjectInfo("GLPostingAccount", true, true, true, false, false, false, "IGeneralLedger"));
            BusinessObjectInfo.registry.V("PayablesFinanceCharge", new BusinessObjectInfo("PayablesFinanceCharge", true, true, true, false, false, false, "IPayablesTransactions"));
            BusinessObjectInfo.registry.V("ShippingMethod", new BusinessObjectInfo("ShippingMethod", true, true, false, false, false, false, "IShippingMethod"));
            BusinessObjectInfo.registry.V("ReceivablesServiceRepair", new BusinessObjectInfo("ReceivablesServiceRepair", true, true, true, false, false, false, "IReceivableTransactions"));
            BusinessObjectInfo.registry.V("CompletePolicy", new BusinessObjectInfo("CompletePolicy", false, true, false, false, false, false, "IPolicy"));
            BusinessObjectInfo.registry.V("HRRequisition", new BusinessObjectInfo("HRRequisition", true, true, true, true, false, false, "IHRSkills"));
            BusinessObjectInfo.registry.V("PostedPayablesVendorPayments", new BusinessObjectInfo("PostedPayablesVendorPayments", true, true, false, false, false, false, "IReceivableTransactions"));
            BusinessObjectInfo.registry.V("InventoriedItem", new BusinessObjectInfo("InventoriedItem", true, true, false, false, false, false, "IInventoryCards"));
            // Ten-argument form with a null write contract and enabledFlag false; listable is the
            // only capability set, so the entry can be looked up but reports itself disabled.
            BusinessObjectInfo.registry.V("AllLoggedExceptionData", new BusinessObjectInfo("AllLoggedExceptionData", false, false, false, false, true, false, "IException", null, false));
            BusinessObjectInfo.registry.V("GLAccountCategory", new BusinessObjectInfo("GLAccountCategory", true, false, false, false, false, false, "IGeneralLedger"));
            BusinessObjectInfo.registry.V("ApplicantApplication", new BusinessObjectInfo("ApplicantApplication", true, true, false, false, true, false, "IApplicant"));
            BusinessObjectInfo.registry.V("CashReceipt", new BusinessObjectInfo("CashReceipt", true, true, true, false, false, true, "IReceivableTransactions"));
            BusinessObjectInfo.registry.V("Bank", new BusinessObjectInfo("Bank", true, true, false, false, false, false, "IBank"));
            BusinessObjectInfo.registry.V("ItemClass", new BusinessObjectInfo("ItemClass", true, false, false, false, false, false, "IInventoryCards"));
            BusinessObjectInfo.registry.V("VendorManufacturingOrder", new BusinessObjectInfo("VendorManufacturingOrder", true, true, false, false, false, false, "IManufacturingOrder"));
            BusinessObjectInfo.registry.V("ChangedUofMScheduleKey", new BusinessObjectInfo("ChangedUofMScheduleKey", true, false, false, false, false, false, "IInventoryChanges"));
            BusinessObjectInfo.registry.V("CustomerReceivablesSummary", new BusinessObjectInfo("CustomerReceivablesSummary", true, true, false, false, false, false, "IReceivableTransactions"));
            BusinessObjectInfo.registry.V("ProjectMiscellaneousLog", new BusinessObjectInfo("ProjectMiscellaneousLog", true, true, false, false, false, false, "IProjectAccounting"));
            BusinessObjectInfo.registry.V("Item", new BusinessObjectInfo("Item", true, true, false, false, false, false, "IInventoryCards"));
            BusinessObjectInfo.registry.V("ChangedInternetAddressKey", new BusinessObjectInfo("ChangedInternetAddressKey", true, false, false, false, false, false, "ICommonChanges"));
            BusinessObjectInfo.registry.V("ProjectTimesheet", new BusinessObjectInfo("ProjectTimesheet", true, true, false, false, false, false, "IProjectAccounting"));
            BusinessObjectInfo.registry.V("ManufacturingOrder", new BusinessObjectInfo("ManufacturingOrder", true, true, false, false, false, false, "IManufacturingOrder"));
            BusinessObjectInfo.registry.V("PurchaseInvoice", new BusinessObjectInfo("PurchaseInvoice", true, true, true, false, false, false, "IPurchaseOrderTransactions"));
            // SalesItem permits update only, and its main contract is IInventoryTransactions, the
            // contract that the paired inventory entries use only as their write contract.
            BusinessObjectInfo.registry.V("SalesItem", new BusinessObjectInfo("SalesItem", false, false, true, false, false, false, "IInventoryTransactions"));
            BusinessObjectInfo.registry.V("PayablesReturn", new BusinessObjectInfo("PayablesReturn", true, true, true, false, false, false, "IPayablesTransactions"));
            BusinessObjectInfo.registry.V("SalesReturn", new BusinessObjectInfo("SalesReturn", true, true, true, true, true, true, "ISalesOrderTransactions"));
            BusinessObjectInfo.registry.V("ServiceQuote", new BusinessObjectInfo("ServiceQuote", true, true, true, true, false, false, "IFieldService"));
            // Policy sets five capability flags yet passes enabledFlag false, which shows that
            // IsEnabledFlag and the capability accessors answer separate questions.
            BusinessObjectInfo.registry.V("Policy", new BusinessObjectInfo("Policy", true, true, true, true, true, false, "IPolicy", null, false));
            BusinessObjectInfo.registry.V("ItemWarehouse", new BusinessObjectInfo("ItemWarehouse", true, true, true, false, false, false, "IInventoryCards", "IInventoryTransactions"));
            BusinessObjectInfo.registry.V("UofMSchedule", new BusinessObjectInfo("UofMSchedule", true, true, false, false, false, false, "IInventoryCards"));
            BusinessObjectInfo.registry.V("ChangedCustomerAddressKey", new BusinessObjectInfo("ChangedCustomerAddressKey", true, false, false, false, false, false, "IRecievableChanges"));
            BusinessObjectInfo.registry.V("UserAssignableBusinessObject", new BusinessObjectInfo("UserAssignableBusinessObject", true, false, false, false, false, false, "IBusinessObjectUserAssignment"));
            BusinessObjectInfo.registry.V("PurchaseReceipt", new BusinessObjectInfo("PurchaseReceipt", true, true, true, false, false, false, "IPurchaseOrderTransactions"));
            BusinessObjectInfo.registry.V("GLVariableAllocationAccount", new BusinessObjectInfo("GLVariableAllocationAccount", true, true, true, false, false, false, "IGeneralLedger"));
            BusinessObjectInfo.registry.V("CompanyAddress", new BusinessObjectInfo("CompanyAddress", true, true, false, false, false, false, "ICompany"));
            BusinessObjectInfo.registry.V("WSEnabledCompany", new BusinessObjectInfo("WSEnabledCompany", true, false, false, false, false, false, "ICompany"));
            BusinessObjectInfo.registry.V("ReceivablesWarranty", new BusinessObjectInfo("ReceivablesWarranty", true, true, true, false, false, false, "IReceivableTransactions"));
            BusinessObjectInfo.registry.V("PriceLevel", new BusinessObjectInfo("PriceLevel", true, true, false, false, false, false, "IInventoryCards"));
            BusinessObjectInfo.registry.V("ReceivablesCreditMemo", new BusinessObjectInfo("ReceivablesCreditMemo", true, true, true, false, false, true, "IReceivableTransactions"));
            BusinessObjectInfo.registry.V("InventoryAdjustment", new BusinessObjectInfo("InventoryAdjustment", true, true, true, false, false, false, "IInventoryCards", "IInventoryTransactions"));
            BusinessObjectInfo.registry.V("ApplicantReference", new BusinessObjectInfo("ApplicantReference", true, true, true, true, true, false, "IApplicant"));
            BusinessObjectInfo.registry.V("ChangedSalesInvoiceKey", new BusinessObjectInfo("ChangedSalesInvoiceKey", true, false, false, false, false, false, "ISalesChanges"));
            BusinessObjectInfo.registry.V("Vendor", new BusinessObjectInfo("Vendor", true, true, true, true, false, false, "IPayablesCards"));
            BusinessObjectInfo.registry.V("ProjectChangeOrder", new BusinessObjectInfo("ProjectChangeOrder", true, true, false, false, false, false, "IProjectAccounting"));
            BusinessObjectInfo.registry.V("PlannedOrder", new BusinessObjectInfo("PlannedOrder", true, true, false, false, false, false, "IPlannedOrder"));
            BusinessObjectInfo.registry.V("ProjectContract", new BusinessObjectInfo("ProjectContract", true, true, false, false, false, false, "IProjectAccounting"));
            BusinessObjectInfo.registry.V("Project", new BusinessObjectInfo("Project", true, true, false, false, false, false, "IProjectAccounting"));
            BusinessObjectInfo.registry.V("CountryRegionCode", new BusinessObjectInfo("CountryRegionCode", true, true, false, false, false, false, "ICountryRegionCode"));
            // GLPostedTransaction's only flag is creatable, unlike every other IGeneralLedger
            // entry in this table, each of which is readable.
            BusinessObjectInfo.registry.V("GLPostedTransaction", new BusinessObjectInfo("GLPostedTransaction", false, true, false, false, false, false, "IGeneralLedger"));
            BusinessObjectInfo.registry.V("SalesTerritory", new BusinessObjectInfo("SalesTerritory", true, true, false, false, false, false, "ISalesTerritory"));
            BusinessObjectInfo.registry.V("ApplicantWorkHistory", new BusinessObjectInfo("ApplicantWorkHistory", true, true, true, true, true, false, "IApplicant"));
            BusinessObjectInfo.registry.V("SalesProcessHoldSetup", new BusinessObjectInfo("SalesProcessHoldSetup", true, true, true, true, false, false, "ISalesOrderTransactions"));
            BusinessObjectInfo.registry.V("CustomerAddress", new BusinessObjectInfo("CustomerAddress", true, true, true, true, true, false, "IReceivableCards"));
            BusinessObjectInfo.registry.V("ChangedPricingKey", new BusinessObjectInfo("ChangedPricingKey", true, false, false, false, false, false, "IInventoryChanges"));
            BusinessObjectInfo.registry.V("Salesperson", new BusinessObjectInfo("Salesperson", true, true, false, false, false, false, "ISalesperson"));
            BusinessObjectInfo.registry.V("SalespersonCommissions", new BusinessObjectInfo("SalespersonCommissions", true, true, false, false, false, false, "ISalesOrderTransactions"));
            BusinessObjectInfo.registry.V("WSEnabledCompanyForUser", new BusinessObjectInfo("WSEnabledCompanyForUser", true, false, false, false, false, false, "ICompany"));
            BusinessObjectInfo.registry.V("GLUnitAccount", new BusinessObjectInfo("GLUnitAccount", true, true, true, false, false, false, "IGeneralLedger"));
            BusinessObjectInfo.registry.V("ChangedCustomerKey", new BusinessObjectInfo("ChangedCustomerKey", true, false, false, false, false, false, "IRecievableChanges"));
            BusinessObjectInfo.registry.V("Pricing", new BusinessObjectInfo("Pricing", true, true, true, false, false, false, "IInventoryCards", "IInventoryTransactions"));
            BusinessObjectInfo.registry.V("LoggedExceptionData", new BusinessObjectInfo("LoggedExceptionData", true, true, false, false, false, false, "IException"));
            BusinessObjectInfo.registry.V("BusinessObjectSummary", new BusinessObjectInfo("BusinessObjectSummary", true, false, false, false, false, false, "IBusinessObjectUserAssignment"));
            BusinessObjectInfo.registry.V("ChangedPriceLevelKey", new BusinessObjectInfo("ChangedPriceLevelKey", true, false, false, false, false, false, "IInventoryChanges"));
            BusinessObjectInfo.registry.V("SalesQuote", new BusinessObjectInfo("SalesQuote", true, true, true, true, true, true, "ISalesOrderTransactions"));
            BusinessObjectInfo.registry.V("SalesOrder", new BusinessObjectInfo("SalesOrder", true, true, true, true, true, true, "ISalesOrderTransactions"));
            BusinessObjectInfo.registry.V("PayablesCreditMemo", new BusinessObjectInfo("PayablesCreditMemo", true, true, true, false, false, false, "IPayablesTransactions"));
            BusinessObjectInfo.registry.V("GLAccount", new BusinessObjectInfo("GLAccount", true, true, false, false, false, false, "IGeneralLedger"));
            BusinessObjectInfo.registry.V("Service", new BusinessObjectInfo("Service", true, true, true, false, false, false, "IInventoryCards", "IInventoryTransactions"));
            BusinessObjectInfo.registry.V("PurchaseOrder", new BusinessObjectInfo("PurchaseOrder", true, true, true, true, true, true, "IPurchaseOrderTransactions"));
            BusinessObjectInfo.registry.V("PayablesInvoice", new BusinessObjectInfo("PayablesInvoice", true, true, true, false, false, false, "IPayablesTransactions"));
            BusinessObjectInfo.registry.V("ApplicantSkill", new BusinessObjectInfo("ApplicantSkill", true, true, true, true, true, false, "IApplicant"));
            BusinessObjectInfo.registry.V("ApplicantEducation", new BusinessObjectInfo("ApplicantEducation", true, true, true, true, true, false, "IApplicant"));
            BusinessObjectInfo.registry.V("ProjectBudget", new BusinessObjectInfo("ProjectBudget", true, true, false, false, false, false, "IProjectAccounting"));
            BusinessObjectInfo.registry.V("ChangedCurrencyKey", new BusinessObjectInfo("ChangedCurrencyKey", true, false, false, false, false, false, "ICommonChanges"));
            BusinessObjectInfo.registry.V("ReceivablesDebitMemo", new BusinessObjectInfo("ReceivablesDebitMemo", true, true, true, false, false, false, "IReceivableTransactions"));
            // BusinessObjectUserAssignment is readable, updatable and listable but disabled
            // through the tenth argument; the other two IBusinessObjectUserAssignment entries stay
            // enabled and set only readable.
            BusinessObjectInfo.registry.V("BusinessObjectUserAssignment", new BusinessObjectInfo("BusinessObjectUserAssignment", true, false, true, false, true, false, "IBusinessObjectUserAssignment", null, false));
            BusinessObjectInfo.registry.V("ChangedItemKey", new BusinessObjectInfo("ChangedItemKey", true, false, false, false, false, false, "IInventoryChanges"));
            BusinessObjectInfo.registry.V("ServiceEquipment", new BusinessObjectInfo("ServiceEquipment", true, true, true, true, false, false, "IFieldService"));
            BusinessObjectInfo.registry.V("Skill", new BusinessObjectInfo("Skill", true, true, true, true, true, false, "IHRSkills"));
            BusinessObjectInfo.registry.V("PaymentCardType", new BusinessObjectInfo("PaymentCardType", true, true, false, false, false, false, "IPaymentCardType"));
            // Same shape as AllLoggedExceptionData: list-only and disabled. It shares the
            // IException contract with LoggedExceptionData and LoggedValidationResult, which both
            // stay enabled.
            BusinessObjectInfo.registry.V("LoggedExceptionDataByKey", new BusinessObjectInfo("LoggedExceptionDataByKey", false, false, false, false, true, false, "IException", null, false));
            BusinessObjectInfo.registry.V("BackOfficeRole", new BusinessObjectInfo("BackOfficeRole", true, true, false, false, false, false, "IBackOfficeRole"));
            BusinessObjectInfo.registry.V("InventoryTransfer", new BusinessObjectInfo("InventoryTransfer", true, true, true, false, false, false, "IInventoryCards", "IInventoryTransactions"));
            BusinessObjectInfo.registry.V("ReceivablesDocument", new BusinessObjectInfo("ReceivablesDocument", true, false, false, false, false, false, "IReceivableTransactions"));
            BusinessObjectInfo.registry.V("SkillSet", new BusinessObjectInfo("SkillSet", true, true, true, true, true, false, "IHRSkills"));
            BusinessObjectInfo.registry.V("PayablesDocument", new BusinessObjectInfo("PayablesDocument", true, false, false, false, false, false, "IPayablesTransactions"));
            // Warehouse is one of the ten paired inventory entries; Item, ItemClass,
            // InventoriedItem, UofMSchedule and PriceLevel name IInventoryCards alone, so their
            // write operations see a null writeInterface.
            BusinessObjectInfo.registry.V("Warehouse", new BusinessObjectInfo("Warehouse", true, true, true, false, false, false, "IInventoryCards", "IInventoryTransactions"));
            BusinessObjectInfo.registry.V("Batch", new BusinessObjectInfo("Batch", true, true, false, false, false, false, "IBatch"));
            BusinessObjectInfo.registry.V("Fee", new BusinessObjectInfo("Fee", true, true, true, false, false, false, "IInventoryCards", "IInventoryTransactions"));
            BusinessObjectInfo.registry.V("GLAccountFormat", new BusinessObjectInfo("GLAccountFormat", true, false, false, false, false, false, "IGLAccountFormat"));
            BusinessObjectInfo.registry.V("ReturnMaterialAuthorization", new BusinessObjectInfo("ReturnMaterialAuthorization", true, true, true, true, false, false, "IFieldService"));
            BusinessObjectInfo.registry.V("SalesFulfillmentOrder", new BusinessObjectInfo("SalesFulfillmentOrder", true, true, true, true, true, false, "ISalesOrderTransactions"));
            BusinessObjectInfo.registry.V("GLTransaction", new BusinessObjectInfo("GLTransaction", true, true, true, false, false, false, "IGeneralLedger"));
            BusinessObjectInfo.registry.V("Customer", new BusinessObjectInfo("Customer", true, true, true, true, true, false, "IReceivableCards"));
            BusinessObjectInfo.registry.V("EmployeePayCode", new BusinessObjectInfo("EmployeePayCode", true, true, true, true, false, false, "IEmployee"));
            BusinessObjectInfo.registry.V("ItemCurrency", new BusinessObjectInfo("ItemCurrency", true, true, true, false, false, false, "IInventoryCards", "IInventoryTransactions"));
            BusinessObjectInfo.registry.V("Applicant", new BusinessObjectInfo("Applicant", true, true, true, true, true, false, "IApplicant"));
            BusinessObjectInfo.registry.V("ReceivablesInvoice", new BusinessObjectInfo("ReceivablesInvoice", true, true, true, false, false, false, "IReceivableTransactions"));
            BusinessObjectInfo.registry.V("VendorAddress", new BusinessObjectInfo("VendorAddress", true, true, true, true, true, false, "IPayablesCards"));
            // Kit, like SalesItem, is update-only and uses IInventoryTransactions as its main
            // contract.
            BusinessObjectInfo.registry.V("Kit", new BusinessObjectInfo("Kit", false, false, true, false, false, false, "IInventoryTransactions"));
            BusinessObjectInfo.registry.V("CurrencyAccess", new BusinessObjectInfo("CurrencyAccess", true, true, false, false, false, false, "ICurrency"));
        }

        /// <summary>
        /// Shared by all lookups. The static constructor passes each descriptor to its V method
        /// paired with the descriptor's name, and Lookup calls its x method.
        /// </summary>
        public static ObjectRegistry registry = new ObjectRegistry();
    }
}
