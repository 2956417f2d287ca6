/*
 * Represents one deposit line and how it is written to XML. OnInitialize builds fifteen fields
 * that have no owner. A line either carries its own entity, account, memo, check number, payment
 * method, class and amount, or links to an existing payment through PaymentTxnID. In the linked
 * case BuildFieldContent writes only the payment link and the override fields. Memo, check number
 * and class are kept in step with their override copies, both when a line is parsed (SetValue) and
 * through the paired setters, so either output form carries the same values.
 */
using System;

namespace QbXmlRequests{
	sealed internal class DepositLine:AddModField, System.ICloneable{
		private StringField txnType;
		private StringField txnId;
		private StringField paymentTxnId;
		private StringField paymentTxnLineId;
		private StringField memo;
		private StringField checkNumber;
		private StringField overrideMemo;
		private StringField overrideCheckNumber;
		private ReferenceField entity;
		private ReferenceField account;
		private ReferenceField paymentMethod;
		private ReferenceField classRef;
		private ReferenceField overrideClassRef;
		private AmountField amount;

		public DepositLine():base(){
	 base.Configure("DepositLine", 1, 1, 2);
}
		
		public DepositLine(string g):base(){
	 base.Configure("DepositLine", 1, 1, 2);
	 // This calls the override of SetValue, so the override copies are also filled from the parsed
	 // text.
	 this.SetValue(g);
}
		
		public override string GetElementName(){
	 string g = "DepositLineRet";
	 return g;
}
		
		/// <summary>
		/// MemberwiseClone copies field references, so a clone shares its field objects with the
		/// original and a change made through either is seen by both.
		/// </summary>
		public object Clone(){
	 object g = base.MemberwiseClone();
	 return g;
}
		protected internal override void OnInitialize(){
	 this.txnType = new StringField((object) null, "", "TxnType", "TxnType", 2, 2, 0);
	 this.txnId = new StringField((object) null, "", "Id", "TxnID", 2, 2, 0);
	 // The TxnLineID field is kept in the base's ValueField2 member and also listed in Fields.
	 base.ValueField2 = new StringField((object) null, "", "LineId", "TxnLineID", 2, 0, 0);
	 this.paymentTxnId = new StringField((object) null, "", "PaymentTxnID", "PaymentTxnID", 3, 3, 2);
	 this.paymentTxnLineId = new StringField((object) null, "", "PaymentTxnLineID", "PaymentTxnLineID", 3, 3, 2);
	 this.overrideMemo = new StringField((object) null, "", "OverrideMemo", "OverrideMemo", 3, 3, 1);
	 this.overrideCheckNumber = new StringField((object) null, "", "OverrideCheckNumber", "OverrideCheckNumber", 3, 3, 1);
	 this.overrideClassRef = new ReferenceField(null, "", "OverrideClassRef", "OverrideClassRef", 3, 3, 1);
	 this.entity = new ReferenceField(null, "", "Entity", "EntityRef", 1, 1, 2);
	 this.account = new ReferenceField(null, "", "Account", "AccountRef", 1, 1, 2);
	 this.memo = new StringField((object) null, "", "Memo", "Memo", 1, 1, 2);
	 this.checkNumber = new StringField((object) null, "", "CheckNumber", "CheckNumber", 1, 1, 2);
	 this.paymentMethod = new ReferenceField(null, "", "PaymentMethod", "PaymentMethodRef", 1, 1, 2);
	 this.classRef = new ReferenceField(null, "", "Class", "ClassRef", 1, 1, 2);
	 this.amount = new AmountField((object) null, "", "Amount", "Amount", 1, 1, 2);
	 this.FieldCount = 0;
	 // Exactly fifteen entries follow, with the three override fields placed last.
	 this.Fields = new RequestField[15];
	 this.Fields[this.FieldCount++] = this.txnType;
	 this.Fields[this.FieldCount++] = this.txnId;
	 this.Fields[this.FieldCount++] = base.ValueField2;
	 this.Fields[this.FieldCount++] = this.paymentTxnId;
	 this.Fields[this.FieldCount++] = this.paymentTxnLineId;
	 this.Fields[this.FieldCount++] = this.entity;
	 this.Fields[this.FieldCount++] = this.account;
	 this.Fields[this.FieldCount++] = this.memo;
	 this.Fields[this.FieldCount++] = this.checkNumber;
	 this.Fields[this.FieldCount++] = this.paymentMethod;
	 this.Fields[this.FieldCount++] = this.classRef;
	 this.Fields[this.FieldCount++] = this.amount;
	 this.Fields[this.FieldCount++] = this.overrideMemo;
	 this.Fields[this.FieldCount++] = this.overrideCheckNumber;
	 this.Fields[this.FieldCount++] = this.overrideClassRef;
}
		
