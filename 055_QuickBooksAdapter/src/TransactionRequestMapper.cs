/*
 * Maps inventory-adjustment request values onto an InvoiceRequestEnvelope and writes the
 * envelope's values back to the context. MapHeaderFields and MapLineItems form the input side,
 * which InventoryAdjustmentHandler calls before Sb and Hm. WriteAllItems, WriteItemsFiltered and
 * WriteOutputItems form the output side; each passes down to the next, and WriteOutputItems
 * chooses between one row holding all lines and one row per line. MapLineItems branches on
 * GetApiVersion. Version 0 calls request.J() and then request.g() once per index, while version 1
 * matches each index against existing line ids under an item_behavior value. Per-line serial, lot
 * and site-location values travel as "Adjustments[n].Name=value" strings through wO, and
 * WriteLineItems reads them back under the same names.
 */
namespace QuickBooksAdapter
{
    using System;

    internal class TransactionRequestMapper : BaseRequestBuilder
    {
        /// <summary>
        /// Each name ending in '#' is read by MapLineItems through context.yb with a line index.
        /// The values list on the serial entry gives the two strings MapLineItems acts on.
        /// </summary>
        public static string InputSchema = "<input name=referencenumber          desc='The transaction reference number.'/><input name=account                  desc='The name of the Expense or Income account from which the Inventory Adjustment affects. Either account or accountid must be specified.'/><input name=accountid                desc='The id of the Expense or Income account from which the Inventory Adjustment affects. Either account or accountid must be specified.'/><input name=class                    desc='A reference to the class of transaction.'/><input name=classid                  desc='A reference to the class of transaction.'/><input name=customername             desc='The name of the customer on the inventory adjustment.'/><input name=customerid               desc='The id of the customer on the inventory adjustment.'/><input name=memo                     desc='A memo regarding this transaction.'/><input name=inventorysite            desc='The name of the inventory site on the inventory adjustment.'/><input name=inventorysiteid          desc='The id of the inventory site on the inventory adjustment.'/><input name=date                     desc='The date of the transaction.'/><input name=itemid#                  desc='The item identifier.'/><input name=itemname#                desc='The item name.'/><input name=itemnewquantity#         desc='The new quantity for this adjustment.'/><input name=itemnewvalue#            desc='New value of this adjustment.'/><input name=itemquantitydiff#        desc='The change in quantity for this adjustment.'/><input name=itemvaluediff#           desc='The change in value for this adjustment.'/><input name=itemlotnumber#           desc='The lot number for this adjustment.'/><input name=itemserialnumber#        desc='The serial number for this adjustment.'/><input name=itemserialnumberaddedorremoved# desc='Whether the serial number was added or removed for this adjustment.' values='Added,Removed'/><input name=iteminventorysitelocationid# desc='The id of the inventory site Location for this adjustment.' /><input name=iteminventorysitelocationname# desc='The name of the inventory site Location for this adjustment.' />";

        /// <summary>
        /// Each '#' name here is passed by WriteLineItems to context.Xy with an index, and each
        /// other name is passed by WriteHeaderFields to context.yw.
        /// </summary>
        public static string OutputSchema = "<output name=referencenumber          desc='The transaction reference number.'/><output name=id                       desc='The unique identifier for the inventory adjustment.'/><output name=account                  desc='The name of the Expense or Income account from which the Inventory Adjustment affects.'/><output name=accountid                desc='The id of the Expense or Income account from which the Inventory Adjustment affects.'/><output name=class                    desc='A reference to the class of transaction.'/><output name=classid                  desc='A reference to the class of transaction.'/><output name=customername             desc='The name of the customer on the inventory adjustment.'/><output name=customerid               desc='The id of the customer on the inventory adjustment.'/><output name=memo                     desc='A memo regarding this transaction.'/><output name=inventorysite            desc='The name of the inventory site on the inventory adjustment.'/><output name=inventorysiteid          desc='The id of the inventory site on the inventory adjustment.'/><output name=date                     desc='The date of the transaction.'/><output name=itemcount                desc='The count of line items.'/><output name=itemid#                  desc='The item identifier.'/><output name=itemname#                desc='The item name.'/><output name=itemlineid#              desc='The line id of the item.'/><output name=itemnewquantity#         desc='The new quantity for this adjustment.'/><output name=itemnewvalue#            desc='New value of this adjustment.'/><output name=itemquantitydiff#        desc='The change in quantity for this adjustment.'/><output name=itemvaluediff#           desc='The change in total value for this adjustment.'/><output name=itemlotnumber#           desc='The lot number for this adjustment.'/><output name=itemserialnumber#        desc='The serial number for this adjustment.'/><output name=itemserialnumberaddedorremoved# desc='Whether the serial number was added or removed for this adjustment.'/><output name=iteminventorysitelocationid# desc='The id of the inventory site Location for this adjustment.'/><output name=iteminventorysitelocationname# desc='The name of the inventory site Location for this adjustment.'/><output name=timecreated              desc='The time the invoice was created.'/><output name=timemodified             desc='The time the invoice was modified.'/><output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>";

