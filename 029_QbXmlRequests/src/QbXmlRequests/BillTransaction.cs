/*
 * Defines the bill request, a vendor transaction that adds a due date, a terms reference, a
 * link-to-transaction ID and a paid flag to the inherited fields. InitializeFields first runs the
 * base initializer, then replaces FieldTable with a 27-slot table whose slots are filled by
 * explicit index. Because of that, the written order of the assignments does not matter, but each
 * index must be used exactly once. PrimaryChildIndex and LineGroupIndex report slots 20 and 22 of
 * that table. ValidateModify requires version "3.0" or higher before a modify.
 */
namespace QbXmlRequests
{
    internal sealed class BillTransaction : VendorTransaction
    {

        //---------------------------------------------------
        // Field declarations.
        //---------------------------------------------------
        internal DateField DueDate;
        internal ReferenceField TermsRef;
        internal StringField LinkToTxnId;
        internal BooleanField IsPaid;


            //---------------------------------------------------
            internal override string GetTypeName()
            {
                string result = "Bill";
                return result;
            }


            //---------------------------------------------------
            internal override int PrimaryChildIndex()
            {
                // Slot 20 holds base.ExpenseLines in InitializeFields, so changing the table
                // layout means updating this number too.
                int result = 20;
                return result;
            }


            //---------------------------------------------------
            internal override int LineGroupIndex()
            {
                // Slot 22 holds base.ItemLines; like PrimaryChildIndex, this number must track the
                // layout in InitializeFields.
                int result = 22;
                return result;
            }


            //---------------------------------------------------
            protected internal override void InitializeFields()
            {
                // The base initializer runs first because the table below reads inherited fields
                // such as TxnId, VendorRef and ItemLines that this class does not create. After
                // that, the base's FieldTable is replaced by a new array.
                base.InitializeFields();

                // The table has 27 slots, indices 0 to 26, and every index is assigned exactly
                // once below, though not in written order (for example 7 before 6, and 18 before
                // 11). A missed index would leave a null slot.
                base.FieldTable = new RequestField[27];
                FieldTableCount = 27;
                this.DueDate = new DateField((object)this, "", "DueDate", "DueDate", 1, 1, 2);
                // totalAmount, IsTaxIncluded, SalesTaxCodeRef and ChildLines are inherited fields.
                // Assigning them here, after the base initializer has run, replaces whatever
                // objects the base put there.
                totalAmount = new AmountField((object)this, "", "Amount", "AmountDue", 2, 2, 0);
                LinkToTxnId = new StringField((object)this, "", "LinkToTxnID", "LinkToTxnID", 1, 2, 2);
                this.TermsRef = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
                IsPaid = new BooleanField(this, false, "IsPaid", "IsPaid", 2, 2, 0);
                IsTaxIncluded = new BooleanField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
                base.SalesTaxCodeRef = new ReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
                ChildLines = new TextItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);

                // LinkToTxnID is marked with a minimum version of "4.0", above the "3.0" that a
                // modify needs.
                this.LinkToTxnId.SetMinVersion("4.0");

                this.LinkToTxnId.MarkValidated();

                base.FieldTable[0] = base.TxnId;
                base.FieldTable[1] = base.timeCreated;
                base.FieldTable[2] = base.timeModified;
                base.FieldTable[3] = base.editSequence;
                base.FieldTable[4] = base.transactionNumber;
                base.FieldTable[5] = base.VendorRef;
                base.FieldTable[7] = base.TransactionDate;
                base.FieldTable[6] = base.ApAccountRef;
                base.FieldTable[8] = this.DueDate;
                base.FieldTable[9] = base.totalAmount;
                base.FieldTable[10] = base.CurrencyRef;
                base.FieldTable[18] = this.LinkToTxnId;
                base.FieldTable[11] = base.refNumber;
                base.FieldTable[12] = this.TermsRef;
                base.FieldTable[13] = base.memo;
                base.FieldTable[14] = base.IsTaxIncluded;
                base.FieldTable[15] = base.SalesTaxCodeRef;
                base.FieldTable[19] = base.ClearExpenseLines;
                base.FieldTable[20] = base.ExpenseLines;
                base.FieldTable[21] = base.ClearItemLines;
                base.FieldTable[22] = base.ItemLines;
                base.FieldTable[23] = base.ChildLines;
                base.FieldTable[17] = this.IsPaid;
                base.FieldTable[24] = base.Tax1Total;
                base.FieldTable[25] = base.Tax2Total;
                base.FieldTable[26] = this.ExchangeRateText;
                base.FieldTable[16] = base.ExchangeRateDecimal;

            }

            //---------------------------------------------------
            public BillTransaction(object owner, object context) :
                base(context)
            {

                // Any other owner type leaves OwnerComponent unchanged.
                if (owner is BillComponent)
                {
                    base.OwnerComponent = (BillComponent)owner;
                }

                InitializeFields();

            }

        //-------------------------------------------------------
        protected internal override void ValidateModify()
        {
            // A version below "3.0" throws 752, so the modify goes no further.
            bool supported = base.HasVersionAtLeast("3.0");
            if (!supported)
            {
                throw new QbRequestException(752, "QBXMLVersion must be 3.0 or higher to modify invoices.");
            }
        }


        //------------------------------------------------------------------------
        // Exposed properties and methods.
        //------------------------------------------------------------------------


        //------------------------------------------------------------------------
#pragma warning disable 1591
        public string GetTxnId()
        {
            string result = this.DueDate.GetValue();
            return result;
        }

        public string GetTermsListId()
        {
            string result = this.TermsRef.GetListId();
            return result;
        }

        public string GetTransactionDate()
        {
            string result = this.TermsRef.GetFullName();
            return result;
        }

        public bool GetIsPaid()
        {
            bool result = IsPaid.GetBoolValue();
            return result;
        }

        public string IsIncludeLineItems()
        {
            string result = LinkToTxnId.GetValue();
            return result;
        }

        //------------------------------------------------------------------------
        public ObjectList GetLinkedTxns()
        {
            // Reads the list behind base.ChildLines, which is the LinkedTxn list placed in slot
            // 23.
            ObjectList result = base.ChildLines.GetAdditionalNoteCount();
            return result;
        }

        //------------------------------------------------------------------------

        public void SetVendorListId(string value)
        {
            this.DueDate.AssignValue(value);
        }

        public void SetApAccountListId(string value)
        {
            this.TermsRef.SetFullName(value);
        }

        public void SetTermsListId(string value)
        {
            this.TermsRef.SetListId(value);
        }

        public void SetLinkToTxnId(string value)
        {
            LinkToTxnId.AssignValue(value);
        }

#pragma warning restore 1591

    }   // End of Subclass
}
