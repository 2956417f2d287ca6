/*
 * Groups an employee's payroll settings: pay period, payroll class, an earnings list with a clear
 * flag, time-data settings, and sick and vacation hour accruals. The constructor builds eight
 * fields bound to the owning request, registers enum codes and version floors, and leaves the two
 * accruals without an owner. Employee reaches the group through thin delegating methods. Parsing
 * fills the earnings list from the raw text. BuildXml lends the group's owner to the two accruals
 * only while the XML is built.
 */
namespace QbXmlRequests{
	sealed internal class EmployeePayrollInfo:FieldGroup{
		internal BillableStatusField PayPeriod;
		internal ReferenceField PayrollClassRef;
		internal BooleanField ClearEarnings;
		internal EarningsList Earnings;
		internal BillableStatusField UseTimeData;
		internal BooleanField2 IsUsingTimeData;
		internal HoursAccrual SickHours;
		internal HoursAccrual VacationHours;
		
		internal EmployeePayrollInfo(object g, string j, string y, int z, int aa, int ab):base(g, j, y, z, aa, ab){
	 this.PayPeriod = new BillableStatusField(g, 0, "PayPeriod", "PayPeriod", 1, 0, 2, 7);
	 this.PayrollClassRef = new ReferenceField(g, "", "PayrollClass", "ClassRef", 1, 1, 2);
	 this.ClearEarnings = new BooleanField(g, false, "ClearEarnings", "ClearEarnings", 2, 1, 2);
	 this.Earnings = new EarningsList(g, "Earnings", "", "Earnings", "", 1, 1, 2);
	 this.UseTimeData = new BillableStatusField(g, 0, "UseTimeDataToCreatePaychecks", "UseTimeDataToCreatePaychecks", 1, 1, 2, 2);
	 // The two accruals get a null owner here; BuildXml assigns one only for the length of a
	 // build.
	 this.SickHours = new HoursAccrual((object) null, "SickHours", "SickHours", 1, 1, 2);
	 this.VacationHours = new HoursAccrual((object) null, "VacationHours", "VacationHours", 1, 1, 2);
	 this.IsUsingTimeData = new BooleanField2(g, 0, "IsUsingTimeDataToCreatePaychecks", "IsUsingTimeDataToCreatePaychecks", 1, 1, 2);
	 base.Fields = new RequestField[8];
	 base.FieldCount = 0;
	 base.Fields[base.FieldCount++] = this.PayPeriod;
	 base.Fields[base.FieldCount++] = this.PayrollClassRef;
	 base.Fields[base.FieldCount++] = this.ClearEarnings;
	 base.Fields[base.FieldCount++] = this.Earnings;
	 base.Fields[base.FieldCount++] = this.IsUsingTimeData;
	 base.Fields[base.FieldCount++] = this.UseTimeData;
	 base.Fields[base.FieldCount++] = this.SickHours;
	 base.Fields[base.FieldCount++] = this.VacationHours;
	 // The whole group requires 2.0. Inside it, IsUsingTimeData is tied to 2.1 and UseTimeData to
	 // 3.0.
	 this.SetMinVersion("2.0");
	 this.MarkValidated();
	 this.IsUsingTimeData.SetSupportedVersion("2.1");
	 this.UseTimeData.SetMinVersion("3.0");
	 this.UseTimeData.AddEnumValue("NotSet", 0);
	 this.UseTimeData.AddEnumValue("UseTimeData", 1);
	 this.UseTimeData.AddEnumValue("DoNotUseTimeData", 2);
	 this.PayPeriod.AddEnumValue("NotSet", 0);
	 this.PayPeriod.AddEnumValue("Daily", 1);
	 this.PayPeriod.AddEnumValue("Weekly", 2);
	 this.PayPeriod.AddEnumValue("Biweekly", 3);
	 this.PayPeriod.AddEnumValue("Semimonthly", 4);
	 this.PayPeriod.AddEnumValue("Monthly", 5);
	 this.PayPeriod.AddEnumValue("Quarterly", 6);
	 this.PayPeriod.AddEnumValue("Yearly", 7);
}
		
