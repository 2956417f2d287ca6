/*
 * Keeps a static table that maps each supported object name to the operations allowed on it and to
 * its service interface name. It also performs a login that returns a security context token.
 * KNl.s looks a name up in the shared table O, which the static constructor fills before any
 * lookup can run, and u(action) turns an entry's interface name into an action URI. KNS.qW returns
 * the XML descriptor of the login's inputs and outputs. KNS.Ym reads those same inputs from a Kaf,
 * sets up an lX client, sends a KNN token request and writes the parsed results back under the
 * declared output names.
 */
using System;

namespace dpp150Q
{
	/// <summary>
	/// One immutable entry per object name: six capability flags plus the service interface name
	/// used to build action URIs. Instances are created only in the static constructor, and callers
	/// reach them through s.
	/// </summary>
	class KNl
	{
		/// <summary>
		/// The name the entry was registered under. The static constructor always passes the same
		/// string as the table key.
		/// </summary>
		string objectName;
		bool listSupported;
		bool getSupported;
		bool createSupported;
		bool updateSupported;
		bool deleteSupported;
		/// <summary>
		/// Set from the constructor's seventh argument. In the table it is true only for some
		/// sales, receivables and purchase document types, for example SalesOrder, CashReceipt and
		/// PurchaseOrder.
		/// </summary>
		bool voidSupported;
		/// <summary>
		/// The interface segment placed between the fixed prefix and the action name in u(string).
		/// Several object names share one interface, for example Employee, EmployeeAddress and
		/// EmployeePayCode all use IEmployee.
		/// </summary>
		string serviceInterface;
		/// <summary>
		/// Shared registry filled once by the static constructor. Every KNl lookup through s goes
		/// through this instance, so entries added here are the only names s accepts.
		/// </summary>
		public static Kgj O;
		/// <summary>
		/// The parameterless accessors u, L, e, c and Q return the list, get, create, update and
		/// delete flags, in that order. Callers must keep this letter-to-flag mapping in mind when
		/// checking an operation.
		/// </summary>
		public bool u()
		{
			bool result = listSupported;
			return result;
		}
		public bool L()
		{
			bool result = getSupported;
			return result;
		}
		public bool e()
		{
			bool result = createSupported;
			return result;
		}
		public bool c()
		{
			bool result = updateSupported;
			return result;
		}
		public bool Q()
		{
			bool result = deleteSupported;
			return result;
		}
		/// <summary>
		/// Argument order is fixed: name, then the list, get, create, update, delete and void
		/// flags, then the interface name. Swapping two booleans in a table row silently changes
		/// which operations that object allows.
		/// </summary>
		public KNl(string name, bool list, bool get, bool create, bool update, bool delete, bool voidable, string contract)
		{
			objectName = name;
			listSupported = list;
			getSupported = get;
			createSupported = create;
			updateSupported = update;
			deleteSupported = delete;
			voidSupported = voidable;
			serviceInterface = contract;
		}
		/// <summary>
		/// Builds the action URI for this entry's interface. This overload is unrelated to the
		/// parameterless u(), which returns the list flag.
		/// </summary>
		public string u(string action)
		{
			// The URI is the fixed prefix, then serviceInterface, a slash and the action. For
			// example, the SalesOrder entry with action "X" ends in "ISalesOrderTransactions/X".
			// The action is appended exactly as given.
			string actionUri = "http://schemas.microsoft.com/dynamics/gp/2010/01/" + serviceInterface + "/" + action;
			return actionUri;
		}
		/// <summary>
		/// Resolves a name through O.J and casts the result to KNl. A null result is reported as an
		/// unsupported object rather than returned, so callers never receive null.
		/// </summary>
		public static KNl s(string name)
		{
			KNl found = (KNl)O.J(name);
			KNl result;
			bool exists = found != null;
			if (exists)
			{
				result = found;
			}
			else
			{
				// The message embeds the requested name as given, which lets a misspelled or
				// unregistered name be seen in the error text.
				throw new KUm("The object: " + name + " is not currently supported.");
			}
			return result;
		}
		/// <summary>
		/// Runs once, before the first access to O or s. It registers every supported object under
		/// its own name. Adding a new object means adding a row here whose key matches its first
		/// constructor argument.
		/// </summary>
		static KNl()
		{
			O = new Kgj();
			// Example row: InventoryVariance allows list, get and create but not update, delete or
			// void, and builds URIs under IInventoryTransactions.
			O.w((object)"InventoryVariance", (object)new KNl("InventoryVariance", true, true, true, false, false, false, "IInventoryTransactions"));
			O.w((object)"ServiceCall", (object)new KNl("ServiceCall", true, true, true, true, false, false, "IFieldService"));
			O.w((object)"ChangedSalesOrderKey", (object)new KNl("ChangedSalesOrderKey", true, false, false, false, false, false, "ISalesChanges"));
			O.w((object)"ChangedSalespersonKey", (object)new KNl("ChangedSalespersonKey", true, false, false, false, false, false, "IRecievableChanges"));
			O.w((object)"SalesDocument", (object)new KNl("SalesDocument", true, false, false, false, false, false, "ISalesOrderTransactions"));
			O.w((object)"ReceivablesFinanceCharge", (object)new KNl("ReceivablesFinanceCharge", true, true, true, false, false, false, "IReceivableTransactions"));
			O.w((object)"PayablesMiscellaneousCharge", (object)new KNl("PayablesMiscellaneousCharge", true, true, true, false, false, false, "IPayablesTransactions"));
			O.w((object)"CorporateAccount", (object)new KNl("CorporateAccount", false, true, true, true, false, false, "IReceivableCards"));
			O.w((object)"EmployeeAddress", (object)new KNl("EmployeeAddress", true, true, true, true, true, false, "IEmployee"));
			O.w((object)"Employee", (object)new KNl("Employee", true, true, true, true, false, false, "IEmployee"));
			O.w((object)"MulticurrencySetup", (object)new KNl("MulticurrencySetup", true, true, false, false, false, false, "ICurrency"));
			O.w((object)"CurrencyPostingAccount", (object)new KNl("CurrencyPostingAccount", true, true, false, false, false, false, "ICurrency"));
			O.w((object)"SalesBackorder", (object)new KNl("SalesBackorder", true, true, true, true, true, true, "ISalesOrderTransactions"));
			O.w((object)"GLFixedAllocationAccount", (object)new KNl("GLFixedAllocationAccount", true, true, true, false, false, false, "IGeneralLedger"));
			O.w((object)"PaymentTerms", (object)new KNl("PaymentTerms", true, true, false, false, false, false, "IPaymentTerms"));
			O.w((object)"BackOfficeRoleAssignment", (object)new KNl("BackOfficeRoleAssignment", true, false, true, false, false, false, "IBackOfficeRole"));
			O.w((object)"ProjectEmployeeExpense", (object)new KNl("ProjectEmployeeExpense", true, true, false, false, false, false, "IProjectAccounting"));
			O.w((object)"VendorPlannedOrder", (object)new KNl("VendorPlannedOrder", true, true, false, false, false, false, "IPlannedOrder"));
			O.w((object)"ReceivablesReturn", (object)new KNl("ReceivablesReturn", true, true, true, false, false, true, "IReceivableTransactions"));
			O.w((object)"Currency", (object)new KNl("Currency", true, true, false, false, false, false, "ICurrency"));
			O.w((object)"Company", (object)new KNl("Company", true, true, false, false, false, false, "ICompany"));
			O.w((object)"ApplicantTest", (object)new KNl("ApplicantTest", true, true, true, true, true, false, "IApplicant"));
			// Some entries cannot be listed. LoggedValidationResult, for example, only has get
			// set.
			O.w((object)"LoggedValidationResult", (object)new KNl("LoggedValidationResult", false, true, false, false, false, false, "IException"));
			O.w((object)"ApplicantInterview", (object)new KNl("ApplicantInterview", true, true, true, true, true, false, "IApplicant"));
			O.w((object)"ItemVendor", (object)new KNl("ItemVendor", true, true, true, true, false, false, "IInventoryTransactions"));
			O.w((object)"SalesInvoice", (object)new KNl("SalesInvoice", true, true, true, true, true, true, "ISalesOrderTransactions"));
			O.w((object)"GLPostingAccount", (object)new KNl("GLPostingAccount", true, true, true, false, false, false, "IGeneralLedger"));
			O.w((object)"PayablesFinanceCharge", (object)new KNl("PayablesFinanceCharge", true, true, true, false, false, false, "IPayablesTransactions"));
			O.w((object)"ShippingMethod", (object)new KNl("ShippingMethod", true, true, false, false, false, false, "IShippingMethod"));
			O.w((object)"ReceivablesServiceRepair", (object)new KNl("ReceivablesServiceRepair", true, true, true, false, false, false, "IReceivableTransactions"));
			O.w((object)"CompletePolicy", (object)new KNl("CompletePolicy", false, true, false, false, false, false, "IPolicy"));
			O.w((object)"HRRequisition", (object)new KNl("HRRequisition", true, true, true, true, false, false, "IHRSkills"));
			O.w((object)"PostedPayablesVendorPayments", (object)new KNl("PostedPayablesVendorPayments", true, true, false, false, false, false, "IReceivableTransactions"));
			O.w((object)"InventoriedItem", (object)new KNl("InventoriedItem", true, true, false, false, false, false, "IInventoryCards"));
			// An entry may allow a single operation only. AllLoggedExceptionData allows delete and
			// nothing else, and Kit further down allows only create.
			O.w((object)"AllLoggedExceptionData", (object)new KNl("AllLoggedExceptionData", false, false, false, false, true, false, "IException"));
			O.w((object)"GLAccountCategory", (object)new KNl("GLAccountCategory", true, false, false, false, false, false, "IGeneralLedger"));
			O.w((object)"ApplicantApplication", (object)new KNl("ApplicantApplication", true, true, false, false, true, false, "IApplicant"));
			O.w((object)"CashReceipt", (object)new KNl("CashReceipt", true, true, true, false, false, true, "IReceivableTransactions"));
			O.w((object)"Bank", (object)new KNl("Bank", true, true, false, false, false, false, "IBank"));
			O.w((object)"ItemClass", (object)new KNl("ItemClass", true, false, false, false, false, false, "IInventoryCards"));
			O.w((object)"VendorManufacturingOrder", (object)new KNl("VendorManufacturingOrder", true, true, false, false, false, false, "IManufacturingOrder"));
			O.w((object)"ChangedUofMScheduleKey", (object)new KNl("ChangedUofMScheduleKey", true, false, false, false, false, false, "IInventoryChanges"));
			O.w((object)"CustomerReceivablesSummary", (object)new KNl("CustomerReceivablesSummary", true, true, false, false, false, false, "IReceivableTransactions"));
			O.w((object)"ProjectMiscellaneousLog", (object)new KNl("ProjectMiscellaneousLog", true, true, false, false, false, false, "IProjectAccounting"));
			O.w((object)"Item", (object)new KNl("Item", true, true, false, false, false, false, "IInventoryCards"));
			O.w((object)"ChangedInternetAddressKey", (object)new KNl("ChangedInternetAddressKey", true, false, false, false, false, false, "ICommonChanges"));
			O.w((object)"ProjectTimesheet", (object)new KNl("ProjectTimesheet", true, true, false, false, false, false, "IProjectAccounting"));
			O.w((object)"ManufacturingOrder", (object)new KNl("ManufacturingOrder", true, true, false, false, false, false, "IManufacturingOrder"));
			O.w((object)"PurchaseInvoice", (object)new KNl("PurchaseInvoice", true, true, true, false, false, false, "IPurchaseOrderTransactions"));
			O.w((object)"SalesItem", (object)new KNl("SalesItem", false, false, true, false, false, false, "IInventoryTransactions"));
			O.w((object)"PayablesReturn", (object)new KNl("PayablesReturn", true, true, true, false, false, false, "IPayablesTransactions"));
			O.w((object)"SalesReturn", (object)new KNl("SalesReturn", true, true, true, true, true, true, "ISalesOrderTransactions"));
			O.w((object)"ServiceQuote", (object)new KNl("ServiceQuote", true, true, true, true, false, false, "IFieldService"));
			O.w((object)"Policy", (object)new KNl("Policy", true, true, true, true, true, false, "IPolicy"));
			O.w((object)"ItemWarehouse", (object)new KNl("ItemWarehouse", true, true, true, false, false, false, "IInventoryTransactions"));
			O.w((object)"UofMSchedule", (object)new KNl("UofMSchedule", true, true, false, false, false, false, "IInventoryCards"));
			O.w((object)"ChangedCustomerAddressKey", (object)new KNl("ChangedCustomerAddressKey", true, false, false, false, false, false, "IRecievableChanges"));
			O.w((object)"UserAssignableBusinessObject", (object)new KNl("UserAssignableBusinessObject", true, false, false, false, false, false, "IBusinessObjectUserAssignment"));
			O.w((object)"PurchaseReceipt", (object)new KNl("PurchaseReceipt", true, true, true, false, false, false, "IPurchaseOrderTransactions"));
			O.w((object)"GLVariableAllocationAccount", (object)new KNl("GLVariableAllocationAccount", true, true, true, false, false, false, "IGeneralLedger"));
			O.w((object)"CompanyAddress", (object)new KNl("CompanyAddress", true, true, false, false, false, false, "ICompany"));
			O.w((object)"WSEnabledCompany", (object)new KNl("WSEnabledCompany", true, false, false, false, false, false, "ICompany"));
			O.w((object)"ReceivablesWarranty", (object)new KNl("ReceivablesWarranty", true, true, true, false, false, false, "IReceivableTransactions"));
			O.w((object)"PriceLevel", (object)new KNl("PriceLevel", true, true, false, false, false, false, "IInventoryCards"));
			O.w((object)"ReceivablesCreditMemo", (object)new KNl("ReceivablesCreditMemo", true, true, true, false, false, true, "IReceivableTransactions"));
			O.w((object)"InventoryAdjustment", (object)new KNl("InventoryAdjustment", true, true, true, false, false, false, "IInventoryTransactions"));
			O.w((object)"ApplicantReference", (object)new KNl("ApplicantReference", true, true, true, true, true, false, "IApplicant"));
			O.w((object)"ChangedSalesInvoiceKey", (object)new KNl("ChangedSalesInvoiceKey", true, false, false, false, false, false, "ISalesChanges"));
			O.w((object)"Vendor", (object)new KNl("Vendor", true, true, true, true, false, false, "IPayablesCards"));
			O.w((object)"ProjectChangeOrder", (object)new KNl("ProjectChangeOrder", true, true, false, false, false, false, "IProjectAccounting"));
			O.w((object)"PlannedOrder", (object)new KNl("PlannedOrder", true, true, false, false, false, false, "IPlannedOrder"));
			O.w((object)"ProjectContract", (object)new KNl("ProjectContract", true, true, false, false, false, false, "IProjectAccounting"));
			O.w((object)"Project", (object)new KNl("Project", true, true, false, false, false, false, "IProjectAccounting"));
			O.w((object)"CountryRegionCode", (object)new KNl("CountryRegionCode", true, true, false, false, false, false, "ICountryRegionCode"));
			O.w((object)"GLPostedTransaction", (object)new KNl("GLPostedTransaction", false, true, false, false, false, false, "IGeneralLedger"));
			O.w((object)"SalesTerritory", (object)new KNl("SalesTerritory", true, true, false, false, false, false, "ISalesTerritory"));
			O.w((object)"ApplicantWorkHistory", (object)new KNl("ApplicantWorkHistory", true, true, true, true, true, false, "IApplicant"));
			O.w((object)"SalesProcessHoldSetup", (object)new KNl("SalesProcessHoldSetup", true, true, true, true, false, false, "ISalesOrderTransactions"));
			O.w((object)"CustomerAddress", (object)new KNl("CustomerAddress", true, true, true, true, true, false, "IReceivableCards"));
			O.w((object)"ChangedPricingKey", (object)new KNl("ChangedPricingKey", true, false, false, false, false, false, "IInventoryChanges"));
			O.w((object)"Salesperson", (object)new KNl("Salesperson", true, true, false, false, false, false, "ISalesperson"));
			O.w((object)"SalespersonCommissions", (object)new KNl("SalespersonCommissions", true, true, false, false, false, false, "ISalesOrderTransactions"));
			O.w((object)"WSEnabledCompanyForUser", (object)new KNl("WSEnabledCompanyForUser", true, false, false, false, false, false, "ICompany"));
			O.w((object)"GLUnitAccount", (object)new KNl("GLUnitAccount", true, true, true, false, false, false, "IGeneralLedger"));
			O.w((object)"ChangedCustomerKey", (object)new KNl("ChangedCustomerKey", true, false, false, false, false, false, "IRecievableChanges"));
			O.w((object)"Pricing", (object)new KNl("Pricing", true, true, true, false, false, false, "IInventoryTransactions"));
			O.w((object)"LoggedExceptionData", (object)new KNl("LoggedExceptionData", true, true, false, false, false, false, "IException"));
			O.w((object)"BusinessObjectSummary", (object)new KNl("BusinessObjectSummary", true, false, false, false, false, false, "IBusinessObjectUserAssignment"));
			O.w((object)"ChangedPriceLevelKey", (object)new KNl("ChangedPriceLevelKey", true, false, false, false, false, false, "IInventoryChanges"));
			O.w((object)"SalesQuote", (object)new KNl("SalesQuote", true, true, true, true, true, true, "ISalesOrderTransactions"));
			O.w((object)"SalesOrder", (object)new KNl("SalesOrder", true, true, true, true, true, true, "ISalesOrderTransactions"));
			O.w((object)"PayablesCreditMemo", (object)new KNl("PayablesCreditMemo", true, true, true, false, false, false, "IPayablesTransactions"));
			O.w((object)"GLAccount", (object)new KNl("GLAccount", true, true, false, false, false, false, "IGeneralLedger"));
			O.w((object)"Service", (object)new KNl("Service", true, true, true, false, false, false, "IInventoryTransactions"));
			O.w((object)"PurchaseOrder", (object)new KNl("PurchaseOrder", true, true, true, true, true, true, "IPurchaseOrderTransactions"));
			O.w((object)"PayablesInvoice", (object)new KNl("PayablesInvoice", true, true, true, false, false, false, "IPayablesTransactions"));
			O.w((object)"ApplicantSkill", (object)new KNl("ApplicantSkill", true, true, true, true, true, false, "IApplicant"));
			O.w((object)"ApplicantEducation", (object)new KNl("ApplicantEducation", true, true, true, true, true, false, "IApplicant"));
			O.w((object)"ProjectBudget", (object)new KNl("ProjectBudget", true, true, false, false, false, false, "IProjectAccounting"));
			O.w((object)"ChangedCurrencyKey", (object)new KNl("ChangedCurrencyKey", true, false, false, false, false, false, "ICommonChanges"));
			O.w((object)"ReceivablesDebitMemo", (object)new KNl("ReceivablesDebitMemo", true, true, true, false, false, false, "IReceivableTransactions"));
			O.w((object)"BusinessObjectUserAssignment", (object)new KNl("BusinessObjectUserAssignment", true, false, true, false, true, false, "IBusinessObjectUserAssignment"));
			O.w((object)"ChangedItemKey", (object)new KNl("ChangedItemKey", true, false, false, false, false, false, "IInventoryChanges"));
			O.w((object)"ServiceEquipment", (object)new KNl("ServiceEquipment", true, true, true, true, false, false, "IFieldService"));
			O.w((object)"Skill", (object)new KNl("Skill", true, true, true, true, true, false, "IHRSkills"));
			O.w((object)"PaymentCardType", (object)new KNl("PaymentCardType", true, true, false, false, false, false, "IPaymentCardType"));
			O.w((object)"LoggedExceptionDataByKey", (object)new KNl("LoggedExceptionDataByKey", false, false, false, false, true, false, "IException"));
			O.w((object)"BackOfficeRole", (object)new KNl("BackOfficeRole", true, true, false, false, false, false, "IBackOfficeRole"));
			O.w((object)"InventoryTransfer", (object)new KNl("InventoryTransfer", true, true, true, false, false, false, "IInventoryTransactions"));
			O.w((object)"ReceivablesDocument", (object)new KNl("ReceivablesDocument", true, false, false, false, false, false, "IReceivableTransactions"));
			O.w((object)"SkillSet", (object)new KNl("SkillSet", true, true, true, true, true, false, "IHRSkills"));
			O.w((object)"PayablesDocument", (object)new KNl("PayablesDocument", true, false, false, false, false, false, "IPayablesTransactions"));
			O.w((object)"Warehouse", (object)new KNl("Warehouse", true, true, true, false, false, false, "IInventoryTransactions"));
			O.w((object)"Batch", (object)new KNl("Batch", true, true, false, false, false, false, "IBatch"));
			O.w((object)"Fee", (object)new KNl("Fee", true, true, true, false, false, false, "IInventoryCards"));
			O.w((object)"GLAccountFormat", (object)new KNl("GLAccountFormat", true, false, false, false, false, false, "IGLAccountFormat"));
			O.w((object)"ReturnMaterialAuthorization", (object)new KNl("ReturnMaterialAuthorization", true, true, true, true, false, false, "IFieldService"));
			O.w((object)"SalesFulfillmentOrder", (object)new KNl("SalesFulfillmentOrder", true, true, true, true, true, false, "ISalesOrderTransactions"));
			O.w((object)"GLTransaction", (object)new KNl("GLTransaction", true, true, true, false, false, false, "IGeneralLedger"));
			O.w((object)"Customer", (object)new KNl("Customer", true, true, true, true, true, false, "IReceivableCards"));
			O.w((object)"EmployeePayCode", (object)new KNl("EmployeePayCode", true, true, true, true, false, false, "IEmployee"));
			O.w((object)"ItemCurrency", (object)new KNl("ItemCurrency", true, true, true, false, false, false, "IInventoryTransactions"));
			O.w((object)"Applicant", (object)new KNl("Applicant", true, true, true, true, true, false, "IApplicant"));
			O.w((object)"ReceivablesInvoice", (object)new KNl("ReceivablesInvoice", true, true, true, false, false, false, "IReceivableTransactions"));
			O.w((object)"VendorAddress", (object)new KNl("VendorAddress", true, true, true, true, true, false, "IPayablesCards"));
			O.w((object)"Kit", (object)new KNl("Kit", false, false, true, false, false, false, "IInventoryTransactions"));
			O.w((object)"CurrencyAccess", (object)new KNl("CurrencyAccess", true, true, false, false, false, false, "ICurrency"));
		}
	}
	/// <summary>
	/// Login operation that exchanges a user name, password and URL for a security context token,
	/// identifier, issuer entropy, token id and expiry, all written back to the calling Kaf.
	/// </summary>
	class KNS : li
	{
		/// <summary>
		/// Concatenates the descriptor through Kgz.SA and returns the text. The input and output
		/// names declared here are the same strings that Ym reads through XY and writes through jn,
		/// so renaming one side requires renaming the other.
		/// </summary>
		public string qW()
		{
			Kgz builder = new Kgz();
			builder.SA("<rsb:info desc='Get the security context token for gp request.'>");
			// The four KNU fragments are inserted between the opening info element and the timeout
			// input, in this fixed order.
			builder.SA(KNU.g);
			builder.SA(KNU.a);
			builder.SA(KNU.j);
			builder.SA(KNU.m);
			// The declared default of 60 matches the second argument Ym passes to KbK.Z when
			// applying the timeout.
			builder.SA("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			// Declares proxy_auto as taking precedence over the other proxy settings. Ym enforces
			// this by skipping all manual proxy configuration when proxy_auto is "true".
			builder.SA("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			builder.SA("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			// The five outputs declared from here on are exactly the five names Ym passes to
			// context.jn after the token response is read.
			builder.SA("<output name='identifier'      desc='The identifier to security key.' />");
			builder.SA("<output name='issuerentropy'   desc='The issuer entropy to compute new key.' />");
			builder.SA("<output name='securitycontext' desc='The security context for the next request.' />");
			builder.SA("<output name='tokenid'         desc='The token id of security context.' />");
			builder.SA("<output name='expires'         desc='The expires time for the new key.' />");
			builder.SA("</rsb:info>");
			string info = builder.ToString();
			return info;
		}
		/// <summary>
		/// Validates the credentials, builds and configures an lX client, obtains negotiation data,
		/// sends the token request and publishes the parsed results. Validation and KNU.r run
		/// before the try block, so their failures surface directly. Any failure after that,
		/// including the negotiation part-count check, is rethrown as one KUm with the
		/// login-failure text, and the client is disposed in every case once it exists.
		/// </summary>
		public void Ym(Kaf context)
		{
			string url = context.XY("url");
			string user = context.XY("user");
			string password = context.XY("password");
			lX client;
			string logFile;
			int verbosity;
			string timeout;
			string proxyServer;
			string proxyAuto;
			int proxyPort;
			string proxyUser;
			string proxyPassword;
			string proxyAuthToken;
			string proxyAuthScheme;
			string proxySslType;
			string firewallServer;
			string firewallPort;
			string firewallUser;
			string firewallPassword;
			string firewallType;
			int firewallPortNumber;
			string spnegoData;
			Kwv negotiator;
			string[] spnegoParts;
			KNN tokenRequest;
			string response;
			KfK responseReader;
			string identifier;
			string issuerEntropy;
			string expires;
			// All three of url, user and password must pass the lB check together, otherwise login
			// stops before any client is created.
			bool check = !KbK.lB(url) && !KbK.lB(user) && !KbK.lB(password);
			if (!check)
			{
				throw new KUm("Login failed: You must provide username password and url to login.");
			}
			// url is replaced by the KNU.r result, and this rewritten value is used both for
			// client.kb and for the KNN token request.
			url = KNU.r(url);
			// Assigned before the try so the finally block can tell whether construction got far
			// enough to need disposal.
			client = null;
			try
			{
				try
				{
					logFile = context.XY("logfile");
					verbosity = KbK.Z(context.XY("verbosity"), 1);
					// The client gets its fixed settings, a SOAP XML content type, the user, the
					// password and the URL before any optional listener, timeout, proxy or
					// firewall settings are applied.
					client = new lX();
					client.Q(3);
					client.H("application/soap+xml");
					client.km(user);
					client.kR(password);
					client.kb(url);
					// The LogListener is attached only when a logfile value is present. It
					// receives the verbosity computed just above, and only values of 3 or more
					// make it forward traffic.
					check = KbK.lB(logFile);
					if (!check)
					{
						client.V(new KNS.LogListener(context, logFile, verbosity));
					}
					// kC is called only when lB(timeout) is false, so without a timeout input the
					// client keeps whatever timeout it already has.
					timeout = context.XY("timeout");
					check = KbK.lB(timeout);
					if (!check)
					{
						client.kC(KbK.Z(timeout, 60));
					}
					proxyServer = context.XY("proxy_server");
					proxyAuto = context.XY("proxy_auto");
					// Normalises proxy_auto: a value that fails the lB check becomes "false",
					// anything else is lowercased. For example, "TRUE" becomes "true" and enables
					// automatic proxy detection.
					check = !KbK.lB(proxyAuto);
					if (!check)
					{
						proxyAuto = "false";
					}
					else
					{
						proxyAuto = proxyAuto.ToLower();
					}
					// Automatic proxy mode sends the RaiseProxyReadErrors=false setting through kD
					// and then calls kL(true).
					check = !proxyAuto.Equals("true");
					if (!check)
					{
						client.kD("RaiseProxyReadErrors=false");
						client.kL(true);
					}
					// Manual proxy settings are applied only when proxy_server is present and
					// automatic mode is off. With proxy_auto "true", every proxy_* input except
					// proxy_auto is ignored.
					check = KbK.lB(proxyServer) || proxyAuto.Equals("true");
					if (!check)
					{
						// The port comes from KbK.L with the context, the "proxy_port" name and
						// "http", not from a direct XY read like the other proxy inputs.
						proxyPort = KbK.L(context, "proxy_port", "http");
						proxyUser = context.XY("proxy_user");
						proxyPassword = context.XY("proxy_password");
						proxyAuthToken = context.XY("proxy_authtoken");
						proxyAuthScheme = context.XY("proxy_authscheme");
						proxySslType = context.XY("proxy_ssltype");
						client.K(proxyServer, proxyPort);
						// Maps the scheme name to a kQ code: basic 0, digest 1, proprietary 2,
						// none 3, ntlm 4, negotiate 5. A value matching none of these leaves kQ
						// uncalled.
						check = KbK.lB(proxyAuthScheme);
						if (!check)
						{
							check = !Kgw.o(proxyAuthScheme, "basic");
							if (!check)
							{
								client.kQ(0);
							}
							else
							{
								check = !Kgw.o(proxyAuthScheme, "digest");
								if (!check)
								{
									client.kQ(1);
								}
								else
								{
									check = !Kgw.o(proxyAuthScheme, "proprietary");
									if (!check)
									{
										client.kQ(2);
									}
									else
									{
										check = !Kgw.o(proxyAuthScheme, "none");
										if (!check)
										{
											client.kQ(3);
										}
										else
										{
											check = !Kgw.o(proxyAuthScheme, "ntlm");
											if (!check)
											{
												client.kQ(4);
											}
											else
											{
												check = !Kgw.o(proxyAuthScheme, "negotiate");
												if (!check)
												{
													client.kQ(5);
												}
											}
										}
									}
								}
							}
						}
						check = KbK.lB(proxyUser);
						if (!check)
						{
							client.kX(proxyUser);
						}
						check = KbK.lB(proxyPassword);
						if (!check)
						{
							client.kH(proxyPassword);
						}
						check = KbK.lB(proxyAuthToken);
						if (!check)
						{
							// A proxy token is passed as a ProxyAuthorization setting through kD,
							// in addition to any proxy user and password set above.
							client.kD("ProxyAuthorization=" + proxyAuthToken);
						}
						// Unlike the scheme, the SSL type is compared without a prior lB test. It
						// maps auto 0, always 1, never 2 and tunnel 3, and any other value leaves
						// ke uncalled.
						check = !Kgw.o(proxySslType, "auto");
						if (!check)
						{
							client.ke(0);
						}
						else
						{
							check = !Kgw.o(proxySslType, "always");
							if (!check)
							{
								client.ke(1);
							}
							else
							{
								check = !Kgw.o(proxySslType, "never");
								if (!check)
								{
									client.ke(2);
								}
								else
								{
									check = !Kgw.o(proxySslType, "tunnel");
									if (!check)
									{
										client.ke(3);
									}
								}
							}
						}
					}
					firewallServer = context.XY("firewall_server");
					firewallPort = context.XY("firewall_port");
					firewallUser = context.XY("firewall_user");
					firewallPassword = context.XY("firewall_password");
					firewallType = context.XY("firewall_type");
					// All firewall settings depend on firewall_server being present. Without it,
					// port, user, password and type are read but never applied.
					check = KbK.lB(firewallServer);
					if (!check)
					{
						// c is called before the server is set, and the port, user, password and
						// type setters follow only after that.
						client.c();
						client.o(firewallServer);
						check = KbK.lB(firewallPort);
						if (!check)
						{
							// The port text goes through KbK.Z with 0 as its second argument
							// before being passed to b.
							firewallPortNumber = KbK.Z(firewallPort, 0);
							client.b(firewallPortNumber);
						}
						check = KbK.lB(firewallUser);
						if (!check)
						{
							client.s(firewallUser);
						}
						check = KbK.lB(firewallPassword);
						if (!check)
						{
							client.u(firewallPassword);
						}
						// Maps the firewall type to an e code: none 0, tunnel 1, socks4 2, socks5
						// 3. Other values leave e uncalled.
						check = KbK.lB(firewallType);
						if (!check)
						{
							check = !Kgw.o(firewallType, "none");
							if (!check)
							{
								client.e(0);
							}
							else
							{
								check = !Kgw.o(firewallType, "tunnel");
								if (!check)
								{
									client.e(1);
								}
								else
								{
									check = !Kgw.o(firewallType, "socks4");
									if (!check)
									{
										client.e(2);
									}
									else
									{
										check = !Kgw.o(firewallType, "socks5");
										if (!check)
										{
											client.e(3);
										}
									}
								}
							}
						}
					}
					// The negotiation data comes either from the client's SpnegoSecurityData
					// setting through kD, or from a Kwv built on context.Un(). The lB test on
					// context.XY decides which source is used, and after the Kwv path F supplies
					// the data before e is called.
					spnegoData = null;
					check = !KbK.lB(context.XY(""));
					if (!check)
					{
						spnegoData = client.kD("SpnegoSecurityData");
					}
					else
					{
						negotiator = new Kwv(context.Un());
						spnegoData = negotiator.F();
						negotiator.e();
					}
					// The data must split on ';' into exactly five parts. Any other count aborts
					// the login, and the resulting KUm is then wrapped by the catch below.
					spnegoParts = KbK.lr(spnegoData, ";");
					check = spnegoParts.Length == 5;
					if (!check)
					{
						throw new KUm("Spengo authentication failed.");
					}
					// The KNN request is built from the five parts and the rewritten url. Sf sends
					// it through the context and returns the response text parsed below.
					tokenRequest = new KNN(spnegoParts, url);
					response = tokenRequest.Sf(context);
					// The reader is constructed with a null Kaf and the raw response text.
					responseReader = new KfK((Kaf)null, response);
					// Each value is read by passing a path to K and then taking L. Every L must
					// directly follow its own K, or the wrong element's value would be stored
					// under the output name.
					responseReader.K("/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
					identifier = responseReader.L();
					context.jn("identifier", identifier);
					responseReader.K("/RequestSecurityTokenResponse/Entropy/BinarySecret");
					issuerEntropy = responseReader.L();
					context.jn("issuerentropy", issuerEntropy);
					// securitycontext and tokenid come from the KNN request object itself rather
					// than from the response paths.
					context.jn("securitycontext", tokenRequest.w());
					context.jn("tokenid", tokenRequest.u());
					responseReader.K("/RequestSecurityTokenResponse/Lifetime/Expires");
					expires = responseReader.L();
					context.jn("expires", expires);
					// UO is called once, only after all five outputs have been set with jn.
					context.UO();
				}
				catch (Exception ex)
				{
					// Every failure inside the try, including the KUm thrown for a bad part count,
					// is rewrapped with this text plus KbK.RB of the caught exception.
					throw new KUm("Failed to log into Dynamics GP Server, please check your settings. Error message: " + KbK.RB(ex));
				}
			}
			finally
			{
				// Runs on success and on failure. A null client means the failure happened before
				// lX was constructed, for example in reading logfile or verbosity.
				check = client == null;
				if (!check)
				{
					client.Dispose();
				}
			}
		}
		public KNS()
		{
		}
		/// <summary>
		/// Listener handed to the client when a log file is given. Every callback is empty except
		/// O, which forwards raw traffic data.
		/// </summary>
		sealed class LogListener : cz
		{
			Kaf context;
			string logFile;
			int verbosity;
			public LogListener(Kaf context, string logFile, int verbosity)
			{
				this.context = context;
				this.logFile = logFile;
				this.verbosity = verbosity;
			}
			/// <summary>
			/// These callbacks are empty, so those events from the client are discarded whatever
			/// the verbosity.
			/// </summary>
			public void Bh(int code, string text)
			{
			}
			public void R(string name, int code, string text)
			{
			}
			public void Bv(int code, string text)
			{
			}
			public void Yq(int code)
			{
			}
			public void BR(int code, string text)
			{
			}
			public void BG(string name, string value)
			{
			}
			public void BT(string name, bool[] flags)
			{
			}
			public void Y(string first, string second, string third, string fourth, string fifth, bool flag)
			{
			}
			public void f(byte[] data, string first, string second, string third, bool[] flags)
			{
			}
			public void YY(string text)
			{
			}
			public void YU(int code)
			{
			}
			public void G(string name, int code, string text)
			{
			}
			/// <summary>
			/// Forwards traffic only at verbosity 3 or above. The data is converted with KbK.Ro,
			/// and direction 0 is passed to KNU.L as true while every other direction is passed as
			/// false.
			/// </summary>
			public void O(int direction, long position, int length, byte[] data)
			{
				bool loggingEnabled = verbosity >= 3;
				if (!loggingEnabled)
				{
				}
				else
				{
					// Exceptions from conversion or KNU.L are swallowed, so a logging problem
					// never interrupts the request in progress.
					try
					{
						KNU.L(context, KbK.Ro(data), direction == 0);
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
