/*
 * Copies named inputs from a RequestContext onto a ChargeQueryRequest, and copies the request's
 * header, item lines and expense lines back into the context as outputs; it also holds schema
 * strings that declare those inputs and outputs. ApplyAccountFields sets the header values and
 * then runs ApplyItemLines and ApplyExpenseLines. Those two read per-row inputs by row index and
 * address request lines by position. VF() picks the line strategy: at 1 each row carries a
 * behavior and adds, edits or deletes a line found by its line id, with an optional pass over
 * lines no row named; at 0 each row is written at its own row index. WriteOutputRows uses the
 * "outputitem" input to choose between one output group per line and one combined set, and the
 * header writer honours an optional set of wanted element names.
 */
using System;
using System.Web;
using System.Data.Common;
using QuickBooksAdapter;

namespace QuickBooksAdapter
{
  /// <summary>
  /// Keeps no instance fields, so all per-call state lives in the RequestContext and
  /// ChargeQueryRequest passed to each method.
  /// </summary>
  internal class TransactionXmlBuilder : BaseRequestBuilder
  {
    /// <summary>
    /// Names ending in "#" are the ones ApplyItemLines reads per row through context.yb. itemlineid
    /// and item_behavior are declared only when VF() returns 1, which is also the case in which
    /// ApplyItemLines requires item_behavior on every row.
    /// </summary>
    protected internal virtual string ItemInputFields()
    {
      string fields = "<input name=itemname#     " +
  "\t\t\t\t    desc='The name of the kind of item.' />" +
  "<input name=itemid#     " +
  "\t\t\t\t            desc='The id of the kind of item.' />" +
  "<input name=itemgroup#     " +
  "\t\t\t\t        desc='The name of the group of line items.' />" +
  "<input name=itemgroupid#     " +
  "\t\t\t\t      desc='The id of the group of line items.' />" +
  "<input name=itemdescription#     " +
  "\t\t\t    desc='A description of the item.' />" +
  "<input name=itemquantity#     " +
  "\t\t\t\t      desc='The quantity of items or item group.' />" +
  "<input name=itemtaxcode#     " +
  "\t\t\t        desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' />" +
  "<input name=itemtaxcodeid#     " +
  "\t\t\t\t    desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' />" +
  "<input name=itemamount#     " +
  "\t\t\t\t        desc='The total amount of this item.' />" +
  "<input name=itemunitofmeasure#     " +
  "\t\t    desc='Unit of measure describing the Quantity. This requires QBXML Version 7.0 or higher.' />" +
  "<input name=itemoverrideaccount#     " +
  "\t    desc='An account which will override the default account for the line item.' />" +
  "<input name=itemoverrideaccountid# " + "        " +
  "desc='An account which will override the default account for the line item.' />" +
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
  ((VF() == 1) ? "<input name=itemlineid# " +
    "    desc='The line id of the item. This lineId used to update this item.' />" : "") +
  ((VF() == 1) ? "<input name=item_behavior#   desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") +
  "<input name=itembillablestatus#     " +
  "\t\t\t\tdesc='Billing status of this item.' values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />";

      return fields;
    }

    /// <summary>
    /// Builds the per-row expense declarations that ApplyExpenseLines reads through context.yb.
    /// expensebehavior is declared only when VF() returns 1, while expenselineid is declared in
    /// every case.
    /// </summary>
    protected internal virtual string ExpenseInputFields()
    {
      string fields = "<input name=expenseaccount#     " +
  "       desc='The account that this expense is being charged to.'/>" +
  "<input name=expenseaccountid# " +
  "              desc='The account that this expense is being charged to.'/>" +
  "<input name=expensememo# " +
  "                   desc='A memo for this expense line.'/>" +
  "<input name=expenseamount# " +
  "    " + "\t           desc='The total amount of this expense line.' />" +
  "<input name=expensebillablestatus# " + "    " +
  "\t\t desc='The billing status of this expense line. ' " +
  " values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />" +
  "<input name=expensecustomer# " + "    " +
  "\t\t\t\t   desc='The customer associated with this expense line.' />" +
  "<input name=expensecustomerid# " + "    " +
  "\t\t\t\t desc='The unique id of the customer associated with this expense line.' />" +
  "<input name=expenseclass# " + "    " +
  "\t\t\t\t       desc='The class name of this expense. ' />" +
  "<input name=expenseclassid# " + "    " +
  "\t\t\t\t     desc='The class name of this expense. ' />" +
  "<input name=expensetaxcode# " + "    " +
  "\t\t\t\t     desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />" +
  "<input name=expensetaxcodeid# " + "    " +
  "\t\t\t\t   desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />" +
  ((VF() == 1) ? "<input name=expensebehavior#  desc='The behavior for the expense. This is required for updating expenses. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") +
  "<input name=expenselineid# " +
  "                 desc='The line id of this item. The lineId can be used to update this item.'/> ";

      return fields;
    }

    /// <summary>
    /// Starts with the header inputs that ApplyAccountFields reads once through context.DZ, then
    /// adds BaseRequestBuilder.gim and the expense and item declarations. Because
    /// ExpenseInputFields and ItemInputFields are virtual, overriding either one in a subclass also
    /// changes this list.
    /// </summary>
    protected internal virtual string AccountInputFields()
    {
      string fields = "<input name=accountid " +
  "            desc='The account id, reference to the bank or credit card company.'/>" +
  "<input name=accountname " +
  "               desc='The account name, reference to the bank or credit card company.'/>" +
  "<input name=memo " +
  "                      desc='Memo to appear on internal reports only.'/>" +
  "<input name=payeeid " +
  "                   desc='The payee id, reference to entity from whom merchandise was purchased.'/>" +
  "<input name=payeename " +
  "                 desc='The payee name, reference to entity from whom merchandise was purchased.'/>" +
  "<input name=referencenumber " +
  "           desc='Reference number for the transaction.'/>" +
  "<input name=date " +
  "                      desc='The date of the transaction. The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.' />" +
  "<input name=exchangerate " +
  "             desc='Exchange Rate is the market price for which this currency can be exchanged for the currency used by the QuickBooks company file as the \"home\" currency.'/>" +
  "<input name=istaxincluded " +
  "             desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
  BaseRequestBuilder.gim + ExpenseInputFields() + ItemInputFields();

      return fields;
    }

