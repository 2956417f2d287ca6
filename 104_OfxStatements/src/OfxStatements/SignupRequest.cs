/*
 * Builds and submits an OFX signup request, either account information or enrollment, and parses
 * the signup response into a list of AccountInfo2 entries. The request type (0 for account
 * information, 1 for enrollment) selects both the template LoadTemplate picks for the OFX version
 * and the checks ValidateFields applies. WriteTransactions fills the template's numbered markers
 * from the request date and the Fields object. ParseAccountEntries reads the status and DTACCTUP,
 * then one AccountInfo2 per ACCTINFO[n] element, while status and messages go to an optional
 * SignupCallback.
 */
using System;

namespace OfxStatements
{
	internal sealed class SignupRequest : OfxRequest
	{
		/// <summary>
		/// Holds only 0 (account information) or 1 (enrollment), because SetRequestType rejects
		/// anything else with OfxException 202.
		/// </summary>
		private int requestType;
		private OfxWriter template = new OfxWriter();
		private TextBuffer buffer = new TextBuffer();
		private TextBuffer dateUpdated = new TextBuffer();
		/// <summary>
		/// Supplies the values written into the enrollment template and is replaced as a whole by
		/// SetFields.
		/// </summary>
		internal AccountInfo Fields = new AccountInfo();
		private SignupCallback callback = null;
		private ItemList accounts = new ItemList();

		/// <summary>
		/// The first argument doubles as the callback when it implements SignupCallback, and both
		/// arguments also go to the base constructor.
		/// </summary>
		public SignupRequest(object aa, object ab) : base(aa, ab)
		{
            bool ae = !(aa is SignupCallback);
            if (!ae)
            {
                this.callback = (SignupCallback)aa;
            }

			try
			{
				// Set the initial values in the class variables to the defaults.
				this.Initialize();
			}
			catch(OfxException exception)
			{
				// An initialization failure is passed to HandleException, and the constructor
				// still returns normally.
				this.HandleException(exception);
				return; 
			}
		}

		/// <summary>
		/// Parses the given text into dateUpdated through the base ParseDate and always returns 0.
		/// </summary>
		public int SetDateUpdated(string aa)
		{
			this.ParseDate(this.dateUpdated, aa);
			int ab = 0;
			return ab;
		}
		private int GetRequestType()
        {
			int aa = this.requestType;
			return aa;
		}

