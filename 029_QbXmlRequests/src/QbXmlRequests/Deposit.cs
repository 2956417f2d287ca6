/*
 * Models a deposit transaction as a request object: a fixed table of thirteen typed fields (IDs,
 * timestamps, date, memo, account reference, cash-back group, total, currency, exchange rate and a
 * list of deposit lines) that the base transaction class works over. The constructor records a
 * DepositRet parent when one is given and then builds the field table. The table's last slot holds
 * the line list so LineGroupIndex can point at it. Version checks allow creation from QBXMLVersion
 * 2.0 and modification from 7.0, and ResolveQueryValue handles two named properties itself before
 * falling back to the base.
 */
namespace QbXmlRequests{
	sealed internal class Deposit:TransactionBase2{
		private StringField txnId;
		private StringField timeCreated;
		private StringField timeModified;
		private StringField editSequence;
		private IntField txnNumber;
		private DateField txnDate;
		private StringField memo;
		private DepositLineList depositLines;
		private ReferenceField depositToAccount;
		private CashBackInfo cashBackInfo;
		private AmountField depositTotal;
		private ReferenceField currency;
		/// <summary>
		/// Index of the deposit-line list in FieldTable, set at the end of InitializeFields and
		/// returned by LineGroupIndex.
		/// </summary>
		private int lastFieldIndex;
		
		internal override string GetTxnTypeName(){
	 string aa = "Deposit";
	 return aa;
	}
		
