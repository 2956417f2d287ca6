/*
 * Converts between QuickBooks check requests and a flat set of named values in both directions.
 * The Get*Inputs methods and the *OutputFields constants return the accepted input and output
 * names as attribute-style markup strings. WriteCheckFields copies request values from a
 * RequestContext onto a RecordAccessor: first the header fields, then the item lines, then the
 * expense lines. WriteOutputRows reads a returned record back into RequestContext rows, either one
 * row per check or one row per line. Whenever VF() returns 1, existing lines are edited by line id
 * with ADD, DELETE or UPDATE behaviors, and lines not mentioned can be dropped. With 0, request
 * lines are appended by position.
 */
namespace QuickBooksAdapter
{
	using System;

	/// <summary>
	/// This class is for processing QuickBooks check aggregate types.
	/// </summary>
	internal class CheckRequestBuilder : BaseRequestBuilder
	{
		/// <returns> Returns the inputs of the QBXMLAggregate. </returns>
		protected internal virtual string GetItemInputs()
		{
		  // Builds the item-line input list by joining fixed fragments. The itemlineid and
		  // item_behavior entries are added only when VF() returns 1, because only that mode
		  // matches lines by id and needs a behavior for each line. With any other value both
		  // conditional parts add an empty string, and the list goes straight from the
		  // inventory-site entries to itembillablestatus.
		  string xmlInput = "<input name=itemname#                    desc='The name of the kind of item.' />" + "<input name=itemid#                           desc='The id of the kind of item.' />" + "<input name=itemgroup#                        desc='The name of the group of line items.' />" + "<input name=itemgroupid#                      desc='The id of the group of line items.' />" + "<input name=itemdescription#                  desc='A description of the item.' />" + "<input name=itemquantity#                     desc='The quantity of items or item group.' />" + "<input name=itemtaxcode#                      desc='Sales tax information for this item. Needs QBXML Version 6.0 or higher.' />" + "<input name=itemtaxcodeid#                    desc='Sales tax information for this item. Needs QBXML Version 6.0 or higher.' />" + "<input name=itemamount#                       desc='The total amount of this item.' />" + "<input name=itemunitofmeasure#                desc='Unit of measure describing the Quantity. Needs QBXML Version 7.0 or higher' />" + "<input name=itemoverrideaccount#              desc='An account which will override the default account for the line item.' />" + "<input name=itemoverrideaccountid#            desc='An account which will override the default account for the line item.' />" + "<input name=itemcost#                         desc='Unit cost for an item.' />" + "<input name=itemcustomer#                     desc='The name of the customer who ordered the item. ' />" + "<input name=itemcustomerid#                   desc='The id of the customer who ordered the item. ' />" + "<input name=itemclass#                        desc='The class of item.' />" + "<input name=itemclassid#                      desc='The class of item.' />" + "<input name=iteminventorysiteid#           desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" + "<input name=iteminventorysitename#         desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" + "<input name=iteminventorysitelocationid#     desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/>" + "<input name=iteminventorysitelocationname#   desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/>" + ((this.VF() == 1) ? "<input name=itemlineid#     desc='The line id of the item. This lineId used to update this item.' />" : "") + ((this.VF() == 1) ? "<input name=item_behavior#  desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") + "<input name=itembillablestatus#               desc='Billing status of this item.' values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />";
		  return xmlInput;
		}

		/// <returns> Returns the inputs of the QBXMLAggregate. </returns>
		protected internal virtual string GetExpenseInputs()
		{
		  // Joins the expense-line input fragments in the same way. Only the expensebehavior entry
		  // depends on VF() returning 1. The expenselineid entry is always included, even though
		  // ApplyExpenseLines reads the line id only in that mode.
		  string xmlInput = "<input name=expenseaccount#               desc='The account that this expense line is being charged to.'/>" + "<input name=expenseaccountid#                  desc='The account that this expense line is being charged to.'/>" + "<input name=expensememo#                       desc='A memo for this expense line.'/>" + "<input name=expenseamount#                     desc='The total amount of this expense line.' />" + "<input name=expensebillablestatus#             desc='The billing status of this expense line. '  values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />" + "<input name=expensecustomer#                   desc='The customer associated with this expense line.' />" + "<input name=expensecustomerid#                 desc='The customer associated with this expense line.' />" + "<input name=expenseclass#                      desc='The class name of this expense. ' />" + "<input name=expenseclassid#                    desc='The class id of this expense. ' />" + "<input name=expensetaxcode#                    desc='Sales tax information for this item. Only available in international editions of QuickBooks.' />" + "<input name=expensetaxcodeid#                  desc='Sales tax information for this item. Only available in international editions of QuickBooks.' />" + ((this.VF() == 1) ? "<input name=expensebehavior#  desc='The behavior for the expense. This is required for updating expenses. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") + "<input name=expenselineid#                     desc='The line id of this item. The lineId can be used to update this item.'/> ";
		  return xmlInput;
		}

		/// <returns> Returns the inputs of the QBXMLAggregate. </returns>
		protected internal virtual string GetCheckInputs()
		{
		  // Header-level check inputs, with no line fields. The tail comes from
		  // BaseRequestBuilder.E("", "Check"), so any entries it contributes follow
		  // customFieldMode in the returned string.
		  string xmlInput = "<input name=account          desc='The name of the account funds are being drawn from.' />" + "<input name=accountid             desc='The id of the account funds are being drawn from.'/>" + "<input name=date                  desc='Date of transaction.' />" + "<input name=memo                  desc='Memo for the check.'/>" + "<input name=payee                 desc='The name of the payee of check.'/>" + "<input name=payeeid               desc='The id of the payee of check.'/>" + "<input name=referencenumber       desc='Reference number for the transaction.'/>" + "<input name=istobeprinted         desc='Boolean indicating whether or not the transaction is to be printed.' />" + "<input name=applychecktotxnid     desc='Identifies the transaction to be paid by this check.' />" + "<input name=applychecktotxnamount desc='The amount of the transaction to be paid by this check.' />" + "<input name=currencyname          desc='The name of the type of currency being used.'/>" + "<input name=currencyid            desc='The unique id of the type of currency being used.'/>" + "<input name=exchangerate          desc='Indicates the exchange rate for the transaction.' />" + "<input name=istaxincluded         desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" + "<input name=customFieldMode    desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>" + BaseRequestBuilder.E("", "Check");
		  return xmlInput;
		}

		//========================================================================================
		//========================Out processing of the initial outputs to QBXML inputs===========

		protected internal void WriteCheckFields(RequestContext inputMDM, RecordAccessor xfieldHandler)
		{
		  // Forwards a null field set. The three-argument overload passes it unchanged to
		  // ApplyItemLines and ApplyExpenseLines.
		  WriteCheckFields(inputMDM, xfieldHandler, (StringSet<string>)null);
		}