        /// <summary>
        /// A header key is passed on only when context.DZ returns non-null, so an empty string is
        /// still passed while a null leaves that setter uncalled. Class name and class id are both
        /// passed when both are present, with no precedence between them.
        /// </summary>
        protected internal void MapHeaderFields(RequestContext context, InvoiceRequestEnvelope request)
        {
            if (context.DZ("referencenumber") != null)
            {
                request.wM(context.DZ("referencenumber"));
            }
            if (context.DZ("class") != null)
            {
                request.wb(context.DZ("class"));
            }
            if (context.DZ("classid") != null)
            {
                request.wl(context.DZ("classid"));
            }
            if (context.DZ("customername") != null)
            {
                request.wI(context.DZ("customername"));
            }
            if (context.DZ("customerid") != null)
            {
                request.wQ(context.DZ("customerid"));
            }
            if (context.DZ("memo") != null)
            {
                request.wj(context.DZ("memo"));
            }
            if (context.DZ("inventorysite") != null)
            {
                // Inventory site has no dedicated setter; its name and id go through wO as
                // "InventorySiteName=..." and "InventorySiteId=...", the same names
                // WriteHeaderFields reads back through wO.
                request.wO("InventorySiteName=" + context.DZ("inventorysite"));
            }
            if (context.DZ("inventorysiteid") != null)
            {
                request.wO("InventorySiteId=" + context.DZ("inventorysiteid"));
            }
            if (context.DZ("date") != null)
            {
                // Unlike the other header values, the date goes through BaseRequestBuilder.s
                // before wC.
                request.wC(BaseRequestBuilder.s(context.DZ("date")));
            }
        }

