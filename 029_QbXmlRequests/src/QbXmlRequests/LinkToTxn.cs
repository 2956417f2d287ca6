/*
 * Groups a TxnID and a TxnLineID string field inside a fixed LinkToTxn element. HasAnyValue is
 * true when either field has a value, so the group counts as present even with only one ID set.
 * The getters and setters read and write the two fields' text, and MarkValidated returns the
 * TxnLineID text.
 */
namespace QbXmlRequests
{
    internal sealed class LinkToTxn : FieldGroup
    {
        public LinkToTxn(object owner, string prefix, string name, int mode, int category, int flags) : base(owner, prefix, name, mode, category, flags)
        {
            this.txnId = new StringField(owner, "", "TxnId", "TxnID", 0, 2, 1);
            this.txnLineId = new StringField(owner, "", "TxnLineId", "TxnLineID", 0, 2, 1);
            this.FieldCount = 2;
            base.Fields = new RequestField[2];
            base.Fields[0] = this.txnId;
            base.Fields[1] = this.txnLineId;
        }
        internal override bool HasAnyValue()
        {
            bool result = this.txnId.HasAnyValue() || this.txnLineId.HasAnyValue();
            return result;
        }
        public override string OpenTag()
        {
            string result = "<LinkToTxn>";
            return result;
        }
        public override string CloseTag()
        {
            string result = "</LinkToTxn>";
            return result;
        }
        public string GetTxnId()
        {
            string result = this.txnId.t();
            return result;
        }
        public string MarkValidated()
        {
            string result = this.txnLineId.t();
            return result;
        }
        public void SetTxnId(string value)
        {
            this.txnId.U(value);
        }
        public void SetTxnLineId(string value)
        {
            this.txnLineId.U(value);
        }
        private StringField txnId;
        private StringField txnLineId;
    }
}