    /// <summary>
    /// Each header input is passed on only when d returns false for it. Otherwise this method makes
    /// no call for it, so the request keeps whatever it already held.
    /// </summary>
    protected internal void ApplyAccountFields(RequestContext context, ChargeQueryRequest request)
    {
      string accountId = context.DZ("accountid");

      if (!d(accountId))
        request.f(accountId);

      string accountName = context.DZ("accountname");
      if (!d(accountName))
        request.d(accountName);

      string memo = context.DZ("memo");
      if (!d(memo))
        request.Sq(memo);

      string payeeId = context.DZ("payeeid");
      if (!d(payeeId))
        request.ST(payeeId);

      string payeeName = context.DZ("payeename");
      if (!d(payeeName))
        request.SC(payeeName);

      string referenceNumber = context.DZ("referencenumber");
      if (!d(referenceNumber))
        request.bb(referenceNumber);

      string date = context.DZ("date");
      // Unlike the other header values, which are passed on as read, date goes through
      // BaseRequestBuilder.s before it reaches request.bd.
      if (!d(date))
        request.bd(BaseRequestBuilder.s(date));

      // tax1total, tax2total, exchangerate and istaxincluded have no dedicated setter here. Each
      // is sent to request.bJ as a "Name=value" string; for example, tax1total "5.00" becomes
      // "Tax1Total=5.00".
      string tax1Total = context.DZ("tax1total");
      if (!d(tax1Total))
        request.bJ("Tax1Total=" + tax1Total);

      string tax2Total = context.DZ("tax2total");
      if (!d(tax2Total))
        request.bJ("Tax2Total=" + tax2Total);

      string exchangeRate = context.DZ("exchangerate");
      if (!d(exchangeRate))
        request.bJ("ExchangeRate=" + exchangeRate);

      string isTaxIncluded = context.DZ("istaxincluded");
      // The value placed after "IsTaxIncluded=" is the result of StringHelper2.sT called with
      // false, not the raw input.
      if (!d(isTaxIncluded))
        request.bJ("IsTaxIncluded=" + StringHelper2.sT(isTaxIncluded, false));

      // Item lines are applied before expense lines. Each pass takes its own snapshot, makes its
      // own edits and sets its own clear flag.
      ApplyItemLines(context, request);
      ApplyExpenseLines(context, request);
    }

