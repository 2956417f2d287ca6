/*
 * Models a customer list record. InitializeFields creates every field descriptor with its XML
 * element name, registers enum options, sets minimum versions for add and modify requests plus
 * optional and exclusion flags, and places each descriptor in a fixed slot of the 57-entry Fields
 * array. Typed Get/Set methods are thin wrappers over those descriptors, and repeating groups
 * (ship-to addresses, additional notes, additional contacts, returned contacts) are exposed as a
 * count plus indexed accessors. ReadField maps named property reads and writes from a
 * ConnectionOptions onto these wrappers and passes any other name to the base class.
 */
using System;
using System.Web;

namespace QuickBooksAdapter
{
	internal sealed class Customer : RecordBase
	{
		internal StringField Id;
		internal StringField TimeCreated;
		internal StringField TimeModified;
		internal StringField EditSequence;
		internal StringField CustomerName;
		internal StringField FullName;
		internal StringField CompanyName;
		internal StringField Salutation;
		internal StringField FirstName;
		internal StringField MiddleInitial;
		internal StringField LastName;
		internal StringField JobDescription;
		internal StringField Notes;
		internal StringField Phone;
		internal StringField AltPhone;
		internal StringField Fax;
		internal StringField Email;
		internal StringField Cc;
		internal StringField SeparateContact;
		internal StringField AltContactName;
		internal StringField ResaleNumber;
		internal StringField AccountNumber;
		internal StringField PrintAs;
		internal DollarAmountField NonInclusiveBalance;
		internal DollarAmountField OpeningBalance;
		internal DollarAmountField Balance;
		internal DollarAmountField CreditLimit;
		internal DateField JobStartDate;
		internal DateField JobProjectedEndDate;
		internal DateField JobEndDate;
		internal DateField OpeningBalanceDate;
		internal Address BillingAddress;
		internal Address ShippingAddress;
		internal Address BillingAddressBlock;
		internal Address ShippingAddressBlock;
		internal ReferenceField JobType;
		internal ReferenceField PriceLevel;
		internal ReferenceField TaxCode;
		internal ReferenceField TaxItem;
		internal ReferenceField Parent;
		internal ReferenceField CustomerType;
		internal ReferenceField Terms;
		internal ReferenceField SalesRep;
		internal ReferenceField PreferredPaymentMethod;
		internal ReferenceField Class;
		internal BoolField IsActive;
		internal EnumField JobStatus;
		internal EnumField PreferredDeliveryMethod;
		internal CreditCardInfo JobDetails;
		/// <summary>
		/// Built from the existing contact and name descriptors rather than new ones, so it has no
		/// slot of its own in Fields.
		/// </summary>
		internal AddressBlock NameFormatter;
		internal IntField Sublevel;
		internal StringField SalesTaxCountry;
		internal StringField ExternalGUID;
		internal ReferenceField Currency;
		internal ShipToAddressGroup ShipToAddress;
		internal AdditionalNotesList AdditionalNotes;
		internal AdditionalContactList AdditionalContactRef;
		internal ContactsResultList ContactsRet;
		/// <summary>
		/// Mirrors whether PreferredDeliveryMethod goes into requests; the field itself starts
		/// excluded.
		/// </summary>
		internal bool IncludePreferredDeliveryMethod;
		/// <summary>
		/// Copied into both address fields and the ship-to group whenever it is set through
		/// ReadField.
		/// </summary>
		internal bool OmitEmptyAddressFields;

		internal override string EntityName()
		{
			string ret = "Customer";
			return ret;
		}
		
