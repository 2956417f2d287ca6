/*
 * Models a purchase order transaction. InitFields creates each typed field and sets per-field
 * minimum versions. It then places every field at a fixed slot of a 36-entry FieldTable, with the
 * line list at slot 30, the slot LineGroupIndex reports. Several slots hold members inherited from
 * ExpenseLineTransaction: linked transactions, tax totals, exchange rates and the template
 * reference. The public getters and setters are thin wrappers over these fields, and reference
 * fields expose list id and full name separately. ValidateModify blocks modify requests for
 * versions below 2.1.
 */
namespace QbXmlRequests
{
	internal sealed class PurchaseOrder : ExpenseLineTransaction
	{
		internal StringField TxnId = null;

		internal IntField TransactionNumber = null;

		internal StringField TimeCreated = null;

		internal StringField TimeModified = null;

		internal StringField EditSequence = null;

		internal ReferenceField Vendor = null;

		internal ReferenceField ShipTo = null;

		internal StringField RefNumber = null;

		internal DateField TransactionDate = null;

		internal DateField ExpectedDate = null;

		internal DateField DueDate = null;

		internal Address ShippingAddress = null;

		internal Address VendorAddress = null;

		internal ReferenceField ShipMethod = null;

		internal AmountField TotalAmount = null;

		internal StringField Memo = null;

		internal StringField VendorMessage = null;

		internal BooleanField IsToBePrinted = null;

		internal ReferenceField Terms = null;

		internal StringField Fob = null;

		internal ReferenceField Class = null;

		/// <summary>
		/// Line container built with both line and line-group element names, stored at FieldTable
		/// slot 30.
		/// </summary>
		internal PurchaseOrderLineList Lines = null;

		/// <summary>
		/// The manually-closed state is kept as an int through BooleanField2 rather than a bool;
		/// GetManuallyClosedValue and SetManuallyClosed pass that int through unchanged.
		/// </summary>
		internal BooleanField2 IsManuallyClosed = null;

		internal BooleanField IsFullyReceived = null;

		internal BooleanField IsToBeEmailed = null;

		internal BooleanField IsTaxIncluded = null;

		internal StringField Other1 = null;

		internal StringField Other2 = null;

		internal ReferenceField SalesTaxCode = null;

		internal ReferenceField Currency = null;

		internal override string GetRecordName()
		{
			string result = "PurchaseOrder";
			return result;
		}

		internal override int PrimaryChildIndex()
		{
			// Reports -1, a value outside FieldTable's 0 to 35 range, unlike LineGroupIndex, which
			// names a real slot.
			int result = -1;
			return result;
		}

		internal override int LineGroupIndex()
		{
			// Must match the slot where InitFields stores Lines, FieldTable[30]; moving the line
			// list means changing both places.
			int result = 30;
			return result;
		}

