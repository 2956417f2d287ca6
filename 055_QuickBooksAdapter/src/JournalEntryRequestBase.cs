/*
 * Shared journal entry logic that describes the accepted inputs and outputs, maps context inputs
 * onto a request builder's header and lines, attaches custom fields and writes the returned entry
 * back as output. GetRequestVersion, supplied by subclasses, steers both the input spec and
 * MapLineItems: 0 appends new lines, and 1 edits existing lines through ADD, UPDATE and DELETE
 * behaviors that are matched by lineid. Lines come either as indexed line inputs or through the
 * firstcredit/firstdebit shortcut inputs. ProcessQuery then emits either one row for the whole
 * entry or one row per line.
 */
using System;
using System.Data.Odbc;
#region Namespaces

#endregion

namespace QuickBooksAdapter
{
	internal class JournalEntryRequestBase : BaseRequestBuilder
	{
		#region Protected Method

		/// <summary>
		/// The lineid and linebehavior entries appear only when GetRequestVersion returns 1, the
		/// version whose line mapping matches lines by id and acts on behaviors.
		/// </summary>
		protected internal virtual string BuildInputSpec()
		{
			string strRet;
			strRet = "" 
			+ "<input name=date                desc='The transaction date.'/>"
			+ "<input name=adjustment               desc='Indicates whether this Journal Entry is an adjustment or not.' values='NotSet,IsAdjustment,IsNotAdjustment'/>"
			+ "<input name=referencenumber          desc='Reference number.'/>" 
			+ "<input name=currencyname             desc='The name of the type of currency being used.'/>"
			+ "<input name=currencyid               desc='The unique id of the type of currency being used.'/>"
			+ "<input name=exchangerate             desc='Indicates the exchange rate for the transaction.' />"
			+ "<input name=ishomecurrencyadjustment desc='Whether this Journal Entry is a home currency adjustment.' />"
				+(
				this.GetRequestVersion() == 1
				?
				"<input name=lineid#            desc='Line Id of a credit line. This lineId can be used to update this item.'/>"
				:
				""
				)
			+ "<input name=linetype#                desc='Type of line. Credit or Debit.' values='Credit,Debit' />"
			+ "<input name=lineaccount#             desc='Account name of a credit line or debit line. This must exist in QuickBooks (in Chart of Accounts).'/>"
			+ "<input name=lineaccountid#           desc='Account id of a credit line or debit line. This must exist in QuickBooks (in Chart of Accounts).'/>"
			+ "<input name=lineamount#              desc='Amount of a credit line or debit line. Total amount of the Debit lines should be equal to the total amount of the Credit lines. Enter in the form of dollars and cents (i.e. 1.00).' />"
			+ "<input name=lineentityname#          desc='Entity name of a credit line or debit line. This must exist in QuickBooks.'/>"
			+ "<input name=lineentityid#            desc='Entity id of a credit line or debit line. This must exist in QuickBooks.'/>"
			+ "<input name=linememo#                desc='Memo for a credit line or debit line.'/>"
			+ "<input name=lineclass#               desc='Class name of a credit line or debit line.'/>"
			+ "<input name=lineclassid#             desc='Class id of a credit line or debit line.'/>"
			+ "<input name=linetaxitem#             desc='A sales-tax item is used to calculate a single sales tax that is collected at a specified rate and paid to a single agency.'/>"
			+ "<input name=linetaxitemid#           desc='A sales-tax item is used to calculate a single sales tax that is collected at a specified rate and paid to a single agency.'/>"
				+(
				this.GetRequestVersion() == 1
				?
				"<input name=linebehavior#          desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>"
			
				:
				""
				)
			
			+ "<input name=linestatus#              desc='Billing status of a credit line or debit line.' values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />"
			+ "<input name=firstcreditaccount       desc='The first credit account in the JournalEntry lines.'/>"
			+ "<input name=firstcreditamount        desc='The first credit amount in the JournalEntry lines.'/>"
			+ "<input name=firstcreditmemo          desc='The first credit memo in the JournalEntry lines.'/>"
			+ "<input name=firstcreditentityname    desc='The first credit entity name in the JournalEntry lines.'/>"
			+ "<input name=firstcreditentityid      desc='The first credit entity Id in the JournalEntry lines.'/>"
			+ "<input name=firstdebitaccount        desc='The first debit account in the JournalEntry lines.'/>"
			+ "<input name=firstdebitamount         desc='The first debit account in the JournalEntry lines.'/>"
			+ "<input name=firstdebitmemo           desc='The first debit memo in the JournalEntry lines.'/>"
			+ "<input name=firstdebitentityname     desc='The first debit entity name in the JournalEntry lines.'/>"
			+ "<input name=firstdebitentityid       desc='The first debit entity id in the JournalEntry lines.'/>"
;
			return strRet;
		}

