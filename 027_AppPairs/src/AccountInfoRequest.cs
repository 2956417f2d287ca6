/*
 * Sends either an account-information request or an enrollment request, and parses the returned
 * account list. requestType selects the request: 0 renders the account-info transaction with a
 * last-update timestamp, and 1 renders the enrollment transaction filled from the CustomerProfile.
 * WriteFields fills the template chosen by PrepareTemplate with fifteen values. ParseResponse
 * rebuilds accountInfos with one AccountInfo per numbered ACCTINFO record. Status and message
 * callbacks go to the owner only when it is a ResponseHandler.
 */
using App.Pairs;
using System.Windows.Forms;

namespace App.Pairs
{
	internal sealed class AccountInfoRequest : StatementRequestBase
	{
		private int requestType;

		private TemplateWriter writer = new TemplateWriter();

		private TextBuffer timestamp = new TextBuffer();

		internal CustomerProfile profile = new CustomerProfile();

		private ResponseHandler handler = null;

		private ResultList accountInfos = new ResultList();

		/// <summary>
		/// The owner becomes the handler only if it is a ResponseHandler; otherwise the callbacks
		/// do nothing. An OfxException raised while initializing is handed to Y instead of escaping
		/// the constructor.
		/// </summary>
		public AccountInfoRequest(object owner, object context) : base(owner, context)
		{
			if (owner is ResponseHandler)
			{
				this.handler = (ResponseHandler)owner;
			}
			try
			{
				this.Initialize();
			}
			catch (OfxException ex)
			{
				((OfxProcessor)this).Y(ex);
			}
		}

		public int SetTimestamp(string value)
		{
			this.b(this.timestamp, value);
			return 0;
		}

		private int GetRequestType()
		{
			return this.requestType;
		}

		private void SetRequestType(int value)
		{
			// The only valid values are 0 and 1. For example, 2 or -1 throws code 202 and leaves
			// the current type unchanged.
			if ((value < 0 ? true : value >= 2))
			{
				throw new OfxException(202, "RequestType is invalid.");
			}
			this.requestType = value;
		}

		public ResultList GetAccountInfos()
		{
			return this.accountInfos;
		}

		public void SetProfile(CustomerProfile value)
		{
			this.profile = value;
		}

		private void Initialize()
		{
			this.Reset();
			this.requestType = 0;
		}

		/// <summary>
		/// Flag "1" is checked first and selects templates without closing tags. Flag "2" selects
		/// templates with closing tags. If neither flag holds, the writer keeps whatever template
		/// it had before. The ~n~ markers are indexes into the array built in WriteFields, and the
		/// account-info template uses only ~0~ and ~1~.
		/// </summary>
		private int PrepareTemplate()
		{
			if (!FeatureFlags.w("1"))
			{
				if (FeatureFlags.w("2"))
				{
					if (this.requestType != 0)
					{
						if (this.requestType == 1)
						{
							this.writer.w("<ENROLLTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<ENROLLRQ>\r\n<FIRSTNAME>~2~</FIRSTNAME>\r\n<MIDDLENAME>~3~</MIDDLENAME>\r\n<LASTNAME>~4~</LASTNAME>\r\n<ADDR1>~5~</ADDR1>\r\n<ADDR2>~6~</ADDR2>\r\n<CITY>~7~</CITY>\r\n<STATE>~8~</STATE>\r\n<POSTALCODE>~9~</POSTALCODE>\r\n<COUNTRY>~10~</COUNTRY>\r\n<DAYPHONE>~11~</DAYPHONE>\r\n<EVEPHONE>~12~</EVEPHONE>\r\n<EMAIL>~13~</EMAIL>\r\n<TAXID>123-456-7890</TAXID>\r\n<SECURITYNAME>~14~</SECURITYNAME>\r\n<DATEBIRTH>19530202</DATEBIRTH>\r\n</ENROLLRQ>\r\n</ENROLLTRNRQ>\r\n");
						}
					}
					else
					{
						this.writer.w("<ACCTINFOTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<ACCTINFORQ>\r\n<DTACCTUP>~1~</DTACCTUP>\r\n</ACCTINFORQ>\r\n</ACCTINFOTRNRQ>\r\n");
					}
				}
			}
			else
			{
				if (this.requestType != 0)
				{
					if (this.requestType == 1)
					{
						this.writer.w("<ENROLLTRNRQ>\r\n<TRNUID>~0~\r\n<ENROLLRQ>\r\n<FIRSTNAME>~2~\r\n<MIDDLENAME>~3~\r\n<LASTNAME>~4~\r\n<ADDR1>~5~\r\n<ADDR2>~6~\r\n<CITY>~7~\r\n<STATE>~8~\r\n<POSTALCODE>~9~\r\n<COUNTRY>~10~\r\n<DAYPHONE>~11~\r\n<EVEPHONE>~12~\r\n<EMAIL>~13~\r\n<TAXID>123-456-7890\r\n<SECURITYNAME>~14~\r\n<DATEBIRTH>19530202\r\n</ENROLLRQ>\r\n</ENROLLTRNRQ>\r\n");
					}
				}
				else
				{
					this.writer.w("<ACCTINFOTRNRQ>\r\n<TRNUID>~0~\r\n<ACCTINFORQ>\r\n<DTACCTUP>~1~\r\n</ACCTINFORQ>\r\n</ACCTINFOTRNRQ>\r\n");
				}
			}
			return 0;
		}

