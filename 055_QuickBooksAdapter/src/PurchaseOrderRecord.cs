/*
 * Models a QuickBooks purchase order as a set of field objects that the LineItemContainer base
 * reads and writes. The constructor links the record to a PurchaseOrderQueryRequest parent when
 * given one, then calls OnReset, which creates every field object and puts it in a fixed slot of
 * the 36-entry Fields array. The getters and setters only forward to those objects, so they depend
 * on OnReset having run. Line items live in a PurchaseOrderLineList in slot 30, the slot
 * GetSecondLineIndex reports, and ReadSpecialField reaches single PurchaseOrderLineItem entries by
 * index for a few LineItems names.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter
{
  /// <summary>
  /// Adds 30 fields of its own to the LinkedTxn, TaxRate, ExchangeRateSource, ExchangeRateTarget,
  /// Reference and ExchangeRate members it fills in on the base; together they make the 36 entries
  /// of Fields.
  /// </summary>
  internal sealed class PurchaseOrderRecord: LineItemContainer {
    #region Fields (30)

    /// <summary>
    /// TxnID from responses; stored in Fields[0] and read by HasSessionTickets.
    /// </summary>
    internal StringField txnId;
    /// <summary>
    /// TxnNumber; stored in Fields[4], and the only IntField of this record.
    /// </summary>
    internal IntField transactionNumber;
    internal StringField timeCreated;
    internal StringField timeModified;
    internal StringField editSequence;
    /// <summary>
    /// Fields[5]; IsDebugTrace and IsAustralianLocale read its full name and ListID, SetVendorName
    /// and ImportAcctSync write them.
    /// </summary>
    internal ReferenceField vendorRef;
    /// <summary>
    /// Fields[7]; GetLastRequestXml reads its full name and GetCreditCardAccountId its ListID,
    /// while SetShipToName and CheckVersion(String) write them.
    /// </summary>
    internal ReferenceField shipToRef;
    /// <summary>
    /// Fields[10]; read by GetRefNumber and written by SendGetById through SetLimitedValue.
    /// </summary>
    internal StringField refNumber;
    /// <summary>
    /// Fields[9]; BuildModRequestClose reads it and SetTransactionDate writes it.
    /// </summary>
    internal DateField transactionDate;
    /// <summary>
    /// Fields[15]; BuildAddRequestClose reads it and SetExpectedDate writes it.
    /// </summary>
    internal DateField expectedDate;
    /// <summary>
    /// Fields[14]; CreateRequestXml reads it and HandleResponse writes it.
    /// </summary>
    internal DateField dueDate;
    /// <summary>
    /// Fields[12]; GetShippingAddress reads it through wl and FindFieldIndex writes it through XP.
    /// </summary>
    internal Address shippingAddress;
    /// <summary>
    /// Fields[11]; GetRootElementName reads it and SetVendorAddress writes it.
    /// </summary>
    internal Address vendorAddress;
    /// <summary>
    /// Fields[16]; IsQbPos and GetShipMethodId read it, GetCustomField and SetShipMethodId write
    /// it.
    /// </summary>
    internal ReferenceField shipMethodRef;
    internal DollarAmountField totalAmount;
    internal StringField memo;
    internal StringField vendorMessage;
    internal BoolField isToBePrinted;
    internal ReferenceField termsRef;
    internal StringField fob;
    internal ReferenceField classRef;
    /// <summary>
    /// Fields[30], the slot GetSecondLineIndex returns; GetLineItems and ReadSpecialField both work
    /// on the list its GetLines gives.
    /// </summary>
    internal PurchaseOrderLineList lineItems;
    /// <summary>
    /// Fields[18]; holds an int state rather than a bool, read by GetManuallyClosedCode and set by
    /// SetIsManuallyClosed.
    /// </summary>
    internal TriStateField isManuallyClosed;
    internal BoolField isFullyReceived;
    internal BoolField isToBeEmailed;
    internal BoolField isTaxIncluded;
    internal StringField other1;
    internal StringField other2;
    internal ReferenceField salesTaxCodeRef;
    /// <summary>
    /// Fields[20]; OnReset calls W("8.0") and then c() on it, the same pair PriceLevelRecord
    /// applies to its own currencyRef.
    /// </summary>
    internal ReferenceField currencyRef;

    #endregion Fields

    #region Constructors (1)

    /// <summary>Default Constructor</summary>
    public PurchaseOrderRecord(object parent, Object parentOrder): base(parentOrder) {
      // Only a PurchaseOrderQueryRequest parent is kept in alw; any other parent, null included,
      // fails the type test and leaves alw unchanged.
      if (parent is PurchaseOrderQueryRequest) {
        this.alw=(PurchaseOrderQueryRequest) parent;
      }
      // OnReset has to run here, before any accessor, because every getter and setter dereferences
      // a field object that only OnReset creates.
      OnReset();
    }
    #endregion Constructors

    #region Methods (51)

    // Protected Methods (4) 

    internal override String EntityTag() {
      String result = "PurchaseOrder"; return result;
    }

    internal override int GetFirstLineIndex() {
      // -1 names no slot, since Fields only has indexes 0 to 35.
      int result = -1; return result;
    }

    internal override int GetSecondLineIndex() {
      // 30 is the slot where OnReset stores lineItems; the two values must change together.
      int result = 30; return result;
    }

    protected internal override void OnReset() {
      // Each call builds a new 36-slot array and new field objects, so any earlier values and line
      // items are dropped.
      Fields = new FieldDescriptor[36];
      // Kept equal to the array length; the index assignments at the end of this method fill every
      // slot from 0 to 35 exactly once.
      FieldCount = 36;
      txnId=new StringField((object)this, "","Id", "TxnID",
        2, 0, 2);
      transactionNumber=new IntField((object)this, 0, "TransactionNumber", "TxnNumber",
        2, 2, 0);
      vendorRef = new ReferenceField(this, "", "Vendor", "VendorRef",
        1, 1, 2);
      shipToRef = new ReferenceField(this, "", "ShipTo", "ShipToEntityRef",
        1, 1, 2);
      refNumber = new StringField((object)this, 
        "", "RefNumber", "RefNumber", 1, 1, 2,20);
      transactionDate = new DateField((object)this, "", "TransactionDate", "TxnDate",
        1, 1, 2);
      expectedDate = new DateField((object)this, "", "ExpectedDate", "ExpectedDate",
        1, 1, 2);
      dueDate = new DateField((object)this, "", "DueDate", "DueDate",
        1, 1, 2);
      lineItems = new PurchaseOrderLineList(this,"PurchaseOrderLine",
        "PurchaseOrderLineGroup" ,
        "PurchaseOrderLineRet",
        "PurchaseOrderLineGroupRet",
        0, 1, 2);
      shippingAddress = new Address((object)this, "", "ShippingAddress", "ShipAddress",
        1, 1, 2);
      vendorAddress = new Address((object)this, "", "VendorAddress", "VendorAddress",
        1, 1, 2);
      shipMethodRef = new ReferenceField(this, "", "ShipMethod", "ShipMethodRef",
        1, 1, 2);
      totalAmount = new DollarAmountField((object)this, "", "TotalAmount", "TotalAmount",
        2, 2, 0);
      memo = new StringField((object)this, "", "Memo", "Memo",
        1, 1, 2, 4095);
      vendorMessage = new StringField((object)this, "", "VendorMessage", "VendorMsg",
        1, 1, 2, 99);
      isToBePrinted = new BoolField(this, true,
        "IsToBePrinted", "IsToBePrinted", 1, 1, 2);
      termsRef = new ReferenceField(this, "", "Terms", "TermsRef",
        1, 1, 2);
      timeCreated=new StringField((object)this, "", "TimeCreated", "TimeCreated",
        2, 2, 0);
      timeModified = new StringField((object)this, "", "TimeModified", "TimeModified",
        2, 2, 0);
      editSequence = new StringField((object)this, "", "EditSequence", "EditSequence",
        2, 0, 2,16);
      fob=new StringField((object)this, 
        "", "FOB", "FOB", 1, 1, 2,13);
      classRef=new ReferenceField(this, "", "Class",
        "ClassRef", 1, 1, 2);
      // These base members receive objects whose element names differ from the member names:
      // TaxRate holds Tax1Total, ExchangeRateSource holds Tax2Total, and ExchangeRateTarget holds
      // a string ExchangeRate field.
      base.LinkedTxn=new TextItemList(this, 
        "LinkedTxnList", "", "LinkedTxn", "", 2, 2, 0);
      base.TaxRate = new DollarAmountField((object)this, "", "Tax1Total", "Tax1Total",
        1, 1, 2);
      base.ExchangeRateSource = new DollarAmountField((object)this, "", "Tax2Total", "Tax2Total",
        1, 1, 2);
      base.ExchangeRateTarget = new StringField((object)this, "", "ExchangeRate", "ExchangeRate",
        1, 1, 2);
      base.Reference = new ReferenceField(this, "", "Template", "TemplateRef",
        1, 1, 2);
      isManuallyClosed = new TriStateField((object)this, 0, "IsManuallyClosed",
        "IsManuallyClosed", 2, 1, 2);
      isFullyReceived = new BoolField(this, false,
        "IsFullyReceived", "IsFullyReceived", 2, 2, 0);
      isToBeEmailed = new BoolField(this, false,
        "IsToBeEmailed", "IsToBeEmailed", 1, 1, 2);
      isTaxIncluded = new BoolField(this, false,
        "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
      salesTaxCodeRef = new ReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
      // A DecimalField also named ExchangeRate, a separate object from the StringField in
      // ExchangeRateTarget; this one goes to Fields[29] and the other to Fields[34].
      base.ExchangeRate = new DecimalField((object)this, "", "ExchangeRate", "ExchangeRate",
        1, 1, 2);
      other1 = new StringField((object)this, "","Other1", "Other1",
        1, 1, 2);
      other2 = new StringField((object)this, "","Other2", "Other2",
        1, 1, 2);
      currencyRef = new ReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);

      // Version strings are attached only after all objects exist; the three tax and exchange base
      // members get "CA2.0" through W and "CA3.0" through t, the others get plain numbers through
      // W.
      base.TaxRate.W("CA2.0");
      base.ExchangeRateSource.W("CA2.0");
      base.ExchangeRateTarget.W("CA2.0");
      base.Reference.W("3.0");
      base.ExchangeRate.W("8.0");
      other1.W("6.0");
      other2.W("6.0");
      isToBeEmailed.W("6.0");
      isTaxIncluded.W("6.0");
      salesTaxCodeRef.W("6.0");
      base.TaxRate.t("CA3.0");
      base.ExchangeRateSource.t("CA3.0");
      base.ExchangeRateTarget.t("CA3.0");
      // currencyRef is the only field in this record that also gets c() after W.
      currencyRef.W("8.0");
      currencyRef.c();

      // Slots are assigned out of declaration order, so a field's position comes from these
      // indexes alone; moving lineItems off 30 would put it out of step with GetSecondLineIndex.
      this.Fields[0]=this.txnId;
      this.Fields[4]=this.transactionNumber;
      this.Fields[5]=this.vendorRef;
      this.Fields[7]=this.shipToRef;
      this.Fields[10]=this.refNumber;
      this.Fields[9]=this.transactionDate;
      this.Fields[15]=this.expectedDate;
      this.Fields[14]=this.dueDate;
      this.Fields[30]=this.lineItems;
      this.Fields[12]=this.shippingAddress;
      this.Fields[11]=this.vendorAddress;
      this.Fields[16]=this.shipMethodRef;
      this.Fields[19]=this.totalAmount;
      this.Fields[20]=this.currencyRef;
      this.Fields[21]=this.memo;
      this.Fields[22]=this.vendorMessage;
      this.Fields[23]=this.isToBePrinted;
      this.Fields[13]=this.termsRef;
      this.Fields[1]=this.timeCreated;
      this.Fields[2]=this.timeModified;
      this.Fields[3]=this.editSequence;
      this.Fields[17]=this.fob;
      this.Fields[6]=this.classRef;
      this.Fields[31]=base.LinkedTxn;
      this.Fields[32]=base.TaxRate;
      this.Fields[33]=base.ExchangeRateSource;
      this.Fields[34]=base.ExchangeRateTarget;
      this.Fields[8]=base.Reference;
      this.Fields[18]=this.isManuallyClosed;
      this.Fields[24]=this.isToBeEmailed;
      this.Fields[25]=this.isTaxIncluded;
      this.Fields[26]=this.salesTaxCodeRef;
      this.Fields[27]=this.other1;
      this.Fields[28]=this.other2;
      this.Fields[29]=base.ExchangeRate;
      this.Fields[35]=this.isFullyReceived;
    }

    // Public Methods (45) 

    /// <summary>Retrieves the unique identifier of the PurchaseOrder.</summary>
    /// <returns>The TxnID</returns>
    public String HasSessionTickets() {
      // Reads the TxnID held in Fields[0].
      String result = txnId.GetValue(); return result;
    }

    /// <summary>Accesses the Vendor by fullname.</summary>
    public String IsDebugTrace() {
      String result = vendorRef.GetFullName(); return result;
    }

    /// <summary>Accesses the Vendor by ListID.</summary>
    public String IsAustralianLocale() {
      String result = vendorRef.GetListId(); return result;
    }

    /// <summary>Accesses the ShipTo by name.</summary>
    public String GetLastRequestXml() {
      String result = shipToRef.GetFullName(); return result;
    }

    /// <summary>Accesses the ShipTo by ListID.</summary>
    public String GetCreditCardAccountId() {
      String result = shipToRef.GetListId(); return result;
    }

    /// <summary>Retrieves the PurchaseOrder reference number.</summary>
    public String GetRefNumber() {
      String result = refNumber.GetValue(); return result;
    }

    /// <summary>Retrieves the PurchaseOrder date.</summary>
    public String BuildModRequestClose() {
      String result = transactionDate.GetValue(); return result;
    }

    /// <summary>Retrieves the PurchaseOrder expected date.</summary>
    public String BuildAddRequestClose() {
      String result = expectedDate.GetValue(); return result;
    }

    /// <summary>Retrieves the PurchaseOrder due date.</summary>
    public String CreateRequestXml() {
      String result = dueDate.GetValue(); return result;
    }

    /// <summary>Retrieves the PurchaseOrder shipping address.</summary>
    public String GetShippingAddress() {
      // wl returns the whole address as one string; FindFieldIndex writes the same object through
      // XP.
      String result = shippingAddress.wl(); return result;
    }

    /// <summary>Retrieves the PurchaseOrder vendor address.</summary>
    public String GetRootElementName() {
      String result = vendorAddress.wl(); return result;
    }

    /// <summary>Read the ShipMethod by full name.</summary>
    public String IsQbPos() {
      String result = shipMethodRef.GetFullName(); return result;
    }

    /// <summary>Read the ShipMethod by ListID.</summary>
    public String GetShipMethodId() {
      String result = shipMethodRef.GetListId(); return result;
    }

    /// <summary>Retrieves the total PurchaseOrder amount.</summary>
    public String GetTotalAmount() {
      String result = totalAmount.GetText(); return result;
    }

    /// <summary>Retrieves the PurchaseOrder's memo.</summary>
    public String GetMemo() {
      String result = memo.GetValue(); return result;
    }

    /// <summary>Retrieves the PurchaseOrder special message to vendor.</summary>
    public String GetVendorMessage() {
      String result = vendorMessage.GetValue(); return result;
    }

    public bool GetIsToBePrinted() {
      // isToBePrinted is built with true in OnReset, so this reads true until the value is
      // changed.
      bool result = isToBePrinted.GetValue(); return result;
    }

    /// <summary>Retrieves the payment terms by fullname.</summary>
    public String GetTermsName() {
      String result = termsRef.GetFullName(); return result;
    }

    /// <summary>Retrieves the payment terms by ListID.</summary>
    public String GetTermsId() {
      String result = termsRef.GetListId(); return result;
    }

    /// <summary>Read the manually closed status.</summary>
    public int GetManuallyClosedCode() {
      // Returns the TriStateField's int state, the same value SetIsManuallyClosed passes to
      // SetState.
      int result = isManuallyClosed.GetState(); return result;
    }

    /// <summary>Retrieves the line items for the PurchaseOrder.</summary>
    /// <returns>An array data structure that allows random access to data.</returns>
    public override ItemList GetLineItems() {
      ItemList aRef;

      // Returns the list inside lineItems; its entries are the PurchaseOrderLineItem objects that
      // PurchaseOrderLineList.AddItem creates.
      aRef = lineItems.GetLines();
      return aRef;
    }

    /// <summary>Access linked transaction list.</summary>
    public ItemList GetLinkedTxns() {
      ItemList aRef;

      // LinkedTxn is built in OnReset and stored in Fields[31].
      aRef = base.LinkedTxn.GetLines();
      return aRef;
    }

    /// <summary>Retrieve whether PurchaseOrder has been entirely received.</summary>
    public bool GetIsFullyReceived() {
      // isFullyReceived is built with false in OnReset.
      bool aRef = isFullyReceived.GetValue();
      return aRef;
    }

    /// <summary>Get the Other1 field of the PurchaseOrder.</summary>
    public String GetOther1() {
      String result = other1.GetValue(); return result;
    }

    /// <summary>Get the Other2 field of the PurchaseOrder.</summary>
    public String GetOther2() {
      String result = other2.GetValue(); return result;
    }

    /// <summary>Set the Vendor by fullname.</summary>
    public void SetVendorName(String value) {
      vendorRef.SetFullName(value);
    }

    /// <summary>Set the Vendor by ListID.</summary>
    public void ImportAcctSync(String value) {
      vendorRef.SetListId(value);
    }

    /// <summary>Set the ShipTo by fullname.</summary>
    public void SetShipToName(String value) {
      shipToRef.SetFullName(value);
    }

    /// <summary>Set the ShipTo by ListID.</summary>
    public void CheckVersion(String value) {
      shipToRef.SetListId(value);
    }

    /// <summary>Set the PurchaseOrder reference number.</summary>
    public void SendGetById(String value) {
      // SetLimitedValue is used here as for the dates, memo and vendor message, while Other1 and
      // Other2 go through Assign and IsToBePrinted through AssignValue.
      refNumber.SetLimitedValue(value);
    }

    /// <summary> Set the PurchaseOrder date.</summary>
    public void SetTransactionDate(String value) {
      transactionDate.SetLimitedValue(value);
    }

    /// <summary>Set the PurchaseOrder expected date.</summary>
    public void SetExpectedDate(String value) {
      expectedDate.SetLimitedValue(value);
    }

    /// <summary> Set the PurchaseOrder due date.</summary>
    public void HandleResponse(String value) {
      dueDate.SetLimitedValue(value);
    }

    /// <summary>Set the PurchaseOrder shipping address.</summary>
    public void FindFieldIndex(String value) {
      // XP receives the whole address as one string, the counterpart of wl in GetShippingAddress.
      shippingAddress.XP(value);
    }

    /// <summary>Set the PurchaseOrder vendor address.</summary>
    public void SetVendorAddress(String value) {
      vendorAddress.XP(value);
    }

    /// <summary> Set the ShipMethod by fullname.</summary>
    public void GetCustomField(String value) {
      shipMethodRef.SetFullName(value);
    }

    /// <summary>Set the ShipMethod by ListID.</summary>
    public void SetShipMethodId(String value) {
      shipMethodRef.SetListId(value);
    }

    /// <summary>Set the PurchaseOrder's memo.</summary>
    public void SetMemo(String value) {
      memo.SetLimitedValue(value);
    }

    /// <summary>Set the PurchaseOrder special message to vendor.</summary>
    public void SetVendorMessage(String value) {
      vendorMessage.SetLimitedValue(value);
    }

    /// <summary>Set whether to print the PurchaseOrder.</summary>
    public void SetIsToBePrinted(bool value) {
      isToBePrinted.AssignValue(value);
    }

    /// <summary>Set the payment terms by fullname.</summary>
    public void SetTermsName(String value) {
      termsRef.SetFullName(value);
    }

    /// <summary>Set the payment terms by ListID.</summary>
    public void SetTermsId(String value) {
      termsRef.SetListId(value);
    }

    /// <summary>Programmatically close or open a PurchaseOrder.</summary>
    public void SetIsManuallyClosed(int value) {
      // The int goes straight to SetState; GetManuallyClosedCode returns it unchanged.
      isManuallyClosed.SetState(value);
    }

    /// <summary>Set the Other1 field of PurchaseOrder.</summary>
    public void SetOther1(String value) {
      other1.Assign(value);
    }

    /// <summary>Set the Other2 field of PurchaseOrder.</summary>
    public void SetOther2(String value) {
      other2.Assign(value);
    }

  // Protected Methods (2) 

    /// <summary>Requires QBXMLVersion 2.1 or higher to modify purchase orders.</summary>
    protected internal override void RejectUpdate() {
      // base.CheckVersion calls the base class's version check, not this class's public
      // CheckVersion(String), which sets the ShipTo ListID.
      if (!base.CheckVersion("2.1")) {
        // Uses code 752, the same code PriceLevelRecord throws for its own version requirement.
        throw new RequestException(752, "QBXMLVersion must be 2.1 or higher to modify " +
          "Purchase Orders.");
      }
    }

    /// <summary>
    /// Handles four LineItems names for purchase order lines and passes every other name to the
    /// base. item.i tests the name, item.c gives the line index and item.m chooses reading over
    /// writing. For the first two names a write stores item.d into the line and ends with an empty
    /// string, while the last two are only read here, so a write of them goes to the base.
    /// </summary>
    protected internal override String ReadSpecialField(ConnectionOptions item) {
      int idx;

      if (item.i("LineItems.InventorySiteLocationId")) {
        idx = item.c();
        if (item.m()) {
          // The cast to ItemLine means PurchaseOrderLineItem's own GetPartNumber, which is
          // declared without override, is not the method chosen by this call.
          return ((ItemLine)((PurchaseOrderLineItem) lineItems.GetLines().v(idx))).GetPartNumber();
        }
        ((ItemLine)((PurchaseOrderLineItem) lineItems.GetLines().v(idx))).i(item.d());
      } else if (item.i("LineItems.InventorySiteLocationName")) {
        idx = item.c();
        if (item.m()) {
          return ((PurchaseOrderLineItem) lineItems.GetLines().v(idx)).t();
        }
        ((ItemLine)((PurchaseOrderLineItem) lineItems.GetLines().v(idx))).SetMarkupRate(item.d());
      } else if (item.m() &&
        item.i("LineItems.IsPrintItemsInGroup")) {
          // Concatenating a bool gives "True" or "False", so a line with the flag set reads back
          // as "True".
          return "" + ((PurchaseOrderLineItem) lineItems.GetLines().v(item.c())).GetIsPrintItemsInGroup();
      } else if (item.m() &&
        item.i("LineItems.TotalAmount")) {
          // PurchaseOrderLineItem.GetItemRefName returns its totalAmount text, so this name reads
          // the line's total.
          return ((PurchaseOrderLineItem) lineItems.GetLines().v(item.c())).GetItemRefName();
      } else {
        // Any name not matched above, and any write of the last two names, is handled by the base.
        return base.ReadSpecialField(item);
      }
      // Reached only after a write in one of the first two branches.
      return "";
    }
    #endregion Methods
  }
}