		/// <summary>
		/// Only a DepositRet first argument becomes ParentComponent; anything else, null included,
		/// leaves it unset. Fields are built after the base constructor has run.
		/// </summary>
		public Deposit(object aa, object ab):base(ab){
	 bool ac = !(aa is DepositRet);
	 if (!ac){
		
		this.ParentComponent = (DepositRet) aa;
	}

	this.InitializeFields();
}
		protected internal override void InitializeFields(){
	 // Sized for exactly the thirteen entries stored below; adding a field without enlarging this
	 // array throws IndexOutOfRangeException.
	 base.FieldTable = new RequestField[13];
	 this.txnId = new StringField((object) this, "", "Id", "TxnID", 2, 0, 0);
	 this.timeCreated = new StringField((object) this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
	 this.timeModified = new StringField((object) this, "", "TimeModified", "TimeModified", 2, 2, 0);
	 this.editSequence = new StringField((object) this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
	 this.txnNumber = new IntField((object) this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
	 this.txnDate = new DateField((object) this, "", "TransactionDate", "TxnDate", 1, 1, 2);
	 this.memo = new StringField((object) this, "", "Memo", "Memo", 1, 1, 2, 4095);
	 this.depositTotal = new AmountField((object) this, "", "DepositTotal", "DepositTotal", 2, 2, 0);
	 this.depositToAccount = new ReferenceField(this, "", "DepositToAccount", "DepositToAccountRef", 0, 1, 2);
	 this.cashBackInfo = new CashBackInfo(this, "CashBackInfo", "CashBackInfoRet", 1, 1, 2);
	 this.depositLines = new DepositLineList(this, "DepositLine", "", "DepositLineRet", "", 1, 1, 2);
	 this.ExchangeRateDecimal = new RateField((object) this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
	 this.currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
	 // Exchange rate and currency need version 8.0, while the deposit itself needs only 2.0 (see
	 // CheckVersion).
	 this.ExchangeRateDecimal.SetMinVersion("8.0");
	 this.currency.SetMinVersion("8.0");
	 this.currency.MarkValidated();
	 // Table order differs from construction order. depositLines must stay the final entry,
	 // because lastFieldIndex is taken from the last slot, 12 with thirteen entries.
	 FieldTableCount = 0;
	 base.FieldTable[FieldTableCount++] = this.txnId;
	 base.FieldTable[FieldTableCount++] = this.timeCreated;
	 base.FieldTable[FieldTableCount++] = this.timeModified;
	 base.FieldTable[FieldTableCount++] = this.editSequence;
	 base.FieldTable[FieldTableCount++] = this.txnNumber;
	 base.FieldTable[FieldTableCount++] = this.txnDate;
	 base.FieldTable[FieldTableCount++] = this.depositToAccount;
	 base.FieldTable[FieldTableCount++] = this.memo;
	 base.FieldTable[FieldTableCount++] = this.depositTotal;
	 base.FieldTable[FieldTableCount++] = this.cashBackInfo;
	 base.FieldTable[FieldTableCount++] = this.currency;
	 base.FieldTable[FieldTableCount++] = this.ExchangeRateDecimal;
	 base.FieldTable[FieldTableCount++] = this.depositLines;
	 this.lastFieldIndex = FieldTableCount - 1;
}

		public override void CheckVersion(string aa){
	 // The deposit's own 2.0 floor is checked before the base checks; for example "1.1" throws
	 // error 752 and the base is never reached.
	 bool ab = QbxmlMessage.VersionAtLeast(aa, "2.0");
	 if (!ab){
		
		throw new QbRequestException(752, "The Deposit component requires that QBXMLVersion be 2.0 or higher.");
	}

	base.CheckVersion(aa);
}
		
		public string GetTxnId(){
	 string aa = this.txnId.GetText();
	 return aa;
}
		
		public string GetMemo(){
	 string aa = this.memo.GetText();
	 return aa;
}
		
		public string GetTransactionDate(){
	 string aa = this.txnDate.GetText();
	 return aa;
}
		
		public string GetDepositTotal(){
	 string aa = this.depositTotal.GetAmountText();
	 return aa;
}
		
		public string GetDepositToAccountId(){
	 string aa = this.depositToAccount.GetRefId();
	 return aa;
}
		
		/// <summary>
		/// Returns the name part of the deposit-to account reference, the counterpart of
		/// GetDepositToAccountId.
		/// </summary>
		public string IsIncludeLineItems(){
	 string aa = this.depositToAccount.GetRefName();
	 return aa;
}
		
		public string GetCashBackAccountRef(){
	 string aa = this.cashBackInfo.GetAccountRef();
	 return aa;
}
		
		public string GetCashBackAccountName(){
	 string aa = this.cashBackInfo.GetAccountName();
	 return aa;
}
		
		public string GetCashBackAmount(){
	 string aa = this.cashBackInfo.GetAmount();
	 return aa;
}
		
		public string IsIncludeLinkedTxns(){
	 string aa = this.cashBackInfo.GetLineId();
	 return aa;
}
		
		public string GetCashBackMemo(){
	 string aa = this.cashBackInfo.GetMemo();
	 return aa;
}
		
		/// <summary>
		/// Returns the line list's ObjectList; ResolveQueryValue casts its items to DepositLine.
		/// </summary>
		public ObjectList GetDepositLines(){
	 ObjectList aa = this.depositLines.GetAdditionalNoteCount();
	 return aa;
}
		
		public void SetTransactionDate(string aa){
	 this.txnDate.SetText(aa);
}
		
		public void SetMemo(string aa){
	 this.memo.SetText(aa);
}
		
		/// <summary>
		/// Stores the value as the reference name; SetDepositToAccountName below stores its value
		/// as the reference id.
		/// </summary>
		public void SetDepositToAccountRef(string aa){
	 this.depositToAccount.SetRefName(aa);
}
		
		public void SetDepositToAccountName(string aa){
	 this.depositToAccount.SetRefId(aa);
}
		
		public void SetCashBackAccountRef(string aa){
	 this.cashBackInfo.SetAccountRef(aa);
}
		
		public void SetCashBackAccountName(string aa){
	 this.cashBackInfo.SetAccountName(aa);
}
		
		public void SetCashBackAmount(string aa){
	 this.cashBackInfo.SetAmount(aa);
}
		
		public void SetCashBackMemo(string aa){
	 this.cashBackInfo.SetMemo(aa);
}
		
		internal override int PrimaryChildIndex(){
	 int aa = -1;
	 return aa;
}
		
		internal override int LineGroupIndex(){
	 int aa = this.lastFieldIndex;
	 return aa;
}
		
		protected internal override void PropagateRequest(XmlMessageParser aa){
	 base.PropagateRequest(aa);
}
		/// <summary>
		/// Modifying needs 7.0 although creation needs only 2.0, so a 6.0 request can build a
		/// deposit but throws 752 here on modify.
		/// </summary>
		protected internal override void ValidateVersionForModify(){
	 bool aa = base.IsVersionAtLeast("7.0");
	 if (!aa){
		
		throw new QbRequestException(752, "QBXMLVersion must be 7.0 or higher to modify Deposits.");
	}
}

		/// <summary>
		/// CashBackItemsAggregate reads or replaces the whole cash-back group as XML. TxnType can
		/// only be read per line, so a set on it is ignored. Every other property goes to the base,
		/// and handled sets return an empty string.
		/// </summary>
		protected internal override string ResolveQueryValue(ConfigReader aa){
	 int ab;
	 if (aa.IsProperty("CashBackItemsAggregate")){
		
		if (aa.IsGet()){
			
			return this.cashBackInfo.BuildXml();
		}
		
		this.cashBackInfo.SetValue(aa.GetValue());
	}
	else if (aa.IsProperty("TxnType")){
		
		// The index picks a deposit line; an item that is not a DepositLine makes the cast throw
		// InvalidCastException.
		ab = aa.GetIndex();
		if (aa.IsGet()){
			
			return ((DepositLine) this.GetDepositLines().GetItem(ab)).GetPrefix();
		}
	}
	else{
		
		return base.ResolveQueryValue(aa);
	}

	return "";
}
	}
}
