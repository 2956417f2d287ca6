/*
 * Represents one applied-to transaction line and builds its request fragment. The constructors
 * call g and, in the string form, kr. InitializeAppliedFields then creates eleven fields, lists
 * them in apb and empties rawXml. Callers either fill the fields through the setters or supply a
 * complete fragment with SetRawXml, and a non-empty rawXml overrides the fields in both IsPresent
 * and BuildRequestXml. In field mode, BuildRequestXml requires the transaction id, writes payment,
 * credit and discount data, and picks the My()/MQ() or MH()/Ma() wrapper according to K.
 */
using System;


namespace QuickBooksAdapter
{
    /// <summary>
    /// This is the AppliedToTransaction class.  It represents an AppliedToTxn complex type in a 2.0 QBXML parentType document.
    /// </summary>
    internal sealed class AppliedToTransaction : LineBase, System.ICloneable
    {
        private StringField txnId;
        
        private StringField txnType;
        
        private StringField refNumber;
        
        private StringField creditMemoId;
        
        private DollarAmountField balanceRemaining;
        
        private DollarAmountField amount;
        
        private DollarAmountField discountAmount;
        
        private DollarAmountField creditMemoAppliedAmount;
        
        private DollarAmountField paymentAmount;
        
        private DateField txnDate;
        
        private ReferenceField discountAccount;
        
        /// <summary>
        /// This holds the replacement fragment; empty means the line is built from its fields. It
        /// must not be null, because IsPresent and BuildRequestXml read its Length.
        /// </summary>
        private string rawXml;

        public AppliedToTransaction()
        {
            g("AppliedToTxn", 0, 1, 2);
        }
        
        public AppliedToTransaction(string xml)
        {
            g("AppliedToTxn", 0, 1, 2);
            kr(xml);
        }
        
        public object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
        
        public override string GetRetElementName()
        {
            string name = "AppliedToTxnRet";
            return name;
        }
        
        protected internal override void InitializeAppliedFields()
        {
            txnId = new StringField(
                (object)null, "", "Id", "TxnID", 0, 0, 2);
            paymentAmount = new DollarAmountField(
                (object)null, "", "PaymentAmount", "PaymentAmount", 1, 1, 2);
            creditMemoId = new StringField(
                (object)null, "", "CreditMemoId", "CreditTxnID", 1, 1, 2);
            creditMemoAppliedAmount = new DollarAmountField(
                (object)null, "", "CreditMemoAppliedAmount", "AppliedAmount", 1, 1, 2);
            discountAmount = new DollarAmountField(
                (object)null, "", "DiscountAmount", "DiscountAmount", 1, 1, 0);
            discountAccount = new ReferenceField(null, "", "DiscountAccount", "DiscountAccountRef", 1, 1, 0);
            txnType = new StringField(
                (object)null, "", "TransactionType", "TxnType", 2, 2, 0);
            txnDate = new DateField(
                (object)null, "", "TransactionDate", "TxnDate", 2, 2, 0);
            refNumber = new StringField(
                (object)null, "", "RefNumber", "RefNumber", 2, 2, 0);
            balanceRemaining = new DollarAmountField(
                (object)null, "", "BalanceRemaining", "BalanceRemaining", 2, 2, 0);
            amount = new DollarAmountField(
                (object)null, "", "Amount", "Amount", 2, 2, 0);

            // apc is reset before filling, so the eleven stores land at indexes 0 to 10 of the
            // newly sized array.
            apc = 0;
            apb = new FieldDescriptor[11];
            apb[apc++] = txnId;
            apb[apc++] = paymentAmount;
            apb[apc++] = creditMemoId;
            apb[apc++] = creditMemoAppliedAmount;
            apb[apc++] = discountAmount;
            apb[apc++] = discountAccount;
            apb[apc++] = txnType;
            apb[apc++] = txnDate;
            apb[apc++] = refNumber;
            apb[apc++] = balanceRemaining;
            apb[apc++] = amount;
            // Starting with an empty rawXml makes IsPresent and BuildRequestXml use the fields
            // until SetRawXml supplies text.
            rawXml = "";
        }
        
        internal override bool IsPresent()
        {
            bool present;
            // Any raw fragment counts as present even when no field is set; otherwise the base
            // class decides.
            if (rawXml.Length > 0)
            {
                present = true;
            }
            else
            {
                present = base.IsPresent();
            }
            return present;
        }
        
