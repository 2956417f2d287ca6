/*
 * Maps request values onto a CreditCardCreditFilter transaction, writes a transaction back out as
 * response fields, and holds the input and output field descriptions for those values.
 * WriteCheckFields sets the header values, then runs ApplyLineItems and then ApplyExpenseLines.
 * Both line methods branch on VF(): with 1 they find existing lines by line id and follow an ADD,
 * DELETE or UPDATE behavior for each request index; with 0 they first call txn.m() or txn.i() and
 * then append one line per index. ApplyCustomFields handles the customfield_name and
 * customfield_value pairs on its own path. On output, WriteResponseEnvelope writes either one
 * record with the header plus indexed expense and item rows, or one record per line, each
 * repeating the header through WriteHeaderFields.
 */
using System;


namespace QuickBooksAdapter
{
    /// <summary>
    /// Builds on BaseRequestBuilder for its shared fragments and conversions (VF, d, s, fB, fA, K,
    /// Y, VE). Every method here that touches a transaction takes the RequestContext and the
    /// CreditCardCreditFilter as a pair, so values flow from the request into the transaction on
    /// input and back into the request on output.
    /// </summary>
    class CheckRequestMapper : BaseRequestBuilder
    {
        /// <summary>
        /// Describes the per-item output columns. The names match the keys that WriteItemRows
        /// writes through request.Xy, so a column added there should also be listed here. itemcount
        /// is listed here but is written by WriteHeaderFields, not by the row writer.
        /// </summary>
        public static readonly string OutputItemFields =
            "<output name=itemcount                      desc='The count of line items.'/>" +
            "<output name=itemname#                      desc='The item name.'/>" +
            "<output name=itemid#                        desc='The item id.'/>" +
            "<output name=itemgroup#                     desc='Item group name. Reference to a group of line items this item is part of.'/>" +
            "<output name=itemgroupid#                   desc='Item group name. Reference to a group of line items this item is part of.'/>" +
            "<output name=itemdescription#               desc='A description of the item.'/>" +
            "<output name=itemquantity#                  desc='The quantity of items or item group.'/>" +
            "<output name=itemtaxcode#                   desc='Sales tax information for this item.'/>" +
            "<output name=itemtaxcodeid#                 desc='Sales tax information for this item.'/>" +
            "<output name=itemamount#                    desc='Total amount for this item.'/>" +
            "<output name=itemunitofmeasure#             desc='Unit of measure describing the Quantity.'/>" +
            "<output name=itemoverrideaccount#           desc='An account which will override the default account for the line item.' />" +
            "<output name=itemoverrideaccountid#         desc='An account which will override the default account for the line item.' />" +
            "<output name=itemcost#                      desc='Unit cost for item.'/>" +
            "<output name=itemcustomer#                  desc='The name of the customer who ordered the item.'/>" +
            "<output name=itemcustomerid#                desc='The unique id of the customer who ordered the item..'/>" +
            "<output name=itemclass#                     desc='The class name of the item.'/>" +
            "<output name=itemclassid#                   desc='The class name of the item.'/>" +
            "<output name=itemlineid#                    desc='The line id of the item. This lineId can be used to update this item.'/>" +
            "<output name=itembillablestatus#            desc='Billing status of this item.'/>" +
            "<output name=iteminventorysiteid#           desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" +
            "<output name=iteminventorysitename#         desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" +
            "<output name=iteminventorysitelocationid#     desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/>" +
            "<output name=iteminventorysitelocationname#   desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/>";

        /// <summary>
        /// Describes the per-expense output columns; the names match the keys that WriteExpenseRows
        /// writes. expenseitemcount is the count that WriteHeaderFields writes from txn.P().
        /// </summary>
        public static readonly string OutputExpenseFields =
            "<output name=expenseitemcount     \t         desc='The count of expense lines.'/>" +
            "<output name=expensememo#                   desc='A memo for this expense line.'/> " +
            "<output name=expenseaccount#                desc='The account that this expense is being charged to.'/> " +
            "<output name=expenseaccountid#              desc='The account that this expense is being charged to.'/> " +
            "<output name=expenseamount#                 desc='The total amount of this expense line.'/> " +
            "<output name=expensebillablestatus#         desc='The billing status of this expense line.'/> " +
            "<output name=expensecustomer#               desc='The customer associated with this expense line.'/> " +
            "<output name=expensecustomerid#             desc='The unique id of the customer associated with this expense line.'/> " +
            "<output name=expenseclass#                  desc='The class name of this expense.'/> " +
            "<output name=expenseclassid#                desc='The class name of this expense.'/> " +
            "<output name=expensetaxcode#                desc='Sales tax information for this item.'/> " +
            "<output name=expensetaxcodeid#              desc='Sales tax information for this item.'/> " +
            "<output name=expenselineid#                 desc='The line id of this item. The lineId can be used to update this item.'/> ";

        /// <summary>
        /// Header outputs, followed by BaseRequestBuilder.H and then the expense and item lists.
        /// Static field initializers run in textual order, so OutputExpenseFields and
        /// OutputItemFields must stay declared above this field. If this field were moved above
        /// them, they would still be null when it is built, and C# concatenation would treat them
        /// as empty strings.
        /// </summary>
        public static readonly string OutputResponseFields =
            "<output name=id           \t\t            desc='The refId of the record.'/>" +
            "<output name=accountid                   desc='The account id, reference to the bank or credit card company.'/>" +
            "<output name=accountname                 desc='The account name, reference to the bank or credit card company.'/>" +
            "<output name=memo                        desc='Memo to appear on internal reports only.'/>" +
            "<output name=payeeid                     desc='The payee id, reference to entity from whom merchandise was purchased.'/>" +
            "<output name=payeename                   desc='The payee name, reference to entity from whom merchandise was purchased.'/>" +
            "<output name=referencenumber             desc='Reference number for the transaction.'/>" +
            "<output name=date                        desc='Date of transaction.'/>" +
            "<output name=amount                      desc='The amount of transaction.'/>" +
            "<output name=istaxincluded               desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
            "<output name=exchangerate                desc='Exchange Rate is the market price for which this currency can be exchanged for the currency used by the QuickBooks company file as the \"home\" currency.'/>" +
            "<output name=timemodified                desc='When the transaction was modified.'/>" +
            "<output name=timecreated                 desc='When the transaction was created.'/>" +
            BaseRequestBuilder.H + CheckRequestMapper.OutputExpenseFields + CheckRequestMapper.OutputItemFields;

