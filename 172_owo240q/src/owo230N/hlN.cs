/*
 * Hands out hpJ chunks in array order. The lock stops concurrent S callers from taking the same
 * chunk, and S returns null once every chunk is taken.
 */
using System.Collections.Generic;

namespace owo230N {
internal sealed class hlN {
    private System.Collections.Generic.Queue<hpJ> queue = new System.Collections.Generic.Queue<hpJ>();
    private object syncRoot = new object();

    public hlN(hpJ[] chunks) {
        for (int index = 0; index < chunks.Length; index++) {
            this.queue.Enqueue(chunks[index]);
        }
    }

    public hpJ S() {
        lock (syncRoot) {
            if (this.queue.Count > 0) {
                return this.queue.Dequeue();
            }
        }
        return null;
    }
}
}
