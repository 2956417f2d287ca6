/*
 * Models a bill payment made either by check or by credit card, chosen by paymentMethod (0 check,
 * 1 credit card), which also picks the BillPaymentCheck or BillPaymentCreditCard entity tag.
 * OnReset builds all twenty fields in a fixed slot order and ends by selecting the check method.
 * SetPaymentMethod reconfigures the bank account, credit card account, RefNumber and IsToBePrinted
 * fields per method. SendAdd, RejectUpdate and ThrowSpecialUsage enforce the check-only rules
 * tying IsToBePrinted to RefNumber, and ReadSpecialField exposes applied-to aggregates by index.
 */
using System;
using System.Data;
using System.Data.SqlTypes;


namespace QuickBooksAdapter
{
	// Sealed, concrete BillPayment component.
	internal sealed class BillPayment : TransactionRecord
	{
		private StringField txnId; // Id
		private StringField timeCreated; // TimeCreated
		private StringField timeModified; // TimeModified
		private StringField editSequence; // EditSequence
		private IntField txnNumber; // TransactionNumber
		private ReferenceField payeeEntity; // PayeeEntity
		private ReferenceField apAccount; // APAccount
		private ReferenceField creditCardAccount; // CreditCardAccount
		private DateField txnDate; // TransactionDate
		private ReferenceField bankAccount; // BankAccount
		private DollarAmountField amount; // Amount
		private ReferenceField currency; // Currency
		private DollarAmountField amountInHomeCurrency; // AmountInHomeCurrency
		private BoolField isToBePrinted; // IsToBePrinted
		private StringField refNumber; // RefNumber
		private StringField memo; // Memo
		private RefItemList appliedToTxns; // AppliedToTxn
		private int paymentMethod; // PaymentMethod
		private Address address; // Address
		private Address addressBlock; // AddressBlock
		/// <summary>
		/// Slot of isToBePrinted in Fields, set during OnReset (14 with the order used there) and
		/// compared in ThrowSpecialUsage; it is -1 until OnReset runs.
		/// </summary>
		private int isToBePrintedIndex = -1;

		public BillPayment(object callback, object owner) : base(owner)
		{
			if (callback is BillPaymentRet)
			{
				this.Callback = (BillPaymentRet)callback;
			}
			this.OnReset();
		}

		internal override string EntityTag()
		{
			// Example: paymentMethod 0 gives BillPaymentCheck, and 1 gives BillPaymentCreditCard.
			string value = "BillPayment" + (this.GetMessageFooter() == 0 ? "Check" : "CreditCard");
			return value;
		}

		internal override int GetFirstLineIndex()
		{
			// Both indices are -1 because no line item lists are placed in this component's
			// Fields.
			int value = -1;
			return value;
		}

		internal override int GetSecondLineIndex()
		{
			int value = -1;
			return value;
		}

		protected internal override void OnReset()
		{
			// No base OnReset runs here; every field, including ExchangeRate, is created in this
			// method.
			this.Fields = new FieldDescriptor[20];
			this.FieldCount = 20;
			// Id
			this.txnId = new StringField(this, "", "Id", "TxnID", 2, 0, 0);
			// TimeCreated
			this.timeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			// TimeModified
			this.timeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			// EditSequence
			this.editSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 0);
			// TransactionNumber
			this.txnNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
			// PayeeEntity
			this.payeeEntity = new ReferenceField(this, "", "PayeeEntity", "PayeeEntityRef", 0, 2, 2);
			// APAccount
			this.apAccount = new ReferenceField(this, "", "APAccount", "APAccountRef", 1, 2, 2);
			// TransactionDate
			this.txnDate = new DateField(this, "", "TxnDate", "TxnDate", 1, 1, 2);
			// BankAccount
			this.bankAccount = new ReferenceField(this, "", "BankAccount", "BankAccountRef", 0, 1, 0);
			// CreditCardAccount
			this.creditCardAccount = new ReferenceField(this, "", "CreditCardAccount", "CreditCardAccountRef", 0, 2, 2);
			// Amount
			this.amount = new DollarAmountField(this, "", "Amount", "Amount", 2, 1, 2);
			// Currency
			this.currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
			// AmountInHomeCurrency
			this.amountInHomeCurrency = new DollarAmountField(this, "", "AmountInHomeCurrency", "AmountInHomeCurrency", 1, 1, 0);
			// ExchangeRate
			this.ExchangeRate = new DecimalField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			// IsToBePrinted
			this.isToBePrinted = new BoolField(this, false, "IsToBePrinted", "IsToBePrinted", 1, 3, 2);
			// RefNumber
			this.refNumber = new StringField(this, "", "RefNumber", "RefNumber", 1, 1, 2);
			// Memo
			this.memo = new StringField(this, "", "Memo", "Memo", 1, 1, 2);
			// Address
			this.address = new Address(this, "", "Address", "Address", 2, 2, 0);
			// AddressBlock
			this.addressBlock = new Address(this, "", "AddressBlock", "AddressBlock", 2, 2, 0);
			// AppliedToTxn
			this.appliedToTxns = new RefItemList(this, "AppliedToTxn", "", "AppliedToTxnRet", "", 0, 1, 2);

