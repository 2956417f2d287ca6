/*
 * Holds the fields shared by line-item transactions: IDs, timestamps, edit sequence, number, memo,
 * reference number, tax, currency, and the item and expense line lists. OnReset creates them for
 * derived classes to extend and slot into Fields. Getters and setters wrap those fields, and the
 * clear-lines helpers keep each clear flag consistent with its list. ReadSpecialField maps named
 * options onto the clear flags and onto properties of one item line chosen by index, falling back
 * to the base for any other name.
 */
using System.Data;
using System.Data.SqlTypes;


namespace QuickBooksAdapter
{
	// Abstract intermediary base class for all transaction components that
	// have LineItems.
	internal abstract class TransactionBase : LineItemContainer
	{
		internal StringField Id; // Id
		internal IntField TxnNumber; // TransactionNumber
		internal StringField TimeCreated; // TimeCreated
		internal StringField TimeModified; // TimeModified
		internal StringField EditSequence; // EditSequence
		internal DateField TxnDate; // TransactionDate
		internal StringField Memo; // Memo
		internal DollarAmountField AmountDue; // AmountDue
		internal StringField RefNumber; // RefNumber
		internal BoolField IsTaxIncluded; // IsTaxIncluded
		internal ReferenceField SalesTaxCode; // SalesTaxCode
		internal ValueItemList ItemLines; // LineItems
		internal BoolField ClearItemLinesFlag; // ClearItemLines
		internal BoolField ClearExpenseLinesFlag; // ClearExpenseLines
		internal ReferenceField Currency; // Currency

		/// <summary>
		/// Construction leaves the fields unset; derived constructors call OnReset.
		/// </summary>
		public TransactionBase(object owner) : base(owner)
		{
		}

		/// <summary>
		/// Does not allocate Fields or create TxnDate or AmountDue; derived OnReset overrides call
		/// this first, then create those fields and fill the slots.
		/// </summary>
		protected internal override void OnReset()
		{
			this.Id = new StringField(this, "", "Id", "TxnID", 2, 0, 2);
			TimeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			TimeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			EditSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			TxnNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
			this.RefNumber = new StringField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
			// The item line list accepts both ItemLine and ItemGroupLine entries, along with their
			// Ret forms.
			ItemLines = new ValueItemList(this, "ItemLine", "ItemGroupLine", "ItemLineRet",
				"ItemGroupLineRet", 1, 1, 2);
			lineHolder = new ListField(this, "ExpenseLine", "", "ExpenseLineRet", "", 1, 1, 2);
			Memo = new StringField(this, "", "Memo", "Memo", 1, 1, 2, 4095);
			// TaxRate maps to the Tax1Total element and ExchangeRateSource to Tax2Total, so code
			// working from the field name must use these elements.
			TaxRate = new DollarAmountField(this, "", "Tax1Total", "Tax1Total", 1, 1, 2);
			ExchangeRateSource = new DollarAmountField(this, "", "Tax2Total", "Tax2Total", 1, 1, 2);
			ExchangeRateTarget = new StringField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			ExchangeRate = new DecimalField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			Currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
			TaxRate.W("CA2.0");
			ExchangeRateSource.W("CA2.0");
			ExchangeRateTarget.W("CA2.0");
			TaxRate.t("6.0");
			ExchangeRateSource.t("CA3.0");
			ExchangeRateTarget.t("CA3.0");
			ExchangeRate.W("8.0");
			Currency.W("8.0");
			IsTaxIncluded = new BoolField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
			SalesTaxCode = new ReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			IsTaxIncluded.W("6.0");
			SalesTaxCode.W("6.0");
			IsTaxIncluded.c();
			SalesTaxCode.c();
			Currency.c();
			// Both clear flags start false; ResetItemLines and ResetExpenseLines set them to true
			// while emptying their lists.
			ClearItemLinesFlag = new BoolField(this, false, "ClearItemLines", "ClearItemLines", 2, 1, 2);
			ClearExpenseLinesFlag = new BoolField(this, false, "ClearExpenseLines", "ClearExpenseLines", 2, 1, 2);
		}

