/*
 * Vendor credit transaction built on VendorTransactionBase. OnReset, run from the constructor
 * after the base constructor, lays out the 23 fields in request order and adds the credit amount
 * and linked transaction fields. It also marks the tax and exchange rate fields as needing version
 * 8.0. BuildFieldXml requires at least one line, and RejectUpdate blocks modification below
 * version 8.0.
 */
namespace QuickBooksAdapter
{
    internal sealed class VendorCredit : VendorTransactionBase
    {
        internal override string EntityTag() => 
            "VendorCredit";

        /// <summary>
        /// Matches the lineHolder slot in the Fields array built by OnReset, so a layout change
        /// must keep the two in step.
        /// </summary>
        internal override int GetFirstLineIndex() => 
            16;

        /// <summary>
        /// Matches the ItemLines slot, 18, in the Fields array built by OnReset.
        /// </summary>
        internal override int GetSecondLineIndex() => 
            18;

        protected internal override void OnReset()
        {
            base.OnReset();
            // The array is sized before filling. Slots 15 to 18 are assigned out of order, but
            // every slot from 0 to 22 receives a field.
            base.Fields = new FieldDescriptor[0x17];
            this.FieldCount = 0x17;
            this.AmountDue = new DollarAmountField(this, "", "Amount", "CreditAmount", 2, 2, 0);
            this.LinkedTxn = new TextItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
            this.IsTaxIncluded.SetMinVersion("8.0");
            this.SalesTaxCode.SetMinVersion("8.0");
            this.ExchangeRate.SetMinVersion("8.0");
            base.Fields[0] = this.Id;
            base.Fields[1] = this.TimeCreated;
            base.Fields[2] = this.TimeModified;
            base.Fields[3] = this.EditSequence;
            base.Fields[4] = this.TxnNumber;
            base.Fields[5] = this.Vendor;
            base.Fields[6] = this.ApAccount;
            base.Fields[7] = this.TxnDate;
            base.Fields[8] = this.AmountDue;
            base.Fields[9] = this.Currency;
            base.Fields[10] = this.RefNumber;
            base.Fields[11] = this.Memo;
            base.Fields[12] = this.IsTaxIncluded;
            base.Fields[13] = this.SalesTaxCode;
            base.Fields[14] = this.ExchangeRate;
            base.Fields[0x11] = this.ClearItemLinesFlag;
            base.Fields[0x12] = this.ItemLines;
            base.Fields[15] = this.ClearExpenseLinesFlag;
            base.Fields[0x10] = this.lineHolder;
            base.Fields[0x13] = this.LinkedTxn;
            base.Fields[20] = this.TaxRate;
            base.Fields[0x15] = this.ExchangeRateSource;
            base.Fields[0x16] = this.ExchangeRateTarget;
        }

        public VendorCredit(object callback, object session) : base(session)
        {
            // A callback of any other type is ignored.
            if (callback is SessionCallback)
            {
                this.Callback = (SessionCallback) callback;
            }
            this.OnReset();
        }

        protected internal override string BuildFieldXml(int requestMode)
        {
            // Fails unless ItemLines or lineHolder has at least one line; when requestMode is 1,
            // no lines are needed.
            if (((this.ItemLines.GetLines() == null) || (this.ItemLines.GetLines().GetCount() == 0)) && (((this.lineHolder.GetLines() == null) || (this.lineHolder.GetLines().GetCount() == 0)) && (requestMode != 1)))
            {
                throw new RequestException(0x3e7, "You must include Items or Expenses in a Vendor Credit.");
            }
            return base.BuildFieldXml(requestMode);
        }

        public ItemList GetLinkedTxn() => 
            this.LinkedTxn.GetLines();

        protected internal override void RejectUpdate()
        {
            if (!base.CheckVersion("8.0"))
            {
                throw new RequestException(0x2f0, "QBXMLVersion must be 8.0 or higher to modify Vendor Credits.");
            }
        }
    }
}