			this.addressBlock.XX(true);
			// Version info
			this.ExchangeRate.W("8.0");
			this.currency.W("8.0");
			this.currency.c();
			this.amountInHomeCurrency.W("8.0");

			// FieldCount was set to 20 above and is reset to 0 so the post-increments below place
			// the fields in order; it ends at 20 again, matching the array length.
			this.FieldCount = 0;
			Fields[this.FieldCount++] = this.txnId;
			Fields[this.FieldCount++] = this.timeCreated;
			Fields[this.FieldCount++] = this.timeModified;
			Fields[this.FieldCount++] = this.editSequence;
			Fields[this.FieldCount++] = this.txnNumber;
			Fields[this.FieldCount++] = this.payeeEntity;
			Fields[this.FieldCount++] = this.apAccount;
			Fields[this.FieldCount++] = this.txnDate;
			Fields[this.FieldCount++] = this.bankAccount;
			Fields[this.FieldCount++] = this.creditCardAccount;
			Fields[this.FieldCount++] = this.amount;
			Fields[this.FieldCount++] = this.currency;
			Fields[this.FieldCount++] = this.amountInHomeCurrency;
			Fields[this.FieldCount++] = this.ExchangeRate;
			Fields[this.FieldCount++] = this.isToBePrinted;
			// Records the slot just filled (14) for ThrowSpecialUsage.
			this.isToBePrintedIndex = this.FieldCount - 1;
			Fields[this.FieldCount++] = this.refNumber;
			Fields[this.FieldCount++] = this.memo;
			Fields[this.FieldCount++] = this.appliedToTxns;
			Fields[this.FieldCount++] = this.address;
			Fields[this.FieldCount++] = this.addressBlock;
			// Selecting the check method last applies its per-field settings to the freshly built
			// fields, so it must follow their creation.
			this.SetPaymentMethod(0);
		}

		protected internal override void RejectUpdate()
		{
			// Updates need both a passing 6.0 version check and the check method; credit card
			// payments are refused with 421 even when the version passes.
			bool supported = this.CheckVersion("6.0");
			if (!supported)
			{
				throw new RequestException(752, "QBXMLVersion must be 6.0 or higher to modify BillPayments.");
			}
			bool isCheck = this.GetMessageFooter() == 0;
			if (!isCheck)
			{
				throw new RequestException(421, "Updates are only allowed for the 'Check' PaymentMethod.");
			}
		}

		public override void SetQbxmlVersion(string version)
		{
			// Versions below 2.0 are refused before the base stores anything.
			bool supported = QuickBooksSession.CompareVersions(version, "2.0");
			if (!supported)
			{
				throw new RequestException(752, "The BillPayment component requires that QBXMLVersion be 2.0 or higher.");
			}
			base.SetQbxmlVersion(version);
		}

		public override void SendAdd()
		{
			// Only check payments need IsToBePrinted or RefNumber modified before an add; credit
			// card payments go straight to the base.
			if (this.GetMessageFooter() == 0)
			{
				bool hasPrintInfo = this.isToBePrinted.IsModified() || this.refNumber.IsModified();
				if (!hasPrintInfo)
				{
					throw new RequestException(201, "You must set IsToBePrinted or RefNumber when adding Bill Payment Check transactions.");
				}
			}
			base.SendAdd();
		}

		protected internal override int ThrowSpecialUsage(int index, int usage)
		{
			int result;
			// For the IsToBePrinted slot only, usage 1 with RefNumber modified gives 2, and any
			// other combination gives 1 (for example, usage 2 gives 1). Every other slot defers to
			// the base.
			if (index == this.isToBePrintedIndex)
			{
				if (usage == 1 && this.refNumber.IsModified())
				{
					result = 2;
				}
				else
				{
					result = 1;
				}
			}
			else
			{
				result = base.ThrowSpecialUsage(index, usage);
			}
			return result;
		}

		// GetValue functions.

		public int GetMessageFooter()
		{
			// Returns paymentMethod: 0 for check, 1 for credit card.
			int value = this.paymentMethod;
			return value;
		}

		public string GetLastRequestXml()
		{
			// Returns the transaction ID.
			string value = this.txnId.GetValue();
			return value;
		}

		public string IsEnforceMaxLength()
		{
			// Returns the AP account list ID.
			string value = this.apAccount.GetListId();
			return value;
		}

		public string GetApAccountName()
		{
			string value = this.apAccount.GetFullName();
			return value;
		}

		public string BuildModRequestClose()
		{
			// Returns the bank account list ID.
			string value = this.bankAccount.GetListId();
			return value;
		}

		public string IsAustralianLocale()
		{
			// Returns the bank account full name.
			string value = this.bankAccount.GetFullName();
			return value;
		}

		public string GetCreditCardAccountId()
		{
			string value = this.creditCardAccount.GetListId();
			return value;
		}

		public string GetCreditCardAccountName()
		{
			string value = this.creditCardAccount.GetFullName();
			return value;
		}

