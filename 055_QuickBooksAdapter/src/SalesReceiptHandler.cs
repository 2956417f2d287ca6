/*
 * Translates sales receipt data in both directions between a flat, index-aware RequestContext and
 * a SalesReceiptRequestBuilder. On the way in, ApplyRequestFields copies header values,
 * ProcessLineItems builds or edits line items and ApplyCustomFields attaches custom fields. On the
 * way out, ProcessFieldsWithPrefix writes header values through processHeaderValues and line
 * values through processLineItemValues, either as one row with indexed item values or as one row
 * per line. GetQbxmlVersion() steers line handling: with 0, entered items are appended after
 * removeNextLineItems; with 1, existing lines are added, updated or deleted by item_behavior and
 * line id.
 */
namespace QuickBooksAdapter
{
    using System;
    
    /// <summary>
    /// Holds no instance fields of its own; its methods act on the RequestContext and
    /// SalesReceiptRequestBuilder handed to them. They lean on BaseRequestBuilder static helpers
    /// such as formatDate, round, roundValue and the address documentation builders.
    /// </summary>
    internal class SalesReceiptHandler : BaseRequestBuilder
    {
        /// <summary>
        /// Built once at type initialization by joining one output tag per result key, the billing
        /// and shipping address blocks from getCustomerOutputDoc, and the shared appOutputEntAttrs
        /// and appOutputFooterAttrs fragments. Keys ending in # stand for per-line values that
        /// processLineItemValues writes under an index. The others match header keys written by
        /// processHeaderValues, for example tax from SalesTaxTotal and class from the ClassName
        /// config value. Being a static field, it does not change with GetQbxmlVersion().
        /// </summary>
        public static string OutputDefinitions =
            "<output name=referencenumber                desc='Transaction reference number.'/>" +
                "<output name=id                       desc='Transaction ID.'/>" +
                "<output name=customername             desc='Customer name this transaction is recorded under.'/>" +
                "<output name=customerid               desc='Customer name this transaction is recorded under.'/>" +
                "<output name=date                     desc='Transaction date.'/>" +
                "<output name=shipmethod                  desc='Shipping method.'/>" +
                "<output name=shipmethodid                desc='Shipping method.'/>" +
                "<output name=shipdate                 desc='Shipping date.'/>" +
                "<output name=memo                     desc='Memo regarding this transaction.'/>" +
                "<output name=fob                      desc='Freight on board.'/>" +
                "<output name=totalamount              desc='Total amount for this transaction.'/>" +
                "<output name=message                  desc='Message to customer.'/>" +
                "<output name=salesrep             desc='Reference to (initials of) sales rep.'/>" +
                "<output name=salesrepid               desc='Reference to (initials of) sales rep.'/>" +
                "<output name=class                    desc='A reference to the class of transaction.'/>" +
                "<output name=classid                  desc='A reference to the class of transaction.'/>" +
                BaseRequestBuilder.getCustomerOutputDoc("billing", "SalesReceipt", "billing ") +
                BaseRequestBuilder.getCustomerOutputDoc("shipping", "SalesReceipt", "shipping ") +
                "<output name=subtotal                 desc='Gross subtotal. This does not include tax/amount already paid.'/>" +
                "<output name=tax                      desc='Total sales tax applied to this transaction.'/>" +
                "<output name=taxitem                 desc='The agency or group sales tax is paid to.'/>" +
                "<output name=taxitemid               desc='The agency or group sales tax is paid to.'/>" +
                "<output name=taxpercent               desc='Percentage charged for sales tax.'/>" +
                "<output name=itemcount                desc='The count of line items.'/>" +
                "<output name=itemid#                  desc='Item id.'/>" +
                "<output name=itemname#                desc='Item name.'/>" +
                "<output name=itemlineid#              desc='The line id of the item. This lineId can be used to update this item.'/>" +
                "<output name=itemgroup#               desc='Item group name. Reference to a group of line items this item is part of.'/>" +
                "<output name=itemgroupid#             desc='Item group id. Reference to a group of line items this item is part of.'/>" +
                "<output name=itemdescription#         desc='Item description.'/>" +
                "<output name=itemquantity#            desc='Item quantity.'/>" +
                "<output name=itemother1#              desc='Standard QuickBooks Custom Field available for transaction line items.'/>" +
                "<output name=itemother2#              desc='Standard QuickBooks Custom Field available for transaction line items.'/>" +
                "<output name=itemrate#                desc='Item rate.'/>" +
                "<output name=itemratepercent#         desc='Line item field: A markup or discount percentage. If RatePercent is specified instead of Rate, then this line item represents a percentage markup or discount, to be applied to the previous Item or Item group.'/>" +
                "<output name=itemtaxcode#             desc='Sales tax information for this item (taxable or non-taxable).'/>" +
                "<output name=itemtaxcodeid#           desc='Sales tax information for this item (taxable or non-taxable).'/>" +
                "<output name=itemamount#              desc='Total amount for this item.'/>" +
                "<output name=itemservicedate#         desc='For Items that represent a service, ServiceDate refers to the date of service.'/>" +
                "<output name=itemunitofmeasure#       desc='Unit of measure describing the Quantity.'/>" +
                "<output name=itemclass#               desc='Line item field: Reference to the class of the item.'/>" +
                "<output name=itemclassid#             desc='Line item field: Reference to the class of the item.'/>" +
                "<output name=itemoverrideaccount#     desc='An account which will override the default account for the line item.'/>" +
                "<output name=itemoverrideaccountid#   desc='An account which will override the default account for the line item.'/>" +
                "<output name=iteminventorysiteid#     desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" +
                "<output name=iteminventorysitename#   desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" +
                "<output name=itemserialnumber#        desc='The serial number of this item. This needs QBXML version at least 11.0.'/>" +
                "<output name=itemlotnumber#           desc='The lot number of this item. This needs QBXML version at least 11.0.'/>" +
                appOutputEntAttrs +
                "<output name=ispending                desc='Transaction status (whether this transaction has been completed or it is still pending).'/>" +
                "<output name=checknumber              desc='Check number.'/>" +
                "<output name=paymentmethod                  desc='Payment method.'/>" +
                "<output name=paymentmethodid                desc='Payment method.'/>" +
                "<output name=depositaccount                desc='Account name where this payment is deposited.'/>" +
                "<output name=depositaccountid              desc='Account id where this payment is deposited.'/>" +
                "<output name=duedate                  desc='Appears in a variety of transactions. The date when payment is due.'/>" +
                "<output name=istobeprinted            desc='Indicates whether or not the transaction is to be printed. If set to true, the \"To Be Printed\" box in the QuickBooks user interface will be checked.'/>" +
                "<output name=istobeemailed            desc='Whether this invoice is to be emailed.'/>" +
                "<output name=istaxincluded            desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
                "<output name=customertaxcode          desc='The tax code specific to this customer.'/>" +
                "<output name=customertaxcodeid        desc='The tax code specific to this customer.'/>" +
                "<output name=txnnumber                desc='The transaction number.'/>" +
                "<output name=template                 desc='Template used by this transaction.'/>" +
                "<output name=templateid               desc='Template used by this transaction.'/>" +
                "<output name=timecreated              desc='The time the Salesreceipt was created.'/>" +
                "<output name=timemodified             desc='The time the Salesreceipt was modified.'/>" +
                "<output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>" +
                appOutputFooterAttrs;