		/// <summary>
		/// Without a PaymentTxnID the base builds the content from the fields. With one, only
		/// PaymentTxnID is written, followed by whichever of PaymentTxnLineID and the three
		/// override fields hold values, in that order. Entity, account, amount and the rest are
		/// dropped even if set. Example: with PaymentTxnID and OverrideMemo set, the output is the
		/// PaymentTxnID element followed by the OverrideMemo element.
		/// </summary>
		protected internal override string BuildFieldContent(){
	 string g, z;
	 bool aa = this.paymentTxnId.HasAnyValue();
	 if (!aa){
		
		z = base.BuildFieldContent();
	}
	else{
		
		g = "";
		g += this.paymentTxnId.BuildXml();
		aa = !this.paymentTxnLineId.HasAnyValue();
		if (!aa){
			
			g += this.paymentTxnLineId.BuildXml();
		}

		aa = !this.overrideMemo.HasAnyValue();
		if (!aa){
			
			g += this.overrideMemo.BuildXml();
		}

		aa = !this.overrideCheckNumber.HasAnyValue();
		if (!aa){
			
			g += this.overrideCheckNumber.BuildXml();
		}

		aa = !this.overrideClassRef.HasAnyValue();
		if (!aa){
			
			g += this.overrideClassRef.BuildXml();
		}

		z = g;
	}

	return z;
}
		
		/// <summary>
		/// After the base parse, the memo and check-number text and the class reference's XML are
		/// copied into the override fields. A parsed line can then be written in payment-link form
		/// with the same values.
		/// </summary>
		internal override void SetValue(string g){
	 base.SetValue(g);
	 this.overrideMemo.SetValue(this.memo.GetText());
	 this.overrideCheckNumber.SetValue(this.checkNumber.GetText());
	 this.overrideClassRef.SetValue(this.classRef.GetSafeXml());
}
		
		public void SetEntityId(string g){
	 this.entity.SetRefId(g);
}
		
		public void SetEntityName(string g){
	 this.entity.SetRefName(g);
}
		
		/// <summary>
		/// Stores the value as the account reference id; SetElementName stores the account
		/// reference name.
		/// </summary>
		public void SetOverrideName(string g){
	 this.account.SetRefId(g);
}
		
		public void SetElementName(string g){
	 this.account.SetRefName(g);
}
		
		/// <summary>
		/// Writes memo and its override together, as SetCheckNumber, SetClassId and SetFirstValue
		/// do for their pairs, so both output forms stay in step.
		/// </summary>
		public void SetParentPrefix(string g){
	 this.memo.SetText(g);
	 this.overrideMemo.SetText(g);
}
		
		public void SetCheckNumber(string g){
	 this.checkNumber.SetText(g);
	 this.overrideCheckNumber.SetText(g);
}
		
		public void SetPaymentMethodId(string g){
	 this.paymentMethod.SetRefId(g);
}
		
		/// <summary>
		/// Sets the payment method reference name.
		/// </summary>
		public void SetFilterMode(string g){
	 this.paymentMethod.SetRefName(g);
}
		
		public void SetClassId(string g){
	 this.classRef.SetRefId(g);
	 this.overrideClassRef.SetRefId(g);
}
		
		public void SetFirstValue(string g){
	 this.classRef.SetRefName(g);
	 this.overrideClassRef.SetRefName(g);
}
		
		public void SetAmount(string g){
	 this.amount.SetAmountText(g);
}
		
		public void SetPaymentTxnId(string g){
	 this.paymentTxnId.SetText(g);
}
		
		public void SetPaymentTxnLineId(string g){
	 this.paymentTxnLineId.SetText(g);
}
		
		public string GetPrefix(){
	 string g = this.txnType.GetText();
	 return g;
}
		
		public string GetTxnId(){
	 string g = this.txnId.GetText();
	 return g;
}
		
		/// <summary>
		/// Returns the entity reference name; MarkValidated below returns its id.
		/// </summary>
		public string GetValueCode(){
	 string g = this.entity.GetRefName();
	 return g;
}
		
		public string MarkValidated(){
	 string g = this.entity.GetRefId();
	 return g;
}
		
		/// <summary>
		/// Returns the account reference name; IsValidated returns the account id.
		/// </summary>
		public string BuildBody(){
	 string g = this.account.GetRefName();
	 return g;
}
		
		public string IsValidated(){
	 string g = this.account.GetRefId();
	 return g;
}
		
		public string IsOwnerFlagged(){
	 string g = this.memo.GetText();
	 return g;
}
		
		public string GetCheckNumber(){
	 string g = this.checkNumber.GetText();
	 return g;
}
		
		/// <summary>
		/// Returns the payment method reference name, while GetItemName returns its id.
		/// </summary>
		public string GetPaymentMethodId(){
	 string g = this.paymentMethod.GetRefName();
	 return g;
}
		
		public string GetItemName(){
	 string g = this.paymentMethod.GetRefId();
	 return g;
}
		
		/// <summary>
		/// Returns the class reference name; GetOwner returns its id.
		/// </summary>
		public string GetClassId(){
	 string g = this.classRef.GetRefName();
	 return g;
}
		
		public string GetOwner(){
	 string g = this.classRef.GetRefId();
	 return g;
}
		
		/// <summary>
		/// Returns the line amount as text.
		/// </summary>
		public string GetAlternateCode(){
	 string g = this.amount.GetAmountText();
	 return g;
}
		
		public string GetPaymentTxnId(){
	 string g = this.paymentTxnId.GetText();
	 return g;
}
		
		public string GetPaymentTxnLineId(){
	 string g = this.paymentTxnLineId.GetText();
	 return g;
}
	}
}
