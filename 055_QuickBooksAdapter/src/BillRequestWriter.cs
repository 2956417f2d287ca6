/*
 * Describes the input and output columns for bill requests as markup strings, copies request
 * values into a BillQueryOptions object, and writes a BillQueryOptions object back out as result
 * rows. FillBillRequest sets the header fields and then calls processLineItems and
 * processExpenseLines, in that order. Both helpers branch on VF(): the VF() == 1 path matches each
 * row to a line id already held in pApplicationData, while the VF() == 0 path appends every row as
 * a new line. FillCustomFields stores named custom field values in a separate step. WriteResponse,
 * WriteOutput and WriteOutputByType are a chain of overloads ending in a dispatch on outputitem,
 * which decides whether each line gets its own row or all lines share one; several values pass
 * between the fill and output sides as keyed strings given to ed, so the key text on both sides
 * must match.
 */
using System;
using System.Text;

namespace QuickBooksAdapter
{
	/// <summary>
	/// Holds no instance fields; each method works only on the RequestContext and BillQueryOptions
	/// passed to it, plus the static descriptor strings declared at the end of the class.
	/// </summary>
	internal class BillRequestWriter : BaseRequestBuilder
	{
		/// <summary>
		/// Generates the group columns for the item tables (Bill.LineItems, VendorCredit.LineItems, etc).
		/// </summary>
		protected internal virtual string ItemInputFields()
		{
            // Names ending in '#' are the columns processLineItems reads per row index through
            // exEng.yb. The itemlineid and item_behavior descriptors are listed only when VF()
            // returns 1, which is the same condition under which processLineItems throws if a row
            // gives no item_behavior, or gives a behavior other than ADD without an itemlineid.
            string itemcolumns = "<input name=itemname#     \t\t\t\t    desc='The name of the kind of item.' /><input name=itemid#     \t\t\t\t            desc='The id of the kind of item.' /><input name=itemgroup#     \t\t\t\t        desc='The name of the group of line items.' /><input name=itemgroupid#     \t\t\t\t      desc='The id of the group of line items.' /><input name=itemdescription#     \t\t\t\t  desc='A description of the item.' /><input name=itemquantity#     \t\t\t\t      desc='The quantity of items or item group.' /><input name=itemtaxcode#     \t\t\t    \t  desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' /><input name=itemtaxcodeid#     \t\t\t\t    desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' /><input name=itemamount#     \t\t\t\t        desc='The total amount of this item.' /><input name=itemunitofmeasure#     \t\t\t\tdesc='Unit of measure describing the Quantity. This requires QBXML Version 7.0 or higher.' /><input name=itemoverrideaccount#     \t\t\tdesc='An account which will override the default account for the line item.' /><input name=itemoverrideaccountid#     \t\tdesc='An account which will override the default account for the line item.' /><input name=itemcost#     \t\t\t\t          desc='Unit cost for an item.' /><input name=itemcustomer#     \t\t\t\t      desc='The name of the customer who ordered the item. ' /><input name=itemcustomerid#     \t\t\t\t    desc='The unique id of the customer who ordered the item. ' /><input name=itemclass#     \t\t\t\t        desc='The class of item.' /><input name=itemclassid#     \t\t\t\t      desc='Unique id for the class of item.' /><input name=iteminventorysiteid#           desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/><input name=iteminventorysitename#         desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/><input name=iteminventorysitelocationid#     desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/><input name=iteminventorysitelocationname#   desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/><input name=itemserialnumber#        desc='The serial number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/><input name=itemlotnumber#           desc='The lot number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>" + (VF() == 1 ? "<input name=itemlineid#     desc='The line id of the item. This lineId used to update this item.' />" : "") + (VF() == 1 ? "<input name=item_behavior#   desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") + 
			"<input name=itembillablestatus#     \t\t\t\tdesc='Billing status of this item.' values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />";

			return itemcolumns;
		}

		/// <summary>
		/// Generates the columns for the expense tables (Bill.ExpenseLines, VendorCredit.ExpenseLines, etc).
		/// </summary>
		protected internal virtual string ExpenseInputFields()
		{
			// Unlike the item list, expenselineid is listed whatever VF() returns; only
			// expensebehavior depends on VF() == 1, matching the check in processExpenseLines that
			// throws when it is missing on that path.
			string expenselinecolumns = 
                "<input name=expenseaccount#            desc='The account that this expense is being charged to.'/>" + 
                "<input name=expenseaccountid#               desc='The account that this expense is being charged to.'/>" +
                "<input name=expensememo#                    desc='A memo for this expense line.'/>" + 
                "<input name=expenseamount#     \t           desc='The total amount of this expense line.' />" + 
                "<input name=expensebillablestatus#     \t\t desc='The billing status of this expense line. '  values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />" + 
                "<input name=expensecustomer#     \t\t\t\t   desc='The customer associated with this expense line.' />" + 
                "<input name=expensecustomerid#     \t\t\t\t desc='The unique id of the customer associated with this expense line.' />" + 
				"<input name=expenseclass#     \t\t\t\t       desc='The class name of this expense. ' />" + 
                "<input name=expenseclassid#     \t\t\t\t     desc='The class name of this expense. ' />" + 
                "<input name=expensetaxcode#     \t\t\t\t     desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />" + 
				"<input name=expensetaxcodeid#     \t\t\t\t   desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />" +
			    (VF() == 1 ? "<input name=expensebehavior#  desc='The behavior for the expense. This is required for updating expenses. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") + 
				"<input name=expenselineid#                  desc='The line id of this item. The lineId can be used to update this item.'/> ";
			return expenselinecolumns;
		}

		/// <summary>
		/// Generates the inputs for the bill table.
		/// </summary>
		protected internal virtual string BillInputFields()
		{
			// Header-level inputs for a bill. The customFieldMode entry declares XML as its
			// default, and outputLineItems passes the customFieldMode input to g when writing
			// custom fields for item group lines.
			StringBuilder builder = new StringBuilder();
			builder.Append("<input name=vendorname    desc='Reference to the vendor for this transaction.' />");
			builder.Append("<input name=vendorid           desc='Unique id of the vendor for this transaction.' />");
			builder.Append("<input name=date               desc='Date of transaction.' />");
			builder.Append("<input name=referencenumber    desc='Reference number for the transaction.'/>");
			builder.Append("<input name=duedate            desc='Date when payment is due.'/>");
			builder.Append("<input name=terms              desc='Reference to terms of payment.'/>");
			builder.Append("<input name=termsid            desc='Reference to terms of payment.'/>");
			builder.Append("<input name=accountspayable    desc='Reference to the Accounts Payable account.'/>");
			builder.Append("<input name=accountspayableid  desc='Reference to the Accounts Payable account.'/>");
			builder.Append("<input name=includelinkedtxns  desc='Boolean indicating whether to include linked transactions in the response.' />");
			builder.Append("<input name=linktotxnid        desc='The LinkToTxnId property allows you to link to an entire transaction, pulling in all of its line items.'/>");
			builder.Append("<input name=exchangerate       desc='Exchange Rate is the market price for which this currency can be exchanged for the currency used by the QuickBooks company file as the \"home\" currency.'/>");
			builder.Append("<input name=istaxincluded      desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>");
			builder.Append("<input name=memo               desc='Memo of transaction.'/>");
			builder.Append("<input name=customFieldMode    desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>");
			return builder.ToString();
		}

