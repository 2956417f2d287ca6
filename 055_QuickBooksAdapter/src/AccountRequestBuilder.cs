/*
 * Turns an account request's parameters into an AccountRecord and writes a record's values back to
 * the request context as lower-case output keys. FillAccount copies each supplied input onto the
 * record, maps the account type name to a numeric code, and passes currency, special type and tax
 * line values as "Name=value" strings. WriteAccountFields reads the record back, maps the numeric
 * type code to an upper-case name, and can limit output to a set of field names.
 * WriteAllAccountFields is the unfiltered form. InputSpec and OutputSpec list the accepted inputs
 * and produced outputs with their descriptions.
 */
using System;

namespace QuickBooksAdapter {
	/// <summary>
	/// Class representing the MetaData and process required for the "AccountQuery" query type.
	/// </summary>
	internal class AccountRequestBuilder : BaseRequestBuilder {
		/// <summary>
		/// Used to retrieve and set any additional module specific parameters from the information passed in
		/// the event at run time.
		/// </summary>
		/// <param name="pri">The Event being passed to the module</param>
		/// <param name="adapter">The supporting QuickBooks wrapper</param>
		protected internal void FillAccount(RequestContext pri, AccountRecord adapter) {
			// Any exception raised by the steps below is rethrown wrapped in ProcessingException,
			// so callers only ever see that one type from this method.
			try {
				// Each of these keys is applied only when its lookup is not null. An absent key
				// leaves the record as it was, while an empty string is still passed on.
				if (pri.DZ("bankaccount") != null) {
					adapter.O(pri.DZ("bankaccount"));
				}
				if (pri.DZ("name") != null) {
					adapter.l(pri.DZ("name"));
				}
				if (pri.DZ("number") != null) {
					adapter.A(pri.DZ("number"));
				}
				if (pri.DZ("description") != null) {
					adapter.f(pri.DZ("description"));
				}
				// Unlike the null checks around it, isactive is gated on StringHelper2.No
				// returning false, and its value goes through BoolFormatter.f before reaching the
				// record.
				if (StringHelper2.No(pri.DZ("isactive")) == false) {
					adapter.t(BoolFormatter.f(pri.DZ("isactive")));
				}
				if (pri.DZ("openingbalance") != null) {
					// openingbalance goes through BaseRequestBuilder.fB with 2 here, while
					// ConvertValueByType passes 5 for DOUBLE values.
					adapter.u(BaseRequestBuilder.fB(pri.DZ("openingbalance"), 2));
				}
				if (pri.DZ("openingdate") != null) {
					adapter.d(BaseRequestBuilder.s(pri.DZ("openingdate")));
				}
				if (pri.DZ("parentid") != null) {
					adapter.wS(pri.DZ("parentid"));
				}
				if (pri.DZ("parentname") != null) {
					adapter.ww(pri.DZ("parentname"));
				}
				// The type name is lowercased before matching, so "Bank", "BANK" and "bank" all
				// select code 3. A name not in this list sets no code at all. These codes must
				// stay in step with the switch in WriteAccountFields, where nonposting is also 16
				// even though it sits between 10 and 11.
				string type = pri.DZ("type");
				if (StringHelper2.No(type) == false) {
					type = type.ToLower();
					if (type.Equals("accountspayable")) {
						adapter.g(1);
					} else if (type.Equals("accountsreceivable")) {
						adapter.g(2);
					} else if (type.Equals("bank")) {
						adapter.g(3);
					} else if (type.Equals("costofgoodssold")) {
						adapter.g(4);
					} else if (type.Equals("creditcard")) {
						adapter.g(5);
					} else if (type.Equals("equity")) {
						adapter.g(6);
					} else if (type.Equals("expense")) {
						adapter.g(7);
					} else if (type.Equals("fixedasset")) {
						adapter.g(8);
					} else if (type.Equals("income")) {
						adapter.g(9);
					} else if (type.Equals("longtermliability")) {
						adapter.g(10);
					} else if (type.Equals("nonposting")) {
						adapter.g(16);
					} else if (type.Equals("otherasset")) {
						adapter.g(11);
					} else if (type.Equals("othercurrentasset")) {
						adapter.g(12);
					} else if (type.Equals("othercurrentliability")) {
						adapter.g(13);
					} else if (type.Equals("otherexpense")) {
						adapter.g(14);
					} else if (type.Equals("otherincome")) {
						adapter.g(15);
					}

					// specialaccounttype sits inside the type block, so it is applied only when a
					// type is supplied as well; on its own it is ignored.
					if (pri.DZ("specialaccounttype") != null) {
						adapter.wj("SpecialAccountType=" + pri.DZ("specialaccounttype"));
					}
				}
				
				// Currency and tax line values are passed to adapter.wj as "Name=value" strings
				// rather than through their own setters.
				if (pri.DZ("currencyname") != null) {
					adapter.wj("CurrencyName=" + pri.DZ("currencyname"));
				}
				if (pri.DZ("currencyid") != null) {
					adapter.wj("CurrencyId=" + pri.DZ("currencyid"));
				}
				if (pri.DZ("taxlineid") != null) {
					adapter.wj("TaxLineID=" + pri.DZ("taxlineid"));
				}
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}

		/// <summary>
		/// Write account data to the ContentAccessor.
		/// </summary>
		/// <param name="aV">The outgoing EM message</param>
		protected internal void WriteAllAccountFields(RequestContext aV, AccountRecord adapter) {
			// An empty StringSet means no filter, so every field is written.
			this.WriteAccountFields(aV, adapter, new StringSet<string>());
		}

		/// <summary>
		/// Write account data to the ContentAccessor.
		/// </summary>
		/// <param name="aV">The outgoing EM message</param>
		/// <param name="fields">A set that defines subset fields to be retrieved</param>
		protected internal void WriteAccountFields(RequestContext aV, AccountRecord adapter, StringSet<string> fields) {
			base.Y(aV, null, adapter.s());

			// When count is 0, every field below is written. Otherwise only fields whose
			// record-side name is in fields are written, and these names differ from the output
			// keys. For example, "Desc" controls "description" and "TotalBalance" controls
			// "balance".
			int count = fields.l();
            if ((count == 0 || fields.Contains("BankNumber"))) {
                aV.yw("bankaccount", adapter.l());
            }
			if ((count == 0 || fields.Contains("ListID"))) {
				aV.yw("id", adapter.O());
			}
			if ((count == 0 || fields.Contains("Name"))) {
				aV.yw("name", adapter.g());
			}
			if ((count == 0 || fields.Contains("FullName"))) {
				aV.yw("fullname", adapter.wj("FullName"));
			}
			if ((count == 0 || fields.Contains("AccountNumber"))) {
				aV.yw("number", adapter.n());
			}
			if ((count == 0 || fields.Contains("Desc"))) {
				aV.yw("description", adapter.B());
			}
			if ((count == 0 || fields.Contains("Sublevel"))) {
				aV.yw("sublevel", adapter.wj("Sublevel"));
			}
            // editsequence ignores the filter and is written on every call.
            aV.yw("editsequence", adapter.wj("EditSequence"));
			if ((count == 0 || fields.Contains("TotalBalance"))) {
				aV.yw("balance", adapter.E());
			}
			if ((count == 0 || fields.Contains("Balance"))) {
				aV.yw("accountbalance", adapter.wj("NonInclusiveBalance"));
			}
			if ((count == 0 || fields.Contains("IsActive"))) {
				aV.yw("isactive", "" + adapter.A());
			}
			// The single filter name "ParentRef" controls both parentid and parentname.
			// "CurrencyRef" works the same way for the two currency keys below.
			if ((count == 0 || fields.Contains("ParentRef"))) {
				aV.yw("parentid", adapter.d());
				aV.yw("parentname", adapter.u());
			}
			// The guid is always written and is built from the account's unique list id.
			aV.yw("rss:guid", "QuickBoooks Account: " + adapter.O());
			// Timestamps also need StringHelper2.No to return false for their value, so an empty
			// TimeCreated or TimeModified is skipped rather than written blank.
			if ((count == 0 || fields.Contains("TimeCreated")) && StringHelper2.No(adapter.wj("TimeCreated")) == false) {
				aV.yw("timecreated", adapter.wj("TimeCreated"));
			}
			if ((count == 0 || fields.Contains("TimeModified")) && StringHelper2.No(adapter.wj("TimeModified")) == false) {
				aV.yw("timemodified", adapter.wj("TimeModified"));
			}

			if ((count == 0 || fields.Contains("AccountType"))) {
				// Reverses FillAccount's mapping from code to name. Any code not listed, such as 0
				// or 17, gives "UNSPECIFIED". For example, the input "costofgoodssold" is stored
				// as 4 and comes back out as "COSTOFGOODSSOLD".
				string type = "UNSPECIFIED";
				switch (adapter.f()) {
				case 1:
					type = "ACCOUNTSPAYABLE";
					break;
				case 2:
					type = "ACCOUNTSRECEIVABLE";
					break;
				case 3:
					type = "BANK";
					break;
				case 4:
					type = "COSTOFGOODSSOLD";
					break;
				case 5:
					type = "CREDITCARD";
					break;
				case 6:
					type = "EQUITY";
					break;
				case 7:
					type = "EXPENSE";
					break;
				case 8:
					type = "FIXEDASSET";
					break;
				case 9:
					type = "INCOME";
					break;
				case 10:
					type = "LONGTERMLIABILITY";
					break;
				case 16:
					type = "NONPOSTING";
					break;
				case 11:
					type = "OTHERASSET";
					break;
				case 12:
					type = "OTHERCURRENTASSET";
					break;
				case 13:
					type = "OTHERCURRENTLIABILITY";
					break;
				case 14:
					type = "OTHEREXPENSE";
					break;
				case 15:
					type = "OTHERINCOME";
					break;
				}
				aV.yw("type", type);

			}
			if ((count == 0 || fields.Contains("SpecialAccountType"))) {
				aV.yw("specialaccounttype", adapter.wj("SpecialAccountType"));
			}
			if ((count == 0 || fields.Contains("CashFlowClassification"))) {
				aV.yw("cashflowclassification", adapter.wj("CashFlowClassification"));
			}
			if ((count == 0 || fields.Contains("CurrencyRef"))) {
				aV.yw("currencyname", adapter.wj("CurrencyName"));
				aV.yw("currencyid", adapter.wj("CurrencyId"));
			}
			// The negated OR means the tax line is written only when TaxLineInfo passes
			// StringHelper2.No as false and either there is no filter or fields contains
			// "TaxLineInfoRet".
			if (!(StringHelper2.No(adapter.wj("TaxLineInfo")) || (count != 0 && !fields.Contains("TaxLineInfoRet")))) {
				// TaxLineInfo is handled as an XML fragment, and its children are located by plain
				// text search rather than by parsing.
				string info = adapter.wj("TaxLineInfo");
				if (info.IndexOf("</TaxLineID>") > -1) {
					// 11 is the length of "<TaxLineID>", so the start offset lands just past the
					// opening tag. The guard checks only for the closing tag.
					aV.yw("taxlineid", StringHelper.g(info, info.IndexOf("<TaxLineID>") + 11, info.IndexOf("</TaxLineID>")));
				}
				if (info.IndexOf("</TaxLineName>") > -1) {
					// This uses the same slicing as the id; 13 is the length of "<TaxLineName>".
					aV.yw("taxlinename", StringHelper.g(info, info.IndexOf("<TaxLineName>") + 13, info.IndexOf("</TaxLineName>")));
				}
			}
			// Runs once, after every field, including the ones written regardless of the filter.
			aV.FI();
		}

		/// <summary>
		/// Returns the XML format that defines the request and response for building an account.
		/// </summary>
		public static string InputSpec = "<input name=name           		    desc='The name of the Account.'/>" +
											   "<input name=number                 desc='The number of the account.'/>" +
											   "<input name=bankaccount            desc='The bank account number for the account (or an identifying note).'/>" +
											   "<input name=description            desc='A textual description for the account.'/>" +
											   "<input name=isactive               desc='This property indicates whether the account is currently enabled for use by QuickBooks.'/>" +
											   "<input name=openingbalance         desc='The opening balance of the account (by default zero). Note that this property is only used when adding new accounts to QuickBooks.'/>" +
											   "<input name=openingdate            desc='The opening balance date of the account. Note that this property is only used when adding new accounts to QuickBooks.'/>" +
											   "<input name=parentid               desc='This is a reference to a parent Account. If Parent is set to a nonempty string, then this Account is a sub-account or job of its Parent.'/>" +
											   "<input name=parentname             desc='This is a reference to a parent Account. If Parent is set to a nonempty string, then this Account is a sub-account of its Parent.'/>" +
											   "<input name=currencyname           desc='The name of the type of currency being used.'/>" +
											   "<input name=currencyid             desc='The unique id of the type of currency being used.'/>" +
											   "<input name=type     				      desc='The type of account. You must set this property before adding an account to QuickBooks.' values='ACCOUNTSPAYABLE,ACCOUNTSRECEIVABLE,BANK,COSTOFGOODSSOLD,CREDITCARD,EQUITY,EXPENSE,FIXEDASSET,INCOME,LONGTERMLIABILITY,OTHERASSET,OTHERCURRENTASSET,OTHERCURRENTLIABILITY,OTHEREXPENSE,OTHERINCOME,NONPOSTING' />" +
											   "<input name=taxlineid     				  desc='The id of the line on the tax form this account is associated with, if any. Check the CompanyInfo to see which tax form is associated with the company file.' />" +
											   "<input name=specialaccounttype     desc='The special account type in QuickBooks if applicable.' values='AccountsPayable, AccountsReceivable, CondenseItemAdjustmentExpenses, CostOfGoodsSold, DirectDepositLiabilities, Estimates, ExchangeGainLoss, InventoryAssets, ItemReceiptAccount, OpeningBalanceEquity, PayrollExpenses, PayrollLiabilities, PettyCash, PurchaseOrders, ReconciliationDifferences, RetainedEarnings, SalesOrders, SalesTaxPayable, UncategorizedExpenses, UncategorizedIncome, UndepositedFunds' />";

		/// <summary>
		/// Returns the export XML format that defines the response data returned by a "AccountQuery" query request.
		/// </summary>
		public static string OutputSpec = "<output name=name           		     desc='The name of the Account.'/>" +
											   "<output name=fullname       		     desc='The full name of the Account including parents.'/>" +
											   "<output name=number                 desc='The number of the account.'/>" +
											   "<output name=balance                desc='The balance of the account, including sub-accounts.'/>" +
											   "<output name=accountbalance         desc='The balance of this account only. Does not include sub-accounts.'/>" +
											   "<output name=bankaccount            desc='The bank account number for the account (or an identifying note).'/>" +
											   "<output name=description            desc='A textual description for the account.'/>" +
											   "<output name=isactive               desc='This property indicates whether the object is currently enabled for use by QuickBooks.'/>" +
											   "<output name=parentid               desc='This is a reference to a parent Account. If parentid is set to a nonempty string, then this Account is a sub-account or job of its parent.'/>" +
											   "<output name=parentname             desc='This is a reference to a parent Account. If parentname is set to a nonempty string, then this Account is a sub-account of its Parent.'/>" +
											   "<output name=id                  	 desc='The unique identifier for the account.'/>" +
											   "<output name=sublevel               desc='The number of ancestors this Account has.'/>" +
											   "<output name=editsequence           desc='An identifier for this copy of the object, used for versioning.'/>" +
											   "<output name=type     				       desc='The type of account.'/>" +
											   "<output name=specialaccounttype     desc='The special account type associated with this account, if applicable.'/>" +
											   "<output name=currencyname           desc='The name of the type of currency being used.'/>" +
											   "<output name=currencyid             desc='The unique id of the type of currency being used.'/>" + 
											   "<output name=cashflowclassification  desc='Indicates how the account is classified for cash flow reporting.' value='None, Operating, Investing, Financing, NotApplicable.'/>" +
											   "<output name=taxlineid              desc='The id of the line on the tax form this account is associated with, if any. Check the CompanyInfo to see which tax form is associated with the company file.'/>" +
											   "<output name=taxlinename            desc='The name of the line on the tax form this account is associated with, if any. Check the CompanyInfo to see which tax form is associated with the company file.'/>" +
											   "<output name=timecreated            desc='The time the customer was created.'/>" +
											   "<output name=timemodified           desc='The time the customer was modified.'/>";
	}
}