		/// <summary>
		/// A null input leaves the builder field untouched, while an empty string is still passed
		/// through; each input is read again at every use rather than being cached.
		/// </summary>
		protected internal void MapHeaderFields(RequestContext ambleInput, IRequestBuilder outWrapper) {
			try {
				if (ambleInput.GetInput("referencenumber") != null)
				{
					outWrapper.SetRefNumber(ambleInput.GetInput("referencenumber"));
				}
				
				if (ambleInput.GetInput("date") != null)
				{
					outWrapper.SetTxnDate(formatDate(ambleInput.GetInput("date")));
				}
				
				if (ambleInput.GetInput("adjustment") != null)
				{
					// The text maps to builder codes 0, 1 and 2, and setOutput reverses this
					// mapping. Any other text, including a different letter case, is ignored
					// without error.
					if(ambleInput.GetInput("adjustment").Equals("NotSet")) {
						outWrapper.SetAdjustment(0);
					}
					else if(ambleInput.GetInput("adjustment").Equals("IsAdjustment")) {
						outWrapper.SetAdjustment(1);
					}
					else if(ambleInput.GetInput("adjustment").Equals("IsNotAdjustment")) {
						outWrapper.SetAdjustment(2);
					}
				}
				
				// When ishomecurrencyadjustment is present, the currencyid, currencyname and
				// exchangerate inputs are skipped entirely; they are applied only in its absence.
				if (ambleInput.GetInput("ishomecurrencyadjustment") != null)
				{
					outWrapper.Config("IsHomeCurrencyAdjustment=" + ambleInput.GetInput("ishomecurrencyadjustment"));
				} else {
					if (ambleInput.GetInput("currencyid") != null)
					{
						outWrapper.Config("CurrencyId=" + ambleInput.GetInput("currencyid"));
					}
					if (ambleInput.GetInput("currencyname") != null)
					{
						outWrapper.Config("CurrencyName=" + ambleInput.GetInput("currencyname"));
					}
					if (ambleInput.GetInput("exchangerate") != null)
					{
						outWrapper.Config("ExchangeRate=" + ambleInput.GetInput("exchangerate"));
					}
				}
			} catch (System.Exception except) {
				throw new ProcessingException(except);
			}
		}

		/// <summary>
		/// Works in two phases. The first validates the mix of inputs and collects into fCount the
		/// input indexes to apply, with arCount holding how many there are. The second is a single
		/// loop that applies each collected index to a builder line. lineCount records the
		/// builder's line count before any change, so the final check can tell whether the loop
		/// removed every line that existed.
		/// </summary>
		protected internal void MapLineItems(RequestContext ambleInput, IRequestBuilder outWrapper) {
			string[] arLines = null;
			int arCount = 0;
			int behaviorCount = 0;
			int[] fCount = null;
			int lineCount = outWrapper.GetLineCount();
			// True when no firstdebit input is set; the firstcredit inputs play no part in this
			// flag.
			bool isFcredit = 
				StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitentityid"))
				&& StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitaccount"))
				&& StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitamount"))
				&& StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitmemo"))
				&& StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitentityname"))
				&& StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitentityid"))
				&& StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitaccount"))
				&& StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitamount"))
				&& StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitmemo"))
				&& StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitentityname"));
			
			// Giving linebehavior together with any firstdebit input is rejected before the
			// builder is changed.
			bool mutInput = ambleInput.GetInputCount("linebehavior") > 0 && isFcredit == false;
			if(mutInput) throw QueryErrorFactory.CreateBadRequest("500","" +
				"Unable to process the request. " +
				"Please specify either the LineAggregate or " +
				"the FirstCredit and FirstDebit inputs, but not both."
				);
			
			if (this.GetRequestVersion() == 1) { //update
				behaviorCount = ambleInput.GetInputCount("linebehavior");
				// Without behaviors, the shortcut edits existing lines. The loop records the index
				// of the first debit line (type 0) and the first credit line (type 1) and stops
				// once both are known; -1 means no such line, and the matching first inputs are
				// then ignored. Example: line types [1,0,0] give updateCredit 0 and updateDebit 1.
				if (behaviorCount == 0) { //update fc or fd				
					int updateCredit = -1;
					int updateDebit = -1;
					for(int i=0; i<outWrapper.GetLineCount(); i++)
					{
						if(updateDebit > -1 && updateCredit > -1) break;
						if(outWrapper.GetLineType(i) == 0 && updateDebit == -1)
						{
							updateDebit = i;
						} else if (outWrapper.GetLineType(i) == 1 && updateCredit == -1)
						{
							updateCredit = i;
						}
					}
					
					// Only account, amount and memo are applied through the shortcut on this path;
					// amounts go through formatAmount with 2 decimals.
					if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstcreditaccount")) && updateCredit > -1) {
						outWrapper.SetLineAccount(updateCredit,ambleInput.GetInput("firstcreditaccount"));
					}
					if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstcreditamount")) && updateCredit > -1) {
						outWrapper.SetLineAmount(updateCredit, formatAmount(ambleInput.GetInput("firstcreditamount"),2));
					}
					if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstcreditmemo")) && updateCredit > -1) {
						outWrapper.SetLineMemo(updateCredit,ambleInput.GetInput("firstcreditmemo"));
					}
					
