/*
 * Keeps a fixed table of business object names, each with the operations the object supports and
 * its service interface name, and handles the login that obtains a security context token. TBH
 * fills its static registry P once, before the class is first used; callers look an object up
 * through y and build action strings through E. TBK.kY checks the url, user and password, then
 * configures an EA component with SOAP content type, credentials, optional logging, timeout, proxy
 * and firewall settings. It then gets five-part security data, requests a token through TBm, reads
 * the response with TrP and writes five outputs back into the input. The nested dk listener
 * forwards transferred bytes to TBc.t when verbosity is at least 3.
 */
using System;
using System.Configuration.Install;
using System.Resources;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Services;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.ServiceProcess;
using System.Management;
using System.Security.Principal;
using evdefen.ado;
using evdefen.utilities;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using evdefen.middleware;

namespace calneRen {
  /// <summary>
  /// Describes one business object: its name, six capability flags and the service interface used
  /// in its action strings. Instances are built only inside the static constructor and stored in P
  /// under the object's name.
  /// </summary>
  internal class TBH
  {
    /// <summary>
    /// This initializer runs before the body of the static constructor, so P already exists when
    /// the constructor registers entries into it.
    /// </summary>
    public static Tcr P = new Tcr();
    /// <summary>
    /// Returns the flag set from the getList constructor argument, telling whether the object can
    /// be listed.
    /// </summary>
    public bool B()
    {
      bool result = this.supportsGetList;
      return result;
    }
    
    /// <summary>
    /// Returns the flag set from the getByKey argument, telling whether a single object can be
    /// fetched by key.
    /// </summary>
    public bool c()
    {
      bool result = this.supportsGetByKey;
      return result;
    }
    
    /// <summary>
    /// Returns the flag set from the create argument.
    /// </summary>
    public bool U()
    {
      bool result = this.supportsCreate;
      return result;
    }
    
    /// <summary>
    /// Returns the flag set from the update argument.
    /// </summary>
    public bool S()
    {
      bool result = this.supportsUpdate;
      return result;
    }
    
    /// <summary>
    /// Returns the flag set from the delete argument.
    /// </summary>
    public bool J()
    {
      bool result = this.supportsDelete;
      return result;
    }
    
    /// <summary>
    /// The boolean arguments follow a fixed order: list, get by key, create, update, delete, void.
    /// For example, "Kit" is registered with only create set to true, while "SalesOrder" has all
    /// six set to true.
    /// </summary>
    public TBH(string name, bool getList, bool getByKey, bool create, bool update, bool delete, bool voidable, string serviceInterface)
    {
      this.name = name;
      this.supportsGetList = getList;
      this.supportsGetByKey = getByKey;
      this.supportsCreate = create;
      this.supportsUpdate = update;
      this.supportsDelete = delete;
      this.supportsVoid = voidable;
      this.serviceInterface = serviceInterface;
    }
    
    /// <summary>
    /// Builds the action identifier by joining the fixed schema prefix, this object's service
    /// interface and the action with "/" separators. For SalesOrder with the action "Create", the
    /// result ends in "ISalesOrderTransactions/Create". The action is appended unchecked, and the
    /// capability flags are not consulted here.
    /// </summary>
    public string E(string action)
    {
      string result = "http://schemas.microsoft.com/dynamics/gp/2010/01/" + this.serviceInterface + "/" + action;
      return result;
    }
    
    /// <summary>
    /// Looks objectName up in P and casts the result to TBH. A null result becomes a TSG "not
    /// currently supported" error, so callers never get null back. Names match only as they were
    /// registered in the static constructor.
    /// </summary>
    public static TBH y(string objectName)
    {
      TBH info = (TBH) TBH.P.U(objectName);
      TBH result;
      if (info != null)
      {
        result = info;
      }
      else
      {
        throw new TSG("The object: " + objectName + " is not currently supported.");
      }
      
      return result;
    }
    