        /// <summary>
        /// Built on every call rather than once, because two entries depend on VF(): itemlineid and
        /// item_behavior are only offered when VF() returns 1, which is the same value that makes
        /// ApplyLineItems require item_behavior on every index. The ADD, DELETE and UPDATE values
        /// match the branches in ApplyLineItems, which compare the value after ToUpper. The method
        /// is virtual, so a subclass's override also changes what CheckInputFields returns.
        /// </summary>
        protected virtual internal string ItemInputFields()
        {
            string fields =
                "<input name=itemname#     " +
                "\t\t\t\t    desc='The name of the kind of item.' />" +

            "<input name=itemid#     " +
            "\t\t\t\t            desc='The id of the kind of item.' />" +

                "<input name=itemgroup#     " +
                "\t\t\t\t        desc='The name of the group of line items.' />" +

                "<input name=itemgroupid#     " +
                "\t\t\t\t      desc='The id of the group of line items.' />" +

                "<input name=itemdescription#     " +
                "\t\t\t\t  desc='A description of the item.' />" +

                "<input name=itemquantity#     " +
                "\t\t\t\t      desc='The quantity of items or item group.' />" +

                "<input name=itemtaxcode#     " +
                "\t\t\t    \t  desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' />" +

                "<input name=itemtaxcodeid#     " +
                "\t\t\t\t    desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' />" +

                "<input name=itemamount#     " +
                "\t\t\t\t        desc='The total amount of this item.' />" +

                "<input name=itemunitofmeasure#     " +
                "\t\t\t\tdesc='Unit of measure describing the Quantity. This requires QBXML Version 7.0 or higher.' />" +

                "<input name=itemoverrideaccount#     " +
                "\t\t\tdesc='An account which will override the default account for the line item.' />" +

                "<input name=itemoverrideaccountid#     " +
                "\t\tdesc='An account which will override the default account for the line item.' />" +

                "<input name=itemcost#     " +

                    "\t\t\t\t          desc='Unit cost for an item.' />" +

                "<input name=itemcustomer#     " +
                    "\t\t\t\t      desc='The name of the customer who ordered the item. ' />" +

                "<input name=itemcustomerid#     " +
                    "\t\t\t\t    desc='The unique id of the customer who ordered the item. ' />" +

                "<input name=itemclass#     " +
                    "\t\t\t\t        desc='The class of item.' />" +

                "<input name=itemclassid#     " +
                    "\t\t\t\t      desc='Unique id for the class of item.' />" +

                "<input name=iteminventorysiteid#           desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" +

                "<input name=iteminventorysitename#         desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" +

                "<input name=iteminventorysitelocationid#     desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/>" +

                "<input name=iteminventorysitelocationname#   desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/>" +
                
                ((base.VF() == 1) ? ("<input name=itemlineid#     desc='The line id of the item. This lineId used to update this item.' />" ) : "") +

                ((base.VF() == 1) ? ("<input name=item_behavior#   desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>") : "") +

                "<input name=itembillablestatus#     " +
                    "\t\t\t\tdesc='Billing status of this item.' values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />"
            ;
            return fields;
        }

        /// <summary>
        /// Only expensebehavior depends on VF() == 1; expenselineid is always offered, unlike
        /// itemlineid. The key is spelled expensebehavior without an underscore, which is exactly
        /// what ApplyExpenseLines reads, whereas the item key is item_behavior.
        /// </summary>
        protected virtual internal string ExpenseInputFields()
        {
            string fields =
                "<input name=expenseaccount#            desc='The account that this expense is being charged to.'/>" +
                "<input name=expenseaccountid#               desc='The account that this expense is being charged to.'/>" +
                "<input name=expensememo#                    desc='A memo for this expense line.'/>" +
                "<input name=expenseamount#     " +
                    "\t           desc='The total amount of this expense line.' />" +
                "<input name=expensebillablestatus#     " +
                    "\t\t desc='The billing status of this expense line. '  values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />" +

                "<input name=expensecustomer#     " +
                    "\t\t\t\t   desc='The customer associated with this expense line.' />" +

                "<input name=expensecustomerid#     " +
                    "\t\t\t\t desc='The unique id of the customer associated with this expense line.' />" +

                "<input name=expenseclass#     " +
                    "\t\t\t\t       desc='The class name of this expense. ' />" +

                "<input name=expenseclassid#     " +
                    "\t\t\t\t     desc='The class name of this expense. ' />" +

                "<input name=expensetaxcode#     " +
                    "\t\t\t\t     desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />" +

                "<input name=expensetaxcodeid#     " +
                    "\t\t\t\t   desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />" +

                ((base.VF() == 1) ? ("<input name=expensebehavior#  desc='The behavior for the expense. This is required for updating expenses. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>") : "") +

                "<input name=expenselineid#                  desc='The line id of this item. The lineId can be used to update this item.'/> "

            ;
            return fields;
        }

        /// <summary>
        /// The header inputs come first, then BaseRequestBuilder.gim, then the expense and item
        /// inputs. The last two come through virtual calls, so an override in a subclass changes
        /// this list without this method being touched.
        /// </summary>
        protected virtual internal string CheckInputFields()
        {
            string fields =
                "<input name=accountid             desc='The account id, reference to the bank or credit card company.'/>" +

                "<input name=accountname                desc='The account name, reference to the bank or credit card company.'/>" +

                "<input name=memo                       desc='Memo to appear on internal reports only.'/>" +

                "<input name=payeeid                    desc='The payee id, reference to entity from whom merchandise was purchased.'/>" +

                "<input name=payeename                  desc='The payee name, reference to entity from whom merchandise was purchased.'/>" +

                "<input name=referencenumber            desc='Reference number for the transaction.'/>" +



                "<input name=date                       desc='The date of the transaction. The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.' />" +


                "<input name=exchangerate               desc='Exchange Rate is the market price for which this currency can be exchanged for the currency used by the QuickBooks company file as the \"home\" currency.'/>" +
                "<input name=istaxincluded              desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
				BaseRequestBuilder.gim +
                ExpenseInputFields() +
                this.ItemInputFields();
                ;
            return fields;
        }