		protected internal override void InitializeFields()
		{
			// FieldCount must equal the array length. Every index from 0 to 56 is assigned exactly
			// once below, so a new field needs both values raised and an unused slot.
			Fields = new FieldDescriptor[57];
			FieldCount = 57;
		
			Id = new StringField(this, "", "Id", "ListID", 2, 0, 2);
			TimeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			TimeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			EditSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			CustomerName = new StringField(this, "", "CustomerName", "Name", 0, 1, 2, 41);
			Parent = new ReferenceField(this, "", "Parent", "ParentRef", 1, 1, 2);
			FullName = new StringField(this, "", "FullName", "FullName", 2, 2, 0, 209);
			IsActive = new BoolField(this, true, "IsActive", "IsActive", 1, 1, 2);
			Class = new ReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);
			Sublevel = new IntField(this, 0, "Sublevel", "Sublevel", 2, 2, 0);
			CompanyName = new StringField(this, "", "CompanyName", "CompanyName", 1, 1, 2, 41);
			Salutation = new StringField(this, "", "Salutation", "Salutation", 1, 1, 2, 15);
			FirstName = new StringField(this, "", "FirstName", "FirstName", 1, 1, 2, 41);
			MiddleInitial = new StringField(this, "", "MiddleInitial", "MiddleName", 1, 1, 2, 41);
			LastName = new StringField(this, "", "LastName", "LastName", 1, 1, 2, 41);
			BillingAddress = new Address(this, "", "BillingAddress", "BillAddress", 1, 1, 2);
			ShippingAddress = new Address(this, "", "ShippingAddress", "ShipAddress", 1, 1, 2);
			PrintAs = new StringField(this, "", "PrintAs", "PrintAs", 1, 1, 2, 110);
			Phone = new StringField(this, "", "Phone", "Phone", 1, 1, 2, 21);
			AltPhone = new StringField(this, "", "AltPhone", "AltPhone", 1, 1, 2, 21);
			Fax = new StringField(this, "", "Fax", "Fax", 1, 1, 2, 21);
			Email = new StringField(this, "", "Email", "Email", 1, 1, 2, 99);
			Cc = new StringField(this, "", "Cc", "Cc", 1, 1, 2, 1023);
			SeparateContact = new StringField(this, "", "SeparateContact", "Contact", 1, 1, 2, 41);
			AltContactName = new StringField(this, "", "AltContactName", "AltContact", 1, 1, 2, 41);
			AdditionalContactRef = new AdditionalContactList(this, "AdditionalContactRef", "", "AdditionalContactRef", "", 1, 1, 2);
			ContactsRet = new ContactsResultList(this, "ContactsRet", "", "ContactsRet", "", 1, 1, 2);
			CustomerType = new ReferenceField(this, "", "CustomerType", "CustomerTypeRef", 1, 1, 2);
			Terms = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
			SalesRep = new ReferenceField(this, "", "SalesRep", "SalesRepRef", 1, 1, 2);
			NonInclusiveBalance = new DollarAmountField(this, "", "NonInclusiveBalance", "Balance", 2, 2, 2);
			OpeningBalance = new DollarAmountField(this, "", "OpeningBalance", "OpenBalance", 1, 2, 2);
			OpeningBalanceDate = new DateField(this, "", "OpeningBalanceDate", "OpenBalanceDate", 1, 2, 2);
			Balance = new DollarAmountField(this, "", "Balance", "TotalBalance", 2, 2, 2);
			TaxCode = new ReferenceField(this, "", "TaxCode", "SalesTaxCodeRef", 1, 1, 2);
			TaxItem = new ReferenceField(this, "", "TaxItem", "ItemSalesTaxRef", 1, 1, 2);
			ResaleNumber = new StringField(this, "", "ResaleNumber", "ResaleNumber", 1, 1, 2, 15);
			AccountNumber = new StringField(this, "", "AccountNumber", "AccountNumber", 1, 1, 2, 99);
			CreditLimit = new DollarAmountField(this, "", "CreditLimit", "CreditLimit", 1, 1, 2);
			PriceLevel = new ReferenceField(this, "", "PriceLevel", "PriceLevelRef", 1, 1, 2);
			// The last argument matches the number of options registered below: six here and four
			// for PreferredDeliveryMethod.
			JobStatus = new EnumField(this, 0, "JobStatus", "JobStatus", 1, 1, 2, 6);
			Notes = new StringField(this, "", "Notes", "Notes", 1, 1, 2);
			// JobDetails is built without the owner or element-name arguments the other fields
			// receive, yet it is still placed in Fields at slot 42.
			JobDetails = new CreditCardInfo();
			PreferredPaymentMethod = new ReferenceField(this, "", "PreferredPaymentMethod", "PreferredPaymentMethodRef", 1, 1, 2);
			JobStartDate = new DateField(this, "", "JobStartDate", "JobStartDate", 1, 1, 2);
			JobProjectedEndDate = new DateField(this, "", "JobProjectedEndDate", "JobProjectedEndDate", 1, 1, 2);
			JobEndDate = new DateField(this, "", "JobEndDate", "JobEndDate", 1, 1, 2);
			JobDescription = new StringField(this, "", "JobDescription", "JobDesc", 1, 1, 2, 99);
			JobType = new ReferenceField(this, "", "JobType", "JobTypeRef", 1, 1, 2);
			NameFormatter = new AddressBlock(SeparateContact, Salutation, FirstName, MiddleInitial, LastName);
			ShippingAddressBlock = new Address(this, "", "ShippingAddressBlock", "ShipAddressBlock", 2, 2, 2);
			BillingAddressBlock = new Address(this, "", "BillingAddressBlock", "BillAddressBlock", 2, 2, 2);
			SalesTaxCountry = new StringField(this, "", "SalesTaxCountry", "SalesTaxCountry", 1, 1, 2);
			Currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
			ExternalGUID = new StringField(this, "", "ExternalGUID", "ExternalGUID", 1, 2, 2);
			PreferredDeliveryMethod = new EnumField(this, 0, "PreferredDeliveryMethod", "PreferredDeliveryMethod", 1, 1, 2, 4);
			ShipToAddress = new ShipToAddressGroup(this, "", "ShipToAddress", "ShipToAddress", "ShipToAddress", 1, 1, 2);
			AdditionalNotes = new AdditionalNotesList(this, "", "AdditionalNotes", "AdditionalNotesRet", "AdditionalNotesRet", 1, 1, 2);

