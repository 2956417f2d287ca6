/*
 * Defines an lNm-derived error type whose three constructors each pass their arguments straight to
 * a base constructor.
 */
namespace rqo150A {
    internal class GeneralError : lNm {
        /// <summary>
        /// The parameterless form supplies 0 as the base constructor's only argument.
        /// </summary>
        public GeneralError() : base(0) { }
        public GeneralError(int a, string b) : base(a, b) { }
        public GeneralError(string a) : base(a) { }

    }
}
