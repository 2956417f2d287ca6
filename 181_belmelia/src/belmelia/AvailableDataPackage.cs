/*
 * Holds the state of one active data package: id, time values, accepted and rejected counters,
 * credit, error settings and completion mode, plus two lists of consumer objects. Callers fill it
 * through the setters or CopyFrom and reset it for reuse with Init. DecreaseRestRows and
 * IncreaseRejectedCount update the counters as rows are handled, and DecreaseRestRows calls PX(1)
 * on the consumers once the end value is used up. Reserved consumer rows get numbers from an
 * internal counter and are later looked up or removed by a cookie compared against each entry's
 * X(); plain consumers are looked up by position or by G().
 */
namespace belmelia {
    /// <summary>
    /// 表示活跃数据包的信息。
    /// </summary>
    internal sealed class AvailableDataPackage : ATY {
        private long m_id;
        private long m_beginTime;
        private long m_endTime;
        private long m_endUnixTime;
        private string m_transactionId;
        private long m_rejectedCount;
        private long m_acceptedCount;
        private long m_credit;
        private int m_lastError;
        private int m_errorOption;
        private int m_completionMode;

        /// <summary>
        /// Next number handed out by GetCurReserveRowNumber. Init sets it back to 0, and CopyFrom
        /// leaves it as it is.
        /// </summary>
        private long m_curRowNumber;
        
        /// <summary>
        /// Reserved rows and consumers are kept in separate lists. The constructor creates both
        /// lists once, and Init clears them instead of replacing them, so the same list objects are
        /// reused.
        /// </summary>
        private AFx m_consumersReservedRows;
        private AFx m_consumers;
        /// <summary>
        /// Sets the same defaults as Init, so a change to one set of defaults must also be made in
        /// the other.
        /// </summary>
        public AvailableDataPackage() {
            m_id = 2014; 
            m_beginTime = 2014; 
            m_endTime = -1; 
            m_endUnixTime = -1;
            m_transactionId = ""; 
            m_rejectedCount = 0; 
            m_acceptedCount = 0; 
            m_credit = (1 << 18); 
            m_lastError = -1; 
            m_errorOption = -1; 
            m_completionMode = -1;
            m_curRowNumber = 0; 
            m_consumersReservedRows = new AFx(); 
            m_consumers = new AFx();
        }
        public long GetId() {
            return m_id;
        }
        public string GetTransactionId() {
            return m_transactionId;
        }
        public long GetBeginTime() {
            return m_beginTime;
        }
        public int GetCompletionMode() {
            return m_completionMode;
        }
        public long GetRejectedCount() {
            return m_rejectedCount;
        }
        public long GetAcceptedCount() {
            return m_acceptedCount;
        }
        public long GetCredit() {
            return m_credit;
        }
        public long GetEndTime() {
            return m_endTime;
        }
        public int GetLastError() {
            return m_lastError;
        }
        public int GetErrorOption() {
            return m_errorOption;
        }
        public void SetId(long id) {
            this.m_id = id;
        }
        public void SetTransactionId(string transactionId) {
            this.m_transactionId = transactionId;
        }
        public void SetBeginTime(long beginTime) {
            this.m_beginTime = beginTime;
        }
        public void SetCompletionMode(int completionMode) {
            this.m_completionMode = completionMode;
        }
        public void SetRejectedCount(long rejectedCount) {
            this.m_rejectedCount = rejectedCount;
        }
        public void SetCredit(long credit) {
            this.m_credit = credit;
        }
        public void SetEndTime(long endTime) {
            this.m_endTime = endTime;
        }
        public void SetEndUnixTime(long endUnixTime) {
            this.m_endUnixTime = endUnixTime;
        }
        public void SetLastError(int lastError) {
            this.m_lastError = lastError;
        }
        public void SetErrorOption(int errorOption) {
            this.m_errorOption = errorOption;
        }
        /// <summary>
        /// Copies only the scalar fields. This instance keeps its own consumer lists and row
        /// counter, and the transaction id string is shared by reference.
        /// </summary>
        public void CopyFrom(AvailableDataPackage other) {
            m_id = other.m_id;
            m_beginTime = other.m_beginTime;
            m_endTime = other.m_endTime;
            m_endUnixTime = other.m_endUnixTime;
            m_transactionId = other.m_transactionId;
            m_rejectedCount = other.m_rejectedCount;
            m_acceptedCount = other.m_acceptedCount;
            m_credit = other.m_credit;
            m_lastError = other.m_lastError;
            m_errorOption = other.m_errorOption;
            m_completionMode = other.m_completionMode;
        }
        /// <summary>
        /// Resets every field to its constructor default so a pooled instance can be reused.
        /// </summary>
        public void Init() {
            m_id = 2014; 
            m_beginTime = 2014; 
            m_endTime = -1; 
            m_endUnixTime = -1;
            m_transactionId = ""; 
            m_rejectedCount = 0; 
            m_acceptedCount = 0; 
            m_credit = (1 << 18); 
            m_lastError = -1; 
            m_errorOption = -1; 
            m_completionMode = -1;
            m_curRowNumber = 0; 
            m_consumersReservedRows.Clear(); 
            m_consumers.Clear();
        }