			// Each option name maps to a numeric value, for example "Awarded" to 3 and
			// "NotAwarded" to 6.
			JobStatus.SetOption("None", 1);
			JobStatus.SetOption("Pending", 2);
			JobStatus.SetOption("Awarded", 3);
			JobStatus.SetOption("InProgress", 4);
			JobStatus.SetOption("Closed", 5);
			JobStatus.SetOption("NotAwarded", 6);

			PreferredDeliveryMethod.SetOption("None", 1);
			PreferredDeliveryMethod.SetOption("Email", 2);
			PreferredDeliveryMethod.SetOption("Fax", 3);
			PreferredDeliveryMethod.SetOption("Mail", 4);

			// These set the add-request minimum versions. The SetModMinVersion calls further down
			// set the modify counterparts, and some fields get only one of the two, for example
			// PriceLevel only an add minimum and Parent only a modify minimum.
			PriceLevel.SetMinVersion("4.0");					// PriceLevelRef
			Notes.SetMinVersion("3.0");				// Notes
			PreferredPaymentMethod.SetMinVersion("3.0");				// PreferredPaymentMethodRef
			JobDetails.SetMinVersion("3.0");				// Job Info
			SalesTaxCountry.SetMinVersion("6.0");					// SalesTaxCountry
			Currency.SetMinVersion("8.0");				// CurrencyRef
			ExternalGUID.SetMinVersion("8.0");				// ExternalGUID
			Cc.SetMinVersion("12.0");				// Copy of Email
			PreferredDeliveryMethod.SetMinVersion("12.0");				// PreferredDeliveryMethod
			ShipToAddress.SetMinVersion("12.0");				// ShipToAddress
			AdditionalNotes.SetMinVersion("12.0");				// AdditionalNotes
			Class.SetMinVersion("12.0");				// Class
			AdditionalContactRef.SetMinVersion("12.0");				// AdditionalContactRef
			ContactsRet.SetMinVersion("13.0");				// ContactsRet
			
			PriceLevel.MarkOptional();
			Notes.MarkOptional();
			JobDetails.MarkOptional();
			JobStatus.MarkOptional();
			JobStartDate.MarkOptional();
			JobProjectedEndDate.MarkOptional();
			JobEndDate.MarkOptional();
			JobDescription.MarkOptional();
			JobType.MarkOptional();
			AccountNumber.MarkOptional();
			PreferredPaymentMethod.MarkOptional();
			CreditLimit.MarkOptional();
			SalesTaxCountry.MarkOptional();
			TaxItem.MarkOptional();
			TaxCode.MarkOptional();
			SalesRep.MarkOptional();
			CustomerType.MarkOptional();
			SeparateContact.MarkOptional();
			AltContactName.MarkOptional();
			IsActive.MarkOptional();
			Currency.MarkOptional();
			ExternalGUID.MarkOptional();
			PreferredDeliveryMethod.MarkOptional();
			// Starts excluded from requests; SetIncludePreferredDeliveryMethod is the switch that
			// puts it back in.
			PreferredDeliveryMethod.ExcludeFromRequest();
			Parent.SetHierarchical();
			PrintAs.ExcludeFromRequest(); // PrintAs exclude from add
			// The reference is also given the alternative element name "TaxCodeRef".
			TaxCode.SetLegacyName("TaxCodeRef");
			TaxItem.SetLegacyName("EXCLUDEOLD");
			PriceLevel.SetLegacyName("EXCLUDEOLD");
			// This runs from the constructor before OmitEmptyAddressFields is assigned, so it
			// passes the bool's default false. Later changes arrive through the
			// OmitEmptyAddressFields branch of ReadField.
			BillingAddress.SetOmitEmptyFields(OmitEmptyAddressFields);
			ShippingAddress.SetOmitEmptyFields(OmitEmptyAddressFields);
			ShipToAddress.SetAddressMode(OmitEmptyAddressFields);					// Write attributes for ShipToAddress aggregate
			Parent.SetModMinVersion("3.0");					// ParentRef
			IsActive.SetModMinVersion("3.0");
			CustomerType.SetModMinVersion("3.0");					// CustomerTypeRef
			Terms.SetModMinVersion("3.0");				// TermsRef
			SalesRep.SetModMinVersion("3.0");					// SalesRepRef
			TaxCode.SetModMinVersion("3.0");				// SalesTaxCodeRef
			TaxItem.SetModMinVersion("3.0");				// ItemSalesTaxRef
			ResaleNumber.SetModMinVersion("3.0");				// ResaleNumber
			JobStatus.SetModMinVersion("3.0");				// JobStatus
			JobStartDate.SetModMinVersion("3.0");				// JobStartDate
			JobProjectedEndDate.SetModMinVersion("3.0");				// JobProjectedEndDate
			JobEndDate.SetModMinVersion("3.0");				// JobEndDate
			JobDescription.SetModMinVersion("3.0");				// JobDescription
			JobType.SetModMinVersion("3.0");				// JobTypeRef

