/*
 * Passes every write straight to Inner; only BeginMessage adds work, first writing out any pending
 * id, and Flush flushes the base before Inner.
 */
namespace EvdeFen.ODBCm.ExcelOnline
{
	internal sealed class DelegatingMessageWriter : MessageWriterBase, IMessageWriter {

		public void WriteBoolean(bool value) {
			Inner.WriteBoolean(value);
		}

		public void WriteFlag(bool value) {
			Inner.WriteFlag(value);
		}

		public override void Flush() {
			base.Flush();
			Inner.Flush();
		}

		public void BeginMessage(MessageHeader header) {
			// Zero marks no pending id; otherwise the id is released, removed from Registry,
			// written as its own Int64 field and reset to zero, so it goes out once, before the
			// new header.
			bool noPending = PendingId == 0L;
			if (!noPending) {
				Tracker.Release(PendingId);
				Registry.Remove(PendingId);
				Inner.WriteInt64(PendingId);
				Inner.EndField();
				PendingId = 0L;
			}
			Inner.BeginMessage(header);
		}

		public void WriteBytes(byte[] buffer, int offset, int count) {
			Inner.WriteBytes(buffer, offset, count);
		}

		public void WriteInt32(int value) {
			Inner.WriteInt32(value);
		}

		public void WriteInt16(int value) {
			Inner.WriteInt16(value);
		}

		public void BeginStruct() {
			Inner.BeginStruct();
		}

		public void EndStruct() {
			Inner.EndStruct();
		}

		public void WriteString(string value) {
			Inner.WriteString(value);
		}

		public void WriteInt64(long value) {
			Inner.WriteInt64(value);
		}
	}
}
