/*
 * Builds the input and output field descriptors for vendor credit requests, copies request
 * parameters from a RequestContext into a QbTxnWriter, and copies a returned transaction back into
 * the context as output columns. On input, FillVendorCredit sets the header fields and then hands
 * off to FillItemLines and FillExpenseLines, while FillCustomFields handles
 * customfield_name/customfield_value pairs. On output, WriteOutputByType looks at the outputitem
 * parameter and writes either one row per child line or a single row that holds the header fields
 * plus indexed child-line columns. Throughout, the result of VF() selects between two paths: a
 * 1-path that edits existing lines by line id and behavior, and a 0-path that appends new lines
 * and can attach custom-field XML to each one.
 */
using System;

namespace QuickBooksAdapter
{
	internal class VendorCreditRequestBuilder : BaseRequestBuilder
	{
		/// <summary>
		/// Header output descriptors, one for each key that WriteTransactionFields writes into
		/// inParam; BaseRequestBuilder.H is appended last, so its descriptors follow these.
		/// </summary>
		public static readonly string ResponseOutputSpec = "<output name=id           \t\t              desc='The refId of the record.'/>" + "<output name=referencenumber             desc='Reference number for the transaction.'/>" + "<output name=vendorname                  desc='Vendor for this transaction'/>" + "<output name=vendorid                    desc='Vendor for this transaction'/>" + "<output name=date                        desc='Date of transaction.'/>" + "<output name=accountspayable             desc='Reference to the Accounts Payable account.'/>" + "<output name=accountspayableid           desc='Reference to the Accounts Payable account.'/>" + "<output name=amount                      desc='Amount of the transaction.'/>" + "<output name=includelinkedtxns           desc='Indicates whether to include linked transactions in the response.'/>" + "<output name=memo                        desc='Memo for the transaction.'/>" + "<output name=istaxincluded               desc='Determines if tax is included in the transaction amount.'/>" + "<output name=taxcode                     desc='The type of sales tax that will be charged for this Vendor Credit.'/>" + "<output name=taxcodeid                   desc='The type of sales tax that will be charged for this Vendor Credit.'/>" + "<output name=exchangerate                desc='Indicates the exchange rate for the transaction.'/>" + "<output name=txnnumber                   desc='The transaction number.'/>" + "<output name=timecreated                 desc='The time the transaction was created.'/>" + "<output name=timemodified                desc='The time the transaction was modified.'/>" + "<output name=editsequence                desc='An identifier for this copy of the object.'/>" + BaseRequestBuilder.H;

		/// <summary>
		/// Passes each header input descriptor to the buffer's wX in a fixed order and returns the
		/// buffer's ToString() result; the row-level descriptors come from ItemInputSpec and
		/// ExpenseInputSpec.
		/// </summary>
		protected internal virtual String VendorCreditInputSpec()
		{
			QbXmlBuffer vendorCreditInput = new QbXmlBuffer();
			vendorCreditInput.wX("<input name=vendorname             desc='Reference to the vendor for this transaction.'/>");
			vendorCreditInput.wX("<input name=vendorid               desc='Reference to the vendor for this transaction.'/>");
			// The req=true attribute is added only when VF() returns 0; on any other result the
			// date descriptor carries no requirement flag.
			vendorCreditInput.wX("<input name=date                   desc='Date of transaction.'  " + (VF() == 0 ? "req=true" : "") + "/>");
			vendorCreditInput.wX("<input name=referencenumber        desc='Reference number for the transaction.'/>");
			vendorCreditInput.wX("<input name=accountspayable        desc='Reference to the Accounts Payable account.'/>");
			vendorCreditInput.wX("<input name=accountspayableid      desc='Reference to the Accounts Payable account.'/>");
			vendorCreditInput.wX("<input name=includelinkedtxns      desc='Indicates whether to include linked transactions in the response.' />");
			vendorCreditInput.wX("<input name=memo                   desc='Memo of transaction.'/>");
			vendorCreditInput.wX("<input name=istaxincluded          desc='Determines if tax is included in the transaction amount.'/>");
			vendorCreditInput.wX("<input name=taxcode                desc='The type of sales tax that will be charged for this Vendor Credit.'/>");
			vendorCreditInput.wX("<input name=taxcodeid              desc='The type of sales tax that will be charged for this Vendor Credit.'/>");
			vendorCreditInput.wX("<input name=exchangerate           desc='Indicates the exchange rate for the transaction.'/>");
			vendorCreditInput.wX("<input name=memo                   desc='Memo of transaction.'/>");
		
			return vendorCreditInput.ToString();
		}

		//line item
		public static readonly String ItemOutputSpec = "<output name=itemcount                        desc='The count of line items.'/>" + "<output name=itemname#                        desc='The item name.'/>" + "<output name=itemid#                          desc='The item id.'/>" + "<output name=itemgroup#                   desc='Item group name. Reference to a group of line items this item is part of.'/>" + "<output name=itemgroupid#                     desc='Item group id. Reference to a group of line items this item is part of.'/>" + "<output name=itemdescription#                        desc='A description of the item.'/>" + "<output name=itemquantity#                         desc='The quantity of items or item group.'/>" + "<output name=itemtaxcode#                 desc='Sales tax information for this item.'/>" + "<output name=itemtaxcodeid#                   desc='Sales tax information for this item.'/>" + "<output name=itemamount#                      desc='Total amount for this item.'/>" + "<output name=itemunitofmeasure#               desc='Unit of measure describing the Quantity.'/>" + "<output name=itemoverrideaccount#     \t\t\t\tdesc='An account which will override the default account for the line item.' />" + "<output name=itemoverrideaccountid#     \t\t\tdesc='An account which will override the default account for the line item.' />" + "<output name=itemcost#                        desc='Unit cost for item.'/>" + "<output name=itemcustomer#                desc='The name of the customer who ordered the item.'/>" + "<output name=itemcustomerid#                  desc='The id of the customer who ordered the item.'/>" + "<output name=iteminventorysiteid#           desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" + "<output name=iteminventorysitename#         desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" + "<output name=iteminventorysitelocationid#     desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/>" + "<output name=iteminventorysitelocationname#   desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/>" + "<output name=itemclass#                   desc='The class name of the item.'/>" + "<output name=itemclassid#                     desc='The class id of the item.'/>" + "<output name=itemlineid#                      desc='The line id of the item. This lineId can be used to update this item.'/>" + "<output name=itembillablestatus#              desc='Billing status of this item.'/>";

