/*
 * Represents one receive-payment transaction as 20 field descriptors, which OnReset creates and
 * places in the inherited Fields array, with accessors that read or set single fields.
 * SetAutoApply validates AutoApply, and the AutoApplyHandler in slot 18 reads it when writing XML.
 * BuildFieldXml rejects mode 0 when neither AutoApply nor any applied-to transaction is set.
 * ReadSpecialField routes credit card, applied-to and home-currency options, OnAfterParse lets
 * AppliedToTxns read the parser before the base step, and RejectUpdate throws 752 when
 * base.CheckVersion("6.0") fails.
 */
using System;

namespace QuickBooksAdapter
{
	internal sealed class ReceivePaymentRequest : TransactionRecord
	{
		internal StringField TransactionId = null;

		internal IntField TransactionNumber = null;

		internal StringField TimeCreated = null;

		internal StringField TimeModified = null;

		internal StringField EditSequence = null;

		internal ReferenceField Customer = null;

		internal ReferenceField ArAccount = null;

		internal DateField TransactionDate = null;

		internal StringField RefNumber = null;

		internal DollarAmountField Amount = null;

		internal ReferenceField PaymentMethod = null;

		internal StringField Memo = null;

		internal ReferenceField DepositToAccount = null;

		internal DollarAmountField UnusedPayment = null;

		internal DollarAmountField UnusedCredits = null;

		internal AutoApplyHandler AutoApplyHandler = null;

		internal RefItemList AppliedToTxns = null;

		internal CreditCardTxn CreditCardTxnInfo = null;

		internal ReferenceField Currency = null;

		/// <summary>
		/// Holds a value from 0 to 3. OnReset sets it to 2, which AutoApplyHandler writes as
		/// &lt;IsAutoApply&gt;1&lt;/IsAutoApply&gt;.
		/// </summary>
		internal int AutoApply;

		internal override string EntityTag()
		{
			return "ReceivePayment";
		}

		internal override int GetFirstLineIndex()
		{
			return -1;
		}

		internal override int GetSecondLineIndex()
		{
			return -1;
		}

		protected internal override void OnReset()
		{
			// Fields are assigned below out of slot order, but each of slots 0 to 19 is filled
			// exactly once. ExchangeRate is an inherited field and is stored in slot 11.
			this.Fields = new FieldDescriptor[20];
			this.FieldCount = 20;
			this.TransactionId = new StringField(this, "", "Id", "TxnID", 2, 0, 0);
			this.TransactionNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
			this.RefNumber = new StringField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
			this.TransactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			this.TimeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			this.TimeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			this.EditSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 0, 16);
			this.Customer = new ReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
			this.ArAccount = new ReferenceField(this, "", "ARAccount", "ARAccountRef", 1, 1, 2);
			this.PaymentMethod = new ReferenceField(this, "", "PaymentMethod", "PaymentMethodRef", 1, 1, 2);
			this.Memo = new StringField(this, "", "Memo", "Memo", 1, 1, 2, 4095);
			this.DepositToAccount = new ReferenceField(this, "", "DepositToAccount", "DepositToAccountRef", 1, 1, 2);
			this.Amount = new DollarAmountField(this, "", "Amount", "TotalAmount", 1, 1, 2);
			this.UnusedPayment = new DollarAmountField(this, "", "UnusedPayment", "UnusedPayment", 2, 2, 0);
			this.UnusedCredits = new DollarAmountField(this, "", "UnusedCredits", "UnusedCredits", 2, 2, 0);
			this.CreditCardTxnInfo = new CreditCardTxn(this, "CreditCardTxnInfo", "CreditCardTxnInfo", 1, 2, 2);
			this.AppliedToTxns = new RefItemList(this, "AppliedToTxn", "", "AppliedToTxnRet", "", 1, 1, 2);
			this.Currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
			this.ExchangeRate = new DecimalField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			this.CreditCardTxnInfo.W("4.1");
			this.CreditCardTxnInfo.c();
			this.CreditCardTxnInfo.n("EXCLUDE");
			// The handler keeps this request and reads AutoApply only when it builds XML, so it
			// sees the value current at that moment.
			this.AutoApplyHandler = new AutoApplyHandler(this);
			this.Currency.W("8.0");
			this.Currency.c();
			this.ExchangeRate.W("8.0");
			this.AutoApply = 2;
			this.Fields[0] = this.TransactionId;
			this.Fields[1] = this.TimeCreated;
			this.Fields[2] = this.TimeModified;
			this.Fields[3] = this.EditSequence;
			this.Fields[4] = this.TransactionNumber;
			this.Fields[8] = this.RefNumber;
			this.Fields[7] = this.TransactionDate;
			this.Fields[9] = this.Amount;
			this.Fields[10] = this.Currency;
			this.Fields[15] = this.UnusedPayment;
			this.Fields[16] = this.UnusedCredits;
			this.Fields[14] = this.DepositToAccount;
			this.Fields[6] = this.ArAccount;
			this.Fields[12] = this.PaymentMethod;
			this.Fields[5] = this.Customer;
			this.Fields[11] = this.ExchangeRate;
			this.Fields[13] = this.Memo;
			this.Fields[18] = this.AutoApplyHandler;
			this.Fields[19] = this.AppliedToTxns;
			this.Fields[17] = this.CreditCardTxnInfo;
		}