        protected internal void MapLineItems(RequestContext context, InvoiceRequestEnvelope request)
        {
            string[] strArray = null;
            int num = 0;
            // num2 keeps request.O() from before any edits, and the final check compares against
            // it.
            int num2 = request.O();
            int num4;
            // Snapshot of the existing line ids, taken before any edits, so the absent-line pass
            // sees the original lines.
            if ((GetApiVersion() == 1))
            {
                // Only version 1 fills strArray. The delete-absent pass also runs only for version
                // 1, so strArray is set whenever that pass reads it, as long as GetApiVersion
                // returns the same value on each call.
                strArray = new string[request.O()];
                for (num4 = 0; (num4 < request.O()); num4++)
                {
                    strArray[num4] = request.t(num4);
                }
                // In version 1 the loop count comes from context.DV("item_behavior") rather than
                // from scanning keys.
                num = context.DV("item_behavior");
            }
            else if ((GetApiVersion() == 0))
            {
                IStringStore fa = context.Fa();
                string[] strArray2 = fa.bU("item*");
                num = 0;
                // num becomes the largest fa.bN value among the names fa.bU("item*") returns. For
                // example, values 2, 5 and 3 give num = 5, and the loop below runs for indexes 0
                // to 4. With no names, num stays 0 and the loop is skipped.
                for (num4 = 0; (num4 < strArray2.Length); num4++)
                {
                    if (fa.bN(strArray2[num4]) > num)
                    {
                        num = fa.bN(strArray2[num4]);
                    }
                }
                // request.J() runs once before the loop. Each index then gets one request.g() call
                // in the version-0 branch below, with num5 left equal to the loop index.
                request.J();
            }
            StringSet<string> lineIds = new StringSet<string>();
            string str = "";
            for (num4 = 0; (num4 < num); num4++)
            {
                string str2 = context.yb("itemlineid", num4);
                string str3 = context.yb("itemname", num4);
                string str4 = context.yb("itemid", num4);
                string str5 = context.yb("itemnewquantity", num4);
                string str6 = context.yb("itemnewvalue", num4);
                string str7 = context.yb("itemquantitydiff", num4);
                string str8 = context.yb("itemvaluediff", num4);
                string str9 = context.yb("itemserialnumber", num4);
                string str10 = context.yb("itemserialnumberaddedorremoved", num4);
                string str11 = context.yb("iteminventorysitelocationid", num4);
                string str12 = context.yb("iteminventorysitelocationname", num4);
                string str13 = context.yb("itemlotnumber", num4);
                string str14 = context.yb("item_behavior", num4);
                if (!lineIds.Contains(str2))
                {
                    lineIds.Add(str2);
                }
                // num5 is the envelope index the setters below write to. It starts as the loop
                // index and is replaced for ADD and for a matched line id.
                int num5 = num4;
                if ((GetApiVersion() == 1))
                {
                    // In version 1 every index needs an item_behavior value; one for which
                    // StringHelper2.No holds aborts the whole mapping with a bad-request error.
                    if (StringHelper2.No(str14))
                    {
                        string str15 = "500";
                        string str16 = "The {0} must be specified for Update items.";
                        object[] objArray1 = new object[] { "item_behavior" };
                        throw QueryErrorFactory.CreateBadRequest(str15, str16, objArray1);
                    }
                    // Behavior is compared after ToUpper, so "add", "Add" and "ADD" all match. For
                    // ADD the line id becomes "-1", and num5 is request.O() read before
                    // request.g(); for example, with 3 entries the fields go to index 3.
                    if (str14.ToUpper().Equals("ADD"))
                    {
                        str2 = "-1";
                        num5 = request.O();
                        request.g();
                    }
                    else if (!StringHelper2.No(str2))
                    {
                        // Matched ids are gathered into a comma list. The delete-absent pass
                        // checks against it by whole id.
                        str = str + str2 + ",";
                        // This is a linear search, and num5 becomes the first index whose
                        // request.t value equals the given id. Finishing at request.O() means no
                        // match was found, which throws below.
                        int num3 = 0;
                        while (num3 < request.O())
                        {
                            if (str2.Equals(request.t(num3)))
                            {
                                num5 = num3;
                                break;
                            }
                            num3++;
                        }
                        if ((num3 == request.O()))
                        {
                            string str17 = "500";
                            string str18 = "The line item of lineid {0} can not be found.";
                            object[] objArray2 = new object[] { str2 };
                            throw QueryErrorFactory.CreateBadRequest(str17, str18, objArray2);
                        }
                    }
                    else
                    {
                        // Any behavior other than ADD needs a line id, including values that are
                        // neither DELETE nor UPDATE.
                        string str19 = "500";
                        string str20 = "The {0} must be specified for update or delete line items.";
                        object[] objArray3 = new object[] { "itemlineid" };
                        throw QueryErrorFactory.CreateBadRequest(str19, str20, objArray3);
                    }
                    if (str14.ToUpper().Equals("DELETE"))
                    {
                        // A deleted line shifts later indexes down, so num5 is taken from the
                        // current lines rather than the snapshot taken at the start.
                        request.g(num5);
                        // DELETE skips every field setter for this index.
                        continue;
                    }
                    if (str14.ToUpper().Equals("UPDATE"))
                    {
                        // Only a null name or id, not an empty one, falls back to the value at
                        // num5, so an UPDATE that omits itemname or itemid still has them for the
                        // d checks below. Empty strings go to d as given.
                        if (str3 == null)
                        {
                            str3 = request.f(num5);
                        }
                        if (str4 == null)
                        {
                            str4 = request.O(num5);
                        }
                    }
                    // Reached for ADD, UPDATE and any other behavior that matched a line id; for
                    // ADD the id passed is "-1".
                    request.g(num5, str2);
                }
                else if ((GetApiVersion() == 0))
                {
                    request.g();
                }
                // Quantities pass 5 to BaseRequestBuilder.fB and values pass 2. The new quantity
                // is gated by StringHelper2.No, while the other fields are gated by d.
                if (!StringHelper2.No(str5))
                {
                    request.O(num5, BaseRequestBuilder.fB(str5, 5));
                }
                if (this.d(str6))
                {
                    request.f(num5, BaseRequestBuilder.fB(str6, 2));
                }
                if (this.d(str4))
                {
                    request.l(num5, str4);
                }
                if (this.d(str3))
                {
                    request.A(num5, str3);
                }
                if (this.d(str7))
                {
                    request.t(num5, BaseRequestBuilder.fB(str7, 5));
                }
                if (this.d(str8))
                {
                    request.u(num5, BaseRequestBuilder.fB(str8, 2));
                }
                // A lot number takes precedence: when d holds for itemlotnumber, the serial number
                // and its added/removed value are not written for that index.
                if (this.d(str13))
                {
                    request.wO("Adjustments[" + num5 + "].LotNumber=" + str13);
                }
                else if (this.d(str9))
                {
                    request.wO(string.Concat(new object[] { "Adjustments[", num5, "].SerialNumber=", str9 }));
                    // The added/removed value applies only in version 0, and only for the exact
                    // strings "Added" or "Removed". Other casings or values add nothing beyond the
                    // SerialNumber entry.
                    if ((this.d(str10) && (GetApiVersion() == 0)))
                    {
                        if (str10.Equals("Added"))
                        {
                            request.wO(string.Concat(new object[] { "Adjustments[", num5, "].AddSerialNumber=", str9 }));
                        }
                        else if (str10.Equals("Removed"))
                        {
                            request.wO(string.Concat(new object[] { "Adjustments[", num5, "].RemoveSerialNumber=", str9 }));
                        }
                    }
                }
                // Site-location id and name are checked independently, so both are written when
                // both pass d.
                if (this.d(str11))
                {
                    request.wO(string.Concat(new object[] { "Adjustments[", num5, "].InventorySiteLocationId=", str11 }));
                }
                if (this.d(str12))
                {
                    request.wO(string.Concat(new object[] { "Adjustments[", num5, "].InventorySiteLocationName=", str12 }));
                }
            }
            // Runs only for version 1, and only when "deleteabsentlines" holds a value that
            // contains "invoicelineitems" after ToLower.
            if (((GetApiVersion() == 1) && !StringHelper2.No(context.DZ("deleteabsentlines"))))
            {
                string str21 = context.DZ("deleteabsentlines").ToLower();
                if (str21.Contains("invoicelineitems"))
                {
                    num4 = 0;
                    while (num4 < strArray.Length)
                    {
                        string str22 = strArray[num4];
                        // Prefixing str with a comma bounds every id, including the first, by
                        // commas. For example, with str = "12,15," the id "1" is searched as ",1,"
                        // in ",12,15," and is not found, while "12" is found.
                        if ((("," + str).IndexOf("," + str22 + ",") == -1))
                        {
                            // Each unmatched id from the snapshot is looked up again among the
                            // current entries. request.g(i) is called on the first index whose
                            // request.t value equals it.
                            for (int i = 0; (i < request.O()); i++)
                            {
                                if (str22.Equals(request.t(i)))
                                {
                                    request.g(i);
                                    break;
                                }
                            }
                        }
                        num4++;
                    }
                }
            }
            // Throws only when num2 was nonzero and request.O() is 0 at the end; for example, num2
            // = 1 with a final count of 0 throws, while num2 = 0 never does.
            if (((GetApiVersion() == 1) && ((request.O() == 0) && (num2 != 0))))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.", new object[0]);
            }
        }

