using System;

namespace DataProvider {
    internal sealed class XmlPathCursor : PathCursorBase {
        private int lookupMode;
        private SslRenegotiationGuard reader;
        public XmlPathCursor(ResultSet amIn, int intRes, CsvDialect bxrID) : base(amIn, intRes, bxrID) {
            this.lookupMode = TableFunctionRewriter2.GetFlagsArgument(bxrID);
        }

        private bool UsesTableLookup() {
            return this.lookupMode==1||this.lookupMode==0;
        }

        private bool UsesPathLookup() {
            return this.lookupMode==2||this.lookupMode==0;
        }

        /// <summary>
        /// The reader's entries are scanned in order, and the U value of the first entry whose d
        /// value matches the name under StringUtil.tN is returned; no match gives null.
        /// </summary>
        private string FindTableName(string columnFolderName) {
            int i = 0;
            while (i<reader.s()) {
                if (StringUtil.tN(columnFolderName,reader.d(i))==true) {
                    return (reader.U(i));
                }
                i=i+1;
            }
            return (null);
        }

        protected internal override string NormalizePattern(string strOrig) {
            return StringUtil.vO(strOrig)?"/*/*":strOrig;
        }

        protected internal override void ResetReader(bool boRestart) {
            if (boRestart==true) {
                reader=null;
            }
        }

        /// <summary>
        /// Unlike the JSON cursor, this passes nLevelsUp unchanged, so the first match is tried
        /// with index 1.
        /// </summary>
        protected internal override bool MatchesAt(string strColumnFolderName,int nLevelsUp) {
            return (reader!=null)&&(reader.T(FormatIndexed(strColumnFolderName,nLevelsUp,true)));
        }

        protected internal override string ReadValue(string strCol) {
            return (reader.T(strCol)==true?reader.T():null);
        }

        protected internal override int CountNodes() {
            return reader.j();
        }

        protected internal override string GetNodeName(int nLevel) {
            return reader.H(nLevel);
        }

        /// <summary>
        /// A root path ending in "]" already names a single match, so canAdvance is false and no
        /// further matches are tried. pathPending is always false here.
        /// </summary>
        protected internal override bool[] StartReading(string strRes,string strTableName) {
            reader=new SslRenegotiationGuard();
            reader.r(true);
            reader.x(strRes);
            reader.H();
            bool endsWithIndex = strTableName.Trim().EndsWith("]");
            return new bool[]{!endsWithIndex,false};
        }

        protected internal override string ResolveName(string strName) {
            string str;
            if (reader==null) {
                return (null);
            }
            str=null;
            if (UsesTableLookup()==true) {
                str=FindTableName(strName);
            }
            if (StringUtil.vO(str)&&UsesPathLookup()==true) {
                str=base.ResolveName(strName);
            }
            return (str);
        }
    }
}
