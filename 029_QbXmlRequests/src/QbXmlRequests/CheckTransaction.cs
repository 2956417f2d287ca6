/*
 * Defines the check request, an item-line transaction with a payee, a bank account, a payee
 * address, a print flag, tax fields and an ApplyCheckToTxn group. InitializeFields runs the base
 * initializer, then builds a 25-slot FieldTable filled by explicit index. ExpenseLines sits at
 * slot 19 and ItemLines at slot 21, as PrimaryChildIndex and LineGroupIndex report.
 * ResolveQueryValue maps the ApplyCheckToTxnId and ApplyCheckToTxnAmount names onto the group's
 * TxnID and Amount children, reading or writing depending on the reader. It passes every other
 * name to the base class.
 */
namespace QbXmlRequests
{
    //////////////////////////////////////////////////////////////////////////////
    internal sealed class CheckTransaction : ItemLineTransaction
    {

        //---------------------------------------------------
        // Field declarations.
        //---------------------------------------------------
        internal ReferenceField PayeeRef;
        internal ReferenceField BankAccountRef;
        internal Address PayeeAddress;
        internal BooleanField ToBePrinted;
        internal BooleanField CheckIsTaxIncluded;
        internal ReferenceField CheckSalesTaxCodeRef;
        internal ApplyCheckToTxnGroup ApplyCheckToTxn;


            //---------------------------------------------------
            internal override string GetTypeName()
            {
                string result = "Check";
                return result;
            }


            //---------------------------------------------------
            internal override int PrimaryChildIndex()
            {
                // Must match the slot of base.ExpenseLines in InitializeFields (19).
                int result = 19;
                return result;
            }


            //---------------------------------------------------
            internal override int LineGroupIndex()
            {
                // Must match the slot of base.ItemLines in InitializeFields (21).
                int result = 21;
                return result;
            }


            //---------------------------------------------------
            protected internal override void InitializeFields()
            {

                // The base initializer runs before the new table is allocated, because the slots
                // below read inherited fields such as TxnId and CurrencyRef that this class does
                // not create.
                base.InitializeFields();

                // The table has 25 slots, indices 0 to 24, each assigned once below but not in
                // written order. An unassigned index would stay null.
                base.FieldTable = new RequestField[25];
                FieldTableCount = 25;

                PayeeRef = new ReferenceField(this, "", "Payee", "PayeeEntityRef", 1, 1, 2);
                BankAccountRef = new ReferenceField(this, "", "Account", "AccountRef", 0, 1, 2);
                // totalAmount and TransactionDate are inherited fields, so the new objects
                // assigned here overwrite whatever base.InitializeFields put there.
                totalAmount = new AmountField((object)this, "", "Amount", "Amount", 2, 2, 0);
                PayeeAddress = new Address((object)this, "", "Address", "Address", 1, 1, 2);
                ToBePrinted = new BooleanField(this, false, "IsToBePrinted", "IsToBePrinted", 1, 1, 2);
                TransactionDate = new DateField((object)this, "", "TransactionDate", "TxnDate", 0, 1, 2);
                CheckSalesTaxCodeRef = new ReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
                CheckIsTaxIncluded = new BooleanField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
                ApplyCheckToTxn = new ApplyCheckToTxnGroup(this, "ApplyCheckToTxn", "ApplyCheckToTxn", 1, 1, 2);

                // The two tax fields require "6.0", matching the modify minimum in ValidateModify.
                // The group requires "7.0", the same value ApplyCheckToTxnGroup sets on itself in
                // its constructor.
                CheckIsTaxIncluded.SetMinVersion("6.0");
                CheckSalesTaxCodeRef.SetMinVersion("6.0");
                ApplyCheckToTxn.SetMinVersion("7.0");

                ((RequestField)PayeeAddress).MarkValidated();
                // PayeeAddress, the two tax fields and the group are marked validated; PayeeRef,
                // BankAccountRef and ToBePrinted are not.
                CheckSalesTaxCodeRef.MarkValidated();
                CheckIsTaxIncluded.MarkValidated();
                ApplyCheckToTxn.MarkValidated();

                base.FieldTable[0] = TxnId;
                base.FieldTable[1] = timeCreated;
                base.FieldTable[2] = timeModified;
                base.FieldTable[3] = editSequence;
                base.FieldTable[4] = transactionNumber;
                base.FieldTable[6] = PayeeRef;
                base.FieldTable[8] = TransactionDate;
                base.FieldTable[5] = BankAccountRef;
                base.FieldTable[9] = totalAmount;
                base.FieldTable[10] = CurrencyRef;
                base.FieldTable[18] = ClearExpenseLines;
                base.FieldTable[19] = base.ExpenseLines;
                base.FieldTable[20] = base.ClearItemLines;
                base.FieldTable[21] = base.ItemLines;
                base.FieldTable[12] = PayeeAddress;
                base.FieldTable[11] = memo;
                base.FieldTable[7] = refNumber;
                base.FieldTable[14] = CheckIsTaxIncluded;
                base.FieldTable[15] = CheckSalesTaxCodeRef;
                base.FieldTable[13] = ToBePrinted;
                base.FieldTable[22] = Tax1Total;
                base.FieldTable[23] = Tax2Total;
                base.FieldTable[24] = ExchangeRateText;
                base.FieldTable[16] = ExchangeRateDecimal;
                // The whole ApplyCheckToTxn group occupies one slot, 17. Its TxnID and Amount
                // children live in the group's own Fields array rather than in this table.
                base.FieldTable[17] = ApplyCheckToTxn;
            }


