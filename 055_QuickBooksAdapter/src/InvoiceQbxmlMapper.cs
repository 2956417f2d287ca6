/*
 * Converts between a flat set of keyed invoice inputs and a structured request message, then reads
 * a response message back into keyed outputs. MapHeaderFields, MapLineItems and MapCustomFields
 * copy values from a RequestContext into a QbxmlMessage. For line items, VF() picks the path: one
 * path calls message.ms() and then message.mm() once per input index; the other edits, deletes or
 * adds lines by line id. ProcessResponse works in the other direction, reading the message through
 * WriteHeaderFields, WriteLinkedTransactions and WriteLineItems and writing into the context, with
 * context.FI() called after each finished set of values. GetInputSpec and the static OutputSpec
 * string list the input and output names these passes use.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Globalization;
using System.Xml.Serialization;

namespace QuickBooksAdapter
{
    /// <summary>
    /// Holds no instance fields. Every mapping method works only on the context and message passed
    /// to it, and several branch on the value of VF().
    /// </summary>
    internal class InvoiceQbxmlMapper : BaseRequestBuilder
    {
        
        /// <summary>
        /// Set once by the static constructor, which joins seven pieces. Because it is a public
        /// static field, any later assignment replaces it for all users of the type.
        /// </summary>
        public static string OutputSpec;
        /// <summary>
        /// Returns the accepted input names as one string of &lt;input .../&gt; entries. Names
        /// ending in # are indexed per-line values that MapLineItems reads with context.yb. The
        /// item_behavior and itemlineid entries appear only when VF() returns 1, which is the same
        /// branch in MapLineItems that requires them. The billing and shipping address entries come
        /// from BaseRequestBuilder.W and sit between shipdate and memo.
        /// </summary>
        protected internal virtual string GetInputSpec()
        {
            string result = "<input name=ponumber             desc='The purchase order number.'/>" +
                "<input name=terms                     desc='The terms of payment, predefined within QuickBooks (Terms List).'/>" +
                "<input name=duedate                   desc='The date when payment is due (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" +
                "<input name=account                   desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>" +
                "<input name=accountid                 desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>" +
                "<input name=ispending                 desc='The transaction status (whether this transaction has been completed or it is still pending). True or False.'/>" +
                "<input name=isfinancecharge           desc='Indicates whether a finance-charge item has been added to this invoice.' values='NotSet,IsFinanceCharge,NotFinanceCharge' />" +
                "<input name=istobeemailed             desc='Whether this invoice is to be emailed.'/>" +
                "<input name=includelinkedtxns         desc='Indicates whether to include linked transactions in the response.' />" +
                "<input name=istobeprinted             desc='Whether this invoice is to be printed.'/>" +
                "<input name=linktotxnid#              desc='The LinkToTxnId property allows you to link to an entire transaction, pulling in all of its line items.'/>" +
                "<input name=taxitem                   desc='The agency or group sales tax is paid to.'/>" +
                "<input name=taxitemid                 desc='The agency or group sales tax is paid to.'/>" +
                "<input name=customertaxcode           desc='The tax code specific to this customer.'/>" +
                "<input name=customertaxcodeid         desc='The tax code specific to this customer.'/>" +
                "<input name=istaxincluded             desc='Determines if tax is included in the transaction amount.'/>" +
                "<input name=template                  desc='A reference to a template specifying how to print the transaction.'/>" +
                "<input name=templateid                desc='A reference to a template specifying how to print the transaction.'/>" +
                "<input name=exchangerate              desc='Currency exchange rate for this invoice.'/>" +
                "<input name=balanceinhomecurrency     desc='Balance remaining in units of the home currency.'/>" +
                "<input name=currencyname              desc='Name of the currency code used for this invoice.'/>" +
                "<input name=currencyid                desc='Id of the currency code used for this invoice.'/>" +
                "<input name=fob                       desc='Freight on board.'/>" +
                "<input name=date                      desc='The transaction date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" +
                "<input name=shipmethod                   desc='The shipping method associated with the invoice. This must exist in QuickBooks (in Ship Via List).'/>" +
                "<input name=shipmethodid                 desc='The shipping method associated with the invoice. This must exist in QuickBooks (in Ship Via List).'/>" +
                "<input name=shipdate                  desc='The shipping date associated with the invoice. (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" +
                BaseRequestBuilder.W("billing", "Invoice", "billing ") + BaseRequestBuilder.W("shipping", "Invoice", "shipping ") +
                "<input name=memo                      desc='A memo regarding this transaction.'/>" +
                "<input name=template                  desc='The template of the invoice.' />" +
                "<input name=templateid                desc='The template of the invoice.' />" +
                "<input name=message                   desc='A message to customer to appear in the invoice. This must exist in QuickBooks (in Customer Message list).'/>" +
                "<input name=messageid                 desc='A message to customer to appear in the invoice. This must exist in QuickBooks (in Customer Message list).'/>" +
                "<input name=salesrep                  desc='A reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>" +
                "<input name=salesrepid                desc='A reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>" +
                "<input name=class                     desc='A reference to the class of transaction.'/>" +
                "<input name=classid                   desc='A reference to the class of transaction.'/>" +
                "<input name=other\t\t \t\t\t           desc='Other data associated with the invoice. QBXMLVersion must be set to 6.0 or higher.'/>" +
                (VF() == 1 ? "<input name=item_behavior#  desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") +
                (VF() == 1 ? "<input name=itemlineid#              desc='The line id of the item. This lineId can be used to update this item.'/>" : "") +
                "<input name=itemunitofmeasure#       desc='Unit of measure describing the Quantity. QBXMLVersion must be set to 7.0 or higher.'/>" +
                "<input name=itemclass#               desc='Reference to the class of the item.'/>" +
                "<input name=itemclassid#             desc='Reference to the class of the item.'/>" +
                "<input name=itemlinktotxnid#         desc='A link to an existing SalesOrder transaction. QBXMLVersion must be set to 6.0 or higher.'/>" + 
                "<input name=itemlinktotxnlineid#     desc='A link to a specific line of an existing SalesOrder transaction. QBXMLVersion must be set to 6.0 or higher.'/>" +
                "<input name=itemoverrideaccount#     desc='An account which will override the default account for the line item.'/>" +
				"<input name=itemoverrideaccountid#   desc='An account which will override the default account for the line item.'/>" +
                "<input name=itemservicedate#         desc='For Items that represent a service, ServiceDate refers to the date of service.'/>" + 
				"<input name=itemratepercent#         desc='A markup or discount percentage. If RatePercent is specified instead of Rate, then this line item represents a percentage markup or discount, to be applied to the previous Item or Item group.'/>" +
                "<input name=itemname#                desc='The item name. Item must exist in QuickBooks (in Item list).'/>" +
                "<input name=itemid#                  desc='The item id. Item must exist in QuickBooks (in Item list).'/>" +
                "<input name=itemgroup#               desc='The item group name. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/>" +
                "<input name=itemgroupid#             desc='The item group id. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/>" +
                "<input name=itemdescription#         desc='A description of the item.'/>" +
                "<input name=itemrate#                desc='The unit rate charged for this item. Enter in the form of dollars and cents (i.e. 1.00).'/>" + 
                "<input name=itemamount#              desc='The total amount for the item. Enter in the form of dollars and cents (i.e. 1.00).'/>" + 
                "<input name=iteminventorysiteid#     desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" +
                "<input name=iteminventorysitename#   desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" +
                "<input name=iteminventorysitelocationid#     desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/>" +
                "<input name=iteminventorysitelocationname#   desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/>" +
                "<input name=itemserialnumber#        desc='The serial number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>" +
                "<input name=itemlotnumber#           desc='The lot number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>" +
                "<input name=itemtaxcode#             desc='The item tax code name (TAX or NON or any other custom tax code the user has defined in QuickBooks).'/>" +
                "<input name=itemtaxcodeid#           desc='The item tax code id.'/>" +
                "<input name=itempricelevel#          desc='The item price level name. This must exist in QuickBooks (Price Level list).'/>" +
                "<input name=itemquantity#            desc='The quantity of the Item or ItemGroup specified in this line.'/>" +
                "<input name=itemother1#              desc='The Other1 field of this lineitem. QBXMLVersion must be set to 6.0 or higher.'/>" +
                "<input name=itemother2#              desc='The Other2 field of this lineitem. QBXMLVersion must be set to 6.0 or higher.'/>" +
				"<input name=customFieldMode          desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>";
            return result;
        }
        /// <summary>
        /// Each invoice-level value is passed to the message only when it is found. A value left
        /// out of the input leaves the message untouched for that field. Several values go through
        /// message.fW as Name=value text rather than through a dedicated setter: FOB, ClassName,
        /// ClassId, CustomerSalesTaxName, IsTaxIncluded, ExchangeRate and the currency names.
        /// WriteHeaderFields reads most of these back by passing the same names to fW.
        /// </summary>
        protected internal void MapHeaderFields(RequestContext context, QbxmlMessage message)
        {
            // The plain reference fields below are gated by a null test only. The flag, rate,
            // currency and other values further down are gated by StringHelper2.No instead.
            if (context.DZ("referencenumber") != null)
            {
                message.fV(context.DZ("referencenumber"));
            }
            // ispending reaches message.s only after BoolFormatter.f. istobeprinted takes the same
            // route to message.O.
            if (!StringHelper2.No(context.DZ("ispending")))
            {
                message.s(BoolFormatter.f(context.DZ("ispending")));
            }
            if (context.DZ("date") != null)
            {
                // date, shipdate and duedate all go through BaseRequestBuilder.s before reaching
                // the message. The input spec lists yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy and
                // MM/dd/yyyy as accepted forms.
                message.fO(BaseRequestBuilder.s(context.DZ("date")));
            }
            if (context.DZ("shipdate") != null)
            {
                message.fB(BaseRequestBuilder.s(context.DZ("shipdate")));
            }
            if (context.DZ("duedate") != null)
            {
                message.d(BaseRequestBuilder.s(context.DZ("duedate")));
            }
            // The name and id forms of a reference are handled independently, so one request can
            // set both. Pairs handled this way include shipmethod/shipmethodid, terms/termsid,
            // message/messageid, salesrep/salesrepid, taxitem/taxitemid and account/accountid.
            if (context.DZ("shipmethod") != null)
            {
                message.fd(context.DZ("shipmethod"));
            }
            if (context.DZ("shipmethodid") != null)
            {
                message.fA(context.DZ("shipmethodid"));
            }
            if (context.DZ("terms") != null)
            {
                message.fj(context.DZ("terms"));
            }
            if (context.DZ("termsid") != null)
            {
                message.fs(context.DZ("termsid"));
            }
            if (context.DZ("memo") != null)
            {
                message.nz(context.DZ("memo"));
            }
            if (context.DZ("ponumber") != null)
            {
                message.fg(context.DZ("ponumber"));
            }
            if (context.DZ("fob") != null)
            {
                // The fob value is prefixed with its field name. For example, a fob of Origin is
                // sent as FOB=Origin.
                message.fW("FOB=" + context.DZ("fob"));
            }
            if (context.DZ("message") != null)
            {
                message.B(context.DZ("message"));
            }
            if (context.DZ("messageid") != null)
            {
                message.l(context.DZ("messageid"));
            }
            if (context.DZ("salesrep") != null)
            {
                message.fr(context.DZ("salesrep"));
            }
            if (context.DZ("salesrepid") != null)
            {
                message.fl(context.DZ("salesrepid"));
            }
            if (context.DZ("class") != null)
            {
                message.fW("ClassName=" + context.DZ("class"));
            }
            if (context.DZ("classid") != null)
            {
                message.fW("ClassId=" + context.DZ("classid"));
            }
            if (context.DZ("taxitem") != null)
            {
                message.fy(context.DZ("taxitem"));
            }
            if (context.DZ("taxitemid") != null)
            {
                message.fu(context.DZ("taxitemid"));
            }
            if (context.DZ("customertaxcode") != null)
            {
                message.fW("CustomerSalesTaxName=" + context.DZ("customertaxcode"));
            }
            if (context.DZ("customertaxcodeid") != null)
            {
                message.fW("CustomerSalesTaxId=" + context.DZ("customertaxcodeid"));
            }
            // linkCount is the context.DV result for linktotxnid. MapLineItems and MapCustomFields
            // use the same kind of call before reading indexed values with context.yb.
            int linkCount = context.DV("linktotxnid");
            if (linkCount > 0)
            {
                // The count goes out first, then each index marker before the id at that index.
                // With two ids the sequence is LinkToTxnIdCount=2, LinkToTxnIdIndex=0,
                // message.ni(id 0), LinkToTxnIdIndex=1, message.ni(id 1).
                message.fW("LinkToTxnIdCount=" + linkCount);
                for (int i = 0; i < linkCount; i++)
                {
                    message.fW("LinkToTxnIdIndex=" + i);
                    message.ni(context.yb("linktotxnid", i));
                }
            }
            if (context.DZ("setcreditAggregate") != null)
            {
                message.fW("SetCreditAggregate=" + context.DZ("setcreditAggregate"));
            }
            if (context.DZ("account") != null)
            {
                message.n(context.DZ("account"));
            }
            if (context.DZ("accountid") != null)
            {
                message.g(context.DZ("accountid"));
            }
            if (!StringHelper2.No(context.DZ("")))
            {
                message.q(BoolFormatter.f(context.DZ("")));
            }
            if (!StringHelper2.No(context.DZ("istobeemailed")))
            {
                // istobeemailed goes through StringHelper2.sT with false as the second argument,
                // which is the same call WriteHeaderFields uses when reading IsToBeEmailed back.
                // istobeprinted uses BoolFormatter.f and message.O instead.
                message.fW("IsToBeEmailed=" + StringHelper2.sT(context.DZ("istobeemailed"), false));
            }
            if (!StringHelper2.No(context.DZ("istobeprinted")))
            {
                message.O(BoolFormatter.f(context.DZ("istobeprinted")));
            }
            // template and templateid are gated by the d(...) check that MapLineItems uses for
            // most line details, not by StringHelper2.No.
            if (!d(context.DZ("template")))
            {
                message.fq(context.DZ("template"));
            }
            if (!d(context.DZ("templateid")))
            {
                message.fC(context.DZ("templateid"));
            }
            if (!StringHelper2.No(context.DZ("istaxincluded")))
            {
                // istaxincluded, exchangerate, balanceinhomecurrency, currencyname, currencyid and
                // other are forwarded unconverted as Name=value text. For example, an exchangerate
                // of 1.25 becomes ExchangeRate=1.25.
                message.fW("IsTaxIncluded=" + context.DZ("istaxincluded"));
            }
            if (!StringHelper2.No(context.DZ("exchangerate")))
            {
               message.fW("ExchangeRate=" + context.DZ("exchangerate"));
            }
            if (!StringHelper2.No(context.DZ("balanceinhomecurrency")))
            {
                message.fW("BalanceInHomeCurrency=" + context.DZ("balanceinhomecurrency"));
            }
            if (!StringHelper2.No(context.DZ("currencyname")))
            {
                message.fW("CurrencyName="+context.DZ("currencyname"));
            }
            if (!StringHelper2.No(context.DZ("currencyid")))
            {
                message.fW("CurrencyId=" + context.DZ("currencyid"));
            }
            if (!StringHelper2.No(context.DZ("other")))
            {
                message.fW("Other=" + context.DZ("other"));
            }
			// The three listed values map to message.u codes: NotSet to 0, IsFinanceCharge to 1
			// and NotFinanceCharge to 2. The comparison uses case-sensitive Equals, so notset
			// matches no branch and nothing is set. WriteHeaderFields maps message.q() back
			// through the same three pairs.
			if (context.DZ("isfinancecharge") != null)
			{
				string financeCharge = context.DZ("isfinancecharge");
				if (financeCharge.Equals("NotSet"))
				{
					message.u(0);
				}
				else if (financeCharge.Equals("IsFinanceCharge"))
				{
					message.u(1);
				}
				else if (financeCharge.Equals("NotFinanceCharge"))
				{
					message.u(2);
				}
			}
        }
        /// <summary>
        /// When VF() returns 1, the message already holds lines. Each input index must give an
        /// item_behavior of ADD, DELETE or UPDATE, and DELETE and UPDATE also need an itemlineid
        /// that matches an existing line. Group lines are gathered before the loop and written back
        /// after it. When VF() returns 0, message.ms() runs once and message.mm() is called for
        /// each input index. Any CreateBadRequest error stops the method partway, and changes
        /// already made to the message stay.
        /// </summary>
        protected internal void MapLineItems(RequestContext context, QbxmlMessage message)
        {
            // Snapshot of line ids taken before any change, used later by the deleteabsentlines
            // pass to find lines no input referred to. It stays null unless VF() returns 1, and it
            // is only read inside that branch.
            string[] existingLineIds = null;
            LineItemList groupLines = new LineItemList();
            int itemCount = 0;
            // Captured before any add or delete, so the final check can tell a transaction emptied
            // by this request from one that started with no lines.
            int originalLineCount = message.mU();
            if (VF() == 1)
            {
                // message.nl(i) returns the value WriteLineItems reports as itemlineid. The array
                // is sized from message.mU() just before the loop runs over that same count, so
                // every pre-existing line gets one slot.
                existingLineIds = new string[message.mU()];
                for (int i = 0; i < message.mU(); i++)
                {
                    existingLineIds[i] = message.nl(i);
                    // A line whose message.nf(i) is non-empty (the value reported as itemgroupid)
                    // is rebuilt as a LineItemRecord from message.mx() and the line text from
                    // message.P(i). It is kept in groupLines for the write-back after the main
                    // loop.
                    if (!StringHelper2.No(message.nf(i)))
                    {
                        LineItemRecord groupLine = new LineItemRecord();
                        groupLine.B(3);
                        groupLine.Ju(message.mx());
                        groupLine.Ja(message.P(i));
                        groupLines.Add(groupLine);
                    }
                    else
                    {
                        // A non-group line that already carries an itemratepercent value
                        // (message.ny) gets a reset entry named by its index. For example, the
                        // third line gets LineItems[2].ResetRatePercent.
                        if (!StringHelper2.No(message.ny(i)))
                        {
                            message.fW(("LineItems[" + i + "].ResetRatePercent"));
                        }
                    }
                }
                // In this mode the loop bound is the item_behavior count only. Indexed inputs
                // beyond that count are never read.
                itemCount = context.DV("item_behavior");
            }
            else if (VF() == 0)
            {
                // Without item_behavior, the loop bound is the largest store.bN value across all
                // keys matching item*. For example, if itemname gives 3 and itemquantity gives 2,
                // itemCount is 3.
                IStringStore store = context.Fa();
                string[] itemKeys = store.bU("item*");
                itemCount = 0;
                for (int i = 0; i < itemKeys.Length; i++)
                {
                    if (store.bN(itemKeys[i]) > itemCount)
                    {
                        itemCount = store.bN(itemKeys[i]);
                    }
                }
                message.ms();
            }
            // processedLineIds holds every line id this request refers to, each followed by a
            // comma, such as 11,12,. The group write-back adds to it, and the deleteabsentlines
            // pass tests against it.
            StringSet<string> lineIds = new StringSet<string>();
            string processedLineIds = "";
            for (int i = 0; i < itemCount; i++)
            {
                // Every per-line value for index i is read up front, including values used by only
                // one mode, such as item_behavior and the UOM set ids.
                string itemName = context.yb("itemname", i);
                string itemId = context.yb("itemid", i);
                string itemLineId = context.yb("itemlineid", i);
                string unitOfMeasure = context.yb("itemunitofmeasure", i);
                string itemClass = context.yb("itemclass", i);
                string itemClassId = context.yb("itemclassid", i);
                string linkToTxnId = context.yb("itemlinktotxnid", i);
                string linkToTxnLineId = context.yb("itemlinktotxnlineid", i);
                string overrideAccount = context.yb("itemoverrideaccount", i);
                string overrideAccountId = context.yb("itemoverrideaccountid", i);
                string serviceDate = context.yb("itemservicedate", i);
                string ratePercent = context.yb("itemratepercent", i);
                string priceLevel = context.yb("itempricelevel", i);
                string priceLevelId = context.yb("itempricelevelid", i);
                string itemGroup = context.yb("itemgroup", i);
                string itemGroupId = context.yb("itemgroupid", i);
                string description = context.yb("itemdescription", i);
                string quantity = context.yb("itemquantity", i);
                string rate = context.yb("itemrate", i);
                // A trailing percent sign is dropped, so an itemrate of 12.5% is treated as 12.5.
                // WriteLineItems strips the sign the same way when reading rates back.
                if (!StringHelper2.No(rate) && rate.EndsWith("%"))
                {
                    rate = rate.Substring(0, rate.Length - 1);
                }
                string taxCode = context.yb("itemtaxcode", i);
                string taxCodeId = context.yb("itemtaxcodeid", i);
                string amount = context.yb("itemamount", i);
                string other1 = context.yb("itemother1", i);
                string other2 = context.yb("itemother2", i);
                string siteId = context.yb("iteminventorysiteid", i);
                string siteName = context.yb("iteminventorysitename", i);
                string siteLocationId = context.yb("iteminventorysitelocationid", i);
                string siteLocationName = context.yb("iteminventorysitelocationname", i);
                string serialNumber = context.yb("itemserialnumber", i);
                string lotNumber = context.yb("itemlotnumber", i);
                string behavior = context.yb("item_behavior", i);
                string uomSetName = context.yb("itemuomsetfullname", i);
                string uomSetId = context.yb("itemuomsetlistid", i);
                if (!lineIds.Contains(itemLineId))
                {
                    lineIds.Add(itemLineId);
                }
                // With VF() returning 0, lineIndex stays i, so the message line written for input
                // index i is taken to be at index i. The VF() == 1 branch below replaces it with
                // the index it finds or creates.
                int lineIndex = i;
                if (VF() == 1)
                {
                    // In this mode item_behavior is required for each line. A blank value aborts
                    // the whole mapping before anything for that line is written.
                    if (StringHelper2.No(behavior))
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", new object[] { "item_behavior" });
                    }
                    // A line naming a group, group id or line id is first passed to f together
                    // with groupLines and index 3. When f returns true, the rest of the loop body
                    // is skipped for that line.
                    if ((!StringHelper2.No(itemGroup) || !StringHelper2.No(itemGroupId) || !StringHelper2.No(itemLineId)) && this.f(groupLines, 3, context, i))
                    {
                        continue;
                    }
                    // Behaviors are compared after ToUpper, so add, Add and ADD are equivalent.
                    // The new index is message.mU() read before message.mm() is called: with 4
                    // lines present, the added line is written at index 4. Its line id becomes -1.
                    if (behavior.ToUpper().Equals("ADD"))
                    {
                        itemLineId = "-1";
                        lineIndex = message.mU();
                        message.mm();
                    }
                    else if (!StringHelper2.No(itemLineId))
                    {
                        // Any behavior other than ADD needs an itemlineid. The id is added to
                        // processedLineIds and then matched against message.nl for each existing
                        // line.
                        processedLineIds = processedLineIds + itemLineId + ",";
                        int j;
                        for (j = 0; j < message.mU(); j++)
                        {
                            if (itemLineId.Equals(message.nl(j)))
                            {
                                lineIndex = j;
                                break;
                            }
                        }
                        // j only reaches the line count when the loop ends without a match, so
                        // this case means the id is unknown.
                        if (j == message.mU())
                        {
                            throw QueryErrorFactory.CreateBadRequest("500", "The line item of lineid {0} can not be found.", new object[] { itemLineId });
                        }
                    }
                    else
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", new object[] { "itemlineid" });
                    }

                    // For DELETE, message.W gets the located index and the rest of the loop body
                    // is skipped, so no other field from that input line is written. Later input
                    // lines are still located by id through message.nl, not by their input
                    // position.
                    if (behavior.ToUpper().Equals("DELETE"))
                    {
                        message.W(lineIndex);
                        continue;
                    }
                    else if (behavior.ToUpper().Equals("UPDATE"))
                    {
                        // For UPDATE, a null group, group id, item name or item id is filled from
                        // the existing line. These are the values WriteLineItems reports as
                        // itemgroup, itemgroupid, itemname and itemid, so the group-or-item choice
                        // below follows the stored line when the input omits them. Only null
                        // triggers this; an empty string is kept as given.
                        if (itemGroup == null)
                        {
                            itemGroup = message.nH(lineIndex);
                        }
                        if (itemGroupId == null)
                        {
                            itemGroupId = message.nf(lineIndex);
                        }
                        if (itemName == null)
                        {
                            itemName = message.nV(lineIndex);
                        }
                        if (itemId == null)
                        {
                            itemId = message.nE(lineIndex);
                        }
                    }
                    // Every ADD or UPDATE line that gets this far writes its line id at lineIndex.
                    // For ADD this is the -1 set above.
                    message.ww(lineIndex, itemLineId);
                }
                else if (VF() == 0)
                {
                    message.mm();
                }
                // isGroup is set when either the group name or the group id is given. It decides
                // below whether the line carries only a group reference or an item with its
                // details.
                bool isGroup = false;
                bool isLinked = false;
                if (!StringHelper2.No(itemGroup) || !StringHelper2.No(itemGroupId))
                {
                    isGroup = true;
                }
                // A linked line may not also name an item or a group. For example, itemlinktotxnid
                // together with itemname aborts with a bad-request error.
                if (!StringHelper2.No(linkToTxnId))
                {
                    isLinked = true;
                    if (isGroup || !StringHelper2.No(itemName) || !StringHelper2.No(itemId))
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "Cannot specify an item when Linking a transaction", new object[0]);
                    }
                }
                // Quantity and unit of measure are written before the linked, group and item
                // branches, so they apply to each kind of line. Quantity first goes through
                // BaseRequestBuilder.fB with 5.
                if (!StringHelper2.No(quantity))
                {
                    message.wg(lineIndex, BaseRequestBuilder.fB(quantity, 5));
                }
                if (!d(unitOfMeasure))
                {
                    message.wt(lineIndex, unitOfMeasure);
                }
                // The link branch is taken only when the line is linked and VF() returns 0. It
                // writes the linked transaction id, linked line id and amount. Otherwise control
                // goes to the group-or-item branch.
                if (isLinked && VF() == 0)
                {
                    if (!d(linkToTxnId))
                    {
                        message.wl(lineIndex, linkToTxnId);
                    }
                    if (!d(linkToTxnLineId))
                    {
                        message.wb(lineIndex, linkToTxnLineId);
                    }
                    if (!StringHelper2.No(amount))
                    {
                        message.A(lineIndex, BaseRequestBuilder.fB(amount, 2));
                    }
                }
                else
                {
                    // A group line gets only its group name and id. Description, class, accounts,
                    // rates, tax codes and site details are written only in the item branch.
                    if (isGroup)
                    {
                        if (!StringHelper2.No(itemGroup))
                        {
                            message.u(lineIndex, itemGroup);
                        }
                        if (!StringHelper2.No(itemGroupId))
                        {
                            message.t(lineIndex, itemGroupId);
                        }
                    }
                    else
                    {
                        if (!StringHelper2.No(itemName))
                        {
                            message.wS(lineIndex, itemName);
                        }
                        if (!StringHelper2.No(itemId))
                        {
                            message.d(lineIndex, itemId);
                        }
                        if (!d(description))
                        {
                            message.f(lineIndex, description);
                        }
                        if (!d(itemClass))
                        {
                            message.O(lineIndex, itemClass);
                        }
                        if (!d(itemClassId))
                        {
                            message.g(lineIndex, itemClassId);
                        }
                        if (!d(serviceDate))
                        {
                            message.wO(lineIndex, BaseRequestBuilder.s(serviceDate));
                        }
                        if (!d(overrideAccount))
                        {
                            message.we(lineIndex, overrideAccount);
                        }
                        if (!d(overrideAccountId))
                        {
                            message.wj(lineIndex, overrideAccountId);
                        }
                        // Amount is sent only when itemratepercent is empty. If an input gives
                        // both, only the percentage reaches the message, through the pricing chain
                        // below.
                        if (!StringHelper2.No(amount) && StringHelper2.No(ratePercent))
                        {
                            message.A(lineIndex, BaseRequestBuilder.fB(amount, 2));
                        }
                        if (!d(taxCode))
                        {
                            message.wV(lineIndex, taxCode);
                        }
                        if (!d(taxCodeId))
                        {
                            message.wf(lineIndex, taxCodeId);
                        }
                        if (!d(other1))
                        {
                            message.wQ(lineIndex, other1);
                        }
                        if (!d(other2))
                        {
                            message.wI(lineIndex, other2);
                        }
                        // Inventory site, location, serial and lot values go through message.fW as
                        // LineItems[index].Name=value text. For example, index 3 with lot L-17
                        // gives LineItems[3].LotNumber=L-17. WriteLineItems reads the same
                        // LineItems[n].Name keys back.
                        if (!d(siteId))
                        {
                            message.fW(("LineItems[" + lineIndex + "].InventorySiteId=" + siteId));
                        }
                        if (!d(siteName))
                        {
                            message.fW(("LineItems[" + lineIndex+ "].InventorySiteName=" + siteName));
                        }
                        if (!d(siteLocationName))
                        {
                            message.fW(("LineItems[" + lineIndex + "].InventorySiteLocationName=" + siteLocationName));
                        }
                        if (!d(siteLocationId))
                        {
                            message.fW(("LineItems[" + lineIndex + "].InventorySiteLocationId=" + siteLocationId));
                        }
                        if (!d(serialNumber))
                        {
                            message.fW("LineItems[" + lineIndex + "].SerialNumber=" + serialNumber);
                        }
                        if (!d(lotNumber))
                        {
                            message.fW("LineItems[" + lineIndex + "].LotNumber=" + lotNumber);
                        }
                        // Pricing is exclusive: only the first non-empty value among itemrate,
                        // itemratepercent, itempricelevel and itempricelevelid is written. For
                        // example, rate 10 with price level Wholesale sends only the rate.
                        if (!StringHelper2.No(rate))
                        {
                            message.wM(lineIndex, BaseRequestBuilder.fB(rate, 5));
                        }
                        else if (!StringHelper2.No(ratePercent))
                        {
                            message.wC(lineIndex, BaseRequestBuilder.fB(ratePercent, 5));
                        }
                        else if (!StringHelper2.No(priceLevel))
                        {
                            message.wH(lineIndex, priceLevel);
                        }
                        else if (!StringHelper2.No(priceLevelId))
                        {
                            message.wA(lineIndex, priceLevelId);
                        }
                        // On UPDATE with neither amount nor itemratepercent in the input, the
                        // amount is recomputed. It uses the line's rate and quantity read back
                        // with nu and nT after the setters above have run. For example, rate 2.5
                        // and quantity 4 give 10, passed through BaseRequestBuilder.fA with 2.
                        // Nothing is written unless both values are at least zero.
                        if (VF() == 1 && behavior.ToUpper().Equals("UPDATE") && StringHelper2.No(amount) && StringHelper2.No(ratePercent))
                        {
                            double rateValue = 0.0;
                            double quantityValue = 0.0;
                            rateValue = g(message.nu(lineIndex));
                            quantityValue = g(message.nT(lineIndex));
                            if (rateValue >= 0.0 && quantityValue >= 0.0)
                            {
                                message.A(lineIndex, BaseRequestBuilder.fA(rateValue * quantityValue, 2));
                            }
                        }
                        // UOM set overrides are sent only on UPDATE, as
                        // LineItems[index].OverrideUOMSetName and
                        // LineItems[index].OverrideUOMSetId text.
                        if (VF() == 1 && behavior.ToUpper().Equals("UPDATE"))
                        {
                            if (!d(uomSetName))
                            {
                                message.fW("LineItems[" + lineIndex + "].OverrideUOMSetName=" + uomSetName);
                            }
                            if (!d(uomSetId))
                            {
                                message.fW("LineItems[" + lineIndex + "].OverrideUOMSetId=" + uomSetId);
                            }
                        }
                    }

                }

                // When VF() returns 0, the custom fields that K returns for index i are merged
                // into that line's text. The text between the first > and the last < is kept, the
                // custom fields are added after it, and the result is wrapped in
                // InvoiceLineGroupAdd or InvoiceLineAdd. For example, <X><A/></X> with <B/> on an
                // item line becomes <InvoiceLineAdd><A/><B/></InvoiceLineAdd>.
                if (VF() == 0)
                {
                    string customFields = K(context, "ItemCustomFields", i);
                    if (!StringHelper2.No(customFields))
                    {
                        string tagBegin = isGroup ? "<InvoiceLineGroupAdd>" : "<InvoiceLineAdd>";
                        string tagEnd = isGroup ? "</InvoiceLineGroupAdd>" : "</InvoiceLineAdd>";
                        string xml = message.P(i);
                        message.l(i, tagBegin + xml.Substring(xml.IndexOf(">")+1, xml.LastIndexOf("<") - xml.IndexOf(">")-1) + customFields + tagEnd);
                    }
                }
            }
            // Group records saved at the start are written back only after all input lines are
            // done. A record whose g() is -1 goes to a new index equal to the current count. Any
            // other id has its text written over the existing line with that id, and the id is
            // added to processedLineIds so the deleteabsentlines pass keeps that line.
            if (VF() == 1)
            {
                for (int i = 0; i < groupLines.VX(); i++)
                {
                    // Read before message.mm(), so lineCount is the index the -1 record's text is
                    // written to.
                    int lineCount = message.mU();

                    LineItemRecord groupLine = (LineItemRecord)groupLines.f(i);
                    string groupLineId = groupLine.g();
                    if (groupLineId.Equals("-1"))
                    {
                        message.mm();
                        message.l(lineCount, groupLine.d());
                    }
                    else
                    {
                        processedLineIds = processedLineIds + groupLineId + ",";
                        // A group id with no matching line is passed over here without an error.
                        for (int j = 0; j < lineCount; j++)
                        {
                            if (groupLineId.Equals(message.nl(j)))
                            {
                                message.l(j, groupLine.d());
                                break;
                            }
                        }
                    }
                }
                // deleteabsentlines is lowercased and tested as a substring, so a value such as
                // InvoiceLineItems,Other enables it. Each pre-existing id missing from
                // processedLineIds is then located by id and its index passed to message.W.
                if (VF() == 1 && !StringHelper2.No(context.DZ("deleteabsentlines")))
                {
                    string deleteAbsentLines = context.DZ("deleteabsentlines").ToLower();
                    if (deleteAbsentLines.Contains("invoicelineitems"))
                    {
                        for (int i = 0; i < existingLineIds.Length; i++)
                        {
                            string existingLineId = existingLineIds[i];
                            if (("," + processedLineIds).IndexOf("," + existingLineId + ",") == -1)
                            {
                                for (int j = 0; j < message.mU(); j++)
                                {
                                    if (existingLineId.Equals(message.nl(j)))
                                    {
                                        message.W(j);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // If a message that started with lines ends with none, the mapping fails with a
                // bad-request error. A message that started with zero lines may end with zero.
                if (VF() == 1 && message.mU() == 0 && originalLineCount != 0)
                {
                    throw QueryErrorFactory.CreateBadRequest("500", "You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.", new object[0]);
                }
            }
        }

        /// <summary>
        /// IncludeRetElements is always set to TxnID, EditSequence and DataExtRet.
        /// message.fP(message.mk()) is called before the pairs when the customfield_name count is
        /// positive, and again after them when at least one named pair was written. So input with
        /// only blank names gets the first call but not the second. Blank names are skipped and a
        /// null value is sent as an empty string. When VF() returns 1, d(context, message) runs
        /// last.
        /// </summary>
        protected internal void MapCustomFields(RequestContext context, QbxmlMessage message)
        {
            int fieldCount = context.DV("customfield_name");
            bool hasFields = false;
            message.fW("IncludeRetElements=TxnID,EditSequence,DataExtRet");
            if (fieldCount > 0)
            {
                message.fP(message.mk());
            }
            for (int i = 0; i < fieldCount; i++)
            {
                string fieldName = context.yb("customfield_name", i);
                if (!StringHelper2.No(fieldName))
                {
                    string fieldValue = context.yb("customfield_value", i);
                    fieldValue = fieldValue != null ? fieldValue : "";
                    message.wp(fieldName, fieldValue);
                    hasFields = true;
                }
            }
            if (hasFields)
            {
                message.fP(message.mk());
            }
            if (VF() == 1)
            {
                d(context, message);
            }
        }
        /// <summary>
        /// Used when there is no paging token and no element filter. It passes an empty nextRows
        /// and an empty includeElements set, and the empty set makes WriteHeaderFields write every
        /// field.
        /// </summary>
        protected internal void ExportResponse(RequestContext context, QbxmlMessage message, CultureInfo culture)
        {
            ProcessResponse(context, message, "", new StringSet<string>(), culture);
        }
        /// <summary>
        /// The outputitem value picks the output shape. lineitem writes one set per line with
        /// perRow true, and linkedtxn writes one set per linked transaction. Any other value,
        /// including none, writes header, linked transactions and lines into a single set ended by
        /// rows@next and one context.FI() call. Any exception from these steps is rethrown wrapped
        /// in ProcessingException.
        /// </summary>
        protected internal void ProcessResponse(RequestContext context, QbxmlMessage message, string nextRows, StringSet<string> includeElements, CultureInfo culture)
        {
            try
            {
                // message.mj() goes to Y before any output is written. WriteHeaderFields later
                // passes the same value to A and VE.
                Y(context, null, message.mj());
                string outputItem = context.DZ("outputitem");
                // The comparison is case-sensitive, so LineItem does not select the per-line shape
                // and falls through to the combined one.
                if (!StringHelper2.No(outputItem) && outputItem.Equals("lineitem"))
                {
                    this.WriteLineItems(context, message, true, nextRows, includeElements, culture);
                }
                else if (!StringHelper2.No(outputItem) && outputItem.Equals("linkedtxn"))
                {
                    WriteLinkedTransactions(context, message, true, nextRows, includeElements, culture);
                }
                else
                {
                    WriteHeaderFields(context, message, includeElements, culture);
                    WriteLinkedTransactions(context, message, false, nextRows, includeElements, culture);
                    this.WriteLineItems(context, message, false, nextRows, includeElements, culture);
                    context.yw("rows@next", nextRows);
                    context.FI();
                }
            }
            catch (Exception ex)
            {
                throw new ProcessingException(ex);
            }
        }
        /// <summary>
        /// includeElements acts as a filter. When it is empty every field is written; otherwise
        /// only fields whose element name is in the set. For example, a set holding TxnID and Memo
        /// writes id and memo, plus linktotxnid and includelinkedtxns, which are written in every
        /// case. For several optional values a filtered call also requires the value to be
        /// non-empty, while an unfiltered call writes it even when empty.
        /// </summary>
        private void WriteHeaderFields(RequestContext context, QbxmlMessage message, StringSet<string> includeElements, CultureInfo culture)
        {
            int includeCount = includeElements.l();
            if (includeCount == 0 || includeElements.Contains("TxnID"))
            {
                context.yw("id", message.mk());
            }
            if (includeCount == 0 || includeElements.Contains("RefNumber"))
            {
                context.yw("referencenumber", message.ma());
            }
            if (includeCount == 0 || includeElements.Contains("Memo"))
            {
                context.yw("memo", message.mH());
            }
            if (includeCount == 0 || includeElements.Contains("PONumber"))
            {
                context.yw("ponumber", message.mg());
            }
            if (includeCount == 0 || includeElements.Contains("IsPending"))
            {
                // Values from message.O(), d(), z() and v() are turned into text by concatenating
                // with an empty string before being stored.
                context.yw("ispending", "" + message.O());
            }
            if (includeCount == 0 || includeElements.Contains("IsPaid"))
            {
                context.yw("ispaid", "" + message.d());
            }
            if (includeCount == 0 || includeElements.Contains("IsTaxIncluded"))
            {
                context.yw("istaxincluded", message.fW("IsTaxIncluded"));
            }
            if (includeCount == 0 || (includeElements.Contains("SuggestedDiscountAmount") && !StringHelper2.No(message.fW("SuggestedDiscountAmount"))))
            {
                context.yw("suggesteddiscountamount", message.fW("SuggestedDiscountAmount"));
            }
            if (includeCount == 0 || (includeElements.Contains("ExchangeRate") && !StringHelper2.No(message.fW("ExchangeRate"))))
            {
                context.yw("exchangerate", message.fW("ExchangeRate"));
            }
            // The filter name here is BalanceRemainingInHomeCurrency. The value is read with the
            // BalanceInHomeCurrency key and stored as balanceinhomecurrency, the name
            // MapHeaderFields accepts on input.
            if (includeCount == 0 || (includeElements.Contains("BalanceRemainingInHomeCurrency") && !StringHelper2.No(message.fW("BalanceInHomeCurrency"))))
            {
                context.yw("balanceinhomecurrency", message.fW("BalanceInHomeCurrency"));
            }
            if (includeCount == 0 || (includeElements.Contains("BalanceRemaining") && !StringHelper2.No(message.n())))
            {
                context.yw("balance", message.n());
            }
            if (includeCount == 0 || (includeElements.Contains("SalesTaxPercentage") && !StringHelper2.No(message.fW("SalesTaxPercentage"))))
            {
                context.yw("taxpercent", message.fW("SalesTaxPercentage"));
            }
            if (includeCount == 0 || includeElements.Contains("IsToBePrinted"))
            {
                context.yw("istobeprinted", "" + message.z());
            }
            if (includeCount == 0 || (includeElements.Contains("AppliedAmount") && !StringHelper2.No(message.s())))
            {
                context.yw("appliedamount", message.s());
            }
            if (includeCount == 0 || includeElements.Contains("IsToBeEmailed"))
            {
                context.yw("istobeemailed", "" + StringHelper2.sT(message.fW("IsToBeEmailed"), false));
            }
            if (includeCount == 0 || includeElements.Contains("EditSequence"))
            {
                context.yw("editsequence", message.fW("EditSequence"));
            }
            if (includeCount == 0 || includeElements.Contains("TxnNumber"))
            {
                context.yw("txnnumber", message.fW("TransactionNumber"));
            }
            // Addresses go through d with the prefixes billing and shipping. These are the
            // prefixes used for the address entries in both the input and output specs.
            if (includeCount == 0 || includeElements.Contains("BillAddress"))
            {
                d(context, "billing", message.g());
            }
            if (includeCount == 0 || includeElements.Contains("ShipAddress"))
            {
                d(context, "shipping", message.mq());
            }
            if (includeCount == 0 || includeElements.Contains("FOB"))
            {
                context.yw("fob", message.fW("FOB"));
            }
            context.yw("linktotxnid", message.mn());
            context.yw("includelinkedtxns", "" + message.v());
            if (includeCount == 0 || includeElements.Contains("CustomerRef"))
            {
                context.yw("customername", message.t());
                context.yw("customerid", message.c());
            }
            if (includeCount == 0 || includeElements.Contains("ShipMethodRef"))
            {
                context.yw("shipmethod", message.mY());
                context.yw("shipmethodid", message.mp());
            }
            if (includeCount == 0 || includeElements.Contains("TermsRef"))
            {
                context.yw("terms", message.Us());
                context.yw("termsid", message.mz());
            }
            if (includeCount == 0 || includeElements.Contains("SalesRepRef"))
            {
                context.yw("salesrep", message.mB());
                context.yw("salesrepid", message.mI());
            }
            if (includeCount == 0 || includeElements.Contains("ClassRef"))
            {
                context.yw("class", message.fW("ClassName"));
                context.yw("classid", message.fW("ClassId"));
            }
            if (includeCount == 0 || includeElements.Contains("ARAccountRef"))
            {
                context.yw("account", message.l());
                context.yw("accountid", message.m());
            }
            if (includeCount == 0 || includeElements.Contains("CurrencyRef"))
            {
                context.yw("currencyname", message.fW("CurrencyName"));
                context.yw("currencyid", message.fW("CurrencyId"));
            }
            if (includeCount == 0 || includeElements.Contains("CustomerMsgRef"))
            {
                context.yw("message", message.B());
                context.yw("messageid", message.x());
            }
            if (includeCount == 0 || includeElements.Contains("ItemSalesTaxRef"))
            {
                context.yw("taxitem", message.md());
                context.yw("taxitemid", message.me());
            }
            if (includeCount == 0 || includeElements.Contains("TemplateRef"))
            {
                context.yw("template", message.mr());
                context.yw("templateid", message.mO());
            }
            if (includeCount == 0 || includeElements.Contains("CustomerSalesTaxCodeRef"))
            {
                context.yw("customertaxcode", message.fW("CustomerSalesTaxName"));
                context.yw("customertaxcodeid", message.fW("CustomerSalesTaxId"));
            }
            // transactioncount and itemcount come from message.ml() and message.mU(), the same
            // counts that WriteLinkedTransactions and WriteLineItems loop over.
            if (includeCount == 0 || includeElements.Contains("InvoiceLineRet"))
            {
                int transactionCount = message.ml();
                int lineCount = message.mU();
                context.yw("transactioncount", "" + transactionCount);
                context.yw("itemcount", "" + lineCount);
            }
            // message.q() is mapped back to the names MapHeaderFields accepts. Any code other than
            // 0, 1 or 2 leaves isfinancecharge unwritten.
            if (includeCount == 0 || includeElements.Contains("IsFinanceCharge"))
            {
                if (message.q() == 0)
                {
                    context.yw("isfinancecharge", "NotSet");
                }
                else if (message.q() == 1)
                {
                    context.yw("isfinancecharge", "IsFinanceCharge");
                }
                else if (message.q() == 2)
                {
                    context.yw("isfinancecharge", "NotFinanceCharge");
                }
            }
            // amount is subtotal plus tax, formatted with culture: a subtotal of 100.00 and tax of
            // 8.25 give 108.25. An empty subtotal or tax string counts as 0.0. Tax and amount sit
            // inside the Subtotal block, so a filter naming SalesTaxTotal but not Subtotal writes
            // neither.
            if (includeCount == 0 || includeElements.Contains("Subtotal"))
            {
                double subtotal = 0.0;
                if (!message.mv().Equals(""))
                {
                    subtotal = StringHelper2.A(message.mv(), 0.0, culture);
                }
                // The subtotal itself is written only when it passes the StringHelper2.No check,
                // while tax below is written unchanged.
                if (!StringHelper2.No(message.mv()))
                {
                    context.yw("subtotal", message.mv());
                }
                if (includeCount == 0 || includeElements.Contains("SalesTaxTotal"))
                {
                    double tax = 0.0;
                    if (!message.mt().Equals(""))
                    {
                        tax = StringHelper2.A(message.mt(), 0.0, culture);
                    }
                    context.yw("amount", (subtotal + tax).ToString(culture));
                    context.yw("tax", message.mt());
                }
            }
            if ((includeCount == 0 || includeElements.Contains("SuggestedDiscountDate")) && !StringHelper2.No(message.fW("SuggestedDiscountDate")))
            {
                context.yw("suggesteddiscountdate", message.fW("SuggestedDiscountDate"));
            }
            if ((includeCount == 0 || includeElements.Contains("TxnDate")) && !StringHelper2.No(message.Um()))
            {
                context.yw("date", message.Um());
            }
            if ((includeCount == 0 || includeElements.Contains("ShipDate")) && !StringHelper2.No(message.mw()))
            {
                context.yw("shipdate", message.mw());
            }
            if ((includeCount == 0 || includeElements.Contains("DueDate")) && !StringHelper2.No(message.Y()))
            {
                context.yw("duedate", message.Y());
            }
            if ((includeCount == 0 || includeElements.Contains("Other")) && !StringHelper2.No(message.fW("other")))
            {
                context.yw("other", message.fW("other"));
            }
            if ((includeCount == 0 || includeElements.Contains("TimeCreated")) && !StringHelper2.No(message.fW("TimeCreated")))
            {
                context.yw("timecreated", message.fW("TimeCreated"));
            }
            if ((includeCount == 0 || includeElements.Contains("TimeModified")) && !StringHelper2.No(message.fW("TimeModified")))
            {
                context.yw("timemodified", message.fW("TimeModified"));
            }
            // With IncludeLineItems true by StringHelper2.sT (default false) and at least one
            // line, the text of every line is joined in order into ItemAggregate.
            if ((includeCount == 0 || includeElements.Contains("InvoiceLineRet")) && StringHelper2.sT(context.DZ("IncludeLineItems"), false) && message.mU() > 0)
            {
                string itemAggregate = "";
                for (int i = 0; i < message.mU(); i++)
                {
                    itemAggregate += message.P(i);
                }
                context.yw("ItemAggregate", itemAggregate);
            }
            // In the same way, IncludeLinkedTxns adds TransactionAggregate, built by VE from
            // message.mj() with LinkedTxn, when at least one linked transaction exists.
            if ((includeCount == 0 || includeElements.Contains("LinkedTxn")) && StringHelper2.sT(context.DZ("IncludeLinkedTxns"), false) && message.ml() > 0)
            {
                context.yw("TransactionAggregate", VE(message.mj(), "LinkedTxn"));
            }
            A(context, message.mj());
        }
        /// <summary>
        /// Writes one indexed group of transaction* values per linked transaction. With perRow
        /// false the index runs 0, 1, 2 and every entry lands in the current set. With perRow true
        /// each transaction is written at index 0 and followed by the header fields, rows@next and
        /// context.FI(), so three linked transactions give three separate sets.
        /// </summary>
        private void WriteLinkedTransactions(RequestContext context, QbxmlMessage message, bool perRow, string nextRows, StringSet<string> includeElements, CultureInfo culture)
        {
            int row = -1;
            for (int i = 0; i < message.ml(); i++)
            {
                if (!perRow)
                {
                    row++;
                }
                else
                {
                    row = 0;
                }
                context.Xy("transactionid", message.nk(i), row);
                context.Xy("transactiondate", message.nW(i), row);
                context.Xy("transactionlinktype", message.nP(i), row);
                // Reference number and type fall back to an empty string when null. Id, date and
                // link type are written as returned, and amount only when non-empty.
                context.Xy("transactionreferencenumber", message.nM(i) != null ? message.nM(i) : "", row);
                context.Xy("transactiontype", message.nX(i) != null ? message.nX(i) : "", row);
                if (!StringHelper2.No(message.nO(i)))
                {
                    context.Xy("transactionamount", message.nO(i), row);
                }
                if (perRow)
                {
                    WriteHeaderFields(context, message, includeElements, culture);
                    context.yw("rows@next", nextRows);
                    context.FI();
                }
            }
        }
        /// <summary>
        /// Writes item* values for each line and expands group lines into their member lines. row
        /// follows the same 0, 1, 2 or always-0 pattern as WriteLinkedTransactions. itemlinenumber
        /// counts every written row from 1, group rows and member rows alike: a plain line followed
        /// by a group with two members gives 1, 2, 3, 4.
        /// </summary>
        private void WriteLineItems(RequestContext context, QbxmlMessage message, bool perRow, string nextRows, StringSet<string> includeElements, CultureInfo culture)
        {
            int includeCount = includeElements.l();
            int row = -1;
            int lineNumber = 1;
            for (int line = 0; line < message.mU(); line++)
            {
                if (!perRow)
                {
                    row++;
                }
                else
                {
                    row = 0;
                }
                context.Xy("itemid", message.nE(line), row);
                context.Xy("itemlineid", message.nl(line), row);
                context.Xy("itemname", message.nV(line), row);
                context.Xy("itemgroup", message.nH(line), row);
                context.Xy("itemgroupid", message.nf(line), row);
                if (!StringHelper2.No(message.nT(line)))
                {
                    context.Xy("itemquantity", message.nT(line), row);
                }
                string rate = message.nu(line);
                if (!StringHelper2.No(rate) && rate.EndsWith("%"))
                {
                    rate = rate.Substring(0, rate.Length - 1);
                }
                // A top-level rate is written only when it is non-empty after the percent strip.
                // For example, 15% is written as 15.
                if (!StringHelper2.No(rate))
                {
                    context.Xy("itemrate", rate, row);
                }
                context.Xy("itemdescription", message.nn(line), row);
                context.Xy("itemtaxcode", message.ns(line), row);
                context.Xy("itemtaxcodeid", message.nq(line), row);
                context.Xy("itemunitofmeasure", message.nj(line), row);
                if (!StringHelper2.No(message.ny(line)))
                {
                    context.Xy("itemratepercent", message.ny(line), row);
                }
                context.Xy("itemclass", message.ng(line), row);
                context.Xy("itemclassid", message.z(line), row);
                if (!StringHelper2.No(message.nC(line)))
                {
                    context.Xy("itemservicedate", message.nC(line), row);
                }
                context.Xy("itemlinktotxnid", message.nr(line), row);
                context.Xy("itemlinktotxnlineid", message.nB(line), row);
                context.Xy("itemother1", message.nA(line), row);
                context.Xy("itemother2", message.nd(line), row);
                context.Xy("iteminventorysiteid", message.fW("LineItems[" + line + "].InventorySiteId"), row);
                context.Xy("iteminventorysitename", message.fW("LineItems[" + line + "].InventorySiteName"), row);
                context.Xy("iteminventorysitelocationid", message.fW("LineItems[" + line + "].InventorySiteLocationId"), row);
                context.Xy("iteminventorysitelocationname", message.fW("LineItems[" + line + "].InventorySiteLocationName"), row);
                context.Xy("itemserialnumber", message.fW("LineItems[" + line + "].SerialNumber"), row);
                context.Xy("itemlotnumber", message.fW("LineItems[" + line + "].LotNumber"), row);
                context.Xy("ItemUOMSetListID", message.fW("LineItems.OverrideUOMSetId[" + line + "]"), row);
                context.Xy("ItemUOMSetFullName", message.fW("LineItems.OverrideUOMSetName[" + line + "]"), row);

                context.Xy("itemlinenumber", (lineNumber++) + "", row);
                // A line with a non-empty itemgroup is rebuilt as a LineItemRecord from
                // message.mx() and its text, as MapLineItems does. The group row takes its amount
                // from group.u(), and its custom fields come from g with true and the
                // customFieldMode value.
                string itemGroup = message.nH(line);
                if (!StringHelper2.No(itemGroup))
                {
                    LineItemRecord group = new LineItemRecord();
                    group.B(3);
                    group.Ju(message.mx());
                    group.Ja(message.P(line));
                    if (!StringHelper2.No(group.u()))
                    {
                        context.Xy("itemamount", group.u(), row);
                    }
                    context.Xy("itemcustomfields", g(context, message.P(line), true, context.DZ("customFieldMode")), row);
                    // In per-row mode the group row becomes its own finished set before any of its
                    // member rows is written.
                    if (perRow)
                    {
                        WriteHeaderFields(context, message, includeElements, culture);
                        context.yw("rows@next", nextRows);
                        context.FI();
                    }
                    // Each member row takes its group name and id from the group record, but its
                    // link ids from the parent line rather than from the member itself.
                    for (int i=0; i< group.f(); i++)
                    {
                        if (!perRow)
                        {
                            row++;
                        } 
                        else 
                        {
                            row = 0;
                        }
                        if (!StringHelper2.No(group.q(i)))
                        {
                            context.Xy("itemamount", group.q(i), row);
                        }
                        context.Xy("itemid", group.JY(i), row);
                        context.Xy("itemlineid", group.JG(i), row);
                        context.Xy("itemname", group.JB(i), row);
                        context.Xy("itemgroup", group.A(), row);
                        context.Xy("itemgroupid", group.l(), row);
                        if (!StringHelper2.No(group.Jr(i)))
                        {
                            context.Xy("itemquantity", group.Jr(i), row);
                        }
                        // A member's rate goes through the same trailing-% strip, but unlike the
                        // top-level rate it is written even when empty.
                        rate = group.Jq(i);
                        if (!StringHelper2.No(rate) && rate.EndsWith("%"))
                        {
                            rate = rate.Substring(0, rate.Length - 1);
                        }
                        context.Xy("itemrate", rate, row);
                        context.Xy("itemdescription", group.JJ(i), row);
                        context.Xy("itemtaxcode", group.JF(i), row);
                        context.Xy("itemunitofmeasure", group.Ji(i), row);
                        if (!StringHelper2.No(group.JP(i)))
                        {
                            context.Xy("itemratepercent", group.JP(i), row);
                        }
                        context.Xy("itemclass", group.u(i), row);
                        context.Xy("itemclassid", group.i(i), row);
                        context.Xy("itemservicedate", group.Jw(i), row);
                        context.Xy("itemlinktotxnid", message.nr(line), row);
                        context.Xy("itemlinktotxnlineid", message.nB(line), row);
                        context.Xy("itemother1", group.Jk(i), row);
                        context.Xy("itemother2", group.Jv(i), row);
                        context.Xy("itemcustomfields", l(context, group.x(i)), row);
                        context.Xy("itemIsGetPrintItemsInGroup", "" + group.t(), row);
                        context.Xy("itemlinenumber", (lineNumber++) + "", row);
                        if (perRow)
                        {
                            WriteHeaderFields(context, message, includeElements, culture);
                            context.yw("rows@next", nextRows);
                            context.FI();
                        }
                    }
                }
                else
                {
                    // A plain line's custom fields come from l applied to its full text. Its
                    // amount comes from message.i and is written only when non-empty.
                    context.Xy("itemcustomfields", l(context, message.P(line)), row);
                    if (!StringHelper2.No(message.i(line)))
                    {
                        context.Xy("itemamount", message.i(line), row);
                    }
                    
                    if (perRow)
                    {
                        WriteHeaderFields(context, message, includeElements, culture);
                        context.yw("rows@next", nextRows);
                        context.FI();
                    }
                }
            }
        }


        /// <summary>
        /// Takes no arguments and sets nothing. OutputSpec is filled by the static constructor,
        /// which runs before the type is first used.
        /// </summary>
        public InvoiceQbxmlMapper()
        {
        }


        /// <summary>
        /// Builds OutputSpec from seven pieces in this order: general invoice outputs, billing and
        /// shipping address outputs from BaseRequestBuilder.t, totals and per-line item outputs,
        /// BaseRequestBuilder.gin, linked-transaction and remaining header outputs, then
        /// BaseRequestBuilder.H. Names ending in # are the indexed values that WriteLineItems and
        /// WriteLinkedTransactions write per row.
        /// </summary>
        static InvoiceQbxmlMapper() 
        {
            string[] str = new string[7];
            str[0] = "<output name=referencenumber            desc='The transaction reference number.'/>" +
                "<output name=id                       desc='The unique identifier for the invoice.'/>" +
                "<output name=customername             desc='The name of the customer on the invoice.'/>" +
                "<output name=customerid               desc='The id of the customer on the invoice.'/>" +
                "<output name=account                  desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>" +
                "<output name=accountid                desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>" +
                "<output name=includelinkedtxns        desc='Indicates whether to include linked transactions in the response.' />" +
                "<output name=linktotxnid              desc='The LinkToTxnId property allows you to link to an entire transaction, pulling in all of its line items.'/>" +
                "<output name=date                     desc='The date of the transaction.'/>" +
                "<output name=shipmethod                  desc='The shipping method associated with the invoice.'/>" +
                "<output name=shipmethodid                desc='The shipping method associated with the invoice.'/>" +
                "<output name=shipdate                 desc='The shipping date associated with the invoice.'/>" +
                "<output name=memo                     desc='A memo regarding this transaction.'/>" +
                "<output name=amount                  desc='The total amount for this invoice.'/>" +
                "<output name=fob                      desc='Freight on board.'/>" +
                "<output name=message                  desc='A message to the customer to appear in the invoice.'/>" +
                "<output name=messageid                desc='A message to the customer to appear in the invoice.'/>" +
                "<output name=salesrep                 desc='A reference to (initials of) sales rep.'/>" +
                "<output name=salesrepid               desc='A reference to (initials of) sales rep.'/>" +
                "<output name=class                    desc='A reference to the class of transaction.'/>" +
                "<output name=classid                  desc='A reference to the class of transaction.'/>";
            str[1] = BaseRequestBuilder.t("billing", "Invoice", "billing ");
            str[2] = BaseRequestBuilder.t("shipping", "Invoice", "shipping ");
            str[3] = "<output name=subtotal                 desc='The gross subtotal of the invoice. This does not include tax/amount already paid.'/>" +
                "<output name=tax                      desc='The total sales tax applied to this transaction.'/>" +
                "<output name=taxitem                 desc='The agency or group sales tax is paid to.'/>" +
                "<output name=taxitemid               desc='The agency or group sales tax is paid to.'/>" +
                "<output name=taxpercent               desc='The percentage charged for sales tax.'/>" +
                "<output name=itemcount                desc='The count of line items.'/>" +
                "<output name=itemid#                  desc='The item identifier.'/>" +
                "<output name=itemname#                desc='The item name.'/>" +
                "<output name=itemlineid#              desc='The line id of the item. This lineId can be used to update this item.'/>" +
                "<output name=itemunitofmeasure#       desc='Unit of measure describing the Quantity.'/>" +
                "<output name=itemclass#               desc='Reference to the class of the item.'/>" +
                "<output name=itemclassid#             desc='Reference to the class of the item.'/>" +
                "<output name=itemlinktotxnid#         desc='A link to an existing SalesOrder transaction.'/>" + 
                "<output name=itemlinktotxnlineid#     desc='A link to a specific line of an existing SalesOrder transaction.'/>" +
                "<output name=itemoverrideaccount#     desc='An account which will override the default account for the line item.'/>" +
                "<output name=itemservicedate#         desc='For Items that represent a service, ServiceDate refers to the date of service.'/>" + 
                "<output name=itemratepercent#         desc='A markup or discount percentage. If RatePercent is specified instead of Rate, then this line item represents a percentage markup or discount, to be applied to the previous Item or Item group.'/>" +
                "<output name=itemgroup#               desc='Item group name. Reference to a group of line items this item is part of.'/>" +
                "<output name=itemgroupid#             desc='Item group id. Reference to a group of line items this item is part of.'/>" +
                "<output name=itemdescription#         desc='A description of the item.'/>" + 
                "<output name=itemquantity#            desc='The quantity of the Item or ItemGroup specified in this line.'/>" +
                "<output name=itemrate#                desc='The unit rate charged for this item.'/>" +
                "<output name=itemtaxcode#             desc='Sales tax information for this item (taxable or non-taxable).'/>" +
                "<output name=itemtaxcodeid#           desc='Sales tax information for this item (taxable or non-taxable).'/>" +
                "<output name=itemamount#              desc='Total amount for this item.'/>" +
                "<output name=itemother1#              desc='The Other1 field of this lineitem. QBXMLVersion must be set to 6.0 or higher.'/>" +
                "<output name=itemother2#              desc='The Other2 field of this lineitem. QBXMLVersion must be set to 6.0 or higher.'/>" +
                "<output name=iteminventorysiteid#     desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" +
                "<output name=iteminventorysitename#   desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" +
                "<output name=iteminventorysitelocationid#     desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/>" +
                "<output name=iteminventorysitelocationname#   desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/>" +
                "<output name=itemserialnumber#        desc='The serial number of this item. This needs QBXML version at least 11.0.'/>" +
                "<output name=itemlotnumber#           desc='The lot number of this item. This needs QBXML version at least 11.0.'/>";
            str[4] = BaseRequestBuilder.gin;
            str[5] = "<output name=transactionid#                   desc='The ID of the linked transaction.'/>" +
                "<output name=transactiontype#                 desc='The type of the linked transaction.'/>" +
                "<output name=transactionreferencenumber#            desc='The reference number of the linked transaction.'/>" +
                "<output name=transactionlinktype#             desc='Indicates the nature of a link between the transactions (based on amount value or quantity).'/>" +
                "<output name=transactionamount#               desc='The amount of the linked transaction.'/>" +
                "<output name=transactiondate#                 desc='The date of the linked transaction.'/>" +
                "<output name=txnnumber                desc='The transaction number.'/>" +
                "<output name=template                 desc='The template used by this transaction.'/>" +
                "<output name=templateid               desc='The template used by this transaction.'/>" +
                "<output name=istaxincluded            desc='Determines if tax is included in the transaction amount.'/>" +
                "<output name=suggesteddiscountamount  desc='A suggested discount amount for the Invoice.'/>" +
                "<output name=suggesteddiscountdate    desc='A suggested discount date for the Invoice.'/>" +
                "<output name=exchangerate             desc='Currency exchange rate for this invoice.'/>" +
                "<output name=balanceinhomecurrency    desc='Balance remaining in units of the home currency.'/>" +
                "<output name=currencyname             desc='Name of the currency code used for this invoice.'/>" +
                "<output name=currencyid               desc='Id of the currency code used for this invoice.'/>" +
                "<output name=ponumber                 desc='The purchase order number.'/>" +
                "<output name=duedate                  desc='The date when payment is due.'/>" +
                "<output name=terms                    desc='The payment terms.'/>" +
                "<output name=appliedamount            desc='The total amount of applied credits and payments.'/>" +
                "<output name=balance                  desc='The unpaid amount for this sale.'/>" +
                "<output name=customertaxcode          desc='The tax code specific to this customer.'/>" +
                "<output name=customertaxcodeid        desc='The tax code specific to this customer.'/>" +
                "<output name=istobeprinted            desc='Whether this invoice is to be printed.'/>" +
                "<output name=istobeemailed            desc='Whether this invoice is to be emailed.'/>" +
                "<output name=ispaid                   desc='Whether this invoice has been paid in full.'/>" +
                "<output name=ispending                desc='The transaction status (whether this transaction has been completed or it is still pending).'/>" +
                "<output name=isfinancecharge          desc='Whether this invoice includes a finance charge.'/>" +
                "<output name=timecreated              desc='The time the invoice was created.'/>" +
                "<output name=timemodified             desc='The time the invoice was modified.'/>" +
                "<output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>" +
                "<output name=other\t\t                 desc='Other data associated with the invoice. QBXMLVersion must be set to 6.0 or higher.'/>";

            str[6] = BaseRequestBuilder.H;

            // String.Concat joins the array with no separators, so OutputSpec is the seven pieces
            // placed back to back in index order.
            OutputSpec = String.Concat(str);
        }

        
    }

    
}
