using System;
using System.Transactions;
using QueryRewriting;

namespace QueryRewriting {
    /// <summary>
    /// Pairs a numeric type code with an optional CLR type.
    /// </summary>
    internal class TypeKind {
        public readonly int Code;
        public readonly Type ClrType;

        public TypeKind(int code, Type clrType) {
            this.Code = code;
            this.ClrType = clrType;
        }

        public static TypeKind Default = new TypeKind(0, null);

        public static TypeKind Unset = new TypeKind(1, null);
    }
}
