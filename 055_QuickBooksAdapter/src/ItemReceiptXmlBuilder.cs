/*
 * Builds the input and output field descriptions for item receipt transactions, copies
 * caller-supplied values from a RequestContext into a RequestMessage, and copies a
 * RequestMessage's values back into context rows. ApplyHeaderFields sets header values and then
 * calls ApplyItemLines and ApplyExpenseLines, and ApplyCustomFields adds custom field pairs;
 * throughout, the branch taken depends on whether base.VF() returns 0 or 1. ReadResponse passes
 * through ReadResponseFiltered to ReadOutputByType, whose "outputitem" value picks either one row
 * per item line, expense line or linked transaction, or a single combined row. The line handlers
 * collect the ids of lines they touch so that "deleteabsentlines" can remove every other
 * pre-existing line afterward.
 */
namespace QuickBooksAdapter
{
    using System;

    /// <summary>
    /// Derives from BaseRequestBuilder and relies on its VF, d, s, fA, fB and A members; the four
    /// static strings describe outputs, the Build methods describe inputs, and the Apply and Write
    /// methods move values between context and message.
    /// </summary>
    internal class ItemReceiptXmlBuilder : BaseRequestBuilder
    {
        /// <summary>
        /// Header output descriptors; each name matches a key that WriteHeaderOutput writes once
        /// per row with yw, such as referencenumber, editsequence and timemodified.
        /// BaseRequestBuilder.H is appended after the last descriptor.
        /// </summary>
        public static readonly string HeaderOutputFields = ("<output name=id           \t\t              desc='The refId of the record.'/><output name=referencenumber             desc='Reference number for the transaction.'/><output name=vendorname                  desc='Vendor for this transaction'/><output name=vendorid                    desc='Vendor for this transaction'/><output name=date                        desc='Date of transaction.'/><output name=accountspayable             desc='Reference to the Accounts Payable account.'/><output name=accountspayableid           desc='Reference to the Accounts Payable account.'/><output name=amount                      desc='Amount of the transaction.'/><output name=includelinkedtxns           desc='Indicates whether to include linked transactions in the response.'/><output name=memo                        desc='Memo for the transaction.'/><output name=exchangerate                desc='Indicates the exchange rate for the transaction.'/><output name=txnnumber                   desc='The transaction number.'/><output name=timecreated                 desc='The time the transaction was created.'/><output name=timemodified                desc='The time the transaction was modified.'/><output name=editsequence                desc='An identifier for this copy of the object.'/><output name=istaxincluded            desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" + BaseRequestBuilder.H);
        /// <summary>
        /// Item line output descriptors; names ending in '#' match keys that WriteItemOutput writes
        /// with Xy and a row index, while itemcount has no suffix because it is written once per
        /// row with yw. BaseRequestBuilder.gin is appended at the end.
        /// </summary>
        public static readonly string ItemOutputFields = ("<output name=itemcount                        desc='The count of line items.'/><output name=itemname#                      desc='The item name.'/><output name=itemid#                        desc='The item id.'/><output name=itemgroup#                     desc='Item group name. Reference to a group of line items this item is part of.'/><output name=itemgroupid#                   desc='Item group id. Reference to a group of line items this item is part of.'/><output name=itemdescription#               desc='A description of the item.'/><output name=itemquantity#                  desc='The quantity of items or item group.'/><output name=itemtaxcode#                   desc='Sales tax information for this item.'/><output name=itemtaxcodeid#                 desc='Sales tax information for this item.'/><output name=itemamount#                    desc='Total amount for this item.'/><output name=itemunitofmeasure#             desc='Unit of measure describing the Quantity.'/><output name=itemoverrideaccount#           desc='An account which will override the default account for the line item.' /><output name=itemoverrideaccountid#         desc='An account which will override the default account for the line item.' /><output name=itemcost#                      desc='Unit cost for item.'/><output name=itemcustomer#                  desc='The name of the customer who ordered the item.'/><output name=itemcustomerid#                desc='The unique id of the customer who ordered the item..'/><output name=itemclass#                     desc='The class name of this item.'/><output name=itemclassid#                   desc='The class id of this item.'/><output name=itemlinktotxnid#               desc='A link to an existing PurchaseOrder transaction. QBXMLVersion must be set to 6.0 or higher.'/><output name=itemlinktotxnlineid#           desc='A link to an existing PurchaseOrder transaction line item. QBXMLVersion must be set to 6.0 or higher.'/><output name=itemlineid#                    desc='The line id of the item. This lineId can be used to update this item.'/><output name=itembillablestatus#            desc='Billing status of this item.'/><output name=iteminventorysiteid#           desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/><output name=iteminventorysitename#         desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/><output name=iteminventorysitelocationid#   desc='The id of the inventory site Location for this adjustment.'/><output name=iteminventorysitelocationname# desc='The name of the inventory site Location for this adjustment.'/><output name=itemserialnumber#              desc='The serial number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/><output name=itemlotnumber#                 desc='The lot number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>" + BaseRequestBuilder.gin);
        /// <summary>
        /// Expense line output descriptors; as with the item list, '#' names are written per line
        /// with an index by WriteExpenseOutput, and expenseitemcount is written once.
        /// BaseRequestBuilder.M is appended at the end.
        /// </summary>
        public static readonly string ExpenseOutputFields = ("<output name=expenseitemcount                 desc='The number of expense items'/><output name=expensememo#                   desc='A memo for this expense line.'/> <output name=expenseaccount#                desc='The account that this expense line is being charged to.'/> <output name=expenseaccountid#              desc='The account that this expense line is being charged to.'/> <output name=expenseamount#                 desc='The total amount of this expense line.'/> <output name=expensebillablestatus#         desc='The billing status of this expense line.'/> <output name=expensecustomer#               desc='The customer associated with this expense line.'/> <output name=expensecustomerid#             desc='The unique id of the customer associated with this expense line.'/> <output name=expenseclass#                  desc='The class name of this expense.'/> <output name=expenseclassid#                desc='The class name of this expense.'/> <output name=expensetaxcode#                desc='Sales tax information for this item.'/> <output name=expensetaxcodeid#              desc='Sales tax information for this item.'/> <output name=expenselineid#                 desc='The line id of this item. The lineId can be used to update this item.'/> " + BaseRequestBuilder.M);
        /// <summary>
        /// Linked transaction outputs, all indexed; WriteLinkedTxnOutput fills these names. Unlike
        /// the other three lists, nothing from BaseRequestBuilder is appended here.
        /// </summary>
        public static readonly string LinkedTxnOutputFields = "<output name=transactionid#                   desc='ID of a linked transaction.'/><output name=transactiontype#                 desc='Type of a linked transaction.'/><output name=transactionreferencenumber#            desc='Reference number of a linked transaction.'/><output name=transactionlinktype#             desc='Indicates the nature of a link between the transactions (based on amount value or quantity).'/><output name=transactionamount#               desc='Amount of a linked transaction.'/><output name=transactiondate#                 desc='Date of a linked transaction.'/>";