        /// <summary>
        /// When fields.l() is 0, every group is written; otherwise a group is written only when its
        /// tag is in fields. Grouped tags such as AccountRef, ClassRef and CustomerRef write both
        /// the id key and the name key.
        /// </summary>
        private void WriteHeaderFields(RequestContext context, InvoiceRequestEnvelope request, StringSet<string> fields)
        {
            int num = fields.l();
            if (((num == 0) || fields.Contains("TxnID")))
            {
                context.yw("id", request.z());
            }
            if (((num == 0) || fields.Contains("RefNumber")))
            {
                context.yw("referencenumber", request.Sf());
            }
            if (((num == 0) || fields.Contains("AccountRef")))
            {
                context.yw("accountid", request.f());
                context.yw("account", request.d());
            }
            if (((num == 0) || fields.Contains("ClassRef")))
            {
                context.yw("classid", request.n());
                context.yw("class", request.u());
            }
            if (((num == 0) || fields.Contains("CustomerRef")))
            {
                context.yw("customerid", request.h());
                context.yw("customername", request.K());
            }
            if (((num == 0) || fields.Contains("Memo")))
            {
                context.yw("memo", request.P());
            }
            // Date, TimeCreated and TimeModified are skipped when StringHelper2.No holds for their
            // value, while the other keys are written whatever the envelope returns.
            if ((((num == 0) || fields.Contains("TxnDate")) && !StringHelper2.No(request.SS())))
            {
                context.yw("date", request.SS());
            }
            if (((num == 0) || fields.Contains("InventorySiteRef")))
            {
                context.yw("inventorysiteid", request.wO("InventorySiteId"));
                context.yw("inventorysite", request.wO("InventorySiteName"));
            }
            if ((((num == 0) || fields.Contains("TimeCreated")) && !StringHelper2.No(request.wO("TimeCreated"))))
            {
                context.yw("timecreated", request.wO("TimeCreated"));
            }
            if ((((num == 0) || fields.Contains("TimeModified")) && !StringHelper2.No(request.wO("TimeModified"))))
            {
                context.yw("timemodified", request.wO("TimeModified"));
            }
            if (((num == 0) || fields.Contains("EditSequence")))
            {
                context.yw("editsequence", request.wO("EditSequence"));
            }
            if (((num == 0) || fields.Contains("InventoryAdjustmentLineRet")))
            {
                int num2 = request.O();
                // itemcount is written as text. ItemAggregate is written only when
                // StringHelper2.sT holds for "IncludeLineItems" with false as its second argument
                // and request.O() is above 0.
                context.yw("itemcount", num2 + "");
            }
            if ((((num == 0) || fields.Contains("InventoryAdjustmentLineRet")) && StringHelper2.sT(context.DZ("IncludeLineItems"), false) && (request.O() > 0)))
            {
                context.yw("ItemAggregate", this.VE(request.l(), "InventoryAdjustmentLineRet"));
            }
        }