		private int Reset()
		{
			this.SetTimestamp("");
			this.ResetState();
			return 0;
		}

		/// <summary>
		/// The list is cleared before the base state is reset, so accounts from an earlier reply
		/// don't carry over.
		/// </summary>
		public override int ResetState()
		{
			this.accountInfos.Clear();
			return base.ResetState();
		}

		public override void Restart()
		{
			this.Reset();
			base.Restart();
		}

		/// <summary>
		/// Checks run only for type 1. They run in a fixed order and throw code 2000 naming the
		/// first missing field. The profile values placed in slots 3 and 6 of WriteFields are not
		/// checked here.
		/// </summary>
		private void ValidateProfile()
		{
			if (this.GetRequestType() == 1)
			{
				if (((OfxProcessor)this).a(this.profile.R()) == 0)
				{
					throw new OfxException(2000, "Missing required field: First Name is missing in the request.");
				}
				if (((OfxProcessor)this).a(this.profile.G()) == 0)
				{
					throw new OfxException(2000, "Missing required field: Last Name is missing in the request.");
				}
				if (((OfxProcessor)this).a(this.profile.h()) == 0)
				{
					throw new OfxException(2000, "Missing required field: Address line 1 is missing in the request.");
				}
				if (((OfxProcessor)this).a(this.profile.q()) == 0)
				{
					throw new OfxException(2000, "Missing required field: City is missing in the request.");
				}
				if (((OfxProcessor)this).a(this.profile.N()) == 0)
				{
					throw new OfxException(2000, "Missing required field: State is missing in the request.");
				}
				if (((OfxProcessor)this).a(this.profile.w()) == 0)
				{
					throw new OfxException(2000, "Missing required field: Postal Code is missing in the request.");
				}
				if (((OfxProcessor)this).a(this.profile.j()) == 0)
				{
					throw new OfxException(2000, "Missing required field: Country is missing in the request.");
				}
				if (((OfxProcessor)this).a(this.profile.f()) == 0)
				{
					throw new OfxException(2000, "Missing required field: Day Phone is missing in the request.");
				}
				if (((OfxProcessor)this).a(this.profile.U()) == 0)
				{
					throw new OfxException(2000, "Missing required field: Evening Phone is missing in the request.");
				}
				if (((OfxProcessor)this).a(this.profile.Z()) == 0)
				{
					throw new OfxException(2000, "Missing required field: Security Name is missing in the request.");
				}
				if (((OfxProcessor)this).a(this.profile.e()) == 0)
				{
					throw new OfxException(2000, "Missing required field: Email Address is missing in the request.");
				}
			}
		}