		public bool GetIsToBePrinted()
		{
			bool value = this.isToBePrinted.GetValue();
			return value;
		}

		public string GetMemo()
		{
			string value = this.memo.GetValue();
			return value;
		}

		public string HasSessionTickets()
		{
			// Returns the payee list ID.
			string value = this.payeeEntity.GetListId();
			return value;
		}

		public string GetPayeeEntityName()
		{
			string value = this.payeeEntity.GetFullName();
			return value;
		}

		public string GetRefNumber()
		{
			string value = this.refNumber.GetValue();
			return value;
		}

		public string GetTxnDate()
		{
			string value = this.txnDate.GetValue();
			return value;
		}

		public string GetAmount()
		{
			// Amount and AmountInHomeCurrency are returned through GetText, not GetValue.
			string value = this.amount.GetText();
			return value;
		}

		public string GetAddress()
		{
			string value = this.address.wl();
			return value;
		}

		public string GetAmountInHomeCurrency()
		{
			string value = this.amountInHomeCurrency.GetText();
			return value;
		}

		// SetValue functions.

		public void SetApAccountId(string value)
		{
			this.apAccount.SetListId(value);
		}

		public void SetApAccountName(string value)
		{
			this.apAccount.SetFullName(value);
		}

		public void SetBankAccountId(string value)
		{
			this.bankAccount.SetListId(value);
		}

		public void SetBankAccountName(string value)
		{
			this.bankAccount.SetFullName(value);
		}

		public void GetCustomField(string value)
		{
			// Sets the credit card account list ID.
			this.creditCardAccount.SetListId(value);
		}

		public void IsVersionSupported(string value)
		{
			// Sets the credit card account full name.
			this.creditCardAccount.SetFullName(value);
		}

		public void StartRemoteConnector(bool value)
		{
			// For check payments, setting IsToBePrinted also passes RefNumber's original value
			// back through ParseValue. FindFieldIndex does the matching step the other way,
			// clearing IsToBePrinted's modified mark when a RefNumber is set.
			this.isToBePrinted.AssignValue(value);
			if (this.paymentMethod == 0)
			{
				this.refNumber.ParseValue(this.refNumber.GetOriginalValue());
			}
		}

		public void SetMemo(string value)
		{
			this.memo.SetLimitedValue(value);
		}

		public void SendGetById(string value)
		{
			// Sets the payee list ID.
			this.payeeEntity.SetListId(value);
		}

		public void SetPayeeEntityName(string value)
		{
			this.payeeEntity.SetFullName(value);
		}

		public void FindFieldIndex(string value)
		{
			// Sets RefNumber; see StartRemoteConnector for the paired IsToBePrinted handling on
			// check payments.
			this.refNumber.SetLimitedValue(value);
			if (this.paymentMethod == 0)
			{
				this.isToBePrinted.ClearModified();
			}
		}

		public void SetTxnDate(string value)
		{
			this.txnDate.SetLimitedValue(value);
		}

		public void SetPaymentMethod(int value)
		{
			// Check (0) and credit card (1) pass opposite settings to v for the bank account,
			// credit card account, RefNumber and IsToBePrinted. Any other value throws 104 before
			// paymentMethod changes, so the previous method stays in force.
			if (value == 0)
			{
				this.bankAccount.v(0);
				this.creditCardAccount.v(2);
				this.refNumber.v(1);
				this.isToBePrinted.v(1);
			}
			else
			{
				if (value == 1)
				{
					this.bankAccount.v(2);
					this.creditCardAccount.v(0);
					this.refNumber.v(0);
					this.isToBePrinted.v(2);
				}
				else
				{
					throw new RequestException(104, "Invalid value for PaymentMethod.");
				}
			}
			this.paymentMethod = value;
		}

		public ItemList GetAppliedToTxns()
		{
			ItemList value = this.appliedToTxns.GetLines();
			return value;
		}

		protected internal override void OnAfterParse(QbXmlParser parser)
		{
			this.appliedToTxns.l(parser);
			base.OnAfterParse(parser);
		}

		// Get* and Set* for compiled fields.
		protected internal override string ReadSpecialField(ConnectionOptions option)
		{
			// AppliedToAggregate picks one applied-to entry by the index from option.c(). A
			// negative or too-large index returns an empty string and changes nothing; for
			// example, index 3 with three entries.
			if (option.i("AppliedToAggregate"))
			{
				int index = option.c();
				if (index < 0 || index >= this.appliedToTxns.GetLines().v())
				{
					return "";
				}
				AppliedToTransaction applied = (AppliedToTransaction)this.appliedToTxns.GetLines().v(index);
				// When option.m() holds, the entry's Mk() text is returned; otherwise option.d()
				// is stored as its raw XML and an empty string is returned.
				if (option.m())
				{
					return applied.Mk();
				}
				applied.SetRawXml(option.d());
				return "";
			}
			// AmountInHomeCurrency is handled here only when option.m() holds; other cases fall
			// through to the base.
			if (option.i("AmountInHomeCurrency") && option.m())
			{
				return this.GetAmountInHomeCurrency();
			}
			return base.ReadSpecialField(option);
		}
	}
}
