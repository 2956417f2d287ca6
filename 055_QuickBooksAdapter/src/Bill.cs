/*
 * Builds the Bill transaction on top of the vendor base. OnReset first lets VendorTransactionBase
 * and TransactionBase create the shared fields, then adds the Bill-only ones and places all 27
 * into fixed Fields slots. The two line indices point at the expense and item line lists in those
 * slots. Several accessors hide same-named base members and read or write a different field than
 * the base versions do, so which one runs depends on the static type used for the call.
 */
using System.Data;
using System.Data.SqlTypes;


namespace QuickBooksAdapter
{
	// Sealed, concrete Bill component.
	internal sealed class Bill : VendorTransactionBase
	{
		internal DateField DueDate; // DueDate
		internal ReferenceField Terms; // Terms
		internal StringField LinkToTxnId; // LinkToTxnID
		internal BoolField IsPaid; // IsPaid

		internal override string EntityTag()
		{
			string value = "Bill";
			return value;
		}

		/// <summary>
		/// Matches Fields[20], where the expense line holder is stored; GetSecondLineIndex matches
		/// ItemLines at Fields[22].
		/// </summary>
		internal override int GetFirstLineIndex()
		{
			int value = 20;
			return value;
		}

		internal override int GetSecondLineIndex()
		{
			int value = 22;
			return value;
		}

		protected internal override void OnReset()
		{
			// Must run first: the base chain creates Id, TxnDate, Vendor, ApAccount and the other
			// shared fields that are slotted below.
			base.OnReset();
			this.Fields = new FieldDescriptor[27];
			this.FieldCount = 27;
			this.DueDate = new DateField(this, "", "DueDate", "DueDate", 1, 1, 2);
			// AmountDue is created here under the AmountDue element name. IsTaxIncluded and
			// SalesTaxCode below replace the instances TransactionBase.OnReset built, so the slots
			// refer to these new objects.
			AmountDue = new DollarAmountField(this, "", "Amount", "AmountDue", 2, 2, 0);
			LinkToTxnId = new StringField(this, "", "LinkToTxnID", "LinkToTxnID", 1, 2, 2);
			this.Terms = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
			this.IsPaid = new BoolField(this, false, "IsPaid", "IsPaid", 2, 2, 0);
			IsTaxIncluded = new BoolField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
			SalesTaxCode = new ReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			LinkedTxn = new TextItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			LinkToTxnId.W("4.0");
			LinkToTxnId.c();
			// Assignments use explicit indexes, so their order doesn't matter, but every slot from
			// 0 to 26 must be filled to match FieldCount.
			this.Fields[0] = this.Id;
			this.Fields[1] = TimeCreated;
			this.Fields[2] = TimeModified;
			this.Fields[3] = EditSequence;
			this.Fields[4] = TxnNumber;
			this.Fields[5] = Vendor;
			this.Fields[7] = TxnDate;
			this.Fields[6] = ApAccount;
			this.Fields[8] = DueDate;
			this.Fields[9] = AmountDue;
			this.Fields[10] = Currency;
			this.Fields[18] = LinkToTxnId;
			this.Fields[11] = RefNumber;
			this.Fields[12] = Terms;
			this.Fields[13] = Memo;
			this.Fields[14] = IsTaxIncluded;
			this.Fields[15] = SalesTaxCode;
			this.Fields[19] = ClearExpenseLinesFlag;
			this.Fields[20] = lineHolder;
			this.Fields[21] = ClearItemLinesFlag;
			this.Fields[22] = ItemLines;
			this.Fields[23] = LinkedTxn;
			this.Fields[17] = IsPaid;
			this.Fields[24] = TaxRate;
			this.Fields[25] = ExchangeRateSource;
			this.Fields[26] = ExchangeRateTarget;
			this.Fields[16] = ExchangeRate;
		}

		public Bill(object callback, object owner) : base(owner)
		{
			if (callback is BillRet)
			{
				this.Callback = (BillRet)callback;
			}
			// The TransactionBase and VendorTransactionBase constructors don't call OnReset, so
			// the field set is built here after the callback is kept.
			this.OnReset();
		}

		protected internal override void RejectUpdate()
		{
			// The cast reaches the bool version check; without it the call binds to
			// TransactionBase.CheckVersion, which assigns RefNumber and returns nothing.
			bool supported = ((QuickBooksSession)this).CheckVersion("3.0");
			if (!supported)
			{
				throw new RequestException(752, "QBXMLVersion must be 3.0 or higher to modify bills.");
			}
		}

		// GetValue functions.

		public string BuildAddRequestClose()
		{
			// Returns the DueDate value.
			string value = this.DueDate.GetValue();
			return value;
		}

		public string IsDebugTrace()
		{
			// Returns the Terms list ID.
			string value = this.Terms.GetListId();
			return value;
		}

		public string GetTermsName()
		{
			string value = this.Terms.GetFullName();
			return value;
		}

		public bool HasSessionTickets()
		{
			// Returns IsPaid; this hides TransactionBase.HasSessionTickets, which returns the
			// AmountDue text.
			bool value = this.IsPaid.GetValue();
			return value;
		}

		public string BuildIncludeRetElements()
		{
			// Returns LinkToTxnID, hiding the VendorTransactionBase version that returns the AP
			// account full name.
			string value = this.LinkToTxnId.GetValue();
			return value;
		}

		public ItemList RejectWebExport()
		{
			// Returns the LinkedTxn lines, hiding TransactionBase.RejectWebExport, which returns
			// RefNumber.
			ItemList value = this.LinkedTxn.GetLines();
			return value;
		}

		// SetValue functions.

		public void IsVersionSupported(string value)
		{
			// Assigns DueDate.
			this.DueDate.Assign(value);
		}

		public void SetApAccountId(string value)
		{
			// Sets the Terms list ID; calls typed as VendorTransactionBase set the AP account list
			// ID instead.
			this.Terms.SetListId(value);
		}

		public void SetTermsName(string value)
		{
			this.Terms.SetFullName(value);
		}

		public void SetMemo(string value)
		{
			// Assigns LinkToTxnID; this hides VendorTransactionBase.SetMemo, which writes the AP
			// account full name.
			this.LinkToTxnId.Assign(value);
		}
	}
}
