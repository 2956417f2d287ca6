/*
 * Keeps a lock-guarded list of IOperation callbacks, which InvokeAllCallbacks drains while
 * finishing each one.
 */
namespace QueryRewriting
{
    internal class PageCallbackRegistry
    {
        private readonly ValueList<IOperation> callbacks;
        private readonly object syncRoot = new object();


        public PageCallbackRegistry()
        {
            this.callbacks = new ValueList<IOperation>();
        }


        public void AddCallback(IOperation command)
        {
            lock (this.syncRoot)
                this.callbacks.Add(command);
        }


        public void RemoveCallback(IOperation command)
        {
            lock (this.syncRoot)
                this.callbacks.Remove(command);
        }


        public void InvokeAllCallbacks()
        {
            lock (this.syncRoot)
            {
                if (!this.callbacks.D())
                    return;
                // Drains from the end. Each pass takes the entry at index lK() - 1 and removes it
                // with B before calling Finish. Finish runs while syncRoot is still held.
                while (this.callbacks.D())
                {
                    int idx = this.callbacks.lK() - 1;
                    IOperation callback = this.callbacks.RX(idx);
                    this.callbacks.B(idx);
                    callback.Finish();
                }
            }
        }
    }
}
