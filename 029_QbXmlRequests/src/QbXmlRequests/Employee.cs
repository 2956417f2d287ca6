/*
 * Models an employee list record as a request: a fixed thirty-slot field table covering IDs, name
 * parts, contact and personal data, dates, billing rate and a nested payroll group. A
 * PersonNameParser ties the combined name to its salutation, first, middle and last parts. Most
 * getters and setters delegate to a single field, to that parser, to the Address field's string
 * form or to EmployeePayrollInfo. Overrides handle the ClearEarningsFlag and JobTitle properties,
 * require some form of name when validation runs with a zero argument, and accept only the index
 * -1 (the name) for case-mode changes.
 */
namespace QbXmlRequests{
	sealed internal class Employee:ListQueryRequest{
		internal StringField ListId;
		internal BooleanField IsActive;
		internal PersonNameParser NameParts;
		internal Address Address;
		internal StringField Phone;
		internal StringField Mobile;
		internal StringField Pager;
		internal StringField PagerPin;
		internal StringField AltPhone;
		internal StringField Fax;
		internal StringField Email;
		internal StringField Ssn;
		internal BillableStatusField EmployeeType;
		internal BillableStatusField Gender;
		internal DateField HiredDate;
		internal DateField ReleasedDate;
		internal DateField BirthDate;
		internal StringField AccountNumber;
		internal StringField TimeCreated;
		internal StringField TimeModified;
		internal StringField EditSequence;
		internal StringField EmployeeName;
		internal StringField Salutation;
		internal StringField FirstName;
		internal StringField MiddleName;
		internal StringField LastName;
		internal StringField PrintAs;
		internal StringField Notes;
		internal StringField JobTitle;
		internal EmployeePayrollInfo Payroll;
		internal ReferenceField BillingRate;
		