			Cc.SetModMinVersion("12.0");				// Copy of Email
			PreferredDeliveryMethod.SetModMinVersion("12.0");				// PreferredDeliveryMethod
			ShipToAddress.SetModMinVersion("12.0");				// ShipToAddress
			Class.SetModMinVersion("12.0");				// Class
			AdditionalContactRef.SetModMinVersion("12.0");				// AdditionalContactRef
			ContactsRet.SetModMinVersion("13.0");				// ContactsRet

			// The index, not the order of these statements, fixes each field's position. Parent
			// goes to slot 8 ahead of FullName in 5, and ShipToAddress fills slot 17 near the end.
			Fields[0] = Id;
			Fields[1] = TimeCreated;
			Fields[2] = TimeModified;
			Fields[3] = EditSequence;
			Fields[4] = CustomerName;
			Fields[8] = Parent;
			Fields[5] = FullName;
			Fields[6] = IsActive;
			Fields[7] = Class;
			Fields[9] = Sublevel;
			Fields[10] = CompanyName;
			Fields[11] = Salutation;
			Fields[12] = FirstName;
			Fields[13] = MiddleInitial;
			Fields[14] = LastName;
			Fields[15] = BillingAddress;
			Fields[16] = ShippingAddress;
			Fields[18] = PrintAs;
			Fields[19] = Phone;
			Fields[20] = AltPhone;
			Fields[21] = Fax;
			Fields[22] = Email;
			Fields[23] = Cc;
			Fields[24] = SeparateContact;
			Fields[25] = AltContactName;
			Fields[26] = AdditionalContactRef;
			Fields[27] = ContactsRet;
			Fields[28] = CustomerType;
			Fields[29] = Terms;
			Fields[30] = SalesRep;
			Fields[31] = NonInclusiveBalance;
			Fields[32] = OpeningBalance;
			Fields[33] = OpeningBalanceDate;
			Fields[34] = Balance;
			Fields[35] = TaxCode;
			Fields[36] = TaxItem;
			Fields[38] = ResaleNumber;
			Fields[39] = AccountNumber;
			Fields[40] = CreditLimit;
			Fields[52] = PriceLevel;
			Fields[44] = JobStartDate;
			Fields[43] = JobStatus;
			Fields[45] = JobProjectedEndDate;
			Fields[46] = JobEndDate;
			Fields[47] = JobDescription;
			Fields[48] = JobType;
			Fields[49] = Notes;
			Fields[41] = PreferredPaymentMethod;
			Fields[42] = JobDetails;
			Fields[55] = ShippingAddressBlock;
			Fields[56] = BillingAddressBlock;
			Fields[37] = SalesTaxCountry;
			Fields[53] = ExternalGUID;
			Fields[54] = Currency;
			Fields[17] = ShipToAddress;
			Fields[50] = AdditionalNotes;
			Fields[51] = PreferredDeliveryMethod;
		}
		
		/// <summary>
		/// ParentContext is set only when the parent is a ListContext and is otherwise left
		/// untouched. InitializeFields must run before any accessor, because every descriptor is
		/// null until then.
		/// </summary>
		public Customer(object _parent, object _report) : base(_report)
		{																				
			if(_parent is ListContext)
			{
				ParentContext = (ListContext)_parent;
			}
			InitializeFields();
			IncludePreferredDeliveryMethod = false;
			OmitEmptyAddressFields = false;
		}
		
		public CreditCardInfo GetJobDetails()
		{
			CreditCardInfo ret = JobDetails;
			return ret;
		}
		
		public string GetId()
		{
			string ret = Id.GetValue();
			return ret;
		}

		public string GetCustomerName()
		{
			string ret = CustomerName.GetValue();
			return ret;
		}

		public bool GetIsActive()
		{
			bool ret = IsActive.GetValue();
			return ret;
		}

		public string GetParentId()
		{
			string ret = Parent.GetFullName();
			return ret;
		}

		public string GetParentName()
		{
			string ret = Parent.GetListId();
			return ret;
		}

		public string GetCompanyName()
		{
			string ret = CompanyName.GetValue();
			return ret;
		}

