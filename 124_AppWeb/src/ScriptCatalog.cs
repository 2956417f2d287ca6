/*
 * Keeps a fixed, in-memory set of XML script texts, grouped by catalog name and looked up by
 * script file name. The static constructor runs once, before any member of the class is used, and
 * fills the static catalogs store with one catalog under the key "PAYPAL". That catalog maps
 * upper-case file names such as "PAYMENTS.RSD" or "GETOAUTHACCESSTOKEN.RSB" to script text.
 * GetDefault and GetCatalog are the only way to get an instance; each returns a new ScriptCatalog
 * whose scripts field is set from the catalog store. FindScript, HasScript and GetScriptNames then
 * read only that instance field. Names are upper-cased before lookup and stored keys are written
 * in upper case, so callers may pass a name in any letter case.
 */
using System;
using System.Collections.Generic;

namespace App.Web{ 
 /// <summary>
 /// Each instance is a read view over one named group of scripts. Its private constructor means
 /// callers outside the class can only get instances through GetCatalog or GetDefault, so every
 /// instance has been given its scripts field by that path. No member in this class changes the
 /// script text after the static constructor ends. Lookups take script names such as "Invoices.rsd"
 /// in any case.
 /// </summary>
 internal class ScriptCatalog{
 /// <summary>
 /// Static store shared by every instance. The outer key is an upper-cased catalog name and the
 /// value is the store of scripts for that catalog, keyed by upper-case file name. Only the static
 /// constructor writes to it, and only GetCatalog reads it. It is created at the top of the static
 /// constructor, before anything is added to it, so it is never null by the time GetCatalog can
 /// run.
 /// </summary>
 private static KeyedStore<string,KeyedStore<string,string>> catalogs;
 /// <summary>
 /// The scripts this instance answers from. The field initializer gives every new instance its own
 /// freshly built store. GetCatalog replaces it when the requested catalog name exists in catalogs.
 /// When the name does not exist, the instance keeps this initial store. Its lookups then depend
 /// only on what ContainsKey reports for that fresh object.
 /// </summary>
 private KeyedStore<string,string> scripts=new KeyedStore<string,string>();
 /// <summary>
 /// Empty private constructor. It does no work beyond running the field initializer for scripts.
 /// Being private, it blocks construction from other classes, so GetCatalog is the single place
 /// that decides which script store an instance uses.
 /// </summary>
 private ScriptCatalog(){
 }
 /// <summary>
 /// Static constructor. C# runs it exactly once per application domain, before the first static
 /// member access or instance creation, so GetDefault and GetCatalog always see a filled catalogs
 /// store. If anything in it throws, the runtime wraps the error in a TypeInitializationException.
 /// Every later use of the class then fails with that exception rather than returning partial data.
 /// The order below matters: the outer store is created first, then the inner store, then the inner
 /// store is passed in, and then the script entries are passed to it one by one.
 /// </summary>
 static ScriptCatalog(){
  // Must be assigned before the catalogs.m call two lines down. Otherwise that call would run on a
  // null field and the static constructor would fail with a NullReferenceException.
  catalogs=new KeyedStore<string,KeyedStore<string,string>>();
 // Inner store for the single catalog this constructor builds. It is handed to catalogs.m before
 // any script is given to entries.m. For GetCatalog to see the scripts, catalogs has to keep this
 // same object rather than a snapshot taken at that moment. Adding scripts before that call would
 // not depend on this.
 KeyedStore<string,string> entries = new KeyedStore<string,string>();
 // The catalog key is produced with ToUpper, the same culture-sensitive call GetCatalog uses on
 // its argument. Worked example: "PayPal" becomes "PAYPAL" here, and GetCatalog("paypal") or
 // GetCatalog("PayPal") also upper-cases to "PAYPAL", so both calls reach this entry.
 catalogs.m("PayPal".ToUpper(),entries);
 // First table script. The key is written in upper case because FindScript upper-cases the
 // requested name before lookup. The verbatim string doubles each quote, so "" inside it becomes
 // one quote in the stored text. The tabs and newline before the closing quote are also part of
 // the string. The info block lists columns as attr elements with xs:type, readonly, key or
 // required flags. Nested JSON fields are mapped through other:xpath, for example amount/currency,
 // and Links is pulled as a raw list through other:aggregate. elementmap "/json/" with an empty
 // relativexpath sets the row root, and the GET sub-script calls paypaladoSelect and pushes each
 // out item.
 entries.m("AUTHORIZATIONDETAILS.RSD",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
	<rsb:info title=""AuthorizationDetails"" description=""Query details about authorizations."">
			<attr name=""ID""							              xs:type=""string""		readonly=""true""		key=""true""						  normalized=""true""  desc= ""Id of the authorization transaction. Value assigned by PayPal.""/>
		<attr name=""Amount_Currency""						        xs:type=""string""		readonly=""false""	required=""true""				normalized=""true""  desc= ""Amount being authorized. 3-letter currency code. PayPal does not support all currencies.""  other:xpath=""amount/currency""/>
		<attr name=""Amount_Total""								        xs:type=""string""		readonly=""false""	required=""true""				normalized=""true""  desc= ""Total amount charged from the payer to the payee. In case of a refund, this is the refunded amount to the original payer from the payee. 10 characters max with support for 2 decimal places.""   other:xpath=""amount/total""/>
		<attr name=""Amount_Details_Shipping""				    xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""Additional details related to a payment amount.Amount charged for shipping. 10 characters max with support for 2 decimal places.""   other:xpath=""amount/details/shipping""/>
		<attr name=""Amount_Details_Subtotal""				    xs:type=""string""		readonly=""false""	required=""true""				normalized=""true""  desc= ""Amount of the subtotal of the items.""   other:xpath=""amount/details/subtotal""/>
		<attr name=""Amount_Details_Tax""							    xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""Amount charged for tax. 10 characters max with support for 2 decimal places.""   other:xpath=""amount/details/tax""/>
		<attr name=""Amount_Details_Handling_Fee""			  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""Amount being charged for the handling fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/handling_fee""/>
		<attr name=""Amount_Details_Insurance""					  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""Amount being charged for the insurance fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/insurance""/>
		<attr name=""Amount_Details_Shipping_Discount""		xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""Amount being discounted for the shipping fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/shipping_discount""/>
		<attr name=""Payment_Mode""								          xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""Specifies the payment mode of the transaction. Possible values: INSTANT_TRANSFER, MANUAL_BANK_TRANSFER, DELAYED_TRANSFER, and ECHECK. Value assigned by PayPal.""   />
		<attr name=""Create_Time""								          xs:type=""datetime""	readonly=""true""		required=""false""				normalized=""true""  desc= ""Time of authorization as defined in RFC 3339 Section 5.6.  Value assigned by PayPal.""   />
		<attr name=""Update_Time""								          xs:type=""datetime""	readonly=""true""		required=""false""				normalized=""true""  desc= ""Time that the resource was last updated. Value assigned by PayPal.""   />
		<attr name=""State""									              xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""State of the authorization. Either pending, authorized, captured, partially_captured, expired, or voided. Value assigned by PayPal.""   />
		<attr name=""Reason_Code""									        xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""Reason code, AUTHORIZATION, for a transaction state of pending. Value assigned by PayPal.""   />
		<attr name=""Parent_Payment""								        xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""Id of the payment resource on which this transaction is based. Value assigned by PayPal.""   />
		<attr name=""Valid_Until""								          xs:type=""datetime""	readonly=""true""		required=""false""				normalized=""true""  desc= ""Authorization expiration time and date as defined in RFC 3339 Section 5.6. Value assigned by PayPal.""   />
		<attr name=""Clearing_Time""								        xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""Expected clearing time for e-check transactions. Only supported when the payment_method is set to paypal. Assigned by PayPal.""   />
		<attr name=""Protection_Eligibility""					  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""Protection eligibility of the payer. Only supported when the payment_method is set to paypal. Allowed values: ELIGIBLE, PARTIALLY_ELIGIBLE, or INELIGIBLE.""  />
		<attr name=""Protection_Eligibility_Type""			  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""Protection eligibility type of the payer. Only supported when the payment_method is set to paypal. Allowed values: ELIGIBLE, ITEM_NOT_RECEIVED_ELIGIBLE, INELIGIBLE, or UNAUTHORIZED_PAYMENT_ELIGIBLE.""  />
		<attr name=""Fmf_Details_Filter_Type""					  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""The type of the fraud management filter. Allowed values: ACCEPT: An ACCEPT filter is triggered only for the TOTAL_PURCHASE_PRICE_MINIMUM filter setting and is returned only in direct credit card payments where payment is accepted. PENDING: Triggers a PENDING filter action where you need to explicitly accept or deny the transaction.  DENY: Triggers a DENY action where payment is denied automatically.  REPORT: Triggers the Flag testing mode where payment is accepted.""  other:xpath=""fmf_details/filter_type"" />
		<attr name=""Fmf_Details_Filter_id""						  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""Name of the fraud management filter. Allowed values: MAXIMUM_TRANSACTION_AMOUNT: basic filter, UNCONFIRMED_ADDRESS: basic filter, COUNTRY_MONITOR: basic filter, AVS_NO_MATCH: Address Verification Service No Match (advanced filter), AVS_PARTIAL_MATCH: Address Verification Service Partial Match (advanced filter), AVS_UNAVAILABLE_OR_UNSUPPORTED: Address Verification Service Unavailable or Not Supported (advanced filter), CARD_SECURITY_CODE_MISMATCH: advanced filter, BILLING_OR_SHIPPING_ADDRESS_MISMATCH: advanced filter, RISKY_ZIP_CODE: high risk lists filter, SUSPECTED_FREIGHT_FORWARDER_CHECK: high risk lists filter, RISKY_EMAIL_ADDRESS_DOMAIN_CHECK: high risk lists filter, RISKY_BANK_IDENTIFICATION_NUMBER_CHECK: high risk lists filter, RISKY_IP_ADDRESS_RANGE: high risk lists filter, LARGE_ORDER_NUMBER: transaction data filter, TOTAL_PURCHASE_PRICE_MINIMUM: transaction data filter, IP_ADDRESS_VELOCITY: transaction data filter, PAYPAL_FRAUD_MODEL: transaction data filter""  other:xpath=""fmf_details/filter_id"" />
		<attr name=""Fmf_Details_Name""								      xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""Name of the filter. This property is reserved for future use.""  other:xpath=""fmf_details/name"" />
		<attr name=""Fmf_Details_Description""					  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""  desc= ""Description of the filter. This property is reserved for future use.""  other:xpath=""fmf_details/description"" />
		<attr name=""Links""														  xs:type=""string""		readonly=""true""		required=""false""				normalized=""false"" desc= ""HATEOAS links related to this call. Value generated by PayPal.""   other:aggregate=""/json/links"" />
						<input name=""Rows@Next"" description=""This is used to page through multiple pages of results and should not be set manually.""/>
			</rsb:info>
		<rsb:set attr=""elementmap""           	value=""/json/"" />
	<rsb:set attr=""relativexpath""           value="""" />
		<rsb:script method=""GET"">
		<rsb:call op=""paypaladoSelect"" output=""out"">
			<rsb:push item=""out""/>
		</rsb:call>
	</rsb:script>
		</rsb:script>
	");
		
 // Same layout as AuthorizationDetails: rows are read from /json/ with an empty relative path
 // through paypaladoSelect. The Transaction_Fee xpaths start with "transaction_fee", like the
 // lower-case paths used elsewhere.
 entries.m("CAPTUREDETAILS.RSD",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
	<rsb:info title=""CaptureDetails"" 	description=""Query details about a captured payment."">
			<attr name=""ID""							              xs:type=""string""		readonly=""true""		key=""true""       normalized=""true""	  desc=""Id of the capture transaction. Value assigned by PayPal.""/>
		<attr name=""Amount_Currency""						        xs:type=""string""		readonly=""false""	required=""true""  normalized=""true""	  desc=""Amount being captured. If the amount matches the orginally authorized amount, the state of the authorization changes to captured. If not, the state of the authorization changes to partially_captured. 3-letter currency code. PayPal does not support all currencies.""  other:xpath=""amount/currency""/>
		<attr name=""Amount_Total""								        xs:type=""string""		readonly=""false""	required=""true""  normalized=""true""	  desc=""Total amount charged from the payer to the payee. In case of a refund, this is the refunded amount to the original payer from the payee. 10 characters max with support for 2 decimal places.""   other:xpath=""amount/total""/>
		<attr name=""Amount_Details_Shipping""				    xs:type=""string""		readonly=""true""		required=""false"" normalized=""true""	  desc=""Additional details related to a payment amount. Amount charged for shipping. 10 characters max with support for 2 decimal places.""   other:xpath=""amount/details/shipping""/>
		<attr name=""Amount_Details_Subtotal""				    xs:type=""string""		readonly=""false""	required=""true""  normalized=""true""	  desc=""Amount of the subtotal of the items.""   other:xpath=""amount/details/subtotal""/>
	  <attr name=""Amount_Details_Tax""							    xs:type=""string""		readonly=""true""		required=""false"" normalized=""true""	  desc=""Amount charged for tax. 10 characters max with support for 2 decimal places.""   other:xpath=""amount/details/tax""/>
	  <attr name=""Amount_Details_Handling_Fee""			  xs:type=""string""		readonly=""true""		required=""false"" normalized=""true""	  desc=""Amount being charged for the handling fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/handling_fee""/>
	  <attr name=""Amount_Details_Insurance""					  xs:type=""string""		readonly=""true""		required=""false"" normalized=""true""	  desc=""Amount being charged for the insurance fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/insurance""/>
	  <attr name=""Amount_Details_Shipping_Discount""		xs:type=""string""		readonly=""true""		required=""false"" normalized=""true""	  desc=""Amount being discounted for the shipping fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/shipping_discount""/>
	  <attr name=""Is_Final_Capture""								      xs:type=""boolean""		readonly=""true""		required=""false"" normalized=""true""	  desc=""If set to true, all remaining funds held by the authorization will be released in the funding instrument. Default is false.""   />
	  <attr name=""Create_Time""								          xs:type=""datetime""	readonly=""true""		required=""false"" normalized=""true""	  desc=""Time of capture as defined in RFC 3339 Section 5.6. Value assigned by PayPal.""   />
	  <attr name=""Update_Time""								          xs:type=""datetime""	readonly=""true""		required=""false"" normalized=""true""	  desc=""Time that the resource was last updated. Value assigned by PayPal.""   />
	  <attr name=""State""									              xs:type=""string""		readonly=""true""		required=""false"" normalized=""true""	  desc=""State of the capture. Either pending, completed, refunded, or partially_refunded. Value assigned by PayPal."" />
	  <attr name=""Parent_Payment""								        xs:type=""string""		readonly=""true""		required=""false"" normalized=""true""	  desc=""Id of the payment resource on which this transaction is based. Value assigned by PayPal.""   />
	  <attr name=""Transaction_Fee_Currency""					  xs:type=""string""		readonly=""false""	required=""true""  normalized=""true""	  desc=""Transaction fee applicable for this payment. 3-letter currency code as defined by ISO 4217.""   other:xpath=""transaction_fee/currency""  />
	  <attr name=""Transaction_Fee_Value""						    xs:type=""string""		readonly=""false""	required=""true""  normalized=""true""	  desc=""Transaction fee applicable for this payment. Amount up to N digits after the decimals separator as defined in ISO 4217 for the appropriate currency code.""   other:xpath=""transaction_fee/value""  />
	  <attr name=""Links""													  xs:type=""string""		readonly=""true""		required=""false"" normalized=""false""	desc=""HATEOAS links related to this call. Value generated by PayPal.""   other:aggregate=""/json/links"" />
				<input name=""Rows@Next"" description=""This is used to page through multiple pages of results and should not be set manually.""/>
			</rsb:info>
		<rsb:set attr=""elementmap""           	value=""/json/"" />
	<rsb:set attr=""relativexpath""           value="""" />
		<rsb:script method=""GET"">
		<rsb:call op=""paypaladoSelect"" output=""out"">
			<rsb:push item=""out""/>
		</rsb:call>
	</rsb:script>
		</rsb:script>
	");
		
 // Credit-card table script. It uses the same select pattern and the same elementmap and empty
 // relativexpath as the scripts around it. Unlike most of the other table scripts, its info block
 // declares no Rows@Next input. Billing columns read nested fields through other:xpath under
 // billing_address, for example billing_address/city. ID is the only column marked key="true".
 entries.m("CREDITCARDDETAILS.RSD",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
	<rsb:info title=""CreditCardDetails"" 
		description=""Query details about the funding instrument of the payer, such as a credit card or token that represents a credit card."">
			<attr name=""ID""															  xs:type=""string""		readonly=""true""		key=""true""						  normalized=""true""	desc=""Id of the credit card. This Id is provided in the response when storing credit cards. Required if using a stored credit card.""/>
		<attr name=""Number""													  xs:type=""string""		readonly=""false""	required=""true""				normalized=""true""	desc=""Credit card number. Numeric characters only with no spaces or punctuation. The string must conform with modulo and length required by each credit card type. Redacted in responses. Required.""/>
		<attr name=""Type""														  xs:type=""string""		readonly=""false""	required=""true""				normalized=""true""	desc=""Credit card type. Valid types are: visa, mastercard, discover, amex.""/>
		<attr name=""Expire_Month""										  xs:type=""integer""		readonly=""false""	required=""true""				normalized=""true""	desc=""Expiration month with no leading zero. Acceptable values are 1 through 12.""/>
		<attr name=""Expire_Year""										  xs:type=""integer""		readonly=""false""	required=""true""				normalized=""true""	desc=""4-digit expiration year.""/>
		<attr name=""Cvv2""														  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""	desc=""3-4 digit card validation code.""/>
		<attr name=""First_Name""											  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""	desc=""First name of the cardholder.""/>
		<attr name=""Last_Name""											  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""	desc=""Last name of the cardholder.""/>
		<attr name=""Billing_Address_Line1""					  xs:type=""string""		readonly=""false""	required=""true""				normalized=""true""	desc=""Billing address associated with card. Line 1 of the address (e.g., number, street, etc.).""   other:xpath=""billing_address/line1""/>
		<attr name=""Billing_Address_Line2""					  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""	desc=""Optional line 2 of the Address (e.g., suite, apt number, etc.).""   other:xpath=""billing_address/line2""/>
		<attr name=""Billing_Address_City""							xs:type=""string""		readonly=""false""	required=""true""				normalized=""true""	desc=""City name.""   other:xpath=""billing_address/city""/>
		<attr name=""Billing_Address_Country_code""			xs:type=""string""		readonly=""false""	required=""true""				normalized=""true""	desc=""2-letter country code.""   other:xpath=""billing_address/country_code""/>
		<attr name=""Billing_Address_Postal_code""			xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""	desc=""Zip code or equivalent is usually required for countries that have them. ""   other:xpath=""billing_address/postal_code""/>
		<attr name=""Billing_Address_State""					  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""	desc=""2-letter code for U.S. states, and the equivalent for other countries.""   other:xpath=""billing_address/state""/>
		<attr name=""Billing_Address_Phone""					  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""	desc=""Phone number in E.123 format.""   other:xpath=""billing_address/phone""/>
		<attr name=""External_Customer_Id""						  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""	desc=""A unique identifier of the customer to whom this bank account belongs. Generated and provided by the facilitator."" />
		<attr name=""Merchant_Id""										  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""	desc=""A user-provided, optional field that functions as a unique identifier for the merchant holding the card. Note that this has no relation to PayPal merchant Id."" />
		<attr name=""External_Card_Id""								  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""	desc=""A unique identifier of the bank account resource. Generated and provided by the facilitator so it can be used to restrict the usage of the bank account to the specific merchant."" />
		<attr name=""Create_Time""										  xs:type=""datetime""	readonly=""true""		required=""false""				normalized=""true""	desc=""Resource creation time in ISO8601 date-time format (e.g., 1994-11-05T13:15:30Z)."" />
		<attr name=""Update_Time""										  xs:type=""datetime""	readonly=""true""		required=""false""				normalized=""true""	desc=""Resource update time in ISO8601 date-time format (e.g., 1994-11-05T13:15:30Z).""  />
		<attr name=""State""													    xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""	desc=""State of the credit card funding instrument: expired or ok. Value assigned by PayPal.""   />
		<attr name=""Valid_Until""										  xs:type=""string""		readonly=""true""		required=""false""				normalized=""true""	desc=""Funding instrument expiration date. Value assigned by PayPal.""   />
				</rsb:info>
		<rsb:set attr=""elementmap""           	value=""/json/"" />
	<rsb:set attr=""relativexpath""           value="""" />
		<rsb:script method=""GET"">
		<rsb:call op=""paypaladoSelect"" output=""out"">
			<rsb:push item=""out""/>
		</rsb:call>
	</rsb:script>
		</rsb:script>
	");
		
 // Invoice table script, the widest column set in the catalog. Merchant, billing and shipping
 // columns map to nested paths under merchant_info, billing_info and shipping_info. Items,
 // Payments and Refunds are pulled as raw lists through other:aggregate with normalized="false".
 // Search-style columns such as Start_Invoice_Date, End_Due_Date, Page, Page_Size and
 // Total_Count_Required carry no xpath. Those values therefore come from fields of the same name
 // at the row root, if they come from the response at all. ID is the key column, and paging uses
 // the Rows@Next input.
 entries.m("INVOICES.RSD",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
	<rsb:info title=""Invoices"" description=""Query Invoices in PayPal."">
			<attr name=""ID""                                 xs:type=""string""   readonly=""true""		key=""true""					  normalized=""true""  desc=""Unique invoice resource identifier.""/>
		<attr name=""Number""                             xs:type=""string""   readonly=""true""		required=""false""			normalized=""true""  desc=""Unique number that appears on the invoice. If left blank, the number is autoincremented from the last number. 25 characters max."" />
		<attr name=""Uri""                                xs:type=""string""   readonly=""true""		required=""false""			normalized=""true""  desc=""URI of the invoice resource."" />
		<attr name=""Status""                             xs:type=""string""   readonly=""true""		required=""false""			normalized=""true""  desc=""Status of the invoice. Allowed values: DRAFT, SENT, PAID, MARKED_AS_PAID, CANCELLED, REFUNDED, PARTIALLY_REFUNDED, MARKED_AS_REFUNDED. You can specify multiple status values to search for invoices based on what types of invoices are required to be returned. Separate values with a comma.  "" />
		<attr name=""Merchant_Info_Email""                xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Information about the merchant who is sending the invoice.""	other:xpath=""merchant_info/email"" />
		<attr name=""Merchant_Info_First_Name""           xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""First name of the merchant. 30 characters max.""	other:xpath=""merchant_info/first_name"" />
		<attr name=""Merchant_Info_Last_Name""            xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""First name of the merchant. 30 characters max.""	other:xpath=""merchant_info/last_name"" />
		<attr name=""Merchant_Info_Address_Line1""        xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Address of the merchant. Line 1 of the address (e.g., number, street, etc.).""	other:xpath=""merchant_info/address/line1"" />
		<attr name=""Merchant_Info_Address_Line2""        xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Optional line 2 of the address (e.g., suite, apt #, etc.).""	other:xpath=""merchant_info/address/line2"" />
		<attr name=""Merchant_Info_Address_City""         xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""City name.""	other:xpath=""merchant_info/address/city"" />
		<attr name=""Merchant_Info_Address_Country_code"" xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""2-letter country code. ""	other:xpath=""merchant_info/address/country_code"" />
		<attr name=""Merchant_Info_Address_Postal_code""  xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""ZIP code or equivalent. Usually required for countries that have them.""		other:xpath=""merchant_info/address/postal_code"" />
		<attr name=""Merchant_Info_Address_State""        xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""2-letter code for US states or the equivalent for other countries.""		other:xpath=""merchant_info/address/state"" />
		<attr name=""Merchant_Info_Address_Phone""        xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Phone number in E.123 format.""		other:xpath=""merchant_info/address/phone"" />
		<attr name=""Merchant_Info_Business_Name""        xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Company business name of the merchant. 100 characters max.""  other:xpath=""merchant_info/business_name"" />
		<attr name=""Merchant_Info_Phone_Country_Code""   xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Phone number of the merchant. Country code (in E.164 format). Assume length is n.""  other:xpath=""merchant_info/phone/country_code"" />
		<attr name=""Merchant_Info_Phone_National_Number"" xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""In-country phone number (in E.164 format). Maximum (15 - n) digits.""  other:xpath=""merchant_info/phone/national_number"" />
		<attr name=""Merchant_Info_Fax_Country_Code""     xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Fax number of the merchant. Country code (in E.164 format). Assume length is n.""  other:xpath=""merchant_info/fax/country_code"" />
		<attr name=""Merchant_Info_Fax_National_Number""  xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Fax number of the merchant. In-country phone number (in E.164 format). Maximum (15 - n) digits.""  other:xpath=""merchant_info/fax/national_number"" />
		<attr name=""Merchant_Info_Website""              xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Website of the merchant. 2048 characters max.""  other:xpath=""merchant_info/website"" />
		<attr name=""Merchant_Info_Tax_Id""               xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Tax Id of the merchant. 100 characters max.""  other:xpath=""merchant_info/tax_id"" />
		<attr name=""Merchant_Info_Additional_Info""      xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Option to display additional information such as business hours. 40 characters max.""  other:xpath=""merchant_info/additional_info"" />
		<attr name=""Billing_Info_Email""                 xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Email address of the invoice recipient. 260 characters max.""  other:xpath=""billing_info/email"" />
		<attr name=""Billing_Info_First_Name""            xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""First name of the invoice recipient. 30 characters max.""  other:xpath=""billing_info/first_Name"" />
		<attr name=""Billing_Info_Last_Name""             xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Last name of the invoice recipient. 30 characters max.""  other:xpath=""billing_info/last_Name"" />
		<attr name=""Billing_Info_Business_Name""         xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Company business name of the invoice recipient. 100 characters max.""  other:xpath=""billing_info/business_name"" />
		<attr name=""Billing_Info_Address_Line1""         xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Address of the invoice recipient. Line 1 of the address (e.g., number, street, etc.).""	other:xpath=""billing_info/address/line1"" />
		<attr name=""Billing_Info_Address_Line2""         xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Optional line 2 of the address (e.g., suite, apt #, etc.).""	other:xpath=""billing_info/address/line2"" />
		<attr name=""Billing_Info_Address_City""          xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""City name.""	other:xpath=""billing_info/address/city"" />
		<attr name=""Billing_Info_Address_Country_Code""  xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""2-letter country code. ""	other:xpath=""billing_info/address/country_code"" />
		<attr name=""Billing_Info_Address_Postal_Code""   xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""ZIP code or equivalent. Usually required for countries that have them.""		other:xpath=""billing_info/address/postal_code"" />
		<attr name=""Billing_Info_Address_State""         xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""2-letter code for US states and the equivalent for other countries.""		other:xpath=""billing_info/address/state"" />
		<attr name=""Billing_Info_Address_Phone""         xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Phone number in E.123 format.""		other:xpath=""billing_info/address/phone"" />
		<attr name=""Billing_Info_Language""              xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Language of the email sent to the payer. Will only be used if payer does not have a PayPal account.""		other:xpath=""billing_info/language"" />
		<attr name=""Billing_Info_Additional_Info""       xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Option to display additional information such as business hours. 40 characters max.""		other:xpath=""billing_info/additional_info"" />
		<attr name=""Shipping_Info_First_Name""           xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Shipping information for entities to whom items are being shipped. First name of the invoice recipient. 30 characters max.""		other:xpath=""shipping_info/first_name"" />
		<attr name=""Shipping_Info_Last_Name""            xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Shipping information for entities to whom items are being shipped. Last name of the invoice recipient. 30 characters max.""		other:xpath=""shipping_info/last_name"" />
		<attr name=""Shipping_Info_Business_Name""        xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Company business name of the invoice recipient. 100 characters max.""		other:xpath=""shipping_info/business_name"" />
		<attr name=""Shipping_Info_Address_Line1""        xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Address of the invoice recipient. Line 1 of the address (e.g., number, street, etc.).""	other:xpath=""shipping_info/address/line1"" />
		<attr name=""Shipping_Info_Address_Line2""        xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Optional line 2 of the address (e.g., suite, apt #, etc.).""		other:xpath=""shipping_info/address/line2"" />
		<attr name=""Shipping_Info_Address_City""         xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""City name.""	other:xpath=""shipping_info/address/city"" />
		<attr name=""Shipping_Info_Address_Country_Code"" xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""2-letter country code. ""	other:xpath=""shipping_info/address/country_code"" />
		<attr name=""Shipping_Info_Address_Postal_Code""  xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""ZIP code or equivalent. Usually required for countries that have them.""		other:xpath=""shipping_info/address/postal_code"" />
		<attr name=""Shipping_Info_Address_State""        xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""2-letter code for US states and the equivalent for other countries.""		other:xpath=""shipping_info/address/state"" />
		<attr name=""Shipping_Info_Address_Phone""        xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Phone number in E.123 format.""		other:xpath=""shipping_info/address/phone"" />
		<attr name=""Items""                              xs:type=""string""   readonly=""true""		required=""false""				normalized=""false"" desc=""List of items included in the invoice. 100 items max per invoice.""		other:aggregate=""/json/items"" />
		<attr name=""Invoice_Date""                       xs:type=""datetime"" readonly=""true""		required=""false""				normalized=""true""  desc=""Date on which the invoice was enabled. Date format yyyy-MM-dd z, as defined in ISO8601.""		 />
		<attr name=""Payment_Term_Term_Type""             xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Optional field to pass payment deadline for the invoice. Either term_type or due_date can be passed, but not both. Terms by which the invoice payment is due. Allowed values: DUE_ON_RECEIPT, NET_10, NET_15, NET_30, NET_45""	other:xpath=""payment_term/term_type""	 />
		<attr name=""Payment_Term_Due_Date""              xs:type=""datetime"" readonly=""true""		required=""false""				normalized=""true""  desc=""Date on which invoice payment is due. It must be always a future date. Date format yyyy-MM-dd z, as defined in ISO8601.""	other:xpath=""payment_term/due_date""	 />
		<attr name=""Discount_Percent""                   xs:type=""integer""  readonly=""true""		required=""false""				normalized=""true""  desc=""Invoice level discount in percent or amount. Cost in percent. Range of 0 to 100.""	other:xpath=""discount/percent""	 />
		<attr name=""Discount_Amount_Currency""           xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Cost in amount. Range of 0 to 999999.99. 3-letter currency code as defined by ISO 4217.""	other:xpath=""discount/amount/currency""	 />
		<attr name=""Discount_Amount_Value""              xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Cost in amount. Range of 0 to 999999.99. Amount up to n digits after the decimals separator as defined in ISO 4217 for the appropriate currency code..""	other:xpath=""discount/amount/value""	 />
		<attr name=""Shipping_Cost_Amount_Currency""      xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Shipping cost in amount. Range of 0 to 999999.99. 3-letter currency code as defined by ISO 4217.""	other:xpath=""shipping_cost/amount/currency""	 />
		<attr name=""Shipping_Cost_Amount_Value""         xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Shipping cost in amount. Range of 0 to 999999.99.amount up to N digit after the decimals separator as defined in ISO 4217 for the appropriate currency code.""	  other:xpath=""shipping_cost/amount/value""	 />
		<attr name=""Shipping_Cost_Tax_ID""                xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Identifier of the resource. Assigned in response.""	  other:xpath=""shipping_cost/tax/id""	 />
		<attr name=""Shipping_Cost_Tax_Name""              xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Name of the tax. 10 characters max. ""	  other:xpath=""shipping_cost/tax/name""	 />
		<attr name=""Shipping_Cost_Tax_Percent""           xs:type=""double""   readonly=""false""	required=""true""				normalized=""true""  desc=""Rate of the specified tax. Range of 0.001 to 99.999. ""	  other:xpath=""shipping_cost/tax/percent""	 />
		<attr name=""Shipping_Cost_Tax_Amount_Currency""   xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Tax in the form of money. Cannot be specified in a request. Assigned in response. 3-letter currency code as defined by ISO 4217. ""	  other:xpath=""shipping_cost/tax/amount/currency""	 />
		<attr name=""Shipping_Cost_Tax_Amount_Value""      xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Tax in the form of money. Cannot be specified in a request. Assigned in response. Amount up to N digit after the decimals separator as defined in ISO 4217 for the appropriate currency code. ""	other:xpath=""shipping_cost/tax/amount/value""/>
		<attr name=""Custom_Label""                        xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Custom amount applied on an invoice. If a label is included then the amount cannot be empty. Custom amount label. 25 characters max.""	    other:xpath=""custom/label""/>
		<attr name=""Custom_Amount_Currency""              xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Custom amount applied on an invoice. 3-letter currency code as defined by ISO 4217.""	   other:xpath=""custom/amount/currency""/>
		<attr name=""Custom_Amount_Value""                 xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Custom amount applied on an invoice. Amount up to n digits after the decimals separator as defined in ISO 4217 for the appropriate currency code.""	   other:xpath=""custom/amount/value""/>
		<attr name=""Tax_Calculated_After_Discount""       xs:type=""boolean""  readonly=""true""		required=""false""				normalized=""true""  desc=""Indicates whether tax is calculated before or after a discount. If false (the default), the tax is calculated before a discount. If true, the tax is calculated after a discount.""	/>
		<attr name=""Tax_Inclusive""                       xs:type=""boolean""  readonly=""true""		required=""false""				normalized=""true""  desc=""A flag indicating whether the unit price includes tax. Default is false.""	/>
		<attr name=""Terms""                               xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""General terms of the invoice. 4000 characters max.""	/>
		<attr name=""Note""                                xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Note to the payer. 4000 characters max.""	/>
		<attr name=""Merchant_Memo""                       xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Bookkeeping memo that is private to the merchant. 150 characters max.""	/>
		<attr name=""Logo_Url""                            xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Full URL of an external image to use as the logo. 4000 characters max.""	/>
		<attr name=""Total_Amount_Currency""               xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""The total amount of the invoice. 3-letter currency code as defined by ISO 4217.""   other:xpath=""total_amount/currency""	/>
		<attr name=""Total_Amount_Value""                  xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""The total amount of the invoice. Amount up to n digits after the decimals separator as defined in ISO 4217 for the appropriate currency code.""   other:xpath=""total_amount/value""	/>
		<attr name=""Payments""                            xs:type=""string""   readonly=""true""		required=""false""				normalized=""false"" desc=""List of payment details for the invoice.""   other:aggregate=""/json/payments""	/>
		<attr name=""Refunds""                             xs:type=""string""   readonly=""true""		required=""false""				normalized=""false"" desc=""List of refund details for the invoice.""   other:aggregate=""/json/refunds""	/>
		<attr name=""Metadata_Created_Date""               xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Audit information for the invoice. Date when the resource was created. Assigned in response.""   other:xpath=""metadata/created_date""	/>
		<attr name=""Metadata_Created_By""                 xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Email address of the account that created the resource. Assigned in response.""   other:xpath=""metadata/created_by""	/>
		<attr name=""Metadata_Cancelled_Date""             xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Date when the resource was cancelled. Assigned in response.""   other:xpath=""metadata/cancelled_date""	/>
		<attr name=""Metadata_Cancelled_By""               xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Actor who cancelled the resource. Assigned in response.""   other:xpath=""metadata/cancelled_by""	/>
		<attr name=""Metadata_Last_Updated_Date""          xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Date when the resource was last edited. Assigned in response.""   other:xpath=""metadata/Last_updated_date""	/>
		<attr name=""Metadata_Last_Updated_By""            xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Email address of the account that last edited the resource. Assigned in response.""   other:xpath=""metadata/last_updated_by""	/>
		<attr name=""Metadata_First_Sent_Date""            xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Date when the resource was first sent. Assigned in response.""   other:xpath=""metadata/first_sent_date""	/>
		<attr name=""Metadata_Last_Sent_Date""             xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Date when the resource was last sent. Assigned in response.""   other:xpath=""metadata/last_sent_date""	/>
		<attr name=""Metadata_Last_Sent_By""               xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Email address of the account that last sent the resource. Assigned in response.""   other:xpath=""metadata/last_sent_by""	/>
		<attr name=""Email""                               xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Initial letters of the email address."" />
		<attr name=""Recipient_First_Name""                xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Initial letters of the first name of the recipient."" />
		<attr name=""Recipient_Last_Name""                 xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Initial letters of the last name of the recipient."" />
		<attr name=""Recipient_Business_Name""             xs:type=""string""   readonly=""true""		required=""false""				normalized=""true""  desc=""Initial letters of the business name of the recipient."" />
		<attr name=""Lower_Total_Amount""                  xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Lower limit of total amount. 3-letter currency code as defined by ISO 4217."" />
		<attr name=""Upper_Total_Amount""                  xs:type=""string""   readonly=""false""	required=""true""				normalized=""true""  desc=""Upper limit of total amount. 3-letter currency code as defined by ISO 4217."" />
		<attr name=""Start_Invoice_Date""                  xs:type=""date""     readonly=""true""		required=""false""				normalized=""true""  desc=""Start invoice date. Date format yyyy-MM-dd z, as defined in ISO8601.""  />
		<attr name=""End_Invoice_Date""                    xs:type=""date""     readonly=""true""		required=""false""				normalized=""true""  desc=""End invoice date. Date format yyyy-MM-dd z, as defined in ISO8601.""  />
		<attr name=""Start_Due_Date""                      xs:type=""date""     readonly=""true""		required=""false""				normalized=""true""  desc=""Start invoice due date. Date format yyyy-MM-dd z, as defined in ISO8601.""  />
		<attr name=""End_Due_Date""                        xs:type=""date""     readonly=""true""		required=""false""				normalized=""true""  desc=""End invoice due date. Date format yyyy-MM-dd z, as defined in ISO8601.""  />
		<attr name=""Start_Payment_Date""                  xs:type=""date""     readonly=""true""		required=""false""				normalized=""true""  desc=""Start invoice payment date. Date format yyyy-MM-dd z, as defined in ISO8601.""  />
		<attr name=""End_Payment_Date""                    xs:type=""date""     readonly=""true""		required=""false""				normalized=""true""  desc=""End invoice payment date. Date format yyyy-MM-dd z, as defined in ISO8601.""  />
		<attr name=""Start_Creation_Date""                 xs:type=""date""     readonly=""true""		required=""false""				normalized=""true""  desc=""Start invoice creation date. Date format yyyy-MM-dd z, as defined in ISO8601.""  />
		<attr name=""End_Creation_Date""                   xs:type=""date""     readonly=""true""		required=""false""				normalized=""true""  desc=""End invoice creation date. Date format yyyy-MM-dd z, as defined in ISO8601."" />
		<attr name=""Page""                                xs:type=""integer""  readonly=""true""		required=""false""				normalized=""true""  desc=""Offset of the search results.""  />
		<attr name=""Page_Size""                           xs:type=""integer""  readonly=""true""		required=""false""				normalized=""true""  desc=""Page size of the search results.""  />
		<attr name=""Total_Count_Required""                xs:type=""boolean""  readonly=""true""		required=""false""				normalized=""true""  desc=""A flag indicating whether total count is required in the response.""  />
						<input name=""Rows@Next"" description=""This is used to page through multiple pages of results and should not be set manually.""/>
			</rsb:info>
		<rsb:set attr=""elementmap""           	value=""/json/"" />
	<rsb:set attr=""relativexpath""           value="""" />
		<rsb:script method=""GET"">
		<rsb:call op=""paypaladoSelect"" output=""out"">
			<rsb:push item=""out""/>
		</rsb:call>
	</rsb:script>
		</rsb:script>
	");
		
 // Notification table script with three columns: Name, Description and WebhookID. None of them is
 // marked as a key. It is one of two scripts whose relativexpath is not empty. Here it is
 // "event_types", so rows are taken from that path under the "/json/" element map instead of the
 // map root. Its info block declares no Rows@Next input.
 entries.m("NOTIFICATIONS.RSD",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
	<rsb:info title=""Notifications"" 	description=""Query the list of event types that are subscribed to a Webhook."">
						<attr name=""Name""				  xs:type=""string""		readonly=""false""		required=""true""				normalized=""true""	desc=""Unique event type name.""  />
		<attr name=""Description""		  xs:type=""string""		readonly=""false""		required=""true""				normalized=""true""	desc=""Human-readable description of the event type assigned in response.""  />
		<attr name=""WebhookID""		    xs:type=""string""		readonly=""false""		required=""true""				normalized=""true""	desc=""Webhook Id.""  />
	</rsb:info>
		<rsb:set attr=""elementmap""           	value=""/json/"" />
	<rsb:set attr=""relativexpath""           value=""event_types"" />
				<rsb:script method=""GET"">
		<rsb:call op=""paypaladoSelect"" output=""out"">
			<rsb:push item=""out""/>
		</rsb:call>
	</rsb:script>
			</rsb:script>

	");
		
 // Order table script. Both ID and Purchase_Unit_Reference_Id carry key="true", so a row is
 // identified by the pair rather than by ID alone. The amount columns follow the same amount/...
 // and amount/details/... xpath layout as the authorization, capture, refund and sale scripts.
 // Links is read as a raw aggregate from /json/links.
 entries.m("ORDERDETAILS.RSD",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
	<rsb:info title=""OrderDetails"" description=""Query details about an Order in PayPal."">
			<attr name=""ID""                               xs:type=""string""   readonly=""true""		key=""true""       normalized=""true""	desc=""Identifier of the order transaction.""/>
		<attr name=""Purchase_Unit_Reference_Id""       xs:type=""string""   readonly=""true""		key=""true""       normalized=""true""	desc=""Identifier of the purchased unit associated with this object.""/>
		<attr name=""Create_Time""                      xs:type=""datetime"" readonly=""true""		required=""false"" normalized=""true""	desc=""Time the resource was created.""   />
		<attr name=""Update_Time""                      xs:type=""datetime"" readonly=""true""		required=""false"" normalized=""true""	desc=""Time that the resource was last updated.""   />
		<attr name=""Amount_Currency""                  xs:type=""string""   readonly=""false""	  required=""true""  normalized=""true""	desc=""Amount being collected. 3-letter currency code. PayPal does not support all currencies.""  other:xpath=""amount/currency""/>
		<attr name=""Amount_Total""                     xs:type=""string""   readonly=""false""	  required=""true""  normalized=""true""	desc=""Total amount charged from the payer to the payee. In case of a refund, this is the refunded amount to the original payer from the payee. 10 characters max with support for 2 decimal places.""   other:xpath=""amount/total""/>
		<attr name=""Amount_Details_Shipping""          xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Additional details related to a payment amount. Amount charged for shipping. 10 characters max with support for 2 decimal places.""   other:xpath=""amount/details/shipping""/>
		<attr name=""Amount_Details_Subtotal""          xs:type=""string""   readonly=""false""	  required=""true""  normalized=""true""	desc=""Amount of the subtotal of the items.""   other:xpath=""amount/details/subtotal""/>
		<attr name=""Amount_Details_Tax""               xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Amount charged for tax. 10 characters max with support for 2 decimal places.""   other:xpath=""amount/details/tax""/>
		<attr name=""Amount_Details_Handling_fee""      xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Amount being charged for the handling fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/handling_fee""/>
		<attr name=""Amount_Details_Insurance""         xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Amount being charged for the insurance fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/insurance""/>
		<attr name=""Amount_Details_Shipping_discount"" xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Amount being discounted for the shipping fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/shipping_discount""/>
		<attr name=""State""                            xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""State of the order transaction. Allowed values: PENDING, COMPLETED, REFUNDED, or PARTIALLY_REFUNDED.""   />
		<attr name=""Pending_Reason""                   xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Reason the transaction is in pending state. Allowed values: PAYER-SHIPPING-UNCONFIRMED, MULTI-CURRENCY, RISK-REVIEW, REGULATORY-REVIEW, VERIFICATION-REQUIRED, ORDER, or OTHER.""   />
		<attr name=""Reason_Code""                      xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Reason code for the transaction state being Pending or Reversed. Only supported when the payment_method is set to paypal. Value assigned by PayPal. Allowed values: CHARGEBACK, GUARANTEE, BUYER_COMPLAINT, REFUND, UNCONFIRMED_SHIPPING_ADDRESS, ECHECK, INTERNATIONAL_WITHDRAWAL, RECEIVING_PREFERENCE_MANDATES_MANUAL_ACTION, PAYMENT_REVIEW, REGULATORY_REVIEW, UNILATERAL, or VERIFICATION_REQUIRED.""   />
		<attr name=""Clearing_Time""                    xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Expected clearing time for e-check transactions. Only supported when the payment_method is set to paypal. Value assigned by PayPal.""   />
		<attr name=""Protection_Eligibility""           xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""The level of seller protection in force for the transaction. Only supported when the payment_method is set to paypal. Allowed values: ELIGIBLE- Merchant is protected by PayPal's Seller Protection Policy for Unauthorized Payments and Item Not Received. PARTIALLY_ELIGIBLE- Merchant is protected by PayPal's Seller Protection Policy for Item Not Received or Unauthorized Payments. Refer to protection_eligibility_type for specifics.  INELIGIBLE- Merchant is not protected under the Seller Protection Policy.""  />
		<attr name=""Protection_Eligibility_Type""      xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""The kind of seller protection in force for the transaction. This property is returned only when the protection_eligibility property is set to ELIGIBLE or PARTIALLY_ELIGIBLE. Only supported when the payment_method is set to paypal. Allowed values: ITEM_NOT_RECEIVED_ELIGIBLE - Sellers are protected against claims for items not received. UNAUTHORIZED_PAYMENT_ELIGIBLE- Sellers are protected against claims for unauthorized payments. One or both of the allowed values can be returned.""  />
		<attr name=""Links""                            xs:type=""string""   readonly=""true""		required=""false"" normalized=""false""	desc=""HATEOAS links related to this call. Value generated by PayPal.""   other:aggregate=""/json/links"" />
			<input name=""Rows@Next"" description=""This is used to page through multiple pages of results and should not be set manually.""/>
			</rsb:info>
		<rsb:set attr=""elementmap""           	value=""/json/"" />
	<rsb:set attr=""relativexpath""           value="""" />
			<rsb:script method=""GET"">
		<rsb:call op=""paypaladoSelect"" output=""out"">
			<rsb:push item=""out""/>
		</rsb:call>
	</rsb:script>
		</rsb:script>
	");
		
 // Payment table script. Payer and transaction columns use underscore-joined names and carry no
 // other:xpath. The four Transactions_Related_Resources_*_Amount columns are each read as a raw
 // aggregate from their own /json/transactions/related/resources/... path. Start_Index, Start_Id,
 // Start_Time and End_Time sit among the row columns as plain string attributes. ID is the key,
 // and paging goes through Rows@Next.
 entries.m("PAYMENTS.RSD",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
	<rsb:info title=""Payments"" 	description=""Query details about payments."">
			<attr name=""ID""                                                  xs:type=""string""   readonly=""true""		key=""true""			  normalized=""true""	desc=""Id of the payment transaction.""/>
		<attr name=""Intent""                                              xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Payment intent. Must be set to sale for immediate payment, authorize to authorize a payment for capture later, or order to create an order.""   />
		<attr name=""Create_Time""                                         xs:type=""datetime"" readonly=""true""		required=""false""	normalized=""true""	desc=""Time of payment as defined in RFC 3339 Section 5.6. Value assigned by PayPal.""   />
		<attr name=""Update_Time""                                         xs:type=""datetime"" readonly=""true""		required=""false""	normalized=""true""	desc=""Time that the resource was last updated. Value assigned by PayPal.""   />
		<attr name=""Payer_Payment_Method""                                xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Payment method used. Must be either credit_card or paypal."" />
		<attr name=""Payer_Funding_Instruments""                           xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""A list of funding instruments for the current payment."" />
		<attr name=""Payer_Payer_Info_Email""                              xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Email address representing the payer. 127 characters max."" />
		<attr name=""Payer_Payer_Info_Salutation""                         xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Salutation of the payer."" />
		<attr name=""Payer_Payer_Info_First_Name""                         xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""First name of the payer. Value assigned by PayPal."" />
		<attr name=""Payer_Payer_Info_Middle_Name""                        xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Middle name of the payer. Value assigned by PayPal."" />
		<attr name=""Payer_Payer_Info_Last_Name""                          xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Last name of the payer. Value assigned by PayPal."" />
		<attr name=""Payer_Payer_Info_Suffix""                             xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Suffix of the payer."" />
		<attr name=""Payer_Payer_Info_Payer_Id""                           xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""PayPal-assigned Payer Id. Value assigned by PayPal."" />
		<attr name=""Payer_Payer_Info_Phone""                              xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Phone number representing the payer. 20 characters max."" />
		<attr name=""Payer_Payer_Info_Country_Code""                       xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Two-letter registered country code identifying the country of the payer."" />
		<attr name=""Payer_Payer_Info_Shipping_Address_Recipient_Name""    xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Name of the recipient at this address. 50 characters max. Required."" />
		<attr name=""Payer_Payer_Info_Shipping_Address_Type""              xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Address type. Must be one of the following: residential, business, or mailbox."" />
		<attr name=""Payer_Payer_Info_Shipping_Address_Line1""             xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Line 1 of the address (e.g., Number, street, etc.). 100 characters max. Required."" />
		<attr name=""Payer_Payer_Info_Shipping_Address_Line2""             xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Line 2 of the address (e.g., Suite, apt #, etc.). 100 characters max."" />
		<attr name=""Payer_Payer_Info_Shipping_Address_City""              xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""City name. 50 characters max. Required."" />
		<attr name=""Payer_Payer_Info_Shipping_Address_Country_Code""      xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""2-letter country code. 2 characters max. Required."" />
		<attr name=""Payer_Payer_Info_Shipping_Address_Postal_Code""       xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""ZIP code or equivalent is usually required for countries that have them. 20 characters max. Required in certain countries."" />
		<attr name=""Payer_Payer_Info_Shipping_Address_State""             xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""2-letter code for US states or the equivalent for other countries. 100 characters max."" />
		<attr name=""Payer_Payer_Info_Shipping_Address_Phone""             xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Phone number in E.123 format. 50 characters max."" />
		<attr name=""Payer_Payer_Info_Tax_Id_Type""                        xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Tax Id type of the payer. Allowed values: BR_CPF or BR_CNPJ. Only supported when the payment_method is set to paypal."" />
		<attr name=""Payer_Payer_Info_Tax_Id""                             xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Tax Id of the payer. Only supported when the payment_method is set to paypal."" />
		<attr name=""Payer_Status""                                        xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Status of the PayPal account of the payer. Only supported when the payment_method is set to paypal. Allowed values: VERIFIED or UNVERIFIED."" />
		<attr name=""Transactions_Amount_Currency""                        xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""3-letter currency code. PayPal does not support all currencies. Required.""/>
		<attr name=""Transactions_Amount_Total""                           xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Total amount charged from the payer to the payee. In case of a refund, this is the refunded amount to the original payer from the payee. 10 characters max with support for 2 decimal places. Required.""/>
		<attr name=""Transactions_Amount_Details_Shipping""                xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Amount charged for shipping. 10 characters max with support for 2 decimal places.""/>
		<attr name=""Transactions_Amount_Details_Subtotal""                xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Amount of the subtotal of the items. Required if line items are specified. 10 characters max, with support for 2 decimal places.""/>
		<attr name=""Transactions_Amount_Details_Tax""                     xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Amount charged for tax. 10 characters max, with support for 2 decimal places.""/>
		<attr name=""Transactions_Amount_Details_Handling_Fee""            xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Amount being charged for the handling fee. Only supported when the payment_method is set to paypal.""/>
		<attr name=""Transactions_Amount_Details_Insurance""               xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Amount being charged for the insurance fee. Only supported when the payment_method is set to paypal.""/>
		<attr name=""Transactions_Amount_Details_Shipping_Discount""       xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Amount being discounted for the shipping fee. Only supported when the payment_method is set to paypal.""/>
		<attr name=""Transactions_Description""                            xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Description of the transaction. 127 characters max.""/>
		<attr name=""Transactions_Item_List""                              xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""List of items."" other:aggregate=""/json/transactions/item_list"" />
		<attr name=""Transactions_Invoice_Number""                         xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Invoice number used to track the payment. Only supported when the payment_method is set to paypal. 256 characters max.""/>
		<attr name=""Transactions_Custom""                                 xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Free-form field for the use of clients. Only supported when the payment_method is set to paypal. 256 characters max.""/>
		<attr name=""Transactions_Soft_Descriptor""                        xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Soft descriptor used when charging this funding source. Only supported when the payment_method is set to paypal. 22 characters max.""/>
		<attr name=""Transactions_Payment_Options""                        xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Invoice number used to track the payment. Only supported when the payment_method is set to paypal. 256 characters max.""/>
		<attr name=""State""                                               xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Payment state."" />
		<attr name=""Experience_Profile_Id""                               xs:type=""string""   readonly=""true""		required=""true""		normalized=""true""	desc=""Identifier for the payment experience.""/>
		<attr name=""Transactions_Related_Resources_Order_Id""             xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""If this payment is an order, this attribute is the value the of order Id. This Id is used to get order details.""  />
		<attr name=""Transactions_Related_Resources_Order_Amount""         xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Details about the collected amount."" other:aggregate=""/json/transactions/related/resources/order/amount""  />
		<attr name=""Transactions_Related_Resources_Order_State""          xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""State of the order.""  />
		<attr name=""Transactions_Related_Resources_Sale_Id""              xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""If this payment is a sale transcation, this attribute is the value of the sale Id. This Id is used to get sale details.""  />
		<attr name=""Transactions_Related_Resources_Sale_Amount""          xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Details about the collected amount."" other:aggregate=""/json/transactions/related/resources/sale/amount""  />
		<attr name=""Transactions_Related_Resources_Sale_State""           xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""State of the sale. One of the following: pending, completed, refunded, or partially_refunded.""  />
		<attr name=""Transactions_Related_Resources_Authorization_Id""     xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""If this payment is an authorization, this attribute is the value of the authorization Id. This Id is used to get authorization details.""  />
		<attr name=""Transactions_Related_Resources_Authorization_Amount"" xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Details about the collected amount."" other:aggregate=""/json/transactions/related/resources/authorization/amount""  />
		<attr name=""Transactions_Related_Resources_Authorization_State""  xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""State of the authorization. Either pending, authorized, captured, partially_captured, expired, or voided. ""  />
		<attr name=""Transactions_Related_Resources_Capture_Id""           xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""If this payment is a capture, this attribute is the value of the capture Id. This Id is used to get capture details.""  />
		<attr name=""Transactions_Related_Resources_Capture_Amount""       xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Details about the collected amount."" other:aggregate=""/json/transactions/related/resources/capture/amount""  />
		<attr name=""Transactions_Related_Resources_Capture_State""        xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""State of the sale. Either pending, completed, refunded, or partially_refunded.""  />
		<attr name=""Transactions_Related_Resources_Refund_Id""            xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Id of the refund transaction. 17 characters max.""  />
		<attr name=""Transactions_Related_Resources_Refund_Amount""        xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Details about the collected amount."" other:aggregate=""/json/transactions/related/resources/refund/amount""   />
		<attr name=""Transactions_Related_Resources_Refund_State""         xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""State of the refund. Allowed values: pending, completed, or failed. ""  />
		<attr name=""Start_Index""                                         xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Start index of the resources to be returned. Typically used to jump to a specific position in the resource history based on its order.""  />
		<attr name=""Start_Id""                                            xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Resource Id that indicates the starting resource to return. When results are paged, you can use the next_id response value as the start_Id to continue with the next set of results.""  />
		<attr name=""Start_Time""                                          xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Resource creation time as defined in RFC 3339 Section 5.6, which indicates the start of a range of results.""  />
		<attr name=""End_Time""                                            xs:type=""string""   readonly=""true""		required=""false""	normalized=""true""	desc=""Resource creation time that indicates the end of a range of results.""  />
		<input name=""Rows@Next"" description=""This is used to page through multiple pages of results and should not be set manually.""/>
			</rsb:info>
		<rsb:set attr=""elementmap""           	value=""/json/"" />
	<rsb:set attr=""relativexpath""           value="""" />
			<rsb:script method=""GET"">
		<rsb:call op=""paypaladoSelect"" output=""out"">
			<rsb:push item=""out""/>
		</rsb:call>
	</rsb:script>
		</rsb:script>
	");
		
 // Refund table script. Its Capture_Id column declares references="CaptureDetails.ID", which
 // points at the key column of the CAPTUREDETAILS.RSD script in this same catalog. Renaming either
 // table or its ID column has to keep that reference in step. Sale_Id and Links are the only
 // columns with normalized="false".
 entries.m("REFUNDDETAILS.RSD",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
	<rsb:info title=""RefundDetails"" 	description=""Query details about a specific refund."">
			<attr name=""ID""                               xs:type=""string""   readonly=""true""  key=      ""true""					                  normalized=""true""	desc=""Id of the refund transaction.""/>
		<attr name=""Amount_Currency""                  xs:type=""string""   readonly=""false"" required=""true""				                  normalized=""true""	desc=""Details including both refunded amount (to payer) and refunded fee (to payee). 3-letter currency code. PayPal does not support all currencies.""  other:xpath=""amount/currency""/>
		<attr name=""Amount_Total""                     xs:type=""string""   readonly=""false"" required=""true""				                  normalized=""true""	desc=""Total amount charged from the payer to the payee. In case of a refund, this is the refunded amount to the original payer from the payee. 10 characters max. Support for 2 decimal places.""   other:xpath=""amount/total""/>
		<attr name=""Amount_Details_Shipping""          xs:type=""string""   readonly=""true""  required=""false""                                  normalized=""true""	desc=""Additional details related to a payment amount. Amount charged for shipping. 10 characters max. Support for 2 decimal places.""   other:xpath=""amount/details/shipping""/>
		<attr name=""Amount_Details_Subtotal""          xs:type=""string""   readonly=""false"" required=""true""				                  normalized=""true""	desc=""Amount of the subtotal of the items.""   other:xpath=""amount/details/subtotal""/>
		<attr name=""Amount_Details_Tax""               xs:type=""string""   readonly=""true""  required=""false""                                  normalized=""true""	desc=""Amount charged for tax. 10 characters max. Support for 2 decimal places.""   other:xpath=""amount/details/tax""/>
		<attr name=""Amount_Details_Handling_Fee""      xs:type=""string""   readonly=""true""  required=""false""                                  normalized=""true""	desc=""Amount being charged for the handling fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/handling_fee""/>
		<attr name=""Amount_Details_Insurance""         xs:type=""string""   readonly=""true""  required=""false""                                  normalized=""true""	desc=""Amount being charged for the insurance fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/insurance""/>
		<attr name=""Amount_Details_Shipping_Discount"" xs:type=""string""   readonly=""true""  required=""false""                                  normalized=""true""	desc=""Amount being discounted for the shipping fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/shipping_discount""/>
		<attr name=""Description""                      xs:type=""string""   readonly=""true""  required=""false""                                  normalized=""true""	desc=""Description of the sale.""   />
		<attr name=""Create_Time""                      xs:type=""datetime"" readonly=""true""  required=""false""                                  normalized=""true""	desc=""Time of the refund as defined in RFC 3339 Section 5.6. Value assigned by PayPal.""   />
		<attr name=""State""                            xs:type=""string""   readonly=""true""  required=""false""                                  normalized=""true""	desc=""State of the refund. One of the following: pending, completed, or failed.  Value assigned by PayPal.""   />
		<attr name=""Capture_Id""                       xs:type=""string""   readonly=""true""  required=""false""	references=""CaptureDetails.ID"" normalized=""true""	desc=""Id of the transaction.  Value assigned by PayPal.""   />
		<attr name=""Parent_Payment""                   xs:type=""string""   readonly=""true""  required=""false""                                  normalized=""true""	desc=""Id of the payment resource on which this transaction is based. Value assigned by PayPal.""   />
		<attr name=""Update_Time""                      xs:type=""datetime"" readonly=""true""  required=""false""                                  normalized=""true""	desc=""Time that the resource was last updated. Value assigned by PayPal.""   />
		<attr name=""Links""                            xs:type=""string""   readonly=""true""  required=""false""                                  normalized=""false""	desc=""HATEOAS links related to this call. Value generated by PayPal.""   other:aggregate=""/json/links"" />
		<attr name=""Sale_Id""                          xs:type=""string""   readonly=""true""  required=""false""                                  normalized=""false""	desc=""Parent sale Id.""/>
					<input name=""Rows@Next"" description=""This is used to page through multiple pages of results and should not be set manually.""/>
			</rsb:info>
		<rsb:set attr=""elementmap""           	value=""/json/"" />
	<rsb:set attr=""relativexpath""           value="""" />
			<rsb:script method=""GET"">
		<rsb:call op=""paypaladoSelect"" output=""out"">
			<rsb:push item=""out""/>
		</rsb:call>
	</rsb:script>
		</rsb:script>
	");
		
 // Sale table script. Beyond the shared amount columns, it maps the transaction_fee,
 // receivable_amount and fmf_details sub-objects through other:xpath. For example,
 // Receivable_Amount_Value reads receivable_amount/value. Exchange_Rate, Receipt_Id and the
 // protection columns have no xpath. ID is the key, and the select call and Rows@Next paging match
 // the other table scripts.
 entries.m("SALEDETAILS.RSD",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
	<rsb:info title=""SaleDetails"" description=""Query details about a sale transaction."">
			<attr name=""ID""                               xs:type=""string""   readonly=""true""  key=""true""       normalized=""true""	desc=""Id of the sale transaction.""/>
		<attr name=""Amount_Currency""                  xs:type=""string""   readonly=""false"" required=""true""  normalized=""true""	desc=""Details about the collected amount. 3-letter currency code. PayPal does not support all currencies.""  other:xpath=""amount/currency""/>
		<attr name=""Amount_Total""                     xs:type=""string""   readonly=""false"" required=""true""  normalized=""true""	desc=""Total amount charged from the payer to the payee. In case of a refund, this is the refunded amount to the original payer from the payee. 10 characters max. Support for 2 decimal places.""   other:xpath=""amount/total""/>
		<attr name=""Amount_Details_Shipping""          xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Additional details related to a payment amount. Amount charged for shipping. 10 characters max. Support for 2 decimal places.""   other:xpath=""amount/details/shipping""/>
		<attr name=""Amount_Details_Subtotal""          xs:type=""string""   readonly=""false"" required=""true""  normalized=""true""	desc=""Amount of the subtotal of the items.""   other:xpath=""amount/details/subtotal""/>
		<attr name=""Amount_Details_Tax""               xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Amount charged for tax. 10 characters max. Support for 2 decimal places.""   other:xpath=""amount/details/tax""/>
		<attr name=""Amount_Details_Handling_Fee""      xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Amount being charged for the handling fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/handling_fee""/>
		<attr name=""Amount_Details_Insurance""         xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Amount being charged for the insurance fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/insurance""/>
		<attr name=""Amount_Details_Shipping_Discount"" xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Amount being discounted for the shipping fee. Only supported when the payment_method is set to paypal.""   other:xpath=""amount/details/shipping_discount""/>
		<attr name=""Description""                      xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Description of the sale.""   />
		<attr name=""Create_Time""                      xs:type=""datetime"" readonly=""true""  required=""false"" normalized=""true""	desc=""Time of sale as defined in RFC 3339 Section 5.6. Value assigned by PayPal.""   />
		<attr name=""State""                            xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""State of the sale. One of the following: pending, completed, refunded, or partially_refunded. Value assigned by PayPal.""   />
		<attr name=""Parent_Payment""                   xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Id of the payment resource on which this transaction is based. Value assigned by PayPal.""   />
		<attr name=""Update_Time""                      xs:type=""datetime"" readonly=""true""  required=""false"" normalized=""true""	desc=""Time that the resource was last updated. Value assigned by PayPal.""   />
		<attr name=""Payment_Mode""                     xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Specifies payment mode of the transaction. Only supported when the payment_method is set to paypal. Assigned by PayPal. Allowed values: INSTANT_TRANSFER, MANUAL_BANK_TRANSFER, DELAYED_TRANSFER, or ECHECK.""   />
		<attr name=""Pending_Reason""                   xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Reason the transaction is in pending state. Only supported when the payment_method is set to paypal. Allowed values: PAYER-SHIPPING-UNCONFIRMED, MULTI-CURRENCY, RISK-REVIEW, REGULATORY-REVIEW, VERIFICATION-REQUIRED , ORDER, or OTHER.""   />
		<attr name=""Reason_Code""                      xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Reason code for the transaction state being Pending or Reversed. Only supported when the payment_method is set to paypal. Assigned by PayPal. Allowed values: CHARGEBACK, GUARANTEE, BUYER_COMPLAINT, REFUND, UNCONFIRMED_SHIPPING_ADDRESS, ECHECK, INTERNATIONAL_WITHDRAWAL, RECEIVING_PREFERENCE_MANDATES_MANUAL_ACTION, PAYMENT_REVIEW, REGULATORY_REVIEW, UNILATERAL, or VERIFICATION_REQUIRED .""   />
		<attr name=""Clearing_Time""                    xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Expected clearing time for e-check transactions. Only supported when the payment_method is set to paypal. Assigned by PayPal.""   />
		<attr name=""Transaction_Fee_Currency""         xs:type=""string""   readonly=""false"" required=""true""  normalized=""true""	desc=""3-letter currency code as defined by ISO 4217.""   other:xpath=""transaction_fee/currency"" />
		<attr name=""Transaction_Fee_Value""            xs:type=""string""   readonly=""false"" required=""true""  normalized=""true""	desc=""Amount up to N digits after the decimals separator as defined in ISO 4217 for the appropriate currency code.""   other:xpath=""transaction_fee/value"" />
		<attr name=""Receivable_Amount_Currency""       xs:type=""string""   readonly=""false"" required=""true""  normalized=""true""	desc=""Net amount the merchant receives for this transaction in their receivable currency. Returned only in cross-currency use cases where a merchant bills a buyer in a non-primary currency for that buyer. 3-letter currency code as defined by ISO 4217.""   other:xpath=""receivable_amount/currency"" />
		<attr name=""Receivable_Amount_Value""          xs:type=""string""   readonly=""false"" required=""true""  normalized=""true""	desc=""Amount up to N digits after the decimals separator as defined in ISO 4217 for the appropriate currency code.""   other:xpath=""receivable_amount/value"" />
		<attr name=""Exchange_Rate""                    xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Exchange rate applied for this transaction. Returned only in cross-currency use cases where a merchant bills a buyer in a non-primary currency for that buyer.""  />
		<attr name=""Fmf_Details_Filter_Type""          xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""The type of the fraud management filter. Allowed values: ACCEPT - An ACCEPT filter is triggered only for the TOTAL_PURCHASE_PRICE_MINIMUM filter setting and is returned only in direct credit card payments where payment is accepted. PENDING - Triggers a PENDING filter action where you need to explicitly accept or deny the transaction.  DENY - Triggers a DENY action where payment is denied automatically.  REPORT - Triggers the Flag testing mode where payment is accepted.""  other:xpath=""fmf_details/filter_type"" />
		<attr name=""Fmf_Details_Filter_Id""            xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Name of the fraud management filter. Allowed values: MAXIMUM_TRANSACTION_AMOUNT - basic filter, UNCONFIRMED_ADDRESS- basic filter, COUNTRY_MONITOR - basic filter, AVS_NO_MATCH - Address Verification Service No Match (advanced filter), AVS_PARTIAL_MATCH - Address Verification Service Partial Match (advanced filter), AVS_UNAVAILABLE_OR_UNSUPPORTED - Address Verification Service Unavailable or Not Supported (advanced filter), CARD_SECURITY_CODE_MISMATCH- advanced filter, BILLING_OR_SHIPPING_ADDRESS_MISMATCH - advanced filter, RISKY_ZIP_CODE - high risk lists filter, SUSPECTED_FREIGHT_FORWARDER_CHECK - high risk lists filter, RISKY_EMAIL_ADDRESS_DOMAIN_CHECK - high risk lists filter, RISKY_BANK_IDENTIFICATION_NUMBER_CHECK - high risk lists filter, RISKY_IP_ADDRESS_RANGE - high risk lists filter, LARGE_ORDER_NUMBER - transaction data filter, TOTAL_PURCHASE_PRICE_MINIMUM - transaction data filter, IP_ADDRESS_VELOCITY - transaction data filter, PAYPAL_FRAUD_MODEL - transaction data filter""  other:xpath=""fmf_details/filter_id"" />
		<attr name=""Fmf_Details_Name""                 xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Name of the filter. This property is reserved for future use.""  other:xpath=""fmf_details/name"" />
		<attr name=""Fmf_Details_Description""          xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""Description of the filter. This property is reserved for future use.""  other:xpath=""fmf_details/description"" />
		<attr name=""Receipt_Id""                       xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""The 16-digit number payment identification number returned for guest users to identify the payment.""  />
		<attr name=""Protection_Eligibility""           xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""The level of seller protection in force for the transaction. Only supported when the payment_method is set to paypal. Allowed values: ELIGIBLE- Merchant is protected by the Seller Protection Policy for Unauthorized Payments and Item Not Received. PARTIALLY_ELIGIBLE- Merchant is protected by the Seller Protection Policy for items not received or Unauthorized payments. Refer to protection_eligibility_type for specifics. INELIGIBLE- Merchant is not protected under the Seller Protection Policy.""  />
		<attr name=""Protection_Eligibility_Type""      xs:type=""string""   readonly=""true""  required=""false"" normalized=""true""	desc=""The kind of seller protection in force for the transaction. This property is returned only when the protection_eligibility property is set to ELIGIBLEor PARTIALLY_ELIGIBLE. Only supported when the payment_method is set to paypal. Allowed values: ITEM_NOT_RECEIVED_ELIGIBLE- Sellers are protected against claims for items not received. UNAUTHORIZED_PAYMENT_ELIGIBLE- Sellers are protected against claims for unauthorized payments. One or both of the allowed values can be returned.""  />
		<attr name=""Links""                            xs:type=""string""   readonly=""true""  required=""false"" normalized=""false""	desc=""HATEOAS links related to this call. Value generated by PayPal.""   other:aggregate=""/json/links"" />
						<input name=""Rows@Next"" description=""This is used to page through multiple pages of results and should not be set manually.""/>
			</rsb:info>
		<rsb:set attr=""elementmap""           	value=""/json/"" />
	<rsb:set attr=""relativexpath""           value="""" />
		<rsb:script method=""GET"">
		<rsb:call op=""paypaladoSelect"" output=""out"">
			<rsb:push item=""out""/>
		</rsb:call>
	</rsb:script>
		</rsb:script>
	");
		
 // Connection-test script, written on a few lines. Its info block holds no columns. It calls
 // paypaladoTestConnection directly rather than inside a GET method sub-script. It names no output
 // and pushes nothing, so whatever that operation yields is not passed on by this script.
 entries.m("SYS_CONNECT.RSD",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">  <rsb:info title=""Sys_Connect"" description=""This is a system table that you can use to test a connection."">
  </rsb:info>  
  <rsb:call op=""paypaladoTestConnection""/>
  </rsb:script>");
		
 // Transaction-detail table script. TransactionID is marked required="true", and no column carries
 // key="true". The column names join segments such as PayerInfo_Address_CityName with underscores.
 // None of the columns declares other:xpath or other:aggregate, so each value is taken by the
 // column's own name under the "/json/" element map.
 entries.m("TRANSACTIONDETAILS.RSD",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
	<rsb:info title=""TransactionDetails"" description=""Query details about a specific Transaction using the GetTransactionDetails API."">
								<attr name=""TransactionID""                                             xs:type=""string""		readonly=""true""		required=""true""				normalized=""true""	desc=""Unique transaction Id of the payment.""  />
		<attr name=""ReceiverInfo_Business""                                     xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Details about a single transaction. This field is not applicable for point-of-sale transactions.""  />
		<attr name=""ReceiverInfo_Receiver""                                     xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Primary email address of the payment recipient (the merchant).""  />
		<attr name=""ReceiverInfo_ReceiverID""                                   xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Unique account Id of the payment recipient (the merchant). This value is the same as the value of the referral Id of the recipient.""  />
		<attr name=""PayerInfo_Payer""                                           xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Email address of the buyer.""  />
		<attr name=""PayerInfo_PayerID""                                         xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Unique PayPal Customer Account identification number.""  />
		<attr name=""PayerInfo_PayerStatus""                                     xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Status of the buyer.""  />
		<attr name=""PayerInfo_PayerName_Salutation""                            xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The salutation of the buyer.""  />
		<attr name=""PayerInfo_PayerName_FirstName""                             xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The first name of the buyer.""  />
		<attr name=""PayerInfo_PayerName_MiddleName""                            xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The middle name of the buyer.""  />
		<attr name=""PayerInfo_PayerName_LastName""                              xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The last name of the buyer.""  />
		<attr name=""PayerInfo_PayerName_Suffix""                                xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The suffix of the buyer.""  />
		<attr name=""PayerInfo_PayerCountry""                                    xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The country of residence  of the buyer in the form of ISO standard 3166 2-character country codes.""  />
		<attr name=""PayerInfo_PayerBusiness""                                   xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The business name of the buyer.""  />
		<attr name=""PayerInfo_Address_AddressOwner""                            xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""eBay company that maintains this address. ""  />
		<attr name=""PayerInfo_Address_AddressStatus""                           xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Status of the street address on file with PayPal.""  />
		<attr name=""PayerInfo_Address_Name""                                    xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The name  of the person associated with this address.""  />
		<attr name=""PayerInfo_Address_Street1""                                 xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""First street address.""  />
		<attr name=""PayerInfo_Address_Street2""                                 xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Second street address.""  />
		<attr name=""PayerInfo_Address_CityName""                                xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Name of the city.""  />
		<attr name=""PayerInfo_Address_StateOrProvince""                         xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""State or province.""  />
		<attr name=""PayerInfo_Address_PostalCode""                              xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""U.S. ZIP code or other country-specific postal code.""  />
		<attr name=""PayerInfo_Address_Country""                                 xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Country code.""  />
		<attr name=""PayerInfo_Address_CountryName""                             xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Expanded name of country.""  />
		<attr name=""PayerInfo_Address_Phone""                                   xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Phone number.""  />
		<attr name=""PaymentInfo_ParentTransactionID""                           xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Parent or related transaction identification number. ""  />
		<attr name=""PaymentInfo_TransactionType""                               xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The type of transaction. ""  />
		<attr name=""PaymentInfo_PaymentType""                                   xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Indicates whether the payment is instant or delayed. ""  />
		<attr name=""PaymentInfo_PaymentDate""                                   xs:type=""datetime""  readonly=""true""		required=""false""			normalized=""true""	desc=""Date-time stamp of the payment.""  />
		<attr name=""PaymentInfo_GrossAmount""                                   xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The final amount charged, including any shipping and taxes from your Merchant Profile.""  />
		<attr name=""PaymentInfo_FeeAmount""                                     xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""PayPal fee amount charged for the transaction.""  />
		<attr name=""PaymentInfo_SettleAmount""                                  xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Amount deposited in your PayPal account after a currency conversion.""  />
		<attr name=""PaymentInfo_TaxAmount""                                     xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Tax charged on the transaction.""  />
		<attr name=""PaymentInfo_ExchangeRate""                                  xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Exchange rate if a currency conversion occurred. Relevant only if you are billing in the non-primary currency of the buyer. If the buyer chooses to pay with a currency other than the non-primary currency, the conversion occurs in the account of the buyer.""  />
		<attr name=""PaymentInfo_PaymentStatus""                                 xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Status of the payment.""  />
		<attr name=""PaymentInfo_PendingReason""                                 xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The reason the payment is pending.""  />
		<attr name=""PaymentInfo_ReasonCode""                                    xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The reason for a reversal if the transaction type is reversal.""  />
		<attr name=""PaymentInfo_ProtectionEligibility""                         xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Prior to version 64.4, the kind of seller protection in force for the transaction.""  />
		<attr name=""PaymentInfo_ProtectionEligibilityType""                     xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Since version 64.4, the kind of seller protection in force for the transaction.""  />
		<attr name=""PaymentInfo_StoreId""                                       xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""StoreId as entered in the transaction.""  />
		<attr name=""PaymentInfo_Subject""                                       xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The value of the subject field entered by the buyer when making a payment.""  />
		<attr name=""PaymentInfo_TerminalId""                                    xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""TerminalId as entered in the transaction.""  />
		<attr name=""PaymentItemInfo_InvoiceID""                                 xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Invoice number you set in the original transaction.""  />
		<attr name=""PaymentItemInfo_Custom""                                    xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Invoice number you set in the original transaction.""  />
		<attr name=""PaymentItemInfo_Memo""                                      xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Memo entered by your customer in the PayPal Website Payments note field.""  />
		<attr name=""PaymentItemInfo_SalesTax""                                  xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Amount of tax charged on payment.""  />
		<attr name=""PaymentItemInfo_PaymentItem_EbayItemTxnId""                 xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The eBay auction transaction Id of the item that you use to identify items that the buyer purchased.""  />
		<attr name=""PaymentItemInfo_PaymentItem_Name""                          xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Item name set by you or entered by the customer.""  />
		<attr name=""PaymentItemInfo_PaymentItem_Number""                        xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Item number set by you. If this was a shopping cart transaction, PayPal appends the number of the item to the HTML item_number variable, for example, item_number1, item_number2, and so forth.""  />
		<attr name=""PaymentItemInfo_PaymentItem_SalesTax""                      xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Sales tax.""  />
		<attr name=""PaymentItemInfo_PaymentItem_ShippingAmount""                xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Shipping Amount.""  />
		<attr name=""PaymentItemInfo_PaymentItem_HandlingAmount""                xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Handling Amount.""  />
		<attr name=""PaymentItemInfo_PaymentItem_Quantity""                      xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Quantity set by you or entered by the buyer.""  />
		<attr name=""PaymentItemInfo_PaymentItem_InvoiceItemDetails_ItemCountUnit"" xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Unit of measure for the ItemCount.""  />
		<attr name=""PaymentItemInfo_PaymentItem_InvoiceItemDetails_Taxable""    xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Identifies whether this item is taxable or not. The default value is true.""  />
		<attr name=""PaymentItemInfo_PaymentItem_InvoiceItemDetails_TaxRate""    xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The tax percentage applied to the item. This value is only displayed on the receipt. It is not used in pricing calculations.""  />
		<attr name=""PaymentItemInfo_PaymentItem_InvoiceItemDetails_AdditionalFees"" xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Additional fees applied to this item.""  />
		<attr name=""PaymentItemInfo_PaymentItem_InvoiceItemDetails_MPN""        xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Manufacturer part number.""  />
		<attr name=""PaymentItemInfo_PaymentItem_InvoiceItemDetails_ISBN""       xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""International Standard Book Number.""  />
		<attr name=""PaymentItemInfo_PaymentItem_InvoiceItemDetails_PLU""        xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Price lookup code.""  />
		<attr name=""PaymentItemInfo_PaymentItem_InvoiceItemDetails_ModelNumber"" xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Model number of the item.""  />
		<attr name=""PaymentItemInfo_PaymentItem_InvoiceItemDetails_StyleNumber"" xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Style number of the item.""  />
		<attr name=""PaymentItemInfo_PaymentItem_CouponID""                      xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Coupon identification number.""  />
		<attr name=""PaymentItemInfo_PaymentItem_CouponAmount""                  xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc="" Amount (value) of the coupon.""  />
		<attr name=""PaymentItemInfo_PaymentItem_CouponAmountCurrency""          xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Currency of the coupon amount, e.g., a 3-character currency code.""  />
		<attr name=""PaymentItemInfo_PaymentItem_LoyaltyCardDiscountAmount""     xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Amount of the discount associated with this loyalty card incentive.""  />
		<attr name=""PaymentItemInfo_PaymentItem_LoyaltyCardDiscountCurrency""   xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Currency of the loyalty card discount, for example, a 3-character currency code.""  />
		<attr name=""PaymentItemInfo_PaymentItem_Amount""                        xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Cost of the item.""  />
		<attr name=""PaymentItemInfo_PaymentItem_Options""                       xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""PayPal item options for shopping cart.""  />
		<attr name=""PaymentItemInfo_Subscription_SubscriptionID""               xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Subscription information.""  />
		<attr name=""PaymentItemInfo_Subscription_SubscriptionDate""             xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Subscription start date.""  />
		<attr name=""PaymentItemInfo_Subscription_EffectiveDate""                xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Date when the subscription modification is effective.""  />
		<attr name=""PaymentItemInfo_Subscription_RetryTime""                    xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Date PayPal retries a failed subscription payment.""  />
		<attr name=""PaymentItemInfo_Subscription_Username""                     xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Username that PayPal generates and gives to the subscriber to access the subscription.""  />
		<attr name=""PaymentItemInfo_Subscription_Password""                     xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Password that PayPal generates and gives to the subscriber to access the subscription. For security, the value of the password is hashed.""  />
		<attr name=""PaymentItemInfo_Subscription_Recurrences""                  xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The number of payment installments that occur at the regular rate.""  />
		<attr name=""PaymentItemInfo_Subscription_Reattempt""                    xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Indicates whether reattempts should occur upon payment failures.""  />
		<attr name=""PaymentItemInfo_Subscription_Recurring""                    xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Indicates whether regular rate recurs.""  />
		<attr name=""PaymentItemInfo_Subscription_SubscriptionTermsType""        xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""Subscription terms.""  />
		<attr name=""PaymentItemInfo_Auction_BuyerID""                           xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The auction Id of the buyer.""  />
		<attr name=""PaymentItemInfo_Auction_ClosingDate""                       xs:type=""string""		readonly=""true""		required=""false""			normalized=""true""	desc=""The close date of the auction.""  />
		<input name=""Rows@Next"" description=""This is used to page through multiple pages of results and should not be set manually.""/>
			</rsb:info>
		<rsb:set attr=""elementmap""           	value=""/json/"" />
	<rsb:set attr=""relativexpath""           value="""" />
		<rsb:script method=""GET"">
		<rsb:call op=""paypaladoSelect"" output=""out"">
			<rsb:push item=""out""/>
		</rsb:call>
	</rsb:script>
			</rsb:script>
	");
		
 // Transaction-search table script. It is the only script here whose elementmap is empty rather
 // than "/json/", so its rows are mapped from a different root than every other table script.
 // Startdate is the only column that is both writable and required. Amount, GrossAmount, FeeAmount
 // and NetAmount are typed decimal rather than string.
 entries.m("TRANSACTIONS.RSD",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
	<rsb:info title=""Transactions"" description=""Query Transaction history using the TransactionSearch API."">
							<attr name=""Startdate""         xs:type=""datetime"" readonly=""false""	required=""true""  normalized=""true""	desc=""The earliest transaction date at which to start the search. Character length and limitations: Must be a valid date, in UTC/GMT format; for example, 2013-08-24T05:38:48Z. No wildcards are allowed.""  />
		<attr name=""Enddate""           xs:type=""datetime"" readonly=""true""		required=""false"" normalized=""true""	desc=""The latest transaction date to be included in the search. Character length and limitations: Must be a valid date, in UTC/GMT format; for example, 2013-08-24T05:38:48Z. No wildcards are allowed.""  />
		<attr name=""Payer""             xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Search by the email address of the buyer. Character length and limitations: 127 single-byte alphanumeric characters.""  />
		<attr name=""PayerName""         xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Search by the name of the buyer.""/>
		<attr name=""Receiver""          xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Search by the  email address of the receiver. If the merchant account has only one email address, this is the primary email. It can also be a non-primary email address.""  />
		<attr name=""ReceiptID""         xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Search by the PayPal Account Optional receipt Id. This field is not applicable to point-of-sale transactions.""  />
		<attr name=""TransactionID""     xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Search by the transaction Id. The returned results are from the transaction records of the merchant.""  />
		<attr name=""InvoiceID""         xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Search by invoice identification key, as set by you for the original transaction. This field searches the records for items the merchant sells. Character length and limitations: 127 single-byte characters maximum with no wildcards allowed.""  />
		<attr name=""CardNumber""        xs:type=""integer""  readonly=""true""		required=""false"" normalized=""true""	desc=""Search by credit card number, as set by you for the original transaction. This field searches the records for items the merchant sells. The field is not applicable to point-of-sale.""  />
		<attr name=""AuctionItemNumber"" xs:type=""integer""  readonly=""true""		required=""false"" normalized=""true""	desc=""Search by auction item number of the purchased goods. This field is not applicable to point-of-sale.""  />
		<attr name=""Transactionclass""  xs:type=""integer""  readonly=""true""		required=""false"" normalized=""true""	desc=""Search by classification of transaction. Some kinds of possible classes of transactions are not searchable with this field. You cannot search for bank transfer withdrawals, for example. It is one of the following values: All - All transaction classifications, Sent - Only payments sent, Received - Only payments received, MassPay - Only mass payments, MoneyRequest - Only money requests, FundsAdded - Only funds added to balance, FundsWithdrawn - Only funds withdrawn from balance, Referral - Only transactions involving referrals, Fee - Only transactions involving fees, Subscription - Only transactions involving subscriptions, Dividend - Only transactions involving dividends, Billpay - Only transactions involving BillPay Transactions, Refund - Only transactions involving funds, CurrencyConversions - Only transactions involving currency conversions, BalanceTransfer - Only transactions involving balance transfers, Reversal - Only transactions involving BillPay reversals, Shipping - Only transactions involving UPS shipping fees, BalanceAffecting - Only transactions that affect the account balance, ECheck - Only transactions involving eCheck.""  />
		<attr name=""Amount""            xs:type=""decimal""  readonly=""true""		required=""false"" normalized=""true""	desc=""Search by transaction amount. You must set the currencyId attribute to one of the 3-character currency codes for any of the supported PayPal currencies. Value is typically a positive number which cannot exceed 10,000.00 USD or the per transaction limit for the currency. It includes no currency symbol. Most currencies require two decimal places; the decimal separator must be a period (.), and the optional thousands separator must be a comma (,). Some currencies do not allow decimals.""  />
		<attr name=""CurrencyCode""      xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Search by 3-character, ISO 4217 currency code.""  />
		<attr name=""Status""            xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Search by transaction status. It is one of the following values: Pending - The payment is pending (the specific reason the payment is pending is returned by the PendingReason field in the TransactionDetails table), Processing - The payment is being processed, Success - The payment has been completed and the funds have been added successfully to your account balance, Denied - You denied the payment (this happens only if the payment was previously pending), Reversed - A payment was reversed due to a chargeback or other type of reversal (the funds have been removed from your account balance and returned to the buyer).""  />
		<attr name=""ProfileID""         xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""An alphanumeric string (generated by PayPal) that uniquely identifies a recurring profile. You can specify the Profile Id to obtain all payments associated with the identified profile.""  />
		<attr name=""Timestamp""         xs:type=""datetime"" readonly=""true""		required=""false"" normalized=""true""	desc=""Date and time that the transaction occurred. Character length and limitations: Date and time are in UTC/GMT format; for example, 2013-08-24T05:38:48Z.""  />
		<attr name=""Timezone""          xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Time zone of the transaction. The value is always GMT.""  />
		<attr name=""Type""              xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Type of the transaction. It is one of the following values: Currency Conversion (credit), Currency Conversion (debit), Payment, Recurring Payment, Temporary Hold, Transfer, Donation.""  />
		<attr name=""PayerDisplayName""  xs:type=""string""   readonly=""true""		required=""false"" normalized=""true""	desc=""Display name of the buyer.""  />
		<attr name=""GrossAmount""       xs:type=""decimal""  readonly=""true""		required=""false"" normalized=""true""	desc=""The total gross amount charged, including any profile shipping cost and taxes.""  />
		<attr name=""FeeAmount""         xs:type=""decimal""  readonly=""true""		required=""false"" normalized=""true""	desc=""The fee that PayPal charged for the transaction.""  />
		<attr name=""NetAmount""         xs:type=""decimal""  readonly=""true""		required=""false"" normalized=""true""	desc=""The net amount of the transaction.""  />
			<input name=""Rows@Next"" description=""This is used to page through multiple pages of results and should not be set manually.""/>
			</rsb:info>
		<rsb:set attr=""elementmap""           	value="""" />
	<rsb:set attr=""relativexpath""           value="""" />
		<rsb:script method=""GET"">
		<rsb:call op=""paypaladoSelect"" output=""out"">
			<rsb:push item=""out""/>
		</rsb:call>
	</rsb:script>
			</rsb:script>
	");
		
 // Webhook table script. Its relativexpath is "webhooks", so rows come from that path under
 // "/json/". Event_Types is read as a raw aggregate from /json/webhooks/event_types. ID is the key
 // column, and Url and Event_Types are the only columns marked readonly="false". Its info block
 // declares no Rows@Next input.
 entries.m("WEBHOOKS.RSD",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
	<rsb:info title=""Webhooks"" 	description=""Query the list of events types that are subscribed to a Webhook."">
						<attr name=""ID""          xs:type=""string""		readonly=""true""			key=""true""       normalized=""true""	desc=""Identifier of the webhook resource.""  />
		<attr name=""Url""         xs:type=""string""		readonly=""false""		required=""false"" normalized=""true""	desc=""Webhook notification endpoint URL.""  />
		<attr name=""Event_Types"" xs:type=""string""		readonly=""false""		required=""false"" normalized=""true""	desc=""List of Webhooks event types."" other:aggregate=""/json/webhooks/event_types"" />
	</rsb:info>
		<rsb:set attr=""elementmap""           	value=""/json/"" />
	<rsb:set attr=""relativexpath""           value=""webhooks"" />
				<rsb:script method=""GET"">
		<rsb:call op=""paypaladoSelect"" output=""out"">
			<rsb:push item=""out""/>
		</rsb:call>
	</rsb:script>
			</rsb:script>
	");
		
 // First of three operation scripts, which use the .RSB suffix instead of .RSD. Their info blocks
 // declare input and output elements instead of attr columns. The script sets operationName to
 // "GetOAuthAccessToken" before calling paypaladoExecuteOperation, so that setting is in place
 // when the call runs. The call uses an out attribute, where the table scripts use output, and the
 // result is pushed under "out". AuthMode is limited to the values APP and WEB and defaults to
 // APP.
 entries.m("GETOAUTHACCESSTOKEN.RSB",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
    <rsb:info title=""GetOAuthAccessToken"" description=""Gets the OAuth access token from PayPal. "">
    <input name=""Scope""                 desc=""The scope or permissions you are requesting."" default=""openid profile email https://uri.paypal.com/services/paypalattributes https://uri.paypal.com/services/expresscheckout""/>
    <input name=""CallbackUrl""           description=""The URL the user will be redirected to after authorizing your application."" default=""http://localhost:33333"" /> 
	<input name=""AuthMode""    		    description=""The type of authentication mode to use. Select App for getting authentication tokens via a windows forms app. Select Web for getting authentication tokens via a Web app."" values=""APP,WEB"" default=""APP"" /> 
    <output name=""OAuthAccessToken""     desc=""The OAuth token.""/>
    <output name=""OAuthRefreshToken""    desc=""The OAuth refresh token.""/>
    <output name=""ExpiresIn""            desc=""The remaining lifetime for the access token in seconds.""/>
  </rsb:info>  
  <rsb:set attr=""operationName""           value=""GetOAuthAccessToken"" />
  <rsb:call op=""paypaladoExecuteOperation"" out=""out"">
    <rsb:push item=""out""/>
  </rsb:call>
</rsb:script>
	");
		
 // Operation script that sets operationName to "GetOAuthAuthorizationURL" and then calls
 // paypaladoExecuteOperation, pushing the result under "out". CallbackUrl is the only input marked
 // required. The single declared output is URL, whose description ties it to the access-token
 // operation stored above.
 entries.m("GETOAUTHAUTHORIZATIONURL.RSB",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
	  <rsb:info title=""GetOAuthAuthorizationURL"" description=""Gets the PayPal authorization URL. Access the URL returned in the output in an Internet browser. This requests the access token that can be used as part of the connection string to PayPal."">
    <input name=""CallbackUrl""                desc=""The URL that PayPal will return to after the user has authorized your app."" default=""http://localhost:33333"" required=""true""/>
    <input name=""Scope""                      desc=""The scope or permissions you are requesting."" default=""openid profile email https://uri.paypal.com/services/paypalattributes https://uri.paypal.com/services/expresscheckout""/>
        <output name=""URL""                       desc=""The URL to be entered into a Web browser to obtain the verifier token, which you will need to submit back with the &rpgsp-getoauthaccesstoken; stored procedure. ""/>
  </rsb:info>
		  
	  <rsb:set attr=""operationName""           value=""GetOAuthAuthorizationURL"" />
	    <rsb:call op=""paypaladoExecuteOperation"" out=""out"">
    <rsb:push item=""out""/>
  </rsb:call>
  </rsb:script>
	");
		
 // Operation script that sets operationName to "RefreshOAuthAccessToken" before calling
 // paypaladoExecuteOperation. It requires the OAuthRefreshToken input. Its call names its output
 // "toout" rather than "out", and the push item repeats that same name. Renaming one of the two
 // means renaming the other to match.
 entries.m("REFRESHOAUTHACCESSTOKEN.RSB",
   @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2"">
  <rsb:info title=""RefreshOAuthAccessToken"" description=""Refreshes the OAuth access token used for authentication with various PayPal services."">
    <input name=""OAuthRefreshToken""  desc=""The refresh token returned with the previous access token."" required=""true"" />
    <output name=""OAuthAccessToken""  desc='The authentication token returned from PayPal. This can be used in subsequent calls to other operations for this particular service.'/>
    <output name=""OAuthRefreshToken"" desc='A token that may be used to obtain a new access token.'/>
    <output name=""ExpiresIn""         desc='The remaining lifetime on the access token.'/>  
  </rsb:info>
  <rsb:set attr=""operationName""           value=""RefreshOAuthAccessToken"" />
  <rsb:call op=""paypaladoExecuteOperation"" out=""toout"">
    <rsb:push item=""toout"" />
  </rsb:call>
	</rsb:script>
	");
}
  /// <summary>
  /// Returns the script text stored under the given name, or null. The name is matched after
  /// upper-casing, so "invoices.rsd", "Invoices.RSD" and "INVOICES.RSD" all resolve to the same
  /// entry. Null or empty names return null without touching the store. The method reads only this
  /// instance's scripts field, so results depend on which catalog GetCatalog attached.
  /// </summary>
  public string FindScript(string name){
 // Starts as null so that each path that does not find a script, including the early return just
 // below, returns null without a further assignment.
 string script = null;
 // Guards the ToUpperInvariant calls below. Calling it on a null name would throw
 // NullReferenceException, so a null or empty name simply yields null instead.
 if (string.IsNullOrEmpty(name))
 return script;
// ToUpperInvariant gives the same result under every current culture. Worked example:
// "Payments.rsd" becomes "PAYMENTS.RSD", which matches a key written in upper case in the static
// constructor. The name is upper-cased again on the read below rather than kept in a local, so
// both calls must keep using the same conversion.
bool found=scripts.ContainsKey(name.ToUpperInvariant());
// The value is read only after ContainsKey reports a match. On a miss, script keeps its initial
// null.
if(found){
// Takes the stored text for the upper-cased name from this instance's scripts store.
script=scripts.v(name.ToUpperInvariant());
}
 // Returns the stored text, or null when the name was null, empty or not present under its
 // upper-cased form.
 return script;
}
  /// <summary>
  /// True exactly when FindScript returns a non-null value for the name. It therefore inherits
  /// FindScript's rules: a null or empty name gives false, and matching ignores letter case. For
  /// example, HasScript("sys_connect.rsd") is true for the default catalog because
  /// "SYS_CONNECT.RSD" is one of its keys.
  /// </summary>
  public bool HasScript(string name){
 // Goes through FindScript rather than calling ContainsKey directly, so the null guard and
 // upper-casing are applied in one place.
 bool exists=FindScript(name)!=null;
 return exists;
}
  /// <summary>
  /// Builds an array of the names held in this instance's scripts store. The array length comes
  /// from scripts.o() and is fixed before the loop. Each value returned by the cursor is cast to
  /// string and written at the next index. For an instance whose catalog name was not found, the
  /// result depends on the fresh store it was given at construction.
  /// </summary>
  public string[] GetScriptNames(){
 // Cursor over this instance's store, obtained from scripts.p(), used in the loop below.
 EntryCursor cursor=scripts.p();
 // The array is sized once, from scripts.o(), before any name is read. C# fills a new string array
 // with nulls, so any slots the loop does not reach stay null.
 string[] names=new string[scripts.o()];
// Next write position. It increases by one after each name stored, so names land in the order the
// cursor yields them.
int index=0;
// Loops for as long as cursor.qs() returns true. If that happens more times than the array length,
// writing names[index] throws IndexOutOfRangeException.
while(cursor.qs())
{
// The explicit cast throws InvalidCastException if cursor.qO() returns a non-null value that is
// not a string. A null value passes the cast and is stored as null.
names[index++]=(string) cursor.qO();
}
 // Returns the filled array. Its length always equals the count read from scripts.o(), whatever
 // the number of loop passes.
 return names;
}
 /// <summary>
 /// Shortcut for GetCatalog("PayPal"). GetCatalog upper-cases that to "PAYPAL", the catalog key
 /// written by the static constructor. The instance returned therefore answers from the store that
 /// received the thirteen .RSD and three .RSB entries. Each call returns a new instance.
 /// </summary>
 public static ScriptCatalog GetDefault(){
 // Passes the mixed-case name, so the lookup depends on GetCatalog upper-casing it. Worked
 // example: "PayPal" becomes "PAYPAL", matching the key stored in the static constructor.
 ScriptCatalog catalog=GetCatalog("PayPal");
 // The result is never null, because GetCatalog always builds a new instance.
 return catalog;
}
 /// <summary>
 /// Returns a new ScriptCatalog for the named catalog. When the upper-cased name is present in
 /// catalogs, the instance's scripts field is set from catalogs.v for that key. Otherwise the
 /// instance keeps the fresh store from its field initializer, and the caller still gets a non-null
 /// object. A null name throws NullReferenceException at the ToUpper call, since there is no guard
 /// like the one in FindScript.
 /// </summary>
 public static ScriptCatalog GetCatalog(string name){
// Uses ToUpper, which follows the current culture, matching the call the static constructor used
// to build the "PAYPAL" key. Worked example: "paypal" and "PayPal" both become "PAYPAL".
string key=name.ToUpper();
// A new instance is built on every call through the private constructor, so separate callers do
// not share an instance object. Its field initializer has already assigned a fresh scripts store
// at this point.
ScriptCatalog catalog=new ScriptCatalog();
// Only a known catalog name replaces the instance's store. An unknown name such as "Other" leaves
// scripts as the store created for this instance.
if(catalogs.ContainsKey(key)){
// Sets this instance's scripts field from the catalog store, so FindScript, HasScript and
// GetScriptNames answer from the named catalog from now on.
catalog.scripts=catalogs.v(key);
}
// Returns the instance even when no catalog matched. Callers must use HasScript or a null check on
// FindScript to tell an unknown catalog from a missing script.
return catalog;
}
};
}
