/*
 * Defines the sales order and sales receipt transaction records, their line types, a holder for
 * one sales tax reference, and a flat list record. Each transaction's OnReset creates its typed
 * fields and puts every one into a fixed slot of the Fields array. SalesReceiptLineCollection
 * builds one SalesReceiptLine from each XML string it is given. ReadSpecialField on each
 * transaction dispatches on a property path from ConnectionOptions, reaching either one line or
 * the card info, and passes any unmatched path to the base class. SetQbxmlVersion and RejectUpdate
 * throw RequestException when their version check fails, while ListRecord stores plain strings and
 * ints, normalizing dates and amounts through throwaway field objects.
 */
namespace QuickBooksAdapter {
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Windows.Forms;
    
    /// <summary>
    /// Sales order record built on TransactionRecord2. The constructor calls OnReset before
    /// anything else can run, and every accessor below depends on that, because OnReset creates
    /// PoNumber, Terms, Lines and the other fields these methods dereference.
    /// </summary>
    internal sealed class SalesOrder : TransactionRecord2 {
        
        internal TriStateField IsManuallyClosed;
        
        internal BoolField IsFullyInvoiced;
        
        internal StringField PoNumber;
        
        internal ReferenceField Terms;
        
        internal DollarAmountField Amount;
        
        /// <summary>
        /// Line entries. OnReset stores this in Fields[35], the value GetSecondLineIndex returns,
        /// and both GetLineItems and ReadSpecialField reach individual lines through it.
        /// </summary>
        internal EntryCollection Lines;
        
        internal DollarAmountField AmountInHomeCurrency;
        
        internal override string EntityTag() {
            string text1 = "SalesOrder";
            return text1;
        }
        
        /// <summary>
        /// Returns -1, which lies outside the 0 to 40 range of Fields slots, whereas
        /// GetSecondLineIndex points at a real slot.
        /// </summary>
        internal override int GetFirstLineIndex() {
            int num1 = -1;
            return num1;
        }
        
        /// <summary>
        /// 35 is the Fields slot that OnReset fills with Lines; if Lines moves to another slot,
        /// this number must move with it.
        /// </summary>
        internal override int GetSecondLineIndex() {
            int num1 = 35;
            return num1;
        }
        
