/*
 * Models a QuickBooks deposit transaction as a fixed set of typed field objects, plus a cash-back
 * block and a list of deposit lines. OnReset, which the constructor runs, creates every field and
 * registers it in the inherited Fields array. The public getters and setters just forward to those
 * field objects. SetQbxmlVersion throws error 752 when the check against 2.0 fails, and
 * RejectUpdate does the same for modification when the 7.0 check fails. ReadSpecialField answers
 * two option names itself and passes every other name to the base class.
 */
namespace QuickBooksAdapter
{
	internal sealed class Deposit : TransactionRecord

	{
		private StringField txnId;

		private StringField timeCreated;

		private StringField timeModified;

		private StringField editSequence;

		private IntField txnNumber;

		private DateField txnDate;

		private StringField memo;

		private PlainNoteList depositLines;

		private ReferenceField depositToAccount;

		private CashBackInfoLine cashBackInfo;

		private DollarAmountField depositTotal;

		private ReferenceField currency;

		/// <summary>
		/// Slot of depositLines in Fields. OnReset sets it to 12, and GetSecondLineIndex reports
		/// it.
		/// </summary>
		private int depositLinesIndex;

		internal override string EntityTag()
		{
			string tag = "Deposit";
			return tag;
		}

		/// <summary>
		/// Callback is set only when owner is a DepositRet. Any other owner, including null, leaves
		/// it untouched, and then OnReset builds the fields.
		/// </summary>
		public Deposit(object owner, object session) : base(session)
		{
			if (owner is DepositRet)
			{
				Callback = (DepositRet)owner;
			}
			OnReset();
		}