		/// <summary>
		/// Copies the header values and then all line values from inputMDM onto xfieldHandler. The
		/// order matters. The header is written first, and ApplyItemLines runs before
		/// ApplyExpenseLines, so item-line changes (including any ClearItemLinesFlag) are made
		/// before the expense lines are touched. Each optional header value is written only when
		/// d(...) accepts it, so an absent input leaves the field on the handler as it was.
		/// </summary>
		protected internal void WriteCheckFields(RequestContext inputMDM, RecordAccessor xfieldHandler, StringSet<string> includeFields)
		{
		  // AccountRef
		  string accountNameString = inputMDM.DZ("account");
		  int opcode = xfieldHandler.P() + xfieldHandler.E();
		  if (d(accountNameString))
		  {
			xfieldHandler.Y(accountNameString);
		  }
		  string accountIdString = inputMDM.DZ("accountid");
		  if (d(accountIdString))
		  {
			xfieldHandler.v(accountIdString);
		  }

		  // Address
		  xfieldHandler.c(s(inputMDM, "", xfieldHandler.m()));

		  // Memo
		  string memoString = inputMDM.DZ("memo");
		  if (d(memoString))
		  {
			xfieldHandler.Nw(memoString);
		  }

		  // PayeeEntityRef
		  string payeeString = inputMDM.DZ("payee");
		  if (d(payeeString))
		  {
			xfieldHandler.NS(payeeString);
		  }
		  string payeeIdString = inputMDM.DZ("payeeid");
		  if (d(payeeIdString))
		  {
			xfieldHandler.NF(payeeIdString);
		  }

		  // RefNumber
		  string referenceNumberString = inputMDM.DZ("referencenumber");
		  if (d(referenceNumberString))
		  {
			xfieldHandler.No(referenceNumberString);
		  }

		  // IsToBePrinted
		  string toBePrintedString = inputMDM.DZ("istobeprinted");
		  if (d(toBePrintedString))
		  {
			// The text is converted by BoolFormatter.f before being stored, rather than being
			// passed as raw text like memo or payee.
			xfieldHandler.vM(BoolFormatter.f(toBePrintedString));
		  }

		  // IsTaxIncluded
		  string isTaxIncludedString = inputMDM.DZ("istaxincluded");
		  if (d(isTaxIncludedString))
		  {
			// Fields without a dedicated setter are sent through Ng as "Name=value" text.
			// IsTaxIncluded is first normalised through StringHelper2.sT with a default of false,
			// so the value written is the result of that conversion, not the raw input.
			xfieldHandler.Ng("IsTaxIncluded=" + StringHelper2.sT(isTaxIncludedString, false));
		  }

		  // CurrencyName
		  string currencyNameString = inputMDM.DZ("currencyname");
		  if (d(currencyNameString))
		  {
			xfieldHandler.Ng("CurrencyName=" + currencyNameString);
		  }

		  // CurrencyId
		  string currencyIdString = inputMDM.DZ("currencyid");
		  if (d(currencyIdString))
		  {
			xfieldHandler.Ng("CurrencyId=" + currencyIdString);
		  }

		  // ExchangeRate
		  string exchangeRateString = inputMDM.DZ("exchangerate");
		  if (d(exchangeRateString))
		  {
			xfieldHandler.Ng("ExchangeRate=" + exchangeRateString);
		  }

		  // ApplyCheckToTxnIdRet
		  string applyCheckTotTxnIdString = inputMDM.DZ("applychecktotxnid");
		  if (d(applyCheckTotTxnIdString))
		  {
			xfieldHandler.Ng("ApplyCheckToTxnId=" + applyCheckTotTxnIdString);
		  }

		  // ApplyCheckToTxnAmount
		  string applyCheckToTxnAmountString = inputMDM.DZ("applychecktotxnamount");
		  if (d(applyCheckToTxnAmountString))
		  {
			// The amount is passed through fB with 2, the same call and argument used for line
			// amounts in ApplyItemLines and ApplyExpenseLines.
			xfieldHandler.Ng("ApplyCheckToTxnAmount=" + BaseRequestBuilder.fB(applyCheckToTxnAmountString, 2));
		  }

		  // TxnDate
		  string txndateString = inputMDM.DZ("date");
		  if (d(txndateString))
		  {
			// The date text is not stored raw. It goes through BaseRequestBuilder.s first and is
			// then handed to Nc.
			xfieldHandler.Nc(BaseRequestBuilder.s(txndateString));
		  }

		  // Line processing comes last, so all header values are already on the handler when the
		  // line passes run. Those passes can add, delete or replace lines.
		  ApplyItemLines(inputMDM, xfieldHandler, includeFields);
		  ApplyExpenseLines(inputMDM, xfieldHandler, includeFields);
		}

		/// <summary>
		/// Process the customfields of this output. </summary>
		protected internal void WriteCustomFields(RequestContext inputMDM, RecordAccessor xfieldHandler)
		{
		  // The number of custom field entries is taken from the count for customfield_name only.
		  // The value at position i of customfield_value is paired with the name at the same
		  // position.
		  int customFieldCount = inputMDM.DV("customfield_name");
		  bool hasValue = false;

		  // The included return elements are written unconditionally, even when there are no
		  // custom fields to send.
		  xfieldHandler.Ng("IncludeRetElements=TxnID,EditSequence,DataExtRet");
		  // Nq(qh()) is called once here whenever names are present, and again after the loop only
		  // if at least one name was non-empty. For example, two customfield_name entries that are
		  // both empty cause one Nq call and no wk calls.
		  if (customFieldCount > 0)
		  {
			// save all custom field names.
			xfieldHandler.Nq(xfieldHandler.qh());
		  }

		  for (int i = 0; i < customFieldCount; i++)
		  {
			string fieldName = inputMDM.yb("customfield_name", i);
			if (!StringHelper2.No(fieldName))
			{
			  string fieldValue = inputMDM.yb("customfield_value", i);
			  // A missing value becomes an empty string, so a named field is still written with an
			  // empty value instead of being skipped.
			  fieldValue = (fieldValue != null) ? fieldValue : "";
			  xfieldHandler.wk(fieldName, fieldValue);
			  hasValue = true;
			}
		  }

		  // hasValue is set only for entries whose name passed the StringHelper2.No test, so
		  // entries with blank names never trigger this second call.
		  if (hasValue)
		  {
			xfieldHandler.Nq(xfieldHandler.qh());
		  }

		  // O is called only when VF() returns 1, and only after all custom field values have been
		  // written.
		  if (this.VF() == 1)
		  {
			this.O(inputMDM, xfieldHandler);
		  }
		}

		/// <summary>
		/// Packs the aggregate values and the extra fields together.
		/// </summary>
		/// <param name="inputMDM"> DataManage object to collect values. </param>
		/// <param name="xfieldHandler"> XFieldHandler object to set the values. </param>
		protected internal void WriteLines(RequestContext inputMDM, RecordAccessor xfieldHandler)
		{
		  // An empty field set selects every property in WriteRecordFields. An empty eak string is
		  // stored as rows@next for each finished row.
		  WriteOutputRows(inputMDM, xfieldHandler, "", new StringSet<string>());
		}

		/// <summary>
		/// Packs the aggregate values and the extra fields together.
		/// </summary>
		/// <param name="inputMDM"> DataManage object to collect values. </param>
		/// <param name="xfieldHandler"> XFieldHandler object to set the values. </param>
		/// <param name="eak"> The value written to rows@next for each finished row. </param>
		/// <param name="exceptionProps"> The names of the aggregate properties to output; empty for all. </param>
		protected internal void WriteOutputRows(RequestContext inputMDM, RecordAccessor xfieldHandler, string eak, StringSet<string> exceptionProps)
		{
		  // Y runs before any row is written, with a null second argument and the handler's qq()
		  // value. Every output mode below goes through this call first.
		  Y(inputMDM, (string) null, xfieldHandler.qq());
		  string outputName = inputMDM.DZ("outputitem");
		  // The comparison is exact and case-sensitive. "expenseitem" gives one row per expense
		  // line, "lineitem" gives one row per item line, and any other value, including
		  // "ExpenseItem" or an empty string, falls to the single-row branch.
		  if (!StringHelper2.No(outputName) && outputName.Equals("expenseitem"))
		  {
			WriteExpenseRows(inputMDM, xfieldHandler, true, eak, exceptionProps);
		  }
		  else if (!StringHelper2.No(outputName) && outputName.Equals("lineitem"))
		  {
			WriteItemRows(inputMDM, xfieldHandler, true, eak, exceptionProps);
		  }
		  else
		  {
			// In the single-row branch the header fields, all expense lines and all item lines go
			// into one record. The lines use increasing indexes, and the record is finished once
			// at the end.
			WriteRecordFields(inputMDM, xfieldHandler, exceptionProps);
			WriteExpenseRows(inputMDM, xfieldHandler, false, eak, exceptionProps);
			WriteItemRows(inputMDM, xfieldHandler, false, eak, exceptionProps);

			// Finish current record.
			inputMDM.yw("rows@next", eak);
			// FI() closes the row only after rows@next has been set, the same order used wherever
			// a row is finished in this class.
			inputMDM.FI();
		  }
		}