        //-------------------------------------------------------
        protected internal override void ValidateModify()
        {
            bool supported = HasVersionAtLeast("6.0");
            if (!supported)
            {
                throw new QbRequestException(752, "QBXMLVersion must be 6.0 or higher to modify Checks.");
            }
        }


            //---------------------------------------------------
            // Constructor.
            //--------------------------------------------------- 
            public CheckTransaction(object owner, object context) :
                base(context)
            {

                // Any other owner type leaves OwnerComponent unchanged.
                if (owner is CheckComponent)
                {
                    OwnerComponent = (CheckComponent)owner;
                }

                InitializeFields();

            }


        //------------------------------------------------------------------------
        // Exposed properties and methods.
        //------------------------------------------------------------------------


        //------------------------------------------------------------------------
#pragma warning disable 1591
        public string IsIncludeLineItems()
        {
            string result = PayeeRef.GetFullName();
            return result;
        }

        public string GetPayeeListId()
        {
            string result = PayeeRef.GetListId();
            return result;
        }

        public string GetBankAccountFullName()
        {
            string result = BankAccountRef.GetFullName();
            return result;
        }

        public string GetBankAccountListId()
        {
            string result = BankAccountRef.GetListId();
            return result;
        }

        public string GetPayeeAddress()
        {
            string result = PayeeAddress.GetAddressText();
            return result;
        }

        public bool IsToBePrinted()
        {
            bool result = ToBePrinted.GetBoolValue();
            return result;
        }



        //------------------------------------------------------------------------
        public void SetPayeeListId(string value)
        {
            PayeeRef.SetListId(value);
        }

        public void SetPayeeFullName(string value)
        {
            PayeeRef.SetFullName(value);
        }

        public void SetBankAccountListId(string value)
        {
            BankAccountRef.SetListId(value);
        }

        public void SetBankAccountFullName(string value)
        {
            BankAccountRef.SetFullName(value);
        }

        public void SetPayeeAddress(string value)
        {
            // Sets the whole address from one text value through SetAddressText; GetPayeeAddress
            // reads it back through GetAddressText.
            PayeeAddress.SetAddressText(value);
        }

        public void SetToBePrinted(bool value)
        {
            ToBePrinted.SetBoolValue(value);
        }


#pragma warning restore 1591

        //------------------------------------------------------------------------
        protected internal override string ResolveQueryValue(ConfigReader reader)
        {
            string result;

            // ApplyCheckToTxnId is tested before ApplyCheckToTxnAmount, and a name matching
            // neither goes to base.ResolveQueryValue.
            bool check = !reader.IsField("ApplyCheckToTxnId");
            if (!check)
            {
                //--------------------------------------------------
                check = !reader.IsRead();
                // When the reader is reading, the result comes from
                // ApplyCheckToTxn.SetExtraVersion with an empty name. Otherwise the reader's value
                // is stored into the group's TxnID child by name, and an empty string is returned.
                if (!check)
                {
                    result = ApplyCheckToTxn.SetExtraVersion("");
                }
                else
                {
                    ApplyCheckToTxn.SetValueByName("TxnID", reader.GetValue());
                    result = "";
                }
            }
            else
            {
                check = !reader.IsField("ApplyCheckToTxnAmount");
                if (!check)
                {
                    // The amount follows the same pattern: a read returns
                    // SetExtraVersion("Amount"), and a write stores the reader's value into the
                    // group's Amount child and returns an empty string.
                    check = !reader.IsRead();
                    if (!check)
                    {
                        result = ApplyCheckToTxn.SetExtraVersion("Amount");
                    }
                    else
                    {
                        ApplyCheckToTxn.SetValueByName("Amount", reader.GetValue());
                        result = "";
                    }
                }
                else
                {
                    result = base.ResolveQueryValue(reader);
                }
            }

            return result;
        }

    }   // End of Subclass 
}
