/*
 * Three unsigned 16-bit fields in one value type.
 */
namespace QueryEngine {
	internal struct RectPoint {

		public ushort X;
        public ushort Y;
        public ushort Z;
	}
}
