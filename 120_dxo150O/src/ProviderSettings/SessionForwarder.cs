namespace ProviderSettings {
    /// <summary>
    /// Each ISessionForwarder call is passed unchanged to innerChannel, except SwitchTarget, which
    /// first clears the stored handle e.
    /// </summary>
    internal sealed class SessionForwarder : SessionBase, ISessionForwarder {
        public void SetBlocking(bool a) {
            innerChannel.SetBlocking(a);
        }

        public void SetCompression(bool a) {
            innerChannel.SetCompression(a);
        }

        public override void Reset() {
            // The base state is reset before innerChannel.
            base.Reset();
            innerChannel.Reset();
        }

        public void SwitchTarget(SessionTarget a) {
            // A zero e means there is no handle to clear, so only the target switch runs.
            if ((e != 0L)) {
                HandleTable.X(e);
                HandleRegistry.P(e);
                innerChannel.ReleaseHandle(e);
                innerChannel.B();
                // Zeroing e keeps a second SwitchTarget from releasing the same handle twice.
                e = 0L;
            }

            innerChannel.SwitchTarget(a);
        }

        public void WriteBytes(byte[] a, int b, int f) {
            innerChannel.WriteBytes(a, b, f);
        }

        public void SetLimit(int a) {
            innerChannel.SetLimit(a);
        }

        public void SetSize(int a) {
            innerChannel.SetSize(a);
        }

        public void Begin() {
            innerChannel.Begin();
        }

        public void Finish() {
            innerChannel.Finish();
        }

        public void SetName(string a) {
            innerChannel.SetName(a);
        }

        /// <summary>
        /// This forwards without touching e, so SwitchTarget still releases e afterward.
        /// </summary>
        public void ReleaseHandle(long a) {
            innerChannel.ReleaseHandle(a);
        }
    }
}