		internal override string GetTxnTypeName(){
	 string aa = "Employee";
	 return aa;
}
		protected internal override void InitializeFields(){
	 // FieldTableCount is fixed at 30 before the table is filled by explicit index, so every slot
	 // from 0 to 29 must be assigned below.
	 base.FieldTable = new RequestField[30];
	 this.FieldTableCount = 30;
	 this.ListId = new StringField((object) this, "", "Id", "ListID", 2, 0, 2);
	 this.TimeCreated = new StringField((object) this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
	 this.TimeModified = new StringField((object) this, "", "TimeModified", "TimeModified", 2, 2, 0);
	 this.EditSequence = new StringField((object) this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
	 this.EmployeeName = new StringField((object) this, "", "EmployeeName", "Name", 2, 2, 0, 41);
	 this.IsActive = new BooleanField(this, true, "IsActive", "IsActive", 1, 1, 2);
	 this.Salutation = new StringField((object) this, "", "Salutation", "Salutation", 1, 1, 2, 15);
	 this.FirstName = new StringField((object) this, "", "FirstName", "FirstName", 1, 1, 2, 25);
	 this.MiddleName = new StringField((object) this, "", "MiddleInitial", "MiddleName", 1, 1, 2, 5);
	 this.LastName = new StringField((object) this, "", "LastName", "LastName", 1, 1, 2, 25);
	 this.JobTitle = new StringField((object) this, "", "JobTitle", "JobTitle", 1, 1, 2);
	 this.Address = new Address((object) this, "", "Address", "EmployeeAddress", 1, 1, 2);
	 this.PrintAs = new StringField((object) this, "", "PrintAs", "PrintAs", 1, 1, 2, 41);
	 this.Phone = new StringField((object) this, "", "Phone", "Phone", 1, 1, 2, 21);
	 this.Mobile = new StringField((object) this, "", "Mobile", "Mobile", 1, 1, 2, 21);
	 this.Pager = new StringField((object) this, "", "Pager", "Pager", 1, 1, 2, 21);
	 this.PagerPin = new StringField((object) this, "", "PagerPIN", "PagerPIN", 1, 1, 2, 10);
	 this.AltPhone = new StringField((object) this, "", "AltPhone", "AltPhone", 1, 1, 2, 21);
	 this.Fax = new StringField((object) this, "", "Fax", "Fax", 1, 1, 2, 21);
	 this.Ssn = new StringField((object) this, "", "SSN", "SSN", 1, 2, 2, 15);
	 this.Email = new StringField((object) this, "", "Email", "Email", 1, 1, 2, 99);
	 this.EmployeeType = new BillableStatusField(this, 0, "EmployeeType", "EmployeeType", 1, 2, 2, 4);
	 this.Gender = new BillableStatusField(this, 0, "Gender", "Gender", 1, 2, 2, 2);
	 this.HiredDate = new DateField((object) this, "", "HiredDate", "HiredDate", 1, 1, 2);
	 this.ReleasedDate = new DateField((object) this, "", "ReleasedDate", "ReleasedDate", 1, 2, 2);
	 this.BirthDate = new DateField((object) this, "", "BirthDate", "BirthDate", 1, 1, 2);
	 this.AccountNumber = new StringField((object) this, "", "AccountNumber", "AccountNumber", 1, 1, 2, 99);
	 // Built after the five name fields exist, because it is handed those same field objects.
	 this.NameParts = new PersonNameParser(this.EmployeeName, this.Salutation, this.FirstName, this.MiddleName, this.LastName);
	 this.Notes = new StringField((object) this, "", "Notes", "Notes", 1, 1, 2);
	 this.Payroll = new EmployeePayrollInfo(this, "PayrollInfo", "EmployeePayrollInfo", 1, 1, 2);
	 this.BillingRate = new ReferenceField(this, "", "BillingRate", "BillingRateRef", 1, 1, 2);
	 // Per-field version floors follow; JobTitle needs 12.0, the highest floor here.
	 this.IsActive.SetExtraVersion("3.0");
	 this.HiredDate.SetExtraVersion("5.0");
	 this.HiredDate.SetAutoDefault(false);
	 this.Address.SetExpanded(true);
	 this.Mobile.SetMinVersion("2.1");
	 this.Pager.SetMinVersion("2.1");
	 this.PagerPin.SetMinVersion("2.1");
	 this.Fax.SetMinVersion("2.1");
	 this.BirthDate.SetMinVersion("2.0");
	 this.BillingRate.SetMinVersion("6.0");
	 this.JobTitle.SetMinVersion("12.0");
	 this.Ssn.SetFilterMode("SIN");
	 this.Ssn.SetOverrideName("NiNumber");
	 this.Gender.SetOverrideName("Sex");
	 // EmployeeType accepts codes 1–4 and Gender accepts 1–2. Neither registers a code 0, although
	 // both are constructed with 0.
	 this.EmployeeType.AddEnumValue("Regular", 1);
	 this.EmployeeType.AddEnumValue("Officer", 2);
	 this.EmployeeType.AddEnumValue("Statutory", 3);
	 this.EmployeeType.AddEnumValue("Owner", 4);
	 this.Gender.AddEnumValue("Male", 1);
	 this.Gender.AddEnumValue("Female", 2);
	 base.FieldTable[0] = this.ListId;
	 base.FieldTable[1] = this.TimeCreated;
	 base.FieldTable[2] = this.TimeModified;
	 base.FieldTable[3] = this.EditSequence;
	 base.FieldTable[4] = this.EmployeeName;
	 base.FieldTable[5] = this.IsActive;
	 base.FieldTable[6] = this.Salutation;
	 base.FieldTable[7] = this.FirstName;
	 base.FieldTable[8] = this.MiddleName;
	 base.FieldTable[9] = this.LastName;
	 base.FieldTable[10] = this.JobTitle;
	 base.FieldTable[11] = this.Address;
	 base.FieldTable[12] = this.PrintAs;
	 base.FieldTable[13] = this.Phone;
	 base.FieldTable[14] = this.Mobile;
	 base.FieldTable[15] = this.Pager;
	 base.FieldTable[16] = this.PagerPin;
	 base.FieldTable[17] = this.AltPhone;
	 base.FieldTable[18] = this.Fax;
	 base.FieldTable[19] = this.Ssn;
	 base.FieldTable[20] = this.Email;
	 base.FieldTable[21] = this.EmployeeType;
	 base.FieldTable[22] = this.Gender;
	 base.FieldTable[23] = this.HiredDate;
	 base.FieldTable[24] = this.ReleasedDate;
	 base.FieldTable[25] = this.BirthDate;
	 base.FieldTable[26] = this.AccountNumber;
	 base.FieldTable[27] = this.Notes;
	 base.FieldTable[28] = this.BillingRate;
	 base.FieldTable[29] = this.Payroll;
}

		/// <summary>
		/// Only an EmployeeRet argument becomes ParentComponent, and the fields are built after the
		/// base constructor has run.
		/// </summary>
		public Employee(object aa, object ab):base(ab){
	 bool ac = !(aa is EmployeeRet);
	 if (!ac){
		
		this.ParentComponent = (EmployeeRet) aa;
	}

	this.InitializeFields();
}
		
		public string GetListId(){
	 string aa = this.ListId.GetText();
	 return aa;
}
		
		public bool GetIsActive(){
	 bool aa = this.IsActive.GetBool();
	 return aa;
}
		
		public void SetIsActive(bool aa){
	 this.IsActive.SetBool(aa);
}
		
		public string GetNotes(){
	 string aa = this.Notes.GetText();
	 return aa;
}
		
		/// <summary>
		/// Comes from NameParts, not straight from the EmployeeName field.
		/// </summary>
		public string GetName(){
	 string aa = this.NameParts.GetDisplayName();
	 return aa;
}
		
		public string GetJobTitle(){
	 string aa = this.JobTitle.GetText();
	 return aa;
}
		
		public string GetAddress(){
	 string aa = this.Address.ToAddressString();
	 return aa;
}
		
		public string GetPhone(){
	 string aa = this.Phone.GetText();
	 return aa;
}
		
		public string GetAltPhone(){
	 string aa = this.AltPhone.GetText();
	 return aa;
}
		
		public string GetSsn(){
	 string aa = this.Ssn.GetText();
	 return aa;
}
		
		public string GetEmail(){
	 string aa = this.Email.GetText();
	 return aa;
}
		
		public int GetEmployeeType(){
	 int aa = this.EmployeeType.GetEnumValue();
	 return aa;
}
		
		public int GetGender(){
	 int aa = this.Gender.GetEnumValue();
	 return aa;
}
		
		public string GetHiredDate(){
	 string aa = this.HiredDate.GetText();
	 return aa;
}
		
		public string GetReleasedDate(){
	 string aa = this.ReleasedDate.GetText();
	 return aa;
}
		
		public string GetAccountNumber(){
	 string aa = this.AccountNumber.GetText();
	 return aa;
}
		
		/// <summary>
		/// The only text setter here that goes through SetTextUnchecked instead of SetText.
		/// </summary>
		public void SetNotes(string aa){
	 this.Notes.SetTextUnchecked(aa);
}
		
		/// <summary>
		/// Hands the whole name to NameParts, which holds the EmployeeName field and the four
		/// name-part fields.
		/// </summary>
		public void SetName(string aa){
	 this.NameParts.SetName(aa);
}
		
		public void SetJobTitle(string aa){
	 this.JobTitle.SetText(aa);
}
		
		/// <summary>
		/// Parses one address string into the Address field; GetAddress produces the string form.
		/// </summary>
		public void SetAddress(string aa){
	 this.Address.ParseAddressString(aa);
}
		
		public void SetPhone(string aa){
	 this.Phone.SetText(aa);
}
		
		public void SetAltPhone(string aa){
	 this.AltPhone.SetText(aa);
}
		
		public void SetSsn(string aa){
	 this.Ssn.SetText(aa);
}
		
		public void SetEmail(string aa){
	 this.Email.SetText(aa);
}
		
		public void SetEmployeeType(int aa){
	 this.EmployeeType.SetEnumValue(aa);
}
		
		public void SetGender(int aa){
	 this.Gender.SetEnumValue(aa);
}
		
		public void SetHiredDate(string aa){
	 this.HiredDate.SetText(aa);
}
		
		public void SetReleasedDate(string aa){
	 this.ReleasedDate.SetText(aa);
}
		
		public void SetAccountNumber(string aa){
	 this.AccountNumber.SetText(aa);
}
		
		/// <summary>
		/// Returns the PayPeriod code, from 0 (NotSet) up to 7 (Yearly).
		/// </summary>
		public int GetPayPeriod(){
	 int aa = this.Payroll.IsOwnerEmpty();
	 return aa;
}
		
		/// <summary>
		/// Returns the payroll class reference name; GetPayrollClassName returns its id.
		/// </summary>
		public string GetPayrollClassId(){
	 string aa = this.Payroll.GetPayrollClassId();
	 return aa;
}
		
		public string GetPayrollClassName(){
	 string aa = this.Payroll.GetPayrollClassName();
	 return aa;
}
		
		public int GetUseTimeData(){
	 int aa = this.Payroll.GetUseTimeData();
	 return aa;
}
		
		public void SetPayPeriod(int aa){
	 this.Payroll.SetPayPeriod(aa);
}
		
		/// <summary>
		/// Stores the value as the payroll class reference id, which GetPayrollClassName reads
		/// back. SetPayrollClassName stores the name, which GetPayrollClassId returns.
		/// </summary>
		public void SetPayrollClassId(string aa){
	 this.Payroll.SetPayrollClassName(aa);
}
		
		public void SetPayrollClassName(string aa){
	 this.Payroll.SetSupportedVersion(aa);
}
		
		public void SetUseTimeData(int aa){
	 this.Payroll.SetUseTimeData(aa);
}
		
		/// <summary>
		/// Returns the live earnings ObjectList, so changes to it alter what the payroll group
		/// holds.
		/// </summary>
		public ObjectList GetEarnings(){
	 ObjectList aa = this.Payroll.GetCategory();
	 return aa;
}
		
		/// <summary>
		/// Returns the payroll group's HoursAccrual object itself, not a copy.
		/// </summary>
		public HoursAccrual GetSickHours(){
	 HoursAccrual aa = this.Payroll.SickHours;
	 return aa;
}
		
		public HoursAccrual GetVacationHours(){
	 HoursAccrual aa = this.Payroll.VacationHours;
	 return aa;
}
		/// <summary>
		/// For ClearEarningsFlag, a set passes the boolean to ResetEarnings and a get returns
		/// "True" or "False" from HasEarnings. JobTitle maps to the JobTitle field. Anything else
		/// goes to the base, and handled sets return an empty string.
		/// </summary>
		protected internal override string BuildQueryFromFilter(ConfigReader aa){
	 if (aa.IsProperty("ClearEarningsFlag")){
		
		if (!aa.IsGet()){
			
			this.Payroll.ResetEarnings(aa.GetBoolValue());
		}
		else{
			
			return this.Payroll.HasEarnings() ? "True" : "False";
		}
	}
	else if (aa.IsProperty("JobTitle")){
		
		if (!aa.IsGet()){
			
			this.SetJobTitle(aa.GetValue());
		}
		else{
			
			return this.GetJobTitle();
		}
	}
	else{
		
		return base.BuildQueryFromFilter(aa);
	}

	return "";
}
		/// <summary>
		/// Only a zero argument triggers the check. It passes when EmployeeName or any of
		/// salutation, first, middle or last name has a value: FirstName alone is enough, while all
		/// five empty throws error 201.
		/// </summary>
		protected internal override void ValidateEmployeeName(int aa){
	 bool ab = !(aa == 0);
	 if (!ab){
		
		ab = this.EmployeeName.HasAnyValue();
		if (!ab){
			
			ab = this.Salutation.HasAnyValue() || this.FirstName.HasAnyValue() || this.MiddleName.HasAnyValue() || this.LastName.HasAnyValue();
			if (!ab){
				
				throw new QbRequestException(201, "You must specify an employee name.");
			}
		}
	}
}
		/// <summary>
		/// -1 is the only accepted index and applies the case mode to every name part through
		/// NameParts. Any other index throws 902; e.g. 3 gives "Invalid field index 3".
		/// </summary>
		protected internal override void SetFieldValue(int aa, int ab){
	 bool ac = !(aa == -1);
	 if (!ac){
		
		this.NameParts.SetAllCaseModes(ab);
	}
	else{
		
		throw new QbRequestException(902, "Invalid field index " + aa);
	}
}
		/// <summary>
		/// Mirrors SetFieldValue: -1 maps to "Name" and anything else to "Unknown".
		/// </summary>
		protected internal override string GetFieldName(int aa){
	 string ab;
	 if (aa == -1){
		
		ab = "Name";
	}
	else{
		
		ab = "Unknown";
	}

	return ab;
}
		
		/// <summary>
		/// Returns the name unchanged.
		/// </summary>
		internal override string FormatName(string aa){
	 string ab = aa;
	 return ab;
}
		/// <summary>
		/// Pushes the current edition into Address before the base builds the text, so the address
		/// field works with the request's edition.
		/// </summary>
		protected internal override string GetFieldValueText(int aa){
	 this.Address.SetEdition(base.GetEdition());
	 string ab = base.GetFieldValueText(aa);
	 return ab;
}
	}
}
