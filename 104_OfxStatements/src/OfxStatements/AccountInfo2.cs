/*
 * Reads one account entry of a signup account-information response into text buffers and exposes
 * them through getters. ReadAccount expects the reader to sit on the entry and records its tag
 * name. It reads the optional DESC and PHONE, then takes the first of the BANKACCTINFO,
 * CCACCTINFO, INVACCTINFO or BPACCTINFO aggregates present and fills only the fields that
 * aggregate carries. The boolean readers turn the stored text into flags by matching "Y".
 */
namespace OfxStatements
{
	internal sealed class AccountInfo2 : OfxElement
	{
		/// <summary>
		/// Each buffer is filled by ReadAccount. A buffer that the matched branch does not read is
		/// not reset, so an instance holds the result of a single read.
		/// </summary>
		private TextBuffer tag = new TextBuffer();
		private TextBuffer accountType = new TextBuffer();
		private TextBuffer bankId = new TextBuffer();
		private TextBuffer branchId = new TextBuffer();
		private TextBuffer checking = new TextBuffer();
		private TextBuffer description = new TextBuffer();
		private TextBuffer accountId = new TextBuffer();
		private TextBuffer transferTo = new TextBuffer();
		private TextBuffer transferFrom = new TextBuffer();
		private TextBuffer accountKey = new TextBuffer();
		private TextBuffer phone = new TextBuffer();
		private TextBuffer bankingType = new TextBuffer();
		private TextBuffer serviceStatus = new TextBuffer();
		private TextBuffer supportsDownload = new TextBuffer();
		private TextBuffer productType = new TextBuffer();
		/// <summary>
		/// Checks the aggregates in a fixed order and reads only the first one found. WriteElement
		/// calls without a false flag throw OfxException 2000 when their element is missing, so,
		/// for example, a BANKACCTINFO lacking BANKID aborts the read.
		/// </summary>
		public void ReadAccount(OfxReader b)
		{
			this.tag.Set(b.GetTagName());
			OfxElement.WriteElement(b, "DESC", this.description, false);
			OfxElement.WriteElement(b, "PHONE", this.phone, false);
			bool d = b.HasElement("BANKACCTINFO");
			if (d)
			{
				// bankingType records which aggregate was found, apart from whatever account type
				// the entry itself carries.
				this.bankingType.Set("BANKING");
				b.MoveTo("BANKACCTINFO");
				OfxElement.WriteElement(b, "XFERDEST", this.transferTo);
				OfxElement.WriteElement(b, "XFERSRC", this.transferFrom);
				OfxElement.WriteElement(b, "SUPTXDL", this.supportsDownload);
				OfxElement.WriteElement(b, "SVCSTATUS", this.serviceStatus);
				b.MoveTo("");
				OfxElement.WriteElement(b, "ACCTTYPE", this.accountType);
				OfxElement.WriteElement(b, "BANKID", this.bankId);
				OfxElement.WriteElement(b, "BRANCHID", this.branchId, false);
				OfxElement.WriteElement(b, "ACCTID", this.accountId);
				OfxElement.WriteElement(b, "ACCTKEY", this.accountKey, false);
				b.MoveTo("..");
			}
			else
			{
				d = b.HasElement("CCACCTINFO");
				if (d)
				{
					// Credit card aggregates carry no ACCTTYPE element, so the account type is
					// fixed here.
					this.accountType.Set("CREDITCARD");
					this.bankingType.Set("CREDITCARD");
					b.MoveTo("CCACCTINFO");
					OfxElement.WriteElement(b, "XFERDEST", this.transferTo);
					OfxElement.WriteElement(b, "XFERSRC", this.transferFrom);
					OfxElement.WriteElement(b, "SUPTXDL", this.supportsDownload);
					OfxElement.WriteElement(b, "SVCSTATUS", this.serviceStatus);
					b.MoveTo("");
					OfxElement.WriteElement(b, "ACCTID", this.accountId);
					OfxElement.WriteElement(b, "ACCTKEY", this.accountKey, false);
					b.MoveTo("..");
				}
				else
				{
					d = b.HasElement("INVACCTINFO");
					if (d)
					{
						this.bankingType.Set("INVESTMENT");
						b.MoveTo("INVACCTINFO");
						// INVACCTTYPE is optional. When it is absent, the buffer is cleared by
						// WriteElement and not refilled.
						OfxElement.WriteElement(b, "INVACCTTYPE", this.accountType, false);
						OfxElement.WriteElement(b, "CHECKING", this.checking);
						OfxElement.WriteElement(b, "SVCSTATUS", this.serviceStatus);
						OfxElement.WriteElement(b, "USPRODUCTTYPE", this.productType);
						b.MoveTo("");
						OfxElement.WriteElement(b, "ACCTID", this.accountId);
						// The broker id is stored in bankId, so GetBankId returns the BROKERID
						// value for investment accounts.
						OfxElement.WriteElement(b, "BROKERID", this.bankId);
						b.MoveTo("..");
					}
					else
					{
						d = b.HasElement("BPACCTINFO");
						if (d)
						{
							// Bill payment entries carry only a service status, and no account id
							// is read for them.
							this.bankingType.Set("PAYMENT");
							b.MoveTo("BPACCTINFO");
							OfxElement.WriteElement(b, "SVCSTATUS", this.serviceStatus);
						}
					}
				}
			}
			// This step runs for every branch, including when none of the four aggregates is
			// present.
			b.MoveTo("..");
		}
		/// <summary>
		/// The getters return the stored text unchanged. For credit cards, GetAccountType returns
		/// the fixed CREDITCARD value set in ReadAccount.
		/// </summary>
		public string GetAccountTag()
        {
			string b = this.tag.GetString();
			return b;
		}
		public string GetAccountType()
        {
			string b = this.accountType.GetString();
			return b;
		}
		public string GetBankId()
        {
			string b = this.bankId.GetString();
			return b;
		}
		public string GetBranchId()
        {
			string b = this.branchId.GetString();
			return b;
		}
		public string GetDescription()
        {
			string b = this.description.GetString();
			return b;
		}
		public string GetAccountId()
        {
			string b = this.accountId.GetString();
			return b;
		}
		public string GetAccountKey()
        {
			string b = this.accountKey.GetString();
			return b;
		}
		public string GetPhone()
        {
			string b = this.phone.GetString();
			return b;
		}
		public string GetBankingType()
        {
			string b = this.bankingType.GetString();
			return b;
		}
		public string GetServiceStatus()
        {
			string b = this.serviceStatus.GetString();
			return b;
		}
		public string GetProductType()
        {
			string b = this.productType.GetString();
			return b;
		}
		/// <summary>
		/// Each flag is true only when its buffer matches "Y". CHECKING is read only for investment
		/// accounts, and the transfer and download flags only for bank and credit card accounts.
		/// </summary>
		public bool IsChecking()
        {
			bool b = this.checking.Matches("Y");
			return b;
		}
		public bool CanTransferTo()
        {
			bool b = this.transferTo.Matches("Y");
			return b;
		}
		public bool CanTransferFrom()
        {
			bool b = this.transferFrom.Matches("Y");
			return b;
		}
		public bool SupportsTxDownload()
        {
			bool b = this.supportsDownload.Matches("Y");
			return b;
		}
	}
}
