/*
 * Builds the Check transaction on the shared TransactionBase fields, adding a payee, an account,
 * an address, a printing flag, its own tax fields and a nested ApplyCheckToTxn. OnReset places 25
 * fields into fixed slots. ReadSpecialField routes ApplyCheckToTxnId and ApplyCheckToTxnAmount to
 * the nested component. Several accessors hide same-named TransactionBase members and touch
 * different fields, so results depend on the static type of the call.
 */
using System;
using System.Data;
using System.Data.SqlTypes;

using System.Runtime.InteropServices;

namespace QuickBooksAdapter
{
	using Marshal = System.Runtime.InteropServices.Marshal;

	// Sealed, concrete Check component.
	internal sealed class Check : TransactionBase
	{
		internal ReferenceField Payee; // Payee
		internal ReferenceField Account; // Account
		internal Address Address; // Address
		internal BoolField IsToBePrinted; // IsToBePrinted
		internal BoolField IsTaxIncluded2; // IsTaxIncluded
		internal ReferenceField SalesTaxCode2; // SalesTaxCode
		internal ApplyCheckToTxn ApplyCheck; // ApplyCheckToTxn

		internal override string EntityTag()
		{
			string value = "Check";
			return value;
		}

		internal override int GetFirstLineIndex()
		{
			// 19 and 21 are the slots that hold the expense line holder and ItemLines in Fields.
			int value = 19;
			return value;
		}

		internal override int GetSecondLineIndex()
		{
			int value = 21;
			return value;
		}


		protected internal override void OnReset()
		{
			// The base creates Id, Memo, RefNumber, the line lists and the other shared fields
			// used in the slots below.
			base.OnReset();
			this.Fields = new FieldDescriptor[25];
			this.FieldCount = 25;
			// Payee
			Payee = new ReferenceField(this, "", "Payee", "PayeeEntityRef", 1, 1, 2);
			// Account
			this.Account = new ReferenceField(this, "", "Account", "AccountRef", 0, 1, 2);
			// AmountDue and TxnDate are created here because TransactionBase.OnReset leaves them
			// to derived classes; AmountDue uses the Amount element.
			AmountDue = new DollarAmountField(this, "", "Amount", "Amount", 2, 2, 0);
			// Address
			this.Address = new Address(this, "", "Address", "Address", 1, 1, 2);
			// IsToBePrinted
			this.IsToBePrinted = new BoolField(this, false, "IsToBePrinted", "IsToBePrinted", 1, 1, 2);
			// TransactionDate
			TxnDate = new DateField(this, "", "TransactionDate", "TxnDate", 0, 1, 2);
			// SalesTaxCode
			this.SalesTaxCode2 = new ReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			// IsTaxIncluded
			this.IsTaxIncluded2 = new BoolField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
			// ApplyCheckToTxn
			this.ApplyCheck = new ApplyCheckToTxn(this, "ApplyCheckToTxn", "ApplyCheckToTxn", 1, 1, 2);
			// Version info
			this.IsTaxIncluded2.W("6.0");
			this.SalesTaxCode2.W("6.0");
			this.ApplyCheck.W("7.0");
			this.Address.c();
			this.SalesTaxCode2.c();
			this.IsTaxIncluded2.c();
			this.ApplyCheck.c();

			// IsTaxIncluded2 and SalesTaxCode2 take slots 14 and 15, and the IsTaxIncluded and
			// SalesTaxCode fields that TransactionBase builds are not placed in Fields. Each slot
			// from 0 to 24 is filled by explicit index.
			this.Fields[0] = this.Id;
			this.Fields[1] = TimeCreated;
			this.Fields[2] = TimeModified;
			this.Fields[3] = EditSequence;
			this.Fields[4] = TxnNumber;
			this.Fields[6] = Payee;
			this.Fields[8] = TxnDate;
			this.Fields[5] = this.Account;
			this.Fields[9] = AmountDue;
			this.Fields[10] = Currency;
			this.Fields[18] = ClearExpenseLinesFlag;
			this.Fields[19] = lineHolder;
			this.Fields[20] = ClearItemLinesFlag;
			this.Fields[21] = ItemLines;
			this.Fields[12] = this.Address;
			this.Fields[11] = Memo;
			this.Fields[7] = RefNumber;
			this.Fields[14] = this.IsTaxIncluded2;
			this.Fields[15] = this.SalesTaxCode2;
			this.Fields[13] = this.IsToBePrinted;
			this.Fields[22] = TaxRate;
			this.Fields[23] = ExchangeRateSource;
			this.Fields[24] = ExchangeRateTarget;
			this.Fields[16] = ExchangeRate;
			this.Fields[17] = this.ApplyCheck;
		}