		/// <summary>
		/// Descriptors end in '#' because FillItemLines reads each of them per row with yb(name,
		/// i). The itemlineid and item_behavior descriptors are included only when VF() returns 1,
		/// the same condition under which FillItemLines uses them. The values list on
		/// itembillablestatus names the texts that BillableStatusConverter.ParseBillableStatus
		/// receives.
		/// </summary>
		protected internal virtual String ItemInputSpec()
		{
			String itemLineInput = "<input name=itemname#     \t\t\t\t      desc='The name of the kind of item.' />" + "<input name=itemid#     \t\t\t\t              desc='The id of the kind of item.' />" + "<input name=itemgroup#     \t\t\t\t          desc='The name of the group of line items.' />" + "<input name=itemgroupid#     \t\t\t\t        desc='The id of the group of line items.' />" + "<input name=itemdescription#     \t\t\t\t    desc='A description of the item.' />" + "<input name=itemquantity#     \t\t\t\t        desc='The quantity of items or item group.' />" + "<input name=itemtaxcode#     \t\t\t\t        desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' />" + "<input name=itemtaxcodeid#      \t\t\t\t      desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' />" + "<input name=itemamount#     \t\t\t\t          desc='The total amount of this item.' />" + "<input name=itemunitofmeasure#     \t\t\t\t  desc='Unit of measure describing the Quantity. This requires QBXML Version 7.0 or higher.' />" + "<input name=itemoverrideaccount#     \t\t\t\tdesc='An account which will override the default account for the line item.' />" + "<input name=itemcost#     \t\t\t\t            desc='Unit cost for an item.' />" + "<input name=itemcustomer#     \t\t\t\t        desc='The name of the customer who ordered the item. ' />" + "<input name=itemcustomerid#     \t\t\t\t      desc='The id of the customer who ordered the item. ' />" + "<input name=iteminventorysiteid#             desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" + "<input name=iteminventorysitename#           desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" + "<input name=iteminventorysitelocationid#     desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/>" + "<input name=iteminventorysitelocationname#   desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/>" + "<input name=itemclass#     \t\t\t\t          desc='The class of item.' />" + "<input name=itemclassid#     \t\t\t\t        desc='The class of item.' />" + ((VF() == 1) ? "<input name=itemlineid#     desc='The line id of the item. This lineId used to update this item.' />" : "") + ((VF() == 1) ? "<input name=item_behavior#   desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") + "<input name=itembillablestatus#     \t\t\t\t  desc='Billing status of this item.' values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />";

			return itemLineInput;
		}


		//expense line
		public static readonly String ExpenseOutputSpec = "<output name=expenseitemcount     \t            desc='The count of expense lines.'/>" + "<output name=expensememo#                      desc='A memo for this expense line.'/> " + "<output name=expenseaccount#                   desc='The account that this expense is being charged to.'/> " + "<output name=expenseaccountid#                 desc='The account that this expense is being charged to.'/> " + "<output name=expenseamount#                    desc='The total amount of this expense line.'/> " + "<output name=expensebillablestatus#            desc='The billing status of this expense line.'/> " + "<output name=expensecustomer#              desc='The customer associated with this expense line.'/> " + "<output name=expensecustomerid#                desc='The customer associated with this expense line.'/> " + "<output name=expenseclass#                 desc='The class name of this expense.'/> " + "<output name=expenseclassid#                   desc='The class id of this expense.'/> " + "<output name=expensetaxcode#               desc='Sales tax information for this item.'/> " + "<output name=expensetaxcodeid#                 desc='Sales tax information for this item.'/> " + "<output name=expenselineid#                    desc='The line id of this item. The lineId can be used to update this item.'/> ";

		/// <summary>
		/// Builds the per-row expense descriptors. expensebehavior is included only when VF()
		/// returns 1, matching the path where FillExpenseLines requires it, while expenselineid is
		/// listed on every path.
		/// </summary>
		protected internal virtual String ExpenseInputSpec()
		{
			String expenseLineInput = "<input name=expenseaccount#               desc='The account that this expense is being charged to.'/>" + "<input name=expenseaccountid#                  desc='The account that this expense is being charged to.'/>" + "<input name=expensememo#                       desc='A memo for this expense line.'/>" + "<input name=expenseamount#     \t              desc='The total amount of this expense line.' />" + "<input name=expensebillablestatus#     \t\t\t\tdesc='The billing status of this expense line. '  values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />" + "<input name=expensecustomer#     \t\t\t\t      desc='The customer associated with this expense line.' />" + "<input name=expensecustomerid#     \t\t\t\t    desc='The customer associated with this expense line.' />" + "<input name=expenseclass#     \t\t\t\t          desc='The class name of this expense. ' />" + "<input name=expenseclassid#     \t\t\t\t        desc='The class id of this expense. ' />" + "<input name=expensetaxcode#     \t\t\t\t        desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />" + "<input name=expensetaxcodeid#      \t\t\t\t    desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />" + ((VF() == 1) ? "<input name=expensebehavior#  desc='The behavior for the expense. This is required for updating expenses. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") + "<input name=expenselineid#                     desc='The line id of this item. The lineId can be used to update this item.'/> ";

			return expenseLineInput;
		}

		//linked transactions
		public static readonly String LinkedTxnOutputSpec = "<output name=transactionid#                   desc='ID of a linked transaction.'/>" + "<output name=transactiontype#                 desc='Type of a linked transaction.'/>" + "<output name=transactionreferencenumber#            desc='Reference number of a linked transaction.'/>" + "<output name=transactionlinktype#             desc='Indicates the nature of a link between the transactions (based on amount value or quantity).'/>" + "<output name=transactionamount#               desc='Amount of a linked transaction.'/>" + "<output name=transactiondate#                 desc='Date of a linked transaction.'/>";

