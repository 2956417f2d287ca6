/*
 * Presents another result set through ForwardingAccessor and adds a column filter plus one value
 * converter per column. The constructor reads two connection options: a flag for hiding customer
 * data, and the "ignoretypeerrors" list that ParseColumnList turns into columnIndexes.
 * ContainsColumn answers questions against that list. Rewind drops the cached columns, readers and
 * indexes, so counts fall back to the inner set until they are rebuilt. BuildReaders needs columns
 * to be assigned first.
 */
using System;

namespace DataProvider {
    internal abstract class ColumnFilteringAccessor : ForwardingAccessor, IDataReader2, ZL {
        protected internal bool rewound;
        protected internal IDatabaseEx context;
        protected internal Logger typeInfo;
        protected internal ConnectionSettings5[] columns;
        protected internal ValueConverterBase[] readers;
        protected internal int[] columnIndexes;
        protected internal bool hideCustomerData;
        /// <summary>
        /// Any exception thrown while parsing the option is swallowed. columnIndexes then keeps
        /// whatever ParseColumnList had reached: null, or an array that was allocated but not
        /// filled.
        /// </summary>
        protected internal ColumnFilteringAccessor(IDatabaseEx fcd, ResultSet amd) : base(amd) {
            this.rewound=false;
            this.context=fcd;
            this.typeInfo=fcd.VD();
            this.hideCustomerData=this.context.GetBoolValue("HideCustomerDataInExceptions",false);
            try {
                ParseColumnList(fcd.GetConnectionOption("ignoretypeerrors"));
            }
            catch (System.Exception) {
            }
        }

        /// <summary>
        /// Clearing columns makes GetColumnCount forward to the inner set again, and GetColumns
        /// return null.
        /// </summary>
        public override void Rewind() {
            rewound=true;
            columns=null;
            readers=null;
            columnIndexes=null;
            base.Rewind();
        }

        public override ConnectionSettings5[] GetColumns() {
            return columns;
        }

        public override int GetColumnCount() {
            return columns!=null?columns.Length:base.GetColumnCount();
        }

        public virtual int GetDepth() {
            return inner is ZL?((ZL)inner).GetDepth():0;
        }

        /// <summary>
        /// This needs inner to be a ColumnFilteringAccessor, otherwise the cast throws.
        /// </summary>
        public override int GetCount() {
            return ((ColumnFilteringAccessor)inner).GetCount();
        }

        /// <summary>
        /// Each IDataReader2 member forwards only when inner implements that interface. Otherwise
        /// it returns false or 0, and SetOrdinalBase does nothing.
        /// </summary>
        public virtual bool HasColumn(int index) {
            return base.inner is IDataReader2?((IDataReader2)inner).HasColumn(index):false;
        }

        public virtual int GetOrdinalBase() {
            return base.inner is IDataReader2?((IDataReader2)inner).GetOrdinalBase():0;
        }

        public virtual void SetOrdinalBase(int intBufferProcessSize) {
            if (base.inner is IDataReader2) {
                ((IDataReader2)inner).SetOrdinalBase(intBufferProcessSize);
            }
        }

        public virtual int GetFieldCount() {
            return base.inner is IDataReader2?((IDataReader2)inner).GetFieldCount():0;
        }

        public virtual bool IsNullable() {
            return base.inner is IDataReader2?((IDataReader2)inner).IsNullable():false;
        }

        public virtual bool IsOpen() {
            return base.inner is IDataReader2?((IDataReader2)inner).IsOpen():false;
        }

        public virtual bool IsClosed() {
            return base.inner is IDataReader2?((IDataReader2)inner).IsClosed():false;
        }

        /// <summary>
        /// A null list or an empty one (as judged by StringUtil.vO) leaves columnIndexes null.
        /// Otherwise each comma-separated part is converted with DataTypeNames.K. A "*" part
        /// anywhere replaces the whole array with an empty one, so "a,*" gives an empty array.
        /// </summary>
        public void ParseColumnList(string columnList) {
            columnIndexes=null;
            if (StringUtil.vO(columnList)==false) {
                string[] parts = StringUtil.Ui(columnList,',');
                columnIndexes=new int[parts.Length];
                int i=0;
                while (i<parts.Length) {
                    string part = parts[i];
                    if (part.Equals("*")==true) {
                        columnIndexes=new int[0];
                        break;
                    }
                    columnIndexes[i]=DataTypeNames.K(part);
                    i++;
                }
            }
        }

        /// <summary>
        /// Null means no column matches and empty (from "*") means every column matches. Otherwise
        /// the column must appear in the list: with list [2,5], order 5 gives true and order 3
        /// gives false.
        /// </summary>
        protected internal bool ContainsColumn(int columnOrder) {
            if (columnIndexes==null) {
                return false;
            }
            if (columnIndexes.Length==0) {
                return true;
            }
            int[] indexes = columnIndexes;
            for (int i=0;i<indexes.Length;i++) {
                if (indexes[i]==columnOrder) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// One converter is built per column, in column order. Type codes 5, 6 and 17 get the
        /// date-time converter and every other code gets the numeric one.
        /// </summary>
        protected internal void BuildReaders() {
            int count = columns.Length;
            readers=new ValueConverterBase[count];
            int i=0;
            while (i<count) {
                ConnectionSettings5 column = columns[i];
                int typeCode = column.GetPort();
                switch (typeCode){
                    case 5:
                    case 6:
                    case 17: {
                        readers[i]=DateTimeValueConverter.Create(context,column);
                        break;
                    }
                    default: {
                        readers[i]=NumericValueConverter2.Create(context,column);
                        break;
                    }
                }
                i++;
            }
        }
    }
}
