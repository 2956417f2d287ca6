/*
 * Holds one line group of a transaction (line id, group reference, quantity, unit of measure,
 * description, total and nested lines) and converts it to and from request XML. GroupType (0–6) is
 * the shared state: SetRequestMode, the Mod tag helpers and the line serialization all switch on
 * it. FromXml fills the fields from the parsed element, derives GroupType from the element's name,
 * and only then hands the parser to the nested line list. CreateRequestXml writes a modify element
 * whose tags follow GroupType. ReadSpecialField answers line-level keys against one line chosen by
 * index and passes other keys to the base class.
 */
#pragma warning disable 0114, 0108, 0162, 0219
namespace QuickBooksAdapter {
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Data.Common;
    using System.Data.SqlClient;

    internal sealed class ItemGroupLine3:QbRequestBase {
        internal ReferenceField ItemGroupRef;
        internal DecimalField Quantity;
        /// <summary>
        /// Nested lines; SetRequestMode switches their tag names so they match the group kind.
        /// </summary>
        internal ReceivedItemLineList ItemLines;

        /// <summary>
        /// Line kind: 0 item, 1 credit memo, 2 estimate, 3 invoice, 4 purchase order, 5 sales
        /// order, 6 sales receipt.
        /// </summary>
        internal int GroupType = 0;
        /// <summary>
        /// CreateRequestXml writes this value into TxnLineID on every call, even when it is empty.
        /// </summary>
        internal string TxnLineId = "";

        internal string Description = "";
        /// <summary>
        /// OnReset clears it, and inside this class IsExtendedLocale is the only thing that reads
        /// it back.
        /// </summary>
        internal bool HasChanges = false;

        /// <summary>
        /// Only a TotalAmount node in FromXml fills this, and CreateRequestXml never writes it out.
        /// </summary>
        internal string TotalAmount = "";

        /// <summary>
        /// When empty, CreateRequestXml leaves out the UnitOfMeasure element.
        /// </summary>
        internal string UnitOfMeasure = "";

        /// <summary>
        /// The first argument is not used; only the second reaches the base constructor.
        /// </summary>
        public ItemGroupLine3(object aa,object ab):base(ab) {
            ResetCollections();
        }

        /// <summary>
        /// Builds new field objects instead of clearing the old ones, so references taken before a
        /// reset still point at the old instances. GroupType goes back to 0, the plain item-line
        /// kind.
        /// </summary>
        protected internal override void OnReset() {
            Quantity = new DecimalField((object)this,"","Quantity","Quantity",1,1,2);
            ItemGroupRef = new ReferenceField(this,"","ItemGroupRef","ItemGroupRef",1,1,2);
            // The initial tag names (ItemLine, ItemLineRet) match what SetRequestMode(0) would
            // set.
            ItemLines = new ReceivedItemLineList(this,"ItemLine","ItemLineGroup","ItemLineRet","ItemLineGroupRet",1,1,2);
            HasChanges = false;

            GroupType = 0;

            this.Description = "";

            TxnLineId = "";

            TotalAmount = "";


            UnitOfMeasure = "";

        }

        /// <summary>
        /// All five tag overrides return empty strings. The tags this type writes come from
        /// GetModOpenTag and GetModCloseTag inside CreateRequestXml.
        /// </summary>
        internal override string DeleteCloseTag() {
            string aa= "";
            return aa;
        }

        internal override string DeleteOpenTag() {
            string aa= "";
            return aa;
        }

        internal override string GetOpenTag() {
            string aa= "";
            return aa;
        }

        internal override string GetCloseTag() {
            string aa= "";
            return aa;
        }

        internal override string EntityTag() {
            string aa= "";
            return aa;
        }

        /// <summary>
        /// Stores its argument as ItemGroupRef's ListId; HasSessionTickets reads it back.
        /// </summary>
        public void HasXPathMatch(string aa) {
            ItemGroupRef.SetListId(aa);
        }

        /// <summary>
        /// Stores its argument as ItemGroupRef's FullName; RejectWebExport reads it back.
        /// </summary>
        public void HandleResponse(string aa) {
            ItemGroupRef.SetFullName(aa);
        }

        public void SetQuantity(string aa) {
            Quantity.Assign(aa);
        }

        public void SetTxnLineId(string aa) {
            TxnLineId = aa;
        }

        /// <summary>
        /// Description is kept only in memory; CreateRequestXml does not write it.
        /// </summary>
        public void SetDescription(string aa) {
            this.Description = aa;
        }