		// GetValue functions.

		public string IsAustralianLocale()
		{
			// Returns Id.
			string value = this.Id.GetValue();
			return value;
		}

		public string BuildModRequestClose()
		{
			// Returns TxnDate.
			string value = this.TxnDate.GetValue();
			return value;
		}

		public string IsExtendedLocale()
		{
			// Returns Memo.
			string value = this.Memo.GetValue();
			return value;
		}

		public string RejectWebExport()
		{
			// Returns RefNumber.
			string value = this.RefNumber.GetValue();
			return value;
		}

		public string HasSessionTickets()
		{
			// Returns AmountDue as text.
			string value = this.AmountDue.GetText();
			return value;
		}

		public override ItemList GetLineItems()
		{
			ItemList value = this.ItemLines.GetLines();
			return value;
		}

		public bool GetClearItemLinesFlag()
		{
			bool value = this.ClearItemLinesFlag.GetValue();
			return value;
		}

		public bool IsEnforceMaxLength()
		{
			// Returns ClearExpenseLines.
			bool value = this.ClearExpenseLinesFlag.GetValue();
			return value;
		}


		// SetValue functions.

		public void SetTxnDate(string value)
		{
			this.TxnDate.Assign(value);
		}

		public void SetMemo(string value)
		{
			this.Memo.Assign(value);
		}

		public void CheckVersion(string value)
		{
			// Assigns RefNumber. Because this hides the bool CheckVersion, derived RejectUpdate
			// methods cast to QuickBooksSession to run a version check.
			this.RefNumber.Assign(value);
		}

		public void SetClearItemLinesFlag(bool value)
		{
			this.ClearItemLinesFlag.AssignValue(value);
		}

		public void SetClearExpenseLinesFlag(bool value)
		{
			this.ClearExpenseLinesFlag.AssignValue(value);
		}

		// Support functions.

		// Returns the ClearItemLines flag, or false when there is no line item list.
		public bool IsExporting()
		{
			// Example: with item lines present and ClearItemLines set, this returns true; with no
			// line list it returns false whatever the flag holds.
			if (this.GetLineItems() == null)
			{
				return false;
			}
			return this.GetClearItemLinesFlag();
		}

		// When requested, flags all existing line items for removal and clears
		// the current line item list.
		public void ResetItemLines(bool value)
		{
			// Passing false does nothing, so this never resets the flag to false; true sets the
			// flag before emptying the list.
			if (value && this.GetLineItems() != null)
			{
				this.SetClearItemLinesFlag(true);
				this.GetLineItems().Clear();
			}
		}

		// Returns the ClearExpenseLines flag, or false when there is no expense line list.
		public bool GetLastRequestXml()
		{
			// GetLines is the expense-line counterpart of GetLineItems, and the result is false
			// when it returns null.
			if (this.GetLines() == null)
			{
				return false;
			}
			return this.IsEnforceMaxLength();
		}

		// When requested, flags all existing expense lines for removal and clears
		// the current expense line list.
		public void ResetExpenseLines(bool value)
		{
			// Same rule as ResetItemLines, applied to the expense lines.
			if (value && this.GetLines() != null)
			{
				this.SetClearExpenseLinesFlag(true);
				this.GetLines().Clear();
			}
		}

