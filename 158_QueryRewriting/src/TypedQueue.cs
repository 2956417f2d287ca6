/*
 * Subclass of Queue<T> that adds nothing beyond an explicit parameterless constructor.
 */
using System.Collections.Generic;
using System.Collections;
using System.Data.Common;

namespace QueryRewriting {
    // 
    // Implements a dumb queue
    // 
    internal class TypedQueue<T> : Queue<T> {
        public TypedQueue() {
        }
    }
}