					if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitaccount")) && updateDebit > -1) {
						outWrapper.SetLineAccount(updateDebit,ambleInput.GetInput("firstdebitaccount"));
					}
					if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitamount")) && updateDebit > -1) {
						outWrapper.SetLineAmount(updateDebit, formatAmount(ambleInput.GetInput("firstdebitamount"),2));
					}
					if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitmemo")) && updateDebit > -1) {
						outWrapper.SetLineMemo(updateDebit,ambleInput.GetInput("firstdebitmemo"));
					}
				} else {
					// With behaviors, every behavior index is checked before any line changes. ADD
					// needs a linetype, and any other behavior needs a lineid equal to one of the
					// ids snapshotted in arLines. fCount is sized by behaviorCount because each
					// index adds at most one entry.
					fCount = new int[behaviorCount];
					arLines = new string[outWrapper.GetLineCount()];
					for (int i=0; i<outWrapper.GetLineCount(); i++)
					{
						arLines[i] = outWrapper.GetLineId(i);
					}
					for (int i=0; i<behaviorCount; i++)
					{
						string behavior = ambleInput.GetInputAt("linebehavior",i);
						// The comparison ignores case, and every value other than ADD is treated
						// as an update or a delete.
						if(behavior.ToUpper().Equals("ADD"))
						{
							string type = ambleInput.GetInputAt("linetype",i);
							if (StringHelper2.IsEmpty(type))
							{
								throw QueryErrorFactory.CreateBadRequest("500","The linetype must be specified to add line items.");
							}
							// An added line needs no lineid because the apply loop creates a new
							// line for it.
							fCount[arCount++] = i; //lineid can be null
						} else {
							string lineid = ambleInput.GetInputAt("lineid",i);
							if (StringHelper2.IsEmpty(lineid))
							{
								throw QueryErrorFactory.CreateBadRequest("500","The {0} must be specified for update or delete line items.", "lineid");
							}
							for (int j=0; j<arLines.Length; j++)
							{
								if (arLines[j].Equals(lineid))
								{
									fCount[arCount++] = i;
									// Clearing lineid marks it as found, so the check below throws
									// only when no existing id matched. Example: ids [A,B] with
									// lineid C leave C set, and the request fails.
									lineid = "";
									break;
								}
							}
							if (!lineid.Equals(""))
							{
								throw QueryErrorFactory.CreateBadRequest("500","The line item of lineid {0} can not be found.", lineid);
							}
						}
					}					
				}
			} else { //insert
				// A version other than 0 or 1 takes neither branch, so arCount stays 0 and no line
				// is touched.
				if (this.GetRequestVersion() == 0) {
					// On insert, behaviorCount counts linetype inputs rather than behaviors.
					behaviorCount = ambleInput.GetInputCount("linetype");
					// With no indexed lines but at least one firstdebit input, two lines are
					// appended, and indexes 0 and 1 are then set to credit (type 1) and debit
					// (type 0). Those indexes address the new lines only when the builder started
					// without lines.
					if (behaviorCount == 0 && isFcredit == false){
						outWrapper.AddLine();
						outWrapper.AddLine();
						
						outWrapper.SetLineType(0,1);
						outWrapper.SetLineType(1,0);

						if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstcreditaccount"))) {
							outWrapper.SetLineAccount(0,ambleInput.GetInput("firstcreditaccount"));
						}
						if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstcreditmemo"))) {
							outWrapper.SetLineMemo(0,ambleInput.GetInput("firstcreditmemo"));
						}
						if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstcreditentityid"))) {
							outWrapper.SetLineEntityId(0,ambleInput.GetInput("firstcreditentityid"));
						}
						if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstcreditentityname"))) {
							outWrapper.SetLineEntityName(0,ambleInput.GetInput("firstcreditentityname"));
						}
						if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstcreditamount"))) {
							outWrapper.SetLineAmount(0,formatAmount(ambleInput.GetInput("firstcreditamount"),2));
						}
						
						if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitaccount"))) {
							outWrapper.SetLineAccount(1,ambleInput.GetInput("firstdebitaccount"));
						}
						if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitmemo"))) {
							outWrapper.SetLineMemo(1,ambleInput.GetInput("firstdebitmemo"));
						}
						if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitentityid"))) {
							outWrapper.SetLineEntityId(1,ambleInput.GetInput("firstdebitentityid"));
						}
						if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitentityname"))) {
							outWrapper.SetLineEntityName(1,ambleInput.GetInput("firstdebitentityname"));
						}
						if(!StringHelper2.IsEmpty(ambleInput.GetInput("firstdebitamount"))) {
							outWrapper.SetLineAmount(1,formatAmount(ambleInput.GetInput("firstdebitamount"),2));
						}
					} else {
						// This branch is reached when linetype inputs exist or no firstdebit input
						// is set. The two checks reject indexed lines mixed with firstdebit
						// inputs, and input that has neither.
						if(isFcredit == false) throw QueryErrorFactory.CreateBadRequest("500","Unable to support the insert. Please specify either the ItemAggregate column or the First* columns, but not both.");
						if(behaviorCount == 0) throw QueryErrorFactory.CreateBadRequest("500","The line items must be specified." );

						// Every linetype index must carry a type and either an account name or an
						// account id; indexes are collected in order, so fCount becomes 0 through
						// behaviorCount-1.
						fCount = new int[behaviorCount];
						for (int i=0; i<behaviorCount; i++)
						{
							string type = ambleInput.GetInputAt("linetype",i);
							if (StringHelper2.IsEmpty(type))
							{
								throw QueryErrorFactory.CreateBadRequest("500","The linetype must be specified to add line items.");
							}
							fCount[arCount++] = i;
							if(StringHelper2.IsEmpty(ambleInput.GetInputAt("lineaccount",i)) && StringHelper2.IsEmpty(ambleInput.GetInputAt("lineaccountid",i))) throw QueryErrorFactory.CreateBadRequest("500","Either the lineaccount or the lineaccountid must be provided.");
						}
						outWrapper.ClearLineBehaviors();
					}
				}
			}

			// Applies each collected input index fCount[i] to one builder line.
			for (int i=0; i<arCount; i++)
			{
				string account = ambleInput.GetInputAt("lineaccount",fCount[i]);
				// Debit (0) is the default, and text other than debit or credit (in any case) also
				// stays debit. On update, a missing linetype becomes -1 so the existing line keeps
				// its type.
				int linetype = 0; //debit(default)
				if (!StringHelper2.IsEmpty(ambleInput.GetInputAt("linetype",fCount[i]))) {
					string strLineType = ambleInput.GetInputAt("linetype",fCount[i]);
					if (strLineType.ToLower().Equals("debit")) {
						linetype = 0;
					} else if (strLineType.ToLower().Equals("credit")) {
						linetype = 1;
					}
				} else if (this.GetRequestVersion() == 1) {
					linetype = -1;
				}
				string accountid = ambleInput.GetInputAt("lineaccountid",fCount[i]);
				string amount = ambleInput.GetInputAt("lineamount",fCount[i]);
				string memo = ambleInput.GetInputAt("linememo",fCount[i]);
				string class1 = ambleInput.GetInputAt("lineclass",fCount[i]);
				string classid = ambleInput.GetInputAt("lineclassid",fCount[i]);
				string ename = ambleInput.GetInputAt("lineentityname",fCount[i]);
				string eid = ambleInput.GetInputAt("lineentityid",fCount[i]);
				string taxitem = ambleInput.GetInputAt("linetaxitem",fCount[i]);
				string taxitemid = ambleInput.GetInputAt("linetaxitemid",fCount[i]);
				string lineid = ambleInput.GetInputAt("lineid",fCount[i]);

				string billstatus = ambleInput.GetInputAt("linestatus",fCount[i]);
				string behavior = ambleInput.GetInputAt("linebehavior",fCount[i]);
				
				// On insert the target is index i, which matches the line appended just below only
				// when the builder had no lines before the loop.
				int foundindex = i;
				if (this.GetRequestVersion() == 1) {
					
					// ADD appends at the end, so the new index equals the count before AddLine;
					// for example, 3 lines give index 3. Its lineid becomes -1, which SetLineId
					// then writes onto the line.
					if (behavior.ToUpper().Equals("ADD")) {
						lineid = "-1";
						foundindex = outWrapper.GetLineCount();
						outWrapper.AddLine();
					} else {
						// The search runs against the current lines, not the arLines snapshot,
						// because earlier iterations may have added or deleted lines. An empty
						// lineid leaves foundindex at i.
						if (!StringHelper2.IsEmpty(lineid)) {
							int j;
							for (j=0; j<outWrapper.GetLineCount(); j++)
							{
								if (lineid.Equals(outWrapper.GetLineId(j)))
								{
									foundindex = j;
									break;
								}
							}
							if (j == outWrapper.GetLineCount())
							{
								throw QueryErrorFactory.CreateBadRequest("500","The line item of lineid {0} can not be found.", lineid);
							}
						}
					}
					
					// DELETE removes the line and skips the field updates below; an update writes
					// its lineid back onto the line it found.
					if (behavior.ToUpper().Equals("DELETE")) {
						outWrapper.DeleteLine(foundindex);
						continue;
					} else {
						outWrapper.SetLineId(foundindex, lineid);
					}
				} else {
					if (this.GetRequestVersion() == 0) outWrapper.AddLine();
				}
				
				// Only non-empty values overwrite a field, so on update any omitted input keeps
				// the line's existing value; the amount is formatted to 2 decimals.
				if(!StringHelper2.IsEmpty(account)) outWrapper.SetLineAccount(foundindex,account);
				if(!StringHelper2.IsEmpty(accountid)) outWrapper.SetLineAccountId(foundindex,accountid);
				if(hasValue(memo)) outWrapper.SetLineMemo(foundindex,memo);
				if(!StringHelper2.IsEmpty(amount)) outWrapper.SetLineAmount(foundindex,formatAmount(amount,2));
				if(!StringHelper2.IsEmpty(billstatus)) {
					outWrapper.SetLineBillableStatus(foundindex, BillableStatusConverter.ParseBillableStatus(billstatus));
				}
				if(hasValue(ename)) outWrapper.SetLineEntityName(foundindex,ename);
				if(hasValue(eid)) outWrapper.SetLineEntityId(foundindex,eid);
				if(hasValue(class1)) outWrapper.SetLineClass(foundindex,class1);
				if(hasValue(classid)) outWrapper.SetLineClassId(foundindex,classid);
				if(hasValue(taxitem)) outWrapper.SetLineTaxItem(foundindex,taxitem);
				if(hasValue(taxitemid)) outWrapper.SetLineTaxItemId(foundindex,taxitemid);
				if(linetype != -1) outWrapper.SetLineType(foundindex, linetype);
			}
			
			// Deletions are already applied when this runs. An update that empties an entry which
			// had lines is rejected; for example, 2 lines both marked DELETE leave a count of 0
			// and throw. An entry that started with no lines passes.
			if (this.GetRequestVersion() == 1 && outWrapper.GetLineCount() == 0 && lineCount != 0){
				throw QueryErrorFactory.CreateBadRequest("500","You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
			}
		}

		/// <summary>
		/// Asks for TxnID, EditSequence and DataExtRet in the response, then adds each custom field
		/// whose name is non-empty, pairing name and value by index; a missing value becomes an
		/// empty string. BindDataExt with the transaction id runs before the loop when any
		/// customfield_name input exists, and again after it when at least one field was added.
		/// Example: names [a, "", b] add fields a and b.
		/// </summary>
		protected internal void AddCustomFields(RequestContext ambleInput, IRequestBuilder outWrapper) 
		{
			int customfieldinputcount = ambleInput.GetInputCount("customfield_name");
			bool addnewtag = false;
			outWrapper.Config("IncludeRetElements=TxnID,EditSequence,DataExtRet");
			if (customfieldinputcount > 0) {
				outWrapper.BindDataExt(outWrapper.GetTxnId());
			}

			for(int i=0; i<customfieldinputcount; i++)
			{
				
				string customfieldname = ambleInput.GetInputAt("customfield_name",i);
				if(!StringHelper2.IsEmpty(customfieldname)) {
					string customfieldvalue = ambleInput.GetInputAt("customfield_value",i);
					customfieldvalue = customfieldvalue != null? customfieldvalue:"";
					outWrapper.AddCustomField(customfieldname, customfieldvalue);
					addnewtag = true;
				}
				}
			if (addnewtag) {
				outWrapper.BindDataExt(outWrapper.GetTxnId());
			}
		}

		/// <summary>
		/// An empty select set makes setOutput publish every header field.
		/// </summary>
		protected internal void QueryRecords(RequestContext ambleInput, IRequestBuilder outWrapper)
		{
			QueryRecordsWithFilter(ambleInput, outWrapper, new StringSet<string>());
		}
		protected internal void QueryRecordsWithFilter(RequestContext ambleInput,IRequestBuilder outWrapper, StringSet<string> selects)
		{
			ProcessQuery(ambleInput, outWrapper, "", selects);
		}
		/// <summary>
		/// When outputitem is exactly lineitem, setOutputLine emits one row per line and each row
		/// repeats the header fields. Otherwise a single row holds the header fields plus every
		/// line as indexed values. In both modes rows@next is set to extoutputfield before NextRow.
		/// </summary>
		protected internal void ProcessQuery(RequestContext ambleInput, IRequestBuilder outWrapper, string extoutputfield, StringSet<string> selects) 
		{
			try {
				setDefaultValue( ambleInput, null, outWrapper.GetResponseXml() );
				String outputtype = ambleInput.GetInput("outputitem");
				if (!StringHelper2.IsEmpty(outputtype) && outputtype.Equals("lineitem")) {
					setOutputLine(ambleInput, outWrapper, true, extoutputfield, selects);
				} else {
					this.setOutput(ambleInput, outWrapper, selects);
					setOutputLine(ambleInput, outWrapper, false, extoutputfield, selects);
					ambleInput.SetOutput("rows@next", extoutputfield); 
					ambleInput.NextRow();
				}
			} catch (System.Exception e) {
				throw new ProcessingException(e);
			}
		}
		
		/// <summary>
		/// Each header field is written only when selects is empty or names it. Adjustment is
		/// written whatever selects holds: codes 0, 1 and 2 become their names, and any other code
		/// writes nothing.
		/// </summary>
		private void setOutput(RequestContext ambleInput, IRequestBuilder outWrapper, StringSet<string> selects) {
			int selectCount = selects.GetCount();
			if(selectCount == 0 || selects.Contains("TxnID")) {
				ambleInput.SetOutput("id", outWrapper.GetTxnId());
			}

			if(selectCount == 0 || selects.Contains("RefNumber")) {
				ambleInput.SetOutput("referencenumber", outWrapper.GetRefNumber());	
			}

			if(selectCount == 0 || selects.Contains("CurrencyRef")) {
				ambleInput.SetOutput("currencyid", outWrapper.Config("CurrencyId"));
				ambleInput.SetOutput("currencyname", outWrapper.Config("CurrencyName"));
			}
			
			if(selectCount == 0 || selects.Contains("ExchangeRate")) {
				ambleInput.SetOutput("exchangerate", outWrapper.Config("ExchangeRate"));
			}
			
			if(selectCount == 0 || selects.Contains("IsHomeCurrencyAdjustment")) {
				ambleInput.SetOutput("ishomecurrencyadjustment", outWrapper.Config("IsHomeCurrencyAdjustment"));
			}
			
			if(selectCount == 0 || selects.Contains("TxnNumber")) {
				ambleInput.SetOutput("txnnumber", outWrapper.Config("TransactionNumber"));
			}
			
			if(selectCount == 0 || selects.Contains("EditSequence")) {
				ambleInput.SetOutput("editsequence", outWrapper.Config("EditSequence"));	
			}
			
			if (outWrapper.GetAdjustment() == 0) {
				ambleInput.SetOutput("adjustment", "NotSet");
			} else if (outWrapper.GetAdjustment() == 1) {
				ambleInput.SetOutput("adjustment", "IsAdjustment");
			} else if (outWrapper.GetAdjustment() == 2) {
				ambleInput.SetOutput("adjustment", "IsNotAdjustment");
			}

			// Lines of type 0 count as debit and every other type counts as credit, matching
			// GetLineTypeName. Example: types [0,1,1] give debitlinecount 1 and creditlinecount 2.
			if(selectCount == 0 || selects.Contains("JournalCreditLine") || selects.Contains("JournalDebitLine")) {
				int dcredit = 0;
				int ddebit = 0;
				for (int i=0; i<outWrapper.GetLineCount(); i++) {
					if (outWrapper.GetLineType(i) == 0)
					{
						ddebit++;
					} else {
						dcredit++;
					}
				}
				ambleInput.SetOutput("creditlinecount", dcredit + "");		
				ambleInput.SetOutput("debitlinecount", ddebit + "");		
			}
			
			// The date and the two timestamps are left unset when the builder returns an empty
			// value, rather than being written as empty strings.
			if((selectCount == 0 || selects.Contains("TxnDate")) && !StringHelper2.IsEmpty(outWrapper.GetTxnDate())) {
				ambleInput.SetOutput("date", outWrapper.GetTxnDate());
			}
			if((selectCount == 0 || selects.Contains("TimeCreated")) && !StringHelper2.IsEmpty(outWrapper.Config("TimeCreated"))) {
				ambleInput.SetOutput("timecreated", outWrapper.Config("TimeCreated"));
			}

			if((selectCount == 0 || selects.Contains("TimeModified")) && !StringHelper2.IsEmpty(outWrapper.Config("TimeModified"))) {
				ambleInput.SetOutput("timemodified", outWrapper.Config("TimeModified"));
			}
									
			setResponseOutput(ambleInput, outWrapper.GetResponseXml());
		}
		
		/// <summary>
		/// Walks the lines once, and the first debit and the first credit it meets fill the first
		/// outputs. outputcount indexes the line outputs: in per-line mode it is reset to 0 for
		/// each line because every line gets its own row, and otherwise it runs 0, 1, 2 and so on,
		/// so all lines land in one row.
		/// </summary>
		private void setOutputLine(RequestContext ambleInput, IRequestBuilder outWrapper, bool nextLine, string extoutputfield, StringSet<string> selects) {
			bool CreditFirst = true;
			bool DebitFirst = true;
			
			int outputcount = -1;

			for (int i=0; i<outWrapper.GetLineCount(); i++) {
				if(nextLine) {
					outputcount = 0;
				} else {
					outputcount += 1;
				}
				// A line type other than 0 or 1 never fills the first outputs, but it still
				// appears in the line outputs, where it is named Credit.
				if (outWrapper.GetLineType(i) == 0 && DebitFirst) { //debit
					ambleInput.SetOutput("firstdebitaccount", outWrapper.GetLineAccount(i));
					if (!StringHelper2.IsEmpty(outWrapper.GetLineAmount(i))) {
						ambleInput.SetOutput("firstdebitamount", outWrapper.GetLineAmount(i));
					}
					ambleInput.SetOutput("firstdebitmemo", outWrapper.GetLineMemo(i));
					ambleInput.SetOutput("firstdebitentityname", outWrapper.GetLineEntityName(i));
					ambleInput.SetOutput("firstdebitentityid", outWrapper.GetLineEntityId(i));
					DebitFirst = false;
				} else if (outWrapper.GetLineType(i) == 1 && CreditFirst) { //credit
					ambleInput.SetOutput("firstcreditaccount", outWrapper.GetLineAccount(i));
					if (!StringHelper2.IsEmpty(outWrapper.GetLineAmount(i))) {
						ambleInput.SetOutput("firstcreditamount", outWrapper.GetLineAmount(i));
					}
					ambleInput.SetOutput("firstcreditmemo", outWrapper.GetLineMemo(i));
					ambleInput.SetOutput("firstcreditentityname", outWrapper.GetLineEntityName(i));
					ambleInput.SetOutput("firstcreditentityid", outWrapper.GetLineEntityId(i));
					CreditFirst = false;
				}
				
				ambleInput.SetOutputAt("linetype", this.GetLineTypeName(outWrapper.GetLineType(i)),outputcount);
				ambleInput.SetOutputAt("lineid", outWrapper.GetLineId(i),outputcount);
				ambleInput.SetOutputAt("lineentityname", outWrapper.GetLineEntityName(i),outputcount);
				ambleInput.SetOutputAt("lineentityid", outWrapper.GetLineEntityId(i),outputcount);
				ambleInput.SetOutputAt("linememo", outWrapper.GetLineMemo(i),outputcount);
				
				if (!StringHelper2.IsEmpty(outWrapper.GetLineAmount(i)))	{
					ambleInput.SetOutputAt("lineamount", outWrapper.GetLineAmount(i),outputcount);
				}
				
				ambleInput.SetOutputAt("lineaccount", outWrapper.GetLineAccount(i),outputcount);
				ambleInput.SetOutputAt("lineaccountid", outWrapper.GetLineAccountId(i),outputcount);

				ambleInput.SetOutputAt("lineclass", outWrapper.GetLineClass(i),outputcount);
				ambleInput.SetOutputAt("lineclassid", outWrapper.GetLineClassId(i),outputcount);

				ambleInput.SetOutputAt("linetaxitem", outWrapper.GetLineTaxItem(i),outputcount);
				ambleInput.SetOutputAt("linetaxitemid", outWrapper.GetLineTaxItemId(i),outputcount);
				
				ambleInput.SetOutputAt("linestatus", BillableStatusConverter.FormatBillableStatus(outWrapper.GetLineBillableStatus(i)), outputcount);

				// In per-line mode the header fields are written again and the row is closed after
				// each line, so every row carries the entry's header.
				if(nextLine) {
					setOutput(ambleInput, outWrapper, selects);
					ambleInput.SetOutput("rows@next", extoutputfield); 
					ambleInput.NextRow();
				}

			}
		}

		/// <summary>
		/// Any non-zero type, not only 1, is named Credit.
		/// </summary>
		protected internal string GetLineTypeName(int ltype)
		{
			string strRet = ltype==0?"Debit":"Credit";

			return strRet;
		}
		#endregion

		#region Public Member
		/// <summary>
		/// Describes every output that the journal entry code may set, followed by the shared base
		/// outputs.
		/// </summary>
		public
