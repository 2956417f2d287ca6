/*
 * Adapts the CData driver access layer to Apache Kafka. After base initialization, it replaces the
 * capabilities with a fresh set that adds ALTER to the excluded list. RenderQuery rewrites batch
 * renames into inserts built from the table's columns plus the batch's own. Synchronize strips
 * write flags from the options before delegating to base.
 */
using System;

namespace DataProvider {
    internal class KafkaAccess : CDataDriverAccess {
        public KafkaAccess(IDatabase w) : base(w) { }

        public override string GetProviderName() { return "ApacheKafka"; }
        protected internal override void Initialize(bool torf) { base.Initialize(torf); ConfigureCapabilities(); }

        public static bool IsKafkaName(string cis) {
            return !StringUtil.vO(cis) && (StringUtil.tN(cis, "kafka") ||
                StringUtil.tN(cis, "System.Data.CData.ApacheKafka"));
        }
        /// <summary>
        /// The excludes array is copied into an array one slot longer, with ALTER appended at the
        /// end; for example, two entries become three, with ALTER at index 2. Validate is turned
        /// off and Reverse on.
        /// </summary>
        private void ConfigureCapabilities() {
            ave = CreateCapabilities();
            ave.Sorted = true;
            var arrSrc = ave.Excludes;
            var arrDes = new String[arrSrc.Length + 1];
            Array.Copy(arrSrc, 0, arrDes, 0, arrSrc.Length);
            arrDes[arrDes.Length - 1] = "ALTER";
            ave.Excludes = arrDes;
            ave.Validate = false;
            ave.Reverse = true;
        }
        public override string RenderQuery(ColumnSchemaRow query) {
            // Only a RenameSource wrapping a BatchCommand is rewritten. The table's columns come
            // first, minus any for which tA matches Offset, Timestamp or Partition. The batch's
            // columns are then appended in enumeration order, and base renders the resulting
            // insert.
            if (query is RenameSource && ((RenameSource)query).p() is BatchCommand) {
                BatchCommand batch = (BatchCommand)((RenameSource)query).p();
                var qda = query.GX();
                var columnArray = GetColumns(qda.GetCatalog(), qda.GetSchema(), qda.GetName(), null);
                var queList = new ItemList2<ColumnSpec3>();
                var insert = new InsertBuilder(null);
                insert.yu(qda);
                for (int i = 0; i < columnArray.Length; i++) {
                    var column = columnArray[i];
                    bool rng1 = StringUtil.tA(column.GetPassword(), "Offset") ||
                                StringUtil.tA(column.GetPassword(), "Timestamp") ||
                                StringUtil.tA(column.GetPassword(), "Partition");
                    if (rng1) {
                        continue;
                    }
                    var columnSpec = ReplicationTableHelper.CreateColumnInfo(column);
                    queList.Add(columnSpec);
                }
                using (var iter = batch.GetColumns().GetEnumerator()) {
                    while (iter.MoveNext()) {
                        var current = iter.Current;
                        queList.Add(current);
                    }
                }
                insert.m(queList);
                return base.RenderQuery(insert);
            } else {
                return base.RenderQuery(query);
            }
        }

        public override string GetDataAccessName() { return "CDATAKafkaDataAccess"; }

        public override ResultBuffer Synchronize(ResultSet aam, QualifiedName qqq, QueryOptions aaa) {
            QueryOptions trnVD = aaa.Clone() as QueryOptions;
            // With style flag 1 set, bits 4, 8, 16 and 32 of WriteFlags are cleared and the change
            // is reported through x; for example, WriteFlags 63 becomes 3. All other bits pass
            // through.
            bool rng1 = trnVD.HasStyleFlag(1);
            if (rng1) {
                trnVD.WriteFlags &= ~8;
                trnVD.WriteFlags &= ~32;
                trnVD.WriteFlags &= ~4;
                trnVD.WriteFlags &= ~16;
                x(DataAccessBase.auw, LogEntry.SqlCacheLog.WithPrefix(eP()), "The column data type/size/drop/name alteration are disabled.");
            }
            var insertResult = base.Synchronize(aam, qqq, trnVD);
            return insertResult;
        }
        protected internal override bool IsDateTimeType(string str) {
            return false;
        }
    }
}