		public string GetClassName()
		{
			string ret = Class.GetListId();
			return ret;
		}

		public string GetClassId()
		{
			string ret = Class.GetFullName();
			return ret;
		}

		public void SetCustomerName(string sVal)
		{
			CustomerName.Assign(sVal);
		}

		public void SetIsActive(bool bVal)
		{
			// Booleans go through AssignWithFlag, while the string setters use Assign.
			IsActive.AssignWithFlag(bVal);
		}

		public void SetParentId(string sVal)
		{
			Parent.SetFullName(sVal);
		}

		public void SetParentName(string sVal)
		{
			Parent.SetListId(sVal);
		}

		public void SetCompanyName(string sVal)
		{
			CompanyName.Assign(sVal);
		}

		public void SetClassName(string sVal)
		{
			Class.SetListId(sVal);
		}

		public void SetClassId(string sVal)
		{
			Class.SetFullName(sVal);
		}

		public string GetFormattedName()
		{
			// The name comes from NameFormatter, which draws on the contact, salutation and name
			// descriptors it was built with.
			string ret = NameFormatter.GetFullName();
			return ret;
		}

		public string GetAltContactName()
		{
			string ret = AltContactName.GetValue();
			return ret;
		}

		public void SetNameFormatValue(string bVal)
		{
			// Resets the formatter and parses the given text through it, which acts on the same
			// name descriptors the individual getters read.
			NameFormatter.ResetAndParse(bVal);
		}

		public void SetAltContactName(string bVal)
		{
			AltContactName.Assign(bVal);
		}

		public string GetBillingAddress()
		{
			string ret = BillingAddress.GetAddressText();
			return ret;
		}

		public string GetShippingAddress()
		{
			string ret = ShippingAddress.GetAddressText();
			return ret;
		}

		public string GetPhone()
		{
			string ret = Phone.GetValue();
			return ret;
		}

		public string GetAltPhone()
		{
			string ret = AltPhone.GetValue();
			return ret;
		}
		
		public string GetFax()
		{
			string ret = Fax.GetValue();
			return ret;
		}
		
		public string GetEmail()
		{
			string ret = Email.GetValue();
			return ret;
		}
		
		public string GetCc()
		{
			string ret = Cc.GetValue();
			return ret;
		}
		
		public string GetTaxCodeId()
		{
			string ret = TaxCode.GetFullName();
			return ret;
		}
		
		public string GetTaxCodeName()
		{
			string ret = TaxCode.GetListId();
			return ret;
		}
		
		public string GetTaxItemId()
		{
			string ret = TaxItem.GetFullName();
			return ret;
		}
		
		public string GetTaxItemName()
		{
			string ret = TaxItem.GetListId();
			return ret;
		}
		
		public string GetResaleNumber()
		{
			string ret = ResaleNumber.GetValue();
			return ret;
		}
		
		public string GetBalance()
		{
			string ret = Balance.GetText();
			return ret;
		}
		
		public string GetCreditLimit()
		{
			string ret = CreditLimit.GetText();
			return ret;
		}
		
		public string GetAccountNumber()
		{
			string ret = AccountNumber.GetValue();
			return ret;
		}
		
		public string GetCustomerTypeId()
		{
			string ret = CustomerType.GetFullName();
			return ret;
		}
		
		public string GetCustomerTypeName()
		{
			string ret = CustomerType.GetListId();
			return ret;
		}
		
		public string GetTermsId()
		{
			string ret = Terms.GetFullName();
			return ret;
		}
		
		public string GetTermsName()
		{
			string ret = Terms.GetListId();
			return ret;
		}
		
		public string GetSalesRepId()
		{
			string ret = SalesRep.GetFullName();
			return ret;
		}
		
		public string GetSalesRepName()
		{
			string ret = SalesRep.GetListId();
			return ret;
		}
		
		public string GetNotes()
		{
			string ret = Notes.GetValue();
			return ret;
		}
		
		public string GetPreferredDeliveryMethod()
		{
			// Returns the field's raw value rather than a mapped option name.
			string ret = PreferredDeliveryMethod.GetRawValue();
			return ret;
		}

		public int GetShipToAddressCount()
		{
			int ret = ShipToAddress.GetAddressCount();
			return ret;
		}
		
		/// <summary>
		/// Any index outside the ship-to lines yields an empty string instead of an exception. A
		/// valid entry is returned as the XML the address builds for itself.
		/// </summary>
		public string GetShipToAddressAt(int i)
		{
			if(i < 0 || i >= ShipToAddress.GetLines().Size())
			{
				return "";
			}
			
			Address tempShipTo;

			tempShipTo = (Address)ShipToAddress.GetLines().ItemAt(i);
			
			string sRetVal = tempShipTo.TryBuildAddressXml();
			return sRetVal;
		}
		