		private void SetRequestType(int aa)
        {
			bool ab = aa < 0 || aa > 1;
			if (ab)
			{
				throw new OfxException(202, "RequestType is invalid.");
			}
			this.requestType = aa;
		}
		public ItemList GetAccountInfos()
        {
			ItemList aa = this.accounts;
			return aa;
		}
		public void SetFields(AccountInfo aa)
        {
			this.Fields = aa;
		}
		private void Initialize()
        {
			this.ResetRequest();
			this.requestType = 0;
		}
		/// <summary>
		/// Selects the template by the first character of OfxVersion and by requestType. Version 1
		/// text leaves leaf elements unclosed, while version 2 closes them; a version starting with
		/// any other character keeps the previous template. The markers ~0~ to ~14~ are numbered to
		/// match the 15 entries WriteTransactions passes to Write.
		/// </summary>
		private int LoadTemplate()
		{
			if (this.OfxVersion.StartsWith("1"))
			{
				if (this.requestType == 0)
				{
					this.template.SetTemplate("<ACCTINFOTRNRQ>\r\n<TRNUID>~0~\r\n<ACCTINFORQ>\r\n<DTACCTUP>~1~\r\n</ACCTINFORQ>\r\n</ACCTINFOTRNRQ>\r\n");
				}
				else
				{
					if (this.requestType == 1)
					{
						this.template.SetTemplate("<ENROLLTRNRQ>\r\n<TRNUID>~0~\r\n<ENROLLRQ>\r\n<FIRSTNAME>~2~\r\n<MIDDLENAME>~3~\r\n<LASTNAME>~4~\r\n<ADDR1>~5~\r\n<ADDR2>~6~\r\n<CITY>~7~\r\n<STATE>~8~\r\n<POSTALCODE>~9~\r\n<COUNTRY>~10~\r\n<DAYPHONE>~11~\r\n<EVEPHONE>~12~\r\n<EMAIL>~13~\r\n<TAXID>123-456-7890\r\n<SECURITYNAME>~14~\r\n<DATEBIRTH>19530202\r\n</ENROLLRQ>\r\n</ENROLLTRNRQ>\r\n");
					}
				}
			}
			else
			{
				if (this.OfxVersion.StartsWith("2"))
				{
					if (this.requestType == 0)
					{
						this.template.SetTemplate("<ACCTINFOTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<ACCTINFORQ>\r\n<DTACCTUP>~1~</DTACCTUP>\r\n</ACCTINFORQ>\r\n</ACCTINFOTRNRQ>\r\n");
					}
					else
					{
						if (this.requestType == 1)
						{
							this.template.SetTemplate("<ENROLLTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<ENROLLRQ>\r\n<FIRSTNAME>~2~</FIRSTNAME>\r\n<MIDDLENAME>~3~</MIDDLENAME>\r\n<LASTNAME>~4~</LASTNAME>\r\n<ADDR1>~5~</ADDR1>\r\n<ADDR2>~6~</ADDR2>\r\n<CITY>~7~</CITY>\r\n<STATE>~8~</STATE>\r\n<POSTALCODE>~9~</POSTALCODE>\r\n<COUNTRY>~10~</COUNTRY>\r\n<DAYPHONE>~11~</DAYPHONE>\r\n<EVEPHONE>~12~</EVEPHONE>\r\n<EMAIL>~13~</EMAIL>\r\n<TAXID>123-456-7890</TAXID>\r\n<SECURITYNAME>~14~</SECURITYNAME>\r\n<DATEBIRTH>19530202</DATEBIRTH>\r\n</ENROLLRQ>\r\n</ENROLLTRNRQ>\r\n");
						}
					}
				}
			}
			int aa = 0;
			return aa;
		}
		/// <summary>
		/// Used by Initialize and ClearSession; it resets the request date and clears the parsed
		/// account list together with the base response state.
		/// </summary>
		private int ResetRequest()
		{
			this.SetDateUpdated("");
			this.ClearResponseState();
			int aa = 0;
			return aa;
		}
		public override int ClearResponseState()
		{
			this.accounts.Clear();
			int aa = base.ClearResponseState();
			return aa;
		}
		public override void ClearSession()
		{
			this.ResetRequest();
			base.ClearSession();
		}
		/// <summary>
		/// Runs only for enrollment requests (type 1) and checks Fields in a fixed order. It throws
		/// OfxException 2000 at the first empty value, so at most one missing field is reported per
		/// call.
		/// </summary>
		private void ValidateFields()
        {
			bool aa = this.GetRequestType() == 1;
			if (aa)
			{
				aa = ((ParserBase)this).GetLength(this.Fields.GetBankId()) == 0;
				if (aa)
				{
					throw new OfxException(2000, "Missing required field: First Name is missing in the request.");
				}
				aa = ((ParserBase)this).GetLength(this.Fields.GetAccountId()) == 0;
				if (aa)
				{
					throw new OfxException(2000, "Missing required field: Last Name is missing in the request.");
				}
				aa = ((ParserBase)this).GetLength(this.Fields.GetAccountType()) == 0;
				if (aa)
				{
					throw new OfxException(2000, "Missing required field: Address line 1 is missing in the request.");
				}
				aa = ((ParserBase)this).GetLength(this.Fields.GetCurrency()) == 0;
				if (aa)
				{
					throw new OfxException(2000, "Missing required field: City is missing in the request.");
				}
				aa = ((ParserBase)this).GetLength(this.Fields.GetRoutingNumber()) == 0;
				if (aa)
				{
					throw new OfxException(2000, "Missing required field: State is missing in the request.");
				}
				aa = ((ParserBase)this).GetLength(this.Fields.GetAccountNumber()) == 0;
				if (aa)
				{
					throw new OfxException(2000, "Missing required field: Postal Code is missing in the request.");
				}
				aa = ((ParserBase)this).GetLength(this.Fields.GetCountry()) == 0;
				if (aa)
				{
					throw new OfxException(2000, "Missing required field: Country is missing in the request.");
				}
				aa = ((ParserBase)this).GetLength(this.Fields.GetSecondaryId()) == 0;
				if (aa)
				{
					throw new OfxException(2000, "Missing required field: Day Phone is missing in the request.");
				}
				aa = ((ParserBase)this).GetLength(this.Fields.GetDescription()) == 0;
				if (aa)
				{
					throw new OfxException(2000, "Missing required field: Evening Phone is missing in the request.");
				}
				aa = ((ParserBase)this).GetLength(this.Fields.GetNotes()) == 0;
				if (aa)
				{
					throw new OfxException(2000, "Missing required field: Security Name is missing in the request.");
				}
				aa = ((ParserBase)this).GetLength(this.Fields.GetOwner()) == 0;
				if (aa)
				{
					throw new OfxException(2000, "Missing required field: Email Address is missing in the request.");
				}
			}
		}
		/// <summary>
		/// Loads the template first, so the markers filled below match the current version and
		/// request type. A fresh transaction id is generated for slot 0 on every call.
		/// </summary>
		public override void WriteTransactions(TextBuffer aa, bool ab)
		{
			this.LoadTemplate();
			string[] ad = new string[15];
			this.WriteUuid(this.RandomUuid);
			ad[0] = this.RandomUuid.GetString();
			// When no date was set, a fixed default timestamp is stored in dateUpdated itself, so
			// it stays set for later requests until the request is reset.
			bool ae = this.dateUpdated.GetLength() == 0;
			if (ae)
			{
				this.dateUpdated.Set("20000101120000.000[+0:GMT]");
			}
			ad[1] = this.dateUpdated.GetString();
			ad[2] = this.Fields.GetBankId();
			ad[3] = this.Fields.GetBranchId();
			ad[4] = this.Fields.GetAccountId();
			ad[5] = this.Fields.GetAccountType();
			ad[6] = this.Fields.GetBrokerId();
			ad[7] = this.Fields.GetCurrency();
			ad[8] = this.Fields.GetRoutingNumber();
			ad[9] = this.Fields.GetAccountNumber();
			ad[10] = this.Fields.GetCountry();
			ad[11] = this.Fields.GetSecondaryId();
			ad[12] = this.Fields.GetDescription();
			ad[13] = this.Fields.GetOwner();
			ad[14] = this.Fields.GetNotes();
			ae = !ab;
			if (ae)
			{
				aa.Append("");
			}
			this.template.Write(aa, ad, 15, !ab);
			ae = !ab;
			if (ae)
			{
				aa.Append("");
			}
		}
		/// <summary>
		/// Always sends an account-information request. Setting type 0 means the enrollment checks
		/// in ValidateFields are skipped, and the method returns SubmitRequest's result.
		/// </summary>
		public int GetOfxVersion()
		{
			this.SetRequestType(0);
			this.ValidateFields();
			int aa = this.SubmitRequest();
			return aa;
		}
		public override int ParseAccountEntries()
		{
			int aa = 0;
			// The signup message set wrapper is optional; when present, the navigator steps into
			// it before the transaction responses are looked up.
			bool ab = base.Navigator.HasElement("SIGNUPMSGSRSV1");
			if (ab)
			{
				base.Navigator.MoveTo("SIGNUPMSGSRSV1");
			}
			ab = base.Navigator.HasElement("ACCTINFOTRNRS") || this.CheckStatus(base.Navigator.GetCurrentPath(), "") == 0;
			if (ab)
			{
				ab = base.Navigator.HasElement("ACCTINFOTRNRS");
				if (ab)
				{
					this.ReadStatusBlock("");
				}
				else
				{
					this.ReadStatusBlock("");
				}
				// The list is emptied before the loop because each probe index comes from its
				// count. With two accounts read, the next probe is ACCTINFO[3], and the loop ends
				// at the first index that is absent.
				this.accounts.Clear();
				ab = base.Navigator.HasElement("ACCTINFORS");
				if (ab)
				{
					base.Navigator.MoveTo("ACCTINFORS");
					// The server's DTACCTUP overwrites the request date held in dateUpdated.
					this.ReadElement(this.dateUpdated, base.Navigator, "DTACCTUP", true);
					base.Navigator.MoveTo("..");

					TextBuffer ac = new TextBuffer();
					for (; ; )
					{
						ac.Set("ACCTINFO[");
						ac.AppendNumber(this.accounts.GetCount() + 1);
						ac.Append("]");
						ab = base.Navigator.HasElement(ac.GetString());
						if (!ab)
						{
							break;
						}
						AccountInfo2 ad = new AccountInfo2();
						this.accounts.Add(ad);
						AccountInfo2 ae = (AccountInfo2)this.accounts.GetLast();
						base.Navigator.MoveTo(ac.GetString());
						ae.ReadAccount(base.Navigator);
						base.Navigator.MoveTo("..");
					}
				}
				base.Navigator.MoveTo("..");
			}
			else
			{
				// For an enrollment response, only the status block is read and no account data is
				// taken.
				ab = base.Navigator.HasElement("ENROLLTRNRS");
				if (ab)
				{
					this.ReadStatusBlock("");
				}
			}
			int ag = aa;
			return ag;
		}
		/// <summary>
		/// Passes the first three arguments to the callback when one is set; the fourth is not
		/// forwarded.
		/// </summary>
		public override void NotifyStatus(string aa, int ab, string ad, string ae)
		{
			bool ag = this.callback != null;
			if (ag)
			{
				this.callback.OnStatus(aa, ab, ad);
			}
		}
		/// <summary>
		/// Messages reach the callback only when no ExternalHandler is set on the parser base and a
		/// callback exists.
		/// </summary>
		public override void NotifyMessage(int aa, string ab)
		{
			bool ad = ((ParserBase)this).ExternalHandler != null || this.callback == null;
			if (!ad)
			{
				this.callback.OnMessage(aa, ab);
			}
		}
	}
}