		/// <summary>
		/// Each header field is copied only when d() is true for the string exEng.DZ returns under
		/// its name, so an input left out of the request leaves whatever pApplicationData already
		/// holds unchanged. Line items and expense lines are handled last, after every header field
		/// has been set.
		/// </summary>
		protected internal void FillBillRequest(RequestContext exEng, BillQueryOptions pApplicationData)
		{
			string includeRetElements = exEng.DZ("includeretelements");
			StringSet<string> retElements = new StringSet<string>();
			VH(includeRetElements, retElements);

			String refNumber = exEng.DZ("referencenumber");
			if (d(refNumber))
			{
				pApplicationData.eJ(refNumber);
			}

			String vendorName = exEng.DZ("vendorname");
			if (d(vendorName))
			{
				pApplicationData.ep(vendorName);
			}

			String vendorId = exEng.DZ("vendorid");
			if (d(vendorId))
			{
				pApplicationData.eq(vendorId);
			}

            String date = exEng.DZ("date");
            if (d(date))
            {
                // Dates are passed through s() before reaching their setters; the other header
                // text fields are passed on unchanged.
                pApplicationData.eA(s(date));
            }

			String dueDate = exEng.DZ("duedate");
			if (d(dueDate))
			{
                pApplicationData.Y(s(dueDate));
			}

			String terms = exEng.DZ("terms");
			if (d(terms))
			{
				pApplicationData.em(terms);
			}

			String termsId = exEng.DZ("termsid");
			if (d(termsId))
			{
				pApplicationData.eb(termsId);
			}

			String apAccount = exEng.DZ("accountspayable");
			if (d(apAccount))
			{
				pApplicationData.v(apAccount);
			}

			String apAccountId = exEng.DZ("accountspayableid");
			if (d(apAccountId))
			{
				pApplicationData.s(apAccountId);
			}

			String memo = exEng.DZ("memo");
			if (d(memo))
			{
				pApplicationData.ev(memo);
			}

			String customFieldString = exEng.DZ("customfield");
			if (d(customFieldString))
			{
				pApplicationData.se(BoolFormatter.f(customFieldString));
			}

			String linkToTxnId = exEng.DZ("linktotxnid");
			if (d(linkToTxnId))
			{
				pApplicationData.ee(linkToTxnId);
			}

			// Tax totals, the exchange rate and the tax-included flag have no dedicated setter
			// here and are handed to ed as 'Name=value' strings. outputCommonFields passes the
			// bare names ExchangeRate and IsTaxIncluded to ed, so renaming a key on only one side
			// breaks the pairing.
			String tax1Total = exEng.DZ("tax1total");
			if (d(tax1Total))
			{
				pApplicationData.ed("Tax1Total=" + tax1Total);
			}

			String tax2Total = exEng.DZ("tax2total");
			if (d(tax2Total))
			{
				pApplicationData.ed("Tax2Total=" + tax2Total);
			}

			String exchangerate = exEng.DZ("exchangerate");
			if (d(exchangerate))
			{
				pApplicationData.ed("ExchangeRate=" + exchangerate);
			}

            String istaxincluded = exEng.DZ("istaxincluded");
            if (d(istaxincluded))
            {
                    // StringHelper2.sT yields a bool (it is used as a condition in
                    // outputCommonFields), so the concatenated text is its string form, giving for
                    // example 'IsTaxIncluded=True' or 'IsTaxIncluded=False' rather than the raw
                    // input.
                    pApplicationData.ed("IsTaxIncluded=" + StringHelper2.sT(istaxincluded, false));
            }

			// Both helpers keep their own line id snapshot and clearFlagIds list; the only state
			// they share is pApplicationData.
			processLineItems(exEng, pApplicationData);
			processExpenseLines(exEng, pApplicationData);
        }