        /// <summary>
        /// Accepts 0 through 6 only. Any other value throws RequestException 104 and leaves both
        /// GroupType and the line tags unchanged. A valid value also retags ItemLines: for example,
        /// 3 sets its current value to InvoiceLineRet and passes InvoiceLine to ItemLines.g.
        /// </summary>
        public void SetRequestMode(int aa) {
            bool e=aa>=0 && aa<7;
            if(!e) {
                throw new RequestException(104,"Invalid value for GroupType.");
            }
            GroupType = aa;
            switch(GroupType) {
                case 4:
                    ItemLines.SetCurrentValue("PurchaseOrderLineRet");
                    ItemLines.g("PurchaseOrderLine");
                    break;
                case 2:
                    ItemLines.SetCurrentValue("EstimateLineRet");
                    ItemLines.g("EstimateLine");
                    break;
                case 5:
                    ItemLines.SetCurrentValue("SalesOrderLineRet");
                    ItemLines.g("SalesOrderLine");
                    break;
                case 6:
                    ItemLines.SetCurrentValue("SalesReceiptLineRet");
                    ItemLines.g("SalesReceiptLine");
                    break;
                case 3:
                    ItemLines.SetCurrentValue("InvoiceLineRet");
                    ItemLines.g("InvoiceLine");
                    break;
                case 1:
                    ItemLines.SetCurrentValue("CreditMemoLineRet");
                    ItemLines.g("CreditMemoLine");
                    break;
                // Reached only for 0, because the range check above rejects everything outside
                // 0–6.
                default:
                    ItemLines.SetCurrentValue("ItemLineRet");
                    ItemLines.g("ItemLine");
                    break;
            }
        }

        /// <summary>
        /// Sets UnitOfMeasure; a non-empty value makes CreateRequestXml add a UnitOfMeasure
        /// element.
        /// </summary>
        public void NavigateTo(string aa) {
            UnitOfMeasure = aa;
        }

        /// <summary>
        /// Returns the ListId set by HasXPathMatch or parsed from ItemGroupRef in FromXml.
        /// </summary>
        public string HasSessionTickets() {
            string e=ItemGroupRef.GetListId();
            return e;
        }

        public string RejectWebExport() {
            string e=ItemGroupRef.GetFullName();
            return e;
        }

        /// <summary>
        /// Returns the TxnLineId set by SetTxnLineId or by a TxnLineID node in FromXml.
        /// </summary>
        public string BuildAddRequestClose() {
            string e=TxnLineId;
            return e;
        }

        public int GetGroupType() {
            int e=GroupType;
            return e;
        }

        public bool IsExtendedLocale() {
            bool e=HasChanges;
            return e;
        }

        /// <summary>
        /// Returns TotalAmount; it stays empty unless FromXml met a TotalAmount node.
        /// </summary>
        public string IsExporting() {
            string e=TotalAmount;
            return e;
        }

        public ItemList GetItemLines() {
            ItemList e=ItemLines.GetLines();
            return e;
        }

        /// <summary>
        /// Maps GroupType to the opening tag of the modify element. GetModCloseTag must use the
        /// same mapping so the element stays balanced; for example, 4 gives
        /// PurchaseOrderLineGroupMod on both sides.
        /// </summary>
        private string GetModOpenTag() {
            string aa;
            switch(GetGroupType()) {
                case 4:
                    aa="<PurchaseOrderLineGroupMod>";
                    break;
                case 2:
                    aa="<EstimateLineGroupMod>";
                    break;
                case 5:
                    aa="<SalesOrderLineGroupMod>";
                    break;
                case 6:
                    aa="<SalesReceiptLineGroupMod>";
                    break;
                case 3:
                    aa="<InvoiceLineGroupMod>";
                    break;
                case 1:
                    aa="<CreditMemoLineGroupMod>";
                    break;
                default:
                    aa="<ItemGroupLineMod>";
                    break;
            }
            return aa;
        }

        private string GetModCloseTag() {
            string aa;
            switch(GetGroupType()) {
                case 4:
                    aa="</PurchaseOrderLineGroupMod>";
                    break;
                case 2:
                    aa="</EstimateLineGroupMod>";
                    break;
                case 5:
                    aa="</SalesOrderLineGroupMod>";
                    break;
                case 6:
                    aa="</SalesReceiptLineGroupMod>";
                    break;
                case 3:
                    aa="</InvoiceLineGroupMod>";
                    break;
                case 1:
                    aa="</CreditMemoLineGroupMod>";
                    break;
                default:
                    aa="</ItemGroupLineMod>";
                    break;
            }
            return aa;
        }

