/*
 * Defines CreditCardTransaction, the shared base for credit-card charges and credits, plus
 * CreditCardChargeTransaction, which only names the type "CreditCardCharge". The abstract class's
 * constructor calls InitializeFields. That method sizes a 22-slot FieldTable, runs the base
 * initializer, creates the payee and card-account references, and fills every slot by explicit
 * index. PrimaryChildIndex and LineGroupIndex return 16 and 18, the slots of ExpenseLines and
 * ItemLines. ValidateModify demands version "6.0" or higher for a modify.
 */
namespace QbXmlRequests
{
    //////////////////////////////////////////////////////////////////////////////
    internal abstract class CreditCardTransaction : ItemLineTransaction
    {
        //---------------------------------------------------
        // Field declarations.
        //---------------------------------------------------
        internal ReferenceField PayeeRef;
        internal ReferenceField CardAccountRef;


            //---------------------------------------------------
            internal override int PrimaryChildIndex()
            {
                // Slot 16 holds base.ExpenseLines and slot 18 holds base.ItemLines in
                // InitializeFields, so these two numbers must move together with the table layout.
                int result = 16;
                return result;
            }


            //---------------------------------------------------
            internal override int LineGroupIndex()
            {
                int result = 18;
                return result;
            }


            //---------------------------------------------------
            protected internal override void InitializeFields()
            {
                // Unlike the check and bill initializers, the 22-slot table is allocated before
                // base.InitializeFields runs rather than after it.
                FieldTable = new RequestField[22];
                FieldTableCount = 22;

                base.InitializeFields();

                PayeeRef = new ReferenceField(this, "", "Payee", "PayeeEntityRef", 1, 1, 2);
                this.CardAccountRef = new ReferenceField(this, "", "Account", "AccountRef", 0, 1, 2);
                // TransactionDate and totalAmount are inherited fields, so the objects assigned
                // here replace whatever the base initializer put there.
                base.TransactionDate = new DateField((object)this, "", "TransactionDate", "TxnDate", 1, 1, 2);
                totalAmount = new AmountField((object)this, "", "Amount", "Amount", 2, 2, 0);

                // Slots are set by index, so the written order is free, but each of 0 to 21 must
                // be assigned exactly once. editSequence and ExchangeRateText are read through
                // this rather than base, but both name the same inherited members.
                FieldTable[0] = base.TxnId;
                FieldTable[4] = base.transactionNumber;
                FieldTable[6] = PayeeRef;
                FieldTable[5] = this.CardAccountRef;
                FieldTable[10] = base.refNumber;
                FieldTable[7] = base.TransactionDate;
                FieldTable[15] = base.ClearExpenseLines;
                FieldTable[16] = base.ExpenseLines;
                FieldTable[17] = base.ClearItemLines;
                FieldTable[18] = base.ItemLines;
                FieldTable[8] = base.totalAmount;
                FieldTable[9] = base.CurrencyRef;
                FieldTable[11] = base.memo;
                FieldTable[12] = base.IsTaxIncluded;
                FieldTable[13] = base.SalesTaxCodeRef;
                FieldTable[1] = base.timeCreated;
                FieldTable[2] = base.timeModified;
                FieldTable[3] = this.editSequence;
                FieldTable[19] = base.Tax1Total;
                FieldTable[20] = base.Tax2Total;
                FieldTable[21] = this.ExchangeRateText;
                FieldTable[14] = base.ExchangeRateDecimal;

            }


            //---------------------------------------------------
            public CreditCardTransaction(object context) :
                base(context)
            {

                // Both concrete subclasses rely on this call, since their constructors only pass
                // the context down.
                InitializeFields();

            }

        //-------------------------------------------------------
        protected internal override void ValidateModify()
        {
            bool supported = HasVersionAtLeast("6.0");
            if (!supported)
            {
                throw new QbRequestException(752, "QBXMLVersion must be 6.0 or higher to modify Credit Card transactions.");
            }
        }


        //------------------------------------------------------------------------
        // Exposed properties and methods.
        //------------------------------------------------------------------------


        //------------------------------------------------------------------------
#pragma warning disable 1591
        public string GetRefNumber()
        {
            string result = PayeeRef.GetFullName();
            return result;
        }

        public string IsIncludeLineItems()
        {
            string result = PayeeRef.GetListId();
            return result;
        }

        public string GetMemo()
        {
            string result = this.CardAccountRef.GetFullName();
            return result;
        }

        public string GetCardAccountListId()
        {
            string result = this.CardAccountRef.GetListId();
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

        public void SetCardAccountListId(string value)
        {
            this.CardAccountRef.SetListId(value);
        }

        public void SetCardAccountFullName(string value)
        {
            this.CardAccountRef.SetFullName(value);
        }


#pragma warning restore 1591

    }   // End of Subclass 


    //////////////////////////////////////////////////////////////////////////////
    internal sealed class CreditCardChargeTransaction : CreditCardTransaction
    {

            //---------------------------------------------------
            // Constructor.
            //--------------------------------------------------- 
            public CreditCardChargeTransaction(object owner, object context) :
                base(context)
            {
            }


            //---------------------------------------------------
            // Virtual method overrides.
            //---------------------------------------------------
            //---------------------------------------------------
            internal override string GetTypeName()
            {
                string result = "CreditCardCharge";
                return result;
            }

    }   // End of Subclass 
}