		/// <summary>
		/// Try to get the expect value from record.
		/// </summary>
		/// <param name="inputMDM"> The result data. </param>
		/// <param name="xfieldHandler"> The QBHandler for the QuickBooks operation. </param>
		/// <param name="exceptionProps"> The names of the aggregate properties to output; empty for all. </param>
		private void WriteRecordFields(RequestContext inputMDM, RecordAccessor xfieldHandler, StringSet<string> exceptionProps)
		{
		  // The count decides the mode for every check below. A count of 0 means output
		  // everything; otherwise only the listed property names are written.
		  int exceptionCount = exceptionProps.l();

		  // Each guard lets a property through when the set is empty or names it. For example, a
		  // set holding only "Memo" and "TxnID" writes just memo and id, plus any output that A
		  // adds at the end.
		  if (exceptionCount == 0 || exceptionProps.Contains("AccountRef"))
		  {
			inputMDM.yw("accountid", xfieldHandler.u());
			inputMDM.yw("account", xfieldHandler.q());
		  }

		  if (exceptionCount == 0 || exceptionProps.Contains("PayeeEntityRef"))
		  {
			inputMDM.yw("payeeid", xfieldHandler.O());
			inputMDM.yw("payee", xfieldHandler.c());
		  }

		  if (exceptionCount == 0 || exceptionProps.Contains("CurrencyRef"))
		  {
			inputMDM.yw("currencyid", xfieldHandler.Ng("CurrencyId"));
			inputMDM.yw("currencyname", xfieldHandler.Ng("CurrencyName"));
		  }

		  if (exceptionCount == 0 || exceptionProps.Contains("TxnID"))
		  {
			inputMDM.yw("id", xfieldHandler.qh());
		  }
		  if (exceptionCount == 0 || exceptionProps.Contains("Address"))
		  {
			this.d(inputMDM, "", xfieldHandler.m());
		  }
		  // Amount has an extra condition only when the set is non-empty. With an empty set,
		  // amount is written even when h() is blank. When Amount is listed explicitly, a blank
		  // h() is skipped.
		  if (exceptionCount == 0 || (exceptionProps.Contains("Amount") && !StringHelper2.No(xfieldHandler.h())))
		  {
			inputMDM.yw("amount", xfieldHandler.h());
		  }
		  if (exceptionCount == 0 || exceptionProps.Contains("Memo"))
		  {
			inputMDM.yw("memo", xfieldHandler.v());
		  }
		  if (exceptionCount == 0 || exceptionProps.Contains("RefNumber"))
		  {
			inputMDM.yw("referencenumber", xfieldHandler.qr());
		  }
		  if (exceptionCount == 0 || exceptionProps.Contains("IsToBePrinted"))
		  {
			inputMDM.yw("istobeprinted", "" + xfieldHandler.W());
		  }
		  if (exceptionCount == 0 || exceptionProps.Contains("IsTaxIncluded"))
		  {
			// A null from Ng is replaced with an empty string, so istaxincluded and exchangerate
			// are always written when selected.
			inputMDM.yw("istaxincluded", xfieldHandler.Ng("IsTaxIncluded")??"");
		  }
		  if (exceptionCount == 0 || exceptionProps.Contains("ExchangeRate"))
		  {
			inputMDM.yw("exchangerate", xfieldHandler.Ng("ExchangeRate")??"");
		  }
		  // Unlike amount, the non-empty check applies in both modes. date, timecreated and
		  // timemodified are never written blank.
		  if ((exceptionCount == 0 || exceptionProps.Contains("TxnDate")) && !StringHelper2.No(xfieldHandler.qd()))
		  {
			inputMDM.yw("date", xfieldHandler.qd());
		  }
		  if (exceptionCount == 0 || exceptionProps.Contains("TxnNumber"))
		  {
			inputMDM.yw("txnnumber", xfieldHandler.Ng("TransactionNumber"));
		  }
		  if ((exceptionCount == 0 || exceptionProps.Contains("TimeCreated")) && !StringHelper2.No(xfieldHandler.Ng("TimeCreated")))
		  {
			inputMDM.yw("timecreated", xfieldHandler.Ng("TimeCreated"));
		  }
		  if ((exceptionCount == 0 || exceptionProps.Contains("TimeModified")) && !StringHelper2.No(xfieldHandler.Ng("TimeModified")))
		  {
			inputMDM.yw("timemodified", xfieldHandler.Ng("TimeModified"));
		  }

		  // The line counts are written even when they are 0, so a check without item lines still
		  // reports itemcount "0".
		  int itemCount = xfieldHandler.E();
		  if (exceptionCount == 0 || (exceptionProps.Contains("ItemLineRet")))
		  {
			inputMDM.yw("itemcount", "" + itemCount);
		  }

		  int expenseCount = xfieldHandler.P();
		  if (exceptionCount == 0 || (exceptionProps.Contains("ExpenseLineRet")))
		  {
			inputMDM.yw("expenseitemcount", "" + expenseCount);
		  }

		  // The expense aggregate is added only when IncludeLineItems parses as true (default
		  // false), the property is selected, and P() is above 0. It is built in one VE call,
		  // while the item aggregate below is joined line by line.
		  if((exceptionCount == 0 || (exceptionProps.Contains("ExpenseLineRet")))
		  &&StringHelper2.sT(inputMDM.DZ("IncludeLineItems"), false) && xfieldHandler.P() > 0)
		  {
			inputMDM.yw("ExpenseItemAggregate", 
				this.VE(xfieldHandler.qq(), "ExpenseLineRet"));
		  }

		  if((exceptionCount == 0 || (exceptionProps.Contains("ItemLineRet")))
		  && StringHelper2.sT(inputMDM.DZ("IncludeLineItems"), false)
		  && xfieldHandler.E() > 0)
		  {
			string itemAggregateString = "";
			// Joins the vY text of every item line with no separator. A record with two item lines
			// yields vY(0) followed directly by vY(1).
			for (int index=0; index<xfieldHandler.E(); index++)
			{
				itemAggregateString += xfieldHandler.vY(index); 
			}
			inputMDM.yw("ItemAggregate", itemAggregateString);
		  }

		  // A runs last, after every selected property has been written.
		  this.A(inputMDM, xfieldHandler.qq());
		}

		/// <summary>
		/// Expace method to set Expense line item value to InputMDM object.
		/// </summary>
		/// <param name="inputMDM"> DataManage object to store value. </param>
		/// <param name="xfieldHandler"> XFieldHandler object. </param>
		/// <param name="includeLineItems"> The include-line item option setting. </param>
		private void WriteExpenseRows(RequestContext inputMDM, RecordAccessor xfieldHandler, bool includeLineItems, string eak, StringSet<string> exceptionProps)
		{
		  // Starts at -1 so the first increment in the multi-line mode gives index 0. With
		  // includeLineItems true, every line reuses index 0 because each line becomes its own
		  // row.
		  int aggregateIndex = -1;
		  for (int i = 0; i < xfieldHandler.P(); i++)
		  {
			// Worked example: with three expense lines and includeLineItems false, the lines land
			// at indexes 0, 1 and 2 of one record. With true, each is written at index 0 and
			// finished as a separate row.
			if (includeLineItems)
			{
			  aggregateIndex = 0;
			}
			else
			{
			  aggregateIndex++;
			}

			// Each expense value is stored with Xy under its name and the current index, so line
			// values sit beside the header fields that WriteRecordFields adds.
			inputMDM.Xy("expensememo", xfieldHandler.vF(i), aggregateIndex);
			inputMDM.Xy("expenseaccount", xfieldHandler.u(i), aggregateIndex);
			inputMDM.Xy("expenseaccountid", xfieldHandler.q(i), aggregateIndex);
			// A blank amount is skipped rather than stored as an empty value.
			if (!StringHelper2.No(xfieldHandler.d(i)))
			{
			  inputMDM.Xy("expenseamount", xfieldHandler.d(i), aggregateIndex);
			}
			inputMDM.Xy("expensebillablestatus", BillableStatusConverter.FormatBillableStatus(xfieldHandler.x(i)), aggregateIndex);
			inputMDM.Xy("expensecustomer", xfieldHandler.vN(i), aggregateIndex);
			inputMDM.Xy("expensecustomerid", xfieldHandler.vv(i), aggregateIndex);
			inputMDM.Xy("expenseclass", xfieldHandler.ve(i), aggregateIndex);
			inputMDM.Xy("expenseclassid", xfieldHandler.z(i), aggregateIndex);
			inputMDM.Xy("expensetaxcode", xfieldHandler.vI(i), aggregateIndex);
			inputMDM.Xy("expensetaxcodeid", xfieldHandler.vS(i), aggregateIndex);
			inputMDM.Xy("expenselineid", xfieldHandler.vw(i), aggregateIndex);

			// The line's custom fields are taken from the raw ExpenseLineAggregate[i] text that Ng
			// returns and passed to l together with inputMDM.
			inputMDM.Xy("expensecustomfield", 
				this.l(inputMDM, xfieldHandler.Ng("ExpenseLineAggregate["+ i + "]")), aggregateIndex);

			// In per-line mode each expense row repeats the header fields from WriteRecordFields.
			// Every row therefore carries the check's values along with that single line.
			if(includeLineItems)
			{
			  WriteRecordFields(inputMDM, xfieldHandler, exceptionProps);
			  // Finish current record.
			  inputMDM.yw("rows@next", eak);
			  inputMDM.FI();
			}
		  }
		}