		/// <summary>
		/// Every field object is replaced here, so calling this again discards all values set
		/// earlier. Fields gets exactly 13 slots and 13 fields are stored below, so adding a field
		/// means growing both.
		/// </summary>
		protected internal override void OnReset()
		{
			Fields = new FieldDescriptor[13];
			txnId = new StringField((object)this, "", "Id", "TxnID", 2, 0, 0);
			timeCreated = new StringField((object)this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			timeModified = new StringField((object)this, "", "TimeModified", "TimeModified", 2, 2, 0);
			editSequence = new StringField((object)this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			txnNumber = new IntField((object)this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
			txnDate = new DateField((object)this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			memo = new StringField((object)this, "", "Memo", "Memo", 1, 1, 2, 4095);
			depositTotal = new DollarAmountField((object)this, "", "DepositTotal", "DepositTotal", 2, 2, 0);
			depositToAccount = new ReferenceField(this, "", "DepositToAccount", "DepositToAccountRef", 0, 1, 2);
			cashBackInfo = new CashBackInfoLine(this, "CashBackInfo", "CashBackInfoRet", 1, 1, 2);
			depositLines = new PlainNoteList(this, "DepositLine", "", "DepositLineRet", "", 1, 1, 2);
			ExchangeRate = new DecimalField((object)this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
			ExchangeRate.W("8.0");
			currency.W("8.0");
			currency.c();
			// The order of these assignments, not the construction order above, fixes each field's
			// slot. For example, depositTotal is created before depositToAccount but lands after
			// it.
			FieldCount = 0;
			Fields[FieldCount++] = txnId;
			Fields[FieldCount++] = timeCreated;
			Fields[FieldCount++] = timeModified;
			Fields[FieldCount++] = editSequence;
			Fields[FieldCount++] = txnNumber;
			Fields[FieldCount++] = txnDate;
			Fields[FieldCount++] = depositToAccount;
			Fields[FieldCount++] = memo;
			Fields[FieldCount++] = depositTotal;
			Fields[FieldCount++] = cashBackInfo;
			Fields[FieldCount++] = currency;
			Fields[FieldCount++] = ExchangeRate;
			Fields[FieldCount++] = depositLines;
			// depositLines is stored last, so FieldCount is 13 here and the index becomes 12. This
			// holds only while depositLines stays the final entry.
			depositLinesIndex = FieldCount - 1;
		}

		public override void SetQbxmlVersion(string version)
		{
			// The check runs before the base call, so a failing version throws error 752 and is
			// never stored.
			bool supported = QuickBooksSession.CompareVersions(version, "2.0");
			if (!supported)
			{
				throw new RequestException(752, "The Deposit component requires that QBXMLVersion be 2.0 or higher.");
			}
			base.SetQbxmlVersion(version);
		}

		public string BuildAddRequestClose()
		{
			string result = txnId.GetValue();
			return result;
		}

		public string IsDebugTrace()
		{
			string result = memo.GetValue();
			return result;
		}

		public string GetTransactionDate()
		{
			string result = txnDate.GetValue();
			return result;
		}

		public string HasSessionTickets()
		{
			string result = depositTotal.GetText();
			return result;
		}

		public string BuildIncludeRetElements()
		{
			string result = depositToAccount.GetFullName();
			return result;
		}

		public string RejectWebExport()
		{
			string result = depositToAccount.GetListId();
			return result;
		}

		public string GetMessageFooter()
		{
			string result = cashBackInfo.LineIdValue();
			return result;
		}

		public string BuildExportXml()
		{
			string result = cashBackInfo.AccountId();
			return result;
		}

		public string GetCashBackMemo()
		{
			string result = cashBackInfo.AccountName();
			return result;
		}

		public string BuildModRequestOpen()
		{
			string result = cashBackInfo.MemoValue();
			return result;
		}

		public string CreateRequestXml()
		{
			string result = cashBackInfo.AmountValue();
			return result;
		}

		public ItemList IsExtendedLocale()
		{
			ItemList result = depositLines.GetLines();
			return result;
		}

		public void SetTransactionDate(string value)
		{
			txnDate.Assign(value);
		}

		/// <summary>
		/// Assigns the memo field. RejectUpdate calls base.CheckVersion explicitly, so it never
		/// reaches this method.
		/// </summary>
		public void CheckVersion(string value)
		{
			memo.Assign(value);
		}

		public void SetDepositToAccountFullName(string value)
		{
			depositToAccount.SetFullName(value);
		}

		public void SetDepositToAccountId(string value)
		{
			depositToAccount.SetListId(value);
		}

		public void SetCashBackAccountId(string value)
		{
			cashBackInfo.SetAccountId(value);
		}

		/// <summary>
		/// Writes the cash-back account name. FindFieldIndex and HasXPathMatch below write the
		/// cash-back memo and amount.
		/// </summary>
		public void SetCashBackMemo(string value)
		{
			cashBackInfo.SetAccountName(value);
		}

		public void FindFieldIndex(string value)
		{
			cashBackInfo.SetMemo(value);
		}

		public void HasXPathMatch(string value)
		{
			cashBackInfo.SetAmount(value);
		}

		/// <summary>
		/// Always returns -1. GetSecondLineIndex returns the depositLines slot, 12.
		/// </summary>
		internal override int GetFirstLineIndex()
		{
			int index = -1;
			return index;
		}

		internal override int GetSecondLineIndex()
		{
			int index = depositLinesIndex;
			return index;
		}

		protected internal override void OnAfterParse(QbXmlParser parser)
		{
			base.OnAfterParse(parser);
		}

		protected internal override void RejectUpdate()
		{
			// Calls the base implementation by name. Modification throws error 752 when the 7.0
			// check fails.
			bool supported = base.CheckVersion("7.0");
			if (!supported)
			{
				throw new RequestException(752, "QBXMLVersion must be 7.0 or higher to modify Deposits.");
			}
		}

		/// <summary>
		/// Names other than the two handled here go to the base. Inside each handled name, a true
		/// field.m() returns a value, and a false one falls through to the empty-string return at
		/// the end.
		/// </summary>
		protected internal override string ReadSpecialField(ConnectionOptions field)
		{
			if (field.i("CashBackItemsAggregate"))
			{
				if (field.m())
				{
					return cashBackInfo.MG();
				}
				// Hands field.d() to the cash-back block and returns only the empty string below.
				cashBackInfo.kr(field.d());
			}
			else if (field.i("TxnType"))
			{
				// field.c() picks the deposit line. The list element is cast to DepositLine, so an
				// element of any other type throws InvalidCastException. When field.m() is false,
				// this branch changes nothing.
				int index = field.c();
				if (field.m())
				{
					return ((DepositLine)IsExtendedLocale().q(index)).GetTxnType();
				}
			}
			else
			{
				return base.ReadSpecialField(field);
			}
			return "";
		}
	}
}
