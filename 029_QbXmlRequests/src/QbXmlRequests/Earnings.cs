/*
 * Holds one payroll earnings entry: a wage payroll item reference plus either a flat rate or a
 * rate percent. Add and modify requests both use the plain Earnings element. The two rate setters
 * clear each other, so at most one rate is set through them. EarningsList creates one of these for
 * each parsed line.
 */
using System;

namespace QbXmlRequests{
	sealed internal class Earnings:AddModField, System.ICloneable{
		internal ReferenceField PayrollItemWageRef;
		internal RateField Rate;
		internal RateField RatePercent;
		internal bool IsDefaultRate = false;
		
		public Earnings():base(){
	 base.Configure("Earnings", 1, 1, 2);
}

		public Earnings(string z):base(){
	 base.Configure("Earnings", 1, 1, 2);
	 base.SetValue(z);
}		
		public override string GetElementName(){
	 string z = "Earnings";
	 return z;
}
		
		public object Clone(){
	 object z = base.MemberwiseClone();
	 return z;
}
		
		public override string OpenTag(){
	 string z = "<Earnings>";
	 return z;
}
		
		public override string CloseTag(){
	 string z = "</Earnings>";
	 return z;
}
		
		/// <summary>
		/// The mod tags are the add tags, so a modify request also writes &lt;Earnings&gt;.
		/// </summary>
		public override string OpenModTag(){
	 string z = this.OpenTag();
	 return z;
}
		
		public override string CloseModTag(){
	 string z = this.CloseTag();
	 return z;
}
		protected internal override void OnInitialize(){
	 this.PayrollItemWageRef = new ReferenceField(null, "", "PayrollItemWage", "PayrollItemWageRef", 0, 1, 2);
	 this.Rate = new RateField((object) null, "", "Rate", "Rate", 1, 1, 2);
	 this.RatePercent = new RateField((object) null, "", "RatePercent", "RatePercent", 1, 1, 2);
	 this.FieldCount = 0;
	 this.Fields = new RequestField[3];
	 this.Fields[this.FieldCount++] = this.PayrollItemWageRef;
	 this.Fields[this.FieldCount++] = this.Rate;
	 this.Fields[this.FieldCount++] = this.RatePercent;
}
		
		public void SetWageItemName(string z){
	 this.PayrollItemWageRef.SetRefName(z);
}
		
		public void SetOverrideName(string z){
	 this.PayrollItemWageRef.SetRefId(z);
}
		
		/// <summary>
		/// Clears RatePercent before setting Rate, and SetSupportedVersion does the reverse. E.g.
		/// SetRateAmount("15") then SetSupportedVersion("10") leaves Rate empty and RatePercent
		/// "10".
		/// </summary>
		public void SetRateAmount(string z){
	 this.RatePercent.SetRate("");
	 this.Rate.SetRate(z);
}
		
		public void SetSupportedVersion(string z){
	 this.Rate.SetRate("");
	 this.RatePercent.SetRate(z);
}
		
		public string GetWageItemId(){
	 string z = this.PayrollItemWageRef.GetRefId();
	 return z;
}
		
		public string GetWageItemName(){
	 string z = PayrollItemWageRef.GetRefName();
	 return z;
}
		
		public string GetRateAmount(){
	 string z = this.Rate.GetRate();
	 return z;
}
		
		/// <summary>
		/// Returns RatePercent; GetRateAmount returns Rate.
		/// </summary>
		public string BuildBody(){
	 string z = this.RatePercent.GetRate();
	 return z;
}
	}
}
