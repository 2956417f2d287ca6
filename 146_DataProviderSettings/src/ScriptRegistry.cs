/*
 * Builds, once per process, a table of script texts grouped under one product key, GALTALOR, and
 * hands out registry objects that answer lookups against that group. The static constructor
 * composes each script with a fresh StringBuilder and passes it, with an upper-case name such as
 * CONTACTS.RSD, to dataSource.L; dataSource itself was passed to senderData.L under the product
 * key before any script was added. The constructor is private, so instances come only from
 * GetForProduct, or from GetDefault, which calls it. GetForProduct swaps an instance's Queries for
 * the product's entry when the upper-cased product name is known. GetScript, HasScript and
 * GetScriptNames then read only that instance's Queries, and GetScript upper-cases its argument so
 * any casing of a stored name finds it.
 */
using DataProviderSettings;
using System;
using System.Text;

namespace DataProviderSettings{
    /// <summary>
    /// Holds two levels of maps: the static senderData, keyed by upper-cased product name, and each
    /// instance's Queries, keyed by upper-cased script name. It has no access modifier, so it is
    /// internal to its assembly. All lookups are instance methods, so callers first get an instance
    /// from GetForProduct or GetDefault, which chooses the inner map it reads, and then ask for
    /// scripts by name.
    /// </summary>
    class ScriptRegistry
    {
        /// <summary>
        /// Product-name to script-map table shared by every instance because it is static. The
        /// static constructor creates it and registers a single product, GALTALOR. After that, only
        /// GetForProduct reads it, through ContainsKey and L. Adding another product means
        /// registering another inner map here under an upper-case key, because GetForProduct
        /// upper-cases the name it is given.
        /// </summary>
        private static ColumnMap<string, ColumnMap<String, String>> senderData;
		/// <summary>
		/// Each instance starts with its own new map from this initializer, and the static
		/// constructor puts nothing into it. GetForProduct replaces it with the product's map when
		/// the name is known. GetScript, HasScript and GetScriptNames read only this field, so an
		/// instance created for an unknown product reaches none of the scripts built below.
		/// </summary>
		private ColumnMap<String, String> Queries = new ColumnMap<String, String>();

        /// <summary>
        /// Private with an empty body, so the field initializer is all the setup an instance gets.
        /// Only code in this class can call it, and GetForProduct is the only caller, so the
        /// product choice cannot be bypassed from outside.
        /// </summary>
        private ScriptRegistry()
        {
        }