		/// <summary>
		/// Each header value is read with DZ and passed on only when it is non-empty or d(...)
		/// accepts it, so a parameter left out of the request leaves the writer untouched. Some
		/// fields go through dedicated setters, and the rest go through bM as "Key=value" text. The
		/// method ends by filling item lines and then expense lines.
		/// </summary>
		protected internal void FillVendorCredit(RequestContext inParam, QbTxnWriter request)
		{
			String referenceNumber = inParam.DZ("referencenumber");
			if (d(referenceNumber))
			{
				request.bO(referenceNumber);
			}
			String vendorName = inParam.DZ("vendorname");
			if (d(vendorName))
			{
				request.bI(vendorName);
			}
			String vendorId = inParam.DZ("vendorid");
			if (d(vendorId))
			{
				request.be(vendorId);
			}
			String expirationDate = inParam.DZ("date");
			if (d(expirationDate))
			{
				request.by(BaseRequestBuilder.s(expirationDate));
			}
			String AccountsPayable = inParam.DZ("accountspayable");
			if (d(AccountsPayable))
			{
				request.d(AccountsPayable);
			}
			String AccountsPayableId = inParam.DZ("accountspayableid");
			if (d(AccountsPayableId))
			{
				request.f(AccountsPayableId);
			}
			String memo = inParam.DZ("memo");
			if (d(memo))
			{
				request.bb(memo);
			}
			String includeLinkedTxn = inParam.DZ("");
			if (d(includeLinkedTxn))
			{
				request.Sb(BoolFormatter.f(includeLinkedTxn));
			}
			String isTaxIncluded = inParam.DZ("istaxincluded");
			if (d(isTaxIncluded))
			{
				// These values are sent as "Name=value" text; for example, taxcode "Out" becomes
				// the string "SalesTaxCodeName=Out".
				request.bM("IsTaxIncluded=" + isTaxIncluded);
			}
			String taxCode = inParam.DZ("taxcode");
			if (d(taxCode))
			{
				request.bM("SalesTaxCodeName=" + taxCode);
			}
			String taxCodeId = inParam.DZ("taxcodeid");
			if (d(taxCodeId))
			{
				request.bM("SalesTaxCodeId=" + taxCodeId);
			}
			String exchangeRate = inParam.DZ("exchangerate");
			if (d(exchangeRate))
			{
				request.bM("ExchangeRate=" + exchangeRate);
			}

			// Item lines are filled before expense lines. Each of the two methods keeps its own
			// delLineId and its own snapshot of existing ids.
			FillItemLines(inParam, request);
			FillExpenseLines(inParam, request);
		}

		/// <summary>
		/// Works out how many input rows to visit (eBehavior), then for each row index i reads
		/// every expense* value with yb(name, i) and writes the values at slot curIndex. On the
		/// VF() == 1 path each row's expensebehavior decides the action: ADD appends a slot, DELETE
		/// removes a matched slot, and any other value edits a matched slot. After the loop the
		/// method can remove lines that were not mentioned and can set a clear flag.
		/// </summary>
		private void FillExpenseLines(RequestContext inParam, QbTxnWriter request)
		{
			
				/*check the input of lineid*/
			String[] expenseIdList = null;
			// Despite its name, eBehavior holds the number of input rows the main loop visits; it
			// stays 0 if VF() returns neither 1 nor 0.
			int eBehavior = 0;
			if (VF() == 1)
			{
				// The existing l(i) values are captured before any row is processed, so the
				// deleteabsentlines pass below compares against the lines as they were before this
				// call added or deleted any.
				expenseIdList = new String[request.Y()];
				for (int i = 0; i < request.Y(); i++)
				{
					expenseIdList[i] = request.l(i);
				}

				// On this path the loop bound comes from DV applied to the expensebehavior key.
				eBehavior = inParam.DV("expensebehavior");
			}
			else if (VF() == 0)
			{
				IStringStore inTableList = inParam.Fa();
				// eBehavior becomes the largest bN result among the keys that bU returns for
				// "expense*". For example, results of 2 and 3 give a bound of 3, and when no key
				// matches the bound stays 0 and the loop does not run.
				String[] items = inTableList.bU("expense*");
				eBehavior = 0;
				for (int i = 0; i < items.Length; i++)
				{
					if (inTableList.bN(items[i]) > eBehavior)
						eBehavior = inTableList.bN(items[i]);
				}
				request.f();
			}
			// Collects every line id named by a row that is not ADD, each followed by a comma, for
			// example "12,15,". Ids in this list count as mentioned and are kept by the
			// deleteabsentlines pass.
			String delLineId = "";
			for (int i = 0; i < eBehavior; i++)
			{
				String itemEAccount = inParam.yb("expenseaccount", i);
				String itemEAccountId = inParam.yb("expenseaccountid", i);
				String itemEMemo = inParam.yb("expensememo", i);
				String itemEAmount = inParam.yb("expenseamount", i);
				String itemEBillableStatus = inParam.yb("expensebillablestatus", i);
				String itemECustomer = inParam.yb("expensecustomer", i);
				String itemECustomerId = inParam.yb("expensecustomerid", i);
				String itemEClass = inParam.yb("expenseclass", i);
				String itemEClassId = inParam.yb("expenseclassid", i);
				String itemETaxCode = inParam.yb("expensetaxcode", i);
				String itemETaxCodeId = inParam.yb("expensetaxcodeid", i);
				String itemELineId = inParam.yb("expenselineid", i);
				String itemEBehavior = inParam.yb("expensebehavior", i);

				// On the 0-path the target slot is the input row index itself; the 1-path replaces
				// it with a newly appended slot or with the slot found by line id.
				int curIndex = i;
				if (VF() == 1)
				{
					// Every row on this path must name its behavior; if the value is empty, the
					// whole request is rejected with a bad-request error.
					if (StringHelper2.No(itemEBehavior))
					{
						throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", "expensebehavior");
					}

					// ToUpper makes the behavior match case-insensitive. For ADD, Y() is read
					// before c() is called, so the new slot index equals the old bound (for
					// example, 3 existing lines give index 3), and the line id passed on is "-1".
					if (itemEBehavior.ToUpper().Equals("ADD"))
					{
						itemELineId = "-1";
						curIndex = request.Y();
						request.c();
					}
					else
					{
						// Any behavior other than ADD, including DELETE and UPDATE, needs an
						// expenselineid that equals one of l(0..Y()-1). The search loop finishes
						// with ii == Y() only when no slot matched, and that case throws.
						if (!StringHelper2.No(itemELineId))
						{
							delLineId = delLineId + itemELineId + ",";
							int ii;
							for (ii = 0; ii < request.Y(); ii++)
							{
								if (itemELineId.Equals(request.l(ii)))
								{
									curIndex = ii;
									break;
								}
							}
							if (ii == request.Y())
							{
								throw QueryErrorFactory.CreateBadRequest("500", "The expense item of lineid {0} can not be found.", itemELineId);
							}
						}
						else
						{
							throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", "expenselineid");
						}
					}
					// A DELETE row removes its matched slot with J and skips all field setters.
					// Behaviors other than ADD and DELETE fall through and edit the matched slot.
					if (itemEBehavior.ToUpper().Equals("DELETE"))
					{
						request.J(curIndex);
						continue;
					}

					
					request.wS(curIndex, itemELineId);
				}
				else if (VF() == 0)
				{
					// The 0-path calls c() once per input row, and curIndex stays equal to i.
					request.c();
				}
				// Each field is set only when its input is present. A field left empty on an edit
				// row keeps the value the slot already had.
				if (!StringHelper2.No(itemEAccount))
				{
					request.A(curIndex, itemEAccount);
				}
				if (!StringHelper2.No(itemEAccountId))
				{
					request.l(curIndex, itemEAccountId);
				}
				if (d(itemEMemo))
				{
					request.ww(curIndex, itemEMemo);
				}
				if (!StringHelper2.No(itemEAmount))
				{
					// The amount is passed through fB with 2, while item quantity and cost use 5.
					request.g(curIndex, fB(itemEAmount, 2));
				}
				if (!StringHelper2.No(itemEBillableStatus))
				{
					// Billable status text such as BILLABLE is converted by
					// BillableStatusConverter.ParseBillableStatus before it is stored.
					request.O(curIndex, BillableStatusConverter.ParseBillableStatus(itemEBillableStatus));
				}
				if (d(itemECustomer))
				{
					request.d(curIndex, itemECustomer);
				}
				if (d(itemECustomerId))
				{
					request.u(curIndex, itemECustomerId);
				}
				if (d(itemEClass))
				{
					request.t(curIndex, itemEClass);
				}
				if (d(itemEClassId))
				{
					request.f(curIndex, itemEClassId);
				}
				if (d(itemETaxCode))
				{
					request.wb(curIndex, itemETaxCode);
				}
				if (d(itemETaxCodeId))
				{
					request.wl(curIndex, itemETaxCodeId);
				}

				// Custom fields are attached only on the 0-path. Here i and curIndex are equal, so
				// indexing ExpenseLineAggregate by i targets the slot written above.
				if (VF() == 0)
				{
					// handle optional CustomFields
					String optFlds = K(inParam, "ExpenseCustomFields", i);
					if (!StringHelper2.No(optFlds))
					{
						String expenseLineStart = "<ExpenseLineAdd>";
						String expenseLineEnd = "</ExpenseLineAdd>";
						String expenseLineReq = request.bM("ExpenseLineAggregate[" + i + "]");
						// The stored line text is cut from just after its first '>' up to its last
						// '<', optFlds is appended, and the result is wrapped in ExpenseLineAdd
						// tags. For "<A><B>1</B></A>", the positions select "<B>1</B>", which
						// gives "<ExpenseLineAdd><B>1</B>" + optFlds + "</ExpenseLineAdd>".
						request.bM("ExpenseLineAggregate[" + i + "]=" + expenseLineStart + StringHelper.g(expenseLineReq, (expenseLineReq.IndexOf(">") + 1), expenseLineReq.LastIndexOf("<")) + optFlds + expenseLineEnd);
					}
				}
			}
			// The comparison wraps both sides in commas, so id "5" does not match inside "15,".
			// For example, delLineId "12,15," becomes ",12,15,", which contains ",15," but not
			// ",5,". Snapshot ids not found this way are removed when deleteabsentlines mentions
			// vendorcreditexpenseitems.
			if (VF() == 1)
			{
				if (!StringHelper2.No(inParam.DZ("deleteabsentlines")))
				{
					String deleteAbsntFlag = inParam.DZ("deleteabsentlines").ToLower();
					if (deleteAbsntFlag.Contains("vendorcreditexpenseitems"))
					{
						for (int i = 0; i < expenseIdList.Length; i++)
						{
							String delId = expenseIdList[i];
							if (("," + delLineId).IndexOf("," + delId + ",") == -1)
							{
								// The id's position is searched again against the current slots
								// rather than reused from the snapshot index, because adds and
								// deletes earlier in this method may have run since the snapshot
								// was taken.
								for (int j = 0; j < request.Y(); j++)
								{
									if (delId.Equals(request.l(j)))
									{
										request.J(j);
										break;
									}
								}
							}
						}
					}
				}

				// The flag is set when rows were processed but no expense slots remain, for
				// example when every existing line was deleted.
				if ((eBehavior > 0) && (request.Y() == 0))
				{
					request.bM("ClearExpenseLinesFlag=True");
				}
			}
		}

