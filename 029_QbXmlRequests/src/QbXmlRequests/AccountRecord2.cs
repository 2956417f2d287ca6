namespace QbXmlRequests
{
	using System;

	/// <summary>
	/// Chart-of-accounts record; field order in the table sets the order of elements in the built
	/// XML.
	/// </summary>
	internal sealed class AccountRecord2 : ListQueryRequest
	{
		internal StringField ListId;
		internal StringField TimeCreated;
		internal StringField TimeModified;
		internal StringField EditSequence;
		internal StringField AccountName;
		internal StringField FullName;
		internal StringField AccountNumber;
		internal StringField BankNumber;
		internal StringField Description;
		internal StringField TaxLineInfo;
		internal StringField CashFlowClassification;
		internal StringField TaxLineId;
		internal AmountField NonInclusiveBalance;
		internal AmountField Balance;
		internal AmountField OpeningBalance;

		internal BooleanField IsActive;
		internal BooleanField IsTaxAccount;
		internal ReferenceField Parent;
		internal ReferenceField SalesTaxCode;
		internal IntField Sublevel;
		internal BillableStatusField AccountType;
		internal DateField OpeningBalanceDate;
		internal StringField SpecialAccountType;
		internal ReferenceField Currency;

		internal override string XmlElementName()
		{
			string s = "Account";
			return s;
		}

		protected internal override void InitializeFields()
		{
			// Capacity 30 must stay at or above the number of fields added below, which is 24.
			fieldTable = new RequestField[30];

			fieldCount = 0;
			// Constructor numbers after the tag names are the add code, modify code and level,
			// then an optional length limit, for example 31 characters for Name and 159 for
			// FullName.
			ListId = new StringField(this, "", "Id", "ListID", 2, 0, 0);
			TimeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			TimeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			EditSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 0, 16);
			AccountName = new StringField(this, "", "AccountName", "Name", 0, 1, 2, 31);
			FullName = new StringField(this, "", "FullName", "FullName", 2, 2, 0, 159);
			IsActive = new BooleanField(this, true, "IsActive", "IsActive", 1, 1, 2);
			Parent = new ReferenceField(this, "", "Parent", "ParentRef", 1, 1, 2);
			Sublevel = new IntField(this, 0, "Sublevel", "Sublevel", 2, 2, 0);
			AccountType = new BillableStatusField(this, 0, "AccountType", "AccountType", 0, 1, 2, 18);
			SpecialAccountType = new StringField(this, "", "SpecialAccountType", "SpecialAccountType", 2, 2, 2);
			AccountNumber = new StringField(this, "", "AccountNumber", "AccountNumber", 1, 1, 2, 7);
			BankNumber = new StringField(this, "", "BankNumber", "BankNumber", 1, 1, 2, 25);
			Description = new StringField(this, "", "Description", "Desc", 1, 1, 2, 200);
			NonInclusiveBalance = new AmountField(this, "", "NonInclusiveBalance", "Balance", 2, 2, 0);
			Balance = new AmountField(this, "", "Balance", "TotalBalance", 2, 2, 0);
			TaxLineInfo = new StringField(this, "", "TaxLineInfo", "TaxLineInfoRet", 2, 2, 0);
			CashFlowClassification = new StringField(this, "", "CashFlowClassification", "CashFlowClassification", 2, 2, 0);
			OpeningBalance = new AmountField(this, "", "OpeningBalance", "OpenBalance", 1, 1, 2);
			OpeningBalanceDate = new DateField(this, "", "OpeningBalanceDate", "OpenBalanceDate", 1, 1, 2);
			SalesTaxCode = new ReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			TaxLineId = new StringField(this, "", "TaxLineId", "TaxLineID", 1, 1, 2);
			IsTaxAccount = new BooleanField(this, false, "IsTaxAccount", "IsTaxAccount", 2, 2, 0);
			Currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);

			// These fields are skipped by IsSerializable when the session version is below the one
			// given here.
			SalesTaxCode.SetMinVersion("6.0");
			TaxLineId.SetMinVersion("7.0");
			Currency.SetMinVersion("8.0");
			IsActive.MarkValidated();
			BankNumber.MarkValidated();
			SalesTaxCode.MarkValidated();
			TaxLineId.MarkValidated();
			Currency.MarkValidated();

			// Codes start at 1 so that 0 can stand for no account type; CheckAccountType resets to
			// 0 for the last entry.
			AccountType.AddOption("AccountsPayable", 1);
			AccountType.AddOption("AccountsReceivable", 2);
			AccountType.AddOption("Bank", 3);
			AccountType.AddOption("CostOfGoodsSold", 4);
			AccountType.AddOption("CreditCard", 5);
			AccountType.AddOption("Equity", 6);
			AccountType.AddOption("Expense", 7);
			AccountType.AddOption("FixedAsset", 8);
			AccountType.AddOption("Income", 9);
			AccountType.AddOption("LongTermLiability", 10);
			AccountType.AddOption("OtherAsset", 11);
			AccountType.AddOption("OtherCurrentAsset", 12);
			AccountType.AddOption("OtherCurrentLiability", 13);
			AccountType.AddOption("OtherExpense", 14);
			AccountType.AddOption("OtherIncome", 15);
			AccountType.AddOption("NonPosting", 16);
			AccountType.AddOption("Suspense", 17);
			// Code 18 is the last option and matches the option count given to the AccountType
			// constructor.
			AccountType.AddOption("???", 18);

			// Elements are written in this order, so reordering the table changes the order of
			// elements in the request.
			fieldTable[fieldCount++] = ListId;
			fieldTable[fieldCount++] = TimeCreated;
			fieldTable[fieldCount++] = TimeModified;
			fieldTable[fieldCount++] = EditSequence;
			fieldTable[fieldCount++] = AccountName;
			fieldTable[fieldCount++] = FullName;
			fieldTable[fieldCount++] = IsActive;
			fieldTable[fieldCount++] = Parent;
			fieldTable[fieldCount++] = Sublevel;
			fieldTable[fieldCount++] = AccountType;
			fieldTable[fieldCount++] = SpecialAccountType;
			fieldTable[fieldCount++] = AccountNumber;
			fieldTable[fieldCount++] = BankNumber;
			fieldTable[fieldCount++] = Description;
			fieldTable[fieldCount++] = NonInclusiveBalance;
			fieldTable[fieldCount++] = Balance;
			fieldTable[fieldCount++] = TaxLineInfo;
			fieldTable[fieldCount++] = CashFlowClassification;
			fieldTable[fieldCount++] = OpeningBalance;
			fieldTable[fieldCount++] = OpeningBalanceDate;
			fieldTable[fieldCount++] = SalesTaxCode;
			fieldTable[fieldCount++] = TaxLineId;
			fieldTable[fieldCount++] = Currency;
			fieldTable[fieldCount++] = IsTaxAccount;
		}

		public AccountRecord2(object dataClient, object iPb) : base(iPb)
		{
			// Only an ISession client is stored as the session; other objects leave it unset.
			if (dataClient is ISession)
			{
				((QbxmlMessage)(this)).Session = (ISession) dataClient;
			}

			// Fields are created after the session is set.
			this.InitializeFields();
		}

		/// <summary>
		/// Sets the Account Active flag.
		/// @param parambool true if the object is active
		/// </summary>
		public void SetIsActive(bool paramBool)
		{
			IsActive.SetFlag(paramBool);
		}

		/// <summary>
		/// Sets the Account Parent full name.
		/// @param paramstring parent full name
		/// </summary>
		public void SetParentName(string paramstring)
		{
			Parent.SetFullName(paramstring);
		}

		/// <summary>
		/// Sets the Account Parent list ID.
		/// @param paramstring parent
		/// </summary>
		public void SetParentListId(string paramstring)
		{
			Parent.SetListId(paramstring);
		}

		/// <summary>
		/// Sets the Account Name.
		/// @param paramstring name
		/// </summary>
		public void SetAccountName(string paramstring)
		{
			AccountName.SetText(paramstring);
		}

		/// <summary>
		/// Sets the Account Number.
		/// @param paramstring number
		/// </summary>
		public void SetAccountNumber(string paramstring)
		{
			AccountNumber.SetText(paramstring);
		}

		/// <summary>
		/// Sets the Account Bank Account Number.
		/// @param paramstring number
		/// </summary>
		public void SetBankNumber(string paramstring)
		{
			BankNumber.SetText(paramstring);
		}

		/// <summary>
		/// Sets the Opening Balance.
		/// @param paramstring bal
		/// </summary>
		public void SetOpeningBalance(string paramstring)
		{
			OpeningBalance.SetAmount(paramstring);
		}

		/// <summary>
		/// Sets the Opening Balance Date.
		/// @param paramstring dt
		/// </summary>
		public void BuildNameQuery(string paramstring)
		{
			OpeningBalanceDate.SetText(paramstring);
		}

		/// <summary>
		/// Sets the Account Description.
		/// @param paramstring desc
		/// </summary>
		public void SetDescription(string paramstring)
		{
			Description.SetText(paramstring);
		}

		/// <summary>
		/// Sets the Account Type.
		/// @param paramint type
		/// </summary>
		public void SetAccountType(int paramInt)
		{
			AccountType.SetCode(paramInt);
		}

		/// <summary>
		/// Gets the Account ListID
		/// @RETURN paramString the value associated with this element
		/// </summary>
		public string GetListId()
		{
			string paramString = ListId.GetText();
			return paramString;
		}

		/// <summary>
		/// Gets the Account Active flag.
		/// @RETURN paramboolean true if the element is active
		/// </summary>
		public bool GetIsActive()
		{
			bool paramBoolean = IsActive.GetFlag();
			return paramBoolean;
		}

		/// <summary>
		/// Gets the Account Parent list ID
		/// @RETURN paramString value the Account Parent list ID
		/// </summary>
		public string GetParentListId()
		{
			string paramString = Parent.GetListId();
			return paramString;
		}

		/// <summary>
		/// Gets the Account Parent FullName
		/// @RETURN paramString value the Account Parent FullName
		/// </summary>
		public string GetParentFullName()
		{
			string paramString = Parent.GetFullName();
			return paramString;
		}

		/// <summary>
		/// Gets the Account Name
		/// @RETURN paramString value the Account Name
		/// </summary>
		public string GetAccountName()
		{
			string paramString = AccountName.GetText();
			return paramString;
		}

		/// <summary>
		/// Gets the Account Number
		/// @RETURN paramString value the Account Number
		/// </summary>
		public string GetAccountNumber()
		{
			string paramString = AccountNumber.GetText();
			return paramString;
		}

		/// <summary>
		/// Gets the Account Bank Account Number
		/// @RETURN paramString value the Account Bank Account Number
		/// </summary>
		public string GetBankNumber()
		{
			string paramString = BankNumber.GetText();
			return paramString;
		}

		/// <summary>
		/// Gets the Account Balance
		/// @RETURN paramString value the Account Balance
		/// </summary>
		public string GetBalance()
		{
			string paramString = Balance.GetAmount();
			return paramString;
		}

		/// <summary>
		/// Gets the Account Description
		/// @RETURN paramString value the Account Description
		/// </summary>
		public string GetDescription()
		{
			string paramString = Description.GetText();
			return paramString;
		}

		/// <summary>
		/// Gets the Account Type
		/// @RETURN paramInt value the Account Type
		/// </summary>
		public int GetAccountType()
		{
			int paramInt = AccountType.GetCode();
			return paramInt;
		}

		/// <summary>
		/// Account add and modify messages are refused below version 6.0 with error 421.
		/// </summary>
		protected internal override void ValidateRequest()
		{
			if (IsVersionAtLeast("6.0"))
			{
			}
			else
			{
				throw new QbRequestException(421, "QBXMLVersion must be 6.0 or higher to modify Accounts.");
			}
		}

		/// <summary>
		/// An account type outside the documented list comes back as code 18; it is reported as
		/// warning 104 and cleared to 0.
		/// </summary>
		protected internal override void CheckAccountType(XmlMessageParser paramQBFCXMLUtility)
		{
			if (GetAccountType() == 18)
			{
				AddWarning(104, "QuickBooks has returned an undocumented Account Type.");
				SetAccountType(0);
			}
		}
	}
}