    /// <summary>
    /// Rows run from 0 to count-1. Each row adds, edits or deletes a request line at lineIndex, or
    /// is skipped. When VF() is 1, the group records collected before the loop are written back
    /// after all rows.
    /// </summary>
    private void ApplyItemLines(RequestContext context, ChargeQueryRequest request)
    {
      // lineIds stays null unless VF() is 1, and every later read of it sits inside a VF() == 1
      // block.
      string[] lineIds = null;
      // Gets one LineItemRecord per existing line for which StringHelper2.No(request.Sa(index)) is
      // false. The list is handed to f for group rows and written back by the pass after the row
      // loop.
      LineItemList groupLines = new LineItemList();
      int count = 0;

      // With VF() at 0, request.u() runs once and each row then calls request.d() and writes at
      // its own row index. Any VF() value other than 0 or 1 leaves count at 0, so no row is
      // applied.
      if (VF() == 1)
      {
        // Snapshot of the line ids as they stand before any row is applied. The
        // delete-absent-lines pass compares against it.
        lineIds = new string[request.wS()];

        for (int index = 0; index < request.wS(); index++)
        {
          lineIds[index] = request.Sw(index);
          if (!StringHelper2.No(request.Sa(index)))
          {
            LineItemRecord record = new LineItemRecord();
            record.B(0);
            record.Ju(request.we());
            record.Ja(request.Sd(index));
            groupLines.Add(record);
          }
        }

        // The row count is whatever context.DV returns for item_behavior; the other item inputs do
        // not affect it.
        count = context.DV("item_behavior");
      }
      else if (VF() == 0)
      {
        IStringStore store = context.Fa();
        // count becomes the largest store.bN value over the names that store.bU returns for
        // "item*"; for example, values 2, 3 and 1 give 3. With no names, count stays 0 and the row
        // loop does not run.
        string[] names = store.bU("item*");

        count = 0;
        for (int index = 0; index < names.Length; index++)
        {
          if (store.bN(names[index]) > count) count = store.bN(names[index]);
        }

        request.u();
      }

      // Collects each line id named by a row or group record, each followed by a comma, e.g.
      // "12,34,". The delete-absent-lines pass reads it.
      string handledIds = "";

      // lineIndex starts equal to row, and that stays the write position whenever VF() is 0.
      for (int row = 0; row < count; row++)
      {
        string lineId = context.yb("itemlineid", row);
        string itemName = context.yb("itemname", row);
        string itemId = context.yb("itemid", row);
        string description = context.yb("itemdescription", row);
        string quantity = context.yb("itemquantity", row);
        string unitOfMeasure = context.yb("itemunitofmeasure", row);
        string cost = context.yb("itemcost", row);
        string amount = context.yb("itemamount", row);
        string customer = context.yb("itemcustomer", row);
        string customerId = context.yb("itemcustomerid", row);
        string className = context.yb("itemclass", row);
        string classId = context.yb("itemclassid", row);
        string taxCode = context.yb("itemtaxcode", row);
        string taxCodeId = context.yb("itemtaxcodeid", row);
        string billableStatus = context.yb("itembillablestatus", row);
        string overrideAccount = context.yb("itemoverrideaccount", row);
        string overrideAccountId = context.yb("itemoverrideaccountid", row);
        string groupName = context.yb("itemgroup", row);
        string groupId = context.yb("itemgroupid", row);
        string behavior = context.yb("item_behavior", row);
        string inventorySiteId = context.yb("iteminventorysiteid", row);
        string inventorySiteName = context.yb("iteminventorysitename", row);
        string inventorySiteLocationId = context.yb("iteminventorysitelocationid", row);
        string inventorySiteLocationName = context.yb("iteminventorysitelocationname", row);
        int lineIndex = row;

        if (VF() == 1)
        {
          // A row without item_behavior stops the whole call with a "500" bad-request error. Calls
          // already made on the request by earlier rows are not undone.
          if (StringHelper2.No(behavior))
          {
            throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", new object[] { "item_behavior" });
          }

          // A row naming a group or a line id goes to f first. When f returns true, the row is
          // finished and none of the steps below run for it.
          if (!StringHelper2.No(groupName) || !StringHelper2.No(groupId) || !StringHelper2.No(lineId))
          {
            if (f(groupLines, 0, context, row))
              continue;
          }

          // For ADD, the position is the value of request.wS() read before request.d() is called,
          // and the line id becomes "-1"; for example, with wS() at 3 the row writes at position
          // 3.
          if (behavior.ToUpper().Equals("ADD"))
          {
            lineId = "-1";
            lineIndex = request.wS();
            request.d();
          }
          else
          {
            // Every behavior other than ADD needs a line id. The id is added to handledIds before
            // the search, so a DELETE row also keeps its id out of the delete-absent-lines pass.
            if (!StringHelper2.No(lineId))
            {
              handledIds = handledIds + lineId + ",";

              int position;
              // Linear search of the current lines, because earlier deletes shift positions. If the
              // loop runs to the end, position equals the line count and the next check throws.
              for (position = 0; position < request.wS(); position++)
              {
                if (lineId.Equals(request.Sw(position)))
                {
                  lineIndex = position;
                  break;
                }
              }

              if (position == request.wS())
                throw QueryErrorFactory.CreateBadRequest("500", "The line item of lineid {0} can not be found.", new object[] { lineId });
            }
            else
            {
              throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", new object[] { "itemlineid" });
            }
          }

          // A DELETE row calls request.Sb at the found position and skips every setter below.
          if (behavior.ToUpper().Equals("DELETE"))
          {
            request.Sb(lineIndex);
            continue;
          }
          else if (behavior.ToUpper().Equals("UPDATE"))
          {
            // Only null inputs are filled from the current line; empty strings are not. Because
            // the fill happens before the group test, an updated group line stays a group when the
            // row omits both group name and group id.
            if (groupName == null) {
              groupName = request.Sn(lineIndex);
            }
            if (groupId == null) {
              groupId = request.Sa(lineIndex);
            }
            if (itemName == null) {
              itemName = request.Sr(lineIndex);
            }
            if (itemId == null) {
              itemId = request.Su(lineIndex);
            }
          }

          // Runs for ADD, for UPDATE and for any other behavior except DELETE; for ADD, the id
          // passed is "-1".
          request.Gr(lineIndex, lineId);
        }
        else if (VF() == 0)
        {
          request.d();
        }

        // A group name or group id makes this a group row, and then every item-level input on the
        // row is ignored.
        bool isGroup = false;
        if (!StringHelper2.No(groupName) || !StringHelper2.No(groupId)) {
          isGroup = true;
        }

        // Quantity and unit of measure are applied before the group test, so they also reach group
        // rows. quantity and cost go through fB with 5, and amount goes through fB with 2.
        if (!StringHelper2.No(quantity))
          request.GS(lineIndex, BaseRequestBuilder.fB(quantity, 5));
        if (!d(unitOfMeasure))
          request.Ge(lineIndex, unitOfMeasure);
        if (isGroup)
        {
          if (!StringHelper2.No(groupName))
            request.GQ(lineIndex, groupName);
          if (!StringHelper2.No(groupId))
            request.Gy(lineIndex, groupId);
        }
        else
        {
          if (!StringHelper2.No(itemName))
            request.GI(lineIndex, itemName);
          if (!StringHelper2.No(itemId))
            request.Gp(lineIndex, itemId);
          if (!d(description))
            request.Ga(lineIndex, description);
          if (!StringHelper2.No(cost))
            request.GX(lineIndex, BaseRequestBuilder.fB(cost, 5));
          if (!StringHelper2.No(amount))
            request.Go(lineIndex, BaseRequestBuilder.fB(amount, 2));
          if (!d(customer))
            request.GH(lineIndex, customer);
          if (!d(customerId))
            request.Gj(lineIndex, customerId);
          if (!d(className))
            request.GG(lineIndex, className);
          if (!d(classId))
            request.GM(lineIndex, classId);
          if (!d(taxCode))
            request.GL(lineIndex, taxCode);
          if (!d(taxCodeId))
            request.GC(lineIndex, taxCodeId);
          if (!StringHelper2.No(billableStatus))
            request.Gk(lineIndex, BillableStatusConverter.ParseBillableStatus(billableStatus));
          if (!d(overrideAccount))
            request.GU(lineIndex, overrideAccount);
          if (!d(overrideAccountId))
            request.GN(lineIndex, overrideAccountId);

          // The inventory site values go to request.bJ as "LineItems[i].Name=value", with i the
          // line position, e.g. "LineItems[2].InventorySiteId=7". WriteItemRows passes the same
          // names without "=value".
          if (!d(inventorySiteId))
            request.bJ("LineItems[" + lineIndex + "].InventorySiteId=" + inventorySiteId);
          if (!d(inventorySiteName))
            request.bJ("LineItems[" + lineIndex + "].InventorySiteName=" + inventorySiteName);
          if (!d(inventorySiteLocationName))
            request.bJ("LineItems[" + lineIndex + "].InventorySiteLocationName=" + inventorySiteLocationName);
          if (!d(inventorySiteLocationId))
            request.bJ("LineItems[" + lineIndex + "].InventorySiteLocationId=" + inventorySiteLocationId);
        }

        // An UPDATE row that gives no amount gets one derived from the line's request.Sy and
        // request.SV values, each passed through g. For example, 2.5 and 4 send 10 to
        // BaseRequestBuilder.fA with 2.
        if (VF() == 1 && behavior.ToUpper().Equals("UPDATE") && StringHelper2.No(amount))
        {
          double unitCost = 0.0;
          double unitQuantity = 0.0;
          unitCost = g(request.Sy(lineIndex));
          unitQuantity = g(request.SV(lineIndex));

          // If either parsed value is negative, this step leaves the amount alone.
          if (unitCost >= 0 && unitQuantity >= 0)
          {
            request.Go(lineIndex, BaseRequestBuilder.fA(unitCost * unitQuantity, 2));
          }
        }

        if (VF() == 0)
        {
          // Custom fields are merged only when VF() is 0, where lineIndex equals row, so
          // request.Sd(row) refers to this row's own position.
          string customFields = K(context, "ItemCustomFields", row);
          if (!StringHelper2.No(customFields))
          {
            string openTag = isGroup ? "<ItemGroupLineAdd>" : "<ItemLineAdd>";
            string closeTag = isGroup ? "</ItemGroupLineAdd>" : "</ItemLineAdd>";
            string lineXml = request.Sd(row);

            // StringHelper.g receives lineXml, the position just after its first ">" and the
            // position of its last "<" (3 and 7 for "<A><B/></A>"). Its result and the custom
            // fields are then wrapped in the tag chosen by isGroup and passed to request.MZ.
            request.MZ(row , openTag + StringHelper.g(lineXml, lineXml.IndexOf(">") + 1, lineXml.LastIndexOf("<")) + customFields + closeTag);
          }
        }
      }

      if (VF() == 1)
      {
        // request.wS() is read afresh for each record, because each "-1" record adds a line.
        for (int index = 0; index < groupLines.VX(); index++)
        {
          int lineCount = request.wS();
          LineItemRecord record = (LineItemRecord)groupLines.f(index);
          string groupLineId = record.g();

          // A "-1" record calls request.d() and is written at the position wS() had before that
          // call. Any other id is added to handledIds and written over the line holding that id;
          // an id that no current line holds is skipped without an error.
          if (groupLineId.Equals("-1"))
          {
            request.d();
            request.MZ(lineCount, record.d());
          }
          else
          {
            handledIds = handledIds + groupLineId + ",";

            for (int position = 0; position < lineCount; position++)
            {
              if (groupLineId.Equals(request.Sw(position)))
              {
                request.MZ(position, record.d());
                break;
              }
            }
          }
        }

        // This pass runs only when the lowercased "deleteabsentlines" input contains
        // "creditcardchargelineitems". Each snapshot id that neither a row nor a group record
        // named is looked up by value, and the first match is passed to request.Sb.
        if (VF() == 1 && !StringHelper2.No(context.DZ("deleteabsentlines")))
        {
          string deleteAbsentLines = context.DZ("deleteabsentlines").ToLower();
          if (deleteAbsentLines.Contains("creditcardchargelineitems"))
          {
            for (int index = 0; index < lineIds.Length; index++)
            {
              string existingId = lineIds[index];
              // Wrapping both sides in commas makes this a whole-id match: with handledIds
              // "12,34," the searched text is ",12,34,", so id "34" is found but id "3" is not.
              if (("," + handledIds).IndexOf("," + existingId + ",") == -1)
              {
                for (int position = 0; position < request.wS(); position++)
                {
                  if (existingId.Equals(request.Sw(position)))
                  {
                    request.Sb(position);
                    break;
                  }
                }
              }
            }
          }
        }

        // When rows ran (count above 0) and request.wS() ends at 0, the request also gets
        // "ClearItemLinesFlag=True".
        if (count > 0 && request.wS() == 0)
        {
          request.bJ("ClearItemLinesFlag=True");
        }
      }
    }

