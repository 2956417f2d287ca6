/*
 * Byte sink where one side writes chunks under a lock and another side waits until at least a
 * given amount of data is present.
 */
namespace SapHanaConnector {
    internal sealed class SynchronizedStream : IDataSink {
        public bool WriteSynchronized(byte[] buffer, int offset, int count) {
            lock (sync) {
                data.DA(buffer, offset, count);
                SettingMatcher.qz(sync);
                return true;
            }
        }
        /// <summary>
        /// Returns data.BS() once data.Bk() reaches length; otherwise it loops through
        /// SettingMatcher.qp(sync, 100) until that happens or the timeout passes. A timeout of zero
        /// or less has no deadline.
        /// </summary>
        public byte[] ReadSynchronized(int length, int timeout) {
            lock (sync) {
                if (data.Bk() >= length) {
                    return data.BS();
                }
                long now = BufferHelper.N();
                long deadline = -1L;
                if (timeout > 0) {
                    deadline = now + timeout;
                }
                while (data.Bk() < length && (deadline == -1L || now < deadline)) {
                    SettingMatcher.qp(sync, 100);
                    now = BufferHelper.N();
                }
                // If data is still short, the error reports a timeout when the deadline passed and
                // too few bytes otherwise.
                if (data.Bk() < length) {
                    if (deadline > 0L && now > deadline) {
                        throw new System.IO.IOException(ResourceLocalizer.Format("Failed to parse the reply packet, {0}", "Timeout"));
                    }
                    throw new System.IO.IOException(ResourceLocalizer.Format("Failed to parse the reply packet, {0}", "Not enough bytes."));
                }
                return data.BS();
            }
        }
        private object sync = new object();
        private BufferedStream data = new BufferedStream();
        public SynchronizedStream() {
        }
    }
}