        /// <summary>
        /// Rebuilds the whole field set. base.OnReset runs first and Fields is replaced afterwards,
        /// so anything the base stored in Fields is dropped and only the assignments below count.
        /// </summary>
        protected internal override void OnReset() {
            base.OnReset();
            // The array length 41 and FieldCount 0x29 (also 41) must stay equal; the assignments
            // below fill each index from 0 to 40 exactly once, with no gaps.
            base.Fields = new FieldDescriptor[41];
            this.FieldCount = 0x29;
            // Each field gets this record as owner and a pair of names, for example Customer with
            // CustomerRef or Amount with TotalAmount; the trailing numeric arguments differ from
            // field to field and are passed as given.
            this.Customer = new ReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
            this.IsManuallyClosed = new TriStateField((object)this, 0, "IsManuallyClosed", "IsManuallyClosed", 1, 1, 2);
            // The fields built with the trailing numbers 2, 2, 0 (IsFullyInvoiced, Amount,
            // LinkedTxn and AmountInHomeCurrency) get no setter in this class, only getters or
            // none at all.
            this.IsFullyInvoiced = new BoolField(this, false, "IsFullyInvoiced", "IsFullyInvoiced", 2, 2, 0);
            this.PoNumber = new StringField((object)this, "", "PONumber", "PONumber", 1, 1, 2);
            this.Terms = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
            this.Amount = new DollarAmountField((object)this, "", "Amount", "TotalAmount", 2, 2, 0);
            // LinkedTxn, Customer and Reference are not declared in this class, yet OnReset
            // creates a fresh instance of each on every reset.
            this.LinkedTxn = new TextItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
            this.Lines = new EntryCollection(this, "SalesOrderLine", "SalesOrderLineGroup", "SalesOrderLineRet", "SalesOrderLineGroupRet", 0, 0, 2);
            this.Reference = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
            this.IsToBeEmailed = new BoolField(this, false, "IsToBeEmailed", "IsToBeEmailed", 1, 1, 2);
            this.IsTaxIncluded = new BoolField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
            this.Other = new StringField((object)this, "", "Other", "Other", 1, 1, 2);
            this.ExchangeRate = new DecimalField((object)this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
            this.AmountInHomeCurrency = new DollarAmountField((object)this, "", "TotalAmountInHomeCurrency", "TotalAmountInHomeCurrency", 2, 2, 0);
            this.IsToBeEmailed.W("6.0");
            this.IsTaxIncluded.W("6.0");
            this.Other.W("6.0");
            this.ExchangeRate.W("8.0");
            this.Reference.W("3.0");
            this.AmountInHomeCurrency.W("8.0");
            this.ExchangeRateTarget.t("CA3.0");
            // Slots are assigned out of index order, so only the index matters, not the statement
            // order. Members not created above, such as TxnId and TimeCreated, go into their slots
            // in whatever state they have at this point.
            base.Fields[25] = this.IsManuallyClosed;
            base.Fields[26] = this.IsFullyInvoiced;
            base.Fields[23] = this.Amount;
            base.Fields[0] = this.TxnId;
            base.Fields[1] = this.TimeCreated;
            base.Fields[2] = this.TimeModified;
            base.Fields[3] = this.EditSequence;
            base.Fields[4] = this.TransactionNumber;
            base.Fields[5] = this.Customer;
            base.Fields[9] = this.RefNumber;
            base.Fields[8] = this.TransactionDate;
            base.Fields[17] = this.ShipDate;
            base.Fields[14] = this.DueDate;
            base.Fields[35] = this.Lines;
            base.Fields[11] = this.ShippingAddress;
            base.Fields[10] = this.BillingAddress;
            base.Fields[18] = this.ShipMethod;
            base.Fields[19] = this.Subtotal;
            base.Fields[20] = this.TaxItem;
            base.Fields[22] = this.SalesTaxTotal;
            base.Fields[27] = this.Memo;
            base.Fields[28] = this.CustomerMessage;
            base.Fields[29] = this.IsToBePrinted;
            base.Fields[15] = this.SalesRep;
            base.Fields[12] = this.PoNumber;
            base.Fields[13] = this.Terms;
            base.Fields[32] = this.CustomerSalesTax;
            base.Fields[21] = this.SalesTaxPercentage;
            base.Fields[16] = this.Fob;
            base.Fields[6] = this.Class;
            base.Fields[36] = this.LinkedTxn;
            base.Fields[37] = this.TaxRate;
            base.Fields[38] = this.ExchangeRateSource;
            base.Fields[39] = this.ExchangeRateTarget;
            base.Fields[7] = this.Reference;
            base.Fields[30] = this.IsToBeEmailed;
            base.Fields[31] = this.IsTaxIncluded;
            base.Fields[33] = this.Other;
            base.Fields[34] = this.ExchangeRate;
            base.Fields[40] = this.AmountInHomeCurrency;
            base.Fields[24] = this.Currency;
        }
        
        /// <summary>
        /// Callback is set only when host is a SalesOrderHost; any other host, null included,
        /// leaves it unassigned. OnReset then builds the fields, and only after that does the
        /// overridden SetQbxmlVersion run, so it always sees a fully built record.
        /// </summary>
        public SalesOrder(object host, object p) : 
                base(p) {
            bool flag1 = (host is SalesOrderHost);
            if (flag1) {
                this.Callback = ((SalesOrderHost)(host));
            }
            this.OnReset();
            // An AccountingException raised while setting version 3.0 is caught and dropped, so
            // construction still finishes.
            try {
                this.SetQbxmlVersion("3.0");
            }
            catch (AccountingException) {
            }
        }
        
        /// <summary>
        /// Throws RequestException 0x2f0 when CheckVersion reports that 3.0 is not met, and
        /// otherwise returns with no effect. Sales receipts use the same check with 5.0.
        /// </summary>
        protected internal override void RejectUpdate() {
            bool flag1 = this.CheckVersion("3.0");
            if (!flag1) {
                throw new RequestException(0x2f0, "QBXMLVersion must be 3.0 or higher to modify Sales Orders.");
            }
        }

        /// <summary>
        /// The 2.1 check runs before delegating, so a version rejected here never reaches the base
        /// setter.
        /// </summary>
        public override void SetQbxmlVersion(string version) {
            bool flag1 = QuickBooksSession.CompareVersions(version, "2.1");
            if (!flag1) {
                throw new RequestException(0x2f0, "The SalesOrder component requires that QBXMLVersion be 2.1 or higher.");
            }
            base.SetQbxmlVersion(version);
        }
        
        /// <summary>
        /// Assigns value to PoNumber, the same field that CreateRequestXml returns.
        /// </summary>
        public void SetTransactionDate(string value) {
            this.PoNumber.Assign(value);
        }
        
        /// <summary>
        /// Sets the list id of Terms. StripEnvelope sets its full name, and GetMessageFooter and
        /// IsAustralianLocale read the two parts back.
        /// </summary>
        public void SetTerms(string value) {
            this.Terms.SetListId(value);
        }
        
        public void StripEnvelope(string value) {
            this.Terms.SetFullName(value);
        }
        
        /// <summary>
        /// The int goes straight to the tri-state field, and GetIsManuallyClosed returns it.
        /// </summary>
        public void SetIsManuallyClosed(int value) {
            this.IsManuallyClosed.SetState(value);
        }
        
        /// <summary>
        /// Assigns Other, which BuildModRequestClose returns.
        /// </summary>
        public void HasXPathMatch(string value) {
            this.Other.Assign(value);
        }
        
        public string CreateRequestXml() {
            string text1 = this.PoNumber.GetValue();
            return text1;
        }
        
        public string GetMessageFooter() {
            string text1 = this.Terms.GetListId();
            return text1;
        }
        
        public string IsAustralianLocale() {
            string text1 = this.Terms.GetFullName();
            return text1;
        }
        
        /// <summary>
        /// Returns the text form of Amount, the field named TotalAmount.
        /// </summary>
        public string GetShipDate() {
            string text1 = this.Amount.GetText();
            return text1;
        }
        
        /// <summary>
        /// Returns IsFullyInvoiced.
        /// </summary>
        public bool GetSubtotal() {
            bool flag1 = this.IsFullyInvoiced.GetValue();
            return flag1;
        }
        
        public int GetIsManuallyClosed() {
            int num2 = this.IsManuallyClosed.GetState();
            return num2;
        }
        
        /// <summary>
        /// Delegates to Lines, the same list that ReadSpecialField indexes into.
        /// </summary>
        public override ItemList GetLineItems() {
            ItemList ah1 = this.Lines.l();
            return ah1;
        }
        
        /// <summary>
        /// Returns the list held by LinkedTxn.
        /// </summary>
        public ItemList RejectWebExport() {
            ItemList ah1 = this.LinkedTxn.l();
            return ah1;
        }
        
        public string BuildModRequestClose() {
            string text1 = this.Other.GetValue();
            return text1;
        }
        
        /// <summary>
        /// Routes a property path from options to one entry of Lines. Each branch tests the path
        /// with options.i, takes the entry index from options.c and casts that entry to
        /// SalesOrderLine. When options.m() is true the branch returns the entry's value; otherwise
        /// it passes options.d() to the entry and returns an empty string. An entry that is not a
        /// SalesOrderLine makes the cast throw InvalidCastException.
        /// </summary>
        protected internal override string ReadSpecialField(ConnectionOptions options) {
            int index;
            if (options.i("LineItems.InventorySiteId")) {
                index = options.c();
                if (options.m()) {
                    return ((SalesOrderLine)(this.Lines.l().v(index))).u();
                }
                ((SalesOrderLine)(this.Lines.l().v(index))).c(options.d());
            }
            else if (options.i("LineItems.InventorySiteName")) {
                index = options.c();
                if (options.m()) {
                    return ((SalesOrderLine)(this.Lines.l().v(index))).n();
                }
                ((SalesOrderLine)(this.Lines.l().v(index))).SetLinkToTxnLabel(options.d());
            }
            else if (options.i("LineItems.SerialNumber")) {
                index = options.c();
                if (options.m()) {
                    return ((SalesOrderLine)(this.Lines.l().v(index))).sm();
                }
                ((SalesOrderLine)(this.Lines.l().v(index))).dC(options.d());
            }
            else if (options.i("LineItems.LotNumber")) {
                index = options.c();
                if (options.m()) {
                    return ((SalesOrderLine)(this.Lines.l().v(index))).sA();
                }
                ((SalesOrderLine)(this.Lines.l().v(index))).dM(options.d());
            }
            else if (options.i("LineItems.OverrideUOMSetName")) {
                index = options.c();
                if (options.m()) {
                    return ((SalesOrderLine)(this.Lines.l().v(index))).h();
                }
                ((SalesOrderLine)(this.Lines.l().v(index))).i(options.d());
            }
            else if (options.i("LineItems.OverrideUOMSetId")) {
                index = options.c();
                if (options.m()) {
                    return ((SalesOrderLine)(this.Lines.l().v(index))).K();
                }
                ((SalesOrderLine)(this.Lines.l().v(index))).SetMarkupRate(options.d());
            }
            else if (options.i("LineItems.ResetRate") && options.m()) {
                ((SalesOrderLine)(this.Lines.l().v(options.c()))).P();
            }
            else if (options.i("LineItems.ResetRatePercent") && options.m()) {
                ((SalesItemLine)(this.Lines.l().v(options.c()))).GetUnitOfMeasure();
            }
            else if (options.i("LineItems.Rate")) {
                // The ResetRate and ResetRatePercent tests above match only when options.m() is
                // true; they call P or GetUnitOfMeasure, discard any result and return an empty
                // string. With m() false, those paths fall through to the remaining tests and,
                // failing those, to the base class.
                index = options.c();
                if (options.m()) {
                    return ((SalesOrderLine)(this.Lines.l().v(index))).f();
                }
                ((SalesOrderLine)(this.Lines.l().v(index))).SetRate(options.d());
            }
            else if (options.i("LineItems.RatePercent")) {
                index = options.c();
                if (options.m()) {
                    return ((SalesOrderLine)(this.Lines.l().v(index))).d();
                }
                ((SalesOrderLine)(this.Lines.l().v(index))).SetRatePercent(options.d());
            }
            else {
                // Any path that no branch matches is handed to TransactionRecord2, and its result
                // is returned unchanged.
                return base.ReadSpecialField(options);
            }
            // Reached after every branch that did not return a value itself.
            return "";
        }
    }

