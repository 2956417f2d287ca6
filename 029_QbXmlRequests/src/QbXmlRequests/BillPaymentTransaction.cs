/*
 * Models a bill payment that is either a check or a credit-card payment, chosen by paymentMethod
 * (0 or 1). InitializeFields appends nineteen field objects to FieldTable, records where
 * IsToBePrinted landed, and ends with SetPaymentMethod(0), so each new instance starts as a check.
 * Every later SetPaymentMethod call re-codes the bank-account, credit-card-account, RefNumber and
 * IsToBePrinted fields together. Add, ValidateModify and SetQbxmlVersion enforce the check and
 * version rules before the base class runs, and GetFieldMode overrides only the IsToBePrinted
 * slot. ResolveQueryValue and PropagateRequest route the applied-transaction list through the
 * reader and parser.
 */
namespace QbXmlRequests
{
    //////////////////////////////////////////////////////////////////////////////
    internal sealed class BillPaymentTransaction : TransactionBase2
    {

        //---------------------------------------------------
        // Field declarations.
        //---------------------------------------------------
        private StringField TxnId;
        private StringField timeCreated;
        private StringField timeModified;
        private StringField editSequence;
        private IntField transactionNumber;
        private ReferenceField PayeeEntityRef;
        private ReferenceField ApAccountRef;
        private DateField TransactionDate;
        private ReferenceField BankAccountRef;
        private ReferenceField CreditCardAccountRef;
        private AmountField Amount;
        private ReferenceField CurrencyRef;
        private BooleanField ToBePrinted;
        private StringField RefNumber;
        private StringField Memo;
        private DateItemList AppliedToTxns;
        private Address PayeeAddress;
        private Address AddressBlock;
        /// <summary>
        /// Holds the selected payment method. A value of 0 yields the type name BillPaymentCheck
        /// and any other stored value yields BillPaymentCreditCard. Only SetPaymentMethod writes
        /// it, and it accepts just 0 and 1.
        /// </summary>
        private int paymentMethod;
        /// <summary>
        /// Holds the slot of ToBePrinted in FieldTable, filled by InitializeFields (13 with the
        /// current append order). It stays -1 until then, which matches no real index in
        /// GetFieldMode.
        /// </summary>
        private int toBePrintedIndex = -1;

            //---------------------------------------------------
            public BillPaymentTransaction(object owner, object context) :
                base(context)
            {

                // An owner of any other type is ignored, and OwnerComponent keeps whatever the
                // base constructor left.
                if (owner is BillPaymentComponent)
                {
                    base.OwnerComponent = (BillPaymentComponent)owner;
                }

                InitializeFields();

            }

            //---------------------------------------------------
            internal override string GetTypeName()
            {
                // Example: after construction paymentMethod is 0, giving BillPaymentCheck; after
                // SetPaymentMethod(1) the result is BillPaymentCreditCard.
                string result = "BillPayment" + (GetPaymentMethod() == 0 ? "Check" : "CreditCard");
                return result;
            }


            //---------------------------------------------------
            internal override int PrimaryChildIndex()
            {
                // Returns -1 here and in LineGroupIndex, so no FieldTable slot is reported as the
                // primary child or line group, unlike the line-item transactions, which return
                // real slot numbers.
                int result = -1;
                return result;
            }


            //---------------------------------------------------
            internal override int LineGroupIndex()
            {
                int result = -1;
                return result;
            }


