/*
 * Turns a request's named string values into calls on a ResponseBuilder for a QuickBooks item,
 * then reads the builder back into output columns. BuildItemRequest passes a numeric item type
 * code from 0 to 12 to f, copies scalar fields, and then edits one of two line-item lists. Which
 * list is used depends on whether f() returns 11. VF() picks between plain appending and per-row
 * ADD, UPDATE and DELETE handling. WriteResponseRows and its helpers write one item row, or one
 * row per line item, using the same type codes. AddCustomFields adds the custom-field name and
 * value pairs.
 */
using System;
using System.Security;
using System.ComponentModel;
namespace QuickBooksAdapter
{    internal class QbItemMapper : BaseRequestBuilder
    {

        /// <summary>
        /// Fills the builder from the request in a fixed order: type code first, then scalar
        /// fields, then line items. The order matters because the line-item stage reads f() back to
        /// choose the list to edit. If no type is given, f() returns whatever value the builder
        /// already held. Any exception thrown anywhere in the body, including the explicit
        /// bad-request error for unit of measure, reaches the caller as a ProcessingException
        /// wrapping the original.
        /// </summary>
        protected internal void BuildItemRequest(RequestContext context, ResponseBuilder builder)
        {
            try
            {
                // The type name is turned into the numeric code that WriteItemRow's switch turns
                // back into a display name. Both tables must keep the same number for each name,
                // or a read-back item reports the wrong type. The key is read twice, once for the
                // No test and once for lowercasing.
                if (StringHelper2.No(context.DZ("type")) == false)
                {
                    // Lowercasing makes the match case-insensitive. For example, "SalesTaxGroup"
                    // becomes "salestaxgroup" and reaches code 11, while the compare strings below
                    // are all lowercase literals.
                    String type = context.DZ("type").ToLower();
                    if (type != null)
                    {
                        // Each level of this chain tests one name and passes a fixed code to f.
                        // For example, "inventory" fails the "unknown" and "service" tests and
                        // passes 2.
                        if (type.Equals("unknown") == true)
                        {
                            builder.f(0);
                        }
                        else
                        {
                            if (type.Equals("service") == true)
                            {
                                builder.f(1);
                            }
                            else
                            {
                                if (type.Equals("inventory") == true)
                                {
                                    builder.f(2);
                                }
                                else
                                {
                                    if (type.Equals("noninventory") == true)
                                    {
                                        builder.f(3);
                                    }
                                    else
                                    {
                                        if (type.Equals("payment") == true)
                                        {
                                            builder.f(4);
                                        }
                                        else
                                        {
                                            if (type.Equals("discount") == true)
                                            {
                                                builder.f(5);
                                            }
                                            else
                                            {
                                                if (type.Equals("salestax") == true)
                                                {
                                                    builder.f(6);
                                                }
                                                else
                                                {
                                                    if (type.Equals("subtotal") == true)
                                                    {
                                                        builder.f(7);
                                                    }
                                                    else
                                                    {
                                                        if (type.Equals("othercharge") == true)
                                                        {
                                                            builder.f(8);
                                                        }
                                                        else
                                                        {
                                                            if (type.Equals("inventoryassembly") == true)
                                                            {
                                                                builder.f(9);
                                                            }
                                                            else
                                                            {
                                                                if (type.Equals("group") == true)
                                                                {
                                                                    builder.f(10);
                                                                }
                                                                else
                                                                {
                                                                    if (type.Equals("salestaxgroup") == true)
                                                                    {
                                                                        builder.f(11);
                                                                    }
                                                                    else
                                                                    {
                                                                        // "fixedasset" is the last name tested. A value that
                                                                        // matches none of the thirteen names, such as
                                                                        // "asset", makes no call to f at all. That leaves
                                                                        // f() at its prior value for the line-item stage
                                                                        // below.
                                                                        if (type.Equals("fixedasset") == true)
                                                                        {
                                                                            builder.f(12);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The value is lowercased and appended after "IsActive=", so "TRUE" is sent as
                // "IsActive=true". Nothing checks that it is a boolean word.
                if (StringHelper2.No(context.DZ("isactive")) == false)
                {
                    builder.Ys("IsActive=" + context.DZ("isactive").ToLower());
                }

                if (StringHelper2.No(context.DZ("istaxincluded")) == false)
                {
                    // Unlike isactive, this value is normalised to a digit. When sT(value, false)
                    // returns true, the entry is "TaxIncluded=1"; any other result gives
                    // "TaxIncluded=0".
                    builder.Ys(StringHelper2.sT(context.DZ("istaxincluded"), false) == true ? "TaxIncluded=1" : "TaxIncluded=0");
                }

                // A barcode produces three entries. The value goes in BarCode.BarCodeValue, and
                // the two flags are always written as False regardless of other input.
                if (StringHelper2.No(context.DZ("barcode")) == false)
                {
                    builder.Ys("BarCode.BarCodeValue=" + context.DZ("barcode"));
                    builder.Ys("BarCode.AssignEvenIfUsed=False");
                    builder.Ys("BarCode.AllowOverride=False");
                }

                // From here on, most fields are tested only with != null rather than No. Any
                // non-null value is passed on, whatever No would report for it.
                if (context.DZ("name") != null)
                {
                    builder.x(context.DZ("name"));
                }

                if (context.DZ("description") != null)
                {
                    builder.q(context.DZ("description"));
                }

                if (context.DZ("parentname") != null)
                {
                    builder.m(context.DZ("parentname"));
                }

                if (context.DZ("parentid") != null)
                {
                    builder.t(context.DZ("parentid"));
                }

                if (context.DZ("account") != null)
                {
                    builder.Y(context.DZ("account"));
                }

                if (context.DZ("accountid") != null)
                {
                    builder.i(context.DZ("accountid"));
                }

                if (context.DZ("datesold") != null)
                {
                    builder.B(context.DZ("datesold"));
                }

                // Price and price percent go through BaseRequestBuilder.fB with the argument 5
                // before reaching the builder. totalvalue further down uses the argument 2
                // instead.
                if (context.DZ("price") != null)
                {
                    builder.Yi(BaseRequestBuilder.fB(context.DZ("price"), 5));
                }

                if (context.DZ("pricepercent") != null)
                {
                    builder.YY(BaseRequestBuilder.fB(context.DZ("pricepercent"), 5));
                }

                if (context.DZ("taxcode") != null)
                {
                    builder.YR(context.DZ("taxcode"));
                }

                if (context.DZ("taxcodeid") != null)
                {
                    builder.Yo(context.DZ("taxcodeid"));
                }

                // Several fields have no dedicated builder call. They are passed to Ys as literal
                // "Name=value" text, so the value is concatenated unchanged. For example, "TAX"
                // becomes "PurchaseTaxCodeName=TAX".
                if (context.DZ("purchasetaxcode") != null)
                {
                    builder.Ys("PurchaseTaxCodeName=" + context.DZ("purchasetaxcode"));
                }

                if (context.DZ("purchasetaxcodeid") != null)
                {
                    builder.Ys("PurchaseTaxCodeId=" + context.DZ("purchasetaxcodeid"));
                }

                if (context.DZ("purchasecost") != null)
                {
                    builder.Yk(context.DZ("purchasecost"));
                }

                if (context.DZ("purchasedate") != null)
                {
                    builder.Yp(context.DZ("purchasedate"));
                }

                if (context.DZ("purchasedescription") != null)
                {
                    builder.YE(context.DZ("purchasedescription"));
                }

                if (context.DZ("expenseaccount") != null)
                {
                    builder.Yu(context.DZ("expenseaccount"));
                }

                if (context.DZ("expenseaccountid") != null)
                {
                    builder.YD(context.DZ("expenseaccountid"));
                }

                if (context.DZ("preferredvendor") != null)
                {
                    builder.Yx(context.DZ("preferredvendor"));
                }

                if (context.DZ("preferredvendorid") != null)
                {
                    builder.Ya(context.DZ("preferredvendorid"));
                }

                // These two keys are matched with uppercase "COGS". A request using "cogsaccount"
                // is not picked up, because this class does not lowercase keys.
                if (context.DZ("COGSaccount") != null)
                {
                    builder.Yv(context.DZ("COGSaccount"));
                }

                if (context.DZ("COGSaccountid") != null)
                {
                    builder.Yq(context.DZ("COGSaccountid"));
                }

                if (context.DZ("assetaccount") != null)
                {
                    builder.YL(context.DZ("assetaccount"));
                }

                if (context.DZ("assetaccountid") != null)
                {
                    builder.YB(context.DZ("assetaccountid"));
                }

                if (context.DZ("quantityonhand") != null)
                {
                    // Quantity on hand and reorder point use fB with 5, the same as price.
                    builder.v(BaseRequestBuilder.fB(context.DZ("quantityonhand"), 5));
                }

                if (context.DZ("reorderpoint") != null)
                {
                    builder.E(BaseRequestBuilder.fB(context.DZ("reorderpoint"), 5));
                }

                if (context.DZ("inventorydate") != null)
                {
                    builder.Ys("InventoryDate=" + context.DZ("inventorydate"));
                }

                if (context.DZ("partnumber") != null)
                {
                    builder.Ys("PartNumber=" + context.DZ("partnumber"));
                }

                if (context.DZ("paymentmethodname") != null)
                {
                    builder.Ys("PaymentMethodName=" + context.DZ("paymentmethodname"));
                }

                if (context.DZ("paymentmethodid") != null)
                {
                    builder.Ys("PaymentMethodId=" + context.DZ("paymentmethodid"));
                }

                if (context.DZ("taxrate") != null)
                {
                    // The tax rate is passed through fB with 5 before being concatenated. This
                    // differs from the surrounding Ys fields, which are sent exactly as given.
                    builder.Ys("TaxRate=" + BaseRequestBuilder.fB(context.DZ("taxrate"), 5));
                }

                if (context.DZ("taxvendorname") != null)
                {
                    builder.Ys("TaxVendorName=" + context.DZ("taxvendorname"));
                }

                if (context.DZ("taxvendorid") != null)
                {
                    builder.Ys("TaxVendorId=" + context.DZ("taxvendorid"));
                }

                if (context.DZ("specialitemtype") != null)
                {
                    builder.Ys("SpecialItemType=" + context.DZ("specialitemtype"));
                }

                if (context.DZ("assetacquiredas") != null)
                {
                    builder.Ys("AssetAcquiredAs=" + context.DZ("assetacquiredas"));
                }

                // This key is looked up in mixed case, matching the output column of the same name
                // in WriteItemRow.
                if (context.DZ("IsPrintItemsInGroup") != null)
                {
                    builder.Ys("IsPrintItemsInGroup=" + context.DZ("IsPrintItemsInGroup"));
                }

                if (context.DZ("vendororpayeename") != null)
                {
                    builder.Ys("VendorOrPayeeName=" + context.DZ("vendororpayeename"));
                }

                if (context.DZ("salesexpense") != null)
                {
                    builder.Ys("SalesExpense=" + context.DZ("salesexpense"));
                }

                if (context.DZ("assetdescription") != null)
                {
                    builder.Ys("AssetDescription=" + context.DZ("assetdescription"));
                }

                if (context.DZ("assetlocation") != null)
                {
                    builder.Ys("AssetLocation=" + context.DZ("assetlocation"));
                }

                if (context.DZ("assetponumber") != null)
                {
                    builder.Ys("AssetPONumber=" + context.DZ("assetponumber"));
                }

                if (context.DZ("assetserialnumber") != null)
                {
                    builder.Ys("AssetSerialNumber=" + context.DZ("assetserialnumber"));
                }

                if (context.DZ("assetwarrantyexpires") != null)
                {
                    builder.Ys("AssetWarrantyExpires=" + context.DZ("assetwarrantyexpires"));
                }

                if (context.DZ("assetnotes") != null)
                {
                    builder.Ys("AssetNotes=" + context.DZ("assetnotes"));
                }

                if (context.DZ("assetnumber") != null)
                {
                    builder.Ys("AssetNumber=" + context.DZ("assetnumber"));
                }

                if (context.DZ("assetcostbasis") != null)
                {
                    builder.Ys("AssetCostBasis=" + context.DZ("assetcostbasis"));
                }

                if (context.DZ("assetdepreciation") != null)
                {
                    builder.Ys("AssetDepreciation=" + context.DZ("assetdepreciation"));
                }

                if (context.DZ("assetbookvalue") != null)
                {
                    builder.Ys("AssetBookValue=" + context.DZ("assetbookvalue"));
                }

                if (context.DZ("unitofmeasure") != null)
                {
                    builder.Ys("UnitOfMeasureName=" + context.DZ("unitofmeasure"));
                }

                if (context.DZ("unitofmeasureid") != null)
                {
                    builder.Ys("UnitOfMeasureId=" + context.DZ("unitofmeasureid"));
                }

                if (context.DZ("totalvalue") != null)
                {
                    // totalvalue is the one numeric field here passed to fB with 2 rather than 5.
                    builder.u(BaseRequestBuilder.fB(context.DZ("totalvalue"), 2));
                }

                if (context.DZ("class") != null)
                {
                    // The class name and ID are sent as ClassRefName and ClassRefId. WriteItemRow
                    // reads back those same names into the class and classid columns.
                    builder.Ys("ClassRefName=" + context.DZ("class"));
                }

                if (context.DZ("classid") != null)
                {
                    builder.Ys("ClassRefId=" + context.DZ("classid"));
                }

                // The loop bound is the largest of the three per-row counts, so a row given only
                // by name or only by number still counts. For example, 2 ids, 3 names and 0
                // numbers give count 3.
                int idCount = context.DV("lineitemid");
                int nameCount = context.DV("lineitemname");
                int numberCount = context.DV("lineitemnumber");
                int count = idCount > nameCount ? idCount : nameCount;
                if (numberCount > count) count = numberCount;
                // The set stays null until the first DELETE row is seen. The deletion pass after
                // the loop then runs only when at least one row asked for it.
                StringSet<int> deleted = null;

                // Code 11 items keep their line items in a separate list, reached through dT, dX,
                // di, YN, O, f(idx, name) and YC. Every other code uses kd, kq, R, l, A, g and W.
                // Only this branch carries quantity and unit of measure.
                if (builder.f() != 11)
                {
                    // When VF() is 0, O() is called once before any row, and every row is then
                    // handled with kd(). No item_behavior value is consulted in that mode.
                    if (VF() == 0)
                    {
                        builder.O();
                    }

                    // Each pass reads index i of every per-row key. A key with fewer entries than
                    // count yields whatever yb returns for the missing index, and that value is
                    // then tested with No before use.
                    for (int i = 0; i < count; i++)
                    {
                        String lineitemid = context.yb("lineitemid", i);
                        String lineitemname = context.yb("lineitemname", i);
                        String lineitemquantity = context.yb("lineitemquantity", i);
                        String lineitemunitofmeasure = context.yb("lineitemunitofmeasure", i);
                        // sQ with default 0 turns a missing or unparsable number into 0. Zero is
                        // the signal to find the row by lineitemid instead of by position.
                        int lineitemnumber = StringHelper2.sQ(context.yb("lineitemnumber", i), 0);
                        String behavior = context.yb("item_behavior", i);
                        // The target index defaults to the request row's own position. It is only
                        // changed when an item_behavior rule below resolves a different one.
                        int idx = i;

                        if (VF() == 0)
                        {

                            // This call is made before the row's fields are set, so each request
                            // row is paired with one kd() call.
                            builder.kd();
                        }
                        else
                        {

                            // When VF() is 1, each row needs an item_behavior value. The
                            // comparisons are exact and case-sensitive, so "Delete" matches none
                            // of the three and the row keeps idx = i. Any other VF() value skips
                            // both branches and also uses idx = i.
                            if (VF() == 1)
                            {
                                if (behavior.Equals("DELETE") == true)
                                {
                                    if (deleted == null)
                                    {
                                        deleted = new StringSet<int>();
                                    }

                                    // lineitemnumber is 1-based, so a number of 3 targets index 2.
                                    // Without a positive number, the loop below compares R(j) with
                                    // lineitemid. The first match wins, and when nothing matches
                                    // idx stays at the row position i.
                                    if (lineitemnumber > 0)
                                    {
                                        idx = lineitemnumber - 1;
                                    }
                                    else
                                    {

                                        for (int j = 0; j < builder.kq(); j++)
                                        {
                                            if (builder.R(j).Equals(lineitemid) == true)
                                            {
                                                idx = j;
                                                break;
                                            }
                                        }
                                    }

                                    // Deletions are only recorded here and carried out after every
                                    // row is processed. As a result, index lookups for later rows
                                    // still see the list as it stood before any deletion. The
                                    // continue skips setting fields on a row that is being
                                    // deleted.
                                    deleted.Add(idx);
                                    continue;
                                }
                                else
                                {

                                    if (behavior.Equals("ADD") == true)
                                    {
                                        // The new row's index is the value kq() returned just
                                        // before kd() is called. For example, with 4 existing
                                        // entries the added row's fields are written at index 4.
                                        idx = builder.kq();

                                        builder.kd();
                                    }
                                    else
                                    {

                                        // UPDATE resolves its index exactly as DELETE does: by
                                        // 1-based number when positive, otherwise by matching
                                        // lineitemid against R(j). The fields below are then
                                        // written at that index.
                                        if (behavior.Equals("UPDATE") == true)
                                        {
                                            if (lineitemnumber > 0)
                                            {
                                                idx = lineitemnumber - 1;
                                            }
                                            else
                                            {

                                                for (int j = 0; j < builder.kq(); j++)
                                                {
                                                    if (builder.R(j).Equals(lineitemid) == true)
                                                    {
                                                        idx = j;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Each line field is written only when No reports false for it. Rows that
                        // give just a quantity update the quantity at idx and leave the id and
                        // name as they were.
                        if (StringHelper2.No(lineitemid) == false)
                        {
                            builder.l(idx, lineitemid);
                        }

                        if (StringHelper2.No(lineitemname) == false)
                        {
                            builder.A(idx, lineitemname);
                        }

                        if (StringHelper2.No(lineitemquantity) == false)
                        {
                            // Line quantities pass through fB with 5, like the item-level
                            // quantities.
                            builder.g(idx, BaseRequestBuilder.fB(lineitemquantity, 5));
                        }

                        if (StringHelper2.No(lineitemunitofmeasure) == false)
                        {
                            // Code 9 items reject a line unit of measure. The bad-request error
                            // thrown here is caught below and rethrown inside a
                            // ProcessingException. Rows processed before this one have already
                            // been written into the builder.
                            if (builder.f() == 9)
                            {
                                throw QueryErrorFactory.CreateBadRequest("500", "QuickBooks does not support setting the Unit Of Measure for an Inventory Assembly LineItem.");
                            }
                            else
                            {

                                // Unit of measure goes in as an indexed name, so idx 2 with "each"
                                // becomes "LineItems[2].UnitOfMeasure=each". WriteLineItems reads
                                // the same name back.
                                builder.Ys("LineItems[" + idx + "].UnitOfMeasure=" + lineitemunitofmeasure);
                            }
                        }
                    }

                    if (deleted != null)
                    {

                        // Sorting and then reversing gives descending order, so {1, 3} is handled
                        // as 3, then 1. If W shifts later entries down, this order keeps each
                        // lower index pointing at the entry it named.
                        deleted.Sort();
                        deleted.Reverse();

                        // Every recorded index is passed to W, including a row-position fallback
                        // taken when no lineitemid matched.
                        foreach (int idx in deleted)
                        {
                            builder.W(idx);
                        }
                    }
                }
                else
                {

                    // This is the code 11 counterpart of the VF() == 0 preparation above, using dT
                    // in place of O().
                    if (VF() == 0)
                    {
                        builder.dT();
                    }

                    // The group list loop reads only id, name, number and behavior. Quantity and
                    // unit-of-measure inputs are ignored for code 11 items.
                    for (int i = 0; i < count; i++)
                    {
                        String lineitemid = context.yb("lineitemid", i);
                        String lineitemname = context.yb("lineitemname", i);
                        int lineitemnumber = StringHelper2.sQ(context.yb("lineitemnumber", i), 0);
                        String behavior = context.yb("item_behavior", i);
                        int idx = i;

                        if (VF() == 0)
                        {

                            // In append mode, each request row pairs with one dX() call, mirroring
                            // kd() in the other branch.
                            builder.dX();
                        }
                        else
                        {

                            if (VF() == 1)
                            {
                                if (behavior.Equals("DELETE") == true)
                                {
                                    if (deleted == null)
                                    {
                                        deleted = new StringSet<int>();
                                    }

                                    // As in the other branch, a positive 1-based number sets the
                                    // index directly. Otherwise YN(j) is searched for lineitemid,
                                    // with the row position kept when there is no match.
                                    if (lineitemnumber > 0)
                                    {
                                        idx = lineitemnumber - 1;
                                    }
                                    else
                                    {

                                        for (int j = 0; j < builder.di(); j++)
                                        {
                                            if (builder.YN(j).Equals(lineitemid) == true)
                                            {
                                                idx = j;
                                                break;
                                            }
                                        }
                                    }

                                    // Group-list deletions are also deferred until every row has
                                    // been read, for the same reason as in the other branch.
                                    deleted.Add(idx);
                                    continue;
                                }
                                else
                                {

                                    if (behavior.Equals("ADD") == true)
                                    {
                                        // A new group row takes the index equal to di() read
                                        // before dX() is called.
                                        idx = builder.di();

                                        builder.dX();
                                    }
                                    else
                                    {

                                        if (behavior.Equals("UPDATE") == true)
                                        {
                                            if (lineitemnumber > 0)
                                            {
                                                idx = lineitemnumber - 1;
                                            }
                                            else
                                            {

                                                // The UPDATE lookup here uses di() and YN(j) in
                                                // place of kq() and R(j).
                                                for (int j = 0; j < builder.di(); j++)
                                                {
                                                    if (builder.YN(j).Equals(lineitemid) == true)
                                                    {
                                                        idx = j;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (StringHelper2.No(lineitemid) == false)
                        {
                            // For the group list, the id goes through the two-argument O. This is
                            // a different overload from the O() called once before the loop.
                            builder.O(idx, lineitemid);
                        }

                        if (StringHelper2.No(lineitemname) == false)
                        {
                            // The two-argument f writes a line name and is separate from the
                            // one-argument f used for the item type code.
                            builder.f(idx, lineitemname);
                        }
                    }

                    if (deleted != null)
                    {

                        // Descending order again, so YC receives the highest index first.
                        deleted.Sort();
                        deleted.Reverse();

                        foreach (int idx in deleted)
                        {
                            builder.YC(idx);
                        }
                    }
                }
            }

            catch (Exception e)
            {
                // Every failure, whether from lookups, parsing or the explicit bad-request error,
                // leaves this method as a ProcessingException with the original as its inner
                // exception.
                throw new ProcessingException(e);
            }
        }

        /// <summary>
        /// Appends the custom-field pairs read from the request. The IncludeRetElements entry is
        /// always added, even when no custom fields are given. It asks for ListID, EditSequence and
        /// DataExtRet to come back.
        /// </summary>
        protected internal void AddCustomFields(RequestContext context, ResponseBuilder builder)
        {
            int fieldCount = context.DV("customfield_name");
            // This flag records whether at least one pair was actually passed to t. The closing Yt
            // call depends on it, not on fieldCount.
            bool insertedRet = false;

            builder.Ys("IncludeRetElements=ListID,EditSequence,DataExtRet");

            // Yt(du()) is called before the loop only when at least one name slot exists, even if
            // every name later turns out to be skipped.
            if (fieldCount > 0)
            {
                builder.Yt(builder.du());
            }

            // For example, with two names where the second is blank, t is called once and Yt(du())
            // twice. With two blank names, Yt(du()) is called only once.
            for (int i = 0; i < fieldCount; i++)
            {
                String name = context.yb("customfield_name", i);

                if (StringHelper2.No(name) == false)
                {
                    String value = context.yb("customfield_value", i);
                    // A missing value is sent as an empty string, so a named field with no value
                    // is still passed to t.
                    value = value != null ? value : "";

                    builder.t(name, value);

                    insertedRet = true;
                }
            }

            if (insertedRet)
            {
                builder.Yt(builder.du());
            }
        }

        /// <summary>
        /// Writes the normal item response with an empty continuation value for rows@next.
        /// </summary>
        protected internal void WriteItemResponse(RequestContext context, ResponseBuilder builder)
        {
            WriteResponseRows(context, builder, "");
        }

        /// <summary>
        /// Y runs first with the ds() value. What follows depends on outputitem, and each response
        /// row is closed with context.FI(). rowsNext is written as rows@next on every row produced.
        /// </summary>
        protected internal void WriteResponseRows(RequestContext context, ResponseBuilder builder, String rowsNext)
        {
            try
            {

                Y(context, null, builder.ds());

                String outputitem = context.DZ("outputitem");
                // Only the exact lowercase value "lineitem" switches to one row per line item. Any
                // other value, or none, gives a single item row.
                if (StringHelper2.No(outputitem) == false && outputitem.Equals("lineitem") == true)
                {

                    // In this mode, WriteLineItems writes the full item columns into each row
                    // itself. That is why WriteItemRow is not called here first.
                    WriteLineItems(context, builder, true, rowsNext);
                }
                else
                {

                    // The item columns are written first, then line items as indexed columns on
                    // the same row. The row is then closed by FI.
                    WriteItemRow(context, builder);

                    // With lineItemRows false, every line item is written, blank ids included, at
                    // row positions 0, 1, 2 and so on. No lineitemnumber column is written.
                    WriteLineItems(context, builder, false, rowsNext);

                    context.yw("rows@next", rowsNext);

                    context.FI();
                }
            }

            catch (Exception e)
            {
                // Like BuildItemRequest, any failure while writing rows is rethrown inside a
                // ProcessingException.
                throw new ProcessingException(e);
            }
        }

        /// <summary>
        /// Copies the item's values from the builder into output columns in a fixed order. It ends
        /// with A on the ds() value. WriteLineItems calls this once for every line-item row, so its
        /// columns repeat on each of those rows.
        /// </summary>
        private void WriteItemRow(RequestContext context, ResponseBuilder builder)
        {
            context.yw("id", builder.du());
            context.yw("parentname", builder.ku());
            context.yw("parentid", builder.ks());
            context.yw("name", builder.B());
            context.yw("fullname", builder.Ys("FullName"));
            context.yw("description", builder.u());

            // This is the reverse of the name-to-code chain in BuildItemRequest. A code outside 0
            // to 12 writes no type column at all.
            switch (builder.f())
            {
                case 0:
                    context.yw("type", "Unknown");
                    break;
                case 1:
                    context.yw("type", "Service");
                    break;
                case 2:
                    context.yw("type", "Inventory");
                    break;
                case 3:
                    context.yw("type", "NonInventory");
                    break;
                case 4:
                    context.yw("type", "Payment");
                    break;
                case 5:
                    context.yw("type", "Discount");
                    break;
                case 6:
                    context.yw("type", "SalesTax");
                    break;
                case 7:
                    context.yw("type", "SubTotal");
                    break;
                case 8:
                    context.yw("type", "OtherCharge");
                    break;
                case 9:
                    context.yw("type", "InventoryAssembly");
                    break;
                case 10:
                    context.yw("type", "Group");
                    break;
                case 11:
                    context.yw("type", "SalesTaxGroup");
                    break;
                case 12:
                    context.yw("type", "FixedAsset");
                    break;
            }

            // Price is written only when No reports false for kW(). The ?? "" turns a null into an
            // empty string.
            if (StringHelper2.No(builder.kW()) == false)
            {
                context.yw("price", builder.kW() ?? "");
            }

            if (StringHelper2.No(builder.s()) == false)
            {
                context.yw("datesold", builder.s());
            }

            // These account, tax code and purchase tax code columns are written unconditionally,
            // whatever value the builder returns.
            context.yw("account", builder.q());
            context.yw("accountid", builder.d());
            context.yw("taxcode", builder.dj());
            context.yw("taxcodeid", builder.dW());
            context.yw("purchasetaxcode", builder.Ys("PurchaseTaxCodeName"));
            context.yw("purchasetaxcodeid", builder.Ys("PurchaseTaxCodeId"));

            // IsActive comes back as a digit and is turned into a word: "0" gives "false" and "1"
            // gives "true". Any other value is copied as it is, or as "" when null.
            if (builder.Ys("IsActive").Equals("0") == true)
            {
                context.yw("isactive", "false");
            }
            else
            {
                if (builder.Ys("IsActive").Equals("1") == true)
                {
                    context.yw("isactive", "true");
                }
                else
                {
                    context.yw("isactive", builder.Ys("IsActive") ?? "");
                }
            }

            context.yw("barcode", builder.Ys("BarCodeValue"));
            // Unlike isactive, TaxIncluded is copied without turning "1" or "0" into a word.
            context.yw("istaxincluded", builder.Ys("TaxIncluded") ?? "");

            // averagecost has no input key. It is read only from InventoryAverageCost.
            if (StringHelper2.No(builder.Ys("InventoryAverageCost")) == false)
            {
                context.yw("averagecost", builder.Ys("InventoryAverageCost") ?? "");
            }

            if (StringHelper2.No(builder.dk()) == false)
            {
                context.yw("purchasecost", builder.dk());
            }

            if (StringHelper2.No(builder.dd()) == false)
            {
                context.yw("purchasedate", builder.dd());
            }

            context.yw("purchasedescription", builder.dC());
            context.yw("assetaccount", builder.kf());
            context.yw("assetaccountid", builder.kB());
            context.yw("COGSaccount", builder.dV());
            context.yw("COGSaccountid", builder.kO());
            context.yw("expenseaccount", builder.dp());
            context.yw("expenseaccountid", builder.dM());
            context.yw("preferredvendor", builder.da());
            context.yw("preferredvendorid", builder.dr());

            // Numeric inventory columns are written only when No reports false. This keeps them
            // out of the row when the builder has no value for them.
            if (StringHelper2.No(builder.W()) == false)
            {
                context.yw("quantityonhand", builder.W());
            }

            if (StringHelper2.No(builder.i()) == false)
            {
                context.yw("reorderpoint", builder.i());
            }

            if (StringHelper2.No(builder.ki()) == false)
            {
                context.yw("pricepercent", builder.ki());
            }

            if (StringHelper2.No(builder.Ys("InventoryQuantityOnOrder")) == false)
            {
                // These two order quantities are output-only. BuildItemRequest sends no matching
                // entries.
                context.yw("quantityonorder", builder.Ys("InventoryQuantityOnOrder"));
            }

            if (StringHelper2.No(builder.Ys("InventoryQuantityOnSalesOrder")) == false)
            {
                context.yw("quantityonsalesorder", builder.Ys("InventoryQuantityOnSalesOrder"));
            }

            if (StringHelper2.No(builder.Ys("InventoryDate")) == false)
            {
                context.yw("inventorydate", builder.Ys("InventoryDate"));
            }

            context.yw("partnumber", builder.Ys("PartNumber"));
            context.yw("paymentmethodname", builder.Ys("PaymentMethodName"));
            context.yw("paymentmethodid", builder.Ys("PaymentMethodId"));

            if (StringHelper2.No(builder.Ys("TaxRate")) == false)
            {
                context.yw("taxrate", builder.Ys("TaxRate"));
            }

            context.yw("taxvendorname", builder.Ys("TaxVendorName"));
            context.yw("taxvendorid", builder.Ys("TaxVendorId"));
            context.yw("specialitemtype", builder.Ys("SpecialItemType"));
            context.yw("assetacquiredas", builder.Ys("AssetAcquiredAs"));
            context.yw("vendororpayeename", builder.Ys("VendorOrPayeeName"));

            if (StringHelper2.No(builder.Ys("SalesExpense")) == false)
            {
                context.yw("salesexpense", builder.Ys("SalesExpense"));
            }

            // This uses the same digit-to-word mapping as IsActive: "0" gives "false", "1" gives
            // "true", and anything else is copied or becomes "".
            if (builder.Ys("IsPrintItemsInGroup").Equals("0") == true)
            {
                context.yw("IsPrintItemsInGroup", "false");
            }
            else
            {
                if (builder.Ys("IsPrintItemsInGroup").Equals("1") == true)
                {
                    context.yw("IsPrintItemsInGroup", "true");
                }
                else
                {
                    context.yw("IsPrintItemsInGroup", builder.Ys("IsPrintItemsInGroup") ?? "");
                }
            }

            context.yw("assetdescription", builder.Ys("AssetDescription"));
            context.yw("assetlocation", builder.Ys("AssetLocation"));
            context.yw("assetponumber", builder.Ys("AssetPONumber"));
            context.yw("assetserialnumber", builder.Ys("AssetSerialNumber"));

            if (StringHelper2.No(builder.Ys("AssetWarrantyExpires")) == false)
            {
                context.yw("assetwarrantyexpires", builder.Ys("AssetWarrantyExpires"));
            }

            context.yw("assetnotes", builder.Ys("AssetNotes"));

            if (StringHelper2.No(builder.Ys("AssetNumber")) == false)
            {
                context.yw("assetnumber", builder.Ys("AssetNumber"));
            }

            if (StringHelper2.No(builder.Ys("AssetCostBasis")) == false)
            {
                context.yw("assetcostbasis", builder.Ys("AssetCostBasis"));
            }

            if (StringHelper2.No(builder.Ys("AssetDepreciation")) == false)
            {
                context.yw("assetdepreciation", builder.Ys("AssetDepreciation"));
            }

            if (StringHelper2.No(builder.Ys("AssetBookValue")) == false)
            {
                context.yw("assetbookvalue", builder.Ys("AssetBookValue"));
            }

            context.yw("unitofmeasure", builder.Ys("UnitOfMeasureName"));
            context.yw("unitofmeasureid", builder.Ys("UnitOfMeasureId"));
            // EditSequence is among the elements requested by the IncludeRetElements entry in
            // AddCustomFields.
            context.yw("editsequence", builder.Ys("EditSequence"));
            context.yw("sublevel", builder.Ys("Sublevel"));

            // The creation and modification times are output-only and are written only when No
            // reports false.
            if (StringHelper2.No(builder.Ys("TimeCreated")) == false)
            {
                context.yw("timecreated", builder.Ys("TimeCreated"));
            }

            if (StringHelper2.No(builder.Ys("TimeModified")) == false)
            {
                context.yw("timemodified", builder.Ys("TimeModified"));
            }

            context.yw("class", builder.Ys("ClassRefName"));
            context.yw("classid", builder.Ys("ClassRefId"));

            int itemCount = builder.f() == 11 ? builder.di() : builder.kq();
            // The itemcount column counts the list that matches the item's type, so a code 11
            // item uses di.
            context.yw("itemcount", itemCount.ToString());

            // A is the last call, made after every column has been written for this row.
            A(context, builder.ds());
        }

        /// <summary>
        /// Writes line items either as indexed columns on one row (lineItemRows false) or as
        /// separate rows (true). It picks the list by the same f() == 11 test that BuildItemRequest
        /// uses.
        /// </summary>
        private void WriteLineItems(RequestContext context, ResponseBuilder builder, bool lineItemRows, String rowsNext)
        {
            // Starting at -1 lets the first increment in column mode yield row 0. In row mode,
            // each line item resets it to 0 instead.
            int row = -1;

            if (builder.f() == 11)
            {
                for (int i = 0; i < builder.di(); i++)
                {
                    // In row mode every line item is written at index 0 of a fresh output row. In
                    // column mode the index advances with each line item.
                    if (lineItemRows == true)
                    {
                        row = 0;
                    }
                    else
                    {
                        row++;
                    }

                    String lineitemid = builder.YN(i);

                    // Row mode skips line items whose id No reports true for, but column mode
                    // writes every one. For example, with three items and a blank second id, row
                    // mode emits two rows numbered 1 and 3.
                    if (StringHelper2.No(lineitemid) == false || lineItemRows == false)
                    {
                        context.Xy("lineitemid", lineitemid, row);
                        context.Xy("lineitemname", builder.Yh(i), row);

                        if (lineItemRows == true)
                        {
                            // The full item columns are written again for each line-item row. The
                            // line number written is the 1-based list position, so skipped items
                            // leave gaps.
                            WriteItemRow(context, builder);
                            context.Xy("lineitemnumber", (i + 1).ToString(), row);
                            context.yw("rows@next", rowsNext);
                            context.FI();
                        }
                    }
                }
            }
            else
            {
                // This is the non-group list. It adds quantity and unit of measure to the columns
                // written for each line item.
                for (int i = 0; i < builder.kq(); i++)
                {
                    if (lineItemRows == true)
                    {
                        row = 0;
                    }
                    else
                    {
                        row++;
                    }

                    // The line id here comes from R(i), the same accessor that BuildItemRequest
                    // searches for UPDATE and DELETE matches.
                    String lineitemid = builder.R(i);

                    if (StringHelper2.No(lineitemid) == false || lineItemRows == false)
                    {
                        context.Xy("lineitemid", lineitemid, row);
                        context.Xy("lineitemname", builder.h(i), row);
                        context.Xy("lineitemquantity", builder.s(i), row);
                        // The unit of measure is read back under the same indexed name
                        // BuildItemRequest writes, for example "LineItems[0].UnitOfMeasure".
                        context.Xy("lineitemunitofmeasure", builder.Ys("LineItems[" + i + "].UnitOfMeasure"), row);

                        if (lineItemRows == true)
                        {
                            // WriteItemRow runs after the line columns are set at row 0 and before
                            // lineitemnumber is added. The number is still written before FI
                            // closes the row.
                            WriteItemRow(context, builder);
                            context.Xy("lineitemnumber", (i + 1).ToString(), row);
                            context.yw("rows@next", rowsNext);
                            context.FI();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Markup listing input names with descriptions, and for some of them allowed values. The
        /// names ending in # are the ones this class reads per index with yb: the line-item fields
        /// and item_behavior.
        /// </summary>
        public static string RequestSpec = "<input name=isactive                  desc='Boolean indicating whether this item is active or not.' /><input name=istaxincluded             desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/><input name=parentname                desc='The Parent name of the item if this item is a subitem.'/><input name=datesold                  desc='Indicates Date asset was sold.'/><input name=totalvalue                desc='The total value of this inventory item.'/><input name=pricepercent              desc='A price percent for this item.'/><input name=description               desc='A description of the item.'/><input name=price                     desc='The price for the item. Enter in the form of dollars and cents (i.e. 1.00).'/><input name=taxcode                   desc='Whether this item is taxable (TAX or NON).'/><input name=taxcodeid                 desc='Whether this item is taxable (TAX or NON).'/><input name=purchasetaxcode           desc='This is a reference to a purchase tax code predefined within QuickBooks. Only available in international versions of QuickBooks.'/><input name=purchasetaxcodeid         desc='This is a reference to a purchase tax code predefined within QuickBooks. Only available in international versions of QuickBooks.'/><input name=purchasecost              desc='Purchase cost for this item. Enter in the form of dollars and cents (i.e. 1.00).'/><input name=purchasedescription       desc='Purchase description for this item.'/><input name=purchasedate              desc='Indicates Date asset was purchased.'/><input name=expenseaccount            desc='Expense account for this item.'/><input name=preferredvendor           desc='Preferred vendor for this item.'/><input name=quantityonhand            desc='Quantity in stock for this item (if this is an inventory item).'/><input name=reorderpoint              desc='Quantity that the user will get reminded to reorder this item (if this is an inventory item).'/><input name=partnumber                desc='The manufacturer&apos;s Part Number for the Item. This property requires QBXML Version 7.0 or higher and is only applicable to Inventory and Non-Inventory item types.'/><input name=inventorydate             desc='The date when the item was converted into an inventory item.'/><input name=paymentmethodname         desc='The method of payment, i.e., Check, Credit Card, etc.'/><input name=paymentmethodid           desc='The method of payment, i.e., Check, Credit Card, etc.'/><input name=taxrate                   desc='The percentage rate of tax.'/><input name=taxvendorname             desc='The VENDOR or tax agency to whom taxes are due.'/><input name=taxvendorid               desc='The VENDOR or tax agency to whom taxes are due.'/><input name=specialitemtype           desc='The type of the item when Item Type is Unknown. Calling Add on such an item will result in an error, however Get or GetByName can get any item without causing an error.'/><input name=assetacquiredas           desc='Indicates whether this item was new or used when the business acquired it. If AssetAcquiredAs is left blank, it will not be sent in the request.' values='New,Old'/><input name=barcode                   desc='The barcode value for an item.'<input name=IsPrintItemsInGroup       desc='If true, a list of this group&apos;s individual items their amounts will appear on printed forms.'<input name=vendororpayeename         desc='Name of the vendor from whom this asset was purchased.'/><input name=salesexpense              desc='Any expenses that were incurred during the sale of a fixed asset. This is only applicable if the asset has been sold. '/><input name=assetdescription          desc='Description of the asset.'/><input name=assetlocation             desc='Where the asset is located or has been placed into service.'/><input name=assetponumber             desc='The purchase order number associated with this asset.'/><input name=assetserialnumber         desc='The serial number of the asset.'/><input name=assetwarrantyexpires      desc='The date when the warranty for this asset expires.'/><input name=assetnotes                desc='Additional information about the asset.'/><input name=assetnumber               desc='The number used by the QuickBooks Fixed Asset Manager to identify this asset.'/><input name=assetcostbasis            desc='The total cost of the fixed asset. This can include the cost of improvements or repairs. This amount is used to figure depreciation.'/><input name=assetdepreciation          desc='The amount the fixed asset has lost in value since it was purchased, as of the end of the year.'/><input name=assetbookvalue            desc='A reasonable estimate of the sales value of the fixed asset, as of the end of the year.'/><input name=unitofmeasure             desc='Name of the units that the item is measured in. Requires QBXML Version 7.0 or higher.'/><input name=unitofmeasureid           desc='Id of the units that the item is measured in. Requires QBXML Version 7.0 or higher.'/><input name=class                     desc='A reference to the class of item.'/><input name=classid                   desc='A reference to the class of item.'/><input name=lineitemnumber#           desc='Number of the Line Item.' /><input name=lineitemid#               desc='Id of the Line Item.' /><input name=lineitemname#             desc='Name of the Line Item.' /><input name=lineitemquantity#         desc='Quantity of the Line Item indicated by ItemName or ItemId.' /><input name=lineitemunitofmeasure#    desc='UnitOfMeasure of the Line Item indicated by ItemName or ItemId.' /><input name=item_behavior#            desc='The behavior for the Line Item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>";
        /// <summary>
        /// Markup listing the output column names with descriptions, ending with
        /// BaseRequestBuilder.H appended. The names ending in # are the per-index line-item columns
        /// written by WriteLineItems.
        /// </summary>
        public static string ResponseSpec = "<output name=id                         desc='The item ID.'/><output name=parentname               desc='The parent name of the item if this item is a subitem.'/><output name=name                     desc='The name of the item.'/><output name=fullname                 desc='Full item name (i.e parentname:name if this item is a subitem).'/><output name=type                     desc='The type of item.'/><output name=isactive                 desc='Whether this item is active or not.'/><output name=istaxincluded            desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/><output name=datesold                 desc='Indicates Date asset was sold.'/><output name=pricepercent             desc='A price percent for this item.'/><output name=description              desc='A description of the item.'/><output name=price                    desc='The price for the item.'/><output name=account                  desc='Account name this item is associated with.'/><output name=barcode                  desc='The barcode value for an item.'<output name=taxcode                  desc='This is a reference to a sales tax code predefined within QuickBooks.'/><output name=taxcodeid                desc='This is a reference to a sales tax code predefined within QuickBooks.'/><output name=purchasetaxcode          desc='This is a reference to a purchase tax code predefined within QuickBooks. Only available in international versions of QuickBooks.'/><output name=purchasetaxcodeid        desc='This is a reference to a purchase tax code predefined within QuickBooks. Only available in international versions of QuickBooks.'/><output name=averagecost              desc='The average purchase cost for this inventory item.'/><output name=purchasecost             desc='Purchase cost for this item.'/><output name=purchasedescription      desc='Purchase description for this item.'/><output name=purchasedate             desc='Indicates Date asset was purchased.'/><output name=assetaccount             desc='Inventory asset account for this item if it is an inventory item.'/><output name=COGSaccount              desc='Cost of Goods Sold account for this item.'/><output name=expenseaccount           desc='Expense account for this item.'/><output name=preferredvendor          desc='Preferred vendor for this item.'/><output name=quantityonhand           desc='Quantity in stock for this inventory item.'/><output name=reorderpoint             desc='Quantity that the user will get reminded to reorder this inventory item.'/><output name=partnumber               desc='The manufacturer&apos;s Part Number for the Item. This property requires QBXML Version 7.0 or higher and is only applicable to Inventory and Non-Inventory item types.'/><output name=quantityonorder          desc='The number of these items that have been ordered from vendors, but not received.'/><output name=quantityonsalesorder     desc='The number of these items that have been ordered by customers, but not delivered.'/><output name=inventorydate            desc='The date when the item was converted into an inventory item.'/><output name=paymentmethodname        desc='The method of payment, i.e., Check, Credit Card, etc.'/><output name=paymentmethodid          desc='The method of payment, i.e., Check, Credit Card, etc.'/><output name=taxrate                  desc='The percentage rate of tax.'/><output name=taxvendorname            desc='The VENDOR or tax agency to whom taxes are due.'/><output name=taxvendorid              desc='The VENDOR or tax agency to whom taxes are due.'/><output name=specialitemtype          desc='The type of the item when Item Type is Unknown. Calling Add on such an item will result in an error, however Get or GetByName can get any item without causing an error.'/><output name=assetacquiredas          desc='Indicates whether this item was new or used when the business acquired it. If AssetAcquiredAs is left blank, it will not be sent in the request.' values='New,Old'/><output name=IsPrintItemsInGroup      desc='If true, a list of this group&apos;s individual items their amounts will appear on printed forms.'<output name=vendororpayeename        desc='Name of the vendor from whom this asset was purchased.'/><output name=salesexpense             desc='Any expenses that were incurred during the sale of a fixed asset. This is only applicable if the asset has been sold. '/><output name=assetdescription         desc='Description of the asset.'/><output name=assetlocation            desc='Where the asset is located or has been placed into service.'/><output name=assetponumber            desc='The purchase order number associated with this asset.'/><output name=assetserialnumber        desc='The serial number of the asset.'/><output name=assetwarrantyexpires     desc='The date when the warranty for this asset expires.'/><output name=assetnotes               desc='Additional information about the asset.'/><output name=assetnumber              desc='The number used by the QuickBooks Fixed Asset Manager to identify this asset.'/><output name=assetcostbasis           desc='The total cost of the fixed asset. This can include the cost of improvements or repairs. This amount is used to figure depreciation.'/><output name=assetdepreciation        desc='The amount the fixed asset has lost in value since it was purchased, as of the end of the year.'/><output name=assetbookvalue           desc='A reasonable estimate of the sales value of the fixed asset, as of the end of the year.'/><output name=unitofmeasure            desc='Name of the units that the item is measured in. Requires QBXML Version 7.0 or higher.'/><output name=unitofmeasureid          desc='Id of the units that the item is measured in. Requires QBXML Version 7.0 or higher.'/><output name=timecreated              desc='The time the item was created.'/><output name=timemodified             desc='The time the item was modified.'/><output name=sublevel                 desc='The number of ancestors this Item has.'/><output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/><output name=itemcount                desc='The number of line items associated with the item.' /><output name=class                    desc='A reference to the class of transaction.'/><output name=classid                  desc='A reference to the class of transaction.'/><output name=lineitemnumber#           desc='Number of the Line Item.' /><output name=lineitemid#              desc='Id of the Line Item.' /><output name=lineitemname#            desc='Name of the Line Item.' /><output name=lineitemquantity#        desc='Quantity of the Line Item indicated by ItemName or ItemId.' /><output name=lineitemunitofmeasure#   desc='UnitOfMeasure of the Line Item indicated by ItemName or ItemId.' />" + BaseRequestBuilder.H;

    }
}
