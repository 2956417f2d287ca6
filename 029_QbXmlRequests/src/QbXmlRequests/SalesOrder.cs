/*
 * Models sales-order and sales-receipt transactions, their line types, a holder for one sales-tax
 * item reference and a flat account record. Each transaction class creates its typed fields in
 * InitializeFields and puts them in envList at fixed slots, and LineGroupIndex names the slot that
 * holds its line collection. ResolveQueryValue sends dotted or slash-separated property paths to a
 * field or to one indexed line, reading when the reader asks to read and writing otherwise; any
 * path it does not match goes to the base class. Version checks run when a sales order is built,
 * when its version is set and before either transaction is modified. AccountRecord keeps only
 * strings and ints, and normalises times and amounts by passing them through short-lived DateField
 * and AmountField instances.
 */
using System;

namespace QbXmlRequests
{
    #pragma warning disable 1591

    /// <summary>
    /// Sales-order transaction. It adds order-only fields to the shared TransactionBase fields and
    /// gives every one of them a fixed slot in envList.
    /// </summary>
    internal sealed class SalesOrder : TransactionBase
    {
        /// <summary>
        /// Holds an int state rather than a bool. SetManuallyClosed writes it and GetExpenseLines
        /// reads it back.
        /// </summary>
        internal BooleanField2 IsManuallyClosed;
        internal BooleanField IsFullyInvoiced;
        internal StringField PoNumber;
        internal ReferenceField Terms;
        internal AmountField TotalAmount;
        /// <summary>
        /// Line collection for the order. It sits in envList slot 35, the value LineGroupIndex
        /// returns, and ResolveQueryValue reaches each line through it.
        /// </summary>
        internal ItemCollection SalesOrderLines;
        internal AmountField TotalAmountInHomeCurrency;

        /// <summary>
        /// The session is kept only when it is a SessionContext3. Any other object, including null,
        /// leaves Session as the base class set it.
        /// </summary>
        public SalesOrder(object session, object parent) : base(parent)
        {
            if (session is SessionContext3)
            {
                this.Session = (SessionContext3)session;
            }

            // Fields must exist before SetVersion runs, because the version is applied to the
            // fields this call creates.
            InitializeFields();
            // The order starts at version 3.0, which is also the lowest version
            // ValidateVersionForModify accepts. A QbSdkException thrown while applying it is
            // swallowed, so construction still completes.
            try
            {
                this.SetVersion("3.0");
            }
            catch (QbSdkException)
            {
            }
        }


        internal override string TransactionName()
        {
            string name = "SalesOrder";
            return name;
        }

        /// <summary>
        /// Returns -1 where other transactions may name a primary child slot.
        /// </summary>
        internal override int PrimaryChildIndex()
        {
            int index = -1;
            return index;
        }


        /// <summary>
        /// Must match the envList slot that holds SalesOrderLines (35). If either number changes
        /// alone, line handling points at the wrong field.
        /// </summary>
        internal override int LineGroupIndex()
        {
            int index = 35;
            return index;
        }

        /// <summary>
        /// Builds the order's fields and lays them out in envList. Every index from 0 to 40 gets
        /// exactly one field, so the 41-slot array has no empty entries.
        /// </summary>
        protected internal override void InitializeFields()
        {
            // The base call runs first because the shared fields it creates (TxnId, Memo, Currency
            // and others) are placed into envList below.
            base.InitializeFields();
            // The array is sized to the highest slot used plus one, and ownerColId is given the
            // same count, 41.
            this.envList = new RequestField[41];
            this.ownerColId = 41;
            // CustomerRef, AccountRef and the other shared fields are recreated here with
            // sales-order names. AccountRef is built with the Template and TemplateRef element
            // names.
            this.CustomerRef = new ReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
            this.IsManuallyClosed = new BooleanField2(this, 0, "IsManuallyClosed", "IsManuallyClosed", 1, 1, 2);
            this.IsFullyInvoiced = new BooleanField(this, false, "IsFullyInvoiced", "IsFullyInvoiced", 2, 2, 0);
            this.PoNumber = new StringField(this, "", "PONumber", "PONumber", 1, 1, 2);
            this.Terms = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
            this.TotalAmount = new AmountField(this, "", "Amount", "TotalAmount", 2, 2, 0);
            // ChildLines carries LinkedTxn entries. GetLinkedTxns reads them back.
            this.ChildLines = new TextItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
            this.SalesOrderLines = new ItemCollection(this, "SalesOrderLine", "SalesOrderLineGroup", "SalesOrderLineRet", "SalesOrderLineGroupRet", 0, 0, 2);
            this.AccountRef = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
            this.IsToBeEmailed = new BooleanField(this, false, "IsToBeEmailed", "IsToBeEmailed", 1, 1, 2);
            this.IsTaxIncluded = new BooleanField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
            this.Other = new StringField(this, "", "Other", "Other", 1, 1, 2);
            this.ExchangeRateDecimal = new RateField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
            this.TotalAmountInHomeCurrency = new AmountField(this, "", "TotalAmountInHomeCurrency", "TotalAmountInHomeCurrency", 2, 2, 0);
            // These fields are tied to minimum qbXML versions: 6.0 for the email, tax-included and
            // Other fields, 8.0 for the decimal exchange rate and home-currency total, and 3.0 for
            // the template reference.
            IsToBeEmailed.SetMinVersion("6.0");
            IsTaxIncluded.SetMinVersion("6.0");
            Other.SetMinVersion("6.0");
            ExchangeRateDecimal.SetMinVersion("8.0");
            AccountRef.SetMinVersion("3.0");
            TotalAmountInHomeCurrency.SetMinVersion("8.0");
            // The text exchange rate is limited to the version string CA3.0 instead of being given
            // a minimum.
            this.ExchangeRateText.SetSupportedVersion("CA3.0");
            // The slot numbers fix each field's position in envList. Two fields must never share a
            // slot, and slot 35 must stay the line collection.
            envList[25] = this.IsManuallyClosed;
            envList[26] = IsFullyInvoiced;
            envList[23] = TotalAmount;
            envList[0] = TxnId;
            envList[1] = TimeCreated;
            envList[2] = this.TimeModified;
            envList[3] = EditSequence;
            envList[4] = TransactionNumber;
            envList[5] = this.CustomerRef;
            envList[9] = RefNumber;
            envList[8] = TransactionDate;
            envList[17] = ShipDate;
            envList[14] = DueDate;
            envList[35] = SalesOrderLines;
            envList[11] = ShippingAddress;
            envList[10] = BillingAddress;
            envList[18] = ShipMethod;
            envList[19] = Subtotal;
            envList[20] = TaxItem;
            envList[22] = SalesTaxTotal;
            envList[27] = this.Memo;
            envList[28] = CustomerMessage;
            envList[29] = IsToBePrinted;
            envList[15] = SalesRep;
            envList[12] = this.PoNumber;
            envList[13] = this.Terms;
            envList[32] = CustomerSalesTax;
            envList[21] = SalesTaxPercentage;
            envList[16] = Fob;
            envList[6] = Class;
            envList[36] = ChildLines;
            envList[37] = Tax1Total;
            envList[38] = Tax2Total;
            envList[39] = this.ExchangeRateText;
            envList[7] = this.AccountRef;
            envList[30] = IsToBeEmailed;
            envList[31] = IsTaxIncluded;
            envList[33] = this.Other;
            envList[34] = this.ExchangeRateDecimal;
            envList[40] = TotalAmountInHomeCurrency;
            envList[24] = Currency;
        }