        /// <summary>
        /// Builds the modify element as one string in a fixed order: open tag, TxnLineID,
        /// ItemGroupRef, optional Quantity, optional UnitOfMeasure, optional lines, close tag.
        /// Values are joined exactly as stored.
        /// </summary>
        public string CreateRequestXml() {
            string aa="";
            aa=aa+GetModOpenTag();
            aa=aa+"<TxnLineID>"+TxnLineId+"</TxnLineID>";
            aa=aa+ItemGroupRef.ToXmlElement();
            // Quantity is written when it is modified or its aov flag is set. When both are false
            // it is left out.
            bool e=!Quantity.IsModified() && !Quantity.aov;
            if(!e) {
                aa=aa+Quantity.ToXmlElement();
            }
            e=UnitOfMeasure.Length>0;
            if(e) {
                aa=aa+"<UnitOfMeasure>"+UnitOfMeasure+"</UnitOfMeasure>";
            }
            // Lines are written only when the list is not empty.
            e=!ItemLines.IsEmptyList();
            if(!e) {
                QbXmlParser ab= new QbXmlParser();
                ab.Sy(true);
                // The Dummy wrapper gives the line elements from ItemLines.h(1) a single root, so
                // the text parses as one XML document.
                ab.SI("<Dummy>"+ItemLines.h(1)+"</Dummy>");
                // The parsed lines go to a new collection built with the group's Mod tag name, and
                // that collection's h(1) output is appended. For GroupType 3 this is an
                // ElementGroup tagged InvoiceLineMod. Types 1, 3 and 6 share ElementGroup and
                // differ only by tag.
                switch(GetGroupType()) {
                    case 4:
                        PurchaseOrderLineList ac = new PurchaseOrderLineList(this,"PurchaseOrderLine","","PurchaseOrderLineMod","",1,1,2);
                        ac.l(ab);
                        aa=aa+ac.h(1);
                        break;
                    case 2:
                        EstimateLineCollection ad = new EstimateLineCollection(this,"EstimateLine","","EstimateLineMod","",1,1,2);
                        ad.l(ab);
                        aa=aa+ad.h(1);
                        break;
                    case 5:
                        EntryCollection ae = new EntryCollection(this,"SalesOrderLine","","SalesOrderLineMod","",1,1,2);
                        ae.l(ab);
                        aa=aa+ae.h(1);
                        break;
                    case 6:
                        ElementGroup af = new ElementGroup(this,"SalesReceiptLine","","SalesReceiptLineMod","",1,1,2);
                        af.l(ab);
                        aa=aa+af.h(1);
                        break;
                    case 3:
                        ElementGroup ag = new ElementGroup(this,"InvoiceLine","","InvoiceLineMod","",1,1,2);
                        ag.l(ab);
                        aa=aa+ag.h(1);
                        break;
                    case 1:
                        ElementGroup ah = new ElementGroup(this,"CreditMemoLine","","CreditMemoLineMod","",1,1,2);
                        ah.l(ab);
                        aa=aa+ah.h(1);
                        break;
                    default:
                        ValueItemList ai = new ValueItemList(this,"ItemLine","","ItemLineMod","",1,1,2);
                        ai.l(ab);
                        aa=aa+ai.h(1);
                        break;
                }
            }
            aa=aa+GetModCloseTag();
            string aj= aa;
            return aj;
        }