    /// <summary>
    /// Sales item line that inserts two more fields, manuallyClosed and invoicedAmount, into the
    /// field array it inherits.
    /// </summary>
    internal sealed class SalesOrderLine : SalesItemLine {
        
        private TriStateField manuallyClosed;
        
        private DollarAmountField invoicedAmount;
        
        public SalesOrderLine() {
            this.g("SalesOrderLine", 1, 1, 2);
        }
        
        /// <summary>
        /// As in the parameterless constructor, g runs with the line tag first; kr then receives
        /// the xml, and the same text is kept in J.
        /// </summary>
        public SalesOrderLine(string xml) : 
                base() {
            this.g("SalesOrderLine", 1, 1, 2);
            this.kr(xml);
            this.J = xml;
        }
        
        /// <summary>
        /// base.InitializeFields runs first, so the inherited fields exist before they are copied
        /// into apb. apb is then replaced by a new 20-slot array, and apc counts up from 0 as
        /// entries are stored. The 20 entries below fill it exactly, leaving apc at 20, so adding a
        /// field needs a larger array or the extra store throws IndexOutOfRangeException.
        /// </summary>
        protected internal override void InitializeFields() {
            base.InitializeFields();
            // Both new fields are created with a null owner, unlike the transaction fields, which
            // receive their record.
            this.manuallyClosed = new TriStateField((object)null, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
            this.invoicedAmount = new DollarAmountField((object)null, "", "InvoicedAmount", "Invoiced", 2, 2, 0);
            base.apc = 0;
            base.apb = new FieldDescriptor[20];
            base.apb[base.apc++] = base.q;
            base.apb[base.apc++] = base.ItemRef;
            base.apb[base.apc++] = base.o;
            base.apb[base.apc++] = base.Description;
            base.apb[base.apc++] = base.apd;
            base.apb[base.apc++] = base.T;
            base.apb[base.apc++] = base.OverrideUOMSetRef;
            base.apb[base.apc++] = base.Rate;
            base.apb[base.apc++] = base.RatePercent;
            base.apb[base.apc++] = base.PriceLevelRef;
            base.apb[base.apc++] = base.ClassRef;
            base.apb[base.apc++] = base.Amount;
            base.apb[base.apc++] = base.LineInventorySiteRef;
            base.apb[base.apc++] = base.SerialNumber;
            base.apb[base.apc++] = base.api;
            base.apb[base.apc++] = base.SalesTaxCodeRef;
            // The two line-specific fields sit after SalesTaxCodeRef and before Other1 and Other2
            // in the array.
            base.apb[base.apc++] = this.invoicedAmount;
            base.apb[base.apc++] = this.manuallyClosed;
            base.apb[base.apc++] = base.Other1;
            base.apb[base.apc++] = base.Other2;
        }
        
        /// <summary>
        /// Returns the state held by manuallyClosed. The ResetRatePercent branch of
        /// SalesReceipt.ReadSpecialField calls this name and discards the result.
        /// </summary>
        public int GetUnitOfMeasure() {
            int num2 = this.manuallyClosed.GetState();
            return num2;
        }
        
        /// <summary>
        /// Text form of invoicedAmount (the InvoicedAmount field); this class offers no setter for
        /// it.
        /// </summary>
        public string GetInvoicedAmount() {
            string text1 = this.invoicedAmount.GetText();
            return text1;
        }
        
        /// <summary>
        /// EnsureNotInGroup runs before the state changes, so if it throws, the stored state stays
        /// as it was.
        /// </summary>
        public void SetIsManuallyClosed(int value) {
            this.EnsureNotInGroup();
            this.manuallyClosed.SetState(value);
        }
    }
    
    /// <summary>
    /// Element group whose AddItem builds SalesReceiptLine objects; SalesReceipt.OnReset creates
    /// one with the four SalesReceiptLine tags. The constructor passes every argument to
    /// ElementGroup unchanged.
    /// </summary>
    internal sealed class SalesReceiptLineCollection : ElementGroup {
        
        internal SalesReceiptLineCollection(object owner, string lineTag, string groupTag, string lineRetTag, string groupRetTag, int h, int t, int r) : 
                base(owner, lineTag, groupTag, lineRetTag, groupRetTag, h, t, r) {
        }
        