            //---------------------------------------------------
            protected internal override void InitializeFields()
            {
                // FieldTable gets 19 slots, one per field appended below. FieldTableCount is set
                // to 19 here but reset to 0 before the appends, which count it back up to 19.
                base.FieldTable = new RequestField[19];
                FieldTableCount = 19;
                TxnId = new StringField((object)this, "", "Id", "TxnID", 2, 0, 0);
                timeCreated = new StringField((object)this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
                timeModified = new StringField((object)this, "", "TimeModified", "TimeModified", 2, 2, 0);
                editSequence = new StringField((object)this, "", "EditSequence", "EditSequence", 2, 0, 0);
                transactionNumber = new IntField((object)this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
                PayeeEntityRef = new ReferenceField(this, "", "PayeeEntity", "PayeeEntityRef", 0, 2, 2);
                ApAccountRef = new ReferenceField(this, "", "APAccount", "APAccountRef", 1, 2, 2);
                TransactionDate = new DateField((object)this, "", "TxnDate", "TxnDate", 1, 1, 2);
                BankAccountRef = new ReferenceField(this, "", "BankAccount", "BankAccountRef", 0, 1, 0);
                CreditCardAccountRef = new ReferenceField(this, "", "CreditCardAccount", "CreditCardAccountRef", 0, 2, 2);
                Amount = new AmountField((object)this, "", "Amount", "Amount", 2, 1, 2);
                CurrencyRef = new ReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
                // ExchangeRateDecimal is not declared in this class, so this assigns a new object
                // into an inherited field.
                ExchangeRateDecimal = new RateField((object)this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
                ToBePrinted = new BooleanField(this, false, "IsToBePrinted", "IsToBePrinted", 1, 3, 2);
                RefNumber = new StringField((object)this, "", "RefNumber", "RefNumber", 1, 1, 2);
                Memo = new StringField((object)this, "", "Memo", "Memo", 1, 1, 2);
                PayeeAddress = new Address((object)this, "", "Address", "Address", 2, 2, 0);
                AddressBlock = new Address((object)this, "", "AddressBlock", "AddressBlock", 2, 2, 0);
                AppliedToTxns = new DateItemList(this, "AppliedToTxn", "", "AppliedToTxnRet", "", 0, 1, 2);

                // Only AddressBlock is switched to block format; PayeeAddress keeps the default
                // format.
                AddressBlock.SetBlockFormat(true);

                // These two fields are marked with a minimum version of "8.0", higher than the
                // "2.0" the class itself requires in SetQbxmlVersion.
                ExchangeRateDecimal.SetMinVersion("8.0");
                CurrencyRef.SetMinVersion("8.0");

                CurrencyRef.MarkValidated();


                // The append order fixes each field's index, and GetFieldMode depends on it
                // through toBePrintedIndex. Because inserting or moving an append before
                // ToBePrinted shifts that index, it is captured right after the ToBePrinted append
                // instead of being a fixed number.
                FieldTableCount = 0;
                base.FieldTable[FieldTableCount++] = TxnId;
                base.FieldTable[FieldTableCount++] = timeCreated;
                base.FieldTable[FieldTableCount++] = timeModified;
                base.FieldTable[FieldTableCount++] = editSequence;
                base.FieldTable[FieldTableCount++] = transactionNumber;
                base.FieldTable[FieldTableCount++] = PayeeEntityRef;
                base.FieldTable[FieldTableCount++] = ApAccountRef;
                base.FieldTable[FieldTableCount++] = TransactionDate;
                base.FieldTable[FieldTableCount++] = BankAccountRef;
                base.FieldTable[FieldTableCount++] = CreditCardAccountRef;
                base.FieldTable[FieldTableCount++] = Amount;
                base.FieldTable[FieldTableCount++] = CurrencyRef;
                base.FieldTable[FieldTableCount++] = ExchangeRateDecimal;
                base.FieldTable[FieldTableCount++] = ToBePrinted;
                // After an append, FieldTableCount is one past the slot just written, so
                // subtracting 1 gives ToBePrinted's slot. Fourteen appends have been made so far,
                // so the slot is 13.
                toBePrintedIndex = FieldTableCount - 1;
                base.FieldTable[FieldTableCount++] = RefNumber;
                base.FieldTable[FieldTableCount++] = Memo;
                base.FieldTable[FieldTableCount++] = AppliedToTxns;
                base.FieldTable[FieldTableCount++] = PayeeAddress;
                base.FieldTable[FieldTableCount++] = AddressBlock;

                // This call must come after all fields exist, because SetPaymentMethod calls
                // SetValueCode on four of them. It also sets paymentMethod to 0, making a new
                // instance a check payment.
                SetPaymentMethod(0);

            }


        //-------------------------------------------------------
        protected internal override void ValidateModify()
        {
            // The version is checked before the payment method, so a request that fails both tests
            // reports 752 rather than 421.
            bool supported = base.HasVersionAtLeast("6.0");
            if (!supported)
            {
                throw new QbRequestException(752, "QBXMLVersion must be 6.0 or higher to modify BillPayments.");
            }

            supported = (GetPaymentMethod() == 0);
            if (!supported)
            {
                throw new QbRequestException(421, "Updates are only allowed for the 'Check' PaymentMethod.");
            }
        }

        //------------------------------------------------------------------------
        public override void SetQbxmlVersion(string version)
        {
            // The exception is thrown before base.SetQbxmlVersion runs, so a rejected version
            // never reaches the base class.
            bool supported = QbxmlMessage.IsVersionAtLeast(version, "2.0");
            if (!supported)
            {
                throw new QbRequestException(752, "The BillPayment component requires that QBXMLVersion be 2.0 or higher.");
            }
            base.SetQbxmlVersion(version);
        }

        //------------------------------------------------------------------------
        public override void Add()
        {
            // Only check payments (method 0) need IsToBePrinted or RefNumber; for a credit-card
            // payment this test is skipped and base.Add runs directly. Example: method 0 with
            // neither field set throws 201, and base.Add is never called.
            bool valid = !(GetPaymentMethod() == 0);
            if (!valid)
            {
                valid = ToBePrinted.HasAnyValue() || RefNumber.HasAnyValue();
                if (!valid)
                {
                    throw new QbRequestException(201, "You must set IsToBePrinted or RefNumber when adding Bill Payment Check transactions.");
                }
            }

            base.Add();
        }

        //------------------------------------------------------------------------
        protected internal override int GetFieldMode(int index, int operation)
        {
            int mode;
            // Only the IsToBePrinted slot is special-cased; every other index defers to the base
            // mode.
            bool otherField = !(index == toBePrintedIndex);
            if (!otherField)
            {
                // For IsToBePrinted, mode 2 is returned only when operation is 1 and RefNumber
                // already has a value, and every other case gives mode 1. Example: operation 1
                // with RefNumber "1001" gives 2, operation 1 with an empty RefNumber gives 1, and
                // any other operation gives 1.
                otherField = (operation != 1 || !RefNumber.HasAnyValue());
                if (!otherField)
                {
                    mode = 2;
                }
                else
                {
                    mode = 1;
                }
            }
            else
            {
                mode = base.GetFieldMode(index, operation);
            }

            return mode;
        }


        //------------------------------------------------------------------------
        // Exposed properties and methods.
        //------------------------------------------------------------------------


        //------------------------------------------------------------------------
#pragma warning disable 1591
        public int GetPaymentMethod()
        {
            int result = paymentMethod;
            return result;
        }

        public string GetTxnId()
        {
            string result = TxnId.GetValue();
            return result;
        }

        public string GetApAccountListId()
        {
            string result = ApAccountRef.GetListId();
            return result;
        }

        public string GetApAccountFullName()
        {
            string result = ApAccountRef.GetFullName();
            return result;
        }

        public string GetBankAccountListId()
        {
            string result = BankAccountRef.GetListId();
            return result;
        }

        public string GetBankAccountFullName()
        {
            string result = BankAccountRef.GetFullName();
            return result;
        }

        public string IsIncludeLinkedTxns()
        {
            string result = CreditCardAccountRef.GetListId();
            return result;
        }

        public string GetCreditCardAccountFullName()
        {
            string result = CreditCardAccountRef.GetFullName();
            return result;
        }

        public bool IsToBePrinted()
        {
            bool result = ToBePrinted.GetBoolValue();
            return result;
        }

        public string GetMemo()
        {
            string result = Memo.GetValue();
            return result;
        }

        public string IsIncludeLineItems()
        {
            string result = PayeeEntityRef.GetListId();
            return result;
        }

        public string GetPayeeFullName()
        {
            string result = PayeeEntityRef.GetFullName();
            return result;
        }

        public string GetRefNumber()
        {
            string result = RefNumber.GetValue();
            return result;
        }

        public string GetTransactionDate()
        {
            string result = TransactionDate.GetValue();
            return result;
        }

        public string GetAmount()
        {
            string result = Amount.GetAmountText();
            return result;
        }

        public string GetAddress()
        {
            string result = PayeeAddress.GetAddressText();
            return result;
        }

        //------------------------------------------------------------------------
        public void SetApAccountFullName(string value)
        {
            ApAccountRef.SetFullName(value);
        }

        public void SetApAccountListId(string value)
        {
            ApAccountRef.SetListId(value);
        }

        public void SetBankAccountFullName(string value)
        {
            BankAccountRef.SetFullName(value);
        }

        public void SetBankAccountListId(string value)
        {
            BankAccountRef.SetListId(value);
        }

        public void SetCreditCardAccountFullName(string value)
        {
            CreditCardAccountRef.SetFullName(value);
        }

        public void SetCreditCardAccountListId(string value)
        {
            CreditCardAccountRef.SetListId(value);
        }

        public void SetToBePrinted(bool value)
        {
            // For a check payment, RefNumber is written back through SetValue with its own raw
            // value after the flag changes. For a credit-card payment only the flag is set.
            ToBePrinted.SetBoolValue(value);
            bool notCheck = !(paymentMethod == 0);
            if (!notCheck)
            {
                RefNumber.SetValue(RefNumber.GetRawValue());
            }
        }

        public void SetMemo(string value)
        {
            Memo.SetUserValue(value);
        }

        public void SetPayeeFullName(string value)
        {
            PayeeEntityRef.SetFullName(value);
        }

        public void SetPayeeListId(string value)
        {
            PayeeEntityRef.SetListId(value);
        }

        public void SetRefNumber(string value)
        {
            RefNumber.SetUserValue(value);
            bool notCheck = !(paymentMethod == 0);
            if (!notCheck)
            {
                ToBePrinted.IsOwnerFlagged();
            }
        }

        public void SetTransactionDate(string value)
        {
            TransactionDate.SetUserValue(value);
        }


        //------------------------------------------------------------------------
        public void SetPaymentMethod(int method)
        {
            // Input is validated before anything changes: any value other than 0 or 1 throws 104,
            // with no SetValueCode call made and paymentMethod left unchanged.
            int selected = method;
            switch (selected)
            {
                // Methods 0 and 1 give BankAccountRef and CreditCardAccountRef opposite codes (0
                // and 2 swapped), and RefNumber and ToBePrinted also get different codes per
                // method. Switching methods therefore re-codes all four fields together.
                case 0:
                    {
                        BankAccountRef.SetValueCode(0);
                        CreditCardAccountRef.SetValueCode(2);
                        RefNumber.SetValueCode(1);
                        ToBePrinted.SetValueCode(1);
                    };
                    break;
                case 1:
                    {
                        BankAccountRef.SetValueCode(2);
                        CreditCardAccountRef.SetValueCode(0);
                        RefNumber.SetValueCode(0);
                        ToBePrinted.SetValueCode(2);
                    };
                    break;
                default:
                    throw new QbRequestException(104, "Invalid value for PaymentMethod.");
            }

            // The method is stored only after the switch succeeds, so GetTypeName, Add,
            // ValidateModify and the two check-aware setters see the new value.
            paymentMethod = method;
        }

        //------------------------------------------------------------------------
        public ObjectList GetAppliedToTxns()
        {
            ObjectList result = AppliedToTxns.GetAdditionalNoteCount();
            return result;
        }

        //------------------------------------------------------------------------
        protected internal override void PropagateRequest(XmlMessageParser parser)
        {
            // The applied-transaction list reads from the parser first, and then the base class
            // receives the same parser.
            AppliedToTxns.ReadXml(parser);
            base.PropagateRequest(parser);
        }

        //------------------------------------------------------------------------
        protected internal override string ResolveQueryValue(ConfigReader reader)
        {
            int index;
            AppliedToTxn appliedTxn;
            string result;

            // Only the AppliedToAggregate name is handled here; any other field name goes to the
            // base class.
            bool check = !reader.IsField("AppliedToAggregate");
            if (!check)
            {
                //--------------------------------------------------
                index = reader.GetIndex();
                check = (index >= 0 && !(index > AppliedToTxns.GetAdditionalNoteCount().Size()));
                if (!check)
                {
                    result = "";

                }
                else
                {
                    //--------------------------------------------------
                    appliedTxn = (AppliedToTxn)AppliedToTxns.GetAdditionalNoteCount().ItemAt(index);

                    // When the reader is reading, the entry's GetSafeXml text is returned.
                    // Otherwise the reader's value replaces the entry's XML through SetRawXml, and
                    // an empty string is returned.
                    check = !reader.IsRead();
                    if (!check)
                    {
                        result = appliedTxn.GetSafeXml();

                    }
                    else
                    {
                        appliedTxn.SetRawXml(reader.GetValue());
                        result = "";
                    }
                }

                return result;
            }
            else
            {
                //--------------------------------------------------
                result = base.ResolveQueryValue(reader);
                return result;
            }
        }


#pragma warning restore 1591

    }   // End of Subclass
}