        /// <summary>
        /// Parses aa, then walks the node list that ac.m() returns. Nodes named TxnLineID,
        /// Quantity, UnitOfMeasure, TotalAmount, Desc and ItemGroupRef go to their fields by exact,
        /// case-sensitive name; nodes with any other name are skipped. Fields with no matching node
        /// keep their earlier values.
        /// </summary>
        public void FromXml(string aa) {
            QbXmlParser ab= new QbXmlParser();
            ab.Sy(true);
            ab.SI(aa);
            ab.Sn("/[1]");
            XmlNode ac= ab.bby;
            string ad= ac.u();
            ItemList ae= ac.m();
            bool ai;
            int af=0, te=ae.v();
            while(af<te) {
                XmlNode ag= (XmlNode)ae.v(af);
                string ah= ag.u();
                ai= !ah.Equals("TxnLineID");
                if(!ai) {
                    SetTxnLineId(ag.J());
                }else{
                    ai= !ah.Equals("Quantity");
                    if(!ai) {
                        Quantity.ParseValue(ag.J());
                    }else{
                        ai= !ah.Equals("UnitOfMeasure");
                        if(!ai) {
                            UnitOfMeasure=ag.J();
                        }else{
                            ai= !ah.Equals("TotalAmount");
                            if(!ai) {
                                TotalAmount=ag.J();
                            }else{
                                ai= !ah.Equals("Desc");
                                if(!ai) {
                                    SetDescription(ag.J());
                                }else{
                                    ai= !ah.Equals("ItemGroupRef");
                                    if(!ai) {
                                        // Unlike the other fields, ItemGroupRef parses what the
                                        // parser's GetAlternateName returns for the node, not
                                        // ag.J().
                                        ItemGroupRef.ParseValue(ab.GetAlternateName(ag));
                                    }
                                }
                            }
                        }
                    }
                }
                af++;
            }
            // This runs once after the loop, whether or not a Quantity node was present.
            Quantity.f(false);
            // GroupType comes from the prefix of ad; for example, InvoiceLineGroupRet starts with
            // InvoiceLineGroup and selects 3. No prefix begins another, so the order of the tests
            // does not change the result. Any other name falls back to 0.
            ai= !ad.StartsWith("PurchaseOrderLineGroup");
            if(!ai) {
                SetRequestMode(4);
            }else{
                ai= !ad.StartsWith("EstimateLineGroup");
                if(!ai) {
                    SetRequestMode(2);
                }else{
                    ai= !ad.StartsWith("SalesOrderLineGroup");
                    if(!ai) {
                        SetRequestMode(5);
                    }else{
                        ai= !ad.StartsWith("SalesReceiptLineGroup");
                        if(!ai) {
                            SetRequestMode(6);
                        }else{
                            ai= !ad.StartsWith("InvoiceLineGroup");
                            if(!ai) {
                                SetRequestMode(3);
                            }else{
                                ai= !ad.StartsWith("CreditMemoLineGroup");
                                if(!ai) {
                                    SetRequestMode(1);
                                }else{
                                    SetRequestMode(0);
                                }
                            }
                        }
                    }
                }
            }
            // Runs after SetRequestMode, so ItemLines already carries this group's tag names when
            // it receives the parser.
            ItemLines.l(ab);
        }