		/// <summary>
		/// Turns request rows into item lines on pApplicationData. On the VF() == 1 path each row
		/// must name ADD, DELETE or UPDATE and, unless it is ADD, an itemlineid matching one of the
		/// ids present at entry. On the VF() == 0 path every row appends a line. After the row loop
		/// the VF() == 1 path replays the saved payloads, optionally removes lines the request
		/// never mentioned, and sets ClearItemLinesFlag when no item lines remain.
		/// </summary>
		private void processLineItems(RequestContext exEng, BillQueryOptions pApplicationData)
        {
			// Stays null unless VF() == 1; it is read only inside the later VF() == 1 block, so
			// that block never sees it null.
			String[] existingLineIds = null;
			int loop = 0;
			// Filled at entry on the VF() == 1 path and replayed onto pApplicationData after all
			// rows have been processed.
			LineItemList payloads = new LineItemList();

			// handle the Update mode
			if (VF() == 1)
            {
				// store the original line ids for the deleteabsentlines pass
				existingLineIds = new string[pApplicationData.wb()];
				// The ids are copied before any row changes the list, so deleteabsentlines later
				// compares against the lines present at entry, not those left after the deletes
				// and adds below.
				for (int i = 0; i < pApplicationData.wb(); i++)
				{
					existingLineIds[i] = pApplicationData.sn(i);

					// A record is saved only for lines where StringHelper2.No is false for sp(i),
					// which is the same call that supplies the itemgroupid fallback for UPDATE
					// rows; each record is built from wg() and the line's sY(i) text.
					if (!StringHelper2.No(pApplicationData.sp(i)))
                    {
						LineItemRecord pair = new LineItemRecord();
						pair.B(0);
						pair.Ju(pApplicationData.wg());
						pair.Ja(pApplicationData.sY(i));
						payloads.Add(pair);
					}
				}

				// On this path the loop bound is exEng.DV("item_behavior"), keyed on the behavior
				// column rather than on all item* columns as on the VF() == 0 path.
				loop = exEng.DV("item_behavior");
			}
			else if (VF() == 0)
            {
				// get the max loop number from all item fields
				IStringStore row = exEng.Fa();
				// loop becomes the largest bN value among the names bU returns for 'item*', or
				// stays 0 when none are returned. Example: bN values 2, 5 and 3 give loop = 5, so
				// five rows are processed.
				String[] itemFieldNames = row.bU("item*");

				for (int i = 0; i < itemFieldNames.Length; i++)
				{
					if (row.bN(itemFieldNames[i]) > loop)
					{
						loop = row.bN(itemFieldNames[i]);
					}
				}

				pApplicationData.ww();
			}

			// Comma-terminated list of every line id the request referred to, e.g. "80-1,82-1,".
			// deleteabsentlines removes only lines whose ids are absent from it.
			String clearFlagIds = "";

			for (int i = 0; i < loop; i++)
			{
				// The values are later tested with StringHelper2.No and, in the UPDATE branch,
				// with == null, so a null result and an empty one are not treated the same
				// everywhere.
				string itemlineid = exEng.yb("itemlineid", i);
				string itemname = exEng.yb("itemname", i);
				string itemid = exEng.yb("itemid", i);
				string itemdescription = exEng.yb("itemdescription", i);
				string itemquantity = exEng.yb("itemquantity", i);
				string itemunitofmeasure = exEng.yb("itemunitofmeasure", i);
				string itemcost = exEng.yb("itemcost", i);
				string itemamount = exEng.yb("itemamount", i);
				string itemcustomer = exEng.yb("itemcustomer", i);
				string itemcustomerid = exEng.yb("itemcustomerid", i);
				string itemclass = exEng.yb("itemclass", i);
				string itemclassid = exEng.yb("itemclassid", i);
				string itemtaxcode = exEng.yb("itemtaxcode", i);
				string itemtaxcodeid = exEng.yb("itemtaxcodeid", i);
				string itembillablestatus = exEng.yb("itembillablestatus", i);
				string itemoverrideaccount = exEng.yb("itemoverrideaccount", i);
				string itemoverrideaccountid = exEng.yb("itemoverrideaccountid", i);
				string itemgroup = exEng.yb("itemgroup", i);
				string itemgroupid = exEng.yb("itemgroupid", i);
				string behavior = exEng.yb("item_behavior", i);

				string iteminventorysiteid = exEng.yb("iteminventorysiteid", i);
				string iteminventorysitename = exEng.yb("iteminventorysitename", i);
				string iteminventorylocationsiteid = exEng.yb("iteminventorysitelocationid", i);
				string iteminventorylocationsitename = exEng.yb("iteminventorysitelocationname", i);
				string itemserialnumber = exEng.yb("itemserialnumber", i);
                string itemlotnumber = exEng.yb("itemlotnumber", i);

				// lineNumber is the index in pApplicationData that the setters below write to. It
				// starts as the row index, and the VF() == 1 branch replaces it with the index of
				// the matched line id or of the slot used for an ADD.
				int lineNumber = i;
				if (VF() == 1)
				{
					if (StringHelper2.No(behavior))
					{
						throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", new Object[] { "item_behavior" });
					}

					// The row is skipped before any behavior handling when f(payloads, 0, exEng,
					// i) returns true, but f is consulted only when StringHelper2.No is false for
					// at least one of itemgroup, itemgroupid and itemlineid.
					if (!(StringHelper2.No(itemgroup) && StringHelper2.No(itemgroupid) && StringHelper2.No(itemlineid))
						&& f(payloads, 0, exEng, i))
					{
						continue;
					}

					// ADD stores "-1" as the line id and takes lineNumber from wb() as read before
					// wl() is called. Example: if wb() returns 3, the setters below write to index
					// 3 and wl() runs once.
					if (behavior.ToUpper().Equals("ADD"))
					{
						itemlineid = "-1";
						lineNumber = pApplicationData.wb();
						pApplicationData.wl();
					}
					// check and verify the line id
					else if (!StringHelper2.No(itemlineid))
					{
						bool bFound = false;

						// The id is recorded before the search; an unknown id throws just below,
						// so a failed match never reaches the deleteabsentlines pass.
						clearFlagIds += itemlineid + ",";

						// Linear search over the current ids; the first match wins, so duplicate
						// ids resolve to the lowest index.
						for (int j = 0; j < pApplicationData.wb(); j++)
						{
							if (itemlineid.Equals(pApplicationData.sn(j)))
							{
								lineNumber = j;
								bFound = true;
								break;
							}
						}

						if (!bFound)
						{
							throw QueryErrorFactory.CreateBadRequest("500", "The line item of lineid {0} can not be found.", new Object[] { itemlineid });
						}
					}
					else
					{
						// Every behavior other than ADD must name itemlineid, so DELETE and UPDATE
						// rows without one fail here.
						throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", new Object[] { "itemlineid" });
					}

					// DELETE removes the matched index and skips the setters, the amount recompute
					// and the custom field merge. Later rows search the ids again rather than
					// reusing indexes, so index changes caused by a removal do not send them to
					// the wrong line.
					if (behavior.ToUpper().Equals("DELETE"))
					{
						// remove this line item
						pApplicationData.sv(lineNumber);
						continue;
					}

					if (behavior.ToUpper().Equals("UPDATE"))
					{
						// Only null inputs are filled from the existing line through sd, sp, sk
						// and sR; an empty string is kept as given. These four values decide below
						// whether the group branch or the item branch runs, so restoring them
						// keeps an updated line in the same branch it used before.
						if (itemgroup == null)
						{
							itemgroup = pApplicationData.sd(lineNumber);
						}
						if (itemgroupid == null)
						{
							itemgroupid = pApplicationData.sp(lineNumber);
						}
						if (itemname == null)
						{
							itemname = pApplicationData.sk(lineNumber);
						}
						if (itemid == null)
						{
							itemid = pApplicationData.sR(lineNumber);
						}
					}

					// Runs for ADD rows, storing "-1", and for UPDATE rows, once the line index
					// has been settled.
					pApplicationData.Xv(lineNumber, itemlineid);
				}
				else if (VF() == 0)
				{
					// Each VF() == 0 row appends through wl(); lineNumber stays equal to i on this
					// path.
					pApplicationData.wl();
				}

				// A group reference takes priority: when either group field passes
				// StringHelper2.No as false, the row's item name, id, description, cost, amount,
				// customer, class, tax code, billable status, override account, inventory site,
				// serial and lot values are all ignored. Quantity and unit of measure are set in
				// both cases.
				bool itemNameOrGroupExists = false;
				if (!StringHelper2.No(itemgroup) || !StringHelper2.No(itemgroupid))
				{
					itemNameOrGroupExists = true;
				}

				if (!StringHelper2.No(itemquantity))
				{
					// Item quantity, cost and amount are passed to fB with 5, whereas expense
					// amounts use 2.
					pApplicationData.Xw(lineNumber, fB(itemquantity, 5));
				}

				if (d(itemunitofmeasure))
				{
					pApplicationData.XJ(lineNumber, itemunitofmeasure);
				}

				if (itemNameOrGroupExists)
				{
					if (!StringHelper2.No(itemgroup))
					{
						pApplicationData.Xr(lineNumber, itemgroup);
					}
					if (!StringHelper2.No(itemgroupid))
					{
						pApplicationData.XC(lineNumber, itemgroupid);
					}
				}
				else
				{
					if (!StringHelper2.No(itemname))
					{
						pApplicationData.Xy(lineNumber, itemname);
					}
					if (!StringHelper2.No(itemid))
					{
					    pApplicationData.XH(lineNumber, itemid);
					}
					if (d(itemdescription))
					{
						pApplicationData.Xb(lineNumber, itemdescription);
					}
					if (!StringHelper2.No(itemcost))
					{
						pApplicationData.Xu(lineNumber, fB(itemcost, 5));
					}
					if (!StringHelper2.No(itemamount))
					{
						pApplicationData.Xq(lineNumber, fB(itemamount, 5));
					}
					if (d(itemcustomer))
					{
						pApplicationData.XD(lineNumber, itemcustomer);
					}
					if (d(itemcustomerid))
					{
						pApplicationData.XP(lineNumber, itemcustomerid);
					}
					if (d(itemclass))
					{
					    pApplicationData.XI(lineNumber, itemclass);
					}
					if (d(itemclassid))
					{
						pApplicationData.Xm(lineNumber, itemclassid);
					}
					if (d(itemtaxcode))
					{
						pApplicationData.XN(lineNumber, itemtaxcode);
					}
					if (d(itemtaxcodeid))
					{
						pApplicationData.Xl(lineNumber, itemtaxcodeid);
					}
                    if (!StringHelper2.No(itembillablestatus))
                    {
						// Input text goes through ParseBillableStatus here, and the output writers
						// pass the stored value through FormatBillableStatus.
						pApplicationData.XF(lineNumber, BillableStatusConverter.ParseBillableStatus(itembillablestatus));
                    }
					if (d(itemoverrideaccount))
                    {
						pApplicationData.Xt(lineNumber, itemoverrideaccount);
					}
					if (d(itemoverrideaccountid))
					{
						pApplicationData.XK(lineNumber, itemoverrideaccountid);
					}

					// Inventory site, serial and lot values have no setter and are passed to ed as
					// 'LineItems[n].Key=value', with n the target lineNumber. outputLineItems
					// passes the same keys, such as 'LineItems[2].SerialNumber', by line index, so
					// both the key text and the index must agree.
					if (d(iteminventorysiteid))
                    {
						pApplicationData.ed("LineItems[" + lineNumber + "].InventorySiteId=" + iteminventorysiteid);
					}

					if (d(iteminventorysitename))
					{
						pApplicationData.ed("LineItems[" + lineNumber + "].InventorySiteName=" + iteminventorysitename);
					}

					if (d(iteminventorylocationsitename))
					{
						pApplicationData.ed("LineItems[" + lineNumber + "].InventorySiteLocationName=" + iteminventorylocationsitename);
					}
					if (d(iteminventorylocationsiteid))
					{
						pApplicationData.ed("LineItems[" + lineNumber + "].InventorySiteLocationId=" + iteminventorylocationsiteid);
					}

					if (d(itemserialnumber))
					{
						pApplicationData.ed("LineItems[" + lineNumber + "].SerialNumber=" + itemserialnumber);
					}

					if (d(itemlotnumber))
					{
						pApplicationData.ed("LineItems[" + lineNumber + "].LotNumber=" + itemlotnumber);
					}
				}

				// special processing for updating amount
				if (VF() == 1 && behavior.ToUpper().Equals("UPDATE") && StringHelper2.No(itemamount))
				{
					double doubleRate = 0;
					double doubleQuantity = 0;

					doubleRate = g(pApplicationData.sb(lineNumber));
					doubleQuantity = g(pApplicationData.sO(lineNumber));

					if (doubleRate >= 0 && doubleQuantity >= 0)
					{
						pApplicationData.Xq(lineNumber, fA(doubleRate * doubleQuantity, 2));
					}
				}

				// Parse Custom Field sub-Aggregates
				if (VF() == 0)
                {
					// Only the VF() == 0 path merges custom fields. The position after the first
					// '>' and the position of the last '<' in the line's existing sY(i) text are
					// passed with it to StringHelper.g. The result, followed by csv, is wrapped in
					// ItemGroupLineAdd or ItemLineAdd depending on itemNameOrGroupExists and
					// written back with XX. Indexing by i matches lineNumber on this path.
					string csv = K(exEng, "ItemCustomFields", i);
					if (!StringHelper2.No(csv))
                    {
						String aggregateHeader = itemNameOrGroupExists ? "<ItemGroupLineAdd>" : "<ItemLineAdd>";
						String aggregateFooter = itemNameOrGroupExists ? "</ItemGroupLineAdd>" : "</ItemLineAdd>";
						String aggregateXml = pApplicationData.sY(i);
						pApplicationData.XX(i, aggregateHeader + StringHelper.g(aggregateXml, aggregateXml.IndexOf(">") + 1, aggregateXml.LastIndexOf("<")) + csv + aggregateFooter);
					}
                }
			}

			if (VF() == 1)
			{
				// Each saved record is replayed after all rows. A record whose g() is "-1" is
				// appended: index is read from wb() before wl(). Any other record is written with
				// XX onto the line whose sn(j) equals its id, and that id joins clearFlagIds so
				// deleteabsentlines keeps the line. A record whose id matches no remaining line,
				// for example after a DELETE, is not written.
				for (int i = 0; i < payloads.VX(); i++)
				{
					int index = pApplicationData.wb();

					LineItemRecord pair = (LineItemRecord)payloads.f(i);
					String lineid = pair.g();
					if (lineid.Equals("-1"))
					{
						// new add
						pApplicationData.wl();
						pApplicationData.XX(index, pair.d());
					}
					else
					{
						clearFlagIds += lineid + ",";

						// Only the first index lines are searched, index being the wb() value read
						// at the start of this iteration.
						for (int j = 0; j < index; j++)
						{
							if (lineid.Equals(pApplicationData.sn(j)))
							{
								pApplicationData.XX(j, pair.d());
								break;
							}
						}
					}
				}

				// The value is lower-cased and tested with Contains, so 'BillLineItems' and a list
				// such as 'billlineitems,billexpenseitems' both start this pass.
				if (!StringHelper2.No(exEng.DZ("deleteabsentlines")))
                {
					String deleteAbsentLines = exEng.DZ("deleteabsentlines").ToLower();
					if (deleteAbsentLines.Contains("billlineitems"))
                    {
						// remove the line item which doesn't exist in the Add
						for (int i = 0; i < existingLineIds.Length; i++)
						{
							string removeLineId = existingLineIds[i];
							if (("," + clearFlagIds).IndexOf("," + removeLineId + ",") == -1)
							{
								// The current index is searched instead of reusing the snapshot
								// position, because ADD and DELETE rows have changed the list
								// since the snapshot was taken.
								for (int j = 0; j < pApplicationData.wb(); j++)
								{
									if (removeLineId.Equals(pApplicationData.sn(j)))
									{
										pApplicationData.sv(j);
										break;
									}
								}
							}
						}
					}
				}

				// Update mode, remove all line items
				if (loop > 0 && pApplicationData.wb() == 0)
				{
					pApplicationData.ed("ClearItemLinesFlag=True");
				}
			}
        }