		/// <summary>
		/// Expace method to set LineItem value to InputMDM object.
		/// </summary>
		/// <param name="inputMDM"> DataManage object to store value. </param>
		/// <param name="xfieldHandler"> XFieldHandler object. </param>
		/// <param name="includeLineItems"> The include-line item option setting. </param>
		private void WriteItemRows(RequestContext inputMDM, RecordAccessor xfieldHandler, bool includeLineItems, string eak, StringSet<string> exceptionProps)
		{
		  // Uses the same index scheme as WriteExpenseRows. In the multi-line mode, group member
		  // lines also advance this counter, so later lines are numbered after all members of an
		  // earlier group.
		  int aggregateIndex = -1;

		  for (int j = 0; j < xfieldHandler.E(); j++)
		  {
			if (includeLineItems)
			{
			  aggregateIndex = 0;
			}
			else
			{
			  aggregateIndex++;
			}

			// Plain and group lines both write these common fields at the line's own index before
			// the group test below.
			inputMDM.Xy("itemname", xfieldHandler.vT(j), aggregateIndex);
			inputMDM.Xy("itemid", xfieldHandler.vx(j), aggregateIndex);
			inputMDM.Xy("itemlineid", xfieldHandler.va(j), aggregateIndex);
			inputMDM.Xy("itemgroup", xfieldHandler.vd(j), aggregateIndex);
			inputMDM.Xy("itemgroupid", xfieldHandler.vj(j), aggregateIndex);
			inputMDM.Xy("itemdescription", xfieldHandler.vr(j), aggregateIndex);
			if (!StringHelper2.No(xfieldHandler.vz(j)))
			{
			  inputMDM.Xy("itemquantity", xfieldHandler.vz(j), aggregateIndex);
			}
			inputMDM.Xy("itemtaxcode", xfieldHandler.Nv(j), aggregateIndex);
			inputMDM.Xy("itemtaxcodeid", xfieldHandler.Ne(j), aggregateIndex);
			inputMDM.Xy("itemunitofmeasure", xfieldHandler.NN(j), aggregateIndex);
			inputMDM.Xy("itemoverrideaccount", xfieldHandler.vH(j), aggregateIndex);
			inputMDM.Xy("itemoverrideaccountid", xfieldHandler.vp(j), aggregateIndex);
			if (!StringHelper2.No(xfieldHandler.vu(j)))
			{
			  inputMDM.Xy("itemcost", xfieldHandler.vu(j), aggregateIndex);
			}
			inputMDM.Xy("itemcustomer", xfieldHandler.vL(j), aggregateIndex);
			inputMDM.Xy("itemcustomerid", xfieldHandler.vk(j), aggregateIndex);
			inputMDM.Xy("itemclass", xfieldHandler.vq(j), aggregateIndex);
			inputMDM.Xy("itemclassid", xfieldHandler.vg(j), aggregateIndex);
			inputMDM.Xy("itembillablestatus", BillableStatusConverter.FormatBillableStatus(xfieldHandler.vc(j)), aggregateIndex);
			inputMDM.Xy("iteminventorysiteid", xfieldHandler.Ng("LineItems["+j+"].InventorySiteId"), aggregateIndex);
			inputMDM.Xy("iteminventorysitename", xfieldHandler.Ng("LineItems["+j+"].InventorySiteName"), aggregateIndex);
			inputMDM.Xy("iteminventorysitelocationid", xfieldHandler.Ng("LineItems["+j+"].InventorySiteLocationId"), aggregateIndex);
			inputMDM.Xy("iteminventorysitelocationname", xfieldHandler.Ng("LineItems["+j+"].InventorySiteLocationName"), aggregateIndex);

			// A non-empty group name from vd marks the line as a group. Group lines are parsed
			// into a LineItemRecord, and each member line inside is written as well.
			String groupName = xfieldHandler.vd(j);
			if (!StringHelper2.No(groupName))
			{
			  // Group line item, output each line of the group.
			  LineItemRecord groupAggregate = new LineItemRecord();
			  // The record is prepared with B(0) and Ju(qm()) before Ja loads the line's vY text.
			  // Its member values are then read by index in the loop below.
			  groupAggregate.B(0);
			  groupAggregate.Ju(xfieldHandler.qm());
			  groupAggregate.Ja(xfieldHandler.vY(j));

			  if (!StringHelper2.No(groupAggregate.u()))
			  {
				inputMDM.Xy("itemamount", groupAggregate.u(), aggregateIndex);
			  }

			  // Group custom fields are read with g and the request's customFieldMode. Plain lines
			  // use l instead.
			  inputMDM.Xy("itemcustomfields", this.g(inputMDM, xfieldHandler.vY(j), true, inputMDM.DZ("customFieldMode")), aggregateIndex);
			  // In per-line mode the group line itself becomes a row before its members do.
			  if (includeLineItems)
			  {
				WriteRecordFields(inputMDM, xfieldHandler, exceptionProps);
				// Finish current record.
				inputMDM.yw("rows@next", eak);
				inputMDM.FI();
			  }
			  // Worked example: lines [plain, group with 2 members, plain] in the multi-line mode
			  // get indexes 0, then 1 for the group, 2 and 3 for its members, and 4 for the last
			  // plain line.
			  for (int i = 0; i < groupAggregate.f(); i++)
			  {
				if (includeLineItems)
				{
				  aggregateIndex = 0;
				}
				else
				{
				  aggregateIndex++;
				}
				if (!StringHelper2.No(groupAggregate.q(i)))
				{
				  inputMDM.Xy("itemamount", groupAggregate.q(i), aggregateIndex);
				}
				inputMDM.Xy("itemname", groupAggregate.JB(i), aggregateIndex);
				inputMDM.Xy("itemid", groupAggregate.JY(i), aggregateIndex);
				inputMDM.Xy("itemlineid", groupAggregate.JG(i), aggregateIndex);
				inputMDM.Xy("itemgroup", groupAggregate.A(), aggregateIndex);
				inputMDM.Xy("itemgroupid", groupAggregate.l(), aggregateIndex);
				inputMDM.Xy("itemdescription", groupAggregate.JJ(i), aggregateIndex);
				if (!StringHelper2.No(groupAggregate.Jr(i)))
				{
				  inputMDM.Xy("itemquantity", groupAggregate.Jr(i), aggregateIndex);
				}
				inputMDM.Xy("itemtaxcode", groupAggregate.JF(i), aggregateIndex);
				inputMDM.Xy("itemtaxcodeid", groupAggregate.JH(i), aggregateIndex);
				inputMDM.Xy("itemunitofmeasure", groupAggregate.Ji(i), aggregateIndex);
				inputMDM.Xy("itemoverrideaccount", groupAggregate.Jx(i), aggregateIndex);
				inputMDM.Xy("itemoverrideaccountid", groupAggregate.JM(i), aggregateIndex);
				if (!StringHelper2.No(groupAggregate.c(i)))
				{
				  inputMDM.Xy("itemcost", groupAggregate.c(i), aggregateIndex);
				}
				inputMDM.Xy("itemcustomer", groupAggregate.JS(i), aggregateIndex);
				inputMDM.Xy("itemcustomerid", groupAggregate.O(i), aggregateIndex);
				inputMDM.Xy("itemclass", groupAggregate.u(i), aggregateIndex);
				inputMDM.Xy("itemclassid", groupAggregate.i(i), aggregateIndex);
				inputMDM.Xy("itembillablestatus", BillableStatusConverter.FormatBillableStatus(groupAggregate.P(i)), aggregateIndex);
				inputMDM.Xy("itemcustomfields", this.l(inputMDM, groupAggregate.x(i)), aggregateIndex);

				if (includeLineItems)
				{
				  WriteRecordFields(inputMDM, xfieldHandler, exceptionProps);
				  // Finish current record.
				  inputMDM.yw("rows@next", eak);
				  inputMDM.FI();
				}
			  }
			}
			else
			{
			  // For a plain line the amount comes from vo(j). A blank amount is skipped, the same
			  // as quantity and cost.
			  inputMDM.Xy("itemcustomfields", this.l(inputMDM, xfieldHandler.vY(j)), aggregateIndex);
			  if (!StringHelper2.No(xfieldHandler.vo(j)))
			  {
				inputMDM.Xy("itemamount", xfieldHandler.vo(j), aggregateIndex);
			  }
			  if (includeLineItems)
			  {
				WriteRecordFields(inputMDM, xfieldHandler, exceptionProps);
				// Finish current record.
				inputMDM.yw("rows@next", eak);
				inputMDM.FI();
			  }
			}
		  }
		}