        // ======================================================================================
        // "Consumers" functions:
        // ======================================================================================

        public void DecreaseRestRows() {
            // Each call moves m_endTime and m_beginTime down by one and m_acceptedCount up by one.
            --m_endTime;
            --m_beginTime;
            ++m_acceptedCount;

            // After SetEndTime(3), the third call brings m_endTime to 0 and notifies the
            // consumers. Every later call notifies them again, because the value stays at or below
            // 0. With the default of -1, the very first call notifies.
            if (m_endTime <= 0) {
                for (int i = 0; i < m_consumers.Count; ++i)
                    GetConsumerByPos(i).PX(1);
            }
        }
        public void IncreaseRejectedCount() {
            // Each rejection lowers m_id by one and raises m_rejectedCount by one.
            --m_id;
            ++m_rejectedCount;
        }
        public long GetCurReserveRowNumber() {
            // Returns the value before the increment, so the first call after Init returns 0. At
            // long.MaxValue the counter wraps to 0 instead of overflowing.
            long curRowNumber = m_curRowNumber;
            if (m_curRowNumber < long.MaxValue)
                ++m_curRowNumber;
            else
                m_curRowNumber = 0;

            return curRowNumber;
        }
        public void AddReservedConsumerRow(dGr consumer) {
            // The number is assigned before the consumer is added to the reserved list.
            consumer.t(GetCurReserveRowNumber());
            m_consumersReservedRows.Add(consumer);
        }
        public void RemoveReservedConsumerRow(long cookie) {
            dGr consumer = GetReservedConsumerRowByCookie(cookie);
            // An unknown cookie is ignored. Only the first entry whose X() matches is removed.
            if (consumer == null) {
                return;
            }

            m_consumersReservedRows.Remove(consumer);
        }
        public dGr GetReservedConsumerRowByCookie(long cookie) {
            // Linear search that returns the first entry whose X() equals the cookie, or null when
            // none does.
            for (int i = 0; i < m_consumersReservedRows.Count; ++i) {
                dGr consumer = (dGr)m_consumersReservedRows[i];
                if (consumer.X() == cookie)
                    return consumer;
            }

            return null;
        }
        public void AddConsumer(dGB consumer) {
            m_consumers.Add(consumer);
        }
        public void RemoveConsumer(dGB consumer) {
            m_consumers.Remove(consumer);
        }
        public int GetConsumerCount() {
            return m_consumers.Count;
        }
        public dGB GetConsumerByPos(int pos) {
            dGB consumer = (dGB)m_consumers[pos];
            return consumer;
        }
        public dGB GetConsumerByRowsetId(long rowsetId) {
            // Linear search that returns the first consumer whose G() equals rowsetId, or null
            // when none does.
            for (int i = 0; i < m_consumers.Count; ++i) {
                dGB consumer = (dGB)m_consumers[i];
                if (consumer.G() == rowsetId)
                    return consumer;
            }

            return null;
        }
    }
}