        /// <summary>
        /// f is created only on the first call, so it stays null until an item is added. Each call
        /// appends one new SalesReceiptLine built from xml, with no check for duplicates.
        /// </summary>
        public override void AddItem(string xml) {
            bool flag1 = (this.f == null);
            if (flag1) {
                this.f = new ItemList();
            }
            this.f.Add(new SalesReceiptLine(xml));
        }
    }
    
    /// <summary>
    /// Sales receipt record. Like SalesOrder, its OnReset lays out every field in Fields, and it
    /// also carries credit card transaction data whose sub-paths ReadSpecialField routes to
    /// CreditCardTxnInfo.
    /// </summary>
    internal sealed class SalesReceipt : TransactionRecord2 {
        
        internal DollarAmountField TotalAmount;
        
        internal ReferenceField DepositToAccount;
        
        internal StringField CheckNumber;
        
        internal ReferenceField PaymentMethod;
        
        internal BoolField IsPending;
        
        internal CreditCardTxn CreditCardTxnInfo;
        
        /// <summary>
        /// Stored in Fields[36], matching what GetSecondLineIndex returns.
        /// </summary>
        internal SalesReceiptLineCollection Lines;
        
        internal override string EntityTag() {
            string text1 = "SalesReceipt";
            return text1;
        }
        
        /// <summary>
        /// 36 must match the Fields slot that OnReset assigns to Lines.
        /// </summary>
        internal override int GetSecondLineIndex() {
            int num1 = 36;
            return num1;
        }
        
        internal override int GetFirstLineIndex() {
            int num1 = -1;
            return num1;
        }
        