static string OutputSpec = "<output name=id                         desc='The journal entry ID.'/>"
+ "<output name=referencenumber          desc='The reference number of the journal entry.'/>"
+ "<output name=date                     desc='The transaction date.'/>"
+ "<output name=adjustment               desc='Indicates whether this Journal Entry is an adjustment or not.'/>"
+ "<output name=debitlinecount           desc='Number of debit lines.'/>"
+ "<output name=creditlinecount          desc='Number of credit lines.'/>"
+ "<output name=lineid#                  desc='Line Id of a credit line or debit line.'/>"
+ "<output name=linetype#                desc='Type of line. Credit or Debit.'/>"
+ "<output name=lineaccount#             desc='Account name of a credit line or debit line.'/>"
+ "<output name=lineaccountid#           desc='Account id of a credit line or debit line.'/>"
+ "<output name=lineamount#              desc='Amount of a credit line or debit line.'/>"
+ "<output name=lineentityname#          desc='Entity name of a credit line or debit line.'/>"
+ "<output name=lineentityid#            desc='Entity id of a credit line or debit line.'/>"
+ "<output name=linememo#                desc='Memo for a credit line or debit line.'/>"
+ "<output name=lineclass#               desc='Class name of a credit line or debit line.'/>"
+ "<output name=lineclassid#             desc='Class id of a credit line or debit line.'/>"
+ "<output name=linetaxitem#             desc='A sales-tax item is used to calculate a single sales tax that is collected at a specified rate and paid to a single agency.'/>"
+ "<output name=linetaxitemid#           desc='A sales-tax item is used to calculate a single sales tax that is collected at a specified rate and paid to a single agency.'/>"
+ "<output name=linestatus#              desc='Billing status of a credit line or debit line.'/>"
+ "<output name=firstcreditaccount       desc='The first credit account in the JournalEntry lines.'/>"
+ "<output name=firstcreditamount        desc='The first credit amount in the JournalEntry lines.'/>"
+ "<output name=firstcreditmemo          desc='The first credit memo in the JournalEntry lines.'/>"
+ "<output name=firstcreditentityname    desc='The first credit entity name in the JournalEntry lines.'/>"
+ "<output name=firstcreditentityid      desc='The first credit entity Id in the JournalEntry lines.'/>"
+ "<output name=firstdebitaccount        desc='The first debit account in the JournalEntry lines.'/>"
+ "<output name=firstdebitamount         desc='The first debit account in the JournalEntry lines.'/>"
+ "<output name=firstdebitmemo           desc='The first debit memo in the JournalEntry lines.'/>"
+ "<output name=firstdebitentityname     desc='The first debit entity name in the JournalEntry lines.'/>"
+ "<output name=firstdebitentityid       desc='The first debit entity id in the JournalEntry lines.'/>"
+ "<output name=timecreated              desc='The time the JournalEntry was created.'/>"
+ "<output name=timemodified             desc='The time the JournalEntry was modified.'/>"
+ "<output name=currencyname             desc='The name of the type of currency being used.'/>"
+ "<output name=currencyid               desc='The unique id of the type of currency being used.'/>"
+ "<output name=exchangerate             desc='Indicates the exchange rate for the transaction.' />"
+ "<output name=ishomecurrencyadjustment desc='Whether this Journal Entry is a home currency adjustment.' />"
+ "<output name=txnnumber                desc='The transaction number.'/>"
+ "<output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>"
+ BaseRequestBuilder.BaseOutputSpec
;

#endregion
	}
}