		internal override void SetValue(string g){
	 base.SetValue(g);
	 XmlMessageParser j = new XmlMessageParser();
	 j.SetRelaxed(true);
	 // Wrapping the text in one outer element gives the fragment a single root, which XML requires
	 // when it holds several sibling Earnings elements.
	 j.LoadXml("<DummyTag>" + g + "</DummyTag>");
	 this.Earnings.ReadXml(j);
}
		
		internal int IsOwnerEmpty(){
	 int g = this.PayPeriod.GetEnumValue();
	 return g;
}
		
		internal ObjectList GetCategory(){
	 ObjectList g = this.Earnings.GetAdditionalNoteCount();
	 return g;
}
		
		internal string GetPayrollClassId(){
	 string g = this.PayrollClassRef.GetRefName();
	 return g;
}
		
		internal string GetPayrollClassName(){
	 string g = this.PayrollClassRef.GetRefId();
	 return g;
}
		
		internal int GetUseTimeData(){
	 int g = this.UseTimeData.GetEnumValue();
	 return g;
}
		
		internal bool GetClearEarnings(){
	 bool g = this.ClearEarnings.GetBool();
	 return g;
}
		
		internal void SetPayPeriod(int g){
	 this.PayPeriod.SetEnumValue(g);
}
		
		internal void SetPayrollClassName(string g){
	 this.PayrollClassRef.SetRefId(g);
}
		
		internal void SetSupportedVersion(string g){
	 this.PayrollClassRef.SetRefName(g);
}
		
		/// <summary>
		/// The code is also copied into IsUsingTimeData. For 0 (NotSet), that field also gets
		/// SetDefaultSet(false).
		/// </summary>
		internal void SetUseTimeData(int g){
	 this.UseTimeData.SetEnumValue(g);
	 this.IsUsingTimeData.SetFromCode(g);
	 bool j = !(g == 0);
	 if (!j){
		
		this.IsUsingTimeData.SetDefaultSet(false);
	}
}
		
		internal void SetClearEarnings(bool g){
	 this.ClearEarnings.UpdateBool(g);
}
		
		/// <summary>
		/// Reports the ClearEarnings flag, or false when there is no earnings list; it does not
		/// look at the list's entries.
		/// </summary>
		public bool HasEarnings(){
	 bool g;
	 bool j = !(this.Earnings == null);
	 if (!j){
		
		g = false;
	}
	else{
		
		g = this.GetClearEarnings();
	}

	return g;
}
		
		/// <summary>
		/// Acts only when called with true and the list exists: the flag is set and the list
		/// emptied. Calling with false leaves both the flag and the list unchanged.
		/// </summary>
		public void ResetEarnings(bool g){
	 bool j = !g || this.Earnings == null;
	 if (!j){
		
		this.SetClearEarnings(true);
		this.Earnings.GetAdditionalNoteCount().Clear();
	}
}
		
		public override string OpenModTag(){
	 string g = "<" + GetDisplayName() + "Mod>";
	 return g;
}
		
		public override string CloseModTag(){
	 string g = "</" + GetDisplayName() + "Mod>";
	 return g;
}
		
		/// <summary>
		/// Sick and vacation hours are given the group's owner just for the base build and are set
		/// back to null afterwards.
		/// </summary>
		internal override string BuildXml(){
	 string g, j;
	 bool y = this.SickHours == null;
	 if (!y){
		
		this.SickHours.SetOwner(GetOwner());
	}

	y = this.VacationHours == null;
	if (!y){
		
		this.VacationHours.SetOwner(GetOwner());
	}

	g = base.BuildXml();
	y = this.SickHours == null;
	if (!y){
		
		this.SickHours.SetOwner(null);
	}

	y = this.VacationHours == null;
	if (!y){
		
		this.VacationHours.SetOwner(null);
	}

	j = g;
	return j;
}
		
		/// <summary>
		/// Returns true as soon as any one field is empty. It returns false when every field is
		/// non-empty, and also when FieldCount is 0.
		/// </summary>
		internal override bool IsEmpty(){
	 for (int g = 0; g < base.FieldCount; g++){
		
		if (base.Fields[g].IsEmpty()){
			
			return true;
		}
	}

	return false;
}
	}
}
