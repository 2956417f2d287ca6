/*
 * Holds one account description parsed from a response, as text fields filled by ParseFrom and
 * read back through getters. ParseFrom copies the record's label and its optional DESC and PHONE.
 * It then fills the fields of the first service block it finds, checking bank, credit card,
 * investment and bill pay in that order. The boolean getters compare a stored flag's text with
 * "Y". CHECKING is filled only by the investment branch, so IsChecking depends on which block was
 * parsed.
 */
using App.Pairs;
using System.Windows.Forms;

namespace App.Pairs
{
	internal sealed class AccountInfo : OfxElement
	{
		private TextBuffer label = new TextBuffer();

		private TextBuffer accountType = new TextBuffer();

		private TextBuffer bankId = new TextBuffer();

		private TextBuffer branchId = new TextBuffer();

		private TextBuffer checking = new TextBuffer();

		private TextBuffer description = new TextBuffer();

		private TextBuffer accountNumber = new TextBuffer();

		private TextBuffer transferDest = new TextBuffer();

		private TextBuffer transferSource = new TextBuffer();

		private TextBuffer accountKey = new TextBuffer();

		private TextBuffer phone = new TextBuffer();

		private TextBuffer serviceType = new TextBuffer();

		private TextBuffer serviceStatus = new TextBuffer();

		private TextBuffer supportsDownload = new TextBuffer();

		private TextBuffer productType = new TextBuffer();

		public AccountInfo()
		{
		}

		/// <summary>
		/// The caller positions the reader on one account record before calling. Required elements
		/// that are missing inside the chosen block throw OfxException 2000 through WriteElement,
		/// which stops the parse partway through.
		/// </summary>
		public void ParseFrom(OfxReader reader)
		{
			this.label.i(reader.R());
			// DESC and PHONE are optional. When absent, the field is cleared and left empty
			// instead of raising an error.
			OfxElement.WriteOptionalElement(reader, "DESC", this.description, false);
			OfxElement.WriteOptionalElement(reader, "PHONE", this.phone, false);
			// The checks stop at the first block found, so only one block's fields are filled and
			// the serviceType text identifies which one it was.
			if (!reader.G("BANKACCTINFO"))
			{
				if (!reader.G("CCACCTINFO"))
				{
					if (!reader.G("INVACCTINFO"))
					{
						if (reader.G("BPACCTINFO"))
						{
							// A bill-pay block supplies only a service status. Every other field
							// stays as it was before this call.
							this.serviceType.i("PAYMENT");
							reader.oL("BPACCTINFO");
							OfxElement.WriteElement(reader, "SVCSTATUS", this.serviceStatus);
						}
					}
					else
					{
						// The account type is optional here, but CHECKING, SVCSTATUS and
						// USPRODUCTTYPE are required. BROKERID is stored in bankId, so GetBankId
						// returns the broker id for investment accounts.
						this.serviceType.i("INVESTMENT");
						reader.oL("INVACCTINFO");
						OfxElement.WriteOptionalElement(reader, "INVACCTTYPE", this.accountType, false);
						OfxElement.WriteElement(reader, "CHECKING", this.checking);
						OfxElement.WriteElement(reader, "SVCSTATUS", this.serviceStatus);
						OfxElement.WriteElement(reader, "USPRODUCTTYPE", this.productType);
						reader.oL("");
						OfxElement.WriteElement(reader, "ACCTID", this.accountNumber);
						OfxElement.WriteElement(reader, "BROKERID", this.bankId);
						reader.oL("..");
					}
				}
				else
				{
					// The credit-card block has no type element, so both the account type and the
					// service type are set to CREDITCARD.
					this.accountType.i("CREDITCARD");
					this.serviceType.i("CREDITCARD");
					reader.oL("CCACCTINFO");
					OfxElement.WriteElement(reader, "XFERDEST", this.transferDest);
					OfxElement.WriteElement(reader, "XFERSRC", this.transferSource);
					OfxElement.WriteElement(reader, "SUPTXDL", this.supportsDownload);
					OfxElement.WriteElement(reader, "SVCSTATUS", this.serviceStatus);
					reader.oL("");
					OfxElement.WriteElement(reader, "ACCTID", this.accountNumber);
					OfxElement.WriteOptionalElement(reader, "ACCTKEY", this.accountKey, false);
					reader.oL("..");
				}
			}
			else
			{
				this.serviceType.i("BANKING");
				reader.oL("BANKACCTINFO");
				OfxElement.WriteElement(reader, "XFERDEST", this.transferDest);
				OfxElement.WriteElement(reader, "XFERSRC", this.transferSource);
				OfxElement.WriteElement(reader, "SUPTXDL", this.supportsDownload);
				OfxElement.WriteElement(reader, "SVCSTATUS", this.serviceStatus);
				reader.oL("");
				// For banking, the account type comes from ACCTTYPE. BRANCHID and ACCTKEY are
				// optional, while BANKID and ACCTID are required.
				OfxElement.WriteElement(reader, "ACCTTYPE", this.accountType);
				OfxElement.WriteElement(reader, "BANKID", this.bankId);
				OfxElement.WriteOptionalElement(reader, "BRANCHID", this.branchId, false);
				OfxElement.WriteElement(reader, "ACCTID", this.accountNumber);
				OfxElement.WriteOptionalElement(reader, "ACCTKEY", this.accountKey, false);
				reader.oL("..");
			}
			// This call balances the step into the chosen block. Each block that also stepped into
			// an inner element has already undone that with its own "..".
			reader.oL("..");
		}

		public string GetLabel()
		{
			return this.label.R();
		}

		public string GetAccountType()
		{
			return this.accountType.R();
		}

		public string GetBankId()
		{
			return this.bankId.R();
		}

		public string GetBranchId()
		{
			return this.branchId.R();
		}

		public string GetDescription()
		{
			return this.description.R();
		}

		public string GetAccountNumber()
		{
			return this.accountNumber.R();
		}

		public string GetAccountKey()
		{
			return this.accountKey.R();
		}

		public string GetPhone()
		{
			return this.phone.R();
		}

		public string GetServiceType()
		{
			return this.serviceType.R();
		}

		public string GetServiceStatus()
		{
			return this.serviceStatus.R();
		}

		public string GetProductType()
		{
			return this.productType.R();
		}

		/// <summary>
		/// The flag getters return true only for the exact text "Y". Any other value counts as
		/// false.
		/// </summary>
		public bool IsChecking()
		{
			return this.checking.j("Y");
		}

		public bool CanTransferTo()
		{
			return this.transferDest.j("Y");
		}

		public bool CanTransferFrom()
		{
			return this.transferSource.j("Y");
		}

		public bool SupportsDownload()
		{
			return this.supportsDownload.j("Y");
		}
	}
}
