/*
 * Walks the matches of a root path inside a document held as text in one column of the source row;
 * subclasses supply the parsing. On the first TryMoveNext, StartRow reads the column and calls
 * StartReading. Each MoveNextCore then advances to the next match. For each match,
 * CountOccurrences counts the child names that equal a column label and occur more than once.
 * AdvanceOccurrences steps through every combination of those repeats before moving on, and
 * ResolveName adds the current index to repeated names.
 */
using System;

namespace DataProvider {
    internal abstract class PathCursorBase : LineRow {
        private ResultSet source;
        private CsvDialect tableFunction;
        private int occurrenceLevel;
        private string rootPath;
        private int pathColumnIndex;
        private bool started;
        private bool finished;
        private bool canAdvance;
        private bool pathPending;
        private ItemList2<ColumnSpec3> columnSpecs;
        /// <summary>
        /// These slots hold the same int[] objects as nameCounts, so advancing a counter here
        /// changes the index ResolveName uses.
        /// </summary>
        private object[] occurrenceCounters;
        /// <summary>
        /// Maps a lowercased node name to {current occurrence, starting at 1; total occurrences}.
        /// </summary>
        private ConnectionProperties<string,int[]> nameCounts = new ConnectionProperties<string,int[]>();

        protected internal PathCursorBase(ResultSet amIn, int intRes, CsvDialect bxrID) {
            this.source = amIn;
            this.pathColumnIndex = intRes;
            rootPath = NormalizePattern(TableFunctionRewriter2.GetRootPathArgument(bxrID));
            tableFunction = bxrID;
            started = false;
            columnSpecs = bxrID.j();
        }

        protected internal abstract string NormalizePattern(string strOrig);

        protected internal abstract bool[] StartReading(string strRes,string strTableName);

        protected internal abstract void ResetReader(bool boRestart);

        protected internal abstract string ReadValue(string strFolderName);

        protected internal abstract bool MatchesAt(string strColumnFolderName,int nLevelsUp);

        protected internal abstract int CountNodes();

        protected internal abstract string GetNodeName(int nLevel);

        /// <summary>
        /// This works like an odometer and returns false while the cursor stays on the same match
        /// with a new combination. For totals 2 and 3, starting at [1,2] and [1,3], the first call
        /// gives [2,2]. The next call overflows to 1 and carries into [2,3]. Once every counter is
        /// spent, it either finishes (canAdvance false) or moves to the next match.
        /// </summary>
        private bool AdvanceOccurrences(int index) {
            if (occurrenceCounters==null) {
                occurrenceLevel++;
                return true;
            }
            if (index>=occurrenceCounters.Length) {
                occurrenceCounters=null;
                if (canAdvance==false) {
                    finished=true;
                    return false;
                }
                occurrenceLevel++;
                return true;
            }
            int[] counter = (int[])occurrenceCounters[index];
            int total = counter[1];
            int current = counter[0];
            current++;
            if (current<=total) {
                counter[0]=current;
                return false;
            }
            counter[0]=1;
            return AdvanceOccurrences(index+1);
        }

        /// <summary>
        /// A negative column index means no rows at all. An empty value skips parsing but sets
        /// pathPending, so exactly one row is reported when the root path finds nothing.
        /// </summary>
        private bool StartRow() {
            if (pathColumnIndex<0) {
                return false;
            }
            occurrenceLevel=0;
            started=true;
            string value = ((string)(source.GetRawValue(pathColumnIndex)));
            if (StringUtil.vO(value)) {
                this.pathPending=true;
                return true;
            }
            bool[] flags = StartReading(value,this.rootPath);
            this.canAdvance=flags[0];
            pathPending=flags[1];
            return true;
        }