        /// <summary>
        /// Modifying a sales order needs a session version of 3.0 or higher. Lower versions throw a
        /// QbRequestException with code 752.
        /// </summary>
        protected internal override void ValidateVersionForModify()
        {
            bool supported = this.SupportsVersion("3.0");
            if (!supported)
            {
                throw new QbRequestException(752, "QBXMLVersion must be 3.0 or higher to modify Sales Orders.");
            }
        }

        /// <summary>
        /// Rejects any version that QbxmlMessage.VersionAtLeast does not accept against 2.1,
        /// throwing code 752 before the base class sees the value. Versions that pass are handed to
        /// base.SetVersion unchanged.
        /// </summary>
        public override void SetVersion(string version)
        {
            bool supported = QbxmlMessage.VersionAtLeast(version, "2.1");
            if (!supported)
            {
                throw new QbRequestException(752, "The SalesOrder component requires that QBXMLVersion be 2.1 or higher.");
            }
            base.SetVersion(version);
        }

        /// <summary>
        /// Writes the given text into the PoNumber field.
        /// </summary>
        public void SetShipMethodListId(string value)
        {
            PoNumber.SetText(value);
        }


        /// <summary>
        /// The next two setters fill the Terms reference, by full name here and by list id in
        /// SetTermsRef.
        /// </summary>
        public void SetTermsName(string value)
        {
            Terms.SetFullName(value);
        }


        public void SetTermsRef(string value)
        {
            Terms.SetListId(value);
        }


        /// <summary>
        /// Stores the int state of IsManuallyClosed, which GetExpenseLines returns.
        /// </summary>
        public void SetManuallyClosed(int value)
        {
            IsManuallyClosed.SetState(value);
        }


        /// <summary>
        /// Writes the given text into the Other field. That field needs version 6.0, as set in
        /// InitializeFields.
        /// </summary>
        public void SetShippingAddress(string value)
        {
            Other.SetText(value);
        }


        public string GetPoNumber()
        {
            string value = PoNumber.GetText();
            return value;
        }


        public string GetTermsRef()
        {
            string value = Terms.GetListId();
            return value;
        }


        public string GetTermsName()
        {
            string value = Terms.GetFullName();
            return value;
        }


        /// <summary>
        /// Returns TotalAmount as the string produced by AmountField.GetAmount.
        /// </summary>
        public string GetAmount()
        {
            string value = TotalAmount.GetAmount();
            return value;
        }


        /// <summary>
        /// Returns the bool stored in IsFullyInvoiced.
        /// </summary>
        public bool IsIncludeLinkedTxns()
        {
            bool value = IsFullyInvoiced.GetBool();
            return value;
        }


        /// <summary>
        /// Returns the int state of IsManuallyClosed.
        /// </summary>
        public int GetExpenseLines()
        {
            int value = this.IsManuallyClosed.GetState();
            return value;
        }


        /// <summary>
        /// Returns the ObjectList of order lines that the collection's GetAdditionalNoteCount gives
        /// back. ResolveQueryValue indexes into the same list.
        /// </summary>
        public override ObjectList GetLineItems()
        {
            ObjectList lines = this.SalesOrderLines.GetAdditionalNoteCount();
            return lines;
        }


        /// <summary>
        /// Returns the list held by ChildLines, the LinkedTxn entries.
        /// </summary>
        public ObjectList GetLinkedTxns()
        {
            ObjectList linked = ChildLines.GetAdditionalNoteCount();
            return linked;
        }


        public string GetOther()
        {
            string value = Other.GetText();
            return value;
        }