		public ReceivePaymentRequest(object callback, object owner) : base(owner)
		{
			if (callback is jw)
			{
				this.Callback = (jw)callback;
			}
			// OnReset must run here, because every accessor dereferences a field object that it
			// creates.
			this.OnReset();
		}

		/// <summary>
		/// Returns the raw AutoApply value, which BuildFieldXml checks.
		/// </summary>
		public int CreateRequestXml()
		{
			return this.AutoApply;
		}

		public void SetAutoApply(int value)
		{
			// Only 0 to 3 are stored, so 4 throws 104. A value of 0 is accepted here but later
			// makes BuildAutoApplyXml throw 201.
			switch (value)
			{
			case 0:
			case 1:
			case 2:
			case 3:
				this.AutoApply = value;
				return;
			default:
				throw new RequestException(104, "Bad value for enumerated field AutoApply.");
			}
		}

		public string IsExporting()
		{
			return this.TransactionId.GetValue();
		}

		public string BuildIncludeRetElements()
		{
			return this.RefNumber.GetValue();
		}

		public string BuildAddRequestClose()
		{
			return this.TransactionDate.GetValue();
		}

		/// <summary>
		/// Customer, ARAccount, DepositToAccount and PaymentMethod each have one getter returning
		/// GetFullName and one returning GetListId. The setters below pair the same way with
		/// SetFullName and SetListId.
		/// </summary>
		public string GetCustomerId()
		{
			return this.Customer.GetFullName();
		}

		public string GetRootElementName()
		{
			return this.Customer.GetListId();
		}

		public string IsAustralianLocale()
		{
			return this.ArAccount.GetFullName();
		}

		public string GetArAccountName()
		{
			return this.ArAccount.GetListId();
		}

		public string IsExtendedLocale()
		{
			return this.Memo.GetValue();
		}

		/// <summary>
		/// Amount and UnusedPayment are read as text from their DollarAmountField, while SetAmount
		/// parses its string through ParseDollarAmount.
		/// </summary>
		public string GetMessageFooter()
		{
			return this.Amount.GetText();
		}

		public string GetDepositToAccountId()
		{
			return this.DepositToAccount.GetFullName();
		}

		public string GetDepositToAccountName()
		{
			return this.DepositToAccount.GetListId();
		}

		public string BuildModRequestOpen()
		{
			return this.PaymentMethod.GetFullName();
		}

		public string IsDebugTrace()
		{
			return this.PaymentMethod.GetListId();
		}

		public string BuildModRequestClose()
		{
			return this.UnusedPayment.GetText();
		}

		public string GetCreditCardTxnInfoXml()
		{
			return this.CreditCardTxnInfo.Mk();
		}

		public ItemList GetAppliedToTxns()
		{
			return this.AppliedToTxns.l();
		}

		/// <summary>
		/// RefNumber and TransactionDate are set through SetLimitedValue, while Memo is set through
		/// Assign.
		/// </summary>
		public void NavigateTo(string value)
		{
			this.RefNumber.SetLimitedValue(value);
		}

		public void CheckVersion(string value)
		{
			this.TransactionDate.SetLimitedValue(value);
		}

		public void ParseDataExt(string value)
		{
			this.Customer.SetFullName(value);
		}

		public void SetCustomerName(string value)
		{
			this.Customer.SetListId(value);
		}