		public int GetAdditionalNotesCount()
		{
			int ret = AdditionalNotes.GetCount();
			return ret;
		}
		
		public string GetAdditionalNoteText(int i)
		{
			// Same bounds rule as the ship-to getter: an out-of-range index returns "" and a valid
			// one returns that note's XML.
			if(i < 0 || i >= AdditionalNotes.GetLines().Size())
			{
				return "";
			}
			
			AdditionalNotes temp;
				
			temp = (AdditionalNotes)AdditionalNotes.GetLines().ItemAt(i);
			
			string sRetVal = temp.GetNoteXml();
			return sRetVal;
		}
		
		public int GetAdditionalContactRefCount()
		{
			int ret = AdditionalContactRef.Count();
			return ret;
		}
		
		public string GetAdditionalContactRefName(int index)
		{
			string ret = AdditionalContactRef.GetNameAt(index);
			return ret;
		}
		
		public string GetAdditionalContactRefValue(int index)
		{
			string ret = AdditionalContactRef.GetValueAt(index);
			return ret;
		}
		
		public int GetContactsRetCount()
		{
			// For ContactsRet, GetLines yields the count itself, unlike the ship-to and notes
			// groups, whose GetLines returns a collection.
			int ret = ContactsRet.GetLines();
			return ret;
		}
		
		public string GetContactsRetValue(int index)
		{
			string ret = ContactsRet.GetValueAt(index);
			return ret;
		}
		
		public void SetBillingAddress(string bVal)
		{
			BillingAddress.SetAddressText(bVal);
		}
		
		public void SetShippingAddress(string bVal)
		{
			ShippingAddress.SetAddressText(bVal);
		}
		
		public void SetPhone(string sVal)
		{
			Phone.Assign(sVal);
		}

		public void SetAltPhone(string sVal)
		{
			AltPhone.Assign(sVal);
		}

		public void SetFax(string sVal)
		{
			Fax.Assign(sVal);
		}

		public void SetEmail(string sVal)
		{
			Email.Assign(sVal);
		}

		public void SetCc(string sVal)
		{
			Cc.Assign(sVal);
		}

		public void SetTaxCodeId(string sVal)
		{
			TaxCode.SetFullName(sVal);
		}
		
		public void SetTaxCodeName(string sVal)
		{
			TaxCode.SetListId(sVal);
		}

		public void SetTaxItemId(string sVal)
		{
			TaxItem.SetFullName(sVal);
		}
		
		public void SetTaxItemName(string sVal)
		{
			TaxItem.SetListId(sVal);
		}

		public void SetResaleNumber(string sVal)
		{
			ResaleNumber.Assign(sVal);
		}

		public void SetCreditLimit(string lVal)
		{
			// The text is parsed as a dollar amount, and GetCreditLimit returns the field's text
			// form.
			CreditLimit.ParseDollarAmount(lVal);
		}

		public void SetAccountNumber(string sVal)
		{
			AccountNumber.Assign(sVal);
		}

		public void SetCustomerTypeId(string sVal)
		{
			CustomerType.SetFullName(sVal);
		}

		public void SetCustomerTypeName(string sVal)
		{
			CustomerType.SetListId(sVal);
		}

		public void SetTermsId(string sVal)
		{
			Terms.SetFullName(sVal);
		}

		public void SetTermsName(string sVal)
		{
			Terms.SetListId(sVal);
		}

		public void SetSalesRepId(string sVal)
		{
			SalesRep.SetFullName(sVal);
		}

		public void SetSalesRepName(string sVal)
		{
			SalesRep.SetListId(sVal);
		}
		
		public void SetNotes(string sVal)
		{
			Notes.Assign(sVal);
		}

		public void SetPreferredDeliveryMethod(string bVal)
		{
			PreferredDeliveryMethod.ParseValue(bVal);
		}
		
		public void SetShipToAddressCount(int size)						// ShipToAddressCount
		{
			// Sets how many ship-to addresses exist. Call this before SetShipToAddressAt, which
			// ignores indexes at or beyond this count.
			ShipToAddress.SetAddressCount(size);
		}
		
		public void SetShipToAddressAt(int i, string sVal)				// ShipToAddressAggregate
		{
			// An out-of-range index is silently ignored. With a count of 2, indexes 0 and 1 are
			// parsed and index 2 does nothing.
			if(i < 0 || i >= ShipToAddress.GetAddressCount())
			{
				return;
			}
			
			Address tempShipTo;

			tempShipTo = (Address)ShipToAddress.GetLines().ItemAt(i);
			
			tempShipTo.ParseAddress(sVal);
		}
		
