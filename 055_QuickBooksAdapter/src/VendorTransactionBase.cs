/*
 * Adds vendor and AP account references to TransactionBase, creates TxnDate, and wraps both
 * references' list IDs and full names in getters and setters. It leaves Fields for the concrete
 * class to fill.
 */
using System.Data.SqlTypes;


namespace QuickBooksAdapter
{
	// Abstract intermediary base class for all Bill and Bill Credit transactions.
	internal abstract class VendorTransactionBase : TransactionBase
	{
		internal ReferenceField Vendor; // Vendor
		internal ReferenceField ApAccount; // APAccount

		/// <summary>
		/// Doesn't call OnReset; concrete subclasses such as Bill do.
		/// </summary>
		public VendorTransactionBase(object owner) : base(owner)
		{
		}

		protected internal override void OnReset()
		{
			// Runs the TransactionBase setup first so the shared fields exist before the vendor
			// fields are added.
			base.OnReset();
			Vendor = new ReferenceField(this, "", "Vendor", "VendorRef", 0, 1, 2);
			ApAccount = new ReferenceField(this, "", "APAccount", "APAccountRef", 1, 1, 2);
			TxnDate = new DateField(this, "", "TransactionDate", "TxnDate", 0, 1, 2);
			ApAccount.W("2.0");
		}

		// GetValue functions.

		public string BuildIncludeRetElements()
		{
			string value = this.ApAccount.GetFullName();
			return value;
		}

		public string GetMessageFooter()
		{
			string value = this.ApAccount.GetListId();
			return value;
		}

		public string GetVendorName()
		{
			string value = this.Vendor.GetFullName();
			return value;
		}

		public string GetVendorId()
		{
			string value = this.Vendor.GetListId();
			return value;
		}

		// SetValue functions.

		public void SetMemo(string value)
		{
			// Sets the AP account full name, hiding TransactionBase.SetMemo; Bill hides this again
			// with its own SetMemo.
			this.ApAccount.SetFullName(value);
		}

		public void SetApAccountId(string value)
		{
			this.ApAccount.SetListId(value);
		}

		public void SetVendorName(string value)
		{
			this.Vendor.SetFullName(value);
		}

		public void SetVendorId(string value)
		{
			this.Vendor.SetListId(value);
		}
	}
}
