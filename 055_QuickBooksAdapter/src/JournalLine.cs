/*
 * Represents one debit or credit line of a journal entry with nine fields: line ID, line type,
 * account, amount, memo, entity, class, tax item and billable status. The line type is an enum
 * with Debit at 0 and Credit at 1. It is chosen when the line is built from XML and it names the
 * read tag. Reads use JournalDebitLine or JournalCreditLine, while writes always use
 * JournalLineMod. Reference fields expose both a list ID and a full name.
 */
#region

using System;

#endregion
namespace QuickBooksAdapter {
	internal sealed class JournalLine : LineBase, System.ICloneable {

		internal StringField memo;
		internal EnumField billableStatus;
		internal EnumField journalLineType;
		internal ReferenceField accountRef;
		internal ReferenceField entityRef;
		internal ReferenceField classRef;
		internal DollarAmountField amount;
		internal ReferenceField taxItemRef;

		public JournalLine()
			: base() {
			g("Earnings", 1, 1, 2);
		}

		public JournalLine(string xml)
			: this() {
			kr(xml);
			// Credit is detected only by the substring <JournalCreditLine anywhere in the XML, and
			// no match means debit. Because the type is set after kr, this result overrides
			// whatever parsing left in the field.
			bool debit = (xml.IndexOf("<JournalCreditLine") < 0);
			if ((!debit)) {
				this.SetJournalLineType(1);
			} else {
				this.SetJournalLineType(0);
			}
		}

		public System.Object Clone() {
			// This is a shallow copy, so the clone shares every field object with the original.
			object copy = MemberwiseClone();
			return copy;
		}

		protected internal override void InitializeFields() {
			this.q = new StringField((object)null, "", "LineId", "TxnLineID", 2, 0, 0);
			journalLineType = new EnumField(null, 0, "JournalLineType", "JournalLineType", 2, 1, 1, 2);
			this.accountRef = new ReferenceField(null, "", "Account", "AccountRef", 1, 1, 2);
			this.amount = new DollarAmountField((object)null, "", "Amount", "Amount", 1, 1, 2);
			this.memo = new StringField((object)null, "", "Memo", "Memo", 1, 1, 2);
			this.entityRef = new ReferenceField(null, "", "Entity", "EntityRef", 1, 1, 2);
			this.classRef = new ReferenceField(null, "", "Class", "ClassRef", 1, 1, 2);
			billableStatus = new EnumField(null, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
			taxItemRef = new ReferenceField(null, "", "TaxItem", "ItemSalesTaxRef", 1, 1, 2);
			taxItemRef.W("6.0");
			billableStatus.W("3.0");
			// Billable status starts marked as not set and takes options 1 to 3. Its start value
			// of 0 has no named option.
			billableStatus.SetWasSet(false);
			billableStatus.SetOption("Billable", 1);
			billableStatus.SetOption("NotBillable", 2);
			billableStatus.SetOption("HasBeenBilled", 3);
			// The XML constructor relies on these codes, setting 1 for a credit and 0 for a debit.
			journalLineType.SetOption("Debit", 0);
			journalLineType.SetOption("Credit", 1);
			apc = 0;
			// There are nine slots, filled in this order, so apc ends at 9.
			apb = new FieldDescriptor[9];
			apb[apc++] = this.q;
			apb[apc++] = journalLineType;
			apb[apc++] = this.accountRef;
			apb[apc++] = amount;
			apb[apc++] = this.memo;
			apb[apc++] = this.entityRef;
			apb[apc++] = this.classRef;
			apb[apc++] = taxItemRef;
			apb[apc++] = billableStatus;
			return;
		}

		public override string OpenTag() {
			string tag = (("<" + GetLineTagName()) + ">");
			return tag;
		}

		public override string CloseTag() {
			string tag = (("</" + GetLineTagName()) + ">");
			return tag;
		}

		/// <summary>
		/// Writes use one tag for both debit and credit lines, unlike OpenTag, which depends on the
		/// line type.
		/// </summary>
		public override string OpenTagForWrite() {
			string tag = "<JournalLineMod>";
			return tag;
		}

		public override string CloseTagForWrite() {
			string tag = "</JournalLineMod>";
			return tag;
		}

		public override string GetLineTagName() {
			// Built by concatenation, so a raw value of Credit gives JournalCreditLine and Debit
			// gives JournalDebitLine. Those are the two item tags JournalLineList is built with.
			string tag = ("Journal" + journalLineType.GetRawValue() + "Line");
			return tag;
		}

		public string GetAccountFullName() {
			string value = this.accountRef.GetFullName();
			return value;
		}

		public string GetAccountRef() {
			string value = this.accountRef.GetListId();
			return value;
		}

		public string GetAmount() {
			string value = amount.GetText();
			return value;
		}

		public string GetMemo() {
			string value = this.memo.GetValue();
			return value;
		}

		public string GetEntityFullName() {
			string value = this.entityRef.GetFullName();
			return value;
		}

		public string GetEntityRef() {
			string value = this.entityRef.GetListId();
			return value;
		}

		public string GetClassFullName() {
			string value = this.classRef.GetFullName();
			return value;
		}

		public string GetClassRef() {
			string value = this.classRef.GetListId();
			return value;
		}

		public int GetBillableStatus() {
			// The enum is read through its IntField view, so this returns the numeric code, for
			// example 1 for Billable.
			int value = ((IntField)billableStatus).GetValue();
			return value;
		}

		public string GetTaxItemRef() {
			string value = taxItemRef.GetListId();
			return value;
		}

		public string GetTaxItemFullName() {
			string value = taxItemRef.GetFullName();
			return value;
		}

		public int GetJournalLineType() {
			int value = ((IntField)journalLineType).GetValue();
			return value;
		}

		public void SetAccountFullName(string value) {
			this.accountRef.SetFullName(value);
			return;
		}

		public void SetAccountRef(string value) {
			this.accountRef.SetListId(value);
			return;
		}

		public void SetAmount(string value) {
			// The amount text goes through ParseDollarAmount rather than the plain Assign used by
			// memo.
			amount.ParseDollarAmount(value);
			return;
		}

		public void SetMemo(string value) {
			this.memo.Assign(value);
			return;
		}

		public void SetEntityFullName(string value) {
			this.entityRef.SetFullName(value);
			return;
		}

		public void SetEntityRef(string value) {
			this.entityRef.SetListId(value);
			return;
		}

		public void SetClassFullName(string value) {
			this.classRef.SetFullName(value);
			return;
		}

		public void SetClassRef(string value) {
			this.classRef.SetListId(value);
			return;
		}

		public void SetBillableStatus(int status) {
			billableStatus.AssignValue(status);
			return;
		}

		public void SetTaxItemRef(string value) {
			taxItemRef.SetListId(value);
			return;
		}

		public void SetTaxItemFullName(string value) {
			taxItemRef.SetFullName(value);
			return;
		}

		public void SetJournalLineType(int lineType) {
			journalLineType.AssignValue(lineType);
			return;
		}
	}
}