        /// <summary>
        /// Builds the header input descriptors by appending one fragment per field to a QbXmlBuffer
        /// and returning its text. When base.VF() returns 0, date is marked req=true and a
        /// linktotxnid input is added; for any other result date has no req attribute and an empty
        /// string is written in place of linktotxnid. ApplyHeaderFields reads every one of these
        /// keys, linktotxnid included, whichever result VF gives.
        /// </summary>
        protected internal virtual string BuildTransactionInputs()
        {
            QbXmlBuffer buffer = new QbXmlBuffer();
            buffer.wX("<input name=vendorname             desc='Reference to the vendor for this transaction.'/>");
            buffer.wX("<input name=vendorid               desc='Reference to the vendor for this transaction.'/>");
            // The req attribute is spliced into the tag only in the VF() == 0 case; otherwise an
            // empty string leaves the fragment with just the description.
            buffer.wX("<input name=date                   desc='Date of transaction.'  " + ((base.VF() == 0) ? "req=true" : "") + "/>");
            buffer.wX("<input name=referencenumber        desc='Reference number for the transaction.'/>");
            buffer.wX("<input name=accountspayable        desc='Reference to the Accounts Payable account.'/>");
            buffer.wX("<input name=accountspayableid      desc='Reference to the Accounts Payable account.'/>");
            buffer.wX("<input name=includelinkedtxns      desc='Indicates whether to include linked transactions in the response.' />");
            buffer.wX("<input name=memo                   desc='Memo of transaction.'/>");
            buffer.wX("<input name=exchangerate           desc='Indicates the exchange rate for the transaction.'/>");
            buffer.wX("<input name=istaxincluded           desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>");
            buffer.wX("<input name=customFieldMode        desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>");
            buffer.wX((base.VF() == 0) ? "<input name=linktotxnid  desc='An id for the purchase order that is being linked to this item receipt.' />" : "");
            string result = buffer.ToString();
            return result;
        }