		/// <summary>
		/// Follows the same scheme as processLineItems for expense lines, using u(), O(j), t() and
		/// x() where the item code uses wb(), sn(j), wl() and sv(). There is no group skip, no
		/// UPDATE fallback for null values, no amount recompute and no payload replay, and
		/// deleteabsentlines here looks for 'billexpenseitems'.
		/// </summary>
		private void processExpenseLines(RequestContext exEng, BillQueryOptions pApplicationData)
        {
			// Stays null unless VF() == 1 and is read only in the VF() == 1 block after the loop.
			String[] existingLineIds = null;
			int loop = 0;

			// handle the Update mode
			if (VF() == 1)
			{
				// store the original line ids for the deleteabsentlines pass
				existingLineIds = new string[pApplicationData.u()];
				// The ids are copied before any row changes the list, so the deleteabsentlines
				// pass compares against the expense lines present at entry.
				for (int i = 0; i < pApplicationData.u(); i++)
				{
					existingLineIds[i] = pApplicationData.O(i);
				}

				// On this path the loop bound is exEng.DV("expensebehavior"); the VF() == 0 path
				// instead takes the largest bN value over all 'expense*' names.
				loop = exEng.DV("expensebehavior");
			}
			else if (VF() == 0)
			{
				// get the max loop number from all expense fields
				IStringStore row = exEng.Fa();
				// loop becomes the largest bN value among the returned names, or stays 0 when none
				// are returned. Example: values 1 and 4 give four rows.
				String[] fieldNames = row.bU("expense*");

				for (int i = 0; i < fieldNames.Length; i++)
				{
					if (row.bN(fieldNames[i]) > loop)
					{
						loop = row.bN(fieldNames[i]);
					}
				}

				pApplicationData.f();
			}

			// Comma-terminated list of every expense line id the request referred to, checked by
			// the deleteabsentlines pass below.
			String clearFlagIds = "";
			// Process Expense item
			for (int i = 0; i < loop; i++)
			{
				string expenseaccount = exEng.yb("expenseaccount", i);
				string expenseaccountid = exEng.yb("expenseaccountid", i);
				string expensememo = exEng.yb("expensememo", i);
				string expenseamount = exEng.yb("expenseamount", i);
				String expensebillablestatus = exEng.yb("expensebillablestatus", i);
				string expensecustomer = exEng.yb("expensecustomer", i);
				string expensecustomerid = exEng.yb("expensecustomerid", i);
				string expenseclass = exEng.yb("expenseclass", i);
				string expenseclassid = exEng.yb("expenseclassid", i);
				string expensetaxcode = exEng.yb("expensetaxcode", i);
				string expensetaxcodeid = exEng.yb("expensetaxcodeid", i);
				string expenselineid = exEng.yb("expenselineid", i);
				String behavior = exEng.yb("expensebehavior", i);

				// Starts as the row index; the VF() == 1 branch replaces it with the matched or
				// newly appended index.
				int lineNumber = i;
				if (VF() == 1)
				{
					if (StringHelper2.No(behavior))
					{
						throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", new Object[] { "expensebehavior" });
					}

					// ADD stores "-1" and takes lineNumber from u() as read before t() is called,
					// the same pattern as for item lines.
					if (behavior.ToUpper().Equals("ADD"))
					{
						expenselineid = "-1";
						lineNumber = pApplicationData.u();
						pApplicationData.t();
					}
					// check and verify the line id
					else if (!StringHelper2.No(expenselineid))
					{
						bool bFound = false;

						// Recorded before the search; an id that is not found throws, so it never
						// reaches the deleteabsentlines pass.
						clearFlagIds += expenselineid + ",";

						for (int j = 0; j < pApplicationData.u(); j++)
						{
							if (expenselineid.Equals(pApplicationData.O(j)))
							{
								lineNumber = j;
								bFound = true;
								break;
							}
						}

						if (!bFound)
						{
							throw QueryErrorFactory.CreateBadRequest("500", "The expense item of lineid {0} can not be found.", new Object[] { expenselineid });
						}
					}
					else
					{
						throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", new Object[] { "expenselineid" });
					}

					// DELETE removes the matched index and skips all setters; later rows search
					// the ids again, so the removal does not send them to the wrong line.
					if (behavior.ToUpper().Equals("DELETE"))
					{
						// remove this line item
						pApplicationData.x(lineNumber);
						continue;
					}

					// Runs for every non-DELETE row on this path, storing "-1" for an ADD row.
					pApplicationData.J(lineNumber, expenselineid);
				}
				else if (VF() == 0)
				{
					pApplicationData.t();
				}

				if (!StringHelper2.No(expenseaccount))
				{
					pApplicationData.m(lineNumber, expenseaccount);
				}
				if (!StringHelper2.No(expenseaccountid))
				{
					pApplicationData.q(lineNumber, expenseaccountid);
				}
				if (d(expensememo))
				{
					pApplicationData.E(lineNumber, expensememo);
				}
				if (!StringHelper2.No(expenseamount))
				{
					// Expense amounts go to fB with 2, not 5 as item amounts do.
					pApplicationData.u(lineNumber, fB(expenseamount, 2));
				}
				if (!StringHelper2.No(expensebillablestatus))
				{
					pApplicationData.P(lineNumber, BillableStatusConverter.ParseBillableStatus(expensebillablestatus));
				}
				if (d(expensecustomer))
				{
					pApplicationData.l(lineNumber, expensecustomer);
				}
				if (d(expensecustomerid))
				{
					pApplicationData.t(lineNumber, expensecustomerid);
				}
				if (d(expenseclass))
				{
					pApplicationData.K(lineNumber, expenseclass);
				}
				if (d(expenseclassid))
				{
					pApplicationData.v(lineNumber, expenseclassid);
				}
				if (d(expensetaxcode))
				{
					pApplicationData.XS(lineNumber, expensetaxcode);
				}
				if (d(expensetaxcodeid))
				{
					pApplicationData.O(lineNumber, expensetaxcodeid);
				}

				// Parse Custom Field sub-Aggregates
				if (VF() == 0)
                {
					// Only the VF() == 0 path merges custom fields. The bare key
					// 'ExpenseLineAggregate[i]' is passed to ed, and the result is bracketed by
					// its first '>' and last '<' and then passed back as
					// 'ExpenseLineAggregate[i]=...' wrapped in ExpenseLineAdd with csv appended.
					// outputExpenseLines passes the same key to ed when writing
					// expensecustomfield#.
					string csv = K(exEng, "ExpenseCustomFields", i);
					if (!StringHelper2.No(csv))
                    {
						String expenseLine = pApplicationData.ed("ExpenseLineAggregate[" + i + "]");
						pApplicationData.ed("ExpenseLineAggregate[" + i + "]="
							+ "<ExpenseLineAdd>" + 
							StringHelper.g(expenseLine, expenseLine.IndexOf(">") + 1, expenseLine.LastIndexOf("<")) + 
							csv + "</ExpenseLineAdd>");
					}
                }
			}

			if (VF() == 1)
			{
				// Lower-cased and tested with Contains, so the value can name both 'billlineitems'
				// and 'billexpenseitems' at once.
				if (!StringHelper2.No(exEng.DZ("deleteabsentlines")))
                {
					String deleteAbsentLines = exEng.DZ("deleteabsentlines").ToLower();
					if (deleteAbsentLines.Contains("billexpenseitems"))
                    {
						// remove the line item which doesn't exist in the Add
						for (int i = 0; i < existingLineIds.Length; i++)
						{
							string removeLineId = existingLineIds[i];

							if (("," + clearFlagIds).IndexOf("," + removeLineId + ",") == -1)
							{
								// The current index is searched again, since ADD and DELETE rows
								// have changed the list since the snapshot was taken.
								for (int j = 0; j < pApplicationData.u(); j++)
								{
									if (removeLineId.Equals(pApplicationData.O(j)))
									{
										pApplicationData.x(j);
										break;
									}
								}
							}
						}
					}
				}

				// Update mode, remove all expense line items
				if (loop > 0 && pApplicationData.u() == 0)
				{
					pApplicationData.ed("ClearExpenseLinesFlag=True");
				}
			}
        }