        /// <summary>
        /// num is the output index. With rowPerLineItem it stays 0, and each line is followed by
        /// the header fields, "rows@next" and context.FI(), so 3 lines make 3 FI calls. Otherwise
        /// it counts 0, 1, 2 alongside i, and FI is left to the caller.
        /// </summary>
        private void WriteLineItems(RequestContext context, InvoiceRequestEnvelope request, bool rowPerLineItem, string nextRow, StringSet<string> fields)
        {
            int num = -1;
            for (int i = 0; (i < request.O()); i++)
            {
                if (rowPerLineItem)
                {
                    num = 0;
                }
                else
                {
                    num++;
                }
                context.Xy("itemid", request.O(i), num);
                context.Xy("itemname", request.f(i), num);
                context.Xy("itemlineid", request.t(i), num);
                if (!StringHelper2.No(request.u(i)))
                {
                    context.Xy("itemnewquantity", request.u(i), num);
                }
                if (!StringHelper2.No(request.d(i)))
                {
                    context.Xy("itemnewvalue", request.d(i), num);
                }
                if (!StringHelper2.No(request.wS(i)))
                {
                    context.Xy("itemquantitydiff", request.wS(i), num);
                }
                if (!StringHelper2.No(request.ww(i)))
                {
                    context.Xy("itemvaluediff", request.ww(i), num);
                }
                // These Adjustments[i] names match those MapLineItems writes through wO, read back
                // by position i.
                context.Xy("itemlotnumber", request.wO("Adjustments[" + i + "].LotNumber"), num);
                context.Xy("itemserialnumber", request.wO("Adjustments[" + i + "].SerialNumber"), num);
                context.Xy("itemserialnumberaddedorremoved", request.wO("Adjustments[" + i + "].SerialNumberAddedOrRemoved"), num);
                context.Xy("iteminventorysitelocationid", request.wO("Adjustments[" + i + "].InventorySiteLocationId"), num);
                context.Xy("iteminventorysitelocationname", request.wO("Adjustments[" + i + "].InventorySiteLocationName"), num);
                // itemlinenumber is 1-based, so the first entry gets "1".
                context.Xy("itemlinenumber", (i + 1) + "", num);
                if (rowPerLineItem)
                {
                    this.WriteHeaderFields(context, request, fields);
                    context.yw("rows@next", nextRow);
                    context.FI();
                }
            }
        }

        /// <summary>
        /// Passes a new StringSet and, through WriteItemsFiltered, an empty nextRow down to
        /// WriteOutputItems.
        /// </summary>
        protected internal void WriteAllItems(RequestContext context, InvoiceRequestEnvelope request)
        {
            this.WriteItemsFiltered(context, request, new StringSet<string>());
        }

        protected internal void WriteItemsFiltered(RequestContext context, InvoiceRequestEnvelope request, StringSet<string> fields)
        {
            this.WriteOutputItems(context, request, "", fields);
        }

        /// <summary>
        /// Only the exact value "lineitem" for "outputitem" gives one row per line. Anything else,
        /// including no value, gives one row of header fields plus indexed lines, finished with a
        /// single "rows@next" and FI call. Any exception is rewrapped as a ProcessingException.
        /// </summary>
        protected internal void WriteOutputItems(RequestContext context, InvoiceRequestEnvelope request, string nextRow, StringSet<string> fields)
        {
            try
            {
                // Y with request.l() runs before either layout is written.
                this.Y(context, null, request.l());
                string str = context.DZ("outputitem");
                if ((!StringHelper2.No(str) && str.Equals("lineitem")))
                {
                    this.WriteLineItems(context, request, true, nextRow, fields);
                }
                else
                {
                    this.WriteHeaderFields(context, request, fields);
                    this.WriteLineItems(context, request, false, nextRow, fields);
                    context.yw("rows@next", nextRow);
                    context.FI();
                }
            }
            catch (Exception exception)
            {
                throw new ProcessingException(exception);
            }
        }
    }
}