        /// <summary>
        /// Handles six per-line paths under LineItems. reader.GetIndex picks the line, and each
        /// branch either returns that line's value or writes reader.GetValue into it. Any other
        /// path falls through to the base class.
        /// </summary>
        protected internal override string ResolveQueryValue(ConfigReader reader)
        {
            int index;
            string result;
            if (reader.Matches("LineItems.InventorySiteId"))
            {
                // The index is used as-is with ItemAt. An index outside the line list is not
                // checked here.
                index = reader.GetIndex();
                if (reader.IsRead())
                {
                    result = ((SalesOrderLine)this.SalesOrderLines.GetAdditionalNoteCount().ItemAt(index)).GetInventorySiteId();
                }
                else
                {
                    ((SalesOrderLine)this.SalesOrderLines.GetAdditionalNoteCount().ItemAt(index)).SetInventorySiteId(reader.GetValue());
                    // A write returns an empty string, so callers can tell a write from a read
                    // only through reader.IsRead.
                    result = "";
                }
            }
            else
            {
                if (reader.Matches("LineItems.InventorySiteName"))
                {
                    index = reader.GetIndex();
                    if (reader.IsRead())
                    {
                        // A read of InventorySiteName returns the value of MarkDirty on the line,
                        // and a write calls SetInventorySiteName.
                        result = ((SalesOrderLine)this.SalesOrderLines.GetAdditionalNoteCount().ItemAt(index)).MarkDirty();
                    }
                    else
                    {
                        ((SalesOrderLine)this.SalesOrderLines.GetAdditionalNoteCount().ItemAt(index)).SetInventorySiteName(reader.GetValue());
                        result = "";
                    }
                }
                else
                {
                    if (reader.Matches("LineItems.SerialNumber"))
                    {
                        index = reader.GetIndex();
                        if (reader.IsRead())
                        {
                            result = ((SalesOrderLine)this.SalesOrderLines.GetAdditionalNoteCount().ItemAt(index)).SerialNumberText();
                        }
                        else
                        {
                            ((SalesOrderLine)this.SalesOrderLines.GetAdditionalNoteCount().ItemAt(index)).SetSerialNumber(reader.GetValue());
                            result = "";
                        }
                    }
                    else
                    {
                        if (reader.Matches("LineItems.LotNumber"))
                        {
                            index = reader.GetIndex();
                            if (reader.IsRead())
                            {
                                result = ((SalesOrderLine)this.SalesOrderLines.GetAdditionalNoteCount().ItemAt(index)).LotNumberText();
                            }
                            else
                            {
                                ((SalesOrderLine)this.SalesOrderLines.GetAdditionalNoteCount().ItemAt(index)).SetLotNumber(reader.GetValue());
                                result = "";
                            }
                        }
                        else
                        {
                            if (reader.Matches("LineItems.OverrideUOMSetName"))
                            {
                                index = reader.GetIndex();
                                if (reader.IsRead())
                                {
                                    // For OverrideUOMSetName, a read returns IsOwnerFlagged and a
                                    // write calls SetTxnType on the line.
                                    result = ((SalesOrderLine)this.SalesOrderLines.GetAdditionalNoteCount().ItemAt(index)).IsOwnerFlagged();
                                }
                                else
                                {
                                    ((SalesOrderLine)this.SalesOrderLines.GetAdditionalNoteCount().ItemAt(index)).SetTxnType(reader.GetValue());
                                    result = "";
                                }
                            }
                            else
                            {
                                if (reader.Matches("LineItems.OverrideUOMSetId"))
                                {
                                    index = reader.GetIndex();
                                    if (reader.IsRead())
                                    {
                                        // For OverrideUOMSetId the read casts the line to
                                        // ServiceLineItem and calls its GetCategory, while the
                                        // write casts to SalesOrderLine and calls SetParentPrefix.
                                        result = ((ServiceLineItem)this.SalesOrderLines.GetAdditionalNoteCount().ItemAt(index)).GetCategory();
                                    }
                                    else
                                    {
                                        ((SalesOrderLine)this.SalesOrderLines.GetAdditionalNoteCount().ItemAt(index)).SetParentPrefix(reader.GetValue());
                                        result = "";
                                    }
                                }
                                else
                                {
                                    // Every path not matched above is resolved by TransactionBase.
                                    result = base.ResolveQueryValue(reader);
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
    /// <summary>
    /// One line of a sales order. It extends ServiceLineItem with a manually-closed state and an
    /// invoiced amount, both created in OnInitialize.
    /// </summary>
    internal sealed class SalesOrderLine : ServiceLineItem
    {
        /// <summary>
        /// Both fields are created with a null owner in OnInitialize and are added to Fields there.
        /// </summary>
        private BooleanField2 isManuallyClosed;
        private AmountField invoicedAmount;

        public SalesOrderLine()
        {
            // Configure gets the element name SalesOrderLine. The same call appears in both
            // constructors.
            Configure("SalesOrderLine", 1, 1, 2);
        }


        /// <summary>
        /// The given name is stored twice: as the value through SetValue and in fallbackText.
        /// </summary>
        public SalesOrderLine(string name)
        {
            Configure("SalesOrderLine", 1, 1, 2);
            SetValue(name);
            fallbackText = name;
        }


        /// <summary>
        /// Replaces the base field list with a list of exactly 20 entries, in the order below.
        /// </summary>
        protected internal override void OnInitialize()
        {
            // The base call runs first so the inherited fields such as ItemRef, Rate and Amount
            // exist before they are copied into Fields.
            base.OnInitialize();
            this.isManuallyClosed = new BooleanField2((object)null, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
            this.invoicedAmount = new AmountField((object)null, "", "InvoicedAmount", "Invoiced", 2, 2, 0);
            // FieldCount is reset to 0 so the list is rebuilt from the start. It ends at 20, which
            // fills the 20-slot array; one more entry would go past its end.
            this.FieldCount = 0;
            this.Fields = new RequestField[20];
            this.Fields[this.FieldCount++] = ValueField2;
            this.Fields[this.FieldCount++] = ItemRef;
            this.Fields[this.FieldCount++] = ReferenceValue;
            this.Fields[this.FieldCount++] = Description;
            this.Fields[this.FieldCount++] = ChildList;
            this.Fields[this.FieldCount++] = ExtraField;
            this.Fields[this.FieldCount++] = OverrideUomSetRef;
            this.Fields[this.FieldCount++] = this.Rate;
            this.Fields[this.FieldCount++] = RatePercent;
            this.Fields[this.FieldCount++] = PriceLevelRef;
            this.Fields[this.FieldCount++] = ClassRef;
            this.Fields[this.FieldCount++] = Amount;
            this.Fields[this.FieldCount++] = InventorySiteRef;
            this.Fields[this.FieldCount++] = SerialNumber;
            this.Fields[this.FieldCount++] = LotNumber;
            this.Fields[this.FieldCount++] = SalesTaxCodeRef;
            // The two sales-order-only fields go after SalesTaxCodeRef and before Other1 and
            // Other2, in the same position on every line.
            this.Fields[this.FieldCount++] = this.invoicedAmount;
            this.Fields[this.FieldCount++] = this.isManuallyClosed;
            this.Fields[this.FieldCount++] = Other1;
            this.Fields[this.FieldCount++] = Other2;
        }


        /// <summary>
        /// Returns the int state of isManuallyClosed.
        /// </summary>
        public int GetCategory()
        {
            int value = this.isManuallyClosed.GetState();
            return value;
        }


        /// <summary>
        /// Returns invoicedAmount as an amount string.
        /// </summary>
        public string QuantityText()
        {
            string value = this.invoicedAmount.GetAmount();
            return value;
        }


        /// <summary>
        /// EnsureEditable runs before the state is stored, so its check always comes before any
        /// change.
        /// </summary>
        public void SetManuallyClosed(int value)
        {
            EnsureEditable();
            isManuallyClosed.SetState(value);
        }
    }
    /// <summary>
    /// Line collection for sales receipts. It only changes how a new line is created.
    /// </summary>
    internal sealed class SalesReceiptLines : InvoiceLineListBase
    {
        internal SalesReceiptLines(object parent, string outerName, string groupName, string outerRetName, string groupRetName, int outerNameLength, int hasAttribute, int presenceSymbol)
            : base(parent, outerName, groupName, outerRetName, groupRetName, outerNameLength, hasAttribute, presenceSymbol)
        {

        }


        /// <summary>
        /// Creates the list on first use, then always appends a new SalesReceiptLine built from the
        /// id. Repeated ids produce separate lines.
        /// </summary>
        public override void AddLine(string id)
        {
            if (this.Lines == null)
            {
                this.Lines = new ObjectList();
            }
            this.Lines.Add(new SalesReceiptLine(id));
        }
    }
    /// <summary>
    /// Sales-receipt transaction. It adds deposit, payment, check and credit-card fields to the
    /// shared fields and places all of them in a 40-slot envList.
    /// </summary>
    internal sealed class SalesReceipt : TransactionBase
    {
        internal AmountField TotalAmount;
        internal ReferenceField DepositToAccount;
        internal StringField CheckNumber;
        internal ReferenceField PaymentMethod;
        internal BooleanField IsPending;
        /// <summary>
        /// Credit-card details. They are read and written as a whole block, or by name under the
        /// two CreditCardTxnInfo sub-paths, in ResolveQueryValue.
        /// </summary>
        internal CreditCardTxnInfo CreditCardTxn;
        internal SalesReceiptLines Lines;

        /// <summary>
        /// The session is kept only when it is a ReceiptSessionContext. Unlike SalesOrder, no
        /// default version is set here.
        /// </summary>
        public SalesReceipt(object session, object parent)
            : base(parent)
        {
            if (session is ReceiptSessionContext)
            {
                this.Session = (ReceiptSessionContext)session;
            }

            InitializeFields();
        }


        /// <summary>
        /// Must match envList slot 36, where the Lines collection is stored.
        /// </summary>
        internal override int LineGroupIndex()
        {
            int index = 36;
            return index;
        }


        internal override string TransactionName()
        {
            string name = "SalesReceipt";
            return name;
        }


        internal override int PrimaryChildIndex()
        {
            int index = -1;
            return index;
        }

        /// <summary>
        /// Builds the receipt's fields and fills every slot from 0 to 39 exactly once. The 40-slot
        /// array and ownerColId of 40 follow from that.
        /// </summary>
        protected internal override void InitializeFields()
        {
            base.InitializeFields();
            this.envList = new RequestField[40];
            this.ownerColId = 40;
            // Only CustomerRef, AccountRef and the receipt-only fields are created here. Fields
            // like Other, IsToBeEmailed and ExchangeRateDecimal are used as the base class left
            // them.
            this.CustomerRef = new ReferenceField(this, "", "Customer", "CustomerRef", 1, 1, 2);
            this.TotalAmount = new AmountField(this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
            this.DepositToAccount = new ReferenceField(this, "", "DepositToAccount", "DepositToAccountRef", 1, 1, 2);
            this.CheckNumber = new StringField(this, "", "CheckNumber", "CheckNumber", 1, 1, 2, 25);
            this.PaymentMethod = new ReferenceField(this, "", "PaymentMethod", "PaymentMethodRef", 1, 1, 2);
            this.IsPending = new BooleanField(this, false, "IsPending", "IsPending", 1, 1, 2);
            // Lines uses the same four element names that SalesReceiptLine.OnInitialize sets on
            // each line.
            this.Lines = new SalesReceiptLines(this, "SalesReceiptLine", "SalesReceiptLineGroup", "SalesReceiptLineRet", "SalesReceiptLineGroupRet", 0, 0, 2);
            this.CreditCardTxn = new CreditCardTxnInfo(this, "CreditCardTxnInfo", "CreditCardTxnInfo", 1, 2, 2);
            this.AccountRef = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
            // CreditCardTxn needs version 4.1, is marked validated and has its filter mode set to
            // EXCLUDE before it is placed in slot 33.
            CreditCardTxn.SetMinVersion("4.1");
            CreditCardTxn.MarkValidated();
            CreditCardTxn.SetFilterMode("EXCLUDE");
            AccountRef.SetMinVersion("3.0");
            envList[0] = TxnId;
            envList[1] = TimeCreated;
            envList[2] = this.TimeModified;
            envList[3] = EditSequence;
            envList[4] = TransactionNumber;
            envList[5] = this.CustomerRef;
            envList[32] = DepositToAccount;
            envList[9] = RefNumber;
            envList[8] = TransactionDate;
            envList[17] = ShipDate;
            envList[15] = DueDate;
            // The line collection goes in slot 36, the value LineGroupIndex returns.
            envList[36] = Lines;
            envList[11] = ShippingAddress;
            envList[10] = BillingAddress;
            envList[18] = ShipMethod;
            envList[20] = Subtotal;
            envList[21] = TaxItem;
            envList[23] = SalesTaxTotal;
            envList[24] = TotalAmount;
            envList[25] = Currency;
            envList[26] = Memo;
            envList[27] = CustomerMessage;
            envList[28] = IsToBePrinted;
            envList[16] = SalesRep;
            envList[12] = IsPending;
            envList[13] = this.CheckNumber;
            envList[14] = PaymentMethod;
            envList[31] = CustomerSalesTax;
            envList[22] = SalesTaxPercentage;
            envList[19] = Fob;
            envList[6] = this.Class;
            envList[33] = CreditCardTxn;
            envList[37] = Tax1Total;
            envList[38] = Tax2Total;
            envList[39] = this.ExchangeRateText;
            envList[7] = AccountRef;
            envList[35] = ExchangeRateDecimal;
            envList[34] = Other;
            envList[29] = IsToBeEmailed;
            envList[30] = IsTaxIncluded;
        }
        /// <summary>
        /// Returns TotalAmount as an amount string.
        /// </summary>
        public string IsIncludeLineItems()
        {
            string value = TotalAmount.GetAmount();
            return value;
        }


        public string GetDepositToAccountName()
        {
            string value = DepositToAccount.GetFullName();
            return value;
        }


        public string GetDepositToAccountRef()
        {
            string value = DepositToAccount.GetListId();
            return value;
        }


        public string GetCheckNumber()
        {
            string value = this.CheckNumber.GetText();
            return value;
        }


        public string GetPaymentMethodName()
        {
            string value = PaymentMethod.GetFullName();
            return value;
        }


        public string GetPaymentMethodRef()
        {
            string value = PaymentMethod.GetListId();
            return value;
        }


        public bool GetIsPending()
        {
            bool value = IsPending.GetBool();
            return value;
        }


        /// <summary>
        /// Returns the credit-card block as the XML string from GetSafeXml. SetCreditCardTxnInfo
        /// takes such a string the other way.
        /// </summary>
        public string GetCreditCardTxnInfo()
        {
            string value = CreditCardTxn.GetSafeXml();
            return value;
        }


        /// <summary>
        /// Returns the receipt's line list. ResolveQueryValue indexes into the same list.
        /// </summary>
        public override ObjectList GetLineItems()
        {
            ObjectList lines = this.Lines.GetAdditionalNoteCount();
            return lines;
        }


        /// <summary>
        /// Writes the given value as the list id of DepositToAccount.
        /// </summary>
        public void SetDueDate(string value)
        {
            DepositToAccount.SetListId(value);
        }


        public void SetDepositToAccountName(string value)
        {
            DepositToAccount.SetFullName(value);
        }


        /// <summary>
        /// Writes the given text into CheckNumber.
        /// </summary>
        public void SetShipDate(string value)
        {
            this.CheckNumber.SetText(value);
        }


        public void SetPaymentMethodRef(string value)
        {
            PaymentMethod.SetListId(value);
        }


        public void SetPaymentMethodName(string value)
        {
            PaymentMethod.SetFullName(value);
        }


        public void SetIsPending(bool value)
        {
            IsPending.SetBool(value);
        }


        /// <summary>
        /// Hands the whole string to CreditCardTxn.ParseResponse and replaces the block in one
        /// step.
        /// </summary>
        public void SetCreditCardTxnInfo(string value)
        {
            CreditCardTxn.ParseResponse(value);
        }

        /// <summary>
        /// Checks paths in a fixed order: the whole credit-card block, its input and result
        /// sub-paths, six per-line paths, then a write-only rate flag. Anything else falls through
        /// to the base class.
        /// </summary>
        protected internal override string ResolveQueryValue(ConfigReader reader)
        {
            int index;
            string result;
            // CreditCardTxnInfo and CCAggregate are two names for the same whole-block read or
            // write.
            if (reader.Matches("CreditCardTxnInfo") || reader.Matches("CCAggregate"))
            {
                if (reader.IsRead())
                {
                    result = GetCreditCardTxnInfo();
                }
                else
                {
                    SetCreditCardTxnInfo(reader.GetValue());
                    result = "";
                }
            }
            else
            {
                // The value 41 used below is exactly the length of this prefix (18 characters for
                // the first segment plus 23 for the second). The part of the path after it is the
                // name passed to CreditCardTxn.
                if (reader.GetPath().StartsWith("CreditCardTxnInfo/CreditCardTxnInputInfo/"))
                {
                    if (reader.IsRead())
                    {
                        // A read returns the value of SetExtraVersion called with the name after
                        // the prefix. A write passes that name and the reader's value to
                        // SetValueByName.
                        result = CreditCardTxn.SetExtraVersion(StringUtil.SubstringFrom(reader.GetPath(), 41));
                    }
                    else
                    {
                        this.CreditCardTxn.SetValueByName(StringUtil.SubstringFrom(reader.GetPath(), 41), reader.GetValue());
                        result = "";
                    }
                }
                else
                {
                    // This prefix is one character longer than the input one (18 + 24), hence the
                    // offset 42 below.
                    if (reader.GetPath().StartsWith("CreditCardTxnInfo/CreditCardTxnResultInfo/"))
                    {
                        if (reader.IsRead())
                        {
                            result = CreditCardTxn.SetExtraVersion(StringUtil.SubstringFrom(reader.GetPath(), 42));
                        }
                        else
                        {
                            this.CreditCardTxn.SetValueByName(StringUtil.SubstringFrom(reader.GetPath(), 42), reader.GetValue());
                            result = "";
                        }
                    }
                    else
                    {
                        // The per-line branches work as in SalesOrder: reader.GetIndex picks the
                        // line, reads return its value, and writes return an empty string.
                        if (reader.Matches("LineItems.InventorySiteId"))
                        {
                            index = reader.GetIndex();
                            if (reader.IsRead())
                            {
                                result = ((SalesReceiptLine)this.Lines.GetAdditionalNoteCount().ItemAt(index)).GetInventorySiteId();
                            }
                            else
                            {
                                ((SalesReceiptLine)this.Lines.GetAdditionalNoteCount().ItemAt(index)).SetInventorySiteId(reader.GetValue());
                                result = "";
                            }
                        }
                        else
                        {
                            if (reader.Matches("LineItems.InventorySiteName"))
                            {
                                index = reader.GetIndex();
                                if (reader.IsRead())
                                {
                                    result = ((SalesReceiptLine)this.Lines.GetAdditionalNoteCount().ItemAt(index)).MarkDirty();
                                }
                                else
                                {
                                    ((SalesReceiptLine)this.Lines.GetAdditionalNoteCount().ItemAt(index)).SetInventorySiteName(reader.GetValue());
                                    result = "";
                                }
                            }
                            else
                            {
                                if (reader.Matches("LineItems.SerialNumber"))
                                {
                                    index = reader.GetIndex();
                                    if (reader.IsRead())
                                    {
                                        result = ((SalesReceiptLine)this.Lines.GetAdditionalNoteCount().ItemAt(index)).SerialNumberText();
                                    }
                                    else
                                    {
                                        ((SalesReceiptLine)this.Lines.GetAdditionalNoteCount().ItemAt(index)).SetSerialNumber(reader.GetValue());
                                        result = "";
                                    }
                                }
                                else
                                {
                                    if (reader.Matches("LineItems.LotNumber"))
                                    {
                                        index = reader.GetIndex();
                                        if (reader.IsRead())
                                        {
                                            result = ((SalesReceiptLine)this.Lines.GetAdditionalNoteCount().ItemAt(index)).LotNumberText();
                                        }
                                        else
                                        {
                                            ((SalesReceiptLine)this.Lines.GetAdditionalNoteCount().ItemAt(index)).SetLotNumber(reader.GetValue());
                                            result = "";
                                        }
                                    }
                                    else
                                    {
                                        if (reader.Matches("LineItems.OverrideUOMSetName"))
                                        {
                                            index = reader.GetIndex();
                                            if (reader.IsRead())
                                            {
                                                result = ((SalesReceiptLine)this.Lines.GetAdditionalNoteCount().ItemAt(index)).IsOwnerFlagged();
                                            }
                                            else
                                            {
                                                ((SalesReceiptLine)this.Lines.GetAdditionalNoteCount().ItemAt(index)).SetTxnType(reader.GetValue());
                                                result = "";
                                            }
                                        }
                                        else
                                        {
                                            if (reader.Matches("LineItems.OverrideUOMSetId"))
                                            {
                                                index = reader.GetIndex();
                                                if (reader.IsRead())
                                                {
                                                    // Unlike SalesOrder, the read here casts to
                                                    // SalesReceiptLine before calling GetCategory.
                                                    result = ((SalesReceiptLine)this.Lines.GetAdditionalNoteCount().ItemAt(index)).GetCategory();
                                                }
                                                else
                                                {
                                                    ((SalesReceiptLine)this.Lines.GetAdditionalNoteCount().ItemAt(index)).SetParentPrefix(reader.GetValue());
                                                    result = "";
                                                }
                                            }
                                            else
                                            {
                                                // RateAlteredByUser is handled only on writes. The
                                                // same flag goes to both SetRateAltered and
                                                // SetAmountAltered, and a read of this path goes to
                                                // the base class.
                                                if (reader.Matches("LineItems.RateAlteredByUser") && !reader.IsRead())
                                                {
                                                    index = reader.GetIndex();
                                                    ((SalesReceiptLine)this.Lines.GetAdditionalNoteCount().ItemAt(index)).SetRateAltered(reader.GetFlag());
                                                    ((SalesReceiptLine)this.Lines.GetAdditionalNoteCount().ItemAt(index)).SetAmountAltered(reader.GetFlag());
                                                    result = "";
                                                }
                                                else
                                                {
                                                    // Every path not matched above is resolved by
                                                    // TransactionBase.
                                                    result = base.ResolveQueryValue(reader);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Modifying a sales receipt needs version 5.0 or higher, a higher bar than the 3.0 sales
        /// orders require. Lower versions throw code 752.
        /// </summary>
        protected internal override void ValidateVersionForModify()
        {
            bool supported = this.SupportsVersion("5.0");
            if (!supported)
            {
                throw new QbRequestException(752, "QBXMLVersion must be 5.0 or higher to modify Sales Receipts.");
            }
        }
    }
    /// <summary>
    /// One line of a sales receipt. Its element names are set to match those SalesReceipt gives to
    /// SalesReceiptLines.
    /// </summary>
    internal sealed class SalesReceiptLine : ServiceLineItem
    {
        public SalesReceiptLine()
        {
            Configure("SalesReceiptLine", 1, 1, 2);
        }


        /// <summary>
        /// The given name is stored both as the value and in fallbackText.
        /// </summary>
        public SalesReceiptLine(string name)
        {
            Configure("SalesReceiptLine", 1, 1, 2);
            SetValue(name);
            fallbackText = name;
        }


        /// <summary>
        /// Runs the base setup first, then sets the four names (line, group, return and group
        /// return) so they override whatever the base set.
        /// </summary>
        protected internal override void OnInitialize()
        {
            base.OnInitialize();
            SetPrefix("SalesReceiptLine");
            ((AddModField)this).SetExtraVersion("SalesReceiptLineGroup");
            this.SetValueText("SalesReceiptLineRet");
            ((AddModField)this).SetParentPrefix("SalesReceiptLineGroupRet");
        }

    }
    /// <summary>
    /// Holds one sales-tax item reference that can be set and read by list id or by full name.
    /// </summary>
    internal sealed class ItemSalesTaxHolder : System.ICloneable
    {
        private ReferenceField ItemSalesTaxRef;

        public ItemSalesTaxHolder()
        {
            // The reference is created with a null owner.
            this.ItemSalesTaxRef = new ReferenceField(null, "", "ItemSalesTax", "ItemSalesTaxRef", 0, 0, 2);
        }


        /// <summary>
        /// Runs the parameterless constructor first so the reference exists before SetValue is
        /// called.
        /// </summary>
        public ItemSalesTaxHolder(string name)
            : this()
        {
            this.ItemSalesTaxRef.SetValue(name);
        }


        /// <summary>
        /// MemberwiseClone copies only the reference to ItemSalesTaxRef. The clone and the original
        /// share one ReferenceField, so a setter on either changes both.
        /// </summary>
        public object Clone()
        {
            object copy = this.MemberwiseClone();
            return copy;
        }


        public void SetItemSalesTaxRef(string value)
        {
            ItemSalesTaxRef.SetListId(value);
        }


        public void SetItemSalesTaxName(string value)
        {
            this.ItemSalesTaxRef.SetFullName(value);
        }


        public string GetItemSalesTaxName()
        {
            string value = ItemSalesTaxRef.GetFullName();
            return value;
        }


        public string GetItemSalesTaxRef()
        {
            string value = this.ItemSalesTaxRef.GetListId();
            return value;
        }


        /// <summary>
        /// Returns the XML text the reference builds, not only the name.
        /// </summary>
        public string GetItemSalesTaxFullName()
        {
            string value = ItemSalesTaxRef.BuildXml();
            return value;
        }
    }
    /// <summary>
    /// Flat record of list or transaction data held in strings and ints. Times and amounts are
    /// normalised on the way in, and the ints are range-checked.
    /// </summary>
    internal sealed class AccountRecord : System.ICloneable
    {
        private string timeModified;
        private string timeCreated;
        private int activeStatus;
        private string listId;
        private string editSequence;
        private string name;
        private string fullName;
        private string parentFullName;
        private string parentBalance;
        private string balance;
        private string totalBalance;
        private string description;
        private string accountNumber;
        private string bankNumber;
        private string notes;
        private string extraNotes;
        private string bankSortCode;
        private string salesTaxCode;
        private string itemRefName;
        private string itemRefId;
        private string salesTaxRefName;
        private string salesTaxRefId;
        private string currencyName;
        private string txnTime;
        private string memo;
        private string taxCodeName;
        private string taxCodeId;
        private int paidStatus;
        /// <summary>
        /// These two start at 0 and are also reset to 0 by ClearFields.
        /// </summary>
        private int accountType = 0;
        private int itemType = 0;

        /// <summary>
        /// Every string starts as empty rather than null and every int as 0, so the getters never
        /// return null for a new record.
        /// </summary>
        public AccountRecord()
        {
            ClearFields();
        }


        /// <summary>
        /// MemberwiseClone gives a shallow copy. Every field is a string or an int, so a later
        /// setter on one copy does not change the other.
        /// </summary>
        public object Clone()
        {
            object copy = this.MemberwiseClone();
            return copy;
        }


        /// <summary>
        /// Resets every field to an empty string or 0. It can be called again to reuse a record.
        /// </summary>
        public void ClearFields()
        {
            timeModified = "";
            this.timeCreated = "";
            activeStatus = 0;
            listId = "";
            editSequence = "";
            name = "";
            fullName = "";
            parentFullName = "";
            parentBalance = "";
            balance = "";
            totalBalance = "";
            this.description = "";
            this.accountNumber = "";
            bankNumber = "";
            notes = "";
            extraNotes = "";
            this.bankSortCode = "";
            salesTaxCode = "";
            itemRefName = "";
            itemRefId = "";
            this.salesTaxRefName = "";
            salesTaxRefId = "";
            paidStatus = 0;
            currencyName = "";
            itemType = 0;
            this.txnTime = "";
            memo = "";
            accountType = 0;
            taxCodeName = "";
            taxCodeId = "";
        }


        public void SetMemo(string value)
        {
            memo = value;
        }


        /// <summary>
        /// Values that already look like a date-time are stored as given. Anything else is passed
        /// through FormatDate. A null value would fail on the Length check.
        /// </summary>
        public void SetTxnTime(string value)
        {
            // Accepts 19 characters with T at index 10, as in yyyy-mm-ddThh:mm:ss, or 25
            // characters with T at index 10 and a colon at index 22. The colon fits a
            // six-character offset such as +hh:mm after the 19 characters, at indices 19 to 24.
            if ((value.Length == 19 && value[10] == 'T') || (value.Length == 25 && value[10] == 'T' && value[22] == ':'))
            {
                this.txnTime = value;
            }
            else
            {
                this.txnTime = this.FormatDate(value);
            }
        }


        /// <summary>
        /// Same form check as SetTxnTime, applied to timeModified.
        /// </summary>
        public void SetTimeModified(string value)
        {
            if ((value.Length == 19 && value[10] == 'T') || (value.Length == 25 && value[10] == 'T' && value[22] == ':'))
            {
                timeModified = value;
            }
            else
            {
                timeModified = this.FormatDate(value);
            }
        }


        /// <summary>
        /// Same form check as SetTxnTime, applied to timeCreated.
        /// </summary>
        public void SetTimeCreated(string value)
        {
            if ((value.Length == 19 && value[10] == 'T') || (value.Length == 25 && value[10] == 'T' && value[22] == ':'))
            {
                this.timeCreated = value;
            }
            else
            {
                this.timeCreated = this.FormatDate(value);
            }
        }


        /// <summary>
        /// Stores the value only after passing it through FormatDate. SetAccountNumber2 stores it
        /// unchanged.
        /// </summary>
        public void SetAccountNumber(string value)
        {
            this.accountNumber = this.FormatDate(value);
        }


        /// <summary>
        /// Stores the value after passing it through FormatDate. SetDescription2 stores it
        /// unchanged.
        /// </summary>
        public void SetDescription(string value)
        {
            this.description = this.FormatDate(value);
        }


        public void SetAccountNumber2(string value)
        {
            this.accountNumber = value;
        }


        public void SetDescription2(string value)
        {
            this.description = value;
        }


        /// <summary>
        /// Accepts 0 to 3 inclusive. Anything else throws a QbRequestException with code 104 and
        /// leaves the old value.
        /// </summary>
        public void SetActiveStatus(int value)
        {
            if (value < 0 || value > 3)
            {
                throw new QbRequestException(104, "Illegal value for ActiveStatus");
            }
            activeStatus = value;
        }


        public void SetListId(string value)
        {
            listId = value;
        }


        public void SetEditSequence(string value)
        {
            editSequence = value;
        }


        public void SetName(string value)
        {
            name = value;
        }


        public void SetFullName(string value)
        {
            fullName = value;
        }


        public void SetParentFullName(string value)
        {
            parentFullName = value;
        }


        /// <summary>
        /// Amounts are stored in the text form an AmountField gives back (see FormatAmount), not as
        /// typed.
        /// </summary>
        public void SetParentBalance(string value)
        {
            parentBalance = FormatAmount(value);
        }


        public void SetBalance(string value)
        {
            balance = FormatAmount(value);
        }


        public void SetTotalBalance(string value)
        {
            totalBalance = FormatAmount(value);
        }


        public void SetBankNumber(string value)
        {
            bankNumber = value;
        }


        public void SetNotes(string value)
        {
            notes = value;
        }


        public void SetExtraNotes(string value)
        {
            extraNotes = value;
        }


        public void SetBankSortCode(string value)
        {
            this.bankSortCode = value;
        }


        public void SetSalesTaxCode(string value)
        {
            salesTaxCode = value;
        }


        /// <summary>
        /// Name and id are kept mutually exclusive: setting one clears the other. For example,
        /// SetItemRefId followed by SetItemRefName leaves itemRefId empty.
        /// </summary>
        public void SetItemRefName(string value)
        {
            itemRefId = "";
            itemRefName = value;
        }


        public void SetItemRefId(string value)
        {
            itemRefName = "";
            itemRefId = value;
        }


        /// <summary>
        /// Same rule as the item reference: only the last of name or id that was set stays
        /// non-empty.
        /// </summary>
        public void SetSalesTaxRefName(string value)
        {
            this.salesTaxRefName = value;
            salesTaxRefId = "";
        }


        public void SetSalesTaxRefId(string value)
        {
            this.salesTaxRefName = "";
            salesTaxRefId = value;
        }


        /// <summary>
        /// Same 0 to 3 range and code 104 as SetActiveStatus.
        /// </summary>
        public void SetPaidStatus(int value)
        {
            if (value < 0 || value > 3)
            {
                throw new QbRequestException(104, "Illegal value for PaidStatus");
            }
            paidStatus = value;
        }


        public void SetCurrencyName(string value)
        {
            currencyName = value;
        }


        /// <summary>
        /// Accepts 0 to 11. Out-of-range values throw a QbSdkException rather than the
        /// QbRequestException the other range checks use.
        /// </summary>
        public void SetItemType(int value)
        {
            if (value < 0 || value >= 12)
            {
                throw new QbSdkException(104, "Illegal value for ItemType.");
            }
            itemType = value;
        }


        public void SetTaxCodeName(string value)
        {
            taxCodeName = value;
        }


        public void SetTaxCodeId(string value)
        {
            taxCodeId = value;
        }


        /// <summary>
        /// Accepts 0 to 16, the same range GetAccountTypeName covers, where 0 gives an empty name.
        /// </summary>
        public void SetAccountType(int value)
        {
            if (value < 0 || value >= 17)
            {
                throw new QbRequestException(104, "Illegal value for this AccountType");
            }
            accountType = value;
        }


        public string GetTimeModified()
        {
            return timeModified;
        }


        public string GetTimeCreated()
        {
            return this.timeCreated;
        }


        public int GetActiveStatus()
        {
            return activeStatus;
        }


        public string GetListId()
        {
            return listId;
        }


        public string GetEditSequence()
        {
            return editSequence;
        }


        public string GetName()
        {
            return name;
        }


        public string GetFullName()
        {
            return fullName;
        }


        public string GetParentFullName()
        {
            return parentFullName;
        }


        public string GetParentBalance()
        {
            return parentBalance;
        }


        public string GetBalance()
        {
            return balance;
        }


        public string GetTotalBalance()
        {
            return totalBalance;
        }


        public string GetDescription()
        {
            return this.description;
        }


        public string GetAccountNumber()
        {
            return this.accountNumber;
        }


        public string GetBankNumber()
        {
            return bankNumber;
        }


        public string GetNotes()
        {
            return notes;
        }


        public string GetExtraNotes()
        {
            return extraNotes;
        }


        public string GetBankSortCode()
        {
            return this.bankSortCode;
        }


        public string GetSalesTaxCode()
        {
            return salesTaxCode;
        }


        public string GetItemRefName()
        {
            return itemRefName;
        }


        public string GetItemRefId()
        {
            return itemRefId;
        }


        public string GetSalesTaxRefName()
        {
            return this.salesTaxRefName;
        }


        public string GetSalesTaxRefId()
        {
            return salesTaxRefId;
        }


        public int GetPaidStatus()
        {
            return paidStatus;
        }


        public string GetCurrencyName()
        {
            return currencyName;
        }


        public int GetItemType()
        {
            return itemType;
        }


        public string GetMemo()
        {
            return memo;
        }


        public string GetTxnTime()
        {
            return this.txnTime;
        }


        public int GetAccountType()
        {
            return accountType;
        }


        public string GetTaxCodeName()
        {
            return taxCodeName;
        }


        public string GetTaxCodeId()
        {
            return taxCodeId;
        }


        /// <summary>
        /// Normalises a value by loading it into a new DateField and returning that field's text.
        /// Its format rules come from DateField.
        /// </summary>
        private string FormatDate(string value)
        {
            DateField field = new DateField();
            field.SetValue(value);
            string text = field.GetText();
            return text;
        }


        /// <summary>
        /// Normalises an amount by loading it into a new AmountField and reading it back as text.
        /// </summary>
        private string FormatAmount(string value)
        {
            AmountField field = new AmountField();
            field.SetAmount(value);
            string text = field.GetAmount();
            return text;
        }


        /// <summary>
        /// Maps the stored account type to its name. For example, 3 gives Bank and 16 gives
        /// NonPosting. Case 16 appears out of order in the switch, but the order does not change
        /// the result.
        /// </summary>
        public string GetAccountTypeName()
        {
            string typeName;
            switch (GetAccountType())
            {
                case 1:
                    typeName = "AccountsPayable";
                    break;
                case 2:
                    typeName = "AccountsReceivable";
                    break;
                case 3:
                    typeName = "Bank";
                    break;
                case 4:
                    typeName = "CostOfGoodsSold";
                    break;
                case 5:
                    typeName = "CreditCard";
                    break;
                case 6:
                    typeName = "Equity";
                    break;
                case 7:
                    typeName = "Expense";
                    break;
                case 8:
                    typeName = "FixedAsset";
                    break;
                case 9:
                    typeName = "Income";
                    break;
                case 10:
                    typeName = "LongTermLiability";
                    break;
                case 16:
                    typeName = "NonPosting";
                    break;
                case 11:
                    typeName = "OtherAsset";
                    break;
                case 12:
                    typeName = "OtherCurrentAsset";
                    break;
                case 13:
                    typeName = "OtherCurrentLiability";
                    break;
                case 14:
                    typeName = "OtherExpense";
                    break;
                case 15:
                    typeName = "OtherIncome";
                    break;
                // Type 0, the default after ClearFields, has no name and returns an empty string.
                default:
                    typeName = "";
                    break;
            }
            return typeName;
        }
    }
}