        /// <summary>
        /// Same pattern as SalesOrder.OnReset: base.OnReset runs first, then a fresh 40-slot array
        /// replaces Fields, with indices 0 to 39 each filled exactly once below and FieldCount kept
        /// equal to the array length.
        /// </summary>
        protected internal override void OnReset() {
            base.OnReset();
            base.Fields = new FieldDescriptor[40];
            this.FieldCount = 40;
            this.Customer = new ReferenceField(this, "", "Customer", "CustomerRef", 1, 1, 2);
            this.TotalAmount = new DollarAmountField((object)this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
            this.DepositToAccount = new ReferenceField(this, "", "DepositToAccount", "DepositToAccountRef", 1, 1, 2);
            // CheckNumber takes one extra numeric argument, 0x19, which the other string fields
            // here do not receive.
            this.CheckNumber = new StringField((object)this, "", "CheckNumber", "CheckNumber", 1, 1, 2, 0x19);
            this.PaymentMethod = new ReferenceField(this, "", "PaymentMethod", "PaymentMethodRef", 1, 1, 2);
            this.IsPending = new BoolField(this, false, "IsPending", "IsPending", 1, 1, 2);
            this.Lines = new SalesReceiptLineCollection(this, "SalesReceiptLine", "SalesReceiptLineGroup", "SalesReceiptLineRet", "SalesReceiptLineGroupRet", 1, 1, 2);
            // CreditCardTxnInfo is a CreditCardTxn object rather than a simple field;
            // ReadSpecialField, BuildAddRequestClose and ImportAcctSync all go through this one
            // instance.
            this.CreditCardTxnInfo = new CreditCardTxn(this, "CreditCardTxnInfo", "CreditCardTxnInfo", 1, 2, 2);
            this.Reference = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
            this.CreditCardTxnInfo.W("4.1");
            this.CreditCardTxnInfo.c();
            ((FieldDescriptor)(this.CreditCardTxnInfo)).n("EXCLUDE");
            this.Reference.W("3.0");
            // Slots 0 to 11 hold the same fields as in SalesOrder, but later slots differ (Lines
            // is 36 here and 35 there), so the two records do not share indices beyond 11.
            base.Fields[0] = this.TxnId;
            base.Fields[1] = this.TimeCreated;
            base.Fields[2] = this.TimeModified;
            base.Fields[3] = this.EditSequence;
            base.Fields[4] = this.TransactionNumber;
            base.Fields[5] = this.Customer;
            base.Fields[32] = this.DepositToAccount;
            base.Fields[9] = this.RefNumber;
            base.Fields[8] = this.TransactionDate;
            base.Fields[17] = this.ShipDate;
            base.Fields[15] = this.DueDate;
            base.Fields[36] = this.Lines;
            base.Fields[11] = this.ShippingAddress;
            base.Fields[10] = this.BillingAddress;
            base.Fields[18] = this.ShipMethod;
            base.Fields[20] = this.Subtotal;
            base.Fields[21] = this.TaxItem;
            base.Fields[23] = this.SalesTaxTotal;
            base.Fields[24] = this.TotalAmount;
            base.Fields[25] = this.Currency;
            base.Fields[26] = this.Memo;
            base.Fields[27] = this.CustomerMessage;
            base.Fields[28] = this.IsToBePrinted;
            base.Fields[16] = this.SalesRep;
            base.Fields[12] = this.IsPending;
            base.Fields[13] = this.CheckNumber;
            base.Fields[14] = this.PaymentMethod;
            base.Fields[31] = this.CustomerSalesTax;
            base.Fields[22] = this.SalesTaxPercentage;
            base.Fields[19] = this.Fob;
            base.Fields[6] = this.Class;
            base.Fields[33] = this.CreditCardTxnInfo;
            base.Fields[37] = this.TaxRate;
            base.Fields[38] = this.ExchangeRateSource;
            base.Fields[39] = this.ExchangeRateTarget;
            base.Fields[7] = this.Reference;
            base.Fields[35] = this.ExchangeRate;
            base.Fields[34] = this.Other;
            base.Fields[29] = this.IsToBeEmailed;
            base.Fields[30] = this.IsTaxIncluded;
        }
        
        /// <summary>
        /// Callback is set only for a SalesReceiptHost. Unlike SalesOrder, no QBXML version is set
        /// here; the constructor ends after OnReset.
        /// </summary>
        public SalesReceipt(object host, object p) : 
                base(p) {
            bool flag1 = (host is SalesReceiptHost);
            if (flag1) {
                this.Callback = ((SalesReceiptHost)(host));
            }
            this.OnReset();
        }
        
        /// <summary>
        /// Text form of TotalAmount, a field this class gives no setter.
        /// </summary>
        public string HasSessionTickets() {
            string text1 = this.TotalAmount.GetText();
            return text1;
        }
        
        /// <summary>
        /// DepositToAccount is read by full name here and by list id in IsAustralianLocale;
        /// SetDepositToAccountName and SetBillingAddressBlock write the same two parts.
        /// </summary>
        public string IsDebugTrace() {
            string text1 = this.DepositToAccount.GetFullName();
            return text1;
        }
        
        public string IsAustralianLocale() {
            string text1 = this.DepositToAccount.GetListId();
            return text1;
        }
        
        /// <summary>
        /// Returns CheckNumber, which SetCheckNumber writes.
        /// </summary>
        public string GetLastRequestXml() {
            string text1 = this.CheckNumber.GetValue();
            return text1;
        }
        
        /// <summary>
        /// PaymentMethod is read by full name here and by list id in GetPaymentMethodRef;
        /// SetTransactionDate and SetPaymentMethodRef write those two parts.
        /// </summary>
        public string GetCreditCardAccountId() {
            string text1 = this.PaymentMethod.GetFullName();
            return text1;
        }
        
        public string GetPaymentMethodRef() {
            string text1 = this.PaymentMethod.GetListId();
            return text1;
        }
        
        /// <summary>
        /// Returns IsPending, which SetEnforceMaxLength writes.
        /// </summary>
        public bool BuildModRequestClose() {
            bool flag1 = this.IsPending.GetValue();
            return flag1;
        }
        
        /// <summary>
        /// Returns CreditCardTxnInfo.Mk(); ReadSpecialField uses this result for the whole
        /// CreditCardTxnInfo path.
        /// </summary>
        public string BuildAddRequestClose() {
            string text1 = this.CreditCardTxnInfo.Mk();
            return text1;
        }
        
        public override ItemList GetLineItems() {
            ItemList ah1 = this.Lines.l();
            return ah1;
        }
        
        public void SetDepositToAccountName(string value) {
            this.DepositToAccount.SetFullName(value);
        }
        
        public void SetBillingAddressBlock(string value) {
            this.DepositToAccount.SetListId(value);
        }
        
        public void SetCheckNumber(string value) {
            this.CheckNumber.Assign(value);
        }
        
        public void SetTransactionDate(string value) {
            this.PaymentMethod.SetFullName(value);
        }
        
        public void SetPaymentMethodRef(string value) {
            this.PaymentMethod.SetListId(value);
        }
        
        /// <summary>
        /// Passes the bool to IsPending through AssignWithFlag.
        /// </summary>
        public void SetEnforceMaxLength(bool value) {
            this.IsPending.AssignWithFlag(value);
        }
        
        /// <summary>
        /// Parses xml into the existing CreditCardTxnInfo object instead of replacing it.
        /// </summary>
        public void ImportAcctSync(string xml) {
            this.CreditCardTxnInfo.ParseXml(xml);
        }
        
        /// <summary>
        /// Extends the SalesOrder pattern with card paths tested first: the names CreditCardTxnInfo
        /// or CCAggregate, then the two CreditCardTxnInfo sub-path prefixes, and only then the line
        /// paths. Line entries are cast to SalesReceiptLine, so any other line type throws
        /// InvalidCastException.
        /// </summary>
        protected internal override string ReadSpecialField(ConnectionOptions options) {
            int index;
            // CCAggregate is handled exactly like CreditCardTxnInfo.
            bool flag1 = options.i("CreditCardTxnInfo");
            if (!flag1) {
                flag1 = options.i("CCAggregate");
            }
            if (flag1) {
                if (options.m()) {
                    return this.BuildAddRequestClose();
                }
                this.ImportAcctSync(options.d());
            }
            else if (options.i().StartsWith("CreditCardTxnInfo/CreditCardTxnInputInfo/")) {
                // 0x29 (41) is the character count of the prefix
                // CreditCardTxnInfo/CreditCardTxnInputInfo/ tested just above, and both branches
                // pass that same number to xv.
                if (options.m()) {
                    return this.CreditCardTxnInfo.t(StringUtil.xv(options.i(), 0x29));
                }
                this.CreditCardTxnInfo.g(StringUtil.xv(options.i(), 0x29), options.d());
            }
            else if (options.i().StartsWith("CreditCardTxnInfo/CreditCardTxnResultInfo/")) {
                // 0x2a (42) is the character count of CreditCardTxnInfo/CreditCardTxnResultInfo/,
                // one more than the input prefix because Result is one letter longer than Input.
                if (options.m()) {
                    return this.CreditCardTxnInfo.t(StringUtil.xv(options.i(), 0x2a));
                }
                this.CreditCardTxnInfo.g(StringUtil.xv(options.i(), 0x2a), options.d());
            }
            else if (options.i("LineItems.InventorySiteId")) {
                index = options.c();
                if (options.m()) {
                    return ((SalesReceiptLine)(this.Lines.l().v(index))).u();
                }
                ((SalesReceiptLine)(this.Lines.l().v(index))).c(options.d());
            }
            else if (options.i("LineItems.InventorySiteName")) {
                index = options.c();
                if (options.m()) {
                    return ((SalesReceiptLine)(this.Lines.l().v(index))).n();
                }
                ((SalesReceiptLine)(this.Lines.l().v(index))).SetLinkToTxnLabel(options.d());
            }
            else if (options.i("LineItems.SerialNumber")) {
                index = options.c();
                if (options.m()) {
                    return ((SalesReceiptLine)(this.Lines.l().v(index))).sm();
                }
                ((SalesReceiptLine)(this.Lines.l().v(index))).dC(options.d());
            }
            else if (options.i("LineItems.LotNumber")) {
                index = options.c();
                if (options.m()) {
                    return ((SalesReceiptLine)(this.Lines.l().v(index))).sA();
                }
                ((SalesReceiptLine)(this.Lines.l().v(index))).dM(options.d());
            }
            else if (options.i("LineItems.OverrideUOMSetName")) {
                index = options.c();
                if (options.m()) {
                    return ((SalesReceiptLine)(this.Lines.l().v(index))).h();
                }
                ((SalesReceiptLine)(this.Lines.l().v(index))).i(options.d());
            }
            else if (options.i("LineItems.OverrideUOMSetId")) {
                index = options.c();
                if (options.m()) {
                    return ((SalesReceiptLine)(this.Lines.l().v(index))).K();
                }
                ((SalesReceiptLine)(this.Lines.l().v(index))).SetMarkupRate(options.d());
            }
            else if (options.i("LineItems.RateAlteredByUser") && !options.m()) {
                // RateAlteredByUser matches only when options.m() is false. options.n() is called
                // once for each of the two calls on the line, and the branch returns an empty
                // string. With m() true, the path falls through to the later tests.
                index = options.c();
                ((SalesReceiptLine)(this.Lines.l().v(index))).u(options.n());
                ((SalesReceiptLine)(this.Lines.l().v(index))).t(options.n());
            }
            else if (options.i("LineItems.ResetRate") && options.m()) {
                ((SalesReceiptLine)(this.Lines.l().v(options.c()))).P();
            }
            else if (options.i("LineItems.ResetRatePercent") && options.m()) {
                ((SalesReceiptLine)(this.Lines.l().v(options.c()))).GetUnitOfMeasure();
            }
            else if (options.i("LineItems.Rate")) {
                // As in SalesOrder, the ResetRate and ResetRatePercent tests above match only when
                // options.m() is true, and they discard whatever the line calls return.
                index = options.c();
                if (options.m()) {
                    return ((SalesReceiptLine)(this.Lines.l().v(index))).f();
                }
                ((SalesReceiptLine)(this.Lines.l().v(index))).SetRate(options.d());
            }
            else if (options.i("LineItems.RatePercent")) {
                index = options.c();
                if (options.m()) {
                    return ((SalesReceiptLine)(this.Lines.l().v(index))).d();
                }
                ((SalesReceiptLine)(this.Lines.l().v(index))).SetRatePercent(options.d());
            }
            else {
                // Unmatched paths go to TransactionRecord2, and its result is returned unchanged.
                return base.ReadSpecialField(options);
            }
            // Reached after every branch that did not return a value itself.
            return "";
        }

        /// <summary>
        /// Modification requires 5.0 here, compared with 3.0 for sales orders; a failed check
        /// throws RequestException 0x2f0.
        /// </summary>
        protected internal override void RejectUpdate() {
            bool flag1 = this.CheckVersion("5.0");
            if (!flag1) {
                throw new RequestException(0x2f0, "QBXMLVersion must be 5.0 or higher to modify Sales Receipts.");
            }
        }
    }
    