		/// <summary>
		/// Follows the same pattern as FillExpenseLines, with item-group handling added. On the
		/// VF() == 1 path, each existing line whose Sn value is non-empty (the value the UPDATE
		/// branch uses as itemGroupId) is copied into delItemList as a LineItemRecord built from
		/// Tq() and that line's SJ text. After the row loop these records are written back with wQ,
		/// either to the line with the same id or to a new line when the id is "-1".
		/// </summary>
		private void FillItemLines(RequestContext inParam, QbTxnWriter request)
		{
		
				/*check the input of lineid*/
			String[] itemIdList = null;
			LineItemList delItemList = new LineItemList();
			int iBehavior = 0;
			if (VF() == 1)
			{
				itemIdList = new String[request.u()];
				for (int i = 0; i < request.u(); i++)
				{
					itemIdList[i] = request.SV(i);
					if (!StringHelper2.No(request.Sn(i)))
					{
						LineItemRecord itemLine = new LineItemRecord();
						itemLine.B(0);
						itemLine.Ju(request.Tq());
						itemLine.Ja(request.SJ(i));
						delItemList.Add(itemLine);
					}
				}

				// On this path the loop bound comes from DV applied to the item_behavior key.
				iBehavior = inParam.DV("item_behavior");
			}
			else if (VF() == 0)
			{
				IStringStore inTableList = inParam.Fa();
				// The row count is the largest bN result over keys matching "item*"; no matches
				// leave it at 0.
				String[] items = inTableList.bU("item*");
				iBehavior = 0;
				for (int i = 0; i < items.Length; i++)
				{
					if (inTableList.bN(items[i]) > iBehavior)
						iBehavior = inTableList.bN(items[i]);
				}
				request.i();
			}
			// Holds the comma-terminated ids of edited and deleted lines, plus the ids of restored
			// group records, so that deleteabsentlines keeps them.
			String delLineId = "";
			for (int i = 0; i < iBehavior; i++)
			{
				String itemLineId = inParam.yb("itemlineid", i);
				String itemName = inParam.yb("itemname", i);
				String itemId = inParam.yb("itemid", i);
				String itemDesc = inParam.yb("itemdescription", i);
				String itemQuantity = inParam.yb("itemquantity", i);
				String itemUnitOfMeasure = inParam.yb("itemunitofmeasure", i);
				String itemCost = inParam.yb("itemcost", i);
				String itemAmt = inParam.yb("itemamount", i);
				String itemCust = inParam.yb("itemcustomer", i);
				String itemCustId = inParam.yb("itemcustomerid", i);
				String itemInventorySiteId = inParam.yb("iteminventorysiteid", i);
				String itemInventorySiteName = inParam.yb("iteminventorysitename", i);
				String itemInventorysitelocationId = inParam.yb("iteminventorysitelocationid", i);
				String itemInventorysitelocationName = inParam.yb("iteminventorysitelocationname", i);
				String itemClass = inParam.yb("itemclass", i);
				String itemClassId = inParam.yb("itemclassid", i);
				String itemTaxCode = inParam.yb("itemtaxcode", i);
				String itemTaxCodeId = inParam.yb("itemtaxcodeid", i);
				String itemBillableStatus = inParam.yb("itembillablestatus", i);
				String itemOverrideAccount = inParam.yb("itemoverrideaccount", i);
				String itemOverrideAccountId = inParam.yb("itemoverrideaccountid", i);
				String itemGroup = inParam.yb("itemgroup", i);
				String itemGroupId = inParam.yb("itemgroupid", i);
				String itemBehavior = inParam.yb("item_behavior", i);

				int curIndex = i;
				if (VF() == 1)
				{
					if (StringHelper2.No(itemBehavior))
					{
						throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", "item_behavior");
					}
					// A row that names a group, group id or line id is skipped entirely when
					// f(delItemList, 0, inParam, i) returns true; a row that names none of these
					// never reaches that call.
					if ((!(StringHelper2.No(itemGroup) && StringHelper2.No(itemGroupId) && StringHelper2.No(itemLineId)) && f(delItemList, 0, inParam, i)))
					{
						continue;
					}
					// As with expenses, u() is read before l() is called, so the new line lands at
					// the old bound and carries line id "-1".
					if (itemBehavior.ToUpper().Equals("ADD"))
					{
						itemLineId = "-1";
						curIndex = request.u();
						request.l();
					}
					else
					{
						if (!StringHelper2.No(itemLineId))
						{
							delLineId = delLineId + itemLineId + ",";
							int ii;
							for (ii = 0; ii < request.u(); ii++)
							{
								if (itemLineId.Equals(request.SV(ii)))
								{
									curIndex = ii;
									break;
								}
							}
							if (ii == request.u())
							{
								throw QueryErrorFactory.CreateBadRequest("500", "The line item of lineid {0} can not be found.", itemLineId);
							}
						}
						else
						{
							throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", "itemlineid");
						}
					}

					// DELETE removes the matched line with Sd and skips all field setters.
					if (itemBehavior.ToUpper().Equals("DELETE"))
					{
						request.Sd(curIndex);
						continue;
					}

					// UPDATE fills only null references from the current line. An empty string
					// that was supplied stays empty, which affects the group test below.
					if (itemBehavior.ToUpper().Equals("UPDATE"))
					{
						if (itemGroup == null)
						{
							itemGroup = request.Su(curIndex);
						}
						if (itemGroupId == null)
						{
							itemGroupId = request.Sn(curIndex);
						}
						if (itemName == null)
						{
							itemName = request.Sw(curIndex);
						}
						if (itemId == null)
						{
							itemId = request.Sr(curIndex);
						}
					}

					request.wp(curIndex, itemLineId);
				}
				else if (VF() == 0)
				{
					request.l();
				}

				// A row counts as a group row when either group reference is non-empty. Group rows
				// set only quantity, unit of measure and the group references; name, cost, amount
				// and the other plain-line fields are ignored.
				bool bGroupItem = false;

				if ((!StringHelper2.No(itemGroup) || !StringHelper2.No(itemGroupId)))
				{
					bGroupItem = true;
				}
					
				if (!StringHelper2.No(itemQuantity))
				{
					// Quantity and cost are passed to fB with 5, and amount with 2.
					request.wy(curIndex, fB(itemQuantity, 5));
				}
				if (d(itemUnitOfMeasure))
				{
					request.wd(curIndex, itemUnitOfMeasure);
				}

				if (bGroupItem)
				{
					if (!StringHelper2.No(itemGroup))
					{
						request.wf(curIndex, itemGroup);
					}
					if (!StringHelper2.No(itemGroupId))
					{
						request.wO(curIndex, itemGroupId);
					}
				}
				else
				{

					if (!StringHelper2.No(itemName))
					{
						request.wt(curIndex, itemName);
					}
					if (!StringHelper2.No(itemId))
					{
						request.wV(curIndex, itemId);
					}
					if (d(itemDesc))
					{
						request.wC(curIndex, itemDesc);
					}
					if (!StringHelper2.No(itemCost))
					{
						request.wH(curIndex, fB(itemCost, 5));
					}
					if (!StringHelper2.No(itemAmt))
					{
						request.wI(curIndex, fB(itemAmt, 2));
					}
					if (d(itemCust))
					{
						request.wM(curIndex, itemCust);
					}
					if (d(itemCustId))
					{
						request.wg(curIndex, itemCustId);
					}
					// Inventory site values are sent as indexed text; for example, curIndex 2 with
					// site "S1" produces "LineItems[2].InventorySiteId=S1".
					if (d(itemInventorySiteId))
					{
						request.bM("LineItems[" + curIndex + "].InventorySiteId=" + itemInventorySiteId);
					}
					if (d(itemInventorySiteName))
					{
						request.bM("LineItems[" + curIndex + "].InventorySiteName=" + itemInventorySiteName);
					}
					if (d(itemInventorysitelocationName))
					{
						request.bM("LineItems[" + curIndex + "].InventorySiteLocationName=" + itemInventorysitelocationName);
					}
					if (d(itemInventorysitelocationId))
					{
						request.bM("LineItems[" + curIndex + "].InventorySiteLocationId=" + itemInventorysitelocationId);
					}
					if (d(itemClass))
					{
						request.wA(curIndex, itemClass);
					}
					if (d(itemClassId))
					{
						request.we(curIndex, itemClassId);
					}
					if (d(itemTaxCode))
					{
						request.wN(curIndex, itemTaxCode);
					}
					if (d(itemTaxCodeId))
					{
						request.wu(curIndex, itemTaxCodeId);
					}
					if (!StringHelper2.No(itemBillableStatus))
					{
						request.wj(curIndex, BillableStatusConverter.ParseBillableStatus(itemBillableStatus));
					}
					if (d(itemOverrideAccount))
					{
						request.wr(curIndex, itemOverrideAccount);
					}
					if (d(itemOverrideAccountId))
					{
						request.wX(curIndex, itemOverrideAccountId);
					}
				}
				// An UPDATE row with no itemamount has its amount recomputed from the line's Se
				// and Sh values, read after this row's setters have run. For example, 3 and 2.5
				// give 7.5, which is passed to fA with 2. The amount is skipped when either value
				// is negative.
				if (VF() == 1 && itemBehavior.ToUpper().Equals("UPDATE") && StringHelper2.No(itemAmt))
				{
					double newQty = 0;
					double newCost = 0;

					newQty = g(request.Se(curIndex));
					newCost = g(request.Sh(curIndex));

					if (newQty >= 0 && newCost >= 0)
					{
						request.wI(curIndex, fA(newQty * newCost, 2));
					}
				}
				// On the 0-path, a line with custom fields is rewrapped in ItemGroupLineAdd for
				// group rows or ItemLineAdd for plain rows. The cut uses the same first-'>' and
				// last-'<' positions as the expense lines.
				if (VF() == 0)
				{
					String optFlds = K(inParam, "ItemCustomFields", i);
					if (!StringHelper2.No(optFlds))
					{
						String itemLineStart = bGroupItem ? "<ItemGroupLineAdd>" : "<ItemLineAdd>";
						String itemLineEnd = bGroupItem ? "</ItemGroupLineAdd>" : "</ItemLineAdd>";
						String tmpStr = request.SJ(i);
						request.wQ(i, itemLineStart + StringHelper.g(tmpStr, (tmpStr.IndexOf(">") + 1), tmpStr.LastIndexOf("<")) + optFlds + itemLineEnd);
					}
				}
			}
			// delItemList is written back before the deleteabsentlines pass, and each restored id
			// is appended to delLineId so that the pass keeps those lines.
			if (VF() == 1)
			{
				for (int i = 0; i < delItemList.VX(); i++)
				{
					// tmpPos is taken before any l() call. A "-1" record therefore goes to the
					// slot at the old bound, and the id search for the other records covers only
					// the lines that existed before.
					int tmpPos = request.u();
					LineItemRecord itemLine = (LineItemRecord) delItemList.f(i);
					String tmpId = itemLine.g();

					if (tmpId.Equals("-1"))
					{
						request.l();
						request.wQ(tmpPos, itemLine.d());
						continue;
					}
					delLineId = delLineId + tmpId + ",";
					for (int j = 0; j < tmpPos; j++)
					{
						if (tmpId.Equals(request.SV(j)))
						{
							request.wQ(j, itemLine.d());
							break;
						}
					}
				}


				// Removal applies only when deleteabsentlines mentions vendorcreditlineitems, in
				// any letter case, and only to ids from the snapshot that no row or restored
				// record mentioned.
				if (!StringHelper2.No(inParam.DZ("deleteabsentlines")))
				{
					String deleteAbsntFlag = inParam.DZ("deleteabsentlines").ToLower();
					if (deleteAbsntFlag.Contains("vendorcreditlineitems"))
					{
						for (int i = 0; i < itemIdList.Length; i++)
						{
							String delId = itemIdList[i];
							if (("," + delLineId).IndexOf("," + delId + ",") == -1)
							{
								for (int j = 0; j < request.u(); j++)
								{
									if (delId.Equals(request.SV(j)))
									{
										request.Sd(j);
										break;
									}
								}
							}
						}
					}
				}
				// ClearItemLinesFlag is set when rows were processed but no item lines are left.
				if (iBehavior > 0 && request.u() == 0)
				{
					request.bM("ClearItemLinesFlag=True");
				}
			}
		}