    /// <summary>
    /// Follows the same row flow as ApplyItemLines but has no group handling, no UPDATE fill-in and
    /// no amount recomputation. Lines are addressed through request.t(), l(), f(), J() and Mb().
    /// </summary>
    private void ApplyExpenseLines(RequestContext context, ChargeQueryRequest request)
    {
      string[] lineIds = null;
      int count = 0;

      if (VF() == 1)
      {
        // Snapshot of the expense line ids before any change, used for the delete-absent-lines
        // pass.
        lineIds = new string[request.t()];

        for (int index = 0; index < request.t(); index++)
        {
          lineIds[index] = request.l(index);
        }

        // As for items, the row count is whatever context.DV returns, here for expensebehavior.
        count = context.DV("expensebehavior");
      }
      else if (VF() == 0)
      {
        IStringStore store = context.Fa();
        // count is the largest store.bN value over the names matching "expense*", and request.O()
        // runs once before the rows. With zero names, no row runs.
        string[] names = store.bU("expense*");

        count = 0;
        for (int index = 0; index < names.Length; index++ )
        {
          if (store.bN(names[index]) > count) count = store.bN(names[index]);
        }

        request.O();
      }

      string handledIds = "";

      for (int row = 0; row < count; row++)
      {
        string account = context.yb("expenseaccount", row);
        string accountId = context.yb("expenseaccountid", row);
        string memo = context.yb("expensememo", row);
        string amount = context.yb("expenseamount", row);
        string billableStatus = context.yb("expensebillablestatus", row);
        string customer = context.yb("expensecustomer", row);
        string customerId = context.yb("expensecustomerid", row);
        string className = context.yb("expenseclass", row);
        string classId = context.yb("expenseclassid", row);
        string taxCode = context.yb("expensetaxcode", row);
        string taxCodeId = context.yb("expensetaxcodeid", row);
        string lineId = context.yb("expenselineid", row);
        string behavior = context.yb("expensebehavior", row);
        int lineIndex = row;

        if (VF() == 1)
        {
          if (StringHelper2.No(behavior))
          {
            throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", new object[] { "expensebehavior" });
          }

          // For ADD, the row writes at the position request.t() had before request.f() and uses
          // "-1" as its id. Any other behavior needs expenselineid, which is added to handledIds
          // before the search.
          if (behavior.ToUpper().Equals("ADD"))
          {
            lineId = "-1";
            lineIndex = request.t();
            request.f();
          }
          else
          {
            if (!StringHelper2.No(lineId))
            {
              handledIds = handledIds + lineId + ",";

              int position;
              // Linear search of the current lines, because earlier deletes shift positions.
              for (position = 0; position < request.t(); position++)
              {
                if (lineId.Equals(request.l(position)))
                {
                  lineIndex = position;
                  break;
                }
              }

              // The search reached the end of the current lines without a match, so the line id
              // is unknown.
              if (position == request.t())
                throw QueryErrorFactory.CreateBadRequest("500", "The expense item of lineid {0} can not be found.", new object[] { lineId });
            }
            else
            {
              throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", new object[] { "expenselineid" });
            }
          }

          // DELETE calls request.J and skips the setters below. Every other non-ADD behavior,
          // UPDATE included, is treated the same way and gets no fill-in from the existing line.
          if (behavior.ToUpper().Equals("DELETE"))
          {
            request.J(lineIndex);
            continue;
          }
          request.Mb(lineIndex, lineId);

        }
        else if (VF() == 0)
        {
          request.f();
        }

        // account, accountId, amount and billableStatus are tested with StringHelper2.No, and the
        // rest with d. amount goes through fB with 2.
        if (!StringHelper2.No(account))
          request.MU(lineIndex, account);
        if (!StringHelper2.No(accountId))
          request.MN(lineIndex, accountId);
        if (!d(memo))
          request.Mw(lineIndex, memo);
        if (!StringHelper2.No(amount))
          request.MS(lineIndex, BaseRequestBuilder.fB(amount, 2));
        if (!StringHelper2.No(billableStatus))
          request.MC(lineIndex, BillableStatusConverter.ParseBillableStatus(billableStatus));
        if (!d(customer))
          request.MD(lineIndex, customer);
        if (!d(customerId))
          request.MT(lineIndex, customerId);
        if (!d(className))
          request.Me(lineIndex, className);
        if (!d(classId))
          request.ML(lineIndex, classId);
        if (!d(taxCode))
          request.MV(lineIndex, taxCode);
        if (!d(taxCodeId))
          request.MF(lineIndex, taxCodeId);

        // Only when VF() is 0, where lineIndex equals row: passing "ExpenseLineAggregate[row]" to
        // request.bJ gives lineXml. After the same StringHelper.g step used for items, the result
        // is wrapped in ExpenseLineAdd with the custom fields and sent back to bJ as
        // "ExpenseLineAggregate[row]=...".
        if (VF() == 0)
        {
          string customFields = K(context, "ExpenseCustomFields", row);
          if (!StringHelper2.No(customFields))
          {
            string openTag = "<ExpenseLineAdd>";
            string closeTag = "</ExpenseLineAdd>";
            string lineXml = request.bJ("ExpenseLineAggregate[" + row + "]");

            request.bJ("ExpenseLineAggregate[" + row + "]=" + openTag + StringHelper.g(lineXml, lineXml.IndexOf(">") + 1, lineXml.LastIndexOf("<")) + customFields + closeTag);
          }
        }
      }

      // Matches items, but is triggered by "creditcardchargeexpenseitems" and uses the same
      // comma-wrapped whole-id check against handledIds.
      if (VF() == 1 && !StringHelper2.No(context.DZ("deleteabsentlines")))
      {
        string deleteAbsentLines = context.DZ("deleteabsentlines").ToLower();
        if (deleteAbsentLines.Contains("creditcardchargeexpenseitems"))
        {
          for (int index = 0; index < lineIds.Length; index++)
          {
            string existingId = lineIds[index];
            if (("," + handledIds).IndexOf("," + existingId + ",") == -1)
            {
              for (int position = 0; position < request.t(); position++)
              {
                if (existingId.Equals(request.l(position)))
                {
                  request.J(position);
                  break;
                }
              }
            }
          }
        }
      }

      // With count above 0 and request.t() at 0, the request gets "ClearExpenseLinesFlag=True",
      // but only when VF() is 1.
      if (VF() == 1 && count > 0 && request.t() == 0)
      {
        request.bJ("ClearExpenseLinesFlag=True");
      }
    }

