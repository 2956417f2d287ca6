/*
 * Describes one hours accrual, as used for sick and vacation hours: hours available, accrued, used
 * and maximum, the accrual period, a yearly reset flag and a start date. These are held in a fixed
 * seven-entry field array. Getters and setters map one-to-one onto the fields. HasAnyValue lets an
 * owner tell whether anything was filled in.
 */
using System;

namespace QbXmlRequests{
	sealed internal class HoursAccrual:ValueField, System.ICloneable{
		private HoursField hoursAvailable;
		private BillableStatusField accrualPeriod;
		private HoursField hoursAccrued;
		private HoursField maximumHours;
		private BooleanField resetsEachYear;
		private HoursField hoursUsed;
		private DateField accrualStartDate;
		internal bool IsAccrualEnabled = false;
		
		public HoursAccrual():base(){
	 base.Configure("Hours", 1, 1, 2);
}
		public HoursAccrual(object y, string z, string aa, int ab, int ac, int ad):base(y, z, aa, ab, ac, ad){}

		public object Clone(){
	 object y = base.MemberwiseClone();
	 return y;
}
		protected internal override void OnInitialize(){
	 this.hoursAvailable = new HoursField((object) null, 0, "HoursAvailable", "HoursAvailable", 1, 1, 2);
	 this.accrualPeriod = new BillableStatusField(null, 0, "AccrualPeriod", "AccrualPeriod", 1, 0, 2, 3);
	 this.hoursAccrued = new HoursField((object) null, 0, "HoursAccrued", "HoursAccrued", 1, 1, 2);
	 this.maximumHours = new HoursField((object) null, 0, "MaximumHours", "MaximumHours", 1, 1, 2);
	 this.resetsEachYear = new BooleanField(null, false, "HoursResetEachYear", "IsResettingHoursEachNewYear", 1, 0, 2);
	 this.hoursUsed = new HoursField((object) null, 0, "HoursUsed", "HoursUsed", 1, 1, 2);
	 this.accrualStartDate = new DateField((object) null, "", "AccrualStartDate", "AccrualStartDate", 1, 1, 2);
	 // Code 0 is registered with an empty name; codes 1–3 name the accrual periods.
	 this.accrualPeriod.AddEnumValue("", 0);
	 this.accrualPeriod.AddEnumValue("BeginningOfYear", 1);
	 this.accrualPeriod.AddEnumValue("EveryHourOnPaycheck", 2);
	 this.accrualPeriod.AddEnumValue("EveryPaycheck", 3);
	 // Hours used and the accrual start date need version 5.0.
	 this.hoursUsed.SetMinVersion("5.0");
	 this.accrualStartDate.SetMinVersion("5.0");
	 this.Fields = new RequestField[7];
	 base.FieldCount = 7;
	 this.Fields[0] = this.hoursAvailable;
	 this.Fields[1] = this.accrualPeriod;
	 this.Fields[2] = this.hoursAccrued;
	 this.Fields[3] = this.maximumHours;
	 this.Fields[4] = this.resetsEachYear;
	 this.Fields[5] = this.hoursUsed;
	 this.Fields[6] = this.accrualStartDate;
}
		
		/// <summary>
		/// Returns the accrual period code, from 0 to 3.
		/// </summary>
		public int IsOwnerPresent(){
	 int y = this.accrualPeriod.GetEnumValue();
	 return y;
}
		
		public string GetAccrualStartDate(){
	 string y = this.accrualStartDate.GetText();
	 return y;
}
		
		public string GetHoursAccrued(){
	 string y = this.hoursAccrued.GetText();
	 return y;
}
		
		public string GetHoursAvailable(){
	 string y = this.hoursAvailable.GetText();
	 return y;
}
		
		public string GetMaximumHours(){
	 string y = this.maximumHours.GetText();
	 return y;
}
		
		public bool GetResetEachYear(){
	 bool y = this.resetsEachYear.GetBool();
	 return y;
}
		
		/// <summary>
		/// Returns the hours-used text.
		/// </summary>
		public string GetCategory(){
	 string y = this.hoursUsed.GetText();
	 return y;
}
		
		public void SetRequirement(int y){
	 this.accrualPeriod.SetEnumValue(y);
}
		
		public void SetAccrualStartDate(string y){
	 this.accrualStartDate.SetTextUnchecked(y);
}
		
		public void SetHoursAccrued(string y){
	 this.hoursAccrued.SetHoursText(y);
}
		
		public void SetHoursAvailable(string y){
	 this.hoursAvailable.SetHoursText(y);
}
		
		/// <summary>
		/// Sets the maximum hours.
		/// </summary>
		public void SetFilterMode(string y){
	 this.maximumHours.SetHoursText(y);
}
		
		public void SetHoursUsed(string y){
	 this.hoursUsed.SetHoursText(y);
}
		
		/// <summary>
		/// Returns early only when asked for false while the flag is already false. A true value
		/// always reaches UpdateBool, and false reaches it only when the flag is currently true.
		/// </summary>
		public void SetResetEachYear(bool y){
	 bool z = y || !(this.resetsEachYear.GetBool() == y);
	 if (!z){
		
		return;
	}

	this.resetsEachYear.UpdateBool(y);
}
		
		/// <summary>
		/// Returns true if at least one of the seven fields has a value, and false when none do.
		/// </summary>
		internal override bool HasAnyValue(){
	 for (int y = 0; y < base.FieldCount; y++){
		
		if (base.Fields[y].HasAnyValue()){
			
			return true;
		}
	}

	return false;
}
	}
}
