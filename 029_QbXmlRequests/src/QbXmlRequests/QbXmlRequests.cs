/*
 * Builds and reads the line-item parts of XML requests. InvoiceLine lays out its fields in a fixed
 * order when initialized and passes transaction-link calls on to a nested LinkToTxn. BarCodeLine
 * is a three-field group that writes fixed BarCode tags. LineGroup and TextLineGroup turn plain
 * strings into line objects. LineGroup copies its group flag into every line before the base
 * container writes XML, while TextLineGroup builds its XML by joining each line's text itself.
 */
using System;
using System.Data;

namespace QbXmlRequests {
    #region CL
    internal sealed class InvoiceLine: ServiceLineItem {
        
        private LinkToTxn linkToTxn;
        
        public InvoiceLine()
            : base() {
            // Only the element name and three numeric settings are set here, and the fields are
            // not built. Fields are only filled when OnInitialize runs.
            this.Configure("InvoiceLine", ((int)(1)), ((int)(1)), ((int)(2)));
        }
        
        public InvoiceLine(string value): 
                base() {
            this.Configure("InvoiceLine", ((int)(1)), ((int)(1)), ((int)(2)));
            this.SetValue(value);
            // The same string is kept as the fallback text and is also passed to SetValue.
            this.fallbackText = value;
        }
        
        protected internal override void OnInitialize() {
            base.OnInitialize();
            // The link field has a null owner and a minimum version of "6.0", so it is tied to the
            // version check on its own.
            this.linkToTxn = new LinkToTxn(((System.Object)(null)), "LinkToTxn", "LinkToTxn", ((int)(1)), ((int)(2)), ((int)(1)));
            this.linkToTxn.SetMinVersion("6.0");
            // The counter goes back to zero before the array is refilled, so running this again
            // overwrites the slots instead of going past them.
            this.FieldCount = 0;
            // Exactly 22 fields are added below, which fills the array, so adding another field
            // needs a larger size here or the next store throws IndexOutOfRangeException.
            this.Fields = new RequestField[22];
            // The order of these stores sets the index of each field, so moving a line changes the
            // field order wherever the array is walked.
            this.Fields[this.FieldCount++] = this.ValueField2;
            this.Fields[this.FieldCount++] = this.ItemRef;
            this.Fields[this.FieldCount++] = this.ReferenceValue;
            this.Fields[this.FieldCount++] = this.Description;
            this.Fields[this.FieldCount++] = this.ChildList;
            this.Fields[this.FieldCount++] = this.ExtraField;
            this.Fields[this.FieldCount++] = this.OverrideUomSetRef;
            this.Fields[this.FieldCount++] = this.Rate;
            this.Fields[this.FieldCount++] = this.RatePercent;
            this.Fields[this.FieldCount++] = this.PriceLevelRef;
            this.Fields[this.FieldCount++] = this.ClassRef;
            this.Fields[this.FieldCount++] = this.Amount;
            this.Fields[this.FieldCount++] = this.InventorySiteRef;
            this.Fields[this.FieldCount++] = this.SerialNumber;
            this.Fields[this.FieldCount++] = this.LotNumber;
            this.Fields[this.FieldCount++] = this.ServiceDate;
            this.Fields[this.FieldCount++] = this.SalesTaxCodeRef;
            this.Fields[this.FieldCount++] = this.IsTaxable;
            this.Fields[this.FieldCount++] = this.OverrideItemAccountRef;
            this.Fields[this.FieldCount++] = this.Other1;
            this.Fields[this.FieldCount++] = this.Other2;
            // The link field goes in last, so it sits at index 21.
            this.Fields[this.FieldCount++] = this.linkToTxn;
            this.SetPrefix("InvoiceLine");
            ((AddModField)(this)).SetExtraVersion("InvoiceLineGroup");
            this.SetValueText("InvoiceLineRet");
            ((AddModField)(this)).SetParentPrefix("InvoiceLineGroupRet");
        }
        
        public string GetTxnId() {
            string txnId = this.linkToTxn.GetTxnId();
            return txnId;
        }
        
        public string MarkDirty() {
            // Returns whatever MarkValidated on the link field returns.
            string result = this.linkToTxn.MarkValidated();
            return result;
        }
        
        public void SetOverrideName(string value) {
            // Despite the method's name, the value becomes the link's transaction id.
            this.linkToTxn.SetTxnId(value);
        }
        
        public void SetTxnType(string value) {
            // The value is stored as the link's transaction line id.
            this.linkToTxn.SetTxnLineId(value);
        }
    }
    
    internal sealed class BarCodeLine: FieldGroup {
        
        internal StringField BarCodeValue;
        
        internal BooleanField AssignEvenIfUsed;
        
        internal BooleanField AllowOverride;
        