    /// <summary>
    /// Sends the custom field pairs for indexes 0 to context.DV("customfield_name")-1.
    /// request.bX(request.wA()) runs before the loop when count is above 0, and again after it if
    /// any pair was sent. So a positive count whose names all fail the StringHelper2.No test calls
    /// it just once.
    /// </summary>
    protected internal void ApplyCustomFields(RequestContext context, ChargeQueryRequest request)
    {
      int count = context.DV("customfield_name");
      bool hasCustomFields = false;
      // This IncludeRetElements string is sent on every call, even when there are no custom
      // fields.
      request.bJ("IncludeRetElements=TxnID,EditSequence,DataExtRet");

      if (count > 0)
        request.bX(request.wA());

      for (int index = 0; index < count; index++)
      {
        string name = context.yb("customfield_name", index);
        if (!StringHelper2.No(name))
        {
          string value = context.yb("customfield_value", index);
          // A named field without a value is still sent, with an empty string.
          value = (value != null) ? value : "";
          request.GT(name, value);
          hasCustomFields = true;
        }
      }

      if (hasCustomFields)
        request.bX(request.wA());
      // u runs last, and only when VF() is 1.
      if (VF() == 1)
        u(context, request);
    }

    /// <summary>
    /// Writes everything, with "" for rows@next and an empty StringSet as the element filter.
    /// </summary>
    protected internal void WriteRows(RequestContext context, ChargeQueryRequest request)
    {
      WriteOutputRows(context, request, "", new StringSet<string>());
    }