        /// <summary>
        /// Built on each call, so the two entries that depend on GetQbxmlVersion() follow its
        /// current value. itemlineid# and item_behavior# are listed only when it returns 1, the
        /// mode in which ProcessLineItems demands an item_behavior for every entry and finds
        /// existing lines by itemlineid. For any other value those two slots concatenate
        /// string.Empty and drop out of the list. Being virtual, the whole list can be replaced by
        /// a subclass.
        /// </summary>
        protected internal virtual string GetInputFields()
        {
            string retStr;
            // The date inputs accept the formats named here. ApplyRequestFields passes date,
            // duedate and shipdate through BaseRequestBuilder.formatDate before they reach the
            // builder, and ProcessLineItems does the same for itemservicedate.
            retStr =
                "<input name=paymentmethod                   desc='Payment method, predefined within QuickBooks (Payment Method List).'/>" +
                    "<input name=paymentmethodid                 desc='Payment method, predefined within QuickBooks (Payment Method List).'/>" +
                    "<input name=checknumber               desc='Check number if payment is made by a check.'/>" +
                    "<input name=depositaccount                 desc='Account name where money will be deposited to. This account must exist in QuickBooks (in Chart of Accounts).'/>" +
                    "<input name=depositaccountid               desc='Account id where money will be deposited to. This account must exist in QuickBooks (in Chart of Accounts).'/>" +
                    "<input name=duedate                   desc='Appears in a variety of transactions. The date when payment is due.'/>" +
                    "<input name=istobeprinted             desc='Indicates whether or not the transaction is to be printed. If set to true, the \"To Be Printed\" box in the QuickBooks user interface will be checked.'/>" +
                    "<input name=istobeemailed             desc='Whether this invoice is to be emailed.'/>" +
                    "<input name=ispending                 desc='Transaction status (whether this transaction has been completed or it is still pending). True or False.'/>" +
                    "<input name=istaxincluded             desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
                    "<input name=date                      desc='Transaction date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" +
                    "<input name=shipmethod                   desc='Shipping method. This must exist in QuickBooks (in Ship Via List).'/>" +
                    "<input name=shipmethodid                 desc='Shipping method. This must exist in QuickBooks (in Ship Via List).'/>" +
                    "<input name=shipdate                  desc='Shipping date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" +
                    BaseRequestBuilder.getCustomerParamDoc("billing", "SalesReceipt", "billing ") +
                    BaseRequestBuilder.getCustomerParamDoc("shipping", "SalesReceipt", "shipping ") +
                    "<input name=memo                      desc='Memo regarding this transaction.'/>" +
                    "<input name=taxitem                   desc='The agency or group sales tax is paid to.'/>" +
                    "<input name=taxitemid                 desc='The agency or group sales tax is paid to.'/>" +
                    "<input name=fob                       desc='Freight on board.'/>" +
                    "<input name=message                   desc='Message to vendor/customer to appear in the invoice/salesreceipt/creditmemo. This must exist in QuickBooks (in Customer Message list).'/>" +
                    "<input name=salesrep              desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>" +
                    "<input name=salesrepid                desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>" +
                    "<input name=class                     desc='A reference to the class of transaction.'/>" +
                    "<input name=classid                   desc='A reference to the class of transaction.'/>" +
                    "<input name=customFieldMode          desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>" +
                    "<input name=itemname#                desc='The name of the item. The item must exist in QuickBooks and it should be entered exactly as it shows in Item list.'/>" +
                    ((GetQbxmlVersion() == 1) ? "<input name=itemlineid#                       desc='The line id of the item. This lineId used to update this item.' />" : string.Empty) +
                    ((GetQbxmlVersion() == 1) ? "<input name=item_behavior#  desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : string.Empty) +
                    "<input name=itemgroup#           desc='Item group name. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/>" +
                    "<input name=itemgroupid#             desc='Item group name. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/>" +
                    "<input name=itemdescription#         desc='Item description.'/>" +
                    "<input name=itemother1#              desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version to be 6.0 or higher.'/>" +
                    "<input name=itemother2#              desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version to be 6.0 or higher.'/>" +
                    "<input name=itemrate#                desc='Item rate. Enter in the form of dollars and cents (i.e. 1.00).'/>" +
                    "<input name=itemratepercent#         desc='Line item field: A markup or discount percentage. If RatePercent is specified instead of Rate, then this line item represents a percentage markup or discount, to be applied to the previous Item or Item group.'/>" +
                    "<input name=itemamount#              desc='Item amount. Enter in the form of dollars and cents (i.e. 1.00).'/>" +
                    "<input name=iteminventorysiteid#     desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" +
                    "<input name=iteminventorysitename#   desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" +
                    "<input name=itemserialnumber#        desc='The serial number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>" +
                    "<input name=itemlotnumber#           desc='The lot number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>" +
                    "<input name=itemservicedate#         desc='For Items that represent a service, ServiceDate refers to the date of service.'/>" +
                    "<input name=itemunitofmeasure#       desc='Unit of measure describing the Quantity. Requires QBXML Version to be 7.0 or higher.'/>" +
                    "<input name=itemclass#               desc='Line item field: Reference to the class of the item.'/>" +
                    "<input name=itemclassid#             desc='Line item field: Reference to the class of the item.'/>" +
                    "<input name=itemoverrideaccount#     desc='An account which will override the default account for the line item.'/>" +
                    "<input name=itemtaxcode#             desc='Item tax code name (TAX or NON or any other custom tax code the user has defined in QuickBooks).'/>" +
                    "<input name=itemtaxcodeid#           desc='Item tax code name.'/>" +
                    "<input name=itempricelevel#          desc='Item price level name. This must exist in QuickBooks (Price Level list).'/>" +
                    "<input name=itemquantity#            desc='Item quantity.'/>";
            return retStr;
        }
        
        /// <summary>
        /// Reads the parallel indexed lists customfield_name and customfield_value, pairs entries
        /// by position and hands each pair to addCustomField. The IncludeRetElements setting is
        /// applied first on every call, even when no custom fields are given. When
        /// GetQbxmlVersion() returns 1, the same context is then passed to setLineItems, so in that
        /// mode line items are applied after the custom fields.
        /// </summary>
        protected internal void ApplyCustomFields(RequestContext jsoin, SalesReceiptRequestBuilder sr)
        {
            int length = jsoin.getCount("customfield_name");
            bool keep = false;
            sr.config("IncludeRetElements=TxnID,EditSequence,DataExtRet");

            // Reassigns the builder's current TxnID to itself before any field is added, and only
            // when at least one customfield_name entry exists. With no names, the builder is
            // touched only by the config call above.
            if (length > 0)
                sr.setTxnId(sr.getTxnId());

            for (int i = 0; i < length; i++)
            {
            	// Entries with an empty name are skipped without error, and their values are
            	// ignored. Example: names Color, empty, Size with values Red, x, null add
            	// Color=Red and Size with an empty value; the middle pair is dropped.
            	string key = jsoin.getValue("customfield_name",i);
            	if (!StringHelper2.isEmptyString(key))
                {
                	string value = jsoin.getValue("customfield_value",i);
                	// A missing value is sent as an empty string, so addCustomField never receives
                	// null here.
                	value = (value != null ? value : "");
                    sr.addCustomField(key, value);
                    keep = true;
                }
            }
            // keep turns true only after a pair was actually added. A list made entirely of empty
            // names therefore skips this second reassignment, even though the first one ran.
            if (keep)
                sr.setTxnId(sr.getTxnId());
            
            if (GetQbxmlVersion() == 1)
            {
                setLineItems(jsoin, sr);
            }
        }

        /// <summary>
        /// Passes an empty filter set, which processHeaderValues treats as a request to write every
        /// header field, and delegates through ProcessFields with an empty prefix.
        /// </summary>
        protected internal void ProcessAllFields(RequestContext jsoout, SalesReceiptRequestBuilder request)
        {
            ProcessFields(jsoout, request, new StringSet<string>());
        }

        /// <summary>
        /// The empty indexStr passed on here becomes the value written to rows@next whenever a row
        /// is closed.
        /// </summary>
        protected internal void ProcessFields(RequestContext jsoout, SalesReceiptRequestBuilder request, StringSet<string> continue2next)
        {
            ProcessFieldsWithPrefix(jsoout, request, "", continue2next);
        }

        /// <summary>
        /// Writes one receipt's output into the context, after setAppRecord runs with the raw
        /// response envelope. Unless outputitem is exactly lineitem, the header and all lines go
        /// into one row, with line values indexed 0, 1, 2, and the row is closed here through
        /// rows@next and resetRow. For lineitem, processLineItemValues writes every line at index
        /// 0, copies the header into each row and closes the rows itself, so one receipt yields one
        /// row per line. Any exception is rethrown as a ProcessingException wrapping the original.
        /// </summary>
        protected internal void ProcessFieldsWithPrefix(RequestContext jsoout, SalesReceiptRequestBuilder response, string indexStr, StringSet<string> continue2next)
        {
            try
            {
                setAppRecord(jsoout, null, response.getRespEnvelope());
                string outPutItem = jsoout.getString("outputitem");
                // The comparison is case-sensitive, so LineItem or LINEITEM falls into the
                // single-row branch, as do a missing or empty value.
                if (StringHelper2.isEmptyString(outPutItem) || !outPutItem.Equals("lineitem"))
                {
                    processHeaderValues(jsoout, response, continue2next);
                    processLineItemValues(jsoout, response, false, indexStr, continue2next);
                    jsoout.setValue("rows@next", indexStr);
                    jsoout.resetRow();
                }
                else
                {
                    processLineItemValues(jsoout, response, true, indexStr, continue2next);
                }
            }
            catch (Exception ex)
            {
                throw new ProcessingException(ex);
            }
        }

        /// <summary>
        /// Copies header values from the response into the context. fields filters by qbXML element
        /// names such as TxnID, RefNumber or CustomerRef, and an empty set writes every block. Each
        /// block maps one element name to one output key. Reference elements map to an id key and a
        /// name key: CustomerRef, for example, writes customerid and customername. Values come
        /// either from typed getters or from config lookups by name, using the same config keys
        /// that ApplyRequestFields writes.
        /// </summary>
        private void processHeaderValues(RequestContext jsoout, SalesReceiptRequestBuilder response, StringSet<string> fields)
        {
            int fieldCount = fields.Size();
            if (fieldCount == 0 || fields.Contains("TxnID"))
            {
                jsoout.setValue("id", response.getTxnId());
            }
            if (fieldCount == 0 || fields.Contains("RefNumber"))
            {
                jsoout.setValue("referencenumber", response.getRefNumber());
            }
            if (fieldCount == 0 || fields.Contains("BillAddress"))
            {
                setAddressOutput(jsoout, "billing", response.getBillingAddress());
            }
            if (fieldCount == 0 || fields.Contains("ShipAddress"))
            {
                setAddressOutput(jsoout, "shipping", response.getShippingAddress());
            }
            if (fieldCount == 0 || fields.Contains("Memo"))
            {
                jsoout.setValue("memo", response.getMemo());
            }
            if (fieldCount == 0 || fields.Contains("FOB"))
            {
                jsoout.setValue("fob", response.config("FOB"));
            }
            if (fieldCount == 0 || fields.Contains("IsPending"))
            {
                jsoout.setValue("ispending", "" + response.getIsPending());
            }
            // Here the non-empty test applies only inside the filter branch. With an empty filter,
            // checknumber is written even when empty; with a filter containing CheckNumber, an
            // empty value is skipped. ExchangeRate, SalesTaxTotal, SalesTaxPercentage, TotalAmount
            // and Subtotal follow the same pattern.
            if (fieldCount == 0 || (fields.Contains("CheckNumber") && !StringHelper2.isEmptyString(response.getCheckNumber())))
            {
                jsoout.setValue("checknumber", response.getCheckNumber());
            }
            if (fieldCount == 0 || (fields.Contains("ExchangeRate") && !StringHelper2.isEmptyString(response.config("ExchangeRate"))))
            {
                jsoout.setValue("exchangerate", response.config("ExchangeRate"));
            }
            if (fieldCount == 0 || fields.Contains("IsToBeEmailed"))
            {
                jsoout.setValue("istobeemailed", response.config("IsToBeEmailed"));
            }
            if (fieldCount == 0 || fields.Contains("IsTaxIncluded"))
            {
                jsoout.setValue("istaxincluded", response.config("IsTaxIncluded"));
            }
            if (fieldCount == 0 || (fields.Contains("SalesTaxTotal") && !StringHelper2.isEmptyString(response.getSalesTaxTotal())))
            {
                jsoout.setValue("tax", response.getSalesTaxTotal());
            }
            if (fieldCount == 0 || (fields.Contains("SalesTaxPercentage") && !StringHelper2.isEmptyString(response.config("SalesTaxPercentage"))))
            {
                jsoout.setValue("taxpercent", response.config("SalesTaxPercentage"));
            }
            if (fieldCount == 0 || (fields.Contains("TotalAmount") && !StringHelper2.isEmptyString(response.getTotalAmount())))
            {
                // The ?? only matters on the unfiltered path, where a null total can reach this
                // line; it is then written as an empty string instead of null.
                jsoout.setValue("totalamount", response.getTotalAmount() ?? "");
            }
            if (fieldCount == 0 || (fields.Contains("Subtotal") && !StringHelper2.isEmptyString(response.getSubtotal())))
            {
                jsoout.setValue("subtotal", response.getSubtotal() ?? "");
            }
            if (fieldCount == 0 || fields.Contains("TxnNumber"))
            {
                // The filter name is TxnNumber, while the value is read from the TransactionNumber
                // config key and written as txnnumber.
                jsoout.setValue("txnnumber", response.config("TransactionNumber"));
            }
            if (fieldCount == 0 || fields.Contains("IsToBePrinted"))
            {
                jsoout.setValue("istobeprinted", "" + response.getIsToBePrinted());
            }
            if (fieldCount == 0 || fields.Contains("CustomerRef"))
            {
                jsoout.setValue("customerid", response.getCustomerId());
                jsoout.setValue("customername", response.getCustomerName());
            }
            if (fieldCount == 0 || fields.Contains("ShipMethodRef"))
            {
                jsoout.setValue("shipmethodid", response.getShipMethodId());
                jsoout.setValue("shipmethod", response.getShipMethod());
            }
            if (fieldCount == 0 || fields.Contains("PaymentMethodRef"))
            {
                jsoout.setValue("paymentmethodid", response.getPaymentMethodId());
                jsoout.setValue("paymentmethod", response.getPaymentMethod());
            }
            if (fieldCount == 0 || fields.Contains("DepositToAccountRef"))
            {
                jsoout.setValue("depositaccountid", response.getDepositAccountId());
                jsoout.setValue("depositaccount", response.getDepositAccount());
            }
            if (fieldCount == 0 || fields.Contains("CustomerMsgRef"))
            {
                jsoout.setValue("messageid", response.getMessageId());
                jsoout.setValue("message", response.getMessage());
            }
            if (fieldCount == 0 || fields.Contains("SalesRepRef"))
            {
                jsoout.setValue("salesrepid", response.getSalesRepId());
                jsoout.setValue("salesrep", response.getSalesRep());
            }
            if (fieldCount == 0 || fields.Contains("ClassRef"))
            {
                // Class and template references have no typed getters here and are read through
                // config. ClassName, ClassId, TemplateId and TemplateName are the same keys that
                // ApplyRequestFields sets.
                jsoout.setValue("classid", response.config("ClassId"));
                jsoout.setValue("class", response.config("ClassName"));
            }
            if (fieldCount == 0 || fields.Contains("ItemSalesTaxRef"))
            {
                jsoout.setValue("taxitemid", response.getTaxItemId());
                jsoout.setValue("taxitem", response.getTaxItem());
            }
            if (fieldCount == 0 || fields.Contains("TemplateRef"))
            {
                jsoout.setValue("templateid", response.config("TemplateId"));
                jsoout.setValue("template", response.config("TemplateName"));
            }
            if (fieldCount == 0 || fields.Contains("CustomerSalesTaxCodeRef"))
            {
                jsoout.setValue("customertaxcodeid", response.config("CustomerSalesTaxId"));
                jsoout.setValue("customertaxcode", response.config("CustomerSalesTaxName"));
            }
            // Unlike most blocks above, the dates and timestamps below need a non-empty value even
            // when no filter is given. An unset date therefore leaves its key unwritten in every
            // case.
            if ((fieldCount == 0 || fields.Contains("TxnDate")) && !StringHelper2.isEmptyString(response.getTxnDate()))
            {
                jsoout.setValue("date", response.getTxnDate());
            }
            if ((fieldCount == 0 || fields.Contains("DueDate")) && !StringHelper2.isEmptyString(response.getDueDate()))
            {
                jsoout.setValue("duedate", response.getDueDate());
            }
            if ((fieldCount == 0 || fields.Contains("ShipDate")) && !StringHelper2.isEmptyString(response.getShipDate()))
            {
                jsoout.setValue("shipdate", response.getShipDate());
            }
            if ((fieldCount == 0 || fields.Contains("TimeCreated")) && !StringHelper2.isEmptyString(response.config("TimeCreated")))
            {
                jsoout.setValue("timecreated", response.config("TimeCreated"));
            }
            if ((fieldCount == 0 || fields.Contains("TimeModified")) && !StringHelper2.isEmptyString(response.config("TimeModified")))
            {
                jsoout.setValue("timemodified", response.config("TimeModified"));
            }
            // IsToBeEmailed is also read by parsing the raw response envelope into an
            // AddressRecord, with EnforceMaxLength=False set before parsing. The result is written
            // under istobeemailed after the config-based value written earlier in this method.
            if (fieldCount == 0 || fields.Contains("IsToBeEmailed"))
            {
                AddressRecord record = new AddressRecord();
                record.config("EnforceMaxLength=False");
                record.parseXml(response.getRespEnvelope());
                jsoout.setValue("istobeemailed", record.getValue("IsToBeEmailed"));
            }
            if (fieldCount == 0 || fields.Contains("EditSequence"))
            {
                jsoout.setValue("editsequence", response.config("EditSequence"));
            }
            // getLinesCount counts top-level lines, so a group counts once in itemcount, even
            // though processLineItemValues also writes each of its member lines under its own
            // index.
            int lineCount = response.getLinesCount();
            if (fieldCount == 0 || fields.Contains("SalesReceiptLineRet"))
            {
                jsoout.setValue("itemcount", "" + lineCount);
            }
            if (fieldCount == 0 || fields.Contains("SalesReceiptLineRet"))
            {
                jsoout.setValue("itemcount", "" + response.getLinesCount());
            }
            // Only when IncludeLineItems parses as true is the raw XML of every line joined in
            // order into ItemAggregate. A missing or unparsable value counts as false through the
            // default passed to toBoolean. Example: two lines produce the first line's XML
            // followed directly by the second's, with no separator. Nothing is written when the
            // receipt has no lines.
            if ((fieldCount == 0 || fields.Contains("SalesReceiptLineRet")) && StringHelper2.toBoolean(jsoout.getString("IncludeLineItems"), false) && response.getLinesCount() > 0)
            {
                string aggregate = "";
                for (int lineindex = 0; lineindex < response.getLinesCount(); lineindex++)
                {
                    aggregate += response.getLineItemXml(lineindex);
                }
                jsoout.setValue("ItemAggregate", aggregate);
            }
            // Application-level attributes from the envelope are written last, after all header
            // keys.
            setAppAttributes(jsoout, response.getRespEnvelope());
        }
        
        /// <summary>
        /// Writes line values using Continueflag as the index. With isUpdate false, it starts at -1
        /// and is incremented before each write set, so indexes run 0, 1, 2 across top-level lines
        /// and group members alike, with itemlinenumber running 1, 2, 3 in step. Example: lines A,
        /// group G holding X and Y, then B get indexes A=0, G=1, X=2, Y=3, B=4 and line numbers 1
        /// to 5. With isUpdate true, every value goes to index 0, and each line, group header or
        /// member becomes its own row carrying a copy of the header values.
        /// </summary>
        private void processLineItemValues(RequestContext jsoout, SalesReceiptRequestBuilder request, bool isUpdate, string indexStr, StringSet<string> continue2next)
        {
            int Continueflag = -1;
            int linenumber = 1;
            int lineLen = request.getLinesCount();
            for (int lineindex = 0; lineindex < lineLen; lineindex++)
            {
                if (isUpdate)
                    Continueflag = 0;
                else
                    Continueflag++;
                jsoout.setValue("itemid", request.getItemId(lineindex), Continueflag);
                jsoout.setValue("itemname", request.getItemName(lineindex), Continueflag);
                jsoout.setValue("itemlineid", request.getItemLineId(lineindex), Continueflag);
                jsoout.setValue("itemlinenumber", (linenumber++).ToString(), Continueflag);

                jsoout.setValue("itemgroup", request.getGroupName(lineindex), Continueflag);
                jsoout.setValue("itemgroupid", request.getGroupId(lineindex), Continueflag);
                if (!StringHelper2.isEmptyString(request.getQuantity(lineindex)))
                {
                    jsoout.setValue("itemquantity", request.getQuantity(lineindex), Continueflag);
                }
                // A trailing percent sign is cut from the rate before output, so 15% is written as
                // 15; only that one character is removed.
                string r_rate_str = request.getRate(lineindex);
                if (!StringHelper2.isEmptyString(r_rate_str) && r_rate_str.EndsWith("%"))
                {
                    r_rate_str = StringHelper.substring(r_rate_str, 0, r_rate_str.Length - 1);
                }
                jsoout.setValue("itemrate", r_rate_str, Continueflag);
                // itemratepercent and itemquantity are written only when non-empty, while the
                // other keys in this block are written whatever their value.
                if (!StringHelper2.isEmptyString(request.getRatePer(lineindex)))
                {
                    jsoout.setValue("itemratepercent", request.getRatePer(lineindex), Continueflag);
                }
                jsoout.setValue("itemunitofmeasure", request.getUnitOfMeasure(lineindex), Continueflag);
                jsoout.setValue("itemclass", request.getClassName(lineindex), Continueflag);
                jsoout.setValue("itemclassid", request.getClassId(lineindex), Continueflag);
                jsoout.setValue("itemservicedate", request.getServiceDate(lineindex), Continueflag);
                jsoout.setValue("itemdescription", request.getDesc(lineindex), Continueflag);
                jsoout.setValue("itemtaxcode", request.getTaxCode(lineindex), Continueflag);
                jsoout.setValue("itemtaxcodeid", request.getTaxCodeId(lineindex), Continueflag);
                jsoout.setValue("itemother1", request.getOther1(lineindex), Continueflag);
                jsoout.setValue("itemother2", request.getOther2(lineindex), Continueflag);
                // Inventory site, serial and lot values live in config under LineItems[n].Name,
                // the same keys ProcessLineItems sets. The unit-of-measure set keys use the other
                // form, LineItems.OverrideUOMSetId[n].
                jsoout.setValue("iteminventorysiteid", request.config("LineItems[" + lineindex + "].InventorySiteId"), Continueflag);
                jsoout.setValue("iteminventorysitename", request.config("LineItems[" + lineindex + "].InventorySiteName"), Continueflag);
                jsoout.setValue("itemserialnumber", request.config("LineItems[" + lineindex + "].SerialNumber"), Continueflag);
                jsoout.setValue("itemlotnumber", request.config("LineItems[" + lineindex + "].LotNumber"), Continueflag);
                jsoout.setValue("ItemUOMSetListID", request.config("LineItems.OverrideUOMSetId[" + lineindex + "]"), Continueflag);
                jsoout.setValue("ItemUOMSetFullName", request.config("LineItems.OverrideUOMSetName[" + lineindex + "]"), Continueflag);

                // A line with a group name is treated as a group. Its XML is loaded into a
                // LineItemRecord, which is given setTopLevel(6) and the request id before loadXml,
                // and the group's member lines are expanded from it. The group line's own amount
                // comes from that record, not from request.getAmount.
                string groupFullName = request.getGroupName(lineindex);
                if (!StringHelper2.isEmptyString(groupFullName))
                {
                    LineItemRecord jsa = new LineItemRecord();
                    jsa.setTopLevel(6);
                    jsa.setOption(request.getRequestId());
                    jsa.loadXml(request.getLineItemXml(lineindex));
                    if (!StringHelper2.isEmptyString(jsa.getAmount()))
                    {
                        jsoout.setValue("itemamount", jsa.getAmount(), Continueflag);
                    }
                    // In row-per-line mode the group line is closed as its own row before its
                    // members, so a group with two members gives three rows.
                    if (isUpdate)
                    {
                        processHeaderValues(jsoout, request, continue2next);
                        jsoout.setValue("rows@next", indexStr);
                        jsoout.resetRow();
                    }
                    // Each member consumes its own index and line number. Its group name and id
                    // come from the group record, so every member row repeats the group's
                    // identity.
                    for (int groupedindex = 0; groupedindex < jsa.getItemCount(); groupedindex++)
                    {
                        if (isUpdate)
                        {
                            Continueflag = 0;
                        }
                        else
                        {
                            Continueflag++;
                        }
                        if (!StringHelper2.isEmptyString(jsa.getItemAmount(groupedindex)))
                        {
                            jsoout.setValue("itemamount", jsa.getItemAmount(groupedindex), Continueflag);
                        }
                        jsoout.setValue("itemid", jsa.getItemId(groupedindex), Continueflag);
                        jsoout.setValue("itemname", jsa.getItemName(groupedindex), Continueflag);
                        jsoout.setValue("itemlineid", jsa.getItemLineId(groupedindex), Continueflag);
                        jsoout.setValue("itemlinenumber", (linenumber++).ToString(), Continueflag);
                        jsoout.setValue("itemgroup", jsa.getGroupName(), Continueflag);
                        jsoout.setValue("itemgroupid", jsa.getGroupId(), Continueflag);
                        if (!StringHelper2.isEmptyString(jsa.getQuantity(groupedindex)))
                        {
                            jsoout.setValue("itemquantity", jsa.getQuantity(groupedindex), Continueflag);
                        }
                        string validRate = jsa.getRate(groupedindex);
                        if (!StringHelper2.isEmptyString(validRate) && validRate.EndsWith("%"))
                        {
                            validRate = StringHelper.substring(validRate, 0, validRate.Length - 1);
                        }
                        jsoout.setValue("itemrate", validRate, Continueflag);
                        if (!StringHelper2.isEmptyString(jsa.getRatePer(groupedindex)))
                        {
                            jsoout.setValue("itemratepercent", jsa.getRatePer(groupedindex), Continueflag);
                        }
                        jsoout.setValue("itemunitofmeasure", jsa.getUnitOfMeasure(groupedindex), Continueflag);
                        jsoout.setValue("itemclass", jsa.getClassName(groupedindex), Continueflag);
                        jsoout.setValue("itemclassid", jsa.getClassId(groupedindex), Continueflag);
                        jsoout.setValue("itemservicedate", jsa.getServiceDate(groupedindex), Continueflag);
                        jsoout.setValue("itemdescription", jsa.getDesc(groupedindex), Continueflag);
                        jsoout.setValue("itemtaxcode", jsa.getTaxCode(groupedindex), Continueflag);
                        jsoout.setValue("itemtaxcodeid", jsa.getTaxCodeId(groupedindex), Continueflag);
                        jsoout.setValue("itemother1", jsa.getOther1(groupedindex), Continueflag);
                        jsoout.setValue("itemother2", jsa.getOther2(groupedindex), Continueflag);
                        // Member custom fields are taken from each member's own XML, and
                        // ItemIsGetPrintItemsInGroup repeats the group's flag on every member.
                        jsoout.setValue("itemcustomfields", getEntityAttributes(jsoout, jsa.getItemXml(groupedindex)), Continueflag);
                        jsoout.setValue("ItemIsGetPrintItemsInGroup", "" + jsa.getPrintItemsInGroup(), Continueflag);
                        if (isUpdate)
                        {
                            processHeaderValues(jsoout, request, continue2next);
                            jsoout.setValue("rows@next", indexStr);
                            jsoout.resetRow();
                        }
                    }
                }
                else
                {
                    // Plain lines take their custom fields from the line XML and their amount from
                    // request.getAmount, which is written only when non-empty.
                    jsoout.setValue("itemcustomfields", getEntityAttributes(jsoout, request.getLineItemXml(lineindex)), Continueflag);
                    if (!StringHelper2.isEmptyString(request.getAmount(lineindex)))
                    {
                        jsoout.setValue("itemamount", request.getAmount(lineindex), Continueflag);
                    }
                    if (isUpdate)
                    {
                        processHeaderValues(jsoout, request, continue2next);
                        jsoout.setValue("rows@next", indexStr);
                        jsoout.resetRow();
                    }
                }
            }
        }
        
        /// <summary>
        /// Copies header values from the context onto the builder. Most keys are applied whenever
        /// present, so an explicitly empty value is still passed on; for example, an empty memo
        /// reaches setMemo as an empty string. ispending and istobeprinted are applied only when
        /// non-empty and are parsed with BoolFormatter. Date keys go through formatDate. Fields
        /// without a dedicated setter are passed as Name=Value config strings. Any exception
        /// surfaces as a ProcessingException.
        /// </summary>
        protected internal void ApplyRequestFields(RequestContext jsoin, SalesReceiptRequestBuilder request)
        {
            try
            {
                if (jsoin.getString("referencenumber") != null)
                    request.setRefNumber(jsoin.getString("referencenumber"));
                if (!StringHelper2.isEmptyString(jsoin.getString("ispending")))
                    request.setIsPending(BoolFormatter.toBoolean(jsoin.getString("ispending")));
                if (!StringHelper2.isEmptyString(jsoin.getString("istobeprinted")))
                    request.setIsToBePrinted(BoolFormatter.toBoolean(jsoin.getString("istobeprinted")));
                if (jsoin.getString("date") != null)
                    request.setTxnDate(BaseRequestBuilder.formatDate(jsoin.getString("date")));
                if (jsoin.getString("duedate") != null)
                    request.setDueDate(BaseRequestBuilder.formatDate(jsoin.getString("duedate")));
                if (jsoin.getString("shipdate") != null)
                    request.setShipDate(BaseRequestBuilder.formatDate(jsoin.getString("shipdate")));
                if (jsoin.getString("shipmethod") != null)
                    request.setShipMethod(jsoin.getString("shipmethod"));
                if (jsoin.getString("memo") != null)
                    request.setMemo(jsoin.getString("memo"));
                if (jsoin.getString("fob") != null)
                    request.config("FOB=" + jsoin.getString("fob"));
                if (jsoin.getString("checknumber") != null)
                    request.setCheckNumber(jsoin.getString("checknumber"));
                if (jsoin.getString("paymentmethod") != null)
                    request.setPaymentMethod(jsoin.getString("paymentmethod"));
                if (jsoin.getString("paymentmethodid") != null)
                    request.setPaymentId(jsoin.getString("paymentmethodid"));
                if (jsoin.getString("depositaccount") != null)
                    request.setAccount(jsoin.getString("depositaccount"));
                if (jsoin.getString("depositaccountid") != null)
                    request.setAccountId(jsoin.getString("depositaccountid"));
                if (jsoin.getString("message") != null)
                    request.setMsg(jsoin.getString("message"));
                if (jsoin.getString("messageid") != null)
                    request.setMessageId(jsoin.getString("messageid"));
                if (jsoin.getString("salesrep") != null)
                    request.setSalesRep(jsoin.getString("salesrep"));
                if (jsoin.getString("salesrepid") != null)
                    request.setSalesRepId(jsoin.getString("salesrepid"));
                if (jsoin.getString("class") != null)
                    request.config("ClassName=" + jsoin.getString("class"));
                if (jsoin.getString("classid") != null)
                    request.config("ClassId=" + jsoin.getString("classid"));
                if (jsoin.getString("exchangerate") != null)
                    request.config("ExchangeRate=" + jsoin.getString("exchangerate"));
                if (jsoin.getString("templateid") != null)
                    request.config("TemplateId=" + jsoin.getString("templateid"));
                if (jsoin.getString("templatename") != null)
                    request.config("TemplateName=" + jsoin.getString("templatename"));
                // The value is normalised through toBoolean with default false and then
                // concatenated as a C# bool. Input toBoolean accepts as true arrives as
                // IsToBeEmailed=True, and text it cannot parse arrives as IsToBeEmailed=False.
                // istaxincluded, just below, is passed through unchanged.
                if (jsoin.getString("istobeemailed") != null)
                    request.config("IsToBeEmailed=" + StringHelper2.toBoolean(jsoin.getString("istobeemailed"), false));
                if (jsoin.getString("istaxincluded") != null)
                    request.config("IsTaxIncluded=" + jsoin.getString("istaxincluded"));
                if (jsoin.getString("taxitem") != null)
                    request.setTaxName(jsoin.getString("taxitem"));
                if (jsoin.getString("taxitemid") != null)
                    request.setTaxId(jsoin.getString("taxitemid"));
            }
            catch (Exception ex)
            {
                throw new ProcessingException(ex);
            }
        }

        /// <summary>
        /// Applies entered line items to the builder. When GetQbxmlVersion() returns 1, every entry
        /// needs an item_behavior of ADD, UPDATE or DELETE, existing lines are found by itemlineid,
        /// and group entries may be absorbed by applyGroupLine. After that loop, collected group
        /// records are written back, deleteabsentlines can drop untouched lines, and removing every
        /// line is refused. When it returns 0, pending lines are cleared with removeNextLineItems
        /// and each entry is appended as a new line. Validation failures are raised as bad-request
        /// errors.
        /// </summary>
        protected internal void ProcessLineItems(RequestContext jsoin, SalesReceiptRequestBuilder response)
        {
            string[] lineIds = null;
            LineItemList blankgroups = new LineItemList();
            int entered_lenght = 0;
            // Line count before any change. The final check compares against it, so a receipt that
            // started with lines cannot be left with none.
            int existing_lenght = response.getLinesCount();
            if (GetQbxmlVersion() == 1)
            {
                // Keeps a snapshot of the original line ids for the `deleteabsentlines` pass.
                lineIds = new string[response.getLinesCount()];
                // Before any edit, group lines are loaded into LineItemRecord objects kept in
                // blankgroups for applyGroupLine and the write-back pass. Plain lines that carry a
                // rate percent get the ResetRatePercent config entry.
                for (int u = 0; u < response.getLinesCount(); u++)
                {
                    lineIds[u] = response.getItemLineId(u);
                    if (!StringHelper2.isEmptyString(response.getGroupId(u)))
                    {
                        LineItemRecord validsjr = new LineItemRecord();
                        validsjr.setTopLevel(6);
                        validsjr.setOption(response.getRequestId());
                        validsjr.loadXml(response.getLineItemXml(u));
                        blankgroups.Add(validsjr);
                    }
                    else
                    {
                        if (!StringHelper2.isEmptyString(response.getRatePer(u)))
                        {
                            response.config("LineItems[" + u + "].ResetRatePercent");
                        }
                    }
                }
                // In this mode the number of item_behavior values sets how many entries are read.
                // For example, three behaviors mean entries 0 to 2 are read, even if more itemname
                // values exist.
                entered_lenght = jsoin.getCount("item_behavior");
            }
            else if (GetQbxmlVersion() == 0)
            {
                IStringStore str2data = jsoin.getJso();
                // The entry count is the largest value indexOf reports for any name matching
                // item*, starting from 0. With no item keys, no entries are processed.
                string[] itemelements = str2data.names("item*");
                entered_lenght = 0;
                for (int ctr = 0; ctr < itemelements.Length; ctr++)
                {
                    if (str2data.indexOf(itemelements[ctr]) > entered_lenght)
                        entered_lenght = str2data.indexOf(itemelements[ctr]);
                }
                // Runs before the loop, so every entry below is appended after this removal.
                response.removeNextLineItems();
            }
            StringSet<string> existingIds = new StringSet<string>();
            // Comma-terminated list of the existing line ids this request touched, for example
            // L1,L3, after an update of L1 and a delete of L3. The deleteabsentlines pass keeps
            // the lines listed here.
            string deleteId = "";
            for (int i = 0; i < entered_lenght; i++)
            {
                string itemname = jsoin.getValue("itemname", i);
                string itemId = jsoin.getValue("itemid", i);
                string LineId = jsoin.getValue("itemlineid", i);
                string groupname = jsoin.getValue("itemgroup", i);
                string groupId = jsoin.getValue("itemgroupid", i);
                string itemDesc = jsoin.getValue("itemdescription", i);
                string itemQuant = jsoin.getValue("itemquantity", i);
                string itemOther1 = jsoin.getValue("itemother1", i);
                string itemOther2 = jsoin.getValue("itemother2", i);
                string itemRate = jsoin.getValue("itemrate", i);
                // A trailing percent sign is cut from the entered rate, so 10% becomes 10 before
                // it is rounded and set.
                if (!StringHelper2.isEmptyString(itemRate) && itemRate.EndsWith("%"))
                {
                    itemRate = StringHelper.substring(itemRate, 0, itemRate.Length - 1);
                }
                string itemRatePer = jsoin.getValue("itemratepercent", i);
                string itemPriceLevel = jsoin.getValue("itempricelevel", i);
                string itemPriceLevelId = jsoin.getValue("itempricelevelid", i);
                string itemTaxCode = jsoin.getValue("itemtaxcode", i);
                string itemTaxCodeId = jsoin.getValue("itemtaxcodeid", i);
                string itemAmount = jsoin.getValue("itemamount", i);
                string itemService = jsoin.getValue("itemservicedate", i);
                string itemUnit = jsoin.getValue("itemunitofmeasure", i);
                string itemClass = jsoin.getValue("itemclass", i);
                string itemClassId = jsoin.getValue("itemclassid", i);
                string itemAcct = jsoin.getValue("itemoverrideaccount", i);
                string itemAcctId = jsoin.getValue("itemoverrideaccountid", i);
                string itemInventorySiteId = jsoin.getValue("iteminventorysiteid", i);
                string itemInventorySiteName = jsoin.getValue("iteminventorysitename", i);
                string itemSerialNumber = jsoin.getValue("itemserialnumber", i);
                string itemLotNumber = jsoin.getValue("itemlotnumber", i);
                string itemBehavior = jsoin.getValue("item_behavior", i);
                if (!existingIds.Contains(LineId))
                {
                    existingIds.Add(LineId);
                }
                // updateIndex is the builder position the writes below target. It starts at the
                // entry position and is changed in the item_behavior branch.
                int updateIndex = i;

                if(GetQbxmlVersion() == 1)
                {
                    // An entry without item_behavior stops the whole call with a bad-request
                    // error; writes made to the builder for earlier entries have already happened.
                    if(StringHelper2.isEmptyString(itemBehavior))
                    {
                        throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", new object[] { "item_behavior" });
                    }

                    // Only entries whose group name, group id and line id are all empty skip this
                    // step. For the rest, applyGroupLine receives the collected group records, and
                    // a true result means it consumed the entry, so none of the line writes below
                    // run for it.
                    if(!(StringHelper2.isEmptyString(groupname) && StringHelper2.isEmptyString(groupId) && StringHelper2.isEmptyString(LineId)))
                    {
                        if(applyGroupLine(blankgroups, 6, jsoin, i))
                        {
                            continue;
                        }
                    }

                    // ToUpper makes the behavior case-insensitive. ADD appends a new line, and
                    // updateIndex is the count taken before appending, which is the new line's
                    // position. -1 becomes its line id at setItemLineId below, the same value the
                    // group write-back pass treats as new.
                    if(itemBehavior.ToUpper().Equals("ADD"))
                    {
                        LineId = "-1";
                        updateIndex = response.getLinesCount();
                        response.appendLineItem();
                    }
                    else
                    {
                        // Every behavior other than ADD needs a line id, and that id is added to
                        // deleteId before the current lines are searched.
                        if(!StringHelper2.isEmptyString(LineId))
                        {
                            deleteId = deleteId + LineId + ",";
                            int u;
                            for(u = 0; u < response.getLinesCount(); u++)
                            {
                                if(LineId.Equals(response.getItemLineId(u)))
                                {
                                    updateIndex = u;
                                    break;
                                }
                            }
                            // Earlier deletions shift positions, so the line is looked up among the
                            // current lines. Reaching the end means no current line has this id,
                            // so the request fails and is not applied to some other line.
                            if(u == response.getLinesCount())
                            {
                                throw QueryErrorFactory.CreateBadRequest("500", "The line item of lineid {0} can not be found.", new object[] { LineId });
                            }
                        }
                        else
                        {
                            throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", new object[] { "itemlineid" });
                        }
                    }

                    // A deleted line gets no further writes, and the lines after it move down one
                    // position.
                    if(itemBehavior.ToUpper().Equals("DELETE"))
                    {
                        response.removeLineItem(updateIndex);
                        continue;
                    }
                    else if(itemBehavior.ToUpper().Equals("UPDATE"))
                    {
                        // For UPDATE, keys missing from the entry (null) take the line's current
                        // group and item values, so the grouped-or-plain choice below matches the
                        // existing line. An empty string is not null and is kept; since the
                        // setters below skip empty values, it leaves that field unchanged.
                        if(groupname == null)
                        {
                            groupname = response.getGroupName(updateIndex);
                        }
                        if(groupId == null)
                        {
                            groupId = response.getGroupId(updateIndex);
                        }
                        if(itemname == null)
                        {
                            itemname = response.getItemName(updateIndex);
                        }
                        if(itemId == null)
                        {
                            itemId = response.getItemId(updateIndex);
                        }
                    }

                    // Writes back the line id: the existing id for UPDATE and -1 for ADD.
                    response.setItemLineId(updateIndex, LineId);
                }
                else if(GetQbxmlVersion() == 0)
                {
                    // In this mode every entry becomes a new line.
                    response.appendLineItem();
                }

                bool groupedExist = false;
                // An entry counts as grouped when it has a group name or group id. Grouped entries
                // get only quantity, unit of measure and group name and id; all other item fields
                // are set only for plain entries.
                if (!StringHelper2.isEmptyString(groupname) || !StringHelper2.isEmptyString(groupId))
                {
                    groupedExist = true;
                }
                // Quantity, rate and rate percent are rounded to 5 decimal places, and the amount
                // to 2.
                if (!StringHelper2.isEmptyString(itemQuant))
                {
                    response.setQuantity(updateIndex, BaseRequestBuilder.round(itemQuant, 5));
                }
                if (isSpecified(itemUnit))
                {
                    response.setUnitOfMeasure(updateIndex, itemUnit);
                }
                if (groupedExist)
                {
                    if (!StringHelper2.isEmptyString(groupname))
                    {
                        response.setGroupName(updateIndex, groupname);
                    }
                    if (!StringHelper2.isEmptyString(groupId))
                    {
                        response.setGroupId(updateIndex, groupId);
                    }
                }
                else
                {
                    if (!StringHelper2.isEmptyString(itemname))
                    {
                        response.setItemName(updateIndex, itemname);
                    }
                    if (!StringHelper2.isEmptyString(itemId))
                    {
                        response.setItemId(updateIndex, itemId);
                    }
                    if (isSpecified(itemDesc))
                    {
                        response.setDesc(updateIndex, itemDesc);
                    }
                    if (isSpecified(itemClass))
                    {
                        response.setClassName(updateIndex, itemClass);
                    }
                    if (isSpecified(itemClassId))
                    {
                        response.setClassId(updateIndex, itemClassId);
                    }
                    // An entered amount is ignored when a rate percent is also given.
                    if (!StringHelper2.isEmptyString(itemAmount) && StringHelper2.isEmptyString(itemRatePer))
                    {
                        response.setAmount(updateIndex, BaseRequestBuilder.round(itemAmount, 2));
                    }
                    if (isSpecified(itemTaxCode))
                    {
                        response.setTaxCode(updateIndex, itemTaxCode);
                    }
                    if (isSpecified(itemTaxCodeId))
                    {
                        response.setTaxCodeId(updateIndex, itemTaxCodeId);
                    }
                    if (isSpecified(itemOther1))
                    {
                        response.setOther1(updateIndex, itemOther1);
                    }
                    if (isSpecified(itemOther2))
                    {
                        response.setOther2(updateIndex, itemOther2);
                    }
                    if (isSpecified(itemService))
                    {
                        response.setServiceDate(updateIndex, BaseRequestBuilder.formatDate(itemService));

                    }
                    if (isSpecified(itemAcct))
                    {
                        response.setAcct(updateIndex, itemAcct);
                    }
                    if (isSpecified(itemAcctId))
                    {
                        response.setAcctId(updateIndex, itemAcctId);
                    }
                    if (isSpecified(itemInventorySiteId))
                    {
                        response.config("LineItems[" + updateIndex + "].InventorySiteId=" + itemInventorySiteId);
                    }
                    if (isSpecified(itemInventorySiteName))
                    {
                        response.config("LineItems[" + updateIndex + "].InventorySiteName=" + itemInventorySiteName);
                    }
                    if (isSpecified(itemSerialNumber))
                    {
                        response.config("LineItems[" + updateIndex + "].SerialNumber=" + itemSerialNumber);
                    }
                    if (isSpecified(itemLotNumber))
                    {
                        response.config("LineItems[" + updateIndex + "].LotNumber=" + itemLotNumber);
                    }
                    // Pricing uses the first non-empty value among rate, rate percent, price level
                    // and price level id. Example: with an empty rate, a rate percent of 10 and a
                    // price level given, only the rate percent is set.
                    if (!StringHelper2.isEmptyString(itemRate))
                    {
                        response.setRate(updateIndex, BaseRequestBuilder.round(itemRate, 5));
                    }
                    else if (!StringHelper2.isEmptyString(itemRatePer))
                    {
                        response.setRatePer(updateIndex, BaseRequestBuilder.round(itemRatePer, 5));
                    }
                    else if (!StringHelper2.isEmptyString(itemPriceLevel))
                    {
                        response.setPriceLevel(updateIndex, itemPriceLevel);
                    }
                    else if (!StringHelper2.isEmptyString(itemPriceLevelId))
                    {
                        response.setPriceLevelId(updateIndex, itemPriceLevelId);
                    }
                }

                // On UPDATE with neither amount nor rate percent entered, the amount is
                // recalculated from the line's current rate and quantity. Example: rate 2.5 and
                // quantity 3 give 7.5, rounded to 2 decimals. If either parsed value is negative,
                // the amount is left alone. The version test comes first, so itemBehavior is
                // dereferenced only in the mode where it was required above.
                if (GetQbxmlVersion() == 1 && itemBehavior.ToUpper().Equals("UPDATE") && StringHelper2.isEmptyString(itemAmount) && StringHelper2.isEmptyString(itemRatePer))
                {
                    double validAmout = 0;
                    double validQuantity = 0;
                    validAmout = parseItemMoney(response.getRate(updateIndex));
                    validQuantity = parseItemMoney(response.getQuantity(updateIndex));
                    if(validAmout >= 0 && validQuantity >= 0)
                    {
                        response.setAmount(updateIndex, BaseRequestBuilder.roundValue(validAmout * validQuantity, 2));
                    }
                }

                if (GetQbxmlVersion() == 0)
                {
                    // Custom fields for entry i are added by rewriting that line's XML. The text
                    // after its first > and before its last < is kept, the custom fields are
                    // appended, and the result is wrapped in SalesReceiptLineAdd, or
                    // SalesReceiptLineGroupAdd for grouped entries. Example: <L><A>1</A></L>
                    // becomes <SalesReceiptLineAdd><A>1</A>fields</SalesReceiptLineAdd>.
                    string customfields = getEntityAttributes(jsoin, "ItemCustomFields", i);
                    if (!StringHelper2.isEmptyString(customfields))
                    {
                        string groupEleAddBegin = "<SalesReceiptLineAdd>";
                        string groupEleAddEnd = "</SalesReceiptLineAdd>";
                        if (groupedExist)
                        {
                            groupEleAddBegin = "<SalesReceiptLineGroupAdd>";
                            groupEleAddEnd = "</SalesReceiptLineGroupAdd>";
                        }
                        string oldValue = response.getLineItemXml(i);
                        response.setLineItemXml(i, groupEleAddBegin + StringHelper.substring(oldValue, oldValue.IndexOf(">") + 1, oldValue.LastIndexOf("<")) + customfields + groupEleAddEnd);
                    }
                }
            }

            if(GetQbxmlVersion() == 1)
            {
                // Writes the collected group records back. A record whose line id is -1 is
                // appended, and its XML is placed at preLen, the new last position. Any other id
                // is added to deleteId and replaces the XML of the current line with that id. When
                // no current line has that id, no line changes.
                for(int i_new_line = 0; i_new_line < blankgroups.Size(); i_new_line++)
                {
                    int preLen = response.getLinesCount();
                    LineItemRecord sjr = (LineItemRecord)blankgroups.Get(i_new_line);
                    string entered_line_id = sjr.getLineId();
                    if(entered_line_id.Equals("-1"))
                    {
                        response.appendLineItem();
                        response.setLineItemXml(preLen, sjr.getXml());
                    }
                    else
                    {
                        deleteId = deleteId + entered_line_id + ",";
                        for(int j = 0; j < preLen; j++)
                        {
                            if(entered_line_id.Equals(response.getItemLineId(j)))
                            {
                                response.setLineItemXml(j, sjr.getXml());
                                break;
                            }
                        }
                    }
                }

                // deleteabsentlines is matched case-insensitively and must contain
                // salesreceiptlineitems. Every snapshot id not listed in deleteId is then removed.
                // Both sides are framed with commas, so ids L1 and L11 are not confused. Example:
                // snapshot L1, L2, L3 with deleteId L1,L3, removes L2. Added lines carry id -1,
                // which is not in the snapshot, so they stay.
                if(!StringHelper2.isEmptyString(jsoin.getString("deleteabsentlines")))
                {
                    string dOrUTag = jsoin.getString("deleteabsentlines").ToLower();
                    if(dOrUTag.Contains("salesreceiptlineitems"))
                    {
                        for(int u = 0; u < lineIds.Length; u++)
                        {
                            string item_line_id = lineIds[u];
                            if(("," + deleteId).IndexOf("," + item_line_id + ",") == -1)
                            {
                                for(int k = 0; k < response.getLinesCount(); k++)
                                {
                                    if(item_line_id.Equals(response.getItemLineId(k)))
                                    {
                                        response.removeLineItem(k);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // The check runs after every edit and removal. A receipt that had no lines to
                // begin with may still end with none.
                if(GetQbxmlVersion() == 1 && response.getLinesCount() == 0 && existing_lenght != 0)
                {
                    throw QueryErrorFactory.CreateBadRequest("500", "You may not delete the last Line Item in a Transaction. "
                                                      + "If you need to delete the transaction, perform a delete using the Transaction Id.", new object[0]);
                }

            }
        }
    }
}
