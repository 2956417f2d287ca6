/*
 * Maps deposit transactions between request inputs and a DepositRequest, in both directions. The
 * two static strings and the two field methods describe inputs and outputs as markup.
 * AddCashBackInfo and AddLineItems copy inputs into the request, and WriteResponseRows and its
 * helpers copy the request's values out as result fields and rows. SupportsItemUpdates, overridden
 * by each subclass, chooses between append-only lines (0) and lines driven by item_behavior (1).
 * In DepositAddRequest, AddCashBackInfo runs before the request is run, and AddCustomFields and
 * then AddResponseItems run after it.
 */
namespace QuickBooksAdapter
{
	using System;
	using System.Linq;

	internal class DepositRequestBase : BaseRequestBuilder
	{
		/// <summary>
		/// Output descriptors for transaction-level fields, with BaseRequestBuilder.H appended at
		/// the end.
		/// </summary>
		public static readonly string TxnOutputFields = "<output name=id           \t                 desc='ID of the Deposit.'/><output name=cashbackaccount           \t   desc='Account reference to the bank or credit card company.'/><output name=cashbackaccountid          \t   desc='Account reference to the bank or credit card company.'/><output name=cashbackamount           \t     desc='Cash Back Amount.'/><output name=cashbackid           \t         desc='Id of the cash back transaction.'/><output name=cashbackmemo           \t       desc='Additional info for the cash back transaction'/><output name=deposittoaccount           \t   desc='Account to deposit funds to'/><output name=deposittoaccountid          \t desc='Account to deposit funds to'/><output name=memo           \t               desc='Memo to appear on internal reports only.'/><output name=totaldeposit           \t       desc='The total of the deposit.'/><output name=date           \t               desc='Date of transaction.'/><output name=txnnumber                      desc='The transaction number.'/><output name=currencyname                   desc='The name of the type of currency being used.'/><output name=currencyid                     desc='The unique id of the type of currency being used.'/><output name=exchangerate                   desc='Indicates the exchange rate for the transaction.' /><output name=timecreated                    desc='The time the vendor was created.'/><output name=timemodified                   desc='The time the vendor was modified.'/>" + BaseRequestBuilder.H;
		/// <summary>
		/// Output descriptors for line-level fields. Names ending in '#' are the ones
		/// WriteLineItems writes once per line with a row index, and itemcount carries the number
		/// of lines.
		/// </summary>
		public static readonly string LineItemOutputFields = "<output name=itemcount                     desc='The count of line items.'/><output name=itemaccount#                  desc='A reference to the account funds are being deposited to.'/><output name=itemaccountid#                desc='A reference to the account funds are being deposited to.'/><output name=itemamount#                   desc='The total amount of this deposit line item. This should be a positive number.'/><output name=itemchecknumber#              desc='The check number for this deposit line item.'/><output name=itemclass#                    desc='Specifies the class of the deposit line item.'/><output name=itemclassid#                  desc='Specifies the class of the deposit line item.'/><output name=itementityname#               desc='An entity name for this deposit line item.'/><output name=itementityid#                 desc='An entity name for this deposit line item.'/><output name=itemmemo#                     desc='A memo for this deposit line.'/><output name=itempaymentid#                desc='The PaymentTxnId for this deposit line item.'/><output name=itempaymentlineid#            desc='The PaymentTxnLineId for this deposit line item.'/><output name=itempaymentmethod#            desc='The payment method (funding source) for this deposit line item. For example: \"cash\", \"check\", or \"Master Card\".'/><output name=itempaymentmethodid#          desc='The payment method (funding source) for this deposit line item.'/><output name=itemlineid#                   desc='The line id of the item. This lineId can be used to update this item.'/><output name=itemrefid#                    desc='Identification number of the transaction associated with this deposit line.'/><output name=itemtxntype#                  desc='Type of a linked transaction.'/>";

