/*
 * Builds QuickBooks bill and bill payment add requests from the context's named inputs, runs them,
 * and writes the results back to the context as output rows. BillAddRequest fills a
 * BillQueryOptions, and the two payment handlers fill a BillPaymentData through the shared
 * BillPaymentBase. Those base methods map header inputs, parse indexed applied-to lines, attach
 * custom fields and export rows. The writetofile input picks one of two paths: with it set, the
 * request text is passed to fd with FullRequest=True. Without it, the request is run and its
 * response is exported. GetOperationMode decides how applied-to lines are treated: 0 clears and
 * appends lines, 1 requires a per-line behavior.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Management;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml.Xsl;

namespace QuickBooksAdapter
{
/// <summary>
/// Handles a bill add: ProcessRequest creates the BillQueryOptions, passes it through EE and then
/// AddBill, and returns nothing itself.
/// </summary>
internal class BillAddRequest : BillRequestWriter,IRequestHandler
{

public void ProcessRequest(RequestContext context)
{
	BillQueryOptions request =new BillQueryOptions();
	try
	{
		EE(context, request);
		AddBill(context, request);
	}catch(Exception e){
		throw new ProcessingException(e);
	}
}

public string GetRequestSuffix()
{
	string r="";
	return r;
}

/// <summary>
/// The writetofile input chooses the path. When StringHelper2.No holds for it, wX and v(request)
/// run and the response is exported. Otherwise FullRequest=True is set and the text from wA goes to
/// fd, and the remaining steps are skipped.
/// </summary>
private void AddBill(RequestContext context,BillQueryOptions request)
{
	FillBillRequest(context, request);
	v(context, "BillAdd", null);
	if(StringHelper2.No(context.DZ("writetofile")))
	{
		try
		{
			request.wX();
			v(request);
		}catch(Exception e){
			throw new ProcessingException(e);
		}finally{
			v(context, null, request.wA());
		}
		// Y, custom fields and the response are handled in this order, only after the request has
		// completed without an exception.
		Y(context, "BillAdd", null);
		FillCustomFields(context, request);
		WriteResponse(context, request);
	}else{
		request.ed("FullRequest=True");
		fd(context, request.wA());
	}
}

/// <summary>
/// Returns mode 0 for bill adds.
/// </summary>
protected internal override int GetOperationMode()
{
	int i = 0;
	return i;
}  
}

/// <summary>
/// Shared logic for the check and credit card payment handlers, which differ only in the payment
/// method string and request name they pass.
/// </summary>
internal class BillPaymentBase : BaseRequestBuilder {    
/// <summary>
/// Prefixed by f("", "BillPayment") and suffixed by H. Names ending in # match the indexed values
/// WriteAppliedTo writes with Xy.
/// </summary>
public static string OutputSchema = BaseRequestBuilder.f("", "BillPayment") + @"<output name='amount'                          desc='The amount of the payment received from the Customer.' /><output name='accountspayableid'               desc='A reference to the Accounts Payable account where the money received from this transaction will go.' /><output name='accountspayable'                 desc='A reference to the Accounts Payable account where the money received from this transaction will go.' /><output name='appliedtoamount#'                desc='The amount to be applied.'/><output name='appliedtobalanceremaining#'      desc='The balance remaining to be applied.'/><output name='appliedtocreditamount#'          desc='The credit applied amount to be applied.'/><output name='appliedtocreditmemoid#'          desc='The credit memo id to be applied.'/><output name='appliedtodiscountaccountid#'     desc='The discount account id to be applied.'/><output name='appliedtodiscountaccountname#'   desc='The discount account name to be applied.'/><output name='appliedtodiscountamount#'        desc='The discount amount to be applied.'/><output name='appliedtorefid#'                 desc='The ref id to be applied.'/><output name='appliedtoreferencenumber#'       desc='The ref number to be applied.'/><output name='appliedtotxndate#'               desc='The txn date to be applied.'/><output name='appliedtotxntype#'               desc='The txn type to be applied.'/><output name='bankaccountid'                   desc='A refers to the account from which the funds are being drawn for this bill payment. This property is only applicable to the Check PaymentMethod.' /><output name='bankaccountname'                 desc='A refers to the account from which the funds are being drawn for this bill payment. This property is only applicable to the Check PaymentMethod.' /><output name='creditcardid'                    desc='A refers to the credit card account to which this payment is being charged. This property is only applicable to the CreditCard PaymentMethod' /><output name='creditcardname'                  desc='A refers to the credit card account to which this payment is being charged. This property is only applicable to the CreditCard PaymentMethod' /><output name='istobeprinted'                   desc='Indicates whether or not the transaction is to be printed. If set to true, the ""To Be Printed"" box in the QuickBooks user interface will be checked. This only works for check payment.' /><output name='memo'                            desc='A memo to appear on internal reports.'/><output name='payeeid'                         desc='A reference to entity from whom merchandise was purchased.' /><output name='payeename'                       desc='A reference to entity from whom merchandise was purchased.' /><output name='paymentmethod'                   desc='Indicates whether the Bill Payment is being made with a check or a credit card.' /><output name='id'                              desc='An Id is an alphanumerical identifier assigned by the server whenever an object is added to QuickBooks. '/><output name='referencenumber'                 desc='The reference number assigned to a transaction.'/><output name='date'                            desc='The date of the transaction.'/><output name='timecreated'                     desc='The time the invoice was created.'/><output name='timemodified'                    desc='The time the invoice was modified.'/>" + BaseRequestBuilder.H;
/// <summary>
/// The appliedto_behavior input is listed only when GetOperationMode returns 1, which is the mode
/// in which ParseAppliedTo rejects rows without a behavior.
/// </summary>
protected internal virtual string GetInputSchema()
{
	return @"<input name='accountspayableid'          desc='A reference to the Accounts Payable account where the money received from this transaction will go.' /><input name='accountspayable'                 desc='A reference to the Accounts Payable account where the money received from this transaction will go.' /><input name='appliedtorefid#'                 desc='The ref id to be applied. In a ReceivePayment message, each AppliedTo aggregate represents the transaction that this part of the payment is being applied to.' /><input name='appliedtocreditamount#'          desc='The credit applied amount to be applied.' /><input name='appliedtocreditmemoid#'          desc='The credit memo id to be applied.' /><input name='appliedtodiscountaccountid#'     desc='The discount account id to be applied.' /><input name='appliedtodiscountaccountname#'   desc='The discount account name to be applied.' /><input name='appliedtodiscountamount#'        desc='The discount amount to be applied.' /><input name='appliedtoamount#'                desc='The payment amount to be applied.' />" + (GetOperationMode() == 1 ? @"<input name=appliedto_behavior#  desc='The behavior for the appliedto. This is required for updating appliedto. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") + @"<input name='bankaccountid'                    desc='A refers to the account from which the funds are being drawn for this bill payment. This property is only applicable to the Check PaymentMethod.' /><input name='bankaccountname'                  desc='A refers to the account from which the funds are being drawn for this bill payment. This property is only applicable to the Check PaymentMethod.' /><input name='creditcardid'                     desc='A refers to the credit card account to which this payment is being charged. This property is only applicable to the CreditCard PaymentMethod' /><input name='creditcardname'                   desc='A refers to the credit card account to which this payment is being charged. This property is only applicable to the CreditCard PaymentMethod' /><input name='istobeprinted'                    desc='Indicates whether or not the transaction is to be printed. If set to true, the ""To Be Printed"" box in the QuickBooks user interface will be checked.' default='false' /><input name='memo'                             desc='A memo to appear on internal reports.' /><input name='payeeid'                          desc='A reference to entity from whom merchandise was purchased. Either PayeeId or PayeeName is required.' /><input name='payeename'                        desc='A reference to entity from whom merchandise was purchased. Either PayeeId or PayeeName is required.' /><input name='referencenumber'                  desc='The reference number assigned to a transaction.'/><input name='date'                           desc='The date of the transaction. The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.' />";
}
        /// <summary>
        /// The row count comes from DV("appliedtorefid"), and each other applied-to input is read
        /// at the same index j. A field is copied onto the line only when d holds for its value,
        /// and amounts pass through fB with 2 first.
        /// </summary>
        protected internal void ParseAppliedTo(RequestContext context,BillPaymentData payment)
		{
			var count = context.DV("appliedtorefid");
			string[] existingRefIds = null;
			// In mode 1 the existing ref ids are copied first so the deleteabsentlines pass sees
			// the lines as they were before this request; in mode 0 the existing lines are cleared
			// before new ones are added.
			if(GetOperationMode()==1)
			{
				existingRefIds = new string[payment.x()];
				for(var j=0; j< payment.x(); j++){
					existingRefIds[j] = payment.wl(j);
				}
			}else if(GetOperationMode() == 0){
				payment.g();
			}

			// Collects the refid of every row whose behavior is not ADD, each followed by a comma,
			// for the deleteabsentlines pass below.
			string updatedRefIds="";
			for(var j=0; j< count;j++)
			{
				var refId = context.yb("appliedtorefid", j);//dynamic
				var creditAmount = context.yb("appliedtocreditamount", j);//dynamic
				var creditMemoId = context.yb("appliedtocreditmemoid", j);//dynamic
				var discountAccountId = context.yb("appliedtodiscountaccountid", j);//dynamic
				var discountAccountName = context.yb("appliedtodiscountaccountname", j);//dynamic
				var discountAmount = context.yb("appliedtodiscountamount", j);//dynamic
				var amount = context.yb("appliedtoamount", j);//dynamic
				var behavior = context.yb("appliedto_behavior", j);//dynamic
				// Mode 0 rows and ADD rows write to position j; other mode 1 rows replace this
				// with the position found by refid.
				int index = j;

				if(GetOperationMode() == 1)
				{
					if(StringHelper2.No(behavior))
						throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", new object[]{"appliedto_behavior"});
					// ADD lines keep the loop position j as their index; UPDATE and DELETE instead
					// look up the position of their refid among the current lines.
					if(behavior.ToUpper().Equals("ADD"))
					{
						payment.c();
					}else{
						updatedRefIds += refId + ",";
						int i;
						for(i=0; i<payment.x(); i++)
						{
							if(payment.wl(i).Equals(refId))
							{
								index = i;
								break;
							}
						}
						// The loop only finishes without a break when no current line matched,
						// so the refid is unknown and the request is rejected.
						if(i == payment.x())
							throw QueryErrorFactory.CreateBadRequest("500", "The appliedto item of refid {0} can not be found.", new object[]{refId});
					}

					// The behavior is upper-cased before comparing, so "delete" also matches. A
					// behavior other than ADD or DELETE is looked up by refid and updated like
					// UPDATE. A DELETE row removes its line and skips the field setters.
					if(behavior.ToUpper().Equals("DELETE"))
					{
						payment.g(index);
						continue;
					}
				}else if(GetOperationMode() == 0){
					payment.c();
				}

				if(d(refId))
					payment.s(index, refId);
				if(d(creditAmount))
					payment.m(index, fB(creditAmount, 2));
				if(d(creditMemoId))
					payment.d(index, creditMemoId);
				if(d(discountAccountId))
					payment.A(index, discountAccountId);		
				if(d(discountAccountName))
					payment.O(index, discountAccountName);
				if(d(discountAmount))
					payment.R(index, fB(discountAmount, 2));
				if(d(amount))
					payment.v(index, fB(amount, 2));
			}

			if(GetOperationMode() == 1 && !StringHelper2.No(context.DZ("deleteabsentlines")))
			{
				var deleteabsentlines = context.DZ("deleteabsentlines").ToLower();
				if(deleteabsentlines.Contains("billpaymentchecksappliedto") || deleteabsentlines.Contains("billpaymentcreditcardsappliedto"))
				{
					// Example: existing refids A1, B2 and C3 with rows UPDATE A1 and DELETE B2
					// give updatedRefIds "A1,B2,". C3 is not found there, so the first current
					// line with refid C3 is removed.
					for(var j=0; j<existingRefIds.Length; j++)
					{	
						var refId = existingRefIds[j];						
						// updatedRefIds is a comma-joined string, so the whole ref id is searched
						// between commas; for example, after "A1,B2," the ref id "B2" is found
						// and kept, but "2" is not.
						if(("," + updatedRefIds).IndexOf("," + refId + ",") == -1)
						{
							for(var i=0; i<payment.x(); i++)
							{
								if(refId.Equals(payment.wl(i)))
								{
									payment.g(i);
									break;
								}
							}							
						}
					}
				}
			}
		}

        /// <summary>
        /// Copies each header input onto the payment only when d holds for it. It then sets the
        /// payment method, the reference number or print flag, the date and the exchange rate, and
        /// ends by parsing the applied-to lines.
        /// </summary>
        protected internal void MapPaymentFields(RequestContext context,BillPaymentData payment,string paymentMethod)
		{	
			var k = context.DZ("accountspayableid");
			if(d(k))
				payment.l(k);

			k = context.DZ("accountspayable");
			if(d(k))
				payment.A(k);			

			k = context.DZ("bankaccountid");
			if(d(k))
				payment.wj(k);

			k = context.DZ("bankaccountname");
			if(d(k))
				payment.we(k);

			k = context.DZ("creditcardid");
			if(d(k))
				payment.wA(k);

			k = context.DZ("creditcardname");
			if(d(k))
				payment.wH(k);

			k = context.DZ("memo");
			if(d(k))
				payment.wM(k);

			k = context.DZ("payeeid");
			if(d(k))
				payment.wC(k);

			k = context.DZ("payeename");
			if(d(k))
				payment.wO(k);

			// "check" maps to 0 and "creditcard" to 1, ignoring case; any other value leaves the
			// method unset here. WritePaymentRow maps 0 and 1 back to Check and CreditCard.
			if(d(paymentMethod))
			{
				if(paymentMethod.ToLower().Equals("check"))
				{
					payment.wf(0);
				}else if(paymentMethod.ToLower().Equals("creditcard"))
				{
					payment.wf(1);
				}
			}

			k = context.DZ("referencenumber");
			var istobeprinted = context.DZ("istobeprinted");

			// Checked against ms() after the method is set above, so only a check payment (0)
			// rejects a reference number combined with a true istobeprinted.
			if(payment.ms() == 0 && StringHelper2.sT(istobeprinted, false) && !StringHelper2.No(k))
			{
				throw QueryErrorFactory.CreateBadRequest("500", "Can not specify the referencenumber and set the istobeprinted to true for check payment at same time.", new object[0]);
			}

			// Only one of the two is applied: a non-empty reference number goes to wr and wg is
			// not called. Otherwise wg receives the istobeprinted flag, which StringHelper2.sT
			// reads with false as its default.
			if(!StringHelper2.No(k))
				payment.wr(k);
			else
				payment.wg(StringHelper2.sT(istobeprinted, false));

			k = context.DZ("date");
			if(d(k))
				payment.wy(s(k));

			k = context.DZ("exchangerate");
			// Passed to wu in the same name=value form used for FullRequest=True and
			// IncludeRetElements.
			if(d(k))
				payment.wu("ExchangeRate=" + k);

			ParseAppliedTo(context, payment);
		}


		protected internal void ExportPayment(RequestContext context,BillPaymentData payment,string message)
		{
			// An empty column set means every column is written, because WritePaymentRow tests
			// columns.l() for 0.
			ExportPaymentFields(context, payment, message, new StringSet<string>());
		}

		protected internal void ExportPaymentFields(RequestContext context,BillPaymentData payment,string message,StringSet<string> columns)
		{
			ExportPaymentOutput(context, payment, message, "", columns);
		}

		/// <summary>
		/// Y and the gih flag are handled before any row is written. An outputitem of exactly
		/// "applyto" (case-sensitive) gives one row per applied-to line. Any other value gives a
		/// single payment row with all lines as indexed values, followed by rows@next and FI.
		/// </summary>
		protected internal void ExportPaymentOutput(RequestContext context,BillPaymentData payment,string message,string nextRows,StringSet<string> columns)
		{
			Y(context, null, payment.mU());

			gih = true;

			var outputItem = context.DZ("outputitem");
			if(!StringHelper2.No(outputItem) && outputItem.Equals("applyto")){
				WriteAppliedTo(context, payment, true, nextRows, columns);
			}else{
				WritePaymentRow(context, payment, columns);
				WriteAppliedTo(context, payment, false, nextRows, columns);
				context.yw("rows@next", nextRows);
				context.FI();
			}
		}
		
		/// <summary>
		/// Columns are selected by QuickBooks element names such as TxnID, and each is written
		/// under its lower-case output name. istobeprinted and paymentmethod are written whatever
		/// the column set holds.
		/// </summary>
		private void WritePaymentRow(RequestContext context,BillPaymentData payment,StringSet<string> columns)
		{
			int cCount = columns.l();
			if(cCount==0 || columns.Contains("TxnID"))
				context.yw("id", payment.ml());
			if(cCount==0 || columns.Contains("RefNumber"))
				context.yw("referencenumber", payment.mn());
			if(cCount==0 || columns.Contains("TxnNumber"))
				context.yw("txnnumber", payment.wu("TransactionNumber"));
			if(cCount==0 || columns.Contains("BillAddress"))
				d(context, "", payment.s());

			// With cCount 0 the amount is written even when empty, because the emptiness test sits
			// inside the columns branch.
			if(cCount==0 || (columns.Contains("Amount") && !StringHelper2.No(payment.m())))
				context.yw("amount", payment.m());
			if(cCount==0 || columns.Contains("Memo"))
				context.yw("memo", payment.d());
			if(cCount==0 || columns.Contains("APAccountRef"))
			{
				context.yw("accountspayableid", payment.l());
				context.yw("accountspayable", payment.n());
			}
			if(cCount==0 || columns.Contains("BankAccountRef"))
			{
				context.yw("bankaccountid", payment.B());
				context.yw("bankaccountname", payment.t());
			}
			if(cCount==0 || columns.Contains("CreditCardAccountRef"))
			{
				context.yw("creditcardid", payment.Y());
				context.yw("creditcardname", payment.q());
			}
			if(cCount==0 || columns.Contains("PayeeEntityRef"))
			{
				context.yw("payeeid", payment.O());
				context.yw("payeename", payment.z());
			}
			context.yw("istobeprinted", payment.v() ? "true": "false");

			if(payment.ms() == 0)
			{
				context.yw("paymentmethod", "Check");
			}else if(payment.ms() == 1)
			{
				context.yw("paymentmethod", "CreditCard");
			}

			if((cCount==0 || columns.Contains("TxnDate")) && !StringHelper2.No(payment.mH()))
				context.yw("date", payment.mH());
			if((cCount==0 || columns.Contains("TimeCreated")) && !StringHelper2.No(payment.wu("TimeCreated")))
				context.yw("timecreated", payment.wu("TimeCreated"));
			if((cCount==0 || columns.Contains("TimeModified")) && !StringHelper2.No(payment.wu("TimeModified")))
				context.yw("timemodified", payment.wu("TimeModified"));
			// && binds tighter than ||, so with cCount 0 exchangerate and amountinhomecurrency are
			// written even when empty, unlike date, timecreated and timemodified.
			if(cCount==0 || columns.Contains("ExchangeRate") && !StringHelper2.No(payment.wu("ExchangeRate")))
				context.yw("exchangerate", payment.wu("ExchangeRate"));
			if(cCount==0 || columns.Contains("AmountInHomeCurrency") && !StringHelper2.No(payment.wu("AmountInHomeCurrency")))
				context.yw("amountinhomecurrency", payment.wu("AmountInHomeCurrency"));


			// The applied-to aggregate is added only when IncludeLineItems reads as true and the
			// payment has at least one line.
			if((cCount==0 || columns.Contains("AppliedToTxnRet")) && StringHelper2.sT(context.DZ("IncludeLineItems"), false) && payment.x()>0)
				context.yw("AppliedToAggregate", VE(payment.mU(), "AppliedToTxnRet"));
			A(context, payment.mU());
		}
		
		/// <summary>
		/// With rowPerItem false, i counts up, so three lines are written at indices 0, 1 and 2 on
		/// one row. With rowPerItem true, each line is written at index 0 and followed by a full
		/// payment row and FI, giving three rows. Amount, balance, credit amount, discount amount
		/// and txn date are skipped when empty; the other fields are always written.
		/// </summary>
		private void WriteAppliedTo(RequestContext context,BillPaymentData payment,bool rowPerItem,string nextRows,StringSet<string> columns)
		{
			int i=-1;
			var k = payment.x();
			for(int j=0 ; j<k ; j++)
			{
				if(rowPerItem)
					i = 0;
				else
					i++;
				
				if(!StringHelper2.No(payment.O(j)))
					context.Xy("appliedtoamount", payment.O(j), i);
				if(!StringHelper2.No(payment.f(j)))
					context.Xy("appliedtobalanceremaining", payment.f(j), i);
				if(!StringHelper2.No(payment.t(j)))
					context.Xy("appliedtocreditamount", payment.t(j), i);
				context.Xy("appliedtocreditmemoid", payment.u(j), i);
				context.Xy("appliedtodiscountaccountid", payment.d(j), i);
				context.Xy("appliedtodiscountaccountname", payment.wS(j), i);
				if(!StringHelper2.No(payment.ww(j)))
					context.Xy("appliedtodiscountamount", payment.ww(j), i);
				context.Xy("appliedtorefid", payment.wl(j), i);
				context.Xy("appliedtoreferencenumber", payment.wb(j), i);
				if(!StringHelper2.No(payment.wQ(j)))
					context.Xy("appliedtotxndate", payment.wQ(j), i);
				context.Xy("appliedtotxntype", payment.wI(j), i);

				if(rowPerItem)
				{
					WritePaymentRow(context, payment, columns);
					context.yw("rows@next", nextRows);
					context.FI();
				}
			}
		}

		protected internal void ApplyCustomFields(RequestContext context,BillPaymentData payment)
		{
			var k = context.DV("customfield_name");
			var hasCustomFields = false;

			// Asks for TxnID, EditSequence and DataExtRet to be returned.
			payment.wu("IncludeRetElements=TxnID,EditSequence,DataExtRet");
			// wN(ml()) is called once before the loop when any custom field names were supplied,
			// and again after it only if at least one non-empty name was set.
			if(k > 0)
				payment.wN(payment.ml());
			for(var j=0; j<k; j++)
			{
				var name = context.yb("customfield_name", j);//dynamic
				if(!StringHelper2.No(name))
				{
					var value = context.yb("customfield_value", j);//dynamic
					// A missing value is stored as an empty string so a named field is still sent.
					value = value==null ? "" : value;
					payment.i(name, value);
					hasCustomFields = true;
				}			
			}
			if(hasCustomFields)
				payment.wN(payment.ml());
		}

}

/// <summary>
/// Adds a bill payment by check: ProcessRequest runs EV, then AddPayment with "check" as the
/// method.
/// </summary>
internal class BillPaymentCheckRequest : BillPaymentBase, IRequestHandler
{	
public void ProcessRequest(RequestContext context)
{
	BillPaymentData payment = new BillPaymentData();
	try
	{
		EV(context, payment);
		AddPayment(context, payment);
	}catch(Exception e){
		throw new ProcessingException(e);
	}
}

public string GetRequestSuffix()
{
	string r = "";
	return r;
}

/// <summary>
/// Same two writetofile paths as AddBill, using mg and Y(payment) to run the request and mm for its
/// text.
/// </summary>
private void AddPayment(RequestContext context,BillPaymentData payment)
{       
	MapPaymentFields(context, payment, "check");
	v(context, "BillPaymentCheckAdd", null);
	if(StringHelper2.No(context.DZ("writetofile")))
	{
		try
		{
			payment.mg();
			Y(payment);
		}catch(Exception e){
			throw new ProcessingException(e);
		}finally{
			// Runs even when mg or Y throws, so the request text reaches v before the wrapped
			// exception propagates.
			v(context, null, payment.mm());
		}
		Y(context, "BillPaymentCheckAdd", null);
		ApplyCustomFields(context, payment);
		ExportPayment(context, payment, "Add BillPayment Success.");
	}else{
		payment.wu("FullRequest=True");
		fd(context, payment.mm());
	}
}

/// <summary>
/// Mode 0 makes ParseAppliedTo clear existing lines and append one per input row, and keeps
/// appliedto_behavior out of the input schema.
/// </summary>
protected internal override int GetOperationMode()
{
	int i=0;
	return i;
}
}

/// <summary>
/// Adds a bill payment by credit card, following the same steps as the check handler with
/// "creditcard" and BillPaymentCreditCardAdd.
/// </summary>
internal class BillPaymentCreditCardRequest : BillPaymentBase, IRequestHandler
{
public void ProcessRequest(RequestContext context)
{	
	BillPaymentData payment = new BillPaymentData();
	try
	{
		EV(context, payment);
		AddPayment(context, payment);
	}catch(Exception e){
		throw new ProcessingException(e);
	}
}

public string GetRequestSuffix()
{
	string r="";
	return r;
}

/// <summary>
/// Mapping uses "creditcard", so ms() is 1 and the reference number and istobeprinted check does
/// not apply.
/// </summary>
private void AddPayment(RequestContext context,BillPaymentData payment)
{
	MapPaymentFields(context, payment, "creditcard");
	v(context, "BillPaymentCreditCardAdd", null);
	if(StringHelper2.No(context.DZ("writetofile")))
	{
		try
		{
			payment.mg();
			Y(payment);
		}catch(Exception e){
			throw new ProcessingException(e);
		}finally{
			v(context, null, payment.mm());
		}
		Y(context, "BillPaymentCreditCardAdd", null);
		ApplyCustomFields(context, payment);
		ExportPayment(context, payment, "Add BillPayment Success.");
	}else{
		payment.wu("FullRequest=True");
		fd(context, payment.mm());
	}
}

/// <summary>
/// Mode 0, as for the check handler: applied-to lines are cleared and appended without behaviors.
/// </summary>
protected internal override int GetOperationMode()
{
	int i=0;
	return i;
}
}
}
