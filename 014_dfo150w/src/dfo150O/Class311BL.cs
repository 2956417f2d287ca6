/*
 * Declares two subclasses of BLx whose constructors pass a code, a message, or both straight to
 * BLx's constructors.
 */
using dfo150O;
using System.Data.Common;

namespace dfo150O
{
    internal class CodedError : BLx
    {
        public CodedError(int code, string message) : base(code, message) { }
    }

    internal class CodedFailure : BLx
    {
        internal static byte[] SharedBytes;
        /// <summary>
        /// The parameterless form passes zero as BLx's only constructor argument.
        /// </summary>
        public CodedFailure() : base(0) { }
        public CodedFailure(int code, string message) : base(code, message) { }
        public CodedFailure(string message) : base(message) { }
    }
}