		protected internal override void InitFields()
		{
			// The count is set to the full 36 up front because fields are stored by explicit index
			// rather than appended; every slot from 0 to 35 is filled below.
			this.FieldTable = new RequestField[36];
			this.FieldTableCount = 36;
			this.TxnId = new StringField(this, "", "Id", "TxnID", 2, 0, 2);
			this.TransactionNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
			this.Vendor = new ReferenceField(this, "", "Vendor", "VendorRef", 1, 1, 2);
			this.ShipTo = new ReferenceField(this, "", "ShipTo", "ShipToEntityRef", 1, 1, 2);
			this.RefNumber = new StringField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
			this.TransactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			this.ExpectedDate = new DateField(this, "", "ExpectedDate", "ExpectedDate", 1, 1, 2);
			this.DueDate = new DateField(this, "", "DueDate", "DueDate", 1, 1, 2);
			// Both the single-line and the group element names, plus their response names, are
			// given so the container can handle either form.
			this.Lines = new PurchaseOrderLineList(this, "PurchaseOrderLine", "PurchaseOrderLineGroup", "PurchaseOrderLineRet", "PurchaseOrderLineGroupRet", 0, 0, 2);
			this.ShippingAddress = new Address(this, "", "ShippingAddress", "ShipAddress", 1, 1, 2);
			this.VendorAddress = new Address(this, "", "VendorAddress", "VendorAddress", 1, 1, 2);
			this.ShipMethod = new ReferenceField(this, "", "ShipMethod", "ShipMethodRef", 1, 1, 2);
			this.TotalAmount = new AmountField(this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
			this.Memo = new StringField(this, "", "Memo", "Memo", 1, 1, 2, 4095);
			this.VendorMessage = new StringField(this, "", "VendorMessage", "VendorMsg", 1, 1, 2, 99);
			this.IsToBePrinted = new BooleanField(this, true, "IsToBePrinted", "IsToBePrinted", 1, 1, 2);
			this.Terms = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
			this.TimeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			this.TimeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			this.EditSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			this.Fob = new StringField(this, "", "FOB", "FOB", 1, 1, 2, 13);
			this.Class = new ReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);
			// ChildLines, Tax1Total, Tax2Total, ExchangeRateText, AccountRef and
			// ExchangeRateDecimal are inherited members assigned here; ChildLines reads linked
			// transactions under "LinkedTxn".
			this.ChildLines = new TextItemList(this, "LinkedTxnList", "", "LinkedTxn", "", 2, 2, 0);
			this.Tax1Total = new AmountField(this, "", "Tax1Total", "Tax1Total", 1, 1, 2);
			this.Tax2Total = new AmountField(this, "", "Tax2Total", "Tax2Total", 1, 1, 2);
			// ExchangeRateText and ExchangeRateDecimal share the "ExchangeRate" element but carry
			// different version settings. The text field has a CA2.0 minimum and a CA3.0 supported
			// version, and the rate field has an 8.0 minimum.
			this.ExchangeRateText = new StringField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			// AccountRef holds the template reference ("TemplateRef") and gets a 3.0 minimum
			// version below.
			this.AccountRef = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
			this.IsManuallyClosed = new BooleanField2(this, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
			this.IsFullyReceived = new BooleanField(this, false, "IsFullyReceived", "IsFullyReceived", 2, 2, 0);
			this.IsToBeEmailed = new BooleanField(this, false, "IsToBeEmailed", "IsToBeEmailed", 1, 1, 2);
			this.IsTaxIncluded = new BooleanField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
			this.SalesTaxCode = new ReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			this.ExchangeRateDecimal = new RateField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			this.Other1 = new StringField(this, "", "Other1", "Other1", 1, 1, 2);
			this.Other2 = new StringField(this, "", "Other2", "Other2", 1, 1, 2);
			this.Currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
			// CA-prefixed minimums go to the tax totals and the text exchange rate, and plain
			// numbers go to the rest; fields with no call here get no minimum in this method.
			this.Tax1Total.SetMinVersion("CA2.0");
			this.Tax2Total.SetMinVersion("CA2.0");
			this.ExchangeRateText.SetMinVersion("CA2.0");
			this.AccountRef.SetMinVersion("3.0");
			this.ExchangeRateDecimal.SetMinVersion("8.0");
			this.Other1.SetMinVersion("6.0");
			this.Other2.SetMinVersion("6.0");
			this.IsToBeEmailed.SetMinVersion("6.0");
			this.IsTaxIncluded.SetMinVersion("6.0");
			this.SalesTaxCode.SetMinVersion("6.0");
			this.Tax1Total.SetSupportedVersion("CA3.0");
			this.Tax2Total.SetSupportedVersion("CA3.0");
			this.ExchangeRateText.SetSupportedVersion("CA3.0");
			this.Currency.SetMinVersion("8.0");
			// Currency is marked validated right after its 8.0 minimum is set, as PriceLevel does
			// for its currency.
			this.Currency.MarkValidated();
			// Slot numbers, not the order of these assignments, define the layout; for example
			// TransactionDate is assigned after RefNumber yet sits at 9, before RefNumber's 10.
			this.FieldTable[0] = this.TxnId;
			this.FieldTable[4] = this.TransactionNumber;
			this.FieldTable[5] = this.Vendor;
			this.FieldTable[7] = this.ShipTo;
			this.FieldTable[10] = this.RefNumber;
			this.FieldTable[9] = this.TransactionDate;
			this.FieldTable[15] = this.ExpectedDate;
			this.FieldTable[14] = this.DueDate;
			this.FieldTable[30] = this.Lines;
			this.FieldTable[12] = this.ShippingAddress;
			this.FieldTable[11] = this.VendorAddress;
			this.FieldTable[16] = this.ShipMethod;
			this.FieldTable[19] = this.TotalAmount;
			this.FieldTable[20] = this.Currency;
			this.FieldTable[21] = this.Memo;
			this.FieldTable[22] = this.VendorMessage;
			this.FieldTable[23] = this.IsToBePrinted;
			this.FieldTable[13] = this.Terms;
			this.FieldTable[1] = this.TimeCreated;
			this.FieldTable[2] = this.TimeModified;
			this.FieldTable[3] = this.EditSequence;
			this.FieldTable[17] = this.Fob;
			this.FieldTable[6] = this.Class;
			this.FieldTable[31] = this.ChildLines;
			this.FieldTable[32] = this.Tax1Total;
			this.FieldTable[33] = this.Tax2Total;
			this.FieldTable[34] = this.ExchangeRateText;
			this.FieldTable[8] = this.AccountRef;
			this.FieldTable[18] = this.IsManuallyClosed;
			this.FieldTable[24] = this.IsToBeEmailed;
			this.FieldTable[25] = this.IsTaxIncluded;
			this.FieldTable[26] = this.SalesTaxCode;
			this.FieldTable[27] = this.Other1;
			this.FieldTable[28] = this.Other2;
			this.FieldTable[29] = this.ExchangeRateDecimal;
			this.FieldTable[35] = this.IsFullyReceived;
		}

		public PurchaseOrder(object context, object parent) : base(parent)
		{
			// Only a PurchaseOrderContext is stored as the context; any other object, including
			// null, is ignored.
			bool isOrderContext = context is PurchaseOrderContext;
			if (isOrderContext)
			{
				base.Context = (PurchaseOrderContext)context;
			}
			// Fields are created only after base(parent) has run and the context has been stored.
			this.InitFields();
		}

		public string GetTxnId()
		{
			string result = this.TxnId.GetText();
			return result;
		}

		public string GetVendorListId()
		{
			string result = this.Vendor.GetListId();
			return result;
		}

		public string GetVendorFullName()
		{
			string result = this.Vendor.GetFullName();
			return result;
		}

		public string GetShipToListId()
		{
			string result = this.ShipTo.GetListId();
			return result;
		}

		public string GetShipToFullName()
		{
			string result = this.ShipTo.GetFullName();
			return result;
		}

		public string GetRefNumber()
		{
			string result = this.RefNumber.GetText();
			return result;
		}

		public string GetTransactionDate()
		{
			string result = this.TransactionDate.GetText();
			return result;
		}

		public string GetExpectedDate()
		{
			string result = this.ExpectedDate.GetText();
			return result;
		}

		public string GetDueDate()
		{
			string result = this.DueDate.GetText();
			return result;
		}

		public string GetShipAddress()
		{
			// Addresses are read and written as a single text value through GetAddressText and
			// SetAddressText.
			string result = this.ShippingAddress.GetAddressText();
			return result;
		}

		public string GetVendorAddress()
		{
			string result = this.VendorAddress.GetAddressText();
			return result;
		}

		public string GetShipMethodListId()
		{
			string result = this.ShipMethod.GetListId();
			return result;
		}

		public string GetShipMethodName()
		{
			string result = this.ShipMethod.GetFullName();
			return result;
		}

		public string GetTotalAmount()
		{
			string result = this.TotalAmount.GetAmountText();
			return result;
		}

		public string GetMemo()
		{
			string result = this.Memo.GetText();
			return result;
		}

		public string GetVendorMessage()
		{
			string result = this.VendorMessage.GetText();
			return result;
		}

		public bool GetIsToBePrinted()
		{
			bool result = this.IsToBePrinted.GetBool();
			return result;
		}

		public string GetTermsListId()
		{
			string result = this.Terms.GetListId();
			return result;
		}

		public string GetTermsName()
		{
			string result = this.Terms.GetFullName();
			return result;
		}

		public int GetManuallyClosedValue()
		{
			int result = this.IsManuallyClosed.GetState();
			return result;
		}

		public override ObjectList GetLineItems()
		{
			// Reads the line list at slot 30; linked transactions come from ChildLines instead,
			// through GetLinkedTxns.
			ObjectList result = this.Lines.GetAdditionalNoteCount();
			return result;
		}

		public ObjectList GetLinkedTxns()
		{
			ObjectList result = this.ChildLines.GetAdditionalNoteCount();
			return result;
		}

		public bool GetIsFullyReceived()
		{
			bool result = this.IsFullyReceived.GetBool();
			return result;
		}

		public string GetOther1()
		{
			string result = this.Other1.GetText();
			return result;
		}

		public string GetOther2()
		{
			string result = this.Other2.GetText();
			return result;
		}

		public void SetVendorListId(string value)
		{
			this.Vendor.SetListId(value);
		}

		public void SetVendorFullName(string value)
		{
			this.Vendor.SetFullName(value);
		}

		public void SetShipToListId(string value)
		{
			this.ShipTo.SetListId(value);
		}

		public void SetShipToFullName(string value)
		{
			this.ShipTo.SetFullName(value);
		}

		public void SetRefNumber(string value)
		{
			this.RefNumber.SetText(value);
		}

		public void SetTransactionDate(string value)
		{
			this.TransactionDate.SetText(value);
		}

		public void SetExpectedDate(string value)
		{
			this.ExpectedDate.SetText(value);
		}

		public void SetDueDate(string value)
		{
			this.DueDate.SetText(value);
		}

		public void SetShipAddress(string value)
		{
			this.ShippingAddress.SetAddressText(value);
		}

		public void SetVendorAddress(string value)
		{
			this.VendorAddress.SetAddressText(value);
		}

		public void SetShipMethodListId(string value)
		{
			this.ShipMethod.SetListId(value);
		}

		public void SetShipMethodFullName(string value)
		{
			this.ShipMethod.SetFullName(value);
		}

		public void SetMemo(string value)
		{
			this.Memo.SetText(value);
		}

		public void SetVendorMessage(string value)
		{
			this.VendorMessage.SetText(value);
		}

		public void SetIsToBePrinted(bool value)
		{
			this.IsToBePrinted.SetBool(value);
		}

		public void SetTermsListId(string value)
		{
			this.Terms.SetListId(value);
		}

		public void SetTermsFullName(string value)
		{
			this.Terms.SetFullName(value);
		}

		public void SetManuallyClosed(int value)
		{
			this.IsManuallyClosed.SetState(value);
		}

		public void SetOther1(string value)
		{
			// Other1 and Other2 are written with SetRawText, while the other text setters use
			// SetText.
			this.Other1.SetRawText(value);
		}

		public void SetOther2(string value)
		{
			this.Other2.SetRawText(value);
		}

		protected internal override void ValidateModify()
		{
			// Checks the message version through base.SupportsVersion; per its message, a 2.0
			// request throws code 752 here, while 2.1 or later passes.
			bool isSupported = base.SupportsVersion("2.1");
			if (!isSupported)
			{
				throw new QbRequestException(752, "QBXMLVersion must be 2.1 or higher to modify Purchase Orders.");
			}
		}
	}
}