		public override void WriteFields(TextBuffer output, bool wrap)
		{
			this.PrepareTemplate();
			string[] strArrays = new string[15];
			this.Su(this.I);
			strArrays[0] = this.I.R();
			// An empty timestamp would render an empty DTACCTUP, so a fixed default is stored in
			// its place. The stored default is then kept for later calls too.
			if (this.timestamp.Y() == 0)
			{
				this.timestamp.i("20000101120000.000[+0:GMT]");
			}
			strArrays[1] = this.timestamp.R();
			strArrays[2] = this.profile.R();
			strArrays[3] = this.profile.V();
			strArrays[4] = this.profile.G();
			strArrays[5] = this.profile.h();
			strArrays[6] = this.profile.o();
			strArrays[7] = this.profile.q();
			strArrays[8] = this.profile.N();
			strArrays[9] = this.profile.w();
			strArrays[10] = this.profile.j();
			strArrays[11] = this.profile.f();
			strArrays[12] = this.profile.U();
			strArrays[13] = this.profile.e();
			strArrays[14] = this.profile.Z();
			// When wrap is set, the rendered body is bracketed by two B calls, and P receives the
			// negated flag.
			if (wrap)
			{
				output.B("");
			}
			this.writer.P(output, strArrays, 15, !wrap);
			if (wrap)
			{
				output.B("");
			}
		}

		/// <summary>
		/// The type must be set first because ValidateProfile and PrepareTemplate both read it. The
		/// method returns qG's result unchanged.
		/// </summary>
		public int SendAccountInfo()
		{
			this.SetRequestType(0);
			this.ValidateProfile();
			return this.qG();
		}

		/// <summary>
		/// accountInfos is cleared before the reply is read. The DTACCTUP value is copied into the
		/// timestamp field. Records are then visited as ACCTINFO[1], ACCTINFO[2] and onward until
		/// the reader's G rejects an index.
		/// </summary>
		public override int ParseResponse()
		{
			TextBuffer path;
			if (this.air.G(""))
			{
				this.air.oL("");
			}
			if (this.air.G("") || this.D(this.air.L(), "") == 0)
			{
				if (this.air.G(""))
				{
					this.Sg("");
				}
				else
				{
					this.Sg("");
				}
				this.accountInfos.Clear();
				if (this.air.G(""))
				{
					this.air.oL("ACCTINFORS");
					this.c(this.timestamp, this.air, "DTACCTUP", true);
					this.air.oL("..");
					path = new TextBuffer();
					while (true)
					{
						path.i("ACCTINFO[");
						path.Y(this.accountInfos.h() + 1);
						path.B("]");
						if (!this.air.G(path.R()))
						{
							break;
						}
						AccountInfo info = new AccountInfo();
						this.accountInfos.Add(info);
						// The new record is added first and fetched back through q. The reader is
						// placed on its path before parsing and stepped back afterwards, so the
						// loop's next check starts from the same level.
						AccountInfo current = (AccountInfo)this.accountInfos.q();
						this.air.oL(path.R());
						current.ParseFrom(this.air);
						this.air.oL("..");
					}
				}
				this.air.oL("..");
			}
			else
			{
				if (this.air.G(""))
				{
					this.Sg("");
				}
			}
			return 0;
		}

		/// <summary>
		/// Only the name, code and text are forwarded; detail is dropped.
		/// </summary>
		public override void ReportStatus(string name, int code, string text, string detail)
		{
			if (this.handler != null)
			{
				this.handler.K(name, code, text);
			}
		}

		public override void ReportMessage(int code, string text)
		{
			if ((((OfxProcessor)this).I != null ? false : this.handler != null))
			{
				this.handler.T(code, text);
			}
		}
	}
}