        /// <summary>
        /// Joins four fragments in order; the second and third are empty strings unless base.VF()
        /// returns 1, so itemlineid and item_behavior are offered only in that case. That matches
        /// ApplyItemLines, which demands an item_behavior on every visited line and locates lines
        /// by itemlineid only when VF returns 1.
        /// </summary>
        protected internal virtual string BuildItemInputs()
        {
            string[] parts = new string[] { "<input name=itemname#     \t\t\t\t    desc='The name of the kind of item.' /><input name=itemid#     \t\t\t\t            desc='The id of the kind of item.' /><input name=itemgroup#     \t\t\t\t        desc='The name of the group of line items.' /><input name=itemgroupid#     \t\t\t\t      desc='The id of the group of line items.' /><input name=itemdescription#     \t\t\t\t  desc='A description of the item.' /><input name=itemquantity#     \t\t\t\t      desc='The quantity of items or item group.' /><input name=itemtaxcode#     \t\t\t    \t  desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' /><input name=itemtaxcodeid#     \t\t\t\t    desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' /><input name=itemamount#     \t\t\t\t        desc='The total amount of this item.' /><input name=itemunitofmeasure#     \t\t\t\tdesc='Unit of measure describing the Quantity. This requires QBXML Version 7.0 or higher.' /><input name=itemoverrideaccount#     \t\t\tdesc='An account which will override the default account for the line item.' /><input name=itemoverrideaccountid#     \t\tdesc='An account which will override the default account for the line item.' /><input name=itemcost#     \t\t\t\t          desc='Unit cost for an item.' /><input name=itemcustomer#     \t\t\t\t      desc='The name of the customer who ordered the item. ' /><input name=itemcustomerid#     \t\t\t\t    desc='The unique id of the customer who ordered the item. ' /><input name=itemclass#     \t\t\t\t        desc='The class of item.' /><input name=itemclassid#     \t\t\t\t      desc='Unique id for the class of item.' /><input name=itemlinktotxnid#               desc='A link to an existing PurchaseOrder transaction. QBXMLVersion must be set to 6.0 or higher.'/><input name=itemlinktotxnlineid#           desc='A link to an existing PurchaseOrder transaction line item. QBXMLVersion must be set to 6.0 or higher.'/>", (base.VF() == 1) ? "<input name=itemlineid#     desc='The line id of the item. This lineId used to update this item.' />" : "", (base.VF() == 1) ? "<input name=item_behavior#   desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "", "<input name=itembillablestatus#     \t\t\t\tdesc='Billing status of this item.' values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' /><input name=iteminventorysiteid#           desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/><input name=iteminventorysitename#         desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/><input name=iteminventorysitelocationid#   desc='The id of the inventory site Location for this adjustment.'/><input name=iteminventorysitelocationname# desc='The name of the inventory site Location for this adjustment.'/><input name=itemserialnumber#              desc='The serial number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/><input name=itemlotnumber#                 desc='The lot number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>" };
            return string.Concat(parts);
        }

        /// <summary>
        /// Joins three fragments; expensebehavior is offered only when base.VF() returns 1, the
        /// same case in which ApplyExpenseLines requires it on every visited expense line.
        /// expenselineid is always offered.
        /// </summary>
        protected internal virtual string BuildExpenseInputs()
        {
            string[] parts = new string[] { "<input name=expenseaccount#            desc='The account that this expense line is being charged to.'/><input name=expenseaccountid#               desc='The account that this expense line is being charged to.'/><input name=expensememo#                    desc='A memo for this expense line.'/><input name=expenseamount#     \t           desc='The total amount of this expense line.' /><input name=expensebillablestatus#     \t\t desc='The billing status of this expense line. '  values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' /><input name=expensecustomer#     \t\t\t\t   desc='The customer associated with this expense line.' /><input name=expensecustomerid#     \t\t\t\t desc='The unique id of the customer associated with this expense line.' /><input name=expenseclass#     \t\t\t\t       desc='The class name of this expense. ' /><input name=expenseclassid#     \t\t\t\t     desc='The class name of this expense. ' /><input name=expensetaxcode#     \t\t\t\t     desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' /><input name=expensetaxcodeid#     \t\t\t\t   desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />", (base.VF() == 1) ? "<input name=expensebehavior#  desc='The behavior for the expense. This is required for updating expenses. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "", "<input name=expenselineid#                  desc='The line id of this item. The lineId can be used to update this item.'/> " };
            return string.Concat(parts);
        }

        /// <summary>
        /// Copies each header key read with context.DZ onto the message only when d returns false
        /// for its value, so keys the caller left out leave the message as it was. The date goes
        /// through BaseRequestBuilder.s before its setter, while exchangerate and istaxincluded are
        /// passed to eA as "Name=value" strings, istaxincluded after StringHelper2.sT with false as
        /// its second argument. Item lines are applied after all header values and before expense
        /// lines.
        /// </summary>
        protected internal void ApplyHeaderFields(RequestContext context, RequestMessage message)
        {
            string referenceNumber = context.DZ("referencenumber");
            if (!d(referenceNumber))
            {
                message.et(referenceNumber);
            }
            string vendorName = context.DZ("vendorname");
            if (!d(vendorName))
            {
                message.em(vendorName);
            }
            string vendorId = context.DZ("vendorid");
            if (!d(vendorId))
            {
                message.eb(vendorId);
            }
            string date = context.DZ("date");
            if (!d(date))
            {
                message.eJ(BaseRequestBuilder.s(date));
            }
            string accountsPayable = context.DZ("accountspayable");
            if (!d(accountsPayable))
            {
                message.v(accountsPayable);
            }
            string accountsPayableId = context.DZ("accountspayableid");
            if (!d(accountsPayableId))
            {
                message.s(accountsPayableId);
            }
            string memo = context.DZ("memo");
            if (!d(memo))
            {
                message.ee(memo);
            }
            string flagValue = context.DZ("");
            if (!d(flagValue))
            {
                message.ss(BoolFormatter.f(flagValue));
            }
            string exchangeRate = context.DZ("exchangerate");
            if (!d(exchangeRate))
            {
                message.eA("ExchangeRate=" + exchangeRate);
            }
            string linkToTxnId = context.DZ("linktotxnid");
            if (!d(linkToTxnId))
            {
                message.es(linkToTxnId);
            }
            string isTaxIncluded = context.DZ("istaxincluded");
            if (!d(isTaxIncluded))
            {
                message.eA("IsTaxIncluded=" + StringHelper2.sT(isTaxIncluded, false));
            }
            // The line handlers come last and in this order; both read base.VF() again to pick the
            // same mode the header inputs were described for.
            this.ApplyItemLines(context, message);
            this.ApplyExpenseLines(context, message);
        }

        /// <summary>
        /// Applies item lines in one of two modes chosen by base.VF(). With 1, existing lines on
        /// the message are found by line id and added, deleted or updated according to each line's
        /// item_behavior; with 0, one line is added per input index. Group lines and linked lines
        /// take different fields from plain item lines. After the loop, mode 1 writes back saved
        /// group records, optionally removes existing lines the input did not mention, and adds
        /// ClearItemLinesFlag when lines were processed but none remain.
        /// </summary>
        private void ApplyItemLines(RequestContext context, RequestMessage message)
        {
            // Stays null unless VF returns 1; only that mode reads it, in the deleteabsentlines
            // pass at the end.
            string[] existingLineIds = null;
            // Collects LineItemRecord objects built from existing lines that carry a group id;
            // they are written back to the message after the main loop.
            LineItemList groupRecords = new LineItemList();
            int lineCount = 0;
            int index;
            if (base.VF() == 1)
            {
                // Snapshots the id of every existing line before the loop adds or removes any, so
                // the deletion pass compares against the original set even after indices shift.
                existingLineIds = new string[message.v()];
                for (index = 0; index < message.v(); index++)
                {
                    existingLineIds[index] = message.sk(index);
                    // A record is kept for each existing line for which StringHelper2.No returns
                    // false on sq(index), the same value UPDATE falls back to as the group id; the
                    // record is seeded with B(0), the message's sW() value and that line's
                    // sv(index) XML.
                    if (!StringHelper2.No(message.sq(index)))
                    {
                        LineItemRecord groupRecord = new LineItemRecord();
                        groupRecord.B(0);
                        groupRecord.Ju(message.sW());
                        groupRecord.Ja(message.sv(index));
                        groupRecords.Add(groupRecord);
                    }
                }
                // The loop bound in this mode is whatever context.DV returns for the item_behavior
                // key, so the number of lines visited is tied to that input rather than to the
                // other item keys.
                lineCount = context.DV("item_behavior");
            }
            else if (base.VF() == 0)
            {
                IStringStore store = context.Fa();
                // The loop bound is the largest bN value among the keys bU returns for the "item*"
                // pattern; with no such keys it stays 0 and no line is added. For example, keys
                // giving 2, 3 and 1 yield lineCount 3, so indexes 0 to 2 are processed.
                string[] keys = store.bU("item*");
                lineCount = 0;
                for (index = 0; index < keys.Length; index++)
                {
                    if (store.bN(keys[index]) > lineCount)
                    {
                        lineCount = store.bN(keys[index]);
                    }
                }
                message.c();
            }
            string updatedLineIds = "";
            // Each iteration reads every per-line input at the same index with context.yb.
            // position starts equal to index; mode 1 changes it to the matching existing line or
            // to the new slot, and every later setter writes at position.
            for (index = 0; index < lineCount; index++)
            {
                string lineId = context.yb("itemlineid", index);
                string itemName = context.yb("itemname", index);
                string itemId = context.yb("itemid", index);
                string description = context.yb("itemdescription", index);
                string quantity = context.yb("itemquantity", index);
                string unitOfMeasure = context.yb("itemunitofmeasure", index);
                string cost = context.yb("itemcost", index);
                string amount = context.yb("itemamount", index);
                string customer = context.yb("itemcustomer", index);
                string customerId = context.yb("itemcustomerid", index);
                string className = context.yb("itemclass", index);
                string classId = context.yb("itemclassid", index);
                string linkToTxnId = context.yb("itemlinktotxnid", index);
                string linkToTxnLineId = context.yb("itemlinktotxnlineid", index);
                string taxCode = context.yb("itemtaxcode", index);
                string taxCodeId = context.yb("itemtaxcodeid", index);
                string billableStatus = context.yb("itembillablestatus", index);
                string overrideAccount = context.yb("itemoverrideaccount", index);
                string overrideAccountId = context.yb("itemoverrideaccountid", index);
                string serialNumber = context.yb("itemserialnumber", index);
                string lotNumber = context.yb("itemlotnumber", index);
                string inventorySiteId = context.yb("iteminventorysiteid", index);
                string inventorySiteName = context.yb("iteminventorysitename", index);
                string inventorySiteLocationId = context.yb("iteminventorysitelocationid", index);
                string inventorySiteLocationName = context.yb("iteminventorysitelocationname", index);
                string groupName = context.yb("itemgroup", index);
                string groupId = context.yb("itemgroupid", index);
                string behavior = context.yb("item_behavior", index);
                int position = index;
                if (base.VF() == 1)
                {
                    // Mode 1 needs a behavior on every visited line; a missing one aborts the
                    // whole request with a bad-request error rather than skipping the line.
                    if (StringHelper2.No(behavior))
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", new object[] { "item_behavior" });
                    }
                    // When the input names a group, a group id or a line id, f is consulted with
                    // the saved group records and this index; a true result skips the rest of this
                    // iteration, so no setter runs for the line.
                    if (!(StringHelper2.No(groupName) && StringHelper2.No(groupId) && StringHelper2.No(lineId)))
                    {
                        if (this.f(groupRecords, 0, context, index))
                        {
                            continue;
                        }
                    }
                    // ToUpper makes the behavior comparison case-insensitive. ADD takes position
                    // from the v() count read before P is called and sets the line id to "-1"; for
                    // example, with 3 existing lines the new line is written at position 3.
                    if (behavior.ToUpper().Equals("ADD"))
                    {
                        lineId = "-1";
                        position = message.v();
                        message.P();
                    }
                    else
                    {
                        // Any behavior other than ADD must name an existing line. Its id is
                        // appended to updatedLineIds with a trailing comma so the deletion pass
                        // keeps it, and position becomes that line's index.
                        if (!StringHelper2.No(lineId))
                        {
                            updatedLineIds = updatedLineIds + lineId + ",";
                            int match;
                            for (match = 0; match < message.v(); match++)
                            {
                                if (lineId.Equals(message.sk(match)))
                                {
                                    position = match;
                                    break;
                                }
                            }
                            // match reaches v() only when the search finished without finding an
                            // equal id, which is the not-found case; a found id breaks out
                            // earlier.
                            if (match == message.v())
                            {
                                throw QueryErrorFactory.CreateBadRequest("500", "The line item of lineid {0} can not be found.", new object[] { lineId });
                            }
                        }
                        else
                        {
                            throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", new object[] { "itemlineid" });
                        }
                    }
                    // DELETE removes the located line with se and skips every setter. Its id has
                    // already been added to updatedLineIds, which does no harm because the
                    // deletion pass would only try to remove it again.
                    if (behavior.ToUpper().Equals("DELETE"))
                    {
                        message.se(position);
                        continue;
                    }
                    // For UPDATE, group and item references left null in the input are filled from
                    // the existing line, so the group, link and item checks below see the current
                    // values. Only null triggers this; an empty string that was supplied is kept
                    // as it is.
                    if (behavior.ToUpper().Equals("UPDATE"))
                    {
                        if (groupName == null)
                        {
                            groupName = message.sp(position);
                        }
                        if (groupId == null)
                        {
                            groupId = message.sq(position);
                        }
                        if (itemName == null)
                        {
                            itemName = message.sR(position);
                        }
                        if (itemId == null)
                        {
                            itemId = message.sd(position);
                        }
                    }
                    // The line id, "-1" for an added line, is written at position before any
                    // field, for every behavior that reaches this point, including ones other than
                    // ADD, DELETE and UPDATE.
                    message.qx(position, lineId);
                }
                else if (base.VF() == 0)
                {
                    message.P();
                }
                // isGroup is set when either a group name or a group id is given, and isLinked
                // when either link value is given. Linking together with a group, item name or
                // item id is rejected before any field is written.
                bool isGroup = false;
                bool isLinked = false;
                if (!(StringHelper2.No(groupName) && StringHelper2.No(groupId)))
                {
                    isGroup = true;
                }
                if (!(StringHelper2.No(linkToTxnId) && StringHelper2.No(linkToTxnLineId)))
                {
                    isLinked = true;
                    if (isGroup || !StringHelper2.No(itemName) || !StringHelper2.No(itemId))
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "Cannot specify an item when Linking a transaction", new object[0]);
                    }
                }
                // Quantity and unit of measure are written before the branch choice, so group,
                // linked and plain lines all receive them. fB gets 5 for quantity and cost and 2
                // for amounts.
                if (!StringHelper2.No(quantity))
                {
                    message.qY(position, BaseRequestBuilder.fB(quantity, 5));
                }
                if (!d(unitOfMeasure))
                {
                    message.qK(position, unitOfMeasure);
                }
                // Transaction links are written only when VF returns 0. The request is rejected
                // when d gives different results for the link id and the link line id. Both values
                // are then passed to eA as indexed strings, so position 2 gives
                // "ItemLineLinkToTxnId[2]=..." and the matching line-id entry; a linked line
                // additionally takes only its amount.
                if (isLinked && (base.VF() == 0))
                {
                    if (d(linkToTxnId) != d(linkToTxnLineId))
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "Both the ItemLinkToTxnId and ItemLinkToTxnLineId must be specified to link a line item to a {0}.", new object[] { "PurchaseOrder" });
                    }
                    message.eA("ItemLineLinkToTxnId[" + position + "]=" + linkToTxnId);
                    message.eA("ItemLineLinkToTxnLineId[" + position + "]=" + linkToTxnLineId);
                    if (!StringHelper2.No(amount))
                    {
                        message.ql(position, BaseRequestBuilder.fB(amount, 2));
                    }
                }
                else if (isGroup)
                {
                    if (!StringHelper2.No(groupName))
                    {
                        message.qf(position, groupName);
                    }
                    if (!StringHelper2.No(groupId))
                    {
                        message.qa(position, groupId);
                    }
                }
                else
                {
                    if (!StringHelper2.No(itemName))
                    {
                        message.qV(position, itemName);
                    }
                    if (!StringHelper2.No(itemId))
                    {
                        message.qh(position, itemId);
                    }
                    if (!d(description))
                    {
                        message.qD(position, description);
                    }
                    if (!StringHelper2.No(cost))
                    {
                        message.qU(position, BaseRequestBuilder.fB(cost, 5));
                    }
                    if (!StringHelper2.No(amount))
                    {
                        message.ql(position, BaseRequestBuilder.fB(amount, 2));
                    }
                    if (!d(customer))
                    {
                        message.qS(position, customer);
                    }
                    if (!d(customerId))
                    {
                        message.qj(position, customerId);
                    }
                    if (!d(className))
                    {
                        message.qb(position, className);
                    }
                    if (!d(classId))
                    {
                        message.qE(position, classId);
                    }
                    if (!d(taxCode))
                    {
                        message.qo(position, taxCode);
                    }
                    if (!d(taxCodeId))
                    {
                        message.qP(position, taxCodeId);
                    }
                    if (!StringHelper2.No(billableStatus))
                    {
                        // The billable status text is converted by
                        // BillableStatusConverter.ParseBillableStatus before qq receives it;
                        // WriteItemOutput reverses this with FormatBillableStatus.
                        message.qq(position, BillableStatusConverter.ParseBillableStatus(billableStatus));
                    }
                    if (!d(overrideAccount))
                    {
                        message.qM(position, overrideAccount);
                    }
                    if (!d(overrideAccountId))
                    {
                        message.qg(position, overrideAccountId);
                    }
                    if (!d(inventorySiteLocationId))
                    {
                        message.eA("LineItems[" + position + "].InventorySiteLocationId=" + inventorySiteLocationId);
                    }
                    if (!d(inventorySiteLocationName))
                    {
                        message.eA("LineItems[" + position + "].InventorySiteLocationName=" + inventorySiteLocationName);
                    }
                    if (!d(inventorySiteId))
                    {
                        message.eA("LineItems[" + position + "].InventorySiteId=" + inventorySiteId);
                    }
                    if (!d(inventorySiteName))
                    {
                        message.eA("LineItems[" + position + "].InventorySiteName=" + inventorySiteName);
                    }
                    if (!d(serialNumber))
                    {
                        message.eA("LineItems[" + position + "].SerialNumber=" + serialNumber);
                    }
                    if (!d(lotNumber))
                    {
                        message.eA("LineItems[" + position + "].LotNumber=" + lotNumber);
                    }
                }
                // An UPDATE that supplies no amount gets one recomputed from the line's stored
                // cost and quantity, both passed through g; it is written only when both results
                // are zero or more. For example, cost 2.5 and quantity 4 give 10, formatted by fA
                // with 2.
                if ((base.VF() == 1) && behavior.ToUpper().Equals("UPDATE") && StringHelper2.No(amount))
                {
                    double unitCost = this.g(message.sJ(position));
                    double itemQuantity = this.g(message.sn(position));
                    if ((unitCost >= 0d) && (itemQuantity >= 0d))
                    {
                        message.ql(position, BaseRequestBuilder.fA(unitCost * itemQuantity, 2));
                    }
                }
                // In mode 0 custom fields returned by K for "ItemCustomFields" at this index are
                // spliced into the line XML. The positions passed to StringHelper.g are just past
                // the first '>' and at the last '<' of sv(index); for text starting
                // "<ItemLineAdd>" the first '>' is at 12, so 13 is passed. That inner text is
                // rewrapped in ItemLineAdd, or ItemGroupLineAdd for a group, with the custom
                // fields before the closing tag. index equals position in this mode.
                if (base.VF() == 0)
                {
                    string customFields = this.K(context, "ItemCustomFields", index);
                    if (!StringHelper2.No(customFields))
                    {
                        string openTag = isGroup ? "<ItemGroupLineAdd>" : "<ItemLineAdd>";
                        string closeTag = isGroup ? "</ItemGroupLineAdd>" : "</ItemLineAdd>";
                        string lineXml = message.sv(index);
                        message.z(index, openTag + StringHelper.g(lineXml, lineXml.IndexOf(">") + 1, lineXml.LastIndexOf("<")) + customFields + closeTag);
                    }
                }
            }
            // Writes back the group records gathered before the loop. A record whose g() is "-1"
            // is written as a new line at the current count after P; any other record replaces the
            // existing line with the same id, and that id joins updatedLineIds so the deletion
            // pass keeps it. An id with no matching line is passed over without error.
            if (base.VF() == 1)
            {
                for (index = 0; index < groupRecords.VX(); index++)
                {
                    int count = message.v();
                    LineItemRecord groupRecord = (LineItemRecord)groupRecords.f(index);
                    string groupLineId = groupRecord.g();
                    if (groupLineId.Equals("-1"))
                    {
                        message.P();
                        message.z(count, groupRecord.d());
                    }
                    else
                    {
                        updatedLineIds = updatedLineIds + groupLineId + ",";
                        for (int match = 0; match < count; match++)
                        {
                            if (groupLineId.Equals(message.sk(match)))
                            {
                                message.z(match, groupRecord.d());
                                break;
                            }
                        }
                    }
                }
                // Deletion of untouched lines happens only when deleteabsentlines, lowercased,
                // contains "itemreceiptlineitems"; the check is a substring test, so a value
                // naming several collections also qualifies.
                if (!StringHelper2.No(context.DZ("deleteabsentlines")))
                {
                    string deleteAbsentLines = context.DZ("deleteabsentlines").ToLower();
                    if (deleteAbsentLines.Contains("itemreceiptlineitems"))
                    {
                        for (index = 0; index < existingLineIds.Length; index++)
                        {
                            string existingId = existingLineIds[index];
                            // The leading comma lets each id be matched as a whole entry. For
                            // example, updatedLineIds "12-A,15-B," becomes ",12-A,15-B," and the
                            // search for ",15-B," succeeds, while an id "2-A" is not found inside
                            // "12-A" because ",2-A," does not occur.
                            if (("," + updatedLineIds).IndexOf("," + existingId + ",") == -1)
                            {
                                // The index of each absent id is looked up again on every pass
                                // because earlier removals shift the remaining lines.
                                for (int match = 0; match < message.v(); match++)
                                {
                                    if (existingId.Equals(message.sk(match)))
                                    {
                                        message.se(match);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // When at least one input line was processed but no item line remains on the
                // message, "ClearItemLinesFlag=True" is passed to eA so the empty line set is
                // signalled explicitly.
                if ((lineCount > 0) && (message.v() == 0))
                {
                    message.eA("ClearItemLinesFlag=True");
                }
            }
        }

        /// <summary>
        /// Mirrors ApplyItemLines for expense lines, without group records, link checks or amount
        /// recomputation. Mode 1 edits existing lines found by expenselineid according to
        /// expensebehavior, and mode 0 adds one expense line per input index. Each value is written
        /// only when present, custom fields are spliced only in mode 0, and in mode 1
        /// deleteabsentlines containing "itemreceiptexpenseitems" removes the existing lines the
        /// input did not mention.
        /// </summary>
        private void ApplyExpenseLines(RequestContext context, RequestMessage message)
        {
            int index;
            int position;
            IStringStore store;
            string[] keys;
            int match;
            string customFields;
            string[] existingLineIds = null;
            string updatedLineIds = "";
            int lineCount = 0;
            if (base.VF() == 1)
            {
                // Snapshots every existing expense line id before any line is added or removed,
                // for the deletion pass at the end.
                existingLineIds = new string[message.Y()];
                for (index = 0; index < message.Y(); index++)
                {
                    existingLineIds[index] = message.n(index);
                }
                // In mode 1 the number of expense lines visited is whatever context.DV returns for
                // the expensebehavior key.
                lineCount = context.DV("expensebehavior");
            }
            else if (base.VF() == 0)
            {
                store = context.Fa();
                // The loop bound is the largest bN value among the keys bU returns for "expense*";
                // with none it stays 0 and no expense line is added.
                keys = store.bU("expense*");
                lineCount = 0;
                index = 0;
                while (index < keys.Length)
                {
                    if (store.bN(keys[index]) > lineCount)
                    {
                        lineCount = store.bN(keys[index]);
                    }
                    index++;
                }
                message.q();
            }
            for (index = 0; index < lineCount; index++)
            {
                string account = context.yb("expenseaccount", index);
                string accountId = context.yb("expenseaccountid", index);
                string memo = context.yb("expensememo", index);
                string amount = context.yb("expenseamount", index);
                string billableStatus = context.yb("expensebillablestatus", index);
                string customer = context.yb("expensecustomer", index);
                string customerId = context.yb("expensecustomerid", index);
                string className = context.yb("expenseclass", index);
                string classId = context.yb("expenseclassid", index);
                string taxCode = context.yb("expensetaxcode", index);
                string taxCodeId = context.yb("expensetaxcodeid", index);
                string lineId = context.yb("expenselineid", index);
                string behavior = context.yb("expensebehavior", index);
                position = index;
                if (base.VF() == 1)
                {
                    // Every visited expense line in mode 1 must have a behavior; a missing one
                    // aborts the request with a bad-request error.
                    if (StringHelper2.No(behavior))
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", new object[] { "expensebehavior" });
                    }
                    // ADD places the new expense line at the Y() count read before t is called and
                    // gives it the line id "-1"; with 2 existing expense lines it lands at
                    // position 2.
                    if (behavior.ToUpper().Equals("ADD"))
                    {
                        lineId = "-1";
                        position = message.Y();
                        message.t();
                    }
                    else
                    {
                        if (!StringHelper2.No(lineId))
                        {
                            // The named id is recorded with a trailing comma for the deletion
                            // pass, and position moves to the matching expense line.
                            updatedLineIds = updatedLineIds + lineId + ",";
                            for (match = 0; match < message.Y(); match++)
                            {
                                if (lineId.Equals(message.n(match)))
                                {
                                    position = match;
                                    break;
                                }
                            }
                            // match equals the Y() count only when no existing expense line has
                            // this id, so the request fails instead of editing an unrelated line.
                            if (match == message.Y())
                            {
                                throw QueryErrorFactory.CreateBadRequest("500", "The expense item of lineid {0} can not be found.", new object[] { lineId });
                            }
                        }
                        else
                        {
                            throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", new object[] { "expenselineid" });
                        }
                    }
                    // DELETE removes the located expense line with Y(position) and skips every
                    // setter for it.
                    if (behavior.ToUpper().Equals("DELETE"))
                    {
                        message.Y(position);
                        continue;
                    }
                    // The line id, "-1" for added lines, is written before the expense fields for
                    // any behavior that reaches here.
                    message.P(position, lineId);
                }
                else if (base.VF() == 0)
                {
                    message.t();
                }
                if (!StringHelper2.No(account))
                {
                    message.q(position, account);
                }
                if (!StringHelper2.No(accountId))
                {
                    message.l(position, accountId);
                }
                if (!d(memo))
                {
                    message.K(position, memo);
                }
                if (!StringHelper2.No(amount))
                {
                    // The amount is passed through fB with 2, the same precision used for item
                    // amounts.
                    message.E(position, BaseRequestBuilder.fB(amount, 2));
                }
                if (!StringHelper2.No(billableStatus))
                {
                    // The billable status text is converted by ParseBillableStatus;
                    // WriteExpenseOutput formats it back with FormatBillableStatus.
                    message.f(position, BillableStatusConverter.ParseBillableStatus(billableStatus));
                }
                if (!d(customer))
                {
                    message.Y(position, customer);
                }
                if (!d(customerId))
                {
                    message.g(position, customerId);
                }
                if (!d(className))
                {
                    message.x(position, className);
                }
                if (!d(classId))
                {
                    message.h(position, classId);
                }
                if (!d(taxCode))
                {
                    message.n(position, taxCode);
                }
                if (!d(taxCodeId))
                {
                    message.c(position, taxCodeId);
                }
                // In mode 0 custom fields from K for "ExpenseCustomFields" are spliced into the
                // expense line. The existing XML is obtained by passing
                // "ExpenseLineAggregate[index]" to eA, and the rewrapped text is passed back as
                // "ExpenseLineAggregate[index]=" followed by an ExpenseLineAdd element holding the
                // inner text and the custom fields; index 1 gives the key
                // "ExpenseLineAggregate[1]".
                if ((base.VF() == 0) && !StringHelper2.No(customFields = this.K(context, "ExpenseCustomFields", index)))
                {
                    string openTag = "<ExpenseLineAdd>";
                    string closeTag = "</ExpenseLineAdd>";
                    string lineXml = message.eA("ExpenseLineAggregate[" + index + "]");
                    message.eA(string.Concat(new object[] { "ExpenseLineAggregate[", index, "]=", openTag, StringHelper.g(lineXml, lineXml.IndexOf(">") + 1, lineXml.LastIndexOf("<")), customFields, closeTag }));
                }
            }
            // Runs only in mode 1 and only when deleteabsentlines, lowercased, contains
            // "itemreceiptexpenseitems"; existingLineIds is non-null in exactly that mode.
            if ((base.VF() == 1) && !StringHelper2.No(context.DZ("deleteabsentlines")))
            {
                string deleteAbsentLines = context.DZ("deleteabsentlines").ToLower();
                if (deleteAbsentLines.Contains("itemreceiptexpenseitems"))
                {
                    index = 0;
                    while (index < existingLineIds.Length)
                    {
                        string item = existingLineIds[index];
                        // As for item lines, the leading comma makes each id match only as a whole
                        // entry of updatedLineIds.
                        if (("," + updatedLineIds).IndexOf("," + item + ",") == -1)
                        {
                            match = 0;
                            // The expense line is searched again each time because earlier
                            // removals change the positions of the lines after it.
                            while (match < message.Y())
                            {
                                if (item.Equals(message.n(match)))
                                {
                                    message.Y(match);
                                    break;
                                }
                                match++;
                            }
                        }
                        index++;
                    }
                }
            }
            // When mode 1 processed at least one expense input but no expense line remains,
            // "ClearExpenseLinesFlag=True" is passed to eA.
            if (((base.VF() == 1) && (lineCount > 0)) && (message.Y() == 0))
            {
                message.eA("ClearExpenseLinesFlag=True");
            }
        }

        /// <summary>
        /// Adds custom field name and value pairs. IncludeRetElements is always set to TxnID,
        /// EditSequence and DataExtRet; eq is called with sF() once before the pairs when any
        /// customfield_name exists, and again after them when at least one name passed
        /// StringHelper2.No. Names for which No returns true are skipped with their values, and a
        /// null value is sent as an empty string. With VF returning 1, i then runs on the same
        /// context and message.
        /// </summary>
        protected internal void ApplyCustomFields(RequestContext context, RequestMessage message)
        {
            int fieldCount = context.DV("customfield_name");
            bool hasFields = false;
            message.eA("IncludeRetElements=TxnID,EditSequence,DataExtRet");
            if (fieldCount > 0)
            {
                message.eq(message.sF());
            }
            for (int i = 0; i < fieldCount; i++)
            {
                string fieldName = context.yb("customfield_name", i);
                if (!StringHelper2.No(fieldName))
                {
                    string fieldValue = context.yb("customfield_value", i);
                    fieldValue = (fieldValue != null) ? fieldValue : "";
                    message.qw(fieldName, fieldValue);
                    hasFields = true;
                }
            }
            if (hasFields)
            {
                message.eq(message.sF());
            }
            if (base.VF() == 1)
            {
                this.i(context, message);
            }
        }

        /// <summary>
        /// Reads with an empty filter, which WriteHeaderOutput treats as a request for every header
        /// field.
        /// </summary>
        protected internal void ReadResponse(RequestContext context, RequestMessage message)
        {
            this.ReadResponseFiltered(context, message, new StringSet<string>());
        }

        /// <summary>
        /// Passes an empty remote name, which ReadOutputByType stores as rows@next for each row it
        /// finishes.
        /// </summary>
        protected internal void ReadResponseFiltered(RequestContext context, RequestMessage message, StringSet<string> valList)
        {
            this.ReadOutputByType(context, message, "", valList);
        }

        /// <summary>
        /// Writes the response into context rows. Y runs first with the response XML from sX. When
        /// outputitem is "lineitem", "expenseitem" or "linkedtxn", only that collection is written,
        /// one row per entry, each carrying header values. Any other value, or none, writes one row
        /// with header, linked transactions, expenses and items in that order.
        /// </summary>
        protected internal void ReadOutputByType(RequestContext context, RequestMessage message, string remoteName, StringSet<string> valList)
        {
            this.Y(context, null, message.sX());
            string tag = context.DZ("outputitem");
            if (!StringHelper2.No(tag) && tag.Equals("lineitem"))
            {
                this.WriteItemOutput(context, message, true, remoteName, valList);
            }
            else if (!StringHelper2.No(tag) && tag.Equals("expenseitem"))
            {
                this.WriteExpenseOutput(context, message, true, remoteName, valList);
            }
            else if (!StringHelper2.No(tag) && tag.Equals("linkedtxn"))
            {
                this.WriteLinkedTxnOutput(context, message, true, remoteName, valList);
            }
            else
            {
                this.WriteHeaderOutput(context, message, valList);
                this.WriteLinkedTxnOutput(context, message, false, remoteName, valList);
                this.WriteExpenseOutput(context, message, false, remoteName, valList);
                this.WriteItemOutput(context, message, false, remoteName, valList);
                context.yw("rows@next", remoteName);
                context.FI();
            }
        }

        /// <summary>
        /// Writes header values with yw. With an empty valList every field is written; otherwise a
        /// field is written only when its response element name, such as VendorRef or TxnID, is in
        /// the list, and one name can release two keys. includelinkedtxns is written
        /// unconditionally, and the line and linked transaction aggregates also need their Include
        /// flag to pass StringHelper2.sT with false as the fallback.
        /// </summary>
        private void WriteHeaderOutput(RequestContext context, RequestMessage message, StringSet<string> valList)
        {
            int filterCount = valList.l();
            if ((filterCount == 0) || valList.Contains("VendorRef"))
            {
                context.yw("vendorid", message.st());
            }
            if ((filterCount == 0) || valList.Contains("VendorRef"))
            {
                context.yw("vendorname", message.sb());
            }
            if ((filterCount == 0) || valList.Contains("APAccountRef"))
            {
                context.yw("accountspayableid", message.W());
            }
            if ((filterCount == 0) || valList.Contains("APAccountRef"))
            {
                context.yw("accountspayable", message.A());
            }
            if ((filterCount == 0) || valList.Contains("TxnID"))
            {
                context.yw("id", message.sF());
            }
            if ((filterCount == 0) || valList.Contains("RefNumber"))
            {
                context.yw("referencenumber", message.sA());
            }
            if ((filterCount == 0) || valList.Contains("EditSequence"))
            {
                context.yw("editsequence", message.eA("EditSequence"));
            }
            if ((filterCount == 0) || valList.Contains("IsTaxIncluded"))
            {
                context.yw("istaxincluded", message.eA("IsTaxIncluded"));
            }
            if ((filterCount == 0) || valList.Contains("TxnNumber"))
            {
                context.yw("txnnumber", message.eA("TransactionNumber"));
            }
            // Under a filter, amount and exchangerate are written only when StringHelper2.No
            // returns false for their values; with no filter they are written as they are.
            if ((filterCount == 0) || (valList.Contains("TotalAmount") && !StringHelper2.No(message.s())))
            {
                context.yw("amount", message.s());
            }
            if ((filterCount == 0) || valList.Contains("Memo"))
            {
                context.yw("memo", message.n());
            }
            if ((filterCount == 0) || (valList.Contains("ExchangeRate") && !StringHelper2.No(message.eA("ExchangeRate"))))
            {
                context.yw("exchangerate", message.eA("ExchangeRate"));
            }
            context.yw("includelinkedtxns", message.h() + "");
            // date, timecreated and timemodified are written only when StringHelper2.No returns
            // false for their values, whether or not a filter is in force.
            if (((filterCount == 0) || (valList.Contains("TxnDate") && !StringHelper2.No(message.sq()))) && !StringHelper2.No(message.sq()))
            {
                context.yw("date", message.sq());
            }
            if (((filterCount == 0) || (valList.Contains("TimeCreated") && !StringHelper2.No(message.eA("TimeCreated")))) && !StringHelper2.No(message.eA("TimeCreated")))
            {
                context.yw("timecreated", message.eA("TimeCreated"));
            }
            if (((filterCount == 0) || (valList.Contains("TimeModified") && !StringHelper2.No(message.eA("TimeModified")))) && !StringHelper2.No(message.eA("TimeModified")))
            {
                context.yw("timemodified", message.eA("TimeModified"));
            }
            if ((filterCount == 0) || valList.Contains("LinkedTxn"))
            {
                int linkedCount = message.J();
                context.yw("transactioncount", linkedCount + "");
            }
            // The item aggregate is the sv XML of every item line concatenated in line order,
            // written only when the message has at least one item line.
            if ((((filterCount == 0) || valList.Contains("ItemLineRet")) && StringHelper2.sT(context.DZ("IncludeLineItems"), false)) && (message.v() > 0))
            {
                int line;
                string itemXml = "";
                for (line = 0; line < message.v(); line++)
                {
                    itemXml = itemXml + message.sv(line);
                }
                context.yw("ItemAggregate", itemXml);
            }
            if ((((filterCount == 0) || valList.Contains("ExpenseLineRet")) && StringHelper2.sT(context.DZ("IncludeLineItems"), false)) && (message.Y() > 0))
            {
                // The expense and linked transaction aggregates are taken from the full response
                // XML by VE with the element names ExpenseLineRet and LinkedTxn.
                context.yw("ExpenseItemAggregate", this.VE(message.sX(), "ExpenseLineRet"));
            }
            if ((((filterCount == 0) || valList.Contains("LinkedTxn")) && StringHelper2.sT(context.DZ("IncludeLinkedTxns"), false)) && (message.J() > 0))
            {
                context.yw("TransactionAggregate", this.VE(message.sX(), "LinkedTxn"));
            }
            // base.A gets the response XML after all header keys are written, so it runs once per
            // row that includes header values.
            base.A(context, message.sX());
        }

        /// <summary>
        /// Writes each linked transaction with Xy. When managerOutput is true every entry uses
        /// index 0 and becomes its own row with header values; otherwise the index counts up from
        /// -1, so three transactions fill indexes 0, 1 and 2 of the current row. Date and amount
        /// are skipped when StringHelper2.No returns true for them.
        /// </summary>
        private void WriteLinkedTxnOutput(RequestContext context, RequestMessage message, bool managerOutput, string remoteName, StringSet<string> valList)
        {
            int row = -1;
            for (int i = 0; i < message.J(); i++)
            {
                if (managerOutput)
                {
                    row = 0;
                }
                else
                {
                    row++;
                }
                context.Xy("transactionid", message.sz(i), row);
                if (!StringHelper2.No(message.sG(i)))
                {
                    context.Xy("transactiondate", message.sG(i), row);
                }
                context.Xy("transactionlinktype", message.sC(i), row);
                context.Xy("transactionreferencenumber", message.sU(i), row);
                context.Xy("transactiontype", message.eH(i), row);
                if (!StringHelper2.No(message.sF(i)))
                {
                    context.Xy("transactionamount", message.sF(i), row);
                }
                // Each per-transaction row is completed by writing header values, setting
                // rows@next and calling FI, in that order.
                if (managerOutput)
                {
                    this.WriteHeaderOutput(context, message, valList);
                    context.yw("rows@next", remoteName);
                    context.FI();
                }
            }
        }

        /// <summary>
        /// Writes expense lines the same way as linked transactions: index 0 with one row each when
        /// managerOutput is true, or a running index from 0 otherwise. expenseitemcount is written
        /// once with the message's Y() count, and expenselinenumber is the 1-based position, so the
        /// first line reports "1".
        /// </summary>
        private void WriteExpenseOutput(RequestContext context, RequestMessage message, bool managerOutput, string remoteName, StringSet<string> valList)
        {
            int expenseCount = message.Y();
            int totalExpenseCount = -1;
            context.yw("expenseitemcount", expenseCount + "");
            for (int i = 0; i < expenseCount; i++)
            {
                if (managerOutput)
                {
                    totalExpenseCount = 0;
                }
                else
                {
                    totalExpenseCount++;
                }
                context.Xy("expensememo", message.O(i), totalExpenseCount);
                context.Xy("expenseaccount", message.t(i), totalExpenseCount);
                context.Xy("expenseaccountid", message.x(i), totalExpenseCount);
                if (!StringHelper2.No(message.J(i)))
                {
                    context.Xy("expenseamount", message.J(i), totalExpenseCount);
                }
                context.Xy("expensebillablestatus", BillableStatusConverter.FormatBillableStatus(message.m(i)), totalExpenseCount);
                context.Xy("expensecustomer", message.R(i), totalExpenseCount);
                context.Xy("expensecustomerid", message.d(i), totalExpenseCount);
                context.Xy("expenseclass", message.q(i), totalExpenseCount);
                context.Xy("expenseclassid", message.A(i), totalExpenseCount);
                context.Xy("expensetaxcode", message.sH(i), totalExpenseCount);
                context.Xy("expensetaxcodeid", message.z(i), totalExpenseCount);
                context.Xy("expenselineid", message.n(i), totalExpenseCount);
                // Custom field output comes from l applied to the XML obtained by passing
                // "ExpenseLineAggregate[i]" to eA, the same key ApplyExpenseLines uses when
                // splicing custom fields.
                context.Xy("expensecustomfield", this.l(context, message.eA("ExpenseLineAggregate[" + i + "]")), totalExpenseCount);
                context.Xy("expenselinenumber", (i + 1) + "", totalExpenseCount);
                if (managerOutput)
                {
                    this.WriteHeaderOutput(context, message, valList);
                    context.yw("rows@next", remoteName);
                    context.FI();
                }
            }
        }

        /// <summary>
        /// Writes item lines, expanding group lines into their member lines. itemcount is the
        /// number of top-level lines, but itemlinenumber counts every written line, groups and
        /// members alike, continuing across them. For example, a plain line then a group with 2
        /// members gives itemcount 2, line numbers 1 to 4 and, without managerOutput, indexes 0 to
        /// 3.
        /// </summary>
        private void WriteItemOutput(RequestContext context, RequestMessage message, bool managerOutput, string remoteName, StringSet<string> valList)
        {
            int itemCount = message.v();
            int totalItemCount = -1;
            int lineCount = 1;
            context.yw("itemcount", itemCount + "");
            for (int i = 0; i < itemCount; i++)
            {
                if (managerOutput)
                {
                    totalItemCount = 0;
                }
                else
                {
                    totalItemCount++;
                }
                context.Xy("itemname", message.sR(i), totalItemCount);
                context.Xy("itemid", message.sd(i), totalItemCount);
                context.Xy("itemlineid", message.sk(i), totalItemCount);
                context.Xy("itemlinenumber", lineCount++ + "", totalItemCount);
                context.Xy("itemgroup", message.sp(i), totalItemCount);
                context.Xy("itemgroupid", message.sq(i), totalItemCount);
                context.Xy("itemdescription", message.sA(i), totalItemCount);
                if (!StringHelper2.No(message.sn(i)))
                {
                    context.Xy("itemquantity", message.sn(i), totalItemCount);
                }
                context.Xy("itemtaxcode", message.sw(i), totalItemCount);
                context.Xy("itemtaxcodeid", message.sO(i), totalItemCount);
                context.Xy("itemunitofmeasure", message.sL(i), totalItemCount);
                if (!StringHelper2.No(message.sJ(i)))
                {
                    context.Xy("itemcost", message.sJ(i), totalItemCount);
                }
                context.Xy("itemcustomer", message.sm(i), totalItemCount);
                context.Xy("itemcustomerid", message.sb(i), totalItemCount);
                context.Xy("itemclass", message.st(i), totalItemCount);
                context.Xy("itemclassid", message.sx(i), totalItemCount);
                // Link, lot, serial and inventory site values are read through eA with the same
                // indexed names ApplyItemLines passes when writing them.
                context.Xy("itemlinktotxnid", message.eA("ItemLineLinkToTxnId[" + i + "]"), totalItemCount);
                context.Xy("itemlinktotxnlineid", message.eA("ItemLineLinkToTxnLineId[" + i + "]"), totalItemCount);
                context.Xy("itembillablestatus", BillableStatusConverter.FormatBillableStatus(message.sI(i)), totalItemCount);
                context.Xy("itemlotnumber", message.eA("LineItems[" + i + "].LotNumber"), totalItemCount);
                context.Xy("itemserialnumber", message.eA("LineItems[" + i + "].SerialNumber"), totalItemCount);
                context.Xy("iteminventorysitelocationid", message.eA("LineItems[" + i + "].InventorySiteLocationId"), totalItemCount);
                context.Xy("iteminventorysitelocationname", message.eA("LineItems[" + i + "].InventorySiteLocationName"), totalItemCount);
                context.Xy("iteminventorysiteid", message.eA("LineItems[" + i + "].InventorySiteId"), totalItemCount);
                context.Xy("iteminventorysitename", message.eA("LineItems[" + i + "].InventorySiteName"), totalItemCount);
                // A line with a group name is parsed into a LineItemRecord seeded like the ones in
                // ApplyItemLines; its u() value becomes the group row's itemamount, and with
                // managerOutput the group row is finished before any member row.
                string groupName = message.sp(i);
                if (!StringHelper2.No(groupName))
                {
                    LineItemRecord groupRecord = new LineItemRecord();
                    groupRecord.B(0);
                    groupRecord.Ju(message.sW());
                    groupRecord.Ja(message.sv(i));
                    if (!StringHelper2.No(groupRecord.u()))
                    {
                        context.Xy("itemamount", groupRecord.u(), totalItemCount);
                    }
                    if (managerOutput)
                    {
                        this.WriteHeaderOutput(context, message, valList);
                        context.yw("rows@next", remoteName);
                        context.FI();
                    }
                    // Each member line gets the next index, or index 0 with its own row when
                    // managerOutput is true, and carries the group's name and id from the record.
                    for (int j = 0; j < groupRecord.f(); j++)
                    {
                        if (managerOutput)
                        {
                            totalItemCount = 0;
                        }
                        else
                        {
                            totalItemCount++;
                        }
                        if (!StringHelper2.No(groupRecord.q(j)))
                        {
                            context.Xy("itemamount", groupRecord.q(j), totalItemCount);
                        }
                        context.Xy("itemname", groupRecord.JB(j), totalItemCount);
                        context.Xy("itemid", groupRecord.JY(j), totalItemCount);
                        context.Xy("itemlineid", groupRecord.JG(j), totalItemCount);
                        context.Xy("itemlinenumber", lineCount++ + "", totalItemCount);
                        context.Xy("itemgroup", groupRecord.A(), totalItemCount);
                        context.Xy("itemgroupid", groupRecord.l(), totalItemCount);
                        context.Xy("itemdescription", groupRecord.JJ(j), totalItemCount);
                        if (!StringHelper2.No(groupRecord.q(j)))
                        {
                            context.Xy("itemquantity", groupRecord.Jr(j), totalItemCount);
                        }
                        context.Xy("itemtaxcode", groupRecord.JF(j), totalItemCount);
                        context.Xy("itemtaxcodeid", groupRecord.JH(j), totalItemCount);
                        context.Xy("itemunitofmeasure", groupRecord.Ji(j), totalItemCount);
                        if (!StringHelper2.No(groupRecord.q(j)))
                        {
                            context.Xy("itemcost", groupRecord.c(j), totalItemCount);
                        }
                        context.Xy("itemcustomer", groupRecord.JS(j), totalItemCount);
                        context.Xy("itemcustomerid", groupRecord.O(j), totalItemCount);
                        context.Xy("itemclass", groupRecord.u(j), totalItemCount);
                        context.Xy("itemclassid", groupRecord.i(j), totalItemCount);
                        context.Xy("itembillablestatus", BillableStatusConverter.FormatBillableStatus(groupRecord.P(j)), totalItemCount);
                        context.Xy("itemcustomfields", this.l(context, groupRecord.x(j)), totalItemCount);
                        // The lot, serial and inventory site names for members are built from the
                        // parent line index i, not from the member index j.
                        context.Xy("itemlotnumber", groupRecord.JD("LineItems[" + i + "].LotNumber"), totalItemCount);
                        context.Xy("itemserialnumber", groupRecord.JD("LineItems[" + i + "].SerialNumber"), totalItemCount);
                        context.Xy("iteminventorysitelocationid", groupRecord.JD("LineItems[" + i + "].InventorySiteLocationId"), totalItemCount);
                        context.Xy("iteminventorysitelocationname", groupRecord.JD("LineItems[" + i + "].InventorySiteLocationName"), totalItemCount);
                        context.Xy("iteminventorysiteid", groupRecord.JD("LineItems[" + i + "].InventorySiteId"), totalItemCount);
                        context.Xy("iteminventorysitename", groupRecord.JD("LineItems[" + i + "].InventorySiteName"), totalItemCount);
                        if (managerOutput)
                        {
                            this.WriteHeaderOutput(context, message, valList);
                            context.yw("rows@next", remoteName);
                            context.FI();
                        }
                    }
                }
                else
                {
                    context.Xy("itemcustomfields", this.l(context, message.sv(i)), totalItemCount);
                    if (!StringHelper2.No(message.sY(i)))
                    {
                        context.Xy("itemamount", message.sY(i), totalItemCount);
                    }
                    // With managerOutput each plain line becomes its own row, finished by header
                    // values, rows@next and FI in the same order as the other writers.
                    if (managerOutput)
                    {
                        this.WriteHeaderOutput(context, message, valList);
                        context.yw("rows@next", remoteName);
                        context.FI();
                    }
                }
            }
        }
    }
}