		/// <summary>
		/// Packs the item line values and the extra fields together.
		/// </summary>
		private void ApplyItemLines(RequestContext inputMDM, RecordAccessor xfieldHandler, StringSet<string> exceptionProps)
		{
		  // origLineItemIds and lineItems are filled only when VF() returns 1. Any other value
		  // leaves them null and empty, and every later use of origLineItemIds is inside a VF() ==
		  // 1 check.
		  string[] origLineItemIds = null;
		  LineItemList lineItems = new LineItemList();
		  int itemCount = 0;
		  // In the id-based mode, every existing group line is loaded into a LineItemRecord before
		  // any request line is applied. These records are written back to the handler after the
		  // main loop.
		  if (this.VF() == 1)
		  {
			// Line ids are captured before any change, for the deleteabsentlines pass. Request ids
			// are looked up in the lines as they currently stand, since deletes shift positions.
			origLineItemIds = new string[xfieldHandler.E()];
			for (int i=0; i<xfieldHandler.E(); i++)
			{
				origLineItemIds[i] = xfieldHandler.va(i);
				if(!StringHelper2.No(xfieldHandler.vj(i)))//GroupLine
				{
					LineItemRecord lineAggregate = new LineItemRecord();
					lineAggregate.B(0);
					lineAggregate.Ju(xfieldHandler.qm());
					lineAggregate.Ja(xfieldHandler.vY(i));
					lineItems.Add(lineAggregate);
				}
			}
			// The loop length is the count for item_behavior, so every line in this mode needs a
			// behavior. A missing value at a position below that count raises the error below.
			itemCount = inputMDM.DV("item_behavior");
		  }
		  else if (this.VF() == 0) // find the max count of record being too process.
		  {
		  	// Worked example: if bU("item*") gives two names and bN reports 3 for one and 2 for
		  	// the other, itemCount ends at 3. Positions that are missing for a name are read as
		  	// whatever yb returns there.
		  	IStringStore lineFD = inputMDM.Fa();
			string[] lineNames = lineFD.bU("item*");
			itemCount = 0;
			for (int c = 0; c < lineNames.Length; c++)
			{
				if ((lineFD.bN(lineNames[c]) > itemCount))
				{
					itemCount = lineFD.bN(lineNames[c]);
				}
			}

			// Make sure the item aggregate is removed.
			xfieldHandler.t();
		  }

		  string updatedLineItemIds = "";
		  // Every request line reads all of its values up front. The mode-specific steps then
		  // decide which line index they apply to, or whether the line is skipped.
		  for (int i = 0; i < itemCount; i++)
		  {
			// AccountRef
			string lineItemId = inputMDM.yb("itemlineid", i);
			string itemNameString = inputMDM.yb("itemname", i);
			string itemIdString = inputMDM.yb("itemid", i);
			string itemDescriptionString = inputMDM.yb("itemdescription", i);
			string quantityString = inputMDM.yb("itemquantity", i);
			string unitMeasureString = inputMDM.yb("itemunitofmeasure", i);
			string costString = inputMDM.yb("itemcost", i);
			string amountString = inputMDM.yb("itemamount", i);

			string customerString = inputMDM.yb("itemcustomer", i);
			string customerIdString = inputMDM.yb("itemcustomerid", i);
			string classString = inputMDM.yb("itemclass", i);
			string classIdString = inputMDM.yb("itemclassid", i);
			string taxCodeString = inputMDM.yb("itemtaxcode", i);
			string taxCodeIdString = inputMDM.yb("itemtaxcodeid", i);
			string billableStatusString = inputMDM.yb("itembillablestatus", i);
			string overrideAccountString = inputMDM.yb("itemoverrideaccount", i);
			string overrideAccountIdString = inputMDM.yb("itemoverrideaccountid", i);
			string itemgroupString = inputMDM.yb("itemgroup", i);
			string itemgroupIdString = inputMDM.yb("itemgroupid", i);
			string itembehaviorString = inputMDM.yb("item_behavior", i);

			//Added in QB 10: InventorySite
			string invSiteIdString = inputMDM.yb("iteminventorysiteid", i);
			string invSiteNameString = inputMDM.yb("iteminventorysitename", i);
			string invSiteLocationIdString = inputMDM.yb("iteminventorysitelocationid", i);
			string invSiteLocationNameString = inputMDM.yb("iteminventorysitelocationname", i);

			// By default the request position is also the target line index. In the id-based mode,
			// ADD and id lookups replace it.
			int curLineItemIndex = i;
			if (this.VF() == 1)
			{
			  // The behavior is checked before anything else. An empty value stops the whole
			  // request with an error before this line changes the handler.
			  if (StringHelper2.No(itembehaviorString))
			  {
				throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", new Object[]{"item_behavior"});
			  }
			  // A line that mentions a group, group id or line id is skipped entirely when f
			  // returns true for it. A skipped line does not add its id to updatedLineItemIds.
			  if ((!StringHelper2.No(itemgroupString) || !StringHelper2.No(itemgroupIdString) || !StringHelper2.No(lineItemId)) && this.f(lineItems, 0, inputMDM, i))
			  {
				// skip the unrelevante datum.
				continue;
			  }

			  // Behaviors are compared after ToUpper, so "add", "Add" and "ADD" all match.
			  if (itembehaviorString.ToUpper().Equals("ADD"))
			  {
				lineItemId = "-1";
				// The new line's index is the line count before n() is called. For example, with 3
				// existing lines the added line is written at index 3. The line gets id "-1" and
				// is not added to updatedLineItemIds.
				curLineItemIndex = xfieldHandler.E();
				xfieldHandler.n();
			  }
			  else if (!StringHelper2.No(lineItemId))
			  {
				// The id is recorded as mentioned before the lookup. Any behavior other than ADD
				// with a line id, including unknown words, takes this path.
				updatedLineItemIds = updatedLineItemIds + lineItemId + ",";
				int j = 0;
				for (; j < xfieldHandler.E(); j++)
				{
				  if (lineItemId.Equals(xfieldHandler.va(j)))
				  {
					curLineItemIndex = j;
					break;
				  }
				}
				// j only reaches the line count when the loop ran to the end without a match. An
				// id that is not among the current lines is therefore rejected instead of being
				// applied to a wrong index.
				if (j == xfieldHandler.E())
				{
				  throw QueryErrorFactory.CreateBadRequest("500", "The line item of lineid {0} can not be found.", new Object[]{lineItemId});
				}
			  }
			  else
			  {
				throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", new Object[]{"itemlineid"});
			  }

			  // DELETE removes the found line with vb and skips all field writes. Later id lookups
			  // search the shortened list, which is why they match by id rather than by position.
			  if (itembehaviorString.ToUpper().Equals("DELETE"))
			  {
				xfieldHandler.vb(curLineItemIndex);
				continue;
			  }
			  else if (itembehaviorString.ToUpper().Equals("UPDATE"))
			  {
				// For update itemgroup, if not assigned, use orginal data
				// Must get the value from orignal data, otherwise, there is no
				// <item / group>  element generated in the final qbxml output.
				if (itemgroupString == null)
				{
				  // Only null values are filled in from the existing line; an empty string from
				  // the request is kept as it is. Other behaviors besides UPDATE and DELETE do not
				  // get this fill.
				  itemgroupString = xfieldHandler.vd(curLineItemIndex);
				}
				if (itemgroupIdString == null)
				{
				  itemgroupIdString = xfieldHandler.vj(curLineItemIndex);
				}
				if (itemNameString == null)
				{
				  itemNameString = xfieldHandler.vT(curLineItemIndex);
				}
				if (itemIdString == null)
				{
				  itemIdString = xfieldHandler.vx(curLineItemIndex);
				}
			  }
			  // The line id is stored at the target index for ADD and for every non-DELETE
			  // behavior.
			  xfieldHandler.wp(curLineItemIndex, lineItemId);
			}
			else
			{
			  // With VF() returning 0, a new line is added for each request position, so
			  // curLineItemIndex equals i.
			  if (this.VF() == 0)
			  {
				// For V6.0 maintain the original logic.
				xfieldHandler.n();
			  }
			}

			// Whether a line counts as a group is decided from the request values (after any
			// UPDATE fill), not from the line already on the handler.
			bool isGroupItem = false;
			if (!StringHelper2.No(itemgroupString) || !StringHelper2.No(itemgroupIdString))
			{
			  isGroupItem = true;
			}
			// Quantity and unit of measure are written for both kinds of line. Quantity is passed
			// through fB with 5, while amount uses 2.
			if (!StringHelper2.No(quantityString))
			{
			  xfieldHandler.wy(curLineItemIndex, fB(quantityString, 5));
			}
			if (d(unitMeasureString))
			{
			  xfieldHandler.wd(curLineItemIndex, unitMeasureString);
			}
			// For a group line only the group name and id are set. Item, description, cost,
			// amount, customer, class, tax, billable, override account and inventory-site inputs
			// for that line are not written.
			if (isGroupItem)
			{
			  if (!StringHelper2.No(itemgroupString))
			  {
				xfieldHandler.wf(curLineItemIndex, itemgroupString);
			  }
			  if (!StringHelper2.No(itemgroupIdString))
			  {
				xfieldHandler.wO(curLineItemIndex, itemgroupIdString);
			  }
			}
			else
			{
			  // ItemRef
			  if (!StringHelper2.No(itemNameString))
			  {
				xfieldHandler.wt(curLineItemIndex, itemNameString);
			  }
			  if (!StringHelper2.No(itemIdString))
			  {
				xfieldHandler.wV(curLineItemIndex, itemIdString);
			  }

			  if (d(itemDescriptionString))
			  {
				xfieldHandler.wC(curLineItemIndex, itemDescriptionString);
			  }
			  // Cost is passed through fB with 5, the same argument used for quantity.
			  if (!StringHelper2.No(costString))
			  {
				xfieldHandler.wH(curLineItemIndex, fB(costString, 5));
			  }
			  if (!StringHelper2.No(amountString))
			  {
				// Amount is passed through fB with 2, the same argument used for the header's
				// applychecktotxnamount.
				xfieldHandler.wI(curLineItemIndex, fB(amountString, 2));
			  }
			  if (d(customerString))
			  {
				xfieldHandler.wM(curLineItemIndex, customerString);
			  }
			  if (d(customerIdString))
			  {
				xfieldHandler.wg(curLineItemIndex, customerIdString);
			  }
			  if (d(classString))
			  {
				xfieldHandler.wA(curLineItemIndex, classString);
			  }
			  if (d(classIdString))
			  {
				xfieldHandler.we(curLineItemIndex, classIdString);
			  }
			  if (d(taxCodeString))
			  {
				xfieldHandler.wN(curLineItemIndex, taxCodeString);
			  }
			  if (d(taxCodeIdString))
			  {
				xfieldHandler.wu(curLineItemIndex, taxCodeIdString);
			  }
			  if (!StringHelper2.No(billableStatusString))
			  {
				xfieldHandler.wj(curLineItemIndex, BillableStatusConverter.ParseBillableStatus(billableStatusString));
			  }
			  if (d(overrideAccountString))
			  {
				xfieldHandler.wr(curLineItemIndex, overrideAccountString);
			  }
			  if (d(overrideAccountIdString))
			  {
				xfieldHandler.wX(curLineItemIndex, overrideAccountIdString);
			  }
			  //Added in QB 10.0
			  if(d(invSiteIdString)){
				xfieldHandler.Ng("LineItems["+curLineItemIndex+"].InventorySiteId="+invSiteIdString);
			  }
			  if(d(invSiteNameString)){
				xfieldHandler.Ng("LineItems["+curLineItemIndex+"].InventorySiteName="+invSiteNameString);
			  }
			  if(d(invSiteLocationNameString)){
				xfieldHandler.Ng("LineItems["+curLineItemIndex+"].InventorySiteLocationName="+invSiteLocationNameString);
			  }
			  if(d(invSiteLocationIdString)){
				xfieldHandler.Ng("LineItems["+curLineItemIndex+"].InventorySiteLocationId="+invSiteLocationIdString);
			  }
			  // end of InventorySite
			}

			// When an UPDATE line gives no amount, the amount is rebuilt from the line's cost and
			// quantity as stored after this request's writes. For example, a cost of 2.5 and a
			// quantity of 4 give fA(10.0, 2). The amount is set only when both values from g are
			// at least 0.
			if (this.VF() == 1 && itembehaviorString.ToUpper().Equals("UPDATE") && StringHelper2.No(amountString))
			{
			  double cost = 0;
			  double quantity = 0;

			  cost = this.g(xfieldHandler.vu(curLineItemIndex));
			  quantity = this.g(xfieldHandler.vz(curLineItemIndex));
			  if (cost >= 0 && quantity >= 0)
			  {
				xfieldHandler.wI(curLineItemIndex, fA(cost * quantity, 2));
			  }
			}

			// The CustomField Can't be handled in v11.0.
			if (this.VF() == 0)
			{
			  // Custom fields are added only when VF() returns 0. The line's text is rewrapped in
			  // an add tag that matches whether the line is a group.
			  String customFields = K(inputMDM, "ItemCustomFields", i);
			  if (!StringHelper2.No(customFields))
			  {
				String startTag = (isGroupItem)?"<ItemGroupLineAdd>":"<ItemLineAdd>";
				String endTag = (isGroupItem)?"</ItemGroupLineAdd>":"</ItemLineAdd>";
				// The inner text is bounded by the position just past the first '>' and the
				// position of the last '<'. For "<ItemLineAdd><A/></ItemLineAdd>" those positions
				// enclose "<A/>", to which the custom fields are appended.
				String lineItemAggregate = xfieldHandler.vY(i);
				xfieldHandler.wQ(i, startTag +
					StringHelper.g(lineItemAggregate, lineItemAggregate.IndexOf(">")+1, lineItemAggregate.LastIndexOf("<")) +
					customFields + endTag);
			  }
			}
		  }
		  // The group records captured before the loop are written back now, after all request
		  // lines have been applied. This replaces the group line texts with the records' d()
		  // output.
		  if (this.VF() == 1)
		  {
			for (int i=0; i<lineItems.VX(); i++)
			{
			  // The count is read fresh for each record, so appended records go to the end and id
			  // matches search only lines that already exist.
			  int actualIndex = xfieldHandler.E();
			  LineItemRecord lineAggregate = (LineItemRecord)lineItems.f(i);
			  string lineItemId = lineAggregate.g();
			  // A record whose id from g() is "-1" is appended as a new line. Otherwise its text
			  // replaces the first line with the same id, and its id counts as mentioned for the
			  // absent-line pass.
			  if (lineItemId.Equals("-1"))
			  {
				xfieldHandler.n();
				xfieldHandler.wQ(actualIndex, lineAggregate.d());
			  }
			  else
			  {
				// If no current line carries the record's id, nothing is written for it, but the
				// id is still added to the mentioned list.
				updatedLineItemIds = updatedLineItemIds + lineItemId + ",";
				for (int j=0; j<actualIndex; j++)
				{
				  if (lineItemId.Equals(xfieldHandler.va(j)))
				  {
					xfieldHandler.wQ(j, lineAggregate.d());
					break;
				  }
				}
			  }
			}

			// Remove the line doesn't appear in updatedLineItemIds list.
			if (this.VF() == 1 && !StringHelper2.No(inputMDM.DZ("deleteabsentlines")))
			{
				// The option is lowercased and searched for the substring "checklineitems". A
				// value listing both line kinds, such as "checklineitems,checkexpenselines", turns
				// on both passes.
				String toDelete = inputMDM.DZ("deleteabsentlines").ToLower();
				if(toDelete.Contains("checklineitems"))
				{
				  // Only ids captured before this request are candidates, so lines added now are
				  // never removed here. Worked example: updatedLineItemIds "12-A,34-B," becomes
				  // ",12-A,34-B," and ",34-B," is found. An original "4-B" searches for ",4-B,"
				  // and is removed.
				  for(int i=0; i<origLineItemIds.Length; i++)
				  {
					String curLineItemId = origLineItemIds[i];
					// The test searches the comma-joined list for the whole entry.
					if (("," + updatedLineItemIds).IndexOf("," + curLineItemId + ",") == -1)
					{
					  //remove the line with lineId.
					  for (int j=0; j<xfieldHandler.E(); j++)
					  {
						if (curLineItemId.Equals(xfieldHandler.va(j)))
						{
						  xfieldHandler.vb(j);
						  break;
						}
					  }
					}
				  }
				}
			}

			// If request lines were processed and no item lines remain, for example when both
			// existing lines were deleted, the clear flag is sent through Ng.
			if (itemCount > 0 && xfieldHandler.E() == 0)
			{
			  // Delet all items.
			  xfieldHandler.Ng("ClearItemLinesFlag=True");
			}
		  }
		}