    /// <summary>
    /// Y runs first with request.wj(). If "outputitem" is exactly "lineitem" or "expenseitem" (a
    /// case-sensitive Equals), only that kind of line is written, and each line is followed by its
    /// own header, rows@next and context.FI() call.
    /// </summary>
    protected internal void WriteOutputRows(RequestContext context, ChargeQueryRequest request, string nextRows, StringSet<string> fields)
    {
      Y(context, (string)null, request.wj());

      string outputItem = context.DZ("outputitem");

      if (!StringHelper2.No(outputItem) && outputItem.Equals("lineitem"))
      {
        WriteItemRows(context, request, true, nextRows, fields);
      }
      else if (!StringHelper2.No(outputItem) && outputItem.Equals("expenseitem"))
      {
        WriteExpenseRows(context, request, true, nextRows, fields);
      }
      else
      {
        // Otherwise the header, all item rows and all expense rows are written before one
        // rows@next and one context.FI(). Item rows and expense rows each start at index 0, under
        // different output names.
        WriteHeaderFields(context, request, fields);
        WriteItemRows(context, request, false, nextRows, fields);
        WriteExpenseRows(context, request, false, nextRows, fields);
        context.yw("rows@next", nextRows);
        context.FI();
      }
    }

    /// <summary>
    /// Each guard "!(fieldCount != 0 &amp;&amp; !fields.Contains(X))" means "fieldCount is 0 or
    /// fields contains X". With fieldCount at 0, every guarded output is written; otherwise an
    /// output is written only if its element name is listed, e.g. "Memo" for memo.
    /// </summary>
    private void WriteHeaderFields(RequestContext context, ChargeQueryRequest request, StringSet<string> fields)
    {
      int fieldCount = fields.l();

      if (!(fieldCount != 0 && !fields.Contains("AccountRef")))
      {
        context.yw("accountid", request.l());
        context.yw("accountname", request.A());
      }

      if (!(fieldCount != 0 && !fields.Contains("PayeeEntityRef")))
      {
        context.yw("payeeid", request.wl());
        context.yw("payeename", request.wb());
      }

      if (!(fieldCount != 0 && !fields.Contains("TxnID")))
      {
        context.yw("id", request.wA());
      }

      if (!(fieldCount != 0 && !fields.Contains("Memo")))
      {
        context.yw("memo", request.ww());
      }

      if (!(fieldCount != 0 && !fields.Contains("RefNumber")))
      {
        context.yw("referencenumber", request.wH());
      }

      if (!(fieldCount != 0 && !fields.Contains("ExchangeRate")))
      {
        context.yw("exchangerate", request.bJ("ExchangeRate"));
      }

      if (!(fieldCount != 0 && !fields.Contains("IsTaxIncluded")))
      {
        context.yw("istaxincluded", request.bJ("IsTaxIncluded"));
      }

      // amount has no guard and is written whatever the filter holds.
      context.yw("amount", request.g());

      // date, timemodified and timecreated are also skipped when StringHelper2.No holds for their
      // value, even if the filter allows them.
      if (!(fieldCount != 0 && !fields.Contains("TxnDate")) && !StringHelper2.No(request.wg()))
      {
        context.yw("date", request.wg());
      }

      if (!(fieldCount != 0 && !fields.Contains("TimeModified")) && !StringHelper2.No(request.bJ("TimeModified")))
      {
        context.yw("timemodified", request.bJ("TimeModified"));
      }

      if (!(fieldCount != 0 && !fields.Contains("TimeCreated")) && !StringHelper2.No(request.bJ("TimeCreated")))
      {
        context.yw("timecreated", request.bJ("TimeCreated"));
      }

      if (!(fieldCount != 0 && !fields.Contains("ExpenseLineRet")))
      {
        int expenseCount = request.t();
        context.yw("expenseitemcount", expenseCount + "");
      }

      if (!(fieldCount != 0 && !fields.Contains("ItemLineRet")))
      {
        int itemCount = request.wS();
        context.yw("itemcount", itemCount + "");
      }

      // The aggregates also require IncludeLineItems to pass StringHelper2.sT with false and at
      // least one line. The item aggregate joins request.Sd(index) for every index, while the
      // expense aggregate comes from VE.
      if (!(fieldCount != 0 && !fields.Contains("ExpenseLineRet")) && StringHelper2.sT(context.DZ("IncludeLineItems"), false) && request.t() > 0)
      {
        context.yw("ExpenseItemAggregate", VE(request.wj(), "ExpenseLineRet"));
      }

      if (!(fieldCount != 0 && !fields.Contains("ItemLineRet")) && StringHelper2.sT(context.DZ("IncludeLineItems"), false) && request.wS() > 0)
      {
        string itemXml = "";
        for (int index = 0; index < request.wS(); index++)
        {
          itemXml = itemXml + request.Sd(index);
        }
        context.yw("ItemAggregate",itemXml);
      }

      A(context, request.wj());
    }

    /// <summary>
    /// With singleRow false, rowIndex climbs 0, 1, 2, so each line gets its own index. With
    /// singleRow true, every line is written at index 0 and is followed by the header, rows@next
    /// and context.FI().
    /// </summary>
    private void WriteExpenseRows(RequestContext context, ChargeQueryRequest request, bool singleRow, string nextRows, StringSet<string> fields)
    {
      int rowIndex = -1;

      for (int line = 0; line < request.t(); line++)
      {
        if (singleRow == true)
          rowIndex = 0;
        else
          rowIndex++;
        context.Xy("expensememo", request.z(line), rowIndex);
        context.Xy("expenseaccount", request.O(line), rowIndex);
        context.Xy("expenseaccountid", request.g(line), rowIndex);

        if (!StringHelper2.No(request.n(line)))
        {
          context.Xy("expenseamount", request.n(line), rowIndex);
        }

        context.Xy("expensebillablestatus", BillableStatusConverter.FormatBillableStatus(request.u(line)), rowIndex);
        context.Xy("expensecustomer", request.q(line), rowIndex);
        context.Xy("expensecustomerid", request.P(line), rowIndex);
        context.Xy("expenseclass", request.K(line), rowIndex);
        context.Xy("expenseclassid", request.h(line), rowIndex);
        context.Xy("expensetaxcode", request.SS(line), rowIndex);
        context.Xy("expensetaxcodeid", request.Sf(line), rowIndex);
        context.Xy("expenselineid", request.l(line), rowIndex);
        context.Xy("expenselinenumber", (line + 1) + "", rowIndex);

        if (singleRow == true)
        {
          WriteHeaderFields(context, request, fields);
          context.yw("rows@next", nextRows);
          context.FI();
        }
      }
    }

