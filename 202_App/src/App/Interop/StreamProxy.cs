/*
 * Forwards every stream call to Target, adding only a base reset before Target's reset and, in
 * Detach, cleanup of the held handle.
 */
namespace App.Interop {
    internal sealed class StreamProxy : StreamBase, IStreamHandle {
        public void SetEnabled(bool b) { Target.SetEnabled(b); }

        public void SetVisible(bool b) { Target.SetVisible(b); }

        public override void Reset() {
            base.Reset();
            Target.Reset();
        }

        public void Detach(StreamOptions b) {
            // A zero Handle means nothing is held, so clearing it at the end makes a repeated
            // Detach skip this cleanup and only forward to Target.Detach.
            if (Handle != 0) {
                Registry.Remove(Handle);
                HandleTable.Free(Handle);
                Target.Release(Handle);
                Target.Flush();
                Handle = 0;
            }

            Target.Detach(b);
        }

        public void Write(byte[] b, int e, int g) { Target.Write(b, e, g); }

        public void SetPriority(int b) { Target.SetPriority(b); }

        public void SetLimit(int b) { Target.SetLimit(b); }

        public void Begin() { Target.Begin(); }

        public void End() { Target.End(); }

        public void SetName(string b) { Target.SetName(b); }

        public void Release(long b) { Target.Release(b); }
    }
}