		/// <summary>
		/// The IncludeRetElements text is set on every call. ba(TT()) is called once before the
		/// loop when customfield_name has a count, and again after it when at least one named field
		/// was passed to wk. Rows with an empty name are skipped, and a null value is sent as an
		/// empty string. When VF() returns 1, nf runs last.
		/// </summary>
		protected internal void FillCustomFields(RequestContext inParam, QbTxnWriter request)
		{
			int customFieldCount = inParam.DV("customfield_name");
			bool hasCustomField = false;

			// Return the custom field data
			request.bM("IncludeRetElements=TxnID,EditSequence,DataExtRet");
			if (customFieldCount > 0)
			{
				request.ba(request.TT());
			}

			for (int i = 0; i < customFieldCount; i++)
			{
				String customFieldName = inParam.yb("customfield_name", i);
				if ((!StringHelper2.No(customFieldName)))
				{
					String customFieldValue = inParam.yb("customfield_value", i);
					customFieldValue = customFieldValue == null ? "" : customFieldValue;
					request.wk(customFieldName, customFieldValue);
					hasCustomField = true;
				}
			}

			if (hasCustomField)
			{
				request.ba(request.TT());
			}

			if (VF() == 1)
			{
				nf(inParam, request);
			}
		}
		/// <summary>
		/// Writes output with an empty returnFlag set, so WriteTransactionFields takes its
		/// unfiltered branch.
		/// </summary>
		protected internal void WriteLinkedTxns(RequestContext inParam, QbTxnWriter response)
		{
			WriteResponseFields(inParam, response, new StringSet<String>());
		}
		/// <summary>
		/// Passes an empty rowsNext string to WriteOutputByType.
		/// </summary>
		protected internal void WriteResponseFields(RequestContext inParam, QbTxnWriter response, StringSet<String> returnFlag)
		{
			WriteOutputByType(inParam, response, "", returnFlag);
		}
		/// <summary>
		/// Y runs first with response.m(). When outputitem is lineitem, expenseitem or linkedtxn,
		/// only that kind of child line is written, each as its own row at index 0 and each
		/// repeating the header fields. Any other value, including none, writes a single row:
		/// header fields, then linked transactions, expense lines and item lines as column indexes
		/// 0, 1, 2 and so on, and then rows@next, after which FI is called.
		/// </summary>
		protected internal void WriteOutputByType(RequestContext inParam, QbTxnWriter response, String rowsNext, StringSet<String> returnFlag)
		{
			Y(inParam, null, response.m());
			String tableName = inParam.DZ("outputitem");
			if (!StringHelper2.No(tableName) && tableName.Equals("lineitem"))
			{
				WriteItemRows(inParam, response, true, rowsNext, returnFlag);
			}
			else if (!StringHelper2.No(tableName) && tableName.Equals("expenseitem"))
			{
				WriteExpenseRows(inParam, response, true, rowsNext, returnFlag);
			}
			else if (!StringHelper2.No(tableName) && tableName.Equals("linkedtxn"))
			{
				WriteLinkedTxnRows(inParam, response, true, rowsNext, returnFlag);
			}
			else
			{
				WriteTransactionFields(inParam, response, returnFlag);
				WriteLinkedTxnRows(inParam, response, false, rowsNext, returnFlag);
				WriteExpenseRows(inParam, response, false, rowsNext, returnFlag);
				WriteItemRows(inParam, response, false, rowsNext, returnFlag);
				inParam.yw("rows@next", rowsNext);
				inParam.FI();
			}
		}