    /// <summary>
    /// Registers every supported object once, before the first use of TBH. Each key equals the name
    /// passed to the constructor. To add an object, add another line here with the flags in
    /// constructor order and its service interface.
    /// </summary>
    static TBH()
    {
      TBH.P.t("InventoryVariance", new TBH("InventoryVariance", true, true, true, false, false, false, "IInventoryTransactions"));
      TBH.P.t("ServiceCall", new TBH("ServiceCall", true, true, true, true, false, false, "IFieldService"));
      TBH.P.t("ChangedSalesOrderKey", new TBH("ChangedSalesOrderKey", true, false, false, false, false, false, "ISalesChanges"));
      TBH.P.t("ChangedSalespersonKey", new TBH("ChangedSalespersonKey", true, false, false, false, false, false, "IRecievableChanges"));
      TBH.P.t("SalesDocument", new TBH("SalesDocument", true, false, false, false, false, false, "ISalesOrderTransactions"));
      TBH.P.t("ReceivablesFinanceCharge", new TBH("ReceivablesFinanceCharge", true, true, true, false, false, false, "IReceivableTransactions"));
      TBH.P.t("PayablesMiscellaneousCharge", new TBH("PayablesMiscellaneousCharge", true, true, true, false, false, false, "IPayablesTransactions"));
      TBH.P.t("CorporateAccount", new TBH("CorporateAccount", false, true, true, true, false, false, "IReceivableCards"));
      TBH.P.t("EmployeeAddress", new TBH("EmployeeAddress", true, true, true, true, true, false, "IEmployee"));
      TBH.P.t("Employee", new TBH("Employee", true, true, true, true, false, false, "IEmployee"));
      TBH.P.t("MulticurrencySetup", new TBH("MulticurrencySetup", true, true, false, false, false, false, "ICurrency"));
      TBH.P.t("CurrencyPostingAccount", new TBH("CurrencyPostingAccount", true, true, false, false, false, false, "ICurrency"));
      TBH.P.t("SalesBackorder", new TBH("SalesBackorder", true, true, true, true, true, true, "ISalesOrderTransactions"));
      TBH.P.t("GLFixedAllocationAccount", new TBH("GLFixedAllocationAccount", true, true, true, false, false, false, "IGeneralLedger"));
      TBH.P.t("PaymentTerms", new TBH("PaymentTerms", true, true, false, false, false, false, "IPaymentTerms"));
      TBH.P.t("BackOfficeRoleAssignment", new TBH("BackOfficeRoleAssignment", true, false, true, false, false, false, "IBackOfficeRole"));
      TBH.P.t("ProjectEmployeeExpense", new TBH("ProjectEmployeeExpense", true, true, false, false, false, false, "IProjectAccounting"));
      TBH.P.t("VendorPlannedOrder", new TBH("VendorPlannedOrder", true, true, false, false, false, false, "IPlannedOrder"));
      TBH.P.t("ReceivablesReturn", new TBH("ReceivablesReturn", true, true, true, false, false, true, "IReceivableTransactions"));
      TBH.P.t("Currency", new TBH("Currency", true, true, false, false, false, false, "ICurrency"));
      TBH.P.t("Company", new TBH("Company", true, true, false, false, false, false, "ICompany"));
      TBH.P.t("ApplicantTest", new TBH("ApplicantTest", true, true, true, true, true, false, "IApplicant"));
      TBH.P.t("LoggedValidationResult", new TBH("LoggedValidationResult", false, true, false, false, false, false, "IException"));
      TBH.P.t("ApplicantInterview", new TBH("ApplicantInterview", true, true, true, true, true, false, "IApplicant"));
      TBH.P.t("ItemVendor", new TBH("ItemVendor", true, true, true, true, false, false, "IInventoryTransactions"));
      TBH.P.t("SalesInvoice", new TBH("SalesInvoice", true, true, true, true, true, true, "ISalesOrderTransactions"));
      TBH.P.t("GLPostingAccount", new TBH("GLPostingAccount", true, true, true, false, false, false, "IGeneralLedger"));
      TBH.P.t("PayablesFinanceCharge", new TBH("PayablesFinanceCharge", true, true, true, false, false, false, "IPayablesTransactions"));
      TBH.P.t("ShippingMethod", new TBH("ShippingMethod", true, true, false, false, false, false, "IShippingMethod"));
      TBH.P.t("ReceivablesServiceRepair", new TBH("ReceivablesServiceRepair", true, true, true, false, false, false, "IReceivableTransactions"));
      TBH.P.t("CompletePolicy", new TBH("CompletePolicy", false, true, false, false, false, false, "IPolicy"));
      TBH.P.t("HRRequisition", new TBH("HRRequisition", true, true, true, true, false, false, "IHRSkills"));
      TBH.P.t("PostedPayablesVendorPayments", new TBH("PostedPayablesVendorPayments", true, true, false, false, false, false, "IReceivableTransactions"));
      TBH.P.t("InventoriedItem", new TBH("InventoriedItem", true, true, false, false, false, false, "IInventoryCards"));
      TBH.P.t("AllLoggedExceptionData", new TBH("AllLoggedExceptionData", false, false, false, false, true, false, "IException"));
      TBH.P.t("GLAccountCategory", new TBH("GLAccountCategory", true, false, false, false, false, false, "IGeneralLedger"));
      TBH.P.t("ApplicantApplication", new TBH("ApplicantApplication", true, true, false, false, true, false, "IApplicant"));
      TBH.P.t("CashReceipt", new TBH("CashReceipt", true, true, true, false, false, true, "IReceivableTransactions"));
      TBH.P.t("Bank", new TBH("Bank", true, true, false, false, false, false, "IBank"));
      TBH.P.t("ItemClass", new TBH("ItemClass", true, false, false, false, false, false, "IInventoryCards"));
      TBH.P.t("VendorManufacturingOrder", new TBH("VendorManufacturingOrder", true, true, false, false, false, false, "IManufacturingOrder"));
      TBH.P.t("ChangedUofMScheduleKey", new TBH("ChangedUofMScheduleKey", true, false, false, false, false, false, "IInventoryChanges"));
      TBH.P.t("CustomerReceivablesSummary", new TBH("CustomerReceivablesSummary", true, true, false, false, false, false, "IReceivableTransactions"));
      TBH.P.t("ProjectMiscellaneousLog", new TBH("ProjectMiscellaneousLog", true, true, false, false, false, false, "IProjectAccounting"));
      TBH.P.t("Item", new TBH("Item", true, true, false, false, false, false, "IInventoryCards"));
      TBH.P.t("ChangedInternetAddressKey", new TBH("ChangedInternetAddressKey", true, false, false, false, false, false, "ICommonChanges"));
      TBH.P.t("ProjectTimesheet", new TBH("ProjectTimesheet", true, true, false, false, false, false, "IProjectAccounting"));
      TBH.P.t("ManufacturingOrder", new TBH("ManufacturingOrder", true, true, false, false, false, false, "IManufacturingOrder"));
      TBH.P.t("PurchaseInvoice", new TBH("PurchaseInvoice", true, true, true, false, false, false, "IPurchaseOrderTransactions"));
      TBH.P.t("SalesItem", new TBH("SalesItem", false, false, true, false, false, false, "IInventoryTransactions"));
      TBH.P.t("PayablesReturn", new TBH("PayablesReturn", true, true, true, false, false, false, "IPayablesTransactions"));
      TBH.P.t("SalesReturn", new TBH("SalesReturn", true, true, true, true, true, true, "ISalesOrderTransactions"));
      TBH.P.t("ServiceQuote", new TBH("ServiceQuote", true, true, true, true, false, false, "IFieldService"));
      TBH.P.t("Policy", new TBH("Policy", true, true, true, true, true, false, "IPolicy"));
      TBH.P.t("ItemWarehouse", new TBH("ItemWarehouse", true, true, true, false, false, false, "IInventoryTransactions"));
      TBH.P.t("UofMSchedule", new TBH("UofMSchedule", true, true, false, false, false, false, "IInventoryCards"));
      TBH.P.t("ChangedCustomerAddressKey", new TBH("ChangedCustomerAddressKey", true, false, false, false, false, false, "IRecievableChanges"));
      TBH.P.t("UserAssignableBusinessObject", new TBH("UserAssignableBusinessObject", true, false, false, false, false, false, "IBusinessObjectUserAssignment"));
      TBH.P.t("PurchaseReceipt", new TBH("PurchaseReceipt", true, true, true, false, false, false, "IPurchaseOrderTransactions"));
      TBH.P.t("GLVariableAllocationAccount", new TBH("GLVariableAllocationAccount", true, true, true, false, false, false, "IGeneralLedger"));
      TBH.P.t("CompanyAddress", new TBH("CompanyAddress", true, true, false, false, false, false, "ICompany"));
      TBH.P.t("WSEnabledCompany", new TBH("WSEnabledCompany", true, false, false, false, false, false, "ICompany"));
      TBH.P.t("ReceivablesWarranty", new TBH("ReceivablesWarranty", true, true, true, false, false, false, "IReceivableTransactions"));
      TBH.P.t("PriceLevel", new TBH("PriceLevel", true, true, false, false, false, false, "IInventoryCards"));
      TBH.P.t("ReceivablesCreditMemo", new TBH("ReceivablesCreditMemo", true, true, true, false, false, true, "IReceivableTransactions"));
      TBH.P.t("InventoryAdjustment", new TBH("InventoryAdjustment", true, true, true, false, false, false, "IInventoryTransactions"));
      TBH.P.t("ApplicantReference", new TBH("ApplicantReference", true, true, true, true, true, false, "IApplicant"));
      TBH.P.t("ChangedSalesInvoiceKey", new TBH("ChangedSalesInvoiceKey", true, false, false, false, false, false, "ISalesChanges"));
      TBH.P.t("Vendor", new TBH("Vendor", true, true, true, true, false, false, "IPayablesCards"));
      TBH.P.t("ProjectChangeOrder", new TBH("ProjectChangeOrder", true, true, false, false, false, false, "IProjectAccounting"));
      TBH.P.t("PlannedOrder", new TBH("PlannedOrder", true, true, false, false, false, false, "IPlannedOrder"));
      TBH.P.t("ProjectContract", new TBH("ProjectContract", true, true, false, false, false, false, "IProjectAccounting"));
      TBH.P.t("Project", new TBH("Project", true, true, false, false, false, false, "IProjectAccounting"));
      TBH.P.t("CountryRegionCode", new TBH("CountryRegionCode", true, true, false, false, false, false, "ICountryRegionCode"));
      TBH.P.t("GLPostedTransaction", new TBH("GLPostedTransaction", false, true, false, false, false, false, "IGeneralLedger"));
      TBH.P.t("SalesTerritory", new TBH("SalesTerritory", true, true, false, false, false, false, "ISalesTerritory"));
      TBH.P.t("ApplicantWorkHistory", new TBH("ApplicantWorkHistory", true, true, true, true, true, false, "IApplicant"));
      TBH.P.t("SalesProcessHoldSetup", new TBH("SalesProcessHoldSetup", true, true, true, true, false, false, "ISalesOrderTransactions"));
      TBH.P.t("CustomerAddress", new TBH("CustomerAddress", true, true, true, true, true, false, "IReceivableCards"));
      TBH.P.t("ChangedPricingKey", new TBH("ChangedPricingKey", true, false, false, false, false, false, "IInventoryChanges"));
      TBH.P.t("Salesperson", new TBH("Salesperson", true, true, false, false, false, false, "ISalesperson"));
      TBH.P.t("SalespersonCommissions", new TBH("SalespersonCommissions", true, true, false, false, false, false, "ISalesOrderTransactions"));
      TBH.P.t("WSEnabledCompanyForUser", new TBH("WSEnabledCompanyForUser", true, false, false, false, false, false, "ICompany"));
      TBH.P.t("GLUnitAccount", new TBH("GLUnitAccount", true, true, true, false, false, false, "IGeneralLedger"));
      TBH.P.t("ChangedCustomerKey", new TBH("ChangedCustomerKey", true, false, false, false, false, false, "IRecievableChanges"));
      TBH.P.t("Pricing", new TBH("Pricing", true, true, true, false, false, false, "IInventoryTransactions"));
      TBH.P.t("LoggedExceptionData", new TBH("LoggedExceptionData", true, true, false, false, false, false, "IException"));
      TBH.P.t("BusinessObjectSummary", new TBH("BusinessObjectSummary", true, false, false, false, false, false, "IBusinessObjectUserAssignment"));
      TBH.P.t("ChangedPriceLevelKey", new TBH("ChangedPriceLevelKey", true, false, false, false, false, false, "IInventoryChanges"));
      TBH.P.t("SalesQuote", new TBH("SalesQuote", true, true, true, true, true, true, "ISalesOrderTransactions"));
      TBH.P.t("SalesOrder", new TBH("SalesOrder", true, true, true, true, true, true, "ISalesOrderTransactions"));
      TBH.P.t("PayablesCreditMemo", new TBH("PayablesCreditMemo", true, true, true, false, false, false, "IPayablesTransactions"));
      TBH.P.t("GLAccount", new TBH("GLAccount", true, true, false, false, false, false, "IGeneralLedger"));
      TBH.P.t("Service", new TBH("Service", true, true, true, false, false, false, "IInventoryTransactions"));
      TBH.P.t("PurchaseOrder", new TBH("PurchaseOrder", true, true, true, true, true, true, "IPurchaseOrderTransactions"));
      TBH.P.t("PayablesInvoice", new TBH("PayablesInvoice", true, true, true, false, false, false, "IPayablesTransactions"));
      TBH.P.t("ApplicantSkill", new TBH("ApplicantSkill", true, true, true, true, true, false, "IApplicant"));
      TBH.P.t("ApplicantEducation", new TBH("ApplicantEducation", true, true, true, true, true, false, "IApplicant"));
      TBH.P.t("ProjectBudget", new TBH("ProjectBudget", true, true, false, false, false, false, "IProjectAccounting"));
      TBH.P.t("ChangedCurrencyKey", new TBH("ChangedCurrencyKey", true, false, false, false, false, false, "ICommonChanges"));
      TBH.P.t("ReceivablesDebitMemo", new TBH("ReceivablesDebitMemo", true, true, true, false, false, false, "IReceivableTransactions"));
      TBH.P.t("BusinessObjectUserAssignment", new TBH("BusinessObjectUserAssignment", true, false, true, false, true, false, "IBusinessObjectUserAssignment"));
      TBH.P.t("ChangedItemKey", new TBH("ChangedItemKey", true, false, false, false, false, false, "IInventoryChanges"));
      TBH.P.t("ServiceEquipment", new TBH("ServiceEquipment", true, true, true, true, false, false, "IFieldService"));
      TBH.P.t("Skill", new TBH("Skill", true, true, true, true, true, false, "IHRSkills"));
      TBH.P.t("PaymentCardType", new TBH("PaymentCardType", true, true, false, false, false, false, "IPaymentCardType"));
      TBH.P.t("LoggedExceptionDataByKey", new TBH("LoggedExceptionDataByKey", false, false, false, false, true, false, "IException"));
      TBH.P.t("BackOfficeRole", new TBH("BackOfficeRole", true, true, false, false, false, false, "IBackOfficeRole"));
      TBH.P.t("InventoryTransfer", new TBH("InventoryTransfer", true, true, true, false, false, false, "IInventoryTransactions"));
      TBH.P.t("ReceivablesDocument", new TBH("ReceivablesDocument", true, false, false, false, false, false, "IReceivableTransactions"));
      TBH.P.t("SkillSet", new TBH("SkillSet", true, true, true, true, true, false, "IHRSkills"));
      TBH.P.t("PayablesDocument", new TBH("PayablesDocument", true, false, false, false, false, false, "IPayablesTransactions"));
      TBH.P.t("Warehouse", new TBH("Warehouse", true, true, true, false, false, false, "IInventoryTransactions"));
      TBH.P.t("Batch", new TBH("Batch", true, true, false, false, false, false, "IBatch"));
      TBH.P.t("Fee", new TBH("Fee", true, true, true, false, false, false, "IInventoryCards"));
      TBH.P.t("GLAccountFormat", new TBH("GLAccountFormat", true, false, false, false, false, false, "IGLAccountFormat"));
      TBH.P.t("ReturnMaterialAuthorization", new TBH("ReturnMaterialAuthorization", true, true, true, true, false, false, "IFieldService"));
      TBH.P.t("SalesFulfillmentOrder", new TBH("SalesFulfillmentOrder", true, true, true, true, true, false, "ISalesOrderTransactions"));
      TBH.P.t("GLTransaction", new TBH("GLTransaction", true, true, true, false, false, false, "IGeneralLedger"));
      TBH.P.t("Customer", new TBH("Customer", true, true, true, true, true, false, "IReceivableCards"));
      TBH.P.t("EmployeePayCode", new TBH("EmployeePayCode", true, true, true, true, false, false, "IEmployee"));
      TBH.P.t("ItemCurrency", new TBH("ItemCurrency", true, true, true, false, false, false, "IInventoryTransactions"));
      TBH.P.t("Applicant", new TBH("Applicant", true, true, true, true, true, false, "IApplicant"));
      TBH.P.t("ReceivablesInvoice", new TBH("ReceivablesInvoice", true, true, true, false, false, false, "IReceivableTransactions"));
      TBH.P.t("VendorAddress", new TBH("VendorAddress", true, true, true, true, true, false, "IPayablesCards"));
      TBH.P.t("Kit", new TBH("Kit", false, false, true, false, false, false, "IInventoryTransactions"));
      TBH.P.t("CurrencyAccess", new TBH("CurrencyAccess", true, true, false, false, false, false, "ICurrency"));
    }
    
