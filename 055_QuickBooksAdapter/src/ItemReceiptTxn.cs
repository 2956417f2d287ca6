/*
 * Describes an item receipt transaction by filling the base request's field table with twenty
 * descriptors in a fixed order. It also records where the two line collections sit in that table.
 * The constructor keeps the owner as callback only when it is an ItemReceiptHost, then calls
 * OnReset to rebuild the receipt-specific fields and refill the table. Updates are never rejected
 * here, since RejectUpdate returns at once.
 */
#region

using System;

#endregion
namespace QuickBooksAdapter {
	internal sealed class ItemReceiptTxn : VendorTransactionBase {
		private StringField linkToTxnId;

		internal override string EntityTag() {
			string tag = "ItemReceipt";
			return tag;
		}

		internal override int GetFirstLineIndex() {
			int index = this.firstLineIndex;
			return index;
		}

		internal override int GetSecondLineIndex() {
			int index = secondLineIndex;
			return index;
		}
		/// <summary>
		/// Both indexes stay -1 until OnReset fills the table, and the getters above hand them to
		/// the base class.
		/// </summary>
		private int firstLineIndex = (-1);
		private int secondLineIndex = (-1);

		public ItemReceiptTxn(System.Object owner, System.Object connector)
			: base(connector) {
			// Null or any other owner type leaves Callback untouched.
			bool notHost = (!(owner is ItemReceiptHost));
			if ((!notHost)) {
				Callback = (ItemReceiptHost)owner;
			}

			OnReset();
			return;
		}

		protected internal override void OnReset() {
			// The base reset runs before any inherited field is read into the table below.
			base.OnReset();
			AmountDue = new DollarAmountField((object)this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
			TxnDate = new DateField((object)this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			linkToTxnId = new StringField((object)this, "", "LinkToTxnID", "LinkToTxnID", 1, 2, 2);
			LinkedTxn = new TextItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			// The array has twenty slots, exactly the number placed below, so adding a field means
			// growing this array too.
			FieldCount = 0;
			((QbRequestBase)this).Fields = new FieldDescriptor[20];
			((QbRequestBase)this).Fields[FieldCount++] = base.Id;
			((QbRequestBase)this).Fields[FieldCount++] = base.TimeCreated;
			((QbRequestBase)this).Fields[FieldCount++] = TimeModified;
			((QbRequestBase)this).Fields[FieldCount++] = EditSequence;
			((QbRequestBase)this).Fields[FieldCount++] = base.TxnNumber;
			((QbRequestBase)this).Fields[FieldCount++] = Vendor;
			((QbRequestBase)this).Fields[FieldCount++] = ApAccount;
			((QbRequestBase)this).Fields[FieldCount++] = TxnDate;
			((QbRequestBase)this).Fields[FieldCount++] = AmountDue;
			((QbRequestBase)this).Fields[FieldCount++] = Currency;
			((QbRequestBase)this).Fields[FieldCount++] = this.RefNumber;
			((QbRequestBase)this).Fields[FieldCount++] = Memo;
			((QbRequestBase)this).Fields[FieldCount++] = IsTaxIncluded;
			((QbRequestBase)this).Fields[FieldCount++] = ExchangeRate;
			((QbRequestBase)this).Fields[FieldCount++] = linkToTxnId;
			((QbRequestBase)this).Fields[FieldCount++] = LinkedTxn;
			((QbRequestBase)this).Fields[FieldCount++] = ClearExpenseLinesFlag;
			((QbRequestBase)this).Fields[FieldCount++] = lineHolder;
			// lineHolder is the 18th entry, so after it FieldCount is 18 and this index is 17.
			secondLineIndex = (FieldCount - 1);
			((QbRequestBase)this).Fields[FieldCount++] = ClearItemLinesFlag;
			((QbRequestBase)this).Fields[FieldCount++] = ItemLines;
			// ItemLines lands in slot 19, the last of the twenty, so firstLineIndex is 19.
			// Reordering entries above shifts both indexes.
			this.firstLineIndex = (FieldCount - 1);
			IsTaxIncluded.W("UK8.0");
			return;
		}

		public void SetLinkToTxnId(string txnId) {
			linkToTxnId.Assign(txnId);
			return;
		}

		/// <summary>
		/// Returns the line list held by the linked-transaction field rather than building a
		/// request.
		/// </summary>
		public ItemList BuildAddRequestClose() {
			ItemList linked = LinkedTxn.GetLines();
			return linked;
		}

		/// <summary>
		/// The body is empty, so a modify passes without any version check here.
		/// </summary>
		protected internal override void RejectUpdate() {
			return ;
		}
	}
}