		/// <summary>
		/// When retSize is 0, every guarded field is written. Otherwise a field is written only if
		/// its element name, such as TxnID or VendorRef, is in returnFlag.
		/// </summary>
		private void WriteTransactionFields(RequestContext inParam, QbTxnWriter response, StringSet<String> returnFlag)
		{
			int retSize = returnFlag.l();
			if (retSize == 0 || returnFlag.Contains("TxnID"))
			{
				inParam.yw("id", response.TT());
			}
			if (retSize == 0 || returnFlag.Contains("RefNumber"))
			{
				inParam.yw("referencenumber", response.TB());
			}
			// With a filter, amount is written only when it is non-empty; without one, it is
			// written even when empty. ExchangeRate follows the same rule.
			if (retSize == 0 || (returnFlag.Contains("CreditAmount") && !StringHelper2.No(response.q())))
			{
				inParam.yw("amount", response.q());
			}
			if (retSize == 0 || returnFlag.Contains("Memo"))
			{
				inParam.yw("memo", response.K());
			}
			if (retSize == 0 || returnFlag.Contains("IsTaxIncluded"))
			{
				inParam.yw("istaxincluded", response.bM("IsTaxIncluded"));
			}
			if (retSize == 0 || (returnFlag.Contains("ExchangeRate") && !StringHelper2.No(response.bM("ExchangeRate"))))
			{
				inParam.yw("exchangerate", response.bM("ExchangeRate"));
			}
			// includelinkedtxns and editsequence are written whatever returnFlag holds.
			inParam.yw("includelinkedtxns", "" + response.s());
			inParam.yw("editsequence", response.bM("EditSequence"));
			if (retSize == 0 || returnFlag.Contains("TxnNumber"))
			{
				inParam.yw("txnnumber", response.bM("TransactionNumber"));
			}
			if (retSize == 0 || returnFlag.Contains("VendorRef"))
			{
				inParam.yw("vendorid", response.Tr());
				inParam.yw("vendorname", response.Tf());
			}
			if (retSize == 0 || returnFlag.Contains("APAccountRef"))
			{
				inParam.yw("accountspayableid", response.B());
				inParam.yw("accountspayable", response.O());
			}
			if (retSize == 0 || returnFlag.Contains("SalesTaxCodeRef"))
			{
				inParam.yw("taxcodeid", response.bM("SalesTaxCodeId"));
				inParam.yw("taxcode", response.bM("SalesTaxCodeName"));
			}
			// Because of the outer parentheses, the date and the two time stamps need a non-empty
			// value whether or not a filter is in effect.
			if (((retSize == 0 || returnFlag.Contains("TxnDate")) && !StringHelper2.No(response.TO())))
			{
				inParam.yw("date", response.TO());
			}
			if (((retSize == 0 || returnFlag.Contains("TimeCreated")) && !StringHelper2.No(response.bM("TimeCreated"))))
			{
				inParam.yw("timecreated", response.bM("TimeCreated"));
			}
			if (((retSize == 0 || returnFlag.Contains("TimeModified")) && !StringHelper2.No(response.bM("TimeModified"))))
			{
				inParam.yw("timemodified", response.bM("TimeModified"));
			}
			if (retSize == 0 || returnFlag.Contains("LinkedTxn"))
			{
				int isLinked = response.E();
				inParam.yw("transactioncount", "" + isLinked);
			}
			if (retSize == 0 || returnFlag.Contains("ExpenseLineRet"))
			{
				// Line aggregates are written only when IncludeLineItems is true, with sT
				// defaulting to false, and when lines exist. ItemAggregate is the concatenation of
				// each line's SJ text, in line order.
				if (StringHelper2.sT(inParam.DZ("IncludeLineItems"), false) && response.Y() > 0)
					inParam.yw("ExpenseItemAggregate", VE(response.m(), "ExpenseLineRet"));
			}
			if (retSize == 0 || returnFlag.Contains("ItemLineRet"))
			{
				if (StringHelper2.sT(inParam.DZ("IncludeLineItems"), false) && response.u() > 0)
				{
					String tmpStr = "";
					for (int i = 0; i < response.u(); i++)
					{
						tmpStr += response.SJ(i);
					}
					inParam.yw("ItemAggregate", tmpStr);
				}
			}
			if (retSize == 0 || returnFlag.Contains("LinkedTxn"))
			{
				// The linked-transaction aggregate needs IncludeLinkedTxns to be true and E() to
				// be greater than 0.
				if (StringHelper2.sT(inParam.DZ("IncludeLinkedTxns"), false) && response.E() > 0)
					inParam.yw("TransactionAggregate", VE(response.m(), "LinkedTxn"));
			}
			this.A(inParam, response.m());
		}
		/// <summary>
		/// When atCurRow is true, each linked transaction is written at index 0 and its row is
		/// closed immediately, together with the header fields, rows@next and FI. Otherwise curRow
		/// counts up from 0, so three transactions fill indexes 0, 1 and 2 of one row.
		/// </summary>
		private void WriteLinkedTxnRows(RequestContext inParam, QbTxnWriter response, bool atCurRow, String rowsNext, StringSet<String> returnFlag)
		{
			int curRow = -1;
			for (int i = 0; i < response.E(); i++)
			{
				if (atCurRow)
				{
					curRow = 0;
				}
				else
				{
					curRow++;
				}
				inParam.Xy("transactionid", response.bf(i), curRow);
				if (!StringHelper2.No(response.SC(i)))
				{
					inParam.Xy("transactiondate", response.SC(i), curRow);
				}
				inParam.Xy("transactionlinktype", response.Sl(i), curRow);
				inParam.Xy("transactionreferencenumber", response.Sz(i), curRow);
				inParam.Xy("transactiontype", response.bS(i), curRow);

				if (!StringHelper2.No(response.ST(i)))
				{
					inParam.Xy("transactionamount", response.ST(i), curRow);
				}

				if (atCurRow)
				{
					WriteTransactionFields(inParam, response, returnFlag);
					inParam.yw("rows@next", rowsNext);
					inParam.FI();
				}
			}
		}
		private void WriteExpenseRows(RequestContext inParam, QbTxnWriter response, bool atCurRow, String rowsNext, StringSet<String> returnFlag)
		{
			int count = response.Y();
			// expenseitemcount is written before the loop, so a count of 0 still appears even
			// though no expense columns follow.
			inParam.yw("expenseitemcount", "" + count);
			int curRow = -1;
			for (int i = 0; i < count; i++)
			{
				if (atCurRow)
				{
					curRow = 0;
				}
				else
				{
					curRow++;
				}
				inParam.Xy("expensememo", response.z(i), curRow);
				inParam.Xy("expenseaccount", response.O(i), curRow);
				inParam.Xy("expenseaccountid", response.g(i), curRow);
				if (!StringHelper2.No(response.n(i)))
				{
					inParam.Xy("expenseamount", response.n(i), curRow);
				}
				inParam.Xy("expensebillablestatus", BillableStatusConverter.FormatBillableStatus(response.u(i)), curRow);
				inParam.Xy("expensecustomer", response.q(i), curRow);
				inParam.Xy("expensecustomerid", response.P(i), curRow);
				inParam.Xy("expenseclass", response.K(i), curRow);
				inParam.Xy("expenseclassid", response.h(i), curRow);
				inParam.Xy("expensetaxcode", response.SS(i), curRow);
				inParam.Xy("expensetaxcodeid", response.Sf(i), curRow);
				inParam.Xy("expenselineid", response.l(i), curRow);
				// Line numbers are 1-based; the expense at i == 0 is numbered 1.
				inParam.Xy("expenselinenumber", "" + (i + 1), curRow);
				if (atCurRow)
				{
					WriteTransactionFields(inParam, response, returnFlag);
					inParam.yw("rows@next", rowsNext);
					inParam.FI();
				}
			}
		}

