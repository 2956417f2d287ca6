/*
 * Holds one linked transaction as six typed fields, which InitializeFields creates and registers
 * in apb and plain getters return. Both constructors make the same g call, and the string
 * constructor then passes its argument to kr.
 */
#pragma warning disable 0114, 0108, 0162, 0219
namespace QuickBooksAdapter {
    using System;
    using System.Windows.Forms;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;

    internal sealed class LinkedTransaction:LineBase, System.ICloneable {
        internal StringField TxnId;
        internal StringField TxnType;

        internal DateField TxnDate;

        internal StringField RefNumber;

        internal StringField LinkType;

        internal DollarAmountField Amount;

        public LinkedTransaction() : base() {
            g("LinkedTxn",1,1,2);
        }

        public LinkedTransaction(string e) : base() {
            g("LinkedTxn",1,1,2);
            kr(e);
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone and the original share the same field objects.
        /// </summary>
        public object Clone() {
            object e= MemberwiseClone();
            return e;
        }

        /// <summary>
        /// Calls the base first, then registers the six fields in apb in a fixed order. apc counts
        /// up to 6, the array's length, so adding a field also means enlarging the array.
        /// </summary>
        protected internal override void InitializeFields() {
            base.InitializeFields();
            TxnId = new StringField((object)null,"","TxnId","TxnID",2,2,0);
            TxnType = new StringField((object)null,"","TxnType","TxnType",2,2,0);
            TxnDate = new DateField((object)null,"","TxnDate","TxnDate",2,2,0);
            this.RefNumber = new StringField((object)null,"","RefNumber","RefNumber",2,2,0);
            LinkType = new StringField((object)null,"","LinkType","LinkType",2,2,0);
            Amount = new DollarAmountField((object)null,"","Amount","Amount",2,2,0);
            apc=0;
            apb = new FieldDescriptor[6];
            FieldDescriptor[] p = apb;int e;
            apc =(e = apc)+1;
            p[e] = TxnId;
            FieldDescriptor[] pa = apb;apc =(e = apc)+1;
                pa[e] = TxnType;
            FieldDescriptor[] pc = apb;apc =(e = apc)+1;
                pc[e] = TxnDate;
            FieldDescriptor[] pf = apb;apc =(e = apc)+1;
                pf[e] = this.RefNumber;
            FieldDescriptor[] ph = apb;apc =(e = apc)+1;
                ph[e] = LinkType;
            FieldDescriptor[] pk = apb;apc =(e = apc)+1;
                pk[e] = Amount;
        }

        public string GetTxnId() {
            string e=TxnId.GetValue();
            return e;
        }

        public string GetTxnType() {
            string e=TxnType.GetValue();
            return e;
        }

        public string GetTxnDate() {
            string e=TxnDate.GetValue();
            return e;
        }

        public string GetRefNumber() {
            string e=this.RefNumber.GetValue();
            return e;
        }

        public string GetLinkType() {
            string e=LinkType.GetValue();
            return e;
        }

        /// <summary>
        /// Amount is read with GetText; it is the only getter here that does not call GetValue.
        /// </summary>
        public string GetAmount() {
            string e=Amount.GetText();
            return e;
        }
    }
}
