/*
 * A cash-back line with four child fields: a read-back line ID, an account reference, a memo and a
 * dollar amount. It exposes getters and setters over these fields and returns the CashBackInfoAdd
 * or CashBackInfoMod wrapper tags for add and modify requests.
 */
namespace QuickBooksAdapter
{
	internal sealed class CashBackInfoLine : LineItemBase
	{
		private StringField lineId, memo;
		private ReferenceField account;
		private DollarAmountField amount;

		public CashBackInfoLine(object _package, string _parent, string _longName, int _inclRq, int _modRq, int _notXmlFormat)
			: base(_package, _parent, _longName, _inclRq, _modRq, _notXmlFormat)
		{
			lineId = new StringField(_package, "", "LineId", "TxnLineID", 2, 2, 0);
			account = new ReferenceField(_package, "", "Account", "AccountRef", 1, 1, 2);
			memo = new StringField(_package, "", "Memo", "Memo", 1, 1, 2);
			amount = new DollarAmountField(_package, "", "Amount", "Amount", 1, 1, 2);
			// ChildFieldCount starts at 0 and serves as the insertion cursor, ending at 4 to match
			// the array length. Adding a field means enlarging the array as well.
			ChildFieldCount = 0;
			ChildFields = new FieldDescriptor[4];
			ChildFields[ChildFieldCount++] = lineId;
			ChildFields[ChildFieldCount++] = account;
			ChildFields[ChildFieldCount++] = memo;
			ChildFields[ChildFieldCount++] = amount;
		}

		/// <summary>
		/// Only the account reference's modified state is consulted here.
		/// </summary>
		internal override bool HasPendingChanges()
		{
			bool ret = account.IsModified();
			return ret;
		}

		public string AccountName()
		{
			string ret = account.GetListId();
			return ret;
		}

		public string AccountId()
		{
			string ret = account.GetFullName();
			return ret;
		}

		public string LineIdValue()
		{
			string ret = lineId.GetValue();
			return ret;
		}

		public string MemoValue()
		{
			string ret = memo.GetValue();
			return ret;
		}

		public string AmountValue()
		{
			string ret = amount.GetText();
			return ret;
		}

		public void SetAccountName(string sVal)
		{
			account.SetListId(sVal);
		}

		public void SetAccountId(string sVal)
		{
			account.SetFullName(sVal);
		}

		public void SetMemo(string sVal)
		{
			memo.Assign(sVal);
		}

		/// <summary>
		/// The text is parsed into a dollar amount rather than stored verbatim, and AmountValue
		/// returns the field's text form.
		/// </summary>
		public void SetAmount(string sVal)
		{
			amount.ParseDollarAmount(sVal);
		}

		public override string AddOpenTag()
		{
			string ret = "<CashBackInfoAdd>";
			return ret;
		}

		public override string AddCloseTag()
		{
			string ret = "</CashBackInfoAdd>";
			return ret;
		}

		public override string ModOpenTag()
		{
			string ret = "<CashBackInfoMod>";
			return ret;
		}

		public override string ModCloseTag()
		{
			string ret = "</CashBackInfoMod>";
			return ret;
		}
	}
}