		public void SetAdditionalNotesCount(int bVal)						// OtherNotesCount
		{
			// Grows the list with blank notes or truncates it, as AdditionalNotesList.ResizeTo
			// does.
			AdditionalNotes.ResizeTo(bVal);
		}
		
		public void SetAdditionalNoteText(int i, string sVal)				// OtherNotesAggregate
		{
			// Out-of-range indexes are ignored, so the count must be set first.
			if(i < 0 || i >= AdditionalNotes.GetCount())
			{
				return;
			}
			
			AdditionalNotes temp = (AdditionalNotes)AdditionalNotes.GetLines().ItemAt(i);
			
			((LineAggregate)temp).ParseXml(sVal);
			// Marking the note included after parsing is what lets AdditionalNotesList.BuildXml
			// emit it, since that method skips items that are not included.
			temp.SetIncluded(true);
		}
		
		public void SetAdditionalContactRefCount(int bVal)						// AdditionalContactRefCount
		{			
			AdditionalContactRef.Resize(bVal);
		}
		
		public void SetAdditionalContactRefName(int i, string sVal)				// AdditionalContactRefName
		{
			// No bounds check here; the ReadField branch checks the index against the count before
			// calling.
			AdditionalContactRef.SetNameAt(i, sVal);			
		}
		
		public void SetAdditionalContactRefValue(int i, string sVal)				// AdditionalContactRefValue
		{
			AdditionalContactRef.SetValueAt(i, sVal);
		}
		
		public void SetContactsRetCount(int bVal)
		{
			ContactsRet.Resize(bVal);
		}
		
		public void SetContactsRetValue(int i, string sVal)
		{
			ContactsRet.SetValueAt(i, sVal);
		}

		public void SetIncludePreferredDeliveryMethod(bool bVal)						
		{
			// The flag and the field's request inclusion are changed together so
			// GetIncludePreferredDeliveryMethod reports what will be sent.
			IncludePreferredDeliveryMethod = bVal;
			if(IncludePreferredDeliveryMethod)
			{
				PreferredDeliveryMethod.IncludeInRequest();
			}
			else
			{
				PreferredDeliveryMethod.ExcludeFromRequest();
			}
		}
		
		public bool GetIncludePreferredDeliveryMethod()
		{
			bool ret = IncludePreferredDeliveryMethod;
			return ret;
		}
		
		protected internal override void ApplyFieldChange(int i, int srvRqOp)
		{
			// Only index -1, the contact-name entry that GetFieldName reports as "ContactName", is
			// handled, by removing srvRqOp from NameFormatter. Any other index raises
			// RequestException 902 with the index in the message.
			if(i == -1)
			{
				NameFormatter.RemoveAt(srvRqOp);
			}
			else
			{
				throw new RequestException(902, "Invalid field index " + i);
			}
		}
		
		protected internal override void AttachContext(QbXmlParser kWriter)
		{
			// Each of the four list-style members receives the parser, so every one of them must
			// exist before this is called.
			ShipToAddress.AttachParser(kWriter);
			AdditionalNotes.AttachParser(kWriter);
			AdditionalContactRef.AttachParser(kWriter);
			ContactsRet.AttachParser(kWriter);
		}
		
		protected internal override string GetFieldName(int i)
		{
			// Only -1 has a name; every other index reports "Unknown".
			switch(i)
			{
				case -1: return "ContactName"; 
			}
			
			return "Unknown";
		}
		