		/// <summary>
		/// Stores each custom field from the customfield_name and customfield_value rows with XE,
		/// skipping rows whose name fails StringHelper2.No; a null value is stored as an empty
		/// string. eR is called with wM() before the loop when customFieldNum is above 0, and again
		/// after the loop when at least one field was stored. On the VF() == 1 path, s(exEng,
		/// pApplicationData) runs last.
		/// </summary>
		protected internal void FillCustomFields(RequestContext exEng, BillQueryOptions pApplicationData)
		{
			int customFieldNum = exEng.DV("customfield_name");
			bool foundCustomFields = false;

			// Passed to ed whatever the custom field count, so this key is set even when no custom
			// field rows follow.
			pApplicationData.ed("IncludeRetElements=TxnID,EditSequence,DataExtRet");

			if (customFieldNum > 0)
			{
				pApplicationData.eR(pApplicationData.wM());
			}

			for (int i = 0; i < customFieldNum; i++)
			{
				String custom_field_name = exEng.yb("customfield_name", i);
				if (!StringHelper2.No(custom_field_name))
				{
					String value = exEng.yb("customfield_value", i);
					// A name given without a value is stored with an empty string rather than
					// skipped.
					value = value != null ? value : "";
					pApplicationData.XE(custom_field_name, value);
					foundCustomFields = true;
				}
			}

			if (foundCustomFields)
			{
				pApplicationData.eR(pApplicationData.wM());
			}

			if (VF() == 1)
			{
				s(exEng, pApplicationData);
			}
		}

		/// <summary>
		/// Passes a newly created StringSet with nothing added to WriteOutput, which adds an empty
		/// tag.
		/// </summary>
		protected internal void WriteResponse(RequestContext exEng, BillQueryOptions pApplicationData)
        {
			WriteOutput(exEng, pApplicationData, new StringSet<string>());
		}

		protected internal void WriteOutput(RequestContext exEng, BillQueryOptions pApplicationData, StringSet<string> mapOfFields)
        {
			WriteOutputByType(exEng, pApplicationData, "", mapOfFields);
		}

