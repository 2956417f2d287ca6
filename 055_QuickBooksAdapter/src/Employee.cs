/*
 * Models a QuickBooks employee record: name parts, contact details, identifiers, hire dates,
 * demographic choice fields, a billing-rate reference and a nested payroll block, each held as a
 * field object. InitializeFields creates them all, applies per-field settings and enum option
 * values, and fills the 37-slot Fields array by fixed index. Getters and setters forward to those
 * objects. GetCustomFieldValue maps option names onto them for reading or writing. The name group
 * built from the name fields supports the required-name check and removal of name items.
 */
namespace QuickBooksAdapter
{
	internal sealed class Employee : RecordBase

	{
		/// <summary>
		/// These fields are internal, not private, so other classes in the assembly can read and
		/// change them directly.
		/// </summary>
		internal StringField listId;

		internal BoolField isActive;

		/// <summary>
		/// Groups employeeName, salutation, firstName, middleName and lastName. GetFullName,
		/// SetNameFields and SetFieldValue all go through this group.
		/// </summary>
		internal AddressBlock nameFields;

		internal Address employeeAddress;

		internal StringField phone;

		internal StringField mobile;

		internal StringField pager;

		internal StringField pagerPin;

		internal StringField altPhone;

		internal StringField fax;

		internal StringField email;

		internal StringField ssn;

		internal EnumField employeeType;

		internal EnumField gender;

		internal DateField hiredDate;

		internal DateField releasedDate;

		internal DateField birthDate;

		internal EnumField usCitizen;

		internal EnumField ethnicity;

		internal EnumField disabled;

		internal EnumField onFile;

		internal EnumField usVeteran;

		internal EnumField militaryStatus;

		internal StringField disabilityDesc;

		internal StringField accountNumber;

		internal StringField timeCreated;

		internal StringField timeModified;

		internal StringField editSequence;

		internal StringField employeeName;

		internal StringField salutation;

		internal StringField firstName;

		internal StringField middleName;

		internal StringField lastName;

		internal StringField printAs;

		internal StringField notes;

		internal StringField jobTitle;

		/// <summary>
		/// Holds the pay period, payroll class, earnings lines and time-off data. Every payroll
		/// getter and setter below delegates to it.
		/// </summary>
		internal PayrollInfo payroll;

		internal ReferenceField billingRate;

		internal override string EntityName()
		{
			string name = "Employee";
			return name;
		}