		/// <summary>
		/// Handles the customer-specific properties by name. A get returns the value as text, a set
		/// stores the reader's value and returns "", and a name not matched here falls through to
		/// base.ReadField.
		/// </summary>
		protected internal override string ReadField(ConnectionOptions kReader)
		{
			int index;

			// PrintAs is excluded from requests in InitializeFields yet stays readable and
			// writable here.
			if(kReader.IsProperty("PrintAs"))
			{
				if(kReader.IsGet())
				{
					return PrintAs.GetValue();
				}
				else
				{
					PrintAs.Assign(kReader.GetString());
					return "";
				}
			}
			else if(kReader.IsProperty("PreferredDeliveryMethod"))
			{
				if(kReader.IsGet())
				{
					return GetPreferredDeliveryMethod();
				}
				else
				{
					SetPreferredDeliveryMethod(kReader.GetString());
					return "";
				}
			}
			else if(kReader.IsProperty("ShipToAddressCount"))
			{
				if(kReader.IsGet())
				{
					// Counts are returned as decimal text, so 3 becomes "3".
					return "" + GetShipToAddressCount();
				}
				else
				{
					SetShipToAddressCount(kReader.GetInt());
					return "";
				}
			}
			else if(kReader.IsProperty("ShipToAddressAggregate"))
			{
				// The index is read once and used for both get and set. Range checks are left to
				// the get and set helpers.
				index = kReader.GetIndex();
				if(kReader.IsGet())
				{
					return GetShipToAddressAt(index);
				}
				else
				{
					SetShipToAddressAt(index, kReader.GetString());
					return "";
				}
			}
			else if(kReader.IsProperty("AdditionalNotesCount"))
			{
				if(kReader.IsGet())
				{
					return "" + GetAdditionalNotesCount();
				}
				else
				{
					SetAdditionalNotesCount(kReader.GetInt());
					return "";
				}
			}
			else if(kReader.IsProperty("AdditionalNotesAggregate"))
			{
				index = kReader.GetIndex();
				if(kReader.IsGet())
				{
					return GetAdditionalNoteText(index);
				}
				else
				{
					SetAdditionalNoteText(index, kReader.GetString());
					return "";
				}
			}
			else if(kReader.IsProperty("Cc"))						
			{
				if(kReader.IsGet())
				{
					return GetCc();
				}
				else
				{
					SetCc(kReader.GetString());
					return "";
				}
			}
			else if(kReader.IsProperty("IncludePreferredDeliveryMethod"))						
			{
				if(kReader.IsGet())
				{
					// Concatenating a bool gives "True" or "False".
					return "" + GetIncludePreferredDeliveryMethod();
				}
				else
				{
					SetIncludePreferredDeliveryMethod(kReader.GetBool());
					return "";
				}
			}
			else if(kReader.IsProperty("ClassId"))						
			{
				if(kReader.IsGet())
				{
					return GetClassName();
				}
				else
				{
					SetClassName(kReader.GetString());
					return "";
				}
			}
			else if(kReader.IsProperty("ClassName"))						
			{
				if(kReader.IsGet())
				{
					return GetClassId();
				}
				else
				{
					SetClassId(kReader.GetString());
					return "";
				}
			}
			else if(kReader.IsProperty("AdditionalContactRefCount"))	
			{
				if(kReader.IsGet())
				{
					return "" + GetAdditionalContactRefCount();
				}
				else
				{
					SetAdditionalContactRefCount(kReader.GetInt());
					return "";
				}
			}
			else if(kReader.IsProperty("AdditionalContactRefContactName"))
			{
				index = kReader.GetIndex();
				// An index outside the contact list returns "" for both get and set, so an
				// out-of-range write is dropped.
				if(index < 0 || index >= GetAdditionalContactRefCount())
				{
					return "";
				}
				if(kReader.IsGet())
				{
					return GetAdditionalContactRefName(index);
				}
				else
				{
					SetAdditionalContactRefName(index, kReader.GetString());
					return "";
				}
			}
			else if(kReader.IsProperty("AdditionalContactRefContactValue"))
			{
				index = kReader.GetIndex();
				if(index < 0 || index >= GetAdditionalContactRefCount())
				{
					return "";
				}
				if(kReader.IsGet())
				{
					return GetAdditionalContactRefValue(index);
				}
				else
				{
					SetAdditionalContactRefValue(index, kReader.GetString());
					return "";
				}
			}
			else if(kReader.IsProperty("ContactsRetCount"))
			{
				if(kReader.IsGet())
				{
					return "" + GetContactsRetCount();
				}
				else
				{
					SetContactsRetCount(kReader.GetInt());
					return "";
				}
			}
			else if(kReader.IsProperty("ContactsRetAggregate"))
			{
				index = kReader.GetIndex();
				// The same range check applies to the returned contacts, using the count from
				// GetContactsRetCount.
				if(index < 0 || index >= GetContactsRetCount())
				{
					return "";
				}
				if(kReader.IsGet())
				{
					return GetContactsRetValue(index);
				}
				else
				{
					SetContactsRetValue(index, kReader.GetString());
					return "";
				}
			}
			else if(kReader.IsProperty("SendContactsRet"))
			{
				if(kReader.IsGet())
				{
					// Reads and writes the send flag held by ContactsRet rather than a field of
					// this class.
					return "" + ContactsRet.GetSendFlag();
				}
				else
				{
					ContactsRet.SetSendFlag(kReader.GetBool());
					return "";
				}
			}
			else if(kReader.IsProperty("OmitEmptyAddressFields"))
			{
				if(kReader.IsGet())
				{
					return "" + OmitEmptyAddressFields;
				}
				else
				{
					// The new value is stored and then pushed into both addresses and the ship-to
					// group, because InitializeFields applied only the initial value.
					OmitEmptyAddressFields = kReader.GetBool();
					BillingAddress.SetOmitEmptyFields(OmitEmptyAddressFields);
					ShippingAddress.SetOmitEmptyFields(OmitEmptyAddressFields);
					ShipToAddress.SetAddressMode(OmitEmptyAddressFields);					
					return "";
				}
			}
			// Names not handled above go to the base class.
			return base.ReadField(kReader);
		}
	}	
}