		protected internal override void RejectUpdate()
		{
			// The cast reaches the bool version check rather than TransactionBase.CheckVersion,
			// which assigns RefNumber.
			bool supported = ((QuickBooksSession)this).CheckVersion("6.0");
			if (!supported)
			{
				throw new RequestException(752, "QBXMLVersion must be 6.0 or higher to modify Checks.");
			}
		}

		public Check(object callback, object owner) : base(owner)
		{
			if (callback is CheckRet)
			{
				this.Callback = (CheckRet)callback;
			}
			this.OnReset();
		}

		// GetValue functions.

		public string IsAustralianLocale()
		{
			// Returns the payee full name, hiding TransactionBase.IsAustralianLocale, which
			// returns Id.
			string value = this.Payee.GetFullName();
			return value;
		}

		public string BuildModRequestClose()
		{
			// Returns the payee list ID; the TransactionBase version returns TxnDate.
			string value = this.Payee.GetListId();
			return value;
		}

		public string IsExtendedLocale()
		{
			// Returns the account full name; the TransactionBase version returns Memo.
			string value = this.Account.GetFullName();
			return value;
		}

		public string RejectWebExport()
		{
			// Returns the account list ID; the TransactionBase version returns RefNumber.
			string value = this.Account.GetListId();
			return value;
		}

		public string HasSessionTickets()
		{
			string value = this.Address.wl();
			return value;
		}

		public bool GetClearItemLinesFlag()
		{
			// Returns IsToBePrinted. Because this hides rather than overrides,
			// TransactionBase.IsExporting still reads ClearItemLines.
			bool value = this.IsToBePrinted.GetValue();
			return value;
		}

		// SetValue functions.

		public void SetPayeeName(string value)
		{
			this.Payee.SetFullName(value);
		}

		public void SetPayeeId(string value)
		{
			this.Payee.SetListId(value);
		}

		public void SetAccountName(string value)
		{
			this.Account.SetFullName(value);
		}

		public void SetAccountId(string value)
		{
			this.Account.SetListId(value);
		}

		public void GetCustomField(string value)
		{
			this.Address.XP(value);
		}

		public void ResetExpenseLines(bool value)
		{
			// Sets IsToBePrinted. TransactionBase.ReadSpecialField still calls the base
			// ResetExpenseLines, which clears the expense lines.
			this.IsToBePrinted.AssignValue(value);
		}

		// Get* and Set* for compiled fields.
		protected internal override string ReadSpecialField(ConnectionOptions option)
		{
			string result;
			// Both names map onto the nested ApplyCheck component. When option.m() holds, a read
			// goes through t; otherwise option.d() is written through g under the TxnID or Amount
			// element name.
			if (option.i("ApplyCheckToTxnId"))
			{
				if (option.m())
				{
					result = this.ApplyCheck.t("");
				}
				else
				{
					this.ApplyCheck.g("TxnID", option.d());
					result = "";
				}
			}
			else
			{
				if (option.i("ApplyCheckToTxnAmount"))
				{
					if (option.m())
					{
						result = this.ApplyCheck.t("Amount");
					}
					else
					{
						this.ApplyCheck.g("Amount", option.d());
						result = "";
					}
				}
				else
				{
					// Every other name falls through to TransactionBase, which handles the line
					// flags and item-line properties.
					result = base.ReadSpecialField(option);
				}
			}
			return result;
		}
	}
}