        /// <summary>
        /// The runtime runs this once, before the first instance is created or any static member is
        /// used, so senderData is complete before GetForProduct reads it. It builds one product's
        /// map and passes every script to it in separate, self-contained sections. Each section
        /// resets the builder, appends one script, and passes the text with its name to
        /// dataSource.L. No section depends on another, so moving them changes only the order in
        /// which names are passed. An exception here would surface as a TypeInitializationException
        /// on first use of the class.
        /// </summary>
        static ScriptRegistry()  {
			// The static table is created here rather than at its declaration, which makes this
			// constructor its only writer.
			senderData = new  ColumnMap<String, ColumnMap<String, String>>();
		    // Inner map for the one product this constructor registers. All thirty scripts below,
		    // twenty-six named with .RSD and four with .RSB, are passed to it.
		    ColumnMap<String, String> dataSource = new ColumnMap<String, String>();
		    // The key is written as "GaltaLor".ToUpper(), which gives GALTALOR. It therefore
		    // matches GetForProduct, which upper-cases its argument in the same way, so
		    // "GaltaLor", "galtalor" and "GALTALOR" all select this group. dataSource goes to
		    // senderData.L before any script is passed to dataSource.L.
		    senderData.L("GaltaLor".ToUpper(), dataSource);
		    // A single builder variable serves every section. Each section assigns a new builder
		    // before its first Append, so this initial null is never appended to.
		    StringBuilder query = null;

			// Each section starts with a new builder because Append adds to whatever the builder
			// already holds. Reusing the previous builder would put the last script's text in
			// front of this one.
			query = new StringBuilder();
			// BankAccounts script text. BankAccountUUID is the key column: it is read-only and
			// read from $uuid. Every other column has required="false". Columns whose xPath begins
			// with tradingAccount/ or postalAddress/ carry colPrefix TradingAccount or
			// PostalAddress, and those two relation names are exactly what the Include setting
			// lists. There is only a GET block. It sets Action to Get before calling
			// galtaloradoGaltaLor with out toout and ignoreprefix galtalor, then pushes toout.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"BankAccounts\" description=\"Query BankAccounts within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"BankAccountUUID\"                          xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"BankAccount UUID\"                             other:xPath=\"$uuid\"  />" +
				"    <attr name=\"TradingAccountUUID\"                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount Trading Account UUID\"             other:xPath=\"tradingAccount/$uuid\"             other:colPrefix=\"TradingAccount\" />" +
				"    <attr name=\"Type\"                                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount Type\"  />" +
				"    <attr name=\"TradingAccountReference\"                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount Reference to the associated Trading Account\"    other:xPath=\"reference\" />" +
				"    <attr name=\"Name\"                                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount Name\"  />" +
				"    <attr name=\"BranchIdentifier\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount Branch Identifier\"  />" +
				"    <attr name=\"AccountNumber\"                            xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount Account Number\"  />" +
				"    <attr name=\"IBANNumber\"                               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount IBAN Number\"  />" +
				"    <attr name=\"BICSwiftCode\"                             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount BIC Swift Code\"  />" +
				"    <attr name=\"RollNumber\"                               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount Roll Number\"  />" +
				"    <attr name=\"Currency\"                                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount Currency\"  />" +
				"    <attr name=\"OperatingCompanyCurrency\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount OperatingCompany Currency\"  />" +
				"    <attr name=\"Website\"                                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount Web site\"  />" +
				"    <attr name=\"CompanyReference\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount Company Reference.  Example values: 'Operating Company Bank Account', 'Supplier Bank Account', 'Customer Bank Account'\"  />" +
				"    <attr name=\"PaymentAllowedFlag\"                       xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"BankAccount Payment Allowed Flag\"  />" +
				"    <attr name=\"ReceiptAllowedFlag\"                       xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"BankAccount Receipt Allowed Flag\"  />" +
				"    <attr name=\"Reference2\"                               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount Reference2\"  />" +
				"    <attr name=\"Balance\"                                  xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"BankAccount Balance\"  />" +
				"    <attr name=\"Limit\"                                    xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"BankAccount Limit\"  />" +
				"    <attr name=\"PrimacyIndicator\"                         xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"BankAccount Primacy Indicator\"  />" +
				"    <attr name=\"PostalAddressUUID\"                        xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"BankAccount PostalAddress UUID\"               other:xPath=\"postalAddress/$uuid\"              other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressActive\"                      xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress Active Flag\"        other:xPath=\"postalAddress/active\"             other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressTradingAccountReference\"     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress Reference\"          other:xPath=\"postalAddress/reference\"          other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressName\"                        xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress Name\"               other:xPath=\"postalAddress/name\"               other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressDescription\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress Description\"        other:xPath=\"postalAddress/description\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress1\"                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress Address 1\"          other:xPath=\"postalAddress/address1\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress2\"                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress Address 2\"          other:xPath=\"postalAddress/address2\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress3\"                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress Address 3\"          other:xPath=\"postalAddress/address3\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress4\"                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress Address 4\"          other:xPath=\"postalAddress/address4\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressTownCity\"                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress TownCity\"           other:xPath=\"postalAddress/townCity\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressCounty\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress County\"             other:xPath=\"postalAddress/county\"             other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressStateRegion\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress StateRegion\"        other:xPath=\"postalAddress/stateRegion\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressZipPostCode\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress ZipPost Code\"       other:xPath=\"postalAddress/zipPostCode\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressCountry\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress Country\"            other:xPath=\"postalAddress/country\"            other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressPrimacyIndicator\"            xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress Primacy Indicator\"  other:xPath=\"postalAddress/primacyIndicator\"   other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressType\"                        xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"BankAccount PostalAddress Type\"               other:xPath=\"postalAddress/type\"               other:colPrefix=\"PostalAddress\"  />" +
				"    " +
				"    <input name=\"Updated\"                                 xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"bankAccounts\"/>" +
				"  <rsb:set attr=\"Include\"        value=\"postalAddress,tradingAccount\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under BANKACCOUNTS.RSD. Every name in this constructor is the script's title
			// upper-cased plus an extension, because GetScript upper-cases the requested name
			// before testing it. A lower- or mixed-case name here would not match that upper-cased
			// request unless ColumnMap compares keys without regard to case.
			dataSource.L("BANKACCOUNTS.RSD", query.ToString());


			// A fresh builder again. The previous text was already converted by ToString and
			// passed on, so dropping the old builder loses nothing this constructor still uses.
			query = new StringBuilder();
			// Commodities script text. Description is its only required column and reads the
			// remote name field; ProductCode reads reference, and WebDescription reads
			// alternativeDescription1. The stock figures InStock, Allocated, FreeStock and OnOrder
			// are read-only, as are SalesPrice and Type. UnitDescription is the only nested
			// column, reading unitOfMeasure/description, so Include holds just unitOfMeasure.
			// Beside GET, the text has POST (Action Post) and MERGE (Action Put) blocks, but no
			// DELETE block.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"Commodities\" description=\"Create, Update and Query Commodities (Products and Services) within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"CommodityUUID\"                xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"Commodity UUID\"                         other:xPath=\"$uuid\"  />" +
				"    <attr name=\"CommodityIdentifierType\"      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Commodity CommodityIdentifier Type\"  />" +
				"    <attr name=\"ProductCode\"                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Commodity Product Code\"                 other:xPath=\"reference\" />" +
				"    <attr name=\"Reference2\"                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Commodity Reference2\"  />" +
				"    <attr name=\"Status\"                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Commodity Status\"  />" +
				"    <attr name=\"Description\"                  xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"Commodity Description\"                  other:xPath=\"name\" />" +
				"    <attr name=\"WebDescription\"               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Commodity Web Description\"              other:xPath=\"alternativeDescription1\" />" +
				"    <attr name=\"AlternativeDescription2\"      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Commodity Alternative Description 2\"  />" +
				"    <attr name=\"Type\"                         xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"Commodity Type (Category)\"  />" +
				"    <attr name=\"BuyingAllowedFlag\"            xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"Commodity Buying Allowed Flag\"  />" +
				"    <attr name=\"SellingAllowedFlag\"           xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"Commodity Selling Allowed Flag\"  />" +
				"    <attr name=\"CatalogueNumber\"              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Commodity Catalogue (Part) Number\"  />" +
				"    <attr name=\"SupplierReference\"            xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Commodity Supplier reference\"  />" +
				"    <attr name=\"ManufacturerCompany\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Commodity Manufacturer Company\"  />" +
				"    <attr name=\"Weight\"                       xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Commodity Weight\"  />" +
				"    <attr name=\"Classification\"               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Commodity Classification\"  />" +
				"    <attr name=\"Cost\"                         xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Commodity Cost\"  />" +
				"    <attr name=\"InStock\"                      xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"Commodity Amount in Stock\"  />" +
				"    <attr name=\"Allocated\"                    xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"Commodity Amount Allocated\"  />" +
				"    <attr name=\"FreeStock\"                    xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"Commodity Free Stock\"  />" +
				"    <attr name=\"OnOrder\"                      xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"Commodity Amount on Order\"  />" +
				"    <attr name=\"SalesPrice\"                   xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"Commodity Sales Price in base currency\"  />" +
				"    <attr name=\"UnitDescription\"              xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"Commodity UnitOfMeasure Description\"    other:xPath=\"unitOfMeasure/description\"   other:colPrefix=\"Unit\" />" +
				"    <input name=\"Updated\"                     xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"commodities\"/>" +
				"  <rsb:set attr=\"Include\"        value=\"unitOfMeasure\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"    " +
				"  <rsb:script method=\"POST\">" +
				"    <rsb:set attr=\"Action\"          value=\"Post\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  " +
				"  <rsb:script method=\"MERGE\">" +
				"    <rsb:set attr=\"Action\"          value=\"Put\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under COMMODITIES.RSD, the upper-cased title with the .RSD extension. A
			// request for "Commodities.rsd" or "commodities.RSD" becomes COMMODITIES.RSD inside
			// GetScript and reaches this text.
			dataSource.L("COMMODITIES.RSD", query.ToString());


			// A new builder for the Contacts section. This is the longest text appended in a
			// single call, and reset here, it cannot carry over any of the Commodities text.
			query = new StringBuilder();
			// Contacts script text. TradingAccountReference, which reads reference, and Type are
			// required. Postal address and email columns read postalAddresses/$resources/... and
			// emails/$resources/... with no index. Phone columns are split by position: Phone1*
			// read $resources[0] and Phone2* read $resources[1], so the first two phone entries
			// fill separate column groups. requiredIfPresent is Put on each phone UUID, and Post
			// on phone Type and Text and on EmailAddress. Include lists postalAddresses, phones
			// and emails. There are GET, POST, MERGE and DELETE blocks.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"Contacts\" description=\"Create, Update, Delete, and Query Contacts within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"ContactUUID\"                    xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"Contact UUID\"                             other:xPath=\"$uuid\"  />" +
				"    <attr name=\"TradingAccountReference\"        xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"Contact Trading Account Reference\"        other:xPath=\"reference\" />" +
				"    <attr name=\"Reference2\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact Reference2\"  />" +
				"    <attr name=\"Type\"                           xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"Contact Type\"  />" +
				"    <attr name=\"FullName\"                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact Full Name.  In the form: [Title] [FirstName] [MiddleName] [FamilyName] [Suffix].\"  />" +
				"    <attr name=\"Title\"                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact Title\"  />" +
				"    <attr name=\"FirstName\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact First Name\"  />" +
				"    <attr name=\"MiddleName\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact Middle Name\"  />" +
				"    <attr name=\"FamilyName\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact Family Name\"  />" +
				"    <attr name=\"Suffix\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact Suffix\"  />" +
				"    <attr name=\"TaxReference\"                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact Tax Reference\"  />" +
				"    <attr name=\"PrimacyIndicator\"               xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"Contact Primacy Indicator\"  />" +
				"    <attr name=\"PostalAddressUUID\"              xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"Contact PostalAddress UUID\"               other:xPath=\"postalAddresses/$resources/$uuid\"              other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressActive\"            xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"Contact PostalAddress Active Flag\"        other:xPath=\"postalAddresses/$resources/active\"             other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressReference\"         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PostalAddress Reference\"          other:xPath=\"postalAddresses/$resources/reference\"          other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressName\"              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PostalAddress Name\"               other:xPath=\"postalAddresses/$resources/name\"               other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressDescription\"       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PostalAddress Description\"        other:xPath=\"postalAddresses/$resources/description\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress1\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PostalAddress Address 1\"          other:xPath=\"postalAddresses/$resources/address1\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress2\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PostalAddress Address 2\"          other:xPath=\"postalAddresses/$resources/address2\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressTownCity\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PostalAddress TownCity\"           other:xPath=\"postalAddresses/$resources/townCity\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressCounty\"            xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PostalAddress StateRegion\"        other:xPath=\"postalAddresses/$resources/stateRegion\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressZipPostCode\"       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PostalAddress ZipPost Code\"       other:xPath=\"postalAddresses/$resources/zipPostCode\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressCountry\"           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PostalAddress Country\"            other:xPath=\"postalAddresses/$resources/country\"            other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressPrimacyIndicator\"  xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"Contact PostalAddress Primacy Indicator\"  other:xPath=\"postalAddresses/$resources/primacyIndicator\"   other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressType\"              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PostalAddress Type\"               other:xPath=\"postalAddresses/$resources/type\"               other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"Phone1UUID\"                     xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"Contact PhoneNumber UUID\"                 other:xPath=\"phones/$resources[0]/$uuid\"             other:colPrefix=\"Phone1\"  other:requiredIfPresent=\"Put\" />" +
				"    <attr name=\"Phone1Active\"                   xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"Contact PhoneNumber Active Flag\"          other:xPath=\"phones/$resources[0]/active\"            other:colPrefix=\"Phone1\"  />" +
				"    <attr name=\"Phone1Reference\"                xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PhoneNumber Reference\"            other:xPath=\"phones/$resources[0]/reference\"         other:colPrefix=\"Phone1\"  />" +
				"    <attr name=\"Phone1Reference2\"               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PhoneNumber Reference2\"           other:xPath=\"phones/$resources[0]/reference2\"        other:colPrefix=\"Phone1\"  />" +
				"    <attr name=\"Phone1Type\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PhoneNumber Type\"                 other:xPath=\"phones/$resources[0]/type\"              other:colPrefix=\"Phone1\"  other:requiredIfPresent=\"Post\" />" +
				"    <attr name=\"Phone1Name\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PhoneNumber Name\"                 other:xPath=\"phones/$resources[0]/name\"              other:colPrefix=\"Phone1\"  />" +
				"    <attr name=\"Phone1Text\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PhoneNumber Text\"                 other:xPath=\"phones/$resources[0]/text\"              other:colPrefix=\"Phone1\"  other:requiredIfPresent=\"Post\" />" +
				"    <attr name=\"Phone1PrimacyIndicator\"         xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"Contact PhoneNumber Primacy Indicator\"    other:xPath=\"phones/$resources[0]/primacyIndicator\"  other:colPrefix=\"Phone1\"  />" +
				"    " +
				"    <attr name=\"Phone2UUID\"                     xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"Contact PhoneNumber UUID\"                 other:xPath=\"phones/$resources[1]/$uuid\"             other:colPrefix=\"Phone2\"   other:requiredIfPresent=\"Put\" />" +
				"    <attr name=\"Phone2Active\"                   xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"Contact PhoneNumber Active Flag\"          other:xPath=\"phones/$resources[1]/active\"            other:colPrefix=\"Phone2\"   />" +
				"    <attr name=\"Phone2Reference\"                xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PhoneNumber reference\"            other:xPath=\"phones/$resources[1]/reference\"         other:colPrefix=\"Phone2\"   />" +
				"    <attr name=\"Phone2Reference2\"               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PhoneNumber Reference2\"           other:xPath=\"phones/$resources[1]/reference2\"        other:colPrefix=\"Phone2\"   />" +
				"    <attr name=\"Phone2Type\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PhoneNumber Type\"                 other:xPath=\"phones/$resources[1]/type\"              other:colPrefix=\"Phone2\"   other:requiredIfPresent=\"Post\" />" +
				"    <attr name=\"Phone2Name\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PhoneNumber Name\"                 other:xPath=\"phones/$resources[1]/name\"              other:colPrefix=\"Phone2\"   />" +
				"    <attr name=\"Phone2Text\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact PhoneNumber Text\"                 other:xPath=\"phones/$resources[1]/text\"              other:colPrefix=\"Phone2\"   other:requiredIfPresent=\"Post\" />" +
				"    <attr name=\"Phone2PrimacyIndicator\"         xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"Contact PhoneNumber Primacy Indicator\"    other:xPath=\"phones/$resources[1]/primacyIndicator\"  other:colPrefix=\"Phone2\"   />" +
				"  " +
				"    <attr name=\"EmailUUID\"                      xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"Contact Email UUID\"                       other:xPath=\"emails/$resources/$uuid\"                other:colPrefix=\"Email\"   />" +
				"    <attr name=\"EmailActive\"                    xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"Contact Email Active Flag\"                other:xPath=\"emails/$resources/active\"               other:colPrefix=\"Email\"   />" +
				"    <attr name=\"EmailReference\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact Email Reference\"                  other:xPath=\"emails/$resources/reference\"            other:colPrefix=\"Email\"   />" +
				"    <attr name=\"EmailReference2\"                xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact Email Reference\"                  other:xPath=\"emails/$resources/reference2\"           other:colPrefix=\"Email\"   />" +
				"    <attr name=\"EmailType\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact Email Type\"                       other:xPath=\"emails/$resources/type\"                 other:colPrefix=\"Email\"   />" +
				"    <attr name=\"EmailAddress\"                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact Email Address\"                    other:xPath=\"emails/$resources/address\"              other:colPrefix=\"Email\"   other:requiredIfPresent=\"Post\" />" +
				"    <attr name=\"EmailUrl\"                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact Email mailto:URL\"                 other:xPath=\"emails/$resources/url\"                  other:colPrefix=\"Email\"   />" +
				"    <attr name=\"EmailPrimacyIndicator\"          xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"Contact Email Primacy Indicator\"          other:xPath=\"emails/$resources/primacyIndicator\"     other:colPrefix=\"Email\"   />" +
				"    <attr name=\"EmailLabel\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Contact Email Label\"                      other:xPath=\"emails/$resources/label\"                other:colPrefix=\"Email\"   />" +
				"      " +
				"    <input name=\"Updated\"                       xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"contacts\"/>" +
				"  <rsb:set attr=\"Include\"        value=\"postalAddresses,phones,emails\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  <rsb:script method=\"POST\">" +
				"    <rsb:set attr=\"Action\"   value=\"Post\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  <rsb:script method=\"MERGE\">" +
				"    <rsb:set attr=\"Action\"   value=\"Put\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  <rsb:script method=\"DELETE\">" +
				"    <rsb:set attr=\"Action\"   value=\"Delete\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under CONTACTS.RSD. GetScript("contacts.rsd") becomes CONTACTS.RSD before the
			// ContainsKey test and returns this text. GetScript("contacts") becomes CONTACTS,
			// which does not equal this name, so it returns null; the extension is part of the
			// name.
			dataSource.L("CONTACTS.RSD", query.ToString());


			// A fresh builder for FinancialAccounts, so the Contacts text already passed to
			// dataSource.L cannot leak into this one.
			query = new StringBuilder();
			// FinancialAccounts script text. The key FinancialAccountUUID reads $uuid. NominalCode
			// reads reference and AccountName reads account, and the remaining columns use their
			// own names. No column has a nested path, and there is no Include setting. There is
			// only a GET block, which sets Action to Get before the call.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"FinancialAccounts\" description=\"Query Financial Accounts within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"FinancialAccountUUID\"                     xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"FinancialAccount UUID\"                             other:xPath=\"$uuid\"  />" +
				"    <attr name=\"NominalCode\"                              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"FinancialAccount Nominal Code\"                     other:xPath=\"reference\"  />" +
				"    <attr name=\"AccountName\"                              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"FinancialAccount Type\"                             other:xPath=\"account\"  />" +
				"    <attr name=\"Currency\"                                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"FinancialAccount Currency\"  />" +
				"    <attr name=\"Balance\"                                  xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"FinancialAccount Balance\"  />" +
				"    <attr name=\"PrimacyIndicator\"                         xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"FinancialAccount Primacy Indicator\"  />" +
				"    " +
				"    <input name=\"Updated\"                                 xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"financialAccounts\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under FINANCIALACCOUNTS.RSD, the upper-cased title plus .RSD, which is the
			// pattern GetScript's upper-casing relies on.
			dataSource.L("FINANCIALACCOUNTS.RSD", query.ToString());


			// A new builder for the Interactions section, so the appended text starts empty.
			query = new StringBuilder();
			// Interactions script text. TradingAccountUUID, Type and Description are required, and
			// TradingAccountUUID also has requiredIfPresent Post and reads tradingAccount/$uuid,
			// which is why Include lists tradingAccount. TradingAccountReference reads reference.
			// Date and EndDate are typed date, while Time and EndTime are typed time. Some
			// attribute gaps contain a tab escape, which is ordinary whitespace between
			// attributes. There is only a GET block.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"Interactions\" description=\"Query Interactions within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"InteractionUUID\"              xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"Interaction UUID\"                       other:xPath=\"$uuid\"  />" +
				"    <attr name=\"TradingAccountUUID\"           xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"Interaction Trading Account UUID\"       other:xPath=\"tradingAccount/$uuid\"    other:colPrefix=\"TradingAccount\"   other:requiredIfPresent=\"Post\" />" +
				"    <attr name=\"Type\"                         xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"Interaction Type\"  />" +
				"    <attr name=\"Status\"                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Interaction Status\"  />" +
				"    <attr name=\"TradingAccountReference\"      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Interaction Reference\"                  other:xPath=\"reference\" />" +
				"    <attr name=\"Description\"                  xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"Interaction Description\"  />" +
				"    <attr name=\"User\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Interaction User\"  />" +
				"    <attr name=\"Date\"                         xs:type=\"date\"      readonly=\"false\"  required=\"false\"  desc=\"Interaction Date\"  />" +
				"    <attr name=\"Time\"                         xs:type=\"time\"      readonly=\"false\"  required=\"false\"  desc=\"Interaction Time\"  />" +
				"    <attr name=\"EndDate\"                      xs:type=\"date\"      readonly=\"false\"  required=\"false\"  desc=\"Interaction End Date\"  />" +
				"    <attr name=\"EndTime\"                      xs:type=\"time\"      readonly=\"false\"  required=\"false\"  desc=\"Interaction End Time\"  />" +
				"    <attr name=\"Recurrence\"                   xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"Interaction Recurrence\"  />" +
				"    <attr name=\"PrivacyFlag\"                  xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"Interaction Privacy Flag\"  />" +
				"    <attr name=\"PromisedPaymentDate\"          xs:type=\"date\"  \t  readonly=\"false\"  required=\"false\"  desc=\"Interaciton Promised Payment Date\"  />" +
				"    <attr name=\"FollowUpDate\"                 xs:type=\"date\"  \t  readonly=\"false\"  required=\"false\"  desc=\"Interaction Follow Up Date\"  />" +
				"    <input name=\"Updated\"                     xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"interactions\"/>" +
				"  <rsb:set attr=\"Include\"        value=\"tradingAccount\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under INTERACTIONS.RSD. As with every name here, it is upper-case so that it
			// can equal the ToUpperInvariant form that GetScript builds.
			dataSource.L("INTERACTIONS.RSD", query.ToString());


			// A fresh builder for Prices, which keeps each script's text separate.
			query = new StringBuilder();
			// Prices script text. Price is the only required column and is typed decimal.
			// ProductCode reads reference. The OCCurrency, OCCurrencyExchangeRate and
			// OCCurrencyExchangeRateOperator columns read operatingCompanyCurrency,
			// operatingCompanyCurrencyExchangeRate and
			// operatingCompanyCurrencyExchangeRateOperator. No column has a nested path, and there
			// is no Include setting. There is only a GET block, which sets Action to Get before
			// the call.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"Prices\" description=\"Query Prices within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"PriceUUID\"                                      xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"Price UUID\"           other:xPath=\"$uuid\"  />" +
				"    <attr name=\"ProductCode\"                                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Price Reference\"      other:xPath=\"reference\" />" +
				"    <attr name=\"Price\"                                          xs:type=\"decimal\"   readonly=\"false\"  required=\"true\"   desc=\"Price\"  />" +
				"    <attr name=\"IncludesTax\"                                    xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"Price Includes Tax\"  />" +
				"    <attr name=\"Currency\"                                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Price Currency\"  />" +
				"    <attr name=\"DecimalPlaces\"                                  xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Price Decimal Places\"  />" +
				"    <attr name=\"CustomerSupplierFlag\"                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Price Customer Supplier Flag\"  />" +
				"    <attr name=\"OCCurrency\"                                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery Operating Company Currency\"                               other:xPath=\"operatingCompanyCurrency\"  />" +
				"    <attr name=\"OCCurrencyExchangeRate\"                         xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery Operating Company Currency Exchange Rate\"                 other:xPath=\"operatingCompanyCurrencyExchangeRate\"   />" +
				"    <attr name=\"OCCurrencyExchangeRateOperator\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery Operating Company Currency Exchange Rate Operator\"        other:xPath=\"operatingCompanyCurrencyExchangeRateOperator\"   />" +
				"            " +
				"    <input name=\"Updated\"                                       xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"prices\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under PRICES.RSD. GetScript("Prices.rsd") upper-cases to PRICES.RSD and finds
			// this text.
			dataSource.L("PRICES.RSD", query.ToString());


			// A new builder for Projects.
			query = new StringBuilder();
			// Projects script text. Name is the only required column. ProjectReference reads
			// reference, and TradingAccountReference reads reference2, so both references come
			// from the project record itself rather than from a related one. The date, balance and
			// budget columns use their own names. No column has a nested path, and there is no
			// Include. There is only a GET block.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"Projects\" description=\"Query Projects within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"ProjectUUID\"                                    xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"Project UUID\"               other:xPath=\"$uuid\"  />" +
				"    <attr name=\"ProjectReference\"                               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Project Reference\"          other:xPath=\"reference\"   />" +
				"    <attr name=\"TradingAccountReference\"                        xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Project Reference2\"         other:xPath=\"reference2\"  />" +
				"    <attr name=\"Name\"                                           xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"Project Name\"  />" +
				"    <attr name=\"Description\"                                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Project Description\"  />" +
				"    <attr name=\"Status\"                                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Project Status\"  />" +
				"    <attr name=\"StartDate\"                                      xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"Project Start Date\"  />" +
				"    <attr name=\"EndDate\"                                        xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"Project End Date\"  />" +
				"    <attr name=\"Currency\"                                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Project Currency\"  />" +
				"    <attr name=\"OperatingCompanyCurrency\"                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Project OperatingCompany Currency\"  />" +
				"    <attr name=\"OperatingCompanyCurrencyExchangeRate\"           xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Project OperatingCompany Currency Exchange Rate\"  />" +
				"    <attr name=\"OperatingCompanyCurrencyExchangeRateOperator\"   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Project OperatingCompany Currency Exchange Rate Operator\"  />" +
				"    <attr name=\"CurrentCostBalance\"                             xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Project Current Cost Balance\"  />" +
				"    <attr name=\"LastCostTransactionDate\"                        xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"Project Last Cost Transaction Date\"  />" +
				"    <attr name=\"CurrentRevenueBalance\"                          xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Project Current Revenue Balance\"  />" +
				"    <attr name=\"LastRevenueTransactionDate\"                     xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"Project Last Revenue Transaction Date\"  />" +
				"    <attr name=\"CurrentCostBudget\"                              xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Project Current Cost Budget\"  />" +
				"    <attr name=\"CurrentRevenueBudget\"                           xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Project Current Revenue Budget\"  />" +
				"    <attr name=\"CurrentCommittedCostBalance\"                    xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Project Current Committed Cost Balance\"  />" +
				"                  " +
				"    <input name=\"Updated\"                                       xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"projects\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under PROJECTS.RSD, the upper-cased title plus .RSD.
			dataSource.L("PROJECTS.RSD", query.ToString());


			// A fresh builder for PurchaseOrderDeliveries.
			query = new StringBuilder();
			// PurchaseOrderDeliveries script text. PurchaseOrderUUID and TradingAccountUUID are
			// required, reading purchaseOrder/$uuid and tradingAccount/$uuid. The postal address
			// columns read the single postalAddress/... path with no $resources index, unlike the
			// PurchaseOrders script, which uses postalAddresses/$resources[0]. GoodsReceivedNumber
			// reads reference. Include lists tradingAccount, postalAddress and purchaseOrder,
			// which are the three relations those paths start with. There is only a GET block.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"PurchaseOrderDeliveries\" description=\"Query PurchaseOrderDeliveries within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"PODeliveryUUID\"                                 xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"PurchaseOrderDelivery UUID\"                     other:xPath=\"$uuid\"  />" +
				"    <attr name=\"PurchaseOrderUUID\"                              xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"PurchaseOrderDelivery PurchaseOrder UUID\"       other:xPath=\"purchaseOrder/$uuid\"     other:colPrefix=\"PurchaseOrder\"   />" +
				"    <attr name=\"TradingAccountUUID\"                             xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"PurchaseOrderDelivery Trading Account UUID\"     other:xPath=\"tradingAccount/$uuid\"    other:colPrefix=\"TradingAccount\"   />" +
				"    <attr name=\"GoodsReceivedNumber\"                            xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery Reference\"                other:xPath=\"reference\"  />" +
				"    <attr name=\"SupplierReference\"                              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery Supplier reference\"  />" +
				"    <attr name=\"CarrierReference\"                               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery Carrier reference\"  />" +
				"    <attr name=\"Currency\"                                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery Currency\"  />" +
				"    <attr name=\"OCCurrency\"                                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery Operating Company Currency\"                               other:xPath=\"operatingCompanyCurrency\"  />" +
				"    <attr name=\"OCCurrencyExchangeRate\"                         xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery Operating Company Currency Exchange Rate\"                 other:xPath=\"operatingCompanyCurrencyExchangeRate\"   />" +
				"    <attr name=\"OCCurrencyExchangeRateOperator\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery Operating Company Currency Exchange Rate Operator\"        other:xPath=\"operatingCompanyCurrencyExchangeRateOperator\"   />" +
				"    <attr name=\"RequestedDeliveryDate\"                          xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery Requested Delivery Date\"  />" +
				"    <attr name=\"ActualDeliveryDate\"                             xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery Actual Delivery Date\"  />" +
				"    <attr name=\"LineCount\"                                      xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery Line Count\"  />" +
				"    <attr name=\"PostalAddressUUID\"                              xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress UUID\"                                       other:xPath=\"postalAddress/$uuid\"              other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressActive\"                            xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress Active Flag\"                                other:xPath=\"postalAddress/active\"             other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressReference\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress Reference\"                                  other:xPath=\"postalAddress/reference\"          other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressName\"                              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress Name\"                                       other:xPath=\"postalAddress/name\"               other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressDescription\"                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress Description\"                                other:xPath=\"postalAddress/description\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress1\"                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress Address 1\"                                  other:xPath=\"postalAddress/address1\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress2\"                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress Address 2\"                                  other:xPath=\"postalAddress/address2\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress3\"                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress Address 3\"                                  other:xPath=\"postalAddress/address3\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress4\"                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress Address 4\"                                  other:xPath=\"postalAddress/address4\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressTownCity\"                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress TownCity\"                                   other:xPath=\"postalAddress/townCity\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressCounty\"                            xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress County\"                                     other:xPath=\"postalAddress/county\"             other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressStateRegion\"                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress StateRegion\"                                other:xPath=\"postalAddress/stateRegion\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressZipPostCode\"                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress ZipPost Code\"                               other:xPath=\"postalAddress/zipPostCode\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressCountry\"                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress Country\"                                    other:xPath=\"postalAddress/country\"            other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressPrimacyIndicator\"                  xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress Primacy Indicator\"                          other:xPath=\"postalAddress/primacyIndicator\"   other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressType\"                              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDelivery PostalAddress Type. Sample values: Billing, Shipping.\"    other:xPath=\"postalAddress/type\"               other:colPrefix=\"PostalAddress\"  />" +
				"    " +
				"    <input name=\"Updated\"                                       xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"purchaseOrderDeliveries\"/>" +
				"  <rsb:set attr=\"Include\"        value=\"tradingAccount,postalAddress,purchaseOrder\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under PURCHASEORDERDELIVERIES.RSD. Calling GetScript with any casing of that
			// name returns this text.
			dataSource.L("PURCHASEORDERDELIVERIES.RSD", query.ToString());


			// A new builder for the delivery line section.
			query = new StringBuilder();
			// PurchaseOrderDeliveryLineItems script text. The three commodity columns are
			// read-only and read commodity/$uuid, commodity/reference and commodity/name.
			// GoodsReceivedNumber reads reference, and LineNumber reads number. UnitDescription
			// reads unitOfMeasure/description. Include therefore lists commodity and
			// unitOfMeasure. There is only a GET block.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"PurchaseOrderDeliveryLineItems\" description=\"Query PurchaseOrderDeliveryLineItems within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"PODeliveryLineItemUUID\"       xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"PurchaseOrderDeliveryLine UUID\"                             other:xPath=\"$uuid\"  />" +
				"    <attr name=\"CommodityUUID\"                xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"PurchaseOrderDeliveryLine Commodity UUID\"                   other:xPath=\"commodity/$uuid\"        />" +
				"    <attr name=\"CommodityProductCode\"         xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"PurchaseOrderDeliveryLine Commodity Product Code\"           other:xPath=\"commodity/reference\"    />" +
				"    <attr name=\"CommodityName\"                xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"PurchaseOrderDeliveryLine Commodity Name\"                   other:xPath=\"commodity/name\"         />" +
				"    <attr name=\"GoodsReceivedNumber\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDeliveryLine Reference\"                        other:xPath=\"reference\" />" +
				"    <attr name=\"Reference2\"                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDeliveryLine Reference2\"  />" +
				"    <attr name=\"LineNumber\"                   xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDeliveryLine Number\"                           other:xPath=\"number\" />" +
				"    <attr name=\"Text\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDeliveryLine Text\"  />" +
				"    <attr name=\"RequestedQuantity\"            xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDeliveryLine Requested Quantity\"  />" +
				"    <attr name=\"DeliveredQuantity\"            xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderDeliveryLine Delivered Quantity\"  />" +
				"    <attr name=\"UnitDescription\"              xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"PurchaseOrderLine UnitOfMeasure Description\"                other:xPath=\"unitOfMeasure/description\"   other:colPrefix=\"Unit\" />" +
				"    <input name=\"Updated\"                     xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"purchaseOrderDeliveryLines\"/>" +
				"  <rsb:set attr=\"Include\"        value=\"commodity,unitOfMeasure\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under PURCHASEORDERDELIVERYLINEITEMS.RSD, the longest name in this set. It is
			// the title upper-cased plus .RSD.
			dataSource.L("PURCHASEORDERDELIVERYLINEITEMS.RSD", query.ToString());

			// A fresh builder for purchase order lines.
			query = new StringBuilder();
			// PurchaseOrderLineItems script text. Unlike the header scripts, its key column
			// PurchaseOrderLineItemUUID has readonly="false" and isnullable="false", and
			// CommodityUUID is writable too, while CommodityProductCode and CommodityName stay
			// read-only. PurchaseOrderNumber reads reference, LineNumber reads number, and
			// Description reads text. Include lists commodity and unitOfMeasure. There is only a
			// GET block.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"PurchaseOrderLineItems\" description=\"Query PurchaseOrderLines within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"PurchaseOrderLineItemUUID\"    xs:type=\"string\"    readonly=\"false\"  key=\"true\" isnullable=\"false\"       desc=\"PurchaseOrderLine UUID\"                                     other:xPath=\"$uuid\"  />" +
				"    <attr name=\"CommodityUUID\"                xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderLine Commodity UUID\"                           other:xPath=\"commodity/$uuid\"        />" +
				"    <attr name=\"CommodityProductCode\"         xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"PurchaseOrderLine Commodity Product Code\"                   other:xPath=\"commodity/reference\"    />" +
				"    <attr name=\"CommodityName\"                xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"PurchaseOrderLine Commodity Name\"                           other:xPath=\"commodity/name\"         />" +
				"    <attr name=\"PurchaseOrderNumber\"          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderLine Reference\"                                other:xPath=\"reference\"  />" +
				"    <attr name=\"LineNumber\"                   xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderLine Number\"                                   other:xPath=\"number\"  />" +
				"    <attr name=\"DueDate\"                      xs:type=\"date\"  \t  readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderLine Due Date\"  />" +
				"    <attr name=\"Description\"                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderLine Text\"                                     other:xPath=\"text\" />" +
				"    <attr name=\"Quantity\"                     xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderLine Quantity\"  />" +
				"    <attr name=\"InitialPrice\"                 xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderLine Initial Price\"  />" +
				"    <attr name=\"ActualPrice\"                  xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderLine Actual Price\"  />" +
				"    <attr name=\"NetTotal\"                     xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderLine Net Total\"  />" +
				"    <attr name=\"DiscountTotal\"                xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderLine Discount Total\"  />" +
				"    <attr name=\"TaxTotal\"                     xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderLine Tax Total\"  />" +
				"    <attr name=\"GrossTotal\"                   xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrderLine Gross Total\"  />" +
				"    <attr name=\"UnitDescription\"              xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"PurchaseOrderLine UnitOfMeasure Description\"                other:xPath=\"unitOfMeasure/description\"   other:colPrefix=\"Unit\" />" +
				"    <input name=\"Updated\"                     xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"purchaseOrderLines\"/>" +
				"  <rsb:set attr=\"Include\"        value=\"commodity,unitOfMeasure\"/>" +
				"  " +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under PURCHASEORDERLINEITEMS.RSD. The title PurchaseOrderLineItems is the
			// same text as the ChildTables value in the PurchaseOrders script below, so renaming
			// one leaves the other naming something that is not in this set.
			dataSource.L("PURCHASEORDERLINEITEMS.RSD", query.ToString());

			// A new builder for PurchaseOrders.
			query = new StringBuilder();
			// PurchaseOrders script text. TradingAccountUUID is required with requiredIfPresent
			// Post. ContactUUID is read-only and reads sellerContact/$uuid. ItemsAggregate reads
			// purchaseOrderLines/purchaseOrderLine and is named by AggregateColumns, and
			// ChildTables names PurchaseOrderLineItems. One postal address group reads
			// postalAddresses/$resources[0], and its UUID has requiredIfPresent Put. LineCount and
			// the net, tax and gross totals are read-only. Include covers tradingAccount,
			// sellerContact, postalAddresses and purchaseOrderLines. There are GET, POST, MERGE
			// and DELETE blocks.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"PurchaseOrders\" description=\"Create, Update, Delete, and Query PurchaseOrders within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"PurchaseOrderUUID\"                      xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"PurchaseOrder UUID\"                                                     other:xPath=\"$uuid\"  />" +
				"    <attr name=\"TradingAccountUUID\"                     xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"Trading Account UUID associated with the PurchaseOrder\"                 other:xPath=\"tradingAccount/$uuid\"    other:colPrefix=\"TradingAccount\"   other:requiredIfPresent=\"Post\" />" +
				"    <attr name=\"ContactUUID\"                            xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"PurchaseOrder Seller Contact UUID\"                                      other:xPath=\"sellerContact/$uuid\"     other:colPrefix=\"Contact\"           />" +
				"                           " +
				"    <attr name=\"PurchaseOrderNumber\"                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Reference\"                                                other:xPath=\"reference\"  />" +
				"    <attr name=\"Reference2\"                             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Reference2\"  />" +
				"    <attr name=\"Status\"                                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Status\"  />" +
				"    <attr name=\"StatusFlagText\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Status Flag Text\"  />" +
				"    <attr name=\"SupplierReference\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Supplier Reference\"  />" +
				"    <attr name=\"CopyFlag\"                               xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Copy Flag\"  />" +
				"    <attr name=\"DeliveryDate\"                           xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Delivery Date\"  />" +
				"    <attr name=\"CarrierNetPrice\"                        xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Carrier Net Price\"  />" +
				"    <attr name=\"CarrierTaxPrice\"                        xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Carrier Tax Price\"  />" +
				"    <attr name=\"CarrierTotalPrice\"                      xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Carrier Gross Price\"  />" +
				"    <attr name=\"CarrierReference\"                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Carrier reference\"  />" +
				"    <attr name=\"Currency\"                               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Currency\"  />" +
				"    <attr name=\"OCCurrencyExchangeRate\"                 xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Operating Company Currency Exchange Rate\"                 other:xPath=\"operatingCompanyCurrencyExchangeRate\" />" +
				"    <attr name=\"OCCurrencyExchangeRateOperator\"         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Operating Company Currency Exchange Rate Operator\"        other:xPath=\"operatingCompanyCurrencyExchangeRateOperator\" />" +
				"    <attr name=\"Date\"                                   xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Date\"  />" +
				"    <attr name=\"User\"                                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder User\"  />" +
				"    <attr name=\"LineCount\"                              xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"PurchaseOrder Line Count\"  />" +
				"    <attr name=\"Text1\"                                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Text1\"  />" +
				"    <attr name=\"Text2\"                                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder Text2\"  />" +
				"    <attr name=\"NetTotal\"                               xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"PurchaseOrder Net Total\"  />" +
				"    <attr name=\"TaxTotal\"                               xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"PurchaseOrder Tax Total\"  />" +
				"    <attr name=\"GrossTotal\"                             xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"PurchaseOrder Gross Total\"  />" +
				"    <attr name=\"OnOrder\"                                xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder On Order Status\"  />" +
				"    <attr name=\"ItemsAggregate\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"An aggregate of the line item data, which is used for adding a purchase order and its line items.\"  other:xPath=\"purchaseOrderLines/purchaseOrderLine\" />" +
				"    <attr name=\"PostalAddressUUID\"                      xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"PurchaseOrder PostalAddress UUID\"                                       other:xPath=\"postalAddresses/$resources[0]/$uuid\"              other:colPrefix=\"PostalAddress\"  other:requiredIfPresent=\"Put\" />" +
				"    <attr name=\"PostalAddressActive\"                    xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress Active Flag\"                                other:xPath=\"postalAddresses/$resources[0]/active\"             other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressReference\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress Reference\"                                  other:xPath=\"postalAddresses/$resources[0]/reference\"          other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressName\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress Name\"                                       other:xPath=\"postalAddresses/$resources[0]/name\"               other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressDescription\"               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress Description\"                                other:xPath=\"postalAddresses/$resources[0]/description\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress1\"                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress Address 1\"                                  other:xPath=\"postalAddresses/$resources[0]/address1\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress2\"                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress Address 2\"                                  other:xPath=\"postalAddresses/$resources[0]/address2\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress3\"                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress Address 3\"                                  other:xPath=\"postalAddresses/$resources[0]/address3\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress4\"                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress Address 4\"                                  other:xPath=\"postalAddresses/$resources[0]/address4\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressTownCity\"                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress TownCity\"                                   other:xPath=\"postalAddresses/$resources[0]/townCity\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressCounty\"                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress County\"                                     other:xPath=\"postalAddresses/$resources[0]/county\"             other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressStateRegion\"               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress StateRegion\"                                other:xPath=\"postalAddresses/$resources[0]/stateRegion\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressZipPostCode\"               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress ZipPost Code\"                               other:xPath=\"postalAddresses/$resources[0]/zipPostCode\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressCountry\"                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress Country\"                                    other:xPath=\"postalAddresses/$resources[0]/country\"            other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressPrimacyIndicator\"          xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress Primacy Indicator\"                          other:xPath=\"postalAddresses/$resources[0]/primacyIndicator\"   other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressType\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"PurchaseOrder PostalAddress Type. Sample values: Billing, Shipping.\"    other:xPath=\"postalAddresses/$resources[0]/type\"               other:colPrefix=\"PostalAddress\"  />" +
				"    <input name=\"Updated\"                               xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"          value=\"purchaseOrders\"/>" +
				"  <rsb:set attr=\"Include\"           value=\"tradingAccount,sellerContact,postalAddresses,purchaseOrderLines\"/>" +
				"    <rsb:set attr=\"AggregateColumns\"  value=\"ItemsAggregate\"/>" +
				"  <rsb:set attr=\"ChildTables\"       value=\"PurchaseOrderLineItems\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  <rsb:script method=\"POST\">" +
				"    <rsb:set attr=\"Action\"   value=\"Post\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  " +
				"  <rsb:script method=\"MERGE\">" +
				"    <rsb:set attr=\"Action\"   value=\"Put\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  " +
				"  <rsb:script method=\"DELETE\">" +
				"    <rsb:set attr=\"Action\"   value=\"Delete\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Stored under PURCHASEORDERS.RSD, which sits beside the PURCHASEORDERLINEITEMS.RSD
			// text that its ChildTables setting names.
			dataSource.L("PURCHASEORDERS.RSD", query.ToString());

			// A fresh builder for Receipts.
			query = new StringBuilder();
			// Receipts script text. TradingAccountUUID is required with requiredIfPresent Post.
			// BankAccountUUID is read-only and reads bankAccount/$uuid, which is why Include lists
			// bankAccount alongside tradingAccount. Two currency groups sit side by side. The OC*
			// columns read the operatingCompanyCurrency... fields, including an exchange-rate
			// date, and the BA* columns read the bankAccountCurrency... fields. There is only a
			// GET block.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"Receipts\" description=\"Query Receipts within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"ReceiptUUID\"                                    xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"Receipt UUID\"                                                       other:xPath=\"$uuid\"  />" +
				"    <attr name=\"TradingAccountUUID\"                             xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"Receipt Trading Account UUID\"                                       other:xPath=\"tradingAccount/$uuid\"    other:colPrefix=\"TradingAccount\"   other:requiredIfPresent=\"Post\" />" +
				"    <attr name=\"BankAccountUUID\"                                xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"Receipt BankAccount UUID\"                                           other:xPath=\"bankAccount/$uuid\"       other:colPrefix=\"Contact\"           />" +
				"    <attr name=\"Type\"                                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Receipt Type\"  />" +
				"    <attr name=\"Reference\"                                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Receipt Reference\"  />" +
				"    <attr name=\"Reference2\"                                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Receipt Reference2\"  />" +
				"    <attr name=\"Date\"                                           xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"Receipt Date\"  />" +
				"    <attr name=\"TradingAccountReference\"                        xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Receipt TradingAccount reference\"  />" +
				"    <attr name=\"Currency\"                                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Receipt Currency\"  />" +
				"    <attr name=\"OCCurrency\"                                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Receipt OperatingCompany Currency\"                                  other:xPath=\"operatingCompanyCurrency\" />" +
				"    <attr name=\"OCCurrencyExchangeRate\"                         xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Receipt OperatingCompany Currency Exchange Rate\"                    other:xPath=\"operatingCompanyCurrencyExchangeRate\" />" +
				"    <attr name=\"OCCurrencyExchangeRateOperator\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Receipt OperatingCompany Currency Exchange Rate Operator\"           other:xPath=\"operatingCompanyCurrencyExchangeRateOperator\" />" +
				"    <attr name=\"OCCurrencyExchangeRateDate\"                     xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"Receipt OperatingCompany Currency Exchange Rate Date\"               other:xPath=\"operatingCompanyCurrencyExchangeRateDate\" />" +
				"    <attr name=\"BACurrency\"                                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Receipt Bank Account Currency\"                                      other:xPath=\"bankAccountCurrency\" />" +
				"    <attr name=\"BACurrencyExchangeRate\"                         xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Receipt Bank Account Currency Exchange Rate\"                        other:xPath=\"bankAccountCurrencyExchangeRate\" />" +
				"    <attr name=\"BACurrencyExchangeRateOperator\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Receipt Bank Account Currency Exchange Rate Operator\"               other:xPath=\"bankAccountCurrencyExchangeRateOperator\" />" +
				"    <attr name=\"TaxTotal\"                                       xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Receipt Tax Total\"  />" +
				"    <attr name=\"GrossTotal\"                                     xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Receipt Gross Total\"  />" +
				"    <attr name=\"Description\"                                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Receipt Description\"  />" +
				"    <attr name=\"LineCount\"                                      xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Receipt Line Count\"  />" +
				"    <attr name=\"User\"                                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Receipt User\"  />" +
				"                  " +
				"    <input name=\"Updated\"                                       xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"receipts\"/>" +
				"  <rsb:set attr=\"Include\"        value=\"tradingAccount,bankAccount\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under RECEIPTS.RSD. GetScript("receipts.rsd") upper-cases to this name.
			dataSource.L("RECEIPTS.RSD", query.ToString());

			// A new builder for sales credit lines.
			query = new StringBuilder();
			// SalesCreditLineItems script text. The key SalesCreditLineItemsUUID is writable and
			// non-nullable, as in the other line scripts named by a ChildTables value. Type and
			// Quantity are required. CreditNumber reads reference and Description reads text. The
			// commodity product code and name are read-only, but CommodityUUID is writable.
			// Include lists commodity and unitOfMeasure. There is only a GET block.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SalesCreditLineItems\" description=\"Query SalesCreditLineItems within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"SalesCreditLineItemsUUID\"     xs:type=\"string\"    readonly=\"false\"  key=\"true\" isnullable=\"false\"       desc=\"SalesCreditLine UUID\"                                     other:xPath=\"$uuid\"  />" +
				"    <attr name=\"CommodityUUID\"                xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCreditLine Commodity UUID\"                           other:xPath=\"commodity/$uuid\"        />" +
				"    <attr name=\"CommodityProductCode\"         xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesCreditLine Commodity Product Code\"                   other:xPath=\"commodity/reference\"    />" +
				"    <attr name=\"CommodityName\"                xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesCreditLine Commodity Name\"                           other:xPath=\"commodity/name\"         />" +
				"    <attr name=\"CreditNumber\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Reference\"                                    other:xPath=\"reference\" />" +
				"    <attr name=\"Reference2\"                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCreditLine Reference2\"  />" +
				"    <attr name=\"Type\"                         xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"SalesCreditLine Type\"  />" +
				"    <attr name=\"Number\"                       xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCreditLine Number\"  />" +
				"    <attr name=\"Description\"                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCreditLine Text\"                                     other:xPath=\"text\" />" +
				"    <attr name=\"DeliveryDate\"                 xs:type=\"date\"  \t  readonly=\"false\"  required=\"false\"  desc=\"SalesCreditLine Delivery Date\"  />" +
				"    <attr name=\"Quantity\"                     xs:type=\"decimal\"   readonly=\"false\"  required=\"true\"   desc=\"SalesCreditLine Quantity\"  />" +
				"    <attr name=\"InitialPrice\"                 xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCreditLine Initial Price\"  />" +
				"    <attr name=\"InvoiceLineDiscountAmount\"    xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCreditLine Invoice Line Discount Amount\"  />" +
				"    <attr name=\"InvoiceLineDiscountPercent\"   xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCreditLine Invoice Line Discount Percent\"  />" +
				"    <attr name=\"ActualPrice\"                  xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCreditLine Actual Price\"  />" +
				"    <attr name=\"NetTotal\"                     xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCreditLine Net Total\"  />" +
				"    <attr name=\"DiscountTotal\"                xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCreditLine Discount Total\"  />" +
				"    <attr name=\"TaxTotal\"                     xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCreditLine Tax Total\"  />" +
				"    <attr name=\"GrossTotal\"                   xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCreditLine Gross Total\"  />" +
				"    <attr name=\"UnitDescription\"              xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesCreditLine UnitOfMeasure Description\"                other:xPath=\"unitOfMeasure/description\"   other:colPrefix=\"Unit\" />" +
				"    <input name=\"Updated\"                     xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"salesCreditLines\"/>" +
				"  <rsb:set attr=\"Include\"        value=\"commodity,unitOfMeasure\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under SALESCREDITLINEITEMS.RSD. Its title equals the ChildTables value in the
			// SalesCredits script, so the two must be renamed together.
			dataSource.L("SALESCREDITLINEITEMS.RSD", query.ToString());

			// A fresh builder for SalesCredits.
			query = new StringBuilder();
			// SalesCredits script text. It has two postal address groups: PostalAddress1* read
			// postalAddresses/$resources[0] and PostalAddress2* read $resources[1], and each
			// group's UUID has requiredIfPresent Put. SalesOrderNumber reads reference2 and
			// CustomerOrderNumber reads customerReference. ItemsAggregate reads
			// salesCreditLines/salesCreditLine and is named in AggregateColumns, and ChildTables
			// names SalesCreditLineItems. The totals are read-only. There are GET, POST, MERGE and
			// DELETE blocks.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SalesCredits\" description=\"Query SalesCredits within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"SalesCreditUUID\"                        xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"SalesCredit UUID\"                       other:xPath=\"$uuid\"  />" +
				"    <attr name=\"TradingAccountUUID\"                     xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"SalesCredit Trading Account UUID\"       other:xPath=\"tradingAccount/$uuid\"    other:colPrefix=\"TradingAccount\"   other:requiredIfPresent=\"Post\" />" +
				"    <attr name=\"ContactUUID\"                            xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesCredit Buyer Contact UUID\"         other:xPath=\"buyerContact/$uuid\"      other:colPrefix=\"Contact\"           />" +
				"    <attr name=\"CreditNumber\"                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Reference\"                  other:xPath=\"reference\" />" +
				"    <attr name=\"SalesOrderNumber\"                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Invoice Reference\"          other:xPath=\"reference2\" />" +
				"    <attr name=\"Status\"                                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Status\"  />" +
				"    <attr name=\"Type\"                                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Type\"  />" +
				"    <attr name=\"CustomerOrderNumber\"                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Customer Reference\"         other:xPath=\"customerReference\" />" +
				"    <attr name=\"CopyFlag\"                               xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Copy Flag\"  />" +
				"    <attr name=\"Date\"                                   xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"SalesCredit Date\"  />" +
				"    <attr name=\"TaxDate\"                                xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"SalesCredit Tax Date\"  />" +
				"    <attr name=\"CarrierNetPrice\"                        xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Carrier Net Price\"  />" +
				"    <attr name=\"CarrierTaxPrice\"                        xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Carrier Tax Price\"  />" +
				"    <attr name=\"CarrierTotalPrice\"                      xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Carrier Gross Price\"  />" +
				"    <attr name=\"Currency\"                               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Currency\"  />" +
				"    <attr name=\"OCCurrencyExchangeRate\"                 xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit OperatingCompany Currency Exchange Rate\"                  other:xPath=\"operatingCompanyCurrencyExchangeRate\"  />" +
				"    <attr name=\"OCCurrencyExchangeRateOperator\"         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit OperatingCompany Currency Exchange Rate Operator\"         other:xPath=\"operatingCompanyCurrencyExchangeRateOperator\"  />" +
				"    <attr name=\"LineCount\"                              xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Line Count\"  />" +
				"    <attr name=\"SettlementDiscountAmount\"               xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Settlement Discount Amount\"  />" +
				"    <attr name=\"SettlementDiscountPercent\"              xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Settlement Discount Percent\"  />" +
				"    <attr name=\"SettlementDiscountIncludedInTotal\"      xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Settlement Discount Included In Total\"  />" +
				"    <attr name=\"InvoiceDiscountAmount\"                  xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Invoice Discount Amount\"  />" +
				"    <attr name=\"InvoiceDiscountPercent\"                 xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Invoice Discount Percent\"  />" +
				"    <attr name=\"NetTotal\"                               xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"SalesCredit Net Total\"  />" +
				"    <attr name=\"TaxTotal\"                               xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"SalesCredit Tax Total\"  />" +
				"    <attr name=\"GrossTotal\"                             xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"SalesCredit Gross Total\"  />" +
				"    <attr name=\"Text1\"                                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Text1\"  />" +
				"    <attr name=\"Text2\"                                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit Text2\"  />" +
				"    <attr name=\"User\"                                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit User\"  />" +
				"    <attr name=\"ItemsAggregate\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"An aggregate of the line item data, which can be used for adding a purchase order and its line items.\"  other:xPath=\"salesCreditLines/salesCreditLine\" />" +
				"    <attr name=\"PostalAddress1UUID\"                     xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesCredit PostalAddress UUID\"                                       other:xPath=\"postalAddresses/$resources[0]/$uuid\"              other:colPrefix=\"PostalAddress1\"  other:requiredIfPresent=\"Put\" />" +
				"    <attr name=\"PostalAddress1Active\"                   xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Active Flag\"                                other:xPath=\"postalAddresses/$resources[0]/active\"             other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Reference\"                xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Reference\"                                  other:xPath=\"postalAddresses/$resources[0]/reference\"          other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Name\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Name\"                                       other:xPath=\"postalAddresses/$resources[0]/name\"               other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Description\"              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Description\"                                other:xPath=\"postalAddresses/$resources[0]/description\"        other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Address1\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Address 1\"                                  other:xPath=\"postalAddresses/$resources[0]/address1\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Address2\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Address 2\"                                  other:xPath=\"postalAddresses/$resources[0]/address2\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Address3\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Address 3\"                                  other:xPath=\"postalAddresses/$resources[0]/address3\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Address4\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Address 4\"                                  other:xPath=\"postalAddresses/$resources[0]/address4\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1TownCity\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress TownCity\"                                   other:xPath=\"postalAddresses/$resources[0]/townCity\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1County\"                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress County\"                                     other:xPath=\"postalAddresses/$resources[0]/county\"             other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1StateRegion\"              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress StateRegion\"                                other:xPath=\"postalAddresses/$resources[0]/stateRegion\"        other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1ZipPostCode\"              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress ZipPost Code\"                               other:xPath=\"postalAddresses/$resources[0]/zipPostCode\"        other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Country\"                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Country\"                                    other:xPath=\"postalAddresses/$resources[0]/country\"            other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1PrimacyIndicator\"         xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Primacy Indicator\"                          other:xPath=\"postalAddresses/$resources[0]/primacyIndicator\"   other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Type\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Type. Sample values: Billing, Shipping.\"    other:xPath=\"postalAddresses/$resources[0]/type\"               other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress2UUID\"                     xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesCredit PostalAddress UUID\"                                       other:xPath=\"postalAddresses/$resources[1]/$uuid\"              other:colPrefix=\"PostalAddress2\"  other:requiredIfPresent=\"Put\" />" +
				"    <attr name=\"PostalAddress2Active\"                   xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Active Flag\"                                other:xPath=\"postalAddresses/$resources[1]/active\"             other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Reference\"                xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Reference\"                                  other:xPath=\"postalAddresses/$resources[1]/reference\"          other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Name\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Name\"                                       other:xPath=\"postalAddresses/$resources[1]/name\"               other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Description\"              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Description\"                                other:xPath=\"postalAddresses/$resources[1]/description\"        other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Address1\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Address 1\"                                  other:xPath=\"postalAddresses/$resources[1]/address1\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Address2\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Address 2\"                                  other:xPath=\"postalAddresses/$resources[1]/address2\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Address3\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Address 3\"                                  other:xPath=\"postalAddresses/$resources[1]/address3\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Address4\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Address 4\"                                  other:xPath=\"postalAddresses/$resources[1]/address4\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2TownCity\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress TownCity\"                                   other:xPath=\"postalAddresses/$resources[1]/townCity\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2County\"                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress County\"                                     other:xPath=\"postalAddresses/$resources[1]/county\"             other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2StateRegion\"              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress StateRegion\"                                other:xPath=\"postalAddresses/$resources[1]/stateRegion\"        other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2ZipPostCode\"              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress ZipPost Code\"                               other:xPath=\"postalAddresses/$resources[1]/zipPostCode\"        other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Country\"                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Country\"                                    other:xPath=\"postalAddresses/$resources[1]/country\"            other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2PrimacyIndicator\"         xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Primacy Indicator\"                          other:xPath=\"postalAddresses/$resources[1]/primacyIndicator\"   other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Type\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesCredit PostalAddress Type. Sample values: Billing, Shipping.\"    other:xPath=\"postalAddresses/$resources[1]/type\"               other:colPrefix=\"PostalAddress2\"  />" +
				"          " +
				"    <input name=\"Updated\"                               xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"          value=\"salesCredits\"/>" +
				"  <rsb:set attr=\"Include\"           value=\"postalAddresses,tradingAccount,buyerContact,salesCreditLines\"/>" +
				"    <rsb:set attr=\"AggregateColumns\"  value=\"ItemsAggregate\"/>" +
				"  <rsb:set attr=\"ChildTables\"       value=\"SalesCreditLineItems\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  <rsb:script method=\"POST\">" +
				"    <rsb:set attr=\"Action\"   value=\"Post\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  " +
				"  <rsb:script method=\"MERGE\">" +
				"    <rsb:set attr=\"Action\"   value=\"Put\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  " +
				"  <rsb:script method=\"DELETE\">" +
				"    <rsb:set attr=\"Action\"   value=\"Delete\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Stored under SALESCREDITS.RSD, the upper-cased title plus .RSD.
			dataSource.L("SALESCREDITS.RSD", query.ToString());

			// A new builder for sales invoice lines.
			query = new StringBuilder();
			// SalesInvoiceLineItems script text. LineNumber is typed integer, whereas the other
			// line scripts type their line numbers as decimal. Type and Quantity are required. The
			// TaxCode* group reads the first tax code only, through taxCodes/$resources[0].
			// TaxCodeUUID is writable, while its reference, value, description (from reference2)
			// and type are read-only. Include lists commodity, unitOfMeasure and taxCodes. There
			// is only a GET block.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SalesInvoiceLineItems\" description=\"Query SalesInvoiceLineItems within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"SalesInvoiceLineItemUUID\"     xs:type=\"string\"    readonly=\"false\"  key=\"true\" isnullable=\"false\"       desc=\"SalesInvoiceLine UUID\"                                    other:xPath=\"$uuid\"  />" +
				"    <attr name=\"CommodityUUID\"                xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesInvoiceLine Commodity UUID\"                          other:xPath=\"commodity/$uuid\"        />" +
				"    <attr name=\"CommodityProductCode\"         xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesInvoiceLine Commodity Product Code\"                  other:xPath=\"commodity/reference\"    />" +
				"    <attr name=\"CommodityName\"                xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesInvoiceLine Commodity Name\"                          other:xPath=\"commodity/name\"         />" +
				"    <attr name=\"InvoiceNumber\"                xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Reference\"                                   other:xPath=\"reference\" />" +
				"    <attr name=\"Reference2\"                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Reference2\"  />" +
				"    <attr name=\"Type\"                         xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"SalesInvoiceLine Type\"  />" +
				"    <attr name=\"LineNumber\"                   xs:type=\"integer\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoiceLine Number\"  />" +
				"    <attr name=\"Text\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesInvoiceLine Text\"  />" +
				"    <attr name=\"DeliveryDate\"                 xs:type=\"date\"  \t  readonly=\"false\"  required=\"false\"  desc=\"SalesInvoiceLine Delivery Date\"  />" +
				"    <attr name=\"Quantity\"                     xs:type=\"decimal\"   readonly=\"false\"  required=\"true\"   desc=\"SalesInvoiceLine Quantity\"  />" +
				"    <attr name=\"InitialPrice\"                 xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoiceLine Initial Price\"  />" +
				"    <attr name=\"InvoiceLineDiscountAmount\"    xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoiceLine Invoice Line Discount Amount\"  />" +
				"    <attr name=\"InvoiceLineDiscountPercent\"   xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoiceLine Invoice Line Discount Percent\"  />" +
				"    <attr name=\"ActualPrice\"                  xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoiceLine Actual Price\"  />" +
				"    <attr name=\"NetTotal\"                     xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoiceLine Net Total\"  />" +
				"    <attr name=\"ChargesTotal\"                 xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoiceLine Charges Total\"  />" +
				"    <attr name=\"DiscountTotal\"                xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoiceLine Discount Total\"  />" +
				"    <attr name=\"TaxTotal\"                     xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoiceLine Tax Total\"  />" +
				"    <attr name=\"GrossTotal\"                   xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoiceLine Gross Total\"  />" +
				"    <attr name=\"UnitDescription\"              xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesInvoiceLine UnitOfMeasure Description\"               other:xPath=\"unitOfMeasure/description\"         other:colPrefix=\"Unit\" />" +
				"    <attr name=\"TaxCodeUUID\"                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Tax Code UUID\"                             other:xPath=\"taxCodes/$resources[0]/$uuid\"      other:colPrefix=\"TaxCode\" />" +
				"    <attr name=\"TaxCodeReference\"             xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderLine Tax Code\"                                  other:xPath=\"taxCodes/$resources[0]/reference\"  other:colPrefix=\"TaxCode\" />" +
				"    <attr name=\"TaxCodeValue\"                 xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"SalesOrderLine Tax Code Value\"                            other:xPath=\"taxCodes/$resources[0]/value\"      other:colPrefix=\"TaxCode\" />" +
				"    <attr name=\"TaxCodeDescription\"           xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderLine Tax Code Description\"                      other:xPath=\"taxCodes/$resources[0]/reference2\" other:colPrefix=\"TaxCode\" />" +
				"    <attr name=\"TaxCodeType\"                  xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderLine Tax Code Type\"                             other:xPath=\"taxCodes/$resources[0]/type\"       other:colPrefix=\"TaxCode\" />" +
				"    <input name=\"Updated\"                     xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"salesInvoiceLines\"/>" +
				"  <rsb:set attr=\"Include\"        value=\"commodity,unitOfMeasure,taxCodes\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under SALESINVOICELINEITEMS.RSD, the name that the SalesInvoices script's
			// ChildTables value upper-cases to.
			dataSource.L("SALESINVOICELINEITEMS.RSD", query.ToString());


			// A fresh builder for SalesInvoices.
			query = new StringBuilder();
			// SalesInvoices script text. TradingAccountUUID is required with requiredIfPresent
			// Post, and ContactUUID is read-only and reads buyerContact/$uuid. PaymentDue,
			// LineCount and the net, tax and gross totals are read-only. Two postal address groups
			// read postalAddresses/$resources[0] and [1], each with a UUID that has
			// requiredIfPresent Put. AggregateColumns names ItemsAggregate and ChildTables names
			// SalesInvoiceLineItems. There are GET, POST, MERGE and DELETE blocks, each setting
			// Action before its call.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SalesInvoices\" description=\"Query SalesInvoices within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"SalesInvoiceUUID\"                               xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"SalesInvoice UUID\"                      other:xPath=\"$uuid\"  />" +
				"    <attr name=\"TradingAccountUUID\"                             xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"SalesOrder Trading Account UUID\"        other:xPath=\"tradingAccount/$uuid\"    other:colPrefix=\"TradingAccount\"   other:requiredIfPresent=\"Post\" />" +
				"    <attr name=\"ContactUUID\"                                    xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrder Buyer Contact UUID\"          other:xPath=\"buyerContact/$uuid\"      other:colPrefix=\"Contact\"           />" +
				"    <attr name=\"InvoiceNumber\"                                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Reference\"                 other:xPath=\"reference\" />" +
				"    <attr name=\"SalesOrderNumber\"                               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Reference2\"                other:xPath=\"reference2\" />" +
				"    <attr name=\"Status\"                                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Status\"  />" +
				"    <attr name=\"Type\"                                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Type\"  />" +
				"    <attr name=\"CustomerOrderNumber\"                            xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Customer Reference\"        other:xPath=\"customerReference\" />" +
				"    <attr name=\"Date\"                                           xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Date\"  />" +
				"    <attr name=\"TaxDate\"                                        xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Tax Date\"  />" +
				"    <attr name=\"CarrierNetPrice\"                                xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Carrier Net Price\"  />" +
				"    <attr name=\"CarrierTaxPrice\"                                xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Carrier Tax Price\"  />" +
				"    <attr name=\"CarrierTotalPrice\"                              xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Carrier Gross Price\"  />" +
				"    <attr name=\"Currency\"                                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Currency\"  />" +
				"    <attr name=\"OCCurrencyExchangeRate\"                         xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Operating Company Currency Exchange Rate\"               other:xPath=\"operatingCompanyCurrencyExchangeRate\"  />" +
				"    <attr name=\"OCCurrencyExchangeRateOperator\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Operating Company Currency Exchange Rate Operator\"      other:xPath=\"operatingCompanyCurrencyExchangeRateOperator\" />" +
				"    <attr name=\"LineCount\"                                      xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"SalesInvoice Line Count\"  />" +
				"    <attr name=\"SettlementDiscountAmount\"                       xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Settlement Discount Amount\"  />" +
				"    <attr name=\"SettlementDiscountPercent\"                      xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Settlement Discount Percent\"  />" +
				"    <attr name=\"SettlementDiscountIncludedInTotal\"              xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Settlement Discount Included In Total\"  />" +
				"    <attr name=\"InvoiceDiscountAmount\"                          xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Invoice Discount Amount\"  />" +
				"    <attr name=\"InvoiceDiscountPercent\"                         xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Invoice Discount Percent\"  />" +
				"    <attr name=\"NetTotal\"                                       xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"SalesInvoice Net Total\"  />" +
				"    <attr name=\"TaxTotal\"                                       xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"SalesInvoice Tax Total\"  />" +
				"    <attr name=\"GrossTotal\"                                     xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"SalesInvoice Gross Total\"  />" +
				"    <attr name=\"Text1\"                                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Text1\"  />" +
				"    <attr name=\"Text2\"                                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice Text2\"  />" +
				"    <attr name=\"User\"                                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesInvoice User\"  />" +
				"    <attr name=\"PaymentDue\"                                     xs:type=\"date\"  \treadonly=\"true\"   required=\"false\"  desc=\"SalesInvoice Payment Due\"  />" +
				"    <attr name=\"ItemsAggregate\"                                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"An aggregate of the line item data, which can be used for adding a purchase order and its line items.\"  other:xPath=\"salesInvoiceLines/salesInvoiceLine\" />" +
				"    <attr name=\"PostalAddress1UUID\"                             xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrder PostalAddress UUID\"                                       other:xPath=\"postalAddresses/$resources[0]/$uuid\"              other:colPrefix=\"PostalAddress1\"  other:requiredIfPresent=\"Put\" />" +
				"    <attr name=\"PostalAddress1Active\"                           xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Active Flag\"                                other:xPath=\"postalAddresses/$resources[0]/active\"             other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Reference\"                        xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Reference\"                                  other:xPath=\"postalAddresses/$resources[0]/reference\"          other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Name\"                             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Name\"                                       other:xPath=\"postalAddresses/$resources[0]/name\"               other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Description\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Description\"                                other:xPath=\"postalAddresses/$resources[0]/description\"        other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Address1\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 1\"                                  other:xPath=\"postalAddresses/$resources[0]/address1\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Address2\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 2\"                                  other:xPath=\"postalAddresses/$resources[0]/address2\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Address3\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 3\"                                  other:xPath=\"postalAddresses/$resources[0]/address3\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Address4\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 4\"                                  other:xPath=\"postalAddresses/$resources[0]/address4\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1TownCity\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress TownCity\"                                   other:xPath=\"postalAddresses/$resources[0]/townCity\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1County\"                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress County\"                                     other:xPath=\"postalAddresses/$resources[0]/county\"             other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1StateRegion\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress StateRegion\"                                other:xPath=\"postalAddresses/$resources[0]/stateRegion\"        other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1ZipPostCode\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress ZipPost Code\"                               other:xPath=\"postalAddresses/$resources[0]/zipPostCode\"        other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Country\"                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Country\"                                    other:xPath=\"postalAddresses/$resources[0]/country\"            other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1PrimacyIndicator\"                 xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Primacy Indicator\"                          other:xPath=\"postalAddresses/$resources[0]/primacyIndicator\"   other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Type\"                             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Type. Sample values: Billing, Shipping.\"    other:xPath=\"postalAddresses/$resources[0]/type\"               other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress2UUID\"                             xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrder PostalAddress UUID\"                                       other:xPath=\"postalAddresses/$resources[1]/$uuid\"              other:colPrefix=\"PostalAddress2\"  other:requiredIfPresent=\"Put\" />" +
				"    <attr name=\"PostalAddress2Active\"                           xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Active Flag\"                                other:xPath=\"postalAddresses/$resources[1]/active\"             other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Reference\"                        xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Reference\"                                  other:xPath=\"postalAddresses/$resources[1]/reference\"          other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Name\"                             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Name\"                                       other:xPath=\"postalAddresses/$resources[1]/name\"               other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Description\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Description\"                                other:xPath=\"postalAddresses/$resources[1]/description\"        other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Address1\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 1\"                                  other:xPath=\"postalAddresses/$resources[1]/address1\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Address2\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 2\"                                  other:xPath=\"postalAddresses/$resources[1]/address2\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Address3\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 3\"                                  other:xPath=\"postalAddresses/$resources[1]/address3\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Address4\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 4\"                                  other:xPath=\"postalAddresses/$resources[1]/address4\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2TownCity\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress TownCity\"                                   other:xPath=\"postalAddresses/$resources[1]/townCity\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2County\"                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress County\"                                     other:xPath=\"postalAddresses/$resources[1]/county\"             other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2StateRegion\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress StateRegion\"                                other:xPath=\"postalAddresses/$resources[1]/stateRegion\"        other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2ZipPostCode\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress ZipPost Code\"                               other:xPath=\"postalAddresses/$resources[1]/zipPostCode\"        other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Country\"                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Country\"                                    other:xPath=\"postalAddresses/$resources[1]/country\"            other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2PrimacyIndicator\"                 xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Primacy Indicator\"                          other:xPath=\"postalAddresses/$resources[1]/primacyIndicator\"   other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Type\"                             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Type. Sample values: Billing, Shipping.\"    other:xPath=\"postalAddresses/$resources[1]/type\"               other:colPrefix=\"PostalAddress2\"  />" +
				"    " +
				"    <input name=\"Updated\"                                       xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"          value=\"salesInvoices\"/>" +
				"  <rsb:set attr=\"Include\"           value=\"postalAddresses,tradingAccount,buyerContact,salesInvoiceLines\"/>" +
				"  <rsb:set attr=\"AggregateColumns\"  value=\"ItemsAggregate\"/>" +
				"  <rsb:set attr=\"ChildTables\"       value=\"SalesInvoiceLineItems\"/>" +
				"  " +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  " +
				"  <rsb:script method=\"POST\">" +
				"    <rsb:set attr=\"Action\"   value=\"Post\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  " +
				"  <rsb:script method=\"MERGE\">" +
				"    <rsb:set attr=\"Action\"   value=\"Put\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  " +
				"  <rsb:script method=\"DELETE\">" +
				"    <rsb:set attr=\"Action\"   value=\"Delete\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under SALESINVOICES.RSD. ItemsAggregate reads salesInvoiceLines/salesInvoiceLine,
			// and that path is in Include.
			dataSource.L("SALESINVOICES.RSD", query.ToString());

			// A new builder for SalesOrderDeliveries.
			query = new StringBuilder();
			// SalesOrderDeliveries script text. SalesOrderUUID and TradingAccountUUID are required
			// and read salesOrder/$uuid and tradingAccount/$uuid. The customer exchange-rate
			// columns read CustomerTradingAccountCurrencyExchangeRate and its operator, both
			// spelled with a capital first letter, unlike the other paths. The postal columns use
			// the single postalAddress/... path. Include lists tradingAccount, postalAddress and
			// salesOrder. There is only a GET block.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SalesOrderDeliveries\" description=\"Query SalesOrderDeliveries within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"SODeliveryUUID\"                             xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"SalesOrderDelivery UUID\"                        other:xPath=\"$uuid\"  />" +
				"    <attr name=\"SalesOrderUUID\"                             xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"SalesOrderDelivery SalesOrder UUID\"             other:xPath=\"salesOrder/$uuid\"        other:colPrefix=\"SalesOrder\"   />" +
				"    <attr name=\"TradingAccountUUID\"                         xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"SalesOrderDelivery Trading Account UUID\"        other:xPath=\"tradingAccount/$uuid\"    other:colPrefix=\"TradingAccount\"   />" +
				"    <attr name=\"SalesOrderNumber\"                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery Reference\"                   other:xPath=\"reference\" />" +
				"    <attr name=\"TradingAccountReference\"                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery Reference2\"                  other:xPath=\"reference2\" />" +
				"    <attr name=\"CustomerReference\"                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery Customer reference\"  />" +
				"    <attr name=\"CarrierReference\"                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery Carrier reference\"  />" +
				"    <attr name=\"Currency\"                                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery Currency\"  />" +
				"    <attr name=\"OCCurrency\"                                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery Operating Company Currency\"                               other:xPath=\"operatingCompanyCurrency\"  />" +
				"    <attr name=\"CustomerCurrencyExchangeRate\"               xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery Customer Trading Account Currency Exchange Rate\"          other:xPath=\"CustomerTradingAccountCurrencyExchangeRate\"  />" +
				"    <attr name=\"CustomerCurrencyExchangeRateOperator\"       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery Customer Trading Account Currency Exchange Rate Operator\" other:xPath=\"CustomerTradingAccountCurrencyExchangeRateOperator\"  />" +
				"    <attr name=\"RequestedDeliveryDate\"                      xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery Requested Delivery Date\"  />" +
				"    <attr name=\"ActualDeliveryDate\"                         xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery Actual Delivery Date\"  />" +
				"    <attr name=\"LineCount\"                                  xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery Line Count\"  />" +
				"    <attr name=\"PostalAddressUUID\"                          xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderDelivery PostalAddress UUID\"                                       other:xPath=\"postalAddress/$uuid\"              other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressActive\"                        xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress Active Flag\"                                other:xPath=\"postalAddress/active\"             other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressReference\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress Reference\"                                  other:xPath=\"postalAddress/reference\"          other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressName\"                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress Name\"                                       other:xPath=\"postalAddress/name\"               other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressDescription\"                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress Description\"                                other:xPath=\"postalAddress/description\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress1\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress Address 1\"                                  other:xPath=\"postalAddress/address1\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress2\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress Address 2\"                                  other:xPath=\"postalAddress/address2\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress3\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress Address 3\"                                  other:xPath=\"postalAddress/address3\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressAddress4\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress Address 4\"                                  other:xPath=\"postalAddress/address4\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressTownCity\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress TownCity\"                                   other:xPath=\"postalAddress/townCity\"           other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressCounty\"                        xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress County\"                                     other:xPath=\"postalAddress/county\"             other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressStateRegion\"                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress StateRegion\"                                other:xPath=\"postalAddress/stateRegion\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressZipPostCode\"                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress ZipPost Code\"                               other:xPath=\"postalAddress/zipPostCode\"        other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressCountry\"                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress Country\"                                    other:xPath=\"postalAddress/country\"            other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressPrimacyIndicator\"              xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress Primacy Indicator\"                          other:xPath=\"postalAddress/primacyIndicator\"   other:colPrefix=\"PostalAddress\"  />" +
				"    <attr name=\"PostalAddressType\"                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDelivery PostalAddress Type. Sample values: Billing, Shipping.\"    other:xPath=\"postalAddress/type\"               other:colPrefix=\"PostalAddress\"  />" +
				"    <input name=\"Updated\"                                   xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"salesOrderDeliveries\"/>" +
				"  <rsb:set attr=\"Include\"        value=\"tradingAccount,postalAddress,salesOrder\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under SALESORDERDELIVERIES.RSD.
			dataSource.L("SALESORDERDELIVERIES.RSD", query.ToString());

			// A fresh builder for sales order delivery lines.
			query = new StringBuilder();
			// SalesOrderDeliveryLineItems script text. SalesOrderNumber is read-only and reads
			// salesOrderDelivery/reference, which is why Include adds salesOrderDelivery to
			// commodity and unitOfMeasure. GoodsDespatchedNumber reads reference and LineNumber
			// reads number. Requested and actual delivery dates are typed date. The commodity
			// columns are read-only. There is only a GET block.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SalesOrderDeliveryLineItems\" description=\"Query SalesOrderDeliveryLineItems within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"SODeliveryLineItemUUID\"       xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"SalesOrderDeliveryLine UUID\"                          other:xPath=\"$uuid\"  />" +
				"    <attr name=\"CommodityUUID\"                xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderDeliveryLine Commodity UUID\"                other:xPath=\"commodity/$uuid\"        />" +
				"    <attr name=\"CommodityProductCode\"         xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderDeliveryLine Commodity Product Code\"        other:xPath=\"commodity/reference\"    />" +
				"    <attr name=\"CommodityName\"                xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderDeliveryLine Commodity Name\"                other:xPath=\"commodity/name\"         />" +
				"    <attr name=\"SalesOrderNumber\"             xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderDeliveryLine Sales Order Number\"            other:xPath=\"salesOrderDelivery/reference\"         />" +
				"    <attr name=\"GoodsDespatchedNumber\"        xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDeliveryLine Reference\"                     other:xPath=\"reference\"  />" +
				"    <attr name=\"Reference2\"                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDeliveryLine Reference2\"  />" +
				"    <attr name=\"LineNumber\"                   xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDeliveryLine Number\"                        other:xPath=\"number\" />" +
				"    <attr name=\"Text\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDeliveryLine Text\"  />" +
				"    <attr name=\"RequestedDeliveryDate\"        xs:type=\"date\"  \t  readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDeliveryLine Requested Delivery Date\"  />" +
				"    <attr name=\"ActualDeliveryDate\"           xs:type=\"date\"  \t  readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDeliveryLine Actual Delivery Date\"  />" +
				"    <attr name=\"RequestedQuantity\"            xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDeliveryLine Requested Quantity\"  />" +
				"    <attr name=\"DeliveredQuantity\"            xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderDeliveryLine Delivered Quantity\"  />" +
				"    <attr name=\"UnitDescription\"              xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderDeliveryLine UnitOfMeasure Description\"     other:xPath=\"unitOfMeasure/description\"   other:colPrefix=\"Unit\" />" +
				"    " +
				"    <input name=\"Updated\"                     xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"salesOrderDeliveryLines\"/>" +
				"  <rsb:set attr=\"Include\"        value=\"commodity,unitOfMeasure,salesOrderDelivery\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under SALESORDERDELIVERYLINEITEMS.RSD, the upper-cased title plus .RSD.
			dataSource.L("SALESORDERDELIVERYLINEITEMS.RSD", query.ToString());

			// A new builder for sales order lines.
			query = new StringBuilder();
			// SalesOrderLineItems script text. The key SalesOrderLineItemUUID is writable and
			// non-nullable. Type and Quantity are required. SalesOrderNumber reads reference,
			// LineNumber reads number, and Description reads text. The TaxCode* group reads
			// taxCodes/$resources[0], with only TaxCodeUUID writable. Some pieces begin with extra
			// spaces, which is whitespace between elements and does not change the attributes.
			// Include lists commodity, unitOfMeasure and taxCodes. There is only a GET block.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SalesOrderLineItems\" description=\"Query SalesOrderLineItems within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"SalesOrderLineItemUUID\"       xs:type=\"string\"    readonly=\"false\"  key=\"true\" isnullable=\"false\"        desc=\"SalesOrderLine UUID\"                                      other:xPath=\"$uuid\"  />" +
				"    <attr name=\"CommodityUUID\"                xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Commodity UUID\"                            other:xPath=\"commodity/$uuid\"        />" +
				"    <attr name=\"CommodityProductCode\"         xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderLine Commodity Product Code\"                    other:xPath=\"commodity/reference\"    />" +
				"    <attr name=\"CommodityName\"                xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderLine Commodity Name\"                            other:xPath=\"commodity/name\"         />" +
				"             <attr name=\"SalesOrderNumber\"             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Reference\"                                 other:xPath=\"reference\"/>" +
				"    <attr name=\"Reference2\"                   xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Reference2\"  />" +
				"                      <attr name=\"LineNumber\"                   xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Number\"                                    other:xPath=\"number\" />" +
				"                      <attr name=\"Type\"                         xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"SalesOrderLine Type\"  />" +
				"                      <attr name=\"Description\"                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Text\"                                          other:xPath=\"text\" />" +
				"    <attr name=\"DueDate\"                      xs:type=\"date\"  \t  readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Due Date\"  />" +
				"    <attr name=\"CarrierReference\"             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Carrier reference\"  />" +
				"    <attr name=\"Quantity\"                     xs:type=\"decimal\"   readonly=\"false\"  required=\"true\"   desc=\"SalesOrderLine Quantity\"  />" +
				"    <attr name=\"InitialPrice\"                 xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Initial Price\"  />" +
				"    <attr name=\"OrderLineDiscountAmount\"      xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Order Line Discount Amount\"  />" +
				"    <attr name=\"OrderLineDiscountPercent\"     xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Order Line Discount Perecent\"  />" +
				"    <attr name=\"ActualPrice\"                  xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Actual Price\"  />" +
				"    <attr name=\"NetTotal\"                     xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Net Total\"  />" +
				"    <attr name=\"DiscountTotal\"                xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Discount Total\"  />" +
				"    <attr name=\"TaxTotal\"                     xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Tax Total\"  />" +
				"    <attr name=\"GrossTotal\"                   xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Gross Total\"  />" +
				"    <attr name=\"UnitDescription\"              xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderLine UnitOfMeasure Description\"                 other:xPath=\"unitOfMeasure/description\"         other:colPrefix=\"Unit\" />" +
				"    <attr name=\"TaxCodeUUID\"                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrderLine Tax Code UUID\"                             other:xPath=\"taxCodes/$resources[0]/$uuid\"      other:colPrefix=\"TaxCode\" />" +
				"    <attr name=\"TaxCodeReference\"             xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderLine Tax Code\"                                  other:xPath=\"taxCodes/$resources[0]/reference\"  other:colPrefix=\"TaxCode\" />" +
				"    <attr name=\"TaxCodeValue\"                 xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"SalesOrderLine Tax Code Value\"                            other:xPath=\"taxCodes/$resources[0]/value\"      other:colPrefix=\"TaxCode\" />" +
				"    <attr name=\"TaxCodeDescription\"           xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderLine Tax Code Description\"                      other:xPath=\"taxCodes/$resources[0]/reference2\" other:colPrefix=\"TaxCode\" />" +
				"    <attr name=\"TaxCodeType\"                  xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrderLine Tax Code Type\"                             other:xPath=\"taxCodes/$resources[0]/type\"       other:colPrefix=\"TaxCode\" />" +
				"    <input name=\"Updated\"                     xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"salesOrderLines\"/>" +
				"  <rsb:set attr=\"Include\"        value=\"commodity,unitOfMeasure,taxCodes\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under SALESORDERLINEITEMS.RSD. Its title equals the ChildTables value set in
			// the SalesOrders script that follows.
			dataSource.L("SALESORDERLINEITEMS.RSD", query.ToString());

			// A fresh builder for SalesOrders. This section appends three times to the same
			// builder, so resetting it only here keeps all three pieces in one script.
			query = new StringBuilder();
			// First of three Append calls for SalesOrders. It covers the header columns, including
			// ItemsAggregate reading salesOrderLines/salesOrderLine, and the PostalAddress1 group
			// up to the middle of the PostalAddress1ZipPostCode element. The piece ends inside
			// that attribute tag, so this text is valid only once the next piece follows it
			// unchanged and in order.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"SalesOrders\" description=\"Create, Update, Delete, and Query SalesOrders within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"SalesOrderUUID\"                                 xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"SalesOrder UUID\"                        other:xPath=\"$uuid\"  />" +
				"    <attr name=\"TradingAccountUUID\"                             xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"SalesOrder Trading Account UUID\"        other:xPath=\"tradingAccount/$uuid\"    other:colPrefix=\"TradingAccount\"   other:requiredIfPresent=\"Post\" />" +
				"    <attr name=\"ContactUUID\"                                    xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrder Buyer Contact UUID\"          other:xPath=\"buyerContact/$uuid\"      other:colPrefix=\"Contact\"           />" +
				"    <attr name=\"SalesOrderNumber\"                               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Reference\"                   other:xPath=\"reference\" />" +
				"    <attr name=\"InvoiceNumber\"                                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Invoice Reference\"           other:xPath=\"reference2\" />" +
				"    <attr name=\"AllocationStatus\"                               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Allocation Status\"  />" +
				"    <attr name=\"DeliveryStatus\"                                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Delivery Status\"  />" +
				"    <attr name=\"InvoiceStatus\"                                  xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Invoice Status\"  />" +
				"    <attr name=\"CustomerReference\"                              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Customer reference\"  />" +
				"    <attr name=\"Type\"                                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Type\"  />" +
				"    <attr name=\"CopyFlag\"                                       xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Copy Flag\"  />" +
				"    <attr name=\"DueDate\"                                        xs:type=\"date\"\t\treadonly=\"false\"  required=\"false\"  desc=\"SalesOrder Due Date\"  />" +
				"    <attr name=\"CarrierNetPrice\"                                xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Carrier Net Price\"  />" +
				"    <attr name=\"CarrierTaxPrice\"                                xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Carrier Tax Price\"  />" +
				"    <attr name=\"CarrierTotalPrice\"                              xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Carrier Gross Price\"  />" +
				"    <attr name=\"CarrierReference\"                               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Carrier Reference\"  />" +
				"    <attr name=\"Currency\"                                       xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Currency\"  />" +
				"    <attr name=\"OCCurrency\"                                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Operating Company Currency\"                              other:xPath=\"operatingCompanyCurrency\"  />" +
				"    <attr name=\"OCCurrencyExchangeRate\"                         xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Operating Company Currency Exchange Rate\"                other:xPath=\"operatingCompanyCurrencyExchangeRate\"  />" +
				"    <attr name=\"OCCurrencyExchangeRateOperator\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Operating Company Currency Exchange Rate Operator\"       other:xPath=\"operatingCompanyCurrencyExchangeRateOperator\"  />" +
				"    <attr name=\"Date\"                                           xs:type=\"date\"  \treadonly=\"false\"  required=\"false\"  desc=\"SalesOrder Date\"  />" +
				"    <attr name=\"User\"                                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder User\"  />" +
				"    <attr name=\"LineCount\"                                      xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Line Count\"  />" +
				"    <attr name=\"OrderDiscountType\"                              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Order Discount Type\"  />" +
				"    <attr name=\"OrderDiscountAmount\"                            xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Order Discount Amount\"  />" +
				"    <attr name=\"OrderDiscountPercent\"                           xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Order Discount Percent\"  />" +
				"    <attr name=\"Text1\"                                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Text1\"  />" +
				"    <attr name=\"Text2\"                                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Text2\"  />" +
				"    <attr name=\"NetTotal\"                                       xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Net Total\"  />" +
				"    <attr name=\"TaxTotal\"                                       xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Tax Total\"  />" +
				"    <attr name=\"GrossTotal\"                                     xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder Gross Total\"  />" +
				"                      <attr name=\"ItemsAggregate\"                                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"An aggregate of the line item data, which can be used for adding a purchase order and its line items.\"  other:xPath=\"salesOrderLines/salesOrderLine\" />" +
				"    <attr name=\"PostalAddress1UUID\"                             xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrder PostalAddress UUID\"                                       other:xPath=\"postalAddresses/$resources[0]/$uuid\"              other:colPrefix=\"PostalAddress1\"  other:requiredIfPresent=\"Put\" />" +
				"    <attr name=\"PostalAddress1Active\"                           xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Active Flag\"                                other:xPath=\"postalAddresses/$resources[0]/active\"             other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Reference\"                        xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Reference\"                                  other:xPath=\"postalAddresses/$resources[0]/reference\"          other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Name\"                             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Name\"                                       other:xPath=\"postalAddresses/$resources[0]/name\"               other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Description\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Description\"                                other:xPath=\"postalAddresses/$resources[0]/description\"        other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Address1\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 1\"                                  other:xPath=\"postalAddresses/$resources[0]/address1\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Address2\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 2\"                                  other:xPath=\"postalAddresses/$resources[0]/address2\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Address3\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 3\"                                  other:xPath=\"postalAddresses/$resources[0]/address3\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Address4\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 4\"                                  other:xPath=\"postalAddresses/$resources[0]/address4\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1TownCity\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress TownCity\"                                   other:xPath=\"postalAddresses/$resources[0]/townCity\"           other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1County\"                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress County\"                                     other:xPath=\"postalAddresses/$resources[0]/county\"             other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1StateRegion\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress StateRegion\"                                other:xPath=\"postalAddresses/$resources[0]/stateRegion\"        other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1ZipPostCode\"             ");
			// The second piece starts with the remaining attributes of PostalAddress1ZipPostCode
			// and runs through the PostalAddress2 group. It stops right after readonly on
			// PostalAddress2Address4, so the third piece must continue that same element.
			query.Append("         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress ZipPost Code\"                               other:xPath=\"postalAddresses/$resources[0]/zipPostCode\"        other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Country\"                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Country\"                                    other:xPath=\"postalAddresses/$resources[0]/country\"            other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1PrimacyIndicator\"                 xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Primacy Indicator\"                          other:xPath=\"postalAddresses/$resources[0]/primacyIndicator\"   other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress1Type\"                             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Type. Sample values: Billing, Shipping.\"    other:xPath=\"postalAddresses/$resources[0]/type\"               other:colPrefix=\"PostalAddress1\"  />" +
				"    <attr name=\"PostalAddress2UUID\"                             xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"SalesOrder PostalAddress UUID\"                                       other:xPath=\"postalAddresses/$resources[1]/$uuid\"              other:colPrefix=\"PostalAddress2\"  other:requiredIfPresent=\"Put\" />" +
				"    <attr name=\"PostalAddress2Active\"                           xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Active Flag\"                                other:xPath=\"postalAddresses/$resources[1]/active\"             other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Reference\"                        xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Reference\"                                  other:xPath=\"postalAddresses/$resources[1]/reference\"          other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Name\"                             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Name\"                                       other:xPath=\"postalAddresses/$resources[1]/name\"               other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Description\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Description\"                                other:xPath=\"postalAddresses/$resources[1]/description\"        other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Address1\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 1\"                                  other:xPath=\"postalAddresses/$resources[1]/address1\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Address2\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 2\"                                  other:xPath=\"postalAddresses/$resources[1]/address2\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Address3\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Address 3\"                                  other:xPath=\"postalAddresses/$resources[1]/address3\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Address4\"                         xs:type=\"string\"    readonly=\"false\"");
			// The third piece completes PostalAddress2Address4 and the rest of the second address
			// group, then adds the Updated input. It sets Include to postalAddresses,
			// tradingAccount, buyerContact and salesOrderLines, AggregateColumns to
			// ItemsAggregate, and ChildTables to SalesOrderLineItems. It ends with GET, POST,
			// MERGE and DELETE blocks.
			query.Append("  required=\"false\"  desc=\"SalesOrder PostalAddress Address 4\"                                  other:xPath=\"postalAddresses/$resources[1]/address4\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2TownCity\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress TownCity\"                                   other:xPath=\"postalAddresses/$resources[1]/townCity\"           other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2County\"                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress County\"                                     other:xPath=\"postalAddresses/$resources[1]/county\"             other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2StateRegion\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress StateRegion\"                                other:xPath=\"postalAddresses/$resources[1]/stateRegion\"        other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2ZipPostCode\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress ZipPost Code\"                               other:xPath=\"postalAddresses/$resources[1]/zipPostCode\"        other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Country\"                          xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Country\"                                    other:xPath=\"postalAddresses/$resources[1]/country\"            other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2PrimacyIndicator\"                 xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Primacy Indicator\"                          other:xPath=\"postalAddresses/$resources[1]/primacyIndicator\"   other:colPrefix=\"PostalAddress2\"  />" +
				"    <attr name=\"PostalAddress2Type\"                             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"SalesOrder PostalAddress Type. Sample values: Billing, Shipping.\"    other:xPath=\"postalAddresses/$resources[1]/type\"               other:colPrefix=\"PostalAddress2\"  />" +
				"    " +
				"    <input name=\"Updated\"                                       xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"          value=\"salesOrders\"/>" +
				"  <rsb:set attr=\"Include\"           value=\"postalAddresses,tradingAccount,buyerContact,salesOrderLines\"/>" +
				"  <rsb:set attr=\"AggregateColumns\"  value=\"ItemsAggregate\"/>" +
				"  <rsb:set attr=\"ChildTables\"       value=\"SalesOrderLineItems\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  " +
				"  <rsb:script method=\"POST\">" +
				"    <rsb:set attr=\"Action\"   value=\"Post\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  " +
				"  <rsb:script method=\"MERGE\">" +
				"    <rsb:set attr=\"Action\"   value=\"Put\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  " +
				"  <rsb:script method=\"DELETE\">" +
				"    <rsb:set attr=\"Action\"   value=\"Delete\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// ToString joins the three appended pieces in the order they were added, and the
			// result is stored under SALESORDERS.RSD.
			dataSource.L("SALESORDERS.RSD", query.ToString());


			// A new builder for the connection-test script.
			query = new StringBuilder();
			// sys_connect script text. Its info element holds no columns or inputs. It calls
			// galtaloradoTestConnection with out toout directly, with no method blocks, no Action
			// setting and no push element.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "  <rsb:info title=\"sys_connect\" description=\"This is a system table that allows you to test a connection.\">" +
                    "  </rsb:info>" +
                    "  <rsb:call op=\"galtaloradoTestConnection\" out=\"toout\" />" +
                    "    \t</rsb:script>");
			// Stored under SYS_CONNECT.RSD, the upper-cased title sys_connect plus .RSD, so
			// GetScript("sys_connect.rsd") finds it.
			dataSource.L("SYS_CONNECT.RSD", query.ToString());


