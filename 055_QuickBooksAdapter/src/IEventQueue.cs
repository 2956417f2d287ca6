/*
 * Exposes queued EUH events as a List, and can clear them.
 */
using System.Collections.Generic;

namespace QuickBooksAdapter {
    interface IEventQueue {
        List<EUH> GetEvents();
        void Clear();
    }
}