		/// <summary>
		/// Fields and FieldCount are both set to 37 before filling, and each slot is written by
		/// explicit index. A new field therefore needs the size, the count and an unused index
		/// changed together.
		/// </summary>
		protected internal override void InitializeFields()
		{
			Fields = new FieldDescriptor[37];
			FieldCount = 37;
			listId = new StringField((object)this, "", "Id", "ListID", 2, 0, 2);
			timeCreated = new StringField((object)this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			timeModified = new StringField((object)this, "", "TimeModified", "TimeModified", 2, 2, 0);
			editSequence = new StringField((object)this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			employeeName = new StringField((object)this, "", "EmployeeName", "Name", 2, 2, 0, 41);
			isActive = new BoolField(this, true, "IsActive", "IsActive", 1, 1, 2);
			salutation = new StringField((object)this, "", "Salutation", "Salutation", 1, 1, 2, 15);
			firstName = new StringField((object)this, "", "FirstName", "FirstName", 1, 1, 2, 25);
			middleName = new StringField((object)this, "", "MiddleInitial", "MiddleName", 1, 1, 2, 5);
			lastName = new StringField((object)this, "", "LastName", "LastName", 1, 1, 2, 25);
			jobTitle = new StringField((object)this, "", "JobTitle", "JobTitle", 1, 1, 2);
			employeeAddress = new Address((object)this, "", "Address", "EmployeeAddress", 1, 1, 2);
			printAs = new StringField((object)this, "", "PrintAs", "PrintAs", 1, 1, 2, 41);
			phone = new StringField((object)this, "", "Phone", "Phone", 1, 1, 2, 21);
			mobile = new StringField((object)this, "", "Mobile", "Mobile", 1, 1, 2, 21);
			pager = new StringField((object)this, "", "Pager", "Pager", 1, 1, 2, 21);
			pagerPin = new StringField((object)this, "", "PagerPIN", "PagerPIN", 1, 1, 2, 10);
			altPhone = new StringField((object)this, "", "AltPhone", "AltPhone", 1, 1, 2, 21);
			fax = new StringField((object)this, "", "Fax", "Fax", 1, 1, 2, 21);
			ssn = new StringField((object)this, "", "SSN", "SSN", 1, 2, 2, 15);
			email = new StringField((object)this, "", "Email", "Email", 1, 1, 2, 99);
			employeeType = new EnumField(this, 0, "EmployeeType", "EmployeeType", 1, 2, 2, 4);
			gender = new EnumField(this, 0, "Gender", "Gender", 1, 2, 2, 2);
			hiredDate = new DateField((object)this, "", "HiredDate", "HiredDate", 1, 1, 2);
			releasedDate = new DateField((object)this, "", "ReleasedDate", "ReleasedDate", 1, 1, 2);
			birthDate = new DateField((object)this, "", "BirthDate", "BirthDate", 1, 1, 2);
			usCitizen = new EnumField(this, 0, "USCitizen", "USCitizen", 1, 1, 2, 2);
			ethnicity = new EnumField(this, 0, "Ethnicity", "Ethnicity", 1, 1, 2, 7);
			disabled = new EnumField(this, 0, "Disabled", "Disabled", 1, 1, 2, 2);
			disabilityDesc = new StringField((object)this, "", "DisabilityDesc", "DisabilityDesc", 1, 1, 2);
			onFile = new EnumField(this, 0, "OnFile", "OnFile", 1, 1, 2, 2);
			usVeteran = new EnumField(this, 0, "USVeteran", "USVeteran", 1, 1, 2, 2);
			militaryStatus = new EnumField(this, 0, "MilitaryStatus", "MilitaryStatus", 1, 1, 2, 2);
			accountNumber = new StringField((object)this, "", "AccountNumber", "AccountNumber", 1, 1, 2, 99);
			// Must be built after the five name fields it receives; if placed earlier, it would be
			// handed null references. It is not stored in Fields.
			nameFields = new AddressBlock(employeeName, salutation, firstName, middleName, lastName);
			notes = new StringField((object)this, "", "Notes", "Notes", 1, 1, 2);
			payroll = new PayrollInfo(this, "PayrollInfo", "EmployeePayrollInfo", 1, 1, 2);
			billingRate = new ReferenceField(this, "", "BillingRate", "BillingRateRef", 1, 1, 2);
			isActive.u("3.0");
			hiredDate.u("5.0");
			hiredDate.SetWasSet(false);
			employeeAddress.O(true);
			mobile.W("2.1");
			pager.W("2.1");
			pagerPin.W("2.1");
			fax.W("2.1");
			birthDate.W("2.0");
			billingRate.W("6.0");
			jobTitle.W("12.0");
			usCitizen.W("13.0");
			ethnicity.W("13.0");
			disabled.W("13.0");
			disabilityDesc.W("13.0");
			onFile.W("13.0");
			usVeteran.W("13.0");
			militaryStatus.W("13.0");
			ssn.n("SIN");
			ssn.c("NiNumber");
			gender.c("Sex");
			// Every option value registered in this class starts at 1, while each enum field was
			// created with 0, which no option name here maps to.
			employeeType.SetOption("Regular", 1);
			employeeType.SetOption("Officer", 2);
			employeeType.SetOption("Statutory", 3);
			employeeType.SetOption("Owner", 4);
			gender.SetOption("Male", 1);
			gender.SetOption("Female", 2);
			usCitizen.SetOption("Yes", 1);
			usCitizen.SetOption("No", 2);
			ethnicity.SetOption("AmericianIndian", 1);
			ethnicity.SetOption("Asian", 2);
			ethnicity.SetOption("Black", 3);
			ethnicity.SetOption("Hawaiian", 4);
			ethnicity.SetOption("Hispanic", 5);
			ethnicity.SetOption("White", 6);
			ethnicity.SetOption("TwoOrMoreRaces", 7);
			disabled.SetOption("Yes", 1);
			disabled.SetOption("No", 2);
			onFile.SetOption("Yes", 1);
			onFile.SetOption("No", 2);
			usVeteran.SetOption("Yes", 1);
			usVeteran.SetOption("No", 2);
			militaryStatus.SetOption("Active", 1);
			militaryStatus.SetOption("Reserve", 2);
			// Slot order follows construction order, except that payroll, created before
			// billingRate, takes the last slot, 36.
			Fields[0] = listId;
			Fields[1] = timeCreated;
			Fields[2] = timeModified;
			Fields[3] = editSequence;
			Fields[4] = employeeName;
			Fields[5] = isActive;
			Fields[6] = salutation;
			Fields[7] = firstName;
			Fields[8] = middleName;
			Fields[9] = lastName;
			Fields[10] = jobTitle;
			Fields[11] = employeeAddress;
			Fields[12] = printAs;
			Fields[13] = phone;
			Fields[14] = mobile;
			Fields[15] = pager;
			Fields[16] = pagerPin;
			Fields[17] = altPhone;
			Fields[18] = fax;
			Fields[19] = ssn;
			Fields[20] = email;
			Fields[21] = employeeType;
			Fields[22] = gender;
			Fields[23] = hiredDate;
			Fields[24] = releasedDate;
			Fields[25] = birthDate;
			Fields[26] = usCitizen;
			Fields[27] = ethnicity;
			Fields[28] = disabled;
			Fields[29] = disabilityDesc;
			Fields[30] = onFile;
			Fields[31] = usVeteran;
			Fields[32] = militaryStatus;
			Fields[33] = accountNumber;
			Fields[34] = notes;
			Fields[35] = billingRate;
			Fields[36] = payroll;
		}

		/// <summary>
		/// Callback is attached only for an EmployeeRet owner. The fields are built afterward, once
		/// the base has taken the session.
		/// </summary>
		public Employee(object owner, object session) : base(session)
		{
			if (owner is EmployeeRet)
			{
				Callback = (EmployeeRet)owner;
			}
			InitializeFields();
		}

		public string GetListId()
		{
			string result = listId.GetValue();
			return result;
		}

		public bool GetIsActive()
		{
			bool result = isActive.GetValue();
			return result;
		}

		public void SetIsActive(bool value)
		{
			isActive.AssignWithFlag(value);
		}

		public string GetNotes()
		{
			string result = notes.GetValue();
			return result;
		}

		/// <summary>
		/// The full name comes from the name group, not directly from employeeName.
		/// </summary>
		public string GetFullName()
		{
			string result = nameFields.GetFullName();
			return result;
		}

		public string GetJobTitle()
		{
			string result = jobTitle.GetValue();
			return result;
		}

		public string GetEmployeeAddress()
		{
			string result = employeeAddress.wl();
			return result;
		}

		public string GetPhone()
		{
			string result = phone.GetValue();
			return result;
		}

		public string GetAltPhone()
		{
			string result = altPhone.GetValue();
			return result;
		}

		public string GetSsn()
		{
			string result = ssn.GetValue();
			return result;
		}

		public string GetEmail()
		{
			string result = email.GetValue();
			return result;
		}

		/// <summary>
		/// Each enum getter reads through an IntField cast, so it returns the stored number rather
		/// than an option name.
		/// </summary>
		public int GetEmployeeType()
		{
			int result = ((IntField)employeeType).GetValue();
			return result;
		}

		public int GetGender()
		{
			int result = ((IntField)gender).GetValue();
			return result;
		}

		public string GetHiredDate()
		{
			string result = hiredDate.GetValue();
			return result;
		}

		public string GetReleasedDate()
		{
			string result = releasedDate.GetValue();
			return result;
		}

		public string GetAccountNumber()
		{
			string result = accountNumber.GetValue();
			return result;
		}

		public int GetUsCitizen()
		{
			int result = ((IntField)usCitizen).GetValue();
			return result;
		}

		public int GetEthnicity()
		{
			int result = ((IntField)ethnicity).GetValue();
			return result;
		}

		public int GetDisabled()
		{
			int result = ((IntField)disabled).GetValue();
			return result;
		}

		public string GetDisabilityDesc()
		{
			string result = disabilityDesc.GetValue();
			return result;
		}

		public int GetOnFile()
		{
			int result = ((IntField)onFile).GetValue();
			return result;
		}

		public int GetUsVeteran()
		{
			int result = ((IntField)usVeteran).GetValue();
			return result;
		}

		public int GetMilitaryStatus()
		{
			int result = ((IntField)militaryStatus).GetValue();
			return result;
		}

		/// <summary>
		/// Notes uses SetLimitedValue, while the other string setters use Assign.
		/// </summary>
		public void SetNotes(string value)
		{
			notes.SetLimitedValue(value);
		}

		public void SetNameFields(string value)
		{
			nameFields.ResetAndParse(value);
		}

		public void SetJobTitle(string value)
		{
			jobTitle.Assign(value);
		}

		public void SetEmployeeAddress(string value)
		{
			employeeAddress.Xu(value);
		}

		public void SetPhone(string value)
		{
			phone.Assign(value);
		}

		public void SetAltPhone(string value)
		{
			altPhone.Assign(value);
		}

		public void SetSsn(string value)
		{
			ssn.Assign(value);
		}

		public void SetEmail(string value)
		{
			email.Assign(value);
		}

		public void SetEmployeeType(int value)
		{
			employeeType.AssignValue(value);
		}

		public void SetGender(int value)
		{
			gender.AssignValue(value);
		}

		public void SetHiredDate(string value)
		{
			hiredDate.Assign(value);
		}

		public void SetReleasedDate(string value)
		{
			releasedDate.Assign(value);
		}

		public void SetAccountNumber(string value)
		{
			accountNumber.Assign(value);
		}

		public void SetUsCitizen(int value)
		{
			usCitizen.AssignValue(value);
		}

		public void SetEthnicity(int value)
		{
			ethnicity.AssignValue(value);
		}

		public void SetDisabled(int value)
		{
			disabled.AssignValue(value);
		}

		public void SetDisabilityDesc(string value)
		{
			disabilityDesc.Assign(value);
		}

		public void SetOnFile(int value)
		{
			onFile.AssignValue(value);
		}

		public void SetUsVeteran(int value)
		{
			usVeteran.AssignValue(value);
		}

		public void SetMilitaryStatus(int value)
		{
			militaryStatus.AssignValue(value);
		}

		/// <summary>
		/// The payroll accessors below each forward one call to the nested PayrollInfo.
		/// </summary>
		public int GetPayrollPayPeriod()
		{
			int result = payroll.GetPayPeriod();
			return result;
		}

		public string GetPayrollClassId()
		{
			string result = payroll.GetPayrollClassId();
			return result;
		}

		public string GetPayrollClassFullName()
		{
			string result = payroll.GetPayrollClassFullName();
			return result;
		}

		public int GetPayrollUseTimeData()
		{
			int result = payroll.GetUseTimeData();
			return result;
		}

		public void SetPayrollPayPeriod(int value)
		{
			payroll.SetPayPeriod(value);
		}

		public void SetPayrollClassId(string value)
		{
			payroll.SetPayrollClassId(value);
		}

		public void SetPayrollClassFullName(string value)
		{
			payroll.SetPayrollClassFullName(value);
		}

		public void SetPayrollUseTimeData(int value)
		{
			payroll.SetUseTimeData(value);
		}

		public ItemList GetPayrollEarnings()
		{
			ItemList result = payroll.GetEarningsLines();
			return result;
		}

		public PaidTimeOff GetPayrollSickHours()
		{
			PaidTimeOff result = payroll.SickHours;
			return result;
		}

		public PaidTimeOff GetPayrollVacationHours()
		{
			PaidTimeOff result = payroll.VacationHours;
			return result;
		}

		/// <summary>
		/// Handles nine option names itself and sends any other name to the base. In each handled
		/// branch, a true field.m() returns the current value as text, with enums given as their
		/// number, such as "7" for TwoOrMoreRaces. A false field.m() applies the setter and then
		/// returns an empty string.
		/// </summary>
		protected internal override string GetCustomFieldValue(ConnectionOptions field)
		{
			if (field.i("ClearEarningsFlag"))
			{
				if (field.m())
				{
					// Reports the payroll ClearEarnings flag as "True" or "False". It is "False"
					// when the payroll has no earnings list.
					return payroll.HasEarnings() ? "True" : "False";
				}
				// Only true has an effect: it sets ClearEarnings and empties the earnings lines.
				// False leaves both unchanged, so this path cannot turn the flag off.
				payroll.ResetEarnings(field.n());
			}
			else if (field.i("JobTitle"))
			{
				if (field.m())
				{
					return GetJobTitle();
				}
				SetJobTitle(field.d());
			}
			else if (field.i("USCitizen"))
			{
				if (field.m())
				{
					return GetUsCitizen().ToString();
				}
				SetUsCitizen(field.W());
			}
			else if (field.i("Ethnicity"))
			{
				if (field.m())
				{
					return GetEthnicity().ToString();
				}
				SetEthnicity(field.W());
			}
			else if (field.i("Disabled"))
			{
				if (field.m())
				{
					return GetDisabled().ToString();
				}
				SetDisabled(field.W());
			}
			else if (field.i("DisabilityDesc"))
			{
				if (field.m())
				{
					return GetDisabilityDesc();
				}
				// DisabilityDesc reads its new value with field.P(), while the other text options
				// use field.d().
				SetDisabilityDesc(field.P());
			}
			else if (field.i("OnFile"))
			{
				if (field.m())
				{
					return GetOnFile().ToString();
				}
				SetOnFile(field.W());
			}
			else if (field.i("USVeteran"))
			{
				if (field.m())
				{
					return GetUsVeteran().ToString();
				}
				SetUsVeteran(field.W());
			}
			else if (field.i("MilitaryStatus"))
			{
				if (field.m())
				{
					return GetMilitaryStatus().ToString();
				}
				SetMilitaryStatus(field.W());
			}
			else
			{
				return base.GetCustomFieldValue(field);
			}
			return "";
		}

		/// <summary>
		/// Only index 0 is checked. The check passes if employeeName or any one of salutation,
		/// first, middle or last name is modified, so a lone lastName is enough. If none of the
		/// five is modified, it throws error 201.
		/// </summary>
		protected internal override void ValidateNameRequired(int index)
		{
			if (index == 0 && !employeeName.IsModified())
			{
				bool hasNamePart = salutation.IsModified() || firstName.IsModified() || middleName.IsModified() || lastName.IsModified();
				if (!hasNamePart)
				{
					throw new RequestException(201, "You must specify an employee name.");
				}
			}
		}

		/// <summary>
		/// Index -1, the name group, is the only index accepted; it removes item itemIndex from
		/// nameFields. Any other index throws error 902 with the index in the message, for example
		/// "Invalid field index 3".
		/// </summary>
		protected internal override void SetFieldValue(int fieldIndex, int itemIndex)
		{
			if (fieldIndex == -1)
			{
				nameFields.RemoveAt(itemIndex);
			}
			else
			{
				throw new RequestException(902, "Invalid field index " + fieldIndex.ToString());
			}
		}

		/// <summary>
		/// Pairs with SetFieldValue: -1 is named "Name" and every other index "Unknown".
		/// </summary>
		protected internal override string GetFieldName(int index)
		{
			if (index == -1)
			{
				return "Name";
			}
			return "Unknown";
		}

		/// <summary>
		/// Returns the value unchanged.
		/// </summary>
		internal override string NormalizeValue(string value)
		{
			string result = value;
			return result;
		}

		/// <summary>
		/// The address is passed this record's HasSessionTickets result, reached through a cast to
		/// QuickBooksSession, before the base builds the value. The cast throws
		/// InvalidCastException if the runtime object is not a QuickBooksSession.
		/// </summary>
		protected internal override string GetFieldValueWithAddress(int index)
		{
			employeeAddress.apw(((QuickBooksSession)this).HasSessionTickets());
			string result = base.GetFieldValueWithAddress(index);
			return result;
		}
	}
}