    /// <summary>
    /// A line with a group name also expands into sub-lines taken from a LineItemRecord built from
    /// its request.Sd text. With singleRow false, a group with two sub-lines followed by a plain
    /// line gives row indexes 0, 1, 2, 3 and line numbers 1, 2, 3, 4.
    /// </summary>
    private void WriteItemRows(RequestContext context, ChargeQueryRequest request, bool singleRow, string nextRows, StringSet<string> fields)
    {
      int rowIndex = -1;

      // lineNumber is kept apart from line because sub-lines also take numbers, so it can run
      // ahead of line + 1.
      for (int lineNumber = 1, line = 0; line < request.wS(); line++)
      {
        if (singleRow == true)
          rowIndex = 0;
        else
          rowIndex++;
        context.Xy("itemname", request.Sr(line), rowIndex);
        context.Xy("itemid", request.Su(line), rowIndex);
        context.Xy("itemlineid", request.Sw(line), rowIndex);
        context.Xy("itemlinenumber", (lineNumber++) + "", rowIndex);
        context.Xy("itemgroup", request.Sn(line), rowIndex);
        context.Xy("itemgroupid", request.Sa(line), rowIndex);
        context.Xy("itemdescription", request.SM(line), rowIndex);

        if (!StringHelper2.No(request.SV(line)))
        {
          context.Xy("itemquantity", request.SV(line), rowIndex);
        }

        context.Xy("itemtaxcode", request.SK(line), rowIndex);
        context.Xy("itemtaxcodeid", request.Sh(line), rowIndex);
        context.Xy("itemunitofmeasure", request.SP(line), rowIndex);

        if (!StringHelper2.No(request.Sy(line)))
        {
          context.Xy("itemcost", request.Sy(line), rowIndex);
        }

        context.Xy("itemcustomer", request.SI(line), rowIndex);
        context.Xy("itemcustomerid", request.Se(line), rowIndex);
        context.Xy("itemclass", request.SO(line), rowIndex);
        context.Xy("itemclassid", request.Sg(line), rowIndex);
        context.Xy("itembillablestatus", BillableStatusConverter.FormatBillableStatus(request.SX(line)), rowIndex);
        context.Xy("iteminventorysiteid", request.bJ("LineItems[" + line + "].InventorySiteId"), rowIndex);
        context.Xy("iteminventorysitename", request.bJ("LineItems[" + line + "].InventorySiteName"), rowIndex);
        context.Xy("iteminventorysitelocationid", request.bJ("LineItems[" + line + "].InventorySiteLocationId"), rowIndex);
        context.Xy("iteminventorysitelocationname", request.bJ("LineItems[" + line + "].InventorySiteLocationName"), rowIndex);

        string groupName = request.Sn(line);
        if (!StringHelper2.No(groupName))
        {
          // B(0), request.we() and the line text are the same three calls ApplyItemLines uses to
          // build its groupLines snapshot.
          LineItemRecord record = new LineItemRecord();
          record.B(0);
          record.Ju(request.we());
          record.Ja(request.Sd(line));

          if (!StringHelper2.No(record.u()))
          {
            context.Xy("itemamount", record.u(), rowIndex);
          }

          // In single-row mode, the group line is written before its sub-lines, and each sub-line
          // then follows on its own at index 0.
          if (singleRow == true)
          {
            WriteHeaderFields(context, request, fields);
            context.yw("rows@next", nextRows);
            context.FI();
          }

          for (int subLine = 0; subLine < record.f(); subLine++)
          {
            if (singleRow == true)
              rowIndex = 0;
            else
              rowIndex++;

            if (!StringHelper2.No(record.q(subLine)))
            {
              context.Xy("itemamount", record.q(subLine), rowIndex);
            }
            context.Xy("itemname", record.JB(subLine), rowIndex);
            context.Xy("itemid", record.JY(subLine), rowIndex);
            context.Xy("itemlineid", record.JG(subLine), rowIndex);
            context.Xy("itemlinenumber", (lineNumber++) + "", rowIndex);
            // Every sub-line takes itemgroup and itemgroupid from the record as a whole, not from
            // the sub-line.
            context.Xy("itemgroup", record.A(), rowIndex);
            context.Xy("itemgroupid", record.l(), rowIndex);
            context.Xy("itemdescription", record.JJ(subLine), rowIndex);

            if (!StringHelper2.No(record.Jr(subLine)))
            {
              context.Xy("itemquantity", record.Jr(subLine), rowIndex);
            }

            context.Xy("itemtaxcode", record.JF(subLine), rowIndex);
            context.Xy("itemtaxcodeid", record.JH(subLine), rowIndex);
            context.Xy("itemunitofmeasure", record.Ji(subLine), rowIndex);

            if (!StringHelper2.No(record.c(subLine)))
            {
              context.Xy("itemcost", record.c(subLine), rowIndex);
            }

            context.Xy("itemcustomer", record.JS(subLine), rowIndex);
            context.Xy("itemcustomerid", record.O(subLine), rowIndex);
            context.Xy("itemclass", record.u(subLine), rowIndex);
            context.Xy("itemclassid", record.i(subLine), rowIndex);
            context.Xy("itembillablestatus", BillableStatusConverter.FormatBillableStatus(record.P(subLine)), rowIndex);

            if (singleRow == true)
            {
              WriteHeaderFields(context, request, fields);
              context.yw("rows@next", nextRows);
              context.FI();
            }
          }
        }
        else
        {
          // A plain line takes itemamount from request.SJ, and only writes it when
          // StringHelper2.No is false for that value.
          if (!StringHelper2.No(request.SJ(line)))
          {
            context.Xy("itemamount", request.SJ(line), rowIndex);
          }

          if (singleRow == true)
          {
            WriteHeaderFields(context, request, fields);
            context.yw("rows@next", nextRows);
            context.FI();
          }
        }
      }
    }