			// A fresh builder for the index listing script.
			query = new StringBuilder();
			// Sys_Indexes script text. Only IsUnique and IsPrimary carry an xs:type, boolean, and
			// the other columns carry only names and descriptions. TableName appears both as a
			// column and as an input. Instead of a call wrapping a push, the text has a single
			// push element with op coreListIndexes.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\">" +
				"    <attr name=\"IndexName\"                    desc=\"The name of the index.\" />" +
				"    <attr name=\"ColumnName\"                   desc=\"The name of the column.\" />" +
				"    <attr name=\"CatalogName\"                  desc=\"The name of the catalog.\" />" +
				"    <attr name=\"SchemaName\"                   desc=\"The name of the schema.\" />" +
				"    <attr name=\"TableName\"                    desc=\"The name of the table.\" />" +
				"    <attr name=\"IsUnique\"   xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\"/>" +
				"    <attr name=\"IsPrimary\"  xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\"  />" +
				"    <attr name=\"Type\"                         desc=\"The type of the column.\" />" +
				"    <attr name=\"SortOrder\"                    desc=\"The order used in the collation of the index.\" />" +
				"    " +
				"    <input name=\"TableName\" desc=\"The name of the table to list indexes for.\" />" +
				"  </rsb:info>" +
				"  <rsb:push op=\"coreListIndexes\" />" +
				"</rsb:script>");
			// Stored under SYS_INDEXES.RSD.
			dataSource.L("SYS_INDEXES.RSD", query.ToString());