    /// <summary>
    /// The object name as registered. The same string is used as its key in P.
    /// </summary>
    private string name;
    
    private bool supportsGetList;
    
    private bool supportsGetByKey;
    
    private bool supportsCreate;
    
    private bool supportsUpdate;
    
    private bool supportsDelete;
    
    /// <summary>
    /// Set from the voidable argument. For example, it is true for SalesInvoice and CashReceipt.
    /// </summary>
    private bool supportsVoid;
    
    /// <summary>
    /// The interface segment inserted by E between the schema prefix and the action.
    /// </summary>
    private string serviceInterface;
  }
  
  /// <summary>
  /// Login operation for the Dynamics GP connector. FL describes the inputs and outputs of the
  /// operation, and kY performs it against the server.
  /// </summary>
  internal class TBK : UF
  {
    /// <summary>
    /// Builds the operation's descriptor by passing fragments to info.Hi in this order: the opening
    /// rsb:info tag, four shared TBc inputs, the timeout, proxy and firewall inputs, the five
    /// outputs, and the closing tag. It then returns info.ToString(). The output names listed here
    /// match the five keys that kY writes with input.wd.
    /// </summary>
    public string FL()
    {
      TNG info = new TNG();
      info.Hi("<rsb:info desc='Get the security context token for gp request.'>");
      info.Hi(TBc.u);
      info.Hi(TBc.k);
      info.Hi(TBc.l);
      info.Hi(TBc.e);
      info.Hi("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
      info.Hi("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
      info.Hi("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
      info.Hi("<output name='identifier'      desc='The identifier to security key.' />");
      info.Hi("<output name='issuerentropy'   desc='The issuer entropy to compute new key.' />");
      info.Hi("<output name='securitycontext' desc='The security context for the next request.' />");
      info.Hi("<output name='tokenid'         desc='The token id of security context.' />");
      info.Hi("<output name='expires'         desc='The expires time for the new key.' />");
      info.Hi("</rsb:info>");
      string result = info.ToString();
      return result;
    }
    
    /// <summary>
    /// Performs the login. A missing url, user or password is rejected before any connection is set
    /// up. Every later step runs inside a try block, so any failure is reported as a single "Failed
    /// to log into Dynamics GP Server" TSG that carries TSm.wy's rendering of the cause. The
    /// finally block disposes the HTTP component whether the login succeeds or fails.
    /// </summary>
    public void kY(TdN input)
    {
      string url = input.Ck("url");
      string user = input.Ck("user");
      string password = input.Ck("password");
      // If TSm.Pn holds for any of the three values, the method throws here. This check sits
      // before the try block, so its message reaches the caller unwrapped.
      bool hasCredentials = !TSm.Pn(url) && !TSm.Pn(user) && !TSm.Pn(password);
      if (!hasCredentials)
      {
        throw new TSG("Login failed: You must provide username password and url to login.");
      }
      
      // From here on, the url returned by TBc.U replaces the caller's value, both for the
      // component and for the token request.
      url = TBc.U(url);
      // Declared outside the try block so the finally block can see it. It stays null if a failure
      // happens before the component is constructed, and the null check there skips disposal in
      // that case.
      EA http = null;
      try
      {
        string logFile = input.Ck("logfile");
        // The value 1 passed to TSm.D sits below the listener's threshold of 3. When verbosity is
        // 1 or 2, an attached dk listener forwards nothing.
        int verbosity = TSm.D(input.Ck("verbosity"), 1);
        http = new EA();
        http.U(3);
        // Login requests use SOAP 1.2 content type, with the user and password set directly on the
        // component before the url.
        http.q("application/soap+xml");
        http.hT(user);
        http.hB(password);
        http.hg(url);
        bool hasLogFile = !TSm.Pn(logFile);
        // A listener is attached only when a log file name is supplied. Without one, transfer
        // callbacks go nowhere regardless of verbosity.
        if (hasLogFile)
        {
          http.x(new TBK.dk(input, logFile, verbosity));
        }
        
        string timeout = input.Ck("timeout");
        // The timeout is set only when one is supplied; otherwise the component keeps its own
        // setting. TSm.D receives 60 as its second argument, which matches the default stated in
        // FL.
        bool hasTimeout = !TSm.Pn(timeout);
        if (hasTimeout)
        {
          http.hW(TSm.D(timeout, 60));
        }
        
        string proxyServer = input.Ck("proxy_server");
        string proxyAuto = input.Ck("proxy_auto");
        // proxy_auto is normalized to lower case, with "false" used when TSm.Pn holds. As a
        // result, "TRUE" and "True" both select automatic detection, while values such as "yes"
        // select neither the automatic nor the explicit path.
        bool noProxyAuto = TSm.Pn(proxyAuto);
        if (noProxyAuto)
        {
          proxyAuto = "false";
        }
        else
        {
          proxyAuto = proxyAuto.ToLower();
        }
        
        bool useAutoProxy = proxyAuto.Equals("true");
        // Automatic proxy detection sets RaiseProxyReadErrors=false through the configuration call
        // before enabling detection with hY(true).
        if (useAutoProxy)
        {
          http.hv("RaiseProxyReadErrors=false");
          http.hY(true);
        }
        
        // Explicit proxy settings are applied only when a proxy server is given and automatic
        // detection is off. This is how automatic detection takes precedence, as FL's description
        // of proxy_auto states.
        bool skipProxy = TSm.Pn(proxyServer) || proxyAuto.Equals("true");
        if (!skipProxy)
        {
          // The port is read through TSm.h with the "http" argument, instead of being parsed the
          // way firewall_port is.
          int proxyPort = TSm.h(input, "proxy_port", "http");
          string proxyUser = input.Ck("proxy_user");
          string proxyPassword = input.Ck("proxy_password");
          string proxyAuthToken = input.Ck("proxy_authtoken");
          string proxyAuthScheme = input.Ck("");
          string proxySslType = input.Ck("proxy_ssltype");
          // The server and port are set first. The optional authentication settings that follow
          // are applied only when their values are present.
          http.S(proxyServer, proxyPort);
          bool noAuthScheme = TSm.Pn(proxyAuthScheme);
          if (!noAuthScheme)
          {
            // Scheme names are matched through TNN.B in turn and mapped to codes: basic 0, digest
            // 1, proprietary 2, none 3, ntlm 4, negotiate 5. A name matching none of them leaves
            // the scheme unset. Negotiate is accepted here even though FL does not list it.
            bool schemeBasic = TNN.B(proxyAuthScheme, "basic");
            if (schemeBasic)
            {
              http.hi(0);
            }
            else
            {
              bool schemeDigest = TNN.B(proxyAuthScheme, "digest");
              if (schemeDigest)
              {
                http.hi(1);
              }
              else
              {
                bool schemeProprietary = TNN.B(proxyAuthScheme, "proprietary");
                if (schemeProprietary)
                {
                  http.hi(2);
                }
                else
                {
                  bool schemeNone = TNN.B(proxyAuthScheme, "none");
                  if (schemeNone)
                  {
                    http.hi(3);
                  }
                  else
                  {
                    bool schemeNtlm = TNN.B(proxyAuthScheme, "ntlm");
                    if (schemeNtlm)
                    {
                      http.hi(4);
                    }
                    else
                    {
                      bool schemeNegotiate = TNN.B(proxyAuthScheme, "negotiate");
                      if (schemeNegotiate)
                      {
                        http.hi(5);
                      }
                    }
                  }
                }
              }
            }
          }
          
          bool noProxyUser = TSm.Pn(proxyUser);
          if (!noProxyUser)
          {
            http.hr(proxyUser);
          }
          
          bool noProxyPassword = TSm.Pn(proxyPassword);
          if (!noProxyPassword)
          {
            http.hM(proxyPassword);
          }
          
          bool noProxyAuthToken = TSm.Pn(proxyAuthToken);
          if (!noProxyAuthToken)
          {
            // The token is passed as a ProxyAuthorization configuration string, not through the
            // user and password setters.
            http.hv("ProxyAuthorization=" + proxyAuthToken);
          }
          
          // SSL types map to codes: auto 0, always 1, never 2, tunnel 3. A missing or unmatched
          // value sets nothing, since unlike the scheme block there is no TSm.Pn guard around this
          // chain.
          bool sslAuto = TNN.B(proxySslType, "auto");
          if (sslAuto)
          {
            http.hC(0);
          }
          else
          {
            bool sslAlways = TNN.B(proxySslType, "always");
            if (sslAlways)
            {
              http.hC(1);
            }
            else
            {
              bool sslNever = TNN.B(proxySslType, "never");
              if (sslNever)
              {
                http.hC(2);
              }
              else
              {
                bool sslTunnel = TNN.B(proxySslType, "tunnel");
                if (sslTunnel)
                {
                  http.hC(3);
                }
              }
            }
          }
        }
        
        string firewallServer = input.Ck("firewall_server");
        string firewallPort = input.Ck("firewall_port");
        string firewallUser = input.Ck("firewall_user");
        string firewallPassword = input.Ck("firewall_password");
        string firewallType = input.Ck("firewall_type");
        bool noFirewall = TSm.Pn(firewallServer);
        // Firewall settings apply only when a firewall server is given. In that case http.t() is
        // called before the server is set, and port, user, password and type are each applied only
        // when supplied.
        if (!noFirewall)
        {
          http.t();
          http.g(firewallServer);
          bool noFirewallPort = TSm.Pn(firewallPort);
          if (!noFirewallPort)
          {
            // TSm.D receives 0 as its second argument when the port text is converted.
            int port = TSm.D(firewallPort, 0);
            http.K(port);
          }
          
          bool noFirewallUser = TSm.Pn(firewallUser);
          if (!noFirewallUser)
          {
            http.E(firewallUser);
          }
          
          bool noFirewallPassword = TSm.Pn(firewallPassword);
          if (!noFirewallPassword)
          {
            http.v(firewallPassword);
          }
          
          bool noFirewallType = TSm.Pn(firewallType);
          if (!noFirewallType)
          {
            // Firewall types map to codes: none 0, tunnel 1, socks4 2, socks5 3. An unmatched
            // value leaves the type unset.
            bool firewallNone = TNN.B(firewallType, "none");
            if (firewallNone)
            {
              http.W(0);
            }
            else
            {
              bool firewallTunnel = TNN.B(firewallType, "tunnel");
              if (firewallTunnel)
              {
                http.W(1);
              }
              else
              {
                bool firewallSocks4 = TNN.B(firewallType, "socks4");
                if (firewallSocks4)
                {
                  http.W(2);
                }
                else
                {
                  bool firewallSocks5 = TNN.B(firewallType, "socks5");
                  if (firewallSocks5)
                  {
                    http.W(3);
                  }
                }
              }
            }
          }
        }
        
        string securityData = null;
        bool useBuiltInSpnego = TSm.Pn(input.Ck(""));
        // Chooses where the security data comes from. When the value read here is empty, the
        // component's SpnegoSecurityData configuration supplies it. Otherwise a TrS built from
        // input.Nd() produces it, and spnego.t() is called once E has returned.
        if (useBuiltInSpnego)
        {
          securityData = http.hv("SpnegoSecurityData");
        }
        else
        {
          TrS spnego = new TrS(input.Nd());
          securityData = spnego.E();
          spnego.t();
        }
        
        string[] parts = TSm.yn(securityData, ";");
        // The security data must split on ";" into exactly five parts. Any other count aborts the
        // login, and the catch block below wraps that error like any other failure.
        bool validData = parts.Length == 5;
        if (!validData)
        {
          throw new TSG("Spengo authentication failed.");
        }
        
        // TBm receives the five parts together with the url returned by TBc.U. Its t(input) call
        // returns the response text that the XPath reads below parse.
        TBm tokenRequest = new TBm(parts, url);
        string response = tokenRequest.t(input);
        TrP reader = new TrP((TdN) null, response);
        // Each value is read by first positioning the reader with v(path) and then calling W(), so
        // every v must come before its matching W.
        reader.v("/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
        string identifier = reader.W();
        input.wd("identifier", identifier);
        reader.v("/RequestSecurityTokenResponse/Entropy/BinarySecret");
        string issuerEntropy = reader.W();
        input.wd("issuerentropy", issuerEntropy);
        // The security context and token id come from the TBm request object itself, not from the
        // parsed response.
        input.wd("securitycontext", tokenRequest.B());
        input.wd("tokenid", tokenRequest.l());
        reader.v("/RequestSecurityTokenResponse/Lifetime/Expires");
        string expires = reader.W();
        input.wd("expires", expires);
        // NV is called only after all five outputs have been written with wd.
        input.NV();
      }
      catch (System.Exception ex)
      {
        throw new TSG("Failed to log into Dynamics GP Server, please check your settings. Error message: " + TSm.wy(ex));
      }
      finally
      {
        bool created = http != null;
        if (created)
        {
          http.Dispose();
        }
      }
    }
    /// <summary>
    /// Transfer listener attached by kY when a log file is named. Every callback except V has an
    /// empty body, so connection, header, cookie, redirect and certificate events are ignored.
    /// </summary>
    internal sealed class dk : EO
    {
      /// <summary>
      /// Keeps the input so that V can pass it to TBc.t, along with the log file name and the
      /// verbosity threshold.
      /// </summary>
      public dk(TdN input, string logFile, int verbosity)
      {
        this.input = input;
        this.logFile = logFile;
        this.verbosity = verbosity;
      }
      
      public void Gi(int statusCode, string description)
      {
      }
      
      public void j(string connectionEvent, int statusCode, string description)
      {
      }
      
      public void Gs(int statusCode, string description)
      {
      }
      
      public void kF(int direction)
      {
      }
      
      public void Gj(int errorCode, string description)
      {
      }
      
      public void Gr(string field, string value)
      {
      }
      
      public void Gu(string location, bool[] accept)
      {
      }
      
      public void k(string name, string value, string path, string domain, string expiration, bool secure)
      {
      }
      
      public void M(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
      {
      }
      
      public void kk(string message)
      {
      }
      
      public void kN(int direction)
      {
      }
      
      public void r(string httpVersion, int statusCode, string description)
      {
      }
      
      /// <summary>
      /// Forwards transferred bytes only when verbosity is 3 or more. The bytes are converted with
      /// TSm.wU, and the flag passed to TBc.t is true when direction is 0. Exceptions thrown while
      /// forwarding are discarded, so a logging failure cannot propagate out of the transfer
      /// callback.
      /// </summary>
      public void V(int direction, long bytesTransferred, int percentDone, byte[] text)
      {
        bool quiet = this.verbosity < 3;
        if (!quiet)
        {
          try
          {
            TBc.t(this.input, TSm.wU(text), direction == 0);
          }
          catch (System.Exception)
          {
          }
        }
      }
      /// <summary>
      /// The operation's input, passed to TBc.t with each forwarded transfer.
      /// </summary>
      private TdN input;
      
      private string logFile;
      
      /// <summary>
      /// Compared against 3 in V. It comes from TSm.D applied to the verbosity input, with 1 as the
      /// second argument.
      /// </summary>
      private int verbosity;
    }
  }
}
