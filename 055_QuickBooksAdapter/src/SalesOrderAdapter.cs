/*
 * Moves sales-order data between a name-keyed RequestContext and a SalesOrderRequestBuilder, and
 * publishes the names it accepts and produces as <input> and <output> fragments. ReadHeaderFields
 * and ReadLineItems pass header and indexed item inputs to rq. ApplyCustomFields adds
 * customfield_name/customfield_value pairs. The WriteResponse chain reads values back from rq and
 * passes them to cfg under output names. WriteResponse and WriteResponseFiltered both end in
 * WriteResponseCore, and much of the flow branches on whether VF() returns 1 or 0. Under 1, each
 * line item carries an item_behavior of ADD, DELETE or UPDATE and is matched to an existing line
 * by its line id.
 */
using System;
using System.Collections.Generic;

namespace QuickBooksAdapter
{
    /// <summary>
    /// Holds no instance fields. All per-call state travels in the cfg and rq arguments, and the
    /// only static state is the OutputFields string.
    /// </summary>
    internal class SalesOrderAdapter : BaseRequestBuilder
    {
        #region protected methods

        /// <summary>
        /// Joins the &lt;input&gt; fragments into one string. The entries ismanuallyclosed,
        /// itemlineid#, item_behavior# and itemmanuallyclosed# are included only when VF() returns
        /// 1; otherwise an empty string takes their place. Names ending in # are the item fields
        /// that ReadLineItems reads by index.
        /// </summary>
        protected internal virtual string GetInputFieldDefinitions()
        {
            string retVal;
            // Billing and shipping address inputs come from BaseRequestBuilder.W with a 'billing'
            // or 'shipping' prefix and sit between shipdate and memo. The last entry,
            // customFieldMode, defaults to XML. It is the value that WriteLineItems reads when it
            // passes group line custom fields to g.
            retVal = ("<input name=ponumber                  desc='Purchase Order number.'/>" + "<input name=terms                     desc='Terms of payment, predefined within QuickBooks (Terms List).'/>" + "<input name=termsid                   desc='Terms of payment, predefined within QuickBooks (Terms List).'/>" + "<input name=duedate                   desc='Date when payment is due (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" + "<input name=includelinkedtxns         desc='Indicates whether to include linked transactions in the response.'/>" + "<input name=istobeprinted             desc='Whether this invoice is to be printed.' />" + "<input name=istobeemailed             desc='Whether this invoice is to be emailed.'/>" + "<input name=istaxincluded             desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" + "<input name=other                     desc='Pre-defined QuickBooks Custom Field.' />" + "<input name=fob                       desc='Freight on board.' />" + "<input name=taxitem                   desc='The agency or group sales tax is paid to.'/>" + "<input name=taxitemid                 desc='The agency or group sales tax is paid to.'/>" + ((this.VF() == ((int)(1))) ? "<input name=ismanuallyclosed          desc='Whether this Sales Order is manually closed.' />" : ("")) + "<input name=date                      desc='Transaction date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" + "<input name=shipmethod                   desc='Shipping method. This must exist in QuickBooks (in Ship Via List).'/>" + "<input name=shipmethodid                 desc='Shipping method. This must exist in QuickBooks (in Ship Via List).'/>" + "<input name=shipdate                  desc='Shipping date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" + BaseRequestBuilder.W("billing", "SalesOrder", "billing ")) + (BaseRequestBuilder.W("shipping", "SalesOrder", "shipping ")) + ("<input name=memo                      desc='Memo regarding this transaction.'/>" + "<input name=message                   desc='Message to customer to appear in the invoice/salesreceipt/creditmemo. This must exist in QuickBooks (in Customer Message list).'/>" + "<input name=messageid                 desc='Message to customer to appear in the invoice/salesreceipt/creditmemo. This must exist in QuickBooks (in Customer Message list).'/>" + "<input name=salesrep                  desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>" + "<input name=salesrepid                desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>" + "<input name=class                     desc='A reference to the class of transaction.'/>" + "<input name=classid                   desc='A reference to the class of transaction.'/>" + "<input name=template                  desc='Template used by this transaction.'/>" + "<input name=templateid                desc='Template used by this transaction.'/>" + "<input name=itemname#                 desc='The name of the item. The item must exist in QuickBooks (in Item list).'/>") + ((this.VF() == ((int)(1))) ? "<input name=itemlineid#              desc='The line id of the item. This lineId can be used to update this item.'/>" : ("")) + ((this.VF() == ((int)(1))) ? "<input name=item_behavior#  desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : ("")) + ("<input name=itemunitofmeasure#        desc='Unit of measure describing the Quantity. Requires QBXML Version 7.0 or higher.'/>" + "<input name=itemratepercent#          desc='A markup or discount percentage.'/>" + "<input name=itemclass#                desc='Reference to the class of the item.'/>" + "<input name=itemclassid#              desc='Reference to the class of the item.'/>") + ((this.VF() == ((int)(1))) ? "<input name=itemmanuallyclosed#      desc='Manually closed of the item.' />" : ("")) + ("<input name=itemgroup#                desc='Item group name. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/>" + "<input name=itemgroupid#              desc='Item group id. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/>" + "<input name=itemdescription#          desc='Item description.'/>" + "<input name=itemother1#               desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version 6.0 or higher.'/>" + "<input name=itemother2#               desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version 6.0 or higher.'/>" + "<input name=itemrate#                 desc='Item rate. Enter in the form of dollars and cents (i.e. 1.00).'/>" + "<input name=itemamount#               desc='Item amount. Enter in the form of dollars and cents (i.e. 1.00).'/>" + "<input name=iteminventorysiteid#      desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" + "<input name=iteminventorysitename#    desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" + "<input name=itemserialnumber#         desc='The serial number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>" + "<input name=itemlotnumber#            desc='The lot number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>" + "<input name=itemtaxcode#              desc='Item tax code name (TAX or NON or any other custom tax code the user has defined in QuickBooks).'/>" + "<input name=itemtaxcodeid#            desc='Item tax code id.'/>" + "<input name=itempricelevel#           desc='Item price level name. This must exist in QuickBooks (Price Level list).'/>" + "<input name=itempricelevelid#         desc='Item price level id. This must exist in QuickBooks (Price Level list).'/>" + "<input name=itemquantity#             desc='Item quantity.'/>" + "<input name=customFieldMode           desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>");
            return retVal;
        }

        /// <summary>
        /// First asks rq, through QL, for TxnID, EditSequence and DataExtRet in the returned
        /// elements. It then walks every index of customfield_name and hands each name for which
        /// StringHelper2.No is false to rq.dT with its value. rq.Qe(rq.NR()) is called before the
        /// loop when any index exists, and again after the loop when at least one pair was handed
        /// over. The step through ng runs only when VF() returns 1.
        /// </summary>
        protected internal void ApplyCustomFields(RequestContext cfg, SalesOrderRequestBuilder rq)
        {
            // process customfield_<CFName1> commands and CustomFields in request
            int cfcount = cfg.DV("customfield_name");
            // Becomes true only when a name actually reaches dT. An input made up only of names
            // that fail the check leaves it false.
            bool customFieldsFound = false;
            // Sent before any custom field is handed over, so it applies whether or not pairs
            // follow.
            rq.QL(("IncludeRetElements=TxnID,EditSequence,DataExtRet"));
            // Depends only on the index count, not on the names. Even when every name later fails
            // the No check, this first Qe call still happens.
            if ((cfcount > ((int)(0))))
            {
                rq.Qe(rq.NR());
            }
            // Reads name and value at the same index, so the two lists pair by position. Index 2
            // of customfield_name goes with index 2 of customfield_value.
            for (int index = ((int)(0)); (index < cfcount); index = (index + 1))
            {
                string CFName;
                CFName = cfg.yb("customfield_name", index);
                if (!(StringHelper2.No(CFName)))
                {
                    string CFVal;
                    CFVal = cfg.yb("customfield_value", index);
                    // A missing value becomes the empty string, so dT never receives null for a
                    // name that passed the check.
                    CFVal = (null == CFVal) ? ("") : (CFVal);
                    rq.dT(CFName, CFVal);
                    customFieldsFound = true;
                }
            }
            // With two valid names, Qe runs twice in all: once before the loop and once here.
            if (customFieldsFound)
            {
                rq.Qe(rq.NR());
            }
            // Runs after all custom fields are handed to dT, and only when VF() returns 1.
            if ((this.VF() == ((int)(1))))
            {
                this.ng(cfg, rq);
            }
        }

        /// <summary>
        /// Passes a fresh StringSet with nothing added, so no Contains test in WriteHeaderFields
        /// can succeed. Header fields then come only from the 0 == count branches.
        /// </summary>
        protected internal void WriteResponse(RequestContext cfg, SalesOrderRequestBuilder rq)
        {
            // process request command
            this.WriteResponseFiltered(cfg, rq, (new StringSet<string>()));
        }

        /// <summary>
        /// Supplies an empty rowsNext string. WriteResponseCore passes it on unchanged as the value
        /// of rows@next.
        /// </summary>
        protected internal void WriteResponseFiltered(RequestContext cfg, SalesOrderRequestBuilder rq, StringSet<string> cachedElements)
        {
            this.WriteResponseCore(cfg, rq, "", cachedElements);
        }

        /// <summary>
        /// Calls Y with cfg, a null string and rq.NQ(). It then picks the row layout from the
        /// outputitem setting: 'lineitem' calls WriteLineItems with top set, 'linkedtxn' calls
        /// WriteLinkedTransactions with top set, and any other value, or none, falls to the
        /// combined layout. In top mode the called method repeats the header fields, rows@next and
        /// FI after each item itself. Any exception is wrapped in ProcessingException.
        /// </summary>
        protected internal void WriteResponseCore(RequestContext cfg, SalesOrderRequestBuilder rq, string rowsNext, StringSet<string> cachedElements)
        {
            try
            {
                // populate output commands with response file
                this.Y(cfg, ((string)(null)), rq.NQ());
                string outputItemTag = cfg.DZ("outputitem");
                // Equals here is ordinal and case-sensitive, so 'LineItem' or 'LINEITEM' falls
                // through to the combined layout.
                if (!(StringHelper2.No(outputItemTag)) && outputItemTag.Equals("lineitem"))
                {
                    this.WriteLineItems(cfg, rq, true, rowsNext, cachedElements);
                }
                else if (!(StringHelper2.No(outputItemTag)) && outputItemTag.Equals("linkedtxn"))
                {
                    this.WriteLinkedTransactions(cfg, rq, true, rowsNext, cachedElements);
                }
                else
                {
                    // In the combined layout top is false. WriteLinkedTransactions and
                    // WriteLineItems then number their indexed fields 0, 1, 2 upward, and FI is
                    // called once after everything has been passed.
                    this.WriteHeaderFields(cfg, rq, cachedElements);
                    this.WriteLinkedTransactions(cfg, rq, false, rowsNext, cachedElements);
                    this.WriteLineItems(cfg, rq, false, rowsNext, cachedElements);
                    // Passed after the header, link and item fields, so rows@next and FI close the
                    // single combined row.
                    cfg.yw("rows@next", rowsNext);
                    cfg.FI();
                }
            }
            catch (Exception e)
            {
                // Every exception from the try block is wrapped again, including one that is
                // already a ProcessingException.
                throw new ProcessingException(e);
            }
        }

        /// <summary>
        /// Reads each header value from rq and passes it to cfg.yw under its output name. When
        /// cachedElements.l() returns 0, every block runs. Otherwise a block runs only if the set
        /// contains its element name, for example TxnID for id, or CustomerRef for both customerid
        /// and customername. Some blocks also skip values for which StringHelper2.No is true.
        /// includelinkedtxns is always passed, and the method ends with A(cfg, rq.NQ()).
        /// </summary>
        private void WriteHeaderFields(RequestContext cfg, SalesOrderRequestBuilder rq, StringSet<string> cachedElements)
        {
            // count is only ever compared with 0. It decides whether the element names in the set
            // act as a filter at all.
            int count = cachedElements.l();
            if ((0 == count || cachedElements.Contains("TxnID")))
            {
                cfg.yw("id", rq.NR());
            }
            if ((0 == count || cachedElements.Contains("RefNumber")))
            {
                cfg.yw("referencenumber", rq.NX());
            }
            if ((0 == count || cachedElements.Contains("CustomerRef")))
            {
                cfg.yw("customerid", rq.g());
                cfg.yw("customername", rq.R());
            }
            // The No check sits outside the count test here. So date is skipped whenever
            // No(rq.ND()) is true, even when no filtering by name is in force. shipdate and
            // duedate follow the same rule.
            if (((0 == count || cachedElements.Contains("TxnDate")) && !(StringHelper2.No(rq.ND()))))
            {
                cfg.yw("date", rq.ND());
            }
            if (((0 == count || cachedElements.Contains("ShipDate")) && !(StringHelper2.No(rq.NL()))))
            {
                cfg.yw("shipdate", rq.NL());
            }
            if (((0 == count || cachedElements.Contains("DueDate")) && !(StringHelper2.No(rq.E()))))
            {
                cfg.yw("duedate", rq.E());
            }
            if ((0 == count || cachedElements.Contains("Other")))
            {
                cfg.yw("other", rq.Ng());
            }
            // No element test guards this one, so includelinkedtxns is passed on every call,
            // filtered or not.
            cfg.yw("includelinkedtxns", StringHelper2.Nu(rq.u()));
            if ((0 == count || cachedElements.Contains("ShipMethodRef")))
            {
                cfg.yw("shipmethodid", rq.NE());
                cfg.yw("shipmethod", rq.Nu());
            }
            if ((0 == count || cachedElements.Contains("Memo")))
            {
                cfg.yw("memo", rq.Nh());
            }
            // The fob output is gated on the BillAddress element, not on an element of its own.
            if ((0 == count || cachedElements.Contains("BillAddress")))
            {
                cfg.yw("fob", rq.QL(("FOB")));
            }
            if ((0 == count || cachedElements.Contains("SalesRepRef")))
            {
                cfg.yw("salesrepid", rq.NS());
                cfg.yw("salesrep", rq.Nb());
            }
            if ((0 == count || cachedElements.Contains("ClassRef")))
            {
                // Class, template, currency and most later values are read through QL with a plain
                // name such as ClassId. ReadHeaderFields writes the same names as 'ClassId=value'
                // strings.
                cfg.yw("classid", rq.QL(("ClassId")));
                cfg.yw("class", rq.QL(("ClassName")));
            }
            if ((0 == count || cachedElements.Contains("PONumber")))
            {
                cfg.yw("ponumber", rq.NW());
            }
            if ((0 == count || cachedElements.Contains("TermsRef")))
            {
                cfg.yw("termsid", rq.NJ());
                cfg.yw("terms", rq.NF());
            }
            if ((0 == count || cachedElements.Contains("TemplateRef")))
            {
                cfg.yw("templateid", rq.QL(("TemplateId")));
                cfg.yw("template", rq.QL(("TemplateName")));
            }
            if ((0 == count || cachedElements.Contains("CurrencyRef")))
            {
                cfg.yw("currencyid", rq.QL(("CurrencyId")));
                cfg.yw("currencyname", rq.QL(("CurrencyName")));
            }
            if ((0 == count || cachedElements.Contains("ExchangeRate")))
            {
                cfg.yw("exchangerate", rq.QL(("ExchangeRate")));
            }
            if ((0 == count || cachedElements.Contains("IsTaxIncluded")))
            {
                cfg.yw("istaxincluded", rq.QL(("IsTaxIncluded")));
            }
            if ((0 == count || cachedElements.Contains("IsToBeEmailed")))
            {
                cfg.yw("istobeemailed", rq.QL(("IsToBeEmailed")));
            }
            // The parentheses differ from the date checks. With count 0 the value is passed even
            // when No is true, and the No check applies only while filtering by name.
            // SalesTaxTotal, Subtotal and TotalAmount below follow the same rule.
            if ((0 == count || (cachedElements.Contains("TotalAmountInHomeCurrency") && !(StringHelper2.No(rq.QL(("TotalAmountInHomeCurrency")))))))
            {
                cfg.yw("totalamountinhomecurrency", rq.QL(("TotalAmountInHomeCurrency")));
            }
            if ((0 == count || (cachedElements.Contains("SalesTaxTotal") && !(StringHelper2.No(rq.Na())))))
            {
                cfg.yw("tax", rq.Na());
            }
            if ((0 == count || cachedElements.Contains("ItemSalesTaxRef")))
            {
                cfg.yw("taxitemid", rq.Nm());
                cfg.yw("taxitem", rq.No());
            }
            if ((0 == count || cachedElements.Contains("SalesTaxPercentage")))
            {
                cfg.yw("taxpercent", rq.QL(("SalesTaxPercentage")));
            }
            if ((0 == count || cachedElements.Contains("CustomerSalesTaxCodeRef")))
            {
                cfg.yw("customertaxcodeid", rq.QL(("CustomerSalesTaxId")));
                cfg.yw("customertaxcode", rq.QL(("CustomerSalesTaxName")));
            }
            if ((0 == count || cachedElements.Contains("TxnNumber")))
            {
                cfg.yw("txnnumber", rq.QL(("TransactionNumber")));
            }
            if (((0 == count || cachedElements.Contains("TimeCreated")) && !(StringHelper2.No(rq.QL(("TimeCreated"))))))
            {
                cfg.yw("timecreated", rq.QL(("TimeCreated")));
            }
            if (((0 == count || cachedElements.Contains("TimeModified")) && !(StringHelper2.No(rq.QL(("TimeModified"))))))
            {
                cfg.yw("timemodified", rq.QL(("TimeModified")));
            }
            if ((0 == count || cachedElements.Contains("IsFullyInvoiced")))
            {
                // Concatenating with the empty string gives the text form of rq.v(). The same is
                // done for istobeprinted and the count values below.
                cfg.yw("isfullyinvoiced", (("") + (rq.v())));
            }
            if ((0 == count || cachedElements.Contains("IsManuallyClosed")))
            {
                // The manually-closed state goes out through TriStateConverter.FormatTriState.
                // ReadHeaderFields reads it back through ParseTriState.
                cfg.yw("ismanuallyclosed", (TriStateConverter.FormatTriState(rq.NN())));
            }
            if ((0 == count || cachedElements.Contains("IsToBePrinted")))
            {
                cfg.yw("istobeprinted", (("") + (rq.m())));
            }
            // A second block for the IsToBeEmailed element. An AddressRecord is set up with
            // 'EnforceMaxLength=False', given rq.NQ(), and its W('IsToBeEmailed') result is passed
            // under the same istobeemailed name used earlier.
            if ((0 == count || cachedElements.Contains("IsToBeEmailed")))
            {
                AddressRecord temptargs;
                temptargs = new AddressRecord();
                temptargs.f(("EnforceMaxLength=False"));
                temptargs.B(rq.NQ());
                cfg.yw("istobeemailed", (temptargs.W("IsToBeEmailed")));
            }
            // Address fields go through d with the billing or shipping prefix, the same prefixes
            // used in the input and output field lists.
            if ((0 == count || cachedElements.Contains("BillAddress")))
            {
                this.d(cfg, "billing", rq.h());
            }
            if ((0 == count || cachedElements.Contains("ShipAddress")))
            {
                this.d(cfg, "shipping", rq.Ny());
            }
            // The line count is passed as text. With 3 lines, itemcount is '3'.
            if ((0 == count || cachedElements.Contains("SalesOrderLineRet")))
            {
                cfg.yw("itemcount", (("") + (rq.z())));
            }
            if ((0 == count || (cachedElements.Contains("Subtotal") && !(StringHelper2.No(rq.Nv())))))
            {
                cfg.yw("subtotal", rq.Nv());
            }
            if ((0 == count || (cachedElements.Contains("TotalAmount") && !(StringHelper2.No(rq.i())))))
            {
                cfg.yw("totalamount", rq.i());
            }
            if ((0 == count || cachedElements.Contains("CustomerMsgRef")))
            {
                cfg.yw("messageid", rq.W());
                cfg.yw("message", rq.K());
            }
            if ((0 == count || cachedElements.Contains("LinkedTxn")))
            {
                int numlinks;
                // transactioncount uses the same rq.Ni() that bounds the loop in
                // WriteLinkedTransactions, so it equals the number of link rows that method
                // produces.
                numlinks = rq.Ni();
                cfg.yw("transactioncount", (("") + (numlinks)));
            }
            if ((0 == count || cachedElements.Contains("EditSequence")))
            {
                cfg.yw("editsequence", rq.QL(("EditSequence")));
            }
            // ItemAggregate needs IncludeLineItems to parse as true through sT, with false as the
            // default, and at least one line. It joins rq.aF(index) for every line in order. With
            // three lines it is the three results end to end.
            if (((0 == count || cachedElements.Contains("SalesOrderLineRet")) && (StringHelper2.sT(cfg.DZ("IncludeLineItems"), false) && (0 < rq.z()))))
            {
                string pzOut;
                pzOut = "";
                for (int index = ((int)(0)); (index < rq.z()); index = (index + 1))
                {
                    pzOut = (pzOut + (rq.aF(index)));
                }
                cfg.yw("ItemAggregate", pzOut);
            }
            // TransactionAggregate follows the same pattern as ItemAggregate. It needs
            // IncludeLinkedTxns to parse true and at least one link, and its text comes from VE
            // over rq.NQ() for the LinkedTxn element.
            if (((0 == count || cachedElements.Contains("LinkedTxn")) && (StringHelper2.sT(cfg.DZ("IncludeLinkedTxns"), false) && (0 < rq.Ni()))))
            {
                cfg.yw("TransactionAggregate", VE(rq.NQ(), "LinkedTxn"));
            }
            // A runs last, after every header value has been passed, whatever the filter.
            this.A(cfg, rq.NQ());
        }

        /// <summary>
        /// For each link index below rq.Ni(), passes transactionid, transactionlinktype,
        /// transactionreferencenumber and transactiontype to cfg.Xy with an index. transactiondate
        /// and transactionamount are added only when No is false for them. With top set, every link
        /// uses index 0 and is followed by the header fields, rows@next and FI. Without it, three
        /// links get indexes 0, 1 and 2, and FI is not called here.
        /// </summary>
        private void WriteLinkedTransactions(RequestContext cfg, SalesOrderRequestBuilder rq, bool top, string rowsNext, StringSet<string> cachedElements)
        {
            // Starts at -1 so that the first increment in the combined layout gives 0. In top mode
            // it is reset to 0 on every pass.
            int linkcount = -1;
            for (int iLinkIndex = ((int)(0)); (iLinkIndex < rq.Ni()); iLinkIndex = (iLinkIndex + 1))
            {
                if (top)
                {
                    linkcount = ((int)(0));
                }
                else
                {
                    linkcount = (linkcount + 1);
                }
                cfg.Xy("transactionid", rq.yb(iLinkIndex), linkcount);
                if (!(StringHelper2.No(rq.ye(iLinkIndex))))
                {
                    cfg.Xy("transactiondate", rq.ye(iLinkIndex), linkcount);
                }
                cfg.Xy("transactionlinktype", rq.yT(iLinkIndex), linkcount);
                cfg.Xy("transactionreferencenumber", rq.yD(iLinkIndex), linkcount);
                cfg.Xy("transactiontype", rq.yw(iLinkIndex), linkcount);
                if (!(StringHelper2.No(rq.yL(iLinkIndex))))
                {
                    cfg.Xy("transactionamount", rq.yL(iLinkIndex), linkcount);
                }
                // In top mode each link ends its own row, so the header values are repeated for
                // every link.
                if (top)
                {
                    this.WriteHeaderFields(cfg, rq, cachedElements);
                    cfg.yw("rows@next", rowsNext);
                    cfg.FI();
                }
            }
        }

        /// <summary>
        /// Passes itemcount, then each line's fields to cfg.Xy under an index. A group line, where
        /// yG fails the No check, is expanded into the sub-items of a LineItemRecord built from it.
        /// linenumber counts lines and sub-items together from 1. index resets to 0 per row in top
        /// mode and keeps rising otherwise. Example with top unset: a plain line, then a group with
        /// two sub-items, gives indexes 0, 1, 2, 3 and line numbers 1, 2, 3, 4. In top mode every
        /// index is 0, but the line numbers are still 1 to 4.
        /// </summary>
        private void WriteLineItems(RequestContext cfg, SalesOrderRequestBuilder rq, bool top, string rowsNext, StringSet<string> cachedElements)
        {
            int itemcount = rq.z();
            cfg.yw("itemcount", (("") + (itemcount)));
            // -1 so that the first increment gives index 0 when top is unset. Sub-items share this
            // counter with lines.
            int index = -1;
            // Shared by lines and sub-items and never reset inside the call, so line numbers run
            // on across groups.
            int linenumber = ((int)(1));
            for (int iIndex = ((int)(0)); (iIndex < itemcount); iIndex = (iIndex + 1))
            {
                if (top)
                {
                    index = ((int)(0));
                }
                else
                {
                    index = (index + 1);
                }
                cfg.Xy("itemid", rq.yj(iIndex), index);
                cfg.Xy("itemname", rq.yH(iIndex), index);
                cfg.Xy("itemlineid", rq.ya(iIndex), index);
                // Post-increment: this row takes the current number and the counter moves on for
                // the next line or sub-item.
                cfg.Xy("itemlinenumber", (("") + (linenumber++)), index);
                cfg.Xy("itemgroup", rq.yG(iIndex), index);
                cfg.Xy("itemgroupid", rq.yM(iIndex), index);
                if (!(StringHelper2.No(rq.yI(iIndex))))
                {
                    cfg.Xy("itemquantity", rq.yI(iIndex), index);
                }
                string rawRate;
                rawRate = rq.yr(iIndex);
                // Only rates ending in '%' go through StringHelper.g with bounds 0 and Length - 1.
                // Other rates, including those that fail the No check, are passed as read.
                if ((!(StringHelper2.No(rawRate)) && rawRate.EndsWith("%")))
                {
                    rawRate = StringHelper.g(rawRate, ((int)(0)), (rawRate.Length - ((int)(1))));
                }
                cfg.Xy("itemrate", rawRate, index);
                cfg.Xy("itemother1", rq.yQ(iIndex), index);
                cfg.Xy("itemother2", rq.yp(iIndex), index);
                cfg.Xy("itemdescription", rq.yk(iIndex), index);
                cfg.Xy("itemtaxcode", rq.yS(iIndex), index);
                cfg.Xy("itemtaxcodeid", rq.yU(iIndex), index);
                cfg.Xy("itemunitofmeasure", rq.yC(iIndex), index);
                if (!(StringHelper2.No(rq.yN(iIndex))))
                {
                    cfg.Xy("itemratepercent", rq.yN(iIndex), index);
                }
                cfg.Xy("itemclass", rq.yo(iIndex), index);
                cfg.Xy("itemclassid", rq.aZ(iIndex), index);
                if (!(StringHelper2.No(rq.yX(iIndex))))
                {
                    cfg.Xy("iteminvoicedamount", rq.yX(iIndex), index);
                }
                // The path puts the index inside the brackets. For index 2 the first path is
                // 'LineItems[2].InventorySiteId'.
                cfg.Xy("iteminventorysiteid", rq.QL((("LineItems[") + (iIndex + ("].InventorySiteId")))), index);
                cfg.Xy("iteminventorysitename", rq.QL((("LineItems[") + (iIndex + ("].InventorySiteName")))), index);
                cfg.Xy("itemserialnumber", rq.QL((("LineItems[") + (iIndex + ("].SerialNumber")))), index);
                cfg.Xy("itemlotnumber", rq.QL((("LineItems[") + (iIndex + ("].LotNumber")))), index);
                // The unit-of-measure set paths put the index after the name instead, for example
                // 'LineItems.OverrideUOMSetId[2]'.
                cfg.Xy("ItemUOMSetListID", rq.QL((("LineItems.OverrideUOMSetId[") + (iIndex + "]"))), index);
                cfg.Xy("ItemUOMSetFullName", rq.QL((("LineItems.OverrideUOMSetName[") + (iIndex + "]"))), index);
                cfg.Xy("itemismanuallyclosed", (TriStateConverter.FormatTriState(rq.yy(iIndex))), index);
                string groupItem;
                groupItem = rq.yG(iIndex);
                // Uses the group name, not the group id, to tell a group line from a plain one.
                if (!(StringHelper2.No(groupItem)))
                {
                    LineItemRecord gItem;
                    gItem = new LineItemRecord();
                    // The record gets 5, rq.Np() and this line's aF result before its sub-items
                    // are read. ReadLineItems sets up its group records with the same three calls.
                    gItem.B(((int)(5)));
                    gItem.Ju(rq.Np());
                    gItem.Ja(rq.aF(iIndex));
                    // The group line's own amount comes from the record. The itemamount of each
                    // sub-item is passed separately below.
                    if (!(StringHelper2.No(gItem.u())))
                    {
                        cfg.Xy("itemamount", gItem.u(), index);
                    }
                    // Group line custom fields go through g with the customFieldMode setting.
                    // Sub-items use l instead.
                    cfg.Xy("itemcustomfields", this.g(cfg, rq.aF(iIndex), true, cfg.DZ("customFieldMode")), index);
                    // In top mode the group line gets its own row, header included, before any of
                    // its sub-items.
                    if (top)
                    {
                        this.WriteHeaderFields(cfg, rq, cachedElements);
                        cfg.yw("rows@next", rowsNext);
                        cfg.FI();
                    }
                    // The sub-item count is gItem.f(). Each sub-item moves index like a line does
                    // and takes the next line number.
                    for (int subItemIndex = ((int)(0)); (subItemIndex < gItem.f()); subItemIndex = (subItemIndex + 1))
                    {
                        if (top)
                        {
                            index = ((int)(0));
                        }
                        else
                        {
                            index = (index + 1);
                        }
                        if (!(StringHelper2.No(gItem.q(subItemIndex))))
                        {
                            cfg.Xy("itemamount", gItem.q(subItemIndex), index);
                        }
                        cfg.Xy("itemid", gItem.JY(subItemIndex), index);
                        cfg.Xy("itemname", gItem.JB(subItemIndex), index);
                        cfg.Xy("itemlineid", gItem.JG(subItemIndex), index);
                        cfg.Xy("itemlinenumber", (("") + (linenumber++)), index);
                        // Every sub-item reports the group name and id of its record, so all of
                        // one group's sub-items carry the same itemgroup value.
                        cfg.Xy("itemgroup", gItem.A(), index);
                        cfg.Xy("itemgroupid", gItem.l(), index);
                        if (!(StringHelper2.No(gItem.Jr(subItemIndex))))
                        {
                            cfg.Xy("itemquantity", gItem.Jr(subItemIndex), index);
                        }
                        string rRate;
                        rRate = gItem.Jq(subItemIndex);
                        if ((!(StringHelper2.No(rRate)) && rRate.EndsWith("%")))
                        {
                            rRate = StringHelper.g(rRate, ((int)(0)), (rRate.Length - ((int)(1))));
                        }
                        cfg.Xy("itemrate", rRate, index);
                        cfg.Xy("itemother1", gItem.Jk(subItemIndex), index);
                        cfg.Xy("itemother2", gItem.Jv(subItemIndex), index);
                        cfg.Xy("itemdescription", gItem.JJ(subItemIndex), index);
                        cfg.Xy("itemtaxcode", gItem.JF(subItemIndex), index);
                        cfg.Xy("itemtaxcodeid", gItem.JH(subItemIndex), index);
                        cfg.Xy("itemunitofmeasure", gItem.Ji(subItemIndex), index);
                        if (!(StringHelper2.No(gItem.JP(subItemIndex))))
                        {
                            cfg.Xy("itemratepercent", gItem.JP(subItemIndex), index);
                        }
                        cfg.Xy("itemclass", gItem.u(subItemIndex), index);
                        cfg.Xy("itemclassid", gItem.i(subItemIndex), index);
                        cfg.Xy("itemIsGetPrintItemsInGroup", (("") + (gItem.t())), index);
                        // InvoicedAmount is read from the record with the sub-item index in the
                        // path, for example 'LineItems[1].InvoicedAmount'.
                        if (!(StringHelper2.No(gItem.JD((("LineItems[") + (subItemIndex + "].InvoicedAmount"))))))
                        {
                            cfg.Xy("iteminvoicedamount", gItem.JD((("LineItems[") + (subItemIndex + "].InvoicedAmount"))), index);
                        }
                        cfg.Xy("itemismanuallyclosed", (TriStateConverter.FormatTriState(gItem.Jl(subItemIndex))), index);
                        cfg.Xy("itemcustomfields", this.l(cfg, gItem.x(subItemIndex)), index);
                        // In top mode each sub-item is followed by the header fields, rows@next
                        // and FI, giving it a row of its own.
                        if (top)
                        {
                            this.WriteHeaderFields(cfg, rq, cachedElements);
                            cfg.yw("rows@next", rowsNext);
                            cfg.FI();
                        }
                    }
                }
                else
                {
                    // For a plain line, custom fields go through yw rather than Xy, with no index
                    // argument.
                    cfg.yw("itemcustomfields", this.l(cfg, rq.aF(iIndex)));
                    if (!(StringHelper2.No(rq.aV(iIndex))))
                    {
                        cfg.Xy("itemamount", rq.aV(iIndex), index);
                    }
                    // In top mode a plain line ends its row here, after its amount.
                    if (top)
                    {
                        this.WriteHeaderFields(cfg, rq, cachedElements);
                        cfg.yw("rows@next", rowsNext);
                        cfg.FI();
                    }
                }
            }
        }

        /// <summary>
        /// For each header input that DZ returns as non-null, hands the value to rq. Dates first go
        /// through BaseRequestBuilder.s. Many fields go to QL as 'Name=value' strings: a class
        /// input of 'Hardware' gives 'ClassName=Hardware'. The manually-closed state is always
        /// parsed and passed, even without input. Any exception is wrapped in ProcessingException.
        /// </summary>
        protected internal void ReadHeaderFields(RequestContext cfg, SalesOrderRequestBuilder rq)
        {
            // process common request attributes from input data
            try
            {
                // Only null is screened out, so an empty referencenumber is still handed on. Most
                // fields below follow the same rule.
                if ((null != cfg.DZ("referencenumber")))
                {
                    rq.Qj(cfg.DZ("referencenumber"));
                }
                if ((null != cfg.DZ("date")))
                {
                    // date, shipdate and duedate go through the same BaseRequestBuilder.s call
                    // before they are handed on.
                    rq.QC(BaseRequestBuilder.s(cfg.DZ("date")));
                }
                if ((null != cfg.DZ("shipdate")))
                {
                    rq.Qy(BaseRequestBuilder.s(cfg.DZ("shipdate")));
                }
                if ((null != cfg.DZ("duedate")))
                {
                    rq.aT(BaseRequestBuilder.s(cfg.DZ("duedate")));
                }
                if ((null != cfg.DZ("taxitem")))
                {
                    rq.QN(cfg.DZ("taxitem"));
                }
                if ((null != cfg.DZ("taxitemid")))
                {
                    rq.Qr(cfg.DZ("taxitemid"));
                }
                if ((null != cfg.DZ("other")))
                {
                    rq.yZ(cfg.DZ("other"));
                }
                if (!(StringHelper2.No(cfg.DZ(""))))
                {
                    rq.aD(BoolFormatter.f(cfg.DZ("")));
                }
                // istobeprinted is screened with the No check rather than a null test, then
                // converted through BoolFormatter.f.
                if (!(StringHelper2.No(cfg.DZ("istobeprinted"))))
                {
                    rq.ab(BoolFormatter.f(cfg.DZ("istobeprinted")));
                }
                if ((null != cfg.DZ("shipmethod")))
                {
                    rq.Qp(cfg.DZ("shipmethod"));
                }
                if ((null != cfg.DZ("shipmethodid")))
                {
                    rq.QQ(cfg.DZ("shipmethodid"));
                }
                if ((null != cfg.DZ("terms")))
                {
                    rq.QS(cfg.DZ("terms"));
                }
                if ((null != cfg.DZ("termsid")))
                {
                    rq.QU(cfg.DZ("termsid"));
                }
                if ((null != cfg.DZ("memo")))
                {
                    rq.yV(cfg.DZ("memo"));
                }
                if ((null != cfg.DZ("fob")))
                {
                    // FOB, class, template, tax, currency and amount fields use the QL
                    // 'Name=value' form. WriteHeaderFields reads them back through QL by the same
                    // names.
                    rq.QL((("FOB=") + (cfg.DZ("fob"))));
                }
                if ((null != cfg.DZ("ponumber")))
                {
                    rq.Qo(cfg.DZ("ponumber"));
                }
                if ((null != cfg.DZ("message")))
                {
                    rq.aL(cfg.DZ("message"));
                }
                if ((null != cfg.DZ("messageid")))
                {
                    rq.aC(cfg.DZ("messageid"));
                }
                if ((null != cfg.DZ("salesrep")))
                {
                    rq.Qa(cfg.DZ("salesrep"));
                }
                if ((null != cfg.DZ("salesrepid")))
                {
                    rq.QH(cfg.DZ("salesrepid"));
                }
                if ((null != cfg.DZ("class")))
                {
                    rq.QL((("ClassName=") + (cfg.DZ("class"))));
                }
                if ((null != cfg.DZ("classid")))
                {
                    rq.QL((("ClassId=") + (cfg.DZ("classid"))));
                }
                if ((null != cfg.DZ("template")))
                {
                    rq.QL((("TemplateName=") + (cfg.DZ("template"))));
                }
                if ((null != cfg.DZ("templateid")))
                {
                    rq.QL((("TemplateId=") + (cfg.DZ("templateid"))));
                }
                if ((null != cfg.DZ("customersalestaxname")))
                {
                    rq.QL((("CustomerSalesTaxName=") + (cfg.DZ("customersalestaxname"))));
                }
                if ((null != cfg.DZ("customersalestaxid")))
                {
                    rq.QL((("CustomerSalesTaxId=") + (cfg.DZ("customersalestaxid"))));
                }
                if ((null != cfg.DZ("exchangerate")))
                {
                    rq.QL((("ExchangeRate=") + (cfg.DZ("exchangerate"))));
                }
                if ((null != cfg.DZ("istaxincluded")))
                {
                    rq.QL((("IsTaxIncluded=") + (cfg.DZ("istaxincluded"))));
                }
                if ((null != cfg.DZ("istobeemailed")))
                {
                    // The input goes through sT with false as the default, so the string carries
                    // the bool's text: 'IsToBeEmailed=True' or 'IsToBeEmailed=False'.
                    rq.QL((("IsToBeEmailed=") + (StringHelper2.sT(cfg.DZ("istobeemailed"), false))));
                }
                if ((null != cfg.DZ("totalamountinhomecurrency")))
                {
                    rq.QL((("TotalAmountInHomeCurrency=") + (cfg.DZ("totalamountinhomecurrency"))));
                }
                // Runs unconditionally, so yF receives ParseTriState's result for a null input as
                // well.
                rq.yF(TriStateConverter.ParseTriState(cfg.DZ("ismanuallyclosed")));
            }
            catch (Exception e)
            {
                throw new ProcessingException(e);
            }
        }

        /// <summary>
        /// Carries indexed item inputs into rq's line items. When VF() returns 1, it first keeps
        /// the existing line ids in pastcontents and collects group lines as LineItemRecords in
        /// groupcontents. It calls h(i, 0) on plain lines and takes the item count from
        /// item_behavior. When VF() returns 0, it takes the largest bN value among names matching
        /// 'item*' and calls rq.J(). After the per-index loop, group records are written back by
        /// line id, absent lines may be deleted, and emptying a transaction that had lines is
        /// refused.
        /// </summary>
        protected internal void ReadLineItems(RequestContext cfg, SalesOrderRequestBuilder rq)
        {
            // process transaction line item attributes from input data
            string[] pastcontents = null;
            // Holds one LineItemRecord per existing group line. Filled only when VF() returns 1
            // and written back to rq after the main loop.
            LineItemList groupcontents = new LineItemList();
            int itemcount = ((int)(0));
            // The line count before any change. The last check uses it to tell a transaction that
            // has just been emptied from one that never had lines.
            int oldCount = rq.z();
            if ((this.VF() == ((int)(1))))
            {
                // Keeps every existing line id in order. The deleteabsentlines step later compares
                // these ids against the ones touched in this call.
                pastcontents = new string[rq.z()];
                for (int iIndex = ((int)(0)); (iIndex < rq.z()); iIndex = (iIndex + 1))
                {
                    pastcontents[iIndex] = rq.ya(iIndex);
                    // A line with a group id, where yM fails the No check, is kept as a group
                    // record instead of being reset like a plain line.
                    if (!(StringHelper2.No(rq.yM(iIndex))))
                    {
                        LineItemRecord gItem;
                        gItem = new LineItemRecord();
                        gItem.B(((int)(5)));
                        gItem.Ju(rq.Np());
                        gItem.Ja(rq.aF(iIndex));
                        for (int subItemIndex = ((int)(0)); (subItemIndex < gItem.f()); subItemIndex = (subItemIndex + 1))
                        {
                            // Each sub-item gets wb(index, 0), the counterpart of the h(iIndex, 0)
                            // call on plain lines below.
                            gItem.wb(subItemIndex, ((int)(0)));
                        }
                        groupcontents.Add(gItem);
                    }
                    else
                    {
                        rq.h(iIndex, ((int)(0)));
                        if (!(StringHelper2.No(rq.yN(iIndex))))
                        {
                            // A plain line that already has a rate percent gets a
                            // 'LineItems[i].ResetRatePercent' request, for example
                            // 'LineItems[3].ResetRatePercent'.
                            rq.QL((("LineItems[") + (iIndex + "].ResetRatePercent")));
                        }
                    }
                }
                // The number of item_behavior indexes bounds the loop, so item inputs at indexes
                // beyond that count are not read.
                itemcount = cfg.DV("item_behavior");
            }
            else if ((this.VF() == ((int)(0))))
            {
                IStringStore ctx;
                ctx = cfg.Fa();
                string[] describeNames;
                // Takes the largest bN result over every context name matching item*. If itemname
                // gives 3 and itemquantity gives 2, three items are read.
                describeNames = ctx.bU("item*");
                itemcount = ((int)(0));
                for (int iIndex = ((int)(0)); (iIndex < describeNames.Length); iIndex = (iIndex + 1))
                {
                    if ((ctx.bN(describeNames[iIndex]) > itemcount))
                    {
                        itemcount = ctx.bN(describeNames[iIndex]);
                    }
                }
                // Called after the count is found and before any new line is created by c() in the
                // loop.
                rq.J();
            }
            StringSet<string> serverContents;
            serverContents = new StringSet<string>();
            string itemLineIdSet;
            // A comma-terminated list of the line ids this call has kept, such as 'A,B,'. It holds
            // ids given for non-ADD items and ids of existing group parents, and is checked under
            // deleteabsentlines.
            itemLineIdSet = "";
            for (int iIndex = ((int)(0)); (iIndex < itemcount); iIndex = (iIndex + 1))
            {
                string itemname;
                itemname = cfg.yb("itemname", iIndex);
                string itemid;
                itemid = cfg.yb("itemid", iIndex);
                string unitofmeasure;
                unitofmeasure = cfg.yb("itemunitofmeasure", iIndex);
                string rateper;
                rateper = cfg.yb("itemratepercent", iIndex);
                string itemclass;
                itemclass = cfg.yb("itemclass", iIndex);
                string itemclassid;
                itemclassid = cfg.yb("itemclassid", iIndex);
                string itemismanuallyclosed;
                itemismanuallyclosed = cfg.yb("itemismanuallyclosed", iIndex);
                string itemlineid;
                itemlineid = cfg.yb("itemlineid", iIndex);
                string itemgroup;
                itemgroup = cfg.yb("itemgroup", iIndex);
                string itemgroupid;
                itemgroupid = cfg.yb("itemgroupid", iIndex);
                string itemdesc;
                itemdesc = cfg.yb("itemdescription", iIndex);
                string itemquan;
                itemquan = cfg.yb("itemquantity", iIndex);
                string itemrate;
                itemrate = cfg.yb("itemrate", iIndex);
                // A trailing '%' on the rate input is cut through StringHelper.g, just as on
                // output, before the rate is converted.
                if ((!(StringHelper2.No(itemrate)) && itemrate.EndsWith("%")))
                {
                    itemrate = StringHelper.g(itemrate, ((int)(0)), (itemrate.Length - ((int)(1))));
                }
                string other1;
                other1 = cfg.yb("itemother1", iIndex);
                string other2;
                other2 = cfg.yb("itemother2", iIndex);
                string itempricelevel;
                itempricelevel = cfg.yb("itempricelevel", iIndex);
                string itempricelevelid;
                itempricelevelid = cfg.yb("itempricelevelid", iIndex);
                string taxcode;
                taxcode = cfg.yb("itemtaxcode", iIndex);
                string taxcodeid;
                taxcodeid = cfg.yb("itemtaxcodeid", iIndex);
                string amount;
                amount = cfg.yb("itemamount", iIndex);
                string inventorySiteId;
                inventorySiteId = cfg.yb("iteminventorysiteid", iIndex);
                string inventorySiteName;
                inventorySiteName = cfg.yb("iteminventorysitename", iIndex);
                string serialNumber;
                serialNumber = cfg.yb("itemserialnumber", iIndex);
                string lotNumber;
                lotNumber = cfg.yb("itemlotnumber", iIndex);
                string itembehavior;
                itembehavior = cfg.yb("item_behavior", iIndex);
                if (!(serverContents.Contains(itemlineid)))
                {
                    serverContents.Add(itemlineid);
                }
                int tempIndex;
                // The line in rq that receives this input. It starts as the input index and is
                // redirected to a new or matched line when VF() returns 1.
                tempIndex = iIndex;
                if ((this.VF() == ((int)(1))))
                {
                    // When VF() returns 1, every index must carry an item_behavior. Otherwise the
                    // call fails with a bad-request error and code '500'.
                    if (StringHelper2.No(itembehavior))
                    {
                        throw QueryErrorFactory.CreateBadRequest(("500"), ("The {0} must be specified for Update items."), new object[] {"item_behavior"});
                    }
                    // An input with a group name, group id or line id is offered to f with
                    // groupcontents first. If f returns true, the index is not processed further.
                    if ((!(StringHelper2.No(itemgroup)) || !(StringHelper2.No(itemgroupid)) || !(StringHelper2.No(itemlineid))))
                    {
                        if (this.f(groupcontents, ((int)(5)), cfg, iIndex))
                        {
                            continue;
                        }
                    }
                    // For ADD, tempIndex becomes the line count before c() is called, and the line
                    // id becomes '-1'. With 4 lines, the added input targets index 4.
                    if (itembehavior.ToUpper().Equals(("ADD")))
                    {
                        itemlineid = "-1";
                        tempIndex = rq.z();
                        rq.c();
                    }
                    else if (!(StringHelper2.No(itemlineid)))
                    {
                        // The id is recorded before the search, so a line named here counts as
                        // present for deleteabsentlines even when it is deleted below.
                        itemLineIdSet = ((itemLineIdSet + itemlineid) + ",");
                        int i;
                        for (i = ((int)(0)); (i < rq.z()); i = (i + 1))
                        {
                            if (itemlineid.Equals(rq.ya(i)))
                            {
                                tempIndex = i;
                                break;
                            }
                        }
                        // i reaches rq.z() only when the search ended without a match. That lineid
                        // is then rejected.
                        if ((i == rq.z()))
                        {
                            throw QueryErrorFactory.CreateBadRequest(("500"), ("The line item of lineid {0} can not be found."), new object[] {itemlineid});
                        }
                    }
                    else
                    {
                        // A non-ADD behavior without a line id is an error, so UPDATE and DELETE
                        // always name their line.
                        throw QueryErrorFactory.CreateBadRequest(("500"), ("The {0} must be specified for update or delete line items."), new object[] {"itemlineid"});
                    }
                    if (itembehavior.ToUpper().Equals(("DELETE")))
                    {
                        // Deletion ends work on this index. None of the other fields given for it
                        // are applied.
                        rq.aw(tempIndex);
                        continue;
                    }
                    else if (itembehavior.ToUpper().Equals(("UPDATE")))
                    {
                        // Only null inputs are filled from the existing line. An empty string is
                        // kept as given and then skipped by the No checks below.
                        if ((null == itemgroup))
                        {
                            itemgroup = rq.yG(tempIndex);
                        }
                        if ((null == itemgroupid))
                        {
                            itemgroupid = rq.yM(tempIndex);
                        }
                        if ((null == itemname))
                        {
                            itemname = rq.yH(tempIndex);
                        }
                        if ((null == itemid))
                        {
                            itemid = rq.yj(tempIndex);
                        }
                    }
                    // Sets the line id on the target. For ADD this is '-1'.
                    rq.n(tempIndex, itemlineid);
                }
                else if ((this.VF() == ((int)(0))))
                {
                    // When VF() returns 0, every index calls c() once, and tempIndex stays equal
                    // to the input index.
                    rq.c();
                }
                bool isItem;
                isItem = false;
                // A group name or id makes the input a group reference. Then only quantity, unit
                // of measure and the group fields are applied; plain line fields are not.
                if ((!(StringHelper2.No(itemgroup)) || !(StringHelper2.No(itemgroupid))))
                {
                    isItem = true;
                }
                if (!(StringHelper2.No(itemquan)))
                {
                    // Quantity is converted through fB with 5. Amounts below use 2.
                    rq.W(tempIndex, BaseRequestBuilder.fB(itemquan, ((int)(5))));
                }
                if (this.d(unitofmeasure))
                {
                    rq.dJ(tempIndex, unitofmeasure);
                }
                if (isItem)
                {
                    if (!(StringHelper2.No(itemgroup)))
                    {
                        rq.m(tempIndex, itemgroup);
                    }
                    if (!(StringHelper2.No(itemgroupid)))
                    {
                        rq.P(tempIndex, itemgroupid);
                    }
                }
                else
                {
                    if (!(StringHelper2.No(itemname)))
                    {
                        rq.A(tempIndex, itemname);
                    }
                    if (!(StringHelper2.No(itemid)))
                    {
                        rq.B(tempIndex, itemid);
                    }
                    if (this.d(itemdesc))
                    {
                        rq.x(tempIndex, itemdesc);
                    }
                    if (this.d(itemclass))
                    {
                        rq.i(tempIndex, itemclass);
                    }
                    if (this.d(itemclassid))
                    {
                        rq.J(tempIndex, itemclassid);
                    }
                    // An amount is applied only when no rate percent is given, so a rate percent
                    // takes precedence over an explicit amount.
                    if ((!(StringHelper2.No(amount)) && StringHelper2.No(rateper)))
                    {
                        rq.d(tempIndex, BaseRequestBuilder.fB(amount, ((int)(2))));
                    }
                    if (this.d(taxcode))
                    {
                        rq.dS(tempIndex, taxcode);
                    }
                    if (this.d(taxcodeid))
                    {
                        rq.dd(tempIndex, taxcodeid);
                    }
                    if (this.d(other1))
                    {
                        rq.O(tempIndex, other1);
                    }
                    if (this.d(other2))
                    {
                        rq.q(tempIndex, other2);
                    }
                    if (this.d(inventorySiteId))
                    {
                        rq.QL((("LineItems[") + (tempIndex + ("].InventorySiteId=" + inventorySiteId))));
                    }
                    if (this.d(inventorySiteName))
                    {
                        rq.QL((("LineItems[") + (tempIndex + ("].InventorySiteName=" + inventorySiteName))));
                    }
                    if (this.d(serialNumber))
                    {
                        rq.QL((("LineItems[") + (tempIndex + ("].SerialNumber=" + serialNumber))));
                    }
                    if (this.d(lotNumber))
                    {
                        rq.QL((("LineItems[") + (tempIndex + ("].LotNumber=" + lotNumber))));
                    }
                    if (this.d(itemismanuallyclosed))
                    {
                        rq.h(tempIndex, TriStateConverter.ParseTriState(itemismanuallyclosed));
                    }
                    // Pricing precedence is item rate, then rate percent, then price level name,
                    // then price level id. Only the first one present is applied.
                    if (!(StringHelper2.No(itemrate)))
                    {
                        rq.R(tempIndex, BaseRequestBuilder.fB(itemrate, ((int)(5))));
                    }
                    else if (!(StringHelper2.No(rateper)))
                    {
                        rq.dv(tempIndex, BaseRequestBuilder.fB(rateper, ((int)(5))));
                    }
                    else if (!(StringHelper2.No(itempricelevel)))
                    {
                        rq.u(tempIndex, itempricelevel);
                    }
                    else if (!(StringHelper2.No(itempricelevelid)))
                    {
                        rq.f(tempIndex, itempricelevelid);
                    }
                }
                // For UPDATE with neither amount nor rate percent, the amount is rebuilt from the
                // line's rate and quantity through g. Rate 2.5 and quantity 4 give 10, which is
                // formatted through fA with 2. The step is skipped when g returns a negative
                // number for either value.
                if ((((this.VF() == ((int)(1))) && itembehavior.ToUpper().Equals(("UPDATE"))) && (StringHelper2.No(amount) && StringHelper2.No(rateper))))
                {
                    double refValue;
                    refValue = ((double)(0));
                    double refValue2;
                    refValue2 = ((double)(0));
                    refValue = this.g(rq.yr(tempIndex));
                    refValue2 = this.g(rq.yI(tempIndex));
                    if (((refValue >= ((double)(0))) && (refValue2 >= ((double)(0)))))
                    {
                        rq.d(tempIndex, BaseRequestBuilder.fA(((double)(refValue * refValue2)), ((int)(2))));
                    }
                }
                if ((this.VF() == ((int)(0))))
                {
                    string lineItemCustomFields;
                    // Custom fields per item are handled here only when VF() returns 0, read with
                    // K under ItemCustomFields at this index.
                    lineItemCustomFields = this.K(cfg, "ItemCustomFields", iIndex);
                    if (!(StringHelper2.No(lineItemCustomFields)))
                    {
                        string addTag;
                        string endTag;
                        addTag = (isItem) ? ("<SalesOrderLineGroupAdd>") : ("<SalesOrderLineAdd>");
                        endTag = (isItem) ? ("</SalesOrderLineGroupAdd>") : ("</SalesOrderLineAdd>");
                        string itemRq;
                        itemRq = rq.aF(iIndex);
                        // The bounds given to StringHelper.g are one past the first '>' and the
                        // position of the last '<' in the line's aF text. The custom fields follow
                        // that inner part, inside SalesOrderLineAdd, or SalesOrderLineGroupAdd for
                        // a group reference.
                        rq.v(iIndex, (addTag + (StringHelper.g(itemRq, (itemRq.IndexOf((">")) + ((int)(1))), itemRq.LastIndexOf(("<")))) + (lineItemCustomFields) + endTag));
                    }
                }
            }
            if ((this.VF() == ((int)(1))))
            {
                // Runs after all inputs are applied, so group records that f adjusted during the
                // loop are what gets written back.
                for (int iIndex = ((int)(0)); (iIndex < groupcontents.VX()); iIndex = (iIndex + 1))
                {
                    int parentIndex;
                    // Read afresh each pass, because a '-1' group adds a line and raises the count
                    // for the next record.
                    parentIndex = rq.z();
                    LineItemRecord gItem;
                    gItem = ((LineItemRecord)(groupcontents.f(iIndex)));
                    string parentLineid;
                    parentLineid = gItem.g();
                    // A group with a real line id is matched by ya among the current lines and
                    // rewritten with v(i, gItem.d()), and its id joins itemLineIdSet. A group with
                    // id '-1' gets c() and is written at the former count.
                    if (!(parentLineid.Equals(("-1"))))
                    {
                        itemLineIdSet = (itemLineIdSet + parentLineid + ",");
                        for (int i = ((int)(0)); (i < parentIndex); i = (i + 1))
                        {
                            if (parentLineid.Equals(rq.ya(i)))
                            {
                                rq.v(i, gItem.d());
                                break;
                            }
                        }
                    }
                    else
                    {
                        rq.c();
                        rq.v(parentIndex, gItem.d());
                    }
                }
                if (((this.VF() == ((int)(1))) && !(StringHelper2.No(cfg.DZ("deleteabsentlines")))))
                {
                    string delAbsOption;
                    // Lowercased and tested by substring, so any value containing
                    // 'SalesOrderLineItems' in any case turns this step on.
                    delAbsOption = cfg.DZ("deleteabsentlines").ToLower();
                    if (delAbsOption.Contains("salesorderlineitems"))
                    {
                        for (int iIndex = ((int)(0)); (iIndex < pastcontents.Length); iIndex = (iIndex + 1))
                        {
                            string itemLinedIdValue;
                            itemLinedIdValue = pastcontents[iIndex];
                            // Wrapping both sides in commas makes the match exact. With the set
                            // 'A,AB,', id 'A' tests ',A,' and is kept, while id 'B' finds no ',B,'
                            // and its line is deleted.
                            if ((("," + itemLineIdSet).IndexOf("," + itemLinedIdValue + ",") == ((int)(-1))))
                            {
                                // The line is found by its id among the current lines rather than
                                // by its old position in pastcontents.
                                for (int i = ((int)(0)); (i < rq.z()); i = (i + 1))
                                {
                                    if (itemLinedIdValue.Equals(rq.ya(i)))
                                    {
                                        rq.aw(i);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // Fails only when lines existed before this call and none remain, so a transaction
                // that started empty passes.
                if ((((this.VF() == ((int)(1))) && (rq.z() == ((int)(0)))) && (0 != oldCount)))
                {
                    throw QueryErrorFactory.CreateBadRequest(("500"), ("You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id."), new object[] {});
                }
            }
        }

        #endregion

        #region statics
        /// <summary>
        /// Builds OutputFields once, before the class is first used. The &lt;output&gt; fragments
        /// get billing and shipping address parts from BaseRequestBuilder.t, with
        /// BaseRequestBuilder.gin and BaseRequestBuilder.H inserted at fixed points. Unlike the
        /// input list, no entry here depends on VF().
        /// </summary>
        static SalesOrderAdapter()
        {
            // output helpcodes
            OutputFields = ((("<output name=referencenumber           desc='Transaction reference number.'/>" + "<output name=id                      desc='Transaction ID.'/>" + "<output name=customername            desc='Customer name this transaction is recorded under.'/>" + "<output name=customerid              desc='Customer id this transaction is recorded under.'/>" + "<output name=date                    desc='Transaction date.'/>" + "<output name=shipmethod                 desc='Shipping method.'/>" + "<output name=shipmethodid               desc='Shipping method.'/>" + "<output name=shipdate                desc='Shipping date.'/>" + "<output name=memo                    desc='Memo regarding this transaction.'/>" + "<output name=fob                     desc='Freight on board.' />" + "<output name=totalamount             desc='Total amount for this transaction.'/>" + "<output name=message                 desc='A reference to a predefined message that will appear to the customer.'/>" + "<output name=messageid               desc='A reference to a predefined message that will appear to the customer.'/>" + "<output name=salesrep            desc='Reference to (initials of) sales rep.'/>" + "<output name=salesrepid              desc='Reference to (initials of) sales rep.'/>" + "<output name=class                   desc='A reference to the class of transaction.'/>" + "<output name=classid                 desc='A reference to the class of transaction.'/>" + BaseRequestBuilder.t("billing", "SalesOrder", "billing ")) + (BaseRequestBuilder.t("shipping", "SalesOrder", "shipping ")) + ("<output name=subtotal                desc='Gross subtotal. This doesnt include tax/amount already paid.'/>" + "<output name=tax                     desc='Total sales tax applied to this transaction.'/>" + "<output name=taxitem                 desc='The agency or group sales tax is paid to.'/>" + "<output name=taxitemid               desc='The agency or group sales tax is paid to.'/>" + "<output name=taxpercent              desc='Percentage charged for sales tax.'/>" + "<output name=itemcount               desc='The count of line items.'/>" + "<output name=itemid#                 desc='Item id.'/>" + "<output name=itemname#               desc='Item name.'/>" + "<output name=itemunitofmeasure#      desc='Unit of measure describing the Quantity.'/>" + "<output name=itemratepercent#        desc='A markup or discount percentage.'/>" + "<output name=itemclass#              desc='Reference to the class of the item.'/>" + "<output name=itemclassid#            desc='Reference to the class of the item.'/>" + "<output name=iteminvoicedamount#     desc='The amount of this sales order line that has been invoiced.'/>" + "<output name=itemmanuallyclosed#     desc='Manually closed of the item.'/>" + "<output name=itemlineid#             desc='The line id of the item. This lineId can be used to update this item.'/>" + "<output name=itemgroup#              desc='Item group name. Reference to a group of line items this item is part of.'/>" + "<output name=itemgroupid#            desc='Item group id. Reference to a group of line items this item is part of.'/>" + "<output name=itemdescription#        desc='Item description.'/>" + "<output name=itemquantity#           desc='Item quantity.'/>" + "<output name=itemrate#               desc='Item rate.'/>" + "<output name=itemother1#             desc='Standard QuickBooks Custom Field available for transaction line items.'/>" + "<output name=itemother2#             desc='Standard QuickBooks Custom Field available for transaction line items.'/>" + "<output name=itemtaxcode#            desc='Sales tax information for this item (taxable or non-taxable).'/>" + "<output name=itemtaxcodeid#          desc='Sales tax information for this item (taxable or non-taxable).'/>" + "<output name=iteminventorysiteid#    desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" + "<output name=iteminventorysitename#  desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" + "<output name=itemserialnumber#       desc='The serial number of this item. This needs QBXML version at least 11.0.'/>" + "<output name=itemlotnumber#          desc='The lot number of this item. This needs QBXML version at least 11.0.'/>") + (BaseRequestBuilder.gin)) + ("<output name=itemamount#             desc='Total amount for this item.'/>" + "<output name=transactionid#          desc='ID of a linked transaction.'/>" + "<output name=transactiontype#        desc='Type of a linked transaction.'/>" + "<output name=transactionreferencenumber#            desc='Reference number of a linked transaction.'/>" + "<output name=transactionlinktype#     desc='Indicates the nature of a link between the transactions (based on amount value or quantity).'/>" + "<output name=transactionamount#       desc='Amount of a linked transaction.'/>" + "<output name=transactiondate#         desc='Date of a linked transaction.'/>" + "<output name=template                 desc='Template used by this transaction.'/>" + "<output name=templateid               desc='Template used by this transaction.'/>" + "<output name=ponumber                 desc='Purchase Order number.'/>" + "<output name=txnnumber                desc='The transaction number.'/>" + "<output name=terms                    desc='Payment terms.'/>" + "<output name=termsid                  desc='Payment terms.'/>" + "<output name=other                    desc='Pre-defined QuickBooks Custom Field.' />" + "<output name=duedate                  desc='Date when payment is due.'/>" + "<output name=includelinkedtxns        desc='Indicates whether to include linked transactions in the response.'/>" + "<output name=customertaxcode          desc='The tax code specific to this customer.'/>" + "<output name=customertaxcodeid        desc='The tax code specific to this customer.'/>" + "<output name=istobeprinted            desc='Whether this invoice is to be printed.'/>" + "<output name=istobeemailed            desc='Whether this invoice is to be emailed.'/>" + "<output name=ismanuallyclosed         desc='Whether this Sales Order is manually closed.'/>" + "<output name=isfullyinvoiced          desc='Whether this Sales Order is fully invoiced.'/>" + "<output name=istaxincluded            desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" + "<output name=timecreated              desc='The time the Sales Order was created.'/>" + "<output name=timemodified             desc='The time the Sales Order was modified.'/>" + "<output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>") + (BaseRequestBuilder.H));
        }

        /// <summary>
        /// A public static field, assigned only in the static constructor shown here.
        /// </summary>
        public static string OutputFields;

        #endregion

        #region publics
        public SalesOrderAdapter() : base()
        {
        }

        #endregion
    }
}
