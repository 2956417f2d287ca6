/*
 * An obsolete BufferBase subclass that adds only constructors.
 */
using System;

namespace QueryRewriting {

    [Obsolete]
    internal class LegacyBuffer : BufferBase {
        [Obsolete]
        public LegacyBuffer() {
        }

        /// <summary>
        /// The source must also implement IDataMapper, or the cast throws.
        /// </summary>
        [Obsolete]
        public LegacyBuffer(IBufferSource e) : base((IDataMapper)e) {
        }
    }
}
