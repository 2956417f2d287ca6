/*
 * Generic Queue subclass adding nothing beyond a parameterless constructor.
 */
using System.Collections.Generic;

namespace Archiving {
    internal class FifoQueue<T> : System.Collections.Generic.Queue<T> {
        public FifoQueue()
            : base() {
        }

        
    }
}