        /// <summary>
        /// Each header value is read with request.DZ and passed to its txn setter only when d
        /// accepts it. Header inputs that are left out therefore leave the transaction's existing
        /// values in place. Item lines are applied before expense lines; lineCount here is not read
        /// again.
        /// </summary>
        protected internal void WriteCheckFields(RequestContext request, CreditCardCreditFilter txn)
        {
            string accountId = request.DZ("accountid");
            int lineCount = txn.P() + txn.A();

            if (d(accountId)) { txn.l(accountId); }

            string accountName = request.DZ("accountname");
            if (d(accountName)) { txn.A(accountName); }

            string memo = request.DZ("memo");
            if (d(memo)) { txn.ll(memo); }

            string payeeId = request.DZ("payeeid");
            if (d(payeeId)) { txn.lb(payeeId); }

            string payeeName = request.DZ("payeename");
            if (d(payeeName)) { txn.lQ(payeeName); }

            string referenceNumber = request.DZ("referencenumber");
            if (d(referenceNumber)) { txn.lH(referenceNumber); }


            string date = request.DZ("date");
            // The date goes through BaseRequestBuilder.s before txn.lg receives it; the other
            // header values are passed through unchanged.
            if (d(date)) { txn.lg(BaseRequestBuilder.s(date)); }


            // These values have no dedicated setter and are sent to txn.lM as Name=value strings.
            // The same call with a bare name reads a value back, as WriteHeaderFields does for
            // ExchangeRate and IsTaxIncluded.
            string tax1Total = request.DZ("tax1total");
            if (d(tax1Total)) { txn.lM("Tax1Total=" + tax1Total); }
            string tax2Total = request.DZ("tax2total");
            if (d(tax2Total)) { txn.lM("Tax2Total=" + tax2Total); }

            string exchangeRate = request.DZ("exchangerate");
            if (d(exchangeRate)) { txn.lM("ExchangeRate=" + exchangeRate); }

            string isTaxIncluded = request.DZ("istaxincluded");
            // StringHelper2.sT gives a bool here (WriteHeaderFields negates it), so the appended
            // text is the C# bool form: IsTaxIncluded=True or IsTaxIncluded=False.
            if (d(isTaxIncluded)) { txn.lM("IsTaxIncluded=" + StringHelper2.sT(isTaxIncluded)); }

            // LineItems
            this.ApplyLineItems(request, txn);

            // expenseItems
            this.ApplyExpenseLines(request, txn);

        }

