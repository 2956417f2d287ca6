/*
 * Declares delegate types nested in KUz that give typed signatures for callbacks over integers,
 * byte arrays, objects, ZO, cpN and cHM; nothing here holds state or invokes them.
 */
namespace ruo230f
{
    internal partial class KUz
    {
        public delegate int Int32Func(int value);
        public delegate void ZoAction(ZO item);
        public delegate int Int32Provider();
        public delegate int PairEvaluator(cHw first, ctu second);
        public delegate byte[] ByteTransform(byte[] data, int value);
        public delegate void IndexedCpnAction(cpN item, int index);
        public delegate int ObjectToInt32(object value);
        public delegate int Int32Getter();
        public delegate byte[] ByteArrayFactory(int size);
        /// <summary>
        /// These by-ref actions let the callee replace the caller's variable itself, not only what
        /// it holds.
        /// </summary>
        public delegate void CHMRefAction(ref cHM value);
        public delegate void ByteArrayRefAction(ref byte[] data);
        public delegate void ObjectAction(object value);
        /// <summary>
        /// ZoPredicate and ZoFilter have identical signatures yet are distinct types, so an
        /// instance of one cannot be assigned to the other without wrapping.
        /// </summary>
        public delegate bool ZoPredicate(ZO item);
        public delegate bool ZoFilter(ZO item);
        public delegate void ObjectCallback(object value);
        public delegate void IntArrayRefAction(ref int[] values);
        public delegate ZO ZoFactory(int index);
        public delegate int[] IntArrayFactory(int size);
        public delegate cpN CpnFactory(int index, bool flag);
        public delegate void ZoCallback(ZO item);
        public delegate void ZoNotifier(ZO item);
        public delegate int ByteArrayToInt32(byte[] data);
    }
}