    /// <summary>
    /// Line type created by SalesReceiptLineCollection.AddItem; it declares no fields of its own
    /// beyond SalesItemLine.
    /// </summary>
    internal sealed class SalesReceiptLine : SalesItemLine {
        
        public SalesReceiptLine() {
            this.g("SalesReceiptLine", 1, 1, 2);
        }
        
        /// <summary>
        /// As in SalesOrderLine, g runs before kr, and the raw xml is kept in J.
        /// </summary>
        public SalesReceiptLine(string xml) : 
                base() {
            this.g("SalesReceiptLine", 1, 1, 2);
            this.kr(xml);
            this.J = xml;
        }
        
        /// <summary>
        /// After base.InitializeFields, the four tag strings passed to l, g, A and O are the same
        /// four that SalesReceipt.OnReset gives its SalesReceiptLineCollection.
        /// </summary>
        protected internal override void InitializeFields() {
            base.InitializeFields();
            this.l("SalesReceiptLine");
            this.g("SalesReceiptLineGroup");
            this.A("SalesReceiptLineRet");
            ((LineBase)(this)).O("SalesReceiptLineGroupRet");
        }
    }
    
    /// <summary>
    /// Holds a single ItemSalesTax reference with no owner, and every accessor forwards to that
    /// ReferenceField.
    /// </summary>
    internal sealed class ItemSalesTaxHolder : System.ICloneable {
        
        private ReferenceField salesTaxRef;
        
        public ItemSalesTaxHolder() {
            this.salesTaxRef = new ReferenceField(null, "", "ItemSalesTax", "ItemSalesTaxRef", 0, 0, 2);
        }
        
        /// <summary>
        /// Chains to the parameterless constructor, so salesTaxRef exists before ParseValue runs on
        /// it.
        /// </summary>
        public ItemSalesTaxHolder(string xml) : 
                this() {
            this.salesTaxRef.ParseValue(xml);
        }
        
        /// <summary>
        /// MemberwiseClone copies the salesTaxRef reference, not the field itself, so a clone and
        /// its source share one ReferenceField and a setter called on either changes both.
        /// </summary>
        public object Clone() {
            object obj1 = this.MemberwiseClone();
            return obj1;
        }
        
        public void SetItemSalesTaxName(string value) {
            this.salesTaxRef.SetFullName(value);
        }
        
        public void SetItemSalesTaxRef(string value) {
            this.salesTaxRef.SetListId(value);
        }
        
        public string GetItemSalesTaxName() {
            string text1 = this.salesTaxRef.GetFullName();
            return text1;
        }
        
        public string GetItemSalesTaxRef() {
            string text1 = this.salesTaxRef.GetListId();
            return text1;
        }
        
        /// <summary>
        /// Returns ToXmlElement of the reference rather than its full name; GetItemSalesTaxName
        /// gives the full name.
        /// </summary>
        public string GetItemSalesTaxFullName() {
            string text1 = this.salesTaxRef.ToXmlElement();
            return text1;
        }
    }
    
    /// <summary>
    /// Flat record of list data held as strings and ints. Integer codes are range-checked, dates
    /// and amounts are normalized through temporary field objects, and each paired value clears its
    /// partner when set; getters return stored values unchanged.
    /// </summary>
    internal sealed class ListRecord : System.ICloneable {
        
        private string timeCreated;
        
        private string timeModified;
        
        private int activeStatus;
        
        private string name;
        
        private string shortName;
        
        private string parent;
        
        private string fullName;
        
        private string description;
        
        private string balance;
        
        private string totalBalance;
        
        private string openBalance;
        
        private string memo;
        
        private string comment;
        
        private string code;
        
        private string category;
        
        private string title;
        
        private string reference;
        
        private string tag;
        
        private string debit;
        
        private string credit;
        
        private string phone;
        
        private string mobile;
        
        private string primaryEmail;
        
        private string secondaryEmail;
        
        private string primaryContact;
        
        private string secondaryContact;
        
        private int paidStatus;
        
        private string summary;
        
        private int accountType;
        
        private int itemType;
        
        private string timeStamp;
        
        private string sequence;
        
        private string number;
        
        private string identifier;
        
        /// <summary>
        /// Calls Reset, so every string starts as an empty string and every int as 0, never null.
        /// </summary>
        public ListRecord() {
            this.Reset();
        }
        
