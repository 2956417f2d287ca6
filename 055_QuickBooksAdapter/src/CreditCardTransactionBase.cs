/*
 * Shared base for credit card charges and credits. OnReset adds payee and account references,
 * creates TxnDate and AmountDue, and lays out 22 Fields slots on top of the TransactionBase
 * fields. Updates are refused unless the 6.0 version check passes. The accessors read or write the
 * payee and account list IDs and full names.
 */
using System.Data.SqlTypes;


namespace QuickBooksAdapter
{
	// Abstract intermediary base component for all Credit Card transactions.
	internal abstract class CreditCardTransactionBase : TransactionBase
	{
		internal ReferenceField Payee; // PayeeEntity
		internal ReferenceField Account; // Account

		internal override int GetFirstLineIndex()
		{
			// 16 and 18 are the slots of the expense line holder and ItemLines in Fields.
			int value = 16;
			return value;
		}

		internal override int GetSecondLineIndex()
		{
			int value = 18;
			return value;
		}

		protected internal override void OnReset()
		{
			// TransactionBase.OnReset doesn't touch Fields, so the array can be allocated before
			// it runs; each slot from 0 to 21 is filled below.
			this.Fields = new FieldDescriptor[22];
			this.FieldCount = 22;
			base.OnReset();
			Payee = new ReferenceField(this, "", "Payee", "PayeeEntityRef", 1, 1, 2);
			this.Account = new ReferenceField(this, "", "Account", "AccountRef", 0, 1, 2);
			TxnDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			AmountDue = new DollarAmountField(this, "", "Amount", "Amount", 2, 2, 0);
			this.Fields[0] = this.Id;
			this.Fields[4] = TxnNumber;
			this.Fields[6] = Payee;
			this.Fields[5] = Account;
			this.Fields[10] = RefNumber;
			this.Fields[7] = TxnDate;
			this.Fields[15] = ClearExpenseLinesFlag;
			this.Fields[16] = lineHolder;
			this.Fields[17] = ClearItemLinesFlag;
			this.Fields[18] = ItemLines;
			this.Fields[8] = AmountDue;
			this.Fields[9] = Currency;
			this.Fields[11] = Memo;
			this.Fields[12] = IsTaxIncluded;
			this.Fields[13] = SalesTaxCode;
			this.Fields[1] = TimeCreated;
			this.Fields[2] = TimeModified;
			this.Fields[3] = EditSequence;
			this.Fields[19] = TaxRate;
			this.Fields[20] = ExchangeRateSource;
			this.Fields[21] = ExchangeRateTarget;
			this.Fields[14] = ExchangeRate;
		}

		public CreditCardTransactionBase(object owner) : base(owner)
		{
			// The TransactionBase constructor doesn't call OnReset, so it runs here and the fields
			// exist before the CreditCardCharge or CreditCardCredit constructor returns.
			this.OnReset();
		}

		protected internal override void RejectUpdate()
		{
			// The cast reaches the bool version check rather than TransactionBase.CheckVersion,
			// which assigns RefNumber.
			bool supported = ((QuickBooksSession)this).CheckVersion("6.0");
			if (!supported)
			{
				throw new RequestException(752, "QBXMLVersion must be 6.0 or higher to modify Credit Card transactions.");
			}
		}

		// GetValue functions.

		public string BuildIncludeRetElements()
		{
			// Returns the payee full name; GetMessageFooter returns the payee list ID.
			string value = this.Payee.GetFullName();
			return value;
		}

		public string GetMessageFooter()
		{
			string value = this.Payee.GetListId();
			return value;
		}

		public string GetAccountName()
		{
			string value = this.Account.GetFullName();
			return value;
		}

		public string GetAccountId()
		{
			string value = this.Account.GetListId();
			return value;
		}

		// SetValue functions.
		public void NavigateTo(string value)
		{
			// Sets the payee full name; HasXPathMatch sets the payee list ID.
			this.Payee.SetFullName(value);
		}

		public void HasXPathMatch(string value)
		{
			this.Payee.SetListId(value);
		}

		public void SetAccountName(string value)
		{
			this.Account.SetFullName(value);
		}

		public void IsVersionSupported(string value)
		{
			// Sets the account list ID.
			this.Account.SetListId(value);
		}
	}
}
