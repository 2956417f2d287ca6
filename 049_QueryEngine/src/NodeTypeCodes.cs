/*
 * Integer codes for JSON nodes: 100 to 103 name root node types and 0 to 6 name value kinds;
 * JsonNode exposes them under its own constant names.
 */
namespace QueryEngine {
    internal class NodeTypeCodes {
        public static int ObjectRoot = 100;
        public static int ArrayRoot = 101;
        public static int ValueRoot = 102;
        public static int NullRoot = 103;
        public static int EmptyKind = 0;
        public static int LiteralKind = 1;
        public static int ObjectKind = 2;
        public static int ArrayKind = 3;
        public static int NullKind = 4;
        public static int PrimitiveKind = 5;
        public static int TextKind = 6;
    }
}