		/// <summary>
		/// Input descriptors for the header fields that AddCashBackInfo reads, one entry per input
		/// name.
		/// </summary>
		protected internal virtual string CashBackFields()
		{
			string temp = "<input name=cashbackaccount           \t  desc='Account reference to the bank or credit card company.'/>" + 
				"<input name=cashbackaccountid           \t   desc='Account reference to the bank or credit card company.'/>" + 
				"<input name=cashbackamount           \t     desc='Cash Back Amount.'/>" + 
				"<input name=cashbackmemo           \t       desc='Additional info for the cash back transaction'/>" + 
				"<input name=deposittoaccount           \t   desc='Account to deposit funds to'/>" + 
				"<input name=deposittoaccountid          \t   desc='Account to deposit funds to'/>" + 
				"<input name=memo           \t               desc='Memo to appear on internal reports only.'/>" + 
				"<input name=date                  \t         desc='Date of transaction.'/>" + 
				"<input name=currencyname                    desc='The name of the type of currency being used.'/>" + 
				"<input name=currencyid                      desc='The unique id of the type of currency being used.'/>" + 
				"<input name=exchangerate                    desc='Indicates the exchange rate for the transaction.' />";
			return temp;
		}

		protected internal virtual string DepositLineFields()
		{
			// The item_behavior and itemlineid entries are added only when SupportsItemUpdates()
			// returns 1, so the published input list matches what AddLineItems accepts in that
			// mode.
			string temp = "<input name=itemaccount#     \t\t\t desc='A reference to the account funds are being deposited to.' />" + "<input name=itemaccountid#     \t\t\t\t  desc='A reference to the account funds are being deposited to.' />" + "<input name=itemamount#     \t\t\t\t      desc='The total amount of this deposit line item. This should be a positive number.' />" + "<input name=itemchecknumber#     \t\t\t\tdesc='The check number for this deposit line item.' />" + "<input name=itemclass#     \t\t\t\t      desc='Specifies the class of the deposit line item.' />" + "<input name=itemclassid#     \t\t\t\t    desc='Specifies the class of the deposit line item.' />" + "<input name=itementityname#     \t\t\t  \tdesc='An entity name for this deposit line item.' />" + "<input name=itementityid#     \t\t\t\t    desc='An entity name for this deposit line item.' />" + "<input name=itemmemo#     \t\t\t\t        desc='A memo for this deposit line.' />" + "<input name=itempaymentid#     \t\t\t\t  desc='The PaymentTxnId for this deposit line item.' />" + "<input name=itempaymentlineid#     \t\t\tdesc='The PaymentTxnLineId for this deposit line item.' />" + "<input name=itempaymentmethod#         \tdesc='The payment method (funding source) for this deposit line item. For example: \"cash\", \"check\", or \"Master Card\".' />" + "<input name=itempaymentmethodid#     \t\tdesc='The payment method (funding source) for this deposit line item.' />" + (SupportsItemUpdates() == 1 ? "<input name=item_behavior#    desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") + (SupportsItemUpdates() == 1 ? "<input name=itemlineid#      desc='The line id of the item. This lineId used to update this item.' />" : "");
			return temp;
		}

		/// <summary>
		/// Copies header inputs into bt, each one only when its value passes d. The cash-back and
		/// line amounts go through fB with 2 and the date goes through s. AddLineItems runs last,
		/// after all header values are set.
		/// </summary>
		protected internal void AddCashBackInfo(RequestContext bfs, DepositRequest bt)
		{
			string cashbackAccount = bfs.DZ("cashbackaccount");
			if (d(cashbackAccount))
			{
				bt.A(cashbackAccount);
			}
			string cashbackAccountId = bfs.DZ("cashbackaccountid");
			if (d(cashbackAccountId))
			{
				bt.l(cashbackAccountId);
			}
			string cashbackAmount = bfs.DZ("cashbackamount");
			if (d(cashbackAmount))
			{
				bt.g(BaseRequestBuilder.fB(cashbackAmount, 2));
			}
			string cashbackMemo = bfs.DZ("cashbackmemo");
			if (d(cashbackMemo))
			{
				bt.O(cashbackMemo);
			}
			string depositToAccount = bfs.DZ("deposittoaccount");
			if (d(depositToAccount))
			{
				bt.wO(depositToAccount);
			}
			string depositToAccountId = bfs.DZ("deposittoaccountid");
			if (d(depositToAccountId))
			{
				bt.wC(depositToAccountId);
			}
			string memo = bfs.DZ("memo");
			if (d(memo))
			{
				bt.wf(memo);
			}
			string date = bfs.DZ("date");
			if (d(date))
			{
				bt.wr(BaseRequestBuilder.s(date));
			}
			string currencyName = bfs.DZ("currencyname");
			if (d(currencyName))
			{
				// Currency and exchange rate have no dedicated setters here and are passed as
				// "Name=value" strings through wy; WriteTxnFields reads them back by the same
				// names.
				bt.wy("CurrencyName=" + currencyName);
			}
			string currencyId = bfs.DZ("currencyid");
			if (d(currencyId))
			{
				bt.wy("CurrencyId=" + currencyId);
			}
			string exchangeRate = bfs.DZ("exchangerate");
			if (d(exchangeRate))
			{
				bt.wy("ExchangeRate=" + exchangeRate);
			}
			AddLineItems(bfs, bt);
		}