			// A new builder for TaxCodes.
			query = new StringBuilder();
			// TaxCodes script text. Description is the only required column and reads valueText,
			// and TaxCode reads reference. Type and Value use their own names. No column has a
			// nested path, and there is no Include. There is only a GET block, which sets Action
			// to Get before calling galtaloradoGaltaLor.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"TaxCodes\" description=\"Query Tax Codes within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"TaxCodeUUID\"                                    xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"Tax Code UUID\"            other:xPath=\"$uuid\"  />" +
				"    <attr name=\"TaxCode\"                                        xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Tax Code Reference\"       other:xPath=\"reference\" />" +
				"    <attr name=\"Description\"                                    xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"Tax Code Description\"     other:xPath=\"valueText\" />" +
				"    <attr name=\"Type\"                                           xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"Tax Code Type\"  />" +
				"    <attr name=\"Value\"                                          xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"Tax Code Value\" />" +
				"    " +
				"    <input name=\"Updated\"                                       xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"taxCodes\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under TAXCODES.RSD.
			dataSource.L("TAXCODES.RSD", query.ToString());


			// A fresh builder for TradingAccounts.
			query = new StringBuilder();
			// TradingAccounts script text. CustomerSupplierFlag and Name are required.
			// TradingAccountReference reads reference and is read-only. The turnover figures,
			// first and last invoice dates, last payment date, TradingTerms, CanChargeCredit and
			// AdditionalDiscount are also read-only. No column has a nested path, so there is no
			// Include. There are GET, POST, MERGE and DELETE blocks, with MERGE setting Action to
			// Put.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"TradingAccounts\" description=\"Create, Update, Delete, and Query TradingAccounts within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"TradingAccountUUID\"                   xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"TradingAccount UUID\"                    other:xPath=\"$uuid\"  />" +
				"    <attr name=\"CustomerSupplierFlag\"                 xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"TradingAccount Customer Supplier Flag\"  />" +
				"    <attr name=\"CompanyPersonFlag\"                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Company Person Flag. Valid values: Company or Person\"  />" +
				"    <attr name=\"OpenedDate\"                           xs:type=\"date\"  \t  readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Opened Date\"  />" +
				"    <attr name=\"TradingAccountReference\"              xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"TradingAccount Reference\"               other:xPath=\"reference\"  />" +
				"    <attr name=\"Status\"                               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Status\"  />" +
				"    <attr name=\"Name\"                                 xs:type=\"string\"    readonly=\"false\"  required=\"true\"   desc=\"TradingAccount Name\"  />" +
				"    <attr name=\"Type\"                                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Type\"  />" +
				"    <attr name=\"Website\"                              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Web site\"  />" +
				"    <attr name=\"DeliveryRule\"                         xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Delivery Rule\"  />" +
				"    <attr name=\"Currency\"                             xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Currency\"  />" +
				"    <attr name=\"TaxReference\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Tax reference\"  />" +
				"    <attr name=\"TaxationCountry\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Taxation Country\"  />" +
				"    <attr name=\"FinanceBalance\"                       xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Finance Balance\"  />" +
				"    <attr name=\"FinanceLimit\"                         xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Finance Limit\"  />" +
				"    <attr name=\"FinanceStatusFlag\"                    xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Finance Status Flag\"  />" +
				"    <attr name=\"FinanceStatusText\"                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Finance Status Text\"  />" +
				"    <attr name=\"SettlementDiscountType\"               xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Settlement Discount Type\"  />" +
				"    <attr name=\"SettlementDiscountPercent\"            xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Settlement Discount Percent\"  />" +
				"    <attr name=\"SettlementDiscountTerms\"              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Settlement Discount Terms\"  />" +
				"    <attr name=\"SettlementDiscountIncludedInTotal\"    xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Settlement Discount Included In Total\"  />" +
				"    <attr name=\"PaymentTerms\"                         xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Payment Terms\"  />" +
				"    <attr name=\"OrderLineDiscountPercent\"             xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Order Line Discount Percent\"  />" +
				"    <attr name=\"InvoiceDiscountPercent\"               xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Invoice Discount Percent\"  />" +
				"    <attr name=\"PrimacyIndicator\"                     xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Primacy Indicator\"  />" +
				"    <attr name=\"Balance\"                              xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Balance\"  />" +
				"    <attr name=\"CreditLimit\"                          xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Credit Limit\"  />" +
				"    <attr name=\"MTDTurnover\"                          xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"TradingAccount Month To Date Turnover\"  />" +
				"    <attr name=\"YTDTurnover\"                          xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"TradingAccount Year To Date Turnover\"  />" +
				"    <attr name=\"PriorYTDTurnover\"                     xs:type=\"decimal\"   readonly=\"true\"   required=\"false\"  desc=\"TradingAccount Prior Year To Date Turnover\"  />" +
				"    <attr name=\"FirstInvoiceDate\"                     xs:type=\"date\"  \t  readonly=\"true\"   required=\"false\"  desc=\"TradingAccount First Invoice Date\"  />" +
				"    <attr name=\"LastInvoiceDate\"                      xs:type=\"date\"  \t  readonly=\"true\"   required=\"false\"  desc=\"TradingAccount Last Invoice Date\"  />" +
				"    <attr name=\"LastPaymentDate\"                      xs:type=\"date\"  \t  readonly=\"true\"   required=\"false\"  desc=\"TradingAccount Last Payment Date\"  />" +
				"    <attr name=\"LastCreditReviewDate\"                 xs:type=\"date\"  \t  readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Last Credit Review Date\"  />" +
				"    <attr name=\"TradingTerms\"                         xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"TradingAccount Trading Terms\"  />" +
				"    <attr name=\"StandardDiscount\"                     xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Standard Discount\"  />" +
				"    <attr name=\"AccountOnHold\"                        xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"TradingAccount On Hold\"  />" +
				"    <attr name=\"Analysis1\"                            xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Analysis (Custom) Field 1\"  />" +
				"    <attr name=\"Analysis2\"                            xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Analysis (Custom) Field 2\"  />" +
				"    <attr name=\"Analysis3\"                            xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Analysis (Custom) Field 3\"  />" +
				"    <attr name=\"CanChargeCredit\"                      xs:type=\"boolean\"   readonly=\"true\"   required=\"false\"  desc=\"TradingAccount Can Charge Credit\"  />" +
				"    <attr name=\"NextCreditReviewDate\"                 xs:type=\"date\"  \t  readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Next Credit Review Date\"  />" +
				"    <attr name=\"AdditionalDiscount\"                   xs:type=\"string\"    readonly=\"true\"   required=\"false\"  desc=\"TradingAccount Additional Discount Type\"  />" +
				"    <attr name=\"CreditAppliedDate\"                    xs:type=\"date\"  \t  readonly=\"false\"  required=\"false\"  desc=\"TradingAccount Credit Applied date\"  />" +
				"    " +
				"    <input name=\"Updated\"                             xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"tradingAccounts\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  <rsb:script method=\"POST\">" +
				"    <rsb:set attr=\"Action\"   value=\"Post\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  <rsb:script method=\"MERGE\">" +
				"    <rsb:set attr=\"Action\"   value=\"Put\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  <rsb:script method=\"DELETE\">" +
				"    <rsb:set attr=\"Action\"   value=\"Delete\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under TRADINGACCOUNTS.RSD, the upper-cased title plus .RSD.
			dataSource.L("TRADINGACCOUNTS.RSD", query.ToString());