		/// <summary>
		/// outputitem chooses the row layout. An exact, case-sensitive 'lineitem', 'expenseitem' or
		/// 'linkedtxn' runs only that writer with parent set to true, and the writer makes its own
		/// 'rows@next' and FI() calls for each entry. Any other value, or none, runs all four
		/// writers with parent set to false and makes one 'rows@next' and FI() call afterwards.
		/// </summary>
		protected internal void WriteOutputByType(RequestContext exEng, BillQueryOptions pApplicationData, string tag, StringSet<string> mapOfFields)
        {
            Y(exEng, null, pApplicationData.wH());

            string outputitem = exEng.DZ("outputitem");

			if (!StringHelper2.No(outputitem) && outputitem.Equals("lineitem"))
            {
                outputLineItems(exEng, pApplicationData, true, tag, mapOfFields);
            }
            else if (!StringHelper2.No(outputitem) && outputitem.Equals("expenseitem"))
            {
                outputExpenseLines(exEng, pApplicationData, true, tag, mapOfFields);
            }
            else if (!StringHelper2.No(outputitem) && outputitem.Equals("linkedtxn"))
            {
                outputLinkedTxns(exEng, pApplicationData, true, tag, mapOfFields);
            }
            else
            {
                outputCommonFields(exEng, pApplicationData, mapOfFields);
                outputLineItems(exEng, pApplicationData, false, tag, mapOfFields);
                outputExpenseLines(exEng, pApplicationData, false, tag, mapOfFields);
                outputLinkedTxns(exEng, pApplicationData, false, tag, mapOfFields);

                exEng.yw("rows@next", tag);
                exEng.FI();
            }
        }

		/// <summary>
		/// When mapOfFields.l() is 0, every guarded field is written; otherwise only the fields
		/// whose key (TxnID, RefNumber, AmountDue and so on) mapOfFields contains.
		/// includelinkedtxns and linktotxnid are written in all cases. The date, time and open
		/// amount fields are also skipped when their value fails StringHelper2.No.
		/// </summary>
		private void outputCommonFields(RequestContext exEng, BillQueryOptions pApplicationData, StringSet<string> mapOfFields)
      {
			int fieldCount = mapOfFields.l();

			if (fieldCount == 0 || mapOfFields.Contains("TxnID"))
			{
				exEng.yw("id", pApplicationData.wM());
			}

			if (fieldCount == 0 || mapOfFields.Contains("RefNumber"))
			{
				exEng.yw("referencenumber", pApplicationData.wC());
			}

			if (fieldCount == 0 || mapOfFields.Contains("AmountDue"))
			{
				exEng.yw("amount", pApplicationData.l());
			}

			if (fieldCount == 0 || mapOfFields.Contains("Memo"))
			{
				exEng.yw("memo", pApplicationData.wj());
			}

			exEng.yw("includelinkedtxns", string.Concat(pApplicationData.d()));
			exEng.yw("linktotxnid", pApplicationData.wI());
			
			if (fieldCount == 0 || mapOfFields.Contains("ExchangeRate"))
			{
				// The bare key matches the 'ExchangeRate=' prefix FillBillRequest passes to ed;
				// IsTaxIncluded below pairs the same way.
				exEng.yw("exchangerate", pApplicationData.ed("ExchangeRate"));
			}

			if (fieldCount == 0 || mapOfFields.Contains("IsTaxIncluded"))
			{
				exEng.yw("istaxincluded", pApplicationData.ed("IsTaxIncluded"));
			}

			if (fieldCount == 0 || mapOfFields.Contains("TxnNumber"))
			{
				exEng.yw("txnnumber", pApplicationData.ed("TransactionNumber"));
			}

			if (fieldCount == 0 || mapOfFields.Contains("IsPaid"))
			{
				exEng.yw("ispaid", string.Concat(pApplicationData.wS()));
			}

			if (fieldCount == 0 || mapOfFields.Contains("VendorRef"))
			{
				exEng.yw("vendorname", pApplicationData.wp());
				exEng.yw("vendorid", pApplicationData.wt());
			}

			if (fieldCount == 0 || mapOfFields.Contains("APAccountRef"))
			{
				exEng.yw("accountspayable", pApplicationData.g());
				exEng.yw("accountspayableid", pApplicationData.A());
			}

			if (fieldCount == 0 || mapOfFields.Contains("TermsRef"))
			{
				exEng.yw("terms", pApplicationData.wf());
				exEng.yw("termsid", pApplicationData.wO());
			}

			if (fieldCount == 0 || mapOfFields.Contains("CurrencyRef"))
			{
				exEng.yw("currencyname", pApplicationData.ed("CurrencyName"));
				exEng.yw("currencyid", pApplicationData.ed("CurrencyId"));
			}

			if ((fieldCount == 0 || mapOfFields.Contains("TxnDate")) && !StringHelper2.No(pApplicationData.wV()))
			{
				exEng.yw("date", pApplicationData.wV());
			}

			if ((fieldCount == 0 || mapOfFields.Contains("DueDate")) && !StringHelper2.No(pApplicationData.O()))
			{
				exEng.yw("duedate", pApplicationData.O());
			}

			if ((fieldCount == 0 || mapOfFields.Contains("TimeCreated")) && !StringHelper2.No(pApplicationData.ed("TimeCreated")))
			{
				exEng.yw("timecreated", pApplicationData.ed("TimeCreated"));
			}

			if ((fieldCount == 0 || mapOfFields.Contains("TimeModified")) && !StringHelper2.No(pApplicationData.ed("TimeModified")))
			{
				exEng.yw("timemodified", pApplicationData.ed("TimeModified"));
			}

			if ((fieldCount == 0 || mapOfFields.Contains("OpenAmount"))
				&& g(exEng.DZ("")) > 6
				&& !StringHelper2.No(pApplicationData.ed("OpenAmount")))
			{
				exEng.yw("openamount", pApplicationData.ed("OpenAmount"));
			}

			// Both line aggregates need IncludeLineItems to pass StringHelper2.sT with false as
			// its second argument, plus at least one line of that kind. The item aggregate is the
			// sY(i) text of every item line joined in index order, while the expense aggregate
			// comes from VE applied to wH() and the name ExpenseLineRet.
			if ((fieldCount == 0 || mapOfFields.Contains("ExpenseLineRet"))
				&& StringHelper2.sT(exEng.DZ("IncludeLineItems"), false)
				&& pApplicationData.u() > 0)
			{
				exEng.yw("ExpenseItemAggregate", VE(pApplicationData.wH(), "ExpenseLineRet"));
			}

			if ((fieldCount == 0 || mapOfFields.Contains("ItemLineRet"))
				&& StringHelper2.sT(exEng.DZ("IncludeLineItems"), false)
				&& pApplicationData.wb() > 0)
			{
                string itemaggregate = "";
				for (int i = 0; i < pApplicationData.wb(); i++)
                {
					itemaggregate += pApplicationData.sY(i);
                }
				exEng.yw("ItemAggregate", itemaggregate);
			}

			// Keyed on IncludeLinkedTxns, unlike the includelinkedtxns output above, which comes
			// from pApplicationData.d().
			if ((fieldCount == 0 || mapOfFields.Contains("LinkedTxn")) 
				&& StringHelper2.sT(exEng.DZ("IncludeLinkedTxns"), false) 
				&& pApplicationData.wQ() > 0)
			{
				exEng.yw("TransactionAggregate", VE(pApplicationData.wH(), "LinkedTxn"));
			}

			A(exEng, pApplicationData.wH());
        }