        /// <summary>
        /// Every field is a string or an int, so this shallow MemberwiseClone copy is fully
        /// independent of its source.
        /// </summary>
        public object Clone() {
            object obj1 = this.MemberwiseClone();
            return obj1;
        }
        
        /// <summary>
        /// Restores all 34 fields: strings to an empty string, and activeStatus, paidStatus,
        /// itemType and accountType to 0. A field added later must be reset here too, or a reused
        /// record keeps its old value.
        /// </summary>
        public void Reset() {
            this.timeCreated = "";
            this.timeModified = "";
            this.activeStatus = 0;
            this.name = "";
            this.shortName = "";
            this.parent = "";
            this.fullName = "";
            this.description = "";
            this.balance = "";
            this.totalBalance = "";
            this.openBalance = "";
            this.memo = "";
            this.comment = "";
            this.code = "";
            this.category = "";
            this.title = "";
            this.reference = "";
            this.tag = "";
            this.debit = "";
            this.credit = "";
            this.phone = "";
            this.mobile = "";
            this.primaryEmail = "";
            this.secondaryEmail = "";
            this.primaryContact = "";
            this.secondaryContact = "";
            this.paidStatus = 0;
            this.summary = "";
            this.itemType = 0;
            this.timeStamp = "";
            this.sequence = "";
            this.accountType = 0;
            this.number = "";
            this.identifier = "";
        }
        
        public void SetSequence(string value) {
            this.sequence = value;
        }
        
        public void SetTimeStamp(string value) {
            // value is stored unchanged in only two shapes: 19 characters with 'T' at index 10, or
            // 25 characters with 'T' at index 10 and ':' at index 22. Any other length, an empty
            // string included, goes through NormalizeDate, and a null value throws
            // NullReferenceException at value.Length. The length test comes first, so the index
            // checks never read past a short string.
            bool flag1 = (((value.Length != 0x13) || (value[10] != 'T')) && ((value.Length != 0x19) || ((value[10] != 'T') || (value[0x16] != ':'))));
            if (flag1) {
                this.timeStamp = this.NormalizeDate(value);
            }
            else {
                this.timeStamp = value;
            }
        }
        
        public void SetTimeCreated(string value) {
            // Same shape test as SetTimeStamp.
            bool flag1 = (((value.Length != 0x13) || (value[10] != 'T')) && ((value.Length != 0x19) || ((value[10] != 'T') || (value[0x16] != ':'))));
            if (flag1) {
                this.timeCreated = this.NormalizeDate(value);
            }
            else {
                this.timeCreated = value;
            }
        }
        
        public void SetTimeModified(string value) {
            // Same shape test as SetTimeStamp.
            bool flag1 = (((value.Length != 0x13) || (value[10] != 'T')) && ((value.Length != 0x19) || ((value[10] != 'T') || (value[0x16] != ':'))));
            if (flag1) {
                this.timeModified = this.NormalizeDate(value);
            }
            else {
                this.timeModified = value;
            }
        }
        
        /// <summary>
        /// Comment and memo go through NormalizeDate, while SetCommentRaw and SetMemoRaw store the
        /// text untouched.
        /// </summary>
        public void SetComment(string value) {
            this.comment = this.NormalizeDate(value);
        }
        
        public void SetMemo(string value) {
            this.memo = this.NormalizeDate(value);
        }
        
        public void SetCommentRaw(string value) {
            this.comment = value;
        }
        
        public void SetMemoRaw(string value) {
            this.memo = value;
        }
        
        public void SetActiveStatus(int value) {
            // Accepts 0 through 3; for example, 4 or -1 throws RequestException with code 0x68 and
            // leaves activeStatus unchanged.
            if (((value < 0) || (value > 3))) {
                throw new RequestException(0x68, "Illegal value for ActiveStatus");
            }
            this.activeStatus = value;
        }
        
        public void SetName(string value) {
            this.name = value;
        }
        
        public void SetShortName(string value) {
            this.shortName = value;
        }
        
        public void SetParent(string value) {
            this.parent = value;
        }
        
        public void SetFullName(string value) {
            this.fullName = value;
        }
        
        public void SetDescription(string value) {
            this.description = value;
        }
        
        /// <summary>
        /// Amounts pass through NormalizeAmount, so what is stored is the text DollarAmountField
        /// produces, not the caller's string.
        /// </summary>
        public void SetBalance(string value) {
            this.balance = this.NormalizeAmount(value);
        }
        
        public void SetTotalBalance(string value) {
            this.totalBalance = this.NormalizeAmount(value);
        }
        
        public void SetOpenBalance(string value) {
            this.openBalance = this.NormalizeAmount(value);
        }
        
        public void SetCode(string value) {
            this.code = value;
        }
        
        public void SetCategory(string value) {
            this.category = value;
        }
        
        public void SetTitle(string value) {
            this.title = value;
        }
        
        public void SetReference(string value) {
            this.reference = value;
        }
        
        public void SetTag(string value) {
            this.tag = value;
        }
        
        /// <summary>
        /// Debit and credit exclude each other: setting one clears the other to an empty string, so
        /// after either call at most the value just set is non-empty.
        /// </summary>
        public void SetDebit(string value) {
            this.credit = "";
            this.debit = value;
        }
        
        public void SetCredit(string value) {
            this.debit = "";
            this.credit = value;
        }
        
        /// <summary>
        /// Phone and mobile, the two email fields and the two contact fields follow the same rule:
        /// each setter clears its partner.
        /// </summary>
        public void SetPhone(string value) {
            this.phone = value;
            this.mobile = "";
        }
        
        public void SetMobile(string value) {
            this.phone = "";
            this.mobile = value;
        }
        
        public void SetPrimaryEmail(string value) {
            this.primaryEmail = value;
            this.secondaryEmail = "";
        }
        
        public void SetSecondaryEmail(string value) {
            this.secondaryEmail = value;
            this.primaryEmail = "";
        }
        
        public void SetPrimaryContact(string value) {
            this.primaryContact = value;
            this.secondaryContact = "";
        }
        
        public void SetSecondaryContact(string value) {
            this.secondaryContact = value;
            this.primaryContact = "";
        }
        
        public void SetPaidStatus(int value) {
            // Same 0 to 3 range and error code as SetActiveStatus.
            if (((value < 0) || (value > 3))) {
                throw new RequestException(0x68, "Illegal value for PaidStatus");
            }
            this.paidStatus = value;
        }
        
        public void SetSummary(string value) {
            this.summary = value;
        }
        