		/// <summary>
		/// Copies line inputs into bt in one of two modes chosen by SupportsItemUpdates(). Mode 0
		/// appends one new line per input index. Mode 1 adds, updates or deletes existing lines as
		/// each item_behavior value says. Any error is thrown as a bad request, which stops
		/// processing part-way through the lines.
		/// </summary>
		private void AddLineItems(RequestContext bfs, DepositRequest bt)
		{
			string[] existedLineItemIds = null;
			int itemCount = 0;
			// Taken before any change, so the check at the end can tell a transaction that had
			// lines from one that started empty.
			int oldCount = bt.E();
			if (SupportsItemUpdates() == 1)
			{
				// Snapshot of the starting line ids. The deleteabsentlines pass compares against
				// it later, so lines added in this call are never candidates for removal.
				existedLineItemIds = new string[bt.E()];
				for (int i = 0; i < bt.E(); i++)
				{
					existedLineItemIds[i] = bt.wI(i);
				}
				// In update mode the loop runs DV("item_behavior") times, and each of those lines
				// must then carry an item_behavior value.
				itemCount = bfs.DV("item_behavior");
			}
			else if (SupportsItemUpdates() == 0)
			{
				IStringStore reader = bfs.Fa();
				string[] tags = reader.bU("item*");
				itemCount = 0;
				// The loop length is the largest bN value among the tags matching "item*". For
				// example, values of 3 for one tag and 2 for another give itemCount 3, so a line
				// is built even where only some of its fields are given.
				for (int i = 0; i < tags.Length; i++)
				{
					if (reader.bN(tags[i]) > itemCount)
					{
						itemCount = reader.bN(tags[i]);
					}
				}
				bt.O();
			}
			string lineIdString = "";
			for (int i = 0; i < itemCount; i++)
			{
				string itemAccount = bfs.yb("itemaccount", i);
				string itemAccountId = bfs.yb("itemaccountid", i);
				string itemAmount = bfs.yb("itemamount", i);
				string itemCheckNumber = bfs.yb("itemchecknumber", i);
				string itemClass = bfs.yb("itemclass", i);
				string itemClassId = bfs.yb("itemclassid", i);
				string itemEntityName = bfs.yb("itementityname", i);
				string itemEntityId = bfs.yb("itementityid", i);
				string itemMemo = bfs.yb("itemmemo", i);
				string itemPaymentId = bfs.yb("itempaymentid", i);
				string itemPaymentLineId = bfs.yb("itempaymentlineid", i);
				string itemPaymentMethod = bfs.yb("itempaymentmethod", i);
				string itemPaymentMethodId = bfs.yb("itempaymentmethodid", i);
				string itemLineId = bfs.yb("itemlineid", i);
				string itemBehavior = bfs.yb("item_behavior", i);
				// Starts as the input index. Update mode replaces it with the append position for
				// ADD, or with the position found by line id.
				int itemIndex = i;
				if (SupportsItemUpdates() == 1)
				{
					if (StringHelper2.No(itemBehavior))
					{
						throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", "item_behavior");
					}
					// For ADD the new line goes at the current count (with two existing lines it
					// is written at index 2) and gets line id "-1", which wS stores below. Any
					// other behavior needs an itemlineid that matches an existing line.
					if (itemBehavior.ToUpper().Equals("ADD"))
					{
						itemLineId = "-1";
						itemIndex = bt.E();
						bt.P();
					}
					else if (!StringHelper2.No(itemLineId))
					{
						// Collects the ids that are kept or deleted. The list is searched for
						// whole ids later, when absent lines are removed.
						lineIdString += itemLineId + ",";
						int j;
						// Linear search by id over the current lines; if j equals the count after
						// the loop, no line matched.
						for (j = 0; j < bt.E(); j++)
						{
							if (itemLineId.Equals(bt.wI(j)))
							{
								itemIndex = j;
								break;
							}
						}
						if (j == bt.E())
						{
							throw QueryErrorFactory.CreateBadRequest("500", "The line item of lineid {0} can not be found.", itemLineId);
						}
					}
					else
					{
						throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", "itemlineid");
					}
					if (itemBehavior.ToUpper().Equals("DELETE"))
					{
						// Once a line is deleted, the later indexes shift down. Each line is found
						// again by id among the current lines, so later UPDATEs and DELETEs stay
						// correct.
						bt.f(itemIndex);
						continue;
					}
					// Reached for ADD and for any behavior other than DELETE, so the line's id is
					// written back before its fields.
					bt.wS(itemIndex, itemLineId);
				}
				else if (SupportsItemUpdates() == 0)
				{
					bt.P();
				}
				// Only inputs with a value are written, so on UPDATE a field that is not given is
				// left untouched on the line.
				if (StringHelper2.No(itemAccount) == false)
				{
					bt.A(itemIndex, itemAccount);
				}
				if (StringHelper2.No(itemAccountId) == false)
				{
					bt.l(itemIndex, itemAccountId);
				}
				if (StringHelper2.No(itemAmount) == false)
				{
					bt.g(itemIndex, BaseRequestBuilder.fB(itemAmount, 2));
				}
				if (StringHelper2.No(itemEntityName) == false)
				{
					bt.d(itemIndex, itemEntityName);
				}
				if (StringHelper2.No(itemEntityId) == false)
				{
					bt.u(itemIndex, itemEntityId);
				}
				if (d(itemCheckNumber))
				{
					bt.O(itemIndex, itemCheckNumber);
				}
				if (d(itemClass))
				{
					bt.t(itemIndex, itemClass);
				}
				if (d(itemClassId))
				{
					bt.f(itemIndex, itemClassId);
				}
				if (d(itemMemo))
				{
					bt.ww(itemIndex, itemMemo);
				}
				if (d(itemPaymentId))
				{
					bt.wl(itemIndex, itemPaymentId);
				}
				if (d(itemPaymentLineId))
				{
					bt.wb(itemIndex, itemPaymentLineId);
				}
				if (d(itemPaymentMethod))
				{
					bt.wI(itemIndex, itemPaymentMethod);
				}
				if (d(itemPaymentMethodId))
				{
					bt.wQ(itemIndex, itemPaymentMethodId);
				}
			}
			// Runs only in update mode, and only when the deleteabsentlines input, lowercased,
			// contains "depositlineitems".
			if (SupportsItemUpdates() == 1 && StringHelper2.No(bfs.DZ("deleteabsentlines")) == false)
			{
				string temp = bfs.DZ("deleteabsentlines").ToLower();
				if (temp.Contains("depositlineitems"))
				{
					for (int i = 0; i < existedLineItemIds.Length; i++)
					{
						string missingId = existedLineItemIds[i];
						// Wrapping in commas matches whole ids. With starting ids A, B and C and
						// inputs that update A and delete C, lineIdString is "A,C,", so the search
						// text is ",A,C,". Only B (",B," not found) is removed; A and C are in the
						// list and are skipped.
						if (("," + lineIdString).IndexOf("," + missingId + ",") == -1)
						{
							for (int j = 0; j < bt.E(); j++)
							{
								if (missingId.Equals(bt.wI(j)))
								{
									bt.f(j);
									break;
								}
							}
						}
					}
				}
			}
			// Rejects a request that leaves zero lines on a transaction that had some; a
			// transaction that started with none may stay empty.
			if (SupportsItemUpdates() == 1 && bt.E() == 0 && oldCount != 0)
			{
				throw QueryErrorFactory.CreateBadRequest("500", "You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
			}
		}

		/// <summary>
		/// Writes result rows with an empty set, which makes WriteTxnFields write every field
		/// group.
		/// </summary>
		protected internal void AddResponseItems(RequestContext bfs, DepositRequest bt)
		{
			AddResponseItemsFiltered(bfs, bt, new StringSet<string>());
		}

		protected internal void AddResponseItemsFiltered(RequestContext bfs, DepositRequest bt, StringSet<string> excluded)
		{
			WriteResponseRows(bfs, bt, "", excluded);
		}

		/// <summary>
		/// With outputitem "lineitem", one row is written per line, each repeating the transaction
		/// fields. Otherwise a single row holds the transaction fields and all lines by index, and
		/// FI is called once for it.
		/// </summary>
		protected internal void WriteResponseRows(RequestContext bfs, DepositRequest bt, string rows, StringSet<string> excluded)
		{
			Y(bfs, (string)null, bt.i());
			string outputItem = bfs.DZ("outputitem");
			if (StringHelper2.No(outputItem) == false && outputItem.Equals("lineitem"))
			{
				WriteLineItems(bfs, bt, true, rows, excluded);
			}
			else
			{
				WriteTxnFields(bfs, bt, excluded);
				WriteLineItems(bfs, bt, false, rows, excluded);
				bfs.yw("rows@next", rows);
				bfs.FI();
			}
		}

		private void WriteTxnFields(RequestContext bfs, DepositRequest bt, StringSet<string> excluded)
		{
			// A group is written when the set is empty or contains that group's element name, so a
			// non-empty set selects which groups appear.
			int excludeSize = excluded.l();
			if (excludeSize == 0 || excluded.Contains("CashBackInfoRet"))
			{
				bfs.yw("cashbackaccount", bt.x());
				bfs.yw("cashbackaccountid", bt.u());
				if (StringHelper2.No(bt.A()) == false)
				{
					bfs.yw("cashbackamount", bt.A());
				}
				bfs.yw("cashbackid", bt.s());
				bfs.yw("cashbackmemo", bt.f());
			}
			if (excludeSize == 0 || excluded.Contains("DepositToAccountRef"))
			{
				bfs.yw("deposittoaccountid", bt.d());
				bfs.yw("deposittoaccount", bt.K());
			}
			if (excludeSize == 0 || excluded.Contains("CurrencyRef"))
			{
				bfs.yw("currencyid", bt.wy("CurrencyId"));
				bfs.yw("currencyname", bt.wy("CurrencyName"));
			}
			if (excludeSize == 0 || excluded.Contains("TxnID"))
			{
				bfs.yw("id", bt.n());
			}
			if (excludeSize == 0 || excluded.Contains("Memo"))
			{
				bfs.yw("memo", bt.R());
			}
			// The value test binds only to the set check: with an empty set, totaldeposit is
			// always written, even when empty. The exchange rate below follows the same rule and
			// falls back to "".
			if (excludeSize == 0 || (excluded.Contains("DepositTotal") && !StringHelper2.No(bt.J())))
			{
				bfs.yw("totaldeposit", bt.J());
			}
			if (excludeSize == 0 || excluded.Contains("TxnNumber"))
			{
				bfs.yw("txnnumber", bt.wy("TransactionNumber"));
			}
			if (excludeSize == 0 || (excluded.Contains("ExchangeRate") && !StringHelper2.No(bt.wy("ExchangeRate"))))
			{
				bfs.yw("exchangerate", bt.wy("ExchangeRate") != null ? bt.wy("ExchangeRate") : "");
			}
			if (excludeSize == 0 || excluded.Contains("DepositLineRet"))
			{
				bfs.yw("itemcount", "" + bt.E());
			}
			// Date and times are skipped when empty, in every case.
			if ((excludeSize == 0 || excluded.Contains("TxnDate")) && !StringHelper2.No(bt.ub()))
			{
				bfs.yw("date", bt.ub());
			}
			if ((excludeSize == 0 || excluded.Contains("TimeCreated")) && !StringHelper2.No(bt.wy("TimeCreated")))
			{
				bfs.yw("timecreated", bt.wy("TimeCreated"));
			}
			if ((excludeSize == 0 || excluded.Contains("TimeModified")) && !StringHelper2.No(bt.wy("TimeModified")))
			{
				bfs.yw("timemodified", bt.wy("TimeModified"));
			}
			// ItemAggregate needs an IncludeLineItems value that sT reads as true (false when
			// absent), and at least one line.
			if ((excludeSize == 0 || excluded.Contains("DepositLineRet")) && StringHelper2.sT(bfs.DZ("IncludeLineItems"), false) && bt.E() > 0)
			{
				bfs.yw("ItemAggregate", VE(bt.i(), "DepositLineRet"));
			}
			A(bfs, bt.i());
		}

		/// <summary>
		/// Writes each line's fields with a row index. The index is always 0 when each line is its
		/// own row, and counts up from 1 otherwise, so three lines get indexes 1, 2 and 3.
		/// </summary>
		private void WriteLineItems(RequestContext bfs, DepositRequest bt, bool lineItemRows, string rows, StringSet<string> excluded)
		{
			int rowIndex = 0;
			for (int i = 0;i < bt.E();i++)
			{
				if (lineItemRows)
				{
					rowIndex = 0;
				}
				else
				{
					rowIndex++;
				}
				bfs.Xy("itemaccount", bt.u(i), rowIndex);
				bfs.Xy("itemaccountid", bt.t(i), rowIndex);
				bfs.Xy("itemlineid", bt.wI(i), rowIndex);
				if (StringHelper2.No(bt.d(i)) == false)
				{
					bfs.Xy("itemamount", bt.d(i), rowIndex);
				}
				bfs.Xy("itemchecknumber", bt.wS(i), rowIndex);
				bfs.Xy("itemclass", bt.wl(i), rowIndex);
				bfs.Xy("itemclassid", bt.ww(i), rowIndex);
				bfs.Xy("itementityname", bt.wQ(i), rowIndex);
				bfs.Xy("itementityid", bt.wb(i), rowIndex);
				bfs.Xy("itemmemo", bt.wj(i), rowIndex);
				bfs.Xy("itempaymentid", bt.we(i), rowIndex);
				bfs.Xy("itempaymentlineid", bt.wA(i), rowIndex);
				bfs.Xy("itempaymentmethod", bt.wg(i), rowIndex);
				bfs.Xy("itempaymentmethodid", bt.wH(i), rowIndex);
				bfs.Xy("itemrefid", bt.wM(i), rowIndex);
				// The linked transaction type is read by the key "TxnType[i]", e.g. "TxnType[0]"
				// for the first line.
				bfs.Xy("itemtxntype", bt.wy("TxnType[" + i + "]"), rowIndex);
				if (lineItemRows)
				{
					// In line-item mode each line's row also gets the transaction fields, the rows
					// value and its own FI call.
					WriteTxnFields(bfs, bt, excluded);
					bfs.yw("rows@next", rows);
					bfs.FI();
				}
			}
		}

		/// <summary>
		/// Asks for TxnID, EditSequence and DataExtRet in the reply, then adds each non-empty
		/// customfield_name with its customfield_value to bt. wu receives the value that
		/// WriteTxnFields writes as "id": once before the loop when any names were counted, and
		/// again after it when at least one was set.
		/// </summary>
		protected internal void AddCustomFields(RequestContext bfs, DepositRequest bt)
		{
			int customFieldCount = bfs.DV("customfield_name");
			bool hasCustomField = false;
			bt.wy("IncludeRetElements=TxnID,EditSequence,DataExtRet");
			if (customFieldCount > 0)
			{
				// for update
				bt.wu(bt.n());
			}
			for (int i = 0;i < customFieldCount;i++)
			{
				string customFieldName = bfs.yb("customfield_name", i);
				if (StringHelper2.No(customFieldName) == false)
				{
					string customFieldValue = bfs.yb("customfield_value", i);
					// A missing value becomes an empty string, so a named field is still set.
					customFieldValue = customFieldValue != null ? customFieldValue : "";
					bt.wj(customFieldName, customFieldValue);
					hasCustomField = true;
				}
			}
			if (hasCustomField)
			{
				// for update
				bt.wu(bt.n());
			}
		}
	}
}
