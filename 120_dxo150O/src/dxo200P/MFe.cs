/*
 * TR has no state or input and always returns false.
 */
namespace dxo200P {
    internal static class MFe {
        public static bool TR() {
            return false;
        }
    }
}