        public BarCodeLine(object owner, string name, string elementName, int requirement, int minOccurs, int maxOccurs) : 
                base(owner, name, elementName, requirement, minOccurs, maxOccurs) {
            this.BarCodeValue = new StringField(this, "", "BarCodeValue", "BarCodeValue", ((int)(1)), ((int)(1)), ((int)(2)));
            this.AssignEvenIfUsed = new BooleanField(this, false, "AssignEvenIfUsed", "AssignEvenIfUsed", ((int)(1)), ((int)(1)), ((int)(2)));
            this.AllowOverride = new BooleanField(this, false, "AllowOverride", "AllowOverride", ((int)(1)), ((int)(1)), ((int)(2)));
            this.Fields = new RequestField[3];
            this.Fields[this.FieldCount++] = this.BarCodeValue;
            this.Fields[this.FieldCount++] = this.AssignEvenIfUsed;
            this.Fields[this.FieldCount++] = this.AllowOverride;
            // The group is marked validated and given a minimum version of "12.0" while it is
            // being built.
            this.SetMinVersion("12.0");
            this.MarkValidated();
        }
        
        public override string OpenTag() {
            // The tag is fixed, so the elementName passed to the constructor does not affect what
            // this writes.
            string s = "<BarCode>";
            return s;
        }
        
        public override string CloseTag() {
            string s = "</BarCode>";
            return s;
        }
        
        public override string OpenModTag() {
            string s = "<BarCode>";
            return s;
        }
        
        public override string CloseModTag() {
            string s = "</BarCode>";
            return s;
        }
        
        public void SetBarCodeValue(string value) {
            this.BarCodeValue.SetText(value);
        }
        
        public void SetAssignEvenIfUsed(bool value) {
            this.AssignEvenIfUsed.SetValue(value);
        }
        
        public void SetAllowOverride(bool value) {
            this.AllowOverride.SetValue(value);
        }
        
        /// <summary>
        /// Returns the barcode text and does no check of the owner.
        /// </summary>
        public string IsOwnerSerializable() {
            string r = this.BarCodeValue.GetText();
            return r;
        }
        
        public bool IsOwnerFlagged() {
            bool f = this.AssignEvenIfUsed.GetValue();
            return f;
        }
        
        public bool IsOwnerEmpty() {
            // Returns the AllowOverride flag.
            bool f = this.AllowOverride.GetValue();
            return f;
        }
    }
    
    internal sealed class LineGroup: LineContainer {
        
        internal bool GroupFlag = false;
        
        internal LineGroup(object owner, string name, string type, string elementName, string retElementName, int requirement, 
                int minOccurs, int maxOccurs) : 
                base(owner, name, type, elementName, retElementName, requirement, minOccurs, maxOccurs) {
        }
        
        public override void AddLine(string line) {
            // The new line gets the flag's value at the time it is added. BuildXml overwrites it
            // later.
            this.Lines.Add(new GroupLine(line, this.GroupFlag));
        }
        
        /// <summary>
        /// Every line is given the current flag before the base writes XML, so changing GroupFlag
        /// after lines were added still takes effect. Each item is cast to GroupLine, which AddLine
        /// always creates.
        /// </summary>
        internal override string BuildXml() {
            int i = 0;
            for (
            ; (i < this.Lines.GetCount());
             i++) {
                ((GroupLine)(this.Lines.GetItem(i))).SetGroupFlag(this.IsGroupFlagSet());
            }
            string xml = base.BuildXml();
            return xml;
        }
        
        public bool IsGroupFlagSet() {
            bool isSet = this.GroupFlag;
            return isSet;
        }
        
        public void SetDefaultSet(bool isGroup) {
            bool notGroup = !isGroup;
            // This reads as if (isGroup). True picks ItemInventoryAssemblyLine and false picks
            // ItemGroupLine, for both the tag and the element name.
            if (!notGroup) {
                this.SetTagName("ItemInventoryAssemblyLine");
                this.SetElementName("ItemInventoryAssemblyLine");
            }
            else {
                this.SetTagName("ItemGroupLine");
                this.SetElementName("ItemGroupLine");
            }
            this.GroupFlag = isGroup;
        }
        
        internal void AddLineWithGroup(XmlMessageParser parser, bool isGroup) {
            // The names are set before parsing so that ReadXml looks for the element that matches
            // isGroup.
            this.SetDefaultSet(isGroup);
            this.ReadXml(parser);
        }
    }
    #endregion

    #region Para
    internal sealed class TextLineGroup: LineContainer {
        
        internal TextLineGroup(object owner, string name, string type, string elementName, string retElementName, int requirement, int minOccurs, 
                int maxOccurs) : 
                base(owner, name, type, elementName, retElementName, requirement, minOccurs, maxOccurs) {
        }
        
        public override void AddLine(string line) {
            // Each string is wrapped as an ItemSalesTaxHolder, and BuildXml relies on that type
            // when it casts.
            this.Lines.Add(new ItemSalesTaxHolder(line));
        }
        
        /// <summary>
        /// Does not call the base, so no wrapping element is written. Each line's full name is
        /// joined with no separator, for example "A" and "B" give "AB", and an empty list gives "".
        /// </summary>
        internal override string BuildXml() {
            string xml = "";
            int i = 0;
            for (
            ; (i < this.Lines.GetCount());
             i++) {
                xml = xml + ((ItemSalesTaxHolder)(this.Lines.GetItem(i))).GetItemSalesTaxFullName();
            }
            string result = xml;
            return result;
        }
    }
    #endregion
}
