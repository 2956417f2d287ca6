/*
 * Describes a journal entry transaction as thirteen field descriptors, one of which is a list of
 * journal lines. OnReset creates every field and puts each one at a fixed slot of the base table.
 * The constructor keeps a JournalEntryHost owner as callback and then resets. After parsing, the
 * line list is handed the parser. Modifying an entry is refused when the 6.0 version check fails,
 * and the one special usage the class knows is answered from a 2.0 check.
 */
#region

using System;

#endregion
namespace QuickBooksAdapter {
	internal sealed class JournalEntryTxn : TransactionRecord {
	
		internal StringField txnId;
		internal IntField txnNumber;
		internal StringField timeCreated;
		internal StringField timeModified;
		internal StringField editSequence;
		internal DateField txnDate;
		internal StringField refNumber;
		internal JournalLineList journalLines;
		internal TriStateField isAdjustment;
		internal BoolField isAmountsEnteredInHomeCurrency;
		internal BoolField isHomeCurrencyAdjustment;
		internal ReferenceField currencyRef;

		internal override string EntityTag() {
			string tag = "JournalEntry";
			return tag;
		}

		internal override int GetFirstLineIndex() {
			// This class always reports -1 for both line indexes.
			int index = (-1);
			return index;
		}

		internal override int GetSecondLineIndex() {
			int index = (-1);
			return index;
		}

		protected internal override void OnReset() {
			((QbRequestBase)this).Fields = new FieldDescriptor[13];
			// FieldCount is set to the full 13 up front because slots are assigned by index, not
			// appended. Each slot from 0 to 12 is filled exactly once below.
			FieldCount = 13;
			// The resulting table order is ID, created, modified, edit sequence, number, date, ref
			// number, adjustment, home-currency adjustment, amounts-in-home-currency, currency,
			// exchange rate, and lines. The statements below are out of order, but their indexes
			// produce that order.
			txnId = new StringField((object)this, "", "Id", "TxnID", 2, 0, 0);
			editSequence = new StringField((object)this, "", "EditSequence", "EditSequence", 2, 0, 0);
			txnNumber = new IntField((object)this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
			refNumber = new StringField((object)this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
			txnDate = new DateField((object)this, "", "TransactionDate", "TxnDate", 3, 2, 2);
			timeCreated = new StringField((object)this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			timeModified = new StringField((object)this, "", "TimeModified", "TimeModified", 2, 2, 0);
			journalLines = new JournalLineList(this, 0, 1, 2);
			isAdjustment = new TriStateField((object)this, 0, "Adjustment", "IsAdjustment", 1, 1, 2);
			isHomeCurrencyAdjustment = new BoolField(this, false, "IsHomeCurrencyAdjustment", "IsHomeCurrencyAdjustment", 1, 2, 2);
			isAmountsEnteredInHomeCurrency = new BoolField(this, false, "IsAmountsEnteredInHomeCurrency", "IsAmountsEnteredInHomeCurrency", 1, 1, 2);
			base.ExchangeRate = new DecimalField((object)this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			currencyRef = new ReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
			isHomeCurrencyAdjustment.W("8.0");
			isAmountsEnteredInHomeCurrency.W("8.0");
			base.ExchangeRate.W("8.0");
			currencyRef.W("8.0");
			isAdjustment.W("3.0");
			((QbRequestBase)this).Fields[0] = txnId;
			((QbRequestBase)this).Fields[1] = timeCreated;
			((QbRequestBase)this).Fields[2] = timeModified;
			((QbRequestBase)this).Fields[3] = editSequence;
			((QbRequestBase)this).Fields[4] = txnNumber;
			((QbRequestBase)this).Fields[6] = refNumber;
			((QbRequestBase)this).Fields[5] = txnDate;
			((QbRequestBase)this).Fields[7] = isAdjustment;
			((QbRequestBase)this).Fields[12] = journalLines;
			((QbRequestBase)this).Fields[10] = currencyRef;
			((QbRequestBase)this).Fields[11] = base.ExchangeRate;
			((QbRequestBase)this).Fields[9] = isAmountsEnteredInHomeCurrency;
			((QbRequestBase)this).Fields[8] = isHomeCurrencyAdjustment;
			return;
		}

		public JournalEntryTxn(System.Object owner, System.Object connector)
			: base(connector) {
			// Only a JournalEntryHost becomes the callback; null or any other owner leaves it as
			// is.
			bool notHost = (!(owner is JournalEntryHost));
			if ((!notHost)) {
				Callback = (JournalEntryHost)owner;
			}

			OnReset();
			return;
		}

		public string GetTxnId() {
			string value = txnId.GetValue();
			return value;
		}

		public string GetRefNumber() {
			string value = refNumber.GetValue();
			return value;
		}

		public string GetTxnDate() {
			string value = txnDate.GetValue();
			return value;
		}

		/// <summary>
		/// Returns the three-state adjustment field as an int, and that field was created with 0 as
		/// its start value.
		/// </summary>
		public int GetAdjustmentFlag() {
			int value = isAdjustment.GetState();
			return value;
		}

		public ItemList GetJournalLines() {
			ItemList lines = journalLines.GetLines();
			return lines;
		}

		public void SetAdjustmentFlag(int value) {
			isAdjustment.SetState(value);
			return;
		}

		/// <summary>
		/// Stores the given string in the transaction-date field through Assign. No request is sent
		/// here.
		/// </summary>
		public void SendGetById(string value) {
			txnDate.Assign(value);
			return;
		}

		/// <summary>
		/// Stores the given string in the reference-number field through Assign, and no version is
		/// checked.
		/// </summary>
		public void IsVersionSupported(string value) {
			refNumber.Assign(value);
			return;
		}

		/// <summary>
		/// The parser is passed to the journal line list once the base parse calls this hook.
		/// </summary>
		protected internal override void OnAfterParse(QbXmlParser parser) {
			journalLines.l(parser);
			return;
		}

		/// <summary>
		/// Usage 5 gives 1 when CheckVersion("2.0") passes and 0 otherwise. Context is ignored, and
		/// any other usage throws error 904.
		/// </summary>
		protected internal override int ThrowSpecialUsage(int usage, int context) {
			if (usage == 5) {
				return CheckVersion("2.0") ? 1 : 0;
			}

			throw new RequestException(904, ("Internal error: Unknown usage for field " + usage));
		}
		
		protected internal override void RejectUpdate() {
			// Throws error 752 when the 6.0 version check fails; otherwise it returns without
			// effect.
			bool supported = CheckVersion("6.0");
			if ((!supported)) {
				throw(new RequestException(752, "QBXMLVersion must be 6.0 or higher to modify Journal Entry transactions."));
			}
			return;
		}
	}
}