        public void SetItemType(int value) {
            // Accepts 0 through 13, so 14 is already rejected; this setter throws
            // AccountingException rather than the RequestException the others use.
            if (((value < 0) || (value >= 14))) {
                throw new AccountingException(0x68, "Illegal value for ItemType.");
            }
            this.itemType = value;
        }
        
        public void SetNumber(string value) {
            this.number = value;
        }
        
        public void SetIdentifier(string value) {
            this.identifier = value;
        }
        
        public void SetAccountType(int value) {
            // 0x11 is 17, so 0 through 16 are accepted, and GetAccountTypeName has a name for each
            // of 1 through 16.
            if (((value < 0) || (value >= 0x11))) {
                throw new RequestException(0x68, "Illegal value for this AccountType");
            }
            this.accountType = value;
        }
        
        public string GetTimeCreated() {
            string text1 = this.timeCreated;
            return text1;
        }
        
        public string GetTimeModified() {
            string text1 = this.timeModified;
            return text1;
        }
        
        public int GetActiveStatus() {
            int num2 = this.activeStatus;
            return num2;
        }
        
        public string GetName() {
            string text1 = this.name;
            return text1;
        }
        
        public string GetShortName() {
            string text1 = this.shortName;
            return text1;
        }
        
        public string GetParent() {
            string text1 = this.parent;
            return text1;
        }
        
        public string GetFullName() {
            string text1 = this.fullName;
            return text1;
        }
        
        public string GetDescription() {
            string text1 = this.description;
            return text1;
        }
        
        public string GetBalance() {
            string text1 = this.balance;
            return text1;
        }
        
        public string GetTotalBalance() {
            string text1 = this.totalBalance;
            return text1;
        }
        
        public string GetOpenBalance() {
            string text1 = this.openBalance;
            return text1;
        }
        
        public string GetMemo() {
            string text1 = this.memo;
            return text1;
        }
        
        public string GetComment() {
            string text1 = this.comment;
            return text1;
        }
        
        public string GetCode() {
            string text1 = this.code;
            return text1;
        }
        
        public string GetCategory() {
            string text1 = this.category;
            return text1;
        }
        
        public string GetTitle() {
            string text1 = this.title;
            return text1;
        }
        
        public string GetReference() {
            string text1 = this.reference;
            return text1;
        }
        
        public string GetTag() {
            string text1 = this.tag;
            return text1;
        }
        
        public string GetDebit() {
            string text1 = this.debit;
            return text1;
        }
        
        public string GetCredit() {
            string text1 = this.credit;
            return text1;
        }
        
        public string GetPhone() {
            string text1 = this.phone;
            return text1;
        }
        
        public string GetMobile() {
            string text1 = this.mobile;
            return text1;
        }
        
        public string GetPrimaryEmail() {
            string text1 = this.primaryEmail;
            return text1;
        }
        
        public string GetSecondaryEmail() {
            string text1 = this.secondaryEmail;
            return text1;
        }
        
        public string GetPrimaryContact() {
            string text1 = this.primaryContact;
            return text1;
        }
        
        public string GetSecondaryContact() {
            string text1 = this.secondaryContact;
            return text1;
        }
        
        public int GetPaidStatus() {
            int num2 = this.paidStatus;
            return num2;
        }
        
        public string GetSummary() {
            string text1 = this.summary;
            return text1;
        }
        
        public int GetItemType() {
            int num2 = this.itemType;
            return num2;
        }
        
        public string GetSequence() {
            string text1 = this.sequence;
            return text1;
        }
        
        public string GetTimeStamp() {
            string text1 = this.timeStamp;
            return text1;
        }
        
        public int GetAccountType() {
            int num2 = this.accountType;
            return num2;
        }
        
        public string GetNumber() {
            string text1 = this.number;
            return text1;
        }
        
        public string GetIdentifier() {
            string text1 = this.identifier;
            return text1;
        }
        
        /// <summary>
        /// A new DateField is made for each call, so no state carries over between values; the
        /// result is whatever the field's l returns after kr receives the input.
        /// </summary>
        private string NormalizeDate(string value) {
            DateField qn1 = new DateField();
            qn1.kr(value);
            string text1 = qn1.l();
            return text1;
        }
        
        /// <summary>
        /// Likewise, a fresh DollarAmountField is made per call: ParseDollarAmount takes the input,
        /// and GetText gives the stored form.
        /// </summary>
        private string NormalizeAmount(string value) {
            DollarAmountField yO1 = new DollarAmountField();
            yO1.ParseDollarAmount(value);
            string text1 = yO1.GetText();
            return text1;
        }
        
        /// <summary>
        /// Maps the stored AccountType code to a name. The cases are not in numeric order (16 sits
        /// between 10 and 11), but each value from 1 through 16 has exactly one name. For example,
        /// after SetAccountType(16) this returns NonPosting, and after Reset, where the code is 0,
        /// it returns an empty string.
        /// </summary>
        public string GetAccountTypeName() {
            string text1;
            switch (this.GetAccountType()) {
                case 1:
                {
                    text1 = "AccountsPayable";
                    break;
                }
                case 2:
                {
                    text1 = "AccountsReceivable";
                    break;
                }
                case 3:
                {
                    text1 = "Bank";
                    break;
                }
                case 4:
                {
                    text1 = "CostOfGoodsSold";
                    break;
                }
                case 5:
                {
                    text1 = "CreditCard";
                    break;
                }
                case 6:
                {
                    text1 = "Equity";
                    break;
                }
                case 7:
                {
                    text1 = "Expense";
                    break;
                }
                case 8:
                {
                    text1 = "FixedAsset";
                    break;
                }
                case 9:
                {
                    text1 = "Income";
                    break;
                }
                case 10:
                {
                    text1 = "LongTermLiability";
                    break;
                }
                case 16:
                {
                    text1 = "NonPosting";
                    break;
                }
                case 11:
                {
                    text1 = "OtherAsset";
                    break;
                }
                case 12:
                {
                    text1 = "OtherCurrentAsset";
                    break;
                }
                case 13:
                {
                    text1 = "OtherCurrentLiability";
                    break;
                }
                case 14:
                {
                    text1 = "OtherExpense";
                    break;
                }
                case 15:
                {
                    text1 = "OtherIncome";
                    break;
                }
                default:
                {
                    text1 = "";
                    break;
                }
            }
            return text1;
        }
    }
}