        /// <summary>
        /// Resolves line-level keys against the line at index aa.c(); most keys accept both an
        /// ItemLine… and a LineItems… spelling. For the inventory-site, serial and lot keys, aa.m()
        /// true returns the line's value, while false passes aa.d() to the line and returns "". For
        /// these keys and the part-number and received-quantity keys, an index outside 0 to count-1
        /// returns "" and touches no line. Keys not matched here go to the base implementation.
        /// </summary>
        protected internal override string ReadSpecialField(ConnectionOptions aa) {
            int ab;
            ItemLine ac;
            PurchaseOrderLineItem ad;
            string e;
            // InvoicedAmount matches only under the LineItems. spelling and only when aa.m() is
            // true. With aa.m() false, the key falls through every later test to the base call.
            bool af= !aa.i("LineItems.InvoicedAmount") || !aa.m();
            if(!af) {
                // The line is cast to ReceivedItemLine here, while the other keys cast to
                // ItemLine.
                e=((ReceivedItemLine)ItemLines.GetLines().v(aa.c())).GetInvoicedAmount();
            }else{
                // Site name: the read side returns GetInventorySiteRefId, and the write side calls
                // SetPartNumber.
                af= !aa.i("ItemLineInventorySiteName") && !aa.i("LineItems.InventorySiteName");
                if(!af) {
                    ab=aa.c();
                    af=ab >= 0 && ab<ItemLines.GetLines().v();
                    if(!af) {
                        e="";
                    }else{
                        ac=(ItemLine)ItemLines.GetLines().v(ab);
                        af=!aa.m();
                        if(!af) {
                            e=ac.GetInventorySiteRefId();
                        }else{
                            ac.SetPartNumber(aa.d());
                            e="";
                        }
                    }
                }else{
                    // Site id: the read side returns GetInventorySiteRefName, and the write side
                    // goes through ac.u.
                    af= !aa.i("ItemLineInventorySiteId") && !aa.i("LineItems.InventorySiteId");
                    if(!af) {
                        ab=aa.c();
                        af=ab >= 0 && ab<ItemLines.GetLines().v();
                        if(!af) {
                            e="";
                        }else{
                            ac=(ItemLine)ItemLines.GetLines().v(ab);
                            af=!aa.m();
                            if(!af) {
                                e=ac.GetInventorySiteRefName();
                            }else{
                                ac.u(aa.d());
                                e="";
                            }
                        }
                    }else{
                        // Location name: the read side returns ac.t(), and the write side calls
                        // SetMarkupRate.
                        af= !aa.i("ItemLineInventorySiteLocationName") && !aa.i("LineItems.InventorySiteLocationName");
                        if(!af) {
                            ab=aa.c();
                            af=ab >= 0 && ab<ItemLines.GetLines().v();
                            if(!af) {
                                e="";
                            }else{
                                ac=(ItemLine)ItemLines.GetLines().v(ab);
                                af=!aa.m();
                                if(!af) {
                                    e=ac.t();
                                }else{
                                    ac.SetMarkupRate(aa.d());
                                    e="";
                                }
                            }
                        }else{
                            // Location id: the read side returns GetPartNumber, and the write side
                            // goes through ac.i.
                            af= !aa.i("ItemLineInventorySiteLocationId") && !aa.i("LineItems.InventorySiteLocationId");
                            if(!af) {
                                ab=aa.c();
                                af=ab >= 0 && ab<ItemLines.GetLines().v();
                                if(!af) {
                                    e="";
                                }else{
                                    ac=(ItemLine)ItemLines.GetLines().v(ab);
                                    af=!aa.m();
                                    if(!af) {
                                        e=ac.GetPartNumber();
                                    }else{
                                        ac.i(aa.d());
                                        e="";
                                    }
                                }
                            }else{
                                // Serial number: the read side returns ac.sm(), and the write side
                                // goes through ac.dC.
                                af= !aa.i("ItemLineSerialNumber") && !aa.i("LineItems.SerialNumber");
                                if(!af) {
                                    ab=aa.c();
                                    af=ab >= 0 && ab<ItemLines.GetLines().v();
                                    if(!af) {
                                        e="";
                                    }else{
                                        ac=(ItemLine)ItemLines.GetLines().v(ab);
                                        af=!aa.m();
                                        if(!af) {
                                            e=ac.sm();
                                        }else{
                                            ac.dC(aa.d());
                                            e="";
                                        }
                                    }
                                }else{
                                    // Lot number: the read side returns ac.sA(), and the write
                                    // side goes through ac.dM.
                                    af= !aa.i("ItemLineLotNumber") && !aa.i("LineItems.LotNumber");
                                    if(!af) {
                                        ab=aa.c();
                                        af=ab >= 0 && ab<ItemLines.GetLines().v();
                                        if(!af) {
                                            e="";
                                        }else{
                                            ac=(ItemLine)ItemLines.GetLines().v(ab);
                                            af=!aa.m();
                                            if(!af) {
                                                e=ac.sA();
                                            }else{
                                                ac.dM(aa.d());
                                                e="";
                                            }
                                        }
                                    }else{
                                        // Because && binds tighter than ||, this matches only when
                                        // either spelling is present and aa.m() is true. Part
                                        // number can only be read; with aa.m() false the key falls
                                        // through to the ReceivedQuantity test and then to the
                                        // base.
                                        af= !aa.i("ItemLinePartNumber") && !aa.i("LineItems.PartNumber") || !aa.m();
                                        if(!af) {
                                            ab=aa.c();
                                            af=ab >= 0 && ab<ItemLines.GetLines().v();
                                            if(!af) {
                                                e="";
                                            }else{
                                                // Wraps ac.u()'s result in a new
                                                // PurchaseOrderLineItem and reads its part number;
                                                // nothing is stored back on the line.
                                                ad=new PurchaseOrderLineItem(((ItemLine)ItemLines.GetLines().v(ab)).u());
                                                e=ad.GetPartNumber();
                                            }
                                        }else{
                                            // Same precedence as the part-number test: received
                                            // quantity matches only when aa.m() is true.
                                            af= !aa.i("ItemLineReceivedQuantity") && !aa.i("LineItems.ReceivedQuantity") || !aa.m();
                                            if(!af) {
                                                ab=aa.c();
                                                af=ab >= 0 && ab<ItemLines.GetLines().v();
                                                if(!af) {
                                                    e="";
                                                }else{
                                                    ad=new PurchaseOrderLineItem(((ItemLine)ItemLines.GetLines().v(ab)).u());
                                                    e=ad.GetReceivedQuantity();
                                                }
                                            } else {
                                                e=base.ReadSpecialField(aa);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return e;
        }
    }
}
