/*
 * Sealed EntryBase subtype that offers a shared static instance.
 */
namespace EvdeFen.ODBCm.REST {

    internal sealed partial class DefaultEntry : EntryBase {

        public DefaultEntry() {
        }

        /// <summary>
        /// Built during type initialization; the public constructor also allows other instances.
        /// </summary>
        public static DefaultEntry Instance = new DefaultEntry();
    }
}