		/// <summary>
		/// Packs the expense line values and the extra fields together.
		/// </summary>
		private void ApplyExpenseLines(RequestContext inputMDM, RecordAccessor xfieldHandler, StringSet<string> exceptionProps)
		{
		  // Mirrors ApplyItemLines for expense lines, but has no group records, no skip check and
		  // no UPDATE fill-in.
		  string[] origLineItemIds = null;
		  int itemCount = 0;
		  if (this.VF() == 1)
		  {
			// Expense line ids are captured before any change, for the deleteabsentlines pass. Ids
			// from the request are matched against the lines as they currently stand.
			origLineItemIds = new string[xfieldHandler.P()];
			for (int i=0; i<xfieldHandler.P(); i++)
			{
				origLineItemIds[i] = xfieldHandler.vw(i);
			}
			// The loop length comes from the count for expensebehavior, so each processed expense
			// line must carry a behavior.
			itemCount = inputMDM.DV("expensebehavior");
		  }
		  else if (this.VF() == 0) // find the max count of record being too process.
		  {
			// Worked example: if the names bU returns for "expense*" report counts 2 and 4 through
			// bN, four request lines are processed.
			IStringStore lineFD = inputMDM.Fa();
			string[] lineNames = lineFD.bU("expense*");
			itemCount = 0;
			for (int c = 0; c < lineNames.Length; c++)
			{
				if ((lineFD.bN(lineNames[c]) > itemCount))
				{
					itemCount = lineFD.bN(lineNames[c]);
				}
			}
			// Make sure the expense aggregate is removed.
			xfieldHandler.d();
		  }

		  string updatedLineItemIds = "";
		  // As with item lines, values are read by request position and then applied at the index
		  // the mode chooses.
		  for (int i = 0; i < itemCount; i++)
		  {
			// AccountRef
			string accountString = inputMDM.yb("expenseaccount", i);
			string accountIdString = inputMDM.yb("expenseaccountid", i);
			string memoString = inputMDM.yb("expensememo", i);
			string amountString = inputMDM.yb("expenseamount", i);

			string customerString = inputMDM.yb("expensecustomer", i);
			string customerIdString = inputMDM.yb("expensecustomerid", i);
			string classString = inputMDM.yb("expenseclass", i);
			string classIdString = inputMDM.yb("expenseclassid", i);
			string taxCodeString = inputMDM.yb("expensetaxcode", i);
			string taxCodeIdString = inputMDM.yb("expensetaxcodeid", i);
			string billableStatusString = inputMDM.yb("expensebillablestatus", i);
			string lineItemId = inputMDM.yb("expenselineid", i);
			string expenseBehaviorString = inputMDM.yb("expensebehavior", i);

			int curLineItemIndex = i;

			if (this.VF() == 1)
			{
			  // The behavior check comes first, so a missing expensebehavior raises the error
			  // before any lookup or change for that line.
			  if (StringHelper2.No(expenseBehaviorString))
			  {
				throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", new Object[]{"expensebehavior"});
			  }

			  // ADD targets the index equal to the count before l() adds a line. For example, 2
			  // existing expense lines put the new one at index 2 with id "-1".
			  if (expenseBehaviorString.ToUpper().Equals("ADD"))
			  {
				lineItemId = "-1";
				curLineItemIndex = xfieldHandler.P();
				xfieldHandler.l();
			  }
			  else if (!StringHelper2.No(lineItemId))
			  {
				// The id is marked as mentioned before the lookup. If no current expense line has
				// this id, the request stops with an error.
				updatedLineItemIds = updatedLineItemIds + lineItemId + ",";
				int j = 0;
				for (; j < xfieldHandler.P(); j++)
				{
				  if (lineItemId.Equals(xfieldHandler.vw(j)))
				  {
					curLineItemIndex = j;
					break;
				  }
				}
				// Reaching the line count means no current expense line has this id.
				if (j == xfieldHandler.P())
				{
				  throw QueryErrorFactory.CreateBadRequest("500", "The expense item of lineid {0} can not be found.", new Object[]{lineItemId});
				}
			  }
			  else
			  {
				throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", new Object[]{"expenselineid"});
			  }

			  // DELETE removes the line through g and skips the field writes below. Later id
			  // lookups search the shortened list.
			  if (expenseBehaviorString.ToUpper().Equals("DELETE"))
			  {
				xfieldHandler.g(curLineItemIndex);
				continue;
			  }
			  // Any non-DELETE behavior stores the line id at the target index before the values
			  // are written.
			  xfieldHandler.wS(curLineItemIndex, lineItemId);
			}
			else
			{
			  // With VF() returning 0, each request position adds a new expense line, so the
			  // target index equals i.
			  if (this.VF() == 0)
			  {
				// For V6.0 maintain the original logic.
				xfieldHandler.l();
			  }
			}

			// AccountRef
			if (!StringHelper2.No(accountString))
			{
			  // Account name and id are written only when StringHelper2.No rejects them as blank.
			  // The other text fields use d instead.
			  xfieldHandler.A(curLineItemIndex, accountString);
			}
			if (!StringHelper2.No(accountIdString))
			{
			  xfieldHandler.l(curLineItemIndex, accountIdString);
			}

			if (d(memoString))
			{
			  xfieldHandler.ww(curLineItemIndex, memoString);
			}
			// Expense amounts are passed through fB with 2. Unlike item lines, there is no rebuild
			// from cost and quantity when the amount is blank.
			if (!StringHelper2.No(amountString))
			{
			  xfieldHandler.g(curLineItemIndex, fB(amountString, 2));
			}
			if (!StringHelper2.No(billableStatusString))
			{
			  xfieldHandler.O(curLineItemIndex, BillableStatusConverter.ParseBillableStatus(billableStatusString));
			}
			if (d(customerString))
			{
			  xfieldHandler.d(curLineItemIndex, customerString);
			}
			if (d(customerIdString))
			{
			  xfieldHandler.u(curLineItemIndex, customerIdString);
			}
			if (d(classString))
			{
			  xfieldHandler.t(curLineItemIndex, classString);
			}
			if (d(classIdString))
			{
			  xfieldHandler.f(curLineItemIndex, classIdString);
			}
			if (d(taxCodeString))
			{
			  xfieldHandler.wb(curLineItemIndex, taxCodeString);
			}
			if (d(taxCodeIdString))
			{
			  xfieldHandler.wl(curLineItemIndex, taxCodeIdString);
			}
			// Custom fields are wrapped in ExpenseLineAdd tags only when VF() returns 0, using the
			// same inner-text positions as for item lines.
			if (this.VF() == 0)
			{
			  //handle the CUSTOMFIELD field.
			  String customFields = K(inputMDM, "ExpenseCustomFields", i);
			  if (!StringHelper2.No(customFields))
			  {
				String startTag = "<ExpenseLineAdd>";
				String endTag = "</ExpenseLineAdd>";
				// The aggregate is read and written through Ng by its indexed name. The
				// "ExpenseLineAggregate[i]=" form stores the rewrapped text back under the same
				// index.
				String lineAggregate = xfieldHandler.Ng("ExpenseLineAggregate["+i+"]");
				xfieldHandler.Ng("ExpenseLineAggregate["+i+"]=" + startTag +
					StringHelper.g(lineAggregate, lineAggregate.IndexOf(">")+1, lineAggregate.LastIndexOf("<")) +
					customFields + endTag);
			  }
			}
		  }

		  // Runs only when deleteabsentlines is set and, once lowercased, contains
		  // "checkexpenselines". Candidates are the expense line ids captured before any change.
		  if (this.VF() == 1 && !StringHelper2.No(inputMDM.DZ("deleteabsentlines")))
		  {
			String toDelete = inputMDM.DZ("deleteabsentlines").ToLower();
			if(toDelete.Contains("checkexpenselines"))
			{
				// The same whole-entry match is used as for item lines. With updated ids "7," an
				// original "7" is kept, while "77" is removed because ",77," is not in ",7,".
				for(int i=0; i<origLineItemIds.Length; i++)
			  {
				String curLineItemId = origLineItemIds[i];
				// The match looks for the whole id in the comma-joined list of mentioned ids.
				if (("," + updatedLineItemIds).IndexOf("," + curLineItemId + ",") == -1)
				{
				  //remove the line with lineId.
				  for (int j=0; j<xfieldHandler.P(); j++)
				  {
					if (curLineItemId.Equals(xfieldHandler.vw(j)))
					{
					  xfieldHandler.g(j);
					  break;
					}
				  }
				}
			  }
			}
		  }

		  // The expense clear flag is sent only in the id-based mode, when request lines were
		  // processed and no expense lines remain.
		  if (this.VF() == 1 && itemCount > 0 && xfieldHandler.P() == 0)
		  {
			// Delet all items.
			xfieldHandler.Ng("ClearExpenseLinesFlag=True");
		  }
		}
		/// <summary>
		/// Check-level output names. They match the keys WriteRecordFields writes, such as
		/// txnnumber, which it fills from TransactionNumber. BaseRequestBuilder.f("", "Check") and
		/// BaseRequestBuilder.H are appended at the end.
		/// </summary>
		public static readonly string CheckOutputFields = "<output name=id                                 desc='ID of the Check.'/>" + "<output name=account                          desc='The name of the account that funds are being drawn from.'/>" + "<output name=accountid                        desc='The id of the account that funds are being drawn from.'/>" + "<output name=amount                           desc='Amount of the transaction.'/>" + "<output name=memo                             desc='Date when payment is due.'/>" + "<output name=payee                            desc='The name of the payee for the Check.'/>" + "<output name=payeeid                          desc='The id of the payee for the Check.'/>" + "<output name=referencenumber                  desc='Reference number for the transaction.'/>" + "<output name=istobeprinted                    desc='Boolean indicating whether or not the transaction is to be printed.'/>" + "<output name=date                             desc='Date of the transaction.'/>" + "<output name=txnnumber                        desc='The transaction number.'/>" + "<output name=timecreated                      desc='The time the check was created.'/>" + "<output name=timemodified                     desc='The time the check was modified.'/>" + "<output name=currencyname                     desc='The name of the type of currency being used.'/>" + "<output name=currencyid                       desc='The unique id of the type of currency being used.'/>" + "<output name=exchangerate                     desc='Indicates the exchange rate for the transaction.' />" + "<output name=istaxincluded                    desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" + BaseRequestBuilder.f("", "Check") + BaseRequestBuilder.H;
		/// <summary>
		/// Item line output names, matching the keys WriteItemRows stores per index, with the
		/// itemcount entry first and BaseRequestBuilder.gin at the end.
		/// </summary>
		public static readonly string ItemOutputFields = "<output name=itemcount                         desc='The count of line items.'/>" + "<output name=itemname#                       desc='The item name.'/>" + "<output name=itemid#                         desc='The item id.'/>" + "<output name=itemgroup#                      desc='Item group name. Reference to a group of line items this item is part of.'/>" + "<output name=itemgroupid#                    desc='Item group id. Reference to a group of line items this item is part of.'/>" + "<output name=itemdescription#                desc='A description of the item.'/>" + "<output name=itemquantity#                   desc='The quantity of items or item group.'/>" + "<output name=itemtaxcode#                    desc='Sales tax information for this item.'/>" + "<output name=itemtaxcodeid#                  desc='Sales tax information for this item.'/>" + "<output name=itemamount#                     desc='Total amount for this item.'/>" + "<output name=itemunitofmeasure#              desc='Unit of measure describing the Quantity.'/>" + "<output name=itemcost#                       desc='Unit cost for item.'/>" + "<output name=itemcustomer#                   desc='The name of the customer who ordered the item.'/>" + "<output name=itemcustomerid#                 desc='The id of the customer who ordered the item.'/>" + "<output name=itemclass#                      desc='The class name of this item.'/>" + "<output name=itemclassid#                    desc='The class id of this item.'/>" + "<output name=itemoverrideaccount#            desc='An account which will override the default account for the line item.' />" + "<output name=itemoverrideaccountid#          desc='An account which will override the default account for the line item.' />" + "<output name=itemlineid#                     desc='The line id of the item. This lineId can be used to update this item.'/>" + "<output name=itembillablestatus#             desc='Billing status of this item.'/>" + "<output name=iteminventorysiteid#           desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" + "<output name=iteminventorysitename#         desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" + "<output name=iteminventorysitelocationid#     desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/>" + "<output name=iteminventorysitelocationname#   desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/>" + BaseRequestBuilder.gin;
		/// <summary>
		/// Expense line output names, matching the keys WriteExpenseRows stores, followed by
		/// expenseitemcount's line entries and BaseRequestBuilder.M.
		/// </summary>
		public static readonly string ExpenseOutputFields = "<output name=expenseitemcount                   desc='The number of expense items associated with the Check.'/>" + "<output name=expensememo#                     desc='A memo for this expense line.'/>" + " <output name=expenseaccount#                  desc='The account that this expense line is being charged to.'/>" + " <output name=expenseaccountid#                desc='The account that this expense line is being charged to.'/>" + " <output name=expenseamount#                   desc='The total amount of this expense line.'/>" + " <output name=expensebillablestatus#           desc='The billing status of this expense line.'/>" + " <output name=expensecustomer#                 desc='The customer associated with this expense line.'/>" + " <output name=expensecustomerid#               desc='The customer associated with this expense line.'/>" + " <output name=expenseclass#                    desc='The class name of this expense.'/>" + " <output name=expenseclassid#                  desc='The class name of this expense.'/>" + " <output name=expensetaxcode#                  desc='Sales tax information for this item.'/>" + " <output name=expensetaxcodeid#                desc='Sales tax information for this item.'/>" + " <output name=expenselineid#                   desc='The line id of this item. The lineId can be used to update this item.'/>" + " " + BaseRequestBuilder.M;

	  }

}
