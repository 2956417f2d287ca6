/*
 * Reads result rows from Arrow data, which comes either as inline batches inside each fetched row
 * set or as result links whose content is downloaded over HTTP. mP walks the current batch row by
 * row, then the rest of the current reader, then the next inline batch or link, and only then asks
 * the server for the next row set. The current batch and batchRowIndex are what cH reads, so a
 * value is only valid after mP has returned true.
 */
using System;
using System.Runtime.CompilerServices;
using DBArrowCtrl.Org.Apache.Arrow.Memory;
using DBArrowCtrl.Org.Apache.Arrow.Vector;
using DBArrowCtrl.Org.Apache.Arrow.Vector.Ipc;
using DBArrowCtrl.Org.Apache.Arrow.Vector.Ipc.Message;
using DBArrowCtrl.Org.Apache.Arrow.Vector.Types.Pojo;
using Types = DBArrowCtrl.Org.Apache.Arrow.Vector.Types;
namespace fi220i
{
    /// <summary>
    /// This class defines a method to parse data through apache's arrow.
    /// Ability to read internal data by parsing Unit within the actual data row as per Apache's arrow standard.
    /// </summary>
    internal class QdC : Qdj
    {
        #region Member Variable
        /// <summary>
        /// Kept so the HTTP client can be built later, when the first result links arrive.
        /// </summary>
        private yG settings;
        internal QFH reader;
        private QaC currentBatch;
        private int batchRowIndex;
        /// <summary>
        /// Built once from the table schema and reused for every inline batch.
        /// </summary>
        private QFs arrowSchema;
        private otM<TSparkArrowBatch> arrowBatches;
        /// <summary>
        /// Set to -1 when a new list arrives, so the next loop pass increments it to 0.
        /// </summary>
        private int arrowBatchIndex;
        /// <summary>
        /// Taken from the first stream that carries a schema message and reused for later links.
        /// </summary>
        private QFk streamSchema;
        private otM<TSparkArrowResultLink> resultLinks;
        private int resultLinkIndex;
        private MG httpClient;
        #endregion
        #region Constructor
        public QdC(oyB conn, TTableSchema schema, TOperationHandle handle, Qde hiveClient, int size, Qdw properties, yG hiveSettings) : base(conn, schema, handle, hiveClient, size, properties, hiveSettings) { settings = hiveSettings; }
        #endregion
        #region Member function
        public override bool mP() {
            while(true) { QaC batch; byte[] data;
                // With a batch of 3 rows, indexes 0 and 1 step forward here; at index 2 control
                // falls through to load more data.
                if(currentBatch != null && batchRowIndex < currentBatch.I() - 1) { batchRowIndex++; return true; }
                // A batch with zero rows loops again, so an empty batch never yields a row.
                if(arrowBatches != null) { if(reader != null && reader.V()) { batch = ReadBatch(reader, arrowSchema); if(batch != null) { if(batch.I() == 0) { continue; } currentBatch = batch; batchRowIndex = 0; return true; } }
                    // Moves to the next inline batch and opens a fresh reader over its bytes.
                    if(arrowBatchIndex < arrowBatches.Sy() - 1) { arrowBatchIndex++; data = arrowBatches.Ly(arrowBatchIndex).j(); reader = new QFH(data, 0, data.Length); continue; } } else { if(resultLinks != null) { if(reader != null && reader.V()) { batch = ReadStreamBatch(reader); if(batch != null) { if(batch.I() == 0) { continue; } currentBatch = batch; batchRowIndex = 0; return true; } }
                        // Points the HTTP client at the next link, downloads the body with a GET
                        // request, and wraps the bytes in a new reader.
                        if(resultLinkIndex < resultLinks.Sy() - 1) { resultLinkIndex++; TSparkArrowResultLink link = resultLinks.Ly(resultLinkIndex); httpClient.hF(link.h()); MF request = new MF(httpClient); MR response = new MR(); data = response.k(request, "get"); reader = new QFH(data, 0, data.Length); continue; } } }
                // Only reached when the current batches or links are used up.
                lock(lockObject) {
                    try { TRowSet rows = FetchNextRowSet(); if(rows == null) { return false; }
                        if(rows.x() != null && rows.x().Count > 0) { if(arrowSchema == null) { arrowSchema = BuildArrowSchema(tableSchema); }
                            // A row set with neither batches nor links ends the result with false.
                            arrowBatches = (otM<TSparkArrowBatch>)rows.x(); arrowBatchIndex = -1; } else if(rows.e() != null && rows.e().Count > 0) { if(httpClient == null) { if(settings != null) { MiM options = oPU.I(); vo.f(options, settings); httpClient = new MG(options); } else { throw new System.Exception("HTTP settings cannot be null"); } } resultLinks = (otM<TSparkArrowResultLink>)rows.e(); resultLinkIndex = -1; } else { return false; } }
                    catch(System.Exception ex) { mE(); throw ex; }
                } }
        }
        /// <summary>
        /// Uses only the first type entry of each column to pick its Arrow type.
        /// </summary>
        private QFs BuildArrowSchema(TTableSchema schema) {
            otM<TColumnDesc> descs = (otM<TColumnDesc>)schema.Y(); string[] names = new string[descs.Sy()]; Qaa[] types = new Qaa[descs.Sy()]; int index = 0; while(index < descs.Sy()) { TColumnDesc desc = descs.Ly(index); TTypeEntry entry = desc.W().p()[0]; names[index] = desc.O(); types[index] = ToArrowType(entry); index++; } QFs result; result = new QFs(names, types);
            return result;
        }
        /// <summary>
        /// Integer types become signed types of 8 to 64 bits; DATE, TIMESTAMP, the complex and
        /// interval types, and CHAR all share one type. Any other id throws.
        /// </summary>
        private Qaa ToArrowType(TTypeEntry entry) {
            TPrimitiveTypeEntry primitive = entry.e(); Qvj typeId = primitive.W(); Qaa result;
            switch(typeId){
            case Qvj.BINARY: result = new QPo(null); break;
            case Qvj.BOOLEAN: result = new Qat(null); break;
            case Qvj.TINYINT: result = QaR.U(true, 8); break;
            case Qvj.SMALLINT: result = QaR.U(true, 16); break;
            case Qvj.INT: result = QaR.U(true, 32); break;
            case Qvj.BIGINT: result = QaR.U(true, 64); break;
            case Qvj.DOUBLE: result = new QaH(); break;
            case Qvj.FLOAT: result = new Qay(); break;
            case Qvj.VARCHAR: result = new QaN(null); break;
            case Qvj.DECIMAL: result = new QaP(null); break;
            case Qvj.DATE:
            case Qvj.TIMESTAMP:
            case Qvj.ARRAY:
            case Qvj.MAP:
            case Qvj.STRUCT:
            case Qvj.UNION:
            case Qvj.USER_DEFINED:
            case Qvj.INTERVAL_YEAR_MONTH:
            case Qvj.INTERVAL_DAY_TIME:
            case Qvj.CHAR: result = new QPC(null); break;
            default: throw new System.Exception("Unsupported arrow type: " + typeId); } return result; }
        /// <summary>
        /// When the first header's kind is 1, the schema is stored the first time and the next
        /// message is read. Only a kind 3 header yields a batch; otherwise null makes mP move on to
        /// the next link.
        /// </summary>
        private QaC ReadStreamBatch(QFH source) {
            Qaj message = source.Y(); QaB header = null; QaC batch;
            if(message != null) { header = message.O();
                if(header.Y() == 1) { if(streamSchema == null) { streamSchema = source.x(header); } message = source.Y(); } } if(message != null) {
                header = message.O(); if(header.Y() == 3) { batch = source.s(header, message.t(), message.Q(), streamSchema); } else { batch = null; } } else { batch = null; } return batch; }
        /// <summary>
        /// Returns null for any header kind other than 3.
        /// </summary>
        private QaC ReadBatch(QFH source, QFs schema) {
            Qaj message = source.Y(); QaB header = message.O(); QaC batch;
            if(header.Y() == 3) { batch = source.Q(header, message.t(), message.Q(), schema); } else { batch = null; } return batch;
        }
        #region Member Function
        /// <summary>
        /// Returns null before the first batch. Type 5 columns hold a day count, turned into a UTC
        /// date by QdF.k; for example, 1 gives 1970-01-02. A target of -99 converts to the column's
        /// own type.
        /// </summary>
        public override object cH(int columnIndex, int targetType) {
            QPP vector; object value, result;
            if(currentBatch == null) { result = null; return result; } vector = currentBatch.g(columnIndex); value = vector.qi(batchRowIndex);
            if(columns[columnIndex].U() == 5 && value != null) { value = QdF.k((int)value); }
            result = ConvertValue(value, ResolveTargetType(targetType, columnIndex)); return result;
        }
        #endregion
        #endregion
    }
}