		private void WriteItemRows(RequestContext inParam, QbTxnWriter response, bool atCurRow, String rowsNext, StringSet<String> returnFlag)
		{
			int count = response.u();
			inParam.yw("itemcount", "" + count);

			int curRow = -1;
			// cnt numbers plain lines, group rows and group sub-lines in one sequence. For
			// example, a plain line is 1, a group is 2, and its two sub-lines are 3 and 4.
			for (int i = 0, cnt = 1; i < count; i++)
			{
				if (atCurRow)
				{
					curRow = 0;
				}
				else
				{
					curRow++;
				}
				inParam.Xy("itemname", response.Sw(i), curRow);
				inParam.Xy("itemid", response.Sr(i), curRow);
				inParam.Xy("itemlineid", response.SV(i), curRow);
				inParam.Xy("itemlinenumber", "" + cnt++, curRow);
				inParam.Xy("itemgroup", response.Su(i), curRow);
				inParam.Xy("itemgroupid", response.Sn(i), curRow);
				inParam.Xy("itemdescription", response.Sa(i), curRow);
				if (!StringHelper2.No(response.Sh(i)))
				{
					inParam.Xy("itemquantity", response.Sh(i), curRow);
				}
				inParam.Xy("itemtaxcode", response.SP(i), curRow);
				inParam.Xy("itemtaxcodeid", response.SK(i), curRow);
				inParam.Xy("itemunitofmeasure", response.Sq(i), curRow);
				if (!StringHelper2.No(response.Se(i)))
				{
					inParam.Xy("itemcost", response.Se(i), curRow);
				}
				inParam.Xy("itemcustomer", response.SM(i), curRow);
				inParam.Xy("itemcustomerid", response.SI(i), curRow);
				inParam.Xy("iteminventorysiteid", response.bM("LineItems[" + i + "].InventorySiteId"), curRow);
				inParam.Xy("iteminventorysitename", response.bM("LineItems[" + i + "].InventorySiteName"), curRow);
				inParam.Xy("iteminventorysitelocationid", response.bM("LineItems[" + i + "].InventorySiteLocationId"), curRow);
				inParam.Xy("iteminventorysitelocationname", response.bM("LineItems[" + i + "].InventorySiteLocationName"), curRow);
				inParam.Xy("itemclass", response.Sy(i), curRow);
				inParam.Xy("itemclassid", response.SO(i), curRow);
				inParam.Xy("itembillablestatus", BillableStatusConverter.FormatBillableStatus(response.Sg(i)), curRow);

				// A non-empty Su(i), which is also the itemgroup column, marks a group line. Its
				// SJ text is loaded into a LineItemRecord, the group amount comes from u(), and in
				// atCurRow mode the group row is closed before its sub-lines are written.
				String itemName = response.Su(i);

				if (!StringHelper2.No(itemName)) // group item
				{
					LineItemRecord itemGroupInfo = new LineItemRecord();

					itemGroupInfo.B(0);
					itemGroupInfo.Ju(response.Tq());
					itemGroupInfo.Ja(response.SJ(i));


					if (!StringHelper2.No(itemGroupInfo.u()))
					{
						inParam.Xy("itemamount", itemGroupInfo.u(), curRow);
					}

					if (atCurRow)
					{
						WriteTransactionFields(inParam, response, returnFlag);
						inParam.yw("rows@next", rowsNext);
						inParam.FI();
					}
					// Each sub-line takes its own row index: index 0 in atCurRow mode, or the next
					// index after the group's when everything is written into one row.
					for (int j = 0; j < itemGroupInfo.f(); j++)
					{
						if (atCurRow)
						{
							curRow = 0;
						}
						else
						{
							curRow++;
						}

						if (!StringHelper2.No(itemGroupInfo.q(j)))
						{
							inParam.Xy("itemamount", itemGroupInfo.q(j), curRow);
						}
						inParam.Xy("itemname", itemGroupInfo.JB(j), curRow);
						inParam.Xy("itemid", itemGroupInfo.JY(j), curRow);
						inParam.Xy("itemlineid", itemGroupInfo.JG(j), curRow);
						inParam.Xy("itemlinenumber", "" + cnt++, curRow);
						inParam.Xy("itemgroup", itemGroupInfo.A(), curRow);
						inParam.Xy("itemgroupid", itemGroupInfo.l(), curRow);
						inParam.Xy("itemdescription", itemGroupInfo.JJ(j), curRow);
						if (!StringHelper2.No(itemGroupInfo.Jr(j)))
						{
							inParam.Xy("itemquantity", itemGroupInfo.Jr(j), curRow);
						}
						inParam.Xy("itemtaxcode", itemGroupInfo.JF(j), curRow);
						inParam.Xy("itemtaxcodeid", itemGroupInfo.JH(j), curRow);
						inParam.Xy("itemunitofmeasure", itemGroupInfo.Ji(j), curRow);
						if (!StringHelper2.No(itemGroupInfo.c(j)))
						{
							inParam.Xy("itemcost", itemGroupInfo.c(j), curRow);
						}
						inParam.Xy("itemcustomer", itemGroupInfo.JS(j), curRow);
						inParam.Xy("itemcustomerid", itemGroupInfo.O(j), curRow);
						inParam.Xy("itemclass", itemGroupInfo.u(j), curRow);
						inParam.Xy("itemclassid", itemGroupInfo.i(j), curRow);
						inParam.Xy("itembillablestatus", BillableStatusConverter.FormatBillableStatus(itemGroupInfo.P(j)), curRow);

						if (atCurRow)
						{
							WriteTransactionFields(inParam, response, returnFlag);
							inParam.yw("rows@next", rowsNext);
							inParam.FI();
						}
					}
				}
				else
				{
					// A plain line takes its amount from SX(i) and, in atCurRow mode, is closed as
					// a row of its own.
					if (!StringHelper2.No(response.SX(i)))
					{
						inParam.Xy("itemamount", response.SX(i), curRow);
					}
					if (atCurRow)
					{
						WriteTransactionFields(inParam, response, returnFlag);
						inParam.yw("rows@next", rowsNext);
						inParam.FI();
					}
				}
			}
		}

	}
}