		/// <summary>
		/// outParent starts at -1. In parent mode every entry passes 0 as the third argument to Xy
		/// and gets its own row; otherwise the argument counts 0, 1, 2 and so on, so all linked
		/// transactions share the caller's row at separate positions. transactioncount is written
		/// first in both modes, and date and amount are skipped when they fail StringHelper2.No.
		/// </summary>
		private void outputLinkedTxns(RequestContext exEng, BillQueryOptions pApplicationData, bool parent, string tag, StringSet<string> mapOfFields)
      {
        int outParent = -1;
        int linkedTxnCount = pApplicationData.wQ();
        exEng.yw("transactioncount", string.Concat(linkedTxnCount));
        for (int i = 0; i < linkedTxnCount; i++)
        {
            if (parent)
            {
                outParent = 0;
            }
            else
                outParent++;

            exEng.Xy("transactionid", pApplicationData.eH(i), outParent);

            if (!StringHelper2.No(pApplicationData.sC(i)))
            {
                exEng.Xy("transactiondate", pApplicationData.sC(i), outParent);
            }
            exEng.Xy("transactionlinktype", pApplicationData.sU(i), outParent);
            exEng.Xy("transactionreferencenumber", pApplicationData.sz(i), outParent);
            exEng.Xy("transactiontype", pApplicationData.es(i), outParent);

            if (!StringHelper2.No(pApplicationData.sG(i)))
            {
                exEng.Xy("transactionamount", pApplicationData.sG(i), outParent);
            }

            if (parent)
            {
                exEng.yw("rows@next", tag);
                outputCommonFields(exEng, pApplicationData, mapOfFields);

                exEng.FI();
            }
        }
      }

		/// <summary>
		/// Writes each expense field under its '#'-suffixed name, plus expenselinenumber# as the
		/// 1-based position i + 1 (the third line gets 3) and expensecustomfield# from l applied to
		/// the ExpenseLineAggregate[i] value. With parent set to true, each line is followed by the
		/// common fields, 'rows@next' and FI(); otherwise no row is closed here.
		/// </summary>
		private void outputExpenseLines(RequestContext exEng, BillQueryOptions pApplicationData, bool parent, string tag, StringSet<string> mapOfFields)
      {
        int expenseLineCount = pApplicationData.u();
        exEng.yw("expenseitemcount", string.Concat(expenseLineCount));
        for (int i = 0; i < expenseLineCount; i++)
        {
            exEng.yw("expensememo#", pApplicationData.z(i));
            exEng.yw("expenseaccount#", pApplicationData.J(i));
            exEng.yw("expenseaccountid#", pApplicationData.t(i));
            exEng.yw("expenseamount#", pApplicationData.m(i));
            exEng.yw("expensebillablestatus#", BillableStatusConverter.FormatBillableStatus(pApplicationData.A(i)));
            exEng.yw("expensecustomer#", pApplicationData.n(i));
            exEng.yw("expensecustomerid#", pApplicationData.R(i));
            exEng.yw("expenseclass#", pApplicationData.d(i));
            exEng.yw("expenseclassid#", pApplicationData.q(i));
            exEng.yw("expensetaxcode#", pApplicationData.ss(i));
            exEng.yw("expensetaxcodeid#", pApplicationData.sH(i));

            exEng.yw("expenselineid#", pApplicationData.O(i));

            exEng.yw("expenselinenumber#", string.Concat(i + 1));

            exEng.yw("expensecustomfield#", 
                l(exEng, 
                pApplicationData.ed("ExpenseLineAggregate[" + i + "]")));

            if (parent)
            {
                outputCommonFields(exEng, pApplicationData, mapOfFields);
                exEng.yw("rows@next", tag);

                exEng.FI();
            }
        }
      }

		/// <summary>
		///     This method is used to parse out the item information.
		///     
		///     The most complicated part is that there might be item groups involved, which means that a row might
		///     output more than one item.
		/// </summary>
		private void outputLineItems(RequestContext exEng, BillQueryOptions pApplicationData, bool parent, string tag, StringSet<string> mapOfFields)
        {
			// itemLineIndex numbers every output line from 1, group children included, so the
			// numbering runs on across groups: a plain line followed by a group with two children
			// gives 1, 2, 3, 4. outLine stays 0 in parent mode; otherwise it advances once for
			// each plain line, group header and child, starting at 0.
			int itemLineIndex = 1, outLine = -1;
			int itemLineCount = pApplicationData.wb();
			exEng.yw("itemcount", string.Concat(itemLineCount));

			for (int itemLineNum = 0; itemLineNum < itemLineCount; itemLineNum++)
			{
				if (parent)
				{
					outLine = 0;
				}
				else
				{
					outLine++;
				}

				exEng.Xy("itemname", pApplicationData.sk(itemLineNum), outLine);
				exEng.Xy("itemid", pApplicationData.sR(itemLineNum), outLine);
				exEng.Xy("itemlineid", pApplicationData.sn(itemLineNum), outLine);
				exEng.Xy("itemlinenumber", string.Concat(itemLineIndex++), outLine);
				exEng.Xy("itemgroup", pApplicationData.sd(itemLineNum), outLine);
				exEng.Xy("itemgroupid", pApplicationData.sp(itemLineNum), outLine);
				exEng.Xy("itemdescription", pApplicationData.sq(itemLineNum), outLine);
				exEng.Xy("itemquantity", pApplicationData.sO(itemLineNum), outLine);
				exEng.Xy("itemtaxcode", pApplicationData.sL(itemLineNum), outLine);
				exEng.Xy("itemtaxcodeid", pApplicationData.sw(itemLineNum), outLine);
				exEng.Xy("itemunitofmeasure", pApplicationData.sF(itemLineNum), outLine);
				exEng.Xy("itemcost", pApplicationData.sb(itemLineNum), outLine);
				exEng.Xy("itemcustomer", pApplicationData.sA(itemLineNum), outLine);
				exEng.Xy("itemcustomerid", pApplicationData.sm(itemLineNum), outLine);
				exEng.Xy("itemclass", pApplicationData.sJ(itemLineNum), outLine);
				exEng.Xy("itemclassid", pApplicationData.st(itemLineNum), outLine);
				exEng.Xy("itembillablestatus", BillableStatusConverter.FormatBillableStatus(pApplicationData.sx(itemLineNum)), outLine);
				exEng.Xy("iteminventorysiteid", pApplicationData.ed("LineItems[" + itemLineNum + "].InventorySiteId"), outLine);
				exEng.Xy("iteminventorysitename", pApplicationData.ed("LineItems[" + itemLineNum + "].InventorySiteName"), outLine);
				exEng.Xy("iteminventorylocationsiteid", pApplicationData.ed("LineItems[" + itemLineNum + "].InventorySiteLocationId"), outLine);
				exEng.Xy("iteminventorylocationsitename", pApplicationData.ed("LineItems[" + itemLineNum + "].InventorySiteLocationName"), outLine);
				exEng.Xy("itemserialnumber", pApplicationData.ed("LineItems[" + itemLineNum + "].SerialNumber"), outLine);
				exEng.Xy("itemlotnumber", pApplicationData.ed("LineItems[" + itemLineNum + "].LotNumber"), outLine);

				// A line whose group name passes StringHelper2.No as false is expanded. A
				// LineItemRecord is built from wg() and the line's sY text, its u() supplies the
				// header amount, and each of its f() children gets its own output line carrying
				// the record's A() and l() values in the group columns.
				String itemgroup = pApplicationData.sd(itemLineNum);
				if (!StringHelper2.No(itemgroup))
				{
					LineItemRecord lineAdds = new LineItemRecord();
					lineAdds.B(0);
					lineAdds.Ju(pApplicationData.wg());
					lineAdds.Ja(pApplicationData.sY(itemLineNum));

					exEng.Xy("itemamount", lineAdds.u(), outLine);
					// For group headers the custom fields go through g with the customFieldMode
					// input; plain lines and group children go through l instead.
					exEng.Xy("itemcustomfields", g(exEng, pApplicationData.sY(itemLineNum), true, exEng.DZ("customFieldMode")), outLine);

					if (parent)
					{
						outputCommonFields(exEng, pApplicationData, mapOfFields);
						exEng.yw("rows@next", tag);

						exEng.FI();
					}

					// Next draw the extra lines
					for (int i = 0; i < lineAdds.f(); i++)
					{
						if (parent)
						{
							outLine = 0;
						}
						else
						{
							outLine++;
						}

						// Children continue the shared itemLineIndex and, outside parent mode, the
						// shared outLine counter, so they follow their header directly.
						exEng.Xy("itemamount", lineAdds.q(i), outLine);
						exEng.Xy("itemname", lineAdds.JB(i), outLine);
						exEng.Xy("itemid", lineAdds.JY(i), outLine);
						exEng.Xy("itemlineid", lineAdds.JG(i), outLine);
						exEng.Xy("itemlinenumber", string.Concat(itemLineIndex++), outLine);

						exEng.Xy("itemgroup", lineAdds.A(), outLine);
						exEng.Xy("itemgroupid", lineAdds.l(), outLine);
						exEng.Xy("itemdescription", lineAdds.JJ(i), outLine);
						exEng.Xy("itemquantity", lineAdds.Jr(i), outLine);
						exEng.Xy("itemtaxcode", lineAdds.JF(i), outLine);
						exEng.Xy("itemtaxcodeid", lineAdds.JH(i), outLine);
						exEng.Xy("itemunitofmeasure", lineAdds.Ji(i), outLine);
						exEng.Xy("itemcost", lineAdds.c(i), outLine);
						exEng.Xy("itemcustomer", lineAdds.JS(i), outLine);
						exEng.Xy("itemcustomerid", lineAdds.O(i), outLine);
						exEng.Xy("itemclass", lineAdds.u(i), outLine);
						exEng.Xy("itemclassid", lineAdds.i(i), outLine);
						exEng.Xy("itembillablestatus", BillableStatusConverter.FormatBillableStatus(lineAdds.P(i)), outLine);
						exEng.Xy("itemcustomfields", 
							l(exEng, 
							lineAdds.x(i)), outLine);

						if (parent)
						{
							outputCommonFields(exEng, pApplicationData, mapOfFields);
							exEng.yw("rows@next", tag);

							exEng.FI();
						}
					}
				}
				else
				{
					// Plain lines take the amount from sI rather than from a record.
					exEng.Xy("itemcustomfields", l(exEng, pApplicationData.sY(itemLineNum)), outLine);
					exEng.Xy("itemamount", pApplicationData.sI(itemLineNum), outLine);

					if (parent)
					{
						outputCommonFields(exEng, pApplicationData, mapOfFields);
						exEng.yw("rows@next", tag);

						exEng.FI();
					}
				}
			}
        }

