/*
 * Stores the descriptive fields of an account, each in its own TextBuffer, and exposes them
 * read-only as strings. The constructor creates every buffer and then initializes it: twelve of
 * the thirteen get F, and country gets T with "US". Each getter hands back what W returns for its
 * own buffer. Nothing shown here changes a field after construction.
 */
namespace OfxStatements
{
	internal sealed class AccountInfo:OfxElement
	{
		private TextBuffer bankId;
		private TextBuffer branchId;
		private TextBuffer accountId;
		private TextBuffer accountType;
		private TextBuffer brokerId;
		private TextBuffer currency;
		private TextBuffer routingNumber;
		private TextBuffer accountNumber;
		private TextBuffer country;
		private TextBuffer secondaryId;
		private TextBuffer description;
		private TextBuffer owner;
		private TextBuffer notes;
		/// <summary>
		/// Creation comes before initialization because every F or T call needs a non-null buffer;
		/// a getter on a field left unassigned would throw a NullReferenceException.
		/// </summary>
		public AccountInfo()
		{
			this.bankId = new TextBuffer();
			this.branchId = new TextBuffer();
			this.accountId = new TextBuffer();
			this.accountType = new TextBuffer();
			this.brokerId = new TextBuffer();
			this.currency = new TextBuffer();
			this.routingNumber = new TextBuffer();
			this.accountNumber = new TextBuffer();
			this.country = new TextBuffer();
			this.secondaryId = new TextBuffer();
			this.description = new TextBuffer();
			this.owner = new TextBuffer();
			this.notes = new TextBuffer();
			this.bankId.F();
			this.branchId.F();
			this.accountId.F();
			this.accountType.F();
			this.brokerId.F();
			this.currency.F();
			this.routingNumber.F();
			this.accountNumber.F();
			// Country is the only field seeded through T with a literal instead of F, so its
			// starting state differs from the other twelve.
			this.country.T("US");
			this.secondaryId.F();
			this.description.F();
			this.owner.F();
			this.notes.F();
		}
		/// <summary>
		/// Each getter reads its buffer's W on every call and stores nothing.
		/// </summary>
		public string GetBankId()
		{
			return this.bankId.W();
		}
		public string GetBranchId()
		{
			return this.branchId.W();
		}
		public string GetAccountId()
		{
			return this.accountId.W();
		}
		public string GetAccountType()
		{
			return this.accountType.W();
		}
		public string GetBrokerId()
		{
			return this.brokerId.W();
		}
		public string GetCurrency()
		{
			return this.currency.W();
		}
		public string GetRoutingNumber()
		{
			return this.routingNumber.W();
		}
		public string GetAccountNumber()
		{
			return this.accountNumber.W();
		}
		public string GetCountry()
		{
			return this.country.W();
		}
		public string GetSecondaryId()
		{
			return this.secondaryId.W();
		}
		public string GetDescription()
		{
			return this.description.W();
		}
		public string GetOwner()
		{
			return this.owner.W();
		}
		public string GetNotes()
		{
			return this.notes.W();
		}
	}
}
