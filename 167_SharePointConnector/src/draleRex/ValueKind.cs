/*
 * Pairs an int code with a CLR type; the two static instances, Primary and Secondary, carry codes
 * 0 and 1 and a null type.
 */
namespace draleRex {

    internal class ValueKind
    {
        public static ValueKind Primary = new ValueKind(0, null);
        public static ValueKind Secondary = new ValueKind(1, null);
        public readonly int Code;
        public readonly System.Type ClrType;

        public ValueKind(int code, System.Type clrType)
        {
            this.Code = code;
            this.ClrType = clrType;
        }
    }

}
