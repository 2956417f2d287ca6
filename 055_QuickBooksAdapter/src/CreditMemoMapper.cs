/*
 * Builds the field-description markup for credit memo transactions and moves data between a
 * RequestContext and a CreditMemoRequest in both directions. The static constructor assembles the
 * output specs once, and GetTransactionFieldSpec appends GetLineItemFieldSpec to produce the input
 * spec. AddHeaderFields, AddLineItems and AddCustomFields copy caller inputs into the request.
 * AddLineItems behaves in one of two ways depending on whether VF() returns 0 or 1: the 0 path
 * only adds lines, while the 1 path adds, updates or deletes existing lines by line id and
 * item_behavior. ProcessOutput writes the results back to the context, either as one combined row
 * or as one row per line item or linked transaction.
 */
using System;

namespace QuickBooksAdapter {
/// <summary>
/// Uses many inherited BaseRequestBuilder members (t, W, s, d, f, g, l, K, VF, En, Y, A, VE, gin,
/// gip, H), so changes in the base class alter every spec string and mapping step here.
/// </summary>
internal class CreditMemoMapper:BaseRequestBuilder
{
	/// <summary>
	/// Public static and assigned only in the static constructor. OutputFields is built from it, so
	/// a later assignment here would not change OutputFields.
	/// </summary>
	public static string BaseOutputFields;
	/// <summary>
	/// Superset of BaseOutputFields. It adds gip, the status, terms, receivable, printing, credit
	/// and timestamp outputs, and ends with BaseRequestBuilder.H.
	/// </summary>
	public static string OutputFields;
	/// <summary>
	/// Runs once, before the type is first used. The order in which the parts are concatenated
	/// fixes the order of the output elements in both spec strings.
	/// </summary>
	static CreditMemoMapper()
	{
		// The five slots are joined strictly in index order when BaseOutputFields is assigned, so
		// moving a block to another slot reorders the spec.
		string[] parts=new string[5];
		// Header-level outputs. Names that end in # are the per-line fields; AddLineItems and
		// WriteLineItems use the same names without the # together with a row index.
		parts[0]="<output name=referencenumber            desc='Transaction reference number.'/>"+
				"<output name=id                       desc='The transaction ID.'/>"+
				"<output name=customername             desc='Customer name this transaction is recorded under.'/>"+
				"<output name=date                     desc='The transaction date.'/>"+
				"<output name=shipmethod               desc='The shipping method.'/>"+
				"<output name=shipdate                 desc='The shipping date.'/>"+
				"<output name=memo                     desc='A memo regarding this transaction.'/>"+
				"<output name=amount                   desc='Total amount for this transaction.'/>"+
				"<output name=fob                      desc='Freight on board.'/>"+
				"<output name=template                 desc='The name of an existing template to apply to the transaction.'/>"+
				"<output name=templateid               desc='The ID of an existing template to apply to the transaction.'/>"+
				"<output name=customersalestax         desc='Reference to sales tax information for the customer.'/>"+
				"<output name=customersalestaxid       desc='Reference to sales tax information for the customer.'/>"+
				"<output name=class                    desc='A reference to the class of transaction.'/>"+
				"<output name=classid                  desc='A reference to the class of transaction.'/>"+
				"<output name=exchangerate             desc='Indicates the exchange rate for the transaction.'/>"+
				"<output name=message                  desc='A message to the customer.'/>"+
				"<output name=salesrep                 desc='Reference to (initials of) sales rep.'/>";
		// Billing and shipping outputs both come from the inherited t, called with the same
		// CreditMemo type name and differing only in the prefix strings, so the two address blocks
		// stay parallel.
		parts[1] = t("billing", "CreditMemo", "billing ");
		parts[2] = t("shipping", "CreditMemo", "shipping ");
		// Tax totals followed by every per-line output, including the inventory site, serial and
		// lot fields that WriteLineItems fills from keyed request values.
		parts[3]="<output name=subtotal                 desc='The gross subtotal. This does not include tax/amount already paid.'/>"+
				"<output name=tax                      desc='Total sales tax applied to this transaction.'/>"+
				"<output name=taxitem                 desc='The agency or group sales tax is paid to.'/>"+
				"<output name=taxitemid               desc='The agency or group sales tax is paid to.'/>"+
				"<output name=taxpercent               desc='Percentage charged for sales tax.'/>"+
				"<output name=itemcount                desc='The count of line items.'/>"+
				"<output name=itemid#                  desc='The item ID.'/>"+
				"<output name=itemlineid#              desc='Identification number of the transaction line, used for Updates.'/>"+
				"<output name=itemname#                desc='The name of the item.'/>"+
				"<output name=itemgroup#               desc='The item group name. Reference to a group of line items this item is a part of.'/>"+
				"<output name=itemdescription#         desc='A description of the item.'/>"+
				"<output name=itemunitofmeasure#       desc='Unit of measure describing the Quantity.'/>"+
				"<output name=itemratepercent#         desc='A markup or discount percentage.'/>"+
				"<output name=itemclass#               desc='Reference to the class of the item.'/>"+
				"<output name=itemservicedate#         desc='For Items that represent a service, ServiceDate refers to the date of service.'/>"+
				"<output name=itemoverrideaccount#     desc='An account which will override the default account for the line item.'/>"+
				"<output name=itemquantity#            desc='The quantity of the Item or ItemGroup specified in this line.'/>"+
				"<output name=itemrate#                desc='The unit rate charged for this item. Enter in the form of dollars and cents (i.e. 1.00).'/>"+
				"<output name=itemtaxcode#             desc='Sales tax information for this item (taxable or non-taxable).'/>"+
				"<output name=itempricelevel#          desc='Item price level name. This must exist in QuickBooks (Price Level list).'/>"+
				"<output name=itemother1#              desc='Standard QuickBooks Custom Field available for transaction line items.'/>"+
				"<output name=itemother2#              desc='Standard QuickBooks Custom Field available for transaction line items.'/>"+
				"<output name=itemamount#              desc='Total amount for this item.'/>"+
				"<output name=iteminventorysiteid#     desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>"+
				"<output name=iteminventorysitename#   desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>"+
				"<output name=iteminventorysitelocationid#     desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/>"+
				"<output name=iteminventorysitelocationname#   desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/>"+
				"<output name=itemserialnumber#        desc='The serial number of this item. This needs QBXML version at least 11.0.'/>"+
				"<output name=itemlotnumber#           desc='The lot number of this item. This needs QBXML version at least 11.0.'/>";
		// The inherited gin block always closes the base spec, after the line-item outputs.
		parts[4] = gin;
		// Must be assigned before OutputFields, because the next statement reads it.
		BaseOutputFields = parts[0]+parts[1]+parts[2]+parts[3]+parts[4];
		// gip is inserted between the base block and the status fields. The trailing
		// BaseRequestBuilder.H is added last, so anything in it follows the editsequence output.
		OutputFields=BaseOutputFields+gip+
				"<output name=ispending                desc='Transaction status (whether this transaction has been completed or it is still pending).'/>"+
				"<output name=ponumber                 desc='The purchase order number.'/>"+
				"<output name=terms                    desc='The payment terms.'/>"+
				"<output name=termsid                  desc='The payment terms.'/>"+
				"<output name=accountsreceivable       desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>"+
				"<output name=accountsreceivableid     desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>"+
				"<output name=includelinkedtxns        desc='Indicates whether to include linked transactions in the response.'/>"+
				"<output name=istobeprinted            desc='Indicates whether or not the transaction is to be printed.'/>"+
				"<output name=istobeemailed            desc='Indicates whether or not the transaction is to be emailed.'/>"+
				"<output name=istaxincluded            desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>"+
				"<output name=creditremaining          desc='Remaining credit.'/>"+
				"<output name=duedate                  desc='Date when credit is due.'/>"+
				"<output name='txnnumber'              desc='The transaction number.' />"+
				"<output name=timecreated              desc='The time the creditmemo was created.'/>"+
				"<output name=timemodified             desc='The time the creditmemo was modified.'/>"+
				"<output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>"+
				BaseRequestBuilder.H;
	}
	/// <summary>
	/// Despite its name, this also returns header inputs: date, ship method and date, both
	/// addresses, memo, template, tax and sales rep. It then lists the per-line inputs. Because it
	/// is virtual, overriding it also changes what GetTransactionFieldSpec returns.
	/// </summary>
	protected internal virtual string GetLineItemFieldSpec()
	{
		string text;
		// Seven slots, joined in index order at the end of the method. Slots 4 and 5 may be empty
		// strings.
		string[] parts = new string[7];
		parts[0] = "<input name=date                 desc='Transaction date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format). Required when adding a transaction (Credit Memo, Invoice, etc.) using QuickBooks Online.'/>"+
				"<input name=shipmethod                   desc='Shipping method. This must exist in QuickBooks (in Ship Via List).'/>"+
				"<input name=shipdate                  desc='Shipping date (in in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>";
		// Billing and shipping inputs come from the inherited W with the same arguments that t
		// receives for the outputs.
		parts[1] = W("billing", "CreditMemo", "billing ");
		parts[2] = W("shipping", "CreditMemo", "shipping ");
		parts[3] = "<input name=memo                      desc='Memo regarding this transaction.'/>"+
				"<input name=fob                       desc='Freight on board.'/>"+
				"<input name=template                  desc='The name of an existing template to apply to the transaction.'/>"+
				"<input name=templateid                desc='The ID of an existing template to apply to the transaction.'/>"+
				"<input name=customersalestax          desc='Reference to sales tax information for the customer.'/>"+
				"<input name=customersalestaxid        desc='Reference to sales tax information for the customer.'/>"+
				"<input name=class                     desc='A reference to the class of transaction.'/>"+
				"<input name=classid                   desc='A reference to the class of transaction.'/>"+
				"<input name=exchangerate              desc='Indicates the exchange rate for the transaction.'/>"+
				"<input name=taxitem                   desc='The agency or group sales tax is paid to.'/>"+
				"<input name=taxitemid                 desc='The agency or group sales tax is paid to.'/>"+
				"<input name=message                   desc='Message to vendor/customer to appear in the invoice/salesreceipt/creditmemo. This must exist in QuickBooks (in Customer Message list).'/>"+
				"<input name=messageid                 desc='Message to vendor/customer to appear in the invoice/salesreceipt/creditmemo. This must exist in QuickBooks (in Customer Message list).'/>"+
				"<input name=salesrep                  desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>"+
				"<input name=salesrepid                desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>"+
				"<input name=itemname#                 desc='Item name. Item must exist in QuickBooks (in Item list). For item group, leave empty.'/>"+
				"<input name=itemid#                   desc='Item id. Item must exist in QuickBooks (in Item list). For item group, leave empty.'/>"+
				"<input name=itemgroup#                desc='Item group name. Reference to a group of line items.'/>"+
				"<input name=itemgroupid#              desc='Item group id. Reference to a group of line items.'/>"+
				"<input name=itemdescription#          desc='A description of the item.'/>"+
				"<input name=itemunitofmeasure#        desc='Unit of measure describing the Quantity.'/>"+
				"<input name=itemratepercent#          desc='A markup or discount percentage.'/>"+
				"<input name=itemclass#                desc='Reference to the class of the item.'/>"+
				"<input name=itemclassid#              desc='Reference to the class of the item.'/>"+
				"<input name=itemservicedate#          desc='For Items that represent a service, ServiceDate refers to the date of service.'/>"+
				"<input name=itemoverrideaccount#      desc='An account which will override the default account for the line item.'/>"+
				"<input name=itemrate#                 desc='The unit rate charged for this item. Enter in the form of dollars and cents (i.e. 1.00).'/>"+
				"<input name=itemamount#               desc='This property represents the total amount of a transaction line. Enter in the form of dollars and cents (i.e. 1.00).'/>"+
				"<input name=iteminventorysiteid#      desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>"+
				"<input name=iteminventorysitename#    desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>"+
				"<input name=iteminventorysitelocationid#     desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/>"+
				"<input name=iteminventorysitelocationname#   desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/>"+
				"<input name=itemserialnumber#         desc='The serial number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>"+
				"<input name=itemlotnumber#            desc='The lot number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>"+
				"<input name=itemtaxcode#              desc='Item tax code name (TAX or NON or any other custom tax code the user has defined in QuickBooks).'/>"+
				"<input name=itemtaxcodeid#            desc='Item tax code id.'/>"+
				"<input name=itempricelevel#           desc='Item price level name. This must exist in QuickBooks (Price Level list).'/>"+
				"<input name=itempricelevelid#         desc='Item price level name. This must exist in QuickBooks (Price Level list).'/>"+
				"<input name=itemother1#               desc='Standard QuickBooks Custom Field available for transaction line items.'/>"+
				"<input name=itemother2#               desc='Standard QuickBooks Custom Field available for transaction line items.'/>";
		// itemlineid and item_behavior are listed only when VF() returns 1. That is the same
		// condition under which AddLineItems requires item_behavior on every row and uses
		// itemlineid to find existing lines. VF() is called once for each slot, so both calls must
		// agree.
		parts[4] = ((VF() == 1) ? ("<input name=itemlineid#      desc='Identification number of the transaction line, used for Updates.' />") : (""));
		parts[5] = ((VF() == 1) ? ("<input name=item_behavior#    desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>") : (""));
		// itemquantity is always the last input, whatever VF() returns.
		parts[6] = "<input name=itemquantity#             desc='The quantity of the Item or ItemGroup specified in this line.'/>";
		text = parts[0]+parts[1]+parts[2]+parts[3]+parts[4]+parts[5]+parts[6];
		return text;
	}
	/// <summary>
	/// Transaction-level inputs (terms, receivable account, flags, due date, customFieldMode) come
	/// first, followed by the full result of GetLineItemFieldSpec. The customFieldMode value is
	/// what WriteLineItems later passes to g for group lines.
	/// </summary>
	protected internal virtual string GetTransactionFieldSpec()
	{
		string text = "<input name=ponumber             desc='The purchase order number.'/>"+
				"<input name=terms                     desc='Terms of payment, predefined within QuickBooks (in Terms List).'/>"+
				"<input name=termsid                   desc='Terms of payment, predefined within QuickBooks (in Terms List).'/>"+
				"<input name=accountsreceivable        desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>"+
				"<input name=accountsreceivableid      desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>"+
				"<input name=includelinkedtxns         desc='Indicates whether to include linked transactions in the response.'/>"+
				"<input name=istobeprinted             desc='Indicates whether or not the transaction is to be printed.'/>"+
				"<input name=istobeemailed             desc='Indicates whether or not the transaction is to be emailed.'/>"+
				"<input name=istaxincluded             desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>"+
				"<input name=duedate                   desc='Date when credit is due (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>"+
				"<input name=ispending                 desc='Boolean indicating the transaction status (whether this transaction has been completed or it is still pending).'/>"+
				"<input name=customFieldMode           desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>"+
				GetLineItemFieldSpec();
		return text;
	}
	/// <summary>
	/// Instances carry no state of their own here. The spec strings are static and already built by
	/// the static constructor.
	/// </summary>
	public CreditMemoMapper()
	{
	}
	/// <summary>
	/// Copies header inputs from the context into the request. Some fields are skipped only when
	/// context.DZ returns null, while others are skipped whenever StringHelper2.No reports true.
	/// With the null-only checks, an empty string is still forwarded to the request.
	/// </summary>
	protected internal void AddHeaderFields(RequestContext context, CreditMemoRequest request)
	{
		// Both start as empty strings so that the combined check below still works when neither
		// customername nor customerid was supplied.
		string customerName = "";
		string customerId = "";
		bool skip;
		string queryText;
		string connection;
		skip = StringHelper2.No(context.DZ("customername"));
		if (!skip)
		{
			customerName = context.DZ("customername");
			// The name and the id are each handed to the request independently. Both calls run
			// when both inputs are present.
			request.u(customerName);
		}
		skip = StringHelper2.No(context.DZ("customerid"));
		if (!skip)
		{
			customerId = context.DZ("customerid");
			request.O(customerId);
		}
		// A customer query is built only when at least one of the two values passed the earlier
		// checks.
		skip = StringHelper2.No(customerName) && StringHelper2.No(customerId);
		if (!skip)
		{
			CustomerQueryBuilder customerQuery = new CustomerQueryBuilder();
			// The key for this lookup is produced at run time by tu.BO. Whatever context.DZ
			// returns for it is passed to Ya.
			queryText = context.DZ(tu.BO("幠䵡浺㉤䭡"));
			customerQuery.Ya(queryText);
			// Two fixed setting strings go to Ys in this order before any connection or lookup
			// value is applied.
			customerQuery.Ys("IgnoreQBOEWarnings=True");
			customerQuery.Ys("EnforceMaxLength=False");
			// The conn input is forwarded to YE only when StringHelper2.No reports false for it,
			// so an absent connection leaves the builder as configured so far.
			connection = context.DZ("conn");
			skip = StringHelper2.No(connection);
			if (!skip)
			{
				customerQuery.YE(connection);
			}
			// En runs after the settings and connection are applied and before the name or id is
			// set on the query.
			En(context, customerQuery);
			// When both a name and an id were given, only the name reaches the query. The id is
			// used only when the name is absent.
			skip = StringHelper2.No(customerName);
			if (!skip)
			{
				customerQuery.Ym(customerName);
			}
			else
			{
				customerQuery.Yt(customerId);
			}
			// The query's f() and wd() results go to request.g and request.lV. These calls come
			// before the unconditional g and lV calls that follow, which receive s(...) built from
			// request.c() and request.nP().
			request.g(customerQuery.f());
			request.lV(customerQuery.wd());
		}
		// Runs whether or not a customer was given. The billing and shipping inputs are combined
		// through s with whatever request.c() and request.nP() currently return.
		request.g(s(context, "billing", request.c()));
		request.lV(s(context, "shipping", request.nP()));
		skip = context.DZ("accountsreceivable") == null;
		if (!skip)
		{
			request.A(context.DZ("accountsreceivable"));
		}
		skip = context.DZ("accountsreceivableid") == null;
		if (!skip)
		{
			request.l(context.DZ("accountsreceivableid"));
		}
		// Boolean-style inputs such as istobeprinted, includelinkedtxns and ispending are
		// converted by BoolFormatter.f. They are skipped when StringHelper2.No reports true.
		skip = StringHelper2.No(context.DZ("istobeprinted"));
		if (!skip)
		{
			request.wl(BoolFormatter.f(context.DZ("istobeprinted")));
		}
		skip = StringHelper2.No(context.DZ("istobeemailed"));
		if (!skip)
		{
			// istobeemailed is passed as an "IsToBeEmailed=value" string, with the value first run
			// through StringHelper2.sT with a false default. WriteHeaderOutput reads it back by
			// calling request.lu with just the name.
			request.lu(string.Concat("IsToBeEmailed=", StringHelper2.sT(context.DZ("istobeemailed"), false)));
		}
		skip = StringHelper2.No(context.DZ("includelinkedtxns"));
		if (!skip)
		{
			request.wS(BoolFormatter.f(context.DZ("includelinkedtxns")));
		}
		// Unlike istobeemailed, istaxincluded is skipped only on null, so an empty value still
		// produces "IsTaxIncluded=" followed by what sT returns.
		skip = context.DZ("istaxincluded") == null;
		if (!skip)
		{
			request.lu(string.Concat("IsTaxIncluded=", StringHelper2.sT(context.DZ("istaxincluded"), false)));
		}
		skip = context.DZ("taxitem") == null;
		if (!skip)
		{
			request.lp(context.DZ("taxitem"));
		}
		skip = context.DZ("taxitemid") == null;
		if (!skip)
		{
			request.lt(context.DZ("taxitemid"));
		}
		skip = context.DZ("referencenumber") == null;
		if (!skip)
		{
			request.lH(context.DZ("referencenumber"));
		}
		skip = StringHelper2.No(context.DZ("ispending"));
		if (!skip)
		{
			request.ww(BoolFormatter.f(context.DZ("ispending")));
		}
		skip = context.DZ("date") == null;
		if (!skip)
		{
			// The date, ship date and due date all pass through BaseRequestBuilder.s before
			// reaching the request. The formats listed in the input spec are what callers are told
			// to send.
			request.ly(BaseRequestBuilder.s(context.DZ("date")));
		}
		skip = context.DZ("shipdate") == null;
		if (!skip)
		{
			request.lC(BaseRequestBuilder.s(context.DZ("shipdate")));
		}
		skip = context.DZ("duedate") == null;
		if (!skip)
		{
			request.d(BaseRequestBuilder.s(context.DZ("duedate")));
		}
		skip = context.DZ("shipmethod") == null;
		if (!skip)
		{
			request.lf(context.DZ("shipmethod"));
		}
		skip = context.DZ("shipmethodid") == null;
		if (!skip)
		{
			request.lO(context.DZ("shipmethodid"));
		}
		skip = context.DZ("terms") == null;
		if (!skip)
		{
			request.lr(context.DZ("terms"));
		}
		skip = context.DZ("termsid") == null;
		if (!skip)
		{
			request.lX(context.DZ("termsid"));
		}
		skip = context.DZ("memo") == null;
		if (!skip)
		{
			request.lb(context.DZ("memo"));
		}
		skip = context.DZ("template") == null;
		if (!skip)
		{
			// Template, customer sales tax, class, exchange rate and FOB values are concatenated
			// raw after their "Name=" prefixes, with no conversion. For example, class "Retail"
			// becomes "ClassName=Retail".
			request.lu("TemplateName=" + context.DZ("template"));
		}
		skip = context.DZ("templateid") == null;
		if (!skip)
		{
			request.lu("TemplateId=" + context.DZ("templateid"));
		}
		skip = context.DZ("customersalestax") == null;
		if (!skip)
		{
			request.lu("CustomerSalesTaxName=" + context.DZ("customersalestax"));
		}
		skip = context.DZ("customersalestaxid") == null;
		if (!skip)
		{
			request.lu("CustomerSalesTaxId=" + context.DZ("customersalestaxid"));
		}
		skip = context.DZ("class") == null;
		if (!skip)
		{
			request.lu("ClassName=" + context.DZ("class"));
		}
		skip = context.DZ("classid") == null;
		if (!skip)
		{
			request.lu("ClassId=" + context.DZ("classid"));
		}
		skip = context.DZ("exchangerate") == null;
		if (!skip)
		{
			request.lu("ExchangeRate=" + context.DZ("exchangerate"));
		}
		skip = context.DZ("fob") == null;
		if (!skip)
		{
			request.lu("FOB=" + context.DZ("fob"));
		}
		skip = context.DZ("ponumber") == null;
		if (!skip)
		{
			request.lQ(context.DZ("ponumber"));
		}
		skip = context.DZ("message") == null;
		if (!skip)
		{
			// Message and message id are independent calls, so both are applied when both are
			// present.
			request.t(context.DZ("message"));
		}
		skip = context.DZ("messageid") == null;
		if (!skip)
		{
			request.f(context.DZ("messageid"));
		}
		skip = context.DZ("salesrep") == null;
		if (!skip)
		{
			request.lM(context.DZ("salesrep"));
		}
		skip = context.DZ("salesrepid") == null;
		if (!skip)
		{
			request.lg(context.DZ("salesrepid"));
		}
	}
	/// <summary>
	/// Applies per-line inputs. When VF() returns 1, existing lines are matched by itemlineid and
	/// changed according to item_behavior. When VF() returns 0, every row is added as a new line.
	/// For any other VF() value, rowCount stays 0 and nothing is done. Errors are thrown through
	/// QueryErrorFactory.CreateBadRequest with code "500".
	/// </summary>
	protected internal void AddLineItems(RequestContext context, CreditMemoRequest request)
	{
		// Holds the line ids present before any change. The deleteabsentlines step compares this
		// snapshot with the ids that were touched.
		string[] existingLineIds = null;
		// Collects a LineItemRecord for each existing group line. These are re-applied to the
		// request after all rows are processed.
		LineItemList groupLines = new LineItemList();
		// The line count before any change. It is needed later to reject a request that leaves
		// zero lines when there were some before.
		int originalCount = request.O();
		int rowCount = 0;
		int index;
		int position;
		int lineIndex;
		int lineCount;
		LineItemRecord groupLine;
		IStringStore store;
		string[] itemKeys;
		string updatedLineIds;
		string lineId, itemName, itemId, itemGroup, itemGroupId, description, unitOfMeasure, ratePercent, itemClass, itemClassId, serviceDate, overrideAccount, overrideAccountId, rate, amount, taxCode, taxCodeId, priceLevel, priceLevelId, other1, other2, quantity, inventorySiteId, inventorySiteName, inventorySiteLocationId, inventorySiteLocationName, serialNumber, lotNumber, behavior;
		bool isGroup;
		double rateValue, quantityValue;
		string customFields, openTag, closeTag, lineXml;
		string groupLineId, deleteTargets, existingLineId;
		// Update path. The snapshot and group records must be taken here, before any row changes
		// the request's lines.
		bool skip = !(VF() == 1);
		if (!skip)
		{
			existingLineIds = new string[request.O()];
			for (index = 0; index < request.O(); index++)
			{
				existingLineIds[index] = request.wO(index);
				// A line with a value from wH is wrapped into a LineItemRecord (B(1), Ju(ni()),
				// Ja(wQ(index))) for later re-application. Otherwise, a line with a rate percent
				// adds a "LineItems[i].ResetRatePercent" entry, for example
				// "LineItems[2].ResetRatePercent" for index 2.
				skip = StringHelper2.No(request.wH(index));
				if (!skip)
				{
					groupLine = new LineItemRecord();
					groupLine.B(1);
					groupLine.Ju(request.ni());
					groupLine.Ja(request.wQ(index));
					groupLines.Add(groupLine);
				}
				else
				{
					skip = StringHelper2.No(request.wX(index));
					if (!skip)
					{
						request.lu(string.Concat("LineItems[", index, "].ResetRatePercent"));
					}
				}
			}
			// In this path the number of rows processed is whatever context.DV returns for
			// item_behavior.
			rowCount = context.DV("item_behavior");
		}
		else
		{
			// Add-only path. The row count is the largest bN value over all keys that store.bU
			// returns for the "item*" pattern.
			skip = !(VF() == 0);
			if (!skip)
			{
				store = context.Fa();
				itemKeys = store.bU("item*");
				rowCount = 0;
				for (index = 0; index < itemKeys.Length; index++)
				{
					// Keeps the running maximum starting from 0. For example, values 2 for one key
					// and 3 for another give rowCount 3, and if every value is 0 or less, no rows
					// are processed.
					skip = store.bN(itemKeys[index]) <= rowCount;
					if (!skip)
					{
						rowCount = store.bN(itemKeys[index]);
					}
				}
				// request.f() is called once, before any row is added in this path.
				request.f();
			}
		}
		// Comma-terminated list of the line ids that were touched, for example "5,7,". The
		// absent-line check searches it.
		updatedLineIds = "";
		for (index = 0; index < rowCount; index++)
		{
			lineId = context.yb("itemlineid", index);
			itemName = context.yb("itemname", index);
			itemId = context.yb("itemid", index);
			itemGroup = context.yb("itemgroup", index);
			itemGroupId = context.yb("itemgroupid", index);
			description = context.yb("itemdescription", index);
			unitOfMeasure = context.yb("itemunitofmeasure", index);
			ratePercent = context.yb("itemratepercent", index);
			itemClass = context.yb("itemclass", index);
			itemClassId = context.yb("itemclassid", index);
			serviceDate = context.yb("itemservicedate", index);
			overrideAccount = context.yb("itemoverrideaccount", index);
			overrideAccountId = context.yb("itemoverrideaccountid", index);
			rate = context.yb("itemrate", index);
			// A rate ending in % is passed to StringHelper.g with start 0 and end Length - 1. For
			// "15%" those arguments are 0 and 2.
			skip = StringHelper2.No(rate) || !rate.EndsWith("%");
			if (!skip)
			{
				rate = StringHelper.g(rate, 0, rate.Length - 1);
			}
			amount = context.yb("itemamount", index);
			taxCode = context.yb("itemtaxcode", index);
			taxCodeId = context.yb("itemtaxcodeid", index);
			priceLevel = context.yb("itempricelevel", index);
			priceLevelId = context.yb("itempricelevelid", index);
			other1 = context.yb("itemother1", index);
			other2 = context.yb("itemother2", index);
			quantity = context.yb("itemquantity", index);
			inventorySiteId = context.yb("iteminventorysiteid", index);
			inventorySiteName = context.yb("iteminventorysitename", index);
			inventorySiteLocationId = context.yb("iteminventorysitelocationid", index);
			inventorySiteLocationName = context.yb("iteminventorysitelocationname", index);
			serialNumber = context.yb("itemserialnumber", index);
			lotNumber = context.yb("itemlotnumber", index);
			behavior = context.yb("item_behavior", index);
			// By default, row i writes to line i. ADD moves this to the end of the current lines,
			// and UPDATE or DELETE moves it to the line with the matching id.
			lineIndex = index;
			skip = !(VF() == 1);
			if (!skip)
			{
				// In the update path, every row must carry item_behavior. A missing one aborts the
				// whole call before any later row is handled.
				skip = !StringHelper2.No(behavior);
				if (!skip)
				{
					throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", new object[] { "item_behavior" });
				}
				// Rows that name a group or carry a line id are offered to f with groupLines. When
				// f returns true, the row gets no further processing in this loop.
				skip = StringHelper2.No(itemGroup) && StringHelper2.No(itemGroupId) && StringHelper2.No(lineId);
				if (!skip)
				{
					skip = !f(groupLines, 1, context, index);
					if (!skip)
					{
						continue;
					}
				}
				// ADD takes the line count before request.d() is called as the new line's index.
				// With 3 existing lines, the new line is index 3 and its id is set to "-1".
				skip = !behavior.ToUpper().Equals("ADD");
				if (!skip)
				{
					lineId = "-1";
					lineIndex = request.O();
					request.d();
				}
				else
				{
					// Any behavior other than ADD needs a line id. The id is recorded as touched
					// and then searched for linearly among the current lines.
					skip = StringHelper2.No(lineId);
					if (!skip)
					{
						updatedLineIds = updatedLineIds + lineId + ",";
						for (position = 0; position < request.O(); position++)
						{
							skip = !lineId.Equals(request.wO(position));
							if (!skip)
							{
								lineIndex = position;
								break;
							}
						}
						// The search loop ends with position equal to the count only when no line
						// matched, because a match breaks out earlier.
						skip = !(position == request.O());
						if (!skip)
						{
							throw QueryErrorFactory.CreateBadRequest("500", "The line item of lineid {0} can not be found.", new object[] { lineId });
						}
					}
					else
					{
						throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", new object[] { "itemlineid" });
					}
				}
				// DELETE passes the matched index to wb and skips every field assignment for this
				// row.
				skip = !behavior.ToUpper().Equals("DELETE");
				if (!skip)
				{
					request.wb(lineIndex);
					continue;
				}
				// UPDATE fills null item and group inputs from the existing line, so the group or
				// item choice below reflects current values. Empty strings are not replaced.
				skip = !behavior.ToUpper().Equals("UPDATE");
				if (!skip)
				{
					skip = !(itemGroup == null);
					if (!skip)
					{
						itemGroup = request.wg(lineIndex);
					}
					skip = !(itemGroupId == null);
					if (!skip)
					{
						itemGroupId = request.wH(lineIndex);
					}
					skip = !(itemName == null);
					if (!skip)
					{
						itemName = request.wC(lineIndex);
					}
					skip = !(itemId == null);
					if (!skip)
					{
						itemId = request.wM(lineIndex);
					}
				}
				// Also reached by behaviors other than ADD, DELETE and UPDATE once a matching line
				// id is found, so such rows still have their fields applied.
				request.O(lineIndex, lineId);
			}
			else
			{
				// In the add-only path, request.d() runs once per row and lineIndex stays equal to
				// the row index.
				skip = !(VF() == 0);
				if (!skip)
				{
					request.d();
				}
			}
			// A group name or id makes the row a group row. A group row sets only the group
			// reference, quantity and unit of measure.
			isGroup = false;
			skip = StringHelper2.No(itemGroup) && StringHelper2.No(itemGroupId);
			if (!skip)
			{
				isGroup = true;
			}
			else
			{
				skip = StringHelper2.No(itemName) && StringHelper2.No(itemId);
				if (!skip)
				{
					isGroup = false;
				}
			}
			skip = StringHelper2.No(quantity);
			if (!skip)
			{
				// Quantity goes through fB with 5 and amount goes through fB with 2, as the second
				// argument.
				request.kB(lineIndex, BaseRequestBuilder.fB(quantity, 5));
			}
			// Optional fields are gated by the inherited d rather than by StringHelper2.No.
			skip = !d(unitOfMeasure);
			if (!skip)
			{
				request.dC(lineIndex, unitOfMeasure);
			}
			skip = !isGroup;
			if (!skip)
			{
				skip = StringHelper2.No(itemGroup);
				if (!skip)
				{
					// Both the group name and the group id go to request.i, so when both are given
					// the id call runs last.
					request.i(lineIndex, itemGroup);
				}
				skip = StringHelper2.No(itemGroupId);
				if (!skip)
				{
					request.i(lineIndex, itemGroupId);
				}
			}
			else
			{
				skip = StringHelper2.No(itemName);
				if (!skip)
				{
					request.f(lineIndex, itemName);
				}
				skip = StringHelper2.No(itemId);
				if (!skip)
				{
					request.B(lineIndex, itemId);
				}
				skip = !d(description);
				if (!skip)
				{
					request.W(lineIndex, description);
				}
				skip = !d(itemClass);
				if (!skip)
				{
					request.u(lineIndex, itemClass);
				}
				skip = !d(itemClassId);
				if (!skip)
				{
					request.s(lineIndex, itemClassId);
				}
				skip = !d(serviceDate);
				if (!skip)
				{
					request.dV(lineIndex, BaseRequestBuilder.s(serviceDate));
				}
				skip = !d(overrideAccount);
				if (!skip)
				{
					request.ku(lineIndex, overrideAccount);
				}
				skip = !d(overrideAccountId);
				if (!skip)
				{
					request.ks(lineIndex, overrideAccountId);
				}
				// An amount is applied only when no rate percent is given on the same row.
				skip = StringHelper2.No(amount) || !StringHelper2.No(ratePercent);
				if (!skip)
				{
					request.q(lineIndex, BaseRequestBuilder.fB(amount, 2));
				}
				skip = !d(taxCode);
				if (!skip)
				{
					request.dd(lineIndex, taxCode);
				}
				skip = !d(taxCodeId);
				if (!skip)
				{
					request.dk(lineIndex, taxCodeId);
				}
				skip = !d(other1);
				if (!skip)
				{
					request.kd(lineIndex, other1);
				}
				skip = !d(other2);
				if (!skip)
				{
					request.kq(lineIndex, other2);
				}
				skip = !d(inventorySiteId);
				if (!skip)
				{
					// Inventory, serial and lot values are passed as keyed strings such as
					// "LineItems[2].InventorySiteId=value" for lineIndex 2. WriteLineItems reads
					// the same keys back using its own loop index.
					request.lu(string.Concat("LineItems[", lineIndex, "].InventorySiteId=", inventorySiteId));
				}
				skip = !d(inventorySiteName);
				if (!skip)
				{
					request.lu(string.Concat("LineItems[", lineIndex, "].InventorySiteName=", inventorySiteName));
				}
				skip = !d(inventorySiteLocationId);
				if (!skip)
				{
					request.lu(string.Concat("LineItems[", lineIndex, "].InventorySiteLocationId=", inventorySiteLocationId));
				}
				skip = !d(inventorySiteLocationName);
				if (!skip)
				{
					request.lu(string.Concat("LineItems[", lineIndex, "].InventorySiteLocationName=", inventorySiteLocationName));
				}
				skip = !d(serialNumber);
				if (!skip)
				{
					request.lu(string.Concat("LineItems[", lineIndex, "].SerialNumber=", serialNumber));
				}
				skip = !d(lotNumber);
				if (!skip)
				{
					request.lu(string.Concat("LineItems[", lineIndex, "].LotNumber=", lotNumber));
				}
				// Only the first present pricing input is used: rate, then rate percent, then
				// price level name, then price level id. For example, an empty rate with a rate
				// percent of "10" sends 10 through kO and ignores any price level.
				skip = StringHelper2.No(rate);
				if (!skip)
				{
					request.kf(lineIndex, BaseRequestBuilder.fB(rate, 5));
				}
				else
				{
					skip = StringHelper2.No(ratePercent);
					if (!skip)
					{
						request.kO(lineIndex, BaseRequestBuilder.fB(ratePercent, 5));
					}
					else
					{
						skip = StringHelper2.No(priceLevel);
						if (!skip)
						{
							request.ki(lineIndex, priceLevel);
						}
						else
						{
							skip = StringHelper2.No(priceLevelId);
							if (!skip)
							{
								request.kW(lineIndex, priceLevelId);
							}
						}
					}
				}
			}
			// When an UPDATE row gives neither amount nor rate percent, the amount is recomputed
			// from the stored rate and quantity read through g. For example, 2.5 times 4 gives 10,
			// formatted by fA with 2. Because the VF() test comes first, behavior is never
			// upper-cased on the add-only path, where it may be null.
			skip = VF() != 1 || !behavior.ToUpper().Equals("UPDATE") || !StringHelper2.No(amount) || !StringHelper2.No(ratePercent);
			if (!skip)
			{
				rateValue = 0d;
				quantityValue = 0d;
				rateValue = g(request.wp(lineIndex));
				quantityValue = g(request.wt(lineIndex));
				skip = !(rateValue >= 0d) || !(quantityValue >= 0d);
				if (!skip)
				{
					request.q(lineIndex, BaseRequestBuilder.fA(rateValue * quantityValue, 2));
				}
			}
			// Add-only path. When K returns custom fields for the row, the line markup is rebuilt.
			// The text between the first ">" and the last "<" is wrapped in a CreditMemoLineAdd
			// tag, or a CreditMemoLineGroupAdd tag for group rows, with the custom fields placed
			// before the closing tag.
			skip = !(VF() == 0);
			if (!skip)
			{
				customFields = K(context, "ItemCustomFields", index);
				skip = StringHelper2.No(customFields);
				if (!skip)
				{
					openTag = isGroup ? "<CreditMemoLineGroupAdd>" : "<CreditMemoLineAdd>";
					closeTag = isGroup ? "</CreditMemoLineGroupAdd>" : "</CreditMemoLineAdd>";
					lineXml = request.wQ(index);
					// For "<L><A>1</A></L>", the positions passed to StringHelper.g are 3 (after
					// the first ">") and 11 (the last "<").
					request.d(index, openTag + StringHelper.g(lineXml, lineXml.IndexOf(">") + 1, lineXml.LastIndexOf("<")) + customFields + closeTag);
				}
			}
		}
		skip = !(VF() == 1);
		if (!skip)
		{
			// Re-applies the saved group records. A record whose g() returns "-1" is placed at the
			// end after request.d(). Otherwise, its id is marked as touched and its d() value
			// replaces the line with the same id.
			for (index = 0; index < groupLines.VX(); index++)
			{
				lineCount = request.O();
				groupLine = (LineItemRecord)groupLines.f(index);
				groupLineId = groupLine.g();
				skip = !groupLineId.Equals("-1");
				if (!skip)
				{
					request.d();
					request.d(lineCount, groupLine.d());
				}
				else
				{
					updatedLineIds = updatedLineIds + groupLineId + ",";
					for (position = 0; position < lineCount; position++)
					{
						skip = !groupLineId.Equals(request.wO(position));
						if (!skip)
						{
							request.d(position, groupLine.d());
							break;
						}
					}
				}
			}
			// Runs only when deleteabsentlines, lower-cased, contains "creditmemolineitems". Each
			// line from the snapshot whose id was not touched is then found and passed to wb.
			skip = VF() != 1 || StringHelper2.No(context.DZ("deleteabsentlines"));
			if (!skip)
			{
				deleteTargets = context.DZ("deleteabsentlines").ToLower();
				skip = !deleteTargets.Contains("creditmemolineitems");
				if (!skip)
				{
					for (index = 0; index < existingLineIds.Length; index++)
					{
						existingLineId = existingLineIds[index];
						// A leading comma is added so that whole ids are matched. With ",5,7,",
						// the id 7 matches ",7," and is kept, while the id 3 matches nothing and
						// is deleted. An id 1 would not match inside ",11,".
						skip = !(("," + updatedLineIds).IndexOf("," + existingLineId + ",") == -1);
						if (!skip)
						{
							for (position = 0; position < request.O(); position++)
							{
								skip = !existingLineId.Equals(request.wO(position));
								if (!skip)
								{
									request.wb(position);
									break;
								}
							}
						}
					}
				}
			}
			// Rejects the result only when the transaction had lines before and now has none. A
			// credit memo that started with zero lines may stay at zero.
			skip = VF() != 1 || request.O() != 0 || originalCount == 0;
			if (!skip)
			{
				throw QueryErrorFactory.CreateBadRequest("500", "You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.", new object[0]);
			}
		}
	}
	/// <summary>
	/// Always adds the IncludeRetElements setting. When the customfield_name count is positive, lN
	/// receives request.ne() before the loop, and it receives it again after the loop if at least
	/// one named field was applied. Rows with a blank name are skipped, and a null value is sent as
	/// "".
	/// </summary>
	protected internal void AddCustomFields(RequestContext context, CreditMemoRequest request)
	{
		int fieldCount = context.DV("customfield_name");
		bool hasFields = false;
		request.lu("IncludeRetElements=TxnID,EditSequence,DataExtRet");
		int index;
		string fieldName, fieldValue;
		bool skip = fieldCount <= 0;
		if (!skip)
		{
			request.lN(request.ne());
		}
		for (index = 0; index < fieldCount; index++)
		{
			fieldName = context.yb("customfield_name", index);
			skip = StringHelper2.No(fieldName);
			if (!skip)
			{
				fieldValue = context.yb("customfield_value", index);
				fieldValue = fieldValue == null ? "" : fieldValue;
				request.dM(fieldName, fieldValue);
				hasFields = true;
			}
		}
		skip = !hasFields;
		if (!skip)
		{
			request.lN(request.ne());
		}
		skip = !(VF() == 1);
		if (!skip)
		{
			// The inherited W with the context and request is called only when VF() returns 1,
			// after all custom fields are set.
			W(context, request);
		}
	}
	/// <summary>
	/// Passes an empty set, which WriteHeaderOutput treats as "write every field".
	/// </summary>
	protected internal void ProcessTransaction(RequestContext context, CreditMemoRequest request)
	{
		ProcessWithExclusions(context, request, new StringSet<string>());
	}
	/// <summary>
	/// Starts with an empty nextRow value, which each emitted row writes to rows@next.
	/// </summary>
	protected internal void ProcessWithExclusions(RequestContext context, CreditMemoRequest request, StringSet<string> exclusions)
	{
		ProcessOutput(context, request, "", exclusions);
	}
	/// <summary>
	/// Calls Y first. outputitem "lineitem" emits one row per line or group member, and "linkedtxn"
	/// emits one row per linked transaction. Any other value, including none, emits a single row
	/// with the header, line items and linked transactions. Every exception, including errors
	/// raised by the writers, is rethrown wrapped in ProcessingException.
	/// </summary>
	protected internal void ProcessOutput(RequestContext context, CreditMemoRequest request, string nextRow, StringSet<string> exclusions)
	{
		try
		{
			Y(context, null, request.nc());
			string outputItem = context.DZ("outputitem");
			bool skip = StringHelper2.No(outputItem) || !outputItem.Equals("lineitem");
			if (!skip)
			{
				WriteLineItems(context, request, true, nextRow, exclusions);
			}
			else
			{
				skip = StringHelper2.No(outputItem) || !outputItem.Equals("linkedtxn");
				if (!skip)
				{
					WriteLinkedTransactions(context, request, true, nextRow, exclusions);
				}
				else
				{
					WriteHeaderOutput(context, request, exclusions);
					WriteLineItems(context, request, false, nextRow, exclusions);
					WriteLinkedTransactions(context, request, false, nextRow, exclusions);
					// In combined mode, rows@next and FI run only once, after all three writers
					// have filled the same row.
					context.yw("rows@next", nextRow);
					context.FI();
				}
			}
		}
		catch (System.Exception ex)
		{
			throw new ProcessingException(ex);
		}
	}
	/// <summary>
	/// Despite the parameter name, a non-empty set acts as an include list: a gated field is
	/// written only when its element name is in the set. An empty set writes every gated field. For
	/// example, {"TxnID","Memo"} writes id and memo plus the ungated includelinkedtxns, and the
	/// final A call still runs.
	/// </summary>
	private void WriteHeaderOutput(RequestContext context, CreditMemoRequest request, StringSet<string> exclusions)
	{
		int exclusionCount = exclusions.l();
		int transactionCount, itemCount;
		string itemAggregate;
		int index;
		bool skip = exclusionCount != 0 && !exclusions.Contains("ARAccountRef");
		if (!skip)
		{
			context.yw("accountsreceivableid", request.l());
			context.yw("accountsreceivable", request.n());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("CustomerRef");
		if (!skip)
		{
			context.yw("customerid", request.i());
			context.yw("customername", request.K());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("ShipMethodRef");
		if (!skip)
		{
			context.yw("shipmethodid", request.nK());
			context.yw("shipmethod", request.nQ());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("TermsRef");
		if (!skip)
		{
			context.yw("termsid", request.nf());
			context.yw("terms", request.na());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("CustomerMsgRef");
		if (!skip)
		{
			context.yw("messageid", request.v());
			context.yw("message", request.Y());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("ItemSalesTaxRef");
		if (!skip)
		{
			context.yw("taxitemid", request.nt());
			context.yw("taxitem", request.nW());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("TemplateRef");
		if (!skip)
		{
			context.yw("templateid", request.lu("TemplateId"));
			context.yw("template", request.lu("TemplateName"));
		}
		skip = exclusionCount != 0 && !exclusions.Contains("CustomerSalesTaxCodeRef");
		if (!skip)
		{
			context.yw("customersalestaxid", request.lu("CustomerSalesTaxId"));
			context.yw("customersalestax", request.lu("CustomerSalesTaxName"));
		}
		skip = exclusionCount != 0 && !exclusions.Contains("ClassRef");
		if (!skip)
		{
			context.yw("classid", request.lu("ClassId"));
			context.yw("class", request.lu("ClassName"));
		}
		skip = exclusionCount != 0 && !exclusions.Contains("SalesRepRef");
		if (!skip)
		{
			context.yw("salesrepid", request.nX());
			context.yw("salesrep", request.nv());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("LinkedTxn");
		if (!skip)
		{
			transactionCount = request.s();
			context.yw("transactioncount", string.Concat(transactionCount));
		}
		skip = exclusionCount != 0 && !exclusions.Contains("CreditMemoLineRet");
		if (!skip)
		{
			itemCount = request.O();
			context.yw("itemcount", string.Concat(itemCount));
		}
		skip = exclusionCount != 0 && !exclusions.Contains("TxnID");
		if (!skip)
		{
			context.yw("id", request.ne());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("RefNumber");
		if (!skip)
		{
			context.yw("referencenumber", request.nj());
		}
		// includelinkedtxns is written on every call, whatever the set contains.
		context.yw("includelinkedtxns", string.Concat(request.m()));
		skip = exclusionCount != 0 && !exclusions.Contains("IsToBePrinted");
		if (!skip)
		{
			context.yw("istobeprinted", string.Concat(request.W()));
		}
		skip = exclusionCount != 0 && !exclusions.Contains("IsToBeEmailed");
		if (!skip)
		{
			context.yw("istobeemailed", request.lu("IsToBeEmailed"));
		}
		skip = exclusionCount != 0 && !exclusions.Contains("IsTaxIncluded");
		if (!skip)
		{
			context.yw("istaxincluded", request.lu("IsTaxIncluded"));
		}
		skip = exclusionCount != 0 && !exclusions.Contains("Memo");
		if (!skip)
		{
			context.yw("memo", request.nl());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("PONumber");
		if (!skip)
		{
			context.yw("ponumber", request.nn());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("IsPending");
		if (!skip)
		{
			context.yw("ispending", string.Concat(request.t()));
		}
		skip = exclusionCount != 0 && !exclusions.Contains("CreditMemoLineRet");
		if (!skip)
		{
			context.yw("itemcount", string.Concat(request.O()));
		}
		// With an empty set, tax, amount, subtotal and credit remaining are written even when
		// blank. With a non-empty set, they must be listed and have a value.
		skip = exclusionCount != 0 && (!exclusions.Contains("SalesTaxTotal") || StringHelper2.No(request.nY()));
		if (!skip)
		{
			context.yw("tax", request.nY());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("SalesTaxPercentage");
		if (!skip)
		{
			context.yw("taxpercent", request.lu("SalesTaxPercentage"));
		}
		skip = exclusionCount != 0 && (!exclusions.Contains("TotalAmount") || StringHelper2.No(request.nr()));
		if (!skip)
		{
			context.yw("amount", request.nr() ?? "");
		}
		skip = exclusionCount != 0 && (!exclusions.Contains("Subtotal") || StringHelper2.No(request.nm()));
		if (!skip)
		{
			context.yw("subtotal", request.nm() ?? "");
		}
		skip = exclusionCount != 0 && !exclusions.Contains("FOB");
		if (!skip)
		{
			context.yw("fob", request.lu("FOB"));
		}
		skip = exclusionCount != 0 && !exclusions.Contains("ExchangeRate");
		if (!skip)
		{
			context.yw("exchangerate", request.lu("ExchangeRate"));
		}
		skip = exclusionCount != 0 && (!exclusions.Contains("CreditRemaining") || StringHelper2.No(request.lu("CreditRemaining")));
		if (!skip)
		{
			context.yw("creditremaining", request.lu("CreditRemaining"));
		}
		skip = exclusionCount != 0 && !exclusions.Contains("EditSequence");
		if (!skip)
		{
			context.yw("editsequence", request.lu("EditSequence"));
		}
		skip = exclusionCount != 0 && !exclusions.Contains("TxnNumber");
		if (!skip)
		{
			context.yw("txnnumber", request.lu("TransactionNumber"));
		}
		skip = exclusionCount != 0 && !exclusions.Contains("BillAddress");
		if (!skip)
		{
			d(context, "billing", request.c());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("ShipAddress");
		if (!skip)
		{
			d(context, "shipping", request.nP());
		}
		// Because && binds before ||, the date fields are written only when the set allows them
		// and the value is present, whatever the size of the set.
		skip = exclusionCount != 0 && !exclusions.Contains("TxnDate") || StringHelper2.No(request.nd());
		if (!skip)
		{
			context.yw("date", request.nd());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("ShipDate") || StringHelper2.No(request.nU());
		if (!skip)
		{
			context.yw("shipdate", request.nU());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("DueDate") || StringHelper2.No(request.P());
		if (!skip)
		{
			context.yw("duedate", request.P());
		}
		skip = exclusionCount != 0 && !exclusions.Contains("TimeCreated") || StringHelper2.No(request.lu("TimeCreated"));
		if (!skip)
		{
			context.yw("timecreated", request.lu("TimeCreated"));
		}
		skip = exclusionCount != 0 && !exclusions.Contains("TimeModified") || StringHelper2.No(request.lu("TimeModified"));
		if (!skip)
		{
			context.yw("timemodified", request.lu("TimeModified"));
		}
		// ItemAggregate is the concatenated wQ markup of all lines. It is built only when sT, with
		// a false default, returns true for IncludeLineItems and at least one line exists.
		skip = exclusionCount != 0 && !exclusions.Contains("CreditMemoLineRet") || !StringHelper2.sT(context.DZ("IncludeLineItems"), false) || !(request.O() > 0);
		if (!skip)
		{
			itemAggregate = "";
			for (index = 0; index < request.O(); index++)
			{
				itemAggregate += request.wQ(index);
			}
			context.yw("ItemAggregate", itemAggregate);
		}
		skip = exclusionCount != 0 && !exclusions.Contains("LinkedTxn") || !StringHelper2.sT(context.DZ("IncludeLinkedTxns"), false) || !(request.s() > 0);
		if (!skip)
		{
			// TransactionAggregate is whatever VE returns for request.nc() with "LinkedTxn", and
			// it has the same kind of gate using IncludeLinkedTxns.
			context.yw("TransactionAggregate", VE(request.nc(), "LinkedTxn"));
		}
		// A receives request.nc() on every call, after all other header outputs.
		A(context, request.nc());
	}
	/// <summary>
	/// When emitRows is true, every linked transaction uses row 0 and is followed by a full header
	/// write and FI, so each becomes its own output row. When it is false, the rows count up 0, 1,
	/// 2 and so on within the current output row.
	/// </summary>
	private void WriteLinkedTransactions(RequestContext context, CreditMemoRequest request, bool emitRows, string nextRow, StringSet<string> exclusions)
	{
		int row = -1;
		bool skip;
		for (int index = 0; index < request.s(); index++)
		{
			skip = !emitRows;
			if (!skip)
			{
				row = 0;
			}
			else
			{
				row++;
			}
			// Id, link type, reference number and type fall back to "" on null, while date and
			// amount are written only when StringHelper2.No reports false.
			context.Xy("transactionid", request.lw(index) ?? "", row);
			skip = StringHelper2.No(request.wk(index));
			if (!skip)
			{
				context.Xy("transactiondate", request.wk(index), row);
			}
			context.Xy("transactionlinktype", request.wZ(index) ?? "", row);
			context.Xy("transactionreferencenumber", request.lS(index) ?? "", row);
			context.Xy("transactiontype", request.ll(index) ?? "", row);
			skip = StringHelper2.No(request.wd(index));
			if (!skip)
			{
				context.Xy("transactionamount", request.wd(index) ?? "", row);
			}
			skip = !emitRows;
			if (!skip)
			{
				WriteHeaderOutput(context, request, exclusions);
				context.yw("rows@next", nextRow);
				context.FI();
			}
		}
	}
	/// <summary>
	/// Uses the same row scheme as WriteLinkedTransactions. lineNumber counts across plain lines,
	/// group lines and group members: a plain line followed by a group with two members numbers
	/// them 1, 2, 3 and 4.
	/// </summary>
	private void WriteLineItems(RequestContext context, CreditMemoRequest request, bool emitRows, string nextRow, StringSet<string> exclusions)
	{
		int row = -1;
		int lineNumber = 1;
		string rate, itemGroup;
		LineItemRecord groupLine;
		bool skip;
		for (int line = 0; line < request.O(); line++)
		{
			skip = !emitRows;
			if (!skip)
			{
				row = 0;
			}
			else
			{
				row++;
			}
			context.Xy("itemid", request.wM(line), row);
			context.Xy("itemlineid", request.wO(line), row);
			context.Xy("itemunitofmeasure", request.wN(line), row);
			context.Xy("itemratepercent", request.wX(line), row);
			context.Xy("itemclass", request.we(line), row);
			context.Xy("itemclassid", request.wj(line), row);
			context.Xy("itemservicedate", request.wr(line), row);
			context.Xy("itemname", request.wC(line), row);
			context.Xy("itemgroup", request.wg(line), row);
			context.Xy("itemgroupid", request.wH(line), row);
			skip = StringHelper2.No(request.wt(line));
			if (!skip)
			{
				context.Xy("itemquantity", request.wt(line), row);
			}
			// A trailing % is handled as in AddLineItems before itemrate is written, and the rate
			// is skipped when the result is empty.
			rate = request.wp(line);
			skip = StringHelper2.No(rate) || !rate.EndsWith("%");
			if (!skip)
			{
				rate = StringHelper.g(rate, 0, rate.Length - 1);
			}
			skip = StringHelper2.No(rate);
			if (!skip)
			{
				context.Xy("itemrate", rate, row);
			}
			context.Xy("itemdescription", request.wA(line), row);
			context.Xy("itemtaxcode", request.wu(line), row);
			context.Xy("itemtaxcodeid", request.wy(line), row);
			context.Xy("itemother1", request.wf(line), row);
			context.Xy("itemother2", request.wV(line), row);
			// Reads the keyed inventory, serial and lot values with the loop index, using the key
			// pattern that AddLineItems writes.
			context.Xy("iteminventorysiteid", request.lu(string.Concat("LineItems[", line, "].InventorySiteId")), row);
			context.Xy("iteminventorysitename", request.lu(string.Concat("LineItems[", line, "].InventorySiteName")), row);
			context.Xy("iteminventorylocationsiteid", request.lu(string.Concat("LineItems[", line, "].InventorySiteLocationId")), row);
			context.Xy("iteminventorylocationsitename", request.lu(string.Concat("LineItems[", line, "].InventorySiteLocationName")), row);
			context.Xy("itemserialnumber", request.lu(string.Concat("LineItems[", line, "].SerialNumber")), row);
			context.Xy("itemlotnumber", request.lu(string.Concat("LineItems[", line, "].LotNumber")), row);
			// The unit-of-measure set keys put the index after the property name
			// ("LineItems.OverrideUOMSetId[n]"), unlike the other keyed line values.
			context.Xy("ItemUOMSetListID", request.lu(string.Concat("LineItems.OverrideUOMSetId[", line, "]")), row);
			context.Xy("ItemUOMSetFullName", request.lu(string.Concat("LineItems.OverrideUOMSetName[", line, "]")), row);
			context.Xy("itemlinenumber", string.Concat(lineNumber++), row);
			// A line with a group name is wrapped in a LineItemRecord the same way AddLineItems
			// wraps group lines. Its amount comes from u(), and its custom fields come from g with
			// customFieldMode.
			itemGroup = request.wg(line);
			skip = StringHelper2.No(itemGroup);
			if (!skip)
			{
				groupLine = new LineItemRecord();
				groupLine.B(1);
				groupLine.Ju(request.ni());
				groupLine.Ja(request.wQ(line));
				skip = StringHelper2.No(groupLine.u());
				if (!skip)
				{
					context.Xy("itemamount", groupLine.u(), row);
				}
				context.Xy("itemcustomfields", g(context, request.wQ(line), true, context.DZ("customFieldMode")), row);
				// In per-row mode, the group line itself is emitted as its own row before its
				// members.
				skip = !emitRows;
				if (!skip)
				{
					WriteHeaderOutput(context, request, exclusions);
					context.yw("rows@next", nextRow);
					context.FI();
				}
				// Each member gets its own row index or row, and every member shares the group's
				// name and id from A() and l().
				for (int member = 0; member < groupLine.f(); member++)
				{
					skip = !emitRows;
					if (!skip)
					{
						row = 0;
					}
					else
					{
						row++;
					}
					skip = StringHelper2.No(groupLine.q(member));
					if (!skip)
					{
						context.Xy("itemamount", groupLine.q(member), row);
					}
					context.Xy("itemid", groupLine.JY(member), row);
					context.Xy("itemlineid", groupLine.JG(member), row);
					context.Xy("itemunitofmeasure", groupLine.Ji(member), row);
					context.Xy("itemratepercent", groupLine.JP(member), row);
					context.Xy("itemclass", groupLine.u(member), row);
					context.Xy("itemclassid", groupLine.i(member), row);
					context.Xy("itemservicedate", groupLine.Jw(member), row);
					context.Xy("itemname", groupLine.JB(member), row);
					context.Xy("itemgroup", groupLine.A(), row);
					context.Xy("itemgroupid", groupLine.l(), row);
					skip = StringHelper2.No(groupLine.Jr(member));
					if (!skip)
					{
						context.Xy("itemquantity", groupLine.Jr(member), row);
					}
					rate = groupLine.Jq(member);
					skip = StringHelper2.No(rate) || !rate.EndsWith("%");
					if (!skip)
					{
						rate = StringHelper.g(rate, 0, rate.Length - 1);
					}
					skip = StringHelper2.No(rate);
					if (!skip)
					{
						context.Xy("itemrate", rate, row);
					}
					context.Xy("itemdescription", groupLine.JJ(member), row);
					context.Xy("itemtaxcode", groupLine.JF(member), row);
					context.Xy("itemtaxcodeid", groupLine.JH(member), row);
					context.Xy("itemother1", groupLine.Jk(member), row);
					context.Xy("itemother2", groupLine.Jv(member), row);
					// Member custom fields go through l, while the group line's custom fields use
					// g with the customFieldMode input.
					context.Xy("itemcustomfields", l(context, groupLine.x(member)), row);
					context.Xy("ItemIsGetPrintItemsInGroup", string.Concat(groupLine.t()), row);
					context.Xy("itemlinenumber", string.Concat(lineNumber++), row);
					skip = !emitRows;
					if (!skip)
					{
						WriteHeaderOutput(context, request, exclusions);
						context.yw("rows@next", nextRow);
						context.FI();
					}
				}
			}
			else
			{
				// Plain lines take custom fields from l over their markup, and their amount comes
				// from wI, written only when present.
				context.Xy("itemcustomfields", l(context, request.wQ(line)), row);
				skip = StringHelper2.No(request.wI(line));
				if (!skip)
				{
					context.Xy("itemamount", request.wI(line), row);
				}
				skip = !emitRows;
				if (!skip)
				{
					WriteHeaderOutput(context, request, exclusions);
					context.yw("rows@next", nextRow);
					context.FI();
				}
			}
		}
	}
}
}