        /// <summary>
        /// Applies the request's item lines to the transaction. With VF() == 1, it snapshots the
        /// current line ids and the group lines, walks one index per item_behavior value, and
        /// afterwards restores the saved groups, optionally removes lines the request did not
        /// mention, and sets ClearItemLinesFlag if no lines remain. With VF() == 0, it calls
        /// txn.m(), appends a line for every index up to the highest count found among the item*
        /// keys, and then merges per-line custom fields into each line's XML.
        /// </summary>
        private void ApplyLineItems(RequestContext request, CreditCardCreditFilter txn)
        {
            // Stays null unless VF() returns 1; it is only read inside the VF() == 1 block after
            // the loop, so the two branches have to stay in step.
            string[] existingLineIds = null;
            // Holds records built from the group lines before any change, so they can be written
            // back with txn.f after the request loop.
            LineItemList savedGroups = new LineItemList();

            // The number of request indexes the loop visits; it also gates ClearItemLinesFlag, so
            // a request with no item indexes never clears the lines.
            int lineCount = 0;

            if (base.VF() == 1)
            {
                // Line ids are captured before any change, so the absent-line pass compares
                // against the lines as they arrived. Lines with a non-empty wp value
                // are also copied into savedGroups so they can be written back after the loop.
                existingLineIds = new string[txn.A()];
                for (int index = 0; index < txn.A(); index++)
                {
                    existingLineIds[index] = txn.wu(index);
                    if (!StringHelper2.No(txn.wp(index)))
                    {
                        // The record is set up with B(0), Ju(txn.W()) and Ja(the line's wA XML),
                        // the same sequence WriteItemRows uses to read a group line's sub-lines.
                        LineItemRecord groupRecord = new LineItemRecord();
                        groupRecord.B(0);
                        groupRecord.Ju(txn.W());
                        groupRecord.Ja(txn.wA(index));

                        savedGroups.Add(groupRecord);
                    }
                }

                // The value DV returns for item_behavior is the loop bound, so in this mode an
                // index without that key name is never visited, even if it has other item values.
                lineCount = request.DV("item_behavior");
            }
            else if (base.VF() == 0)
            {
                // The bound is the largest bN value among the store keys matching item*. For
                // example, if itemname gives 3 and itemamount gives 2, then lineCount is 3 and
                // indexes 0 to 2 are read. With no matching keys, the loop does not run.
                IStringStore store = request.Fa();
                string[] keys;
                keys = store.bU("item*");
                lineCount = 0;
                for (int index = 0; index < keys.Length; index++)
                {
                    if (store.bN(keys[index]) > lineCount)
                    {
                        lineCount = store.bN(keys[index]);
                    }
                }

                // In this mode every index calls txn.B() and leaves target equal to index, so the
                // setters and the custom-field step at wA(index) rely on the appended line sitting
                // at the request's own index.
                txn.m();
            }

            // A comma-terminated list of the line ids this request named, such as "7-A,9-B,". Both
            // the DELETE/UPDATE path and the group restore add to it, and only the absent-line
            // pass reads it.
            string processedLineIds = "";
            for (int index = 0; index < lineCount; index++)
            {
                // values from the request
                string lineId = request.yb("itemlineid", index);
                string itemName = request.yb("itemname", index);
                string itemId = request.yb("itemid", index);
                string description = request.yb("itemdescription", index);
                string quantity = request.yb("itemquantity", index);
                string unitOfMeasure = request.yb("itemunitofmeasure", index);
                string cost = request.yb("itemcost", index);
                string amount = request.yb("itemamount", index);
                string customer = request.yb("itemcustomer", index);
                string customerId = request.yb("itemcustomerid", index);
                string className = request.yb("itemclass", index);
                string classId = request.yb("itemclassid", index);
                string taxCode = request.yb("itemtaxcode", index);
                string taxCodeId = request.yb("itemtaxcodeid", index);
                string billableStatus = request.yb("itembillablestatus", index);
                string overrideAccount = request.yb("itemoverrideaccount", index);
                string overrideAccountId = request.yb("itemoverrideaccountid", index);
                string itemGroup = request.yb("itemgroup", index);
                string itemGroupId = request.yb("itemgroupid", index);
                string behavior = request.yb("item_behavior", index);
                string siteId = request.yb("iteminventorysiteid", index);
                string siteName = request.yb("iteminventorysitename", index);
                string siteLocationId = request.yb("iteminventorysitelocationid", index);
                string siteLocationName = request.yb("iteminventorysitelocationname", index);

                // The transaction position every setter below writes to. It is index in VF() == 0
                // mode; with ADD it becomes the newly appended position, and with other behaviors
                // it becomes the position of the matching line id.
                int target = index;

                if (base.VF() == 1)
                {
                    // In VF() == 1 mode, each visited index must carry an item_behavior; one
                    // missing value stops the whole request with an error, after any earlier
                    // indexes have already been applied.
                    if (StringHelper2.No(behavior)) { throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", "item_behavior"); }

                    // The call to f is made only when itemgroup, itemgroupid or itemlineid is
                    // given; a true result skips everything else for this index, including the
                    // behavior handling and the lineId bookkeeping below.
                    if (!(StringHelper2.No(itemGroup) && StringHelper2.No(itemGroupId) && StringHelper2.No(lineId)))
                    {
                        if (this.f(savedGroups, 0, request, index)) { continue; }
                    }

                    // Behaviors are matched after ToUpper, so "add" and "Add" also work. For ADD,
                    // target is read from txn.A() before txn.B() is called, which is the first
                    // position past the lines the loops here count; the line id is then set to
                    // "-1", and gY writes that below.
                    if (behavior.ToUpper().Equals("ADD"))
                    {
                        lineId = "-1";
                        target = txn.A();
                        txn.B();
                    }
                    else
                    {
                        // Every behavior other than ADD takes this path and needs an itemlineid.
                        // The id is recorded in processedLineIds before the search, so lines named
                        // for UPDATE or DELETE are both kept out of the absent-line pass.
                        if (!StringHelper2.No(lineId))
                        {
                            processedLineIds += lineId + ",";

                            // find the existing line by its line id
                            int position;
                            // A linear search; if two lines share an id, the first one wins.
                            for (position = 0; position < txn.A(); position++)
                            {
                                if (lineId.Equals(txn.wu(position)))
                                {
                                    target = position;
                                    break;
                                }
                            }

                            // The search ran to the end without a match, so the id is not among
                            // the lines currently on the transaction.
                            if (position == txn.A()) { throw QueryErrorFactory.CreateBadRequest("500", "The line item of lineid {0} can not be found.", lineId); }
                        }
                        else { throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", "itemlineid"); }
                    }

                    // For DELETE, txn.we is called on the found position and the field setters are
                    // skipped; the request's other values for this index are ignored.
                    if (behavior.ToUpper().Equals("DELETE"))
                    {
                        txn.we(target); continue;
                    }
                    else if (behavior.ToUpper().Equals("UPDATE"))
                    {
                        // Only null values are filled in, using the same getters WriteItemRows
                        // outputs as itemgroup, itemgroupid, itemname and itemid. This keeps an
                        // updated line on the same group or non-group branch below when the
                        // request leaves those keys out. A value given but empty is not null, so
                        // it is not replaced.
                        if (itemGroup == null) { itemGroup = txn.wX(target); }
                        if (itemGroupId == null) { itemGroupId = txn.wp(target); }
                        if (itemName == null) { itemName = txn.wy(target); }
                        if (itemId == null) { itemId = txn.wr(target); }
                    }

                    // Writes the line id back at target: "-1" for ADD, and the matched id for any
                    // other behavior.
                    txn.gY(target, lineId);
                }
                else if (base.VF() == 0)
                {
                    txn.B();
                }

                // A line counts as a group when either itemgroup or itemgroupid passes the No
                // check. A group line then receives only its group name and id, besides quantity
                // and unit of measure; item, cost, amount, customer, class, tax, billing, account
                // and site values are not applied to it.
                bool isGroup = false;
                if (!(StringHelper2.No(itemGroup) && StringHelper2.No(itemGroupId))) { isGroup = true; }

                // Quantity and cost are both converted with fB(value, 5), while amounts use
                // fB(value, 2).
                if (!StringHelper2.No(quantity)) txn.gh(target, BaseRequestBuilder.fB(quantity, 5));
                if (d(unitOfMeasure)) { txn.gR(target, unitOfMeasure); }

                if (isGroup)
                {
                    if (!StringHelper2.No(itemGroup)) { txn.gI(target, itemGroup); };
                    if (!StringHelper2.No(itemGroupId)) { txn.gx(target, itemGroupId); };
                }
                else
                {

                    if (!StringHelper2.No(itemName)) { txn.gU(target, itemName); }
                    if (!StringHelper2.No(itemId)) { txn.go(target, itemId); }
                    if (d(description)) { txn.gL(target, description); }

                    if (!StringHelper2.No(cost)) txn.gg(target, BaseRequestBuilder.fB(cost, 5));
                    if (!StringHelper2.No(amount)) txn.q(target, BaseRequestBuilder.fB(amount, 2));

                    if (d(customer))
                    {
                        txn.gN(target, customer);
                    }
                    if (d(customerId))
                    {
                        txn.gj(target, customerId);
                    }
                    if (d(className))
                    {
                        txn.gp(target, className);
                    }
                    if (d(classId))
                    {
                        txn.z(target, classId);
                    }

                    if (d(taxCode))
                    {
                        txn.gE(target, taxCode);
                    }
                    if (d(taxCodeId))
                    {
                        txn.gM(target, taxCodeId);
                    }
                    if (!StringHelper2.No(billableStatus))
                    {
                        txn.B(target, BillableStatusConverter.ParseBillableStatus(billableStatus));
                    }

                    if (d(overrideAccount))
                    {
                        txn.gv(target, overrideAccount);
                    }

                    if (d(overrideAccountId))
                    {
                        txn.gK(target, overrideAccountId);
                    }


                    // Site values have no dedicated setter and are stored as
                    // LineItems[target].Key=value strings. For target 2 that gives
                    // LineItems[2].InventorySiteId=value. WriteItemRows reads back the same
                    // LineItems[index] keys.
                    if (d(siteId))
                    {
                        txn.lM("LineItems[" + target + "].InventorySiteId=" + siteId);
                    }
                    if (d(siteName))
                    {
                        txn.lM("LineItems[" + target + "].InventorySiteName=" + siteName);
                    }
                    if (d(siteLocationName))
                    {
                        txn.lM("LineItems[" + target + "].InventorySiteLocationName=" + siteLocationName);
                    }
                    if (d(siteLocationId))
                    {
                        txn.lM("LineItems[" + target + "].InventorySiteLocationId=" + siteLocationId);
                    }
                }

                // Runs for UPDATE only when the request gave no itemamount. Cost and quantity are
                // read back from the line (wO and wk, which WriteItemRows outputs as itemcost and
                // itemquantity) and turned into doubles by g. If both are at least 0, the amount
                // becomes fA(cost * quantity, 2); for example, cost 2.5 and quantity 4 give
                // fA(10.0, 2).
                if (base.VF() == 1 && behavior.ToUpper().Equals("UPDATE") && StringHelper2.No(amount))
                {
                    // when updating without an amount, recompute it from cost and quantity.
                    double costValue = 0;
                    double quantityValue = 0;

                    costValue = g(txn.wO(target));
                    quantityValue = g(txn.wk(target));

                    if (costValue >= 0 && quantityValue >= 0) { txn.q(target, BaseRequestBuilder.fA(costValue * quantityValue, 2)); }
                }

                // at last, customfields in line items
                if (base.VF() == 0)
                {
                    // Custom fields are merged into the line's own XML. The slice passed to
                    // StringHelper.g starts just after the first '>' and ends at the last '<'. For
                    // "<X><A/></X>" that is positions 3 to 7, which excludes the outer tags. The
                    // slice is then wrapped in ItemLineAdd or ItemGroupLineAdd, with the custom
                    // fields placed before the closing tag.
                    string customFields = K(request, "ItemCustomFields", index);
                    if (!StringHelper2.No(customFields))
                    {
                        string openTag = isGroup ? "<ItemGroupLineAdd>" : "<ItemLineAdd>";
                        string closeTag = isGroup ? "</ItemGroupLineAdd>" : "</ItemLineAdd>";

                        string lineXml = txn.wA(index);
                        txn.f(index, openTag + StringHelper.g(lineXml, lineXml.IndexOf(">") + 1, lineXml.LastIndexOf("<")) + customFields + closeTag);
                    }
                }
            }

            // restore item groups saved before the update
            if (base.VF() == 1)
            {
                // lineTotal is taken before any txn.B() call for this record, so in the "-1" case
                // it is the position the newly added line receives. A saved id with no match among
                // the current lines is skipped silently, unlike the request loop, which throws.
                for (int index = 0; index < savedGroups.VX(); index++)
                {
                    int lineTotal = txn.A();

                    LineItemRecord saved = (LineItemRecord)savedGroups.f(index);
                    string savedLineId = saved.g();

                    if (savedLineId.Equals("-1"))
                    {
                        // add case;
                        txn.B();
                        txn.f(lineTotal, saved.d());
                        continue;
                    }

                    // find out existence
                    processedLineIds += savedLineId + ",";

                    int position = 0;
                    for (position = 0; position < lineTotal; position++)
                    {
                        if (savedLineId.Equals(txn.wu(position)))
                        {
                            txn.f(position, saved.d());
                            break;
                        }
                    }
                }

                // The deleteabsentlines value is lowercased and matched by substring, so one value
                // such as "CreditCardCreditLineItems,CreditCardCreditExpenseItems" turns on this
                // pass and the expense pass. Only ids from the snapshot taken before the loop are
                // considered, so lines added in this request are never candidates.
                if (base.VF() == 1 && !StringHelper2.No(request.DZ("deleteabsentlines")))
                {
                    string absentLines = request.DZ("deleteabsentlines").ToLower();
                    if (absentLines.Contains("creditcardcreditlineitems"))
                    {
                        for (int index = 0; index < existingLineIds.Length; index++)
                        {
                            string existingId = existingLineIds[index];
                            if (("," + processedLineIds).IndexOf("," + existingId + ",") == -1)
                            {
                                int position;
                                for (position = 0; position < txn.A(); position++)
                                {
                                    if (existingId.Equals(txn.wu(position)))
                                    {
                                        txn.we(position);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // clear
                if (lineCount > 0 && txn.A() == 0)
                {
                    txn.lM("ClearItemLinesFlag=True");
                }
            }
        }

        /// <summary>
        /// Applies the request's expense lines, following the same shape as ApplyLineItems but
        /// using the expense-side members: P() for the bound, wb for ids, x() to append,
        /// g(position) for DELETE and W to set the id. There is no group handling, no UPDATE
        /// fill-in and no amount recomputation. Any found behavior other than DELETE simply runs
        /// the setters.
        /// </summary>
        private void ApplyExpenseLines(RequestContext request, CreditCardCreditFilter txn)
        {
            string[] existingLineIds = null;

            int lineCount = 0;

            if (base.VF() == 1)
            {
                // A snapshot of the expense line ids before any change; the absent-line pass
                // compares against this list, not against the lines left after the loop.
                existingLineIds = new string[txn.P()];
                for (int index = 0; index < txn.P(); index++)
                {
                    existingLineIds[index] = txn.wb(index);
                }

                // The bound is the value DV returns for expensebehavior, the key spelled without
                // an underscore.
                lineCount = request.DV("expensebehavior");
            }
            else if (base.VF() == 0)
            {
                IStringStore store = request.Fa();
                string[] keys;
                // As with items, the bound is the largest bN among keys matching expense*; with no
                // such keys, the loop is skipped.
                keys = store.bU("expense*");
                lineCount = 0;
                for (int index = 0; index < keys.Length; index++)
                {
                    if (store.bN(keys[index]) > lineCount)
                    {
                        lineCount = store.bN(keys[index]);
                    }
                }

                txn.i();
            }

            string processedLineIds = "";

            for (int index = 0; index < lineCount; index++)
            {
                string account = request.yb("expenseaccount", index);
                string accountId = request.yb("expenseaccountid", index);
                string memo = request.yb("expensememo", index);
                string amount = request.yb("expenseamount", index);
                string billableStatus = request.yb("expensebillablestatus", index);
                string customer = request.yb("expensecustomer", index);
                string customerId = request.yb("expensecustomerid", index);
                string className = request.yb("expenseclass", index);
                string classId = request.yb("expenseclassid", index);
                string taxCode = request.yb("expensetaxcode", index);
                string taxCodeId = request.yb("expensetaxcodeid", index);
                string lineId = request.yb("expenselineid", index);
                string behavior = request.yb("expensebehavior", index);

                int target = index;

                if (base.VF() == 1)
                {
                    // Each visited index must name an expensebehavior in this mode, or the request
                    // stops with an error.
                    if (StringHelper2.No(behavior)) { throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", "expensebehavior"); }

                    // target is read from txn.P() before txn.x() is called, so it is the first
                    // position past the counted expense lines; the id "-1" is written by W below.
                    if (behavior.ToUpper().Equals("ADD"))
                    {
                        lineId = "-1";
                        target = txn.P();
                        txn.x();
                    }
                    else
                    {
                        if (!StringHelper2.No(lineId))
                        {
                            // Recorded before the search so that named lines, whether updated or
                            // deleted, survive the absent-line pass.
                            processedLineIds += lineId + ",";

                            // find the existing line by its line id
                            int position;
                            for (position = 0; position < txn.P(); position++)
                            {
                                if (lineId.Equals(txn.wb(position)))
                                {
                                    target = position;
                                    break;
                                }
                            }

                            // The id was not among the expense lines currently on the
                            // transaction.
                            if (position == txn.P()) { throw QueryErrorFactory.CreateBadRequest("500", "The expense item of lineid {0} can not be found.", lineId); }
                        }
                        else { throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", "expenselineid"); }
                    }

                    // For DELETE, txn.g is called on the found position and the setters are
                    // skipped. Any other non-ADD behavior continues to the setters, using the line
                    // the id matched.
                    if (behavior.ToUpper().Equals("DELETE"))
                    {
                        txn.g(target); continue;
                    }

                    // Sets the expense line id at target: "-1" for ADD, or the matched id
                    // otherwise.
                    txn.W(target, lineId);
                }
                else if (base.VF() == 0)
                {
                    txn.x();
                }

                // Only keys given in the request are applied, so an updated line keeps its
                // existing values for every key the request leaves out.
                if (!StringHelper2.No(account)) { txn.x(target, account); }
                if (!StringHelper2.No(accountId)) { txn.g(target, accountId); }
                if (d(memo)) { txn.d(target, memo); }
                if (!StringHelper2.No(amount)) { txn.Y(target, BaseRequestBuilder.fB(amount, 2)); }
                if (!StringHelper2.No(billableStatus)) { txn.K(target, BillableStatusConverter.ParseBillableStatus(billableStatus)); }
                if (d(customer)) { txn.R(target, customer); }
                if (d(customerId)) { txn.E(target, customerId); }
                if (d(className)) { txn.h(target, className); }
                if (d(classId)) { txn.v(target, classId); }
                if (d(taxCode)) { txn.A(target, taxCode); }
                if (d(taxCodeId)) { txn.t(target, taxCodeId); }

                if (base.VF() == 0)
                {
                    // The line XML is read and written through lM with the key
                    // ExpenseLineAggregate[index]: read with the bare key, written back with "=".
                    // The slice between the first '>' and the last '<' is wrapped in
                    // ExpenseLineAdd, with the custom fields placed before the closing tag.
                    string customFields = K(request, "ExpenseCustomFields", index);
                    if (!StringHelper2.No(customFields))
                    {
                        string openTag = "<ExpenseLineAdd>";
                        string closeTag = "</ExpenseLineAdd>";

                        string lineXml = txn.lM("ExpenseLineAggregate[" + index + "]");
                        txn.lM("ExpenseLineAggregate[" + index + "]=" + openTag + StringHelper.g(lineXml, lineXml.IndexOf(">") + 1, lineXml.LastIndexOf("<")) + customFields + closeTag);
                    }
                }
            }

            // check deleted excess lines if need to delete absent lines
            if (base.VF() == 1 && !StringHelper2.No(request.DZ("deleteabsentlines")))
            {
                string absentLines = request.DZ("deleteabsentlines").ToLower();
                // Needs the lowercased deleteabsentlines value to contain
                // creditcardcreditexpenseitems. Each snapshot id that is missing from
                // processedLineIds is looked up among the current expense lines, and txn.g is
                // called on its first match.
                if (absentLines.Contains("creditcardcreditexpenseitems"))
                {
                    for (int index = 0; index < existingLineIds.Length; index++)
                    {
                        string existingId = existingLineIds[index];
                        if (("," + processedLineIds).IndexOf("," + existingId + ",") == -1)
                        {
                            int position;
                            for (position = 0; position < txn.P(); position++)
                            {
                                if (existingId.Equals(txn.wb(position)))
                                {
                                    txn.g(position);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // clear lines if necessary
            if (base.VF() == 1 && lineCount > 0 && txn.P() == 0)
            {
                // Set only when at least one expense index was visited and no expense positions
                // remain.
                txn.lM("ClearExpenseLinesFlag=True");
            }
        }

        /// <summary>
        /// The number of customfield_name values sets the loop bound. Each name that passes the No
        /// check is sent to txn.gW with its customfield_value, and a missing value becomes "".
        /// txn.lC(txn.R()) is called before the loop when the bound is above 0, and again after it
        /// when any pair was applied; R() is what WriteHeaderFields outputs as id. When VF() is 1,
        /// q runs last.
        /// </summary>
        protected internal void ApplyCustomFields(RequestContext request, CreditCardCreditFilter txn)
        {
            //查询DataExt有多少个field
            int size = request.DV("customfield_name");
            bool hasCustomField = false;
            // Set on every call, even when the request has no custom fields.
            txn.lM("IncludeRetElements=TxnID,EditSequence,DataExtRet");

            if (size > 0)
            {
                txn.lC(txn.R());
            }

            for (int i = 0; i < size; ++i)
            {
                String name = request.yb("customfield_name", i);
                if (!StringHelper2.No(name))
                {
                    string value = request.yb("customfield_value", i);
                    // A name given without a value is still sent to gW, with an empty string.
                    value = value != null ? value : "";

                    txn.gW(name, value);
                    hasCustomField = true;
                }
            }
            if (hasCustomField)
            {
                txn.lC(txn.R());
            }

            if (VF() == 1)
            {
                this.q(request, txn);
            }
        }

        /// <summary>
        /// Passes a new, empty StringSet as the filter, so WriteHeaderFields works with fieldCount
        /// taken from that set.
        /// </summary>
        protected internal void ApplyRequestWithoutFilter(RequestContext request, CreditCardCreditFilter txn)
        {
            this.ApplyRequestWithFilter(request, txn, new StringSet<string>());
        }

        /// <summary>
        /// Always passes "" as the rows@next value.
        /// </summary>
        protected internal void ApplyRequestWithFilter(RequestContext request, CreditCardCreditFilter txn, StringSet<string> fields)
        {
            WriteResponseEnvelope(request, txn, "", fields);
        }

        /// <summary>
        /// Y receives txn.u() before anything else. An outputitem of exactly "lineitem" or
        /// "expenseitem" writes one record per line; the comparison is case-sensitive, and any
        /// other value gives the combined form. In the per-line forms, a transaction with no lines
        /// of that kind writes no record at all, because the header is only written inside the row
        /// loops.
        /// </summary>
        protected internal void WriteResponseEnvelope(RequestContext request, CreditCardCreditFilter txn, string nextRow, StringSet<string> fields)
        {
            Y(request, null, txn.u());

            string outputItem = request.DZ("outputitem");

            if (!StringHelper2.No(outputItem) && outputItem.Equals("lineitem"))
            {
                this.WriteItemRows(request, txn, true, nextRow, fields);
            }
            else if (!StringHelper2.No(outputItem) && outputItem.Equals("expenseitem"))
            {
                this.WriteExpenseRows(request, txn, true, nextRow, fields);
            }
            else
            {
                // In the combined form, the header is written once, the expense and item rows fill
                // increasing row indexes of the same record, and rows@next and FI are written once
                // at the end.
                WriteHeaderFields(request, txn, fields);

                WriteExpenseRows(request, txn, false, nextRow, fields);
                this.WriteItemRows(request, txn, false, nextRow, fields);

                request.yw("rows@next", nextRow);
                request.FI();
            }
        }

        /// <summary>
        /// Each guarded field is written when fieldCount is 0 or the set contains its element name.
        /// For example, a set holding only "Memo" writes memo but not id or accountid. The names
        /// are element names, so AccountRef controls both accountid and accountname. amount and the
        /// closing A call ignore the filter.
        /// </summary>
        private void WriteHeaderFields(RequestContext request, CreditCardCreditFilter txn, StringSet<string> fields)
        {
            int fieldCount = fields.l();
            if (!(fieldCount != 0 && !fields.Contains("TxnID"))) { request.yw("id", txn.R()); }
            if (!(fieldCount != 0 && !fields.Contains("AccountRef"))) { request.yw("accountid", txn.v()); request.yw("accountname", txn.d()); }
            if (!(fieldCount != 0 && !fields.Contains("Memo"))) { request.yw("memo", txn.n()); }
            if (!(fieldCount != 0 && !fields.Contains("PayeeEntityRef"))) { request.yw("payeename", txn.O()); request.yw("payeeid", txn.h()); }
            if (!(fieldCount != 0 && !fields.Contains("RefNumber"))) { request.yw("referencenumber", txn.dv()); }
            // The date, TimeModified and TimeCreated are also skipped when their value fails the
            // No check, so an empty value never overwrites the output.
            if (!StringHelper2.No(txn.dd())) { if (!(fieldCount != 0 && !fields.Contains("TxnDate"))) { request.yw("date", txn.dd()); } }

            request.yw("amount", txn.J());

            if (!(fieldCount != 0 && !fields.Contains("ExchangeRate"))) { request.yw("exchangerate", txn.lM("ExchangeRate")); }
            if (!(fieldCount != 0 && !fields.Contains("IsTaxIncluded"))) { request.yw("istaxincluded", txn.lM("IsTaxIncluded")); }
            if (!StringHelper2.No(txn.lM("TimeModified"))) { if (!(fieldCount != 0 && !fields.Contains("TimeModified"))) { request.yw("timemodified", txn.lM("TimeModified")); } }
            if (!StringHelper2.No(txn.lM("TimeCreated"))) { if (!(fieldCount != 0 && !fields.Contains("TimeCreated"))) { request.yw("timecreated", txn.lM("TimeCreated")); } }

            // itemcount and expenseitemcount are the position bounds A() and P(), not the numbers
            // of rows written; an item group with sub-lines still counts as one.
            int itemCount = txn.A();
            if (!(fieldCount != 0 && !fields.Contains("ItemLineRet"))) { request.yw("itemcount", "" + itemCount); }

            int expenseCount = txn.P();
            if (!(fieldCount != 0 && !fields.Contains("ExpenseLineRet"))) { request.yw("expenseitemcount", "" + expenseCount); }

            // The expense aggregate needs all three conditions: the filter allows ExpenseLineRet,
            // sT of the IncludeLineItems value is true, and at least one expense position exists.
            if (!((fieldCount != 0 && !fields.Contains("ExpenseLineRet")) || !StringHelper2.sT(request.DZ("IncludeLineItems")) || !(txn.P() > 0)))
            {
                request.yw("ExpenseItemAggregate", VE(txn.u(), "ExpenseLineRet"));
            }

            if (!((fieldCount != 0 && !fields.Contains("ItemLineRet")) || !StringHelper2.sT(request.DZ("IncludeLineItems")) || !(txn.A() > 0)))
            {
                // Unlike the expense aggregate, the item aggregate is built by joining each
                // position's wA XML in order.
                string itemXml = "";
                for (int index = 0; index < txn.A(); index++)
                {
                    itemXml += txn.wA(index);
                }

                request.yw("ItemAggregate", itemXml);
            }

            // meta
            this.A(request, txn.u());

        }

        /// <summary>
        /// With rowPerLine, row stays 0 and every line ends with the header fields, rows@next and
        /// FI, so each expense line becomes its own record carrying the header. Without it, row
        /// counts 0, 1, 2 within one record. expenselinenumber is always index + 1.
        /// </summary>
        private void WriteExpenseRows(RequestContext request, CreditCardCreditFilter txn, bool rowPerLine, string nextRow, StringSet<string> fields)
        {
            int row = -1;

            for (int index = 0; index < txn.P(); index++)
            {
                if (rowPerLine)
                {
                    row = 0;
                }
                else
                {
                    row++;
                }
                // runtime values

                request.Xy("expensememo", txn.wQ(index), row);
                request.Xy("expenseaccount", txn.f(index), row);
                request.Xy("expenseaccountid", txn.O(index), row);
                // expenseamount is written only when it passes the No check, so an empty amount
                // leaves that row's slot unwritten.
                if (!StringHelper2.No(txn.t(index))) { request.Xy("expenseamount", txn.t(index), row); }
                request.Xy("expensebillablestatus", BillableStatusConverter.FormatBillableStatus(txn.u(index)), row);
                request.Xy("expensecustomer", txn.wl(index), row);
                request.Xy("expensecustomerid", txn.ww(index), row);
                request.Xy("expenseclass", txn.wS(index), row);
                request.Xy("expenseclassid", txn.d(index), row);
                request.Xy("expensetaxcode", txn.wj(index), row);
                request.Xy("expensetaxcodeid", txn.wI(index), row);
                request.Xy("expenselineid", txn.wb(index), row);
                request.Xy("expenselinenumber", "" + (index + 1), row);

                if (rowPerLine)
                {
                    WriteHeaderFields(request, txn, fields);
                    request.yw("rows@next", nextRow);
                    request.FI();
                }
            }
        }


        /// <summary>
        /// Works like WriteExpenseRows, except that a line whose wX value (the itemgroup output)
        /// passes the No check is expanded. The group line gets a row with its group amount, and
        /// each of its sub-lines then gets its own row that repeats the group name and id.
        /// lineNumber counts every row written: a plain line followed by a group with two sub-lines
        /// gives itemlinenumber 1, 2, 3 and 4.
        /// </summary>
        private void WriteItemRows(RequestContext request, CreditCardCreditFilter txn, bool rowPerLine, string nextRow, StringSet<string> fields)
        {
            int row = -1;

            // Kept apart from index because sub-lines take numbers too; using index + 1 would
            // repeat numbers after the first group.
            int lineNumber = 1; // item line number

            for (int index = 0; index < txn.A(); index++)
            {
                if (rowPerLine)
                {
                    row = 0;
                }
                else
                {
                    row++;
                }
                // runtime values

                request.Xy("itemname", txn.wy(index), row);
                request.Xy("itemid", txn.wr(index), row);
                request.Xy("itemlineid", txn.wu(index), row);
                request.Xy("itemgroup", txn.wX(index), row);
                request.Xy("itemgroupid", txn.wp(index), row);
                request.Xy("itemdescription", txn.wt(index), row);
                if (!StringHelper2.No(txn.wk(index))) { request.Xy("itemquantity", txn.wk(index), row); }
                request.Xy("itemtaxcode", txn.lS(index), row);
                request.Xy("itemtaxcodeid", txn.wZ(index), row);
                request.Xy("itemunitofmeasure", txn.lw(index), row);
                request.Xy("itemoverrideaccount", txn.wd(index), row);
                request.Xy("itemoverrideaccountid", txn.wN(index), row);
                if (!StringHelper2.No(txn.wO(index))) { request.Xy("itemcost", txn.wO(index), row); }
                request.Xy("itemcustomer", txn.wV(index), row);
                request.Xy("itemcustomerid", txn.wf(index), row);
                request.Xy("itemclass", txn.wC(index), row);
                request.Xy("itemclassid", txn.wM(index), row);
                request.Xy("itembillablestatus", BillableStatusConverter.FormatBillableStatus(txn.wg(index)), row);
                request.Xy("itemlinenumber", "" + lineNumber++, row);

                request.Xy("iteminventorysiteid", txn.lM("LineItems[" + index + "].InventorySiteId"), row);
                request.Xy("iteminventorysitename", txn.lM("LineItems[" + index + "].InventorySiteName"), row);
                request.Xy("iteminventorysitelocationid", txn.lM("LineItems[" + index + "].InventorySiteLocationId"), row);
                request.Xy("iteminventorysitelocationname", txn.lM("LineItems[" + index + "].InventorySiteLocationName"), row);

                // output subitems values if any
                string groupName = txn.wX(index);
                if (!StringHelper2.No(groupName))
                {
                    // The same B(0), Ju(txn.W()), Ja(wA) setup that ApplyLineItems uses to save
                    // group lines; the record's getters then provide the group amount and each
                    // sub-line's values.
                    LineItemRecord groupRecord = new LineItemRecord();
                    groupRecord.B(0);
                    groupRecord.Ju(txn.W());
                    groupRecord.Ja(txn.wA(index));

                    if (!StringHelper2.No(groupRecord.u()))
                    {
                        request.Xy("itemamount", groupRecord.u(), row);
                    }

                    // In per-line mode, the group line is closed as a record of its own before its
                    // sub-lines, so the group row and each sub-line become separate records.
                    if (rowPerLine)
                    {
                        WriteHeaderFields(request, txn, fields);
                        request.yw("rows@next", nextRow);
                        request.FI();
                    }

                    // In the combined form row keeps counting from the group row, so the sub-lines
                    // take the next row indexes of the same record. In per-line mode each sub-line
                    // is written at row 0 and closed with the header, rows@next and FI.
                    for (int subIndex = 0; subIndex < groupRecord.f(); subIndex++)
                    {
                        if (rowPerLine)
                        {
                            row = 0;
                        }
                        else
                        {
                            row++;
                        }

                        // Every sub-line row repeats the group's own name and id from
                        // groupRecord.A() and groupRecord.l(); the other values come from the
                        // sub-line at subIndex.
                        if (!StringHelper2.No(groupRecord.q(subIndex))) { request.Xy("itemamount", groupRecord.q(subIndex), row); }

                        request.Xy("itemname", groupRecord.JB(subIndex), row);
                        request.Xy("itemid", groupRecord.JY(subIndex), row);
                        request.Xy("itemlineid", groupRecord.JG(subIndex), row);
                        request.Xy("itemgroup", groupRecord.A(), row);
                        request.Xy("itemgroupid", groupRecord.l(), row);
                        request.Xy("itemdescription", groupRecord.JJ(subIndex), row);
                        if (!StringHelper2.No(groupRecord.Jr(subIndex))) { request.Xy("itemquantity", groupRecord.Jr(subIndex), row); }
                        request.Xy("itemtaxcode", groupRecord.JF(subIndex), row);
                        request.Xy("itemtaxcodeid", groupRecord.JH(subIndex), row);
                        request.Xy("itemunitofmeasure", groupRecord.Ji(subIndex), row);
                        request.Xy("itemoverrideaccount", groupRecord.Jx(subIndex), row);
                        request.Xy("itemoverrideaccountid", groupRecord.JM(subIndex), row);
                        if (!StringHelper2.No(groupRecord.c(subIndex))) { request.Xy("itemcost", groupRecord.c(subIndex), row); }
                        request.Xy("itemcustomer", groupRecord.JS(subIndex), row);
                        request.Xy("itemcustomerid", groupRecord.O(subIndex), row);
                        request.Xy("itemclass", groupRecord.u(subIndex), row);
                        request.Xy("itemclassid", groupRecord.i(subIndex), row);
                        request.Xy("itembillablestatus", BillableStatusConverter.FormatBillableStatus(groupRecord.P(subIndex)), row);
                        request.Xy("itemlinenumber", "" + lineNumber++, row);

                        if (rowPerLine)
                        {
                            WriteHeaderFields(request, txn, fields);
                            request.yw("rows@next", nextRow);
                            request.FI();
                        }
                    }
                }
                else
                {
                    // A plain line takes its amount from wH, and only when that value passes the
                    // No check.
                    if (!StringHelper2.No(txn.wH(index)))
                    {
                        request.Xy("itemamount", txn.wH(index), row);
                    }

                    // The same closing sequence as the group branch, so in per-line mode every
                    // plain line is a record of its own.
                    if (rowPerLine)
                    {
                        WriteHeaderFields(request, txn, fields);
                        request.yw("rows@next", nextRow);
                        request.FI();
                    }
                }
            }

        }

    }
}