			// A new builder for TradingActivities.
			query = new StringBuilder();
			// TradingActivities script text. The key TradingActivityUUID reads $uuid, and
			// TradingAccountReference reads accountReference. Every other column uses its own name
			// and has required="false". Dates are typed date and amounts decimal. No column has a
			// nested path, and there is no Include. There is only a GET block.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
				"  <rsb:info title=\"TradingActivities\" description=\"Query TradingActivities within Sage UK 50 Accounts.\">" +
				"    <!-- Column definitions -->" +
				"    <attr name=\"TradingActivityUUID\"          xs:type=\"string\"    readonly=\"true\"   key=\"true\"        desc=\"TradingActivity UUID\"               other:xPath=\"$uuid\"  />" +
				"    <attr name=\"ApplicationID\"                xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingActivity Application ID\"  />" +
				"    <attr name=\"Deleted\"                      xs:type=\"boolean\"   readonly=\"false\"  required=\"false\"  desc=\"TradingActivity Deleted\"  />" +
				"    <attr name=\"Label\"                        xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingActivity Label\"  />" +
				"    <attr name=\"Reference\"                    xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingActivity Reference\"  />" +
				"    <attr name=\"TransactionType\"              xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingActivity TransactionType\"  />" +
				"    <attr name=\"Date\"                         xs:type=\"date\"  \t  readonly=\"false\"  required=\"false\"  desc=\"TradingActivity Date\"  />" +
				"    <attr name=\"Details\"                      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingActivity Details\"  />" +
				"    <attr name=\"AmountNet\"                    xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"TradingActivity NetAmount\"  />" +
				"    <attr name=\"AmountTax\"                    xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"TradingActivity TaxAmount\"  />" +
				"    <attr name=\"AmountGross\"                  xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"TradingActivity GrossAmount\"  />" +
				"    <attr name=\"Currency\"                     xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingActivity Currency\"  />" +
				"    <attr name=\"AmountPaid\"                   xs:type=\"decimal\"   readonly=\"false\"  required=\"false\"  desc=\"TradingActivity PaidAcmount\"  />" +
				"    <attr name=\"TradingAccountReference\"      xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingActivity AccountReference\"   other:xPath=\"accountReference\"  />" +
				"    <attr name=\"DueDate\"                      xs:type=\"date\"  \t  readonly=\"false\"  required=\"false\"  desc=\"TradingActivity Due Date\"  />" +
				"    <attr name=\"HeaderNumber\"                 xs:type=\"string\"    readonly=\"false\"  required=\"false\"  desc=\"TradingActivity Header Number\"  />" +
				"    <input name=\"Updated\"                     xs:type=\"datetime\"                                      desc=\"An input used internally to filter records updated at a specific datetime.\" />" +
				"    " +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"Resource\"       value=\"tradingActivities\"/>" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"Action\"   value=\"Get\" />" +
				"    <rsb:call op=\"galtaloradoGaltaLor\" out=\"toout\" ignoreprefix=\"galtalor\">" +
				"      <rsb:push item=\"toout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"</rsb:script>");
			// Stored under TRADINGACTIVITIES.RSD. The next statement replaces the builder at once,
			// because the following script has a different shape.
			dataSource.L("TRADINGACTIVITIES.RSD", query.ToString());
			// A fresh builder for ComputePrice. Its text differs from the table scripts, so it
			// must not inherit anything from the previous section.
			query = new StringBuilder();
			// ComputePrice script text. It opens with an empty string, which adds nothing. It
			// declares three inputs: tradingAccount, commodity and quantity. The commodity and
			// quantity input descriptions say several values are separated by commas in matching
			// order. It also declares six outputs: NetTotal, ProfitTotal, GrossTotal, Success,
			// TaxTotal and DiscountTotal, each typed double except Success, which is boolean.
			// Instead of method blocks, it holds one call, to galtaloradoExecuteOperation, which
			// pushes toout.
			query.Append("" +
                    "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "  <rsb:info title=\"ComputePrice\" description=\"Computes the Price based on a trading account and a commodity provided.\">" +
                    "    <input name=\"tradingAccount\"           readonly=\"false\"                       xs:type=\"string\"   desc=\"The UUID of the corresponding trading account.\" />" +
                    "    <input name=\"commodity\"                readonly=\"false\"                       xs:type=\"string\"   desc=\"The UUID of the commodity/ies participating in the transaction. In case multiple commodities are to be entered seperate by comma (,).\"  />" +
                    "    <input name=\"quantity\"                 readonly=\"false\"                       xs:type=\"double\"   desc=\"The UUID of the quantity/ies for each commodity in the transaction. In case multiple commodities, their corresponding quantities are to be entered seperate by comma (,).\"/>" +

                    "\t\t<output name=\"NetTotal\"       xs:type=\"double\"     description=\"The net total amount.\" />" +
                    "\t<output name=\"ProfitTotal\"    xs:type=\"double\"     description=\"The profit total amount.\" />" +
                    "\t<output name=\"GrossTotal\"     xs:type=\"double\"     description=\"The gross total amount.\" />" +
                    "\t<output name=\"Success\"        xs:type=\"boolean\"    description=\"If the request is sucessful.\" />" +
                    "\t<output name=\"TaxTotal\"       xs:type=\"double\"     description=\"The tax total amount.\" />" +
                    "\t<output name=\"DiscountTotal\"  xs:type=\"double\"     description=\"The discount total amount.\" />" +

                    "  </rsb:info>" +
                    "  <rsb:set attr=\"operationName\"     value=\"computePrice\" />" +
                    "  <rsb:set attr=\"constraintType\"    value=\"insert\"/>" +
                    "  <rsb:call op=\"galtaloradoExecuteOperation\" out=\"toout\">" +
                    "    <rsb:push item=\"toout\" />" +
                    "  </rsb:call>" +
                    "</rsb:script>");
			// Stored under COMPUTEPRICE.RSB. It sets operationName and constraintType before the
			// call, so those values are in place when galtaloradoExecuteOperation runs.
			dataSource.L("COMPUTEPRICE.RSB", query.ToString());
			
