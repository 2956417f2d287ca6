/*
 * Passes each output call straight through to the wrapped writer P. Extra logic sits in Close,
 * which closes the base reader before P, and in BeginChunk, which first writes any pending nonzero
 * krg value into P.
 */
namespace DataProvider {
    internal sealed class ForwardingWriter : LittleEndianReader, ArchiveOutput {
        public void SetFlushOnWrite(bool value) {
            P.SetFlushOnWrite(value);
        }

        public void SetLeaveOpen(bool value) {
            P.SetLeaveOpen(value);
        }

        public override void Close() {
            base.Close();
            P.Close();
        }

        public void BeginChunk(ZipFileRecord record) {
            // A zero krg means nothing is pending, so the chunk starts directly.
            var num = krg != 0L;
            if (num) {
                V.p(krg);
                krl.C(krg);
                P.WriteLong(krg);
                P.q();
                // Clearing krg keeps the next BeginChunk from writing the same value again.
                krg = 0L;
            }
            // Runs whether or not a pending value was written, so the pending value always
            // precedes the new chunk in P.
            P.BeginChunk(record);
        }

        public void Write(byte[] buffer, int offset, int count) {
            P.Write(buffer, offset, count);
        }

        public void WriteCount(int value) {
            P.WriteCount(value);
        }

        public void SetPosition(int position) {
            P.SetPosition(position);
        }

        public void Flush() {
            P.Flush();
        }

        public void Reset() {
            P.Reset();
        }

        public void WriteString(string value) {
            P.WriteString(value);
        }

        public void WriteLong(long value) {
            P.WriteLong(value);
        }
    }
}