        /// <summary>
        /// Descriptors for the header outputs written by outputCommonFields, with
        /// BaseRequestBuilder.H appended last.
        /// </summary>
        public static readonly string TransactionOutputFields = 
            "<output name=id           \t\t              desc='The refId of the record.'/>" + 
                "<output name=referencenumber               desc='Reference number for the transaction.'/>" + 
                "<output name=vendorname                    desc='Vendor for this transaction.'/>" + 
                "<output name=vendorid                      desc='Unique id for the vendor for this transaction.'/>" + 
                "<output name=date                          desc='Date of transaction.'/>" + 
                "<output name=duedate                       desc='Date when payment is due.'/>" + 
                "<output name=terms                         desc='Reference to terms of payment.'/>" + 
                "<output name=termsid                       desc='Reference to terms of payment.'/>" + 
                "<output name=accountspayable               desc='Reference to the Accounts Payable account.'/>" + 
                "<output name=accountspayableid             desc='Reference to the Accounts Payable account.'/>" + 
                "<output name=amount                        desc='Amount of the transaction.'/>" + 
                "<output name=includelinkedtxns             desc='Boolean indicating whether to include linked transactions in the response.'/>" + 
                "<output name=linktotxnid                   desc='The LinkToTxnId property allows you to link to an entire transaction, pulling in all of its line items.'/>" + 
                "<output name=memo                          desc='Memo for the transaction.'/>" + 
                "<output name=txnnumber                     desc='The transaction number.'/>" + 
                "<output name=timecreated                   desc='The time the transaction was created.'/>" + 
                "<output name=timemodified                  desc='The time the transaction was modified.'/>" + 
                "<output name=ispaid                        desc='Indicates whether this bill has been paid.'/>" + 
                "<output name=istaxincluded                 desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" + BaseRequestBuilder.H;

        /// <summary>
        /// Descriptors for the per-line item outputs written by outputLineItems, with
        /// BaseRequestBuilder.gin appended last.
        /// </summary>
        public static readonly string ItemOutputFields =
            "<output name=itemcount                        desc='The count of line items.'/>" + "<output name=itemname#                      desc='The item name.'/>" + "<output name=itemid#                        desc='The item id.'/>" + "<output name=itemgroup#                     desc='Item group name. Reference to a group of line items this item is part of.'/>" + "<output name=itemgroupid#                   desc='Item group name. Reference to a group of line items this item is part of.'/>" + "<output name=itemdescription#               desc='A description of the item.'/>" + "<output name=itemquantity#                  desc='The quantity of items or item group.'/>" + "<output name=itemtaxcode#                   desc='Sales tax information for this item.'/>" + "<output name=itemtaxcodeid#                 desc='Sales tax information for this item.'/>" + "<output name=itemamount#                    desc='Total amount for this item.'/>" + "<output name=itemunitofmeasure#             desc='Unit of measure describing the Quantity.'/>" + "<output name=itemoverrideaccount#     \t\t\t desc='An account which will override the default account for the line item.' /><output name=itemoverrideaccountid#     \t\t desc='An account which will override the default account for the line item.' />" + "<output name=itemcost#                      desc='Unit cost for item.'/>" + "<output name=itemcustomer#                  desc='The name of the customer who ordered the item.'/>" + "<output name=itemcustomerid#                desc='The unique id of the customer who ordered the item..'/>" + "<output name=itemclass#                     desc='The class name of the item.'/>" + "<output name=itemclassid#                   desc='The class name of the item.'/>" + "<output name=iteminventorysiteid#           desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/><output name=iteminventorysitename#         desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/><output name=iteminventorysitelocationid#     desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/><output name=iteminventorysitelocationname#   desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/><output name=itemserialnumber#        desc='The serial number of this item. This needs QBXML version at least 11.0.'/><output name=itemlotnumber#           desc='The lot number of this item. This needs QBXML version at least 11.0.'/>" + "<output name=itemlineid#                    desc='The line id of the item. This lineId can be used to update this item.'/>" + "<output name=itembillablestatus#            desc='Billing status of this item.'/>" + BaseRequestBuilder.gin;

        /// <summary>
        /// Descriptors for the expense outputs written by outputExpenseLines, with
        /// BaseRequestBuilder.M appended last.
        /// </summary>
        public static readonly string ExpenseOutputFields =
                "<output name=expenseitemcount     \t           desc='The count of expense lines.'/>" +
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
                "<output name=expenselineid#                 desc='The line id of this item. The lineId can be used to update this item.'/> " + BaseRequestBuilder.M;

		/// <summary>
		/// Descriptors for the six '#' fields that outputLinkedTxns passes to Xy.
		/// </summary>
		public static readonly string LinkedTxnOutputFields =
			"<output name=transactionid#                   desc='ID of a linked transaction.'/>" +
			"<output name=transactiontype#               desc='Type of a linked transaction.'/>" +
			"<output name=transactionreferencenumber#    desc='Reference number of a linked transaction.'/>" +
			"<output name=transactionlinktype#           desc='Indicates the nature of a link between the transactions (based on amount value or quantity).'/>" +
			"<output name=transactionamount#             desc='Amount of a linked transaction.'/>" +
			"<output name=transactiondate#               desc='Date of a linked transaction.'/>";
    }
}