        /// <summary>
        /// Only names equal to a column label are counted. Child nodes "item", "item" and "name",
        /// with a label "item" only, give item → [1,2].
        /// </summary>
        private void CountOccurrences() {
            nameCounts.Clear();
            int count = GetNodeCount();
            int i=0;
            while (i<count) {
                string name = GetNodeNameAt(i).ToLower();
                if (name!=null) {
                    name=name.ToLower();
                }
                bool found = false;
                foreach (ColumnSpec3 spec in columnSpecs) {
                    if (StringUtil.tA(spec.Label,name)==true) {
                        found=true;
                        break;
                    }
                }
                if (found==true) {
                    int[] counter;
                    if (nameCounts.ContainsKey(name)==false) {
                        counter=new int[2];
                        counter[0]=1;
                    }
                    else 
                    {
                        counter=nameCounts.j(name);
                    }
                    counter[1]=counter[1]+1;
                    nameCounts.I(name,counter);
                }
                i++;
            }
            occurrenceCounters=new object[nameCounts.F()];
            int n=0;
            foreach (string key in nameCounts.W()) {
                occurrenceCounters[n]=nameCounts.j(key);
                n++;
            }
        }

        /// <summary>
        /// ("a", 2, true) gives "a[2]", and with false the string is returned unchanged.
        /// </summary>
        protected internal string FormatIndexed(string str,int index,bool indexed) {
            return indexed==false?str:(str+"["+index+"]");
        }

        /// <summary>
        /// When the path does not match, one pending row may still be reported before the end. Any
        /// exception from the reader ends the rows instead of propagating.
        /// </summary>
        private bool MoveNextCore() {
            if (AdvanceOccurrences(0)==false) {
                return !finished;
            }
            try {
                if (MatchCurrent()==false) {
                    if (pathPending==false) {
                        return false;
                    }
                    pathPending=false;
                    return true;
                }
                this.CountOccurrences();
                return true;
            }
            catch (System.Exception) {
                return false;
            }
        }

        private int GetNodeCount() {
            return CountNodes();
        }

        private string GetNodeNameAt(int level) {
            return GetNodeName(level);
        }

        private string ReadNodeValue(string strCol) {
            return ReadValue(strCol);
        }

        private bool MatchCurrent() {
            return MatchesAt(this.rootPath,occurrenceLevel);
        }

        /// <summary>
        /// A name that occurs more than once under the current match gets its current index: "item"
        /// with counter [2,3] reads "item[2]". Single names keep their original case. The finally
        /// block selects the current match again after each read, and read errors give null.
        /// </summary>
        protected internal virtual string ResolveName(string strFolderName) {
            string str;
            try {
                str=strFolderName;
                if (strFolderName!=null) {
                    strFolderName=strFolderName.ToLower();
                }
                if (nameCounts.ContainsKey(strFolderName))
                {
                    int[] counter = nameCounts.j(strFolderName);
                    if (counter[1]>1) {
                        int nCurrentLevel = counter[0];
                        str=FormatIndexed(strFolderName,nCurrentLevel,true);
                    }
                }
                return (ReadNodeValue(str));
            }
            catch (System.Exception) {
                return (null);
            }
            finally {
                MatchCurrent();
            }
        }

        /// <summary>
        /// With true, the next TryMoveNext reads the column again and discards all counters. With
        /// false, only the level and the finished flag go back, and started and the counters stay.
        /// </summary>
        public void Reset(bool c) {
            if (c==true) {
                started=false;
                nameCounts.Clear();
                occurrenceCounters=null;
            }
            finished=false;
            occurrenceLevel=0;
            ResetReader(c);
        }

        public bool TryMoveNext() {
            if (finished==true) {
                return false;
            }
            if (started==false) {
                if (StartRow()==false) {
                    return false;
                }
            }
            return MoveNextCore();
        }

        public bool CanGoBack() {
            return false;
        }

        public string GetName(string strSP) {
            return ResolveName(strSP);
        }

        public ColumnSpec3 GetColumn(SqlNode ccCSPath) {
            return tableFunction.x(ccCSPath);
        }

        public bool OwnsSource(CsvDialect bxrAvail) {
            return tableFunction==bxrAvail;
        }
    }
}
