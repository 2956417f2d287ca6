/*
 * Status type whose three constructors forward their arguments to NhG.
 */
namespace dfo150w {
    internal class CodedStatus : NhG {
        /// <summary>
        /// The parameterless form passes code 0.
        /// </summary>
        public CodedStatus()
            : base(0) {
        }

        public CodedStatus(int code, string message) : base(code, message) {
        }

        public CodedStatus(string message) : base(message) {
        }
    }
}