		// Get* and Set* for compiled fields.
		protected internal override string ReadSpecialField(ConnectionOptions option)
		{
			int index;
			ItemLine line;
			// When option.m() holds, each branch returns a value; otherwise it applies option.n()
			// or option.d() and returns an empty string. Reads of the clear flags return the
			// strings True or False.
			if (option.i("ClearExpenseLinesFlag"))
			{
				if (option.m())
				{
					return this.GetLastRequestXml() ? "True" : "False";
				}
				// Writing true flags and empties the expense lines; writing false is ignored.
				this.ResetExpenseLines(option.n());
				return "";
			}
			if (option.i("ClearItemLinesFlag"))
			{
				if (option.m())
				{
					return this.IsExporting() ? "True" : "False";
				}
				this.ResetItemLines(option.n());
				return "";
			}
			if (option.i("ItemLineLinkToTxnId"))
			{
				// Item-line branches take an index from option.c(). A negative index, or one at or
				// past the line count, returns an empty string without touching any line; for
				// example, index 2 with two lines.
				index = option.c();
				if (index < 0 || index >= this.ItemLines.GetLines().v())
				{
					return "";
				}
				line = (ItemLine)this.ItemLines.GetLines().v(index);
				if (option.m())
				{
					return line.GetLinkToTxnSource();
				}
				line.dk(option.d());
				return "";
			}
			if (option.i("ItemLineLinkToTxnLineId"))
			{
				index = option.c();
				if (index < 0 || index >= this.ItemLines.GetLines().v())
				{
					return "";
				}
				line = (ItemLine)this.ItemLines.GetLines().v(index);
				if (option.m())
				{
					return line.GetLinkToTxnTarget();
				}
				line.dd(option.d());
				return "";
			}
			// Both the ItemLine name and its LineItems alias reach this branch, and the same holds
			// for the branches below.
			if (option.i("ItemLineInventorySiteName") || option.i("LineItems.InventorySiteName"))
			{
				index = option.c();
				if (index < 0 || index >= this.ItemLines.GetLines().v())
				{
					return "";
				}
				line = (ItemLine)this.ItemLines.GetLines().v(index);
				if (option.m())
				{
					return line.GetInventorySiteRefId();
				}
				line.SetPartNumber(option.d());
				return "";
			}
			if (option.i("ItemLineInventorySiteId") || option.i("LineItems.InventorySiteId"))
			{
				index = option.c();
				if (index < 0 || index >= this.ItemLines.GetLines().v())
				{
					return "";
				}
				line = (ItemLine)this.ItemLines.GetLines().v(index);
				if (option.m())
				{
					return line.GetInventorySiteRefName();
				}
				line.u(option.d());
				return "";
			}
			if (option.i("ItemLineInventorySiteLocationName") || option.i("LineItems.InventorySiteLocationName"))
			{
				index = option.c();
				if (index < 0 || index >= this.ItemLines.GetLines().v())
				{
					return "";
				}
				line = (ItemLine)this.ItemLines.GetLines().v(index);
				if (option.m())
				{
					return line.t();
				}
				line.SetMarkupRate(option.d());
				return "";
			}
			if (option.i("ItemLineInventorySiteLocationId") || option.i("LineItems.InventorySiteLocationId"))
			{
				index = option.c();
				if (index < 0 || index >= this.ItemLines.GetLines().v())
				{
					return "";
				}
				line = (ItemLine)this.ItemLines.GetLines().v(index);
				if (option.m())
				{
					return line.GetPartNumber();
				}
				line.i(option.d());
				return "";
			}
			if (option.i("ItemLineSerialNumber") || option.i("LineItems.SerialNumber"))
			{
				index = option.c();
				if (index < 0 || index >= this.ItemLines.GetLines().v())
				{
					return "";
				}
				line = (ItemLine)this.ItemLines.GetLines().v(index);
				if (option.m())
				{
					return line.sm();
				}
				line.dC(option.d());
				return "";
			}
			if (option.i("ItemLineLotNumber") || option.i("LineItems.LotNumber"))
			{
				index = option.c();
				if (index < 0 || index >= this.ItemLines.GetLines().v())
				{
					return "";
				}
				line = (ItemLine)this.ItemLines.GetLines().v(index);
				if (option.m())
				{
					return line.sA();
				}
				line.dM(option.d());
				return "";
			}
			// Names not matched above go to the base class.
			return base.ReadSpecialField(option);
		}
	}
}
