using System;
using System.Linq;
using System.Data.Common;

namespace QueryRewriting {
    //
    // This class is meant to be used by multi-thread activities that need to access data from the parent method.
    // Synchronization should still be put into place to ensure that the other thread is not reading while the parent thread changes
    // the data.
    //
    internal class CallContextStore<T> where T : class {
        /// <summary>
        /// The slot name combines the closed generic type name with StringUtil.x(), so each store
        /// instance gets its own name.
        /// </summary>
        private readonly String slotName = typeof(CallContextStore<T>).AssemblyQualifiedName + "." + StringUtil.x();

        public T GetValue() {
            // LogicalGetData flows to child threads and asynchronous calls, and it returns null
            // when nothing was stored under this slot.
            return (T) System.Runtime.Remoting.Messaging.CallContext.LogicalGetData(slotName);
        }
    }
}