		public void SetArAccountId(string value)
		{
			this.ArAccount.SetFullName(value);
		}

		public void SetArAccountName(string value)
		{
			this.ArAccount.SetListId(value);
		}

		public void SendGetById(string value)
		{
			this.Memo.Assign(value);
		}

		public void SetAmount(string value)
		{
			this.Amount.ParseDollarAmount(value);
		}

		public void SetDepositToAccountId(string value)
		{
			this.DepositToAccount.SetFullName(value);
		}

		public void StripEnvelope(string value)
		{
			this.DepositToAccount.SetListId(value);
		}

		public void SetPaymentMethodId(string value)
		{
			this.PaymentMethod.SetFullName(value);
		}

		public void SetPaymentMethodName(string value)
		{
			this.PaymentMethod.SetListId(value);
		}

		public void SetCreditCardTxnInfo(string value)
		{
			this.CreditCardTxnInfo.ParseXml(value);
		}

		protected internal override string ReadSpecialField(ConnectionOptions options)
		{
			// Both option names read or replace the whole CreditCardTxnInfo aggregate as XML.
			if (options.i("CreditCardTxnInfo") || options.i("CCAggregate"))
			{
				if (options.m())
				{
					return this.GetCreditCardTxnInfoXml();
				}
				this.SetCreditCardTxnInfo(options.d());
			}
			else if (options.i().StartsWith("CreditCardTxnInfo/CreditCardTxnInputInfo/"))
			{
				if (options.m())
				{
					// 41 and 42 are the lengths of the "CreditCardTxnInfo/CreditCardTxnInputInfo/"
					// and "CreditCardTxnInfo/CreditCardTxnResultInfo/" prefixes.
					return this.CreditCardTxnInfo.t(StringUtil.xv(options.i(), 41));
				}
				this.CreditCardTxnInfo.g(StringUtil.xv(options.i(), 41), options.d());
			}
			else if (options.i().StartsWith("CreditCardTxnInfo/CreditCardTxnResultInfo/"))
			{
				if (options.m())
				{
					return this.CreditCardTxnInfo.t(StringUtil.xv(options.i(), 42));
				}
				this.CreditCardTxnInfo.g(StringUtil.xv(options.i(), 42), options.d());
			}
			else if (options.i("TotalAmountInHomeCurrency") && options.m())
			{
				// TotalAmountInHomeCurrency is answered only on a read, from the inherited
				// FieldNames and FieldValues lists, with "" when absent. A write falls through the
				// later branches to the base handler.
				int index = FieldNames.IndexOf(options.i());
				if (index != -1)
				{
					return (string)FieldValues.q(index);
				}
				return "";
			}
			else if (options.i("AppliedToAggregate"))
			{
				int index = options.c();
				// An index outside the AppliedToTxns list returns "" for reads and writes alike,
				// so a write to index 2 of a two-entry list changes nothing.
				if (index < 0 || index >= this.AppliedToTxns.l().v())
				{
					return "";
				}
				AppliedToTransaction applied = (AppliedToTransaction)this.AppliedToTxns.l().v(index);
				if (options.m())
				{
					return applied.Mk();
				}
				applied.SetRawXml(options.d());
			}
			else
			{
				return base.ReadSpecialField(options);
			}
			// Every write handled above returns "".
			return "";
		}

		protected internal override void OnAfterParse(QbXmlParser parser)
		{
			// AppliedToTxns reads the parser before the base parse step runs.
			this.AppliedToTxns.l(parser);
			base.OnAfterParse(parser);
		}

		protected internal override void RejectUpdate()
		{
			// The base. prefix is needed, because without it the call would bind to this class's
			// CheckVersion, which sets TransactionDate and returns nothing.
			if (!base.CheckVersion("6.0"))
			{
				throw new RequestException(752, "QBXMLVersion must be 6.0 or higher to modify Received Payments.");
			}
		}

		protected internal override string BuildFieldXml(int mode)
		{
			// In mode 0, an AutoApply of 0 with GetAppliedToTxns().v() equal to 0 throws 201
			// before any field XML is built.
			if (mode == 0 && this.CreateRequestXml() == 0 && this.GetAppliedToTxns().v() == 0)
			{
				throw new RequestException(201, "You must specify either the AutoApply property, or individual transactions in the ApplyTo array properties.");
			}
			string result = base.BuildFieldXml(mode);
			return result;
		}
	}
}