    /// <summary>
    /// itemcount is written by WriteHeaderFields, and most of the "#" names are written per row by
    /// WriteItemRows through context.Xy.
    /// </summary>
    public static readonly string ItemOutputSchema = "<output name=itemcount " +
  "                     desc='The count of line items.'/>" +
  "<output name=itemname# " +
  "                     desc='The item name.'/>" +
  "<output name=itemid# " +
  "                       desc='The item id.'/>" +
  "<output name=itemgroup# " +
  "                    desc='Item group name. Reference to a group of line items this item is part of.'/>" +
  "<output name=itemgroupid# " +
  "                  desc='Item group name. Reference to a group of line items this item is part of.'/>" +
  "<output name=itemdescription# " +
  "              desc='A description of the item.'/>" +
  "<output name=itemquantity# " +
  "                 desc='The quantity of items or item group.'/>" +
  "<output name=itemtaxcode# " +
  "                  desc='Sales tax information for this item.'/>" +
  "<output name=itemtaxcodeid# " +
  "                desc='Sales tax information for this item.'/>" +
  "<output name=itemamount# " +
  "                   desc='Total amount for this item.'/>" +
  "<output name=itemunitofmeasure# " +
  "            desc='Unit of measure describing the Quantity.'/>" +
  "<output name=itemoverrideaccount#     " +
  "\t\t\t desc='An account which will override the default account for the line item.' />" +
  "<output name=itemoverrideaccountid#     " +
  "\t\t desc='An account which will override the default account for the line item.' />" +
  "<output name=itemcost# " +
  "                     desc='Unit cost for item.'/>" +
  "<output name=itemcustomer# " +
  "                 desc='The name of the customer who ordered the item.'/>" +
  "<output name=itemcustomerid# " +
  "               desc='The unique id of the customer who ordered the item..'/>" +
  "<output name=itemclass# " +
  "                    desc='The class name of the item.'/>" +
  "<output name=itemclassid# " +
  "                  desc='The class name of the item.'/>" +
  "<output name=itemlineid# " +
  "                   desc='The line id of the item. This lineId can be used to update this item.'/>" +
  "<output name=itembillablestatus# " +
  "           desc='Billing status of this item.'/>" +
  "<output name=iteminventorysiteid# " +
  "        " + "  desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" +
  "<output name=iteminventorysitename# " + "        " +
  "desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" +
  "<output name=iteminventorysitelocationid# " +
  "    desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/>" +
  "<output name=iteminventorysitelocationname# " +
  "  desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/>";

    /// <summary>
    /// expenseitemcount comes from WriteHeaderFields, and every "#" name here is written per row by
    /// WriteExpenseRows.
    /// </summary>
    public static readonly string ExpenseOutputSchema = "<output name=expenseitemcount     " +
"\t           desc='The count of expense lines.'/>" +
"<output name=expensememo# " +
"                   desc='A memo for this expense line.'/> " +
"<output name=expenseaccount# " +
"                desc='The account that this expense is being charged to.'/> " +
"<output name=expenseaccountid# " +
"              desc='The account that this expense is being charged to.'/> " +
"<output name=expenseamount# " +
"                 desc='The total amount of this expense line.'/> " +
"<output name=expensebillablestatus# " +
"         desc='The billing status of this expense line.'/> " +
"<output name=expensecustomer# " +
"               desc='The customer associated with this expense line.'/> " +
"<output name=expensecustomerid# " +
"             desc='The unique id of the customer associated with this expense line.'/> " +
"<output name=expenseclass# " +
"                  desc='The class name of this expense.'/> " +
"<output name=expenseclassid# " +
"                desc='The class name of this expense.'/> " +
"<output name=expensetaxcode# " +
"                desc='Sales tax information for this item.'/> " +
"<output name=expensetaxcodeid# " +
"              desc='Sales tax information for this item.'/> " +
"<output name=expenselineid# " +
"                 desc='The line id of this item. The lineId can be used to update this item.'/> ";

    /// <summary>
    /// Static initializers run in textual order, so ExpenseOutputSchema and ItemOutputSchema must
    /// stay declared above this field. If they were moved below it, they would still be null here
    /// and would add nothing to the concatenation.
    /// </summary>
    public static readonly string AccountOutputSchema = "<output name=id " +
"           \t\t            desc='The refId of the record.'/>" +
"<output name=accountid " +
"                   desc='The account id, reference to the bank or credit card company.'/>" +
"<output name=accountname " +
"                 desc='The account name, reference to the bank or credit card company.'/>" +
"<output name=memo " +
"                        desc='Memo to appear on internal reports only.'/>" +
"<output name=payeeid " +
"                     desc='The payee id, reference to entity from whom merchandise was purchased.'/>" +
"<output name=payeename " +
"                   desc='The payee name, reference to entity from whom merchandise was purchased.'/>" +
"<output name=referencenumber " +
"             desc='Reference number for the transaction.'/>" +
"<output name=date " +
"                        desc='Date of transaction.'/>" +
"<output name=amount " +
"                      desc='The amount of transaction.'/>" +
"<output name=exchangerate " +
"                desc='Exchange Rate is the market price for which this currency can be exchanged for the currency used by the QuickBooks company file as the \"home\" currency.'/>" +
"<output name=istaxincluded " +
"               desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
"<output name=timemodified " +
"                desc='When the transaction was modified.'/>" +
"<output name=timecreated " +
"                 desc='When the transaction was created.'/>" +
BaseRequestBuilder.H + ExpenseOutputSchema + ItemOutputSchema;
  }
}