        internal override string BuildRequestXml()
        {
            ConnectionStringBuilder xml = new ConnectionStringBuilder();
            if (rawXml.Length > 0)
            {
                // The raw text is appended exactly as given, with no wrapper, no txnId check and
                // no credit memo validation.
                xml.aN(rawXml);
            }
            else
            {
                if (K == 1)
                {
                    xml.aN(this.My());
                }
                else
                {
                    xml.aN(this.MH());
                }
                // A line without a transaction id throws RequestException 201 whichever wrapper
                // was chosen, and the text built so far is discarded.
                if (!txnId.IsModified())
                {
                    throw new RequestException(201, "You must set a RefId for each AppliedTo line.");
                }
                xml.aN(txnId.ToXmlElement());
                // When K equals 1 and no payment amount is set, amount is used instead: its
                // GetValue is written inside a hand-built PaymentAmount element, and if amount is
                // unchanged too, nothing is written for payment. In every other case,
                // paymentAmount.g(K) supplies the output.
                if (K == 1 && !paymentAmount.HasChanged())
                {
                    if (amount.HasChanged())
                    {
                        xml.aN("<PaymentAmount>" + amount.GetValue() + "</PaymentAmount>");
                    }
                }
                else
                {
                    xml.aN(paymentAmount.g(K));
                }
                if (creditMemoId.IsModified() || creditMemoAppliedAmount.HasChanged())
                {
                    // Setting only one of the pair throws 201. For example, a credit memo id of
                    // "X" with no applied amount fails here, after the txnId check has passed.
                    if (!(creditMemoId.IsModified() && creditMemoAppliedAmount.HasChanged()))
                    {
                        throw new RequestException(201, "CreditMemoId and CreditMemoAppliedAmount must either both be present, or neither be present in an AppliedTo line.");
                    }
                    xml.aN("<SetCredit>");
                    xml.aN(creditMemoId.ToXmlElement());
                    xml.aN(creditMemoAppliedAmount.ToXml());
                    xml.aN("</SetCredit>");
                }
                // In field mode the discount amount and discount account are always appended
                // through g(K), with no pairing check between them.
                xml.aN(discountAmount.g(K));
                xml.aN(discountAccount.g(K));
                if (K == 1)
                {
                    xml.aN(MQ());
                }
                else
                {
                    xml.aN(Ma());
                }
            }
            return xml.g();
        }
        
        public string GetAmount()
        {
            // Dollar amounts are returned with GetText, and ids and text fields with GetValue.
            string value = amount.GetText();
            return value;
        }

        public string GetBalanceRemaining()
        {
            string value = balanceRemaining.GetText();
            return value;
        }

        public string GetCreditMemoAppliedAmount()
        {
            string value = this.creditMemoAppliedAmount.GetText();
            return value;
        }

        public string GetCreditMemoId()
        {
            string value = creditMemoId.GetValue();
            return value;
        }

        public string GetDiscountAccountListId()
        {
            string value = discountAccount.GetListId();
            return value;
        }

        public string GetDiscountAccountFullName()
        {
            string value = discountAccount.GetFullName();
            return value;
        }

        public string GetDiscountAmount()
        {
            string value = this.discountAmount.GetText();
            return value;
        }

        public string GetPaymentAmount()
        {
            string value = paymentAmount.GetText();
            return value;
        }

        public string GetTxnId()
        {
            string value = txnId.GetValue();
            return value;
        }

        public string GetRefNumber()
        {
            string value = refNumber.GetValue();
            return value;
        }

        public string GetTxnType()
        {
            string value = txnType.GetValue();
            return value;
        }

        public string GetTransactionDate()
        {
            string value = txnDate.GetValue();
            return value;
        }

        public void SetCreditMemoAppliedAmount(string value)
        {
            // The three dollar setters use ParseDollarAmount, while the two id setters go through
            // SetLimitedValue.
            this.creditMemoAppliedAmount.ParseDollarAmount(value);
        }

        public void SetCreditMemoId(string value)
        {
            creditMemoId.SetLimitedValue(value);
        }

        public void SetDiscountAccountListId(string value)
        {
            discountAccount.SetListId(value);
        }

        public void SetDiscountAccountFullName(string value)
        {
            discountAccount.SetFullName(value);
        }

        public void SetDiscountAmount(string value)
        {
            this.discountAmount.ParseDollarAmount(value);
        }

        public void SetPaymentAmount(string value)
        {
            paymentAmount.ParseDollarAmount(value);
        }

        public void SetTxnId(string value)
        {
            txnId.SetLimitedValue(value);
        }

        public void SetRawXml(string value)
        {
            // Any non-empty text switches the line to raw mode; storing "" switches it back to
            // field mode.
            rawXml = value;
        }
    }
}