			// A new builder for the first of three hidden system scripts.
			query = new StringBuilder();
			// SYS_ACTIVATELICENSE script text. other:ishidden is true and the description is
			// empty. It declares two inputs, ProductKey and FileLocation, each marked required,
			// and has a single push element with op coreInstallLicense.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">" +
                    "    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>" +
                    "    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>" +
                    "  </rsb:info>" +
                    "  <rsb:push op=\"coreInstallLicense\"/>" +
                    "</rsb:script>");
			// Stored under SYS_ACTIVATELICENSE.RSB. It uses the .RSB extension like ComputePrice,
			// so a lookup must include .RSB rather than .RSD to reach it.
			dataSource.L("SYS_ACTIVATELICENSE.RSB", query.ToString());

			// A fresh builder for the metadata-cache script.
			query = new StringBuilder();
			// SYS_CLEARMETADATACACHE script text. It is hidden and has an empty description. The
			// CacheType input lists its allowed values: All, Tables, Views, TableColumns,
			// Procedures and ProcedureParameters. The Name input is marked as a table or procedure
			// name, and neither input is marked required. A single push element has op
			// coreClearMetadataCache.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">" +
                    "    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />" +
                    "    <input name=\"Name\" desc=\"The table or procedure name.\"/>" +
                    "  </rsb:info>" +
                    "  <rsb:push op=\"coreClearMetadataCache\"/>" +
                    "</rsb:script>");
			// Stored under SYS_CLEARMETADATACACHE.RSB.
			dataSource.L("SYS_CLEARMETADATACACHE.RSB", query.ToString());

			// A new builder for the trial-licence script.
			query = new StringBuilder();
			// SYS_INSTALLTRIALLICENSE script text. It is hidden and uses the same push op,
			// coreInstallLicense, as the activation script. It differs only in its required
			// inputs: Name, Email and FileLocation in place of ProductKey and FileLocation.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">" +
                    "    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>" +
                    "    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>" +
                    "    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>" +
                    "  </rsb:info>" +
                    "  <rsb:push op=\"coreInstallLicense\"/>" +
                    "</rsb:script>");
			// Stored under SYS_INSTALLTRIALLICENSE.RSB, the last of the four .RSB names.
			dataSource.L("SYS_INSTALLTRIALLICENSE.RSB", query.ToString());

			// A fresh builder for the extension-column list.
			query = new StringBuilder();
			// sys_extensionColumns script text. other:isinternal is true. It declares one column,
			// NextPageToken, a string with columnsize 255 and other:extension set to api_call. It
			// has no call, push or method elements, only the info block.
			query.Append("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                    "  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">" +
                    "    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />" +
                    "  </rsb:info>" +
                    "</rsb:script>");
			// Stored under SYS_EXTENSIONCOLUMNS.RSD. This is the thirtieth and last name passed to
			// dataSource.L, and nothing else in the class passes scripts to that map.
			dataSource.L("SYS_EXTENSIONCOLUMNS.RSD", query.ToString());



		}

		/// <summary>
		/// Returns the script text stored under a name in this instance's Queries, or null. The
		/// name is upper-cased with ToUpperInvariant to line up with the upper-case names used when
		/// the set was built, so "Prices.rsd" becomes PRICES.RSD. A null argument, an empty one, or
		/// a name that ContainsKey does not report all return null. Callers must therefore handle
		/// null, and HasScript wraps exactly that test.
		/// </summary>
		public string GetScript( String query ) {
			// Starts as null and changes only inside the successful branch, so every path that
			// skips the lookup returns null.
			string sqlQuery = null;

		    // The IsNullOrEmpty test guards the ToUpperInvariant call, which would throw
		    // NullReferenceException on a null argument. An empty name returns null without
		    // touching Queries at all.
		    if (!string.IsNullOrEmpty(query)){
			    // Invariant upper-casing gives the same result under any current culture, so the
			    // lookup name does not depend on the machine's locale. For example,
			    // "salesOrders.rsd" becomes SALESORDERS.RSD.
			    String temp = query.ToUpperInvariant();
			
			    // ContainsKey is tested before Queries.L is called with the same upper-cased name,
			    // so L is reached only for names the map reports as present.
			    if(Queries.ContainsKey(temp)){
				    // The value from Queries.L is cast to String and becomes the result.
				    sqlQuery = (String) Queries.L(temp);
			    }			
		   }
		   // Returns either the script text or the initial null. The method never throws for a
		   // missing name.
		   return sqlQuery;
      }

    /// <summary>
    /// True exactly when GetScript returns a non-null value, so it shares GetScript's upper-casing
    /// and its null-and-empty rule. HasScript("contacts.rsd") and HasScript("CONTACTS.RSD") agree,
    /// and HasScript(null) is false. Every text the static constructor passes to dataSource.L comes
    /// from StringBuilder.ToString, which does not return null.
    /// </summary>
    public bool HasScript(String query){
	   // Calls GetScript and discards the text, so calling HasScript and then GetScript performs
	   // the upper-casing and the lookup twice.
	   bool containsQuery = GetScript(query) != null;
	   return containsQuery;
    }

	/// <summary>
	/// Builds an array of the names in this instance's Queries. Its length comes from Queries.v().
	/// Slots are filled from index 0 upward with whatever iterator.wj() yields on each pass while
	/// iterator.wV() is true. For an instance made from an unknown product name, the result
	/// reflects the initializer's map rather than the scripts built by the static constructor.
	/// </summary>
	public String[] GetScriptNames(){
		// The object from Queries.k() drives the loop below and is used only inside this method.
		IMetaObject iterator = Queries.k();

        // Sized by Queries.v() before the loop. new String[] starts every element as null, so any
        // slot the loop does not reach stays null in the result.
        String [] queryNames = new String[Queries.v()];

        // Write position. The post-increment stores at i and then moves to the next slot, so the
        // first name lands at index 0 and i ends equal to the number of names written.
        int i = 0;
		// The body runs once for each true result of iterator.wV().
		while (iterator.wV()) {
            // Each value from iterator.wj() is cast to String. The cast throws
            // InvalidCastException if a value is not a string.
            queryNames[i++] = (String) iterator.wj();
		}
        // Returns a new array on each call, so a caller that changes its elements does not alter
        // Queries.
        return queryNames;
    }

	/// <summary>
	/// Same as GetForProduct("GaltaLor"). That name upper-cases to GALTALOR, the only product key
	/// the static constructor registers, so the returned instance reads the full script set built
	/// there. Each call creates a new instance.
	/// </summary>
	public static ScriptRegistry GetDefault() {
        // The literal must keep the same letters as the static constructor's key. Only the case
        // may differ, because both sides are upper-cased before comparison.
        ScriptRegistry data = GetForProduct("GaltaLor");
		return data;
    }

    /// <summary>
    /// Returns a new ScriptRegistry whose Queries is senderData's entry for the upper-cased product
    /// name, when that name is present. For an unknown name, the instance keeps the map made by its
    /// field initializer, and none of the scripts built by the static constructor can be reached
    /// through it. A null argument throws NullReferenceException at ToUpper before any instance is
    /// made.
    /// </summary>
    public static ScriptRegistry GetForProduct(string sourceConfiguration) {
	    ScriptRegistry dataSource;

	    // Upper-cased to match the keys written by the static constructor, so "galtalor" and
	    // "GALTALOR" select the same set.
	    string temp = sourceConfiguration.ToUpper();

	    // The only place in the class that creates instances, since GetDefault also goes through
	    // this method. The field initializer gives the new instance its own empty-start Queries
	    // before the product test below.
	    dataSource = new ScriptRegistry();

	    // ContainsKey is checked first, so senderData.L is called only for a product name the map
	    // reports. GALTALOR is the one such name the static constructor adds.
	    if(senderData.ContainsKey( temp)){
		    // Replaces the instance's initial map with the product's entry. From then on,
		    // GetScript, HasScript and GetScriptNames work against the script set built in the
		    // static constructor.
		    dataSource.Queries = senderData.L( temp);
	    }

	    // The instance is returned whether or not the product was found. Callers can tell the two
	    // cases apart only by GetScript returning null for known names, or by what GetScriptNames
	    // returns.
	    return dataSource;
    }

}
}
